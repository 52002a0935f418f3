/*
 * Implements SCPI command handlers that read and change the stability and tare settings of the
 * pressure function and report live measured values and ranges of the electrical, external
 * pressure, differential and barometric channels. Each handler reads its arguments as strings from
 * commandInfo.ParamInfo, writes any reply through ScpiListener.Entity.WriteToOutBuffer, and
 * reports failure by queueing an ExecutionError code with AddMessageToErrorQueue before returning
 * false. The pressure configuration handlers act only on ChannelManager.Entity.CurrentChannels[0]
 * and only when it is one of the three pm_generator function types. The multi-channel queries
 * share GetChannelStr, which relies on ChannelName to map function types to the channel names that
 * callers send.
 */
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.Functions;
using SOLVIZA.UI.Base;
using XmasCE.Application.Core;
using XmasCE.Formulae.Temperature;
using TCS = XmasCE.Formulae.Temperature.TCS;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Core;
using Settings = SOLVIZA.Core.Settings;
using SOLVIZA.Module.Common;
using XmasCE.Protocols;
using XmasCE.Protocols.SCPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLVIZA.Module;
using ElectricM = SOLVIZA.Module.ElectricM;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        #region Calibrator Only
        /// <summary>
        /// Expects two arguments, a stability time in whole seconds and a tolerance, and applies
        /// them to the stable config of the pressure channel. Both IsCalibratorMode and IsMCHOnline
        /// must be true; otherwise COMMAND_UNSUPPORT_ON_PRODUCT is queued.
        /// </summary>
        static bool SetPressureStabledConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                try
                {
                    int toleranceTime = 0; double tolerance = 0;
                    // The inner try turns a missing argument, a parse failure or a range failure
                    // into INYALID_PARAM_VALUE, while failures after validation fall through to
                    // the outer catch as COMMAND_EXEC_ERROR.
                    try
                    {
                        // int.Parse and double.Parse use the current culture, so the tolerance
                        // must use that culture's decimal separator.
                        toleranceTime = int.Parse(commandInfo.ParamInfo[0].Value);
                        tolerance = double.Parse(commandInfo.ParamInfo[1].Value);
                        // Accepted ranges are 1 to 60 seconds and 0.005 to 1 for the tolerance.
                        // For example, "5,0.01" passes, while "0,0.01" and "5,0.001" are both
                        // rejected.
                        if (toleranceTime < 1 || toleranceTime > 60 || tolerance < 0.005 || tolerance > 1d) { AddMessageToErrorQueue(ExecutionError.INYALID_PARAM_VALUE, commandInfo); return false; }
                    }
                    catch { AddMessageToErrorQueue(ExecutionError.INYALID_PARAM_VALUE, commandInfo); return false; }

                    BaseChannel baseChannel = ChannelManager.Entity.CurrentChannels[0];
                    if (baseChannel.FunctionType == FunctionType.pm_generator ||
                        baseChannel.FunctionType == FunctionType.pm_generator_hm ||
                        baseChannel.FunctionType == FunctionType.pm_generator_wm)
                    {
                        // The cast assumes the config of a pm_generator channel is a
                        // PressureConfig; an InvalidCastException here is caught as
                        // COMMAND_EXEC_ERROR.
                        PressureConfig config = (PressureConfig)baseChannel.CurrentConfig;
                        // A fresh PressureConfig is built from the current one, with
                        // copy-constructed filter, stable and tare configs. Only the Enable flag
                        // of the statistics config is carried over, and the nested initializer
                        // sets it on the DataStatisticsConfig the new object already holds rather
                        // than assigning a new one.
                        var set = new PressureConfig()
                        {
                            Digits = config.Digits,
                            PType = config.PType,
                            UnitID = config.UnitID,
                            IsSupportReadRateChange = config.IsSupportReadRateChange,
                            PMReadingRate = config.PMReadingRate,
                            FilterConfig = new FilterConfig(config.FilterConfig),
                            StableConfig = new StableConfig(config.StableConfig),
                            DataStatisticsConfig =
                            {
                                Enable = config.DataStatisticsConfig.Enable
                            },
                            TareConfig = new TareConfig(config.TareConfig)
                        };
                        // Only the copied stable config is changed, so the live config is not
                        // touched until SetConfig receives the new object.
                        set.StableConfig.StableTimeSeconds = toleranceTime;
                        set.StableConfig.StableTolerance = tolerance;
                        // The result of SetConfig is not checked; the handler reports success once
                        // the call returns without throwing.
                        baseChannel.SetConfig(set);
                        return true;
                    }
                    // Reached when the first current channel is not a pressure generator function.
                    AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false;
                }
                catch { AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo); return false; }
            }
            else { AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false; }
        }
        #endregion

        #region Measure
        /// <summary>
        /// Replies "1" when tare is enabled on the pressure channel and "0" otherwise, under the
        /// same mode and function-type guards as the setters.
        /// </summary>
        static bool QueryMeasurePressureTareEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                try
                {
                    BaseChannel baseChannel = ChannelManager.Entity.CurrentChannels[0];
                    if (baseChannel.FunctionType == FunctionType.pm_generator ||
                        baseChannel.FunctionType == FunctionType.pm_generator_hm ||
                        baseChannel.FunctionType == FunctionType.pm_generator_wm)
                    {
                        var enmable = ((PressureConfig)baseChannel.CurrentConfig).TareConfig.Enable;
                        ScpiListener.Entity.WriteToOutBuffer(enmable ? "1" : "0");
                        return true;
                    }
                    AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false;
                }
                catch { AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo); return false; }
            }
            else { AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false; }
        }
        /// <summary>
        /// Only the exact string "1" turns tare on; "0", "ON" or any other value turns it off.
        /// </summary>
        static bool SetMeasurePressureTareEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                try
                {
                    bool en = commandInfo.ParamInfo[0].Value.Equals("1");
                    BaseChannel baseChannel = ChannelManager.Entity.CurrentChannels[0];
                    if (baseChannel.FunctionType == FunctionType.pm_generator ||
                        baseChannel.FunctionType == FunctionType.pm_generator_hm ||
                        baseChannel.FunctionType == FunctionType.pm_generator_wm)
                    {
                        // set is the object returned by CurrentConfig itself. The tare config is
                        // replaced with a modified copy, and that same object is then passed to
                        // SetConfig, whose result becomes the handler's result.
                        var set = (PressureConfig)baseChannel.CurrentConfig;
                        var s = new TareConfig(set.TareConfig);
                        s.Enable = en;
                        set.TareConfig = s;
                        return baseChannel.SetConfig(set);
                    }
                    AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false;
                }
                catch { AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo); return false; }
            }
            else { AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false; }
        }

        /// <summary>
        /// Replies "tareValue,unitId", with the tare value formatted by its ToString in the current
        /// culture.
        /// </summary>
        static bool QueryMeasurePressureTareConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                try
                {
                    BaseChannel baseChannel = ChannelManager.Entity.CurrentChannels[0];
                    if (baseChannel.FunctionType == FunctionType.pm_generator ||
                        baseChannel.FunctionType == FunctionType.pm_generator_hm ||
                        baseChannel.FunctionType == FunctionType.pm_generator_wm)
                    {
                        var tareValue = ((PressureConfig)baseChannel.CurrentConfig).TareConfig.TareValue;
                        var unitID = ((PressureConfig)baseChannel.CurrentConfig).TareConfig.UnitID;
                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", tareValue.ToString(), unitID.ToString()));
                        return true;
                    }
                    AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false;
                }
                catch { AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo); return false; }
            }
            else { AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false; }
        }
        /// <summary>
        /// Expects a tare value and an optional unit id. Unlike SetPressureStabledConfig, a parse
        /// failure here is reported as COMMAND_EXEC_ERROR through the single catch.
        /// </summary>
        static bool SetMeasurePressureTareConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                try
                {
                    // The tare is parsed before the function type is checked, so a malformed
                    // number on a non-pressure channel yields COMMAND_EXEC_ERROR rather than
                    // COMMAND_UNSUPPORT_ON_PRODUCT.
                    float tare = float.Parse(commandInfo.ParamInfo[0].Value);
                    PressureUnit unit = null;
                    int unitID;
                    // The unit is read only when exactly two arguments are present and the second
                    // is not empty. In every other case, and when the lookup gives null, the
                    // stored unit id is left unchanged.
                    if (commandInfo.ParamInfo.Length == 2)
                    {
                        if (!string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                        {
                            unitID = int.Parse(commandInfo.ParamInfo[1].Value);
                            // The cast throws if the id resolves to a unit that is not a
                            // PressureUnit, which ends in COMMAND_EXEC_ERROR.
                            unit = (PressureUnit)Units.GetUnitById(unitID);
                        }
                    }

                    BaseChannel baseChannel = ChannelManager.Entity.CurrentChannels[0];
                    if (baseChannel.FunctionType == FunctionType.pm_generator ||
                        baseChannel.FunctionType == FunctionType.pm_generator_hm ||
                        baseChannel.FunctionType == FunctionType.pm_generator_wm)
                    {
                        var set = (PressureConfig)baseChannel.CurrentConfig;
                        // Unlike SetMeasurePressureTareEnable, this edits the existing TareConfig
                        // object in place before handing the config to SetConfig.
                        set.TareConfig.TareValue = tare;
                        if (unit != null) set.TareConfig.UnitID = unit.Id;
                        return baseChannel.SetConfig(set);
                    }
                    AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false;
                }
                catch { AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo); return false; }
            }
            else { AddMessageToErrorQueue(ExecutionError.COMMAND_UNSUPPORT_ON_PRODUCT, commandInfo); return false; }
        }

        /// <summary>
        /// Reads one channel chosen by the argument EM, EXTA, EXTB or EXTDIFF. There is no
        /// try/catch here, so exceptions raised while reading propagate to the caller.
        /// </summary>
        static bool GetMeasureValue(CommandInfo commandInfo)
        {
            BaseChannel measureChannel = null;
            switch (commandInfo.ParamInfo[0].Value)
            {
                case "EM":
                    measureChannel = ElectricM.ElectricityM.Entity.CurrentChannel;
                    break;
                // EXTA resolves only when module A is online and reports pm_generator or
                // pm_ext_cc_a; other online types leave the channel null.
                case "EXTA":
                    if(ExternalModules.Entity.ExtA_Online)
                    {
                        switch (ExternalModules.Entity.ExtA_Online_Type)
                        {
                            case FunctionType.pm_generator: measureChannel = ExternalModules.Entity.ExtPA; break;
                            case FunctionType.pm_ext_cc_a: measureChannel = ExternalModules.Entity.ExtCCA; break;
                        }
                    }                    
                    break;
                // EXTB likewise resolves only for pm_generator_hm or pm_ext_cc_b.
                case "EXTB":
                    if(ExternalModules.Entity.ExtB_Online)
                    {
                        switch (ExternalModules.Entity.ExtB_Online_Type)
                        {
                            case FunctionType.pm_generator_hm: measureChannel = ExternalModules.Entity.ExtPB; break;
                            case FunctionType.pm_ext_cc_b: measureChannel = ExternalModules.Entity.ExtCCB; break;
                        }
                    }                    
                    break;
                // EXTDIFF is taken without any online check.
                case "EXTDIFF":
                    measureChannel = ExternalModules.Entity.ExtDiff;
                    break;
            }

            // An unknown argument, or an offline or unmatched external module, ends here with
            // COMMAND_EXEC_ERROR.
            if (measureChannel == null)
            {
                AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo);
                return false;
            }
            string result = string.Empty;
            switch (measureChannel.FunctionType)
            {
                case FunctionType.em_threshold_ac:
                case FunctionType.em_threshold_dc:
                case FunctionType.em_frequency:
                case FunctionType.em_frequency_mag:
                case FunctionType.em_calibrator_ac_hart:
                case FunctionType.em_calibrator_ac:
                case FunctionType.pm_generator:
                case FunctionType.pm_generator_hm:
                case FunctionType.pm_generator_wm:
                    // Analog and pressure channels reply "name,PVText,unitId", where name comes
                    // from ChannelName.
                    result = string.Format("{0},{1},{2}", ChannelName(measureChannel.FunctionType), measureChannel.PVText, measureChannel.PV.Unit.Id);
                    break;
                case FunctionType.em_relayio:
                    // The relay channel has no unit and replies "name,status" using the switch's
                    // CurrentStatus.
                    result = string.Format("{0},{1}", ChannelName(measureChannel.FunctionType), (measureChannel as EMSwitchChannel).CurrentStatus.ToString());
                    break;
                // Any other function type is treated as unreadable and no reply is written.
                default:
                    AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo);
                    return false;
            }
            ScpiListener.Entity.WriteToOutBuffer(result);
            return true;
        }

        /// <summary>
        /// An empty argument, or one made only of quotes, builds a default list of the channels'
        /// names (ChannelName, the case labels of GetChannelStr). ExtPA and ExtPB are always
        /// listed. ExtDiff is listed only when enabled in settings, and the BMP channel only when
        /// online.
        /// </summary>
        static bool GetChannelMeasureValues(CommandInfo commandInfo)
        {
            // Trim strips quotes only at the ends and leaves spaces, so the argument "PM_ExtA,
            // PM_ATM" yields the token " PM_ATM", which GetChannelStr rejects.
            string argument = commandInfo.ParamInfo[0].Value;
            string split = argument.Trim('"');
            string[] channels = null;

            if (string.IsNullOrEmpty(split))
            {
                List<string> channelsA = new List<string>();
                if (ElectricM.ElectricityM.IsElectricityInitializedOk) channelsA.Add(ChannelName(ElectricM.ElectricityM.Entity.CurrentChannel.FunctionType));
                // Although ExtPA and ExtPB are always requested, GetChannelStr drops either one
                // when it is offline.
                channelsA.Add(ChannelName(ExternalModules.Entity.ExtPA.FunctionType));
                channelsA.Add(ChannelName(ExternalModules.Entity.ExtPB.FunctionType));
                if (Settings.DifferentialPressureModuleConfig.Enable) channelsA.Add(ChannelName(ExternalModules.Entity.ExtDiff.FunctionType));
                if (BMP.Entity.IsOnline) channelsA.Add(ChannelName(BMP.Entity.FunctionType));
                channels = channelsA.ToArray();
            }
            else
            {
                channels = split.Split(',');
            }

            // true selects live values rather than ranges.
            var result = GetChannelStr(commandInfo, channels, true);
            // An empty result, whether from an error or because no requested channel produced an
            // entry, writes no reply.
            if (!string.IsNullOrEmpty(result)) ScpiListener.Entity.WriteToOutBuffer(result);

            // Returns false in every path, including after a reply has been written.
            return false;
        }

        /// <summary>The names GetChannelStr takes; FunctionType.ToString() may give another alias of the same value.</summary>
        static readonly string[] ChannelNames = { "EM_mA", "EM_mV", "EM_V", "EM_Pulse", "EM_Hz", "EM_HART", "EM_Switch", "PM_ExtA", "PM_ExtB", "PM_Diff", "PM_ATM" };
        /// <summary>
        /// Each candidate name is parsed into FunctionType, and the first one whose value equals
        /// type is returned, so list order decides which alias wins. If none matches, the enum's
        /// own ToString is used. Enum.Parse throws if an entry is not a FunctionType member.
        /// </summary>
        static string ChannelName(FunctionType type) { return ChannelNames.FirstOrDefault(n => (FunctionType)Enum.Parse(typeof(FunctionType), n) == type) ?? type.ToString(); }

        /// <summary>
        /// Builds a ';'-separated reply from the channel tokens. When TrueValueFalseRanges is true,
        /// each entry holds the name, the live value, the unit id and a flag; otherwise it holds
        /// the name, LRV, URV and the range unit id. Tokens are matched case-sensitively against
        /// the ChannelNames spellings.
        /// </summary>
        private static string GetChannelStr(CommandInfo commandInfo, string[] channels, bool TrueValueFalseRanges)
        {
            try
            {
                StringBuilder result = new StringBuilder();

                // Any unknown token stops the loop, queues INYALID_PARAM_VALUE and discards
                // entries already built, so one bad name empties the whole reply.
                for (int i = 0; i < channels.Length; i++)
                {
                    string channel = channels[i];

                    switch (channels[i])
                    {
                        case "EM_mA":
                        case "EM_mV":
                        case "EM_V":
                        case "EM_Pulse":
                        case "EM_Hz":
                        case "EM_HART":
                            // An EM token produces output only when it names the channel currently
                            // selected on the electrical module. Requesting "EM_mV" while another
                            // EM function is active yields no entry and no error.
                            if (channel.Equals(ChannelName(ElectricM.ElectricityM.Entity.CurrentChannel.FunctionType), StringComparison.OrdinalIgnoreCase))
                            {
                                // In value mode the last field is a constant 1.
                                channel = TrueValueFalseRanges
                                    ? string.Format("{0},{1},{2},{3}", channels[i], ElectricM.ElectricityM.Entity.CurrentChannel.PVText, ElectricM.ElectricityM.Entity.CurrentChannel.Unit.Id, 1)
                                    : string.Format("{0},{1},{2},{3}", channels[i], ElectricM.ElectricityM.Entity.CurrentChannel.Range.LRV, ElectricM.ElectricityM.Entity.CurrentChannel.Range.URV, ElectricM.ElectricityM.Entity.CurrentChannel.Range.Unit.Id);
                                result.Append(channel + ";");
                            }
                            break;
                        case "EM_Switch":
                            if (channel.Equals(ChannelName(ElectricM.ElectricityM.Entity.CurrentChannel.FunctionType), StringComparison.OrdinalIgnoreCase))
                            {
                                // A switch entry is written only in value mode and only for an
                                // em_relayio channel, so a range query for EM_Switch contributes
                                // nothing.
                                if (ElectricM.ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.em_relayio)
                                {
                                    if (TrueValueFalseRanges)
                                    {
                                        channel = string.Format("{0},{1},{2}", channels[i], (ElectricM.ElectricityM.Entity.CurrentChannel as EMSwitchChannel).CurrentStatus.ToString(), 1);
                                        result.Append(channel + ";");
                                    }
                                }                                
                            }
                            break;
                        case "PM_ExtA":
                            // Offline external modules are skipped silently.
                            if (ExternalModules.Entity.ExtPA.IsOnline)
                            {
                                // Because this branch runs only when ExtPA is online, the IsOnline
                                // flag in the value form is always 1 here.
                                channel = TrueValueFalseRanges
                                    ? string.Format("{0},{1},{2},{3}", channels[i], ExternalModules.Entity.ExtPA.PVText, ExternalModules.Entity.ExtPA.Unit.Id, ExternalModules.Entity.ExtPA.IsOnline ? 1 : 0)
                                    : string.Format("{0},{1},{2},{3}", channels[i], ExternalModules.Entity.ExtPA.Range.LRV, ExternalModules.Entity.ExtPA.Range.URV, ExternalModules.Entity.ExtPA.Range.Unit.Id);
                                result.Append(channel + ";");
                            }
                            break;
                        case "PM_ExtB":
                            if (ExternalModules.Entity.ExtPB.IsOnline)
                            {
                                channel = TrueValueFalseRanges
                                    ? string.Format("{0},{1},{2},{3}", channels[i], ExternalModules.Entity.ExtPB.PVText, ExternalModules.Entity.ExtPB.Unit.Id, ExternalModules.Entity.ExtPB.IsOnline ? 1 : 0)
                                    : string.Format("{0},{1},{2},{3}", channels[i], ExternalModules.Entity.ExtPB.Range.LRV, ExternalModules.Entity.ExtPB.Range.URV, ExternalModules.Entity.ExtPB.Range.Unit.Id);
                                result.Append(channel + ";");
                            }
                            break;
                        case "PM_Diff":
                            if (ExternalModules.Entity.ExtDiff.IsOnline)
                            {
                                // For the differential channel the fourth field is the
                                // differential module's Enable setting rather than its online
                                // state.
                                channel = TrueValueFalseRanges
                                    ? string.Format("{0},{1},{2},{3}", channels[i], ExternalModules.Entity.ExtDiff.PVText, ExternalModules.Entity.ExtDiff.Unit.Id, Settings.DifferentialPressureModuleConfig.Enable ? 1 : 0)
                                    : string.Format("{0},{1},{2},{3}", channels[i], ExternalModules.Entity.ExtDiff.Range.LRV, ExternalModules.Entity.ExtDiff.Range.URV, ExternalModules.Entity.ExtDiff.Range.Unit.Id);
                                result.Append(channel + ";");
                            }
                            break;
                        case "PM_ATM":
                            if (BMP.Entity.IsOnline)
                            {
                                BMP bmpModule = BMP.Entity;
                                // The ATM entry uses FunctionType.ToString() rather than
                                // ChannelName, so its first field may be a different alias than
                                // "PM_ATM". In value mode it adds the temperature value and its
                                // unit id, giving six fields instead of four.
                                channel = TrueValueFalseRanges
                                    ? string.Format("{0},{1},{2},{3},{4},{5}", bmpModule.FunctionType.ToString(), bmpModule.PVText, bmpModule.PV.Unit.Id, bmpModule.TemperatureVar.ValueText,
                                    bmpModule.TemperatureVar.Unit.Id, bmpModule.IsOnline ? 1 : 0)
                                    : string.Format("{0},{1},{2},{3}", bmpModule.FunctionType.ToString(), bmpModule.Range.LRV, bmpModule.Range.URV, bmpModule.Range.Unit.Id);
                                result.Append(channel + ";");
                            }                            
                            break;
                        default:
                            AddMessageToErrorQueue(ExecutionError.INYALID_PARAM_VALUE, commandInfo); return string.Empty;
                    }
                }

                // Entries are joined by their trailing ';' and the last one is trimmed. For
                // example, with ExtB offline, "PM_ExtA,PM_ExtB" gives one entry of the form
                // "PM_ExtA,value,unitId,1".
                return result.ToString().TrimEnd(';');
            }
            catch (Exception ex)
            {
                ScpiListener.Entity.LogInfo(typeof(int), ex.Message + ex.StackTrace);
                AddMessageToErrorQueue(ExecutionError.INYALID_PARAM_VALUE, commandInfo);
                return string.Empty;
            }
        }

        /// <summary>
        /// Mirrors GetChannelMeasureValues but passes false, so each entry carries range limits
        /// instead of live values; it also always returns false.
        /// </summary>
        static bool GetChannelMeasureRanges(CommandInfo commandInfo)
        {
            string argument = commandInfo.ParamInfo[0].Value;
            string split = argument.Trim('"');
            string[] channels = null;

            if (string.IsNullOrEmpty(split))
            {
                List<string> channelsA = new List<string>();
                if (ElectricM.ElectricityM.IsElectricityInitializedOk) channelsA.Add(ChannelName(ElectricM.ElectricityM.Entity.CurrentChannel.FunctionType));
                channelsA.Add(ChannelName(ExternalModules.Entity.ExtPA.FunctionType));
                channelsA.Add(ChannelName(ExternalModules.Entity.ExtPB.FunctionType));
                if (Settings.DifferentialPressureModuleConfig.Enable) channelsA.Add(ChannelName(ExternalModules.Entity.ExtDiff.FunctionType));
                if (BMP.Entity.IsOnline) channelsA.Add(ChannelName(BMP.Entity.FunctionType));
                channels = channelsA.ToArray();
            }
            else
            {
                channels = split.Split(',');
            }

            var result = GetChannelStr(commandInfo, channels, false);
            if (!string.IsNullOrEmpty(result)) ScpiListener.Entity.WriteToOutBuffer(result);
            return false;
        }

        /// <summary>
        /// Expects a channel (EXTA, EXTB, EXTDIFF or ATM) and a range type, and replies
        /// "LRV,URV,unitId,PType" for that channel.
        /// </summary>
        static bool GetPressureRange(CommandInfo commandInfo)
        {
            PressureChannel pChannel = null;
            string channelName = commandInfo.ParamInfo[0].Value;
            string rangeType = commandInfo.ParamInfo[1].Value;
            switch (channelName)
            {
                case "EXTA": pChannel = ExternalModules.Entity.ExtPA; break;
                case "EXTB": pChannel = ExternalModules.Entity.ExtPB; break;
                case "EXTDIFF": pChannel = ExternalModules.Entity.ExtDiff; break;
                case "ATM": pChannel = BMP.Entity; break;
            }

            // An unknown channel name or an offline channel queues COMMAND_EXEC_ERROR.
            if (pChannel == null || !pChannel.IsOnline)
            {
                AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo);
                return false;
            }
            // Only the exact string "0" selects InnerRange; any other value, including an empty
            // one, selects Range.
            if (rangeType.Equals("0"))
            {
                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3}", pChannel.InnerRange.LRV, pChannel.InnerRange.URV, pChannel.InnerRange.Unit.Id, pChannel.InnerRange.PType));
            }
            else
            {
                // Range is cast to TPressureRange to read PType, which the base Range used for LRV
                // and URV does not expose here.
                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3}", pChannel.Range.LRV, pChannel.Range.URV, pChannel.Range.Unit.Id, (pChannel.Range as TPressureRange).PType));
            }
            return true;
        }

        /// <summary>
        /// Replies with the duty cycle only when the electrical module reports IsEM2 and the
        /// current function is em_frequency_mag.
        /// </summary>
        public static bool GetHzDutycycle(CommandInfo commandInfo)
        {
            try
            {
                if (ElectricM.ElectricityM.Entity.IsEM2 && ElectricM.ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.em_frequency_mag)
                {
                    ScpiListener.Entity.WriteToOutBuffer((ElectricM.ElectricityM.Entity.CurrentChannel as EMFrequencyChannel).DutyCycle.ToString());
                    return true;
                }
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.COMMAND_EXEC_ERROR, commandInfo);
            }
            // When those conditions do not hold, it returns false without queueing an error; only
            // an exception queues COMMAND_EXEC_ERROR.
            return false;
        }
        #endregion

        #region TControl
        /// <summary>
        /// 通过传感器名称获取传感器对象
        /// </summary>
        public static TemperatureSensor GetTCSensorBySensorName(string name)
        {
            // An unknown name yields null from GetTCByName.
            TemperatureSensor ts = TCS.TC.GetTCByName(name);

            if (ts == null)
            {
                // Falls back to TCS.TC.K, so callers always receive a sensor object and cannot
                // tell whether the name was recognised.
                ts = TCS.TC.K;
            }

            return ts;
        }
        #endregion
    }
}
