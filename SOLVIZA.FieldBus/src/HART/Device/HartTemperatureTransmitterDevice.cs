/*
 * Holds the cached readings, limits and settings of a two-sensor temperature transmitter and
 * exposes them through virtual properties. Every cache starts with its status Bad, at NaN for
 * floats and 0 for integers. A driver's reply parsers refill the caches after the base class
 * dispatches a reply to them. The getters here return the cached Value without checking its
 * status, and every setter throws. Name lookups fall back to the decimal text of a code, and the
 * trim queries report no data, so a device without a driver still answers every member without
 * sending a command.
 */
using System.Collections.Generic;
using SOLVIZA.FieldBus.HART.Common;
using SOLVIZA.FieldBus.HARTDD;
using XmasCE.Formulae.Temperature;

namespace SOLVIZA.FieldBus.HART.Device
{
    /// <summary>Progress of a long device operation (a sensor trim), in percent.</summary>
    public delegate void NotifyProcedureEventHandler(int percent);

    /// <summary>
    /// A temperature transmitter with up to two sensors. The values of each sensor are cached in
    /// the _i..._01 and _i..._02 fields, which a driver (VDD) of the device fills from the replies
    /// to its own commands (registered in TemperatureSensorsCommandParsers) and returns through
    /// the properties it overrides. Here a property returns the cached value, and a write,
    /// having no command of its own, fails as a command the device does not have (64).
    /// </summary>
    public class HartTemperatureTransmitterDevice : HartDDDevice
    {
        #region Parameters
        /// <summary>
        /// The one-argument HValueStatus constructor marks each of these caches Bad. A float getter
        /// therefore gives NaN and a byte or uint getter gives 0 until a driver's parser stores a
        /// reply.
        /// </summary>
        protected HValueStatus<float> _iSensor_Value_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Lower_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Upper_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Min_Span_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Damping_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_2Wire_Offset_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iCJC_Fixed_Value_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Lower_Min_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Lower_Max_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Upper_Min_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Upper_Max_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Min_Span_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Lower_Trim_Point_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Upper_Trim_Point_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Lower_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Upper_Limit_01 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<byte> _iSensor_Status_01 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iSensor_Unit_01 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iSensor_Type_01 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iWire_01 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iCJC_Type_01 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iCJC_Unit_01 = new HValueStatus<byte>(0);
        protected HValueStatus<uint> _iSensor_SN_01 = new HValueStatus<uint>(0);
        /// <summary>
        /// The sensor 2 caches repeat the sensor 1 set field for field, with the same starting
        /// values, so a driver fills them from the same kind of reply.
        /// </summary>
        protected HValueStatus<float> _iSensor_Value_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Lower_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Upper_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Min_Span_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Damping_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_2Wire_Offset_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iCJC_Fixed_Value_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Lower_Min_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Lower_Max_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Upper_Min_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Upper_Max_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Min_Span_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Lower_Trim_Point_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Upper_Trim_Point_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Lower_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iSensor_Trim_Upper_Limit_02 = new HValueStatus<float>(float.NaN);
        protected HValueStatus<byte> _iSensor_Status_02 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iSensor_Unit_02 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iSensor_Type_02 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iWire_02 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iCJC_Type_02 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iCJC_Unit_02 = new HValueStatus<byte>(0);
        protected HValueStatus<uint> _iSensor_SN_02 = new HValueStatus<uint>(0);

        /// <summary>Unit codes the device accepts, with their names; a driver fills it.</summary>
        protected Dictionary<byte, string> supportUnits = new Dictionary<byte, string>();
        #endregion Parameters

        /// <summary>
        /// Nothing is registered here. The base constructor has already put the universal parsers
        /// under 1, 2, 3, 13 and 15, so a driver constructor that runs later can add its own
        /// commands or, by assigning to one of those keys, replace a universal parser.
        /// </summary>
        public HartTemperatureTransmitterDevice(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
        }

        /// <summary>
        /// Returns the base class's CommandParsers instance itself, not a copy. An entry added
        /// through it is seen by DispatchCommandData, and MemberwiseCopy skips that field, so
        /// registrations survive a copy from a polled device.
        /// </summary>
        protected Dictionary<byte, CommandParserHandler> TemperatureSensorsCommandParsers
        {
            get { return CommandParsers; }
        }

        /// <summary>
        /// Unlike the plain value properties below, these four hand out the whole HValueStatus
        /// object, so a caller can check IsGood before trusting the type or wire count. The
        /// protected setters let a driver swap in a new object, as the universal parsers do.
        /// </summary>
        public HValueStatus<byte> iSensor_Type_01 { get { return _iSensor_Type_01; } protected set { _iSensor_Type_01 = value; } }
        public HValueStatus<byte> iSensor_Type_02 { get { return _iSensor_Type_02; } protected set { _iSensor_Type_02 = value; } }
        public HValueStatus<byte> iWire_01 { get { return _iWire_01; } protected set { _iWire_01 = value; } }
        public HValueStatus<byte> iWire_02 { get { return _iWire_02; } protected set { _iWire_02 = value; } }

        /// <summary>
        /// Unknown is what a device without a driver reports, so code choosing a trim procedure
        /// should treat it as having no trim support.
        /// </summary>
        public virtual TrimInfoMode DeviceTrimInfoMode
        {
            get { return TrimInfoMode.Unknown; }
        }

        /// <summary>
        /// The empty setter discards any value, so an assignment has no effect unless a driver
        /// overrides both accessors.
        /// </summary>
        public virtual SensorClass SensorClassType01
        {
            get { return SensorClass.NotConfigured; }
            protected set { }
        }

        public virtual SensorClass SensorClassType02
        {
            get { return SensorClass.NotConfigured; }
            protected set { }
        }

        /// <summary>
        /// Without an override these four report the feature as off for both sensors.
        /// </summary>
        public virtual bool IsSensor2WireOffsetEnabled01 { get { return false; } }
        public virtual bool IsSensor2WireOffsetEnabled02 { get { return false; } }
        public virtual bool IsCJCFixedValueEnable01 { get { return false; } }
        public virtual bool IsCJCFixedValueEnable02 { get { return false; } }

        /// <summary>
        /// The getter ignores Status. Before any reply this returns NaN, and after a failed read it
        /// returns the last value stored.
        /// </summary>
        public virtual float SensorValue01
        {
            get { return _iSensor_Value_01.Value; }
        }

        public virtual byte SensorStatus01
        {
            // A byte cache starts at 0, so before a read this returns 0, the same as a device
            // reporting 0.
            get { return _iSensor_Status_01.Value; }
        }

        public virtual byte SensorUnit01
        {
            get { return _iSensor_Unit_01.Value; }
            // Throws the same response code 64 error that WriteParam in the pressure transmitter
            // class throws for a missing parameter, so callers can handle a missing write on
            // either device in one way. The error is built with 0 as its command number.
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte SensorType01
        {
            get { return _iSensor_Type_01.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte Wires01
        {
            get { return _iWire_01.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float SensorLowerLimit01
        {
            get { return _iSensor_Lower_Limit_01.Value; }
        }

        public virtual float SensorUpperLimit01
        {
            get { return _iSensor_Upper_Limit_01.Value; }
        }

        public virtual float SensorMinSpan01
        {
            get { return _iSensor_Min_Span_01.Value; }
        }

        public virtual float SensorDamping01
        {
            get { return _iSensor_Damping_01.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float Sensor2WireOffset01
        {
            get { return _iSensor_2Wire_Offset_01.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte CJCType01
        {
            get { return _iCJC_Type_01.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte CJCUnit01
        {
            get { return _iCJC_Unit_01.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float CJCFixedValue01
        {
            get { return _iCJC_Fixed_Value_01.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        /// <summary>
        /// The trim points and trim restore are write-only. Without a driver override, setting any
        /// of them throws response code 64 before anything is sent.
        /// </summary>
        public virtual float SensorUpperTrimPoint01
        {
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float SensorLowerTrimPoint01
        {
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte SensorTrimRestore01
        {
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        /// <summary>
        /// These five trim limits are read straight from the caches and are NaN until a driver
        /// fills them.
        /// </summary>
        public virtual float SensorTrimLowerMinLimit01
        {
            get { return _iSensor_Trim_Lower_Min_Limit_01.Value; }
        }

        public virtual float SensorTrimLowerMaxLimit01
        {
            get { return _iSensor_Trim_Lower_Max_Limit_01.Value; }
        }

        public virtual float SensorTrimUpperMinLimit01
        {
            get { return _iSensor_Trim_Upper_Min_Limit_01.Value; }
        }

        public virtual float SensorTrimUpperMaxLimit01
        {
            get { return _iSensor_Trim_Upper_Max_Limit_01.Value; }
        }

        public virtual float SensorTrimMinSpan01
        {
            get { return _iSensor_Trim_Min_Span_01.Value; }
        }

        /// <summary>
        /// Sensor 2 behaves like sensor 1: values start at NaN or 0, and every setter throws
        /// response code 64 unless overridden.
        /// </summary>
        public virtual float SensorValue02
        {
            get { return _iSensor_Value_02.Value; }
        }

        public virtual byte SensorStatus02
        {
            get { return _iSensor_Status_02.Value; }
        }

        public virtual byte SensorUnit02
        {
            get { return _iSensor_Unit_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte SensorType02
        {
            get { return _iSensor_Type_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte Wires02
        {
            get { return _iWire_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float SensorLowerLimit02
        {
            get { return _iSensor_Lower_Limit_02.Value; }
        }

        public virtual float SensorUpperLimit02
        {
            get { return _iSensor_Upper_Limit_02.Value; }
        }

        public virtual float SensorMinSpan02
        {
            get { return _iSensor_Min_Span_02.Value; }
        }

        public virtual float SensorDamping02
        {
            get { return _iSensor_Damping_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float Sensor2WireOffset02
        {
            get { return _iSensor_2Wire_Offset_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte CJCType02
        {
            get { return _iCJC_Type_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte CJCUnit02
        {
            get { return _iCJC_Unit_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float CJCFixedValue02
        {
            get { return _iCJC_Fixed_Value_02.Value; }
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float SensorUpperTrimPoint02
        {
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float SensorLowerTrimPoint02
        {
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual byte SensorTrimRestore02
        {
            set { throw new HartException(HartError.ResponseCodeError(0, 64)); }
        }

        public virtual float SensorTrimLowerMinLimit02
        {
            get { return _iSensor_Trim_Lower_Min_Limit_02.Value; }
        }

        public virtual float SensorTrimLowerMaxLimit02
        {
            get { return _iSensor_Trim_Lower_Max_Limit_02.Value; }
        }

        public virtual float SensorTrimUpperMinLimit02
        {
            get { return _iSensor_Trim_Upper_Min_Limit_02.Value; }
        }

        public virtual float SensorTrimUpperMaxLimit02
        {
            get { return _iSensor_Trim_Upper_Max_Limit_02.Value; }
        }

        public virtual float SensorTrimMinSpan02
        {
            get { return _iSensor_Trim_Min_Span_02.Value; }
        }

        /// <summary>
        /// Throws HartException when a command of the named property failed.
        /// </summary>
        protected void ManagerPropertyHartError(string propertyName, HartError error, bool isWrite = false)
        {
            // Only error decides the outcome: a null or no-error value returns quietly, and
            // anything else is thrown. propertyName and isWrite do not change which exception is
            // raised.
            if (!HartError.IsNullOrNoError(error))
                throw new HartException(error);
        }

        /// <summary>
        /// The base versions ignore sensorNo and return the code as decimal text, so a value of 3
        /// shows as "3" until a driver maps it to a name.
        /// </summary>
        public virtual string GetSensorName(int sensorNo, byte value) { return value.ToString(); }
        public virtual string GetWiresName(byte value) { return value.ToString(); }
        public virtual string GetSensorStatusName(byte value) { return value.ToString(); }
        public virtual string GetCJCTypeName(int sensorNo, byte value) { return value.ToString(); }
        /// <summary>The HART unit code of the sensor being trimmed.</summary>
        public ushort TargetTrimSensorUnitID { get; set; }

        /// <summary>The calibrator's unit of TargetTrimSensorUnitID (null for a unit it has not).</summary>
        public XmasCE.Application.Core.Unit TargetTrimSensorSystemUnit
        {
            // The ushort is cast to byte, which keeps only the low 8 bits, so 300 becomes 44. When
            // no HUnit has the code, UnitName gives its digits and that digit string is what gets
            // looked up by name.
            get { return XmasCE.Application.Core.Units.GetUnitByName(UnitName((byte)TargetTrimSensorUnitID)); }
        }

        /// <summary>Told the progress of a sensor trim, where a driver reports it.</summary>
        public NotifyProcedureEventHandler OnNotifyProcedure { get; set; }

        /// <summary>
        /// Sensor and CJC unit names both go through UnitName, which uses the HUnit table, not
        /// supportUnits.
        /// </summary>
        public virtual string GetSensorUnitName(byte value) { return UnitName(value); }
        public virtual string GetCJCUnitName(byte value) { return UnitName(value); }
        /// <summary>
        /// The CJC choices follow the RTD list, so a driver that overrides only
        /// GetSensorRTDUnitNames changes both lists.
        /// </summary>
        public virtual Dictionary<byte, string> GetCJCUnitNames() { return GetSensorRTDUnitNames(); }

        private static string UnitName(byte code)
        {
            // A code with no HUnit entry, say 250, comes back as "250" instead of null, so display
            // code always gets a string.
            HUnit unit = HUnit.GetUnitByCode(code);
            return unit == null ? code.ToString() : unit.Name;
        }

        /// <summary>
        /// Each call builds a new empty dictionary, so a caller that changes the result does not
        /// affect later calls. An empty list offers no choices.
        /// </summary>
        public virtual Dictionary<byte, string> GetSensorNames(int sensorNo) { return new Dictionary<byte, string>(); }
        public virtual Dictionary<byte, string> GetWiresNames() { return new Dictionary<byte, string>(); }
        /// <summary>
        /// Sensor 2 offers the same wiring choices as sensor 1 unless a driver overrides this.
        /// </summary>
        public virtual Dictionary<byte, string> GetSensor02WiresNames() { return GetWiresNames(); }
        public virtual Dictionary<byte, string> Get2WireName() { return new Dictionary<byte, string>(); }
        public virtual Dictionary<byte, string> GetCJCTypeNames(int sensorNo) { return new Dictionary<byte, string>(); }
        public virtual Dictionary<byte, string> GetSensorRTDUnitNames() { return new Dictionary<byte, string>(); }
        public virtual Dictionary<byte, string> GetSensorTCUnitNames() { return new Dictionary<byte, string>(); }
        public virtual Dictionary<byte, string> GetSensorElectricUnitNames() { return new Dictionary<byte, string>(); }
        public virtual Dictionary<byte, string> GetSensorResistanceUnitNames() { return new Dictionary<byte, string>(); }

        /// <summary>
        /// The sensor curve that converts the named sensor type's signal to temperature; none here.
        /// </summary>
        /// <summary>The sensor curve last chosen by GetTransferSensor.</summary>
        public TemperatureSensor TransferSensor { get; protected set; }

        /// <summary>
        /// Returns null here and does not assign TransferSensor, which stays at whatever a driver
        /// last set, initially null.
        /// </summary>
        public virtual TemperatureSensor GetTransferSensor(string sensorType) { return null; }

        /// <summary>
        /// The trim limits of a sensor (lower min and max, upper min and max, min span) and the
        /// range to trim; false when the device does not give them.
        /// </summary>
        public virtual bool GetTrimInfo(int sensorNo, out string[] trimInfo, out float lrv, out float urv)
        {
            // The out parameters must be assigned before the method returns. NaN for both range
            // ends, together with the false result, tells the caller there is no range to trim.
            trimInfo = null;
            lrv = float.NaN;
            urv = float.NaN;
            return false;
        }
    }
}
