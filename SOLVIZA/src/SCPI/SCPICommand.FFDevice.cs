/*
 * SCPI handlers for a Foundation Fieldbus (FF) device on the fieldbus communication module. Most
 * handlers first check that the module is online and the channel is a fieldbus channel, then act
 * on the shared FieldbusService.Entity state (online devices, connected address, process names)
 * through FieldbusIpcApi. Replies go to ScpiListener's output buffer, and failures go to the SCPI
 * error queue. ConnectTargetFFDevice must run before the parameter and block queries, because it
 * records the connected address and the per-device process names those queries look up.
 * FFFWDownload is a three-step session (init, data blocks, terminate) that shares the static reset
 * flag and update timer across calls.
 */
namespace SOLVIZA.SCPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using SOLVIZA.Core.DataManager;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.Fieldbus;
    using SOLVIZA.Module.Pressure;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Base;
    using SOLVIZA.UI.Fieldbus;
    using XmasCE.Application.Core;
    using XmasCE.IO.Log;
    using XmasCE.Protocols.SCPI;
    using DeviceStatus = SOLVIZA.Module.Fieldbus.DeviceStatus;
    /// <summary>
    /// SCPICommand
    /// </summary>
    public partial class SCPICommand
    {
        #region [Field Method]

        /// <summary>
        /// 查询在线的设备信息(返回设备在线状态,PD_TAG,ID,类型,版本信息)
        /// </summary>
        /// <param name="commandInfo">commandInfo</param>
        /// <returns>ret</returns>
        private static bool QueryFFOnlineDeviceInfo(CommandInfo commandInfo)
        {
            // Unlike the other handlers here, this query skips the FieldbusIsOnline check and only
            // validates the channel type.
            if (!FieldbusChannelTypeCheck(FunctionType.Fieldbus))
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }

            try
            {
                StringBuilder sb = new StringBuilder();
                const string Split = "|";
                // && binds tighter than ||, so the test reads: either no address is given and some
                // device is connected, or an address is given and that address is in the online
                // dictionary. A non-numeric or out-of-byte-range address makes byte.Parse throw,
                // which the catch reports as GeneralExecutionError.
                if (string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) && FieldbusService.Entity.DeviceIsConnected() || !string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) && FieldbusService.Entity.dictOnlineDevice.ContainsKey(byte.Parse(commandInfo.ParamInfo[0].Value)))
                {
                    byte deviceAddr = 0;
                    if (string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                    {
                        // With no address given, the currently connected device is used. If that
                        // address is missing from dictOnlineDevice, the indexer on the next line
                        // throws into the catch.
                        deviceAddr = FieldbusService.Entity.CurrentConnectDeviceAddr;
                    }
                    else
                        deviceAddr = byte.Parse(commandInfo.ParamInfo[0].Value);

                    FieldbusDevice device = FieldbusService.Entity.dictOnlineDevice[deviceAddr];
                    // Only a device whose status is Online or Connected gets the six-field reply;
                    // any other status answers "0".
                    if (device.deviceStatus == SOLVIZA.Module.Fieldbus.DeviceStatus.Online || device.deviceStatus == SOLVIZA.Module.Fieldbus.DeviceStatus.Connected)
                    {
                        //设备地址
                        sb.Append(deviceAddr.ToString()); sb.Append(Split);
                        //PD标识
                        sb.Append(device.strDevicePdTag); sb.Append(Split);
                        //制造商ID
                        string strValue = string.Empty;
                        // Replies have the form addr|PD_TAG|manufacturer|type|devRev|ddRev. Each
                        // field comes from a separate parameter read on the module, keyed by the
                        // FF resource block parameter name.
                        short retVal = FieldbusIpcApi.GetParamValue(SOLVIZA.Module.Fieldbus.FieldbusType.FF, deviceAddr, "RB_MANUFAC_ID", ref strValue);
                        // This stays 0 when the manufacturer read fails. The device-type lookup
                        // below then runs with manufacturer 0.
                        uint ManufacturerId = 0;
                        if (retVal == 0 && !string.IsNullOrEmpty(strValue))
                        {
                            // The module returns the ID as a decimal string. For example, "26" is
                            // shown as "(00001A)" followed by the manufacturer name.
                            ManufacturerId = uint.Parse(strValue);
                            strValue = "(" + string.Format("{0:X6}", ManufacturerId) + ")" + Manufacturer.GetManufacturerName(ManufacturerId);
                            sb.Append(strValue);
                        }
                        // When the manufacturer read fails, this field is left empty rather than
                        // "0", which differs from the later fields.
                        sb.Append(Split);
                        //设备类型ID
                        strValue = string.Empty;
                        retVal = FieldbusIpcApi.GetParamValue(SOLVIZA.Module.Fieldbus.FieldbusType.FF, deviceAddr, "RB_DEV_TYPE", ref strValue);
                        if (retVal == 0 && !string.IsNullOrEmpty(strValue))
                        {
                            // Device type names are looked up by manufacturer and type ID
                            // together. For example, "5" becomes "(0005)" followed by the type
                            // name. With no match, the raw decimal string is sent instead.
                            SOLVIZA.Module.Fieldbus.DeviceType dev = SOLVIZA.Module.Fieldbus.DeviceType.GetHDeviceTypeById(ManufacturerId, ushort.Parse(strValue));
                            if (dev != null)
                                strValue = "(" + string.Format("{0:X4}", ushort.Parse(strValue)) + ")" + dev.DeviceTypeName;

                            sb.Append(strValue);
                        }
                        else
                            sb.Append("0");
                        sb.Append(Split);

                        //设备版本
                        strValue = string.Empty;
                        retVal = FieldbusIpcApi.GetParamValue(SOLVIZA.Module.Fieldbus.FieldbusType.FF, deviceAddr, "RB_DEV_REV", ref strValue);
                        // On success the value is appended as read, even if it is empty. Only a
                        // failed read gives "0".
                        if (retVal == 0)
                        {
                            sb.Append(strValue);
                        }
                        else
                            sb.Append("0");

                        strValue = string.Empty;
                        sb.Append(Split);
                        //DD
                        retVal = FieldbusIpcApi.GetParamValue(SOLVIZA.Module.Fieldbus.FieldbusType.FF, deviceAddr, "RB_DD_REV", ref strValue);
                        if (retVal == 0)
                        {
                            sb.Append(strValue);
                        }
                        else
                            sb.Append("0");
                    }
                    else
                        sb.Append("0");
                }
                else
                    sb.Append("0");

                // A device that is absent, not online, or not connected gets the single reply "0"
                // rather than an error.
                ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 通过设备地址连接设备
        /// </summary>
        /// <param name="commandInfo">commandInfo</param>
        /// <returns>ret</returns>
        private static bool ConnectTargetFFDevice(CommandInfo commandInfo)
        {
            //检查通讯板上线
            if (!FieldbusIsOnline())
                return false;
            // Both checks must pass before anything is parsed. A module that is offline returns
            // false without queuing an error here.
            if (!FieldbusChannelTypeCheck(FunctionType.Fieldbus))
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }

            try
            {
                if (string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    return false;
                }

                // byte.Parse throws on values outside 0–255 or on non-numbers, which lands in the
                // catch with a logged stack trace.
                byte deviceAddr = byte.Parse(commandInfo.ParamInfo[0].Value);
                if (!FieldbusService.Entity.dictOnlineDevice.ContainsKey(deviceAddr))
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    // An unknown address both queues ParameterError and replies "0".
                    ScpiListener.Entity.WriteToOutBuffer("0");
                    return false;
                }

                // When a device is already connected, three cases return early: the same address
                // counts as already done ("0"). In Single link mode a different address is
                // refused. In multi-device mode, an address that already has a process name is
                // also treated as done.
                if (FieldbusService.Entity.DeviceIsConnected())
                {
                    if (deviceAddr == FieldbusService.Entity.CurrentConnectDeviceAddr)
                    {
                        ScpiListener.Entity.WriteToOutBuffer("0");
                        return true;
                    }
                    else if (FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.Single)
                    {
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                        ScpiListener.Entity.WriteToOutBuffer("LinkMode Error");
                        return false;
                    }
                    else if (FieldbusService.Entity.dictOnlineDeviceProcessName.Count > 1)
                    {
                        foreach (KeyValuePair<byte, string> kvp in FieldbusService.Entity.dictOnlineDeviceProcessName)
                        {
                            if (deviceAddr == kvp.Key)
                            {
                                ScpiListener.Entity.WriteToOutBuffer("0");
                                return true;
                            }
                        }
                    }

                }

                // The "connecting" notice is raised only for a first connection, not when adding a
                // device in multi-device mode.
                if (!FieldbusService.Entity.DeviceIsConnected())
                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Connecting_Device");

                // A return code of 0 means connected. Whatever the code is, it is sent as the
                // reply at the end.
                short Result = FieldbusIpcApi.ConnectToDevice(SOLVIZA.Module.Fieldbus.FieldbusType.FF, deviceAddr);
                if (Result == 0)
                {
                    //保存设备地址
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0 || FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.Single)
                    {
                        // The recorded current address changes only when none is set (0) or in
                        // Single mode. A second device in multi-device mode leaves the first
                        // device as the current one.
                        FieldbusService.Entity.CurrentConnectDeviceAddr = deviceAddr;
                    } 
                    //连接设备成功,获取设备菜单
                    FieldbusDevice device = new FieldbusDevice();
                    device = FieldbusService.Entity.dictOnlineDevice[deviceAddr];
                    // The device is marked Connected before its menus are read, so the status
                    // holds even when GetDeviceMenu fails.
                    device.deviceStatus = DeviceStatus.Connected;
                    // GetDeviceMenu fills the device's process and setup menus in place through
                    // the ref argument. Only on success is the device written back and the
                    // process/setup state rebuilt.
                    if (FieldbusIpcApi.GetDeviceMenu(deviceAddr, ref device))
                    {
                        FieldbusService.Entity.dictOnlineDevice[deviceAddr] = device;
                        FieldbusService.Entity.SetProcessVariableDeviceType();
                        //通道类型为FF
                        if (ChannelManager.Entity.CurrentChannels[0] as FieldbusChannel != null)
                        {
                            if (device != null)
                            {
                                //ProcessValue
                                if (device.processMenu != null && device.processMenu.subMenu.Count > 0)
                                {
                                    // The first process submenu name is recorded under this
                                    // address, which is what later queries use to accept an
                                    // explicit address. If the address is already present, Add
                                    // throws into the catch.
                                    FieldbusService.Entity.dictOnlineDeviceProcessName.Add(deviceAddr, device.processMenu.subMenu[0].strName);
                                    // Once more than one device has a process name, the later
                                    // devices reply "0" here. Their display items, process
                                    // reading, setup menu entries and "HART_ManuSearch_Info"
                                    // notice are all skipped, so only the first device drives the
                                    // display.
                                    if (FieldbusService.Entity.dictOnlineDeviceProcessName.Count > 1)
                                    {
                                        ScpiListener.Entity.WriteToOutBuffer("0");
                                        return true;
                                    }

                                    foreach (FieldbusMenu ChildMenu in device.processMenu.subMenu)
                                    {
                                        ProcessDisplayItem Item = new ProcessDisplayItem();
                                        Item.Name = ChildMenu.strName;
                                        FieldbusService.Entity.ProcessItem.Add(Item);
                                    }
                                    // The first process submenu becomes the displayed process
                                    // variable. Display items are built for every submenu so the
                                    // UI can offer the others.
                                    FieldbusService.Entity.SetProcessVariableName(device.processMenu.subMenu[0].strName);

                                    // The event is raised and process reading is started only
                                    // after ProcessItem and the variable name are filled in. The
                                    // channel starts reading only when a current address has been
                                    // recorded.
                                    FieldbusService.Entity.TriggerEvent();
                                    FieldbusService.Entity.StartToReadProcessInfo();
                                    if (FieldbusService.Entity.CurrentConnectDeviceAddr > 0)
                                    {
                                        (ChannelManager.Entity.CurrentChannels[0] as FieldbusChannel).StartToRead();
                                    }
                                }

                                //设置菜单
                                if (device.setupMenu != null && device.setupMenu.subMenu.Count > 0)
                                {
                                    foreach (FieldbusMenu ChildMenu in device.setupMenu.subMenu)
                                    {
                                        // Each setup submenu name is registered with an empty
                                        // value as a placeholder.
                                        FieldbusService.Entity.SetupMenuValue.Add(ChildMenu.strName, string.Empty);
                                    }
                                }
                            }
                        }
                    }
                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
                }
                else
                {
                    if (!FieldbusService.Entity.DeviceIsConnected())
                        FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_ConnectFail");
                }
                // The reply is the module's numeric result, with "0" for success, including for
                // the early-return paths above.
                ScpiListener.Entity.WriteToOutBuffer(Result.ToString());
                return true;
            }
            catch (Exception ex)
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                LogHelper.WriteError(typeof(SCPICommand), "SCPI Connect FF Device Failed:" + ex.Message + "\n" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 取得块的参数列表(需要传入块的名字, 如设置块-TRANSDUCER BLOCK SETUP)
        /// </summary>
        /// <param name="commandInfo">commandInfo</param>
        /// <returns>ret</returns>
        private static bool GetFFBlockParams(CommandInfo commandInfo)
        {
            //检查通讯板上线
            if (!FieldbusIsOnline())
                return false;
            if (!FieldbusChannelTypeCheck(FunctionType.Fieldbus))
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }

            try
            {
                // Parameter 0 is the setup block name and must match a setup submenu name exactly.
                // Parameter 1 is an optional device address.
                string strName = commandInfo.ParamInfo[0].Value;
                if (string.IsNullOrEmpty(strName))
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    return false;
                }
                StringBuilder sb = new StringBuilder();

                FieldbusDevice device = null;
                // With no address given, the current device is used if one is connected. An
                // explicit address is accepted only if it has a recorded process name, meaning it
                // was connected through ConnectTargetFFDevice.
                if (string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                {
                    if (FieldbusService.Entity.DeviceIsConnected())
                    {
                        device = FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr];
                    }
                }
                else
                {
                    byte deviceAddr = byte.Parse(commandInfo.ParamInfo[1].Value);
                    if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddr))
                    {
                        device = FieldbusService.Entity.dictOnlineDevice[deviceAddr];
                    }
                }
                if (device != null && device.setupMenu != null)
                {
                    // For each setup submenu whose name matches, this appends
                    // "count;child1;child2;...;". For example, a block with children A and B gives
                    // "2;A;B;". If the device is known but no block matches, the reply is an empty
                    // string.
                    foreach (FieldbusMenu menu in device.setupMenu.subMenu)
                    {
                        if (menu.strName == strName)
                        {
                            sb.Append(menu.subMenu.Count.ToString());
                            sb.Append(";");
                            foreach (FieldbusMenu Childmenu in menu.subMenu)
                            {
                                sb.Append(Childmenu.strName);
                                sb.Append(";");
                            }
                        }
                    }
                }
                else
                {
                    // "0" means no usable device or no setup menu, which is different from an
                    // empty reply for an unmatched block name.
                    sb.Append("0");
                }

                ScpiListener.Entity.WriteToOutBuffer(sb.ToString().Trim(','));
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 读FF参数值(提供参数名字符串,返回参数值)
        /// </summary>
        /// <param name="commandInfo"> Command Info </param>
        /// <returns> Result </returns>
        private static bool GetFFParamValue(CommandInfo commandInfo)
        {
            //检查通讯板上线
            if (!FieldbusIsOnline())
                return false;
            if (!FieldbusChannelTypeCheck(FunctionType.Fieldbus))
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }

            try
            {
                StringBuilder sb = new StringBuilder();
                if (FieldbusService.Entity.DeviceIsConnected())
                {
                    // Parameter 0 is the FF parameter name passed to the module as is. Parameter 1
                    // is an optional device address.
                    string ParamName = commandInfo.ParamInfo[0].Value;
                    if (string.IsNullOrEmpty(ParamName))
                    {
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                        return false;
                    }

                    string strValue = string.Empty;
                    byte deviceAddr = 0; ;
                    if (string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                    {
                        if (FieldbusService.Entity.DeviceIsConnected())
                        {
                            deviceAddr = FieldbusService.Entity.CurrentConnectDeviceAddr;
                        }
                    }
                    else
                    {
                        deviceAddr = byte.Parse(commandInfo.ParamInfo[1].Value);
                        // An explicit address must have a recorded process name. Otherwise the
                        // text "Device not connected" is sent as a normal reply, not as an error.
                        if (!FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddr))
                        {
                            sb.Append("Device not connected");
                            ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                            return true;
                        }
                    }
                    // Address 0 stands for "no current device" in this code, so it gets the same
                    // text reply.
                    if (deviceAddr == 0)
                    {
                        sb.Append("Device not connected");
                        ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                        return true;
                    }

                    // On success the reply is the value, followed by ",unit" when the module
                    // returns a non-blank unit. For example, "12.5,kPa". A failed read replies
                    // "---".
                    short Result = FieldbusIpcApi.GetParamValue(SOLVIZA.Module.Fieldbus.FieldbusType.FF, deviceAddr, ParamName, ref strValue);
                    if (Result == 0)
                    {
                        sb.Append(strValue);
                        //取得参数单位
                        string undal = string.Empty;
                        Result = FieldbusIpcApi.GetParamUnit(SOLVIZA.Module.Fieldbus.FieldbusType.FF, deviceAddr, ParamName, ref undal);
                        if (Result == 0)
                        {
                            if (!string.IsNullOrEmpty(undal.Trim()))
                            {
                                sb.Append(",");
                                sb.Append(undal);
                            }
                        }
                    }
                    else
                    {
                        sb.Append("---");
                    }
                }
                else
                    sb.Append("Device not connected");

                ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 设置FF参数值(提供参数名字符串和要设置的参数值)
        /// </summary>
        /// <param name="commandInfo"> Command Info </param>
        /// <returns> Result </returns>
        private static bool SetFFParamValue(CommandInfo commandInfo)
        {
            //检查通讯板上线
            if (!FieldbusIsOnline())
                return false;
            if (!FieldbusChannelTypeCheck(FunctionType.Fieldbus))
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }

            try
            {
                // Both the name and the value are required. The write always targets
                // CurrentConnectDeviceAddr, and the module's return code is sent as the reply.
                string ParamName = commandInfo.ParamInfo[0].Value;
                string ParamValue = commandInfo.ParamInfo[1].Value;
                if (!string.IsNullOrEmpty(ParamName) && !string.IsNullOrEmpty(ParamValue))
                {
                    ScpiListener.Entity.WriteToOutBuffer(FieldbusIpcApi.SetParamValue(SOLVIZA.Module.Fieldbus.FieldbusType.FF, FieldbusService.Entity.CurrentConnectDeviceAddr, ParamName, ParamValue).ToString());
                    return true;
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    return false;
                }
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 读FF传感器X(CorrectList)的P1,P2,P3
        /// </summary>
        /// <param name="commandInfo"> Command Info </param>
        /// <returns> Result </returns>
        private static bool AdjustFFSensor(CommandInfo commandInfo)
        {
            // This returns true and sends no reply.
            return true;
        }
        /// <summary>
        /// FF通讯板固件下载
        /// </summary>
        /// <param name="commandInfo"> Command Info </param>
        /// <returns></returns>
        private static bool FFFWDownload(CommandInfo commandInfo)
        {
            try
            {
                //检查通讯板连接
                if (!FieldbusIsOnline())
                {
                    // The client process and module IPC are set up on every download command,
                    // before the reset step.
                    return false;
                }
                //创建FieldbusClient进程
                if (FieldbusService.FieldbusClientIpcCreateProc() != 0)
                {
                    AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                    return false;
                }
                //通讯板初始化，创建IPC
                if (!FieldbusService.FieldbusCommModuleInit(FieldbusService.SerialPortNum))
                {
                    AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                    return false;
                }
                //通讯板复位(因为固件下载向通讯板发送命令时，只有在通讯板返回复位信号的情况下才确认已经连接上通讯板,否则无法下载命令)
                if (!commModuleResetFlag)
                {
                    // The first command of a session clears the async work list, flags the module
                    // as updating and resets it. The module only accepts download commands after
                    // it answers a reset.
                    FieldbusService.Entity.AsyncWorker.ClearList();
                    FieldbusService.Entity.FieldbusModuleIsUpdate = true;
                    if (FieldbusIpcApi.CommModuleReset() == 0)
                    {
                        // The update timer starts 100 ms after the reset and repeats every 2000
                        // ms. Both protocol-stack config flags are cleared, and the reset flag
                        // keeps later commands from resetting the module again.
                        fieldbusUpdateTimer.Change(100, 2000);
                        commModuleResetFlag = true;
                        FieldbusService.FFProtocolStackConfigFlag = false;
                        FieldbusService.PAProtocolStackConfigFlag = false;
                        System.Threading.Thread.Sleep(200);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                        return false;
                    }
                }

                // TimeOutCount is shared static state and is cleared on every download command.
                TimeOutCount = 0;
                short Result = 0;
                // The parameters are command type, serial number, declared buffer length and
                // Base64 data. A parse failure lands in the catch. The data is decoded only when
                // the declared length is positive and data is present.
                int commandtype = int.Parse(commandInfo.ParamInfo[0].Value);
                ushort serialnumber = ushort.Parse(commandInfo.ParamInfo[1].Value);
                ushort buflength = ushort.Parse(commandInfo.ParamInfo[2].Value);
                string strBuf = commandInfo.ParamInfo[3].Value;
                byte[] buf = null;
                if (buflength > 0 && !string.IsNullOrEmpty(strBuf))
                {
                    buf = Convert.FromBase64String(strBuf);
                }

                // Type 1 (init) requires a declared length of exactly 0x90 (144). At most the
                // first 144 decoded bytes are sent.
                if (commandtype == 1)
                {
                    if (buf == null || buflength != 0x90)
                    {
                        AddMessageToErrorQueue(ExecutionError.IllegalParameterValueError, commandInfo);
                        return false;
                    }
                    Result = FieldbusIpcApi.CommModuleFirmwareInitDownload(SOLVIZA.Module.Fieldbus.FieldbusType.FF, buf.Take(0x90).ToArray());
                }
                else if (commandtype == 2)
                {
                    // Type 2 (data block) allows a declared length of up to 0x88 (136). That
                    // declared length, not the decoded size, is what gets passed with the serial
                    // number.
                    if (buf == null || buflength > 0x88)
                    {
                        AddMessageToErrorQueue(ExecutionError.IllegalParameterValueError, commandInfo);
                        return false;
                    }
                    Result = FieldbusIpcApi.CommModuleFirmwareDownload((uint)serialnumber, buf, buflength);
                }
                else if (commandtype == 3)
                {
                    // Type 3 (terminate) needs a non-zero serial number. Any other command type
                    // leaves Result at 0 and replies "0".
                    if (serialnumber == 0)
                    {
                        AddMessageToErrorQueue(ExecutionError.IllegalParameterValueError, commandInfo);
                        return false;
                    }
                    Result = FieldbusIpcApi.CommModuleFirmwareTermDownload((uint)serialnumber);
                    //读取软件版本
                    if (Result == 0)
                    {
                        // After a successful termination the module is reset again and given 200
                        // ms to restart. Then its new software version is read back into whichever
                        // external bus (A first, then B) is online.
                        FieldbusIpcApi.CommModuleReset();
                        commModuleResetFlag = false;
                        System.Threading.Thread.Sleep(200);
                        string FieldBus_Software_Version = null;
                        string FieldBus_Software_DevRev = null;

                        short retVal = FieldbusIpcApi.GetFieldbusVersionInfo(ref FieldBus_Software_Version, ref FieldBus_Software_DevRev);
                        if (retVal == 0 && FieldBus_Software_Version != null)
                        {
                            if (ExternalModules.Entity.ExtBusA.IsOnline)
                            {
                                ExternalModules.Entity.ExtBusA.ChannelDic[SOLVIZA.Module.Base.FunctionType.Fieldbus].SWVersion = new iVersion(FieldBus_Software_Version);

                                if (ExternalModules.Entity.ExtBusA.ChannelDic[SOLVIZA.Module.Base.FunctionType.Fieldbus].SWVersion.Text != FieldBus_Software_Version)
                                    ExternalModules.Entity.ExtBusA.ChannelDic[SOLVIZA.Module.Base.FunctionType.Fieldbus].SWVersion.Text = FieldBus_Software_Version;
                            }
                            else if (ExternalModules.Entity.ExtBusB.IsOnline)
                            {
                                ExternalModules.Entity.ExtBusB.ChannelDic[SOLVIZA.Module.Base.FunctionType.Fieldbus].SWVersion = new iVersion(FieldBus_Software_Version);

                                if (ExternalModules.Entity.ExtBusB.ChannelDic[SOLVIZA.Module.Base.FunctionType.Fieldbus].SWVersion.Text != FieldBus_Software_Version)
                                    ExternalModules.Entity.ExtBusB.ChannelDic[SOLVIZA.Module.Base.FunctionType.Fieldbus].SWVersion.Text = FieldBus_Software_Version;
                            }

                        }


                    }
                    // The session ends after any type-3 command, successful or not: the reset flag
                    // and update flag are cleared, and the timer is stopped by passing
                    // Timeout.Infinite as its due time.
                    commModuleResetFlag = false;
                    FieldbusService.Entity.FieldbusModuleIsUpdate = false;
                    fieldbusUpdateTimer.Change(System.Threading.Timeout.Infinite, 2000);
                }
                ScpiListener.Entity.WriteToOutBuffer(Result.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);
                return false;
            }
        }
        #endregion
    }
}
