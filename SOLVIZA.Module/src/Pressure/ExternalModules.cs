/*
 * Detects and polls devices on two external serial ports, COM5 for side A and COM6 for side B, and
 * drives a differential pressure channel from the two pressure readings. A lazily created
 * singleton owns the port clients and three background threads. Each side's thread runs a status
 * state machine: it probes its port with an ASCII version handshake over several baud rates, then
 * with a 115200-baud fieldbus handshake or a Selmetra or Ametek probe, and keeps the channel it
 * finds in a local variable. Many clients share one physical port, so each probe first closes the
 * others on that port and waits 50 ms. Suspend, Resume and SetPressureEnable change the threads'
 * wait intervals and signal their events; SetPressureEnable can also give a port to SCPI serial
 * traffic instead of pressure polling.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using System.ComponentModel;
using XmasCE.Comm.Core;
using XmasCE.IO.Log;
using XmasCE.Protocols.Ascii;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using Settings = SOLVIZA.Core.Settings;
using SOLVIZA.Core.Settings;
using SOLVIZA.Communication.Comm.Clients;

using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Module.CurrentOutput;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Module.ExternalModules.SerialClient;
using SOLVIZA.Module.Functions;


namespace SOLVIZA.Module.Pressure
{
    /// <summary>
    /// Responsible for external pressure modules management
    /// </summary>
    public class ExternalModules : IDisposable
    {
        
        #region Variables declare
        /// <summary>
        /// Baud rates DoHandShake tries, in this order; the first rate that brings a normal reply
        /// wins. A module that answers only at 38400 is found after two full failed attempts, at
        /// 4800 and then at 9600.
        /// </summary>
        public static readonly int[] BaudRates = new int[] { 4800, 9600, 38400 };

        /// <summary>
        /// Lock object for the second, locked check inside Entity.
        /// </summary>
        private static object syncObject = new Object();
        /// <summary>
        /// Marked volatile so that the unlocked first check in Entity reads the reference published
        /// by whichever thread created the instance.
        /// </summary>
        private static volatile ExternalModules entity = null;

        /// <summary>
        /// Raw serial clients for SCPI traffic while a port is in serial-client mode: index 0 is
        /// COM5 (side A) and index 1 is COM6 (side B). SetNotPressureComProp overwrites both with
        /// the same settings, and the GetScpiCom getters report index 0.
        /// </summary>
        public static iSerialClient[] NotPressureComClients = new iSerialClient[]
        {
            new iSerialClient( "COM5", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
            new iSerialClient( "COM6", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
        };

        /// <summary>
        /// Given to the current clamp modules (indices 0 and 1) and the current output modules
        /// (indices 2 and 3) in InitChannel. Indices 0 and 2 both use COM5 and indices 1 and 3 both
        /// use COM6, so the polling loops close both clients of a side before probing.
        /// </summary>
        public static iSerialCommClient[] CurrentComClients = new iSerialCommClient[]
        {
             new iSerialCommClient("COM5", 4800, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
             new iSerialCommClient("COM6", 4800, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
             new iSerialCommClient("COM5", 4800, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
             new iSerialCommClient("COM6", 4800, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
        };
        /// <summary>
        /// Indices 0/1 (4800, two stop bits) drive the handshake dispatchers. Indices 2/3 (9600,
        /// one stop bit) go to the pressure modules for the Selmetra and Ametek probes. The polling
        /// loops close the other clients on a COM port before opening one of these.
        /// </summary>
        private static iSerialCommClient[] commClients = new iSerialCommClient[]
        {
            new iSerialCommClient("COM5", 4800, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
            new iSerialCommClient("COM6", 4800, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.Two),
            new iSerialCommClient("COM5", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One),
            new iSerialCommClient("COM6", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One),
        };

        /// <summary>
        /// Clients used only for the fieldbus handshake and fieldbus traffic; index 0 is side A on
        /// COM5 and index 1 is side B on COM6.
        /// </summary>
        private static iSerialCommClient[] comm115200Clients = new iSerialCommClient[] 
        {
             new iSerialCommClient("COM5", 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One),
             new iSerialCommClient("COM6", 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One),
        };
        /// <summary>
        /// Dispatchers bound to the 115200 clients. They go to ExtBusA and ExtBusB, and they reach
        /// FieldbusService once a fieldbus device has been found.
        /// </summary>
        private static FieldbusDispatcher[] dispatchers115200 = new FieldbusDispatcher[]
        {
             new FieldbusDispatcher(comm115200Clients[0]),
             new FieldbusDispatcher(comm115200Clients[1])
        };
        /// <summary>
        /// ASCII dispatchers on the 4800-baud clients. DoHandShake uses them to query versions, and
        /// the constructor passes them to the pressure modules.
        /// </summary>
        private static AsyncAsciiDispatcher[] dispatchers = new AsyncAsciiDispatcher[]
        {
            new AsyncAsciiDispatcher(commClients[0]),
            new AsyncAsciiDispatcher(commClients[1])
        };
        /// <summary>
        /// While true, the IntervalA setter ignores every write. Suspend(com) sets it for three
        /// seconds so that the polling loop, for example its connect step that sets IntervalA,
        /// cannot replace the -1 that suspends side A.
        /// </summary>
        private bool lockIntervalA;
        private bool lockIntervalB;
        /// <summary>
        /// Shared by both polling loops. Once either side has a fieldbus Online, the other side
        /// skips the fieldbus probe. Both sides drive the single FieldbusService, and the flag is
        /// cleared when that fieldbus channel drops.
        /// </summary>
        private bool fieldbusIsOnline = false;
        /// <summary>
        /// Set by the side A loop on connect and on each Online step, and cleared when the channel
        /// goes offline.
        /// </summary>
        private bool _extA_Online = false;
        public bool _extB_Online = false;

        /// <summary>
        /// Function type of the device now on side A. The handshake paths set it, and it returns to
        /// Unknown when the channel drops.
        /// </summary>
        private FunctionType _ExtA_Online_Type = FunctionType.Unknown;
        private FunctionType _ExtB_Online_Type = FunctionType.Unknown;
        
        private Thread _moduleAThread = null;
        /// <summary>
        /// Last positive interval, saved by the IntervalA setter so that Resume and Suspend(com)
        /// can restore it after a -1 suspension.
        /// </summary>
        private int _preIntervalA = 100;
        /// <summary>
        /// Timeout in milliseconds for side A's wait between iterations. A value of -1 means an
        /// infinite wait, so the thread blocks until its event is set.
        /// </summary>
        private int _intervalA = 100;
        private int _retryCountA = 15;
        /// <summary>
        /// Checked at the top of each side A loop iteration; Stop sets it.
        /// </summary>
        private volatile bool _moduleAThreadExit = false;
        /// <summary>
        /// Setting this event wakes side A from its interval wait at once, so a changed interval or
        /// mode takes effect without waiting out the old timeout.
        /// </summary>
        private AutoResetEvent _moduleASuspendRunningEvent = new AutoResetEvent(false);
        
        private Thread _moduleBThread = null;
        /// <summary>
        /// Same role as _preIntervalA, but for side B and IntervalB.
        /// </summary>
        private int _preIntervalB = 100;
        private int _intervalB = 100;
        private int _retryCountB = 15;
        private volatile bool _moduleBThreadExit = false;
        private AutoResetEvent _moduleBSuspendRunningEvent = new AutoResetEvent(false);
        
        /// <summary>
        /// Thread, interval pair and wake event for the differential pressure loop; they work like
        /// the side A and side B fields, without an interval lock.
        /// </summary>
        private Thread _moduleDiffThread = null;
        private int _preIntervalDiff = 100;
        private int _intervalDiff = 100;
        private int _retryCountDiff = 15;
        private bool _moduleDiffThreadExit = false;
        private AutoResetEvent _moduleDiffSuspendRunningEvent = new AutoResetEvent(false);

        /// <summary>
        /// Clamp, output, fieldbus and serial-client channels, all built in InitChannel.
        /// DoHandShake returns one of them when the version category matches.
        /// </summary>
        private CurrentClampModule _extCCA;
        private CurrentClampModule _extCCB;
        private CurrentOutputModule _extCOA;
        private CurrentOutputModule _extCOB;
        private FieldbusModule _extBusA;
        private FieldbusModule _extBusB;
        private SerialClientChannel _extSerial;

        /// <summary>
        /// Keeps Dispose(bool) from running its cleanup twice.
        /// </summary>
        private bool disposed = false;
        #endregion

        #region Properties
        /// <summary>
        /// The setter is public, and the polling loop also writes the value on every iteration, so
        /// a value set from outside lasts only until the next loop step.
        /// </summary>
        public bool ExtA_Online
        {
            get
            {
                return _extA_Online;
            }
            set
            {
                _extA_Online = value;
            }
        }

        public bool ExtB_Online
        {
            get
            {
                return _extB_Online;
            }
            set
            {
                _extB_Online = value;
            }
        }

        /// <summary>
        /// Read-only view of the device type now on side A, for callers that need to know which
        /// kind of module is connected.
        /// </summary>
        public FunctionType ExtA_Online_Type
        {
            get
            {
                return _ExtA_Online_Type;
            }
        }

        public FunctionType ExtB_Online_Type
        {
            get
            {
                return _ExtB_Online_Type;
            }
        }

        /// <summary>
        /// Get a instance of Current Clamp Channel
        /// </summary>
        public CurrentClampModule ExtCCA
        {
            // The private setter means only InitChannel can replace the channel.
            get { return _extCCA; }
            private set { _extCCA = value; }
        }

        public CurrentClampModule ExtCCB
        {
            get { return _extCCB; }
            private set { _extCCB = value; }
        }

        /// <summary>
        /// Get a instance of Current Output Channel
        /// </summary>
        public CurrentOutputModule ExtCOA
        {
            get { return _extCOA; }
            private set { _extCOA = value; }
        }

        public CurrentOutputModule ExtCOB
        {
            get { return _extCOB; }
            private set { _extCOB = value; }
        }

        public FieldbusModule ExtBusA
        {
            get { return _extBusA; }
            private set { _extBusA = value; }
        }

        public FieldbusModule ExtBusB
        {
            get { return _extBusB; }
            private set { _extBusB = value; }
        }

        public SerialClientChannel ExtSerial
        {
            get { return _extSerial; }
            private set { _extSerial = value; }
        }
        #endregion


        /// <summary>
        /// Builds the clamp, output, fieldbus and serial-client channels; the constructor calls it.
        /// On an exception only the stack trace is logged, and every channel after the failing one
        /// stays null. If the CurrentOutputModule constructor throws, ExtCOA, ExtCOB, both buses
        /// and ExtSerial are all left null.
        /// </summary>
        public void InitChannel()
        {
            try
            {
                // Clamp A takes CurrentComClients[0] and output A takes index 2, so both side A
                // channels have their own client on COM5, separate from the handshake client.
                ExtCCA = new CurrentClampModule(new Guid("00000000-0064-0001-0000-000000000048"), "ECCA",
                           FunctionType.ExternalCurrentClampA, ImagesManager.Channel.CurrentClamp_A,
                           ImagesManager.Channel.CurrentClamp_Active_A, CurrentComClients[0]);
                ExtCCB = new CurrentClampModule(new Guid("00000000-0064-0001-0000-000000000049"), "ECCB",
                            FunctionType.ExternalCurrentClampB, ImagesManager.Channel.CurrentClamp_B,
                            ImagesManager.Channel.CurrentClamp_Active_B, CurrentComClients[1]);
                ExtCOA = new CurrentOutputModule(new Guid("00000000-0064-0001-0000-000000000046"), "ECOA",
                            FunctionType.ExternalCurrentOutputA, ImagesManager.Channel.Current_Output_A,
                            ImagesManager.Channel.Current_Output_A_Active, CurrentComClients[2]);
                ExtCOB = new CurrentOutputModule(new Guid("00000000-0064-0001-0000-000000000047"), "ECOB",
                            FunctionType.ExternalCurrentOutputB, ImagesManager.Channel.Current_Output_B,
                            ImagesManager.Channel.Current_Output_B_Active, CurrentComClients[3]);
                // Fieldbus modules get the 115200-baud dispatchers, not the 4800-baud handshake
                // ones.
                ExtBusA = new FieldbusModule(dispatchers115200[0], ExtNumberType.ExtA);
                ExtBusB = new FieldbusModule(dispatchers115200[1], ExtNumberType.ExtB);
                // ExtSerial stands for a port running in SCPI serial-client mode; the polling
                // loops set its status.
                ExtSerial = new SerialClientChannel();
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(typeof(ExternalModules), ex.StackTrace);
            }
        }

        /// <summary>
        /// Module A multi polling procedure
        /// </summary>
        private void OnModuleAMultiPolling()
        {
            // Counts consecutive failed DoOnlineWork calls for the current channel; any success
            // resets it.
            int failerCounter = 0;

            // The channel now driven on side A. Null means nothing has been detected, and the next
            // line maps that to UnDefine.
            IExternalChannel tempChannel = null;
            while (!_moduleAThreadExit)
            {
                // Status is read once per iteration, so each pass moves at most one step; the
                // cases update the local copy, but the next pass reads it again from the channel.
                ModuleStatus status = tempChannel == null ? ModuleStatus.UnDefine : tempChannel.ModuleStatus;

                // Side A runs pressure logic unless serial-client mode is enabled and assigned to
                // A. If serial-client mode is on for B, side A keeps polling as usual.
                if (!SOLVIZA.Core.Settings.SerialClientConfig.Enable || !SOLVIZA.Core.Settings.SerialClientConfig.IsA)
                {
                    // Inside this branch, IsA can only be true when Enable is false. A serial
                    // channel left Online from an earlier side A session is therefore marked not
                    // connected.
                    if (ExtSerial.ModuleStatus == ModuleStatus.Online && SOLVIZA.Core.Settings.SerialClientConfig.IsA)
                    {
                        ExtSerial.ModuleStatus = ModuleStatus.UnDefineNotConnect;
                    }
                    //是否是压力模块
                    if (Settings.ExtSelmetraConfig.ExtPA == 2)
                    {
                        // The Ametek path skips Detected and Initialized. While not Online it
                        // closes all four side A clients, opens the 9600 one-stop-bit client, and
                        // takes ExtPA Online at once when a PV read succeeds.
                        if (status != ModuleStatus.Online)
                        {
                            // All clients on COM5 are closed first because they share the port,
                            // and only the client about to probe should hold it open.
                            commClients[0].Close();
                            commClients[2].Close();
                            CurrentComClients[0].Close();
                            CurrentComClients[2].Close();
                            Thread.Sleep(50);
                            if (!commClients[2].IsOpen)
                            {
                                commClients[2].Open();
                            }
                            // Only the success of the read matters here; the value read into pv2
                            // is not used.
                            double pv2 = double.NaN;
                            if (ExtPA.PMCommands.ReadAmetekAPMPV(out pv2))
                            {
                                tempChannel = ExtPA;
                                ExtPA.InitializeAmetekAPMModel();
                                _ExtA_Online_Type = FunctionType.ExternalPressureModuleA;
                                ExtA_Online = true;
                                ExtPA.SetModuleStatus(ModuleStatus.Online);
                            }
                        }
                        else//当已经初始化为Ametek（40）
                        {
                            // The counter resets on success and is then post-incremented in the
                            // check below, so after a success it holds 1. With MaxFailerCount 3,
                            // failures then compare 1, 2, 3 and 4, and the module drops on the
                            // fourth consecutive failure.
                            if (tempChannel.DoOnlineWork()) failerCounter = 0;

                            if (failerCounter++ > tempChannel.MaxFailerCount)
                            {
                                failerCounter = 0;

                                // Plays the same sound used on connect to signal the drop. ExtPA
                                // is then stopped and marked not connected, but tempChannel keeps
                                // ExtPA, so the next iteration retries the Ametek read.
                                Sound.Login();
                                ExtPA.Stop();
                                _ExtA_Online_Type = FunctionType.Unknown;
                                this.ExtA_Online = false;
                                ExtPA.SetModuleStatus(ModuleStatus.UnDefineNotConnect);
                            }
                        }
                    }
                    else
                    {
                        // Non-Ametek path: one step of the detection state machine per iteration.
                        // Every case except UnDefine needs tempChannel to be non-null.
                        switch (status)
                        {
                            case ModuleStatus.UnDefine:    //->ReadyToConnect
                                // Frees COM5 from every other client and opens the 4800-baud
                                // handshake client before the ASCII version query.
                                commClients[0].Close();
                                commClients[2].Close();
                                CurrentComClients[0].Close();
                                CurrentComClients[2].Close();
                                Thread.Sleep(50);
                                if (!commClients[0].IsOpen) commClients[0].Open();


                                // The ASCII handshake runs when Selmetra support is off or the port
                                // is configured with ExtPA == 1. Fieldbus is tried only when the
                                // handshake finds nothing.
                                if (!Settings.SOLVIZAHost.SelmetraEnable || Settings.ExtSelmetraConfig.ExtPA == 1)
                                {
                                    tempChannel = DoHandShake(true);
                                    if (tempChannel != null)
                                    {
                                        tempChannel.SetModuleStatus(ModuleStatus.Detected);
                                        status = ModuleStatus.Detected;
                                        // Leaves the switch, which skips the Selmetra probe below.
                                        break;
                                    }
                                    else if (Settings.SOLVIZAHost.FieldbusEnable)
                                    {
                                        // Skipped while side B has a fieldbus Online, so that both
                                        // sides never drive the single FieldbusService.
                                        if (!fieldbusIsOnline)
                                        {
                                            commClients[0].Close();
                                            commClients[2].Close();
                                            Thread.Sleep(50);
                                            // The 115200 client is opened only after the 4800 and
                                            // 9600 clients on COM5 are closed.
                                            if (!comm115200Clients[0].IsOpen)
                                            {
                                                comm115200Clients[0].Open();
                                            }
                                            if (ExtBusA.DoHandShake())
                                            {
                                                tempChannel = ExtBusA;
                                                tempChannel.SetModuleStatus(ModuleStatus.Detected);
                                                status = ExtBusA.ModuleStatus;
                                                // Points FieldbusService at COM5 and at side A's
                                                // dispatcher and client; side B sets port 6 and its
                                                // own pair.
                                                FieldbusService.SerialPortNum = 5;
                                                FieldbusService.Entity.Dispatcher = ExtBusA.Commands.Dispatcher;
                                                FieldbusService.SerialCommClient = comm115200Clients[0];
                                                _ExtA_Online_Type = FunctionType.ExternalFieldbus;
                                            }
                                            else
                                            {
                                                // Closing the client on failure frees COM5 for the
                                                // Selmetra probe below or for the next iteration.
                                                comm115200Clients[0].Close();
                                            }
                                        }
                                    }
                                }

                                // With Selmetra support on, this probe runs on the 9600 one-stop-bit
                                // client whenever the ASCII handshake did not leave the switch
                                // above.
                                if (SOLVIZA.Core.Settings.SOLVIZAHost.SelmetraEnable)
                                {
                                    // Closes the handshake clients and opens the 9600 one-stop-bit
                                    // client that ExtPA was given in the constructor.
                                    commClients[0].Close();
                                    commClients[2].Close();
                                    Thread.Sleep(50);
                                    if (!commClients[2].IsOpen) commClients[2].Open();

                                    // On success, ExtPA becomes the channel, with type
                                    // ExternalProcessControlA. On failure, tempChannel keeps
                                    // whatever the earlier probes left there, which may be null,
                                    // and null sends the next iteration back through UnDefine.
                                    if (ExtPA.SelmetraHandshake())
                                    {
                                        tempChannel = ExtPA;
                                        tempChannel.SetModuleStatus(ModuleStatus.Detected);
                                        status = ExtPA.ModuleStatus;
                                        _ExtA_Online_Type = FunctionType.ExternalProcessControlA;
                                    }
                                }
                                break;
                            case ModuleStatus.Detected:    //->ReadyToConnect
                                // A failed initialize goes to UnDefineNotConnect, so the next
                                // iteration runs the cleanup case and then detection from the
                                // start.
                                if (tempChannel.DoInitialize())
                                {
                                    tempChannel.SetModuleStatus(ModuleStatus.Initialized);
                                    status = tempChannel.ModuleStatus;
                                }
                                else
                                {
                                    tempChannel.SetModuleStatus(ModuleStatus.UnDefineNotConnect);
                                }
                                break;
                            case ModuleStatus.Initialized:  //->Connect
                                if (tempChannel.DoConnect())
                                {
                                    // Goes through the IntervalA setter, so the channel's running
                                    // interval is ignored while Suspend(com) holds lockIntervalA.
                                    IntervalA = tempChannel.RunningPollingInterval;
                                    ExtA_Online = true;
                                    tempChannel.SetModuleStatus(ModuleStatus.Online);
                                    status = tempChannel.ModuleStatus;
                                    // Marks the shared fieldbus as taken so side B stops probing
                                    // for one.
                                    if (tempChannel is FieldbusModule)
                                    {
                                        fieldbusIsOnline = true;
                                    }
                                    Sound.Login();
                                    failerCounter = 0;
                                }
                                else
                                    tempChannel.SetModuleStatus(ModuleStatus.UnDefineNotConnect);//fall back

                                break;
                            case ModuleStatus.Online:        //->Disconnect
                                // Unlike the Ametek path, this uses a pre-increment. With
                                // MaxFailerCount 3, the channel drops on the fourth consecutive
                                // failure, when the counter reaches 4.
                                if (tempChannel.DoOnlineWork()) failerCounter = 0;
                                else if (++failerCounter > tempChannel.MaxFailerCount)
                                {
                                    tempChannel.SetModuleStatus(ModuleStatus.UnDefineNotConnect);//fall back
                                    Sound.Login();
                                }
                                // Still set true on the iteration that marks the drop; the
                                // UnDefineNotConnect case clears it on the next pass.
                                ExtA_Online = true;
                                break;
                            case ModuleStatus.UnDefineNotConnect:
                                // Cleanup case: runs the channel's offline work, releases the
                                // fieldbus client and flag if they apply, and forgets the channel,
                                // so the next iteration begins detection again.
                                tempChannel.DoOfflineWork();

                                if (tempChannel is FieldbusModule)
                                {
                                    comm115200Clients[0].Close();
                                    fieldbusIsOnline = false;
                                }
                                ExtA_Online = false;
                                // The channel's own status goes back to UnDefine, so that a later
                                // detection can walk it through the states again.
                                tempChannel.SetModuleStatus(ModuleStatus.UnDefine);
                                tempChannel = null;
                                _ExtA_Online_Type = FunctionType.Unknown;
                                break;
                        }
                    }
                }
                else
                {
                    // Serial-client mode on side A: ExtSerial is marked Online once. The interval
                    // is written straight to the field, which bypasses the setter's lock and
                    // leaves _preIntervalA unchanged.
                    if (ExtSerial.ModuleStatus != ModuleStatus.Online)
                    {
                        ExtSerial.ModuleStatus = ModuleStatus.Online;
                        Sound.Login();
                        _intervalA = 330;
                    }
                }

                // Waits _intervalA milliseconds, or for ever when the interval is -1, unless
                // Suspend, Resume or Suspend(com) sets the event first.
                _moduleASuspendRunningEvent.WaitOne(_intervalA, false);
            }
        }

        /// <summary>
        /// Module B multi polling procedure
        /// </summary>
        private void OnModuleBMultiPolling()
        {
            // Mirrors OnModuleAMultiPolling for COM6. It uses client indices 1 and 3, ExtPB,
            // ExtBusB, IntervalB and side B's wait event.
            int failerCounter = 0;

            IExternalChannel tempChannel = null;
            while (!_moduleBThreadExit)
            {
                ModuleStatus status = tempChannel == null ? ModuleStatus.UnDefine : tempChannel.ModuleStatus;
                
                // Side B runs pressure logic unless serial-client mode is enabled and assigned to
                // B, which means IsA is false.
                if (!SOLVIZA.Core.Settings.SerialClientConfig.Enable || SOLVIZA.Core.Settings.SerialClientConfig.IsA)
                {
                    // Inside this branch, IsA can only be false when Enable is false, so a serial
                    // channel left Online from side B is marked not connected.
                    if (ExtSerial.ModuleStatus == ModuleStatus.Online && !SOLVIZA.Core.Settings.SerialClientConfig.IsA)
                    {
                        ExtSerial.ModuleStatus = ModuleStatus.UnDefineNotConnect;
                    }
                    // Ametek path for side B, with the same skip of Detected and Initialized as on
                    // side A.
                    if (Settings.ExtSelmetraConfig.ExtPB == 2)
                    {
                        if (status != ModuleStatus.Online)
                        {
                            commClients[1].Close();
                            commClients[3].Close();
                            CurrentComClients[1].Close();
                            CurrentComClients[3].Close();
                            Thread.Sleep(50);
                            if (!commClients[3].IsOpen)
                            {
                                commClients[3].Open();
                            }
                            double pv2 = double.NaN;
                            if (ExtPB.PMCommands.ReadAmetekAPMPV(out pv2))
                            {
                                tempChannel = ExtPB;
                                ExtPB.InitializeAmetekAPMModel();
                                _ExtB_Online_Type = FunctionType.ExternalPressureModuleB;
                                ExtB_Online = true;
                                ExtPB.SetModuleStatus(ModuleStatus.Online);
                            }
                        }
                        else//当已经初始化为Ametek（40）
                        {
                            // Same post-increment counting as on side A: after a success the
                            // counter holds 1, so with MaxFailerCount 3 the drop comes on the
                            // fourth consecutive failure.
                            if (tempChannel.DoOnlineWork()) failerCounter = 0;

                            if (failerCounter++ > tempChannel.MaxFailerCount)
                            {
                                // Marks ExtPB not connected and stops it; tempChannel keeps ExtPB,
                                // so the next iteration retries the Ametek read.
                                ExtPB.SetModuleStatus(ModuleStatus.UnDefineNotConnect);//fall back
                                failerCounter = 0;
                                Sound.Login();
                                ExtPB.Stop();
                                _ExtB_Online_Type = FunctionType.Unknown;
                                this.ExtB_Online = false;
                            }
                        }
                    }
                    else
                    {
                        switch (status)
                        {
                            // Frees every client on COM6 and brings up the 4800-baud handshake
                            // client before the ASCII query.
                            case ModuleStatus.UnDefine:    //->ReadyToConnect
                                commClients[1].Close();
                                commClients[3].Close();
                                CurrentComClients[1].Close();
                                CurrentComClients[3].Close();
                                Thread.Sleep(50);
                                if (!commClients[1].IsOpen) commClients[1].Connect();

                                // Side B runs the ASCII handshake when Selmetra support is off or
                                // ExtPB is 1, and tries the fieldbus only if the handshake returns
                                // null.
                                if (!Settings.SOLVIZAHost.SelmetraEnable || Settings.ExtSelmetraConfig.ExtPB == 1)
                                {
                                    tempChannel = DoHandShake(false);

                                    if (tempChannel != null)
                                    {
                                        tempChannel.SetModuleStatus(ModuleStatus.Detected);
                                        status = ModuleStatus.Detected;
                                        break;
                                    }
                                    else if (Settings.SOLVIZAHost.FieldbusEnable)
                                    {
                                        // Skipped while side A already has a fieldbus Online.
                                        if (!fieldbusIsOnline)
                                        {
                                            commClients[1].Close();
                                            commClients[3].Close();
                                            Thread.Sleep(50);
                                            if (!comm115200Clients[1].IsOpen)
                                            {
                                                comm115200Clients[1].Open();
                                            }
                                            if (ExtBusB.DoHandShake())
                                            {
                                                tempChannel = ExtBusB;
                                                tempChannel.SetModuleStatus(ModuleStatus.Detected);
                                                status = ExtBusB.ModuleStatus;
                                                // Points the shared FieldbusService at COM6 and side
                                                // B's dispatcher and client.
                                                FieldbusService.SerialPortNum = 6;
                                                FieldbusService.Entity.Dispatcher = ExtBusB.Commands.Dispatcher;
                                                FieldbusService.SerialCommClient = comm115200Clients[1];
                                                _ExtB_Online_Type = FunctionType.ExternalFieldbus;
                                            }
                                            else
                                            {
                                                comm115200Clients[1].Close();
                                            }
                                        }
                                    }
                                }

                                // With Selmetra support on, side B probes on the 9600 one-stop-bit
                                // client whenever the handshake above did not leave the switch.
                                if (SOLVIZA.Core.Settings.SOLVIZAHost.SelmetraEnable)
                                {
                                    commClients[1].Close();
                                    commClients[3].Close();
                                    Thread.Sleep(50);
                                    if (!commClients[3].IsOpen) commClients[3].Open();

                                    if (ExtPB.SelmetraHandshake())
                                    {
                                        tempChannel = ExtPB;
                                        tempChannel.SetModuleStatus(ModuleStatus.Detected);
                                        status = ExtPB.ModuleStatus;
                                        _ExtB_Online_Type = FunctionType.ExternalProcessControlB;
                                    }
                                }
                                break;
                            case ModuleStatus.Detected:    //->ReadyToConnect
                                // Same rule as side A: a failed initialize leads to cleanup on the
                                // next pass.
                                if (tempChannel.DoInitialize())
                                {
                                    tempChannel.SetModuleStatus(ModuleStatus.Initialized);
                                    status = tempChannel.ModuleStatus;
                                }
                                else
                                {
                                    tempChannel.SetModuleStatus(ModuleStatus.UnDefineNotConnect);
                                }
                                break;
                            case ModuleStatus.Initialized:  //->Connect
                                if (tempChannel.DoConnect())
                                {
                                    ExtB_Online = true;
                                    // Subject to lockIntervalB, the same way IntervalA is subject
                                    // to lockIntervalA.
                                    IntervalB = tempChannel.RunningPollingInterval;
                                    tempChannel.SetModuleStatus(ModuleStatus.Online);
                                    status = tempChannel.ModuleStatus;
                                    if (tempChannel is FieldbusModule)
                                    {
                                        fieldbusIsOnline = true;
                                    }
                                    Sound.Login();
                                    failerCounter = 0;
                                }
                                else
                                    tempChannel.SetModuleStatus(ModuleStatus.UnDefineNotConnect);//fall back

                                break;
                            case ModuleStatus.Online:        //->Disconnect
                                // Drops on the fourth consecutive failure when MaxFailerCount is
                                // 3, as on side A.
                                if (tempChannel.DoOnlineWork()) failerCounter = 0;
                                else if (++failerCounter > tempChannel.MaxFailerCount)
                                {
                                    tempChannel.SetModuleStatus(ModuleStatus.UnDefineNotConnect);//fall back
                                    Sound.Login();
                                }
                                ExtB_Online = true;
                                break;
                            case ModuleStatus.UnDefineNotConnect:
                                // Releases the channel and, for a fieldbus, the 115200 client and
                                // the shared flag, so either side may probe for the fieldbus
                                // again.
                                tempChannel.DoOfflineWork();

                                if (tempChannel is FieldbusModule)
                                {
                                    comm115200Clients[1].Close();
                                    fieldbusIsOnline = false;
                                }
                                ExtB_Online = false;
                                tempChannel.SetModuleStatus(ModuleStatus.UnDefine);
                                tempChannel = null;
                                _ExtB_Online_Type = FunctionType.Unknown;
                                break;
                        }
                    }
                }
                else
                {
                    // Serial-client mode on side B; the interval is written straight to the field,
                    // as on side A.
                    if (ExtSerial.ModuleStatus != ModuleStatus.Online)
                    {
                        ExtSerial.ModuleStatus = ModuleStatus.Online;
                        Sound.Login();
                        _intervalB = 330;
                    }
                }
                
                // Side B's interval wait, which its event can cut short.
                _moduleBSuspendRunningEvent.WaitOne(_intervalB, false);
            }
        }

        // 握手
        private IExternalChannel DoHandShake(bool isExtA)
        {
            // Reply to this query is parsed as a version, and the version's category decides the
            // channel type.
            String param = "R:OVER::";
            try
            {
                // Side A uses dispatcher 0 on COM5 and side B uses dispatcher 1 on COM6.
                AsyncAsciiDispatcher AsyncCommDispatcher = null;

                if (isExtA)
                {
                    AsyncCommDispatcher = dispatchers[0];
                }
                else
                {
                    AsyncCommDispatcher = dispatchers[1];
                }

                (AsyncCommDispatcher.Client as iSerialCommClient).DiscardInputBuffer();
                (AsyncCommDispatcher.Client as iSerialCommClient).DiscardOutputBuffer();
                // For each rate, the loop sets the port's baud, sends "\n\r" with a 30 policy and
                // ignores any reply, waits 30 ms, then sends the query with a 200 policy. The
                // first normal reply ends the search, and the method returns null when no rate
                // gets one.
                int[] baudRates = BaudRates;
                foreach (int baudRate in baudRates)
                {
                    (AsyncCommDispatcher.Client as iSerialCommClient).Client.BaudRate = baudRate;
                    AsyncCommDispatcher.Execute(new AsciiCommand(1, "\n\r", false), new AsciiPolicy(30));

                    Thread.Sleep(30);
                    AsciiResponse response = (AsyncCommDispatcher.Execute(new AsciiCommand(1, param, false),
                        new AsciiPolicy(200)) as AsciiResponse);

                    // Every ':' in the reply becomes '.' before iVersion parses it.
                    String verNew = "";
                    if (!AsciiResponse.IsNullOrNotNormalResponse(response))
                    {
                        verNew = response.Data;
                        if ((verNew != null) && verNew.Contains(":")) verNew = verNew.Replace(':', '.');

                        iVersion verName = new iVersion(verNew);
                        // Category containing "MCC" selects a current clamp, "COP" selects a
                        // current output, and any other category is taken to be a pressure module.
                        if (verName.Category.IndexOf("MCC") != -1)    //电流夹
                        {
                            // The handshake client is closed because the clamp modules talk
                            // through their own CurrentComClients on the same port. When clamp
                            // support is disabled, nothing is returned and the loop moves on to
                            // the next baud rate.
                            AsyncCommDispatcher.Client.Close();
                            if (SOLVIZA.Core.Settings.SOLVIZAHost.CurrentClampEnable)
                            {
                                if (isExtA)
                                {
                                    ExtCCA.SWVersion = verName;
                                    _ExtA_Online_Type = FunctionType.ExternalCurrentClampA;
                                    return ExtCCA;
                                }
                                else
                                {
                                    ExtCCB.SWVersion = verName;
                                    _ExtB_Online_Type = FunctionType.ExternalCurrentClampB;
                                    return ExtCCB;
                                }
                            }
                        }
                        else if (verName.Category.IndexOf("COP") != -1)    //电流输出
                        {
                            // Same handling as the clamp branch, but for current outputs and the
                            // CurrentOutputEnable setting.
                            AsyncCommDispatcher.Client.Close();
                            if (SOLVIZA.Core.Settings.SOLVIZAHost.CurrentOutputEnable)
                            {
                                if (isExtA)
                                {
                                    ExtCOA.SWVersion = verName;
                                    _ExtA_Online_Type = FunctionType.ExternalCurrentOutputA;
                                    return ExtCOA;
                                }
                                else
                                {
                                    ExtCOB.SWVersion = verName;
                                    _ExtB_Online_Type = FunctionType.ExternalCurrentOutputB;
                                    return ExtCOB;
                                }
                            }
                        }
                        else    //压力源
                        {
                            // The port is left open here, because the pressure modules were built
                            // on these same ASCII dispatchers.
                            if (isExtA)
                            {
                                ExtPA.SWVersion = verName;
                                _ExtA_Online_Type = FunctionType.ExternalPressureModuleA;
                                return ExtPA;
                            }
                            else
                            {
                                ExtPB.SWVersion = verName;
                                _ExtB_Online_Type = FunctionType.ExternalPressureModuleB;
                                return ExtPB;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception only the stack trace is logged, and null is returned, so the
                // polling loop stays in UnDefine and tries again on its next pass.
                LogHelper.WriteInfo(typeof(ExternalModules), ex.StackTrace);
            }

            return null;
        }

        #region Main entrance of entity
        /// <summary>
        /// 创建外部模块的管理实例
        /// </summary>
        public static ExternalModules Entity
        {
            // Double-checked locking: the first caller runs the constructor, which builds the
            // pressure modules and the other channels. No polling thread starts until Start is
            // called.
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                            entity = new ExternalModules();
                    }
                }
                return entity;
            }
        }
        #endregion


        #region 各外部模块对象的初始化
        /// <summary>
        /// External Pressure module A
        /// </summary>
        public PressureModule ExtPA
        {
            get { return _extPA; }
            private set { _extPA = value; }
        }
        private PressureModule _extPA = null;

        /// <summary>
        /// External Pressure module B
        /// </summary>
        public PressureModule ExtPB
        {
            get { return _extPB; }
            private set { _extPB = value; }
        }
        private PressureModule _extPB = null;

        /// <summary>
        /// External Pressure module Diff
        /// </summary>
        public DifferentialPressureModule ExtDiff
        {
            get { return _extDiff; }
            private set { _extDiff = value; }
        }
        private DifferentialPressureModule _extDiff = null;
        #endregion

        #region 压力源压力单位列表集合
        public Unit[] currentUnits
        {
            get
            {
                // Slot 0 holds side A's unit and slot 1 side B's; a slot stays null when its
                // module is not online.
                Unit[] units = new PressureUnit[2];
                
                if (ExtPA.IsOnline)
                {
                    units[0] = ExtPA.Unit;
                }
                if (ExtPB.IsOnline)
                {
                    units[1] = ExtPB.Unit;
                }

                return units;
            }
        } 
        #endregion


        #region 外部模块线程启动初始化
        /// <summary>
        /// Private, so that the only instance is the one Entity creates.
        /// </summary>
        private ExternalModules()
        {
            // Each pressure module uses its port's 4800-baud handshake dispatcher and gets the
            // 9600 one-stop-bit client used by the Selmetra and Ametek probes.
            ExtPA = new PressureModule(new Guid("00000000-0064-0001-0000-000000000032"), "EPMA", FunctionType.ExternalPressureModuleA,
                    ImagesManager.Channel.EPA, ImagesManager.Channel.EPA_Active, dispatchers[0], commClients[2], 1, false);
            ExtPB = new PressureModule(new Guid("00000000-0064-0001-0000-000000000034"), "EPMB", FunctionType.ExternalPressureModuleB,
                    ImagesManager.Channel.EPB, ImagesManager.Channel.EPB_Active, dispatchers[1], commClients[3], 1, false);
            ExtDiff = new DifferentialPressureModule(new Guid("00000000-0064-0001-0000-000000000037"), "EPMDIFF", FunctionType.ExternalDifferentialPressureModule,
                    ImagesManager.Channel.DP, ImagesManager.Channel.DP_Active);

            // Turns off the over-range alarm on the differential channel.
            ExtDiff.OverRangeAlarmEnabled = false;
            // Runs after the pressure modules exist; the clamp, output, fieldbus and serial-client
            // channels come from here.
            InitChannel();
        }

        /// <summary>
        /// Suspends all three polling loops by setting their intervals to -1 and waking them, then
        /// powers the pressure modules off.
        /// </summary>
        public static void PowerSleep()
        {
            Entity.Suspend();
            PressureModule.PowerOff();
        }

        /// <summary>
        /// Only suspends polling; module power is left unchanged.
        /// </summary>
        public static void Sleep()
        {
            Entity.Suspend();
        }

        public static void WakeUp()
        {
            // Queued on the thread pool so that the caller is not blocked by the one-second
            // power-up delay in the wake-up procedure.
            ThreadPool.QueueUserWorkItem(delegate(object a) { OnExternalModulesWakeupProc(); });
        }

        static void OnExternalModulesWakeupProc()
        {
            // Powers the modules on and waits 1000 ms before restoring the saved intervals and
            // waking the loops.
            PressureModule.PowerOn();
            Thread.Sleep(1000);
            Entity.Resume();
        }
        #endregion


        /// <summary>
        /// Only index 0 is read. SetNotPressureComProp writes the same settings to both SCPI
        /// clients, so either index would give the same values.
        /// </summary>
        public static int GetScpiComBaudrate()
        {
            return NotPressureComClients[0].BaudRate;
        }
        public static System.IO.Ports.Parity GetScpiComParity()
        {
            return NotPressureComClients[0].Parity;
        }
        public static int GetScpiComDatabit()
        {
            return NotPressureComClients[0].DataBits;
        }
        public static System.IO.Ports.StopBits GetScpiComStopbit()
        {
            return NotPressureComClients[0].StopBits;
        }




        /// <summary>
        /// Both handlers are always removed first, so repeated calls never attach the handler
        /// twice. With initial true, "A" attaches it to COM5 and "B" to COM6; any other string
        /// leaves both ports without a handler.
        /// </summary>
        public void registerSCPIEvent(bool initial, string com)
        {
            NotPressureComClients[0].OnSerialCommandReceived -= new iSerialClient.OnSerialCommandReceivedEventHandler(ExternalModules_OnSerialCommandReceived);
            NotPressureComClients[1].OnSerialCommandReceived -= new iSerialClient.OnSerialCommandReceivedEventHandler(ExternalModules_OnSerialCommandReceived);

            if (initial)
            {
                if (com == "A")
                {
                    NotPressureComClients[0].OnSerialCommandReceived += new iSerialClient.OnSerialCommandReceivedEventHandler(ExternalModules_OnSerialCommandReceived);
                }
                else if (com == "B")
                {
                    NotPressureComClients[1].OnSerialCommandReceived += new iSerialClient.OnSerialCommandReceivedEventHandler(ExternalModules_OnSerialCommandReceived);
                }
            }
        }

        /// <summary>
        /// Passes the received bytes and their client to the SCPI listener's command buffer.
        /// </summary>
        void ExternalModules_OnSerialCommandReceived(byte[] buffer, IClient clinet)
        {
            XmasCE.Protocols.SCPI.ScpiListener.Entity.WriteToCommandBuffer(buffer, clinet);
        }

        #region External Module Interval Properties
        /// <summary>
        /// The current value is saved only when it is positive, so a -1 suspension never replaces
        /// the saved interval. From 330, setting -1 saves 330; setting 330 again from -1 leaves the
        /// saved 330 in place.
        /// </summary>
        public int IntervalA
        {
            get { return _intervalA; }
            private set
            {
                if (!lockIntervalA)
                {
                    if (_intervalA > 0)
                        _preIntervalA = _intervalA;
                    _intervalA = value;
                }
            }
        }

        /// <summary>
        /// Same save-and-lock rules as IntervalA, using _preIntervalB and lockIntervalB.
        /// </summary>
        public int IntervalB
        {
            get { return _intervalB; }
            private set
            {
                if (!lockIntervalB)
                {
                    if (_intervalB > 0)
                        _preIntervalB = _intervalB;
                    _intervalB = value;
                }
            }
        }

        /// <summary>
        /// Same save rule as IntervalA, but with no lock.
        /// </summary>
        public int IntervalDiff
        {
            get { return _intervalDiff; }
            private set
            {
                if (_intervalDiff > 0)
                    _preIntervalDiff = _intervalDiff;
                _intervalDiff = value;
            }
        }
        #endregion


        #region Control function by other module

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            // Powers the modules on and starts the three polling threads as background threads, so
            // they do not keep the process alive.
            PressureModule.PowerOn();

            _moduleAThread = new Thread(OnModuleAMultiPolling);
            _moduleAThread.IsBackground = true;
            Helper.SetThreadAffinity(_moduleAThread);
            _moduleAThread.Start();

            _moduleBThread = new Thread(OnModuleBMultiPolling);
            _moduleBThread.IsBackground = true;
            Helper.SetThreadAffinity(_moduleBThread);
            _moduleBThread.Start();

            _moduleDiffThread = new Thread(OnModuleDiffPolling);
            _moduleDiffThread.IsBackground = true;
            Helper.SetThreadAffinity(_moduleDiffThread);
            _moduleDiffThread.Start();

            // Closes the probe clients and both SCPI clients, so each port is opened afresh by
            // whichever path claims it next.
            commClients[0].Close();
            commClients[1].Close();
            commClients[2].Close();
            commClients[3].Close();
            NotPressureComClients[0].Close();
            NotPressureComClients[1].Close();

            // When serial-client mode was saved as enabled, the saved port settings are applied
            // again and the configured side is given back to SCPI; passing !Enable here always
            // means false, which is the hand-over branch.
            if (SOLVIZA.Core.Settings.SerialClientConfig.Enable)
            {
                SetNotPressureComProp(SerialClientConfig.BaudRate, SerialClientConfig.Parity, SerialClientConfig.DataBits, SerialClientConfig.StopBits);
                SetPressureEnable(Settings.SerialClientConfig.IsA ? "A" : "B", !SOLVIZA.Core.Settings.SerialClientConfig.Enable);
            }
        }

        /// <summary>
        /// Differential pressure module polling procedure
        /// </summary>
        private void OnModuleDiffPolling()
        {
            // Drives ExtDiff through its own status field. In UnDefine this loop only slows
            // polling to 1000 ms and does not move the status forward itself.
            while (!_moduleDiffThreadExit)
            {
                if (SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.Enable)
                {
                    ModuleStatus status = ExtDiff.ModuleStatus;
                    switch (status)
                    {
                        case ModuleStatus.UnDefine:    //->ReadyToConnect
                            IntervalDiff = 1000;
                            break;
                        case ModuleStatus.Detected:    //->ReadyToConnect
                            // Initialized is set only if the status is still Detected after
                            // Initialize, so a status change made during Initialize is kept.
                            // Polling then speeds up to 330 ms.
                            if (ExtDiff.Initialize())
                            {
                                if (ExtDiff.ModuleStatus == ModuleStatus.Detected)
                                {
                                    ExtDiff.SetModuleStatus(ModuleStatus.Initialized);
                                    IntervalDiff = 330;
                                }
                            }
                            break;
                        case ModuleStatus.Initialized:  //->Connect

                            // Starts the channel and applies its profile, then goes Online only if
                            // nothing changed the status in between.
                            ExtDiff.Start();
                            ExtDiff.SetConfig(ExtDiff.ProfileConfig);
                            if (ExtDiff.ModuleStatus == ModuleStatus.Initialized)
                            {
                                ExtDiff.SetModuleStatus(ModuleStatus.Online);
                            }
                            break;
                        case ModuleStatus.Online:        //->Disconnect
                            // When either pressure module's serial number differs from the stored
                            // pair, the new numbers are saved and the zero is cancelled, so a zero
                            // taken with one pair of modules is not applied to another. A failure
                            // here is logged, and the readings below are still processed.
                            if (!Settings.DifferentialPressureModuleConfig.PASN.Equals(ExtPA.SN) || !Settings.DifferentialPressureModuleConfig.PBSN.Equals(ExtPB.SN))
                            {
                                try
                                {
                                    SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.PASN = ExtPA.SN;
                                    SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.PBSN = ExtPB.SN;
                                    ExtDiff.CancelZero();
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.WriteInfo(typeof(ExternalModules), ex.StackTrace);
                                }
                            }
                            // Each module's reading is turned into a sealed kPa value, using each
                            // module's own digits and decimals and the barometer reading converted
                            // to kPa as the reference. The two values then go to ExtDiff.
                            TPressureVar tempA = new TPressureVar(PressureType.Sealed, PressureUnit.kPa, ExtPA.Digits, ExtPA.Decimals);
                            TPressureVar tempB = new TPressureVar(PressureType.Sealed, PressureUnit.kPa, ExtPB.Digits, ExtPB.Decimals);
                            double baro_pa = Unit.Convert(BMP.Entity.PV.Value, BMP.Entity.PV.Unit, PressureUnit.kPa);
                            TPressureVar.SetTypeAndValue(tempA, ExtPA.PV.Value, (PressureUnit)ExtPA.Unit, ExtPA.PType, baro_pa);
                            TPressureVar.SetTypeAndValue(tempB, ExtPB.PV.Value, (PressureUnit)ExtPB.Unit, ExtPB.PType, baro_pa);
                            ExtDiff.DoOnlineWork(tempA, tempB);

                            break;
                        case ModuleStatus.UnDefineNotConnect:
                            // Stops the channel and sets its status back to UnDefine.
                            ExtDiff.Stop();
                            ExtDiff.SetModuleStatus(ModuleStatus.UnDefine);
                            break;
                    }
                }
                else
                {
                    // While the differential module is disabled, the loop checks the setting once
                    // a second.
                    IntervalDiff = 1000;
                }
                _moduleDiffSuspendRunningEvent.WaitOne(_intervalDiff, false);
            }
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            // For each of the three threads, in the order A, B, diff, this sets the exit flag,
            // aborts the thread, and waits up to 100 ms for it to end. Any exception is swallowed
            // and the thread field is nulled in finally. StabilizationManager is disposed at the
            // end.
            try
            {
                try
                {
                    _moduleAThreadExit = true;
                    if (_moduleAThread != null)
                    {
                        _moduleAThread.Abort();            

                        _moduleAThread.Join(100);
                    }
                }
                catch
                {
                }
            }
            finally
            {
                _moduleAThread = null;
            }
            
            try
            {
                try
                {
                    _moduleBThreadExit = true;
                    if (_moduleBThread != null)
                    {
                        _moduleBThread.Abort();
                    
                        _moduleBThread.Join(100);
                    }
                }
                catch
                {
 
                }
            }
            finally
            {
                _moduleBThread = null;
            }            

            try
            {
                try
                {
                    _moduleDiffThreadExit = true;
                    if (_moduleDiffThread != null)
                    {
                        _moduleDiffThread.Abort();

                        _moduleDiffThread.Join(100);
                    }
                }
                catch
                {

                }
            }
            finally
            {
                _moduleDiffThread = null;
            }            

            StabilizationManager.Entity.Dispose();
        }


        /// <summary>
        /// Each SCPI client is closed, and the same settings are written to the client and, through
        /// chained assignment, to SerialClientConfig. The clients are left closed;
        /// SetPressureEnable opens the one that is needed.
        /// </summary>
        public static void SetNotPressureComProp(int baudRate, System.IO.Ports.Parity parity, int dataBits, System.IO.Ports.StopBits stopBits)
        {
            foreach (iSerialClient client in NotPressureComClients)
            {
                client.Close();
                client.BaudRate = SOLVIZA.Core.Settings.SerialClientConfig.BaudRate = baudRate;
                client.Parity = SOLVIZA.Core.Settings.SerialClientConfig.Parity = parity;
                client.DataBits = SOLVIZA.Core.Settings.SerialClientConfig.DataBits = dataBits;
                client.StopBits = SOLVIZA.Core.Settings.SerialClientConfig.StopBits = stopBits;
            }
        }
        /// <summary>
        /// With enable true, the port goes back to pressure polling. With enable false, the side
        /// named by com ("A" or "B") is given to SCPI traffic. Any exception is logged, the SCPI
        /// handler is removed, and polling resumes.
        /// </summary>
        public static void SetPressureEnable(string com, bool enable)
        {
            try
            {
                // Runs on every call. When the port is in serial-client mode, the polling loop
                // later marks ExtSerial Online again.
                Entity.ExtSerial.ModuleStatus = ModuleStatus.UnDefineNotConnect;
                if (enable)
                {
                    // Closes both SCPI clients, clears Enable, removes the handler and restores
                    // the intervals, so both polling loops start probing again.
                    foreach (iSerialClient client in NotPressureComClients)
                    {
                        if (client.IsOpen)
                        {
                            client.Close();
                        }
                    }
                    
                    LogHelper.WriteDebug(typeof(ExternalModules), string.Format("1-{0}~{1}",com, enable));
                    SOLVIZA.Core.Settings.SerialClientConfig.Enable = !enable;
                    Entity.registerSCPIEvent(false, com);
                    Entity.Resume();
                }
                else
                {
                    LogHelper.WriteDebug(typeof(ExternalModules), string.Format("2-{0}~{1}",com, enable));
                    // Enable is set even when com is neither "A" nor "B", in which case no port is
                    // opened for SCPI.
                    SOLVIZA.Core.Settings.SerialClientConfig.Enable = !enable;
                    if (com == "A")
                    {
                        // Marks side A's pressure module not connected and suspends side A. This
                        // blocks for three seconds inside Suspend(com), then frees COM5 from every
                        // other client before opening the SCPI client.
                        Entity.ExtPA.SetModuleStatus(ModuleStatus.UnDefineNotConnect);
                        Entity.Suspend(com);
                        commClients[0].Close();
                        commClients[2].Close();
                        NotPressureComClients[0].Close();
                        NotPressureComClients[1].Close();
                        CurrentComClients[0].Close();
                        CurrentComClients[2].Close();
                        comm115200Clients[0].Close();
                        Thread.Sleep(50);
                        NotPressureComClients[0].Open();
                        // Buffers are cleared so that bytes from earlier traffic on the port are
                        // not handed to the SCPI listener.
                        NotPressureComClients[0].DiscardInBuffer();
                        NotPressureComClients[0].DiscardOutBuffer();
                        Entity.registerSCPIEvent(true, com);
                        // IsA records which side is in serial-client mode; both polling loops read
                        // it to decide which of them skips pressure work.
                        SOLVIZA.Core.Settings.SerialClientConfig.IsA = true;
                    }
                    else if (com == "B")
                    {
                        // Same hand-over as side A, but for COM6 with the side B clients, and it
                        // records IsA as false.
                        Entity.ExtPB.SetModuleStatus(ModuleStatus.UnDefineNotConnect);
                        Entity.Suspend(com);
                        commClients[1].Close();
                        commClients[3].Close();
                        NotPressureComClients[0].Close();
                        NotPressureComClients[1].Close();
                        CurrentComClients[1].Close();
                        CurrentComClients[3].Close();
                        comm115200Clients[1].Close();
                        Thread.Sleep(50);
                        NotPressureComClients[1].Open();
                        NotPressureComClients[1].DiscardInBuffer();
                        NotPressureComClients[1].DiscardOutBuffer();
                        Entity.registerSCPIEvent(true, com);
                        SOLVIZA.Core.Settings.SerialClientConfig.IsA = false;
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteInfo(typeof(ExternalModules), e1.Message + e1.StackTrace);
                Entity.registerSCPIEvent(false, com);
                Entity.Resume();
            }
        }

        /// <summary>
        /// Wakes all three loops and sets every interval to -1, so their next wait is infinite
        /// until Resume sets the events again. The -1 for a side is ignored while that side's lock
        /// is held.
        /// </summary>
        private void Suspend()
        {
            _moduleASuspendRunningEvent.Set();
            _moduleBSuspendRunningEvent.Set();
            _moduleDiffSuspendRunningEvent.Set();

            IntervalA = -1;
            IntervalB = -1;
            IntervalDiff = -1;
        }

        /// <summary>
        /// Suspends only the named side and locks its interval for three seconds, blocking the
        /// caller. If the other side was fully suspended, its saved interval is restored and it is
        /// woken, so the other port keeps polling.
        /// </summary>
        private void Suspend(string com)
        {
            if (com == "A")
            {
                _moduleASuspendRunningEvent.Set();             
                IntervalA = -1;
                // The lock is held while the loop may still finish a connect step that would
                // otherwise write IntervalA and undo the suspension.
                lockIntervalA = true;
                if (IntervalB == -1)
                {
                    IntervalB = _preIntervalB;
                    _moduleBSuspendRunningEvent.Set();
                }
                Thread.Sleep(3000);
                lockIntervalA = false;
            }
            else if(com == "B")
            {
                _moduleBSuspendRunningEvent.Set();
                IntervalB = -1;
                lockIntervalB = true;
                if (_intervalA == -1)
                {
                    this.IntervalA = _preIntervalA;
                    _moduleASuspendRunningEvent.Set();
                }
                Thread.Sleep(3000);
                lockIntervalB = false;
            }
        }

        /// <summary>
        /// Locks are released before the saved intervals are restored, because a locked setter
        /// would ignore the writes. From _intervalA -1 with 330 saved, side A returns to 330 ms and
        /// is woken at once.
        /// </summary>
        private void Resume()
        {
            lockIntervalA = false;
            lockIntervalB = false;
            IntervalA = _preIntervalA;
            IntervalB = _preIntervalB;
            IntervalDiff = _preIntervalDiff;

            _moduleASuspendRunningEvent.Set();
            _moduleBSuspendRunningEvent.Set();
            _moduleDiffSuspendRunningEvent.Set();
        }
        #endregion


        #region IDisposable Members

        /// <summary>
        /// Runs the full cleanup and suppresses finalization, since nothing is left for the
        /// finalizer to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ExternalModules()
        {
            // The finalizer path only marks the object as disposed; it neither stops threads nor
            // closes ports.
            Dispose(false);            
        }

        /// <summary>
        /// With disposing true, this stops the threads and then closes every client in the four
        /// static arrays. Any exception is swallowed, and disposed is still set afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                try
                {
                    Stop();
                    foreach (iSerialCommClient client in commClients)
                    {
                        client.Close();
                    }
                    foreach (iSerialClient client in NotPressureComClients)
                    {
                        client.Close();
                    }
                    foreach (iSerialCommClient client in comm115200Clients)
                    {
                        client.Close();
                    }
                    foreach (iSerialCommClient client in CurrentComClients)
                    {
                        client.Close();
                    }
                }
                catch
                {
                }
                finally
                {

                }

            }

            disposed = true;
        }
        #endregion
    }
}
