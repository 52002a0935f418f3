/*
 * Data-interface form of a pressure sensor, marked for protobuf-net serialization, that converts
 * to and from the domain PressureSensor. All stored state is handled by DIPressureInstrument; this
 * class only forwards constructor arguments and names the concrete domain type for the way back.
 */
using System;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.Instruments.Pressure;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    class DIPressureSensor : DIPressureInstrument
    {
        /// <summary>
        /// Parameterless constructor for protobuf-net to call when it rebuilds the object from
        /// stored data.
        /// </summary>
        public DIPressureSensor() { }
        /// <summary>
        /// Forwards every argument, including the pressure type, to the base in the same order;
        /// nothing is stored here.
        /// </summary>
        public DIPressureSensor(Guid id,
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
            DateTime updateTime,
            DIPressureType pType)
            : base(id, name, sn, note, owner, location, model,
            creationFlag, category, input, output, xferFunction, error, testInfo,
                groupID, resultCount, searchKey, createTime, updateTime, pType) { }

        public DIPressureSensor(PressureSensor instrument) :base(instrument) { }
        /// <summary>
        /// Counterpart of the PressureSensor constructor: it builds a new domain PressureSensor
        /// from this data object rather than another pressure instrument type.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new PressureSensor(this);
        }
    }
}
