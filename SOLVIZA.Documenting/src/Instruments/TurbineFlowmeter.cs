/*
 * Turbine flowmeter: a FlowInstrument that adds only its category and its conversion to and from
 * DITurbineFlowmeter. Every constructor argument, decimal count included, is handed to the base
 * class.
 */
using System;

using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Instruments;
using XmasCE.IO.Log;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// 涡轮流量计
    /// </summary>
    public class TurbineFlowmeter : FlowInstrument
    {

        #region properties
        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.VortexFlowmeter; }
        }
        #endregion
        #region constructor

        /// <summary>
        /// Full constructor; the transfer function, error model and decimal count are all stored by
        /// the base classes.
        /// </summary>
        public TurbineFlowmeter(string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, TRange input, TRange output, TXferFunction xferFunction, TError error,
            TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey, int decimalNum)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, decimalNum)
        {
        }

        public TurbineFlowmeter(TurbineFlowmeter device, string name, string sn)
            : base(device, name, sn)
        {
        }
        #endregion

        #region ConvertToDIInstrument
        internal TurbineFlowmeter(DITurbineFlowmeter diInstrument)
            : base(diInstrument)
        {
        }

        /// <summary>
        /// Wraps this instrument for serialization; the internal constructor above rebuilds it from
        /// the same type.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DITurbineFlowmeter(this);
        }
        #endregion
        /// <summary>
        /// Same six accuracy choices as InstantaneousFlowmeter, held in a separate array; readonly
        /// guards only the reference, not the elements.
        /// </summary>
        public static readonly float[] AccuracyArray = new float[] { 0.5f, 1f, 1.5f, 2f, 2.5f, 4f };
    }
}
