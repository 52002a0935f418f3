/*
 * Serializable flow-instrument layer between DIInstrument and the concrete flowmeter types,
 * registered as protobuf-net subtypes 100 to 103. It adds one field, a decimal count, and forwards
 * every other constructor argument to DIInstrument. Concrete classes such as
 * DIInstantaneousFlowmeter add no data. They only override ConvertToInstrument to build the
 * matching domain instrument from this object.
 */
using System;
using ProtoBuf;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    [ProtoInclude(100, typeof(DIDPFlowmeter))]
    [ProtoInclude(101, typeof(DIInstantaneousFlowmeter))]
    [ProtoInclude(102, typeof(DIFlowIntegrator))]
    [ProtoInclude(103, typeof(DITurbineFlowmeter))]
    public abstract class DIFlowInstrument : DIInstrument
    {
        /// <summary>
        /// Stays 0 unless a constructor or the deserializer sets it.
        /// </summary>
        private int decimals = 0;
        /// <summary>
        /// Tag 1 is scoped to this subtype's message, separate from DIInstrument's own tags.
        /// </summary>
        [ProtoMember(1)]
        public int Decimals
        {
            get { return decimals; }
            set { decimals = value; }
        }

        public DIFlowInstrument()
            : base()
        {
        }

        /// <summary>
        /// The first nineteen arguments go unchanged to DIInstrument; only decimalNum is kept at
        /// this level.
        /// </summary>
        public DIFlowInstrument(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey,
            DateTime createTime, DateTime updateTime, int decimalNum)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
            Decimals = decimalNum;
        }

        /// <summary>
        /// The DIInstrument constructor takes the inherited values from instrument; only Decimals
        /// is copied here.
        /// </summary>
        public DIFlowInstrument(FlowInstrument instrument)
            : base(instrument)
        {
            Decimals = instrument.Decimals;
        }
    }

    [ProtoContract]
    public class DIInstantaneousFlowmeter : DIFlowInstrument
    {
        public DIInstantaneousFlowmeter()
            : base()
        {
        }

        /// <summary>
        /// Adds nothing of its own: all twenty arguments, including decimalNum, pass through to
        /// DIFlowInstrument.
        /// </summary>
        public DIInstantaneousFlowmeter(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey,
            DateTime createTime, DateTime updateTime, int decimalNum)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime, decimalNum)
        {
        }

        public DIInstantaneousFlowmeter(InstantaneousFlowmeter instrument)
            : base(instrument)
        { }

        /// <summary>
        /// Returns an InstantaneousFlowmeter built from this object, so code holding the base type
        /// gets the concrete domain type back.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new InstantaneousFlowmeter(this);
        }
    }
}
