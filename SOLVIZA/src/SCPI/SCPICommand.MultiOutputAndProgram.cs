using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Base;
using System;
using System.Collections.Generic;
using System.Linq; 
using System.Text;
using XmasCE.Application.Core;
using XmasCE.Diagnostics;
using XmasCE.IO.Log;
using XmasCE.Protocols.SCPI;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        /// <summary>
        /// 查询多功能源： 脉冲配置
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetMultiOutputPulseConfig(CommandInfo commandInfo) //Pulse:Config?
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == SOLVIZA.Module.Base.FunctionType.ES_PULSE)
                    {
                        var pulse = channel as ESPulseChannel;

                        string pulseConfig = "";

                        if (pulse.isES2)
                        {
                            pulseConfig = string.Format("{0},{1},{2},{3},{4}", pulse.AmplitudeVar.Value, pulse.AmplitudeVar.Unit.Id, pulse.FrequencyVar.Value, pulse.FrequencyVar.Unit.Id, (int)pulse.Wave);
                        }
                        else
                        {
                            pulseConfig = string.Format("{0},{1},{2},{3}", pulse.AmplitudeVar.Value, pulse.AmplitudeVar.Unit.Id, pulse.FrequencyVar.Value, pulse.FrequencyVar.Unit.Id);
                        }
                        ScpiListener.Entity.WriteToOutBuffer(pulseConfig);
                        return true;
                    }
                }

                catch (Exception)
                {
                    AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.Channel_Not_Open, commandInfo);
            return false;

        }

        /// <summary>
        /// 设置多功能源的脉冲配置
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetMultiOutputPulseConfig(CommandInfo commandInfo)//:PULSe:CONFIG xx,xx,xx,xx
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == SOLVIZA.Module.Base.FunctionType.ES_PULSE)
                    {
                        float amp = float.Parse(commandInfo.ParamInfo[0].Value);
                        float freq = float.Parse(commandInfo.ParamInfo[1].Value);
                        if (amp < 1 || amp > 15 || freq < 0.01f || freq > 50000)
                        {
                            AddMessageToErrorQueue(CustomError.Parameter_Error, commandInfo);
                            return false;
                        }
                        var pulse = channel as ESPulseChannel;
                        var config = channel.CurrentConfig as ESPulseConfig;
                        config.AmplitudeV = amp;
                        config.FrequencyHz = freq;
                        if (commandInfo.ParamInfo.Length >= 3 && !string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
                        {
                            int tempVal = int.Parse(commandInfo.ParamInfo[2].Value);
                            if (tempVal >= 0 && tempVal <= 1)
                            {
                                config.IsRisingEdge = commandInfo.ParamInfo[2].Value.Equals("1", StringComparison.OrdinalIgnoreCase);
                            }
                            else
                            {
                                AddMessageToErrorQueue(CustomError.Parameter_Error, commandInfo);
                                return false;
                            }
                        }

                        if (commandInfo.ParamInfo.Length >= 4 && !string.IsNullOrEmpty(commandInfo.ParamInfo[3].Value) && pulse.isES2)
                        {
                            int tempVal = int.Parse(commandInfo.ParamInfo[3].Value);
                            if (tempVal >= 0 && tempVal <= 1)
                            {
                                ESWaveShape tempWave = (ESWaveShape)tempVal;
                                config.Wave = tempWave;
                            }
                            else
                            {
                                AddMessageToErrorQueue(CustomError.Parameter_Error, commandInfo);
                                return false;
                            }
                        }
                        return pulse.SetConfig(config);
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                    return false;
                }


            }

            AddMessageToErrorQueue(CustomError.Channel_Not_Open, commandInfo);
            return false;
        }
        /// <summary>
        /// 设置多功能源的脉冲输出状态
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetMultiOutputPulseStop(CommandInfo commandInfo) //:PULSe:STOP
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == SOLVIZA.Module.Base.FunctionType.ES_PULSE)
                    {
                        var pulse = channel as ESPulseChannel;
                        pulse.StartOutput(0);
                        return true;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.Channel_Not_Open, commandInfo);
            return false;
        }

        #region FREQ

        /// <summary>
        /// 获取当前多功能源：频率配置
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetMultiOutputFrequencyConfig(CommandInfo commandInfo) //FREQ:CONFIG?
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == SOLVIZA.Module.Base.FunctionType.ES_FREQUENCY)
                    {
                        var freq = channel as ESFrequencyChannel;
                        string currConfig = string.Format("{0},{1},{2}", freq.AmplitudeVar.Value, freq.AmplitudeVar.Unit.Id, freq.Wave.ToString());
                        ScpiListener.Entity.WriteToOutBuffer(currConfig);
                        return true;
                    }
                }
                catch (Exception)
                {
                    AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.Channel_Not_Open, commandInfo);
            return false;
        }

        /// <summary>
        /// 设置多功能源：频率配置
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetMultiOutputFrequencyConfig(CommandInfo commandInfo)//FREQ:CONFIG xx,xx，xx
        {
            foreach (BaseChannel channel in ChannelManager.Entity.CurrentChannels)
            {
                try
                {
                    if (channel.FunctionType == SOLVIZA.Module.Base.FunctionType.ES_FREQUENCY)
                    {
                        float amp = float.Parse(commandInfo.ParamInfo[0].Value);

                        var freq = channel as ESFrequencyChannel;
                        var config = channel.CurrentConfig as ESFrequencyConfig;

                        config.AmplitudeV = amp;
                        string waveValue = commandInfo.ParamInfo[1].Value;
                        if (!string.IsNullOrEmpty(waveValue))
                        {
                            if (waveValue.ToLower() == "square")
                            {
                                config.Wave = ESWaveShape.PULSE;//0方波
                            }
                            else if (waveValue.ToLower() == "sine")
                            {
                                config.Wave = ESWaveShape.SINE;
                            }
                            else if (waveValue.ToLower() == "triangle")
                            {
                                config.Wave = ESWaveShape.TRIANGLE;
                            }

                        }

                        var d = double.Parse(string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value) ? "0" : commandInfo.ParamInfo[2].Value);
                        if (d >= 0.01 && d <= 99.99)
                        {
                            double duty = d;
                            config.DutyCycle = duty;
                        }
                        return freq.SetConfig(config);


                    }
                }
                catch (Exception ex)
                {
                    AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                    ScpiListener.Entity.LogError(typeof(int), ex.Message + ex.StackTrace);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.Channel_Not_Open, commandInfo);
            return false;
        }

        #endregion

        #region 运行程序检测

        /// <summary>
        /// 运行程序 接收到 CEServer:RUN? “XXX.exe”
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool RunProgram(CommandInfo commandInfo)
        {
            //接收到字符串可能含有双引号
            programName = string.Empty;

            if (commandInfo.ParamInfo[0].Value.Length > 2)
            {//"ABC"
                programName = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
                if (!programName.StartsWith("\\"))
                {
                    programName = "\\" + programName;
                }
            }
            else
            {
                AddMessageToErrorQueue(CustomError.Parameter_Not_Allowed, commandInfo);
                return false;
            }
            string lable = string.Empty;
            if (commandInfo.ParamInfo[1].Value != string.Empty && commandInfo.ParamInfo[1].Value.Length > 2)
            {
                lable = commandInfo.ParamInfo[1].Value.Substring(1, commandInfo.ParamInfo[1].Value.Length - 2);
            }
            try
            {
                if (!CEProcess.IsRunning(programName))
                {
                    System.Diagnostics.Process.Start(programName, lable);
                }
                else
                {
                    AddMessageToErrorQueue(CustomError.Executable_Already_Running, commandInfo);
                    return false;
                }
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 停止运行程序 接收到 CEServer:STOP
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool StopProgram(CommandInfo commandInfo)
        {
            //当接收到的是“\CEServer:STOP”时
            if (commandInfo.ParamInfo[0].Value == string.Empty)
            {
                if (CEProcess.IsRunning(programName))
                {
                    CEProcess.Kill(programName);
                }
                else
                {
                    AddMessageToErrorQueue(CustomError.Executable_Not_Run, commandInfo);
                    return false;
                }
            }
            else//当接收到的是“\CEServer:STOP “XXX.exe”” 时
            {
                string procName = string.Empty;
                if (commandInfo.ParamInfo[0].Value.Length > 2)
                {
                    procName = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
                    if (!procName.StartsWith("\\"))
                    {
                        procName = "\\" + procName;
                    }
                }
                else
                {
                    AddMessageToErrorQueue(CustomError.Parameter_Not_Allowed, commandInfo);
                    return false;
                }
                if (CEProcess.IsRunning(procName))
                {
                    //结束当前路径中的进程
                    if (!CEProcess.Kill(procName))
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// 查询状态 接收到 CEServer:STATE? “XXX.exe”
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryProgramState(CommandInfo commandInfo)
        {
            //当接收到的是“\CEServer:STATE?” 时
            if (commandInfo.ParamInfo[0].Value == string.Empty)
            {
                if (CEProcess.IsRunning(programName))//处于运行状态
                {
                    ScpiListener.Entity.WriteToOutBuffer("RUNNING");
                }
                else
                {
                    ScpiListener.Entity.WriteToOutBuffer("EXITED");
                }
            }
            else//当接收到的是“\CEServer:STATE? “XXX.exe”” 时
            {
                string procName = string.Empty;
                if (commandInfo.ParamInfo[0].Value.Length > 2)
                {
                    procName = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
                    if (!procName.StartsWith("\\"))
                    {
                        procName = "\\" + procName;
                    }
                }
                else
                {
                    AddMessageToErrorQueue(CustomError.Parameter_Not_Allowed, commandInfo);
                    return false;
                }

                if (CEProcess.IsRunning(procName))//处于运行状态
                {
                    ScpiListener.Entity.WriteToOutBuffer("RUNNING");
                }
                else
                {
                    ScpiListener.Entity.WriteToOutBuffer("EXITED");
                }
            }
            return true;
        }

        #endregion


        /// <summary>
        /// 打开或关闭校验编辑窗口
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool OpenOrCloseCalibrator(CommandInfo commandInfo)
        {
            bool state = int.Parse(commandInfo.ParamInfo[0].Value) == 0 ? false : true;

            if (state)
            {
                Program.Mainform.OpenCalibrator();
            }
            else
            {
                Program.Mainform.CloseCalibratorForm();
            }
            return true;
        }



        /// <summary>
        /// get:ETMS:CAL:DATA? 1，模块序列号索引 0：GET 3721（厂家校准） 1：其他（用户校准）
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetETMSCalibrateData(CommandInfo commandInfo)
        {

            CalibrationRole cRole;
            byte calIndex;
            try
            {
                calIndex = byte.Parse(commandInfo.ParamInfo[1].Value);
            }
            catch
            {
                AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                return false;
            }


            if (commandInfo.ParamInfo[0].Value == factorCalibrationCode)//厂家校准
            {
                cRole = CalibrationRole.Factory;
            }
            else//用户校准
            {
                cRole = CalibrationRole.UserSpec;
            }
            CaliItemIndex index = (CaliItemIndex)calIndex;
            byte id = 0;
            CalibrationData data = null;
            bool result = false;
            switch (index)
            {

                case CaliItemIndex.EM_mV:
                case CaliItemIndex.EM_V:
                case CaliItemIndex.EM_Hz:
                case CaliItemIndex.EM_mA:
                    if (GetIndexToCalID(index, out id))
                    {
                        result = ElectricityM.Commands.GetCalibrationData(cRole, id, out data);
                    }
                    break;
                case CaliItemIndex.ES_mA:
                case CaliItemIndex.ES_V:
                case CaliItemIndex.ES_Hz:
                case CaliItemIndex.ES_mV:
                case CaliItemIndex.ES_V_L:
                case CaliItemIndex.ES_V_H:
                case CaliItemIndex.ES_Hz_Sine:
                case CaliItemIndex.ES_Hz_Sine_V:
                    if (GetIndexToCalID(index, out id))
                    {
                        result = ElectricityS.Commands.GetCalibrationData(cRole, id, out data);
                    }
                    break;
                case CaliItemIndex.CC_ExtA_25:
                    if (ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        result = ExternalModules.Entity.ExtCCA.CClampCommands.GetCalibrationData(cRole, 0, out data);
                    }
                    break;
                case CaliItemIndex.CC_ExtA_100:
                    if (ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        result = ExternalModules.Entity.ExtCCA.CClampCommands.GetCalibrationData(cRole, 1, out data);
                    }
                    break;
                case CaliItemIndex.CC_ExtB_25:
                    if (ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        result = ExternalModules.Entity.ExtCCB.CClampCommands.GetCalibrationData(cRole, 0, out data);
                    }
                    break;
                case CaliItemIndex.CC_ExtB_100:
                    if (ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        result = ExternalModules.Entity.ExtCCB.CClampCommands.GetCalibrationData(cRole, 1, out data);
                    }
                    break;
                case CaliItemIndex.CO_ExtA:
                    if (ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        result = ExternalModules.Entity.ExtCOA.Commands.GetCalibrationData(cRole, 0, out data);
                    }
                    break;
                case CaliItemIndex.CO_ExtB:
                    if (ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        result = ExternalModules.Entity.ExtCOB.Commands.GetCalibrationData(cRole, 0, out data);
                    }
                    break;
                default:
                    AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                    return false;
            }

            //若获取到的校准信息不是用户校准信息，而要求获取的是用户校准信息，则不使用当前读取到的校准信息
            if (data != null && data.DataType != 85 && cRole == CalibrationRole.UserSpec)
            {
                data = null;
            }

            if (data != null && data.DataType == 79)
            {
                data = null;
            }

            if (!result)
            {
                //读取指定通道中的校准数据失败
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            string reply = "";
            if (data != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(data.PointCount.ToString());
                sb.Append(",");

                //校准点数据
                sb.Append("\"");
                for (int i = 0; i < data.CalibrationPoints.Length; i++)
                {
                    sb.Append(data.CalibrationPoints[i].ToString());
                    if (i < data.CalibrationPoints.Length - 1)
                    {
                        sb.Append(",");
                    }
                    else
                    {
                        sb.Append("\"");
                    }
                }
                sb.Append(",");
                //实际测量值
                sb.Append("\"");
                for (int i = 0; i < data.ActualsPoints.Length; i++)
                {
                    sb.Append(data.ActualsPoints[i].ToString());
                    if (i < data.ActualsPoints.Length - 1)
                    {
                        sb.Append(",");
                    }
                    else
                    {
                        sb.Append("\"");
                    }
                }
                string calDate = string.Format(",{0},{1},{2}", data.CalibrationDate.Year.ToString(), data.CalibrationDate.Month.ToString(), data.CalibrationDate.Day.ToString());    // 日期 year,month,day
                sb.Append(calDate);
                reply = sb.ToString();
            }
            else  //默认值
            {
                reply = NOCalibrateDataResponse;
            }
            ScpiListener.Entity.WriteToOutBuffer(reply);
            return true;
        }


        /// <summary>
        /// "Set:ETMS:CAL:DATA?" 3721 id,n,value[] calibration point,calibration[] actual point ,date 年,月 日(int)
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetETMSCalibrateData(CommandInfo commandInfo)
        {
            CalibrationRole cRole;
            byte calIndex;
            byte id;//用于存储校准项对应的数据标志
            byte n;//校准点的数量
            string[] value = null;
            string[] calibration = null;
            List<double> calibrationPoint = new List<double>();
            List<double> actualPoint = new List<double>();
            CalibrationData data = null;

            if (commandInfo.ParamInfo[0].Value == factorCalibrationCode)//merchant code
            {
                cRole = CalibrationRole.Factory;
            }
            else
            {
                cRole = CalibrationRole.UserSpec;
            }

            try
            {
                calIndex = byte.Parse(commandInfo.ParamInfo[1].Value);
                n = byte.Parse(commandInfo.ParamInfo[2].Value);
                if (commandInfo.ParamInfo[3].Value.Length > 2 && commandInfo.ParamInfo[4].Value.Length > 2)
                {
                    value = commandInfo.ParamInfo[3].Value.Substring(1, commandInfo.ParamInfo[3].Value.Length - 2).Split(',').ToArray();//校准点
                    calibration = commandInfo.ParamInfo[4].Value.Substring(1, commandInfo.ParamInfo[4].Value.Length - 2).Split(',').ToArray();//实际测量值
                }
                else
                {
                    AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                    return false;
                }

                if (value.Length != n || calibration.Length != n)
                {
                    AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                    return false;
                }

                int year = XmasCE.Protocols.SCPI.ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[5].Value));
                int month = XmasCE.Protocols.SCPI.ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[6].Value));
                int day = XmasCE.Protocols.SCPI.ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[7].Value));
                DateTime dateTime = new DateTime(year, month, day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                for (int i = 0; i < n; i++)
                {
                    calibrationPoint.Add(double.Parse(value[i]));
                    actualPoint.Add(double.Parse(calibration[i]));
                }

                if (GetIndexToCalID((CaliItemIndex)calIndex, out id))
                {

                    for (int j = 0; j < calibrationPoint.Count; j++)
                    {
                        if (calibrationPoint[j] != 0 && Math.Abs(calibrationPoint[j] - actualPoint[j]) > GetChannelCalMaxError((CaliItemIndex)calIndex))
                        {
                            //校准点范围异常
                            AddMessageToErrorQueue(CustomError.Data_Out_Of_Range, commandInfo);
                            return false;
                        }
                    }

                    data = new CalibrationData(
                     id,
                     cRole == CalibrationRole.Factory ? (byte)70 : (byte)85,
                     n,
                     calibrationPoint.ToArray(),
                     actualPoint.ToArray(),
                    dateTime);
                }
                else
                {
                    AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteDebug(typeof(SCPICommand), e.StackTrace);
                AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                return false;
            }

            if (data != null)
            {
                bool result = false;
                CaliItemIndex index = (CaliItemIndex)calIndex;
                switch (index)
                {
                    case CaliItemIndex.EM_mV:
                    case CaliItemIndex.EM_V:
                    case CaliItemIndex.EM_Hz:
                    case CaliItemIndex.EM_mA:
                        result = ElectricityM.Commands.SetCalibrationData(cRole, data);
                        break;
                    case CaliItemIndex.ES_mA:
                    case CaliItemIndex.ES_V:
                    case CaliItemIndex.ES_Hz:
                    case CaliItemIndex.ES_mV:
                    case CaliItemIndex.ES_V_L:
                    case CaliItemIndex.ES_V_H:
                    case CaliItemIndex.ES_Hz_Sine:
                    case CaliItemIndex.ES_Hz_Sine_V:
                        result = ElectricityS.Commands.SetCalibrationData(cRole, data);
                        break;
                    case CaliItemIndex.CC_ExtA_25:
                        if (ExternalModules.Entity.ExtCCA.IsOnline)
                        {
                            bool needSwitchRange = ExternalModules.Entity.ExtCCA.CurrentRange != 0;
                            var oldRange = ExternalModules.Entity.ExtCCA.CurrentRange;
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCA.CClampCommands.SetRange(0);
                            }
                            result = ExternalModules.Entity.ExtCCA.CClampCommands.SetCalibrationData(cRole, data);
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCA.CClampCommands.SetRange(oldRange);
                            }
                        }
                        break;
                    case CaliItemIndex.CC_ExtA_100:
                        if (ExternalModules.Entity.ExtCCA.IsOnline)
                        {
                            bool needSwitchRange = ExternalModules.Entity.ExtCCA.CurrentRange != 1;
                            var oldRange = ExternalModules.Entity.ExtCCA.CurrentRange;
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCA.CClampCommands.SetRange(1);
                            }
                            result = ExternalModules.Entity.ExtCCA.CClampCommands.SetCalibrationData(cRole, data);
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCA.CClampCommands.SetRange(oldRange);
                            }
                        }
                        break;
                    case CaliItemIndex.CC_ExtB_25:
                        if (ExternalModules.Entity.ExtCCB.IsOnline)
                        {
                            bool needSwitchRange = ExternalModules.Entity.ExtCCB.CurrentRange != 0;
                            var oldRange = ExternalModules.Entity.ExtCCB.CurrentRange;
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCB.CClampCommands.SetRange(0);
                            }
                            result = ExternalModules.Entity.ExtCCB.CClampCommands.SetCalibrationData(cRole, data);
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCB.CClampCommands.SetRange(oldRange);
                            }
                        }
                        break;
                    case CaliItemIndex.CC_ExtB_100:
                        if (ExternalModules.Entity.ExtCCB.IsOnline)
                        {
                            bool needSwitchRange = ExternalModules.Entity.ExtCCB.CurrentRange != 1;
                            var oldRange = ExternalModules.Entity.ExtCCB.CurrentRange;
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCB.CClampCommands.SetRange(1);
                            }
                            result = ExternalModules.Entity.ExtCCB.CClampCommands.SetCalibrationData(cRole, data);
                            if (needSwitchRange)
                            {
                                ExternalModules.Entity.ExtCCB.CClampCommands.SetRange(oldRange);
                            }
                        }
                        break;
                    case CaliItemIndex.CO_ExtA:
                        if (ExternalModules.Entity.ExtCOA.IsOnline)
                        {
                            result = ExternalModules.Entity.ExtCOA.Commands.SetCalibrationData(cRole, data);
                        }
                        break;
                    case CaliItemIndex.CO_ExtB:
                        if (ExternalModules.Entity.ExtCOB.IsOnline)
                        {
                            result = ExternalModules.Entity.ExtCOB.Commands.SetCalibrationData(cRole, data);
                        }
                        break;
                    default:
                        AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                        return false;
                }
                if (result)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
