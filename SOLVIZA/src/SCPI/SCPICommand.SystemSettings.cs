/*
 * Handles the system-settings SCPI commands. Each static handler takes a parsed CommandInfo and
 * reads its ParamInfo values, or the NumericSuffix for trace data. It either writes one reply
 * string through ScpiListener.Entity.WriteToOutBuffer or changes a setting such as the screen
 * lock, clock, beeps, volume, language, backlight, power timeouts or Bluetooth. Failures go to the
 * shared error queue through AddMessageToErrorQueue, which QueryErrorMessage later drains.
 * Power-timeout setters depend on one another: the backlight option must be nonzero before the
 * sleep time is set, and both must be nonzero before the power-off time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

using SOLVIZA.Windows;
using SOLVIZA.Core;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Settings;
using SOLVIZA.Core.Platform;
using SOLVIZA.Core.Settings.Configs;
using SOLVIZA.Resources;

using SOLVIZA.BGM111;
using SOLVIZA.RemoteLink;
using SOLVIZA.RemoteLink.Serialization;

using XmasCE.IO.Log;
using XmasCE.Conversion;
using XmasCE.Application.Core;
using XmasCE.Protocols.SCPI;

using SOLVIZA.Module;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.UI.Components.PopupForms;

namespace SOLVIZA.SCPI 
{
    public partial class SCPICommand
    {
        /// <summary>
        /// Replies "1" or "0" for the visibility of a configured application named by the first
        /// parameter. If no configured name matches, it queues Parameter_Error but still returns
        /// true. Any exception, including a missing parameter, queues Execution_Error and returns
        /// false.
        /// </summary>
        private static bool GetApplicationVisible(CommandInfo commandInfo)
        {
            try
            {
                // Trim removes only leading and trailing double-quote characters, so a quoted SCPI
                // string such as "\"Foo\"" becomes Foo before matching.
                string appName = commandInfo.ParamInfo[0].Value.Trim(new char[] { '\"' });
                var appNames = ApplicationsConfig.GetAppsName();
                for (int i = 0; i < appNames.Count; i++) 
                {
                    // Case-insensitive substring match, and the first matching entry in
                    // GetAppsName order wins. A parameter that is itself part of "SOLVIZA.App"
                    // (such as "App") is never matched, so the host application cannot be queried
                    // this way.
                    if (appNames[i].ToUpper().Contains(appName.ToUpper()) && !"SOLVIZA.App".ToUpper().Contains(appName.ToUpper()))
                    {
                        // The partial parameter is replaced by the full configured name because
                        // GetAppVisible is looked up by that name, not by the substring the client
                        // sent.
                        appName = appNames[i];
                        ScpiListener.Entity.WriteToOutBuffer(ApplicationsConfig.GetAppVisible(appName) ? "1" : "0");
                        return true;
                    }
                }
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return true;
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                return false;
            }
            
        }

        /// <summary>
        /// Expects three parameters: a visibility flag, the captcha text and a timeout in minutes.
        /// Only the exact value "1" counts as visible; anything else passes false. The popup is
        /// keyed by cloudGuid and titled with the localized cloud-service string.
        /// </summary>
        private static bool DisplayAcloudCaptcha(CommandInfo commandInfo)
        {
            try
            {
                bool isVisibale = commandInfo.ParamInfo[0].Value == "1";
                string captcha = commandInfo.ParamInfo[1].Value;
                // The timeout is converted from minutes to milliseconds for the popup, so 5
                // becomes 5 * 60 * 1000 = 300000. A non-integer value throws into the catch and
                // queues Execution_Error.
                int timeout = int.Parse(commandInfo.ParamInfo[2].Value);
                GlobalPopupManager.CreateOrUpdateMessagePopup(cloudGuid, isVisibale, captcha, StringsManager.GetString("Setup_CloudService"), MessageBoxButtons.OK, MessageBoxIcon.Error, timeout * 60 * 1000, false);
            }
            catch (System.Exception)
            {
                AddMessageToErrorQueue(ExecutionError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        #region /* Log Sub System */
        /// <summary>
        /// Lists the *.txt files in the Log folder under the user-data path. Each name is followed
        /// by a semicolon, so two files give "log.txt;log.1.txt;".
        /// </summary>
        private static bool QueryTraceCatalog(CommandInfo commandInfo)
        {
            string dir = string.Format(@"{0}/Log", FilePath.UserData);
            System.IO.FileInfo[] itemList = SearchFiles("*.txt", dir);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // A null result from SearchFiles is reported as File_Not_Found. An empty array still
            // replies, with an empty string, and returns true.
            if (itemList != null)
            {
                foreach (System.IO.FileInfo item in itemList)
                {
                    sb.Append(item.Name);
                    sb.Append(";");
                }

                ScpiListener.Entity.WriteToOutBuffer(sb.ToString());
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.File_Not_Found, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// Maps the numeric suffix to a log file name. Suffix 1 reads log.txt, and any other suffix
        /// n reads log.(n-1).txt, so suffix 3 reads log.2.txt.
        /// </summary>
        private static bool QueryTraceData(CommandInfo commandInfo)
        {
            string file = "";

            if (commandInfo.NumericSuffix[0] == 1)
            {
                file = string.Format(@"{0}/Log/log.txt", FilePath.UserData);
            }
            else
            {
                file = string.Format(@"{0}/Log/log.{1}.txt", FilePath.UserData, commandInfo.NumericSuffix[0] - 1);
            }

            if (File.Exists(file))
            {
                // Logging is stopped around the read and started again afterwards. Start is called
                // unconditionally, so logging runs after this query even if a client had stopped
                // it with StopTrace.
                LogHelper.Stop();
                StreamReader sr = new StreamReader(file);
                string logData = sr.ReadToEnd();
                // The whole file content is sent as one reply, with no size limit applied here.
                ScpiListener.Entity.WriteToOutBuffer(logData);
                sr.Close();
                LogHelper.Start();
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.File_Not_Found, commandInfo);
                return false;
            }
        }

        private static bool StartTrace(CommandInfo commandInfo)
        {
            LogHelper.Start();
            return true;
        }

        private static bool StopTrace(CommandInfo commandInfo)
        {
            LogHelper.Stop();
            return true;
        }

        private static bool QueryTraceState(CommandInfo commandInfo)
        {
            // The reply is the literal text RUNNING or STOPPED, taken from LogHelper.Run, not a
            // 1/0 flag.
            if (LogHelper.Run)
            {
                ScpiListener.Entity.WriteToOutBuffer("RUNNING");
            }
            else
            {
                ScpiListener.Entity.WriteToOutBuffer("STOPPED");
            }
            return true;
        }
        #endregion

        #region /* System Sub System */
        /// <summary>
        /// Retrieves the next error message from the error queue.
        /// Syntax: SYSTem:ERRor[:NEXT]?
        /// </summary>
        private static bool QueryErrorMessage(CommandInfo commandInfo)
        {
            // The reply is whatever GetItemFromErrorQueue returns. Entries added by the other
            // handlers through AddMessageToErrorQueue come back here one per query.
            string res = ScpiListener.Entity.GetItemFromErrorQueue();
            ScpiListener.Entity.WriteToOutBuffer(res);
            return true;
        }

        private static bool QueryScreenLockState(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(ScreenLocker.Entity.Locked ? "1" : "0");
            return true;
        }

        /// <summary>
        /// Only "1" or "ON" locks the screen. Every other value, including "OFF" and unrecognized
        /// text, unlocks it without queuing an error.
        /// </summary>
        private static bool SetScreenLockState(CommandInfo commandInfo)
        {
            bool isLock = false;
            switch (commandInfo.ParamInfo[0].Value)
            {
                case "1":
                case "ON":
                    isLock = true;
                    break;
            }
            ScreenLocker.Entity.Locked = isLock;
            return true;
        }

        /// <summary>
        /// Compares the first parameter including its surrounding quotes and exact case.
        /// "\"APPLication\"" matches, but "\"application\"" falls through to the default host
        /// answer. For the Bluetooth, module and OS sources, an empty version string queues
        /// Execution_Error and returns false.
        /// </summary>
        private static bool GetVersion(CommandInfo commandInfo)
        {
            string vesion = string.Empty;
            switch (commandInfo.ParamInfo[0].Value)
            {
                case "\"APPLication\"":
                    vesion = "SOLVIZA " + SOLVIZAHost.AppVersion;
                    break;
                case "\"BT:FIRMware\"":
                    vesion = BLEService.Instance.FirmwareVersion;
                    if (vesion == string.Empty)
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                case "\"EM:FIRMware\"":
                    vesion = ElectricityM.Entity.SWVersion.Text;
                    if (vesion == string.Empty)
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                case "\"EM:HARDware\"":
                    vesion = ElectricityM.Entity.HWVersion.Text;
                    if (vesion == string.Empty)
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                case "\"ES:FIRMware\"":
                    vesion = ElectricityS.Entity.SWVersion.Text;
                    if (vesion == string.Empty)
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                case "\"ES:HARDware\"":
                    vesion = ElectricityS.Entity.HWVersion.Text;
                    if (vesion == string.Empty)
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                case "\"OS:FIRMware\"":
                    // Reads the kernel version value from the Ident registry key, with "" as the
                    // default when the value is absent. That default then takes the empty-string
                    // error path.
                    vesion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Ident", "KernelVersion", "").ToString();
                    if (vesion == string.Empty)
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                case "\"OS:HARDware\"":
                    vesion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Ident", "BoardVersion", "").ToString();
                    if (vesion == string.Empty)
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                default:
                    // The default answer uses the "SOLVIZA-HOST" prefix, not the "SOLVIZA"
                    // prefix used for "APPLication".
                    vesion = "SOLVIZA-HOST " + SOLVIZAHost.AppVersion;
                    break;
            }
            ScpiListener.Entity.WriteToOutBuffer(vesion);
            return true;
        }

        /// <summary>
        /// Replies with the local date as zero-padded year, month and day joined by commas, in the
        /// same order SetSystemDate expects its parameters.
        /// </summary>
        private static bool GetSystemDate(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(DateTime.Now.ToString("yyyy,MM,dd"));
            return true;
        }

        /// <summary>
        /// Each parameter goes through float.Parse and ScpiListener.DecimalRound, so fractional
        /// input is accepted. The year is range-checked first, 2000 to 2099 inclusive. Month and
        /// day are checked only by the DateTime.Parse step below. The clock is then set to the new
        /// date with the current hour, minute and second.
        /// </summary>
        private static bool SetSystemDate(CommandInfo commandInfo)
        {
            int year = ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[0].Value));
            if (year < 2000 || year > 2099)
            {
                AddMessageToErrorQueue(ExecutionError.Data_Out_Range, commandInfo);
                return false;
            }
            int month = ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[1].Value));
            int day = ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[2].Value));

            // Builds a date string with the current time of day so that DateTime.Parse rejects
            // impossible combinations. For example, month 2 and day 30 fails to parse and is
            // reported as Data_Out_Range.
            string dateTime = string.Format("{0}-{1}-{2} {3}", year, month, day, DateTime.Now.ToLongTimeString());

            DateTime setTime = new DateTime();
            try
            {
                setTime = DateTime.Parse(dateTime);
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Data_Out_Range, commandInfo);
                return false;
            }

            // The time of day is read again just before setting the clock, so the written time is
            // current rather than the one used in the validity string.
            DateTimeEx nowTime = DateTimeEx.Now;

            // A false return from SystemClock.SetSystemTime is reported as Execution_Error.
            if (!SystemClock.SetSystemTime(new DateTimeEx(year, month, day, nowTime.Hour, nowTime.Minute, nowTime.Second)))
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replies with the local time as 24-hour, zero-padded hour, minute and second joined by
        /// commas, regardless of the display format setting.
        /// </summary>
        private static bool GetSystemTime(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(DateTime.Now.ToString("HH,mm,ss"));
            return true;
        }

        /// <summary>
        /// Parameter parse failures queue Parameter_Error. Out-of-range values such as hour 25 or
        /// minute 60 fail in DateTime.Parse and queue Data_Out_Range. The current date is kept and
        /// only the time of day changes.
        /// </summary>
        private static bool SetSystemTime(CommandInfo commandInfo)
        {
            int hour = 0;
            int minute = 0;
            int second = 0;

            try
            {
                hour = ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[0].Value));
                minute = ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[1].Value));
                second = ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[2].Value));
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }

            // Both ToShortDateString and DateTime.Parse use the current culture's date format, so
            // the date part of this string parses back in the same form.
            string dateTime = string.Format("{0} {1}:{2}:{3}", DateTime.Now.ToShortDateString(), hour, minute, second);

            DateTime setTime = new DateTime();
            try
            {
                setTime = DateTime.Parse(dateTime);
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Data_Out_Range, commandInfo);
                return false;
            }

            DateTimeEx nowTime = DateTimeEx.Now;

            if (!SystemClock.SetSystemTime(new DateTimeEx(nowTime.Year, nowTime.Month, nowTime.Day, hour, minute, second)))
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The reply is the 24-hour flag followed by the display name of the system time zone, such
        /// as "1," plus the zone name.
        /// </summary>
        private static bool GetSystemTimeFormat(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", DateTimeEx.Is24HourFormat ? "1" : "0", TimeZoneEx.SystemTimeZone.DisplayName));
            return true;
        }

        /// <summary>
        /// Takes a 24-hour flag ("1" or "ON" turns it on) and an integer compared for equality with
        /// each zone's UtcOffset. The first zone with that exact offset becomes the system zone. If
        /// no zone matches, the thrown exception is turned into Parameter_Error.
        /// </summary>
        private static bool SetSystemTimeFormat(CommandInfo commandInfo)
        {
            bool is24HourFormat = true;
            int timeZone = 0;
            try
            {
                is24HourFormat = commandInfo.ParamInfo[0].Value == "1" || commandInfo.ParamInfo[0].Value == "ON";
                timeZone = int.Parse(commandInfo.ParamInfo[1].Value);

                // The 24-hour flag is stored before the time-zone lookup, so it stays changed even
                // when the zone parameter is then rejected.
                DateTimeEx.Is24HourFormat = is24HourFormat;
                iTimeZoneInfo tmzfo = iTimeZoneInfo.TimeZoneInfoList.Find(tz => tz.UtcOffset == timeZone);
                if (tmzfo != null)
                {
                    TimeZoneEx.SystemTimeZone = tmzfo;
                    return true;
                }
                throw new System.Exception("parameter error");
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
        }

        #region /* System Sound */
        private static bool QueryTouchBeepState(CommandInfo commandInfo)
        {
            // Replies "1" when touch beeps are enabled and "0" otherwise.
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.TouchBeepEnable ? "1" : "0");
            return true;
        }

        private static bool SetTouchBeepState(CommandInfo commandInfo)
        {
            // As in the other beep setters, "1" or "ON" enables and any other value disables, with
            // no parameter error.
            if (commandInfo.ParamInfo[0].Value == "1" || commandInfo.ParamInfo[0].Value == "ON")
                SystemSettings.TouchBeepEnable = true;
            else
                SystemSettings.TouchBeepEnable = false;
            return true;
        }

        private static bool QueryPromptBeepState(CommandInfo commandInfo)
        {
            // Replies "1" or "0" for the prompt beep setting.
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.PromptBeepEnable ? "1" : "0");
            return true;
        }

        private static bool SetPromptBeepState(CommandInfo commandInfo)
        {
            // "1" or "ON" enables the prompt beep, and anything else disables it.
            if (commandInfo.ParamInfo[0].Value == "1" || commandInfo.ParamInfo[0].Value == "ON")
                SystemSettings.PromptBeepEnable = true;
            else
                SystemSettings.PromptBeepEnable = false;
            return true;
        }

        private static bool QueryOverRangeBeepState(CommandInfo commandInfo)
        {
            // Replies "1" or "0" for the over-range beep setting.
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.OverRangeBeepEnable ? "1" : "0");
            return true;
        }

        private static bool SetOverRangeBeepState(CommandInfo commandInfo)
        {
            // "1" or "ON" enables the over-range beep, and anything else disables it.
            if (commandInfo.ParamInfo[0].Value == "1" || commandInfo.ParamInfo[0].Value == "ON")
                SystemSettings.OverRangeBeepEnable = true;
            else
                SystemSettings.OverRangeBeepEnable = false;
            return true;
        }

        private static bool QueryStableBeepState(CommandInfo commandInfo)
        {
            // Replies "1" or "0" for the stable beep setting.
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.StableBeepEnable ? "1" : "0");
            return true;
        }

        private static bool SetStableBeepState(CommandInfo commandInfo)
        {
            // "1" or "ON" enables the stable beep, and anything else disables it.
            if (commandInfo.ParamInfo[0].Value == "1" || commandInfo.ParamInfo[0].Value == "ON")
                SystemSettings.StableBeepEnable = true;
            else
                SystemSettings.StableBeepEnable = false;
            return true;
        }

        private static bool QuerySnapshotBeepState(CommandInfo commandInfo)
        {
            // The snapshot beep command reads and writes the CameraBeepEnable setting.
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.CameraBeepEnable ? "1" : "0");
            return true;
        }

        private static bool SetSnapshotBeepState(CommandInfo commandInfo)
        {
            // "1" or "ON" enables the camera beep, and anything else disables it.
            if (commandInfo.ParamInfo[0].Value == "1" || commandInfo.ParamInfo[0].Value == "ON")
                SystemSettings.CameraBeepEnable = true;
            else
                SystemSettings.CameraBeepEnable = false;
            return true;
        }

        private static bool GetSoundVolume(CommandInfo commandInfo)
        {
            // The wave-out volume percent is formatted with zero decimal places.
            uint vol = Multimedia.GetWaveOutVolumePercent();
            ScpiListener.Entity.WriteToOutBuffer(TextConverter.Format(vol, 0));
            return true;
        }

        private static bool SetSoundVolume(CommandInfo commandInfo)
        {
            // The current volume read here is overwritten by the parsed parameter whenever parsing
            // succeeds.
            float vol = Multimedia.GetWaveOutVolumePercent();
            try
            {
                vol = float.Parse(commandInfo.ParamInfo[0].Value);
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }

            // Clamps the requested volume to 0 through 100, so 150 becomes 100 and -5 becomes 0.
            // Fractions are passed on unchanged.
            if (vol < 0) { vol = 0; }
            if (vol > 100) { vol = 100; }

            // The result of SetWaveOutVolumePercent is returned directly, and no error is queued
            // when it is false.
            return Multimedia.SetWaveOutVolumePercent(vol);
        }
        #endregion

        #region /* System Language */
        private static bool QueryLanguage(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(Helper.GetCurrentLanguageName());

            return true;
        }

        /// <summary>
        /// Does nothing when the name equals the current one (ordinal, case-sensitive comparison).
        /// Otherwise it stores the new name, waits one second, and then reboots unless a second,
        /// non-empty parameter is present and is not "1". So an omitted second parameter reboots
        /// and "0" does not.
        /// </summary>
        private static bool SetLanguage(CommandInfo commandInfo)
        {
            string lang = Helper.GetCurrentLanguageName();
            string value = commandInfo.ParamInfo[0].Value;
            if (lang != value)
            {
                Helper.SetCurrentLanguageName(value);
                System.Threading.Thread.Sleep(1000);
                bool reBoot = true;
                if(commandInfo.ParamInfo.Length>1 && !string.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                    reBoot = commandInfo.ParamInfo[1].Value.Equals("1", StringComparison.OrdinalIgnoreCase);
                if(reBoot)
                    PlatformHelper.ReBoot();
            }
            return true;
        }

        /// <summary>
        /// Replies with SOLVIZAHost.Language, which is separate from the name handled by
        /// QueryLanguage and SetLanguage.
        /// </summary>
        private static bool QueryLanguageStr(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(SOLVIZAHost.Language);
            return true;
        }

        private static bool SetLanguageStr(CommandInfo commandInfo)
        {
            bool result = true;
            if (result)
            {
                // Drops the first and last characters, which are the quotes of a SCPI string, so
                // "\"abc\"" becomes abc. A value shorter than two characters makes Substring
                // throw.
                SOLVIZAHost.Language = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region /* Display Sub System */
        /// <summary>
        /// The mode parameter must be exactly "Percentage" or "Value". Any other mode leaves the
        /// reply empty.
        /// </summary>
        private static bool QueryDisplayBrightness(CommandInfo commandInfo)
        {
            string cmdValue = string.Empty;
            uint brightness = SystemSettings.Brightness;

            if (commandInfo.ParamInfo[0].Value == "Percentage")
            {
                cmdValue = string.Format("{0}", brightness);
            }
            else if (commandInfo.ParamInfo[0].Value == "Value")
            {
                //[0-100] By color arrangement : [2000, 65535]
                cmdValue = string.Format("{0}", Math.Round((((float)brightness / 100) * (65535 - 2000) + 2000), 2));
            }

            ScpiListener.Entity.WriteToOutBuffer(cmdValue);
            return true;
        }

        /// <summary>
        /// The first parameter selects the unit and the second holds the number. NaN, infinity and
        /// parse failures all queue Parameter_Error. If the mode matches neither branch, brightness
        /// stays 0 and that value is still applied.
        /// </summary>
        private static bool SetDisplayBrightness(CommandInfo commandInfo)
        {
            float val = float.NaN;
            try
            {
                val = float.Parse(commandInfo.ParamInfo[1].Value);
                if (float.IsNaN(val) || float.IsInfinity(val))
                    throw new Exception("Value not a number");
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }


            // In percentage mode, values are clamped to 0 through 100 and then truncated, so 42.9
            // becomes 42.
            uint brightness = 0;
            if (commandInfo.ParamInfo[0].Value == "Percentage")
            {
                //[0-100]
                if (val > 100)
                    brightness = 100;
                else if (val < 0)
                    brightness = 0;
                else
                    brightness = (uint)val;
            }
            else if (commandInfo.ParamInfo[0].Value == "Value")
            {
                // Converts a raw value in 2000..65535 to a percent and truncates it. For example,
                // 2000 gives 0, 33768 gives (31768 * 100 / 63535) = 50, and 65535 gives 100. Results
                // outside that span are clamped to 0 or 100.
                float percent = (val - 2000) * 100 / (65535f - 2000);
                // Truncation happens after clamping, so 99.99 percent becomes 99, not 100.
                if (percent > 100)
                    brightness = 100;
                else if (percent < 0)
                    brightness = 0;
                else
                    brightness = (uint)percent;
            }


            // The setting is stored only after the backlight accepts the value. A failure leaves
            // the stored brightness unchanged and queues Execution_Error.
            if (BackLight.SetBackLightPercent(brightness))
            {
                SystemSettings.Brightness = brightness;
                return true;
            }
            else
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
        }
        #endregion

        #region /* Power Sub System */
        private static bool QueryBatteryOnline(CommandInfo commandInfo)
        {
            // Replies "1" when a battery is present and "0" otherwise.
            ScpiListener.Entity.WriteToOutBuffer(PowerManager.BatteryInfo.IsBatteryOnline ? "1" : "0");
            return true;
        }

        private static bool QueryBatteryStatus(CommandInfo commandInfo)
        {
            // With no battery online, this returns false without writing a reply or queuing an
            // error.
            if (!PowerManager.BatteryInfo.IsBatteryOnline)
                return false;
            ScpiListener.Entity.WriteToOutBuffer(PowerManager.BatteryInfo.IsBatteryOk ? "1" : "0");
            return true;
        }

        private static bool QueryBatteryCapacity(CommandInfo commandInfo)
        {
            // The battery must be both online and reported as OK, otherwise Execution_Error is
            // queued.
            if (!PowerManager.BatteryInfo.IsBatteryOnline || !PowerManager.BatteryInfo.IsBatteryOk)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }

            string remainingCapacityText = PowerManager.BatteryInfo.RemainingCapacityText;
            string fullCapacityText = PowerManager.BatteryInfo.FullCapacityText;
            // The two capacity texts are joined as "<remaining>mAh/<full>mAh".
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}mAh/{1}mAh", remainingCapacityText, fullCapacityText));
            return true;
        }

        private static bool QueryBatteryCurrent(CommandInfo commandInfo)
        {
            // Replies with current and voltage as "current,voltage" without checking whether a
            // battery is online.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", PowerManager.BatteryInfo.Current, PowerManager.BatteryInfo.Voltage));
            return true;
        }

        /// <summary>
        /// Reports "0" only when AutoBacklightOffOption is 0. Any other option index, not just 1,
        /// reports "1".
        /// </summary>
        private static bool QueryBatteryBacklight(CommandInfo commandInfo)
        {
            //0 not auto Backlight,1 auto Backlight
            if (SystemSettings.AutoBacklightOffOption == 0)
                ScpiListener.Entity.WriteToOutBuffer("0");
            else
                ScpiListener.Entity.WriteToOutBuffer("1");
            return true;
        }

        private static bool SetBatterryBacklightState(CommandInfo commandInfo)
        {
            // Accepts only 0 or 1 and stores it in the same AutoBacklightOffOption field that the
            // backlight-time commands use. So 1 also selects timeout option index 1.
            int batterryValue = int.Parse(commandInfo.ParamInfo[0].Value);
            if (batterryValue == 0 || batterryValue == 1)
            {
                SystemSettings.AutoBacklightOffOption = batterryValue;
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
        }

        private static bool QueryBatteryBacklightTime(CommandInfo commandInfo)
        {
            // Replies with the stored option index, not a duration.
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.AutoBacklightOffOption.ToString());
            return true;
        }

        private static bool SetBatteryBacklightTime(CommandInfo commandInfo)
        {
            int batterryValue = int.Parse(commandInfo.ParamInfo[0].Value);
            // The value must be a valid index into BacklightOffTimeoutOptions, from 0 to Length -
            // 1. After storing it, the standby timer is reset with false so the new option takes
            // effect.
            if (batterryValue < SystemSettings.BacklightOffTimeoutOptions.Length && batterryValue > -1)
            {
                SystemSettings.AutoBacklightOffOption = batterryValue;
                PowerManager.ResetStandByTimeout(false);
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
            return true;
        }

        private static bool QueryBatterySleepTime(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.AutoSleepOption.ToString());
            return true;
        }

        private static bool SetBatterySleepTime(CommandInfo commandInfo)
        {
            // The sleep option can be changed only while the backlight-off option is nonzero.
            // Otherwise Execution_Error is queued.
            if (SystemSettings.AutoBacklightOffOption == 0)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            int batterryValue = int.Parse(commandInfo.ParamInfo[0].Value);
            // Accepts option indexes 0 through 4. Out-of-range values queue Execution_Error, not
            // Parameter_Error.
            if (batterryValue > -1 && batterryValue < 5)
            {
                SystemSettings.AutoSleepOption = batterryValue;
                return true;
            }
            AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
            return false;
        }

        private static bool QueryBatteryPowerOffTime(CommandInfo commandInfo)
        {
            // Replies with the stored power-off option index.
            ScpiListener.Entity.WriteToOutBuffer(SystemSettings.PowerOffOption.ToString());
            return true;
        }

        private static bool SetBatteryPowerOffTime(CommandInfo commandInfo)
        {
            // Requires both the backlight-off and sleep options to be nonzero, so these must be
            // set first.
            if (SystemSettings.AutoBacklightOffOption == 0 || SystemSettings.AutoSleepOption == 0)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            int batterryValue = int.Parse(commandInfo.ParamInfo[0].Value);
            // Accepts option indexes 0 through 5. Out-of-range values queue Execution_Error.
            if (batterryValue > -1 && batterryValue < 6)
            {
                SystemSettings.PowerOffOption = batterryValue;
                return true;
            }
            AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
            return false;
        }
        #endregion

        #region /* BlueTooth SubSystem */
        private static bool QueryBlueToothState(CommandInfo commandInfo)
        {
            // Every Bluetooth handler first checks SOLVIZAHost.BTEnable and queues
            // Function_Not_Support when it is off.
            if (!SOLVIZAHost.BTEnable)
            {
                AddMessageToErrorQueue(CustomError.Function_Not_Support, commandInfo);
                return false;
            }

            ScpiListener.Entity.WriteToOutBuffer(BLESettings.IsOpened ? "1" : "0");
            return true;
        }

        private static bool SetBlueToothState(CommandInfo commandInfo)
        {
            if (!SOLVIZAHost.BTEnable)
            {
                AddMessageToErrorQueue(CustomError.Function_Not_Support, commandInfo);
                return false;
            }

            // "1"/"ON" opens and "0"/"OFF" closes. Unlike the beep setters, any other value is
            // rejected with Parameter_Error.
            if (commandInfo.ParamInfo[0].Value == "1" || commandInfo.ParamInfo[0].Value == "ON")
            {
                // The BLE service starts broadcasting only while the state is open.
                BLESettings.IsOpened = true;
                bool result = BLEService.Instance.StartBroadcasting();
                // When broadcasting fails to start, Open_BlueTooth_Failed is queued, and IsOpened
                // remains true because it was set first.
                if (!result)
                {
                    AddMessageToErrorQueue(CustomError.Open_BlueTooth_Failed, commandInfo);
                    return false;
                }
            }
            else if (commandInfo.ParamInfo[0].Value == "0" || commandInfo.ParamInfo[0].Value == "OFF")
            {
                // Broadcasting is stopped before the state is marked closed, the reverse of the
                // opening order.
                BLEService.Instance.StopBroadcasting();
                BLESettings.IsOpened = false;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }
            return true;
        }

        private static bool QueryBlueToothName(CommandInfo commandInfo)
        {
            if (!SOLVIZAHost.BTEnable)
            {
                AddMessageToErrorQueue(CustomError.Function_Not_Support, commandInfo);
                return false;
            }

            ScpiListener.Entity.WriteToOutBuffer(BLESettings.Name);
            return true;
        }

        private static bool SetBlueToothName(CommandInfo commandInfo)
        {
            if (!SOLVIZAHost.BTEnable)
            {
                AddMessageToErrorQueue(CustomError.Function_Not_Support, commandInfo);
                return false;
            }

            string name = commandInfo.ParamInfo[0].Value;

            // The name may be at most 14 characters and can be changed only while Bluetooth is
            // closed. Otherwise Parameter_Error is queued, so a client must turn Bluetooth off
            // before renaming.
            if (name.Length > 14 || BLESettings.IsOpened)
            {
                AddMessageToErrorQueue(ExecutionError.Parameter_Error, commandInfo);
                return false;
            }

            BLESettings.Name = commandInfo.ParamInfo[0].Value;

            return true;
        }
        #endregion

        #region /* LiveData Sub System */
        /// <summary>
        /// Builds a Livedata object, serializes it with ProtobufSerializer and base64-encodes the
        /// bytes. The reply is "version,base64". Any exception is logged as a debug stack trace and
        /// returns false without queuing an SCPI error.
        /// </summary>
        private static bool GetLiveData(CommandInfo commandInfo)
        {
            try
            {
                Livedata data = new Livedata();
                string ver = data.Version;
                byte[] bdata = new ProtobufSerializer().Serialize(data);
                string base64data = System.Convert.ToBase64String(bdata);
                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", ver, base64data));
                return true;
            }
            catch(Exception ee)
            {
                LogHelper.WriteDebug(typeof(SCPICommand), ee.StackTrace);
                return false;
            }
        }
        #endregion
        #endregion
    }
}
