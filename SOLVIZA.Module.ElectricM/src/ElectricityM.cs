/*
 * Drives a serial-attached electrical measurement module through one process-wide instance: it
 * powers the module through a GPIO line, brings the link up and switches it to the running baud
 * rate, and loads one measurement channel at a time. A background initializer thread keeps
 * power-cycling and retrying until the module answers; a second polling thread then reads live
 * data and routes each reading to the channel matching its item code. ModuleStatus is the switch
 * between the two threads: Online or Configurating parks the initializer and resumes polling, and
 * PowerOff does the reverse unless Flag is set by the sleep/wake path. Channel events are
 * re-published to module-level subscribers for whichever channel is current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using XmasCE.Comm.Core;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using XmasCE.IO.Log;
using SOLVIZA.Module.ElectricM.Diagnosis;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using XmasCE.Protocols.Cppi;
using XmasCE.Application.Core;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Core.Platform;

namespace SOLVIZA.Module.ElectricM
{
    public class ElectricityM : IModule
    {
        #region Constructor

        /// <summary>
        /// Module address given to EMCommands, so every command built through Commands targets this
        /// address.
        /// </summary>
        public const byte Address = 1;

        public const int DefaultBaudRate = 9600;

        /// <summary>
        /// One shared port for the whole process at 9600 baud, 8 data bits, no parity and two stop
        /// bits; Initialize later moves the link to RunningBaudRate, and the init paths set
        /// BaudRate back to DefaultBaudRate before each power-up.
        /// </summary>
        public static readonly iSerialCommClient CommClient = new iSerialCommClient("COM1", DefaultBaudRate, Parity.None, 8, StopBits.Two);
        public static readonly EMCommands Commands = new EMCommands(CommClient, Address);

        /// <summary>
        /// One channel instance per function type, shared by every caller; LoadChannel picks from
        /// here and the polling thread routes readings here by type, so these objects keep their
        /// state across channel switches.
        /// </summary>
        public static readonly Dictionary<FunctionType, ElectricMChannel> ChannelDic = new Dictionary<FunctionType, ElectricMChannel>()
        {
            { FunctionType.Voltage, new EMVoltageChannel()},
            { FunctionType.MilliVoltage, new EMMilliVoltageChannel()},
            { FunctionType.Current, new EMCurrentChannel()},
            { FunctionType.Digital, new EMSwitchChannel()},
            { FunctionType.Pulse, new EMPulseChannel()},
            { FunctionType.Frequency, new EMFrequencyChannel()},
            { FunctionType.HARTCurrent, new EMHartChannel()}
        };

        /// <summary>
        /// Compares the first token of the hardware version read in Initialize, so it only has
        /// meaning after a successful Initialize; before that it reads iVersion.Default.
        /// </summary>
        public bool IsEM2
        {
            get { return hwVersion.Token[0] == 1; }
        }


        #endregion

        #region Singleton Pattern patten

        private static object syncObject = new object();
        private static volatile ElectricityM entity = null;

        /// <summary>
        /// Double-checked locking over a volatile field; the first access runs the private
        /// constructor, which already sends a loop-power query over the serial link.
        /// </summary>
        public static ElectricityM Entity
        {
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                        {
                            entity = new ElectricityM();
                        }
                    }
                }
                return entity;
            }
        }

        #region initial EM Overall

        /// <summary>
        /// Set together by TriggerOnElectricityInitializedEvent and cleared by PowerSleep;
        /// InitializeProc clears only the Ok flag at the start of each pass.
        /// TriggerOnChannelChanged stays silent unless both are true.
        /// </summary>
        public static bool IsElectricityInitializedFinish = false;
        public static bool IsElectricityInitializedOk = false;

        public delegate void OnElectricityMInitializedHandle(bool bInitOk);

        /// <summary>
        /// Backing delegate for the static OnElectricityMInitialized event, invoked from
        /// TriggerOnElectricityInitializedEvent.
        /// </summary>
        private static OnElectricityMInitializedHandle onElectricityMInitialized = null;

        /// <summary>
        /// Lets every channel refresh its item code for the hardware variant; it reads IsEM2, so it
        /// must run after Initialize has filled hwVersion.
        /// </summary>
        private void IntitialChannels()
        {
            foreach (KeyValuePair<FunctionType, ElectricMChannel> kvp in ChannelDic)            
            {
                kvp.Value.RefreshItemCode(IsEM2);
            }
        }

        #endregion



        #endregion

        #region Current state

        /// <summary>
        /// Starts on the profile's saved type only when it lies between Current and Digital in
        /// FunctionType's order, otherwise on Voltage; the load that makes it live happens later in
        /// InitializeProc.
        /// </summary>
        private ElectricMChannel _currentChannel = ChannelDic[EMChannelProfile.ChannelType >= FunctionType.Current && EMChannelProfile.ChannelType <= FunctionType.Digital ? EMChannelProfile.ChannelType : FunctionType.Voltage];

        /// <summary>
        /// Rate that Initialize switches both the module and the host port to through
        /// ChangeBaudRate.
        /// </summary>
        public static uint RunningBaudRate = 115200;

        public ElectricMChannel CurrentChannel
        {
            get { return _currentChannel; }
            // Detaches and resets the outgoing channel before attaching the new one; attaching
            // also replays resolution, overrange and feature states to subscribers. Assigning the
            // same channel again still resets and re-registers it.
            private set
            {
                RegisterChannelEvents(_currentChannel, false);

                _currentChannel.Reset();

                _currentChannel = value;

                RegisterChannelEvents(_currentChannel, true);

                // A running statistic is restarted, so figures collected before the switch are not
                // mixed into the new channel.
                if (_currentChannel.StatisticSupport && _currentChannel.DataStatisticFunc.IsRunning)
                    _currentChannel.DataStatisticFunc.Reset();
                TriggerOnChannelChanged();
            }
        }

        public EMHartChannel HARTChannel
        {
            get
            {
                return ChannelDic[FunctionType.HARTCurrent] as EMHartChannel;
            }
        }

        /// <summary>
        /// Last successful reading, replaced by the polling thread on every good read; failed reads
        /// leave it unchanged.
        /// </summary>
        public LiveData LiveData { get; private set; }

        public bool IsBurst { get; private set; }

        /// <summary>
        /// Upload interval passed to SetAutoUpload by StartBurst and StopBurst.
        /// </summary>
        private int livedataInterval = 330;
        public int LivedataInterval { get { return livedataInterval; } }

        protected bool _LoopPowerEnabled = false;
        /// <summary>
        /// Setting this only updates the cached flag and raises OnLoopPowerEnabledChanged on a real
        /// change; SetLoopPower is the path that also switches the module's 24 V output.
        /// </summary>
        public bool LoopPowerEnabled
        {
            get { return _LoopPowerEnabled; }
            set
            {
                if (_LoopPowerEnabled != value)
                {
                    _LoopPowerEnabled = value;
                    if (OnLoopPowerEnabledChanged != null)
                        OnLoopPowerEnabledChanged(this, _LoopPowerEnabled);
                }
            }
        }

        #region power on/ off

        /// <summary>
        /// Asks the module to upload live data on its own; IsBurst changes only when the command
        /// succeeds, and GetLiveData uses it to choose between reading the last burst frame and
        /// polling.
        /// </summary>
        public bool StartBurst()
        {
            if (Commands.SetAutoUpload(true, true, true, LivedataInterval))
            {
                IsBurst = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by Initialize before the baud rate change, so the module stops uploading while
        /// the link is being reconfigured.
        /// </summary>
        public bool StopBurst()
        {
            if (Commands.SetAutoUpload(false, true, true, LivedataInterval))
            {
                IsBurst = false;
                return true;
            }
            return false;
        }

        #endregion

        #endregion

        #region Set/Get EM Status

        public bool LoadChannel(FunctionType type)
        {            
            return LoadChannel(type, false, null);
        }

        /// <summary>
        /// A HART request falls back to Current when the host has HART disabled. The channel's own
        /// Load must succeed before any switch; then HART polling is started when entering the HART
        /// channel, torn down when leaving it, and a switch channel is cleared when leaving it.
        /// Unknown types and failed loads return false and leave the current channel untouched.
        /// </summary>
        public bool LoadChannel(FunctionType type, bool noSave, ChannelConfig config)
        {
            if (type == FunctionType.HARTCurrent && !SOLVIZAHost.HARTEnable)
            {
                type = FunctionType.Current;
            }

            if (ChannelDic.Keys.Contains(type))
            {
                ElectricMChannel channel = ChannelDic[type];
                if (channel.Load(noSave, config))
                {
                    if (channel is EMHartChannel && !(CurrentChannel is EMHartChannel))
                    {
                        HartService.Entity.HART.ClearAllConnectedDevices();
                        HartService.Entity.StartToPollDevice();
                        HartService.Entity.AsyncWorker.Start();
                    }
                    else if (CurrentChannel is EMHartChannel && !(channel is EMHartChannel))
                    {
                        if (HartService.Entity.HART != null)
                        {
                            HartService.Entity.HART.ClearAllConnectedDevices();
                            HartService.Entity.StopToReadHart();
                            HartService.Entity.DeviceConnectedPublished(null, false);
                            HartService.Entity.ClearHartProcessItemEvents();
                            HartService.Entity.AsyncWorker.Stop();
                            if (HartService.Entity.HART.HARTFunctionOpened)
                            {
                                HartService.Entity.HART.EnableHARTFunction(false);
                            }
                        }
                    }
                    else if (CurrentChannel is EMSwitchChannel && !(channel is EMSwitchChannel))
                    {
                        (CurrentChannel as EMSwitchChannel).Clear();
                    }
                    CurrentChannel = channel;
                    // The statistic may already have been reset in the CurrentChannel setter if it
                    // was running; this also resets it whenever its config is enabled.
                    if (CurrentChannel.DataStatisticFunc.DataStatisticConfig.Enable)
                    { CurrentChannel.DataStatisticFunc.Reset(); }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips the command and returns true when the cached state already matches; the cache, and
        /// so the change event, is updated only after the module acknowledges.
        /// </summary>
        public bool SetLoopPower(bool loopPowerEnabled)
        {
            if (loopPowerEnabled != LoopPowerEnabled)
            {
                if (Commands.Set24VState(loopPowerEnabled))
                {
                    LoopPowerEnabled = loopPowerEnabled;
                    return true;
                }
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// The cached value is assigned first because the parameter is out; on a successful query
        /// the device's answer replaces the cache and may raise OnLoopPowerEnabledChanged.
        /// </summary>
        public bool GetLoopPower(out bool loopPowerEnabled)
        {
            loopPowerEnabled = LoopPowerEnabled;

            if (Commands.Get24VState(out loopPowerEnabled))
            {
                LoopPowerEnabled = loopPowerEnabled;
                return true;
            }
            else
                return false;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Any exception from stopping the polling thread or closing the port is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.Stop();
                CommClient.Close();
            }
            catch
            {
            }
            finally
            {
            }
        }

        #endregion

        /// <summary>
        /// Installs a static hook so channels can query live loop-power state, then reads the state
        /// into the backing field directly, which bypasses the setter and raises no event.
        /// </summary>
        private ElectricityM()
        {
            ElectricMChannel.OnGetLoopPowerEnabled = delegate()
            {
                bool state = false;
                GetLoopPower(out state);
                return state;
            };
            GetLoopPower(out _LoopPowerEnabled);
        }

        /// <summary>
        /// Maps the module's item codes 0 to 5 to function types; any other code gives
        /// FunctionType.NULL, which has no ChannelDic entry, so OnRunning drops that reading.
        /// HARTCurrent is never returned here; OnRunning promotes Current when the HART channel is
        /// loaded.
        /// </summary>
        public static SOLVIZA.Module.Base.FunctionType GetFunctionType(int itemCode)
        {
            FunctionType type = FunctionType.NULL;
            switch (itemCode)
            {
                case 0:
                    type = FunctionType.Voltage;
                    break;
                case 1:
                    type = FunctionType.MilliVoltage;
                    break;
                case 2:
                    type = FunctionType.Current;
                    break;
                case 3:
                    type = FunctionType.Frequency;
                    break;
                case 4:
                    type = FunctionType.Digital;
                    break;
                case 5:
                    type = FunctionType.Pulse;
                    break;
            }
            return type;
        }


        /// <summary>
        /// Flag is raised first so that the PowerOff status set below does not restart the
        /// initializer loop; it stays set until OnElectricityWakeupProc clears it.
        /// </summary>
        public static void PowerSleep()
        {
            Entity.Flag = true;
            Entity.Suspend();
            PowerOff();
            Entity.ModuleStatus = ModuleStatus.PowerOff;

            IsElectricityInitializedFinish = false;
            IsElectricityInitializedOk = false;
        }

        /// <summary>
        /// Only parks the polling thread; the module stays powered and the link keeps its rate.
        /// </summary>
        public static void Sleep()
        {
            Entity.Suspend();
        }

        /// <summary>
        /// Runs the power-up and retry sequence on a pool thread so the caller is not blocked for
        /// the several seconds it can take.
        /// </summary>
        public static void WakeUp()
        {
            ThreadPool.QueueUserWorkItem(m =>
            {
                OnElectricityWakeupProc();
            });
        }

        private static void OnElectricityWakeupProc()
        {
            if (!PowerOn())
            {
                TriggerOnElectricityInitializedEvent(false);
            }

            // Initialize first talks at this rate and then switches to RunningBaudRate, so the
            // host port is put back before talking to the freshly powered module.
            CommClient.Client.BaudRate = DefaultBaudRate;
            Thread.Sleep(1000);

            bool initialized = false;
            int j = 0;
            int k = 0;
            // Retries Initialize plus StartBurst with one power cycle in between. Trace: failures
            // 1 to 3 only sleep; on failure 4 j was 3, so k goes from 0 to 1 and the module is
            // power-cycled with j reset; failures 5 to 7 sleep; on failure 8 k is already 1 and
            // the loop gives up, so there are at most eight attempts.
            while (true)
            {
                if (Entity.Initialize() && Entity.StartBurst())
                {
                    initialized = true;
                    break;
                }
                else
                {
                    if (j++ > 2)
                    {
                        if (k++ < 1)
                        {
                            j = 0;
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
            }
            if (initialized)
            {
                // Reloads the channel that was current before sleep, so the module is configured
                // again for it after the power loss.
                Entity.LoadChannel(Entity.CurrentChannel.FunctionType);
                Entity.ModuleStatus = ModuleStatus.Online;
                TriggerOnElectricityInitializedEvent(true);
                Entity.Resume();
            }
            else
            {
                // Flag is still set here, so the PowerOff setter does not hand control back to the
                // initializer loop.
                Entity.ModuleStatus = ModuleStatus.PowerOff;
                TriggerOnElectricityInitializedEvent(false);
            }
            Entity.Flag = false;
        }

        /// <summary>
        /// Drops the module's enable GPIO; the return value is always true as written.
        /// </summary>
        public static bool PowerOff()
        {
            SOLVIZA.Core.Platform.Gpios.SetEMEnable(false);
            return true;
        }

        public static bool PowerOn()
        {
            SOLVIZA.Core.Platform.Gpios.SetEMEnable(true);
            return true;
        }

        public static event OnElectricityMInitializedHandle OnElectricityMInitialized
        {
            // Synchronized on static accessors locks on the type, so concurrent subscriptions do
            // not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onElectricityMInitialized += value;

            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onElectricityMInitialized -= value;
            }
        }

        /// <summary>
        /// Starts the initializer thread, then sets the event with a 500 ms interval so its first
        /// wait returns at once.
        /// </summary>
        public static void Initializer()
        {
            Thread thread = new Thread(InitializeProc) { IsBackground = true };
            thread.Start();
            ResumeInitialRunning();
        }

        static AutoResetEvent _initialRunningEvent = new AutoResetEvent(false);
        /// <summary>
        /// Wait timeout for the initializer loop; -1 means wait with no timeout, which parks the
        /// loop until the event is set.
        /// </summary>
        static int _initialInterval = -1;
        static bool _exitInitialRunning = false;

        /// <summary>
        /// Called when the module goes Online or Configurating, so the loop blocks until something
        /// sets the event again.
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

        /// <summary>
        /// Each pass power-cycles the module and runs the same bounded retry as the wake-up path.
        /// On success it refreshes item codes, applies saved loop power, loads the profile's
        /// channel and starts polling; IsElectricityInitializedOk is false at that load, so
        /// OnChannelChanged is not raised then. Going Online parks this loop through
        /// SuspendInitialRunning.
        /// </summary>
        static void InitializeProc()
        {

            ModuleStatus statusLog = ModuleStatus.NULL;

            int powerOffCounter = 0;

            while (!_exitInitialRunning)
            {
                _initialRunningEvent.WaitOne(_initialInterval, false);

                // Status before this pass, compared at the end to see whether the pass changed
                // anything.
                statusLog = Entity.moduleStatus;
                IsElectricityInitializedOk = false;
                PowerOff();
                Thread.Sleep(100);

                if (!PowerOn())
                    Entity.ModuleStatus = ModuleStatus.PowerOff;
                CommClient.Client.BaudRate = DefaultBaudRate;

                Thread.Sleep(1000);

                bool initialized = false;
                int i = 0;
                int j = 0;
                while (true)
                {
                    if (Entity.Initialize()&& Entity.StartBurst())
                    {
                        initialized = true;
                        break;
                    }
                    else
                    {
                        if (i++ > 2)
                        {
                            if (j++ < 1)
                            {
                                i = 0;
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
                }
                if (initialized)
                {
                    Entity.IntitialChannels(); //首次进行channel初始化                    

                    Entity.SetLoopPower(SystemSettings.LoopPowerEnable);

                    Entity.LoadChannel(EMChannelProfile.ChannelType);
                    Entity.ModuleStatus = ModuleStatus.Online;
                    TriggerOnElectricityInitializedEvent(true);
                    Entity.Start();
                }
                else
                {
                    // On failure the PowerOff status re-arms this loop through
                    // ResumeInitialRunning, unless Flag is set or the status was already PowerOff,
                    // in which case no setter side effect runs.
                    TriggerOnElectricityInitializedEvent(false);
                    Entity.ModuleStatus = ModuleStatus.PowerOff;
                }

                // When a pass ends offline with an unchanged status and no sleep/wake in progress,
                // the event is set so the next pass starts at once; this happens for three passes,
                // and on the fourth the counter resets and the next wait falls back to
                // _initialInterval.
                if (Entity.ModuleStatus != ModuleStatus.Online && statusLog == Entity.ModuleStatus && Entity.Flag==false)
                {
                    if (powerOffCounter++ < 3)
                    {
                        _initialRunningEvent.Set();
                        Thread.Sleep(500);
                    }
                    else
                        powerOffCounter = 0;
                }
            }
        }

        /// <summary>
        /// Flags are set before handlers run, so handlers and TriggerOnChannelChanged see the final
        /// state; power-on diagnosis runs on success and on failure, and an error sound is played
        /// only on failure.
        /// </summary>
        static void TriggerOnElectricityInitializedEvent(bool isOk)
        {
            IsElectricityInitializedOk = isOk;
            IsElectricityInitializedFinish = true;
            if (onElectricityMInitialized != null)
                onElectricityMInitialized(isOk);
            if (!isOk)
                Core.Sound.Error();
            EMModulePowerOnDiagnosis.PowerOnDiagnosis();
        }


        #region Task Routine + Subscribing

        int prePollingInterval = 200;
        int pollingInterval = 200;
        /// <summary>
        /// Keeps the last positive interval in prePollingInterval, so a -1 suspend can be undone.
        /// Example: at 200, setting -1 stores 200 and a later resume restores 200; a second -1
        /// leaves the stored 200 untouched.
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

        /// <summary>
        /// Polling thread passes RunMode == 0 to ReadLastBurstData.
        /// </summary>
        public int RunMode { get; set; }

        private AutoResetEvent suspendRunningEvent = new AutoResetEvent(false);
        private Thread tRunning = null;
        private bool bExitRunningThread = false;

        /// <summary>
        /// Diagnosis items are re-initialised on every call, but a polling thread is created only
        /// when none exists; Stop clears tRunning so a later Start makes a new one.
        /// </summary>
        public void Start()
        {
            EMModuleDiagnosisMapping.InitDiagItems();

            if (tRunning == null)
            {
                bExitRunningThread = false;
                tRunning = new Thread(OnRunning);
                tRunning.Priority = ThreadPriority.AboveNormal;
                tRunning.IsBackground = true;
                SOLVIZA.Core.Helper.SetThreadAffinity(tRunning);
                tRunning.Start();
            }
        }

        /// <summary>
        /// Unlike Suspend, this resets the event, so a thread already waiting stays blocked until
        /// ResumeLiveDataRunning.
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
        /// Raises the exit flag, aborts the polling thread and waits up to 100 ms for it;
        /// exceptions are ignored and the thread reference is always cleared.
        /// </summary>
        public void Stop()
        {
            try
            {
                bExitRunningThread = true;

                if (tRunning != null)
                {
                    tRunning.Abort();
                    tRunning.Join(100);//怕线程里面在执行指令,先延迟一会                   
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                tRunning = null;
            }
        }

        /// <summary>
        /// Wakes the polling thread and sets an infinite interval, so after at most one more pass
        /// its next wait blocks until Resume sets the event.
        /// </summary>
        public void Suspend()
        {
            this.suspendRunningEvent.Set();
            PollingInterval = -1;
        }

        public void Resume()
        { 
            PollingInterval = prePollingInterval;
            this.suspendRunningEvent.Set();
        }

        /// <summary>
        /// Each good read resets the drop counter, toggles runFlag between 0 and 1, and hands raw
        /// value, measured value and duty cycle to the channel matching the reading's item code. A
        /// Current reading goes to the HART channel while that channel is loaded.
        /// </summary>
        private void OnRunning()
        {
            int runFlag = 0;
            LiveData ld;
            FunctionType type = FunctionType.NULL;
            int dropCounter = 0;

            while (!bExitRunningThread)
            {               
                if (GetLiveData(runFlag, out ld))
                {
                    dropCounter = 0;
                    this.LiveData = ld;
                    runFlag = runFlag == 0 ? 1 : 0;
                    type = GetFunctionType(this.LiveData.MeasureItem);

                    if (type == FunctionType.Current && CurrentChannel != null && CurrentChannel.FunctionType == FunctionType.HARTCurrent)
                        type = FunctionType.HARTCurrent;

                    ElectricMChannel channel;
                    if (ChannelDic.TryGetValue(type, out channel))
                        channel.SetProcessValues(new double[] { 
                            this.LiveData.MeasureRawValue,
                            this.LiveData.MeasureValue,
                            this.LiveData.FrequencyDutyCycle
                        });
                }
                else
                    dropCounter++;

                // Thirty failed reads in a row, at least 30 polling intervals or about 6 s at 200
                // ms, mark the module PowerOff, which parks this thread and restarts the
                // initializer unless Flag is set; the current channel is fed NaN values.
                if (dropCounter >= 30)
                {
                    dropCounter = 0;
                    this.ModuleStatus = ModuleStatus.PowerOff;
                    try
                    {
                        if (CurrentChannel != null)
                        {

                            CurrentChannel.SetProcessValues(new double[] { double.NaN, double.NaN });
                        }
                    }
                    catch (Exception ex) { }
                }


                this.suspendRunningEvent.WaitOne(pollingInterval, false);
            }
        }

        /// <summary>
        /// In burst mode it reads the last frame the dispatcher received; otherwise it polls with
        /// runFlag == 0 as the first argument. A bad telegram status or any exception falls through
        /// to an empty LiveData and false, and exceptions are logged at debug level.
        /// </summary>
        private bool GetLiveData(int runFlag, out LiveData liveData)
        {
            try
            {
                if (IsBurst)
                {
                    iCppiV2Telegram telegram = (Commands.Dispatcher as AsyncICppiV2Dispatcher).ReadLastBurstData(RunMode==0);
                    if (iCppiV2Telegram.IsStatusOk(telegram))
                        return LiveData.Parse(telegram.Block, out liveData);
                }
                else
                    return Commands.GetLiveData(runFlag == 0, true, out liveData);
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(typeof(ElectricityM), ex.Message + ex.StackTrace);
            }
            liveData = new LiveData();
            return false;
        }

        #endregion

        #region Publishing Events

        public event OnChannelResolutionChangedEventHandler OnChannelResolutionChanged;
        public event OnChannelOverrangeChangedEventHandler OnChannelOverrangeChanged;
        public event OnChannelOverrangeAlarmChangedEventHandler OnChannelOverrangeAlarmChanged;
        public event OnChannelProcessValueChangedEventHandler OnChannelProcessValueChanged;
        public event OnChannelFeatureTypeChangedEventHandler OnChannelFeatureTypeChanged;
        public event OnChannelChangedEventHandler OnChannelChanged;
        public event OnLoopPowerEnabledChangedEventHandler OnLoopPowerEnabledChanged;

        /// <summary>
        /// Suppressed until initialization has finished successfully, so channel loads during
        /// start-up or wake-up before that point raise nothing.
        /// </summary>
        public void TriggerOnChannelChanged()
        {
            if (OnChannelChanged != null && IsElectricityInitializedOk && IsElectricityInitializedFinish)
            {
                OnChannelChanged(this);
            }
        }

        private void TriggerOnChannelResolutionChanged(int digits, int decimals)
        {
            if (OnChannelResolutionChanged != null)
            {
                OnChannelResolutionChanged(this, digits, decimals);
            }
        }

        private void TriggerOnChannelOverrangeChanged(bool isOverrange)
        {
            if (OnChannelOverrangeChanged != null)
            {
                OnChannelOverrangeChanged(this, isOverrange);
            }
        }

        private void TriggerOnChannelOverrangeAlarmChanged(bool isOverrangeAlarm)
        {
            if (OnChannelOverrangeAlarmChanged != null)
            {
                OnChannelOverrangeAlarmChanged(this, isOverrangeAlarm);
            }
        }

        private void TriggerOnChannelFeatureTypeChanged(FeatureType type, bool isRunning)
        {
            if (OnChannelFeatureTypeChanged != null)
            {
                OnChannelFeatureTypeChanged(type, isRunning);
            }
        }

        private void TriggerOnChannelProcessValueChanged()
        {
            if (OnChannelProcessValueChanged != null)
            {
                OnChannelProcessValueChanged(this);
            }
        }

        /// <summary>
        /// Handlers are always detached first, so registering the same channel twice never doubles
        /// the subscriptions. On register, the channel's current resolution, overrange, alarm and
        /// feature states are replayed so subscribers match the new channel at once.
        /// </summary>
        private void RegisterChannelEvents(ElectricMChannel channel, bool register)
        {
            if (channel != null)
            {
                channel.OnChannelFeatureStateChanged -= channel_OnChannelFeatureStateChanged;
                channel.OnResolutionChanged -= channel_OnResolutionChanged;
                channel.OnOverrangeChanged -= channel_OnOverrangeChanged;
                channel.OnOverrangeAlarmChanged -= channel_OnOverrangeAlarmChanged;
                channel.OnProcessValueChanged -= channel_OnProcessValueChanged;

                if (register)
                {
                    channel.OnChannelFeatureStateChanged += channel_OnChannelFeatureStateChanged;
                    channel.OnResolutionChanged += channel_OnResolutionChanged;
                    channel.OnOverrangeChanged += channel_OnOverrangeChanged;
                    channel.OnOverrangeAlarmChanged += channel_OnOverrangeAlarmChanged;
                    channel.OnProcessValueChanged += channel_OnProcessValueChanged;

                    channel_OnResolutionChanged(channel, channel.Digits, channel.Decimals);
                    channel_OnOverrangeChanged(channel, channel.IsOverRange);
                    channel_OnOverrangeAlarmChanged(channel, channel.IsOverRangeAlarm);
                    InitiallizeChannelFeatureState(channel);
                }
            }
        }

        void channel_OnProcessValueChanged(IChannel sender)
        {
            TriggerOnChannelProcessValueChanged();
        }

        void channel_OnOverrangeAlarmChanged(IChannel sender, bool isOverrangeAlarm)
        {
            TriggerOnChannelOverrangeAlarmChanged(isOverrangeAlarm);
        }

        void channel_OnOverrangeChanged(IChannel sender, bool isOverrange)
        {
            TriggerOnChannelOverrangeChanged(isOverrange);
        }

        void channel_OnResolutionChanged(IChannel sender, int digits, int decimials)
        {
            TriggerOnChannelResolutionChanged(digits, decimials);
        }

        void channel_OnChannelFeatureStateChanged(IChannel sender, FeatureType item, bool isRunning)
        {
            TriggerOnChannelFeatureTypeChanged(item, isRunning);
        }

        /// <summary>
        /// Reports all four features for the channel; an unsupported feature is reported as not
        /// running, and Scale counts as running when a transfer function is set.
        /// </summary>
        private void InitiallizeChannelFeatureState(ElectricMChannel channel)
        {
            if (channel != null)
            {
                if (OnChannelFeatureTypeChanged != null)
                {
                    if (channel.FilterSupport) OnChannelFeatureTypeChanged(FeatureType.Filter, channel.Filter.IsRunning);
                    else OnChannelFeatureTypeChanged(FeatureType.Filter, false);

                    if (channel.ScaleSupport) OnChannelFeatureTypeChanged(FeatureType.Scale, channel.TxferFunc != null);
                    else OnChannelFeatureTypeChanged(FeatureType.Scale, false);

                    if (channel.StatisticSupport) OnChannelFeatureTypeChanged(FeatureType.Statistic, channel.DataStatisticFunc.IsRunning);
                    else OnChannelFeatureTypeChanged(FeatureType.Statistic, false);

                    if (channel.TareSupport) OnChannelFeatureTypeChanged(FeatureType.Tare, channel.TareFunc.IsRunning);
                    else OnChannelFeatureTypeChanged(FeatureType.Tare, false);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds calibration data for Current, Voltage, MilliVoltage and Frequency from the shared
        /// channel instance and its item code; Digital, Pulse, HARTCurrent and any other type
        /// return null.
        /// </summary>
        public static CalibrationItemInfo GetCalItemInfo(FunctionType type)
        {
            switch (type)
            {
                case FunctionType.Current:
                    return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(-30~30)mA", ElectricUnit.mA, 5, new double[3] { -22, 0, 22 }, new double[] { -31, -3, 20 }, new double[] { -20, 3, 31 });
                case FunctionType.Voltage:
                    return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(-30~30)V", ElectricUnit.V, 5, new double[3] { -30, 0, 30 }, new double[] { -31, -3, 20 }, new double[] { -20, 3, 31 });
                case FunctionType.MilliVoltage:
                    return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(-300~300)mV", ElectricUnit.mV, 50, new double[3] { -300, 0, 300 }, new double[] { -310, -30, 200 }, new double[] { -200, 30, 310 });
                case FunctionType.Frequency:
                    return new CalibrationItemInfo(ChannelDic[type], ChannelDic[type].ItemCode, "(0.01~50000)Hz", ElectricUnit.Hz, 100, new double[1] { 50000 }, new double[] { 49000 }, new double[] { 51000 });
                default:
                    return null;
            }
        }

        #region IModule Members

        public event OnModuleStatusChangedEventHandler OnModuleStatusChanged;

        public ModuleType ModuleType
        {
            get
            {
                return SOLVIZA.Module.Base.ModuleType.EM;
            }
        }

        /// <summary>
        /// Commands is a static readonly field set at type load, so this normally returns its
        /// dispatcher.
        /// </summary>
        public XmasCE.Comm.Dispatcher.IDispatcher Dispatcher
        {
            get
            {
                if (Commands != null)
                    return Commands.Dispatcher;
                return null;
            }
        }

        /// <summary>
        /// Stays empty as shown; Initialize fills sn, swVersion and hwVersion instead.
        /// </summary>
        private string name = string.Empty;
        public string Name
        {
            get
            {
                return name;
            }
        }

        public Image Image
        {
            get
            {
                return null;
            }
        }

        private string sn = string.Empty;
        public string SN
        {
            get
            {
                return sn;
            }
        }

        private iVersion swVersion = iVersion.Default;
        public virtual iVersion SWVersion
        {
            get
            {
                return swVersion;
            }
        }

        private iVersion hwVersion = iVersion.Default;
        public virtual iVersion HWVersion
        {
            get
            {
                return hwVersion;
            }
        }
        /// <summary>
        /// Set by PowerSleep and cleared at the end of the wake-up procedure; while set, a PowerOff
        /// status does not re-arm the initializer loop and the loop's quick-retry block is skipped.
        /// </summary>
        public bool Flag { get; set; }

        private object moduleStatusLocker = new object();

        private ModuleStatus moduleStatus = ModuleStatus.NULL;
        public ModuleStatus ModuleStatus
        {
            get
            {
                return moduleStatus;
            }
            // Acts only on a real change, under the lock. Online parks the initializer, resumes
            // polling and notifies; PowerOff suspends polling, re-arms the initializer unless Flag
            // is set, and notifies; Configurating behaves like Online without notifying.
            // Initializing and NULL are stored with no side effect.
            protected set
            {
                if (moduleStatus != value)
                {
                    lock (moduleStatusLocker)
                    {
                       
                        moduleStatus = value;

                        if (ModuleStatus == ModuleStatus.Online)
                        {
                            SuspendInitialRunning();
                            ResumeLiveDataRunning();
                            if (OnModuleStatusChanged != null)
                                OnModuleStatusChanged(this, value);
                        }
                        else if (ModuleStatus == ModuleStatus.PowerOff)
                        {
                            SuspendLiveDataRunning();
                            if (!this.Flag)
                            {
                                ResumeInitialRunning();
                            }
                            if (OnModuleStatusChanged != null)
                                OnModuleStatusChanged(this, value);
                        }
                        else if (ModuleStatus == ModuleStatus.Configurating)
                        {
                            SuspendInitialRunning();
                            ResumeLiveDataRunning();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new single-element array whose element is null on every call; ChannelDic is
        /// not exposed here.
        /// </summary>
        public IChannel[] Channels
        {
            get { return new IChannel[1]; }
        }

        public bool IsOnline
        {
            get
            {
                return ModuleStatus == ModuleStatus.Online;
            }
        }

        /// <summary>
        /// Order matters: connect, stop any burst upload, move both ends to RunningBaudRate, then
        /// read firmware and hardware versions and the serial number at the new rate. Any failed
        /// step returns false with the status unchanged; success sets Initializing, which triggers
        /// no setter side effect.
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

            if (!Commands.GetFirmwareVersion(ref swVersion) || !Commands.GetHardwareVersion(ref hwVersion))
                return false;

            if (!Commands.GetSerialNumber(ref sn))
                return false;

            this.ModuleStatus = ModuleStatus.Initializing;

            return true;
        }

        #region SW25694

        /// <summary>
        /// Asks the module to switch first, then switches the host port, waits 100 ms and confirms
        /// with a firmware version read at the new rate. If the command or the check fails, the
        /// host port goes back to its previous rate and false is returned.
        /// </summary>
        public bool ChangeBaudRate(uint baudrate)
        {
            iVersion v = iVersion.Default;
            int bakRate = CommClient.Client.BaudRate;

            if (Commands.SetBaudrate(baudrate, CommClient.Client.StopBits))
            {
                CommClient.Client.BaudRate = (int)baudrate;
                Thread.Sleep(100);

                if (Commands.GetFirmwareVersion(ref v))
                    return true;
            }

            CommClient.Client.BaudRate = bakRate;
            return false;
        }

        #endregion

        #endregion

    }
}
