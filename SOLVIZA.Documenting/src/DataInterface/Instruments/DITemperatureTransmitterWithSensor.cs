/*
 * Holds the protobuf-serializable data form of a temperature transmitter with sensor. It adds a
 * transmitter type and a HART process type to the temperature-instrument data kept by the base
 * class. One constructor copies these from a TemperatureTransmitterWithSensor, and
 * ConvertToInstrument builds that type back from this object, so data can move both ways between
 * the two forms.
 */
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using ProtoBuf;
using System;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DITemperatureTransmitterWithSensor : DITemperatureInstrument
    {
        /// <summary>
        /// The initializers give Analog and Steps whenever the constructor that is used does not
        /// set these fields.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;
        /// <summary>
        /// Protobuf tags 1 and 2 identify these two fields in serialized data, so changing them
        /// stops stored data from being read back into the right members.
        /// </summary>
        [ProtoMember(1)]
        public TransmitterType TransmitterType
        {
            get { return _transmitterType; }
            set { _transmitterType = value; }
        }

        private HARTProcessType _hartProcessType = HARTProcessType.Steps;
        [ProtoMember(2)]
        public HARTProcessType HartProcessType
        {
            get { return _hartProcessType; }
            set { _hartProcessType = value; }
        }

        /// <summary>
        /// Creates an instance with no arguments, leaving both fields at their initializer
        /// defaults.
        /// </summary>
        public DITemperatureTransmitterWithSensor() : base() { }

        public DITemperatureTransmitterWithSensor(Guid id,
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

            bool isTC,
            string sensorName,
            string sensorSN,
            CJCType cjcType,
            float fixedCjc,
            Wires wire,
            string cjcSensorName,
            string cjcSensorSN,
            TransmitterType transmitterType,
            HARTProcessType hartProcessType)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, createTime, updateTime,
                  isTC, sensorName, sensorSN, cjcType, fixedCjc, wire, cjcSensorName, cjcSensorSN)
        {
            // All shared fields go to the base constructor; only the two transmitter-specific
            // values are set here.
            TransmitterType = transmitterType;
            HartProcessType = hartProcessType;
        }

        public DITemperatureTransmitterWithSensor(TemperatureTransmitterWithSensor instrument) : base(instrument)
        {
            TransmitterType = instrument.TransmitterType;
            HartProcessType = instrument.HartProcessType;
        }

        public override Instrument ConvertToInstrument()
        {
            // Passes this object to the TemperatureTransmitterWithSensor constructor, the reverse
            // of the constructor above.
            return new TemperatureTransmitterWithSensor(this);
        }
    }
}
