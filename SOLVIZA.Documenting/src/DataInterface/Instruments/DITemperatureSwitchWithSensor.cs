/*
 * Serializable temperature switch with a sensor, built on DITemperatureInstrument. It adds a set
 * point with its decimal count, a set action type, a deadband range and a test time. The sensor
 * and cold-junction arguments go to the base constructor, and the switch fields are set
 * afterwards. The domain TemperatureSwitchWithSensor holds the set point as one value with
 * decimals; that value is split into two fields here and passed back through ConvertToInstrument.
 */
using System;
using ProtoBuf;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ChannelConfigs;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DITemperatureSwitchWithSensor : DITemperatureInstrument
    {
        #region Member
        private double _setPoint;
        private int _setpointDecimals;
        /// <summary>
        /// Both deadband limits start at 0 and keep that value unless a constructor or the
        /// deserializer supplies one.
        /// </summary>
        private double _deadbandMin = 0;
        private double _deadbandMax = 0;
        private SwitchSetActionType _setActionType;
        /// <summary>
        /// Only ever assigned Analog, through the SwitchCategory setter, and the getter does not
        /// read it.
        /// </summary>
        private SwitchCategory _switchCategory;
        private uint _testTime;
        #endregion

        #region Property
        /// <summary>
        /// Gets or sets the set point.
        /// </summary>
        /// <value>The set point.</value>
        [ProtoMember(1)]
        public double SetPoint
        {
            get { return _setPoint; }
            set { _setPoint = value; }
        }

        /// <summary>
        /// Gets or sets the setpoint decimals.
        /// </summary>
        /// <value>The setpoint decimals.</value>
        [ProtoMember(2)]
        public int SetpointDecimals
        {
            get { return _setpointDecimals; }
            set { _setpointDecimals = value; }
        }

        /// <summary>
        /// Gets or sets the type of the set action.
        /// </summary>
        /// <value>The type of the set action.</value>
        [ProtoMember(3)]
        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set { _setActionType = value; }
        }

        /// <summary>
        /// Gets or sets the switch category.
        /// </summary>
        /// <value>The switch category.</value>
        [ProtoMember(4)]
        public SwitchCategory SwitchCategory
        {
            // The getter returns Analog whatever is stored, and the setter ignores its argument,
            // so field 4 reads back as Analog for every instance.
            get { return SwitchCategory.Analog; }
            set { _switchCategory = SwitchCategory.Analog; }
        }

        /// <summary>
        /// Gets or sets the deadband min.
        /// </summary>
        /// <value>The deadband min.</value>
        [ProtoMember(5)]
        public double DeadbandMin
        {
            get { return _deadbandMin; }
            set { _deadbandMin = value; }
        }

        /// <summary>
        /// Gets or sets the deadband max.
        /// </summary>
        /// <value>The deadband max.</value>
        [ProtoMember(6)]
        public double DeadbandMax
        {
            get { return _deadbandMax; }
            set { _deadbandMax = value; }
        }

        /// <summary>
        /// Gets or sets the test time.
        /// </summary>
        /// <value>The test time.</value>
        [ProtoMember(7)]
        public uint TestTime
        {
            get { return _testTime; }
            set { _testTime = value; }
        }
        #endregion

        #region Constructor
        public DITemperatureSwitchWithSensor()
        { }

        /// <summary>
        /// Arguments up to cjcSensorSN go to DITemperatureInstrument; here innerCjc is typed
        /// CJCType and fixedCjc is a float.
        /// </summary>
        public DITemperatureSwitchWithSensor(Guid id, string name, string sn, string note, string owner, string location,
            string model, CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output,
            DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey,
            DateTime createTime, DateTime updateTime, bool isTC, string sensorName, string sensorSN, CJCType innerCjc, float fixedCjc,
            Wires wire, string cjcSensorName, string cjcSensorSN, double setpoint, int setpointDecimals, SwitchSetActionType setActionType,
            double dbMin, double dbMax, uint testTime)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output,
            xferFunction, error, testInfo, groupID, resultCount, searchKey,
            createTime, updateTime, isTC, sensorName, sensorSN, innerCjc, fixedCjc, wire, cjcSensorName, cjcSensorSN)
        {
            // Values are stored as given; nothing checks that DeadbandMin does not exceed
            // DeadbandMax, or relates SetpointDecimals to SetPoint.
            SetPoint = setpoint;
            SetpointDecimals = setpointDecimals;
            SetActionType = setActionType;
            DeadbandMin = dbMin;
            DeadbandMax = dbMax;
            TestTime = testTime;
        }

        public DITemperatureSwitchWithSensor(TemperatureSwitchWithSensor instrument)
            : base(instrument)
        {
            // The set point is split into its number and decimal count. For example, 100.0 with 1
            // decimal becomes SetPoint 100.0 and SetpointDecimals 1.
            SetPoint = instrument.SetPoint.Value;
            SetpointDecimals = instrument.SetPoint.Decimals;
            SetActionType = instrument.SetActionType;
            // Deadband limits and test time are copied unchanged.
            DeadbandMin = instrument.DeadbandMin;
            DeadbandMax = instrument.DeadbandMax;
            TestTime = instrument.TestTime;
        }

        /// <summary>
        /// Builds a TemperatureSwitchWithSensor from this object, so a base-typed reference
        /// converts to the concrete domain switch.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new TemperatureSwitchWithSensor(this);
        }
        #endregion
    }
}
