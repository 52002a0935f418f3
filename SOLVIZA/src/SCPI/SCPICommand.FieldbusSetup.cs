/*
 * Handles SCPI remote commands for a fieldbus interface: reading and writing PA device parameters,
 * a stepwise firmware download to the communication module, version and link-mode queries,
 * renaming and searching FF devices, and listing the devices found. Handlers send their reply text
 * through ScpiListener.Entity.WriteToOutBuffer and return true on success; on failure they usually
 * queue an ExecutionError through AddMessageToErrorQueue and return false, and some also write a
 * negative code. Device state lives in FieldbusService.Entity: SearchFFDevice fills
 * dictOnlineDevice, QueryFFDevices lists it, and SetFFDeviceAddr and SetFieldbusLinkMode prune it.
 * The firmware download shares commModuleResetFlag, TimeOutCount and fieldbusUpdateTimer with
 * TimerHandle, which clears that session state once its counter passes 5.
 */
using XmasCE.Protocols.SCPI;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using XmasCE.Application.Core;


namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        #region Public Methods

        /// <summary>
        /// Reads one PA device parameter named by the first argument and replies with its value,
        /// appending ",unit" when a non-blank unit is available, so value "12.5" with unit "bar"
        /// gives "12.5,bar"; a failed read replies "---". An unreachable or unknown device gets the
        /// reply "Device not connected" and the method still returns true, so only argument and
        /// execution errors reach the error queue.
        /// </summary>
        static bool GetPAParamValue(CommandInfo commandInfo) {
            if (!FieldbusIsOnline())
                return false;

            // The PA parameter commands need the fieldbus channel to be of the pressure interface
            // type; any other channel type is an execution error.
            if (!FieldbusChannelTypeCheck(FunctionType.HCFBIFACEPRESSURENUM))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }

            try
            {
                StringBuilder resultString = new StringBuilder();
                if (FieldbusService.Entity.DeviceIsConnected())
                {
                    string paramName = commandInfo.ParamInfo[0].Value;
                    if (string.IsNullOrEmpty(paramName))
                    {
                        AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                        return false;
                    }

                    String paramValue = string.Empty;
                    Byte addr = 0;
                    // An empty address argument means the currently connected device; an explicit
                    // address must be a key of dictOnlineDeviceProcessName.
                    if (string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                    {
                        if (FieldbusService.Entity.DeviceIsConnected())
                        {
                            addr = FieldbusService.Entity.CurrentConnectDeviceAddr;
                        }
                    }
                    else
                    {
                        // A non-numeric address, or one above 255, makes Byte.Parse throw into the
                        // catch below, which reports an execution error.
                        addr = Byte.Parse(commandInfo.ParamInfo[1].Value);
                        if (!FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(addr))
                        {
                            resultString.Append("Device not connected");
                            ScpiListener.Entity.WriteToOutBuffer(resultString.ToString());
                            return true;
                        }
                    }
                    // Address 0 counts as no device, which covers the case where no current device
                    // address was taken.
                    if (addr == 0)
                    {
                        resultString.Append("Device not connected");
                        ScpiListener.Entity.WriteToOutBuffer(resultString.ToString());
                        return true;
                    }
                    // A return code of 0 from the IPC call means success; the unit is only read
                    // after the value has been read successfully.
                    Int16 result = FieldbusIpcApi.GetParamValue(FieldbusType.HCFBUSTYPE_PA, addr, paramName, ref paramValue);
                    if (result == 0)
                    {
                        paramValue = FieldbusService.StringTrimNul(paramValue);
                        resultString.Append(paramValue);
                        string paramUnit = string.Empty;
                        result = FieldbusIpcApi.GetParamUnit(FieldbusType.HCFBUSTYPE_PA, addr, paramName, ref paramUnit);
                        if (result == 0 && !string.IsNullOrEmpty(paramUnit.Trim()))
                        {
                            resultString.Append(",");
                            resultString.Append(paramUnit);
                        }
                    }
                    else
                    {
                        resultString.Append("---");
                    }
                }
                else
                    resultString.Append("Device not connected");

                ScpiListener.Entity.WriteToOutBuffer(resultString.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Writes a parameter on the currently connected PA device and replies with the numeric
        /// code returned by SetParamValue, so a rejected write still returns true and the caller
        /// must check the code. The name and the value must both be non-empty; this command takes
        /// no address argument.
        /// </summary>
        static bool SetPAParamValue(CommandInfo commandInfo) {
            if (!FieldbusIsOnline())
                return false;

            if (!FieldbusChannelTypeCheck(FunctionType.HCFBIFACEPRESSURENUM))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }

            try
            {
                string paramName = commandInfo.ParamInfo[0].Value;
                string paramValue = commandInfo.ParamInfo[1].Value;

                if (!string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(paramValue))
                {
                    ScpiListener.Entity.WriteToOutBuffer((FieldbusIpcApi.SetParamValue(FieldbusType.HCFBUSTYPE_PA, FieldbusService.Entity.CurrentConnectDeviceAddr, paramName, paramValue)).ToString());
                    return true;
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                    return false;
                }
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }
        }

        static bool AdjustPASensor(CommandInfo commandInfo)
        {
            return true;
        }

        static bool FieldbusEnterSensorTrim(int fieldbusType)
        {
            return false;
        }

        static bool FieldbusExitSensorTrim(int fieldbusType)
        {
            return false;
        }

        static bool FieldbusSensorTrim(string trimPoint, int fieldbusType, float value, Unit unit)
        {
            return false;
        }

        #region Programm Firmware

        /// <summary>
        /// Runs one step of a firmware download to the communication module, chosen by the first
        /// argument. Step 1 sends a 144-byte init block, step 2 sends a data block of up to 136
        /// bytes at the given offset, and step 3 terminates with a nonzero offset, resets the
        /// module and refreshes the stored version. The arguments are step, offset, length and
        /// Base64 data, and the reply is the IPC result code. A step outside 1 to 3 does nothing
        /// more and replies 0.
        /// </summary>
        static bool PAFWDownload(CommandInfo commandInfo) {
            try
            {
                if (!FieldbusIsOnline())
                    return false;

                if (FieldbusService.FieldbusClientIpcCreateProc() != 0)
                {
                    AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                    return false;
                }

                if (!FieldbusService.FieldbusCommModuleInit(FieldbusService.SerialPortNum))
                {
                    AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                    return false;
                }

                // The module is only reset on the first call of a session; commModuleResetFlag
                // then stays set until step 3 or TimerHandle clears it. The reset clears the async
                // worker's list, marks the module as updating, clears the FF and PA protocol stack
                // configured flags, and starts fieldbusUpdateTimer with a 100 ms delay and a 2000
                // ms period.
                if (!commModuleResetFlag)
                {
                    FieldbusService.Entity.AsyncWorker.ClearList();
                    FieldbusService.Entity.FieldbusModuleIsUpdate = true;
                    if (FieldbusIpcApi.CommModuleReset() == 0)
                    {
                        fieldbusUpdateTimer.Change(100, 2000);
                        commModuleResetFlag = true;
                        FieldbusService.FFProtocolStackConfigFlag = false;
                        FieldbusService.PAProtocolStackConfigFlag = false;
                        Thread.Sleep(200);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                        return false;
                    }
                }
                // Each call zeroes the counter that TimerHandle increments, so TimerHandle only
                // clears the session after more than five of its runs pass without a new call.
                TimeOutCount = 0;
                #region prepare download parameters
                Int16 result = 0;
                int step = int.Parse(commandInfo.ParamInfo[0].Value);
                UInt16 offset = UInt16.Parse(commandInfo.ParamInfo[1].Value);
                UInt16 length = UInt16.Parse(commandInfo.ParamInfo[2].Value);
                String firmwareData = commandInfo.ParamInfo[3].Value;
                Byte[] firmwareBuffer = null;

                // Data is only decoded when length is nonzero and data is present; invalid Base64
                // throws FormatException into the catch below. With length 0 the buffer stays
                // null, and steps 1 and 2 reject that as an illegal parameter.
                if (length > 0 && !String.IsNullOrEmpty(firmwareData))
                {
                    firmwareBuffer = Convert.FromBase64String(firmwareData);
                }

                #endregion
                #region download firmware
                if (step == 1)
                {
                    // Step 1 needs length to be exactly 144 and at least that many decoded bytes;
                    // only the first 144 bytes are sent, even if more were decoded.
                    if (firmwareBuffer == null || length != 144 || firmwareBuffer.Length < length)
                    {
                        AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ILLEGAL, commandInfo);
                        return false;
                    }

                    result = FieldbusIpcApi.CommModuleFirmwareInitDownload(FieldbusType.HCFBUSTYPE_PA, Enumerable.ToArray(Enumerable.Take(firmwareBuffer, 144)));
                }
                else if (step == 2)
                {
                    // Step 2 needs a length from 1 to 136, because length 0 leaves the buffer
                    // null, and the decoded buffer must hold at least length bytes; the whole
                    // buffer is passed along with the length.
                    if (firmwareBuffer == null || length > 136 || firmwareBuffer.Length < length)
                    {
                        AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ILLEGAL, commandInfo);
                        return false;
                    }

                    result = FieldbusIpcApi.CommModuleFirmwareDownload(offset, firmwareBuffer, length);
                }
                else if (step == 3)
                {
                    // Step 3 rejects offset 0 and passes the offset to the terminate call.
                    if (offset == 0)
                    {
                        AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ILLEGAL, commandInfo);
                        return false;
                    }
                    result = FieldbusIpcApi.CommModuleFirmwareTermDownload(offset);

                    // After a successful termination the module is reset and its version is read
                    // back. The new version goes to the pressure interface channel of ExtBusA if
                    // that bus is online, otherwise of ExtBusB, and Text is set to the exact
                    // returned string whenever the new iVersion reports something different.
                    if (result == 0)
                    {
                        FieldbusIpcApi.CommModuleReset();
                        commModuleResetFlag = false;
                        Thread.Sleep(200);

                        #region Get Firmware version
                        string description = null;
                        string versionString = null;
                        Int16 versionResult = FieldbusIpcApi.GetFieldbusVersionInfo(ref description, ref versionString);
                        if (versionResult == 0 && versionString != null)
                        {
                            if (ExternalModules.Entity.ExtBusA.IsOnline)
                            {
                                ExternalModules.Entity.ExtBusA.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion = new iVersion(versionString);

                                if (ExternalModules.Entity.ExtBusA.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion.Text != versionString)
                                    ExternalModules.Entity.ExtBusA.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion.Text = versionString;
                            }
                            else if (ExternalModules.Entity.ExtBusB.IsOnline)
                            {
                                ExternalModules.Entity.ExtBusB.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion = new iVersion(versionString);

                                if (ExternalModules.Entity.ExtBusB.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion.Text != versionString)
                                    ExternalModules.Entity.ExtBusB.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion.Text = versionString;
                            }

                        }
                        #endregion

                    }
                    // Whatever the terminate result, step 3 ends the session: both flags are
                    // cleared and the timer is stopped by using Timeout.Infinite as the due time.
                    commModuleResetFlag = false;
                    FieldbusService.Entity.FieldbusModuleIsUpdate = false;
                    fieldbusUpdateTimer.Change(System.Threading.Timeout.Infinite, 2000);
                }
                #endregion
                ScpiListener.Entity.WriteToOutBuffer(result.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Replies "linkVersion;pressureVersion" from the SWVersion texts of the FF link and
        /// pressure interface channels of ExtBusA, or of ExtBusB when only that bus is online; if
        /// neither bus is online the reply is empty. It also clears FieldbusModuleIsUpdate.
        /// </summary>
        static bool GetFieldbusVersionInfo(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
                return false;
            if (FieldbusService.Entity.FieldbusModuleIsUpdate)
                FieldbusService.Entity.FieldbusModuleIsUpdate = false;
            StringBuilder resultBuilder = new StringBuilder();
            string nvVersion = null;
            string swVersion = null;
            FieldbusModule fieldbusModule = null;
            if (ExternalModules.Entity.ExtBusA.IsOnline)
            {
                fieldbusModule = ExternalModules.Entity.ExtBusA;
                nvVersion = fieldbusModule.ChannelDic[FunctionType.HCFBIFACEFFLINKNUM].SWVersion.Text;
                swVersion = fieldbusModule.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion.Text;
                resultBuilder.Append(nvVersion);
                resultBuilder.Append(";");
                resultBuilder.Append(swVersion);
            }
            else if (ExternalModules.Entity.ExtBusB.IsOnline)
            {
                fieldbusModule = ExternalModules.Entity.ExtBusB;
                nvVersion = fieldbusModule.ChannelDic[FunctionType.HCFBIFACEFFLINKNUM].SWVersion.Text;
                swVersion = fieldbusModule.ChannelDic[FunctionType.HCFBIFACEPRESSURENUM].SWVersion.Text;
                resultBuilder.Append(nvVersion);
                resultBuilder.Append(";");
                resultBuilder.Append(swVersion);
            }


            ScpiListener.Entity.WriteToOutBuffer(resultBuilder.ToString());
            return true;
        }

        /// <summary>
        /// Replies with the current link mode as its numeric enum value.
        /// </summary>
        static bool QueryFieldbusLinkMode(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
                return false;

            StringBuilder resultString = new StringBuilder();
            Byte mode = (Byte)FieldbusService.Entity.FieldbusLinkMode;
            resultString.Append(mode.ToString());
            ScpiListener.Entity.WriteToOutBuffer(resultString.ToString());
            return true;
        }

        /// <summary>
        /// Sets the link mode from the first argument, which must parse to 1 or 2. Other byte
        /// values are a parameter overflow and non-numbers are an execution error; an empty
        /// argument changes nothing and still returns true.
        /// </summary>
        static bool SetFieldbusLinkMode(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
                return false;
            try
            {
                if (!string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                {
                    Byte mode = Byte.Parse(commandInfo.ParamInfo[0].Value);
                    if (mode != 1 && mode != 2)
                    {
                        AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_OVERFLOW, commandInfo);
                        return false;
                    }

                    if ((int)FieldbusService.Entity.FieldbusLinkMode != mode)
                    {
                        FieldbusService.Entity.FieldbusLinkMode = (DeviceLinkMode)(int)mode;
                    }
                    // In point-to-point mode every online device other than the current one is
                    // removed from both dictionaries and cleared through IPC, and this runs even
                    // when the mode was already set. ToList takes a snapshot because removing from
                    // a dictionary while enumerating it throws.
                    if (FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.PointToPoint)
                    {
                        if (FieldbusService.Entity.dictOnlineDeviceProcessName.Count > 1)
                        {
                            foreach (KeyValuePair<Byte, string> deviceItem in FieldbusService.Entity.dictOnlineDeviceProcessName.ToList())
                            {
                                if (deviceItem.Key != FieldbusService.Entity.CurrentConnectDeviceAddr)
                                {
                                    FieldbusService.Entity.dictOnlineDevice.Remove(deviceItem.Key);
                                    FieldbusService.Entity.dictOnlineDeviceProcessName.Remove(deviceItem.Key);
                                    FieldbusIpcApi.ClearDevice(deviceItem.Key);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }
            return true;
        }
        #endregion

        static bool QueryFFRunMode(CommandInfo commandInfo)
        {
            return true;
        }

        static bool SetFFRunMode(CommandInfo commandInfo)
        {
            return true;
        }

        /// <summary>
        /// Moves an FF device to a new address. The first argument is the current address, which
        /// must be in dictOnlineDevice, and the second is the new address, which must be in
        /// 17..247. A validation failure replies -1 for a missing argument, -2 for an unknown old
        /// address or -3 for a bad new address; otherwise the reply is the IPC result code, and
        /// true is returned only when that code is 0.
        /// </summary>
        static bool SetFFDeviceAddr(CommandInfo commandInfo)
        {
            if (!FieldbusChannelTypeCheck(FunctionType.HCFBIFACEFFLINKNUM))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }

            bool result = false;
            if (string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value)
                || string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-1");
                return result;
            }

            Byte oldPDTagAddr;
            FieldbusDevice device = null;
            if (Byte.TryParse(commandInfo.ParamInfo[0].Value, out oldPDTagAddr) && FieldbusService.Entity.dictOnlineDevice.ContainsKey(oldPDTagAddr))
            {
                device = FieldbusService.Entity.dictOnlineDevice[oldPDTagAddr];
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-2");
                return result;
            }

            Byte newPDTagAddr;
            if (!Byte.TryParse(commandInfo.ParamInfo[1].Value, out newPDTagAddr) || newPDTagAddr > 247 || newPDTagAddr < 17)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-3");
                return result;
            }
            // Builds the 34-byte tag block. Every byte starts as a space, byte 0 holds the tag's
            // character count capped at 32, and the UTF-8 tag bytes follow, copied up to that
            // count. For the tag "PT-101" the block is 6, then the six characters, then 27 spaces.
            Byte[] tempArray = Encoding.UTF8.GetBytes(device.strDevicePdTag);
            Byte[] newDeviceAddrBytes = new Byte[34];
            for (int i = 0; i < newDeviceAddrBytes.Length; i++)
            {
                newDeviceAddrBytes[i] = (byte)0x20;
            }
            newDeviceAddrBytes[0] = (Byte)device.strDevicePdTag.Length;
            if (newDeviceAddrBytes[0] > 32)
                newDeviceAddrBytes[0] = 32;
            System.Array.Copy(tempArray, 0, newDeviceAddrBytes, 1, tempArray.Length < newDeviceAddrBytes[0] ? tempArray.Length : newDeviceAddrBytes[0]);

            // The async worker is paused around the IPC exchange and restarted in finally. Because
            // this method has no catch, an exception from the call still restarts the worker
            // before it propagates.
            FieldbusService.Entity.AsyncWorker.PauseThread();
            Int16 resultReturn;
            try
            {
            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("SetFFDeviceAddrTag ...");
            resultReturn = FieldbusIpcApi.SetFFDeviceAddrTag(oldPDTagAddr, newPDTagAddr, newDeviceAddrBytes);
            if (0 == resultReturn)
            {
                // If the renamed device is the connected one, all connected-device state is
                // cleared and the connect-state event is fired; otherwise only the old address
                // entry is removed and cleared through IPC. The new address is not added to
                // dictOnlineDevice here.
                if (oldPDTagAddr == FieldbusService.Entity.CurrentConnectDeviceAddr)
                {
                    FieldbusService.Entity.ClearConnectedDevices();
                    FieldbusService.Entity.TriggerEvent();//connectState event
                }
                else
                {
                    FieldbusService.Entity.dictOnlineDevice.Remove(oldPDTagAddr);
                    FieldbusIpcApi.ClearDevice(oldPDTagAddr);
                }
                FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
                result = true;
            }
            }
            finally
            {
                FieldbusService.Entity.AsyncWorker.RestartThread();
            }
            ScpiListener.Entity.WriteToOutBuffer(resultReturn.ToString());
            return result;
        }

        /// <summary>
        /// Searches the FF bus for devices, records them in dictOnlineDevice and replies 0 on
        /// success. Before searching it creates the IPC client, initialises the module on
        /// SerialPortNum and configures the FF stack, replying -1, -2 or -3 if one of those fails.
        /// Bad range arguments give -4 to -6, and an exception during the search gives -7.
        /// </summary>
        static bool SearchFFDevice(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
                return false;
            if (!FieldbusChannelTypeCheck(FunctionType.HCFBIFACEFFLINKNUM))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }

            if (FieldbusService.FieldbusClientIpcCreateProc() != 0)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-1");
                return false;
            }
            if (!FieldbusService.FieldbusCommModuleInit(FieldbusService.SerialPortNum))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-2");
                return false;
            }

            if (!FieldbusService.FieldbusProtocolStackConfig(FieldbusType.HCFBUSTYPE_FF))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-3");
                return false;
            }

            // The search range defaults to 20..247, and the second and third arguments override
            // its start and end. A reversed pair is swapped, so 200 and 30 become 30..200, and a
            // range that reaches below 20 or above 247 is refused.
            Byte TA_Address_start = 20;
            Byte TA_Address_end = 247;
            if (!string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
            {
                try
                {
                    TA_Address_start = Byte.Parse(commandInfo.ParamInfo[1].Value);
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                    ScpiListener.Entity.WriteToOutBuffer("-4");
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
            {
                try
                {
                    TA_Address_end = Byte.Parse(commandInfo.ParamInfo[2].Value);
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                    ScpiListener.Entity.WriteToOutBuffer("-5");
                    return false;
                }
            }

            if (TA_Address_start > TA_Address_end)
            {
                Byte temp = TA_Address_start;
                TA_Address_start = TA_Address_end;
                TA_Address_end = temp;
            }

            if (TA_Address_start < 20 || TA_Address_end > 247)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_PARAM_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-6");
                return false;
            }
            #region Search
            // In point-to-point mode all known devices are cleared before the search.
            if (FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.PointToPoint)
            {
                FieldbusService.Entity.ClearAllDevices();
                FieldbusService.Entity.TriggerEvent();//connectState event
            }

            // Any firmware-download session state is dropped before the search.
            commModuleResetFlag = false;
            FieldbusService.Entity.FieldbusModuleIsUpdate = false;
            Byte[] addList = new Byte[31];
            Byte cnt = 0;
            try
            {
                if (!FieldbusService.Entity.DeviceIsConnected())
                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Searching_Device");

                // Makes up to three search attempts, 200 ms apart. The first attempt that returns
                // any address ends the loop, while an empty attempt clears the devices known so
                // far. addList has room for 31 addresses, and cnt receives how many were found.
                for (int scpiTimesCount = 0; scpiTimesCount < 3; scpiTimesCount++)
                {
                    cnt = 0;
                    FieldbusIpcApi.SearchDevice(FieldbusType.HCFBUSTYPE_FF, ref addList, ref cnt);
                    if (cnt > 0)
                    {
                        String TagStr = null;
                        String StrTag = null;
                        for (Byte i = 0; i < cnt; i++)
                        {
                            // Addresses outside the range, and those whose ID and tag cannot be
                            // read, are skipped.
                            if (addList[i] >= TA_Address_start && addList[i] <= TA_Address_end && 0 == FieldbusIpcApi.GetFFDeviceIdTag(addList[i], ref TagStr, ref StrTag))
                            {
                                // TagStr characters 0-5 and 6-9 are parsed as hex and used for the
                                // manufacturer name and device type lookups, and strDeviceId keeps
                                // the first ten characters. A TagStr shorter than ten characters
                                // throws here, outside the inner try, and ends the whole search
                                // with -7; a hex parse or lookup failure inside the inner try only
                                // skips that device.
                                string strDeviceId = TagStr.Substring(0, 6);
                                string deviceIdSecond = TagStr.Substring(6, 4);
                                try
                                {
                                    uint deviceIdFirst = Convert.ToUInt32(strDeviceId, 16);
                                    UInt16 deviceIdSecond16 = Convert.ToUInt16(deviceIdSecond, 16);
                                    DeviceType deviceType = DeviceType.GetHDeviceTypeById(deviceIdFirst, deviceIdSecond16);
                                    string manacturerName = Manufacturer.GetManufacturerName(deviceIdFirst);
                                    FieldbusDevice device = null;
                                    // Existing entries are updated in place and keep their status;
                                    // new addresses get a fresh device marked Online.
                                    if (FieldbusService.Entity.dictOnlineDevice.ContainsKey(addList[i]))
                                    {
                                        device = FieldbusService.Entity.dictOnlineDevice[addList[i]];
                                    }
                                    else
                                    {
                                        device = new FieldbusDevice();
                                        device.deviceStatus = DeviceStatus.Online;
                                    }
                                    device.deviceType = deviceType.DeviceCategory;
                                    device.deviceTypeName = deviceType.DeviceTypeName;
                                    device.strDeviceId = TagStr.Substring(0, 10);
                                    device.strDevicePdTag = StrTag.Trim();
                                    device.strManufacName = manacturerName;

                                    if (FieldbusService.Entity.dictOnlineDevice.ContainsKey(addList[i]))
                                    {
                                        FieldbusService.Entity.dictOnlineDevice[addList[i]] = device;
                                    }
                                    else
                                        FieldbusService.Entity.dictOnlineDevice.Add(addList[i], device);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        break;
                    }
                    else if (FieldbusService.Entity.dictOnlineDevice.Count > 0)
                    {
                        FieldbusService.Entity.ClearAllDevices();
                        FieldbusService.Entity.TriggerEvent();//connectState event
                    }
                    Thread.Sleep(200);
                }
                // Sends a status notification after the search: one string when no device was
                // found, or, when no device is connected, a count-specific string for 1 to 6
                // devices and a literal count text beyond that.
                if (FieldbusService.Entity.dictOnlineDevice.Count == 0)
                {
                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
                }
                else if (!FieldbusService.Entity.DeviceIsConnected())
                {
                    switch (FieldbusService.Entity.dictOnlineDevice.Count)
                    {
                        case 1:
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Online_Devices_1");
                            break;
                        case 2:
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Online_Devices_2");
                            break;
                        case 3:
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Online_Devices_3");
                            break;
                        case 4:
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Online_Devices_4");
                            break;
                        case 5:
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Online_Devices_5");
                            break;
                        case 6:
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Online_Devices_6");
                            break;
                        default:
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Online Devices : " + FieldbusService.Entity.dictOnlineDevice.Count);
                            break;
                    }
                }

            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-7");
                return false;
            }
            ScpiListener.Entity.WriteToOutBuffer("0");
            return true;
            #endregion
        }

        /// <summary>
        /// Replies "0" when no devices are known; otherwise it replies with the count followed by
        /// one "address,manufacturer,tag,id;" entry per device in dictionary order, for example
        /// "1;21,M,PT-101,ABCDEF0102;".
        /// </summary>
        static bool QueryFFDevices(CommandInfo commandInfo)
        {
            if (!FieldbusChannelTypeCheck(FunctionType.HCFBIFACEFFLINKNUM))
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }
            try
            {
                #region Query
                StringBuilder resultString = new StringBuilder();
                if (FieldbusService.Entity.dictOnlineDevice.Values.Count == 0)
                {
                    resultString.Append("0");
                }
                else
                {
                    resultString.Append(FieldbusService.Entity.dictOnlineDevice.Values.Count.ToString());
                    resultString.Append(";");
                    foreach (KeyValuePair<Byte, FieldbusDevice> deviceItem in FieldbusService.Entity.dictOnlineDevice)
                    {
                        resultString.Append(string.Format("{0},{1},{2},{3};", deviceItem.Key, deviceItem.Value.strManufacName, deviceItem.Value.strDevicePdTag, deviceItem.Value.strDeviceId));
                    }
                }
                ScpiListener.Entity.WriteToOutBuffer(resultString.ToString());
                #endregion
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.FIELDBUS_EXECUTION_ERROR, commandInfo);
                return false;
            }
            return true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Counts timer ticks. Once the count exceeds 5 it stops fieldbusUpdateTimer and clears the
        /// module-update and reset flags, which ends the firmware-download session, so the next
        /// PAFWDownload call resets the module again. PAFWDownload zeroes the count on each call,
        /// so the session only ends after six runs without a new step.
        /// </summary>
        private static void TimerHandle(object state)
        {
            TimeOutCount++;
            if (TimeOutCount > 5)
            {
                fieldbusUpdateTimer.Change(System.Threading.Timeout.Infinite, 2000);
                FieldbusService.Entity.FieldbusModuleIsUpdate = false;
                commModuleResetFlag = false;
                TimeOutCount = 0;
            }
        }
        #endregion
    }
}
