/*
 * Abstract base for flow instruments that adds a decimal-place count to Instrument. It keeps that
 * count in step along each path by which an instrument is built or changed: the full constructor,
 * the copy constructor, Edit and the data-interface constructor.
 */
using System;
using XmasCE.IO.Log;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Search;

namespace SOLVIZA.Documenting.Instruments
{
    public abstract class FlowInstrument : Instrument
    {
        #region properties
        public int Decimals
        {
            get { return decimals; }
            set { decimals = value; }
        }
        /// <summary>
        /// Starts at 0 until a constructor sets it.
        /// </summary>
        private int decimals = 0;
        #endregion
        #region constructor

        public FlowInstrument(string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, TRange input, TRange output, TXferFunction xferFunction, TError error,
            TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey, int decimalNum)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey)
        {
            Decimals = decimalNum;
        }

        public FlowInstrument(FlowInstrument device, string name, string sn)
            : base(device, name, sn)
        {
            Decimals = device.Decimals;
        }
        #endregion

        #region method Edit(TInstrumentInfo srcInstrument)
        /// <summary>
        /// Decimals is copied only when the source is also a FlowInstrument; base.Edit runs
        /// afterwards for any source.
        /// </summary>
        public override void Edit(Instrument srcInstrument)
        {
            FlowInstrument info = srcInstrument as FlowInstrument;
            if (info != null)
            {
                Decimals = info.Decimals;
            }
            base.Edit(srcInstrument);
        } 
        #endregion

        #region ConvertToDIInstrument
        internal FlowInstrument(DIFlowInstrument diInstrument)
            : base(diInstrument)
        {
            Decimals = diInstrument.Decimals;
            // Writes the restored decimal count to the info log after each load from the
            // data-interface form.
            LogHelper.WriteInfo(typeof(int), "---" + Decimals.ToString());
        }
        #endregion

    }
}
