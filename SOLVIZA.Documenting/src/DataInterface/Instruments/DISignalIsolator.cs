/*
 * Data-interface form of a signal isolator. Every stored field and its serialization come from
 * DILoopInstrument, and this class only adds constructors and the conversion back to a
 * SignalIsolator.
 */
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Instruments;
using ProtoBuf;
using System;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DISignalIsolator : DILoopInstrument
    {
        /// <summary>
        /// Protobuf-net uses this parameterless constructor when deserializing.
        /// </summary>
        public DISignalIsolator()
        {
        }

        public DISignalIsolator(Guid id, string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime)
        : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
        }

        public DISignalIsolator(SignalIsolator instrument)
            : base(instrument)
        {
        }

        /// <summary>
        /// Builds a new SignalIsolator from this data object each time it is called.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new SignalIsolator(this);
        }

    }
}
