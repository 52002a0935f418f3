/*
 * Handles the fieldbus-related SCPI commands: forwarding text to modules or an update download,
 * queuing formatted errors, and searching, readdressing and querying bus devices. Each handler
 * gets a parsed CommandInfo, checks that the first current channel is a fieldbus channel of the
 * right function type, then works on the shared FieldbusService.Entity state (the online-device
 * dictionary, the connected address and the worker thread) through FieldbusIpcApi calls. Results
 * go to the listener's out buffer as plain text, usually a number or delimited fields, and
 * failures also go to the listener's error queue through the AddMessageToErrorQueue overloads.
 * Callers read that buffer after the handler returns.
 */
using System;
using System.Text;
using System.Threading;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Base;
using SOLVIZA.Core;
using SOLVIZA.Documenting;

using XmasCE.Application.Core;
using XmasCE.Application.ExceptionV2;
using XmasCE.Comm;
using XmasCE.Comm.Core;
using XmasCE.CRC;
using XmasCE.Formulae;
using XmasCE.IO.Log;
using XmasCE.IO.Profile;
using XmasCE.IO.Zip;
using XmasCE.Protocols.SCPI;

using XmasCE.OS;
using XmasCE.Protocols;
using System.IO.Ports;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        /// <summary>
        /// Returns true when the text matched one of the two forward patterns and a reply was sent
        /// to the client. Returns false otherwise, so the caller can treat the text as an ordinary
        /// command.
        /// </summary>
        private static bool ProcessForwardModuleCommand(string fullCommandText, IClient client)
        {
            if (_ForwardModuleCommandRegex.IsMatch(fullCommandText))
            {
                // The module type is the text before the first colon and the command is everything
                // after it. For example, "3:MEAS?" gives module type 3 and the command "MEAS?".
                int separatorIndex = fullCommandText.IndexOf(':');
                byte moduleType = Byte.Parse(fullCommandText.Substring(0, separatorIndex));
                string forwardModuleCommandText = fullCommandText.Substring(separatorIndex+1);
                FwModuleCommand(moduleType, forwardModuleCommandText);

                // The forwarded command writes its reply into the listener's out buffer, so that
                // buffer is read back here and passed to the client.
                string result = ScpiListener.Entity.ReadStringFromOutBuffer();
                client.Send(result);

                return true;
            }
            else if(_ForwardToUpdateCommandRegex.IsMatch(fullCommandText))
            {
                int separatorIndex = fullCommandText.IndexOf(':');
                string forwardModuleCommandText = fullCommandText.Substring(separatorIndex + 1);
                // The client gets "1" or "0" depending on whether the update download succeeded.
                if (DownloadUpdateZip(forwardModuleCommandText))
                {
                    client.Send("1");
                }
                else
                {
                    client.Send("0");
                }
                return true;
            }
            return false;
        }

        #region Error & Event Handling

        /// <summary>
        /// Builds the message as code, then a quoted "name;command" pair, with underscores in the
        /// enum name turned into spaces. For a member Some_error with value N and a command with
        /// header H and parameter P, the message is N,"Some error;H P". Trim removes the trailing
        /// space when the parameter part is empty.
        /// </summary>
        private static void AddMessageToErrorQueue(CustomError error, CommandInfo commandInfo)
        {
            BeepError();

            String fullCommand = String.Format("{0} {1}", commandInfo.HeaderPart, commandInfo.ParamPart);
            String message = String.Format("{0},\"{1};{2}\"", (int)error, error.ToString().Replace("_", " "), fullCommand.Trim());

            LogHelper.WriteError(typeof(SCPICommand), message);

            // The queue category comes from the absolute error code: 200 to 299 are queued as
            // execution errors and 300 to 399 as device-specific errors. A custom code outside
            // both ranges is only beeped and logged, not queued.
            if (Math.Abs((int)error) >= 200 && Math.Abs((int)error) <= 299)
            {
                ScpiListener.Entity.AddItemToErrorQueue(message, ErrorType.ExecutionError);
            }
            else if (Math.Abs((int)error) >= 300 && Math.Abs((int)error) <= 399)
            {
                ScpiListener.Entity.AddItemToErrorQueue(message, ErrorType.DeviceSpecificError);
            }
        }

        /// <summary>
        /// Same message format as the CustomError overload, but always queued as an execution
        /// error.
        /// </summary>
        private static void AddMessageToErrorQueue(ExecutionError error, CommandInfo commandInfo)
        {
            BeepError();

            String fullCommand = String.Format("{0} {1}", commandInfo.HeaderPart, commandInfo.ParamPart);
            String message = String.Format("{0},\"{1};{2}\"", (int)error, error.ToString().Replace("_", " "), fullCommand.Trim());

            LogHelper.WriteError(typeof(SCPICommand), message);

            ScpiListener.Entity.AddItemToErrorQueue(message, ErrorType.ExecutionError);
        }

        /// <summary>
        /// Same message format, always queued as a device-specific error.
        /// </summary>
        private static void AddMessageToErrorQueue(DeviceSpecificError error, CommandInfo commandInfo)
        {
            BeepError();

            String fullCommand = String.Format("{0} {1}", commandInfo.HeaderPart, commandInfo.ParamPart);
            String message = String.Format("{0},\"{1};{2}\"", (int)error, error.ToString().Replace("_", " "), fullCommand.Trim());

            LogHelper.WriteError(typeof(SCPICommand), message);

            ScpiListener.Entity.AddItemToErrorQueue(message, ErrorType.DeviceSpecificError);
        }

        /// <summary>
        /// Same message format, always queued as a command error.
        /// </summary>
        private static void AddMessageToErrorQueue(CommandError error, CommandInfo commandInfo)
        {
            BeepError();

            String fullCommand = String.Format("{0} {1}", commandInfo.HeaderPart, commandInfo.ParamPart);
            String message = String.Format("{0},\"{1};{2}\"", (int)error, error.ToString().Replace("_", " "), fullCommand.Trim());

            LogHelper.WriteError(typeof(SCPICommand), message);

            ScpiListener.Entity.AddItemToErrorQueue(message, ErrorType.CommandError);
        }

        /// <summary>
        /// Variant that appends an optional detail text inside the quotes. It always queues the
        /// message as an execution error, whatever the code's range.
        /// </summary>
        private static void AddMessageToErrorQueue(CustomError error, CommandInfo commandInfo, String detailMessage)
        {
            BeepError();

            String fullCommand = String.Format("{0} {1}", commandInfo.HeaderPart, commandInfo.ParamPart);

            // The closing quote is left off here so that the detail can be added inside the quoted
            // part.
            String message = String.Format("{0},\"{1};{2}", (int)error, error.ToString().Replace("_", " "), fullCommand.Trim());

            // The log entry is written before the detail and the closing quote are appended, so
            // the log holds only code, name and command.
            LogHelper.WriteError(typeof(SCPICommand), message);

            if (detailMessage != null)
            {
                // With detail "timeout", the message ends in ;H P;timeout" and the quote is closed
                // after the detail.
                message += ";" + detailMessage.Trim() + "\"";
            }
            else
            {
                message += "\"";
            }

            ScpiListener.Entity.AddItemToErrorQueue(message, ErrorType.ExecutionError);
        }

        private static void BeepError()
        {
            Sound.Error();
        }
        #endregion

        #region Modular Application Helpers

        /// <summary>
        /// When the module is offline, the reply text is written to the out buffer here, so callers
        /// can simply return false.
        /// </summary>
        private static bool FieldbusIsOnline()
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
            {
                ScpiListener.Entity.WriteToOutBuffer("Fieldbus Module Offline");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the device answers at once. In every other case where it returns
        /// false, it first starts a background search so that the cached device data catches up for
        /// later queries.
        /// </summary>
        private static bool IsFieldbusDeviceOnline(byte address)
        {
            // HART devices are checked directly by address. Other bus types need a cached process
            // name for the address, and an address without one returns false at once with no
            // background search.
            if (FieldbusService.fieldbusType == FieldbusType.FieldbusType_HART)
            {
                if (FieldbusIpcApi.CheckDeviceOnline(FieldbusService.fieldbusType, address))
                {
                    return true;
                }
            }
            else if (FieldbusService.Entity.dictOnlineDeviceProcessName.ContainsKey(address))
            {
                string processName = FieldbusService.Entity.dictOnlineDeviceProcessName[address];
                string msg = string.Empty;
                // The device counts as online when reading its cached process parameter succeeds
                // with code 0 and returns a non-empty value.
                short ret = FieldbusIpcApi.GetParamValue(FieldbusService.fieldbusType, address, processName, ref msg);
                if (ret == 0 && !String.IsNullOrEmpty(msg))
                {
                    return true;
                }
            }
            else
            {
                return false;
            }

            if (FieldbusService.Entity.dictOnlineDeviceProcessName.Count > 0)
            {
                FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
            }

            // The search runs on a pool thread, so this call returns false at once without waiting
            // for it.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                FieldbusIpcApi.SearchDevice(FieldbusService.fieldbusType, address);
                if (FieldbusService.fieldbusType == FieldbusType.FieldbusType_HART)
                {
                    string[] msgArray = null;
                    // For HART, the returned array holds eight fields: address, manufacturer,
                    // device type and ID for the host device first, then the same four for the
                    // slave. Both entries are stored under the searched address, replacing any
                    // earlier ones.
                    FieldbusService.SearchForProcessJob.GetHartProcessInfo((byte)0x11, ref msgArray, FieldbusService.fieldbusType, address);
                    if (msgArray != null)
                    {
                        HartDevice host = new HartDevice();
                        HartDevice slave = new HartDevice();
                        host.strAddress = msgArray[0];
                        host.strManufacName = msgArray[1];
                        host.deviceTypeName = msgArray[2];
                        host.strDeviceId = msgArray[3];
                        slave.strAddress = msgArray[4];
                        slave.strManufacName = msgArray[5];
                        slave.deviceTypeName = msgArray[6];
                        slave.strDeviceId = msgArray[7];

                        FieldbusService.Entity.dictSlaveHart.AddOrUpdate(address, slave, (k, v) => slave);
                        FieldbusService.Entity.dictHostHart.AddOrUpdate(address, host, (k, v) => host);

                        FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
                    }
                }
            }));
            return false;
        }

        /// <summary>
        /// Passes only when the first current channel is a FieldbusChannel whose function type
        /// equals the requested one. A non-fieldbus channel fails the check just like a fieldbus
        /// channel of the wrong type.
        /// </summary>
        private static bool FieldbusChannelTypeCheck(FunctionType functionType)
        {
            if (ChannelManager.Entity.CurrentChannels[0] as FieldbusChannel != null)
            {
                if (!((ChannelManager.Entity.CurrentChannels[0] as FieldbusChannel).FunctionType == functionType))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Foundation Fieldbus

        private static bool QueryPARunMode(CommandInfo commandInfo)
        {
            return true;
        }

        private static bool SetPARunMode(CommandInfo commandInfo)
        {
            return true;
        }

        /// <summary>
        /// Takes the current address and the new address as parameters. Validation failures reply
        /// -1 (a parameter missing), -2 (current address not a byte or not in the online list) or
        /// -3 (new address outside 1 to 125). Once the device is called, the reply is its numeric
        /// result code.
        /// </summary>
        private static bool SetProfibusDeviceAddr(CommandInfo commandInfo)
        {
            if (!FieldbusChannelTypeCheck(FunctionType.FF))
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                return false;
            }
            bool retval = false;
            if (String.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) || String.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-1");
                return retval;
            }
            byte currentAddr;
            FieldbusDevice targetDevice = null;
            if (Byte.TryParse(commandInfo.ParamInfo[0].Value, out currentAddr) && FieldbusService.Entity.dictOnlineDevice.ContainsKey(currentAddr))
            {
                targetDevice = FieldbusService.Entity.dictOnlineDevice[currentAddr];
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-2");
                return retval;
            }
            byte newAddr;
            if (!Byte.TryParse(commandInfo.ParamInfo[1].Value, out newAddr) || newAddr > 125 || newAddr < 1)
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-3");
                return retval;
            }
            // Starts at 0xff, so an exception thrown before the device call returns makes the
            // finally block reply 255.
            short result = 0xff;
            try
            {
                // The tag is 34 bytes of ASCII spaces, so the device gets a blank tag along with
                // the new address.
                byte[] tag = new byte[34];
                for (int i = 0; i < tag.Length; i++)
                {
                    tag[i] = (byte)0x20;
                }
                // The background worker is paused while the address is changed, and the finally
                // block restarts it even when the call throws. The early returns above happen
                // before the pause, so they never reach the restart.
                FieldbusService.Entity.AsyncWorker.PauseThread();
                FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("SetPADeviceAddrTag ...");
                result = FieldbusIpcApi.SetPADeviceAddrTag(currentAddr, newAddr, tag);
                if (result == 0)
                {
                    // If the readdressed device is the connected one, all connected-device state
                    // is cleared and the change event raised. Otherwise only its online entry and
                    // its IPC state are dropped. Either way the device must be found again by a
                    // search under its new address.
                    if (currentAddr == FieldbusService.Entity.CurrentConnectDeviceAddr)
                    { 
                        FieldbusService.Entity.ClearConnectedDevices();
                        FieldbusService.Entity.TriggerEvent();
                    }
                    else
                    {
                        FieldbusService.Entity.dictOnlineDevice.Remove(currentAddr);
                        FieldbusIpcApi.ClearDevice(currentAddr);
                    }

                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");

                    retval = true;
                }
            }
            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(typeof(SCPICommand), "SetProfibusDeviceAddr err:" + ex.Message);
            }
            finally
            {
                FieldbusService.Entity.AsyncWorker.RestartThread();
                ScpiListener.Entity.WriteToOutBuffer(result.ToString());
            }

            return retval;
        }

        /// <summary>
        /// Sets up the IPC process, the comm module on the configured serial port and the FF
        /// protocol stack, in that order, before searching. Each failed step replies with its own
        /// code (-1, -2 or -3), and the reply is 0 on success.
        /// </summary>
        private static bool SearchProfibusDevice(CommandInfo commandInfo)
        {
            if (!FieldbusIsOnline())
            {
                return false;
            }

            if (!FieldbusChannelTypeCheck(FunctionType.FF))
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                return false;
            }

            if (FieldbusService.FieldbusClientIpcCreateProc() != 0)
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-1");
                return false;
            }
            if (!FieldbusService.FieldbusCommModuleInit(FieldbusService.SerialPortNum))
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-2");
                return false;
            }
            if (!FieldbusService.FieldbusProtocolStackConfig(FieldbusType.FieldbusType_FF))
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-3");
                return false;
            }

            // Optional parameters 1 and 2 give the lowest and highest address, with defaults 1 and
            // 126. A value that fails byte.Parse, such as "300" or "abc", replies -4 for the
            // lowest or -5 for the highest.
            byte minimumAddress = 1;
            byte maximumAddress = 126;

            if (!String.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
            {
                try
                {
                    minimumAddress = byte.Parse(commandInfo.ParamInfo[1].Value);
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.Parameter_error, commandInfo);
                    ScpiListener.Entity.WriteToOutBuffer("-4");
                    return false;
                }
            }

            if (!String.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
            {
                try
                {
                    maximumAddress = byte.Parse(commandInfo.ParamInfo[2].Value);
                }
                catch
                {
                    AddMessageToErrorQueue(ExecutionError.Parameter_error, commandInfo);
                    ScpiListener.Entity.WriteToOutBuffer("-5");
                    return false;
                }
            }

            // Reversed bounds are swapped rather than rejected, so "20","5" becomes 5 to 20.
            if (minimumAddress > maximumAddress)
            {
                var temp = minimumAddress;
                minimumAddress = maximumAddress;
                maximumAddress = temp;
            }

            // After the swap only the edges remain to check, so a bound of 0 or above 126 replies
            // -6. For example, "0","10" fails here.
            if (minimumAddress < 1 || maximumAddress > 126)
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-6");
                return false;
            }

            // In master link mode, all known devices are cleared before the search, so the online
            // list holds only what this search finds.
            if (FieldbusService.Entity.FieldbusLinkMode == DeviceLinkMode.FieldbusLinkMode_Master)
            {
                FieldbusService.Entity.ClearAllDevices();
                FieldbusService.Entity.TriggerEvent();
            }
            commModuleResetFlag = false;
            FieldbusService.Entity.FieldbusModuleIsUpdate = false;

            // The IPC search fills at most 31 addresses into this buffer and reports how many it
            // found in DeviceAddrNum.
            byte[] bDeviceAddrList = new byte[31];
            byte DeviceAddrNum = 0;
            try
            {
                if (!FieldbusService.Entity.DeviceIsConnected()) FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Fieldbus_Searching_Device");
                // App will search devices for 3 times
                for (int countnum = 0; countnum < 3; countnum++)
                {
                    DeviceAddrNum = 0;
                    // Each try resets the count first, so a try that finds nothing reports 0
                    // rather than an earlier try's count.
                    FieldbusIpcApi.SearchDevice(FieldbusType.FieldbusType_FF, ref bDeviceAddrList, ref DeviceAddrNum);

                    if (DeviceAddrNum > 0)
                    {
                        string strPADeviceIdTag = null;
                        ushort usManufactureId = 0;
                        ushort usDeviceTypeId = 0;
                        for (byte count = 0; count < DeviceAddrNum; count++)
                        {
                            // Devices whose ID query fails are left out of the online list, but
                            // they still count as a successful try that ends the retry loop.
                            if (FieldbusIpcApi.GetPADeviceIdTag(bDeviceAddrList[count], ref strPADeviceIdTag,
                                ref usManufactureId, ref usDeviceTypeId) == 0)
                            {
                                string strmname = Manufacturer.GetPaManufacturerName(usManufactureId);
                                FieldbusDevice dic = null;
                                if (FieldbusService.Entity.dictOnlineDevice.ContainsKey(bDeviceAddrList[count]))
                                {
                                    dic = FieldbusService.Entity.dictOnlineDevice[bDeviceAddrList[count]];
                                }
                                else
                                {
                                    // A newly found device starts with status offline. A device
                                    // already in the list keeps its status and has only its
                                    // identity fields refreshed.
                                    dic = new FieldbusDevice();
                                    dic.deviceStatus = DeviceStatus.DeviceStatus_OffLine;
                                }
                                // The device type ID is shown as four uppercase hex digits, so
                                // 0x1A2 becomes "01A2". The trimmed ID tag is used both as the
                                // device ID and as the type name.
                                dic.strIdentNumber = string.Format("{0:X4}", usDeviceTypeId);
                                dic.strDeviceId = strPADeviceIdTag.Trim();
                                dic.deviceTypeName = dic.strDeviceId;
                                dic.strManufacName = strmname;
                                if (FieldbusService.Entity.dictOnlineDevice.ContainsKey(bDeviceAddrList[count]))
                                {
                                    FieldbusService.Entity.dictOnlineDevice[bDeviceAddrList[count]] = dic;
                                }
                                else
                                    FieldbusService.Entity.dictOnlineDevice.Add(bDeviceAddrList[count], dic);
                            }
                        }
                        // The first try that reports any address ends the loop, without the 200 ms
                        // pause.
                        break;
                    }
                    else
                    {
                        // A try that finds nothing drops any devices left from earlier, so an
                        // empty bus does not keep stale entries between tries.
                        if (FieldbusService.Entity.dictOnlineDevice.Count > 0)
                        {
                            FieldbusService.Entity.ClearAllDevices();
                            FieldbusService.Entity.TriggerEvent();
                        }
                    }
                    System.Threading.Thread.Sleep(200);
                }
                // The status notice depends on the final count. Counts from 1 to 6 use their own
                // message keys, and larger counts use a plain "Online Devices : N" text. If a
                // device is already connected, no count notice is sent.
                if (FieldbusService.Entity.dictOnlineDevice.Count == 0)
                {
                    FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");//no device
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
                            FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("Online Devices : " + FieldbusService.Entity.dictOnlineDevice.Count.ToString());
                            break;
                    }
                }
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("-7");
                return false;
            }
            ScpiListener.Entity.WriteToOutBuffer("0");
            return true;
        }

        /// <summary>
        /// Replies "0" when no devices are known. Otherwise the reply is the count followed by one
        /// "address,manufacturer,ident,id;" group per device, for example
        /// "2;5,M,01A2,T1;9,M,00F0,T2;".
        /// </summary>
        private static bool QueryProfibusDevices(CommandInfo commandInfo)
        {
            if (!FieldbusChannelTypeCheck(FunctionType.FF))
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                return false;
            }

            try
            {
                var output = new StringBuilder();
                if (FieldbusService.Entity.dictOnlineDevice.Values.Count == 0)
                {
                    output.Append("0");
                }
                else
                {
                    output.Append(FieldbusService.Entity.dictOnlineDevice.Values.Count.ToString());
                    output.Append(";");
                    foreach (var d in FieldbusService.Entity.dictOnlineDevice)
                    {
                        output.Append(string.Format("{0},{1},{2},{3};", d.Key,
                           d.Value.strManufacName, d.Value.strIdentNumber, d.Value.strDeviceId));
                    }
                }
                ScpiListener.Entity.WriteToOutBuffer(output.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// With no parameter, this reports the connected device. With an address, it reports that
        /// device if it is in the online list. The reply is
        /// "address|description|manufacturer|id|ident", or "0" when the device is unknown or not
        /// connected.
        /// </summary>
        private static bool QueryProfibusOnlineDeviceInfo(CommandInfo commandInfo)
        {
            if (!FieldbusChannelTypeCheck(FunctionType.FF))
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                return false;
            }

            try
            {
                var output = new StringBuilder();
                string Separator = "|";

                // An address that is not a valid byte throws inside byte.Parse here. The catch
                // below turns that into an execution error with no reply text.
                if ((String.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) && FieldbusService.Entity.DeviceIsConnected())
                  || (!String.IsNullOrEmpty(commandInfo.ParamInfo[0].Value)
                  && FieldbusService.Entity.dictOnlineDevice.ContainsKey(byte.Parse(commandInfo.ParamInfo[0].Value))))
                {
                    byte address = 0;
                    if (String.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                    {
                        address = FieldbusService.Entity.CurrentConnectDeviceAddr;
                    }
                    else
                        address = Byte.Parse(commandInfo.ParamInfo[0].Value);
                    FieldbusDevice device = FieldbusService.Entity.dictOnlineDevice[address];
                    if (device.deviceStatus == DeviceStatus.DeviceStatus_Connected)
                    {
                        output.Append(address.ToString());
                        output.Append(Separator);
                        // For the connected device, the description comes from its current process
                        // variable. For any other device, it is read from the PHYS_TAG_DESC
                        // parameter, and "0" is used in that field if the read fails.
                        if (address == FieldbusService.Entity.CurrentConnectDeviceAddr)
                        {
                            output.Append(FieldbusService.Entity.GetProcessVariable().DeviceType);
                        }
                        else
                        {
                            string description = String.Empty;
                            short sRet = FieldbusIpcApi.GetParamValue(FieldbusType.FieldbusType_FF, address, "PHYS_TAG_DESC", ref description);
                            if (sRet == 0)
                            {
                                // Trailing NUL characters returned by the device are stripped
                                // before the text is added.
                                description = FieldbusService.StringTrimNul(description);
                                output.Append(description);
                            }
                            else
                                output.Append("0");
                        }
                        output.Append(Separator);
                        output.Append(device.strManufacName);
                        output.Append(Separator);
                        output.Append(device.strDeviceId);
                        output.Append(Separator);
                        output.Append(device.strIdentNumber);
                    }
                    else
                        output.Append("0");
                }
                else
                    output.Append("0");

                ScpiListener.Entity.WriteToOutBuffer(output.ToString());
                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(ExecutionError.Execution_error, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// With no parameter, the reply is "1,address" when a device is connected and "0"
        /// otherwise. With an address, the reply is only "1" or "0".
        /// </summary>
        private static bool QueryFieldbusDeviceConnected(CommandInfo commandInfo)
        {
            var output = new StringBuilder(); 
            if ((String.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) && FieldbusService.Entity.DeviceIsConnected()))
            {
                output.Append("1");
                if (String.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
                {
                    output.Append(",");
                    output.Append(FieldbusService.Entity.CurrentConnectDeviceAddr.ToString());
                }
            }
            else if (!String.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
            {
                byte address = Byte.Parse(commandInfo.ParamInfo[0].Value);

                if (FieldbusService.Entity.dictOnlineDevice.ContainsKey(address))
                {
                    // An address answers "1" only if its cached status is connected and it is
                    // either the current connection or answers a live check. The live check may
                    // start a background search and still answer "0" this time.
                    if (FieldbusService.Entity.dictOnlineDevice[address].deviceStatus == DeviceStatus.DeviceStatus_Connected)
                    {
                        if (FieldbusService.Entity.DeviceIsConnected() && FieldbusService.Entity.CurrentConnectDeviceAddr == address)
                        {
                            output.Append("1");
                        }
                        else if (IsFieldbusDeviceOnline(address))
                        {
                            output.Append("1");
                        }
                        else
                            output.Append("0");
                    }
                    else
                    {
                        output.Append("0");
                    }
                }
                else
                {
                    output.Append("0");
                }
            }
            else
                output.Append("0");

            ScpiListener.Entity.WriteToOutBuffer(output.ToString());
            return true;
        }
        #endregion
    }

}
