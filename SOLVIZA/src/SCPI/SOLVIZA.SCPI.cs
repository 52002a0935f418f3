/*
 * Handles the calibrator-mode SCPI commands that read or change the current channels' scale
 * transform, data statistics, pressure-module unit, digits, pressure type, zeroing and stability,
 * and that list switch-relay actions. Each handler is a static method that takes the parsed
 * CommandInfo. Apart from the switch query, each one first requires IsCalibratorMode and
 * IsMCHOnline, then works on ChannelManager.Entity.CurrentChannels[0]; only the source zero
 * command uses index 1. Queries answer with one comma-separated line through
 * ScpiListener.Entity.WriteToOutBuffer. Setters either assign a new config object to
 * ChannelSettings or pass a PressureConfig to SetConfig. Most failures push an ExecutionError
 * through AddMessageToErrorQueue and return false: ModeConflict for a wrong mode or function,
 * SettingsConflict for a missing feature, and InvalidParameterValue or ParameterFailure for bad
 * arguments or exceptions.
 */
using System;
using XmasCE.IO.Log;
using XmasCE.Protocols.SCPI;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module;
using XmasCE.Resources.Strings;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.UI.Base;
using XmasCE.Application.Core;
using SOLVIZA.UI.HART;
using SOLVIZA.UI.Fieldbus;
using SOLVIZA.UI.Setup;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Diagnosis;
using XmasCE.Application.ExceptionV2;
using SOLVIZA.SDCControls;
using SOLVIZA.SDC;
using System.Runtime;
using XmasCE.IO.Zip;

namespace SOLVIZA.SCPI
{
    /// <summary>
    /// 实现SCPI的消息交互业务.
    /// </summary>
    public partial class SCPICommand
    {
        #region Calibrator methods

        #region Scale

        /// <summary>
        /// 取消/激活当前测量通道的量程变换功能.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetCalibratorScaleEnable(CommandInfo commandInfo)
        {
            // Every scale handler runs only in calibrator mode with IsMCHOnline true. Otherwise
            // ModeConflict is queued and the command's parameters are never read.
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    // Only the exact text "1" enables scaling, because String.Equals here is
                    // ordinal and case-sensitive. "0", "on" or any other value disables it. A
                    // missing parameter or a null value throws and is reported as ParameterFailure
                    // by the catch below.
                    bool enabled = commandInfo.ParamInfo[0].Value.Equals("1");
                    // Scale settings always come from index 0 of CurrentChannels, the same index
                    // SetExtModuleZero uses for the measure side.
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];
                    // A channel without scale support, or with a null ScaleConfig, gets
                    // SettingsConflict and nothing is changed.
                    if (bc.ScaleSupport && bc.ChannelSettings.ScaleConfig != null)
                    {
                        // A new ScaleConfig is built from the current one and only ScaleEnable is
                        // changed on it. The result is then assigned back to
                        // ChannelSettings.ScaleConfig, rather than editing the object already held
                        // there.
                        ScaleConfig scaleConfig = new ScaleConfig(bc.ChannelSettings.ScaleConfig);
                        scaleConfig.ScaleEnable = enabled;
                        bc.ChannelSettings.ScaleConfig = scaleConfig;
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception from reading the parameter or touching the channel ends here.
                    // A bad argument and a channel error are therefore both reported as
                    // ParameterFailure.
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 查询当前的量程取消/激活状态.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool GetCalibratorScaleConfig(CommandInfo commandInfo)
        {
            // This uses the same gate as the setters: without calibrator mode and IsMCHOnline, no
            // reply is written and ModeConflict is queued.
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];
                    // The query needs the same scale support as the setters. A channel without it
                    // gets SettingsConflict and no reply line.
                    if (bc.ScaleSupport && bc.ChannelSettings.ScaleConfig != null)
                    {
                        ScaleConfig scaleConfig = new ScaleConfig(bc.ChannelSettings.ScaleConfig);
                        // Input bounds are formatted with the channel's InnerRange.Decimals.
                        // Output bounds use the stored OutputDecimals, which is also sent as the
                        // last field. The transfer type is sent as its integer value.
                        int decimals = bc.InnerRange.Decimals;
                        // 返回XFER_FUNC, INPUT_LRV, INPUT_URV, OUTPUT_LRV, OUTPUT_URV, OUTUNIT_ID, 小数点.
                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3},{4},{5},{6}", (int)scaleConfig.XferFuncType,
                            TextFormat.Format(scaleConfig.InputLrv, decimals), TextFormat.Format(scaleConfig.InputUrv, decimals),
                            TextFormat.Format(scaleConfig.OutputLrv, scaleConfig.OutputDecimals),
                            TextFormat.Format(scaleConfig.OutputUrv, scaleConfig.OutputDecimals), scaleConfig.OutputUnitName,
                            scaleConfig.OutputDecimals));
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置量程参数.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetCalibratorScaleConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    // The channel is fetched first, but its scale support is checked only after
                    // all seven parameters are valid. A bad argument therefore gives
                    // InvalidParameterValue even on a channel that would otherwise give
                    // SettingsConflict.
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];

                    XferFunType xft = XferFunType.Linear;
                    double inputLow = 0, inputHigh = 0, outputLow = 0, outputHigh = 0;
                    Unit roomUnit = null;
                    int decimals = 0;
                    // This inner try reports any parse error or missing index among parameters 0
                    // to 6 as InvalidParameterValue. It is not reported as the ParameterFailure of
                    // the outer catch.
                    try
                    {
                        // Parameter 0 selects the transfer function: "0" linear, "1" SqrtExtract,
                        // "2" RsqExtract. Any other text matches no branch and silently keeps the
                        // Linear default.
                        if (commandInfo.ParamInfo[0].Value == "0")
                            xft = XferFunType.Linear;
                        else if (commandInfo.ParamInfo[0].Value == "1")
                            xft = XferFunType.SqrtExtract;
                        else if (commandInfo.ParamInfo[0].Value == "2")
                            xft = XferFunType.RsqExtract;
                        // double.Parse follows the current culture's number format. With a dot as
                        // decimal separator, "4" and "20.5" give 4 and 20.5, while text such as
                        // "abc" throws into the inner catch.
                        inputLow = double.Parse(commandInfo.ParamInfo[1].Value);
                        inputHigh = double.Parse(commandInfo.ParamInfo[2].Value);
                        outputLow = double.Parse(commandInfo.ParamInfo[3].Value);
                        outputHigh = double.Parse(commandInfo.ParamInfo[4].Value);
                        // Parameter 5 is a numeric unit id looked up in Units. If GetUnitById
                        // gives null, InvalidParameterValue is returned before any setting is
                        // touched.
                        int unitId = int.Parse(commandInfo.ParamInfo[5].Value);
                        roomUnit = Units.GetUnitById(unitId);
                        if (roomUnit == null)
                        {
                            AddMessageToErrorQueue(ExecutionError.InvalidParameterValue, commandInfo);
                            return false;
                        }
                        decimals = int.Parse(commandInfo.ParamInfo[6].Value);
                        // Decimals must be 0 to 4 inclusive. For example, "2" passes, while "5" or
                        // "-1" return InvalidParameterValue.
                        if (decimals < 0 || decimals > 4)
                        {
                            AddMessageToErrorQueue(ExecutionError.InvalidParameterValue, commandInfo);
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        AddMessageToErrorQueue(ExecutionError.InvalidParameterValue, commandInfo);
                        return false;
                    }
                    if (bc.ScaleSupport && bc.ChannelSettings.ScaleConfig != null)
                    {
                        // All seven parsed values replace their fields on a new ScaleConfig built
                        // from the current one. ScaleEnable is not assigned here, so enabling
                        // remains a separate command. The output unit is stored by the unit's
                        // Name, not its id.
                        ScaleConfig scaleConfig = new ScaleConfig(bc.ChannelSettings.ScaleConfig);
                        scaleConfig.XferFuncType = xft;
                        scaleConfig.InputLrv = inputLow;
                        scaleConfig.InputUrv = inputHigh;
                        scaleConfig.OutputLrv = outputLow;
                        scaleConfig.OutputUrv = outputHigh;
                        scaleConfig.OutputUnitName = roomUnit.Name;
                        scaleConfig.OutputDecimals = decimals;
                        bc.ChannelSettings.ScaleConfig = scaleConfig;
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception)
                {
                    // This is reached only by exceptions outside the inner parsing try, for
                    // example while reading CurrentChannels or assigning the new ScaleConfig.
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置量程参数和量程值.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetCalibratorScaleNameConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    // The flow matches SetCalibratorScaleConfig, except that parameter 5 is taken
                    // as the output unit name itself, with no lookup. Any text, an empty one
                    // included, is stored as given.
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];

                    XferFunType xft = XferFunType.Linear;
                    double inputLow = 0, inputHigh = 0, outputLow = 0, outputHigh = 0;
                    string unitName = null;
                    int decimals = 0;
                    try
                    {
                        // Same 0/1/2 mapping as the id-based setter; unmatched text keeps Linear.
                        if (commandInfo.ParamInfo[0].Value == "0")
                            xft = XferFunType.Linear;
                        else if (commandInfo.ParamInfo[0].Value == "1")
                            xft = XferFunType.SqrtExtract;
                        else if (commandInfo.ParamInfo[0].Value == "2")
                            xft = XferFunType.RsqExtract;
                        inputLow = double.Parse(commandInfo.ParamInfo[1].Value);
                        inputHigh = double.Parse(commandInfo.ParamInfo[2].Value);
                        outputLow = double.Parse(commandInfo.ParamInfo[3].Value);
                        outputHigh = double.Parse(commandInfo.ParamInfo[4].Value);
                        unitName = commandInfo.ParamInfo[5].Value;
                        // The 0 to 4 decimals limit is the only range check among the parsed
                        // values. The bounds and the unit name are stored without further tests.
                        decimals = int.Parse(commandInfo.ParamInfo[6].Value);
                        if (decimals < 0 || decimals > 4)
                        {
                            AddMessageToErrorQueue(ExecutionError.InvalidParameterValue, commandInfo);
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        AddMessageToErrorQueue(ExecutionError.InvalidParameterValue, commandInfo);
                        return false;
                    }
                    if (bc.ScaleSupport && bc.ChannelSettings.ScaleConfig != null)
                    {
                        ScaleConfig scaleConfig = new ScaleConfig(bc.ChannelSettings.ScaleConfig);
                        scaleConfig.XferFuncType = xft;
                        scaleConfig.InputLrv = inputLow;
                        scaleConfig.InputUrv = inputHigh;
                        scaleConfig.OutputLrv = outputLow;
                        scaleConfig.OutputUrv = outputHigh;
                        scaleConfig.OutputUnitName = unitName;
                        scaleConfig.OutputDecimals = decimals;
                        bc.ChannelSettings.ScaleConfig = scaleConfig;
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        #endregion

        #region Data Statistics

        /// <summary>
        /// 获取激活/取消数据统计状态.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool GetCalibratorStatisticEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];
                    // A statistics query requires StatisticSupport and a non-null
                    // DataStatisticsConfig. The reply is "1" or "0" taken from its Enable flag.
                    if (bc.StatisticSupport && bc.ChannelSettings.DataStatisticsConfig != null)
                    {
                        bool enabled = bc.ChannelSettings.DataStatisticsConfig.Enable;
                        ScpiListener.Entity.WriteToOutBuffer(enabled ? "1" : "0");
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置激活/取消数据统计状态.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetCalibratorStatisticEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    // As with scaling, only the exact text "1" turns statistics on.
                    bool enabled = commandInfo.ParamInfo[0].Value.Equals("1");
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];
                    // 对于PM模块，数据统计跟随其它设置，统一集中保存.
                    if (bc is PressureChannel)
                    {
                        // For a PressureChannel the StatisticSupport check below is skipped. The
                        // flag is written into the object CurrentConfig returns, and SetConfig's
                        // result is returned as is, so a false from SetConfig queues no error. If
                        // CurrentConfig is not a PressureConfig, the cast throws and
                        // ParameterFailure is queued.
                        PressureConfig config = (PressureConfig)bc.CurrentConfig;
                        config.DataStatisticsConfig = new DataStatisticsConfig(enabled);
                        return bc.SetConfig(config);
                    }
                    if (bc.StatisticSupport && bc.ChannelSettings.DataStatisticsConfig != null)
                    {
                        // Other channels get a new DataStatisticsConfig assigned to
                        // ChannelSettings. No SetConfig call is made on this path.
                        bc.ChannelSettings.DataStatisticsConfig = new DataStatisticsConfig(enabled);
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 重置数据统计.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetCalibratorStatisticReset(CommandInfo commandInfo)
        {
            // Of the errors here, only SettingsConflict is queued. A wrong mode, IsMCHOnline being
            // false, or an exception each return false without adding anything to the error queue.
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];
                    if (bc.StatisticSupport && bc.ChannelSettings.DataStatisticsConfig != null)
                    {
                        // Reset is called on the channel's DataStatisticFunc. The
                        // DataStatisticsConfig object and its enable flag are not replaced.
                        bc.DataStatisticFunc.Reset();
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception ee)
                {
                    // The message and stack trace go only to the debug log. Execution then falls
                    // through to the shared return false.
                    LogHelper.WriteDebug(typeof(SCPICommand), ee.Message + "\n" + ee.StackTrace);
                }
            }
            return false;
        }

        /// <summary>
        /// 获取当前数据统计值.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool GetCalibratorStatisticValue(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel bc = ChannelManager.Entity.CurrentChannels[0];
                    if (bc.StatisticSupport && bc.ChannelSettings.DataStatisticsConfig != null)
                    {
                        // The reply has three fields in the order maximum, minimum, average, each
                        // formatted with the channel's own Decimals. This is not the
                        // InnerRange.Decimals used by the scale query.
                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", TextFormat.Format(bc.DataStatisticFunc.Max, bc.Decimals),
                            TextFormat.Format(bc.DataStatisticFunc.Min, bc.Decimals), TextFormat.Format(bc.DataStatisticFunc.Average, bc.Decimals)));
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                catch (Exception ee)
                {
                    // As in the reset handler, exceptions are logged, no error is queued and false
                    // is returned.
                    LogHelper.WriteDebug(typeof(SCPICommand), ee.Message + "\n" + ee.StackTrace);
                }
            }
            return false;
        }

        #endregion

        #region External Module

        /// <summary>
        /// 获取PMZ（主要是压力PM）单位.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool GetMeasureExtUnit(CommandInfo commandInfo)
        {
            // All pressure-module handlers share this gate, then accept only the pressure
            // functions of channel 0.
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel testModule = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    int unitID = -1;
                    // Only PM_Gauge, PM_Absolute and PM_Vacuum are accepted. Any other function on
                    // channel 0 is reported as ModeConflict, the same error as a wrong mode.
                    if (testModule.FunctionType == FunctionType.PM_Gauge || testModule.FunctionType == FunctionType.PM_Absolute
                        || testModule.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // The reply is the numeric Id of the unit of the channel's present value,
                        // written as a decimal integer.
                        unitID = testModule.PV.Unit.Id;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                    ScpiListener.Entity.WriteToOutBuffer(unitID.ToString());
                    return true;
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置PMZ（主要是压力PM）单位.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetMeasureExtUnit(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    // The id is parsed and looked up before the function type is checked.
                    // Non-numeric text therefore gives ParameterFailure even on a non-pressure
                    // channel.
                    int unitID = int.Parse(commandInfo.ParamInfo[0].Value);
                    Unit unit = Units.GetUnitById(unitID);
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // The unit from GetUnitById is passed to SetUnit unchanged, and SetUnit's
                        // result becomes the command result. No error is queued when it returns
                        // false.
                        return ((PressureChannel)module).SetUnit(unit);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 获取PMZ（主要是压力PM）小数点位数.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool GetMeasureExtDecimal(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // The reply is PressureConfig.Digits as a plain integer. If CurrentConfig
                        // is of another type, the cast throws and ParameterFailure is queued.
                        ScpiListener.Entity.WriteToOutBuffer(((PressureConfig)module.CurrentConfig).Digits.ToString());
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置PMZ（主要是压力PM）小数点位数.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetMeasureExtDecimal(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    // Only 4, 5 or 6 digits are allowed: 3 fails the first test and 7 the second.
                    // The range is checked before the function type, so 7 on a non-pressure
                    // channel gives InvalidParameterValue rather than ModeConflict.
                    int digits = int.Parse(commandInfo.ParamInfo[0].Value);
                    if (digits <= 3 || digits > 6)
                    {
                        AddMessageToErrorQueue(ExecutionError.InvalidParameterValue, commandInfo);
                        return false;
                    }
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // Digits is set on the object CurrentConfig returns, and that same object
                        // is handed to SetConfig. Its result is returned, with no error queued
                        // when it is false.
                        PressureConfig config = (PressureConfig)module.CurrentConfig;
                        config.Digits = digits;
                        return module.SetConfig(config);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 获取PMZ（主要是压力PM）压力类型.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool GetMeasureExtPType(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // The reply is PType from the current PressureConfig, converted with
                        // ToString.
                        ScpiListener.Entity.WriteToOutBuffer(((PressureConfig)module.CurrentConfig).PType.ToString());
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置PMZ（主要是压力PM）压力类型.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetMeasureExtPType(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                // SOLVIZAHost.IsSupportPTypeChange is tested before the channel or the parameter
                // is read. While it is false, every call gives SettingsConflict whatever the
                // argument.
                try
                {
                    // Flag为FALSE时不支持压力类型的设置.
                    if (!SOLVIZAHost.IsSupportPTypeChange)
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    // Gauge is kept for any parameter that is neither A nor D.
                    PressureType pType = PressureType.Gauge;
                    // The parser takes only G, A or D, in either case. "A" selects absolute, "D"
                    // selects differential and "G" gauge.
                    if (commandInfo.ParamInfo[0].Value.Equals("A", StringComparison.OrdinalIgnoreCase))
                        pType = PressureType.Absolute;
                    else if (commandInfo.ParamInfo[0].Value.Equals("D", StringComparison.OrdinalIgnoreCase))
                        pType = PressureType.Differential;
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // As with digits, PType is set on the object CurrentConfig returns and
                        // passed to SetConfig. A false result comes back without a queued error.
                        PressureConfig config = (PressureConfig)module.CurrentConfig;
                        config.PType = pType;
                        return module.SetConfig(config);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置测量模块为零点采集.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetExtModuleMeasureZero(CommandInfo commandInfo)
        {
            // Measure side: zeroes CurrentChannels[0].
            return SetExtModuleZero(commandInfo, true);
        }

        /// <summary>
        /// 设置输出模块为零点采集.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetExtModuleSourceZero(CommandInfo commandInfo)
        {
            // Source side: zeroes CurrentChannels[1].
            return SetExtModuleZero(commandInfo, false);
        }

        /// <summary>
        /// 执行PMZ的零点采集
        /// </summary>
        /// <param name="isMeasure">true：测量模块。false：输出模块。</param>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetExtModuleZero(CommandInfo commandInfo, bool isMeasure)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    // Index 0 is the measure channel and index 1 the source channel. An index the
                    // collection does not hold throws, and the catch below queues
                    // ParameterFailure.
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[isMeasure ? 0 : 1]; //Test module.
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // Zero() runs only when ZeroEnable is true, and its result is returned
                        // unchanged. A pressure channel with ZeroEnable false leaves the try
                        // without returning and reaches the ModeConflict exit below.
                        if (module.ZeroEnable)
                            return module.Zero();
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            // This is the shared exit for a wrong mode, for IsMCHOnline being false, and for a
            // pressure channel whose ZeroEnable is false.
            AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
            return false;
        }

        #endregion

        #region 开关继电器

        /// <summary>
        /// 获取当前开关继电器的各个状态(包括按键触发,调用, 跳出菜单).
        /// </summary>
        /// <param name="commandInfo">Command info.</param>
        /// <returns>Execution result.</returns>
        private static bool GetSWACtions(CommandInfo commandInfo)
        {
            // This handler does not test IsMCHOnline; it needs calibrator mode and SW as the
            // function of channel 0. That channel is read in the condition, outside the try, so an
            // exception there is not caught here. A failed condition returns false without queuing
            // an error.
            if (IsCalibratorMode && ChannelManager.Entity.CurrentChannels[0].FunctionType == FunctionType.SW)
            {
                try
                {
                    // The as cast yields null for a channel of another class. Reading ActionList
                    // then throws, and the failure is reported as ParameterFailure.
                    EMSwitchChannel bc = ChannelManager.Entity.CurrentChannels[0] as EMSwitchChannel;
                    // result starts as null; C# string concatenation treats null as empty, so the
                    // first += produces just the first action's text.
                    string result = null;
                    // Each action becomes "status,value" with the status as its integer. Then
                    // ",unitId" is added when the unit is set and its Id is not 32767, and for a
                    // PressureUnit ",A" or ",G" follows. Example: status 1, value 5 with absolute
                    // pressure unit Id 3, then status 0, value 2 with no unit, gives
                    // "1,5,3,A;0,2".
                    for (int i = 0; i < bc.ActionList.Count; i++)
                    {
                        result += string.Format("{0},{1}", (int)bc.ActionList[i].Status, bc.ActionList[i].Value);
                        if (bc.ActionList[i].Unit != null && bc.ActionList[i].Unit.Id != 32767)
                        {
                            result += ",";
                            result += bc.ActionList[i].Unit.Id;
                            if (bc.ActionList[i].Unit is PressureUnit)
                            {
                                result += bc.ActionList[i].IsAbsolutePressureUnit ? ",A" : ",G";
                            }
                        }
                        // The ";" separator is added between actions only, so the line has no
                        // trailing separator.
                        if (i != bc.ActionList.Count - 1)
                        {
                            result += ";";
                        }
                    }
                    XmasCE.Protocols.SCPI.ScpiListener.Entity.WriteToOutBuffer(result);
                    return true;
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }        else return false;
        }

        #endregion

        #region Front Panel

        /// <summary>
        /// 压力检查仪前面板查看测量通道是否己稳压.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool QueryPressureStabled(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // The reply is "1" when the PressureChannel reports Stabled and "0"
                        // otherwise.
                        ScpiListener.Entity.WriteToOutBuffer(((PressureChannel)module).Stabled ? "1" : "0");
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 压力检查仪前面板查询是否激活稳定判别.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool QueryPressureStabledEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // The enable flag is read from the StableConfig inside the current
                        // PressureConfig. A cast or null-access exception here is reported as
                        // ParameterFailure.
                        bool enabled = ((PressureConfig)module.CurrentConfig).StableConfig.Enable;
                        ScpiListener.Entity.WriteToOutBuffer(enabled ? "1" : "0");
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 压力检查仪前面板设置是否激活稳定判别.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool SetPressureStabledEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                try
                {
                    // Only the exact text "1" enables stability detection.
                    bool enabled = commandInfo.ParamInfo[0].Value.Equals("1");
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // A fresh PressureConfig is filled field by field from the current one,
                        // with FilterConfig, StableConfig and TareConfig rebuilt through their
                        // constructors, and this new object is what SetConfig receives. Only the
                        // fields assigned here carry over; any other PressureConfig field keeps
                        // what new PressureConfig() gives it.
                        PressureConfig src = (PressureConfig)module.CurrentConfig;
                        PressureConfig cfg = new PressureConfig();
                        cfg.Digits = src.Digits;
                        cfg.PType = src.PType;
                        cfg.UnitID = src.UnitID;
                        cfg.IsSupportReadRateChange = src.IsSupportReadRateChange;
                        cfg.PMReadingRate = src.PMReadingRate;
                        cfg.FilterConfig = new FilterConfig(src.FilterConfig);
                        cfg.StableConfig = new StableConfig(src.StableConfig);
                        // Statistics are carried over by setting Enable on the
                        // DataStatisticsConfig that the new PressureConfig already holds, not by
                        // building a new one.
                        cfg.DataStatisticsConfig.Enable = src.DataStatisticsConfig.Enable;
                        cfg.TareConfig = new TareConfig(src.TareConfig);
                        // SetConfig is called only when the flag actually changes. Asking for the
                        // state already set returns true without saving anything.
                        if (cfg.StableConfig.Enable != enabled)
                        {
                            cfg.StableConfig.Enable = enabled;
                            return module.SetConfig(cfg);
                        }
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 压力检查仪前面板查询稳定设置.
        /// </summary>
        /// <param name="commandInfo">Command info</param>
        /// <returns>Execution result.</returns>
        private static bool QueryPressureStabledConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {

                try
                {
                    BaseChannel module = ChannelManager.Entity.CurrentChannels[0]; //Test module.
                    if (module.FunctionType == FunctionType.PM_Gauge || module.FunctionType == FunctionType.PM_Absolute
                        || module.FunctionType == FunctionType.PM_Vacuum)
                    {
                        // The reply is "StableTimeSeconds,StableTolerance" built by string.Format
                        // in the current culture. For example, 10 seconds and a tolerance of 0.05
                        // give "10,0.05" where the decimal separator is a dot.
                        StableConfig stColine = ((PressureConfig)module.CurrentConfig).StableConfig;
                        string str = string.Format("{0},{1}", stColine.StableTimeSeconds, stColine.StableTolerance);
                        ScpiListener.Entity.WriteToOutBuffer(str);
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterFailure, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ModeConflict, commandInfo);
                return false;
            }
        }
        #endregion
        #endregion
    }
}
