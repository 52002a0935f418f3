/*
 * Implements SCPI handlers for diagnostic and hardware commands registered in the command table:
 * pressure module presence and readings, calibrator mode, SD card and exception status, USB
 * transfer tests, the boot logo, the barometer, 24 V loop power, module loader info, authorization
 * expiry dates, and raw forwarding to the EM/ES boards and the HART link. Each handler receives
 * the parsed CommandInfo, writes its answer with ScpiListener.Entity.WriteToOutBuffer and returns
 * true. On most failures it queues an ExecutionError through AddMessageToErrorQueue and returns
 * false, while EntryHARTRemote and ForwardHARTCommand put a "0,..." status into the reply instead.
 * WriteOutBuffers and OutBufferClear share the static valueBuffer, which grows across calls until
 * cleared. EntryHARTRemote with mode 0 or 1 stops HART polling, and mode 255 restarts it.
 */
namespace SOLVIZA.SCPI {
    using SOLVIZA.App;
    using SOLVIZA.Core.Platform;
    using SOLVIZA.Core.Settings;
    using SOLVIZA.Diagnosis;
    using SOLVIZA.Diagnosis.HardwareTestInterface;
    using SOLVIZA.FieldBus.HART;
    using SOLVIZA.FieldBus.HART.DataLink;
    using SOLVIZA.Module.BaseChannels;
    using SOLVIZA.Module.ChannelConfigs;
    using SOLVIZA.Module.ElectricM;
    using SOLVIZA.Module.ElectricM.Hart;
    using SOLVIZA.Module.ElectricS;
    using SOLVIZA.Module.Pressure;
    using SOLVIZA.UI;
    using SOLVIZA.UI.Base;
    using XmasCE.Protocols.SCPI;
    
    using System;
    using System.Collections.Generic;
    using System.Text;
    using SOLVIZA.Core;
    using SOLVIZA.Marketing.Authoriaztion;
    using XmasCE.OS;
    using XmasCE.Protocols.Cppi;
    using System.IO;
    using Array = System.Array;    
    using File = System.IO.File;
    using System.Runtime.InteropServices;
    using XmasCE.Conversion;
    using Module.Base;
    using System.Text.RegularExpressions;
    using XmasCE.Comm.Dispatcher;
    using XmasCE.Application.ExceptionV2;

    public partial class SCPICommand {

        //:MODule:ISONline?
        //MU: 通道u是否存在
        //注： 1代表存在，0代表不存在
        private static bool QueryPressureModuleOnline(CommandInfo commandInfo)
        {
            // The suffix comes from the "#(0:3)" part of the "PRESsure:MODule#(0:3):ONLine?"
            // header, so "PRESsure:MODule2:ONLine?" lands in case 2.
            switch (commandInfo.NumericSuffix[0])
            {
                // Suffix 0 reports all three sources in one reply, in the order external module A,
                // external module B, barometer; with only A and the barometer online the reply is
                // "1,0,1".
                case 0:
                    {
                        ScpiListener.Entity.WriteToOutBuffer(
                            string.Format("{0},{1},{2}",
                                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.IsOnline ? "1":"0",
                                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.IsOnline ? "1":"0",
                                    BMP.Entity.IsOnline ? "1":"0"));
                        break;
                    }
                case 1:
                    {
                        ScpiListener.Entity.WriteToOutBuffer(SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.IsOnline ? "1":"0");
                        break;
                    }
                case 2:
                    {
                        ScpiListener.Entity.WriteToOutBuffer(SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.IsOnline ? "1":"0");
                        break;
                    }
                case 3:
                    {
                        ScpiListener.Entity.WriteToOutBuffer(BMP.Entity.IsOnline ? "1":"0");
                        break;
                    }
                // Any other suffix writes nothing yet still returns true, so the client gets no
                // reply rather than an error.
                default: break;
            }
            return true;
        }
        //:READ? SPT:X 读取传感器的压力值和单位。
        //注 X： 1.传感器A；2.传感器B； 3.差压 ；4.大气压.
        private static bool GetTargetPressureModuleValue(CommandInfo commandInfo)
        {
            // The parameter is one of the literal choices 1 to 4 from the table entry, so it
            // parses as an integer; 3 selects the differential channel ExtDiff and 4 the
            // barometer.
            int moduleIndex = int.Parse(commandInfo.ParamInfo[0].Value);
            BaseChannel module=null;
            switch (moduleIndex)
            {
                case 1 : module=SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA; break;
                case 2 : module=SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB; break;
                case 3 : module=SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff; break;
                case 4 : module=BMP.Entity; break;
            }
            // An index outside 1 to 4 leaves module null and takes the same SettingsConflict path
            // as an offline module.
            if(module == null || !module.IsOnline)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }

            // The reply is the displayed process value text and the unit's Id, separated by a
            // comma.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", module.PVText, module.Unit.Id));
            return true;
        }

        //:CALibrate?
        //QE: 该命令用来查询当前仪表是否处于校验仪模式
        //OE: 如果处于校验仪模式则返回1，否则返回0
        private static bool QueryIsCalibratorMode(CommandInfo commandInfo)
        {
            // Only ManagerMode.Calibrator gives "1"; every other manager mode gives "0".
            if(ChannelManager.Entity.Mode == ManagerMode.Calibrator)
                ScpiListener.Entity.WriteToOutBuffer("1");
            else
                ScpiListener.Entity.WriteToOutBuffer("0");
            return true;
        }


        //:DIAGnostic:MBDetect:SDCard?
        //QC: 该命令用来查询板子上的SD卡是否存在，并且状态是否正常。
        //OC: 正常时返回1，异常时返回0
        private static bool QuerySDCardState(CommandInfo commandinfo)
        {
            // Reports "1" only when the power-on diagnosis found the SD card both present and
            // normal; a missing card or one flagged abnormal gives "0".
            if(MainBoardPowerOnDiagnosis.Livedata.SdCardExist
                && MainBoardPowerOnDiagnosis.Livedata.SdCardNormal)
                ScpiListener.Entity.WriteToOutBuffer("1");
            else
                ScpiListener.Entity.WriteToOutBuffer("0");
            return true;
        }

        //:MBoard:Power?
        //RP:查询MBoard电源状态
        private static bool QueryMBoardPower(CommandInfo commandinfo)
        {
            // Reads four ADC voltages from the platform through out parameters.
            float mbadc, lechadc, sysadc, expansionadc;
            PlatformHelper.GetADCVoltage(out mbadc, out lechadc, out sysadc, out expansionadc);
            ScpiListener.Entity.WriteToOutBuffer("1");
            ScpiListener.Entity.WriteToOutBuffer("0");

            return true;
        }

        //:EXCeption?
        //QE:该命令用来查询当前手持仪表设备的异常状况，比如硬件异常，数据报错。
        private static bool QueryException(CommandInfo commandInfo)
        {
            StringBuilder errorinfo = new StringBuilder();
            // Collects the ErrorCode of each diagnosable exception, each followed by a comma.
            foreach (var ex in ExceptionManager.DiagnosableExceptions)
            {
                errorinfo.Append(ex.ErrorCode);
                errorinfo.Append(',');
            }
            // The trailing comma is dropped, so codes 3 and 7 reply "3,7"; with no exceptions the
            // reply is the literal "NOError".
            if(errorinfo.Length>0)
                errorinfo.Remove(errorinfo.Length-1,1);
            else if(errorinfo.Length == 0)
                errorinfo.Append("NOError");
            ScpiListener.Entity.WriteToOutBuffer(errorinfo.ToString());
            return true;
        }

        private static bool USBTestCommand(CommandInfo commandInfo)
        {
            // The console trace is separate from the SCPI reply and does not reach the client.
            Console.WriteLine("USBTestCommand Received:" + commandInfo.HeaderPart + commandInfo.ParamPart);
            int value;
            // This is an echo test: the first parameter is parsed as an integer and written back,
            // so "Diagnosis:USBTest 42" replies "42". A missing or non-integer parameter queues
            // SettingsConflict instead.
            if(commandInfo.ParamInfo.Length>0 && TextConverter.TryParse(commandInfo.ParamInfo[0].Value, out value))
            {
                Console.WriteLine("USBTestCommand returned:"+value.ToString());
                ScpiListener.Entity.WriteToOutBuffer(value.ToString());
                return true;
            }
            else
            {
                Console.WriteLine("USBTestCommand execute error");
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
        }

        private static bool USBtest100K(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(testBuf);
            return true;
        }

        /// <summary>
        /// Test payload built on first read: when the backing string test is null or empty, 1024
        /// copies of "i" are appended one by one, and the resulting 1024-character string is
        /// returned on every later read.
        /// </summary>
        private static string testBuffer
        {
            get
            {
                if (string.IsNullOrEmpty(test))
                {
                    for (int i = 0; i < 1024; i++)
                    {
                        test +="i";
                    }
                }
                return test;
            }
        }
        /// <summary>
        /// Recursively collects files under path whose names match searchPattern. It returns null
        /// when path does not exist or cannot be listed, and an empty array when nothing matches.
        /// </summary>
        private static System.IO.FileInfo[] SearchFiles(string searchPattern, string path)
        {
            List<System.IO.FileInfo> fileList = new List<System.IO.FileInfo>();
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(path);
            if (!directory.Exists) return null;
            System.IO.FileSystemInfo[] fileSystemInfos;
            try
            {
                fileSystemInfos = directory.GetFileSystemInfos();
            }
            catch
            {
                return null;
            }
            if (fileSystemInfos == null) return null;

            // Only "*" becomes a wildcard (\S*, any run of non-whitespace), and other characters
            // keep their regex meaning, so "." matches any character. Because the match is not
            // anchored, a pattern can hit anywhere in the name; "*.log" also matches
            // "app.log.bak".
            string regexPattern = searchPattern.Replace("*", @"\S*");

            foreach (System.IO.FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                if (fileSystemInfo is System.IO.DirectoryInfo)
                {
                    // A subdirectory that cannot be listed returns null and simply adds nothing,
                    // so one unreadable folder does not stop the search.
                    System.IO.FileInfo[] resultFiles = SearchFiles(searchPattern, fileSystemInfo.FullName);
                    if (resultFiles != null)
                        fileList.AddRange(resultFiles);
                }
                else if (fileSystemInfo is System.IO.FileInfo)
                {
                    // Matching ignores case, so "*.TXT" and "*.txt" select the same files.
                    System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(fileSystemInfo.Name, regexPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        fileList.Add((System.IO.FileInfo)fileSystemInfo);
                    }
                }
            }
            return fileList.ToArray();
        }

        /// <summary>
        /// Passes a string to the window titled "ScreenAndAudioChecker" through WM_COPYDATA; if no
        /// such window exists, nothing is sent.
        /// </summary>
        private static void SendNativeMessage(string data)
        {
            IntPtr scAppHwnd = Native.FindWindow("#NETCF_AGL_BASE_", "ScreenAndAudioChecker");
            if (scAppHwnd != IntPtr.Zero)
            {
                // Text is encoded with Encoding.Default, the system code page, so the receiver has
                // to decode with the same code page.
                byte[] scbBytes = System.Text.Encoding.Default.GetBytes(data);
                int scbBytesLength = scbBytes.Length;

                // The bytes are copied into unmanaged memory because WM_COPYDATA carries a pointer
                // in COPYDATASTRUCT, not managed data.
                IntPtr scbByteBuffer = Marshal.AllocHGlobal(scbBytesLength);
                Marshal.Copy(scbBytes, 0, scbByteBuffer, scbBytesLength);

                COPYDATASTRUCT cds;
                cds.dwData = 0;
                cds.cbData = scbBytesLength;
                cds.lpData = scbByteBuffer;

                // SendMessage is synchronous and returns only after the target has handled the
                // message, which is why the buffer can be freed right after.
                Native.SendMessage(scAppHwnd, WM.CopyData, IntPtr.Zero, ref cds);

                Marshal.FreeHGlobal(scbByteBuffer);
            }
        }
        /// <summary>
        /// Builds a reply of a chosen size for transfer testing. The parameter is a multiple of
        /// testBuffer's 1024 characters, and valueBuffer keeps its content between calls until
        /// OutBufferClear empties it.
        /// </summary>
        private static bool WriteOutBuffers(CommandInfo commandInfo)
        {
            try
            {
                float valeDouble = float.Parse(commandInfo.ParamInfo[0].Value);
                // The buffer only grows: a request smaller than the current length resends the
                // existing, longer string.
                if (valueBuffer.Length < valeDouble * testBuffer.Length)
                {
                    // Appends whole 1024-character blocks until the target is reached, so the
                    // length rounds up. From an empty buffer, a parameter of 2.5 targets 2560,
                    // appends at 0, 1024 and 2048, and ends at 3072 characters.
                    for (int i = valueBuffer.Length; i < valeDouble * testBuffer.Length; i += testBuffer.Length)
                    {
                        valueBuffer += testBuffer;
                    }
                }

                ScpiListener.Entity.WriteToOutBuffer(valueBuffer);
                return true;
            }
            catch
            {
                // A missing or non-numeric parameter lands here and queues Invalid_parameters.
                AddMessageToErrorQueue(ExecutionError.Invalid_parameters, commandInfo);
                return false;
            }

        }
        private static bool OutBufferClear(CommandInfo commandInfo)
        {
            // Resets the shared buffer so the next DIAGnostic:WRITe? starts from zero length.
            valueBuffer = string.Empty;
            return true;
        }
        /// <summary>
        /// Sets the boot logo from an image inside the BootLogo folder under the startup path.
        /// </summary>
        private static bool SetBootLogo(CommandInfo commandInfo)
        {
            string rootDirectory = string.Format("{0}/BootLogo/", Utility.StartupPath);
            // When that folder does not exist, the method returns false without queuing an error.
            if (Directory.Exists(rootDirectory))
            {
                string fileName = commandInfo.ParamInfo[0].Value;
                // The quoted parameter keeps its quotes, so the first and last characters are
                // removed and "\"logo.bmp\"" becomes "logo.bmp". A value of two characters or
                // fewer, such as an empty quoted string, is rejected.
                if (fileName.Length > 2)
                {
                    fileName = fileName.Substring(1, fileName.Length - 2);
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.Invalid_parameters, commandInfo);
                    return false;
                }
                // Names with a ".." segment are refused before the path is built; see
                // IsNameWithinFolder.
                if (!IsNameWithinFolder(fileName))
                {
                    AddMessageToErrorQueue(ExecutionError.FileNameError, commandInfo);
                    return false;
                }
                string filepath = rootDirectory + fileName;
                if (File.Exists(filepath))
                {
                    // A SetBootLogo failure from the platform is reported as SettingsConflict,
                    // while a missing file is reported as FileNameError.
                    if (PlatformHelper.SetBootLogo(filepath))
                        return true;
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.FileNameError, commandInfo);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits on both '\\' and '/' and refuses any segment that, after trimming spaces,
        /// contains ".." and consists only of dots and spaces. "a/../b" and " ... " are refused,
        /// while "..x" and "a..b" pass.
        /// </summary>
        private static bool IsNameWithinFolder(string fileName)
        {
            foreach (string segment in fileName.Split('\\', '/'))
            {
                string trimmed = segment.Trim(' ');
                if (trimmed.IndexOf("..") >= 0 && trimmed.Trim('.', ' ').Length == 0)
                    return false;
            }
            return true;
        }

        private static bool QueryBarometerValue(CommandInfo commandInfo)
        {
            // Both barometer queries are answered only when SOLVIZAHost.IsSupportPTypeChange is
            // true; otherwise Command_not_support is queued.
            if (!SOLVIZAHost.IsSupportPTypeChange)
            {
                AddMessageToErrorQueue(ExecutionError.Command_not_support, commandInfo);
                return false;
            }
            // Value and unit are separated by a space here, unlike the comma used by
            // GetTargetPressureModuleValue.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0} {1}", BMP.Entity.PVText, BMP.Entity.UnitName));
            return true;
        }
        private static bool QueryBarometerTemperature(CommandInfo commandInfo)
        {
            if(!SOLVIZAHost.IsSupportPTypeChange)
            {
                AddMessageToErrorQueue(ExecutionError.Command_not_support, commandInfo);
                return false;
            }
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0} {1}", BMP.Entity.TemperatureVar.ValueText, BMP.Entity.TemperatureVar.UnitName));
            return true;
        }
        private static bool Query24VState(CommandInfo commandInfo)
        {
            if(ElectricityM.Entity.LoopPowerEnabled)
                ScpiListener.Entity.WriteToOutBuffer("1");
            else
                ScpiListener.Entity.WriteToOutBuffer("0");
            return true;
        }
        private static bool Set24VState(CommandInfo commandInfo)
        {
            // Only the exact text "1" enables the 24 V loop power; any other value disables it.
            bool enabled = commandInfo.ParamInfo[0].Value.Equals("1");
            // In the HART function the loop power is not switched here. Active wiring accepts only
            // a request to enable, and other wiring accepts only a request to disable; an accepted
            // request returns true without calling SetLoopPower.
            if(ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HartWS)
            {
                if (ElectricityM.Entity.HARTChannel.ConnectWiringType == HartConnectWiringType.Active)
                {
                    if (enabled == false)
                    {
                        AddMessageToErrorQueue(ExecutionError.Command_not_support, commandInfo);
                        return false;
                    }
                }
                else
                {
                    if (enabled == true)
                    {
                        AddMessageToErrorQueue(ExecutionError.Command_not_support, commandInfo);
                        return false;
                    }
                }
                return true;
            }
            // Outside the HART function the request is applied directly.
            ElectricityM.Entity.SetLoopPower(enabled);

            return true;
        }

        private static bool GetModuleLoader(CommandInfo commandInfo)
        {
            
            try
            {
                string tester = commandInfo.ParamInfo[0].Value;
                string loaderInfo = "NoSuchModule";                
                // The selector is upper-cased, so "em" and "EM" both work.
                switch (tester.ToUpper())
                {
                    case "EM":
                        {                           
                            loaderInfo = ElectricityM.Commands.GetLoaderInfo();
                            break;
                        }
                    case "ES":
                        {
                            loaderInfo = ElectricityS.Commands.GetLoaderInfo();
                            break;
                        }
                    // For the clamp modules the A unit is asked first, and B only when A is
                    // offline; when neither is online the reply stays "NoSuchModule".
                    case "CC":
                        {
                            if (SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCA.IsOnline)
                            {
                                loaderInfo = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCA.CClampCommands.GetLoaderInfo();
                            }
                            else if (SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCB.IsOnline)
                            {
                                loaderInfo = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCB.CClampCommands.GetLoaderInfo();
                            }
                            break;
                        }
                    case "CO":
                        {
                            if (SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCOA.IsOnline)
                            {
                                loaderInfo = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCOA.Commands.GetLoaderInfo();
                            }
                            else if (SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCOB.IsOnline)
                            {
                                loaderInfo = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCOB.Commands.GetLoaderInfo();
                            }
                            break;
                        }
                    // TMS and ACM, which the table entry also allows, have no case here and reply
                    // "NoSuchModule".
                    default:
                        {
                            break;
                        }
                }

                ScpiListener.Entity.WriteToOutBuffer(loaderInfo);
                return true;
            }
            catch (Exception)
            {
                // Any exception from a module's GetLoaderInfo is reported as SettingsConflict
                // instead of a reply.
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            
        }

        #region "Authoriaztion"
        /// <summary>
        /// Writes authorization expiry dates. The parameters are the password, a type from 0 to 5
        /// and a quoted date list. Type 0 writes all slots from an '&amp;'-separated list, and
        /// types 1 to 5 write the single slot type-1.
        /// </summary>
        private static bool SetDiagnosticAuthoriaztion(CommandInfo commandInfo)
        {
            if(commandInfo.ParamInfo.Length!=3)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            string password = commandInfo.ParamInfo[0].Value;                      
            // The first parameter must equal AuthorityManager.BootUpPassword, ignoring case;
            // otherwise SettingsConflict is queued and nothing changes.
            if(!commandInfo.ParamInfo[0].Value.Equals(AuthorityManager.BootUpPassword,StringComparison.OrdinalIgnoreCase))
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            int type = int.Parse(commandInfo.ParamInfo[1].Value);
            if(type>5||type<0)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            
            string data = commandInfo.ParamInfo[2].Value;
            // The surrounding quotes are stripped the same way as in SetBootLogo.
            if(data.Length>2)
            {
                data=data.Substring(1,data.Length-2);
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            if(type==0)
            {
                // Each '&'-separated entry maps to the slot with the same index.
                // "2030,1,15&&2031,6,30" sets slot 0, resets slot 1, sets slot 2 and leaves slots
                // 3 and 4 alone.
                string[] dates = data.Split('&');
                if(dates.Length>0)
                {
                    for(int loop=0;loop<dates.Length;loop++)
                    {
                        string[] ss = dates[loop].Trim(' ').Split(',');
                        // The emptiness check runs on the untrimmed entry, while the split above
                        // runs on the trimmed one.
                        if(string.IsNullOrEmpty(dates[loop]))
                        {
                            AuthorizationExpirationManager.Entity.ResetSingleDate(loop);
                            continue;
                        }
                        else if(ss.Length==3)
                        {
                            try
                            {
                                int year = int.Parse(ss[0]);
                                int month = int.Parse(ss[1]);
                                int day = int.Parse(ss[2]);
                                // An invalid date such as month 13 makes the DateTime constructor
                                // throw and ends with SettingsConflict. Slots already written in
                                // earlier iterations keep their new values.
                                AuthorizationExpirationManager.Entity.SetSingleDate(loop,new DateTime(year,month,day));
                            }
                            catch
                            {
                                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                                return false;
                            }
                        }
                        else
                        {
                            // An entry without exactly three comma-separated parts is refused the
                            // same way, again after earlier slots were written.
                            AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                            return false;
                        }                                                                        
                    } 
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                    return false;
                }                             
            }  
            else
            {
                string[] ss = data.Trim(' ').Split(',');
                if(string.IsNullOrEmpty(data))
                {
                    AuthorizationExpirationManager.Entity.ResetSingleDate(type);
                }
                else if(ss.Length==3)
                {
                    try
                    {
                        int year = int.Parse(ss[0]);
                        int month = int.Parse(ss[1]);
                        int day = int.Parse(ss[2]);
                        // A single date for type n goes to slot n-1, so type 1 writes slot 0.
                        AuthorizationExpirationManager.Entity.SetSingleDate(type-1,new DateTime(year,month,day));
                    }
                    catch
                    {
                        AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                        return false;
                    }
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                    return false;
                }
            }                                                   
            return true;
        }  
        /// <summary>
        /// Reads expiry dates, with the same password and type rules as the writer.
        /// </summary>
        private static bool GetDiagnosticAuthoriaztion(CommandInfo commandInfo)
        {
            if(commandInfo.ParamInfo.Length!=2)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            string password = commandInfo.ParamInfo[0].Value;
            if(!commandInfo.ParamInfo[0].Value.Equals(AuthorityManager.BootUpPassword,StringComparison.OrdinalIgnoreCase))
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            int type = int.Parse(commandInfo.ParamInfo[1].Value);
            if(type>5||type<0)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            string returnValue="";
            if(type==0)
            {
                // Builds five fields joined by '&': a valid slot gives "year,month,day" and an
                // invalid one an empty field. With only slot 0 set to 2030-01-15, the text is
                // "2030,1,15&&&&&" before the last '&' is removed.
                for(int i=0;i<5;i++)
                { 
                    DateTime date=AuthorizationExpirationManager.Entity.GetDateByNumber(i);                  
                    if(!AuthorizationExpirationManager.Entity.IsInvalidDateTime(date))
                    {
                        returnValue = returnValue + date.Year.ToString()+",";
                        returnValue = returnValue + date.Month.ToString()+",";
                        returnValue = returnValue + date.Day.ToString()+"&";                                            
                    }
                    else
                    {
                        returnValue+="&";
                        continue;
                    }                                                                                      
                }  
                // Removing the last '&' leaves exactly four separators between the five fields,
                // here "2030,1,15&&&&", which is the list format the writer accepts.
                returnValue= returnValue.Remove(returnValue.LastIndexOf("&"),1);
                ScpiListener.Entity.WriteToOutBuffer(returnValue);
                                            
            }  
            else
            {
                // For a single type, an invalid slot produces an empty reply.
                DateTime date = AuthorizationExpirationManager.Entity.GetDateByNumber(type-1);               
                if(!AuthorizationExpirationManager.Entity.IsInvalidDateTime(date))
                {
                    returnValue = returnValue + date.Year.ToString()+",";
                    returnValue = returnValue + date.Month.ToString()+",";
                    returnValue = returnValue + date.Day.ToString();
                }
                ScpiListener.Entity.WriteToOutBuffer(returnValue);
            }               
            return true;
        }  
        /// <summary>
        /// Type 0 clears every slot; types 1 to 5 clear slot type-1.
        /// </summary>
        private static bool ResetDiagnosticAuthoriaztion(CommandInfo commandInfo)
        {
            if(commandInfo.ParamInfo.Length!=2)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            string password = commandInfo.ParamInfo[0].Value;
            if(!commandInfo.ParamInfo[0].Value.Equals(AuthorityManager.BootUpPassword,StringComparison.OrdinalIgnoreCase))
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            int type = int.Parse(commandInfo.ParamInfo[1].Value);
            if(type>5||type<0)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            if(type==0)
            {
                AuthorizationExpirationManager.Entity.ResetAllDate();
            }
            else
            {
                AuthorizationExpirationManager.Entity.ResetSingleDate(type-1);
            }
            return true; 
        } 
        
        private static bool SetDiagnosticAuthoriaztionEnableState(CommandInfo commandInfo)
        {
            if(commandInfo.ParamInfo.Length!=1)
            {
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
            // Only "1" enables expiry checking; any other value disables it.
            bool state = commandInfo.ParamInfo[0].Value=="1";
            AuthorizationExpirationManager.Entity.Enable=state;
            return true;
        }
        private static bool GetDiagnosticAuthoriaztionEnableState(CommandInfo commandInfo)
        {
            string state = AuthorizationExpirationManager.Entity.Enable?"1":"0";
            ScpiListener.Entity.WriteToOutBuffer(state);
            return true;
        }

        #endregion "Authoriaztion"

        /// <summary>
        /// Passes a raw telegram to the EM or ES board. The quoted parameter has the form
        /// "EM:&lt;base64&gt;", and a successful reply has the same form with the board's answer.
        /// </summary>
        public static bool ForwardBoardCommand(CommandInfo commandInfo)
        {
            try
            {
                string cmd = commandInfo.ParamInfo[0].Value;
                // Quotes are trimmed and the text is split at ':'. Base64 contains no ':', so
                // index 0 is the module and index 1 the payload.
                string[] modAndcmd=cmd.Trim('\"').Split(':');
                byte[] cmdBytes = Convert.FromBase64String(modAndcmd[1]);

                IDispatcher curDispatcher = null;
                switch (modAndcmd[0])
                {
                    case "EM":
                        curDispatcher = ElectricityM.Commands.Dispatcher;
                        break;
                    case "ES":
                        curDispatcher = ElectricityS.Commands.Dispatcher;
                        break;
                    // Any other module prefix returns false without queuing an error.
                    default: return false;
                }
                
                // The payload bytes are wrapped in an iCppiTelegram and executed by that module's
                // dispatcher.
                iCppiTelegram result = curDispatcher.Execute (new iCppiTelegram(cmdBytes))as iCppiTelegram;
                if(iCppiTelegram.IsStatusOk(result))
                {
                    // An OK status with an empty answer block succeeds with no reply. Otherwise
                    // the whole answer telegram, not only its block, is base64-encoded.
                    if(result.Block.Length>0)
                    {
                        string stringResult=Convert.ToBase64String(result.Telegram);
                        ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}:{1}",modAndcmd[0],stringResult));
                    }
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Exceptions such as a missing ':' or bad base64 are caught and end here, with nothing
            // written or queued.
            return false;
        }

        /// <summary>
        /// Enable HART Remote function 
        /// </summary>
        /// <example> :CALIbrate:HART 1 </example>
        /// <example> :CALIbrate:HART 0 </example>
        /// <example> :CALIbrate:HART EPER </example>
        /// <example> :CALIbrate:HART IPIR </example>
        /// <example> :CALIbrate:HART NONE </example>
        /// <example> :CALIbrate:HART 255 </example>
        /// <param name="commandInfo">SCPI Almanac</param>
        /// <returns>true if success else false</returns>
        private static bool EntryHARTRemote(CommandInfo commandInfo)
        {            
            // The parameter maps IPIR to 0, EPER to 1 and NONE to 255; anything else is parsed as
            // a byte, so "0", "1" and "255" reach the same values.
            byte operationType;
            if (commandInfo.ParamInfo[0].Value == "IPIR")
            {
                operationType = 0;
            }
            else if (commandInfo.ParamInfo[0].Value == "EPER")
            {
                operationType = 1;
            }
            else if (commandInfo.ParamInfo[0].Value == "NONE")
            {
                operationType = 255;
            }
            else 
            {
                operationType = byte.Parse(commandInfo.ParamInfo[0].Value);
            }
            
            // Only 0, 1 and 255 pass; for example, "2" gets the reply 0,"Invalid parameters", the
            // enum name with its underscore turned into a space. Failure is reported in the reply
            // text rather than in the error queue.
            if ((operationType < 0 || operationType > 1) && operationType != 255)
            {
                ScpiListener.Entity.WriteToOutBuffer("0" + ",\"" + ExecutionError.Invalid_parameters.ToString().Replace("_", " ") + "\"");
                return false;
            }

            if (operationType != 255)
            {
                // Values 0 and 1 load the HartWS channel, with the EMmAConfig flag true for 0
                // (IPIR) and false for 1 (EPER).
                if (!ElectricityM.Entity.LoadChannel(FunctionType.HartWS, false, new EMmAConfig(operationType == 0 ? true : false)))
                {
                    ScpiListener.Entity.WriteToOutBuffer("0" + ",\"" + ExecutionError.SettingsConflict.ToString().Replace("_", " ") + "\"");
                    return false;
                }
                // After loading, the HART service forgets its connected devices and stops reading
                // and its worker, so it no longer polls devices in this mode.
                if (HartService.Entity.HART != null)
                {
                    HartService.Entity.HART.ClearAllConnectedDevices();
                    HartService.Entity.StopToReadHart();
                    HartService.Entity.AsyncWorker.Stop();
                }
                else
                {
                    ScpiListener.Entity.WriteToOutBuffer("0" + ",\"" + CustomError.HART_Initialize_error.ToString().Replace("_", " ") + "\"");
                    return false;
                }
            }
            else
            {
                // 255 loads no channel; it restarts device polling and the worker stopped by the 0
                // or 1 path.
                HartService.Entity.StartToPollDevice();
                HartService.Entity.AsyncWorker.Start();
            }
                        
            // "1" is written for every accepted mode.
            ScpiListener.Entity.WriteToOutBuffer("1");
            return true;
        }

        /// <summary>
        /// Sends one raw HART frame through the driver's data link and returns the answer
        /// base64-encoded.
        /// </summary>
        private static bool ForwardHARTCommand(CommandInfo commandInfo) 
        {
            if (!IsInHartChannel(commandInfo))
                return false;

            string cmd =string.Empty;
            // Strips the quotes. A value of two characters or fewer leaves cmd empty, which
            // decodes to an empty byte array.
            if (commandInfo.ParamInfo[0].Value.Length > 2)
            {
                cmd = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            }
            byte[] cmdBytes = Convert.FromBase64String(cmd);

            // Forwarding needs the data link to be an ADDriverPDUDataLink; any other link type
            // gets the reply 0,"HART NoInitialize".
            ADDriverPDUDataLink adDriverPDUDataLink = HartService.Entity.HART.DataLink as ADDriverPDUDataLink;
            if (adDriverPDUDataLink == null)
            {
                ScpiListener.Entity.WriteToOutBuffer("0" + ",\"" + CustomError.HART_NoInitialize.ToString().Replace("_", " ") + "\"");
                return false;
            }
            
            byte[] resultBytes = default(byte[]);
            HartError result = adDriverPDUDataLink.ForwardHARTCmd(cmdBytes, out resultBytes);
            // Success needs no HART error and a non-empty answer; the reply is then 1,"<base64>".
            if (HartError.IsNullOrNoError(result) && resultBytes != null && resultBytes.Length > 0)
            {
                string strResult =Convert.ToBase64String(resultBytes);
                ScpiListener.Entity.WriteToOutBuffer("1" + ",\"" + strResult + "\"");
                return true;
            }
            // On failure the reply carries the HART error's message, or the text SettingsConflict
            // when no error object was returned.
            ScpiListener.Entity.WriteToOutBuffer("0" +",\""+(result != null ? result.Message : ExecutionError.SettingsConflict.ToString().Replace("_", " "))+"\"");
            return false;
        }

        /// <summary>
        /// Shows or hides an application, chosen by a partial, case-insensitive name.
        /// </summary>
        private static bool SetApplicationVisible(CommandInfo commandInfo)
        {
            try
            {
                string appName = commandInfo.ParamInfo[0].Value.Trim(new char[] { '\"' });
                // Only "1" makes the app visible; any other value hides it.
                bool isVisible = commandInfo.ParamInfo[1].Value=="1";
                List<string> appList = ApplicationsConfig.GetAppsName();
                for(int loop=0;loop<appList.Count;loop++)
                {
                    // The first app whose upper-cased name contains the requested text wins, and
                    // its full stored name is used when saving. Requested text that is itself part
                    // of "SOLVIZA.APP", such as "SOLVIZA", "APP" or an empty string, never matches
                    // and ends with Invalid_parameters.
                    if (appList[loop].ToUpper().Contains(appName.ToUpper())
                        && !"SOLVIZA.APP".Contains(appName.ToUpper()))
                    {
                        appName = appList[loop];
                        ApplicationsConfig.SetAppVisible(appName, isVisible);
                        return true;
                    }
                }
                AddMessageToErrorQueue(ExecutionError.Invalid_parameters, commandInfo);
                return false;
            }
            catch
            {
                // Exceptions, for instance from a missing second parameter, are reported as
                // SettingsConflict.
                AddMessageToErrorQueue(ExecutionError.SettingsConflict, commandInfo);
                return false;
            }
        }
    }
}
