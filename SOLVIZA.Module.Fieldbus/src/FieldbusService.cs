using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.IO.Log;
using XmasCE.OS.Async;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// The fieldbus communicator service: brings up the comm server and the module's stack for a
    /// bus, keeps the devices found on the segment and the connected one, reads the connected
    /// device's process value in the background and tells the screens what changed.
    /// </summary>
    public class FieldbusService : IDisposable
    {
        public delegate void OnNotifyFieldbusModuleOfflineEvetHandler(string notifyInfo);
        public delegate void OnNotifyDeviceOfflineEvetHandler(string deviceType);
        public delegate void OnNotifyDeviceStatusEvetHandler(string statusInfo);
        public delegate void OnFieldbusProcessItemChangedEventHandler(ProcessVariable item);
        public delegate void DeviceOnlineHander(bool connected, string errorInfo);

        #region Static state

        private static FieldbusService entity;
        private static readonly object entityLock = new object();

        public static FieldbusService Entity
        {
            get
            {
                lock (entityLock)
                    return entity ?? (entity = new FieldbusService());
            }
        }

        /// <summary>The bus the module's stack is configured for.</summary>
        public static FieldbusType fieldbusType = FieldbusType.None;
        public static string ShowMessagePopupTitle = string.Empty;
        /// <summary>True while a fieldbus screen is open from the calibrator.</summary>
        public static bool CalibratorMenuFlag;
        public static bool IpcCreateFlag;
        public static bool CommModuleInitFlag;
        public static bool FFProtocolStackConfigFlag;
        public static bool PAProtocolStackConfigFlag;
        /// <summary>True when the connected device runs with a generic DD.</summary>
        public static bool LoadDefaultDDFlag;
        /// <summary>The serial port (COM number) of the external port that holds the module.</summary>
        public static int SerialPortNum;
        /// <summary>The program's client of that port; it is closed when the comm server takes the port.</summary>
        public static iSerialCommClient SerialCommClient;
        public static int ReadParamMaxRetryTimes = 3;
        public static FFStackConfig ffStackConfig = new FFStackConfig();
        public static PAStackConfig paStackConfig = new PAStackConfig();
        public static FieldbusProcessJob SearchForProcessJob = new FieldbusProcessJob();

        /// <summary>The comm server stand-in's program, beside the program.</summary>
        public static string IpcServerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldbusCommServer.exe");

        #endregion

        #region Devices

        public Dictionary<byte, FieldbusDevice> dictOnlineDevice = new Dictionary<byte, FieldbusDevice>();
        /// <summary>The process value read from each connected device (several in master link mode).</summary>
        public Dictionary<byte, string> dictOnlineDeviceProcessName = new Dictionary<byte, string>();
        /// <summary>The decimals shown for each process value.</summary>
        public Dictionary<string, byte> dictProcessVariableResolution = new Dictionary<string, byte>();
        public ConcurrentDictionary<byte, HartDevice> dictHostHart = new ConcurrentDictionary<byte, HartDevice>();
        public ConcurrentDictionary<byte, HartDevice> dictSlaveHart = new ConcurrentDictionary<byte, HartDevice>();
        public List<ProcessDisplayItem> ProcessItem = new List<ProcessDisplayItem>();
        public Dictionary<string, string> SetupMenuValue = new Dictionary<string, string>();

        /// <summary>The address of the connected device; 0: none.</summary>
        public byte CurrentConnectDeviceAddr;
        public string CurrentConnectDeviceTypeName = string.Empty;
        public DeviceLinkMode FieldbusLinkMode = DeviceLinkMode.Single;
        /// <summary>The decimals of a process value that has none of its own.</summary>
        public byte Decimals = 2;

        #endregion

        public IDispatcher Dispatcher { get; set; }
        public XAsyncWorker AsyncWorker { get; private set; }

        public bool FieldbusModuleIsUpdate;
        public bool ConfigBlockScheduleFlag;
        public bool IsServiceProcessStartFlag;
        public int FieldbusModuleOfflineTipCount;

        public event OnNotifyFieldbusModuleOfflineEvetHandler OnNotifyFieldbusModuleOfflineEvent;
        public event OnNotifyDeviceOfflineEvetHandler OnNotifyDeviceOfflineEvent;
        public event OnNotifyDeviceStatusEvetHandler OnNotifyDeviceStatusEvet;
        public event OnFieldbusProcessItemChangedEventHandler OnFieldbusProcessItemChangedEvent;
        public event DeviceOnlineHander DeviceOnlineEvent;

        private bool fieldbusModuleIsOnline;
        private readonly ProcessVariable processVariable = new ProcessVariable();
        private readonly Dictionary<string, string> labels = new Dictionary<string, string>();
        private Timer processTimer;
        private int processReadFailures;
        private Process serverProcess;

        /// <summary>How often the process value is read, in ms.</summary>
        public int ProcessReadInterval = 500;

        private FieldbusService()
        {
            AsyncWorker = new XAsyncWorker(ThreadPriority.Normal);
            AsyncWorker.Start();
        }

        /// <summary>True while the module answers; going false tells the screens once.</summary>
        public bool FieldbusModuleIsOnline
        {
            get { return fieldbusModuleIsOnline; }
            set
            {
                bool wasOnline = fieldbusModuleIsOnline;
                fieldbusModuleIsOnline = value;
                if (wasOnline && !value && OnNotifyFieldbusModuleOfflineEvent != null)
                    OnNotifyFieldbusModuleOfflineEvent("Fieldbus_CommModulePoweroff");
            }
        }

        #region Comm server and module

        /// <summary>The SCPI commands' way to the IPC: 0 once the link is up and the server answers.</summary>
        public static int FieldbusClientIpcCreateProc()
        {
            if (!IpcCreateFlag)
            {
                if (!FieldbusIpcComm.IpcCreate(FieldbusIpcComm.IpcName, SERVERTYPE.SOLVIZA_FIELDBUS_COM))
                    return -1;
                IpcCreateFlag = true;
            }
            FieldbusIpcComm.IpcClearMsg(SERVERTYPE.SOLVIZA_FIELDBUS_COM);
            Entity.IpcServerStartProc(true);
            return Entity.IsServiceProcessStartFlag && FieldbusIpcApi.IpcCommTest(IPC_TEST_CODE.IPC_CONNECTION_TEST) ? 0 : -2;
        }

        /// <summary>Hands the module's serial port (COM number) to the comm server, once.</summary>
        public static bool FieldbusCommModuleInit(int serialPort)
        {
            if (CommModuleInitFlag)
                return true;
            if (SerialCommClient != null && SerialCommClient.IsOpen)
                SerialCommClient.Close();
            CommModuleInitFlag = FieldbusIpcComm.Call("Init", serialPort) == 0;
            return CommModuleInitFlag;
        }

        /// <summary>Configures the module's stack for the bus, unless it already is; the bus becomes fieldbusType.</summary>
        public static bool FieldbusProtocolStackConfig(FieldbusType type)
        {
            bool configured = type == FieldbusType.FF ? FFProtocolStackConfigFlag : type == FieldbusType.PA && PAProtocolStackConfigFlag;
            if (!configured)
            {
                // The devices found and connected on the other bus are not on this one.
                if (fieldbusType != type)
                    Entity.ClearAllDevices();
                short rc = type == FieldbusType.FF
                    ? FieldbusIpcComm.Call("Stack", type, ffStackConfig.slotTime, ffStackConfig.maxReplyDelay, ffStackConfig.minInterPduDelay, ffStackConfig.firstUnpolledNode, ffStackConfig.numUnpolledNode)
                    : FieldbusIpcComm.Call("Stack", type, paStackConfig.loc_add, paStackConfig.hsa, paStackConfig.tsl, paStackConfig.ttr);
                if (rc != 0)
                    return false;
                // The module runs one stack at a time.
                FFProtocolStackConfigFlag = type == FieldbusType.FF;
                PAProtocolStackConfigFlag = type == FieldbusType.PA;
            }
            fieldbusType = type;
            return true;
        }

        /// <summary>Starts the comm server where it doesn't answer yet; with wait, until it answers (at most 5 s).</summary>
        public void IpcServerStartProc(bool wait)
        {
            IsServiceProcessStartFlag = FieldbusIpcApi.IpcCommTest(IPC_TEST_CODE.IPC_CONNECTION_TEST);
            if (IsServiceProcessStartFlag)
                return;
            try
            {
                if (serverProcess == null || serverProcess.HasExited)
                {
                    // Under Mono a .exe starts through the runtime.
                    bool mono = Type.GetType("Mono.Runtime") != null;
                    string port = FieldbusIpcComm.IpcPort.ToString(CultureInfo.InvariantCulture);
                    serverProcess = Process.Start(new ProcessStartInfo(mono ? "mono" : IpcServerPath, (mono ? "\"" + IpcServerPath + "\" " : string.Empty) + port) { UseShellExecute = false });
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteError(typeof(FieldbusService), "IpcServerStartProc: " + e.Message);
                return;
            }
            for (int i = 0; wait && i < 50 && !IsServiceProcessStartFlag; i++)
            {
                Thread.Sleep(100);
                IsServiceProcessStartFlag = FieldbusIpcApi.IpcCommTest(IPC_TEST_CODE.IPC_CONNECTION_TEST);
            }
        }

        /// <summary>Closes the IPC link and ends the comm server this service started.</summary>
        public void IpcServerCloseProc(bool stopServer)
        {
            FieldbusIpcComm.IpcClose();
            IpcCreateFlag = false;
            CommModuleInitFlag = false;
            FFProtocolStackConfigFlag = false;
            PAProtocolStackConfigFlag = false;
            IsServiceProcessStartFlag = false;
            if (stopServer && serverProcess != null && !serverProcess.HasExited)
                serverProcess.Kill();
            serverProcess = null;
        }

        /// <summary>Resets the module (starting the comm server if needed); its stack must be configured again.</summary>
        public void FieldbusModuleReset()
        {
            IpcServerStartProc(true);
            if (FieldbusIpcApi.CommModuleReset() == 0)
            {
                FFProtocolStackConfigFlag = false;
                PAProtocolStackConfigFlag = false;
            }
        }

        #endregion

        #region Devices

        public bool DeviceIsConnected()
        {
            return CurrentConnectDeviceAddr != 0 && dictOnlineDevice.ContainsKey(CurrentConnectDeviceAddr);
        }

        /// <summary>Disconnects the connected devices; the devices found stay listed.</summary>
        public void ClearConnectedDevices()
        {
            StopToReadProcessInfo();
            if (CurrentConnectDeviceAddr != 0)
                FieldbusIpcApi.ClearDevice(CurrentConnectDeviceAddr);
            foreach (byte address in dictOnlineDeviceProcessName.Keys)
                FieldbusIpcApi.ClearDevice(address);
            foreach (FieldbusDevice device in dictOnlineDevice.Values)
                if (device.deviceStatus != DeviceStatus.DeviceStatus_OffLine)
                    device.deviceStatus = DeviceStatus.NotInit;
            CurrentConnectDeviceAddr = 0;
            CurrentConnectDeviceTypeName = string.Empty;
            dictOnlineDeviceProcessName.Clear();
            ProcessItem.Clear();
            SetupMenuValue.Clear();
            labels.Clear();
            ConfigBlockScheduleFlag = false;
            processVariable.Name = processVariable.Label = processVariable.Value = processVariable.Unit = processVariable.DeviceType = string.Empty;
        }

        /// <summary>Disconnects and forgets every device.</summary>
        public void ClearAllDevices()
        {
            ClearConnectedDevices();
            dictOnlineDevice.Clear();
            FieldbusIpcApi.ClearDevice(255);
        }

        /// <summary>Tells the screens whether a device is connected now.</summary>
        public void TriggerEvent()
        {
            if (DeviceOnlineEvent != null)
                DeviceOnlineEvent(DeviceIsConnected(), string.Empty);
        }

        public void TriggerOnNotifyDeviceStatusEvet(string statusInfo)
        {
            if (OnNotifyDeviceStatusEvet != null)
                OnNotifyDeviceStatusEvet(statusInfo);
        }

        public void TriggerFieldbusProcessItemChangedEvent(ProcessVariable item)
        {
            if (OnFieldbusProcessItemChangedEvent != null)
                OnFieldbusProcessItemChangedEvent(item);
        }

        #endregion

        #region Process value

        public ProcessVariable GetProcessVariable()
        {
            return processVariable;
        }

        /// <summary>Chooses the process value to read; it keeps its decimals, or gets the default ones.</summary>
        public void SetProcessVariableName(string name)
        {
            SetProcessVariableName(name, name);
        }

        /// <summary>
        /// Chooses the process value to read, with the label the screens show for it, and reads it
        /// from the connected device (the communicator's menus need a device that answers).
        /// </summary>
        public void SetProcessVariableName(string name, string label)
        {
            processVariable.Name = name;
            processVariable.Label = label;
            processVariable.Value = string.Empty;
            if (!dictProcessVariableResolution.ContainsKey(name))
                dictProcessVariableResolution[name] = Decimals;
            StartToReadProcessInfo();
        }

        /// <summary>The connected device's description (PHYS_TAG_DESC), or its type name where it has none.</summary>
        public void SetProcessVariableDeviceType()
        {
            string description = null;
            if (FieldbusIpcApi.GetParamValue(fieldbusType, CurrentConnectDeviceAddr, "PHYS_TAG_DESC", ref description) == 0 && !string.IsNullOrEmpty(StringTrimNul(description)))
                processVariable.SetDeviceType(description);
            else if (dictOnlineDevice.ContainsKey(CurrentConnectDeviceAddr))
                processVariable.SetDeviceType(dictOnlineDevice[CurrentConnectDeviceAddr].deviceTypeName);
        }

        /// <summary>Reads the unit of the process value again.</summary>
        public void UpdateProcessVariableUnit()
        {
            string unit = null;
            if (FieldbusIpcApi.GetParamUnit(fieldbusType, CurrentConnectDeviceAddr, processVariable.Name, ref unit) == 0)
                processVariable.Unit = GetUnitName(Field(unit, 0, 1));
        }

        /// <summary>Starts reading the connected device's process value in the background.</summary>
        public void StartToReadProcessInfo()
        {
            lock (processVariable)
            {
                processReadFailures = 0;
                if (processTimer == null)
                    processTimer = new Timer(o => ReadProcessValue(), null, 0, ProcessReadInterval);
            }
        }

        public void StopToReadProcessInfo()
        {
            lock (processVariable)
            {
                if (processTimer != null)
                    processTimer.Dispose();
                processTimer = null;
            }
        }

        /// <summary>
        /// One read of the process value: FF answers "value,status", PA "status,value". A read sets
        /// the device Online; after more than ReadParamMaxRetryTimes failed reads in a row the
        /// device is offline: it is disconnected and the screens are told.
        /// </summary>
        public void ReadProcessValue()
        {
            byte address = CurrentConnectDeviceAddr;
            string name = processVariable.Name;
            if (address == 0 || string.IsNullOrEmpty(name) || FieldbusModuleIsUpdate || !Monitor.TryEnter(processVariable))
                return;
            try
            {
                string value = null;
                short rc = FieldbusIpcApi.GetParamValue(fieldbusType, address, name, ref value);
                FieldbusDevice device;
                dictOnlineDevice.TryGetValue(address, out device);
                if (rc == 0 && !string.IsNullOrEmpty(value))
                {
                    processReadFailures = 0;
                    byte decimals;
                    if (!dictProcessVariableResolution.TryGetValue(name, out decimals))
                        decimals = Decimals;
                    processVariable.Value = ParamRound(Field(value, 0, 1), decimals);
                    if (string.IsNullOrEmpty(processVariable.Unit))
                        UpdateProcessVariableUnit();
                    if (device != null && device.deviceStatus != DeviceStatus.Connected)
                        device.deviceStatus = DeviceStatus.Online;
                    TriggerFieldbusProcessItemChangedEvent(processVariable);
                }
                else if (rc > 0 && ++processReadFailures > ReadParamMaxRetryTimes)
                {
                    string deviceName = device != null ? device.deviceTypeName : address.ToString();
                    if (device != null)
                        device.deviceStatus = DeviceStatus.DeviceStatus_OffLine;
                    ClearConnectedDevices();
                    if (OnNotifyDeviceOfflineEvent != null)
                        OnNotifyDeviceOfflineEvent(deviceName);
                    TriggerEvent();
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteError(typeof(FieldbusService), "ReadProcessValue: " + e.Message);
            }
            finally
            {
                Monitor.Exit(processVariable);
            }
        }

        #endregion

        #region Text helpers

        /// <summary>
        /// Names a parameter read or write error: 0 (FieldbusModuleErrorID.ErrorReadWrite_RefreshConnect_Error)
        /// with its text in info for an error of the server or the device, ErrorUnknown (0xFF) for any other code.
        /// </summary>
        public byte GetParamReadWriteErrorInfo(short code, ref string info)
        {
            info = GetErrorText(code);
            return (byte)(Enum.IsDefined(typeof(HCI_ERR_CODE), (int)code) && code != 0 ? FieldbusModuleErrorID.ErrorReadWrite_RefreshConnect_Error : FieldbusModuleErrorID.ErrorUnknown);
        }

        /// <summary>The text key of a result code of the comm server.</summary>
        public static string GetErrorText(short code)
        {
            return Enum.IsDefined(typeof(HCI_ERR_CODE), (int)code) ? ((HCI_ERR_CODE)code).ToString() : "HCI_ERR_" + code.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>A number's text with the decimals given (truncate: cut, else round); other text unchanged.</summary>
        public static string ParamRound(string value, byte decimals)
        {
            return ParamRound(value, decimals, false);
        }

        public static string ParamRound(string value, byte decimals, bool truncate)
        {
            decimal number;
            if (value == null || !decimal.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return value;
            decimal scale = (decimal)Math.Pow(10, decimals);
            number = truncate ? decimal.Truncate(number * scale) / scale : decimal.Round(number, decimals, MidpointRounding.AwayFromZero);
            return number.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        /// <summary>The name of a unit that a device gives as its FF unit code; other text unchanged.</summary>
        public static string GetUnitName(string unit)
        {
            string name;
            return unit != null && UnitCodes.TryGetValue(unit.Trim(), out name) ? name : unit;
        }

        private static readonly Dictionary<string, string> UnitCodes = new Dictionary<string, string>
        {
            { "1000", "K" }, { "1001", "°C" }, { "1002", "°F" }, { "1130", "Pa" }, { "1132", "MPa" },
            { "1133", "kPa" }, { "1137", "bar" }, { "1138", "mbar" }, { "1141", "psi" }, { "1211", "mA" },
            { "1240", "V" }, { "1243", "mV" }, { "1342", "%" },
        };

        /// <summary>The quality of an FF status byte (its two high bits).</summary>
        public static string GetValueStatus(byte status)
        {
            switch (status >> 6)
            {
                case 0: return "Bad";
                case 1: return "Uncertain";
                case 2: return "Good(Non Cascade)";
                default: return "Good(Cascade)";
            }
        }

        /// <summary>The label of a parameter of the connected device; its name where it has none.</summary>
        public static string GetLabel(string name)
        {
            FieldbusService service = Entity;
            lock (service.labels)
            {
                string label;
                if (!service.labels.TryGetValue(name, out label))
                {
                    Param param = FieldbusIpcApi.GetParam(service.CurrentConnectDeviceAddr, name);
                    label = param != null && !string.IsNullOrEmpty(param.strLabel) ? param.strLabel : name;
                    service.labels[name] = label;
                }
                return label;
            }
        }

        public static string StringTrimNul(string text)
        {
            return text == null ? string.Empty : text.Replace("\0", string.Empty).Trim();
        }

        /// <summary>The field of a comma list that holds the value on the current bus: ff's on FF, pa's on PA.</summary>
        private static string Field(string list, int ff, int pa)
        {
            string[] fields = (list ?? string.Empty).Split(',');
            int index = fieldbusType == FieldbusType.PA ? pa : ff;
            return (index < fields.Length ? fields[index] : fields[fields.Length - 1]).Trim();
        }

        #endregion

        /// <summary>Stops the background reads and the comm server this service started.</summary>
        public void Dispose()
        {
            StopToReadProcessInfo();
            AsyncWorker.ClearList();
            if (serverProcess != null && !serverProcess.HasExited)
                serverProcess.Kill();
        }
    }

    /// <summary>Reads the HART host and slave that a HART connection of the module reports.</summary>
    public class FieldbusProcessJob
    {
        /// <summary>
        /// Asks the module with a HART command (0x11: identity) at an address; info gets the host's
        /// address, manufacturer, type and id, then the same four of the slave.
        /// </summary>
        public short GetHartProcessInfo(byte command, ref string[] info, FieldbusType type, byte address)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("HartInfo", out answer, type, address, command);
            if (rc == 0 && answer.Length >= 8)
                info = answer;
            return rc;
        }
    }
}
