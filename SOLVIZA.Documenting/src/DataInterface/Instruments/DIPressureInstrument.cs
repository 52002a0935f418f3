/*
 * Adds the pressure type to the shared DI instrument data and serves as the serialization parent
 * of the pressure DI subclasses, which are identified by ProtoInclude tags 200 to 205.
 */
using System;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Common;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.Instruments;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    [ProtoInclude(200,typeof(DIPressureDialGauge))]
    [ProtoInclude(201, typeof(DIPressureTransmitter))]
    [ProtoInclude(202, typeof(DIPressureDigitalGauge))]
    [ProtoInclude(203, typeof(DIPressureSwitch))]
    [ProtoInclude(204, typeof(DIIPConverter))]
    [ProtoInclude(205, typeof(DIPressureSensor))]
    public abstract class DIPressureInstrument : DIInstrument
    {
        /// <summary>
        /// A new object starts with G until a constructor or the serializer sets PType.
        /// </summary>
        private DIPressureType _pType = DIPressureType.G;
        
        /// <summary>
        /// Member number 1 belongs to this subtype's own nested message in protobuf-net, so it does
        /// not clash with the base's member 1.
        /// </summary>
        [ProtoMember(1)]
        public DIPressureType PType
        {
            get { return _pType; }
            set { _pType = value; }
        }
        public DIPressureInstrument(){}
        public DIPressureInstrument(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime, DIPressureType pType)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
            PType = pType;
        }

        /// <summary>
        /// Copies the shared fields through the base constructor, then takes PType from the source
        /// pressure instrument.
        /// </summary>
        public DIPressureInstrument(PressureInstrument instrument)
            : base(instrument) 
        {
            this._pType = DIPressureType.G;
            PType = instrument.PType;
        }
    }
}
