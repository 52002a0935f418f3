/*
 * Command handlers that read and change the configuration of the output channel held in slot 1 of
 * the channel manager's current channels, plus one raw DAC write. The channel can be a
 * thermocouple, RTD, pulse, frequency or pressure channel. Almost every handler first requires
 * calibrator mode and an online SCH, then checks the channel's function type. Queries write a
 * comma-separated reply to the SCPI listener's output buffer. Setters either build a fresh config
 * and reload the channel through LoadChannel, or edit the config from CurrentConfig and pass it to
 * SetConfig. On failure a handler queues an ExecutionError and returns false: DataOutRangeError
 * for rejected values, HardwareError for any caught exception (bad number text or too few
 * parameters included), and OperateAbnormal for the wrong mode or channel type.
 */
using System;
using System.Linq;
using System.Text;
using XmasCE.Protocols.SCPI;
using XmasCE.Formulae.Temperature;
using SOLVIZA.Module.ChannelConfigs;
using XmasCE.Formulae.Temperature.TCS;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using SOLVIZA.Module.Common;
using XmasCE.Formulae.Temperature.RTDS;
using XmasCE.Protocols;
using SOLVIZA.Module.ElectricS.Channels;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        /// <summary>
        /// Sets the thermocouple output. Parameters are [0] sensor name, [1] unit id, [2] decimals,
        /// then optionally [3] CJC type, [4] fixed CJC value, [5] RTD sensor name and [6] wire
        /// count. The result is a new TCConfig that replaces the channel's config through
        /// LoadChannel, not an edit of the current one.
        /// </summary>
        static bool SetCalibratorOutputTCConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                // Slot 1 of CurrentChannels is the only channel this handler and all the others
                // here inspect; its function type decides whether the command applies.
                BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                if (inputChannel.FunctionType == Module.Base.FunctionType.TCOut)
                {
                    // The current config is read only so that CJC settings the command leaves out
                    // keep their present values.
                    TCConfig tcConfig = (TCConfig)inputChannel.CurrentConfig;
                    
                    try
                    {
                        string TCTypeString = commandInfo.ParamInfo[0].Value;//string
                        // int.Parse throws on empty or non-numeric text such as "C", and the catch
                        // below reports that as HardwareError rather than a range error.
                        int unitID = int.Parse(commandInfo.ParamInfo[1].Value);//unit ID
                        int sensorDecPoints = int.Parse(commandInfo.ParamInfo[2].Value);//小数精度

                        // Decimals must be 0 to 3; for example "4" is refused here before any
                        // sensor or unit lookup happens.
                        if (sensorDecPoints < 0 || sensorDecPoints > 3)
                        {
                            AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                            return false;
                        }

                        // If the name lookup yields null, the first use of TCType throws and the
                        // command ends as HardwareError.
                        var TCType = GetTCSensorBySensorName(TCTypeString); //sensor name
                        Unit theUnit = null;

                        // Temperature-capable sensors accept any id that resolves to a
                        // TemperatureUnit; if the id resolves to some other unit type, the cast
                        // throws and the command ends as HardwareError.
                        if (TCType.IsTemperatureConvertible) theUnit = (TemperatureUnit)Units.GetUnitById(unitID);
                        else
                        {
                            // A sensor that cannot be converted to temperature accepts only the
                            // millivolt unit id; any other id leaves theUnit null and is rejected
                            // below.
                            if (unitID == ElectricUnit.mV.Id) theUnit = ElectricUnit.mV;
                        }

                        //验证参数提供是否正确
                        if (sensorDecPoints < 0 || sensorDecPoints > 3)
                        {
                            AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                            return false;
                        }

                        // A null here means the id was unknown, or a non-temperature sensor was
                        // given a unit other than mV; both cases report DataOutRangeError.
                        if (theUnit == null)
                        {
                            AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                            return false;
                        }
                        
                        //reset the params that should be changed from user inputs.
                        var cjctype = tcConfig.CjcType;
                        // These four locals start from the current config, so each CJC branch
                        // below overrides only the values its own parameters supply.
                        var extCjcValue = tcConfig.FixedCJCValue_Celsius;
                        var cjcType_RTD = tcConfig.ExtCJCSensor;
                        var cjcWire_RTD = tcConfig.CjcWire;
                        
                        if (TCType.IsTemperatureConvertible)
                        {
                            // CJC parameters are read only when a fourth parameter exists and the
                            // sensor converts to temperature; a millivolt-only sensor keeps the
                            // current CJC settings whatever else is sent.
                            if (commandInfo.ParamInfo.Length >= 4)
                            {
                                // The integer is cast to CJCType before it is checked, so an
                                // undefined value such as 99 gets through the cast and is caught
                                // by Enum.IsDefined on the next line.
                                cjctype = (CJCType)int.Parse(commandInfo.ParamInfo[3].Value);
                                if (!Enum.IsDefined(typeof(CJCType), cjctype))
                                {
                                    AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                                    return false;
                                }

                                // For a fixed CJC, an empty fifth parameter keeps the previous
                                // fixed value instead of failing.
                                if (cjctype == CJCType.Fixed && !string.IsNullOrEmpty(commandInfo.ParamInfo[4].Value))//fixed
                                {
                                    // The value is stored as given into FixedCJCValue_Celsius,
                                    // with no range check.
                                    extCjcValue = double.Parse(commandInfo.ParamInfo[4].Value);
                                }
                                else if (cjctype == CJCType.System)
                                {
                                    //RTD: System
                                    cjcType_RTD = RTD.Pt100_385;
                                    // System CJC always resets the CJC sensor to Pt100_385 with
                                    // two wires, overwriting the values copied from the current
                                    // config.
                                    cjcWire_RTD = Wires.Two;
                                }
                                else if (cjctype == CJCType.RTD && !string.IsNullOrEmpty(commandInfo.ParamInfo[5].Value) && !string.IsNullOrEmpty(commandInfo.ParamInfo[6].Value))
                                {
                                    //external, should identify type and wire
                                    var SensorRTD = GetRTDSensorBySensorName(commandInfo.ParamInfo[5].Value);
                                    // An unknown RTD name leaves the previous CJC sensor in place
                                    // without reporting an error.
                                    if (SensorRTD != null)
                                    {
                                        cjcType_RTD = SensorRTD;
                                    }
                                    // Only wire counts 2, 3 and 4 are applied; for example "1" or
                                    // "5" leaves the previous wire setting unchanged, again with
                                    // no error.
                                    int wiresInt = Convert.ToInt32(commandInfo.ParamInfo[6].Value);
                                    if (wiresInt > 1 && wiresInt <= 4)
                                    {
                                        cjcWire_RTD = (Wires)wiresInt;
                                    }
                                }
                            }
                        }

                        // Properties not named in this initializer get whatever a new TCConfig
                        // starts with, not the channel's current values.
                        TCConfig tcc = new TCConfig
                        {
                            Sensor = TCType,
                            TUnit = TCType.IsTemperatureConvertible ? theUnit as TemperatureUnit : tcConfig.TUnit,
                            DecimalsForSensor = sensorDecPoints,
                            CjcType = cjctype,
                            FixedCJCValue_Celsius = extCjcValue,
                            ExtCJCSensor = cjcType_RTD,
                            CjcWire = cjcWire_RTD
                        };

                        // The handler's result is LoadChannel's result, so a refused reload comes
                        // back as false and no error is queued here.
                        bool res = UI.Base.ChannelManager.Entity.LoadChannel(inputChannel.FunctionType, tcc);

                        return res;
                    }
                    catch(Exception ex) 
                    {
                        // The full exception text is logged before the error is queued, which
                        // keeps parse and cast failures traceable.
                        LogHelper.WriteInfo(typeof(SCPICommand), "SetTCConfig Error " + ex.ToString());
                        AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                        return false;
                    }

                }
            }
            // Reached when calibrator mode or the SCH is off, or when slot 1 is not a thermocouple
            // output.
            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }

        /// <summary>
        /// Each config item is divided by ','
        /// </summary>
        static bool GetCalibratorOutputRTDConfig(CommandInfo commandInfo)
        {
            // The reply lists sensor name, unit id, decimals and wire count in that order,
            // separated by commas, with no spaces.
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                    if (inputChannel.FunctionType == Module.Base.FunctionType.RTDOut)
                    {
                        RTDConfig RTDConfig = (RTDConfig)inputChannel.CurrentConfig;

                        StringBuilder queryResult = new StringBuilder();

                        queryResult.Append(RTDConfig.Sensor.Name);
                        queryResult.Append(",");
                        // Sensors that cannot be converted to temperature always report the ohm
                        // unit id, whatever TUnit holds, so a set and a later get agree.
                        queryResult.Append(RTDConfig.Sensor.IsTemperatureConvertible ? RTDConfig.TUnit.Id : ElectricUnit.ohm.Id);
                        queryResult.Append(",");
                        queryResult.Append(RTDConfig.DecimalsForSensor);
                        queryResult.Append(",");
                        // The wire count is sent as the numeric value of the Wires enum.
                        queryResult.Append((int)RTDConfig.Wire);

                        // The reply goes to the listener's output buffer; the boolean result only
                        // signals success to the dispatcher.
                        ScpiListener.Entity.WriteToOutBuffer(queryResult.ToString());
                        return true;
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteInfo(typeof(SCPICommand), "Get RTDConfig Error " + ex.ToString());
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }

            // Also reached after the try block when slot 1 is not an RTD output, because that path
            // falls out of the if without returning.
            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }

        /// <summary>
        /// Sets the RTD output from [0] sensor name or "Auto", [1] unit id and [2] decimals 0 to 3.
        /// No further parameters are read, and the wire setting is always two-wire.
        /// </summary>
        static bool SetCalibratorOutputRTDConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                    if (inputChannel.FunctionType == Module.Base.FunctionType.RTDOut)
                    {
                        RTDConfig RTDConfig = (RTDConfig)inputChannel.CurrentConfig;

                        // These two locals stay at their defaults unless the name check below
                        // picks Auto or looks up a sensor.
                        bool isAutoRTD = false;
                        RTD rtdType = null;

                        //auto or not; rtd sensor name
                        string rtdTypeString = commandInfo.ParamInfo[0].Value;

                        int unitID = int.Parse(commandInfo.ParamInfo[1].Value);//unit ID

                        // int.Parse throws on empty or non-numeric text, which the catch below
                        // reports as HardwareError.
                        int sensorDecPoints = int.Parse(commandInfo.ParamInfo[2].Value);//小数精度

                        //验证参数提供是否正确
                        if (sensorDecPoints < 0 || sensorDecPoints > 3)
                        {
                            AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                            return false;
                        }

                        // The match ignores case, so "auto" and "AUTO" both select RTD_R4k and set
                        // the AutoRTD flag on the new config.
                        if (rtdTypeString.ToLower() == "Auto".ToLower())
                        {
                            isAutoRTD = true;
                            // RTD_R4k is only the placeholder sensor for Auto; its
                            // IsTemperatureConvertible value then decides which unit ids are
                            // accepted.
                            rtdType = RTD.RTD_R4k;
                        }
                        else rtdType = (RTD)GetRTDSensorBySensorName(rtdTypeString);

                        Unit theUnit = null;

                        // As in the thermocouple setter, an id that resolves to a non-temperature
                        // unit makes the cast throw, and the catch reports HardwareError.
                        if (rtdType.IsTemperatureConvertible) theUnit = (TemperatureUnit)Units.GetUnitById(unitID);
                        else if (unitID == ElectricUnit.ohm.Id) theUnit = ElectricUnit.ohm;

                        // A null unit means an unknown id, or a resistance-only sensor given a
                        // unit other than ohm.
                        if (theUnit == null)
                        {
                            AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                            return false;
                        }

                        // The wire setting is fixed at two here, so any wire value previously set
                        // on the channel is replaced on every RTD set.
                        Wires wire = Wires.Two;//默认2线

                        // This is a new config, so properties other than these five come from the
                        // RTDConfig constructor and not from the current channel.
                        RTDConfig newrtdConfig = new RTDConfig
                        {
                            Sensor = rtdType,
                            DecimalsForSensor = sensorDecPoints,
                            TUnit = rtdType.IsTemperatureConvertible ? theUnit as TemperatureUnit : RTDConfig.TUnit,
                            Wire = wire,
                            AutoRTD = isAutoRTD
                        };

                        // The reload uses the RTDOut function type directly; this matches the
                        // channel's type, which was checked above.
                        bool res = UI.Base.ChannelManager.Entity.LoadChannel(Module.Base.FunctionType.RTDOut, newrtdConfig);

                        return res;
                    }

                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }

        /// <summary>
        /// Reports the pulse output settings. An ES2 channel replies with six fields: amplitude,
        /// its unit id, frequency, its unit id, wave shape number and edge. Any other channel
        /// replies with five fields, leaving out the wave.
        /// </summary>
        static bool GetCalibratorOutputPulseConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                    if (inputChannel.FunctionType == Module.Base.FunctionType.PulseOut)
                    {
                        ESPulseChannel pulseChannel = (ESPulseChannel)inputChannel;//脉冲通道

                        string queryResult = "";

                        // The ES2 flag decides the reply length, so a client has to handle either
                        // five or six fields.
                        if (pulseChannel.isES2)
                        {
                            queryResult = string.Format("{0},{1},{2},{3},{4},{5}",
                                pulseChannel.AmplitudeVar.Value, pulseChannel.AmplitudeVar.Unit.Id,
                                pulseChannel.FrequencyVar.Value, pulseChannel.FrequencyVar.Unit.Id,
                                (int)pulseChannel.Wave, pulseChannel.IsRisingEdge ? 1 : 0);
                        }
                        else
                        {
                            queryResult = string.Format("{0},{1},{2},{3},{4}",
                                pulseChannel.AmplitudeVar.Value, pulseChannel.AmplitudeVar.Unit.Id,
                                pulseChannel.FrequencyVar.Value, pulseChannel.FrequencyVar.Unit.Id,
                                pulseChannel.IsRisingEdge ? 1 : 0);
                        }
                        ScpiListener.Entity.WriteToOutBuffer(queryResult);
                        return true;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }

        /// <summary>
        /// 指令
        /// :SOUR:OUTP:CONF:PULS amp, freq, wave, edge
        /// </summary>
        static bool SetCalibratorOutputPulseConfig(CommandInfo commandInfo)
        {
            // Amplitude must be 1 to 15 and frequency 0.01 to 50000. For example "0.5,100" fails
            // on amplitude, and the check runs before the channel type is known.
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    float ampVolt = float.Parse(commandInfo.ParamInfo[0].Value); //amplitude voltage
                    float freq = float.Parse(commandInfo.ParamInfo[1].Value);    //frequency
                    if (ampVolt < 1 || ampVolt > 15 || freq < 0.01f || freq > 50000)
                    {
                        AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                        return false;
                    }

                    // Range errors above take priority: a bad amplitude is reported as
                    // DataOutRangeError even when slot 1 is not a pulse channel.
                    BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                    if (inputChannel.FunctionType == Module.Base.FunctionType.PulseOut)
                    {
                        ESPulseChannel pulseChannel = (ESPulseChannel)inputChannel;//脉冲通道
                        // The new values are written onto the object taken from CurrentConfig,
                        // which is then passed to SetConfig; fields the command does not mention
                        // keep what that object held.
                        ESPulseConfig pulseConfing = (ESPulseConfig)pulseChannel.CurrentConfig;

                        pulseConfing.AmplitudeV = ampVolt;
                        pulseConfing.FrequencyHz = freq;
                        int value;
                        // Wave and edge are optional; a missing or empty parameter leaves that
                        // setting as it was.
                        if (commandInfo.ParamInfo.Length >= 3)
                        {
                            if (!string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
                            {
                                // A wave value is only parsed and applied on ES2 channels; on
                                // other channels it is ignored, even if it is out of range or not
                                // a number.
                                if (pulseChannel.isES2)
                                {
                                    value = int.Parse(commandInfo.ParamInfo[2].Value);
                                    // Only 0 (square) and 1 (sine) are accepted; for example "2"
                                    // gives DataOutRangeError.
                                    if (value >= 0 && value <= 1)//square =0, sine=1
                                    {
                                        ESWaveShape wave = (ESWaveShape)value;
                                        pulseConfing.Wave = wave;
                                    }
                                    else
                                    {
                                        AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                                        return false;
                                    }
                                }
                            }
                        }
                        if (commandInfo.ParamInfo.Length >= 4)
                        {
                            if (!string.IsNullOrEmpty(commandInfo.ParamInfo[3].Value))
                            {
                                // The edge text must parse as an integer and be 0 or 1; anything
                                // else is either a parse failure (HardwareError) or a range error.
                                value = int.Parse(commandInfo.ParamInfo[3].Value);
                                if (value >= 0 && value <= 1)//falling edge=0, rising edge=1
                                {
                                    // Rising edge is set only when the text is exactly "1"; the
                                    // string is compared rather than the parsed number.
                                    pulseConfing.IsRisingEdge = commandInfo.ParamInfo[3].Value.Equals("1", StringComparison.OrdinalIgnoreCase);
                                }
                                else
                                {
                                    AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                                    return false;
                                }
                            }
                        }

                        // The handler returns SetConfig's own result; a false from it queues no
                        // error here.
                        return pulseChannel.SetConfig(pulseConfing);
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }

            }
            // Reached when the mode or SCH check fails, or the channel is not a pulse output.
            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }

        /// <summary>
        /// :SOURce:OUTPut:PULSe:STOP;
        /// </summary>
        static bool SetOutputPulseStop(CommandInfo commandInfo)
        {
            // Stops pulse output by passing 0 to StartOutput on the pulse channel; no config
            // values are changed.
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                    if (inputChannel.FunctionType == Module.Base.FunctionType.PulseOut)
                    {
                        //脉冲通道
                        ((ESPulseChannel)inputChannel).StartOutput(0);

                        return true;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }

        /// <summary>
        /// Replies with amplitude, the amplitude unit id and the wave shape, in that order. The
        /// shape is written with ToString on the enum, so it appears as a member name such as
        /// "Square", not as a number.
        /// </summary>
        static bool GetCalibratorOutputFrequencyConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                    if (inputChannel.FunctionType == Module.Base.FunctionType.FrequencyOut)
                    {
                        ESFrequencyChannel fChannel = (ESFrequencyChannel)inputChannel;

                        string queryResult = string.Format("{0},{1},{2}", fChannel.AmplitudeVar.Value,
                            fChannel.AmplitudeVar.Unit.Id,
                            fChannel.Wave.ToString());
                        ScpiListener.Entity.WriteToOutBuffer(queryResult);
                        return true;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }

        /// <summary>
        /// :SOUR:OUTP:CONF:FREQ amp, wave, duty
        /// </summary>
        static bool SetCalibratorOutputFrequencyConfig(CommandInfo commandInfo)
        {
            // Sets the frequency output from [0] amplitude, [1] wave name and [2] duty cycle in
            // percent. Unlike the pulse setter, the amplitude is not range-checked here.
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    // The amplitude is parsed before the channel type is checked, so text that is
                    // not a number gives HardwareError even when the channel type is wrong.
                    float ampVolt = float.Parse(commandInfo.ParamInfo[0].Value);

                    BaseChannel inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                    if (inputChannel.FunctionType == Module.Base.FunctionType.FrequencyOut)
                    {
                        ESFrequencyChannel fChannel = (ESFrequencyChannel)inputChannel;
                        // As with pulse output, the object taken from CurrentConfig is edited and
                        // then sent back through SetConfig.
                        ESFrequencyConfig fConfing = (ESFrequencyConfig)fChannel.CurrentConfig;

                        fConfing.AmplitudeV = ampVolt;

                        string waveString = commandInfo.ParamInfo[1].Value;
                        // The wave name ignores case, and only square, sine and triangle are
                        // recognised; an empty or unknown name such as "saw" leaves the wave
                        // unchanged and is not reported as an error.
                        if (!string.IsNullOrEmpty(waveString))
                        {
                            if (waveString.ToLower() == "square")
                            {
                                fConfing.Wave = ESWaveShape.Square;
                            }
                            else if (waveString.ToLower() == "sine")
                            {
                                fConfing.Wave = ESWaveShape.Sine;
                            }
                            else if (waveString.ToLower() == "triangle")
                            {
                                fConfing.Wave = ESWaveShape.Triangular;
                            }
                        }

                        //dutyCycle
                        double dutyCycle = double.Parse(string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value) ? "0" : commandInfo.ParamInfo[2].Value);
                        // Duty cycles outside 0.01 to 99.99 are skipped without an error. An empty
                        // parameter turns into 0 and so also keeps the current duty cycle, while
                        // "50" sets 50.
                        if (dutyCycle >= 0.01 && dutyCycle <= 99.99)
                        {
                            fConfing.DutyCycle = dutyCycle;
                        }

                        return fChannel.SetConfig(fConfing);
                    }
                }
                catch (Exception ex)
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    // This handler logs through the listener's LogError delegate, using the
                    // message and stack trace, rather than through LogHelper.
                    ScpiListener.Entity.LogError.Invoke(typeof(int), ex.Message + ex.StackTrace);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
            return false;
        }
        /// <summary>
        /// 写DAC Code
        /// </summary>
        static bool SetESDAcode(CommandInfo commandInfo)
        {
            // Writes a raw DAC code. Unlike the other handlers, this one does not check calibrator
            // mode or SCH status; it only requires the ElectricityS module to be online.
            try
            {
                // ushort.Parse limits the code to 0 to 65535; "70000" or "-1" throws, and the
                // catch turns that into HardwareError.
                ushort dacode = ushort.Parse(commandInfo.ParamInfo[0].Value);
                if (Module.ElectricS.ElectricityS.Entity.IsOnline)
                {
                    return Module.ElectricS.ElectricityS.Commands.SetDACode(dacode);
                }
                else
                {
                    // An offline module is reported as HardwareError, not OperateAbnormal as the
                    // mode checks elsewhere report it.
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Replies with the unit id of the pressure channel's present value. It applies only to the
        /// three pressure measurement function types; any other channel gives OperateAbnormal.
        /// </summary>
        static bool GetSourceExtUnit(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    var inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                    int PressureUnit = -1;
                    if (inputChannel.FunctionType == Module.Base.FunctionType.PressureDMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_LM)
                    {
                        // The unit id is taken from PV rather than from the config, so it reflects
                        // the unit the reading is currently shown in.
                        PressureUnit = inputChannel.PV.Unit.Id;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                        return false;
                    }

                    ScpiListener.Entity.WriteToOutBuffer(PressureUnit.ToString());
                    return true;
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                return false;
            }

        }
        /// <summary>
        /// Changes the pressure channel's unit by id. Checking that the id is usable is left to the
        /// channel's SetUnit, and its boolean becomes the handler's result.
        /// </summary>
        static bool SetSourceExtUnit(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    var inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                    int id = int.Parse(commandInfo.ParamInfo[0].Value);
                    // The unit is looked up before the channel type is checked, so a bad id with a
                    // non-pressure channel still ends as OperateAbnormal, unless parsing has
                    // already thrown.
                    Unit pressureUnit = Units.GetUnitById(id);
                    if (inputChannel.FunctionType == Module.Base.FunctionType.PressureDMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_LM)
                    {
                        return ((PressureChannel)inputChannel).SetUnit(pressureUnit);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                return false;
            }

        }
        /// <summary>
        /// Replies with the pressure config's Digits value as a plain integer.
        /// </summary>
        static bool GetSourceExtDecimal(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    var inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                    if (inputChannel.FunctionType == Module.Base.FunctionType.PressureDMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_LM)
                    {
                        ScpiListener.Entity.WriteToOutBuffer((((PressureConfig)inputChannel.CurrentConfig).Digits).ToString());
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                return false;
            }
        }
        static bool SetSourceExtDecimal(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    var inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                    // Only 4, 5 or 6 digits are accepted, and the range is checked before the
                    // channel type; for example "3" gives DataOutRangeError on any channel.
                    int decimalValue = int.Parse(commandInfo.ParamInfo[0].Value);
                    //6, 5, 4 acceptible
                    if (decimalValue < 4 || decimalValue > 6)
                    {
                        AddMessageToErrorQueue(ExecutionError.DataOutRangeError, commandInfo);
                        return false;
                    }
                    if (inputChannel.FunctionType == Module.Base.FunctionType.PressureDMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_LM)
                    {
                        // Digits is set on the object from CurrentConfig, which is then handed
                        // back through SetConfig, whose result is returned.
                        PressureConfig config = (PressureConfig)inputChannel.CurrentConfig;
                        config.Digits = decimalValue;
                        return inputChannel.SetConfig(config);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                return false;
            }
        }
        /// <summary>
        /// Replies with the pressure type as the enum's ToString text, for example "Gauge", and not
        /// with the one-letter code the setter takes.
        /// </summary>
        static bool GetSourceExtPType(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    var inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                    if (inputChannel.FunctionType == Module.Base.FunctionType.PressureDMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_LM)
                    {

                        ScpiListener.Entity.WriteToOutBuffer((((PressureConfig)inputChannel.CurrentConfig).PType).ToString());
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                return false;
            }

        }
        static bool SetSourceExtPType(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    // When the host settings do not allow changing the pressure type, the command
                    // is refused with QueryUnavailable before its parameter is read.
                    if (!Core.Settings.SOLVIZAHost.IsSupportPTypeChange)
                    {
                        AddMessageToErrorQueue(ExecutionError.QueryUnavailable, commandInfo);
                        return false;
                    }
                    var inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                    // Gauge is the fallback: any parameter other than A or D, including an
                    // unrecognised letter, selects Gauge without an error.
                    PressureType _ptype = PressureType.Gauge;
                    // The parser takes only G, A or D, in either case. "A" selects Absolute, "D"
                    // selects Differential and "G" Gauge.
                    if (commandInfo.ParamInfo[0].Value.Equals("A", StringComparison.OrdinalIgnoreCase))
                        _ptype = PressureType.Absolute;
                    else if (commandInfo.ParamInfo[0].Value.Equals("D", StringComparison.OrdinalIgnoreCase))
                        _ptype = PressureType.Differential;
                    if (inputChannel.FunctionType == Module.Base.FunctionType.PressureDMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_LM)
                    {
                        // The pressure type is written onto the current config object and applied
                        // through SetConfig, whose result the handler returns.
                        PressureConfig config = (PressureConfig)inputChannel.CurrentConfig;
                        config.PType = _ptype;
                        return inputChannel.SetConfig(config);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                return false;
            }
        }
        /// <summary>
        /// Replies "1" when the pressure channel reports Stabled and "0" otherwise; it applies only
        /// to the three pressure function types.
        /// </summary>
        static bool QuerySourcePressureStabled(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    var inputChannel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                    if (inputChannel.FunctionType == Module.Base.FunctionType.PressureDMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_HM
                        || inputChannel.FunctionType == Module.Base.FunctionType.PressureGMeasurement_LM)
                    {

                        ScpiListener.Entity.WriteToOutBuffer((((PressureChannel)inputChannel).Stabled) ? "1" : "0");
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.HardwareError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.OperateAbnormal, commandInfo);
                return false;
            }
        }
    }
}
