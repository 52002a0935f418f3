/*
 * Drives a single serially attached electric source module: it powers the module, brings up the
 * link at the default baud rate, and raises it to the running rate. It then loads a measurement
 * channel and keeps live readings flowing to that channel. A background initialization thread and
 * two per-instance worker threads (live-data polling and power checking) are paced by
 * AutoResetEvents and interval fields, and the ModuleStatus setter switches between them. Every
 * path reaches the one shared instance through Entity and the static CommClient, Commands and
 * ChannelDic. The static PowerSleep and WakeUp pair, plus the Flag property, lets callers put the
 * module to sleep and bring it back without the initialization thread restarting it in between.
 */
using SOLVIZA.Core;
using SOLVIZA.Core.Platform;
using SOLVIZA.Core.Power;
using SOLVIZA.Diagnosis;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.ElectricS.Diagnosis;
using SOLVIZA.Module.Output;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using XmasCE.Application.Core;
using XmasCE.Comm.Core;
using XmasCE.Conversion;
using XmasCE.Protocols;
using XmasCE.Protocols.Cppi;

namespace SOLVIZA.Module.ElectricS
{
    public class ElectricityS : IModule
    {
        /// <summary>
        /// Signature for the static OnElectricitySInitialized event; the argument is true when the
        /// link came up and burst mode started.
        /// </summary>
        public delegate void OnElectricitySInitializedHandle(bool bInitOk);
        /// <summary>
        /// Set together with IsElectricityInitializedOk by TriggerOnElectricityInitializedEvent,
        /// and cleared by PowerSleep; TriggerOnChannelChanged only raises its event while both are
        /// true.
        /// </summary>
        public static bool IsElectricityInitializedFinish = false;
        public static bool IsElectricityInitializedOk = false;
        static OnElectricitySInitializedHandle electricitySInitialized = null;

        public event OnModuleStatusChangedEventHandler OnModuleStatusChanged = null;

        /// <summary>
        /// Module address handed to ESCommands in the static constructor.
        /// </summary>
        public const byte Address = 1;
        /// <summary>
        /// Baud rate used right after power-on; Initialize then switches both ends to
        /// RunningBaudRate.
        /// </summary>
        public const int DefaultBaudRate = 9600;


        #region Member Declaration
        string name = string.Empty;
        string sn = string.Empty;
        public ModuleType ModuleType { get { return ModuleType.ElectricS; } }
        iVersion swVersion = iVersion.Default;
        iVersion hwVersion = iVersion.Default;

        /// <summary>
        /// Target rate passed to ChangeBaudRate during Initialize.
        /// </summary>
        public static uint RunningBaudRate = 115200;

        object moduleStatusLocker = new object();
        ModuleStatus moduleStatus = ModuleStatus.Unknown;

        public XmasCE.Comm.Dispatcher.IDispatcher Dispatcher
        {
            get { return Commands == null ? null : Commands.Dispatcher; }
        }

        public string Name { get { return name; } }
        public Image Image { get { return null; } }
        public string SN { get { return sn; } }
        public virtual iVersion SWVersion { get { return swVersion; } }
        public virtual iVersion HWVersion { get { return hwVersion; } }

        /// <summary>
        /// Wait handle for the live-data loop in OnRunning, waited on with pollingInterval as
        /// timeout; Set wakes the loop early.
        /// </summary>
        AutoResetEvent suspendRunningEvent = new AutoResetEvent(false);
        /// <summary>
        /// Same role for OnCheckPower, paired with checkPowerPollingInterval.
        /// </summary>
        AutoResetEvent suspendCheckPowerEvent = new AutoResetEvent(false);
        Thread tRunning = null, tCheckPowering = null;
        bool bExitRunningThread = false;
        int prePollingInterval = 200;       //To save last polling interval before stop running loop
        int pollingInterval = 200;
        int checkPowerPollingInterval = 1000;

        /// <summary>
        /// While true, a change to Sleeping does not resume the initialization thread; PowerSleep
        /// sets it and OnElectricityWakeupProc clears it when done.
        /// </summary>
        public bool Flag { get; set; }
        /// <summary>
        /// Changing the status also decides which background loop runs: Online and Uploading pause
        /// initialization and resume live-data polling; Sleeping pauses polling and, unless Flag is
        /// set, restarts initialization.
        /// </summary>
        public ModuleStatus ModuleStatus
        {
            get { return moduleStatus; }
            protected set
            {
                // Assigning the current value does nothing, so the thread switching below runs
                // only on a real change; the check happens outside the lock.
                if (moduleStatus == value)
                    return;

                lock (moduleStatusLocker)
                {
                    moduleStatus = value;
                    if (ModuleStatus == ModuleStatus.Online)    //Suspend Initial thread, resume livedata thread
                    {
                        SuspendInitialRunning();
                        ResumeLiveDataRunning();
                        // Only Online and Sleeping raise OnModuleStatusChanged; Uploading and any
                        // other value change the status silently.
                        if (OnModuleStatusChanged != null)
                            OnModuleStatusChanged(this, value);
                    }
                    else if (ModuleStatus == ModuleStatus.Sleeping)   //Resume Initial thread, suspend livedata thread
                    {
                        SuspendLiveDataRunning();
                        if(!Flag)
                        {
                            ResumeInitialRunning();
                        }
                        if (OnModuleStatusChanged != null)
                            OnModuleStatusChanged(this, value);
                    }
                    else if (ModuleStatus == ModuleStatus.Uploading)
                    {
                        SuspendInitialRunning();
                        ResumeLiveDataRunning();
                    }
                }
            }
        }
        #endregion

        #region Member Properties
        public IChannel[] Channels
        {
            get
            {
                return new IChannel[1];
            }
        }

        public bool IsOnline { get { return ModuleStatus == ModuleStatus.Online; } }

        public static readonly iSerialCommClient CommClient;
        public static readonly ESCommands Commands;
        /// <summary>
        /// Built in the static constructor; the initialization thread later adds or removes voltage
        /// channel types depending on the firmware version.
        /// </summary>
        public static readonly Dictionary<FunctionType, ElectricSChannel> ChannelDic;
        #endregion


        #region Power
        public static bool PowerOff()
        {
            Gpios.SetESEnable(false);
            return true;
        }

        public static bool PowerOn()
        {
            Gpios.SetESEnable(true);
            return true;
        }

        public static void PowerSleep()
        {
            // Flag must be set before the status goes to Sleeping, otherwise the setter would
            // resume the initialization thread and power the module back on.
            Entity.Flag = true;
            Entity.Suspend();
            PowerOff();
            Entity.ModuleStatus = ModuleStatus.Sleeping;
            IsElectricityInitializedFinish = false;
            IsElectricityInitializedOk = false;
        }

        public static void Sleep()
        {
            Entity.Suspend();
        }

        /// <summary>
        /// Runs the wake-up on a thread-pool thread because it blocks for seconds (power-up delays
        /// and retries); the result arrives through OnElectricitySInitialized.
        /// </summary>
        public static void WakeUp()
        {
            ThreadPool.QueueUserWorkItem(s => { OnElectricityWakeupProc(); });
        }

        /// <summary>
        /// Retry scheme, as in InitializeProc: each failed attempt waits 1 s; the fourth failure
        /// (counter 3 &gt; 2) triggers one power cycle (4 s off, 2 s settle) and resets the
        /// counter; four more failures end the loop. That is at most eight attempts.
        /// </summary>
        private static void OnElectricityWakeupProc()
        {
            if (!PowerOn())
            {
                TriggerOnElectricityInitializedEvent(false);
            }

            // The module starts at the default rate after power-up, so the port is reset before
            // Initialize raises it again.
            CommClient.Client.BaudRate = DefaultBaudRate;
            Thread.Sleep(1000);
            bool IsCommOK = false;
            int inUseTime = 0;
            int resetIndex = 0;
            while (true)
            {
                if (Entity.Initialize() && Entity.StartBurst())
                {
                    IsCommOK = true;
                    break;
                }
                else if (inUseTime++ > 2)
                {
                    if (resetIndex++ < 1)
                    {
                        inUseTime = 0;
                        PowerOff();
                        Thread.Sleep(4000);
                        PowerOn();
                        CommClient.Client.BaudRate = DefaultBaudRate;
                        Thread.Sleep(2000);
                    }
                    else
                    {
                        break;
                    }
                }
                Thread.Sleep(1000);
            }
            if (IsCommOK)
            {
                // Unlike InitializeProc, this reloads the channel that was current before sleeping
                // and does not rebuild ChannelDic for the firmware variant.
                Entity.LoadChannel(Entity.CurrentChannel.FunctionType);
                Entity.ModuleStatus = ModuleStatus.Online;
                TriggerOnElectricityInitializedEvent(true);
                // Restores the polling intervals that Suspend (called from PowerSleep) set to
                // infinite.
                Entity.Resume();
            }
            else
            {
                Entity.ModuleStatus = ModuleStatus.Sleeping;
                TriggerOnElectricityInitializedEvent(false);
            }
            // Cleared on success and failure alike, so later Sleeping transitions restart the
            // initialization thread again.
            Entity.Flag = false;
        }
        #endregion

        #region Static
        /// <summary>
        /// Runs before any member is used, so CommClient, Commands and ChannelDic exist before the
        /// instance field initializer reads ChannelDic. The port is COM3 at 9600 baud, no parity, 8
        /// data bits, two stop bits.
        /// </summary>
        static ElectricityS()
        {
            CommClient = new iSerialCommClient("COM3", DefaultBaudRate, Parity.None, 8, StopBits.Two);
            Commands = new ESCommands(CommClient, Address);

            ChannelDic = new Dictionary<FunctionType, ElectricSChannel>()
            {
                { FunctionType.ElectricS_Voltage, new ESVoltageChannel() }, 
                { FunctionType.ElectricS_Current, new ESCurrentChannel() }, 
                { FunctionType.ElectricS_Frequency, new ESFrequencyChannel() }, 
                { FunctionType.ElectricS_Pulse, new ESPulseChannel() }, 
                { FunctionType.ElectricS_Clock, new ESClockChannel() }
            };

            syncObject = new object();
            entity = null;
        }

        static object syncObject = null;
        /// <summary>
        /// Volatile so the double-checked locking in Entity never sees a half-published instance.
        /// </summary>
        static volatile ElectricityS entity = null;

        public static ElectricityS Entity
        {
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                        {
                            entity = new ElectricityS();
                        }
                    }
                }
                return entity;
            }
        }

        private ElectricityS()
        {
        }

        static AutoResetEvent _initialRunningEvent = new AutoResetEvent(false);
        /// <summary>
        /// Starts the initialization loop on a background thread and signals it at once so the
        /// first pass begins without waiting.
        /// </summary>
        public static void Initializer()
        {
            new Thread(new ThreadStart(InitializeProc)) { IsBackground = true }.Start();
            ResumeInitialRunning();
        }

        #region Initialize Thread
        /// <summary>
        /// Timeout for the initialization thread's WaitOne: -1 (wait until signalled) while
        /// suspended, 500 ms while active.
        /// </summary>
        static int _initialInterval = -1;
        /// <summary>
        /// Reset drops any pending signal, so the thread blocks until ResumeInitialRunning.
        /// </summary>
        static void SuspendInitialRunning()
        {
            _initialInterval = -1;
            _initialRunningEvent.Reset();
        }
        static void ResumeInitialRunning()
        {
            _initialInterval = 500;
            _initialRunningEvent.Set();
        }

        static bool _exitInitialRunning = false;
        /// <summary>
        /// Each pass power-cycles the module, retries initialization, configures channels for the
        /// detected firmware, and goes Online or Sleeping. Going Online suspends this thread
        /// through the ModuleStatus setter.
        /// </summary>
        static void InitializeProc()
        {
            ModuleStatus preStatus = ModuleStatus.Unknown;
            int inUseTime = 0;

            while (!_exitInitialRunning)
            {
                _initialRunningEvent.WaitOne(_initialInterval, false);

                // Saved so the end of the pass can tell whether it changed the status at all.
                preStatus = Entity.ModuleStatus;

                IsElectricityInitializedOk = false;
                PowerOff();
                Thread.Sleep(100);
                if (!PowerOn())
                    Entity.ModuleStatus = ModuleStatus.Sleeping;
                CommClient.Client.BaudRate = DefaultBaudRate;
                Thread.Sleep(1000);

                bool IsCommOK = false;
                int execCount = 0; int resetCount = 0;
                XmasCE.IO.Log.LogHelper.WriteDebug(typeof(ElectricityS), "Init");
                while (true)
                {
                    // Same retry count and single power-cycle recovery as OnElectricityWakeupProc:
                    // up to eight attempts with one 4 s power-off.
                    if (Entity.Initialize() && Entity.StartBurst())
                    {
                        IsCommOK = true;
                        break;
                    }
                    else if (execCount++ > 2)
                    {
                        if (resetCount++ < 1)
                        {
                            execCount = 0;
                            PowerOff();
                            Thread.Sleep(4000);
                            PowerOn();
                            CommClient.Client.BaudRate = DefaultBaudRate;
                            Thread.Sleep(2000);
                        }
                        else
                        {
                            break;
                        }
                    }
                    Thread.Sleep(1000);
                }
                if (IsCommOK)
                {
                    // A first firmware version token of 1 marks the ES2 variant. Its channel set
                    // replaces the single voltage channel with millivolt, small-span and huge-span
                    // voltage channels; the other variant gets the reverse. Both branches are
                    // idempotent across repeated passes.
                    entity.isES2 = entity.SWVersion.Token[0] == 1;
                    if (entity.isES2)
                    {
                        //remove voltage
                        if (ChannelDic.ContainsKey(FunctionType.ElectricS_Voltage))
                        {
                            ChannelDic.Remove(FunctionType.ElectricS_Voltage);
                        }
                        //add millivoltage
                        if (!ChannelDic.ContainsKey(FunctionType.ElectricS_MillVoltage))
                        {
                            ChannelDic.Add(FunctionType.ElectricS_MillVoltage, new ESMillVoltageChannel() );
                        }
                        //add small and huge voltage
                        if (!ChannelDic.ContainsKey(FunctionType.ElectricS_SmallSpanVoltage))
                        {
                            ChannelDic.Add(FunctionType.ElectricS_SmallSpanVoltage, new ESSmallSpanVoltageChannel());
                        }
                        if (!ChannelDic.ContainsKey(FunctionType.ElectricS_HugeSpanVoltage))
                        {
                            ChannelDic.Add(FunctionType.ElectricS_HugeSpanVoltage, new ESHugeSpanVoltageChannel());
                        }
                    }
                    else {
                        //add voltage
                        if (!ChannelDic.ContainsKey(FunctionType.ElectricS_Voltage))
                        {
                            ChannelDic.Add(FunctionType.ElectricS_Voltage, new ESVoltageChannel() );
                        }
                        //remove millvoltage, small and huge voltage
                        if (ChannelDic.ContainsKey(FunctionType.ElectricS_MillVoltage))
                        {
                            ChannelDic.Remove(FunctionType.ElectricS_MillVoltage);
                        }
                        if (ChannelDic.ContainsKey(FunctionType.ElectricS_SmallSpanVoltage))
                        {
                            ChannelDic.Remove(FunctionType.ElectricS_SmallSpanVoltage);
                        }
                        if (ChannelDic.ContainsKey(FunctionType.ElectricS_HugeSpanVoltage))
                        {
                            ChannelDic.Remove(FunctionType.ElectricS_HugeSpanVoltage);
                        }
                    }

                    // Item codes depend on isES2, so they are refreshed only after it has been set
                    // above.
                    entity.IntitialChannels();
                    entity.LoadChannel(ESChannelProfile.ChannelType);

                    // Set before Start so the Online branch of the setter has already resumed the
                    // live-data event when the threads are created.
                    Entity.ModuleStatus = ModuleStatus.Online;
                    TriggerOnElectricityInitializedEvent(true);
                    Entity.Start();
                }
                else
                {
                    TriggerOnElectricityInitializedEvent(false);
                    Entity.ModuleStatus = ModuleStatus.Sleeping;
                }

                //if Initial Running Not working Normally then reset event
                if (Entity.ModuleStatus != ModuleStatus.Online && preStatus == Entity.ModuleStatus && !entity.Flag)
                {
                    if (inUseTime++ < 3)
                    {
                        _initialRunningEvent.Set();
                        Thread.Sleep(500);
                    }
                    else
                        inUseTime = 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// The flags are set before handlers run so code called from a handler sees the outcome. A
        /// failure also plays an error sound and resets the auto-sleep. Power-on diagnosis runs on
        /// both outcomes.
        /// </summary>
        private static void TriggerOnElectricityInitializedEvent(bool isOk)
        {
            IsElectricityInitializedOk = isOk;
            IsElectricityInitializedFinish = true;
            if (electricitySInitialized != null)
                electricitySInitialized(isOk);
            if (!isOk)
            {
                Sound.Error();
                PowerManager.ResetESAutoSleep(true);
            }
            ESModulePowerOnDiagnosis.PowerOnDiagnosis();
        }

        /// <summary>
        /// The setter saves the outgoing interval only when it is positive, so prePollingInterval
        /// keeps the last real rate. Example: 200 → -1 saves 200; another -1 keeps 200; Resume
        /// restores 200.
        /// </summary>
        public int PollingInterval
        {
            get { return pollingInterval; }
            private set
            {
                if (pollingInterval > 0)
                    prePollingInterval = pollingInterval;
                pollingInterval = value;
            }
        }

        public int RunMode { get; set; }

        /// <summary>
        /// Synchronized accessors on a static event lock on the type, so concurrent subscribers
        /// cannot lose each other's handlers.
        /// </summary>
        public static event OnElectricitySInitializedHandle OnElectricitySInitialized
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { electricitySInitialized += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { electricitySInitialized -= value; }
        }

        /// <summary>
        /// Diagnosis items are initialized on every call, but the threads are created only while
        /// tRunning is null, so repeated calls after going Online do not spawn duplicates.
        /// </summary>
        public void Start()
        {
            ESModuleDiagnosisMapping.InitDiagItems();

            if (tRunning == null)
            {
                bExitRunningThread = false;
                tRunning = new Thread(new ThreadStart(OnRunning));
                tRunning.Priority = ThreadPriority.AboveNormal;
                tRunning.IsBackground = true;
                Helper.SetThreadAffinity(tRunning);
                tRunning.Start();

                tCheckPowering = new Thread(new ThreadStart(OnCheckPower));
                tCheckPowering.Priority = ThreadPriority.AboveNormal;
                tCheckPowering.IsBackground = true;

                tCheckPowering.Start();
            }
        }

        /// <summary>
        /// Reset rather than Set: the loop finishes its current wait, then waits on -1 until
        /// ResumeLiveDataRunning signals.
        /// </summary>
        private void SuspendLiveDataRunning()
        {
            PollingInterval = -1;
            suspendRunningEvent.Reset();
        }

        private void ResumeLiveDataRunning()
        {
            PollingInterval = prePollingInterval;
            suspendRunningEvent.Set();
        }

        /// <summary>
        /// Switches to 20 ms polling; the 200 ms rate is kept in prePollingInterval, and
        /// EndClockInterval restores it.
        /// </summary>
        public void StartClockInterval()
        {
            PollingInterval = 20;
        }
        public void EndClockInterval()
        {
            PollingInterval = prePollingInterval;
        }

        /// <summary>
        /// Abort plus a 100 ms Join per thread; exceptions are swallowed and the references are
        /// always cleared, so a later Start builds fresh threads.
        /// </summary>
        public void Stop()
        {
            try
            {
                bExitRunningThread = true;
                if (tRunning != null)
                {
                    tRunning.Abort();
                    tRunning.Join(100);
                    tCheckPowering.Abort();
                    tCheckPowering.Join(100);
                }
            }
            catch { }
            finally
            {
                tRunning = null;
                tCheckPowering = null;
            }
        }

        /// <summary>
        /// Set wakes both loops at once. After one more pass each waits on -1 and stays blocked
        /// until Resume sets the events again.
        /// </summary>
        public void Suspend()
        {
            suspendRunningEvent.Set();
            PollingInterval = -1;
            suspendCheckPowerEvent.Set();
            checkPowerPollingInterval = -1;
        }

        public void Resume()
        {
            PollingInterval = prePollingInterval;
            suspendRunningEvent.Set();
            checkPowerPollingInterval = 1000;
            suspendCheckPowerEvent.Set();
        }

        public bool isES2 { get; private set; }
        /// <summary>
        /// The clock channel never becomes current; it is fed separately through ClockChannel.
        /// Events are moved from the old channel to the new one before OnChannelChanged is raised.
        /// </summary>
        public ElectricSChannel CurrentChannel
        {
            get
            {
                return _currentChannel;
            }
            private set
            {
                if (value.FunctionType == FunctionType.ElectricS_Clock)
                    return;
                RegisterChannelEvents(_currentChannel, false);
                _currentChannel = value;
                RegisterChannelEvents(_currentChannel, true);
                TriggerOnChannelChanged();
            }
        }
        public ElectricSChannel ClockChannel
        {
            get { return ChannelDic[FunctionType.ElectricS_Clock]; }
        }
        /// <summary>
        /// Field initializer, so the current-mA channel is current until a LoadChannel succeeds.
        /// </summary>
        ElectricSChannel _currentChannel = ChannelDic[FunctionType.ElectricS_Current];
        #endregion

        #region Thread Runs
        public LiveData LiveData { get; private set; }
        public bool IsBurst { get; private set; }

        /// <summary>
        /// Auto-upload period sent to the module by StartBurst and StopBurst.
        /// </summary>
        int livedataInterval = 330;
        public int LivedataInterval
        {
            get { return livedataInterval; }
        }
        /// <summary>
        /// Each pass reads one live sample, feeds it to the current and clock channels, and reports
        /// slope changes to slope-aware output managers. It also enforces the valve-mode current
        /// limits and drops to Sleeping after 30 consecutive failed reads.
        /// </summary>
        void OnRunning()
        {
            int runFlag = 0;//0.Actual 1.Dimension
            LiveData liveData;
            SourceType preSourceType = SourceType.NoSource;
            byte preSlopeStage = 0, preSlopeState = 0;
            uint preSlopeCount = 0;
            bool slopeStatusChanged = false;
            int unknownCount = 0;
            while (!bExitRunningThread)
            {
                if (GetLiveData(runFlag, out liveData))
                {
                    unknownCount = 0;
                    //check slope stage, state and count from live data to trigger event
                    preSourceType = this.LiveData.SourceType;
                    preSlopeStage = this.LiveData.SlopeStage;
                    preSlopeState = this.LiveData.SlopeState;
                    preSlopeCount = this.LiveData.SlopeCount;
                    slopeStatusChanged = false;

                    this.LiveData = liveData;
                    // Any source-type change counts. For IRTD sources, a change of slope stage,
                    // state or count also counts.
                    if (preSourceType != this.LiveData.SourceType
                        || (this.LiveData.SourceType == SourceType.IRTD
                            && (preSlopeStage != this.LiveData.SlopeStage || preSlopeState != this.LiveData.SlopeState || preSlopeCount != this.LiveData.SlopeCount)
                            )
                        )
                        slopeStatusChanged = true;

                    if (CurrentChannel != null && CurrentChannel.FunctionType != FunctionType.ElectricS_Clock)
                        CurrentChannel.SetProcessValues(this.LiveData.SourceValue);
                    if (liveData.IsHasClockValue)
                        ChannelDic[FunctionType.ElectricS_Clock].SetProcessValues(this.LiveData.ClockValue);


                    ///Check whether has the Digital ma source and triggle module power controlled event.
                    ///
                    if (CurrentChannel.FunctionType == FunctionType.ElectricS_Current && this.LiveData.SourceValue > 0)
                    {
                        MainBoardMapping.DigitalmASourceEnabled = true;
                    }
                    else
                        MainBoardMapping.DigitalmASourceEnabled = false;

                    //Trigger OnMudleSlopeStatusChanged event if slope status is ok
                    OutputManagerWithSlope outputManager = CurrentChannel.OutputManagerEntity as OutputManagerWithSlope;
                    if (outputManager != null && slopeStatusChanged)
                    {
                        CurrentChannel.BoardSlopeStateFresh_ResetEvent.Set();
                        outputManager.OnModuleSlopeStatusChanged(this.LiveData.SourceType, this.LiveData.SlopeStage, this.LiveData.SlopeState, this.LiveData.SlopeCount);
                    }

                    // Alternates 0 and 1 each successful pass; only the non-burst read in
                    // GetLiveData uses it.
                    runFlag = runFlag == 0 ? 1 : 0;

                    //Control when switching is scorched too long
                    if (CurrentChannel.FunctionType == FunctionType.ElectricS_Current 
                        && CurrentChannel.OutputManagerEntity.Type == OutputType.Active 
                        && (CurrentChannel as ESCurrentChannel).Mode == CurrentMode.Valve 
                        && (TextConverter.Compare(this.LiveData.SourceValue, 3.8, 0.1, 0.1) == -1 || TextConverter.Compare(this.LiveData.SourceValue, 21, 0.1, 0.1) == 1)
                        )
                    {
                        if (double.IsNaN((CurrentChannel as ESCurrentChannel).Output_mA_Value) || (CurrentChannel as ESCurrentChannel).Output_mA_Value > 21 || (CurrentChannel as ESCurrentChannel).Output_mA_Value <= 0)
                        {
                            (CurrentChannel as ESCurrentChannel).Output_mA_Value = 3.8;
                        }
                        CurrentChannel.StartOutput((CurrentChannel as ESCurrentChannel).Output_mA_Value);
                    }
                }
                else
                    unknownCount++;

                // A successful read resets the counter, so only 30 failures in a row count; at the
                // 200 ms default that is at least 6 s. Setting Sleeping also pauses this loop and
                // restarts initialization, and NaN marks the channel value as unavailable.
                if (unknownCount >= 30)
                {
                    unknownCount = 0;
                    ModuleStatus = ModuleStatus.Sleeping;
                    try
                    {
                        if (CurrentChannel != null)
                            CurrentChannel.SetProcessValues(double.NaN);
                    }catch(Exception e)
                    {
                        XmasCE.IO.Log.LogHelper.WriteDebug(typeof(ElectricityS), e.StackTrace);
                    }
                }

                suspendRunningEvent.WaitOne(pollingInterval, false);
            }
        }

        /// <summary>
        /// Returns calibration setup for a function type: range text, unit, a factor, and three
        /// point arrays. In every case the second array is at or below and the third at or above
        /// the matching entry of the first. Unknown types return null. A type absent from
        /// ChannelDic (for example plain voltage on ES2) throws KeyNotFoundException.
        /// </summary>
        public static CalibrationItemInfo GetCalItemInfo(FunctionType type, byte itemCode)
        {
            if (type == FunctionType.ElectricS_Current)
                return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(0~25)mA", ElectricUnit.mA, 1, new double[] { 0.1, 10, 20 }, new double[] { 0.05, 8.5, 18.5 }, new double[] { 2.5, 11.5, 25 });

            if (type == FunctionType.ElectricS_Voltage)
                return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(0~15)V", ElectricUnit.V, 1, new double[] { 0.1, 7.5, 15 }, new double[] { 0.05, 6.5, 10 }, new double[] { 1, 8.5, 15 });
            
            if (type == FunctionType.ElectricS_HugeSpanVoltage)
                return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(-15~15)V", ElectricUnit.V, 1, new double[] { -15, 0, 15 }, new double[] { -16, -1, 14 }, new double[] { -14, 1, 16 });
            if (type == FunctionType.ElectricS_SmallSpanVoltage)
                return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(-1.5~1.5)V", ElectricUnit.V, 1, new double[] { -1.5, 0, 1.5 }, new double[] { -1.6, -0.1, 1.4 }, new double[] { -1.4, 0.1, 1.6 });
            if (type == FunctionType.ElectricS_MillVoltage)
                return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(-150~150)mV", ElectricUnit.mV, 1, new double[] { -150, 0, 150 }, new double[] { -160, -10, 140 }, new double[] { -140, 10, 160 });

            if (type == FunctionType.ElectricS_Frequency)
            {
                // Item code 9 gets four calibration points; any other frequency item gets only the
                // 50000 point. Frequency uses the caller's item code, the other types use the
                // channel's own.
                if (itemCode == 9)//10Hz Frequency
                {
                    return new CalibrationItemInfo(ChannelDic[type], itemCode, "(0.01~50000)Hz", ElectricUnit.Hz, 1000, new double[] { 5, 40, 70, 50000 }, new double[] { 4, 5, 65, 49000 }, new double[] { 6, 55, 100, 51000 });
                }
                return new CalibrationItemInfo(ChannelDic[type], itemCode, "(0.01~50000)Hz", ElectricUnit.Hz, 1000, new double[] { 50000 }, new double[] { 49000 }, new double[] { 51000 });
            }


            return null;
        }

        /// <summary>
        /// Only frequency item code 9 yields linear-correction data, reported under item code 10.
        /// Every other type or item code returns null.
        /// </summary>
        public static CalibrationItemInfo GetLinearCorrectInfo(FunctionType type, byte itemCode)
        {
            switch (type)
            {
                case FunctionType.ElectricS_Current: return null;
                case FunctionType.ElectricS_Voltage: return null;
                case FunctionType.ElectricS_Frequency:
                    {
                        if (itemCode == 9)//10Hz Frequency
                            return new CalibrationItemInfo(ChannelDic[type], (byte)10, "(0.01~50000)Hz", ElectricUnit.V, 1, new double[] { 0, 5, 10, 15 }, new double[] { -1, 4, 9, 14 }, new double[] { 1, 6, 11, 16 });
                    }
                    break;
                default :
                    return null;
            }

            return null;
        }


        /// <summary>
        /// In burst mode it takes the last pushed telegram, using RunMode to pick which one.
        /// Otherwise it polls, with runFlag 0 asking for the actual value. A bad status, a failed
        /// parse or an exception all end in false with a default sample.
        /// </summary>
        bool GetLiveData(int runFlag, out LiveData liveData)
        {
            try
            {
                if (IsBurst)
                {
                    var telegram = ((AsyncICppiV2Dispatcher)Commands.Dispatcher).ReadLastBurstData(RunMode == 0);
                    if (iCppiV2Telegram.IsStatusOk(telegram))
                    {
                        return LiveData.Parse(telegram.Block, out liveData);
                    }
                }
                else
                    return Commands.GetLiveData(runFlag == 0, out liveData);
            }
            catch(Exception e)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(typeof(ElectricityS), e.Message + e.StackTrace);
            }
            liveData = default(LiveData);
            return false;
        }

        /// <summary>
        /// Burst-only variant that reads a double from offset 0 of the telegram block. Outside
        /// burst mode or on a bad status it returns false with NaN.
        /// </summary>
        bool GetLiveData(int runFlag, out double value)
        {
            value = double.NaN;
            try
            {
                if (IsBurst)
                {
                    var telegram = ((AsyncICppiV2Dispatcher)Commands.Dispatcher).ReadLastBurstData(RunMode == 0);
                    if (iCppiV2Telegram.IsStatusOk(telegram))
                    {
                        value = XmasCE.Conversion.IBitConverter.ToDouble(telegram.Block, 0, false);
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// While the GPIO reports the module as not good, this cuts module power for 3 s and
        /// restores it, once per check interval (1 s, or -1 while suspended).
        /// </summary>
        void OnCheckPower()
        {
            while (!bExitRunningThread)
            {
                if (!Gpios.IsESmoduleGood)
                {
                    Gpios.SetESPowerEnable(false);
                    Thread.Sleep(3000);
                    Gpios.SetESPowerEnable(true);
                }
                suspendCheckPowerEvent.WaitOne(checkPowerPollingInterval, false);
            }
        }
        #endregion

        #region Event
        public event OnChannelTargetChangedEventHandler OnChannelTargetChanged = null;
        public event OnChannelProcessValueChangedEventHandler OnChannelProcessValueChanged = null;
        public event OnChannelOutputTypeChangedEventHandler OnChannelOutputTypeChanged = null;
        public event OnChannelChangedEventHandler OnChannelChanged = null;
        /// <summary>
        /// Suppressed until initialization has finished successfully, so channel switches made
        /// during start-up do not notify subscribers.
        /// </summary>
        private void TriggerOnChannelChanged()
        {
            if (OnChannelChanged != null && IsElectricityInitializedOk && IsElectricityInitializedFinish)
                OnChannelChanged(this);
        }
        private void TriggerOnChannelTargetChanged(double target)
        {
            if (OnChannelTargetChanged != null)
            {
                OnChannelTargetChanged(this, target);
            }
        }
        private void TriggerOnChannelProcessValueChanged()
        {
            if (OnChannelProcessValueChanged != null)
            {
                OnChannelProcessValueChanged(this);
            }
        }
        private void TriggerOnChannelOutputTypeChanged(OutputType type)
        {
            if (OnChannelOutputTypeChanged != null)
                OnChannelOutputTypeChanged(this, type);
        }

        /// <summary>
        /// Handlers are always removed first, so registering the same channel twice never
        /// subscribes it twice; register false only detaches.
        /// </summary>
        void RegisterChannelEvents(ElectricSChannel channel, bool register)
        {
            if (channel != null)
            {
                channel.OnTargetChanged -= this.channel_OnTargetChanged;
                channel.OnProcessValueChanged -= this.channel_OnProcessValueChanged;
                channel.OutputManagerEntity.OnOutputTypeChanged -= OutputManagerEntity_OnOutputTypeChanged;

                if (register)
                {
                    channel.OnTargetChanged += this.channel_OnTargetChanged;
                    channel.OnProcessValueChanged += this.channel_OnProcessValueChanged;
                    channel.OutputManagerEntity.OnOutputTypeChanged += OutputManagerEntity_OnOutputTypeChanged;
                }
            }
        }

        void OutputManagerEntity_OnOutputTypeChanged(IOutputable channel, OutputType currentType, OutputType preType)
        {
            TriggerOnChannelOutputTypeChanged(currentType);
        }

        void channel_OnTargetChanged(IChannel sender, double target)
        {
            TriggerOnChannelTargetChanged(target);
        }

        void channel_OnProcessValueChanged(IChannel sender)
        {
            TriggerOnChannelProcessValueChanged();
        }
        #endregion

        #region Eletricity-S Functions
        /// <summary>
        /// IsBurst changes only when the module accepts the command, so GetLiveData keeps using the
        /// mode the module is actually in.
        /// </summary>
        public bool StartBurst()
        {
            if (Commands.SetAutoUpload(true, true, LivedataInterval))
            {
                IsBurst = true;
                return true;
            }
            return false;
        }
        public bool StopBurst()
        {
            if (Commands.SetAutoUpload(false, true, LivedataInterval))
            {
                IsBurst = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// The module is told the new rate first, then the local port follows and the link is
        /// checked by reading the firmware version. If either step fails the local port goes back
        /// to its previous rate.
        /// </summary>
        public bool ChangeBaudRate(uint baudrate)
        {
            iVersion version = iVersion.Default;
            var currentBaudRate = CommClient.Client.BaudRate;
            if(Commands.SetBaudrate(baudrate, CommClient.Client.StopBits))
            {
                CommClient.Client.BaudRate = (int)baudrate;
                Thread.Sleep(100);

                if (Commands.GetFirmwareVersion(out version))
                    return true;
            }
            CommClient.Client.BaudRate = currentBaudRate;

            return false;
        }

        /// <summary>
        /// Burst mode is stopped before the baud change, so pushed data does not disturb the
        /// handshake. Any failing step returns false so the caller's retry loop can try again.
        /// </summary>
        public bool Initialize()
        {
            if (CommClient != null && !CommClient.Connect())
                return false;
            if (!StopBurst())
                return false;

            if (!ChangeBaudRate(RunningBaudRate))
                return false;

            Thread.Sleep(100);
            if (!Commands.GetFirmwareVersion(out swVersion) || !Commands.GetHardwareVersion(out hwVersion))
                return false;

            if (!Commands.GetSerialNumber(out sn))
                return false;

            // Ensures the Online assignment that follows counts as a change, so the setter's
            // Online branch runs.
            ModuleStatus = ModuleStatus.Sleeping;
            return true;
        }
        public bool LoadChannel(FunctionType type)
        {
            return LoadChannel(type, false, false, null);
        }

        /// <summary>
        /// Called after the channel set for the firmware variant is in place, so every channel
        /// present gets the matching item codes.
        /// </summary>
        private void IntitialChannels()
        {
            foreach (var channelDic in ChannelDic)
            {
                channelDic.Value.RefreshItemCode(isES2);
            }
        }

        /// <summary>
        /// Outputs of the current channel are stopped before switching to a different one, and a
        /// stop failure aborts the switch. When the current channel is the clock channel, no
        /// outputs are stopped. original selects run mode 1. A successful load also turns scaling
        /// off for the new channel.
        /// </summary>
        public bool LoadChannel(FunctionType type, bool original, bool noSave, ChannelConfig config)
        {
            if (ChannelDic.Keys.Contains(type))
            {
                ElectricSChannel channel = ChannelDic[type];
                if (channel != CurrentChannel && _currentChannel.FunctionType != FunctionType.ElectricS_Clock)
                {
                    if (!CurrentChannel.StopAllOutputs())
                    {
                        return false;
                    }
                }
                byte runMode = (byte)(original ? 1 : 0);
                if (channel.Load(runMode, noSave, config))
                {
                    CurrentChannel = channel;
                    if (CurrentChannel.ChannelSettings.ScaleConfig != null)
                    {
                        CurrentChannel.ChannelSettings.ScaleConfig.ScaleEnable = false;
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Release
        /// <summary>
        /// Stops both worker threads before closing the port, so neither thread uses a closed port;
        /// all exceptions are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Stop();
                CommClient.Close();
            }
            catch { }
        }
        #endregion
    }
}
