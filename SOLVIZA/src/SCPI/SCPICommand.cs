/*
 * SCPI command handlers, each taking a parsed CommandInfo and returning a success flag. They read
 * positional string values from ParamInfo and act on the shared ChannelManager and
 * MultiChannelManager singletons or on the main form. Query handlers write their reply with
 * ScpiListener.Entity.WriteToOutBuffer. Failures are reported through AddMessageToErrorQueue, a
 * debug log entry, or just a false return, and each handler uses its own mix of these. The
 * multi-channel handlers that check ChannelManager's mode refuse to run unless it is in Source
 * mode. The clock handlers set IsAuto and the output points on MultiChannelManager before Start,
 * and Record and GetRecords store and read the timed measurement data it keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Documenting;
using XmasCE.IO.Zip;
using XmasCE.IO.Log;
using XmasCE.OS;
using XmasCE.Protocols.SCPI;
using SOLVIZA.UI.Base;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using SOLVIZA.UI.Base.MutilChannel;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        #region 驱动指令集

        private const string factorCalibrationCode = "3721";

        private const string NOCalibrateDataResponse = "0,\"0\",\"0\",0,0,0";
        private const string UpdagePackage_Default_FileName = "SOLVIZA.HFCupdate";
        /// <summary>
        /// File-name wildcard that matches any file ending in the .HFCupdate extension.
        /// </summary>
        private const string UpdatePackage_SearchPattern = "*.HFCupdate";

        /// <summary>
        /// Does the same as BackToHome: it queues ucForm.BackToMain onto the main form's UI thread
        /// through UIHelper.UIThread and then reports success.
        /// </summary>
        private static bool StartMulti(CommandInfo commandInfo)
        {
            UIHelper.UIThread(Program.Mainform, delegate
            {
                ucForm.BackToMain();
            });
            return true;
        }
        private static bool BackToHome(CommandInfo commandInfo)
        {
            UIHelper.UIThread(Program.Mainform, delegate
            {
                ucForm.BackToMain();
            });
            return true;
        }
        /// <summary>
        /// The first parameter's value goes unchanged to Mainform.StartApp, and that call runs on
        /// the UI thread.
        /// </summary>
        private static bool OpenApp(CommandInfo commandInfo)
        {

            UIHelper.UIThread(Program.Mainform, delegate
            {
                Program.Mainform.StartApp(commandInfo.ParamInfo[0].Value);
            });

            return true;
        }
        /// <summary>
        /// 新建并运行多路组合
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool RunMutil(CommandInfo commandInfo)
        {
            // Every non-empty parameter names one function. Each is resolved to a channel and
            // checked against the channels already chosen before it is added, so the order of the
            // parameters decides which of two conflicting functions is rejected.
            var param = commandInfo.ParamInfo;
            var type = FunctionType.None;
            var channels = new List<BaseChannel>();
            try
            {
                // Multi-channel combinations are allowed only in Source mode; any other mode
                // queues DeviceError.
                if (ChannelManager.Entity.Mode != ManagerMode.Source)
                {
                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                    return false;
                }
                // The filter argument is the bitwise complement of the MULTIFUNC module value.
                var channellist = ChannelManager.Entity.GetChannelList(~(int)ModuleType.MULTIFUNC);
                for (var i = 0; i < param.Length; i++)
                {
                    var p = param[i];
                    var funcName = p.Value;
                    // Empty parameters are skipped and do not count toward the result.
                    if (string.IsNullOrEmpty(funcName))
                        continue;
                    type = GetFunctionType(funcName);
                    // An unknown or unavailable function fails the whole command; channels already
                    // collected are not started.
                    if (!channellist.Exists(t => t.FunctionType == type))
                    {
                        AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                        return false;
                    }
                    // Find returns the first channel with the matching function type, so when
                    // several channels share a type, the earlier one in the list always wins.
                    var channel = channellist.Find(t => t.FunctionType == type);
                    if (channel == null)
                    {
                        AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                        return false;
                    }
                    if (channel.ModuleType == ModuleType.MULTIFUNC && channels.Exists(t => t.ModuleType == ModuleType.MULTIFUNC))
                    {
                        AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                        return false;
                    }
                    // These four rules apply only when another ELECTRICSOURCE channel is already
                    // chosen. For example, DCV then DCA passes the first rule (exactly one DC
                    // source so far) but fails the third. FuncSource then DCV fails the first
                    // rule. DCV then FuncSource fails the fourth.
                    if (channel.ModuleType == ModuleType.ELECTRICSOURCE && channels.Exists(t => t.ModuleType == ModuleType.ELECTRICSOURCE))
                    {
                        // A non-FuncSource channel is let through here only when exactly one
                        // DCASource or DCVSource channel is already in the list.
                        if (channel.FunctionType != FunctionType.FuncSource && !(channels.Exists(t => t.FunctionType == FunctionType.DCASource || t.FunctionType == FunctionType.DCVSource) && channels.Count(t => t.FunctionType == FunctionType.DCASource || t.FunctionType == FunctionType.DCVSource) <= 1))
                        {
                            AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                            return false;
                        }
                        if ((channels.Exists(t => t.FunctionType == FunctionType.FuncSource) && channel.FunctionType == FunctionType.FuncSource))
                        {
                            AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                            return false;
                        }
                        // The earlier channel checked here can be of any module type, including
                        // measurement channels, not only electric sources.
                        if (channel.FunctionType != FunctionType.FuncSource && channels.Exists(t => t.FunctionType != FunctionType.FuncSource))
                        {
                            if (channel.FunctionType == FunctionType.DCASource || channel.FunctionType == FunctionType.DCVSource)
                            {
                                AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                return false;
                            }
                        }
                        if (channel.FunctionType == FunctionType.FuncSource && channels.Exists(t => t.FunctionType != FunctionType.FuncSource))
                        {
                            AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                            return false;
                        }
                    }
                    // Across the selection, at most one channel may be able to source and at most
                    // one may be able to measure. A measurement channel that can do both conflicts
                    // with either kind.
                    if (channel.ModuleType == ModuleType.ELECTRICMEASURE)
                    {
                        if (channel.IsCanSource && channels.Exists(t => t.IsCanSource == true))
                        {
                            AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                            return false;
                        }
                        if (channel.IsCanMeasure && channels.Exists(t => t.IsCanMeasure == true))
                        {
                            AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                            return false;
                        }
                    }

                    channels.Add(channel);
                }

                // If every parameter was empty, nothing was selected and the command fails with
                // InvalidParam instead of DeviceError.
                if (!(channels.Count > 0))
                {
                    AddMessageToErrorQueue(ExecutionError.InvalidParam, commandInfo);
                    return false;
                }

                // Only after all checks pass is the whole list handed over to start running
                // together.
                MultiChannelManager.Entity.TiggerRunning(channels);

            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 创建新的或者运行已存在的多路组合
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool CreateOrRunMutil(CommandInfo commandInfo)
        {
            var param = commandInfo.ParamInfo;
            var type = FunctionType.None;
            var channels = new List<BaseChannel>();
            try
            {
                if (ChannelManager.Entity.Mode != ManagerMode.Source)
                {
                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                    return false;
                }
                var name = param[0].Value;
                // The second parameter must parse as an integer, or the command fails through the
                // catch. A value of 1 gives false; any other number, such as 0 or 2, gives true.
                var isrunning = int.Parse((param[1].Value)) != 1;
				
                var channellist = ChannelManager.Entity.GetChannelList(~(int)ModuleType.MULTIFUNC);
                // Function names start at the third parameter, after the name and the flag.
                for (var i = 2; i < param.Length; i++)
                {
                    var p = param[i];
                    var funcName = p.Value;
                    if (string.IsNullOrEmpty(funcName))
                        continue;
                    type = GetFunctionType(funcName);
                    if (!channellist.Exists(t => t.FunctionType == type))
                    {
                        AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                        return false;
                    }
                    // The channel scan stops at the first channel whose type matches, so at most
                    // one channel is added per function name. The checks that follow are the same
                    // compatibility rules RunMutil applies.
                    foreach (var channel in channellist)
                    {
                        if (channel.FunctionType == type)
                        {
                            if (channel.ModuleType == ModuleType.MULTIFUNC && channels.Exists(t => t.ModuleType == ModuleType.MULTIFUNC))
                            {
                                AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                return false;
                            }
                            if (channel.ModuleType == ModuleType.ELECTRICSOURCE && channels.Exists(t => t.ModuleType == ModuleType.ELECTRICSOURCE))
                            {
                                if (channel.FunctionType != FunctionType.FuncSource && !(channels.Exists(t => t.FunctionType == FunctionType.DCASource || t.FunctionType == FunctionType.DCVSource) && channels.Count(t => t.FunctionType == FunctionType.DCASource || t.FunctionType == FunctionType.DCVSource) <= 1))
                                {
                                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                    return false;
                                }
                                if ((channels.Exists(t => t.FunctionType == FunctionType.FuncSource) && channel.FunctionType == FunctionType.FuncSource))
                                {
                                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                    return false;
                                }
                                if (channel.FunctionType != FunctionType.FuncSource && channels.Exists(t => t.FunctionType != FunctionType.FuncSource))
                                {
                                    if (channel.FunctionType == FunctionType.DCASource || channel.FunctionType == FunctionType.DCVSource)
                                    {
                                        AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                        return false;
                                    }
                                }
                                if (channel.FunctionType == FunctionType.FuncSource && channels.Exists(t => t.FunctionType != FunctionType.FuncSource))
                                {
                                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                    return false;
                                }
                            }
                            if (channel.ModuleType == ModuleType.ELECTRICMEASURE)
                            {
                                if (channel.IsCanSource && channels.Exists(t => t.IsCanSource == true))
                                {
                                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                    return false;
                                }
                                if (channel.IsCanMeasure && channels.Exists(t => t.IsCanMeasure == true))
                                {
                                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                                    return false;
                                }
                            }
                            channels.Add(channel);
                            break;
                        }
                    }
                }

                // No minimum count is checked here; the collected list, with the name and flag,
                // goes straight to TiggerRunning.
                MultiChannelManager.Entity.TiggerRunning(name,isrunning, channels);

            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and no SCPI error is queued, so the client sees
                // just the false result.
                LogHelper.WriteDebug(typeof(SCPICommand), ex.StackTrace);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 设置输出值
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool MutilOutput(CommandInfo commandInfo)
        {
            try
            {
                var param = commandInfo.ParamInfo;
                var type = FunctionType.None;
                if (ChannelManager.Entity.Mode != ManagerMode.Source)
                {
                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                    return false;
                }
                else
                {
                    var channels = ChannelManager.Entity.CurrentChannels;
                    // Parameters come in pairs of function name and numeric value. For example,
                    // [DCVSource, 1.5, DCASource, 0.2] starts two outputs. With an odd count,
                    // reading the value past the end throws and the command returns false.
                    for (var i = 0; i < param.Length; i += 2)
                    {
                        var funcName = param[i].Value;
                        // double.Parse uses the current culture, so the decimal separator has to
                        // match the device's locale.
                        var value = double.Parse(param[i + 1].Value);
                        type = GetFunctionType(funcName);
                        // Only channels currently in use are searched. A name with no matching
                        // channel is skipped silently, and pairs before a failing pair have
                        // already started their output.
                        foreach (var channel in channels)
                        {
                            if (channel.FunctionType == type)
                            {
                                ((IOutputable)channel).StartOutput(value);
                                break;
                            }
                        }
                    }
                }
             
              
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(typeof(SCPICommand), ex.Message + ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// 发送时钟的模式
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetClockModel(CommandInfo commandInfo)
        {
            try
            {
                // The reply is 1 when the clock runs automatically and 0 when it is manual.
                // Exceptions are swallowed and the command still reports success.
                ScpiListener.Entity.WriteToOutBuffer(MultiChannelManager.Entity.IsAuto ? "1" : "0");
            }
            catch
            {
            }
            return true;
        }
        /// <summary>
        /// 设置时钟的模式
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetClockModel(CommandInfo commandInfo)
        {
            try
            {
                // Only the exact string 0 selects manual mode; any other value, including an empty
                // one, selects automatic.
                MultiChannelManager.Entity.IsAuto = commandInfo.ParamInfo[0].Value == "0" ? false : true;
            }
            catch
            {
            }
            return true;
        }
        /// <summary>
        /// 添加时钟输出点
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool AddPoints(CommandInfo commandInfo)
        {
            try
            {
                // The count parameter must parse as an integer or the command fails, but the
                // number of points actually added comes from the list that follows.
                var count = int.Parse(commandInfo.ParamInfo[0].Value);
                var seros=new List<double>();
                // The first and last characters are stripped without checking what they are, and
                // the rest is split on commas. For example, (0.5,1,2.5) becomes the points 0.5, 1
                // and 2.5. A value shorter than two characters throws here.
                var ss = commandInfo.ParamInfo[1].Value.Substring(1, commandInfo.ParamInfo[1].Value.Length - 2).Split(',');
                foreach (var s in ss)
                {
                    seros.Add(double.Parse(s));
                }
                // The points are passed to AddPoints on the manager, unlike StartClock, which
                // assigns Setpoints.
                MultiChannelManager.Entity.AddPoints(seros);
                return true;
            }
            catch
            {
                // Any parse or index failure is reported as InvalidParam.
                AddMessageToErrorQueue(ExecutionError.InvalidParam, commandInfo);
            }
            return false;
        }
        /// <summary>
        /// 清除时钟输出点
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool ClearPoint(CommandInfo commandInfo)
        {
            try
            {
                MultiChannelManager.Entity.ClearPoints();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 记录一组测量值
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool Record(CommandInfo commandInfo)
        {
            try
            {
                MultiChannelManager.Entity.SaveTimeData();
                return true;
            }
            catch {
                return false;
            }
        }
        /// <summary>
        /// 获取记录数据
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetRecords(CommandInfo commandInfo)
        {
            try
            {
                // The reply is the record count, a comma, and a JSON-like object keyed by time.
                // For example, one record at time 1.5 with a single entry of channel type 3 and
                // value 2.0 gives 1,{"1.500":[{"ChannelType":3,"Value":"2.0"}]}.
                var ret = MultiChannelManager.Entity.GetClockData();
                var sbdata = new StringBuilder();
                sbdata.Append("{");
                for (int i = 0; i < ret.Count; i++)
                {
                    // GetClockData is called again for each index, so this loop reads the
                    // collection afresh on each pass rather than through ret.
                    var item = MultiChannelManager.Entity.GetClockData()[i];
                    // Time is formatted to three decimal places, so two records whose times round
                    // to the same key produce duplicate keys.
                    sbdata.Append(string.Format("\"{0}\":[", item.Time.ToString("0.000")));
                    foreach (var s in item.Data)
                    {
                        sbdata.Append("{");
                        sbdata.Append(string.Format("\"ChannelType\":{0},\"Value\":\"{1}\"", (int)s.ChannelType, s.Value));
                        sbdata.Append("},");
                    }
                    // Removes the comma left after the last entry of this record before the array
                    // is closed.
                    sbdata.Remove(sbdata.Length - 1, 1);
                    sbdata.Append("],");
                }
                // Removes the comma after the last record before the closing brace.
                sbdata.Remove(sbdata.Length - 1, 1);
                sbdata.Append("}");

                // With no records, only 0 is sent and the built text is discarded.
                ScpiListener.Entity.WriteToOutBuffer(ret == null || ret.Count <= 0 ? "0" : ret.Count + "," + sbdata);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(typeof(SCPICommand), ex.Message + ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// 启动时钟
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool StartClock(CommandInfo commandInfo)
        {
            try
            {
                // A first parameter of 0 selects the manual clock. Any other value selects
                // automatic, which requires a count in the second parameter and a bracketed list
                // in the third, parsed the same way as in AddPoints.
                if (commandInfo.ParamInfo[0].Value == "0")//手动
                {
                    MultiChannelManager.Entity.IsAuto = false;
                }
                else
                {
                    var count = int.Parse(commandInfo.ParamInfo[1].Value);
                    var seros = new List<double>();
                    var ss = commandInfo.ParamInfo[2].Value.Substring(1, commandInfo.ParamInfo[2].Value.Length - 2).Split(',');
                    foreach (var s in ss)
                    {
                        seros.Add(double.Parse(s));
                    }
                    MultiChannelManager.Entity.IsAuto = true;
                    // Automatic mode replaces the set points with this list instead of appending
                    // to them.
                    MultiChannelManager.Entity.Setpoints = seros;
                }
                // Start runs in both branches, after IsAuto and any set points are in place.
                MultiChannelManager.Entity.Start();
                return true;
            }
            catch (Exception ex)
            {
                // Parse failures are only logged, with no InvalidParam queued, unlike AddPoints.
                LogHelper.WriteDebug(typeof(SCPICommand), ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// 停止时钟
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool StopClock(CommandInfo commandInfo)
        {
            try
            {
                MultiChannelManager.Entity.Stop();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取当前值
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetCurrentValue(CommandInfo commandInfo)
        {
            try
            {
				   if (ChannelManager.Entity.Mode != ManagerMode.Source)
                {
                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                    return false;
                }
                // Each parameter picks the first current channel with that function type. Names
                // with no match are ignored, and repeated names produce repeated entries.
                var channels = ChannelManager.Entity.CurrentChannels;
                var retchannels = new List<BaseChannel>();
                var type = FunctionType.None;
                foreach (var item in commandInfo.ParamInfo)
                {
                    type = GetFunctionType(item.Value);
                    var channel = channels.Find(q => q.FunctionType == type);
                    if (channel != null)
                    {
                        retchannels.Add(channel);
                    }
                }
                // When no parameter matched, including when none were given, every current channel
                // is reported.
                if (!(retchannels.Count>0))
                {
                    retchannels.AddRange(channels);
                }
                var str = new StringBuilder();
                foreach (var s in retchannels)
                {
                    // Each channel becomes one quoted triple of function type, displayed value
                    // text and unit name. Channels are joined by commas, and Trim removes the
                    // comma left after the last one.
                    str.Append(string.Format("\"{0},{1},{2}\"", s.FunctionType.ToString(), s.PVText, s.PV.UnitName));
                    str.Append(",");
                }
                ScpiListener.Entity.WriteToOutBuffer(str.ToString().Trim(','));
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(typeof(SCPICommand), ex.StackTrace);
            }
            // True is returned here too, so the caller sees success even after an exception, with
            // only the stack trace logged.
            return true;
        }

        #endregion

    }
}
