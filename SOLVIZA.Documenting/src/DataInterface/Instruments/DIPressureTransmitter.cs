/*
 * Serializable form of a pressure transmitter: on top of the pressure DI data, it holds the
 * transmitter type and the HART process type. A PressureTransmitter becomes this form through the
 * copy constructor. ConvertToInstrument turns it back by passing this object to the
 * PressureTransmitter constructor.
 */
using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Instruments;
using ProtoBuf;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Search;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DIPressureTransmitter : DIPressureInstrument
    {
        /// <summary>
        /// Analog and NULL are the values an object created by the parameterless constructor keeps
        /// until the serializer or a caller sets these properties.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;
        private HARTProcessType _hartProcessType = HARTProcessType.NULL;
        
        [ProtoMember(1)]
        public TransmitterType TransmitterType
        {
            get { return _transmitterType; }
            set { _transmitterType = value; }
        }
        
        [ProtoMember(2)]
        public HARTProcessType HartProcessType
        {
            get { return _hartProcessType; }
            set { _hartProcessType = value; }
        }

        public DIPressureTransmitter(){}

        /// <summary>
        /// Takes the 19 shared arguments and PType in the base order, then the two
        /// transmitter-specific values last.
        /// </summary>
        public DIPressureTransmitter(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime, DIPressureType pType, TransmitterType transmitterType,HARTProcessType hartProcessType)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime, pType)
        {
                TransmitterType = transmitterType;
                HartProcessType = hartProcessType;
        }

        /// <summary>
        /// The base constructors copy the shared and pressure fields first; only the two
        /// transmitter values are copied here.
        /// </summary>
        public DIPressureTransmitter(PressureTransmitter instrument)
            : base(instrument)
        {
            TransmitterType = instrument.TransmitterType;
            HartProcessType = instrument.HartProcessType;
        }

        /// <summary>
        /// Reached through the base class's implicit conversion to Instrument; each call constructs
        /// a new PressureTransmitter from this object.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new PressureTransmitter(this);
        }
    }
}
