/*
 * Implements SCPI query and set handlers for a calculator's multi-function modes: thermocouple and
 * RTD settings for measure and output channels, plus the edge setting for pulse measurement. Each
 * handler scans ChannelManager.Entity.CurrentChannels and acts on the first channel whose
 * FunctionType matches (TCM, RTDM, TCS, RTDS or PulseM). Queries write one comma-separated reply
 * to ScpiListener.Entity's out buffer. Most setters parse commandInfo.ParamInfo, build a new
 * config seeded from the channel's current one and pass it to ChannelManager.Entity.LoadChannel;
 * the pulse setter instead edits the current config and calls SetConfig. Failures become SCPI
 * error-queue entries with a false return, and a missing channel of the right type queues
 * FunNotSupport_NoChannel.
 */
using SOLVIZA.Communication;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ExternalModules;
using SOLVIZA.UI.Base;
using System;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Application.ExceptionV2;
using XmasCE.Formulae.Temperature.TCS;
using XmasCE.Formulae.Temperature;
using XmasCE.IO.Log;
using XmasCE.Protocols.SCPI;
using XmasCE.Formulae.Temperature.RTDS;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        #region Calculator MuliMeasure
        /// <summary>
        /// Answers the thermocouple-measure query from the first TCM channel only. The reply is
        /// sensor, unit id and decimals, then the cold-junction fields, for example
        /// &lt;sensor&gt;,&lt;unit id&gt;,2,Fixed,&lt;celsius&gt; or &lt;sensor&gt;,&lt;unit
        /// id&gt;,2,Ext,&lt;reference sensor&gt;,&lt;wire id&gt;. No try block surrounds this
        /// query, so an exception from the casts or property reads propagates to the caller instead
        /// of being queued as an SCPI error.
        /// </summary>
        private static bool GetMultiMeasureTCConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                if (channel.FunctionType == FunctionType.TCM)
                {
                    // The cast assumes every TCM channel carries a TCConfig; any other config type
                    // throws InvalidCastException.
                    TCConfig config = (TCConfig)channel.CurrentConfig;
                    StringBuilder sb = new StringBuilder();

                    sb.Append(config.Sensor.OfficalName);//Sensor
                    sb.Append(",");

                    // Sensors that cannot be converted to temperature report the millivolt unit id
                    // instead of the stored TUnit. This matches the only unit
                    // SetMultiMeasureTCConfig accepts for such sensors.
                    sb.Append((config.Sensor.IsTemperatureConvertible) ? config.TUnit.Id : ElectricUnit.mV.Id);//TUnit id
                    sb.Append(",");

                    sb.Append(config.DecimalsForSensor);//decimals
                    sb.Append(",");

                    // Auto adds no further field, Fixed adds one, and the RTD and TCAdapter cases
                    // add two. A client therefore has to read the mode word before it knows how
                    // many fields follow. Any other CjcType leaves the reply ending in a trailing
                    // comma.
                    switch (config.CjcType)
                    {
                        case CJCType.Auto:
                            sb.Append("Auto");
                            break;
                        case CJCType.Fixed:
                            sb.Append("Fixed");
                            sb.Append(",");
                            // StringBuilder.Append(double) formats with the current culture, so
                            // the decimal separator follows the machine's locale. The double.Parse
                            // call in the setters uses the current culture as well.
                            sb.Append(config.FixedCJCValue_Celsius);//FixedCJCValue_Celsius
                            break;
                        case CJCType.RTD:
                            // The RTD reference mode is reported as the word Ext, but the setter
                            // expects the numeric CJCType value, not this word.
                            sb.Append("Ext");
                            sb.Append(",");
                            sb.Append(config.ExtCJCSensor.OfficalName);//ExtCJCSensor
                            sb.Append(",");
                            sb.Append(((int)config.CjcWire).ToString());//CjcWire id
                            break;
                        case CJCType.TCAdapter:
                            sb.Append("TCAdapter");
                            sb.Append(",");
                            sb.Append(config.ExtCJCSensor.OfficalName);//ExtCJCSensor
                            sb.Append(",");
                            sb.Append(((int)config.CjcWire).ToString());//CjcWire id
                            break;
                        default:
                            break;
                    }
                    // Exactly one reply is written, and the method returns at the first matching
                    // channel.
                    ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                    return true;
                }
            }
            // Reached only when no current channel has FunctionType.TCM, including when the
            // channel list is empty.
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }

        /// <summary>
        /// Sets the thermocouple-measure config from sensor name, unit id and decimals, optionally
        /// followed by a numeric CJCType and its mode-specific values. Every field the parameters
        /// do not supply is carried over from the channel's current TCConfig. The result is
        /// installed as a new TCConfig through LoadChannel, whose return value becomes the command
        /// result.
        /// </summary>
        private static bool SetMultiMeasureTCConfig(CommandInfo commandInfo)
        {

            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                if (channel.FunctionType == FunctionType.TCM)
                {
                    try
                    {
                        TCConfig current = (TCConfig)channel.CurrentConfig;

                        // Parameters 0 to 2 are required. A missing index or a non-integer value
                        // throws, and the catch below reports it as ParameterOutOfRange.
                        string sensorName = commandInfo.ParamInfo[0].Value;
                        int tUnitId = int.Parse(commandInfo.ParamInfo[1].Value);
                        int decimalsForSensor = int.Parse(commandInfo.ParamInfo[2].Value);

                        // The lookup result is cast to TC, so a sensor of another type throws
                        // InvalidCastException and ends in the catch.
                        TC tc = (TC)GetTCSensorBySensorName(sensorName);
                        Unit tUnit = null;


                        // For temperature-capable sensors the id must resolve to a
                        // TemperatureUnit; for other sensors only the millivolt id is accepted.
                        // For non-convertible sensors tUnit only serves as a validity check,
                        // because the new config keeps current.TUnit.
                        if (tc.IsTemperatureConvertible)
                        {
                            tUnit = (TemperatureUnit)Units.GetUnitById(tUnitId);
                        }
                        else
                        {
                            if (tUnitId == ElectricUnit.mV.Id)
                                tUnit = ElectricUnit.mV;
                        }
                        // A null unit means the id matched nothing allowed, for example any id
                        // other than mV for a sensor without temperature conversion.
                        if (tUnit == null)
                        {
                            AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                            return false;
                        }

                        // The cold-junction settings are seeded from the current config. A command
                        // with only three parameters, or one for a sensor without temperature
                        // conversion, therefore leaves them unchanged.
                        CJCType cjcType = current.CjcType;
                        double fixedValue = current.FixedCJCValue_Celsius;
                        TemperatureSensor extCjcSensor = current.ExtCJCSensor;
                        Wires cjcWire = current.CjcWire;
                        if (tc.IsTemperatureConvertible)
                        {
                            // CJC fields are read only when at least four parameters arrived.
                            // Fixed then reads ParamInfo[4], and RTD reads ParamInfo[5] and [6].
                            // If those indices are absent, the access throws and the catch reports
                            // ParameterOutOfRange.
                            if (commandInfo.ParamInfo.Length >= 4)
                            {
                                cjcType = (CJCType)int.Parse(commandInfo.ParamInfo[3].Value);
                                // The parameter is parsed as an integer and cast, so any integer
                                // can reach this point. IsDefined rejects values that are not
                                // named members of CJCType.
                                if (!Enum.IsDefined(typeof(CJCType), cjcType))
                                {
                                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                                    return false;
                                }
                                // An empty fixed value still switches the mode to Fixed but keeps
                                // the current FixedCJCValue_Celsius. Auto changes only the mode.
                                if (cjcType == CJCType.Fixed && !string.IsNullOrEmpty(commandInfo.ParamInfo[4].Value))
                                {
                                    fixedValue = double.Parse(commandInfo.ParamInfo[4].Value);
                                }
                                else if (cjcType == CJCType.TCAdapter)
                                {
                                    // A TCAdapter keeps the current reference sensor (this program
                                    // has no adapter config of its own); its wiring is two-wire.
                                    cjcWire = Wires.Two;
                                }
                                else if (cjcType == CJCType.RTD && !string.IsNullOrEmpty(commandInfo.ParamInfo[5].Value) && !string.IsNullOrEmpty(commandInfo.ParamInfo[6].Value))
                                {
                                    // When the lookup yields null, the current reference sensor is
                                    // kept and no error is raised.
                                    TemperatureSensor rtd = GetRTDSensorBySensorName(commandInfo.ParamInfo[5].Value);
                                    if (rtd != null)
                                    {
                                        extCjcSensor = rtd;
                                    }


                                    // Only wire ids 2, 3 and 4 are applied; any other integer,
                                    // such as 1 or 5, silently keeps the current wiring. A
                                    // non-numeric value throws FormatException into the catch.
                                    int wireId = Convert.ToInt32(commandInfo.ParamInfo[6].Value);
                                    if (wireId > 1 && wireId <= 4)
                                    {
                                        cjcWire = (Wires)wireId;
                                    }
                                }
                            }
                        }

                        // A fresh TCConfig is built rather than editing current. Members not
                        // listed here take whatever the TCConfig constructor gives them, not the
                        // channel's present values.
                        TCConfig config = new TCConfig()
                        {
                            Sensor = tc,
                            TUnit = tc.IsTemperatureConvertible ? tUnit as TemperatureUnit : current.TUnit,
                            DecimalsForSensor = decimalsForSensor,
                            CjcType = cjcType,
                            FixedCJCValue_Celsius = fixedValue,
                            ExtCJCSensor = extCjcSensor,
                            CjcWire = cjcWire,
                        };
                        // LoadChannel receives the matching channel's FunctionType, which is TCM
                        // here, and its result decides success.
                        return ChannelManager.Entity.LoadChannel(channel.FunctionType, config);
                    }
                    catch (Exception e)
                    {
                        // Any exception from parsing, casting or loading is logged and reported
                        // uniformly as ParameterOutOfRange.
                        LogHelper.WriteInfo(typeof(SCPICommand), "SetTCConfig Error " + e);
                        AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                        return false;
                    }
                }
            }
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }


        /// <summary>
        /// Answers the RTD-measure query from the first RTDM channel as sensor,unit
        /// id,decimals,wire id, where the wire id is the integer value of the Wires enum. Unlike
        /// the TC query, it writes Sensor.Name rather than OfficalName. It also wraps each
        /// iteration in a try, so a failure on the matching channel is logged and queued as
        /// ParameterOutOfRange instead of propagating.
        /// </summary>
        private static bool GetMultiMeasureRTDConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == FunctionType.RTDM)
                    {
                        RTDConfig config = (RTDConfig)channel.CurrentConfig;
                        StringBuilder sb = new StringBuilder();

                        sb.Append(config.Sensor.Name); //sensor
                        sb.Append(",");

                        // Resistance-only sensors report the ohm unit id, the counterpart of the
                        // millivolt case for thermocouples.
                        sb.Append((config.Sensor.IsTemperatureConvertible) ? config.TUnit.Id : ElectricUnit.ohm.Id);//tUnit id
                        sb.Append(",");

                        sb.Append(config.DecimalsForSensor);//decimals
                        sb.Append(",");

                        sb.Append((int)config.Wire);//wire id

                        ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                        return true;
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.WriteInfo(typeof(SCPICommand), "Get RTDConfig Error " + e);
                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }

        /// <summary>
        /// Sets the RTD-measure config from four required parameters: sensor name, unit id,
        /// decimals and wire count. The try encloses the function-type test, so every iteration is
        /// guarded, but only an RTDM channel reads parameters.
        /// </summary>
        private static bool SetMultiMeasureRTDConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == FunctionType.RTDM)
                    {
                        RTDConfig current = (RTDConfig)channel.CurrentConfig;
                        string sensorName = commandInfo.ParamInfo[0].Value;
                        int tUnitId = int.Parse(commandInfo.ParamInfo[1].Value);
                        int decimalsForSenor = int.Parse(commandInfo.ParamInfo[2].Value);

                        // The lookup result is cast to RTD, so a non-RTD sensor throws and ends as
                        // ParameterOutOfRange.
                        RTD rtd = (RTD)GetRTDSensorBySensorName(sensorName);
                        Unit tUnit = null;
                        // For convertible sensors the unit must resolve to a TemperatureUnit;
                        // otherwise only the ohm id passes. The stored TUnit for a non-convertible
                        // sensor stays current.TUnit.
                        if (rtd.IsTemperatureConvertible)
                        {
                            tUnit = (TemperatureUnit)Units.GetUnitById(tUnitId);
                        }
                        else
                        {
                            if (tUnitId == ElectricUnit.ohm.Id)
                            {
                                tUnit = ElectricUnit.ohm;
                            }
                        }

                        // Here a rejected unit is reported as Illegal_ParameterValue, while
                        // exceptions thrown in this method become ParameterOutOfRange.
                        if (tUnit == null)
                        {
                            AddMessageToErrorQueue(ExecutionError.InvalidParameter_Illegal_ParameterValue, commandInfo);
                            return false;
                        }
                        // Only 2, 3 and 4 are accepted. Any other integer, for example 5, is
                        // reported as Illegal_ParameterValue, and a non-integer throws and becomes
                        // ParameterOutOfRange.
                        int wireInt = int.Parse(commandInfo.ParamInfo[3].Value);
                        Wires wire = Wires.Two;
                        switch (wireInt)
                        {
                            case 2:
                                wire = Wires.Two;
                                break;
                            case 3:
                                wire = Wires.Three;
                                break;
                            case 4:
                                wire = Wires.Four;
                                break;
                            default:
                                AddMessageToErrorQueue(ExecutionError.InvalidParameter_Illegal_ParameterValue, commandInfo);
                                return false;
                        }
                        // No CJC settings apply to RTDs. Members not listed take the RTDConfig
                        // constructor's values.
                        RTDConfig config = new RTDConfig
                        {
                            Sensor = rtd,
                            DecimalsForSensor = decimalsForSenor,
                            TUnit = rtd.IsTemperatureConvertible ? tUnit as TemperatureUnit : current.TUnit,
                            Wire = wire,
                        };
                        // Loads using the literal RTDM type, which equals channel.FunctionType at
                        // this point.
                        return ChannelManager.Entity.LoadChannel(FunctionType.RTDM, config);
                    }
                }
                catch (Exception)
                {
                    // Parse failures, a missing parameter index and failed casts all land here.
                    // Unlike the TC setters, nothing is logged.
                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }

        #endregion
        #region Calculator MultiOutput
        /// <summary>
        /// Same reply format and single-reply behaviour as GetMultiMeasureTCConfig, but reads the
        /// first TCS channel. As in that query, no try block catches exceptions.
        /// </summary>
        private static bool GetMultiOutputTCConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                if (channel.FunctionType == FunctionType.TCS)
                {
                    TCConfig config = (TCConfig)channel.CurrentConfig;
                    StringBuilder sb = new StringBuilder();

                    sb.Append(config.Sensor.OfficalName);//Sensor
                    sb.Append(",");

                    // Non-convertible sensors report the millivolt unit id, as in the measure
                    // query.
                    sb.Append((config.Sensor.IsTemperatureConvertible) ? config.TUnit.Id : ElectricUnit.mV.Id);//TUnit id
                    sb.Append(",");

                    sb.Append(config.DecimalsForSensor);//decimals
                    sb.Append(",");

                    // After the mode word, Auto adds nothing, Fixed adds one value, and Ext and
                    // TCAdapter add a sensor name and a wire id.
                    switch (config.CjcType)
                    {
                        case CJCType.Auto:
                            sb.Append("Auto");
                            break;
                        case CJCType.Fixed:
                            sb.Append("Fixed");
                            sb.Append(",");
                            sb.Append(config.FixedCJCValue_Celsius);//FixedCJCValue_Celsius
                            break;
                        case CJCType.RTD:
                            sb.Append("Ext");
                            sb.Append(",");
                            sb.Append(config.ExtCJCSensor.OfficalName);//ExtCJCSensor
                            sb.Append(",");
                            sb.Append(((int)config.CjcWire).ToString());//CjcWire id
                            break;
                        case CJCType.TCAdapter:
                            sb.Append("TCAdapter");
                            sb.Append(",");
                            sb.Append(config.ExtCJCSensor.OfficalName);//ExtCJCSensor
                            sb.Append(",");
                            sb.Append(((int)config.CjcWire).ToString());//CjcWire id
                            break;
                        default:
                            break;
                    }
                    ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                    return true;
                }
            }
            // Reached only when no current channel has FunctionType.TCS.
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }

        /// <summary>
        /// Mirrors SetMultiMeasureTCConfig for the TCS channel, with two differences. A rejected
        /// unit is reported as Illegal_ParameterValue. A TCAdapter request also replaces the
        /// reference sensor with RTD.Pt100_385 while forcing two-wire.
        /// </summary>
        private static bool SetMultiOutputTCConfig(CommandInfo commandInfo)
        {

            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                if (channel.FunctionType == FunctionType.TCS)
                {
                    try
                    {
                        TCConfig current = (TCConfig)channel.CurrentConfig;

                        string sensorName = commandInfo.ParamInfo[0].Value;
                        int tUnitId = int.Parse(commandInfo.ParamInfo[1].Value);
                        int decimalsForSensor = int.Parse(commandInfo.ParamInfo[2].Value);
                        TC tc = (TC)GetTCSensorBySensorName(sensorName);
                        Unit tUnit = null;
                        if (tc.IsTemperatureConvertible)
                        {
                            tUnit = (TemperatureUnit)Units.GetUnitById(tUnitId);
                        }
                        else
                        {
                            if (tUnitId == ElectricUnit.mV.Id)
                                tUnit = ElectricUnit.mV;
                        }
                        if (tUnit == null)
                        {
                            AddMessageToErrorQueue(ExecutionError.InvalidParameter_Illegal_ParameterValue, commandInfo);
                            return false;
                        }

                        CJCType cjcType = current.CjcType;
                        double fixedValue = current.FixedCJCValue_Celsius;
                        TemperatureSensor extCjcSensor = current.ExtCJCSensor;
                        Wires cjcWire = current.CjcWire;

                        // CJC parameters are considered only for temperature-capable sensors;
                        // otherwise every CJC field keeps its current value.
                        if (tc.IsTemperatureConvertible)
                        {
                            if (commandInfo.ParamInfo.Length >= 4)
                            {

                                cjcType = (CJCType)int.Parse(commandInfo.ParamInfo[3].Value);
                                if (!Enum.IsDefined(typeof(CJCType), cjcType))
                                {
                                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                                    return false;
                                }
                                if (cjcType == CJCType.Fixed && !string.IsNullOrEmpty(commandInfo.ParamInfo[4].Value))
                                {
                                    fixedValue = double.Parse(commandInfo.ParamInfo[4].Value);
                                }
                                else if (cjcType == CJCType.TCAdapter)
                                {
                                    // For TCAdapter, both the reference sensor and the wiring are
                                    // fixed, regardless of any parameters after the mode.
                                    extCjcSensor = RTD.Pt100_385;
                                    cjcWire = Wires.Two;
                                }
                                else if (cjcType == CJCType.RTD && !string.IsNullOrEmpty(commandInfo.ParamInfo[5].Value) && !string.IsNullOrEmpty(commandInfo.ParamInfo[6].Value))
                                {
                                    // A null lookup result keeps the current reference sensor.
                                    TemperatureSensor rtd = GetRTDSensorBySensorName(commandInfo.ParamInfo[5].Value);
                                    if (rtd != null)
                                    {
                                        extCjcSensor = rtd;
                                    }

                                    // Wire ids outside 2 to 4 silently keep the current wiring,
                                    // and a non-numeric id throws into the catch.
                                    int wireId = Convert.ToInt32(commandInfo.ParamInfo[6].Value);
                                    if (wireId > 1 && wireId <= 4)
                                    {
                                        cjcWire = (Wires)wireId;
                                    }
                                }
                            }
                        }

                        // Members not listed take the TCConfig constructor's values rather than
                        // the channel's current ones.
                        TCConfig config = new TCConfig()
                        {
                            Sensor = tc,
                            TUnit = tc.IsTemperatureConvertible ? tUnit as TemperatureUnit : current.TUnit,
                            DecimalsForSensor = decimalsForSensor,
                            CjcType = cjcType,
                            FixedCJCValue_Celsius = fixedValue,
                            ExtCJCSensor = extCjcSensor,
                            CjcWire = cjcWire,
                        };
                        return ChannelManager.Entity.LoadChannel(channel.FunctionType, config);
                    }
                    catch (Exception e)
                    {

                        // Parse, cast and load failures are logged and queued as
                        // ParameterOutOfRange.
                        LogHelper.WriteInfo(typeof(SCPICommand), "SetTCConfig Error " + e);
                        AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                        return false;
                    }
                }
            }
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }



        /// <summary>
        /// Same reply format as GetMultiMeasureRTDConfig (Sensor.Name, unit id, decimals, wire id),
        /// applied to the first RTDS channel.
        /// </summary>
        private static bool GetMultiOutputRTDConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == FunctionType.RTDS)
                    {
                        RTDConfig config = (RTDConfig)channel.CurrentConfig;
                        StringBuilder sb = new StringBuilder();

                        sb.Append(config.Sensor.Name); //sensor
                        sb.Append(",");
                        sb.Append((config.Sensor.IsTemperatureConvertible) ? config.TUnit.Id : ElectricUnit.ohm.Id);//tUnit id
                        sb.Append(",");

                        sb.Append(config.DecimalsForSensor);//decimals
                        sb.Append(",");

                        // A config stored by SetMultiOutputRTDConfig always reports the integer
                        // value of Wires.Two here, because that setter never stores any other
                        // wiring.
                        sb.Append((int)config.Wire);//wire id

                        ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                        return true;
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.WriteInfo(typeof(SCPICommand), "Get RTDConfig Error " + e);
                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }

        /// <summary>
        /// Sets the RTD output config from sensor name, unit id and decimals. No wire parameter is
        /// read, and the stored wiring is always Wires.Two.
        /// </summary>
        private static bool SetMultiOutputRTDConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == FunctionType.RTDS)
                    {
                        RTDConfig current = (RTDConfig)channel.CurrentConfig;
                        bool autoRtd = false;
                        RTD rtd = null;
                        string sensorName = commandInfo.ParamInfo[0].Value;
                        int tUnitId = int.Parse(commandInfo.ParamInfo[1].Value);
                        int decimalsForSenor = int.Parse(commandInfo.ParamInfo[2].Value);
                        // The name Auto matches case-insensitively, for example AUTO or auto, and
                        // selects RTD.RTD_R4k with AutoRTD set. Every other name goes through the
                        // RTD lookup and leaves AutoRTD false.
                        if (sensorName.ToLower() == "Auto".ToLower())
                        {
                            autoRtd = true;
                            rtd = RTD.RTD_R4k;
                        }
                        else
                            rtd = (RTD)GetRTDSensorBySensorName(sensorName);

                        Unit tUnit = null;

                        // Unit validation follows the measure setter: a TemperatureUnit for
                        // convertible sensors, otherwise only the ohm id.
                        if (rtd.IsTemperatureConvertible)
                        {
                            tUnit = (TemperatureUnit)Units.GetUnitById(tUnitId);
                        }
                        else if (tUnitId == ElectricUnit.ohm.Id)
                        {
                            tUnit = ElectricUnit.ohm;
                        }


                        // A rejected unit is queued as Illegal_ParameterValue before any config is
                        // built.
                        if (tUnit == null)
                        {
                            AddMessageToErrorQueue(ExecutionError.InvalidParameter_Illegal_ParameterValue, commandInfo);
                            return false;
                        }
                        Wires wire = Wires.Two;

                        // Members not listed take the RTDConfig constructor's values. For
                        // non-convertible sensors, TUnit is copied from the current config.
                        RTDConfig config = new RTDConfig
                        {
                            Sensor = rtd,
                            DecimalsForSensor = decimalsForSenor,
                            TUnit = rtd.IsTemperatureConvertible ? tUnit as TemperatureUnit : current.TUnit,
                            Wire = wire,
                            AutoRTD = autoRtd

                        };
                        // LoadChannel's result is returned as the command result.
                        return ChannelManager.Entity.LoadChannel(FunctionType.RTDS, config);
                    }
                }
                catch (Exception)
                {
                    // Any exception, including a missing parameter or a failed cast, ends here as
                    // ParameterOutOfRange without logging.
                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }




        #endregion
        #region Calculator MultiPulse
        /// <summary>
        /// Reports the edge setting of the first PulseM channel as 1 for rising and 0 otherwise.
        /// The value is read from the channel object itself, not from its config.
        /// </summary>
        private static bool GetMultiMeasurePulseConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == FunctionType.PulseM)
                    {
                        // A PulseM channel that is not an EMPulseChannel throws
                        // InvalidCastException, which the catch below reports as
                        // ParameterOutOfRange.
                        bool isRisingEdge = ((EMPulseChannel)channel).IsRisingEdge;
                        ScpiListener.Entity.WriteToOutBuffer(isRisingEdge ? "1" : "0");
                        return true;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }

        /// <summary>
        /// Sets the pulse edge: parameter text exactly equal to 1 selects the rising edge, and any
        /// other text, such as 0 or rising, selects falling. Unlike the other setters, it edits the
        /// channel's current config object and passes it back through channel.SetConfig rather than
        /// ChannelManager.Entity.LoadChannel.
        /// </summary>
        private static bool SetMultiMeasurePulseConfig(CommandInfo commandInfo)
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    // The parameter is read before the function-type test, so a missing parameter
                    // throws on the first channel examined, whatever its type. With an empty
                    // channel list, the result is FunNotSupport_NoChannel instead.
                    bool isRisingEdge = commandInfo.ParamInfo[0].Value.Equals("1");
                    if (channel.FunctionType == FunctionType.PulseM)
                    {
                        EMPulseConfig config = (EMPulseConfig)channel.CurrentConfig;
                        // The edge is changed on the object returned by CurrentConfig before
                        // SetConfig is called, and SetConfig's result becomes the command result.
                        config.IsRisingEdge = isRisingEdge;
                        return channel.SetConfig(config);
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.InvalidParameter_ParameterOutOfRange, commandInfo);
                    return false;
                }
            }
            // Reached only when no current channel has FunctionType.PulseM.
            AddMessageToErrorQueue(ExecutionError.FunNotSupport_NoChannel, commandInfo);
            return false;
        }
        #endregion
    
     
    }
}
