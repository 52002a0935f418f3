/*
 * A differential pressure flowmeter instrument. It is a FlowInstrument that reports its category
 * as DPFlowmeter and leaves the ranges, transfer function, error, test settings and search data to
 * the base class. It has a full constructor and a duplicating constructor that takes a new name
 * and serial number. An internal constructor and ConvertToDIInstrument map to and from
 * DIDPFlowmeter.
 */
using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using ProtoBuf;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// Flowmeter.
    /// </summary>
    public class DPFlowmeter : FlowInstrument
    {
        /// <summary>
        /// Range available accuracies.
        /// </summary>
        public static readonly float[] AccuracyArray = new float[] { 0.5f, 1f, 1.5f, 2f, 2.5f, 4f };
        /// <summary>
        /// The category is fixed for this type and is not stored.
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.DPFlowmeter; }
        }

        #region Construction
        /// <summary>
        /// Create a new instance of DPFlowmeter.
        /// </summary>
        public DPFlowmeter(String name, String sn, String note, String owner, String location, String model,
            CreationFlag creationFlag, TRange input, TRange output, TXferFunction xferFunction, TError error,
            TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, 
            xferFunction, error, testInfo, groupID, resultCount, searchKey, 0)
        {
        }
        #endregion Construction

        #region Duplicate
        // New duplication.
        public DPFlowmeter(DPFlowmeter device, String name, String sn)
            : base(device, name, sn)
        {
        }
        #endregion Duplicate

        /// <summary>
        /// Internal, so only code in this assembly can build the instrument from DIDPFlowmeter.
        /// </summary>
        internal DPFlowmeter(DIDPFlowmeter diInstrument)
            : base(diInstrument)
        { }
        /// <summary>
        /// Returns the DIDPFlowmeter form, the reverse of the internal constructor.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DIDPFlowmeter(this);
        }
    }
}
