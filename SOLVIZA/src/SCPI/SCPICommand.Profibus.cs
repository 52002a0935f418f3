/*
 * Handles SCPI commands for fieldbus devices: connecting to and disconnecting from a device by bus
 * address, listing and selecting process variables, reading a process value, and listing the
 * parameters of a setup block. Every handler first checks FieldbusIsOnline and the function type
 * of the fieldbus channel. It then reads its arguments from ParamInfo and works on the shared
 * state held in FieldbusService.Entity: dictOnlineDevice, dictOnlineDeviceProcessName,
 * CurrentConnectDeviceAddr and ProcessItem. Each reply goes to the SCPI out buffer as text. The
 * connect handler is what fills the process-name map, ProcessItem and the device menus, so the
 * query and set handlers can only find devices after a successful connect. Exceptions, including
 * failed address parsing, are caught and queued as ExecutionError.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Base;
using System;
using System.Collections.Generic;
using XmasCE.IO.Log;
using XmasCE.Protocols.SCPI;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        #region Connect
        /// <summary>
        /// Connects to the device whose bus address is in parameter 0. The reply is "0" when the
        /// device is already connected or already recorded. Otherwise the reply is the IPC connect
        /// code, and the method returns true whether that code is zero or not.
        /// </summary>
        private static bool ConnectTargetPADevice(CommandInfo commandInfo)
        {
            // Returns false without queuing an error here.
            if (!FieldbusIsOnline())
            {
                return false;
            }
            if (!FieldbusChannelTypeCheck(FunctionType.PARAMETER))
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                return false;
            }

            try
            {
                // An empty address is queued as a ParameterError. A non-numeric address, or one
                // above 255 such as "300", makes byte.Parse throw, and the catch below turns that
                // into an ExecutionError instead.
                if (string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    return false;
                }
                byte deviceAddress = byte.Parse(commandInfo.ParamInfo[0].Value);
                // Only addresses already present in dictOnlineDevice can be connected. An unknown
                // address queues a ParameterError but still writes "0" to the out buffer.
                if (!FieldbusService.Entity.dictOnlineDevice.ContainsKey(deviceAddress))
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    ScpiListener.Entity.WriteToOutBuffer("0");
                    return false;
                }
                // While a device is connected there are three cases. The same address is accepted
                // without reconnecting. In Single link mode a different address is refused with
                // "LinkMode Error". In other modes, an address already in the process-name map is
                // accepted as connected.
                if (FieldbusService.Entity.DeviceIsConnected())
                {
                    //when the target selection mode is Single,The terminal direct read to the target equipment data, in order to avoid here need to judge,if for the same, no need to reconnect the device
                    if (deviceAddress == FieldbusService.Entity.CurrentConnectDeviceAddr)
                    {
                        ScpiListener.Entity.WriteToOutBuffer("0");
                        return true;
                    }
                    if (FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.Single)
                    {
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                        ScpiListener.Entity.WriteToOutBuffer("LinkMode Error");
                        return false;
                    }
                    // The map is only searched when it has two or more entries. With exactly one
                    // entry, a different address falls through to a fresh connect.
                    if (FieldbusService.Entity.dictOnlineDeviceProcessName.Count > 1)//多设备
                    {
                        foreach (var item in FieldbusService.Entity.dictOnlineDeviceProcessName)
                        {
                            if (deviceAddress == item.Key)
                            {
                                ScpiListener.Entity.WriteToOutBuffer("0");
                                return true;
                            }
                        }
                    }
                }
                // The "connecting" status is raised only for a first connection. It is not raised
                // when a device is already linked.
                if (!FieldbusService.Entity.DeviceIsConnected())
                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Connecting_Device");

                // Connects through IPC using the FOUNDATIONFIELDBUS_H1 type. A return of 0 means
                // success.
                short error = FieldbusIpcApi.ConnectToDevice(FieldbusType.FOUNDATIONFIELDBUS_H1, deviceAddress);
                if (error == 0)
                {
                    // The current address is replaced only when none is set (0) or in Single mode.
                    // In other modes the first device stays current. For example, connecting 5 and
                    // then 7 leaves CurrentConnectDeviceAddr at 5, and 7 is only added to the
                    // maps.
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0 ||
                       FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.Single)
                    {
                        FieldbusService.Entity.CurrentConnectDeviceAddr = deviceAddress;
                    }

                    FieldbusDevice fieldbusDevice = new FieldbusDevice();
                    fieldbusDevice = FieldbusService.Entity.dictOnlineDevice[deviceAddress];
                    // Status Detect is what GetProcessParams later requires before it reports the
                    // process list of an explicitly addressed device.
                    fieldbusDevice.deviceStatus = DeviceStatus.Detect;
                    // GetDeviceMenu fills the menus through the ref argument. The record is
                    // written back and the process setup runs only when it returns true. When it
                    // fails, the reply is still the connect code 0.
                    if (FieldbusIpcApi.GetDeviceMenu(deviceAddress, ref fieldbusDevice))
                    {
                        FieldbusService.Entity.dictOnlineDevice[deviceAddress] = fieldbusDevice;
                        FieldbusService.Entity.SetProcessVariableDeviceType();
                        // The process setup below runs only when channel 0 is a FieldbusChannel.
                        if (ChannelManager.Entity.CurrentChannels[0] as FieldbusChannel != null)
                        {
                            if (fieldbusDevice != null)
                            {
                                if (fieldbusDevice.processMenu != null && fieldbusDevice.processMenu.subMenu.Count > 0)
                                {
                                    // The first process submenu becomes this device's selected
                                    // process name. Add throws if the address is already a key,
                                    // and that ends in the catch as an ExecutionError.
                                    FieldbusService.Entity.dictOnlineDeviceProcessName.Add(deviceAddress, fieldbusDevice.processMenu.subMenu[0].strName);
                                    // Once two or more devices are recorded, the method returns
                                    // here. Later devices therefore never fill ProcessItem, never
                                    // start reading, never fill SetupMenuValue and never raise the
                                    // HART_ManuSearch_Info notification.
                                    if (FieldbusService.Entity.dictOnlineDeviceProcessName.Count > 1)//多设备
                                    {
                                        ScpiListener.Entity.WriteToOutBuffer("0");
                                        return true;
                                    }
                                    // ProcessItem holds the process names of the first connected
                                    // device only. The value and name handlers match names against
                                    // it when no address is given.
                                    foreach (FieldbusMenu menu in fieldbusDevice.processMenu.subMenu)
                                    {
                                        ProcessDisplayItem item = new ProcessDisplayItem();
                                        item.Name = menu.strName;
                                        FieldbusService.Entity.ProcessItem.Add(item);
                                    }
                                    // Makes the first submenu the active process variable,
                                    // notifies listeners and starts the process read. The channel
                                    // read starts only when a current address has been set.
                                    FieldbusService.Entity.SetProcessVariableName(fieldbusDevice.processMenu.subMenu[0].strName);
                                    FieldbusService.Entity.TriggerEvent();
                                    FieldbusService.Entity.StartToReadProcessInfo();
                                    if (FieldbusService.Entity.CurrentConnectDeviceAddr > 0)
                                    {
                                        ((FieldbusChannel)ChannelManager.Entity.CurrentChannels[0]).StartToRead();
                                    }
                                }
                                // Records each setup menu name as a key with an empty value. This
                                // is also reached when the device has no process submenus.
                                // Duplicate names make Add throw, which ends in the catch.
                                if (fieldbusDevice.setupMenu != null && fieldbusDevice.setupMenu.subMenu.Count > 0)
                                {
                                    foreach (FieldbusMenu menu in fieldbusDevice.setupMenu.subMenu)
                                    {
                                        FieldbusService.Entity.SetupMenuValue.Add(menu.strName, string.Empty);
                                    }
                                }
                            }
                        }
                    }
                    // Raised after every successful IPC connect, whether or not the menus were
                    // read.
                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
                }
                else
                {
                    // The connect-failure status is shown only when no other device is still
                    // connected.
                    if (!FieldbusService.Entity.DeviceIsConnected())
                        FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_ConnectFail");
                }
                // The IPC code is sent as decimal text, for example "0", and the method reports
                // success even for a nonzero code.
                ScpiListener.Entity.WriteToOutBuffer(error.ToString());
                return true;
            }
            catch (Exception ex)
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                // Unlike most handlers here, the exception message and stack trace are logged as
                // well as queued.
                LogHelper.WriteError(typeof(SCPICommand), "SCPI Connect PA Device Failed:" + ex.Message + "\n" + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Disconnects by address in parameter 0. 255 clears all devices. The current address
        /// clears the connected device. Any other known address is removed from both maps and
        /// cleared through IPC. An unknown address changes nothing but still replies "0". With no
        /// address, Single mode clears everything, while other modes reply "-1" and return false.
        /// </summary>
        private static bool DisconnectFieldbusDevice(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
            {
                return false;
            }

            try
            {
                // Stays 0 on every path that reaches the shared reply at the end.
                short error = 0;
                if (!string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                {
                    byte deviceAddress = byte.Parse(commandInfo.ParamInfo[0].Value);
                    // 255 is the largest byte value, and it is reserved as the all-devices
                    // address.
                    if (deviceAddress == 255)//Disconnect all devices
                    {
                        FieldbusService.Entity.ClearAllDevices();
                        FieldbusService.Entity.TriggerEvent();
                    }
                    else
                    {
                        if (deviceAddress == FieldbusService.Entity.CurrentConnectDeviceAddr)
                        {
                            FieldbusService.Entity.ClearConnectedDevices();
                            FieldbusService.Entity.TriggerEvent();
                        }
                        else if (FieldbusService.Entity.dictOnlineDevice.ContainsKey(deviceAddress))
                        {
                            // A non-current device is dropped from both maps and from the IPC
                            // side. No TriggerEvent is raised on this path.
                            FieldbusService.Entity.dictOnlineDevice.Remove(deviceAddress);
                            if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddress))
                            {
                                FieldbusService.Entity.dictOnlineDeviceProcessName.Remove(deviceAddress);
                            }
                            FieldbusIpcApi.ClearDevice(deviceAddress);
                        }
                    }
                }
                else if (FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.Single)
                {
                    // With no address in Single mode, nothing happens unless a device is
                    // connected. Either way the reply is "0".
                    if (FieldbusService.Entity.DeviceIsConnected())
                    {
                        FieldbusService.Entity.ClearConnectedDevices();
                        FieldbusService.Entity.dictOnlineDevice.Clear();
                        FieldbusService.Entity.dictOnlineDeviceProcessName.Clear();
                        FieldbusService.Entity.TriggerEvent();
                    }
                }
                else
                {
                    // Without an address, modes other than Single cannot tell which device to
                    // drop, so the command fails with ProgramError and "-1".
                    error = -1;
                    AddMessageToErrorQueue(ExecutionError.ProgramError, commandInfo);
                    ScpiListener.Entity.WriteToOutBuffer(error.ToString());
                    return false;
                }
                // Raised on every successful path, including an unknown address that changed
                // nothing.
                FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
                ScpiListener.Entity.WriteToOutBuffer(error.ToString());
                return true;
            }
            catch (Exception)
            {
                // Covers parse failures of the address. No reply is written on this path.
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                return false;
            }
        }
        #endregion

        #region Process
        /// <summary>
        /// Replies with the count of process submenus followed by their names, separated by
        /// semicolons. For example, menus PV and SV give "2;PV;SV". The reply is "0" when no device
        /// or no process menu is found. The H1 bus needs a PARAMETER channel, and every other bus
        /// type needs RB_BLOCK.
        /// </summary>
        private static bool GetProcessParams(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
            {
                return false;
            }
            if (FieldbusService.fieldbusType == FieldbusType.FOUNDATIONFIELDBUS_H1)
            {
                if (!FieldbusChannelTypeCheck(FunctionType.PARAMETER))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }
            else
            {
                if (!FieldbusChannelTypeCheck(FunctionType.RB_BLOCK))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }

            try
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                FieldbusDevice entity = null;
                if (!string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                {
                    byte deviceAddress = byte.Parse(commandInfo.ParamInfo[0].Value);
                    // An explicitly addressed device counts only once its status is Detect, which
                    // the connect handler sets.
                    if (FieldbusService.Entity.dictOnlineDevice.ContainsKey(deviceAddress) &&
                        FieldbusService.Entity.dictOnlineDevice[deviceAddress].deviceStatus == DeviceStatus.Detect)
                    {
                        entity = FieldbusService.Entity.dictOnlineDevice[deviceAddress];
                    }
                }
                else
                {
                    // Without an address the current device is used. If that address is missing
                    // from dictOnlineDevice, the indexer throws and the catch queues an
                    // ExecutionError.
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr != 0)
                    {
                        entity = FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr];
                    }
                }
                if (entity != null && entity.processMenu != null)
                {

                    builder.Append(entity.processMenu.subMenu.Count);
                    builder.Append(";");
                    foreach (FieldbusMenu menu in entity.processMenu.subMenu)
                    {
                        builder.Append(string.Format("{0};", menu.strName));
                    }
                }
                else
                {
                    builder.Append("0");
                }
                // Trimming removes the trailing semicolon left by the last name.
                ScpiListener.Entity.WriteToOutBuffer(builder.ToString().Trim(new char[] { ';' }));
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                return false;
            }
        }
        /// <summary>
        /// With an address, replies with that device's selected process name from the process-name
        /// map. Without one, replies with the active process variable of the connected device. In
        /// either case the reply is "0" when nothing is found.
        /// </summary>
        private static bool GetFieldbusOnlineDeviceProcessName(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
            {
                return false;
            }
            if (FieldbusService.fieldbusType == FieldbusType.FOUNDATIONFIELDBUS_H1)
            {
                if (!FieldbusChannelTypeCheck(FunctionType.PARAMETER))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }
            else
            {
                if (!FieldbusChannelTypeCheck(FunctionType.RB_BLOCK))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }
            try
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                {
                    byte deviceAddress = byte.Parse(commandInfo.ParamInfo[0].Value);
                    if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddress))
                    {
                        builder.Append(FieldbusService.Entity.dictOnlineDeviceProcessName[deviceAddress]);
                    }
                    else builder.Append("0");
                }
                else if (FieldbusService.Entity.DeviceIsConnected())
                {
                    builder.Append(FieldbusService.Entity.GetProcessVariable().Name);
                }
                else builder.Append("0");
                ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                return false;
            }
        }
        /// <summary>
        /// Replies with "value,unit" for a process variable. Parameter 0 is its name or label, and
        /// parameter 1 is an optional device address. The reply is "---" when the device read
        /// fails, "------" when the name matches nothing, and "Device not connected" when there is
        /// no device.
        /// </summary>
        private static bool GetFieldbusOnlineDeviceProcessValue(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
            {
                return false;
            }
            if (FieldbusService.fieldbusType == FieldbusType.FOUNDATIONFIELDBUS_H1)
            {
                if (!FieldbusChannelTypeCheck(FunctionType.PARAMETER))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }
            else
            {
                if (!FieldbusChannelTypeCheck(FunctionType.RB_BLOCK))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }

            try
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // Proceeds when a device is connected or when any device has a recorded process
                // name.
                if (FieldbusService.Entity.DeviceIsConnected() || FieldbusService.Entity.dictOnlineDeviceProcessName.Count > 0)
                {
                    string name = commandInfo.ParamInfo[0].Value;
                    // With no name, the cached active process variable of the connected device is
                    // returned.
                    if (string.IsNullOrEmpty(name))// not have name value
                    {
                        if (FieldbusService.Entity.DeviceIsConnected())
                        {
                            builder.Append(FieldbusService.Entity.GetProcessVariable().Value);
                            builder.Append(",");
                            builder.Append(FieldbusService.Entity.GetProcessVariable().Unit);
                        }
                        else
                        {
                            builder.Append("Device not connected");
                        }
                        ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                        return true;
                    }

                    bool havaName = false;
                    byte deviceAddress = 0;
                    // With a name but no address, only the connected device is searched. The name
                    // may be the raw item name or its trimmed label, and it is replaced by the raw
                    // name because the IPC read below needs that form.
                    if (string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))//name have value ,device default
                    {
                        if (FieldbusService.Entity.DeviceIsConnected()) //only single
                        {
                            deviceAddress = FieldbusService.Entity.CurrentConnectDeviceAddr;
                            foreach (ProcessDisplayItem item in FieldbusService.Entity.ProcessItem)
                            {
                                if (item.Name == name || FieldbusService.GetLabel(item.Name).Trim() == name.Trim())
                                {
                                    havaName = true;
                                    name = item.Name;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            builder.Append("Device not connected");
                            ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                            return true;
                        }
                    }
                    else
                    {
                        // With an address, the device must be in the process-name map. If it is
                        // not, havaName stays false and the reply is "------".
                        deviceAddress = byte.Parse(commandInfo.ParamInfo[1].Value); //name and device defind
                        if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddress))//find device
                        {
                            // A name of "0" means the device's currently selected process name.
                            if (name.Equals("0"))//only one device 
                            {
                                name = FieldbusService.Entity.dictOnlineDeviceProcessName[deviceAddress];
                                havaName = true;
                            }
                            else
                            {
                                // First tries an exact match on the raw submenu name.
                                FieldbusDevice fieldbusDevice = FieldbusService.Entity.dictOnlineDevice[deviceAddress];
                                foreach (var item in fieldbusDevice.processMenu.subMenu)
                                {
                                    if (item.strName == name)
                                    {
                                        havaName = true;
                                        break;
                                    }
                                }
                            }
                            // Falls back to comparing trimmed labels. On a match, the raw submenu
                            // name is kept for the read.
                            if (!havaName)
                            {
                                string temp = name.Trim();
                                FieldbusDevice fieldbusDevice = FieldbusService.Entity.dictOnlineDevice[deviceAddress];
                                foreach (var item in fieldbusDevice.processMenu.subMenu)
                                {
                                    if (FieldbusService.GetLabel(item.strName).Trim() == temp)
                                    {
                                        havaName = true;
                                        name = item.strName;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (havaName)
                    {
                        // When the request is for the current device's active variable, the cached
                        // value is returned without an IPC read.
                        if (deviceAddress == FieldbusService.Entity.CurrentConnectDeviceAddr &&
                            name == FieldbusService.Entity.GetProcessVariable().Name)
                        {
                            builder.Append(FieldbusService.Entity.GetProcessVariable().Value);
                            builder.Append(",");
                            builder.Append(FieldbusService.Entity.GetProcessVariable().Unit);
                            ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                            return true;
                        }
                        else
                        {
                            // The background worker is paused for the direct reads. The finally
                            // block restarts it even when parsing below throws.
                            FieldbusService.Entity.AsyncWorker.PauseThread();
                            try
                            {
                            string value = string.Empty;
                            // A read counts as successful only when it returns 0 and a non-empty
                            // value.
                            short result = FieldbusIpcApi.GetParamValue(FieldbusService.fieldbusType, deviceAddress, name, ref value);
                            if (result == 0 && !string.IsNullOrEmpty(value))
                            {
                                string strUnit = string.Empty;
                                // The unit call's return code is not checked. An empty unit string
                                // just leaves the unit out of the reply.
                                result = FieldbusIpcApi.GetParamUnit(FieldbusService.fieldbusType, deviceAddress, name, ref strUnit);
                                List<string> values = new List<string>();
                                List<string> unit = new List<string>();
                                // The value is a comma-separated list. H1 uses its first field,
                                // and every other bus type uses its second. A non-H1 value with
                                // only one field makes values[1] throw, which ends in the catch.
                                values = new List<string>(value.Split(','));
                                if (!string.IsNullOrEmpty(strUnit.Trim()))
                                {
                                    unit = new List<string>(strUnit.Split(','));
                                }
                                byte decimals = FieldbusService.Entity.Decimals;
                                string showValue = string.Empty;
                                if (FieldbusService.fieldbusType == FieldbusType.FOUNDATIONFIELDBUS_H1)
                                {
                                    // Decimal.Round uses round-half-to-even. With Decimals 2,
                                    // "12.3456" becomes "12.35" and "2.345" becomes "2.34". A unit
                                    // "%" then gives "12.35,%".
                                    showValue = Decimal.Round(Decimal.Parse(values[0]), decimals).ToString();
                                    builder.Append(showValue);
                                    if (!string.IsNullOrEmpty(strUnit.Trim()))
                                    {
                                        builder.Append(",");
                                        builder.Append(unit[0].Trim());
                                    }
                                }
                                else
                                {
                                    // For example, a value "3,12.3456" with unit "mA,bar" and
                                    // Decimals 2 gives "12.35,bar". The unit is added only when
                                    // the unit list has a second field.
                                    showValue = Decimal.Round(Decimal.Parse(values[1]), decimals).ToString();
                                    builder.Append(showValue);
                                    if (unit.Count > 1)
                                    {
                                        builder.Append(",");
                                        builder.Append(unit[1].Trim());
                                    }
                                }
                            }
                            else
                            {
                                builder.Append("---");

                                string errString = string.Empty;
                                bool isError = false;
                                // Specific result codes, chosen per bus type, mark the device for
                                // removal. No other code removes it.
                                if (FieldbusService.fieldbusType == FieldbusType.HART &&
                                    result == 260)
                                {
                                    isError = true;
                                }
                                else if (FieldbusService.fieldbusType == FieldbusType.FOUNDATIONFIELDBUS_H1 &&
                                        (result == 17 ||
                                         result == 27))
                                {
                                    isError = true;
                                }
                                // A flagged device is removed from both maps and cleared through
                                // IPC, unless it is the current device, which this path never
                                // removes. The reply stays "---".
                                if (isError && FieldbusService.Entity.dictOnlineDevice.ContainsKey(deviceAddress)
                                    && deviceAddress != FieldbusService.Entity.CurrentConnectDeviceAddr)
                                {
                                    FieldbusService.Entity.dictOnlineDevice.Remove(deviceAddress);
                                    if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddress))
                                    {
                                        FieldbusService.Entity.dictOnlineDeviceProcessName.Remove(deviceAddress);
                                    }
                                    FieldbusIpcApi.ClearDevice(deviceAddress);
                                }
                            }
                            }
                            finally
                            {
                                FieldbusService.Entity.AsyncWorker.RestartThread();
                            }
                        }
                    }
                    else
                    {
                        // Six dashes mean the name was not found. This differs from the three
                        // dashes of a failed read.
                        ScpiListener.Entity.WriteToOutBuffer("------");
                        return true;
                    }
                }
                else builder.Append("Device not connected");
                ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                return false;
            }
        }
        /// <summary>
        /// Selects which process variable is shown. Parameter 0 is the name or label, and parameter
        /// 1 is an optional address. It requires a connected device and replies "0" on success,
        /// "-1" when nothing matches, "Device not connected" when there is no device, and "-2" plus
        /// an ExecutionError on exceptions.
        /// </summary>
        private static bool SetFieldbusOnlineDeviceProcessName(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
            {
                return false;
            }
            if (FieldbusService.fieldbusType == FieldbusType.FOUNDATIONFIELDBUS_H1)
            {
                if (!FieldbusChannelTypeCheck(FunctionType.PARAMETER))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }
            else
            {
                if (!FieldbusChannelTypeCheck(FunctionType.RB_BLOCK))
                {
                    AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                    return false;
                }
            }

            try
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                string name = commandInfo.ParamInfo[0].Value;
                if (FieldbusService.Entity.DeviceIsConnected())
                {
                    // Only a non-empty name with no address takes this branch. An empty name with
                    // no address reaches byte.Parse of an empty string in the else branch, which
                    // throws and gives "-2".
                    if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                    {
                        foreach (ProcessDisplayItem item in FieldbusService.Entity.ProcessItem)
                        {
                            if (item.Name == name || FieldbusService.GetLabel(item.Name).Trim() == name.Trim())
                            {
                                name = item.Name;
                                // The new selection becomes the active process variable. Its unit
                                // is refreshed and listeners are notified before the reply.
                                FieldbusService.Entity.SetProcessVariableName(name);
                                FieldbusService.Entity.UpdateProcessVariableUnit();
                                FieldbusService.Entity.TriggerEvent();
                                builder.Append("0");
                                ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                                return true;
                            }
                        }
                    }
                    else
                    {
                        byte deviceAddress = byte.Parse(commandInfo.ParamInfo[1].Value);
                        // The address must be in the process-name map. Otherwise the method falls
                        // through to "-1".
                        if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddress))
                        {
                            FieldbusDevice device = FieldbusService.Entity.dictOnlineDevice[deviceAddress];
                            foreach (FieldbusMenu menu in device.processMenu.subMenu)
                            {
                                if (menu.strName == name || FieldbusService.GetLabel(menu.strName).Trim() == name.Trim())
                                {
                                    name = menu.strName;
                                    // The raw name is stored as that device's selection. The
                                    // active display variable changes only when this device is the
                                    // current one.
                                    FieldbusService.Entity.dictOnlineDeviceProcessName[deviceAddress] = name;
                                    if (deviceAddress == FieldbusService.Entity.CurrentConnectDeviceAddr)
                                    {
                                        FieldbusService.Entity.SetProcessVariableName(name);
                                        FieldbusService.Entity.UpdateProcessVariableUnit();
                                        FieldbusService.Entity.TriggerEvent();
                                    }
                                    builder.Append("0");
                                    ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                                    return true;
                                }
                            }
                        }
                    }
                    // Reached when no item or submenu matched the name.
                    builder.Append("-1");
                }
                else builder.Append("Device not connected");
                ScpiListener.Entity.WriteToOutBuffer(builder.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-2");
                return false;
            }
        }
        #endregion

        #region Setup
        /// <summary>
        /// Lists the parameters of one setup block as the count followed by the names, separated by
        /// semicolons. Parameter 0 is the block name and parameter 1 is an optional address. For
        /// example, a block with children A and B gives "2;A;B". Only a PARAMETER channel is
        /// accepted, whatever the bus type.
        /// </summary>
        private static bool GetPABlockParams(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
            {
                return false;
            }
            if (!FieldbusChannelTypeCheck(FunctionType.PARAMETER))
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                return false;
            }

            try
            {
                string blockName = commandInfo.ParamInfo[0].Value;
                // A missing block name is a ParameterError and produces no reply.
                if (string.IsNullOrEmpty(blockName))
                {
                    AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                    return false;
                }
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                FieldbusDevice entity = null;
                // With no address the current device is used, but only while one is connected.
                if (string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                {
                    if (FieldbusService.Entity.DeviceIsConnected())
                    {
                        entity = FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr];
                    }
                }
                else
                {
                    byte deviceAddress = byte.Parse(commandInfo.ParamInfo[1].Value);
                    // An addressed device must have a recorded process name, not just be present
                    // in dictOnlineDevice.
                    if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(deviceAddress))
                    {
                        entity = FieldbusService.Entity.dictOnlineDevice[deviceAddress];
                    }
                }
                // Both the process and the setup menus must exist. Otherwise the reply is "0".
                if (entity != null && entity.processMenu != null && entity.setupMenu != null)
                {
                    foreach (FieldbusMenu menu in entity.setupMenu.subMenu)
                    {
                        // The block name must match exactly. If no block matches, the builder
                        // stays empty and the reply is an empty string. If several blocks share
                        // the name, each one's list is appended in turn.
                        if (menu.strName == blockName)
                        {
                            builder.Append(menu.subMenu.Count.ToString());
                            builder.Append(";");
                            foreach (FieldbusMenu subMenu in menu.subMenu)
                            {
                                builder.Append(subMenu.strName); builder.Append(";");
                            }
                        }
                    }
                }
                else
                {
                    builder.Append("0");
                }
                // Trimming drops the semicolon left after the last name.
                ScpiListener.Entity.WriteToOutBuffer(builder.ToString().Trim(new char[] { ';' }));
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.ExecutionError, commandInfo);
                return false;
            }
        }
        #endregion
    }
}
