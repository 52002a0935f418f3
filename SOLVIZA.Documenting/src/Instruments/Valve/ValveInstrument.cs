/*
 * A base for valve instruments that adds no state to Instrument. Both public constructors and the
 * internal DIValveInstrument constructor pass their arguments straight to Instrument. Edit only
 * calls the base, so valve types inherit Instrument's copying and editing as they are.
 */
using System;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Module.Functions;
using SOLVIZA.Core;
using SOLVIZA.Core.Module;
using SOLVIZA.Module;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using XmasCE.Application.Core;
namespace SOLVIZA.Documenting.Instruments.Valve
{
    /// <summary>
    /// Base class for valve instrument
    /// </summary>
    [Serializable]
    public abstract class ValveInstrument : Instrument
    {
        #region Ctors
        /// <summary>
        /// The input range, output range and transfer function are all left to the caller, with no
        /// linking between them.
        /// </summary>
        public ValveInstrument(string name, string sn
            , string note, string owner
            , string location, string model, CreationFlag creationFlag
            , TRange input, TRange output, TXferFunction xferFunction
            , TError error, TTestInfo testInfo, Guid groupID
            , int resultCount, TaskFuzzySearchKey searchKey)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey)
        {

        }

        /// <summary>
        /// Everything except the new name and serial number is copied by Instrument.
        /// </summary>
        public ValveInstrument(ValveInstrument device, string name, string sn)
            : base(device, name, sn)
        {

        }
        #endregion

        #region Interface Methods

        public override void Edit(Instrument srcInstrument)
        {
            base.Edit(srcInstrument);
        }
        #endregion

        /// <summary>
        /// Internal, so only code in this assembly can rebuild an instance from a
        /// DIValveInstrument.
        /// </summary>
        internal ValveInstrument(SOLVIZA.Documenting.DataInterface.Instruments.DIValveInstrument diInstrument)
            : base(diInstrument)
        {

        }
    }
}
