/*
 * Abstract data-interface base for valve instruments, serialized with protobuf-net. It adds no
 * fields of its own: its constructors hand their arguments to DIInstrument, and the ProtoInclude
 * attribute lets a stored valve record come back as its concrete subtype.
 */
using System;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.Instruments.Valve;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// Field number 200 tags DIValveOpening data inside a serialized DIValveInstrument; changing it
    /// stops existing data from being read back as that subtype.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200, typeof(DIValveOpening))]
    public abstract class DIValveInstrument : DIInstrument
    {
        /// <summary>
        /// Parameterless constructor for the deserialization path.
        /// </summary>
        public DIValveInstrument() { }
        public DIValveInstrument(Guid id,
            string name,
            string sn,
            string note,
            string owner,
            string location,
            string model,
            CreationFlag creationFlag,
            InstrumentCategory category,
            DITRange input,
            DITRange output,
            DIXferFunction xferFunction,
            DITError error,
            DITTestInfo testInfo,
            Guid groupID,
            int resultCount,
            DITaskFuzzySearchKey searchKey,
            DateTime createTime,
            DateTime updateTime)
            : base(id, name, sn, note, owner, location, model, creationFlag,category,
            input,output,xferFunction,error,testInfo,
                groupID, resultCount, searchKey, createTime, updateTime) { }

        /// <summary>
        /// Copies the common instrument data from the domain valve instrument through DIInstrument.
        /// </summary>
        public DIValveInstrument(ValveInstrument instrument)
            : base(instrument) { }
    }
}
