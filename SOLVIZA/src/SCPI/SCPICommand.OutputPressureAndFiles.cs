/*
 * Handles SCPI commands for the pressure channel's stable and tare settings, for reading the
 * ElectricS output, and for file, disk, memory and profile operations. Each handler takes a
 * CommandInfo and reads its ParamInfo values by position. It then either writes a reply through
 * ScpiListener.Entity.WriteToOutBuffer or pushes a CustomError through AddMessageToErrorQueue, and
 * it returns false whenever it queues an error. The pressure handlers require calibrator mode with
 * the SCH online, and they act on CurrentChannels[1] only when it runs one of three
 * generate-pressure functions. The file handlers drop the first and last character of each path
 * parameter, and most reject a parameter of two characters or fewer.
 */
using System;
using XmasCE.CRC;
using System.IO;
using System.Text;

using XmasCE.Application.Core;
using XmasCE.OS;
using XmasCE.Protocols.SCPI;
using XmasCE.IO.Profile;
using XmasCE.Conversion;

using SOLVIZA.BGM111;
using SOLVIZA.Communication;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module;
using SOLVIZA.UI.Base;

using Path = System.IO.Path;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        /// <summary>
        /// Replies "1" or "0" for whether stability checking is enabled on the pressure channel. It
        /// queues FunctionNotActive outside calibrator mode, when the SCH is offline, or when
        /// another function is active. Any exception in the lookup is reported as
        /// CommandSyntaxError, for example when CurrentConfig is not a PressureConfig and the
        /// as-cast yields null.
        /// </summary>
        private static bool QuerySourcePressureStabledEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    // Index 1 of CurrentChannels is taken as the pressure channel; every pressure
                    // handler in this file uses that same index.
                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    // Only these three generate functions are served; any other function type is
                    // answered with FunctionNotActive instead of a value.
                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        bool enable = (pressureChannel.CurrentConfig as PressureConfig).StableConfig.Enable;
                        ScpiListener.Entity.WriteToOutBuffer(enable ? "1" : "0");
                    }
                    else
                    {
                        AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns stability checking on or off. Only the exact text "1" enables it, while "0", "ON"
        /// or any other text disables it. When the function check fails, control leaves the try
        /// block and reaches the FunctionNotActive error at the end of the method.
        /// </summary>
        private static bool SetSourcePressureStabledEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    bool enable = commandInfo.ParamInfo[0].Value.Equals("1");
                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        // The direct cast throws if CurrentConfig is not a PressureConfig, and the
                        // catch reports that as CommandSyntaxError.
                        PressureConfig config = (PressureConfig) pressureChannel.CurrentConfig;
                        // SetConfig is called only when the flag actually changes; re-sending the
                        // current state returns true without touching the channel.
                        if (config.StableConfig.Enable != enable)
                        {
                            config.StableConfig.Enable = enable;

                            pressureChannel.SetConfig(config);
                            return true;
                        }
                        return true;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
            return false;
        }

        /// <summary>
        /// Replies with the stable time and tolerance as "time,tolerance", for example "10,0.05".
        /// string.Format without a provider formats the numbers with the current culture.
        /// </summary>
        private static bool QuerySourcePressureStabledConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        StableConfig config = (pressureChannel.CurrentConfig as PressureConfig).StableConfig;
                        string data = string.Format("{0},{1}", config.StableTimeSeconds, config.StableTolerance);
                        ScpiListener.Entity.WriteToOutBuffer(data);
                    }
                    else
                    {
                        AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the stable time in whole seconds and the tolerance as a decimal. Parsing and range
        /// checks sit in their own inner try, so unparsable values are reported as
        /// ParameterOutOfRange. Failures later in the channel lookup fall to the outer catch as
        /// CommandSyntaxError.
        /// </summary>
        private static bool SetSourcePressureStabledConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    int stableTime = 0;
                    double stableTolerance = 0.0;

                    try
                    {
                        // Worked cases: "30" with "0.05" passes, while 0 or 61 seconds, or a
                        // tolerance of 0.001 or 1.5, are rejected. Both bounds are inclusive, so
                        // 1, 60, 0.005 and 1.0 are accepted. Text such as "abc" throws and is
                        // caught as ParameterOutOfRange as well.
                        stableTime = Int32.Parse(commandInfo.ParamInfo[0].Value);
                        stableTolerance = Double.Parse(commandInfo.ParamInfo[1].Value);
                        // Check Stable Time is 1 ~ 60 seconds
                        // Check Stable Tolerance is 0.005 ~ 1
                        if (stableTime < 1 || stableTime > 60 ||
                            stableTolerance < 0.005 ||
                            stableTolerance > 1.0)
                        {
                            AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                            return false;
                        }
                    }
                    catch
                    {
                        AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                        return false;
                    }

                    // The parameters are validated before the channel is inspected, so a bad value
                    // is reported even when no pressure function is active.
                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        PressureConfig config = (PressureConfig) pressureChannel.CurrentConfig;
                        // Both values are set together; no path through this method updates only
                        // one of them.
                        config.StableConfig.StableTimeSeconds = stableTime;
                        config.StableConfig.StableTolerance = stableTolerance;

                        pressureChannel.SetConfig(config);
                        return true;
                    }

                    AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                    return false;
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
            return false;
        }

        /// <summary>
        /// Replies "1" or "0" for the tare flag, using the same guards and error mapping as the
        /// stability-enable query.
        /// </summary>
        private static bool QuerySourcePressureTareEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        bool enable = (pressureChannel.CurrentConfig as PressureConfig).TareConfig.Enable;
                        ScpiListener.Entity.WriteToOutBuffer(enable ? "1" : "0");
                    }
                    else
                    {
                        AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the tare flag, again treating only the exact text "1" as on. Unlike the
        /// stability-enable setter, it always calls SetConfig, even when the flag is unchanged. It
        /// returns SetConfig's own result, so a false from SetConfig yields false with no error
        /// queued.
        /// </summary>
        private static bool SetSourcePressureTareEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    bool enable = commandInfo.ParamInfo[0].Value.Equals("1");
                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        PressureConfig config = (PressureConfig) pressureChannel.CurrentConfig;
                        config.TareConfig.Enable = enable;

                        return pressureChannel.SetConfig(config);
                    }

                    AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                    return false;
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
            return false;
        }

        /// <summary>
        /// Replies "value,unitId" with the stored tare value and its numeric unit id. The value
        /// goes through double.ToString, so its decimal separator follows the current culture.
        /// </summary>
        private static bool QuerySourcePressureTareConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        double tareValue = (pressureChannel.CurrentConfig as PressureConfig).TareConfig.TareValue;
                        int tareUnit = (pressureChannel.CurrentConfig as PressureConfig).TareConfig.UnitID;

                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", tareValue.ToString(), tareUnit.ToString()));
                    }
                    else
                    {
                        AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                        return false;
                    }
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the tare value and, optionally, its unit. The first parameter is parsed as a float,
        /// so a bad number throws into the catch as CommandSyntaxError. An empty second parameter
        /// leaves the stored unit id untouched and changes only the value.
        /// </summary>
        private static bool SetSourcePressureTareConfig(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsSCHOnline)
            {
                try
                {
                    float tareValue = float.Parse(commandInfo.ParamInfo[0].Value);
                    PressureUnit unit = null;
                    int unitID;

                    if (!string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                    {
                        if (!string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                        {
                            unitID = Int32.Parse(commandInfo.ParamInfo[1].Value);
                            // An id that resolves to a unit other than a PressureUnit makes the
                            // cast throw, which is reported as CommandSyntaxError. A null result
                            // casts to null, so the stored unit stays unchanged.
                            unit = (PressureUnit) Units.GetUnitById(unitID);
                        }
                    }

                    BaseChannel pressureChannel = ChannelManager.Entity.CurrentChannels[1];

                    if (pressureChannel.FunctionType == FunctionType.GenerateSensorPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateTransmitPressure
                        || pressureChannel.FunctionType == FunctionType.GenerateSensorVacuum)
                    {
                        PressureConfig config = (PressureConfig)pressureChannel.CurrentConfig;
                        config.TareConfig.TareValue = tareValue;
                        if (unit != null) config.TareConfig.UnitID = unit.Id;

                        // SetConfig's result becomes the command's result; a false here queues no
                        // error.
                        return pressureChannel.SetConfig(config);
                    }

                    AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
                    return false;
                }
                catch
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }

            AddMessageToErrorQueue(CustomError.FunctionNotActive, commandInfo);
            return false;
        }


        #region ElectricS

        /// <summary>
        /// Replies with the active ElectricS channel's function and setpoint, joined by commas.
        /// Current functions send "function,target,unitId" using the target in display units.
        /// Voltage source sends only "function,target". Resistance, RTD and thermocouple simulation
        /// send PVText and the id of PV.Unit. A missing channel or any other function type queues
        /// CommandSyntaxError and writes nothing.
        /// </summary>
        private static bool GetOutputValue(CommandInfo commandInfo)
        {
            BaseChannel currentChannel = ElectricityS.Entity.CurrentChannel;

            if (currentChannel == null)
            {
                AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                return false;
            }
            else
            {
                string data = string.Empty;
                // The function field is the enum member name from ToString. For example, a current
                // source with a display target of 12 replies "GenerateCurrentSource,12," followed
                // by the unit id.
                switch (currentChannel.FunctionType)
                {
                    case FunctionType.GenerateCurrentSource:
                    case FunctionType.GenerateCurrentSink:
                    case FunctionType.GenerateCurrentSimulate:
                    case FunctionType.GenerateCurrentStep:
                    case FunctionType.GenerateCurrentTrapezoid:
                    case FunctionType.GenerateCurrentPiecewise:
                        ElectricSChannel current_channel = (ElectricSChannel)currentChannel;
                        data = string.Format("{0},{1},{2}",
                                        current_channel.FunctionType.ToString(),
                                        current_channel.TargetInDisplayUnit,
                                        current_channel.Unit.Id);
                        break;

                    // The voltage reply has no unit field, so a client cannot expect three fields
                    // for every function.
                    case FunctionType.GenerateVoltageSource:
                        ElectricSChannel voltage_channel = (ElectricSChannel)currentChannel;
                        data = string.Format("{0},{1}",
                                        voltage_channel.FunctionType.ToString(),
                                        voltage_channel.TargetInDisplayUnit);
                        break;

                    // These simulate functions report PVText and the PV unit instead of
                    // TargetInDisplayUnit and Unit, and need no cast to ElectricSChannel.
                    case FunctionType.GenerateResistanceSimulate:
                    case FunctionType.GenerateRTDSimulate:
                    case FunctionType.GenerateThermocoupleSimulate:
                        data = string.Format("{0},{1},{2}",
                                        currentChannel.FunctionType.ToString(),
                                        currentChannel.PVText,
                                        currentChannel.PV.Unit.Id);
                        break;

                    default:
                        AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                        return false;
                }

                ScpiListener.Entity.WriteToOutBuffer(data);
            }

            return true;
        }

        /// <summary>
        /// Replies with the active ElectricS channel's function type as its enum member name, or
        /// queues CommandSyntaxError when no channel is current.
        /// </summary>
        private static bool GetOutputFunction(CommandInfo commandInfo)
        {
            BaseChannel currentChannel = ElectricityS.Entity.CurrentChannel;

            if (currentChannel == null)
            {
                AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                return false;
            }
            else
            {
                string data = currentChannel.FunctionType.ToString();
                ScpiListener.Entity.WriteToOutBuffer(data);
            }

            return true;
        }

        #endregion ElectricS


        #region File System

        /// <summary>
        /// Replies with physical memory as "available,used", where used is total minus available;
        /// for example, a total of 100 with 30 available gives "30,70". No parameter is read and no
        /// error is queued.
        /// </summary>
        private static bool QueryMMemoryFreeSize(CommandInfo commandInfo)
        {
            OSMemoryStatus osMemoryStatus = new OSMemoryStatus();
            // dwLength is set to the marshalled size of the struct before the call, as the Windows
            // memory-status structure expects.
            osMemoryStatus.dwLength = System.Runtime.InteropServices.Marshal.SizeOf(osMemoryStatus);
            OSCaller.Entity.GetMemoryStatusCE(ref osMemoryStatus);

            string data = string.Format("{0},{1}", 
                            osMemoryStatus.dwAvailPhys, 
                            osMemoryStatus.dwTotalPhys - osMemoryStatus.dwAvailPhys);
            ScpiListener.Entity.WriteToOutBuffer(data);

            return true;
        }

        /// <summary>
        /// Replies "totalFree,totalSize" in bytes for the volume holding the given path. The
        /// parameter's first and last characters are dropped, so a quoted "\FlashDisk" becomes
        /// \FlashDisk. The free figure is the volume's total free bytes, not lpFreeBytesAvailable,
        /// which is what the caller may use. A false return from the native call becomes
        /// Execution_Error.
        /// </summary>
        private static bool QueryDiskFreeSize(CommandInfo commandInfo)
        {
            // Only parameters shorter than two characters are rejected here; a two-character
            // parameter leaves an empty root path.
            if (commandInfo.ParamInfo[0].Value.Length < 2)
            {
                AddMessageToErrorQueue(CustomError.InvalidPath, commandInfo);
                return false;
            }

            string rootPath = commandInfo.ParamInfo[0].Value.Substring(1,
                commandInfo.ParamInfo[0].Value.Length - 2);

            ulong lpFreeBytesAvailable = 0, lpTotalNumberOfBytes = 0, lpTotalNumberOfFreeBytes = 0;

            if (!XmasCE.OS.Native.GetDiskFreeSpaceEx(rootPath, ref lpFreeBytesAvailable, ref lpTotalNumberOfBytes,
                    ref lpTotalNumberOfFreeBytes))
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }

            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", lpTotalNumberOfFreeBytes, lpTotalNumberOfBytes));
            return true;
        }

        /// <summary>
        /// Lists the entries directly inside a directory as a total size followed by one name, type
        /// and size triple per entry. With an empty parameter it lists the relative path FlashDisk.
        /// A non-empty parameter of one or two characters is rejected as InvalidPath, and a missing
        /// directory gives Execution_Error.
        /// </summary>
        private static bool QueryMMemoryCatalog(CommandInfo commandInfo)
        {
            string path = "FlashDisk";
            if (commandInfo.ParamInfo[0].Value != string.Empty)
            {
                if (commandInfo.ParamInfo[0].Value.Length > 2)
                {
                    path = commandInfo.ParamInfo[0].Value.Substring(1, 
                        commandInfo.ParamInfo[0].Value.Length - 2);
                }
                else
                {
                    AddMessageToErrorQueue(CustomError.InvalidPath, commandInfo);
                    return false;
                }
            }

            DirectoryInfo parentDirInfo = new DirectoryInfo(path);
            if (!parentDirInfo.Exists)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }

            // Example: a folder holding subdirectory logs of 300 bytes and file a.txt of 100 bytes
            // yields 400,"logs","DIRECTORY",300,"a.txt","FILE",100. An empty folder yields just 0.
            // Each entry string starts with a comma so the total can be put in front afterwards.
            FileSystemInfo[] fileSystems = parentDirInfo.GetFileSystemInfos();
            string catalog = string.Empty;
            long totalSize = 0;

            foreach (FileSystemInfo fileSys in fileSystems)
            {
                if (fileSys is DirectoryInfo)
                {
                    // A directory's size comes from DirSize and adds into the total alongside file
                    // lengths; only top-level entries get their own triple.
                    long dirSize = DirSize((DirectoryInfo)fileSys);
                    catalog += string.Format(",\"{0}\",\"DIRECTORY\",{1}", fileSys.Name, dirSize);
                    totalSize += dirSize;
                }
                else
                {
                    catalog += string.Format(",\"{0}\",\"FILE\",{1}", fileSys.Name, ((FileInfo)fileSys).Length);
                    totalSize += ((FileInfo)fileSys).Length;
                }
            }
            // The total is known only after the loop, so it is put in front here instead of being
            // written first.
            catalog = totalSize.ToString() + catalog;

            ScpiListener.Entity.WriteToOutBuffer(catalog);
            return true;
        }

        /// <summary>
        /// Replies "TRUE" or "FALSE", because bool.ToString gives "True" or "False" and ToUpper
        /// capitalises it. File.Exists is false for a directory path, which QueryDirectoryIsExist
        /// covers instead.
        /// </summary>
        private static bool QueryFileIsExist(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (commandInfo.ParamInfo[0].Value.Length > 2)
            {
                path = commandInfo.ParamInfo[0].Value.Substring(1,
                    commandInfo.ParamInfo[0].Value.Length - 2);
            }
            else
            {
                AddMessageToErrorQueue(CustomError.InvalidPath, commandInfo);
                return false;
            }

            ScpiListener.Entity.WriteToOutBuffer(File.Exists(path).ToString().ToUpper());
            return true;
        }

        /// <summary>
        /// Uses the same reply format as QueryFileIsExist but tests for a directory, so a path
        /// naming a file replies "FALSE".
        /// </summary>
        private static bool QueryDirectoryIsExist(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (commandInfo.ParamInfo[0].Value.Length > 2)
            {
                path = commandInfo.ParamInfo[0].Value.Substring(1,
                    commandInfo.ParamInfo[0].Value.Length - 2);
            }
            else
            {
                AddMessageToErrorQueue(CustomError.InvalidPath, commandInfo);
                return false;
            }

            ScpiListener.Entity.WriteToOutBuffer(Directory.Exists(path).ToString().ToUpper());
            return true;
        }

        /// <summary>
        /// Overwrites or appends to an existing file with Base64-decoded bytes. The file must
        /// already exist; otherwise FileNameNotFound is queued and nothing is created. Empty data
        /// and invalid Base64 are both reported as ParameterOutOfRange.
        /// </summary>
        private static bool WriteFile(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (!(commandInfo.ParamInfo[0].Value.Length > 2))
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            path = commandInfo.ParamInfo[0].Value.Substring(1,
                                            commandInfo.ParamInfo[0].Value.Length - 2);
            if (File.Exists(path))
            {
                string data = commandInfo.ParamInfo[1].Value;
                if (string.IsNullOrEmpty(data))
                {
                    AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                    return false;
                }

                // Only the exact text "APPend" selects appending, since == compares
                // case-sensitively. Any other mode text, including "APPEND" or "append", truncates
                // the file before writing.
                FileMode fileMode = commandInfo.ParamInfo[2].Value == "APPend" ?
                                    FileMode.Append : FileMode.Truncate;
                byte[] stuff;
                try
                {
                    stuff = Convert.FromBase64String(data);
                }
                catch (FormatException)
                {
                    AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                    return false;
                }
                // In Truncate mode the existing file is emptied on open, so afterwards it holds
                // only these bytes.
                using (FileStream fs = new FileStream(path, fileMode, FileAccess.Write))
                {
                    fs.Write(stuff, 0, stuff.Length);
                }

                return true;
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Replies with the whole content of an existing file read as UTF-8 text. The reply is the
        /// text itself, not the Base64 form that WriteFile takes as input. StreamReader uses a byte
        /// order mark, if the file starts with one, to choose the encoding.
        /// </summary>
        private static bool ReadFile(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (!(commandInfo.ParamInfo[0].Value.Length > 2))
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            path = commandInfo.ParamInfo[0].Value.Substring(1,
                commandInfo.ParamInfo[0].Value.Length - 2);
            if (File.Exists(path))
            {
                string data = string.Empty;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                {
                    data = sr.ReadToEnd();
                }
                
                ScpiListener.Entity.WriteToOutBuffer(data);

                return true;
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Extracts a zip archive into a target directory, with an optional password that stays
        /// empty when the third parameter is empty. Both path parameters must be longer than two
        /// characters. The target directory is created before extraction when missing, and it
        /// remains if extraction then fails. A false from ZipHelper.Extract is reported as
        /// CommandSyntaxError, and a missing archive as FileNameNotFound.
        /// </summary>
        private static bool UnpackFile(CommandInfo commandInfo)
        {
            string zipFullPathName = string.Empty;
            string targetDir = string.Empty;
            string password = string.Empty;

            if (commandInfo.ParamInfo[0].Value.Length <= 2 ||
                commandInfo.ParamInfo[1].Value.Length <= 2)
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            if (!string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
            {
                password = commandInfo.ParamInfo[2].Value;
            }

            zipFullPathName = commandInfo.ParamInfo[0].Value.Substring(1,
                commandInfo.ParamInfo[0].Value.Length - 2);
            targetDir = commandInfo.ParamInfo[1].Value.Substring(1,
                commandInfo.ParamInfo[1].Value.Length - 2);
            if (File.Exists(zipFullPathName))
            {
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                XmasCE.IO.Zip.ZipHelper unzip = new XmasCE.IO.Zip.ZipHelper();
                bool result = unzip.Extract(zipFullPathName, password, targetDir);

                if (result)
                    return true;
                else
                {
                    AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Deletes an existing file; a missing file is reported as FileNameNotFound instead of
        /// being ignored.
        /// </summary>
        private static bool DeleteFile(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (!(commandInfo.ParamInfo[0].Value.Length > 2))
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            path = commandInfo.ParamInfo[0].Value.Substring(1,
                            commandInfo.ParamInfo[0].Value.Length - 2);
            if (File.Exists(path))
            {
                File.Delete(path);

                return true;
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Deletes an existing directory, and a missing one reuses the FileNameNotFound error. Only
        /// the exact text "0" makes the delete non-recursive; any other value, including an empty
        /// one, removes the contents too. A non-recursive Directory.Delete on a non-empty directory
        /// throws an IOException.
        /// </summary>
        private static bool DeleteDirectory(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (!(commandInfo.ParamInfo[0].Value.Length > 2))
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            path = commandInfo.ParamInfo[0].Value.Substring(1,
                            commandInfo.ParamInfo[0].Value.Length - 2);
            if (Directory.Exists(path))
            {
                bool recursive = commandInfo.ParamInfo[1].Value != "0";
                Directory.Delete(path, recursive);
                
                return true;
            }
            else
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Writes one entry to a profile file. The second parameter, with its outer characters
        /// dropped, carries the Section, Key and Value fields that iProfile.GetValueFrom extracts
        /// by name. Unlike ReadFromConfigFile, this method checks no file existence before writing.
        /// A false from SetValue is reported as CommandSyntaxError.
        /// </summary>
        private static bool WriteToConfigFile(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (commandInfo.ParamInfo[0].Value.Length <= 2 ||
                commandInfo.ParamInfo[1].Value.Length <= 2)
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            path = commandInfo.ParamInfo[0].Value.Substring(1,
                                            commandInfo.ParamInfo[0].Value.Length - 2);

            string value = commandInfo.ParamInfo[1].Value.Substring(1,
                           commandInfo.ParamInfo[1].Value.Length - 2);

            iProfile ip = new iProfile(path);
            string section = iProfile.GetValueFrom(value, "Section");
            string objValue = iProfile.GetValueFrom(value, "Value");
            string key = iProfile.GetValueFrom(value, "Key");
            
            if(!ip.SetValue(section, key, objValue))
            {
                AddMessageToErrorQueue(CustomError.CommandSyntaxError, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads one entry from an existing profile file and replies with the value wrapped in
        /// double quotes. A missing file is reported before any profile lookup is made.
        /// </summary>
        private static bool ReadFromConfigFile(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (commandInfo.ParamInfo[0].Value.Length <= 2 ||
                commandInfo.ParamInfo[1].Value.Length <= 2)
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            path = commandInfo.ParamInfo[0].Value.Substring(1,
                                            commandInfo.ParamInfo[0].Value.Length - 2);
            string value = commandInfo.ParamInfo[1].Value.Substring(1,
                           commandInfo.ParamInfo[1].Value.Length - 2);

            if (!File.Exists(path))
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }

            string section = iProfile.GetValueFrom(value, "Section");
            string key = iProfile.GetValueFrom(value, "key");
            iProfile ip = new iProfile(path);

            // CheckSectionKey runs first so that each kind of miss gets its own error: 1 means the
            // section is absent and 2 the key. Any other result goes on to the read.
            int checkResult = CheckSectionKey(path, section, key);
            if (checkResult == 1)
            {
                AddMessageToErrorQueue(CustomError.Setion_name_not_found, commandInfo);
                return false;
            }
            else if (checkResult == 2)
            {
                AddMessageToErrorQueue(CustomError.Key_name_not_found, commandInfo);
                return false;
            }

            string result = ip.GetValue(section, key);
            ScpiListener.Entity.WriteToOutBuffer(string.Format("\"{0}\"", result));
            return true;
        }

        /// <summary>
        /// Writes a Base64 data chunk to a file after checking it against a 16-bit CRC given in
        /// decimal. A new file is created together with its parent directory, and an existing file
        /// is appended to, so repeated calls build a file chunk by chunk. A CRC mismatch is
        /// reported as Data_CRC_Error before the file is touched. Any exception, such as bad
        /// Base64, CRC text outside 0 to 65535, or an IO failure, becomes Execution_Error.
        /// </summary>
        private static bool WriteFileWiCheck(CommandInfo commandInfo)
        {
            string path = string.Empty;
            if (!(commandInfo.ParamInfo[0].Value.Length > 2))
            {
                AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                return false;
            }

            path = commandInfo.ParamInfo[0].Value.Substring(1,
                                            commandInfo.ParamInfo[0].Value.Length - 2);
            // write 
            FileStream fs = null;
            try
            {
                byte[] byteData = Convert.FromBase64String(commandInfo.ParamInfo[1].Value);
                ushort crc = ushort.Parse(commandInfo.ParamInfo[2].Value);

                // check CRC
                ushort sum = (ushort)new CRCEntity(CRCCoding.LittleEndian).Sum(byteData);
                // The checksum is computed over the decoded bytes, not the Base64 text, and the
                // cast cuts it to 16 bits before the comparison.
                if (crc != sum)
                {
                    AddMessageToErrorQueue(CustomError.Data_CRC_Error, commandInfo);
                    return false;
                }

                if (!File.Exists(path))
                {
                    // For a bare file name the directory part is empty, so directory creation is
                    // skipped.
                    string dir = Path.GetDirectoryName(path);
                    if (dir.Length > 0) Directory.CreateDirectory(dir);
                    fs = new FileStream(path, FileMode.Create);
                }
                else
                {
                    FileMode fileMode = FileMode.Append;
                    fs = new FileStream(path, fileMode);
                }

                // write
                fs.Write(byteData, 0, byteData.Length);
                return true;
            }
            catch
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
            }
            finally
            {
                // The finally block runs on every path, including the CRC return and the return
                // after writing, so the stream is closed whenever it was opened.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            // Reached only after the catch has queued Execution_Error.
            return false;
        }
        #endregion File System
    }
}
