/*
 * SCPI command handlers for toggling live-data upload over BLE, returning device information, and
 * driving the calibrator output held in slot 1 of the channel manager's current channels. Each
 * handler takes the parsed CommandInfo and returns true on success. On success a handler may write
 * a text reply to the SCPI listener's out buffer. On failure most handlers push an error code onto
 * the error queue and return false, while GetDeviceInfo logs the exception instead. The calibrator
 * handlers first require both calibrator mode and a non-null channel in slot 1, and every one of
 * them reads or writes that same slot.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.CurrentOutput;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.RemoteLink;
using SOLVIZA.RemoteLink.Serialization;
using System;
using System.Linq;
using System.Text;
using XmasCE.Application.Core;
using XmasCE.Protocols.SCPI;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        #region Live Upload Command
        /// <summary>
        /// Parameter 0 turns upload on only when it is exactly the string "1"; any other text, such
        /// as "ON" or "1.0", requests disable. Parameter 1 is an optional scan rate that defaults
        /// to 1000. A missing parameter 0 or a non-numeric rate throws inside the try, and the
        /// catch reports it as ParameterError. The BLE service's boolean result decides between
        /// success and GenericError.
        /// </summary>
        private static bool SetUpLoadLiveData(CommandInfo commandInfo)
        {
            var enable = false;
            var scanrate = 1000; // default scan rate.

            try
            {
                enable = commandInfo.ParamInfo[0].Value.Equals("1");
                // Checking the length first lets the client omit the scan rate entirely, and an
                // empty value also keeps the default of 1000.
                if (commandInfo.ParamInfo.Length > 1 && !string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                {
                    scanrate = int.Parse(commandInfo.ParamInfo[1].Value);
                    // The bounds are inclusive: 1000 and 100000 are accepted, while 999 or 100001
                    // produce ParameterError before the BLE service is touched.
                    if (scanrate < 1000 || scanrate > 100000)
                    {
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                        return false;
                    }
                }
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                return false;
            }

            // Both values are passed even when disabling, so a disable request still carries the
            // default or parsed rate.
            if (BGM111.BLEService.Instance.DataLiveUpLoadStatusChanged(enable, scanrate))
            {
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                return false;
            }
        }

        #endregion Live Upload Command
        #region BLE

        /// <summary>
        /// The shared _deviceInfo is refreshed with InitialData before serializing, so each reply
        /// reflects the state at query time. The protobuf bytes are Base64-encoded so they travel
        /// as plain text. Failures are logged with message and stack trace and return false without
        /// adding an entry to the SCPI error queue.
        /// </summary>
        private static bool GetDeviceInfo(CommandInfo commandInfo)
        {
            try
            {
                _deviceInfo.InitialData();
                var protobufSerializer = new ProtobufSerializer();
                var stream = protobufSerializer.Serialize<DeviceInfo>(_deviceInfo);
                string output = Convert.ToBase64String(stream);

                ScpiListener.Entity.WriteToOutBuffer(output);

                return true;
            }
            catch (Exception ex)
            {
                ScpiListener.Entity.LogError(typeof(SCPICommand), ex.Message + ex.StackTrace);
                return false;
            }

        }

        #endregion

        #region calibrator mode command

        /// <summary>
        /// True when slot 1 of CurrentChannels holds a channel. Every calibrator handler below
        /// indexes the same slot directly after this check.
        /// </summary>
        private static bool IsSCHOnline
        {
            get
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                return channel != null;
            }
        }

        /// <summary>
        /// Replies with "FunctionType,PVText,UnitId" for the live reading. For example, a DCmA
        /// channel yields "DCmA,&lt;PVText&gt;,&lt;unit id&gt;". Frequency omits the unit field.
        /// Function types not listed here produce GenericError and write nothing.
        /// </summary>
        private static bool GetCalibratorOutputValue(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                var outputVal = string.Empty;

                if (channel.FunctionType == FunctionType.DCmA
                    || channel.FunctionType == FunctionType.DCmV
                    || channel.FunctionType == FunctionType.DCWAVG
                    || channel.FunctionType == FunctionType.DCV_READONLY
                    || channel.FunctionType == FunctionType.V2WG
                    || channel.FunctionType == FunctionType.V4WG)
                {
                    // Relies on channels of these electric function types being ElectricSChannel
                    // instances, because the result of the as-cast is used without a null check.
                    var curObj = channel as ElectricSChannel;
                    outputVal = $"{curObj.FunctionType},{curObj.PVText},{curObj.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.Frequency)
                {
                    var curObj = channel as ElectricSChannel;
                    // Frequency replies have only two fields because no unit id is appended for
                    // this type.
                    outputVal = $"{curObj.FunctionType},{curObj.PVText}";
                }
                else if (channel.FunctionType == FunctionType.ResistorRTG)
                {
                    // Non-electric types read the unit from the PV object rather than from the
                    // channel's Unit property.
                    outputVal = $"{FunctionType.ResistorRTG},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.PressureInSituTest)
                {
                    outputVal = $"{FunctionType.PressureInSituTest},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.Position_IP)
                {
                    outputVal = $"{FunctionType.Position_IP},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.ProcessCheck)
                {
                    outputVal = $"{FunctionType.ProcessCheck},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.LoopCheck)
                {
                    outputVal = $"{FunctionType.LoopCheck},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                    return false;
                }

                ScpiListener.Entity.WriteToOutBuffer(outputVal);
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Same shape as GetCalibratorOutputValue, but the electric and Frequency branches report
        /// TargetInDisplayUnit (the setpoint) instead of PVText. The remaining listed types still
        /// report PVText and the PV unit.
        /// </summary>
        private static bool GetCalibratorTargetValue(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                var targetVal = string.Empty;

                if (channel.FunctionType == FunctionType.DCmA
                    || channel.FunctionType == FunctionType.DCmV
                    || channel.FunctionType == FunctionType.DCWAVG
                    || channel.FunctionType == FunctionType.DCV_READONLY
                    || channel.FunctionType == FunctionType.V2WG
                    || channel.FunctionType == FunctionType.V4WG)
                {
                    var curObj = channel as ElectricSChannel;
                    targetVal = $"{curObj.FunctionType},{curObj.TargetInDisplayUnit},{curObj.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.Frequency)
                {
                    var curObj = channel as ElectricSChannel;
                    targetVal = $"{curObj.FunctionType},{curObj.TargetInDisplayUnit}";
                }
                else if (channel.FunctionType == FunctionType.ResistorRTG)
                {
                    // For this and the following non-electric types, the reply is identical to the
                    // one GetCalibratorOutputValue produces.
                    targetVal = $"{FunctionType.ResistorRTG},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.PressureInSituTest)
                {
                    targetVal = $"{FunctionType.PressureInSituTest},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.Position_IP)
                {
                    targetVal = $"{FunctionType.Position_IP},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.ProcessCheck)
                {
                    targetVal = $"{FunctionType.ProcessCheck},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.LoopCheck)
                {
                    targetVal = $"{FunctionType.LoopCheck},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                    return false;
                }

                ScpiListener.Entity.WriteToOutBuffer(targetVal);
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Covers a different set of function types from the other getters: ResistorLTG,
        /// PressureSwitchTest, PressureSettling, ProcessCheck and LoopCheck. ResistorRTG,
        /// PressureInSituTest and Position_IP are not handled and fall to GenericError. Electric
        /// and Frequency replies add SourceMode as a final field.
        /// </summary>
        private static bool GetCalibratorLowerOutputValue(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                var outputVal = string.Empty;
                if (channel.FunctionType == FunctionType.DCmA
                    || channel.FunctionType == FunctionType.DCmV
                    || channel.FunctionType == FunctionType.DCWAVG
                    || channel.FunctionType == FunctionType.DCV_READONLY
                    || channel.FunctionType == FunctionType.V2WG
                    || channel.FunctionType == FunctionType.V4WG)
                {
                    var curObj = channel as ElectricSChannel;
                    // Four fields, for example "DCmV,<target>,<unit id>,<SourceMode>"; Frequency
                    // drops only the unit field.
                    outputVal = $"{curObj.FunctionType},{curObj.TargetInDisplayUnit},{curObj.Unit.Id},{curObj.SourceMode}";
                }
                else if (channel.FunctionType == FunctionType.Frequency)
                {
                    var curObj = channel as ElectricSChannel;
                    outputVal =  $"{curObj.FunctionType},{curObj.TargetInDisplayUnit},{curObj.SourceMode}";
                }
                else if (channel.FunctionType == FunctionType.ResistorLTG)
                {
                    outputVal = $"{FunctionType.ResistorLTG},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.PressureSwitchTest)
                {
                    outputVal = $"{FunctionType.PressureSwitchTest},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.PressureSettling)
                {
                    outputVal = $"{FunctionType.PressureSettling},{channel.PVText},{channel.PV.Unit.Id}";
                }
                else if (channel.FunctionType == FunctionType.ProcessCheck
                        || channel.FunctionType == FunctionType.LoopCheck)
                {
                    // ProcessCheck and LoopCheck are read through CurrentOutputModule to reach
                    // target, unit and SourceMode, so the slot-1 channel must be that type for
                    // these functions.
                    var curObj = channel as CurrentOutputModule;
                    outputVal =
                        $"{curObj.FunctionType},{curObj.TargetInDisplayUnit},{curObj.Unit.Id},{curObj.SourceMode}";
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                    return false;
                }

                ScpiListener.Entity.WriteToOutBuffer(outputVal);
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Parameter 0 is the output value and parameter 1 an optional unit id. The value is
        /// brought into the channel's unit, range-checked with a small tolerance, and then started
        /// through the channel manager on slot 1. Types outside the switch list get GenericError
        /// even when the value is in range.
        /// </summary>
        private static bool SetCalibratorOutputValue(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                // float.Parse runs outside any try block, so malformed text raises an exception
                // out of this method instead of queuing a ParameterError.
                var curValue = float.Parse(commandInfo.ParamInfo[0].Value);
                var curUnit = channel.Unit;
                var targetUnit = curUnit;
                var original = curValue;
                // ParamInfo[1] is indexed directly, so the parser must supply two slots. An empty
                // unit id means the value is already in the channel's unit and no conversion is
                // done.
                if (!string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                {
                    targetUnit = Units.GetUnitById(int.Parse(commandInfo.ParamInfo[1].Value));
                    // Converts the value given in the requested unit into the channel's own unit,
                    // so the range check below compares like with like.
                    curValue = Units.Convert(curValue, targetUnit, curUnit);
                }

                // The tolerance is 10^-Decimals. With URV 20 and 3 decimals, 20.0005 passes while
                // 20.002 fails. The explicit IsNaN test is needed because every comparison with
                // NaN is false, so NaN would otherwise slip past both bound checks.
                if (curValue - channel.Range.URV > Math.Pow(0.1, channel.Range.Decimals)
                    || curValue - channel.Range.LRV < -Math.Pow(0.1, channel.Range.Decimals)
                    || float.IsNaN(curValue))
                {
                    // A zero value on DCWAVG is let through even when it lies outside the range.
                    // For example, with LRV 4, a value of 0 is still output.
                    if (curValue == 0 && channel.FunctionType == FunctionType.DCWAVG) 
                    { }
                    else
                    { 
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);

                        return false;
                    }
                }

                // Passing the range check is not enough: ResistorLTG or PressureSwitchTest, for
                // instance, reach the default branch and nothing is output.
                switch (channel.FunctionType)
                {
                    case FunctionType.DCmA:
                    case FunctionType.DCmV:
                    case FunctionType.DCWAVG:
                    case FunctionType.Frequency:
                    case FunctionType.DCV_READONLY:
                    case FunctionType.V2WG:
                    case FunctionType.V4WG:
                    case FunctionType.TC:
                    case FunctionType.RTD:
                    case FunctionType.ProcessCheck:
                    case FunctionType.LoopCheck:
                        UI.Base.ChannelManager.Entity.StartOutput(1, curValue);
                        return true;
                    default:
                        AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                        return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Takes three parameters: the value, an output mode and an optional unit id, with the same
        /// conversion and range rules as SetCalibratorOutputValue. Mode 1 starts output directly on
        /// the channel through IOutputable. Any other integer, such as 0 or 2, goes through the
        /// channel manager as SetCalibratorOutputValue does.
        /// </summary>
        private static bool SetCalibratorOutputValueOrRaw(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

         
                var curValue = float.Parse(commandInfo.ParamInfo[0].Value);
                // The mode is parsed unguarded before the unit, and ParamInfo[2] is indexed
                // directly, so the parser must provide all three slots.
                var outputMode = int.Parse(commandInfo.ParamInfo[1].Value);
                var curUnit = channel.Unit;
                var targetUnit = curUnit;
                if (!string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
                {
                    targetUnit = Units.GetUnitById(int.Parse(commandInfo.ParamInfo[2].Value));
                    curValue = Units.Convert(curValue, targetUnit, curUnit);
                }

                if (curValue - channel.Range.URV > Math.Pow(0.1, channel.Range.Decimals)
                    || curValue - channel.Range.LRV < -Math.Pow(0.1, channel.Range.Decimals)
                    || float.IsNaN(curValue))
                {
                    if (curValue == 0 && channel.FunctionType == FunctionType.DCWAVG)
                    { }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);

                        return false;
                    }
                }

                switch (channel.FunctionType)
                {
                    case FunctionType.DCmA:
                    case FunctionType.DCmV:
                    case FunctionType.DCWAVG:
                    case FunctionType.Frequency:
                    case FunctionType.DCV_READONLY:
                    case FunctionType.V2WG:
                    case FunctionType.V4WG:
                    case FunctionType.TC:
                    case FunctionType.RTD:
                    case FunctionType.ProcessCheck:
                    case FunctionType.LoopCheck:
                        if (outputMode == 1)
                        {
                            (channel as IOutputable).StartOutput(curValue, true, null, false);
                        }
                        else
                             UI.Base.ChannelManager.Entity.StartOutput(1, curValue);
                        return true;
                    default:
                        AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                        return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Reports the loaded function as a name that SetCalibratorOutputFunction accepts.
        /// ResistorRTG and ResistorLTG both report ResistorLTG, PressureInSituTest and
        /// PressureSwitchTest both report PressureSwitchTest, and Position_IP reports
        /// PressureSettling. Any other type is reported by its own enum name.
        /// </summary>
        private static bool GetCalibratorOutputFunction(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                // no need paramete.
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                var funcTypeValue = string.Empty;
                if (channel.FunctionType == FunctionType.ResistorRTG || channel.FunctionType == FunctionType.ResistorLTG)
                {
                    funcTypeValue = FunctionType.ResistorLTG.ToString();
                }
                else if (channel.FunctionType == FunctionType.PressureInSituTest || channel.FunctionType == FunctionType.PressureSwitchTest)
                {
                    funcTypeValue = FunctionType.PressureSwitchTest.ToString();
                }
                else if (channel.FunctionType == FunctionType.Position_IP)
                {
                    funcTypeValue = FunctionType.PressureSettling.ToString();
                }
                else
                {
                    funcTypeValue = channel.FunctionType.ToString();
                }
                ScpiListener.Entity.WriteToOutBuffer(funcTypeValue);
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }
        /// <summary>
        /// The function name in parameter 0 is turned into a FunctionType by GetFunctionType, and
        /// any exception there becomes ParameterError. RTD and TC are refused while a V2WG or V4WG
        /// channel is loaded. Allowed types are loaded through the channel manager. The outer catch
        /// maps any later exception, including one from LoadChannel, to ParameterError.
        /// </summary>
        private static bool SetCalibratorOutputFunction(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    FunctionType functionType = (FunctionType)(-1);

                    try
                    {
                        var functionValue = commandInfo.ParamInfo[0].Value;

                        functionType = GetFunctionType(functionValue);
                    }
                    catch
                    {
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                        return false;
                    }

                    // Because && binds tighter than ||, this reads as (RTD and a wired channel
                    // exists) or (TC and a wired channel exists). Every current slot is scanned,
                    // not only slot 1, and null slots are skipped.
                    if (functionType == FunctionType.RTD && UI.Base.ChannelManager.Entity.CurrentChannels.Exists(_
                            => _ != null && (_.FunctionType == FunctionType.V2WG || _.FunctionType == FunctionType.V4WG))
                        || functionType == FunctionType.TC && UI.Base.ChannelManager.Entity.CurrentChannels.Exists(_
                            => _ != null && (_.FunctionType == FunctionType.V2WG || _.FunctionType == FunctionType.V4WG)))
                    {
                        AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                        return false;
                    }

                    switch (functionType)
                    {
                        case FunctionType.DCmA:
                        case FunctionType.DCmV:
                        case FunctionType.DCWAVG:
                        case FunctionType.Frequency:
                        case FunctionType.DCV_READONLY:
                        case FunctionType.V2WG:
                        case FunctionType.V4WG:
                        case FunctionType.TC:
                        case FunctionType.RTD:
                        case FunctionType.ResistorLTG:
                        case FunctionType.PressureSwitchTest:
                        case FunctionType.PressureSettling:
                        case FunctionType.ProcessCheck:
                        case FunctionType.LoopCheck:
                            // A false result from LoadChannel becomes GenericError, which
                            // separates a load failure from a rejected name.
                            var flag = UI.Base.ChannelManager.Entity.LoadChannel(functionType, null);
                            if(flag)
                                return true;
                            
                            
                            AddMessageToErrorQueue(ExecutionError.GenericError, commandInfo);
                            return false;
                        default:
                            // Names that parse to a valid FunctionType but are not in the list,
                            // such as ResistorRTG or Position_IP, get the command-level
                            // ParameterNotAllowed rather than an execution error.
                            AddMessageToErrorQueue(CommandError.ParameterNotAllowed, commandInfo);
                            return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Returns the slot-1 channel's RangeText unchanged, whatever its function type.
        /// </summary>
        private static bool GetCalibratorOutputRangeInfo(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];
                var rangeInfo = channel.RangeText;
                ScpiListener.Entity.WriteToOutBuffer(rangeInfo);
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// For a TC channel, replies with sensor name, unit id, decimals and CJC type, followed by
        /// CJC-specific fields. Fixed adds the Celsius value, Ext and TCAdapter add the external
        /// sensor name and wire count, and Auto adds nothing. For example, a Fixed reply ends
        /// "…,Fixed,&lt;value&gt;".
        /// </summary>
        private static bool GetCalibratorOutputTCConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[1];

                if (channel.FunctionType == FunctionType.TC)
                {
                    // A hard cast, so a TC channel's CurrentConfig must be a TCConfig; anything
                    // else throws InvalidCastException out of the method.
                    var config = (TCConfig)channel.CurrentConfig;
                    var sb = new StringBuilder();
                    sb.Append(config.Sensor.OfficalName);
                    sb.Append(",");
                    // Sensors that cannot be converted to temperature report the mV unit id
                    // instead of the configured temperature unit.
                    sb.Append(config.Sensor.IsTemperatureConvertible ? config.TUnit.Id : ElectricUnit.mV.Id);
                    sb.Append(",");
                    sb.Append(config.DecimalsForSensor);
                    sb.Append(",");
                    // A CjcType outside these four cases appends nothing, leaving the reply ending
                    // in the comma added just before.
                    switch (config.CjcType)
                    {
                        case CJCType.Auto:
                            sb.Append("Auto");
                            break;
                        case CJCType.Fixed:
                            sb.Append("Fixed");
                            sb.Append(",");
                            sb.Append(config.FixedCJCValue_Celsius);
                            break;
                        case CJCType.Ext:
                            sb.Append("Ext");
                            sb.Append(",");
                            sb.Append(config.ExtCJCSensor.OfficalName);
                            sb.Append(",");
                            // The wire setting is sent as its integer value rather than its enum
                            // name.
                            sb.Append(((int)config.CjcWire).ToString());
                            break;
                        case CJCType.TCAdapter:
                            sb.Append("TCAdapter");
                            sb.Append(",");
                            sb.Append(config.ExtCJCSensor.OfficalName);
                            sb.Append(",");
                            sb.Append(((int)config.CjcWire).ToString());
                            break;
                    }
                    ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                    return true;
                }
            }
            // Reached both when the mode check fails and when the slot-1 channel is not TC, so a
            // non-TC channel also reports InvalidWhileInLocal.
            AddMessageToErrorQueue(ExecutionError.InvalidWhileInLocal, commandInfo);
            return false;
        }
        #endregion
    }
}
