/*
 * Concrete serializable digital pressure gauge that adds no fields to DIPressureInstrument. Its
 * constructors forward everything, including the pressure type, to the base class.
 * ConvertToInstrument turns it back into a PressureDigitalGauge.
 */
using System;
using ProtoBuf;
using System.Xml.Serialization;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DIPressureDigitalGauge : DIPressureInstrument
    {
        public DIPressureDigitalGauge()
            : base()
        {
        }

        /// <summary>
        /// pType is the one argument beyond the shared instrument set, and DIPressureInstrument
        /// handles it.
        /// </summary>
        public DIPressureDigitalGauge(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey,
            DateTime createTime, DateTime updateTime, DIPressureType pType)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime, pType)
        {
        }

        public DIPressureDigitalGauge(PressureDigitalGauge instrument)
            : base(instrument)
        { }

        /// <summary>
        /// Override that lets code holding a base-typed instrument get a PressureDigitalGauge.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new PressureDigitalGauge(this);
        }
    }
}
