/*
 * Tracks whether the AC adapter and battery are present, polls a smart battery over SMBus, and
 * runs the standby, screen-saver, sleep and power-off sequence using timers and named Windows CE
 * events. Initialize starts a scanner that rewrites IsACOnline and IsBatteryOnline about once a
 * second. It also creates the named events, runs a first battery read and starts the battery
 * poller, plus the standby and auto-sleep threads when the user-activity events exist. Activity
 * stops the standby countdown. When StandByTimer fires, standby begins with a blinking screen
 * saver and the auto-sleep gate opens. SleepTimer then leads to PowerOffTimer, and PowerOff
 * signals an event that the shutdown thread reports to the registered handler. The shared
 * BatteryInfo instance is written in place by the scanner, the poller and initialisation, and read
 * by everything else.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using XmasCE.Diagnostics;
using XmasCE.OS;
using SOLVIZA.Core.Platform;
using CE = XmasCE.OS.Native;
using SOLVIZA.Core.Settings;
using SOLVIZA.Resources;

namespace SOLVIZA.Core.Power
{
    #region Battery Manager

    public static partial class PowerManager
    {
        /// <summary>
        /// Compared with RemainingCapacity in whatever unit GetRemainingCapacity reports; only
        /// readings strictly below this count as low power.
        /// </summary>
        public static readonly int LOW_POWER_LIMIT = 800;

        /// <summary>
        /// Remaining-capacity floor for IsBatteryShutDownLimit; falling below it is enough on its
        /// own, even while the voltage is still above SHUTDOWN_VOLTAGE_LIMIT.
        /// </summary>
        public static readonly int SHUTDOWN_POWER_LIMIT = 600;

        /// <summary>
        /// Expressed in volts; the raw Voltage reading is multiplied by 0.001 before it is compared
        /// against this value.
        /// </summary>
        public static readonly float SHUTDOWN_VOLTAGE_LIMIT = 3.30f; // battery can power device, if voltage < 3300mv, shutdown device immediately

        #region Battery Info

        /// <summary>
        /// Returns the one shared status object that the poller, the scanner and
        /// InitializeBatteryInfo write into, so readers see fields change in place rather than a
        /// snapshot.
        /// </summary>
        public static BatteryStatusInfo BatteryInfo
        {
            get { return _batteryStatus; }
        }

        /// <summary>
        /// Looks only at remaining capacity, never voltage; for example 799 is low power and 800 is
        /// not.
        /// </summary>
        public static bool IsBatteryLowPower(BatteryStatusInfo info)
        {
            if (info.RemainingCapacity < LOW_POWER_LIMIT)
                return true;
            return false;
        }

        /// <summary>
        /// True when either test trips, so a battery with plenty of capacity can still hit the
        /// limit on voltage alone.
        /// </summary>
        public static bool IsBatteryShutDownLimit(BatteryStatusInfo info)
        {
            // Example: capacity 1500 passes the first test, but a voltage reading of 3200 becomes
            // 3.2, which is at or below the limit, so the method returns true.
            if ((info.RemainingCapacity < SHUTDOWN_POWER_LIMIT) || (((float)info.Voltage * 0.001f) <= SHUTDOWN_VOLTAGE_LIMIT))
                return true;
            return false;
        }

        /// <summary>
        /// Each get repeats the SMBus read while the cached name is null or empty, so an absent
        /// battery costs a bus read on every access; once a non-empty name is stored, later gets
        /// use the cache. A failed read leaves the cached value unchanged.
        /// </summary>
        public static string BatteryDeviceName
        {
            get
            {
                if (string.IsNullOrEmpty(_BatteryDeviceName))
                {
                    string deviceName;
                    if (SOLVIZA.Core.Platform.SMBus.GetDeviceName(out deviceName))
                        _BatteryDeviceName = deviceName;
                }
                return _BatteryDeviceName;
            }

            private set
            {
                _BatteryDeviceName = value;
            }
        }

        /// <summary>
        /// 初始化电池信息
        /// 首次尝试读取电池数据,如果成功,则进行下面的电池守护线程.
        /// </summary>
        /// <returns></returns>
        public static bool InitializeBatteryInfo()
        {
            string deviceName = string.Empty;

            //Attempt to get battery going
            ushort temp;
            // The status read has no effect on the return value; if it fails, Status keeps
            // whatever value it held before.
            if (SOLVIZA.Core.Platform.SMBus.GetBatteryStatus(out temp))
            {
                BatteryInfo.Status = temp;
            }

            // This pause plus the 100 ms and 150 ms pauses below mean a successful call blocks for
            // at least about 350 ms, and a failed one for about 100 ms, plus bus time.
            Thread.Sleep(100);

            //Stuff that won't change
            float t;
            short c;
            ushort fc, rc;
            //Attempt to read battery information
            if (SOLVIZA.Core.Platform.SMBus.GetFullChargeCapacity(out fc)
                && SOLVIZA.Core.Platform.SMBus.GetRemainingCapacity(out rc))
            {
                // Success depends only on the two capacity reads. Every later read is best effort,
                // and a failed read leaves the previous value in BatteryInfo.
                BatteryInfo.FullCapacity = fc;
                BatteryInfo.RemainingCapacity = rc;

                if (SOLVIZA.Core.Platform.SMBus.GetCurrent(out c))
                    BatteryInfo.Current = c;

                if (SOLVIZA.Core.Platform.SMBus.GetVoltage(out temp))
                    BatteryInfo.Voltage = temp;

                if (SOLVIZA.Core.Platform.SMBus.GetTemperature(out t))
                    BatteryInfo.Temperature = t;

                Thread.Sleep(100);

                if (SOLVIZA.Core.Platform.SMBus.GetDeviceName(out deviceName))
                    _BatteryDeviceName = deviceName;

                if (SOLVIZA.Core.Platform.SMBus.GetSpecificationInfo(out temp))
                    BatteryInfo.SpecificationInfo = temp;

                if (SOLVIZA.Core.Platform.SMBus.GetSerialNumber(out temp))
                    BatteryInfo.SerialNumber = temp;

                // A failed read or a conversion exception leaves ManufactureDate as it was and
                // does not change the result.
                if (SOLVIZA.Core.Platform.SMBus.GetManufactureDateData(out temp))
                {
                    try
                    {
                        BatteryInfo.ManufactureDate = SOLVIZA.Core.Platform.SMBus.ConvertToDate(temp);
                    }
                    catch (Exception) { /* In case the date is 0xFFFF or invalid */ }
                }

                Thread.Sleep(150);

                if (SOLVIZA.Core.Platform.SMBus.GetCycleCount(out temp))
                    BatteryInfo.CycleCount = temp;
                // Returns true even if some of the optional reads above failed; callers store this
                // result as IsBatteryOk.
                return true;
            }
            // A false result makes the poller retry the whole initialisation on its next pass
            // instead of polling single values.
            return false;
        }

        #endregion
        
        #region Battery Polling Thread

        /// <summary>
        /// Null means no poller thread exists; a new one is created only while this is null, and
        /// the poller clears it when its loop ends.
        /// </summary>
        private static Thread _batThread = null;

        /// <summary>
        /// Auto-reset stop signal. It is consumed by the poller's wait between passes, which then
        /// leaves the loop, and it is cleared before each start so a stale signal cannot stop a new
        /// thread at once.
        /// </summary>
        private static AutoResetEvent stopEvent = new AutoResetEvent(false);

        /// <summary>
        /// Manual-reset gate that mirrors IsBatteryOnline; the poller blocks on it with no timeout,
        /// so no SMBus polling happens while no battery is detected.
        /// </summary>
        public static ManualResetEvent BatteryOnlineEvent = new ManualResetEvent(false);


        private static BatteryStatusInfo _batteryStatus = new BatteryStatusInfo();

        private static string _BatteryDeviceName = string.Empty;

        /// <summary>
        /// Pause between polling passes. With the two 200 ms sleeps inside a pass, an online
        /// battery is sampled at most about every 1.4 s plus bus time, and a stop request is seen
        /// within this wait.
        /// </summary>
        private static int _timeoutMilliSeconds = 1000;

        /// <summary>
        /// Backing delegate for OnBatteryStatusInfoChanged. Code that raises it copies it to a
        /// local first, so a remove between the null check and the call cannot lead to invoking
        /// null.
        /// </summary>
        private static OnBatteryStatusInfoChangedHandler _onBatteryStatusInfoChanged = null;

        public static event OnBatteryStatusInfoChangedHandler OnBatteryStatusInfoChanged
        {
            // Synchronized on static accessors locks on the PowerManager type, so subscriptions
            // from different threads do not lose updates to the multicast delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _onBatteryStatusInfoChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _onBatteryStatusInfoChanged -= value;
            }
        }

        /// <summary>
        /// 启动电池轮询线程
        /// </summary>
        public static void StartBatteryInfoDaemonThread()
        {
            // Initialisation runs synchronously on the caller's thread on every call, even when a
            // poller already exists, so IsBatteryOk is refreshed before the thread check.
            BatteryInfo.IsBatteryOk = InitializeBatteryInfo();

            if (_batThread == null)
            {
                stopEvent.Reset();

                _batThread = new Thread(new ThreadStart(BatteryManagerProc));
                // A background thread does not keep the process alive when the foreground threads
                // end.
                _batThread.IsBackground = true;
                Helper.SetThreadAffinity(_batThread);

                _batThread.Start();
            }
        }

        /// <summary>
        /// 停止电池轮询线程
        /// </summary>
        public static void StopBatteryInfoDaemonThread()
        {
            try
            {
                // Setting stopEvent first lets a poller that is waiting between passes leave its
                // loop; the abort is aimed at a thread blocked on the online gate or inside a bus
                // read.
                stopEvent.Set();
                //Abort the battery thread
                if (_batThread != null)
                    _batThread.Abort();
            }
            catch { }
            finally
            {
                // Cleared in finally so that a later start always creates a fresh poller, whatever
                // the abort did.
                _batThread = null;
            }
        }

        /// <summary>
        /// Main battery manager function.
        /// Will be spawned as a separate thread to act as a bridge
        /// towards the battery.
        /// </summary>
        private static void BatteryManagerProc()
        {
            byte flPercent = 0;
            // Index of the rotating slow read; each pass fetches one of the less urgent values,
            // and the switch below advances it.
            int curReqState = 0;
            ushort tempU16;
            short tempS16;
            float tempF32;
            int chargeOMeterVal = 0;
            int errorCount = 0;
            bool lastCharging = false;
            // Counts consecutive voltage checks on battery power that report low voltage. It
            // resets when AC is present, when a check passes, or when the battery is
            // reinitialised.
            int lowVoltage = 0;
            curReqState = 0;
            int loopCount = 0;
            while (true)
            {
                // Polling pauses here with no timeout while no battery is online and resumes once
                // IsBatteryOnline sets the gate.
                BatteryOnlineEvent.WaitOne(Timeout.Infinite, false);

                // Until an initialisation succeeds, each pass retries it instead of polling, and
                // no change event is raised on these passes.
                if (!BatteryInfo.IsBatteryOk)
                {
                    BatteryInfo.IsBatteryOk = InitializeBatteryInfo();

                    lowVoltage = 0;
                }
                else
                {
                    // Status and current are read on every pass, and the other values rotate
                    // below. Any successful read zeroes FailedCount and each failed read
                    // increments it, so it counts failures since the most recent success.
                    if (SOLVIZA.Core.Platform.SMBus.GetBatteryStatus(out tempU16))
                    {
                        BatteryInfo.Status = tempU16;
                        BatteryInfo.FailedCount = 0;
                    }
                    else
                        BatteryInfo.FailedCount++;

                    // The 200 ms gaps keep the SMBus requests within one pass apart.
                    Thread.Sleep(200);

                    if (SOLVIZA.Core.Platform.SMBus.GetCurrent(out tempS16))
                    {
                        BatteryInfo.Current = tempS16;
                        BatteryInfo.FailedCount = 0;
                    }
                    else
                        BatteryInfo.FailedCount++;

                    Thread.Sleep(200);

                    // The post-increment picks this pass's read and advances the index: 0 full
                    // capacity, 1 remaining, 2 cycle count and charge check, 3 voltage, 4
                    // temperature, 5 run-time estimate. Index 6 falls to default, which acts like
                    // 0 and sets the next index to 1, giving a six-pass cycle.
                    switch (curReqState++)
                    {
                        case 0:
                        default:
                            if (SOLVIZA.Core.Platform.SMBus.GetFullChargeCapacity(out tempU16))
                            {
                                BatteryInfo.FullCapacity = tempU16;
                                BatteryInfo.FailedCount = 0;
                            }
                            else
                                BatteryInfo.FailedCount++;
                            // Forced to 1 so that after default (index 6 or any other out-of-range
                            // value) the cycle continues at remaining capacity instead of counting
                            // upward.
                            curReqState = 1;
                            break;
                        case 1:
                            if (SOLVIZA.Core.Platform.SMBus.GetRemainingCapacity(out tempU16))
                            {
                                BatteryInfo.RemainingCapacity = tempU16;
                                BatteryInfo.FailedCount = 0;
                            }
                            else
                                BatteryInfo.FailedCount++;
                            break;
                        case 2:
                            // CycleCount is refreshed only while the battery reports itself fully
                            // charged.
                            if (BatteryInfo.IsFullyCharged)
                            {
                                if (SOLVIZA.Core.Platform.SMBus.GetCycleCount(out tempU16))
                                {
                                    BatteryInfo.CycleCount = tempU16;
                                }
                            }
                            else
                            {
                                if (!BatteryInfo.IsCharging)
                                {
                                    flPercent = BatteryStatusInfo.GetLifePercent(BatteryInfo.RemainingCapacity, BatteryInfo.FullCapacity);
                                    if (flPercent < 90)
                                    {
                                        if (chargeOMeterVal++ >= 5)
                                        {
                                            chargeOMeterVal = 0;
                                        }
                                    }
                                }
                            }

                            // When the charging flag differs from the last one seen (initially
                            // false), current and voltage are re-read at once. The index then
                            // jumps to 4, skipping the voltage slot because voltage was just read.
                            // Failures here do not touch FailedCount.
                            if (lastCharging != BatteryInfo.IsCharging)
                            {
                                lastCharging = BatteryInfo.IsCharging;
                                if (SOLVIZA.Core.Platform.SMBus.GetCurrent(out tempS16))
                                {
                                    BatteryInfo.Current = tempS16;
                                }

                                if (SOLVIZA.Core.Platform.SMBus.GetVoltage(out tempU16))
                                {
                                    BatteryInfo.Voltage = tempU16;
                                }
                                curReqState = 4;
                            }
                            break;
                        case 3:
                            if (SOLVIZA.Core.Platform.SMBus.GetVoltage(out tempU16))
                            {
                                BatteryInfo.Voltage = tempU16;
                                BatteryInfo.FailedCount = 0;
                            }
                            else
                                BatteryInfo.FailedCount++;

                            // Low voltage is counted only on battery power; with the adapter
                            // present, the counter is cleared.
                            if (!IsACOnline)
                            {
                                if (BatteryInfo.IsLowVoltage)
                                {
                                    lowVoltage++;
                                    // Three consecutive low readings are required. With one
                                    // voltage slot per six-pass cycle, the third reading comes
                                    // about twelve passes after the first, which is at least
                                    // roughly 17 s of sustained low voltage.
                                    if (lowVoltage >= 3)
                                        PowerOff();
                                }
                                else
                                    lowVoltage = 0;
                            }
                            else
                                lowVoltage = 0;
                            break;
                        case 4:
                            if (SOLVIZA.Core.Platform.SMBus.GetTemperature(out tempF32))
                            {
                                BatteryInfo.Temperature = tempF32;
                                BatteryInfo.FailedCount = 0;
                            }
                            else
                                BatteryInfo.FailedCount++;
                            break;
                        case 5:
                            if (!IsACOnline)
                            {
                                // On battery, the run-time-to-empty estimate is fetched; on AC,
                                // the time-to-full estimate. Only the estimate that fits the
                                // current power source stays fresh.
                                if (SOLVIZA.Core.Platform.SMBus.GetAvailableRunTime(out tempU16))
                                {
                                    BatteryInfo.AvailableRunTime = tempU16;
                                    BatteryInfo.FailedCount = 0;
                                }
                                else
                                    BatteryInfo.FailedCount++;
                            }
                            else
                            {
                                if (SOLVIZA.Core.Platform.SMBus.GetRemainingTimeForChargingToFull(out tempU16))
                                {
                                    BatteryInfo.RemainingTimeForChargingToFull = tempU16;
                                    BatteryInfo.FailedCount = 0;
                                }
                                else
                                    BatteryInfo.FailedCount++;
                            }
                            break;
                    }
                    // Raised after every polled pass, whether or not any value changed, with a
                    // null sender and the shared BatteryInfo; handlers run on this polling thread.
                    OnBatteryStatusInfoChangedHandler handler = _onBatteryStatusInfoChanged;
                    if (handler != null)
                        handler(null, BatteryInfo);
                }
                loopCount++;
                if (loopCount >= 20)
                {
                    loopCount = 0;
                }
                // A set stopEvent ends the loop; a timeout starts the next pass.
                if (stopEvent.WaitOne(_timeoutMilliSeconds, false))
                    break;
            }

            // Clears the field on normal exit so StartBatteryInfoDaemonThread can create a new
            // poller.
            _batThread = null;
        }

        /// <summary>
        /// 返回电池剩余工作时间信息文本
        /// </summary>
        /// <returns></returns>
        public static string GetBatteryRemainingOrChargingTimeText()
        {
            // BatteryInfo stores the estimates in minutes, and 0xFFFF is treated as no estimate,
            // which leaves all three parts at zero.
            int days = 0;
            int hours = 0;
            int mins = 0;
            StringBuilder info = new StringBuilder();

            // On AC there are three outcomes: fully charged gives only the full-charged text, a
            // known time-to-full gives a label plus a duration, and an unknown one returns an
            // empty string.
            if (IsACOnline)
            {
                if (!BatteryInfo.IsFullyCharged)
                {
                    if (BatteryInfo.RemainingTimeForChargingToFull != 0xFFFF)
                    {
                        // TimeSpan splits the minute count into parts; for example 1505 minutes
                        // becomes 1 day, 1 hour and 5 minutes.
                        TimeSpan remainTime = new TimeSpan(0, BatteryInfo.RemainingTimeForChargingToFull, 0);
                        days = remainTime.Days;
                        hours = remainTime.Hours;
                        mins = remainTime.Minutes;

                        info.Append(StringsManager.GetString("BatteryMgr_RemainTimeToFull"));
                        info.Append(":\r\r ");
                    }
                    else
                        mins = hours = days = 0;
                }
                else
                    info.Append(StringsManager.GetString("BatteryMgr_FullCharged"));
            }
            else
            {
                // On battery the label is appended even when the estimate is unknown, so the text
                // is then just the label and its separator.
                if (BatteryInfo.AvailableRunTime != 0xFFFF)
                {
                    TimeSpan remainTime = new TimeSpan(0, BatteryInfo.AvailableRunTime, 0);
                    days = remainTime.Days;
                    hours = remainTime.Hours;
                    mins = remainTime.Minutes;
                }
                else
                    mins = hours = days = 0;

                info.Append(StringsManager.GetString("BatteryMgr_RemainTimeToEmpty"));
                info.Append(":\r\r ");
            }

            // Parts equal to zero are left out, so 60 minutes prints only an hour part, and an
            // estimate of 0 prints no number at all.
            if (days > 0)
            {
                info.Append(" ");
                info.Append(days);
                info.Append(StringsManager.GetString("Days"));
            }

            if (hours > 0)
            {
                info.Append(" ");
                info.Append(hours);
                info.Append(StringsManager.GetString("Hours"));
            }

            if (mins > 0)
            {
                info.Append(" ");
                info.Append(mins);
                info.Append(StringsManager.GetString("Minutes"));
            }

            return info.ToString();
        }

        #endregion
    }

    #endregion

    #region standby power

    partial class PowerManager
    {
        /// <summary>
        /// Access mask passed to OpenEvent when attaching to named events created elsewhere.
        /// </summary>
        private const uint EVENT_ALL_ACCESS = 0x1F0003;

        // 自动进入待机状态,如果启用睡眠定时器的话,进入睡眠时间.
        private const int PINACTIVE_DUETIME = 350;        // 调用PinActiveTimerCallback的时间间隔
        /// <summary>
        /// Manual-reset gate that is set while the power manager is enabled on battery and reset on
        /// AC. The standby thread waits on it before re-arming, so on AC the standby countdown
        /// never restarts.
        /// </summary>
        private static nint hEventPowerActive = IntPtr.Zero;
        /// <summary>
        /// Auto-reset; PinActiveTimerCallback sets it, and the standby thread treats that as user
        /// activity.
        /// </summary>
        private static nint hEventPinActive = IntPtr.Zero;
        /// <summary>
        /// Manual-reset communication-activity pair: Active starts cleared and InActive starts
        /// signalled. Being named, they can be signalled by other code, and the standby thread
        /// waits on both.
        /// </summary>
        private static nint hEventCommActive = IntPtr.Zero;
        private static nint hEventCommInActive = IntPtr.Zero;
        /// <summary>
        /// Auto-reset; PowerOff signals it, and the IRQ shutdown thread wakes with index 1 to
        /// report a kill-initiated shutdown.
        /// </summary>
        private static nint hEventKillShutdown = IntPtr.Zero;
        /// <summary>
        /// The EnterAutoSleepProc pair is flipped together by ResetAutoSleepProc; the Disable event
        /// starts signalled, so the standby side of auto sleep starts closed.
        /// </summary>
        private static nint hEventEnterAutoSleepProcEnable = IntPtr.Zero;
        private static nint hEventEnterAutoSleepProcDisable = IntPtr.Zero;
        /// <summary>
        /// The AutoSleep pair is flipped together by ResetESAutoSleep and ResetTMSAutoSleep; Enable
        /// starts signalled, matching both flags starting true.
        /// </summary>
        private static nint hEventAutoSleepEnable = IntPtr.Zero;
        private static nint hEventAutoSleepDisable = IntPtr.Zero;

        /// <summary>
        /// Set by Initialize; StartScreenSaver launches it only if the file exists, and
        /// StopScreenSaver finds the process by this path.
        /// </summary>
        private static string ScreentSaverExeFilePath = string.Empty;

        /// <summary>
        /// Every timer here is created stopped with an infinite due time. The Reset helpers arm
        /// them as one-shots with period 0.
        /// </summary>
        private static System.Threading.Timer StandByTimer = new System.Threading.Timer(new System.Threading.TimerCallback(StandByTimerCallback), null, Timeout.Infinite, Timeout.Infinite);      // 进入待机状态定时器

        private static System.Threading.Timer PowerOffTimer = new System.Threading.Timer(new System.Threading.TimerCallback(PowerOffTimerCallback), null, Timeout.Infinite, Timeout.Infinite);   // 进入休眠状态定时器

        private static System.Threading.Timer SleepTimer = new System.Threading.Timer(new System.Threading.TimerCallback(SleepTimerCallback), null, Timeout.Infinite, Timeout.Infinite);

        /// <summary>
        /// Once started, it fires every 350 ms until its callback succeeds in signalling
        /// hEventPinActive.
        /// </summary>
        private static System.Threading.Timer PinActiveTimer = new System.Threading.Timer(new System.Threading.TimerCallback(PinActiveTimerCallback), null, Timeout.Infinite, PINACTIVE_DUETIME);   // UserActivity方法应用定时器

        /// <summary>
        /// One-shot timer that drives the standby backlight blink; each callback re-arms it for the
        /// next step.
        /// </summary>
        private static System.Threading.Timer ScreenSaverTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ScreenSaverTimerCallback), null, Timeout.Infinite, Timeout.Infinite);     // 屏保定时器

        private static System.Threading.Thread _StandByThread = null;

        private static System.Threading.Thread _AutoSleepThread = null;

        /// <summary>
        /// Read only when SleepTimer fires; false makes that expiry do nothing, but does not stop
        /// or arm the timer.
        /// </summary>
        private static bool IsAutoSleepEnable = true;

        private static bool _isStandByed = false;

        /// <summary>
        /// Serializes ResetStandByTimeout, which is reached from the standby thread, from
        /// IsACOnline changes on the scanner thread, and from PowerOffTimerCallback.
        /// </summary>
        private static object syncObj = new object();

        /// <summary>
        /// Serializes the blink steps in ScreenSaverTimerCallback that toggle screenSaverState.
        /// </summary>
        private static object screenSaverLocker = new object();

        #region Power activity settings

        /// <summary>
        /// The scanner starts first so IsACOnline reflects the adapter before
        /// SetPowerManagerEnabled picks active or inactive; it can block for up to about 3 s while
        /// battery presence is retried. Each event is created only if its handle is still zero, so
        /// repeated calls reuse existing handles.
        /// </summary>
        public static void Initialize(string screenSaverFilePath)
        {
            ScreentSaverExeFilePath = screenSaverFilePath;

            // Start Power Status Scanner
            StartPowerStatusScanner();

            if (hEventPowerActive == IntPtr.Zero)
                hEventPowerActive = CE.CreateEvent(IntPtr.Zero, true, false, "PowerManager/PowerActive");

            // Enabled only on battery; on AC the standby timer stays stopped and the power-active
            // gate stays closed.
            SetPowerManagerEnabled(!IsACOnline);

            // Start Battery Info Thread
            if (hEventKillShutdown == IntPtr.Zero)
                hEventKillShutdown = CE.CreateEvent(IntPtr.Zero, false, false, "PowerManager/KillShutDown");

            // Runs the first battery initialisation synchronously, so Initialize also waits for
            // those SMBus reads.
            StartBatteryInfoDaemonThread();

            // Ready LCD to running
            SOLVIZA.Core.Platform.BackLight.SetBackLightPercent(SystemSettings.Brightness);

            int backlightOffOption = SystemSettings.AutoBacklightOffOption;
            int sleepOption = SystemSettings.AutoSleepOption;
            int powerOffOption = SystemSettings.PowerOffOption;

            // The pin-activity event is auto-reset, so each set wakes the standby thread once.
            if (hEventPinActive == IntPtr.Zero)
                hEventPinActive = CE.CreateEvent(IntPtr.Zero, false, false, "PowerManager/UserActivity_PinActive");

            if (hEventCommActive == IntPtr.Zero)
                hEventCommActive = CE.CreateEvent(IntPtr.Zero, true, false, "PowerManager/CommActivity_Active");

            if (hEventCommInActive == IntPtr.Zero)
                hEventCommInActive = CE.CreateEvent(IntPtr.Zero, true, true, "PowerManager/CommActivity_InActive");

            if (hEventEnterAutoSleepProcEnable == IntPtr.Zero)
                hEventEnterAutoSleepProcEnable = CE.CreateEvent(IntPtr.Zero, false, false, "PowerManager/EnterAutoSleepProcEnable");

            if (hEventEnterAutoSleepProcDisable == IntPtr.Zero)
                hEventEnterAutoSleepProcDisable = CE.CreateEvent(IntPtr.Zero, false, true, "PowerManager/EnterAutoSleepProcDisable");

            if (hEventAutoSleepEnable == IntPtr.Zero)
                hEventAutoSleepEnable = CE.CreateEvent(IntPtr.Zero, false, true, "PowerManager/AutoSleepEnable");

            if (hEventAutoSleepDisable == IntPtr.Zero)
                hEventAutoSleepDisable = CE.CreateEvent(IntPtr.Zero, false, false, "PowerManager/AutoSleepDisable");


            // Get Event Handles
            nint handleUserActive = CE.OpenEvent(EVENT_ALL_ACCESS, false, "PowerManager/UserActivity_Active");
            nint handleUserInactive = CE.OpenEvent(EVENT_ALL_ACCESS, false, "PowerManager/UserActivity_Inactive");

            // Both named user-activity events must already exist. If either fails to open, neither
            // the standby thread nor the auto-sleep thread starts.
            if (handleUserActive != IntPtr.Zero && handleUserInactive != IntPtr.Zero)
            {
                StartStandByDaemonThread(handleUserActive, handleUserInactive);
                StartAutoSleepDaemonThread();
            }
        }

        /// <summary>
        /// Stops the standby and auto-sleep threads, flags the scanner, stops the battery poller
        /// and the shutdown threads. Event handles and timers are kept, so a later Initialize
        /// reuses the handles.
        /// </summary>
        public static void UnInitialize()
        {
            if (_StandByThread != null)
            {
                try
                {
                    _StandByThread.Abort();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _StandByThread = null;
                }
            }

            if (_AutoSleepThread != null)
            {
                try
                {
                    _AutoSleepThread.Abort();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _AutoSleepThread = null;
                }
            }

            // The scanner sees this flag only after its current pass, which can take several
            // seconds while battery presence is retried.
            _IsPowerStatusScannerExit = true;

            StopBatteryInfoDaemonThread();
            StopPowerShutDownThreads();
        }

        /// <summary>
        /// Both conditions are needed, so enabling while on AC behaves like disabling. The standby
        /// timer is armed or stopped first, and then the result of changing the power-active gate
        /// is returned.
        /// </summary>
        public static bool SetPowerManagerEnabled(bool enabled)
        {
            if (enabled && !IsACOnline)
            {
                ResetStandByTimeout(true);

                // 启用 Active 状态
                return CE.EventModify(hEventPowerActive, CE.EVENT.SET);
            }
            else
            {
                ResetStandByTimeout(false);

                // 启用 InActive 状态
                return CE.EventModify(hEventPowerActive, CE.EVENT.RESET);
            }
        }

        /// <summary>
        /// The local function captures the two user-activity handles. It runs one cycle per burst
        /// of activity: wait for any activity, stop standby, wait until all sources are inactive,
        /// wait for battery power, then re-arm standby.
        /// </summary>
        private static void StartStandByDaemonThread(nint hEventUserActive, nint hEventUserInactive)
        {
            if (_StandByThread == null)
            {
                _StandByThread = new System.Threading.Thread(handlePowerStatus);
                _StandByThread.IsBackground = true;
                _StandByThread.Start();
            }

            void handlePowerStatus()
            {
                // The first arm comes 10 s after the thread starts, and only on battery; on AC the
                // standby timer is stopped instead.
                Thread.Sleep(10000);
                ResetStandByTimeout(!IsACOnline);

                // With waitAll false, WaitForMultipleObjects returns the index of the first
                // signalled handle, so user, pin or comm activity each wake the loop and stop the
                // standby countdown and the timers it chains to.
                while (true)
                {
                    // wait for active event
                    uint dwRet = CE.WaitForMultipleObjects(3, new nint[] { hEventUserActive, hEventPinActive, hEventCommActive }, false, uint.MaxValue);

                    // user active
                    ResetStandByTimeout(false);

                    // wait for inactive event
                    dwRet = CE.WaitForMultipleObjects(2, new nint[] { hEventUserInactive, hEventCommInActive }, false, uint.MaxValue);
                    // Index 0 means the user went inactive, so the loop then waits for comm
                    // inactivity too; index 1 is the reverse. Standby is re-armed only once both
                    // are inactive.
                    if (dwRet == 0)
                    {
                        CE.WaitForSingleObject(hEventCommInActive, uint.MaxValue);
                    }
                    else if (dwRet == 1)
                    {
                        CE.WaitForSingleObject(hEventUserInactive, uint.MaxValue);
                    }

                    // Blocks while on AC, because the gate is reset there, so the countdown
                    // resumes only on battery.
                    CE.WaitForSingleObject(hEventPowerActive, uint.MaxValue);
                    ResetStandByTimeout(true);
                }
            }
        }

        /// <summary>
        /// The thread arms SleepTimer only after both the standby-side gate and the ES/TMS
        /// auto-sleep enable have been signalled, and stops it when either disable event fires.
        /// </summary>
        private static void StartAutoSleepDaemonThread()
        {
            if (_AutoSleepThread == null)
            {
                _AutoSleepThread = new Thread(() =>
                {
                    while (true)
                    {
                        uint dwRet = CE.WaitForMultipleObjects(2, new nint[] { hEventEnterAutoSleepProcEnable, hEventAutoSleepEnable }, false, uint.MaxValue);

                        // Both Enable events are auto-reset, so the first wait consumes whichever
                        // fired, and the thread then waits separately for the other.
                        if (dwRet == 0)
                            CE.WaitForSingleObject(hEventAutoSleepEnable, uint.MaxValue);
                        else if (dwRet == 1)
                            CE.WaitForSingleObject(hEventEnterAutoSleepProcEnable, uint.MaxValue);

                        ResetSleepTimer(true);

                        // Leaving standby or switching auto sleep off by ES or TMS cancels a
                        // pending sleep countdown.
                        CE.WaitForMultipleObjects(2, new nint[] { hEventEnterAutoSleepProcDisable, hEventAutoSleepDisable }, false, uint.MaxValue);

                        ResetSleepTimer(false);
                    }
                });
                _AutoSleepThread.IsBackground = true;
                Helper.SetThreadAffinity(_AutoSleepThread);
                _AutoSleepThread.Start();
            }
        }

        /// <summary>
        /// Starting fires the callback at once and then every 350 ms; stopping sets an infinite due
        /// time, which disables the timer whatever its period.
        /// </summary>
        private static void ResetPinActiveTimer(bool bStart)
        {
            if (bStart)
            {
                PinActiveTimer.Change(0, PINACTIVE_DUETIME);
            }
            else
            {
                PinActiveTimer.Change(Timeout.Infinite, 0);
            }
        }

        /// <summary>
        /// Polling stops only when the power-on pin reads true and the event set succeeds;
        /// otherwise the timer retries at its period.
        /// </summary>
        private static void PinActiveTimerCallback(object state)
        {
            if (SOLVIZA.Core.Platform.Gpios.IsPowerOn)
            {
                if (CE.EventModify(hEventPinActive, CE.EVENT.SET))
                    ResetPinActiveTimer(false);
            }
        }

        /// <summary>
        /// Raised with true when standby begins, from StartScreenSaver, and with false when
        /// ResetStandByTimeout leaves standby.
        /// </summary>
        public static event OnPowerToStandByHandler OnPowerToStandBy;

        public static bool IsStandByed
        {
            get
            {
                return _isStandByed;
            }
            private set
            {
                _isStandByed = value;
            }
        }

        /// <summary>
        /// Under syncObj, it always cancels the power-off timer, the auto-sleep gate and pin
        /// polling, then arms or stops StandByTimer. StandByTimeout is in seconds: 30 fires once
        /// after 30000 ms, and 0 or less never fires.
        /// </summary>
        public static void ResetStandByTimeout(bool bStart)
        {
            lock (syncObj)
            {
                ResetPoweroffTimer(false); // 重复设置了, 实际只需要设一个地方
                ResetAutoSleepProc(false);
                ResetPinActiveTimer(false);
                if (bStart)
                {
                    StandByTimer.Change((SystemSettings.StandByTimeout > 0 ? SystemSettings.StandByTimeout * 1000 : Timeout.Infinite), 0);
                }
                else
                {
                    StandByTimer.Change(Timeout.Infinite, 0);
                }

                // 退出Sleep状态
                if (IsSleeped)
                {
                    // The handler's out value becomes the new IsSleeped, and false marks sleep as
                    // left.
                    bool cancel = true;
                    if (OnPowerResumed != null)
                        OnPowerResumed(out cancel);

                    IsSleeped = cancel;
                }

                // Leaving standby notifies subscribers with false, stops the blink, restores
                // brightness and kills a running screen saver process before the flag is cleared.
                if (IsStandByed)
                {
                    if (OnPowerToStandBy != null)
                        OnPowerToStandBy(false);

                    // if current state is sleep, first exit sleep state
                    StopScreenSaver();

                    IsStandByed = false;
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread outside syncObj. It enters standby by starting the screen saver,
        /// then opens the auto-sleep gate so the auto-sleep thread can start the sleep countdown.
        /// </summary>
        private static void StandByTimerCallback(object state)
        {
            StartScreenSaver();
            IsStandByed = true;
            ResetAutoSleepProc(true);
            ResetPoweroffTimer(false);
        }

        #endregion

        // screen saver

        #region stand by operations

        /// <summary>
        /// Stop screen saver of stand by and resume screen if sleep mode
        /// </summary>
        private static void StopScreenSaver()
        {
            screenSaverState = true;
            ScreenSaverTimer.Change(Timeout.Infinite, Timeout.Infinite);
            SOLVIZA.Core.Platform.BackLight.SetBackLightPercent(SystemSettings.Brightness);

            nint handle;
            // The process is looked up by executable path, and nothing is killed if it is not
            // running.
            if (CEProcess.IsRunning(ScreentSaverExeFilePath, out handle))
            {
                CEProcess.Kill(handle);
            }
        }

        /// <summary>
        /// While in standby, the backlight blinks. State true turns it off for 3 s and state false
        /// turns it on for 1.5 s; for example, off at 1 s, on at 4 s, off again at 5.5 s. Once
        /// IsStandByed is false, the callback neither acts nor re-arms, so blinking stops.
        /// </summary>
        private static void ScreenSaverTimerCallback(object state)
        {
            lock (screenSaverLocker)
            {
                if (IsStandByed)
                {
                    if (screenSaverState)
                    {
                        screenSaverState = false;
                        SOLVIZA.Core.Platform.BackLight.SetBackLightOff();
                        ScreenSaverTimer.Change(3000, 0);
                    }
                    else
                    {
                        screenSaverState = true;
                        SOLVIZA.Core.Platform.BackLight.SetBackLightPercent(SystemSettings.Brightness);
                        ScreenSaverTimer.Change(1500, 0);
                    }
                }
            }
        }

        /// <summary>
        /// True means the next blink step turns the backlight off.
        /// </summary>
        private static bool screenSaverState = true;

        /// <summary>
        /// Start the screen saver in stand by mode
        /// </summary>
        private static void StartScreenSaver()
        {
            if (OnPowerToStandBy != null)
                OnPowerToStandBy(true);

            screenSaverState = true;
            ScreenSaverTimer.Change(1000, 0);

            nint handle;
            // Launches only if the file exists and no process from that path is running, so
            // repeated standby entries do not start duplicates.
            if (File.Exists(ScreentSaverExeFilePath) && !CEProcess.IsRunning(ScreentSaverExeFilePath, out handle))
            {
                Process.Start(ScreentSaverExeFilePath, "");
            }
        }

        #endregion
    }

    #endregion

    #region sleeping power

    partial class PowerManager
    {
        #region sleep power operations

        public static event OnPowerToSleepedHandler OnPowerToSleeped;

        public static event OnPowerToSleepResumedHandler OnPowerResumed;

        private static bool _isSleeped = false;

        /// <summary>
        /// Guards the ES and TMS flags so the combined enable and disable events are always set
        /// from a consistent pair.
        /// </summary>
        private static object _autoSleepStartLocker = new object();

        /// <summary>
        /// Both flags start true, and auto sleep is allowed only while both are true.
        /// </summary>
        private static bool _esAutoSleepStarted = true;

        private static bool _tmsAutoSleepStarted = true;

        /// <summary>
        /// Raised by PowerOffTimerCallback; its out value decides between powering off and
        /// restarting the standby countdown.
        /// </summary>
        public static OnPowerToShutdownHandler OnPowerToShutdown = null;

        public static bool IsSleeped
        {
            get
            {
                return _isSleeped;
            }
            private set
            {
                _isSleeped = value;
            }
        }

        public static bool ESAutoSleepStarted
        {
            get
            {
                return _esAutoSleepStarted;
            }
            private set
            {
                _esAutoSleepStarted = value;
            }
        }

        public static bool TMSAutoSleepStarted
        {
            get
            {
                return _tmsAutoSleepStarted;
            }
            private set
            {
                _tmsAutoSleepStarted = value;
            }
        }

        /// <summary>
        /// Updates one flag and recomputes the combined state. For example, ES false with TMS true
        /// resets Enable and sets Disable, which cancels any pending sleep countdown.
        /// </summary>
        public static void ResetESAutoSleep(bool bStart)
        {
            lock (_autoSleepStartLocker)
            {
                _esAutoSleepStarted = bStart;
                if (_esAutoSleepStarted && _tmsAutoSleepStarted)
                {
                    CE.EventModify(hEventAutoSleepEnable, CE.EVENT.SET);
                    CE.EventModify(hEventAutoSleepDisable, CE.EVENT.RESET);
                }
                else
                {
                    CE.EventModify(hEventAutoSleepEnable, CE.EVENT.RESET);
                    CE.EventModify(hEventAutoSleepDisable, CE.EVENT.SET);
                }
            }
        }

        /// <summary>
        /// Same as ResetESAutoSleep for the other flag; either flag being false disables auto
        /// sleep.
        /// </summary>
        public static void ResetTMSAutoSleep(bool bStart)
        {
            lock (_autoSleepStartLocker)
            {
                _tmsAutoSleepStarted = bStart;
                if (_esAutoSleepStarted && _tmsAutoSleepStarted)
                {
                    CE.EventModify(hEventAutoSleepEnable, CE.EVENT.SET);
                    CE.EventModify(hEventAutoSleepDisable, CE.EVENT.RESET);
                }
                else
                {
                    CE.EventModify(hEventAutoSleepEnable, CE.EVENT.RESET);
                    CE.EventModify(hEventAutoSleepDisable, CE.EVENT.SET);
                }
            }
        }

        /// <summary>
        /// Standby-side gate of auto sleep: opened with true when standby begins, and closed with
        /// false whenever the standby timeout is reset.
        /// </summary>
        private static void ResetAutoSleepProc(bool bStart)
        {
            if (bStart)
            {
                CE.EventModify(hEventEnterAutoSleepProcEnable, CE.EVENT.SET);
                CE.EventModify(hEventEnterAutoSleepProcDisable, CE.EVENT.RESET);
            }
            else
            {
                CE.EventModify(hEventEnterAutoSleepProcEnable, CE.EVENT.RESET);
                CE.EventModify(hEventEnterAutoSleepProcDisable, CE.EVENT.SET);
            }
        }

        /// <summary>
        /// SleepTimeout is in seconds; 120 arms a one-shot of 120000 ms, and 0 or less leaves the
        /// timer off.
        /// </summary>
        private static void ResetSleepTimer(bool bStart)
        {
            if (bStart)
            {
                SleepTimer.Change((SystemSettings.SleepTimeout > 0 ? SystemSettings.SleepTimeout * 1000 : Timeout.Infinite), 0);
            }
            else
                SleepTimer.Change(Timeout.Infinite, 0);
        }

        /// <summary>
        /// When enabled, it stops the screen saver and records the handler's out value in
        /// IsSleeped. It then starts the power-off countdown whatever the handler answered.
        /// </summary>
        private static void SleepTimerCallback(object state)
        {
            if (!IsAutoSleepEnable)
                return;
            bool cancel = true;

            StopScreenSaver();

            if (OnPowerToSleeped != null)
                OnPowerToSleeped(out cancel);

            IsSleeped = cancel;
            ResetPoweroffTimer(true);
        }

        /// <summary>
        /// Only changes what happens when SleepTimer expires; it does not arm or stop the timer.
        /// </summary>
        public static void SetAutoSleepEnable(bool isEnable)
        {
            IsAutoSleepEnable = isEnable;
        }

        /// <summary>
        /// PowerOffTimeout is in seconds, and 0 or less keeps the timer off.
        /// </summary>
        public static void ResetPoweroffTimer(bool bStart)
        {
            if (bStart)
            {
                PowerOffTimer.Change((SystemSettings.PowerOffTimeout > 0 ? SystemSettings.PowerOffTimeout * 1000 : Timeout.Infinite), 0);
            }
            else
            {
                PowerOffTimer.Change(Timeout.Infinite, 0);
            }
        }

        public static void PowerOffTimerCallback(object state)
        {
            bool cancel = true;
            StopScreenSaver();

            if (OnPowerToShutdown != null)
            {
                // remove backlight off
                SOLVIZA.Core.Platform.BackLight.SetBackLightPercent(SystemSettings.Brightness);
                OnPowerToShutdown(out cancel);
            }

            // cancel stays true when no handler is attached, which leads to PowerOff; a handler
            // that sets it false restarts the standby countdown instead.
            if (cancel)
                PowerOff();
            else
                ResetStandByTimeout(true);
        }

        /// <summary>
        /// Does not power down by itself; it signals hEventKillShutdown, which wakes the IRQ
        /// shutdown thread to call the will-shutdown handler with true. Returns false if the event
        /// was never created.
        /// </summary>
        public static bool PowerOff()
        {
            if (hEventKillShutdown != IntPtr.Zero)
                return CE.SetEvent(hEventKillShutdown);

            return false;
        }

        #endregion

        #region auto shutdown

        /// <summary>
        /// The argument is true when the shutdown came from PowerOff via the kill event, and false
        /// when it came from the will-shutdown event.
        /// </summary>
        public delegate void OnPowerWillShutdownHandler(bool isShutdownByKill);

        private static OnPowerWillShutdownHandler _OnPowerWillShutdown = null;

        private static readonly string PowerWillOFFEventName = "EVENT_POWER_OFF";      // Power Will Shutdown Event By IMX233

        private static  nint hEventWillShutdown = IntPtr.Zero;

        private static int _PowerKeyDownCount = 0;

        private static System.Threading.Thread _PowerWillOffDectThread = null;

        private static System.Threading.Thread _PowerWillShutdownThread = null;

        /// <summary>
        /// Stores the handler, obtains the will-shutdown event, and starts the thread that waits on
        /// that event and the kill event, whichever path supplied the event.
        /// </summary>
        public static void StartPowerWillShutdownWacther(OnPowerWillShutdownHandler onPowerWillShutdown)
        {          
            _OnPowerWillShutdown = onPowerWillShutdown;

            // OpenEvent succeeds only if another component already created this named event;
            // otherwise the handle stays zero and a local event plus a GPIO polling thread stand
            // in.
            if (hEventWillShutdown == IntPtr.Zero)
                hEventWillShutdown = CE.OpenEvent(EVENT_ALL_ACCESS, false, PowerWillOFFEventName);

            if (hEventWillShutdown == IntPtr.Zero)
            {
                // The local event is auto-reset, so each signal from the polling thread wakes the
                // shutdown thread once.
                hEventWillShutdown = CE.CreateEvent(IntPtr.Zero, false, false, "PowerManager/WillShutDown");

                // 检测IRQ引脚与.1AC_ADAPTER_OFF引脚.
                // IRQ--.1PMIC_LBO_OUT, .1AC_OFF--.1AC_ADAPTER_OFF

                StartPowerWillShutdownThreadWithPolling();
            }
            else
            {
                // 中断触发Shutdown,可以在按Power键时即检
                // 测.1PWRKEY_OUT引脚,提前进入待机状态.
            }

            // Must come after hEventWillShutdown is assigned, because the thread passes that
            // handle to its wait.
            StartPowerWillShutdownThreadWithIRQ();
        }

        /// <summary>
        /// The handler is cleared first, so a thread that is still running finds null and skips the
        /// callback.
        /// </summary>
        private static void StopPowerShutDownThreads()
        {
            _OnPowerWillShutdown = null;

            if (_PowerWillShutdownThread != null)
            {
                try
                {
                    _PowerWillShutdownThread.Abort();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _PowerWillShutdownThread = null;
                }
            }

            if (_PowerWillOffDectThread != null)
            {
                try
                {
                    _PowerWillOffDectThread.Abort();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _PowerWillOffDectThread = null;
                }
            }
        }

        #endregion

        #region Shut Down Thread

        //Detection for if the device is shutting down
        //Shutdown : polling LBO_OUT
        //Shutdown2: polling OFF
        //Otherwise: ignored
        private static void StartPowerWillShutdownThreadWithPolling()
        {
            // Checks every 200 ms. The first time the pin reports power-will-off while a battery
            // is online, it signals the event once and the thread returns.
            if (_PowerWillOffDectThread == null)
            {
                _PowerWillOffDectThread = new System.Threading.Thread(() =>
                {
                    while (true)
                    {
                        // Without a battery online, the pin state is ignored.
                        if (IsBatteryOnline && SOLVIZA.Core.Platform.Gpios.IsPowerWillOFF)
                        {
                            if (hEventWillShutdown != IntPtr.Zero)
                                CE.SetEvent(hEventWillShutdown);
                            return;
                        }
                        Thread.Sleep(200);
                    }
                });
                _PowerWillOffDectThread.IsBackground = true;
                Helper.SetThreadAffinity(_PowerWillOffDectThread);
                _PowerWillOffDectThread.Start();
            }
        }

        private static void StartPowerWillShutdownThreadWithIRQ()
        {
            if (_PowerWillShutdownThread == null)
            {
                _PowerWillShutdownThread = new System.Threading.Thread(() =>
                {
                    while (true)
                    {
                        // Index 0 is the will-shutdown event and index 1 a PowerOff request. The
                        // loop keeps running, so each later signal raises the handler again.
                        uint dw = CE.WaitForMultipleObjects(2, new nint[] { hEventWillShutdown, hEventKillShutdown }, false, uint.MaxValue);

                        bool IsShutdownByKill = false;

                        if (dw == 1)
                        {
                            IsShutdownByKill = true;
                        }

                        // The handler is not called while no battery is online.
                        if (IsBatteryOnline)
                        {
                            if (_OnPowerWillShutdown != null)
                                _OnPowerWillShutdown(IsShutdownByKill);
                        }
                    }
                });
                _PowerWillShutdownThread.IsBackground = true;
                Helper.SetThreadAffinity(_PowerWillShutdownThread);
                _PowerWillShutdownThread.Start();
            }
        }

        #endregion

    }

    #endregion

    #region Adapter & Battery Power Status

    public static partial class PowerManager
    {
        /// <summary>
        /// Raised only when IsACOnline actually changes, with a null sender.
        /// </summary>
        public static event OnACPowerStatusChangedEventHandler OnACPowerStatusChanged;

        public static event OnBatteryPowerStatusChangedEventHandler OnBatteryPowerStatusChanged;

        // 当前Adapter连接状态
        public static bool IsACOnline
        {
            get
            {
                return BatteryInfo.IsACOnline;
            }
            // On a change it stores the value, enables the power manager only on battery, and
            // raises the battery-status and AC events.
            private set
            {
                if (BatteryInfo.IsACOnline != value)
                {
                    BatteryInfo.IsACOnline = value;
                    SetPowerManagerEnabled(!value);

                    OnBatteryStatusInfoChangedHandler handler = _onBatteryStatusInfoChanged;
                    if (handler != null)
                        handler(null, BatteryInfo);

                    if (OnACPowerStatusChanged != null)
                        OnACPowerStatusChanged(null, value);
                }
                // Runs on every write of false, changed or not, so while on battery the scanner
                // repeats this call every pass.
                if (!value)
                    SOLVIZA.Core.Platform.Gpios.EnableForceOn(value);
            }
        }

        /// <summary>
        /// On a change it opens or closes BatteryOnlineEvent, which resumes or pauses the battery
        /// poller, and then raises both events.
        /// </summary>
        public static bool IsBatteryOnline
        {
            get
            {
                return BatteryInfo.IsBatteryOnline;
            }
            private set
            {
                if (BatteryInfo.IsBatteryOnline != value)
                {
                    BatteryInfo.IsBatteryOnline = value;

                    if (value)
                        BatteryOnlineEvent.Set();
                    else
                        BatteryOnlineEvent.Reset();

                    OnBatteryStatusInfoChangedHandler handler = _onBatteryStatusInfoChanged;
                    if (handler != null)
                        handler(null, BatteryInfo);

                    if (OnBatteryPowerStatusChanged != null)
                        OnBatteryPowerStatusChanged(null, value);
                }
            }
        }

        /// <summary>
        /// if value=false, it's mean battery failed or battery offline
        /// </summary>
        public static bool IsBatteryOk
        {
            get
            {
                return BatteryInfo.IsBatteryOk;
            }
        }

        /// <summary>
        /// 获取Adapter状态，在线状态：true，离线状态：false.
        /// </summary>
        /// <returns></returns>
        private static bool GetACOnlineStatus()
        {
            return SOLVIZA.Core.Platform.Gpios.IsAdapterOnline;
        }

        /// <summary>
        /// 获取电池状态，在线状态：true，离线状态：false.
        /// </summary>
        private static bool GetBatteryOnlineStatus()
        {
            string name;
            // 最大尝试3次,能得到了就返回
            int retryLimit = 3;
            // The counter runs 3, 2, 1, so there are at most three reads. A present battery
            // returns after the first non-empty name, while a missing one costs about 3 s of
            // sleeps; only the name is checked, not the call's result.
            while (retryLimit-- != 0)
            {
                SOLVIZA.Core.Platform.SMBus.GetDeviceName(out name);

                if (!string.IsNullOrEmpty(name))
                    return true;

                Thread.Sleep(1000);
            }

            return false;
        }

        private static bool _IsPowerStatusScannerExit = false;

        /// <summary>
        /// Incremented by every StartPowerStatusScanner call. Each scanner loop keeps its own
        /// number and stops once a newer start changes the field, so only the latest scanner keeps
        /// polling.
        /// </summary>
        private static int _powerScannerGeneration = 0;

        /// <summary>
        /// Takes one synchronous reading on the caller's thread, so the state and its change events
        /// are current before the method returns, and then starts the background loop.
        /// </summary>
        public static void StartPowerStatusScanner()
        {
            _IsPowerStatusScannerExit = false;
            int generation = Interlocked.Increment(ref _powerScannerGeneration);

            IsACOnline = GetACOnlineStatus();
            IsBatteryOnline = GetBatteryOnlineStatus();

            Thread powerScanner = new Thread(() =>
            {
                while (!_IsPowerStatusScannerExit && generation == _powerScannerGeneration)
                {
                    IsACOnline = GetACOnlineStatus();
                    IsBatteryOnline = GetBatteryOnlineStatus();

                    // Each pass takes at least 1 s, and up to about 3 s more when no battery
                    // answers.
                    Thread.Sleep(1000);
                }
            });

            powerScanner.IsBackground = true;
            Helper.SetThreadAffinity(powerScanner);
            powerScanner.Start();
        }
    }

    #endregion
}
