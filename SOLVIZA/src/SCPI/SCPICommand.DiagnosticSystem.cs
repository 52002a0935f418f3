using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using SOLVIZA.Core;
using Settings = SOLVIZA.Core.Settings;
using SOLVIZA.Core.Power;
using XmasCE.Diagnostics;
using XmasCE.OS;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Core.Platform;
using System.Threading;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Protocols.SCPI;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        private static bool QueryFunctionEnable(CommandInfo commandInfo)
        {
            switch (commandInfo.ParamInfo[0].Value.ToUpper())
            {
                case "":
                case "0":
                case "ALL":
                    ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}",
                   (Settings.SOLVIZAHost.HARTEnable ? "1" : "0"),
                   "0",
                   "0",
                   (Settings.SOLVIZAHost.BTEnable ? "1" : "0"),
                   (Settings.ApplicationsConfig.AgingEnabled ? "1" : "0"),
                   "0",
                   (Settings.SOLVIZAHost.FieldbusEnable ? "1" : "0"),
                   (Settings.SOLVIZAHost.SelmetraEnable ? "1" : "0"),
                   (Settings.SOLVIZAHost.CurrentClampEnable ? "1" : "0"),
                   (Settings.SOLVIZAHost.CurrentOutputEnable ? "1" : "0"),
                   (Settings.SOLVIZAHost.IsSupportPTypeChange ? "1" : "0"),
                   (Settings.SOLVIZAHost.PressureEnable ? "1" : "0"),
                   (Settings.SOLVIZAHost.ACMEnable ? "1" : "0")));
                    break;
                case "1":
                case "HART":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.HARTEnable ? "1" : "0");
                    break;
                case "2":
                case "TASK":
                    ScpiListener.Entity.WriteToOutBuffer("0");
                    break;
                case "3":
                case "DATALOGGER":
                    ScpiListener.Entity.WriteToOutBuffer("0");
                    break;
                case "4":
                case "BLE":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.BTEnable ? "1" : "0");
                    break;
                case "5":
                case "AGING":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.ApplicationsConfig.AgingEnabled ? "1" : "0");
                    break;
                case "6":
                case "AIRTIGHTNESS":
                    ScpiListener.Entity.WriteToOutBuffer("0");
                    break;
                case "7":
                case "FIELDBUS":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.FieldbusEnable ? "1" : "0");
                    break;
                case "8":
                case "SELMETRA":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.SelmetraEnable ? "1" : "0");
                    break;
                case "9":
                case "EXT_CC":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.CurrentClampEnable ? "1" : "0");
                    break;
                case "10":
                case "EXT_CO":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.CurrentOutputEnable ? "1" : "0");
                    break;
                case "11":
                case "ATM":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.IsSupportPTypeChange ? "1" : "0");
                    break;
                case "12":
                case "PRESSURE":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.PressureEnable ? "1" : "0");
                    break;
                case "13":
                case "ACM":
                    ScpiListener.Entity.WriteToOutBuffer(Settings.SOLVIZAHost.ACMEnable ? "1" : "0");
                    break;
                default:
                    AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                    return false;
            }
            return true;
        }

        private static bool SetFunctionEnable(CommandInfo commandInfo)
        {
            bool enable = commandInfo.ParamInfo[1].Value == "1";
            switch (commandInfo.ParamInfo[0].Value.ToUpper())
            {
                case "":
                case "0":
                case "ALL":
                    Settings.SOLVIZAHost.ACMEnable = enable;
                    Settings.SOLVIZAHost.PressureEnable = enable;
                    Settings.SOLVIZAHost.IsSupportPTypeChange = enable; ;
                    Settings.SOLVIZAHost.SelmetraEnable = enable;
                    Settings.SOLVIZAHost.FieldbusEnable = enable;
                    Settings.SOLVIZAHost.CurrentOutputEnable = enable;
                    Settings.SOLVIZAHost.CurrentClampEnable = enable;
                    Settings.ApplicationsConfig.AgingEnabled = enable;
                    Settings.SOLVIZAHost.BTEnable = enable;
                    Settings.SOLVIZAHost.HARTEnable = enable;
                    break;
                case "1":
                case "HART":
                    Settings.SOLVIZAHost.HARTEnable = enable;
                    break;
                case "2":
                case "TASK":
                    break;
                case "3":
                case "DATALOGGER":
                    break;
                case "4":
                case "BLE":
                    Settings.SOLVIZAHost.BTEnable = enable;
                    break;
                case "5":
                case "AGING":
                    Settings.ApplicationsConfig.AgingEnabled = enable;
                    break;
                case "6":
                case "AIRTIGHTNESS":
                    break;
                case "7":
                case "FIELDBUS":
                    Settings.SOLVIZAHost.FieldbusEnable = enable;
                    break;
                case "8":
                case "SELMETRA":
                    Settings.SOLVIZAHost.SelmetraEnable = enable;
                    break;
                case "9":
                case "EXT_CC":
                    Settings.SOLVIZAHost.CurrentClampEnable = enable;
                    break;
                case "10":
                case "EXT_CO":
                    Settings.SOLVIZAHost.CurrentOutputEnable = enable;
                    break;
                case "11":
                case "ATM":
                    Settings.SOLVIZAHost.IsSupportPTypeChange = enable;
                    break;
                case "12":
                case "PRESSURE":
                    Settings.SOLVIZAHost.PressureEnable = enable;
                    break;
                case "13":
                case "ACM":
                    Settings.SOLVIZAHost.ACMEnable = enable;
                    break;
                default:
                    AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                    return false;
            }
            return true;
        }

        private static bool GetExistLogoImagesName(CommandInfo commandInfo)
        {
            String strCurentPath = String.Format(@"{0}/Logo/", Utility.StartupPath);
            if (!System.IO.Directory.Exists(strCurentPath))
            {
                AddMessageToErrorQueue(CustomError.Directory_not_exist, commandInfo);
                return false;
            }
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(strCurentPath);
            System.IO.FileInfo[] arrFi = dirInfo.GetFiles();
            string strLogoImagesName = string.Empty;
            foreach (System.IO.FileInfo fileInfo in arrFi)
            {
                strLogoImagesName += String.Format("\"{0}\",", fileInfo.Name);
            }
            ScpiListener.Entity.WriteToOutBuffer(string.IsNullOrEmpty(strLogoImagesName) ? "No Logos" : strLogoImagesName);
            return true;
        }

        private static bool SetLogo(CommandInfo commandInfo)
        {
            String strCurentPath = String.Format(@"{0}/Logo/", Utility.StartupPath);
            string strLogoImageName = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            if (!strLogoImageName.EndsWith(".bmp"))
                strLogoImageName += ".bmp";
            if (!IsPlainLogoFileName(strLogoImageName))
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
            if (!System.IO.File.Exists(strCurentPath + strLogoImageName))
            {
                AddMessageToErrorQueue(CustomError.File_not_found, commandInfo);
                return false;
            }
            try
            {
                System.IO.File.Copy(strCurentPath + strLogoImageName, @"FlashDisk/Logo.bmp", true);
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        private static bool DeleteLogo(CommandInfo commandInfo)
        {
            String strCurentPath = String.Format(@"{0}/Logo/", Utility.StartupPath);
            string strLogoImageName = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            if (!strLogoImageName.EndsWith(".bmp"))
                strLogoImageName += ".bmp";
            if (!IsPlainLogoFileName(strLogoImageName))
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
            if (!System.IO.File.Exists(strCurentPath + strLogoImageName))
            {
                AddMessageToErrorQueue(CustomError.File_not_found, commandInfo);
                return false;
            }
            try
            {
                System.IO.File.Delete(strCurentPath + strLogoImageName);
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        private static bool IsPlainLogoFileName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(new char[] { '\\', '/', ':' }) >= 0)
                return false;
            if (name.Trim('.').Length == 0 || name.StartsWith(".."))
                return false;
            return System.IO.Path.GetFileName(name) == name;
        }

        private static bool GetManufactureDate(CommandInfo commandInfo)
        {
            String mdate = Settings.SOLVIZAHost.ManufacDate;
            ScpiListener.Entity.WriteToOutBuffer(mdate);
            return true;
        }
        private static bool SetManufactureDate(CommandInfo commandInfo)
        {
            try
            {
                string d = commandInfo.ParamInfo[0].Value;
                Settings.SOLVIZAHost.ManufacDate = d;
                return true;
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
        }

        private static bool GetProductionDate(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(String.Format("{0}", Settings.SOLVIZAHost.ProductionDate));
            return true;
        }
        private static bool SetProductionDate(CommandInfo commandInfo)
        {
            try
            {
                string d = commandInfo.ParamInfo[0].Value;
                Settings.SOLVIZAHost.ProductionDate = d;
                return true;
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                return false;
            }
        }

        private static bool GetSystemVidPid(CommandInfo commandInfo)
        {
            ushort pid, vid;
            XmasCE.OS.Platform.USBFn.GetVIDPID(out vid, out pid);
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", pid.ToString("X4"), vid.ToString("X4")));
            return true;
        }

        private static bool SetSystemVidPid(CommandInfo commandInfo)
        {
            ushort pid, vid;
            XmasCE.OS.Platform.USBFn.GetVIDPID(out pid, out vid);
            if (commandInfo.ParamInfo[0].Value == "MICRosoft" || commandInfo.ParamInfo[0].Value == "MICR")
            {
                pid = 0x045E;
                vid = 0x00CE;
            }
            else if (commandInfo.ParamInfo[0].Value == "TelveRia" || commandInfo.ParamInfo[0].Value == "ADD")
            {
                pid = 0x2E11;
                vid = 0x00DD;
            }
            try
            {
                Communication.Comm.iUsbClient.Entity.Close();
                XmasCE.OS.Platform.USBFn.SetVIDPID(pid, vid);
                XmasCE.OS.Platform.USBFn.UpdateUFNController();
                Thread.Sleep(1000);
                SOLVIZA.Core.Platform.PlatformHelper.SaveRegistry();
                Thread.Sleep(1000);
            }
            catch
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        #region "SET:SYSTem"

        private static bool RestoreSystem(CommandInfo commandInfo)
        {
            try
            {
                if (commandInfo.ParamInfo[0].Value.Equals(AuthorityManager.FacturerAdminPassword, StringComparison.OrdinalIgnoreCase))
                {
                    Settings.FactoryResetConfig.ManufactureReset = false;
                    Settings.FactoryResetConfig.FactoryReset = true;
                    SOLVIZA.Core.Platform.PlatformHelper.ReBoot();
                }
                else if (commandInfo.ParamInfo[0].Value.Equals(AuthorityManager.EngineerPassword, StringComparison.OrdinalIgnoreCase) || AuthorityManager.DataPassword.Equals(AuthorityManager.GetPasswordMD5(commandInfo.ParamInfo[0].Value), StringComparison.OrdinalIgnoreCase))
                {
                    Settings.FactoryResetConfig.ManufactureReset = true;
                    Settings.FactoryResetConfig.FactoryReset = true;
                    SOLVIZA.Core.Platform.PlatformHelper.ReBoot();
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                    return false;
                }
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
            return true;
        }

        #endregion "SET:SYSTem"

        #region "GET:SYSTem"
        private static bool GetScreenPixels(CommandInfo commandInfo)
        {
            int width = Screen.PrimaryScreen.Bounds.Width;
            int height = Screen.PrimaryScreen.Bounds.Height;
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}x{1}", width, height));
            return true;
        }

        private static bool SystemReboot(CommandInfo commandInfo)
        {
            SOLVIZA.Core.Platform.PlatformHelper.ReBoot();
            return true;
        }

        private static bool GetSystemMemory(CommandInfo commandInfo)
        {
            //No memory kind of Input
            OSMemoryStatus osMemory = new OSMemoryStatus();
            Native.GlobalMemoryStatus(ref osMemory);
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", osMemory.dwAvailPageFile,
            osMemory.dwAvailPhys,
            osMemory.dwAvailVirtual,
            osMemory.dwLength,
            osMemory.dwMemoryLoad,
            osMemory.dwTotalPageFile,
            osMemory.dwTotalPhys,
            osMemory.dwTotalVirtual));
            return true;
        }

        private static bool QueryCpuPercent(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer((100 - Native.GetCpuIdelPercent()).ToString());
            return true;
        }

        private static bool xScreenAndAudioCheckCommand(CommandInfo commandInfo)
        {
            String strCurentPath = String.Format(@"{0}/Tools.ScreenCheck.exe", Utility.StartupPath);
            if (!File.Exists(strCurentPath))
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo, "Program name not found.");
                return false;
            }
            try
            {
                if (commandInfo.ParamInfo[0].Value == "0")
                {
                    if (CEProcess.IsRunning(strCurentPath) && !CEProcess.Kill(strCurentPath))
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                }
                else if (commandInfo.ParamInfo[0].Value == "1")
                {
                    if (!CEProcess.IsRunning(strCurentPath))
                    {
                        Process.Start(strCurentPath, "");
                        Thread.Sleep(2 * 1000);
                        if (!string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                        {
                            if (commandInfo.ParamInfo[1].Value == "0")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("MainForm");
                            else if (commandInfo.ParamInfo[1].Value == "1")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("DEAD_PIXEL_TEST");
                            else if (commandInfo.ParamInfo[1].Value == "2")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("DRAWER_TEST");
                            else if (commandInfo.ParamInfo[1].Value == "3")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("AUDIO_TEST");
                            else if (commandInfo.ParamInfo[1].Value == "4")
                            {
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("LIGHT_TEST");
                                uint backlight = 50;
                                backlight = uint.Parse(commandInfo.ParamInfo[2].Value);
                                if (backlight < 0 || backlight > 100)
                                {
                                    AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                                    return false;
                                }
                                SOLVIZA.Core.Platform.BackLight.SetBackLightPercent(backlight);
                            }
                            else if (commandInfo.ParamInfo[1].Value == "5")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("BLE_TEST");
                            else
                            {
                                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                                return false;
                            }
                        }
                        else
                        {
                            AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                            return false;
                        }
                    }
                }
                else if (commandInfo.ParamInfo[0].Value == "2")
                {
                    if (CEProcess.IsRunning(strCurentPath))
                    {
                        if (!string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                        {
                            if (commandInfo.ParamInfo[1].Value == "0")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("MainForm");
                            else if (commandInfo.ParamInfo[1].Value == "1")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("DEAD_PIXEL_TEST");
                            else if (commandInfo.ParamInfo[1].Value == "2")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("DRAWER_TEST");
                            else if (commandInfo.ParamInfo[1].Value == "3")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("AUDIO_TEST");
                            else if (commandInfo.ParamInfo[1].Value == "4")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("LIGHT_TEST");
                            else if (commandInfo.ParamInfo[1].Value == "5")
                                SOLVIZA.SCPI.SCPICommand.SendNativeMessage("BLE_TEST");
                            else
                            {
                                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                                return false;
                            }
                        }
                        else
                        {
                            AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                            return false;
                        }
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                        return false;
                    }
                }
                else if (commandInfo.ParamInfo[0].Value == "3")
                {
                    if (CEProcess.IsRunning(strCurentPath))
                    {
                        System.IO.MemoryMappedFiles.MemoryMappedFile mmf = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(@"SOLVIZA_Screen_Audio_Check_Memory", 9);
                        byte[] ret = new byte[9];
                        mmf.CreateViewAccessor(0, 9).ReadArray(0, ret, 0, 9);
                        string reg = Convert.ToString(ret[0]);
                        for (int i = 1; i < ret.Length; i++)
                        {
                            reg += ",";
                            reg += Convert.ToString(ret[i]);
                        }
                        ScpiListener.Entity.WriteToOutBuffer(reg);
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                        return false;
                    }
                }
            }
            catch
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        private static bool SendPressureModuleCommand(CommandInfo commandInfo)
        {
            String pattern = @"(?<1>\d+):(?<2>\S+)";
            Match m = Regex.Match(commandInfo.ParamInfo[0].Value, pattern);
            if (m.Success)
            {
                byte address = byte.Parse(m.Groups[1].Value);
                string cmd = m.Groups[2].Value;
                if (!FwModuleCommand(address, cmd))
                {
                    AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                    return false;
                }
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }

            return true;
        }

        private static bool FwModuleCommand(byte address, string cmd)
        {
            try
            {
                IModule module = null;
                switch (address)
                {
                    case 131:
                        module = ExternalModules.Entity.ExtPA;
                        break;
                    case 132:
                        module = ExternalModules.Entity.ExtPB;
                        break;
                    case 133:
                        module = BMP.Entity;
                        break;
                }

                bool etxFindModule = false;
                if (module != null)
                {
                    if (module is BMP)
                    {
                        string[] parts = cmd.Trim().Split(':');
                        if (parts.Length >= 2)
                        {
                            etxFindModule = true;
                            switch (string.Format("{0}:{1}", parts[0], parts[1]))
                            {
                                case "R:MRMD":
                                    ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:MRMD:{1}:KPA",
                                        address.ToString("D3"),
                                        Units.Convert(BMP.Entity.PV.Value,
                                                            BMP.Entity.PUnit,
                                                            PressureUnit.kPa)));
                                    break;
                                case "R:OVER":
                                    ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:OVER:BMP280", address.ToString("D3")));
                                    break;
                                case "R:ORAN":
                                    ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:ORAN:60KPA:110KPA:A:0.05", address.ToString("D3")));
                                    break;

                                case "R:OTYPE":
                                    ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:OTYPE:{1}", address.ToString("D3"), BMP.Entity.SN));
                                    break;

                                case "W:OTYPE":
                                    if (parts.Length >= 3)
                                    {
                                        if (SOLVIZA.Core.Platform.BMP.BMP388.SetSerialnumber(parts[2]))
                                        {
                                            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:OTYPE:{1}", address.ToString("D3"), parts[2]));
                                        }
                                        else
                                        {
                                            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:E:{1}:1017", address.ToString("D3"), parts[1]));
                                            etxFindModule = false;
                                        }
                                    }
                                    else
                                    {
                                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:E:{1}:1017", address.ToString("D3"), parts[1]));
                                        etxFindModule = false;
                                    }
                                    break;
                                case "W:OUNIT":
                                    if (parts.Length >= 3 && parts[2] == "2")
                                    {
                                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:E:OUNIT:1024", address.ToString("D3")));
                                    }
                                    else
                                    {
                                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:E:{1}:1018", address.ToString("D3"), parts[1]));
                                        etxFindModule = false;
                                    }
                                    break;
                                default:
                                    ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:E:{1}:1018", address.ToString("D3"), parts[1]));
                                    etxFindModule = false;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        string commandType = string.Empty;
                        string commandResponse = string.Empty;
                        etxFindModule = ((PressureModule)module).PMCommands.ForwardCommand(cmd, ref commandType, ref commandResponse);
                        if (!string.IsNullOrEmpty(commandResponse))
                            ScpiListener.Entity.WriteToOutBuffer(commandResponse);
                    }
                }
                else
                {
                    string[] parts = cmd.Trim().Split(':');
                    if (parts.Length >= 2)
                    {
                        etxFindModule = true;
                        switch (string.Format("{0}:{1}", parts[0], parts[1]).ToUpper())
                        {
                            case "R:OVER":
                                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:OVER:SOLVIZA {1}", address.ToString("D3"), SOLVIZA.Core.Settings.SOLVIZAHost.AppVersion.ToString()));
                                break;
                            case "R:ODEVSN":
                                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:ODEVSN:{1}", address.ToString("D3"), SOLVIZA.Core.Settings.SOLVIZAHost.SerialNumber));
                                break;
                            case "R:OTYPE":
                                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:F:OTYPE:{1}", address.ToString("D3"), SOLVIZA.Core.Settings.SOLVIZAHost.Model));
                                break;
                        }
                    }
                    else
                    {
                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:E:1019", address.ToString("D3")));
                        etxFindModule = false;
                    }
                }

                return etxFindModule;
            }
            catch
            {
                return false;
            }
        }

        private static bool QueryPowerLine(CommandInfo commandinfo)
        {
            if (!PowerManager.BatteryInfo.IsBatteryOnline)
            {
                AddMessageToErrorQueue(ExecutionError.Execution_Error, commandinfo);
                return false;
            }
            if (PowerManager.BatteryInfo.IsACOnline)
                ScpiListener.Entity.WriteToOutBuffer("1");
            else
                ScpiListener.Entity.WriteToOutBuffer("0");
            return true;
        }

        #endregion "GET:SYSTemTime"
    }
}
