using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using System.Xml.Serialization;
using XmasCE.Application.Core;
using System.Resources;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Module.ChannelConfigs;
using System.Runtime.InteropServices;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// Domain model of a temperature switch. It is stored through DITemperatureSwitch and read back
    /// by the internal constructor, so a new field needs handling in both.
    /// </summary>
    public class TemperatureSwitch : TemperatureInstrument, ISwitchInstrument
    {
        #region Member
        private uint _testTime;
        private TValue _setPoint;
        private SwitchSetActionType _setActionType;
        private SwitchCategory _switchCategory;
        #endregion

        #region Property
        public override InstrumentCategory InstrumentCategory
        {
            // The category is fixed by the type and cannot be set.
            get { return InstrumentCategory.TemperatureSwitch; }
        }

        /// <summary>
        /// Gets or sets the test time.
        /// </summary>
        /// <value>The test time.</value>
        public uint TestTime
        {
            get { return _testTime; }
            set { _testTime = value; }
        }

        /// <summary>
        /// Gets the set point.
        /// </summary>
        /// <value>The set point.</value>
        public TValue SetPoint
        {
            get { return _setPoint; }
            set { _setPoint = value; }
        }

        /// <summary>
        /// Gets or sets the type of the set action.
        /// </summary>
        /// <value>The type of the set action.</value>
        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set { _setActionType = value; }
        }

        ///<summary>
        /// Gets the switch category.
        /// </summary>
        /// <value>The switch category.</value>
        public SwitchCategory SwitchCategory
        {
            // Always Analog; there is no setter.
            get { return SwitchCategory.Analog; }
        }

        // Gets Deadband or hysteresis minimum value
        private double _deadbandMin = 0;        
        /// <summary>
        /// Both deadband limits default to 0 until a constructor or Edit sets them.
        /// </summary>
        public double DeadbandMin
        {
            get { return _deadbandMin; }
            set { _deadbandMin = value; }
        }

        // Gets Deadband or hysteresis maximum value
        private double _deadbandMax = 0;        
        public double DeadbandMax
        {
            get { return _deadbandMax; }
            set { _deadbandMax = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureSwitch"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="sn">The serial number.</param>
        /// <param name="note">The note.</param>
        /// <param name="owner">The owner of the instrument.</param>
        /// <param name="location">The location.</param>
        /// <param name="model">The model.</param>
        /// <param name="input">The input range.</param>
        /// <param name="error">The error.</param>
        /// <param name="setpoint">The setpoint value.</param>
        /// <param name="setActionType">Set action type of the instrument.</param>
        /// <param name="dbMin">Deadband Min value</param>
        /// <param name="dbMax">Deadband Max value</param>
        /// <param name="testTime">The test time.</param>
        public TemperatureSwitch(string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag,
            TRange input, TError error, TTestInfo testInfo, Guid groupID, int resultCount,
            SOLVIZA.Documenting.Search.TaskFuzzySearchKey searchKey,
            bool isTC, string sensorName, string sensorSN, bool innerCjc, CJCType cjcType, string cjcSensorName,
            string cjcSensorSN, float fixedCjc, Wires wire, TValue setpoint,
            SwitchSetActionType setActionType, SwitchCategory category, double dbMin, double dbMax, uint testTime)
            : base(name, sn, note, owner, location, model, creationFlag, input, input,
            new TSwitchXferFunction(), error, testInfo, groupID, resultCount, searchKey, isTC, sensorName, sensorSN, innerCjc, cjcType, fixedCjc, cjcSensorName,
            cjcSensorSN, wire)
        {
            // The base call passes the input range as both the input and the output range and
            // always uses a new TSwitchXferFunction, so the caller cannot choose either.
            SetPoint = setpoint;
            SetActionType = setActionType;
            DeadbandMin = dbMin;
            DeadbandMax = dbMax;
            TestTime = testTime;
        }

        /// <summary>
        /// Copies the switch settings from an existing device; the base receives the new name and
        /// serial number.
        /// </summary>
        public TemperatureSwitch(TemperatureSwitch device, string name, string sn)
            : base(device, name, sn)
        {
            SetPoint = device.SetPoint;
            SetActionType = device.SetActionType;
            DeadbandMin = device.DeadbandMin;
            DeadbandMax = device.DeadbandMax;
            TestTime = device.TestTime;
        }

        /// <summary>
        /// Switch fields are copied only when the source is a TemperatureSwitch. base.Edit is still
        /// called for a source of any other type.
        /// </summary>
        public override void Edit(Instrument srcInstrument)
        {
            TemperatureSwitch sw = srcInstrument as TemperatureSwitch;
            if (sw != null)
            {
                SetPoint = sw.SetPoint;
                SetActionType = sw.SetActionType;
                DeadbandMin = sw.DeadbandMin;
                DeadbandMax = sw.DeadbandMax;
                TestTime = sw.TestTime;
            }
            base.Edit(srcInstrument);
        }

        /// <summary>
        /// The cast selects the base constructor that takes DITemperatureInstrument, so the base
        /// reads the shared temperature fields before the switch fields are set here.
        /// </summary>
        internal TemperatureSwitch(DITemperatureSwitch diInstrument)
            : base((DITemperatureInstrument)diInstrument)
        {
            this.SetPoint = diInstrument.SetPoint;
            this.SetActionType = diInstrument.SetActionType;
            this.DeadbandMin = diInstrument.DeadbandMin;
            this.DeadbandMax = diInstrument.DeadbandMax;
            this.TestTime = diInstrument.TestTime;
        }
        #endregion

        /// <summary>
        /// Produces the data-interface form used for storage; the internal constructor handles the
        /// reverse direction.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DITemperatureSwitch(this);
        }
    }
}
