/*
 * Temperature switch that reads through its own sensor: a TemperatureInstrument that also carries
 * switch test settings, namely set point, set action type, both deadband limits and test time.
 * These five values are copied along every path that builds or changes the instrument: the full
 * constructor, the copy constructor, Edit and the data-interface constructor. A new setting
 * therefore has to be added to all four.
 */
using System;

using XmasCE.Application.Core;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Instruments;


namespace SOLVIZA.Documenting.Instruments
{
    public class TemperatureSwitchWithSensor : TemperatureInstrument, ISwitchInstrument
    {
        #region field
        private uint _testTime;
        private TValue _setPoint;//设定点
        private SwitchSetActionType _setActionType;
        private SwitchCategory _switchCategory;
        #endregion

        #region Property
        public override InstrumentCategory InstrumentCategory
        {
            get { return SOLVIZA.Documenting.Common.InstrumentCategory.TemperatureSwitchWithSensor; }
        }

        public uint TestTime//测试时间
        {
            get { return _testTime; }
            set
            {
                _testTime = value;
            }
        }
        /// <summary>
        /// 仪表设定
        /// </summary>
        public TValue SetPoint
        {
            get { return _setPoint; }
            set
            {
                _setPoint = value;
            }
        }

        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set
            {
                _setActionType = value;
            }
        }
        /// <summary>
        /// 开关类型
        /// </summary>
        public SwitchCategory SwitchCategory
        {
            // Always TEMPERATURESWITCH, whatever category was passed at construction, so the
            // switch category does not vary per instance.
            get { return SwitchCategory.TEMPERATURESWITCH; }
        }
        /// <summary>
        /// 动作后最小死区大小
        /// </summary>
        private double _deadbandMin = 0.0;
        /// <summary>
        /// Defaults to 0.0 until a constructor or Edit sets it; DeadbandMax behaves the same way.
        /// </summary>
        public double DeadbandMin
        {
            get { return _deadbandMin; }
            set
            {
                _deadbandMin = value;
            }
        }
        /// <summary>
        /// 动作后最大死区大小
        /// </summary>
        private double _deadbandMax = 0.0;
        public double DeadbandMax
        {
            get { return _deadbandMax; }
            set
            {
                _deadbandMax = value;
            }
        }
        #endregion

        #region constructor TemperatureSwitchInstrument

        /// <summary>
        /// The input range doubles as the output range, and a new TSwitchXferFunction is always
        /// used, so a switch gets no separate output scale or caller-chosen transfer function.
        /// Sensor and cold-junction settings go on to TemperatureInstrument.
        /// </summary>
        public TemperatureSwitchWithSensor(string name, string sn, string note, string owner, string location,
          string model, CreationFlag creationFlag, TRange input, TError error,
            TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey, bool isTC, string sensorName, string sensorSN
            , bool innerCjc, SOLVIZA.Module.ChannelConfigs.CJCType cjcType, string cjcSensorName, string cjcSensorSN, float fixedCjc, Wires wire, TValue setpoint, SwitchSetActionType setActionType, SwitchCategory category, double dbMin, double dbMax,uint testTime)
            : base(name, sn, note, owner, location, model, creationFlag, input, input, new TSwitchXferFunction(), error, testInfo, groupID, resultCount, searchKey, isTC, sensorName, sensorSN, innerCjc, cjcType, fixedCjc, cjcSensorName, cjcSensorSN, wire)
        {
            SetPoint = setpoint;
            SetActionType = setActionType;
            DeadbandMin = dbMin;
            DeadbandMax = dbMax;
            TestTime = testTime;
        }


        public TemperatureSwitchWithSensor(TemperatureSwitchWithSensor device, string name, string sn)
            : base(device, name, sn)
        {
            SetPoint = device.SetPoint;
            SetActionType = device.SetActionType;
            DeadbandMin = device.DeadbandMin;
            DeadbandMax = device.DeadbandMax;
            TestTime = device.TestTime;
        }
        #endregion

        #region method Edit(TInstrumentInfo srcInstrument)
		/// <summary>
		/// Copies the switch settings only when the source is the same type, then lets base.Edit
		/// handle the shared instrument data for any source.
		/// </summary>
		public override void Edit(Instrument srcInstrument)
        {
            TemperatureSwitchWithSensor info = srcInstrument as TemperatureSwitchWithSensor;
            if (info != null)
            {
                SetPoint = info.SetPoint;
                SetActionType = info.SetActionType;
                DeadbandMin = info.DeadbandMin;
                DeadbandMax = info.DeadbandMax;
                TestTime = info.TestTime;
            }
            base.Edit(srcInstrument);

        }
        #endregion

        #region ConvertToDIInstrument
        internal TemperatureSwitchWithSensor(DITemperatureSwitchWithSensor diInstrument)
            : base(diInstrument)
        {
            // The explicit cast turns the stored set point into a TValue; the other four settings
            // are copied as they are.
            SetPoint = (TValue)diInstrument.SetPoint;
            SetActionType = diInstrument.SetActionType;
            DeadbandMin = diInstrument.DeadbandMin;
            DeadbandMax = diInstrument.DeadbandMax;
            TestTime = diInstrument.TestTime;
        }

        /// <summary>
        /// Counterpart of the internal constructor above, producing the data-interface form that it
        /// reads back.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DITemperatureSwitchWithSensor(this);
        }
        #endregion

    }
}
