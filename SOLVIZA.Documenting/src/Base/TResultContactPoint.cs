/*
 * A result point for a switch contact test. It records the switch status and the value at which
 * the switch acted, on top of the base result point's set value, repeat, direction and process
 * index. A result can be built from a TContactRunningPoint, from explicit values, or from its data
 * interface form, and ConverToDITResultPoint produces that form again.
 */
using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// Result point of a switch contact test.
    /// </summary>
    public class TResultContactPoint : TResultPoint
    {
        private SwitchStatus _swStatus;
        public SwitchStatus SwStatus
        {
            get { return _swStatus; }
            set { _swStatus = value; }
        }
        private TValue _actionValue;
        public TValue ActionValue
        {
            get { return _actionValue; }
            set { _actionValue = value; }
        }

        /// <summary>
        /// Takes only the identifying fields from the running point. Its limits, slew rate and
        /// auto-skip flag are not kept in the result.
        /// </summary>
        public TResultContactPoint(TContactRunningPoint runningPoint, SwitchStatus status, TValue actionValue)
            : this(runningPoint.SetValue, runningPoint.RepeatIndex, runningPoint.ProcessDirection, runningPoint.ProcessIndex, status, actionValue)
        {
        }
        public TResultContactPoint(TValue setValue, Int32 repeatIndex, ProcessDirection processDirection, Int32 processIndex,
            SwitchStatus status, TValue actionValue)
            : base(setValue, repeatIndex, processDirection, processIndex)
        {
            SwStatus = status;
            ActionValue = actionValue;
        }
        /// <summary>
        /// The base constructor reads the shared point fields from resultPoint before the contact
        /// fields are set.
        /// </summary>
        public TResultContactPoint(DITResultContactPoint resultPoint)
            : base(resultPoint)
        {
            SwStatus = resultPoint.SwStatus;
            // The data interface form keeps the action value as a number plus a decimal count, and
            // these two are rebuilt into a TValue here.
            ActionValue = new TValue(resultPoint.ActionValue, resultPoint.ActionValueDecimal);
        }

        public override DITResultPoint ConverToDITResultPoint()
        {
            return new DITResultContactPoint(this);
        }
    }
}
