/*
 * Holds per-channel settings as plain objects: temperature sensor settings for RTD and
 * thermocouple inputs, and electrical settings for voltage, current, pulse and frequency channels.
 * Each concrete class sets its defaults in its parameterless constructor. The RTD and TC
 * constructors that take a sensor and a temperature unit replace a null argument with the same
 * default. Every class except the empty base defines == and != to compare its settings field by
 * field, and the RTD and TC operators first call the SensorConfig operator for the shared fields.
 * ESFrequencyConfig also converts amplitudes between RMS and peak-to-peak for a wave shape.
 */
using System;
using XmasCE.Formulae.Temperature;
using XmasCE.Formulae.Temperature.RTDS;
using TCS = XmasCE.Formulae.Temperature.TCS;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// 通道信号配置信息
    /// </summary>
    public abstract class ChannelConfig
    {
    }

    /// <summary>
    /// 主要通道温度配置信息
    /// </summary>
    public abstract class SensorConfig : ChannelConfig
    {
        /// <summary>
        /// Compared with the TemperatureSensor == operator in the equality operators below, so that
        /// type decides what counts as the same sensor.
        /// </summary>
        public TemperatureSensor Sensor { get; set; }
        public TemperatureUnit TUnit { get; set; }
        /// <summary>
        /// Set to 2 when the object is built through the single-argument constructor.
        /// </summary>
        public int DecimalsForSensor { get; set; }

        /// <summary>
        /// Chains to the three-argument constructor with Celsius and 2 decimals, so RTDConfig() and
        /// TCConfig() start from those values.
        /// </summary>
        public SensorConfig(TemperatureSensor sensor)
            : this(sensor, TemperatureUnit.C, 2)
        { }

        public SensorConfig(TemperatureSensor sensor, TemperatureUnit tUnit,int decimals)
        {
            this.Sensor = sensor;
            this.TUnit = tUnit;
            this.DecimalsForSensor = decimals;
        }

        /// <summary>
        /// Leaves all three properties at their type defaults; the RTDConfig and TCConfig copy
        /// constructors run it and then assign every field themselves.
        /// </summary>
        public SensorConfig() { }

        public static bool operator ==(SensorConfig config1, SensorConfig config2)
        {
            // object.Equals is used instead of == null because == null would call this same
            // operator again and recurse; when either side is null, the result is true only if
            // both are null.
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            // Two distinct instances with the same sensor, unit and decimals are equal. Operators
            // bind to the static type, so configs held as ChannelConfig or object are compared by
            // reference instead.
            if (config1.Sensor == config2.Sensor
                && config1.TUnit == config2.TUnit
                && config1.DecimalsForSensor == config2.DecimalsForSensor)
                return true;
            else
                return false;
        }

        public static bool operator !=(SensorConfig config1, SensorConfig config2)
        {
            return !(config1 == config2);
        }
    }

    /// <summary>
    /// RTD类型传感器配置信息
    /// </summary>
    public class RTDConfig : SensorConfig
    {
        /// <summary>
        /// Compared in == together with Wire; it stays false in every constructor that does not
        /// take it.
        /// </summary>
        public bool AutoRTD { get; set; }
        public Common.Wires Wire { get; set; }
        /// <summary>
        /// Defaults are the Pt100_385 sensor, Celsius and 2 decimals through the base chain, a
        /// four-wire connection, and AutoRTD off.
        /// </summary>
        public RTDConfig()
            : base(RTD.Pt100_385)
        {
            Wire = Common.Wires.Four;
        }

        public RTDConfig(TemperatureSensor sensor,XmasCE.Application.Core.TemperatureUnit tUnit, Common.Wires wire,int decimals) 
            :base(sensor,tUnit,decimals)
        {
            Wire = wire;
            // Null sensor or unit arguments are replaced after the base constructor has stored
            // them, so this constructor never leaves either one null.
            if (Sensor == null)
                this.Sensor = RTD.Pt100_385;
            // TUnit is cast to Unit before the null test; a null unit becomes Celsius.
            if ((XmasCE.Application.Core.Unit)TUnit == null)
                TUnit = TemperatureUnit.C;
        }

        /// <summary>
        /// The four-argument constructor runs first, then AutoRTD is set.
        /// </summary>
        public RTDConfig(TemperatureSensor sensor, XmasCE.Application.Core.TemperatureUnit tUnit, Common.Wires wire, int decimals, bool isOpenAutoRTD)
            : this(sensor, tUnit, wire, decimals)
        {
            AutoRTD = isOpenAutoRTD;
        }

        /// <summary>
        /// Copies all five settings from config; a null config throws NullReferenceException.
        /// </summary>
        public RTDConfig(RTDConfig config)
        {
            this.DecimalsForSensor = config.DecimalsForSensor;
            this.Wire = config.Wire;
            this.Sensor = config.Sensor;
            this.TUnit = config.TUnit;
            this.AutoRTD = config.AutoRTD;
        }

        public static bool operator ==(RTDConfig config1, RTDConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            // Casting config2 to SensorConfig makes the compiler pick the SensorConfig operator
            // for the shared fields instead of recursing into this one; Wire and AutoRTD are then
            // checked here.
            if (config1 == (SensorConfig)config2
                && config1.Wire == config2.Wire
                && config1.AutoRTD == config2.AutoRTD)
                return true;
            else
                return false;
        }

        public static bool operator !=(RTDConfig config1, RTDConfig config2)
        {
            return !(config1 == config2);
        }
    }

    /// <summary>
    /// TC类型传感器配置信息
    /// </summary>
    public class TCConfig : SensorConfig
    {
        public CJCType CjcType { get; set; }
        /// <summary>
        /// Defaults to 0. It is compared with Double.Equals in ==, so two NaN values count as
        /// equal.
        /// </summary>
        public double FixedCJCValue_Celsius { get; set; }
        public TemperatureSensor ExtCJCSensor { get; set; }
        public Common.Wires CjcWire { get; set; }

        /// <summary>
        /// Defaults are a type K thermocouple, Celsius, 2 decimals, a fixed cold junction at 0, and
        /// a Pt100_385 external cold-junction sensor on two wires. Sensor is assigned again
        /// although the base constructor already stored TC.K.
        /// </summary>
        public TCConfig()
            : base(TCS.TC.K)
        {
            this.Sensor = TCS.TC.K;
            this.FixedCJCValue_Celsius = 0;
            this.CjcType = CJCType.Fixed;
            this.ExtCJCSensor = RTD.Pt100_385;
            this.CjcWire = Common.Wires.Two;
        }

        /// <summary>
        /// Copies all seven settings; a null config throws NullReferenceException.
        /// </summary>
        public TCConfig(TCConfig config)
        {
            this.DecimalsForSensor = config.DecimalsForSensor;
            this.FixedCJCValue_Celsius = config.FixedCJCValue_Celsius;
            this.CjcType = config.CjcType;
            this.Sensor = config.Sensor;
            this.TUnit = config.TUnit;
            this.ExtCJCSensor = config.ExtCJCSensor;
            this.CjcWire = config.CjcWire;
        }

        public TCConfig(TemperatureSensor sensor, XmasCE.Application.Core.TemperatureUnit tUnit, int decimals,
            CJCType cjctype, double fixedCJCValue, TemperatureSensor cjcSensor, Common.Wires cjcwire)
            : base(sensor, tUnit, decimals)
        {
            this.FixedCJCValue_Celsius = fixedCJCValue;
            this.CjcType = cjctype;
            this.ExtCJCSensor = cjcSensor;

            // A null sensor, unit or cold-junction sensor falls back to type K, Celsius or
            // Pt100_385, the same values the parameterless constructor uses; cjcwire is stored as
            // given, with no fallback.
            if (Sensor == null)
                this.Sensor = TCS.TC.K;
            if ((XmasCE.Application.Core.Unit)TUnit == null)
                this.TUnit = TemperatureUnit.C;

            if (cjcSensor == null)
                this.ExtCJCSensor = RTD.Pt100_385;
            this.CjcWire = cjcwire;
        }

        public static bool operator ==(TCConfig config1, TCConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            // The SensorConfig cast selects the base operator for sensor, unit and decimals. The
            // four cold-junction fields must also match, and ExtCJCSensor is compared with the
            // TemperatureSensor == operator.
            if (config1 == (SensorConfig)config2
                && object.Equals(config1.FixedCJCValue_Celsius, config2.FixedCJCValue_Celsius)
                && config1.CjcType == config2.CjcType
                && config1.CjcWire == config2.CjcWire
                && config1.ExtCJCSensor == config2.ExtCJCSensor)
                return true;
            else
                return false;
        }

        public static bool operator !=(TCConfig config1, TCConfig config2)
        {
            return !(config1 == config2);
        }
    }

    #region ES, EM Config

    /// <summary>
    /// ESV电压配置信息
    /// </summary>
    public class ESVUnitConfig : ChannelConfig
    {
        /// <summary>
        /// Compared with the Unit type's == operator; defaults to volts.
        /// </summary>
        public XmasCE.Application.Core.Unit Unit { get; set; }
        public ESVUnitConfig()
        {
            this.Unit = ElectricUnit.V;
        }

        public ESVUnitConfig(XmasCE.Application.Core.Unit unit)
        {
            this.Unit = unit;
        }

        public static bool operator ==(ESVUnitConfig config1, ESVUnitConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            return config1.Unit == config2.Unit;
        }

        public static bool operator !=(ESVUnitConfig config1, ESVUnitConfig config2)
        {
            return !(config1 == config2);
        }
    }

    /// <summary>
    /// EM-Current电流配置信息
    /// </summary>
    public class EMmAConfig : ChannelConfig
    {
        public bool LoopPowerEnabled { get; set; }
        public EMmAConfig()
        {
            // Loop power stays off unless it is requested through the other constructor.
            this.LoopPowerEnabled = false;
        }

        public EMmAConfig(bool loopPowerEnabled)
        {
            this.LoopPowerEnabled = loopPowerEnabled;
        }

        public static bool operator ==(EMmAConfig config1, EMmAConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            if (config1.LoopPowerEnabled == config2.LoopPowerEnabled)
                return true;
            else
                return false;
        }

        public static bool operator !=(EMmAConfig config1, EMmAConfig config2)
        {
            return !(config1 == config2);
        }
    }

    public class EMPulseConfig : ChannelConfig
    {
        public bool IsRisingEdge { get; set; }
        public EMPulseConfig()
        {
            // Defaults to rising edge.
            this.IsRisingEdge = true;
        }

        public EMPulseConfig(bool isRisingEdge)
        {
            this.IsRisingEdge = isRisingEdge;
        }

        public static bool operator ==(EMPulseConfig config1, EMPulseConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            if (config1.IsRisingEdge == config2.IsRisingEdge)
                return true;
            else
                return false;
        }

        public static bool operator !=(EMPulseConfig config1, EMPulseConfig config2)
        {
            return !(config1 == config2);
        }
    }

    /// <summary>
    /// EM-Frequency的配置信息
    /// </summary>
    public class EMFrequencyConfig : ChannelConfig
    {
        public XmasCE.Application.Core.ElectricUnit FrequencyUnit { get; set; }
        public EMFrequencyConfig()
        {
            // Defaults to hertz.
            this.FrequencyUnit = ElectricUnit.Hz;
        }

        public EMFrequencyConfig(XmasCE.Application.Core.ElectricUnit unit)
        {
            this.FrequencyUnit = unit;
        }

        public static bool operator ==(EMFrequencyConfig config1, EMFrequencyConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            if (config1.FrequencyUnit == config2.FrequencyUnit)
                return true;
            else
                return false;
        }

        public static bool operator !=(EMFrequencyConfig config1, EMFrequencyConfig config2)
        {
            return !(config1 == config2);
        }
    }

    #region Esource Group
    public class ESFrequencyConfig : ChannelConfig
    {
        /// <summary>
        /// About 0.35355, which is a sine's RMS value divided by its peak-to-peak value (peak
        /// Vpp/2, divided by √2). Dividing by it multiplies by 2√2, so 1 V RMS gives about 2.828
        /// Vpp.
        /// </summary>
        private static double sineCoefficient = 1 / (2 * Math.Sqrt(2));
        /// <summary>
        /// About 0.28868, the same ratio for a triangle wave (peak Vpp/2, divided by √3), so 1 V
        /// RMS gives about 3.464 Vpp.
        /// </summary>
        private static double TriangleCoefficient = 1 / (2 * Math.Sqrt(3));
        /// <summary>
        /// Divides by the shape's coefficient, the inverse of ConvertVppToRMS. Square and any shape
        /// not listed return the input unchanged.
        /// </summary>
        public static double ConvertRMSToVpp(double rms, ESWaveShape shape)
        {
            switch (shape)
            {
                case ESWaveShape.Square:
                    return rms;
                case ESWaveShape.Sine:
                    return rms / sineCoefficient;
                case ESWaveShape.Triangle:
                    return rms / TriangleCoefficient;
            }
            return rms;
        }

        /// <summary>
        /// Multiplies by the shape's coefficient; for example, a 2.828 Vpp sine gives 1 V RMS.
        /// Square and shapes not listed pass through unchanged.
        /// </summary>
        public static double ConvertVppToRMS(double vpp, ESWaveShape shape)
        {
            switch (shape)
            {
                case ESWaveShape.Square:
                    return vpp;
                case ESWaveShape.Sine:
                    return vpp * sineCoefficient;
                case ESWaveShape.Triangle:
                    return vpp * TriangleCoefficient;
            }
            return vpp;
        }

        public XmasCE.Application.Core.ElectricUnit FrequencyUnit { get; set; }
        /// <summary>
        /// Stored exactly as given; no constructor converts it with the methods above, whatever
        /// AmpType is.
        /// </summary>
        public double AmplitudeV { get; set; }
        public ESWaveShape Wave { get; set; }
        public ESWaveShapeAmplitudeType AmpType { get; set; }
        /// <summary>
        /// Defaults to 50. It is compared with == in the equality operator, while AmplitudeV is
        /// compared with Double.Equals.
        /// </summary>
        public double DutyCycle { get; set; }

        /// <summary>
        /// Defaults are hertz, 5 V, a square wave, the Vpp amplitude type and a duty cycle of 50.
        /// </summary>
        public ESFrequencyConfig()
        {
            this.FrequencyUnit = ElectricUnit.Hz;
            this.AmplitudeV = 5;
            this.Wave = ESWaveShape.Square;
            this.AmpType = ESWaveShapeAmplitudeType.Vpp;
            this.DutyCycle = 50;
        }

        /// <summary>
        /// The shorter constructors chain to the five-argument one and fill in square wave, Vpp and
        /// 50 for whatever is not given.
        /// </summary>
        public ESFrequencyConfig(XmasCE.Application.Core.ElectricUnit unit, double amplitudeV)
            : this(unit, amplitudeV, ESWaveShape.Square, ESWaveShapeAmplitudeType.Vpp, 50)
        {

        }

        public ESFrequencyConfig(XmasCE.Application.Core.ElectricUnit unit, double amplitudeV, ESWaveShape wave)
            : this(unit, amplitudeV, wave, ESWaveShapeAmplitudeType.Vpp, 50)
        {
        }

        public ESFrequencyConfig(XmasCE.Application.Core.ElectricUnit unit, double amplitudeV,
            ESWaveShape wave, ESWaveShapeAmplitudeType ampType, double dutyCycle)
        {
            this.FrequencyUnit = unit;
            this.AmplitudeV = amplitudeV;
            this.Wave = wave;
            this.AmpType = ampType;
            this.DutyCycle = dutyCycle;
        }

        public static bool operator ==(ESFrequencyConfig config1, ESFrequencyConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            // All five settings must match. AmplitudeV goes through Double.Equals, so NaN equals
            // NaN there, while DutyCycle uses ==, where NaN equals nothing.
            if (config1.FrequencyUnit == config2.FrequencyUnit
               && object.Equals(config1.AmplitudeV, config2.AmplitudeV)
               && config1.Wave == config2.Wave
               && config1.AmpType == config2.AmpType
               && config1.DutyCycle == config2.DutyCycle)
                return true;
            else
                return false;
        }

        public static bool operator !=(ESFrequencyConfig config1, ESFrequencyConfig config2)
        {
            return !(config1 == config2);
        }
    }

    public class ESPulseConfig : ChannelConfig
    {
        public double FrequencyHz { get; set; }
        public double AmplitudeV { get; set; }
        public ESWaveShape Wave { get; set; }
        public bool IsRisingEdge { get; set; }

        /// <summary>
        /// Defaults are 10 Hz, 5 V, a square wave and rising edge; constructors that leave out the
        /// wave or the edge use square and rising.
        /// </summary>
        public ESPulseConfig()
        {
            this.FrequencyHz = 10;
            this.AmplitudeV = 5;
            this.Wave = ESWaveShape.Square;
            this.IsRisingEdge = true;
        }

        public ESPulseConfig(double frequencyHz, double amplitudeV)
        {
            this.FrequencyHz = frequencyHz;
            this.AmplitudeV = amplitudeV;
            this.Wave = ESWaveShape.Square;
            this.IsRisingEdge = true;
        }

        public ESPulseConfig(double frequencyHz, double amplitudeV, bool isRisingEdge)
        {
            this.FrequencyHz = frequencyHz;
            this.AmplitudeV = amplitudeV;
            this.Wave = ESWaveShape.Square;
            this.IsRisingEdge = isRisingEdge;
        }

        public ESPulseConfig(double frequencyHz, double amplitudeV, ESWaveShape wave, bool isRisingEdge)
        {
            this.FrequencyHz = frequencyHz;
            this.AmplitudeV = amplitudeV;
            this.Wave = wave;
            this.IsRisingEdge = isRisingEdge;
        }

        public static bool operator ==(ESPulseConfig config1, ESPulseConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            // FrequencyHz and AmplitudeV are compared with Double.Equals, which treats two NaN
            // values as equal.
            if (object.Equals(config1.FrequencyHz, config2.FrequencyHz)
               && object.Equals(config1.AmplitudeV, config2.AmplitudeV)
               && config1.Wave == config2.Wave
               && config1.IsRisingEdge == config2.IsRisingEdge)
                return true;
            else
                return false;
        }

        public static bool operator !=(ESPulseConfig config1, ESPulseConfig config2)
        {
            return !(config1 == config2);
        }
    }
    #endregion
    #endregion
}
