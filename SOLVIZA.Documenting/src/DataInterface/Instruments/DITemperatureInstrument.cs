/*
 * Holds the serializable form of a temperature instrument: a thermocouple flag, the identity of
 * the temperature sensor, cold-junction settings and wiring, on top of the fields DIInstrument
 * carries. Objects come from explicit values, from a TemperatureInstrument, or from the
 * parameterless constructor during deserialization. Each constructor hands the common fields to
 * the base constructor first, and then sets the temperature-specific ones. Six concrete subtypes
 * are registered through ProtoInclude, so one of them can be serialized and read back through this
 * base type.
 */
using System;
using ProtoBuf;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.Instruments;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// Tags 200 to 205 are numbered in this class's own field space, apart from DIInstrument's.
    /// They share that space with ProtoMember 1 to 8 below, so a new member or subtype needs an
    /// unused number.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200, typeof(DITemperatureIndicator))]
    [ProtoInclude(201, typeof(DITemperatureTransmitter))]
    [ProtoInclude(202, typeof(DITemperatureSwitch))]
    [ProtoInclude(203, typeof(DITemperatureSwitchWithSensor))]
    [ProtoInclude(204, typeof(DITemperatureTransmitterWithSensor))]
    [ProtoInclude(205, typeof(DITemperatureIndicatorWithSensor))]
    public abstract class DITemperatureInstrument : DIInstrument
    {
        /// <summary>
        /// Defaults are: not a thermocouple, an External cold junction, a fixed value of 0.0 and
        /// four-wire. The parameterless constructor keeps these values until deserialized members
        /// overwrite them.
        /// </summary>
        private bool _isTC = false;
        private CJCType _CJCType = CJCType.External;
        /// <summary>
        /// This value only matters when CJCType is Fixed. The two value-taking constructors leave
        /// it at 0.0 for any other CJC type.
        /// </summary>
        private float _cjcFixedValue = (float)0.0;
        private Wires _wire = Wires.FourWire;
        /// <summary>
        /// The four string fields start as null. The constructors copy whatever they are given,
        /// including null or empty strings.
        /// </summary>
        private string _tSensorName;
        private string _tSensorSN;
        private string _CJCSensorName;
        private string _CJCSensorSN;

        /// <summary>
        /// ProtoMember numbers 1 to 8 identify these properties in serialized data. If one is
        /// renumbered, data written earlier will no longer map to the same property.
        /// </summary>
        [ProtoMember(1)]
        public bool IsTC
        {
            get { return _isTC; }
            set { _isTC = value; }
        }

        [ProtoMember(2)]
        public string TSensorName
        {
            get { return _tSensorName; }
            set { _tSensorName = value; }
        }

        [ProtoMember(3)]
        public string TSensorSN
        {
            get { return _tSensorSN; }
            set { _tSensorSN = value; }
        }

        [ProtoMember(4)]
        public CJCType CJCType
        {
            get { return _CJCType; }
            set { _CJCType = value; }
        }

        [ProtoMember(5)]
        public float CjcFixedValue
        {
            get { return _cjcFixedValue; }
            set { _cjcFixedValue = value; }
        }
        [ProtoMember(6)]
        public Wires Wire
        {
            get { return _wire; }
            set { _wire = value; }
        }

        [ProtoMember(7)]
        public string CJCSensorName
        {
            get { return _CJCSensorName; }
            set { _CJCSensorName = value; }
        }

        [ProtoMember(8)]
        public string CJCSensorSN
        {
            get { return _CJCSensorSN; }
            set { _CJCSensorSN = value; }
        }

        /// <summary>
        /// Gives the serializer an instance to fill. Every field keeps its initializer value until
        /// a member is read.
        /// </summary>
        public DITemperatureInstrument() { }

        /// <summary>
        /// CJCType is assigned before the check below, so the test sees the new value.
        /// CjcFixedValue is taken only for a Fixed cold junction. Otherwise it keeps its initial
        /// 0.0, whatever fixedCjc holds.
        /// </summary>
        public DITemperatureInstrument(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime,
            bool isTC, string sensorName, string sensorSN, CJCType cjcType, float fixedCjc, Wires wire, string cjcSensorName, string cjcSensorSN)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
            IsTC = isTC;
            TSensorName = sensorName;
            TSensorSN = sensorSN;
            Wire = wire;
            CJCType = cjcType;
            CJCSensorName = cjcSensorName;
            CJCSensorSN = cjcSensorSN;
            if (CJCType == CJCType.Fixed)
            {
                CjcFixedValue = fixedCjc;
            }
        }

        /// <summary>
        /// Same rule as the other constructor: CjcFixedValue is copied only when the instrument's
        /// CJCType is Fixed, and it stays 0.0 otherwise.
        /// </summary>
        public DITemperatureInstrument(TemperatureInstrument instrument)
            : base(instrument)
        {
            // At this point base(instrument) has already copied the common instrument fields.
            // These lines copy only the temperature-specific ones.
            IsTC = instrument.IsTC;
            TSensorName = instrument.TSensorName;
            TSensorSN = instrument.TSensorSN;
            Wire = instrument.Wire;
            CJCType = instrument.CJCType;
            CJCSensorName = instrument.CJCSensorName;
            CJCSensorSN = instrument.CJCSensorSN;
            // Example: if the source has CJCType Internal and CjcFixedValue 25.0, this branch is
            // skipped and the new object keeps 0.0. With CJCType Fixed, the 25.0 is carried over.
            if (CJCType == CJCType.Fixed)
            {
                CjcFixedValue = instrument.CjcFixedValue;
            }
        }
    }
}
