/*
 * Marks a loop instrument as a transmitter in serialized form and adds no data of its own: every
 * value lives in DILoopInstrument. The constructors forward their arguments unchanged to the base.
 * ConvertToInstrument turns the object back into a LoopTransmitter, so the concrete type chosen
 * here decides which domain class comes back.
 */
using System;

using ProtoBuf;

using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Module.Functions;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DILoopTransmitter : DILoopInstrument
    {
        public DILoopTransmitter() { }

        /// <summary>
        /// All nineteen arguments pass to the base in the order they are declared.
        /// </summary>
        public DILoopTransmitter(Guid id, String name, String sn, String note, String owner, String location,
            String model, CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output,
            DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime)
            : base(id, name, sn, note, owner, location, model,
            creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey,
            createTime, updateTime)
        {
        }

        public DILoopTransmitter(LoopTransmitter instrument)
            : base(instrument)
        {
        }

        public override Instrument ConvertToInstrument()
        {
            return new LoopTransmitter(this);
        }
    }
}
