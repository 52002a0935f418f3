/*
 * Abstract loop-instrument layer over DIInstrument that registers the loop kinds as protobuf-net
 * subtypes 200 to 203 and holds no data of its own. Its constructors pass their arguments straight
 * to DIInstrument. DILoopDisplayer is one concrete kind. It likewise only forwards constructor
 * arguments and overrides ConvertToInstrument to build a LoopDisplayer.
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
    /// <summary>
    /// Subtype tags 200 to 203 must keep their values, or stored instruments would no longer
    /// deserialize as the same loop kind.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200, typeof(DILoopDisplayer))]
    [ProtoInclude(201, typeof(DILoopTransmitter))]
    [ProtoInclude(202, typeof(DILimitSwitch))]
    [ProtoInclude(203, typeof(DISignalIsolator))]
    public abstract class DILoopInstrument : DIInstrument
    {
        public DILoopInstrument()
            : base()
        {
        }

        /// <summary>
        /// All nineteen arguments are forwarded in the order DIInstrument expects, with nothing
        /// stored at this level.
        /// </summary>
        public DILoopInstrument(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey,
            DateTime createTime, DateTime updateTime)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
        }

        public DILoopInstrument(LoopInstrument instrument)
            : base(instrument)
        { }
    }

    [ProtoContract]
    public class DILoopDisplayer : DILoopInstrument
    {
        public DILoopDisplayer()
            : base()
        {
        }

        /// <summary>
        /// Same pass-through as the loop base; no displayer-specific values exist to store.
        /// </summary>
        public DILoopDisplayer(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey,
            DateTime createTime, DateTime updateTime)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
        }

        public DILoopDisplayer(LoopDisplayer instrument)
            : base(instrument)
        { }

        /// <summary>
        /// Builds a LoopDisplayer from this object, giving the domain-side type for this kind.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new LoopDisplayer(this);
        }
    }
}
