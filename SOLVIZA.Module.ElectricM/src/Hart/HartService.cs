/*
 * Keeps one HART modem link for the whole process: it polls for a field device, connects to it,
 * and then reads the selected process item over and over on a background XAsyncWorker queue. Each
 * queued read goes through the device description (DD) parameters and updates cached fields such
 * as range values, unit codes and the last process value. Parameter-change events from the device
 * update the same fields. A no-response counter, shared by the read loop and the SDC bridge,
 * decides when the device is declared offline and polling starts again. The SDC section checks the
 * DD library for the device, may swap in a generic identity, starts the SDC module and queues its
 * raw commands on the same worker as the read loop, with connection and process-item changes
 * published through events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.DataLink;
using XmasCE.OS.Async;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.Core;
using SOLVIZA.SDC;
using SDCModule;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Resources;
using XmasCE.OS;
using XmasCE.IO.Log;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Hart
{
    public class HartService
    {
        #region Member

        /// <summary>
        /// Upper bound on the integer digits counted from the URV text. The display resolution is
        /// this value minus the digit count, so a URV with six or more integer digits gets zero
        /// decimals.
        /// </summary>
        private const int DecimalsMaxLen = 6;
        /// <summary>
        /// Decimal places given to each process item when URV is not readable or its text is empty.
        /// </summary>
        public const int DefaultDecimals = 4;

        /// <summary>
        /// Lock object for the double-checked creation of the singleton in Entity.
        /// </summary>
        private static object syncObj = new object();
        private static HartService _Entity = null;
        public static bool HartEntrySensorTirmFlag = false;
        /// <summary>
        /// Last value read for any process item other than LoopCurrent. It stays NaN until a read
        /// succeeds and goes back to NaN after two communication failures in a row.
        /// </summary>
        protected double hartPVValue = double.NaN;      // unit : I
        /// <summary>
        /// The name of this item picks the DD parameter read in each cycle, and SetPVUnit uses it
        /// to pick the unit parameter it writes.
        /// </summary>
        private HartProcessItem proccessItem = HartProcessItem.PV;

        private object _hartSyncObject = new object();

        /// <summary>
        /// Counts failed exchanges in a row. GetHartProcessValue raises and clears it and declares
        /// the device offline at 3. ConnectToSDC refuses to start the SDC module while it is above
        /// zero.
        /// </summary>
        private int _HartNoResponseCount = 0;
        private SOLVIZA.FieldBus.HART.Hart _hart = null;
        private bool _IsHartConnected = false;
        /// <summary>
        /// While false, the next read cycle fetches device information (units, tag, range, sensor
        /// limits) instead of a process value. FreshProccessInfo and StartToReadHart(true) set it
        /// back to false.
        /// </summary>
        private bool _IsHartProcessInfoInitialled = false;

        private string tag = string.Empty;
        private TransferFunctionType transferFunction;
        protected double hartLRV = double.NaN;          // unit : Hart PV Unit
        protected double hartURV = double.NaN;          // unit : Hart PV Unit
        protected double hartLowerLimit = double.NaN;   // unit : Hart output unit
        protected double hartUpperLimit = double.NaN;   // unit : Hart output unit 
        private double sensorLRV;                       // unit : Hart Sensor unit
        private double sensorURV;                       // unit : Hart Sensor unit
        private ushort hartPVUnitID;
        private ushort hartSVUnitID;
        private ushort hartTVUnitID;
        private ushort hartFVUnitID;
        private ushort hartRangUnitID;
        /// <summary>
        /// Static PV unit code used until the device's StaticPVUnit parameter reports a non-zero
        /// code.
        /// </summary>
        private ushort hartStaticPVUnitID = 237;

        /// <summary>
        /// Decimal places per process item for the connected device, keyed by ProcessMenu child
        /// name. It is the same dictionary object stored for that device in DictDeviceResolution.
        /// </summary>
        public Dictionary<string, byte> DictProcessVariableResolution = null;
        protected SDCManager sdcManager = null;

        /// <summary>
        /// Result of the last IsSDCDDExists check. ConnectToSDC reads it to choose between
        /// prompting the user, swapping in a generic identity, or using the device as it is, and
        /// then resets it to Unknown.
        /// </summary>
        private DDFileExistsStatus ddExistsStatus = DDFileExistsStatus.Unknown;

        /// <summary>
        /// Set true by ConnectToSDC when the user cancels the DD prompt; in that case the SDC
        /// module is not started.
        /// </summary>
        public bool ExitLoadDDFlag = false;
        #endregion

        #region Polling
        /// <summary>
        /// SendCommandForSDC waits on this in 200 ms slices until its queued call has run.
        /// </summary>
        private AutoResetEvent _suspendRunningEvent = new AutoResetEvent(false);

        /// <summary>
        /// Runs polling, process reads and SDC commands. The polling and reading entry points clear
        /// the queue before adding their call, while SendCommandForSDC adds its call without
        /// clearing.
        /// </summary>
        public XAsyncWorker AsyncWorker { get; private set; }

        /// <summary>
        /// Inclusive address range scanned by PollingHartDevcieCallBack. Both stay 0 for the
        /// default poll started by StartToPollDevice().
        /// </summary>
        private int _StartPollingAddress = 0;
        private int _EndPollingAddress = 0;

        /// <summary>
        /// Next address to poll. -1 means polling has just been started, which makes the callback
        /// wait 3 s before its first poll.
        /// </summary>
        private int hartPollingAddress = -1;
        /// <summary>
        /// When true, StartToPollDevice() does nothing, and a successful poll does not go on to
        /// start reading.
        /// </summary>
        private bool _PollingDisaEnable = false;
        /// <summary>
        /// In this mode, choosing LoopCurrent stops StartToReadHartProcessInfo from queueing any
        /// read.
        /// </summary>
        private bool _IsHartCommunicatorMode = false;
        #endregion

        #region Constructor
        /// <summary>
        /// The data link is fixed to COM2 and initialized once here. Every user of Entity therefore
        /// shares this Hart object and the one highest-priority worker.
        /// </summary>
        private HartService()
        {
            ADDriverPDUDataLink dl = new ADDriverPDUDataLink("COM2");
            _hart = new SOLVIZA.FieldBus.HART.Hart(dl);
            _hart.Initialize();

            AsyncWorker = new XAsyncWorker(System.Threading.ThreadPriority.Highest);
            DictDeviceResolution = new Dictionary<string, Dictionary<string, byte>>();
        }
        #endregion

        #region Property

        /// <summary>
        /// Decimal tables per device, keyed by the identity string built in GetHartDeviceInfo.
        /// Entries are only added here, so a device seen again reuses the table made on its first
        /// connection.
        /// </summary>
        public Dictionary<string, Dictionary<string, byte>> DictDeviceResolution { get; private set; }

        /// <summary>
        /// The Refresh methods only store values passed in from parameter-change events. They send
        /// nothing to the device.
        /// </summary>
        public void RefreshHartLRV(double value)
        {
            this.HartLRV = value;
        }

        public void RefreshHartURV(double value)
        {
            this.HartURV = value;
        }

        /// <summary>
        /// The SensorLRV setter also copies the value into HartLowerLimit; RefreshSensorURV does
        /// the same for HartUpperLimit.
        /// </summary>
        public void RefreshSensorLRV(double value)
        {
            this.SensorLRV = value;
        }

        public void RefreshSensorURV(double value)
        {
            this.SensorURV = value;
        }

        /// <summary>
        /// The sensor unit code becomes the range unit used by SensorRangeUnit and by the limit
        /// conversion in GetHartRange.
        /// </summary>
        public void RefreshSensorUnit(ushort value)
        {this.HartRangUnitID = value;}

        public void RefreshTransferFuction(TransferFunctionType value) 
        {this.TransferFunction = value; }

        /// <summary>
        /// initial process information item
        /// </summary>
        public void InitialInfo()
        {
            // Clears the parameter status of the online device, if there is one, together with the
            // cached fields below. GetHartDeviceInfo tests IsGood before deciding whether to read
            // each parameter again.
            if (HART.OnlineHartDDDevice != null)
                HART.OnlineHartDDDevice.ClearParamStatus();

            this.Tag = string.Empty;
            // Going through the property refreshes the channel's units even when PV is already
            // selected.
            this.ProccessItem = HartProcessItem.PV;
            // A zero code marks a unit as unknown, so each unit getter consults its DD parameter
            // again on the next access.
            this.HartPVUnitID = this.HartSVUnitID = this.HartTVUnitID = this.HartFVUnitID = 0;
        }

        public void SetHartProcessValue(double value)
        {
            hartPVValue = value;
        }

        public bool IsSDCReady { get; protected set; }

        public bool ISSDCError { get; protected set; }

        public HartProcessItem PreProcessItem { get; set; }

        /// <summary>
        /// Returns true on the first file, in the order the array holds them, whose name starts
        /// with a device revision at or below devRev. For example, with files 0201.fm8 and 0501.fm8
        /// and devRev 3, the name 0201 gives 2, which is at most 3, so the result is true. A name
        /// that doesn't start with two hex digits makes Convert throw, and the whole scan then
        /// returns false.
        /// </summary>
        private bool IsForwardDDExists(System.IO.FileInfo[] ddFileInfos, byte devRev)
        {
            string filePath = string.Empty;
            try
            {
                foreach (System.IO.FileInfo fileInfo in ddFileInfos)
                {
                    string fileName = fileInfo.Name;
                    filePath = fileInfo.FullName;
                    // The first two characters of the file name are read as a hex device revision;
                    // the file name "0A01.fm8" gives 10.
                    int _3byteDevRv = System.Convert.ToInt32(fileName.Substring(0, 2), 16);
                    if (_3byteDevRv <= devRev)
                    {
                        LogHelper.WriteDebug(this.GetType(), "IsForwardDDExists():" + filePath);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(this.GetType(), "IsForwardDDExists() err:" + filePath + "," + ex.Message);
                return false;
            }
            return false;
        }

        public double HartPVValue
        {
            get { return hartPVValue; }
            protected set { hartPVValue = value; }
        }

        public HartProcessItem ProccessItem
        {
            get { return proccessItem; }
            set
            {
                proccessItem = value;
                // The channel units are refreshed on every assignment, even when the value does
                // not change.
                ElectricityM.Entity.HARTChannel.RefreshTVarUnits();
            }
        }

        public string ProccessItemText
        {
            // The enum's description string is used as the key into the localized string table.
            get { return StringsManager.GetString(EnumDescription.GetEnumDescription(ProccessItem)); }
        }

        /// <summary>
        /// The name is parsed without regard to case, so "sv" selects SV. An unknown name, or any
        /// exception thrown by the overload called below, gives false.
        /// </summary>
        public bool SetProccessItem(string item)
        {
            try
            {
                this.SetProccessItem((HartProcessItem)Enum.Parse(typeof(HartProcessItem), item, true));
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool SetProccessItem(HartProcessItem item)
        {
            return SetProccessItem(item, true);
        }

        /// <summary>
        /// Changes the selection only when the device's DD supports the item, then optionally
        /// requeues reading. The return value is false only when the requested change is refused.
        /// With IsRestartToRead false, the new item takes effect at the next cycle that is already
        /// queued.
        /// </summary>
        public bool SetProccessItem(HartProcessItem item, bool IsRestartToRead)
        {
            if (this.ProccessItem != item)
            {
                // LoopCurrent needs no DD menu entry, because its read cycle uses the PV
                // parameter.
                if (item != HartProcessItem.LoopCurrent)
                {
                    if (this.HART.OnlineHartDDDevice == null)
                        return false;
                    // The item is accepted only if the DD has a "ProcessMenu" whose children
                    // include a MethodMenu named like the enum value, ignoring case. Otherwise
                    // nothing changes and no event is raised.
                    if (this.HART.OnlineHartDDDevice.FindMenu("ProcessMenu") == null || this.HART.OnlineHartDDDevice.FindMenu("ProcessMenu").ChildMenuList.FindIndex(m => m.MenuType == MenuType.MethodMenu && m.Name.Equals(item.ToString(), StringComparison.OrdinalIgnoreCase)) == -1)
                        return false;
                }
                this.ProccessItem = item;
                HartProcessItemChangedPublished(HART.OnlineHartDDDevice, item);
            }
            // Reading is requeued even when the item did not change; StartToReadHartProcessInfo
            // clears the queue first.
            if (IsRestartToRead)
            {
                StartToReadHartProcessInfo();
            }

            return true;
        }

        public SOLVIZA.FieldBus.HART.Hart HART
        {
            get { return _hart; }
        }

        public static HartService Entity
        {
            get
            {
                // Double-checked locking: the first null check avoids taking the lock once the
                // instance exists, and the second stops two threads that both saw null from each
                // creating one.
                if (_Entity == null)
                {
                    lock (syncObj)
                    {
                        if (_Entity == null)
                        {
                            _Entity = new HartService();
                        }
                    }
                }
                return _Entity;
            }
        }

        public bool IsHartConnected
        {
            get
            {
                return _IsHartConnected;
            }
        }

        /// <summary>
        /// True here means the device information was read. Setting it runs side effects, so code
        /// that must not republish the connection writes the backing field directly.
        /// </summary>
        public bool IsHartProcessInfoInitialled
        {
            get { return _IsHartProcessInfoInitialled; }
            set
            {
                try
                {
                    _IsHartProcessInfoInitialled = value;
                    if (value)
                    {
                        // The channel range is taken from the limits read with the device
                        // information, so it is set only on the transition to true.
                        ElectricityM.Entity.HARTChannel.SetChannelRange();
                    }
                    // Publishes the connection state with the same value, so setting this to false
                    // also reports the device as disconnected.
                    DeviceConnectedPublished(HART.OnlineDevice, value);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteDebug(typeof(HartService), ex.Message + ex.StackTrace);
                }
            }
        }

        public string Tag
        {
            get { return tag; }
            set
            {
                tag = value;
            }
        }

        public TransferFunctionType TransferFunction
        {
            get { return transferFunction; }
            set
            {
                transferFunction = value;
            }
        }

        /// <summary>
        /// Only RefreshHartLRV changes this inside the class. It holds what the device reported,
        /// not what SetHartLRV requested.
        /// </summary>
        public double HartLRV
        {
            get { return hartLRV; }
            protected set { hartLRV = value; }
        }

        public double HartURV
        {
            get { return hartURV; }
            protected set { hartURV = value; }
        }

        public double HartLowerLimit
        {
            get { return hartLowerLimit; }
            protected set { hartLowerLimit = value; }
        }

        public double HartUpperLimit
        {
            get { return hartUpperLimit; }
            protected set { hartUpperLimit = value; }
        }

        /// <summary>
        /// Each sensor limit is mirrored into the matching Hart lower or upper limit, which
        /// GetHartRange then reports.
        /// </summary>
        public double SensorLRV
        {
            get { return sensorLRV; }
            set
            {
                sensorLRV = value;
                HartLowerLimit = sensorLRV;
            }
        }

        public double SensorURV
        {
            get { return sensorURV; }
            set
            {
                sensorURV = value;
                HartUpperLimit = sensorURV;
            }
        }

        /// <summary>
        /// Lazy read: while the cached code is 0, the getter asks the DD's "PVUnit" enum parameter
        /// and caches any non-zero value. A zero parameter value keeps the cache empty so it is
        /// tried again next time. The SV, TV and FV getters below follow the same pattern with
        /// their own parameters.
        /// </summary>
        public ushort HartPVUnitID
        {
            get
            {
                if (hartPVUnitID == 0)
                {
                    if (this.HART.OnlineHartDDDevice != null)
                    {
                        EnumParam param = this.HART.OnlineHartDDDevice.FindParam("PVUnit") as EnumParam;
                        if (param != null)
                        {
                            ushort unitID = (ushort)param.Value;
                            if (unitID > 0)
                            {
                                hartPVUnitID = unitID;
                                LogHelper.WriteDebug(typeof(HartService), "hartPVUnitID: " + hartPVUnitID);
                            }
                        }
                    }
                }
                return hartPVUnitID;
            }
            set
            {
                // The channel units are refreshed only when the code really changes and PV is the
                // selected item, since the channel shows the unit of the selected item.
                if (hartPVUnitID != value)
                {
                    hartPVUnitID = value;

                    if (ProccessItem == HartProcessItem.PV)
                        ElectricityM.Entity.HARTChannel.RefreshTVarUnits();
                }
            }
        }

        /// <summary>
        /// Maps a HART unit code to a system Unit. When the mapped unit's name is just the decimal
        /// code, the name is replaced with the text from the DD enum table for that code. For
        /// example, code 250 mapped to a Unit named "250" takes the DD table entry for 250 as its
        /// name. The Unit returned by HUnitMaps has its Name changed in place.
        /// </summary>
        private Unit GetHartProcessItemUnit(ushort hartUnitID, string ItemName)
        {
            
            Unit unit = HUnitMaps.GetSystemUnitId(hartUnitID);

            // The DD lookup is attempted only when the mapping produced a placeholder name and a
            // device is online.
            if (unit != null && unit.Name == hartUnitID.ToString() && HART.OnlineHartDDDevice != null)
            {
                EnumParam hartItemParam = HART.OnlineHartDDDevice.FindParam(ItemName) as EnumParam;
                if (hartItemParam != null)
                {
                    if (hartItemParam.Tables.ContainsKey(hartUnitID))
                    {
                        unit.Name =hartItemParam.Tables[hartUnitID];

                        LogHelper.WriteDebug(typeof(HartService), ItemName + " id:" + hartUnitID + " ,name :" + unit.Name);
                    }
                }
            }

            return unit;
        }

        public Unit PVUnit
        {
            get
            {
                // An unknown code gives an empty textual unit rather than null, so callers can
                // always show the result. SVUnit, TVUnit, FVUnit and StaticPVUnit do the same.
                if (HartPVUnitID == 0)
                    return new TextualUnit(string.Empty);

                return GetHartProcessItemUnit(HartPVUnitID, "PVUnit");
            }
        }

        public ushort HartSVUnitID
        {
            get
            {
                if (hartSVUnitID == 0)
                {
                    if (this.HART.OnlineHartDDDevice != null)
                    {
                        EnumParam param = this.HART.OnlineHartDDDevice.FindParam("SVUnit") as EnumParam;
                        if (param != null)
                        {
                            ushort unitID = (ushort)param.Value;
                            if (unitID > 0)
                            {
                                hartSVUnitID = unitID;
                                LogHelper.WriteDebug(typeof(HartService), "hartSVUnitID: " + hartSVUnitID);
                            }
                        }
                    }
                }
                return hartSVUnitID;
            }
            set
            {
                if (hartSVUnitID != value)
                {
                    hartSVUnitID = value;

                    if (ProccessItem == HartProcessItem.SV)
                        ElectricityM.Entity.HARTChannel.RefreshTVarUnits();
                }
            }
        }

        public Unit SVUnit
        {
            get
            {
                if (HartSVUnitID == 0)
                    return new TextualUnit(string.Empty);

                return GetHartProcessItemUnit(HartSVUnitID, "SVUnit");
            }
        }

        public ushort HartTVUnitID
        {
            get
            {
                if (hartTVUnitID == 0)
                {
                    if (this.HART.OnlineHartDDDevice != null)
                    {
                        EnumParam param = this.HART.OnlineHartDDDevice.FindParam("TVUnit") as EnumParam;
                        if (param != null)
                        {
                            ushort unitID = (ushort)param.Value;
                            if (unitID > 0)
                            {
                                hartTVUnitID = unitID;
                                LogHelper.WriteDebug(typeof(HartService), "hartTVUnitID: " + hartTVUnitID);
                            }
                        }
                    }
                }
                return hartTVUnitID;
            }
            set
            {
                if (hartTVUnitID != value)
                {
                    hartTVUnitID = value;

                    if (ProccessItem == HartProcessItem.TV)
                        ElectricityM.Entity.HARTChannel.RefreshTVarUnits();
                }
            }
        }

        public Unit TVUnit
        {
            get
            {
                if (HartTVUnitID == 0)
                    return new TextualUnit(string.Empty);

                return GetHartProcessItemUnit(HartTVUnitID, "TVUnit");
            }
        }

        public ushort HartFVUnitID
        {
            get
            {
                if (hartFVUnitID == 0)
                {
                    if (this.HART.OnlineHartDDDevice != null)
                    {
                        EnumParam param = this.HART.OnlineHartDDDevice.FindParam("FVUnit") as EnumParam;
                        if (param != null)
                        {
                            ushort unitID = (ushort)param.Value;
                            if (unitID > 0)
                            {
                                hartFVUnitID = unitID;
                                LogHelper.WriteDebug(typeof(HartService), "hartFVUnitID: " + hartFVUnitID);
                            }
                        }
                    }
                }
                return hartFVUnitID;
            }
            set
            {
                if (hartFVUnitID != value)
                {
                    hartFVUnitID = value;

                    if (ProccessItem == HartProcessItem.FV)
                        ElectricityM.Entity.HARTChannel.RefreshTVarUnits();
                }
            }
        }

        public Unit FVUnit
        {
            get
            {
                if (HartFVUnitID == 0)
                    return new TextualUnit(string.Empty);

                return GetHartProcessItemUnit(HartFVUnitID, "FVUnit");
            }
        }

        public ushort HartRangUnitID
        {
            get { return hartRangUnitID; }
            set { hartRangUnitID = value; }
        }

        public ushort HartStaticPVUnitID
        {
            // Unlike the other unit getters, this one asks the DD parameter on every access and
            // keeps the last non-zero code, starting from the default 237.
            get
            {
                if (this.HART.OnlineHartDDDevice != null)
                {
                    EnumParam param = this.HART.OnlineHartDDDevice.FindParam("StaticPVUnit") as EnumParam;
                    if (param != null)
                    {
                        ushort unitID = (ushort)param.Value;
                        if (unitID > 0)
                        {
                            hartStaticPVUnitID = unitID;
                        }
                    }
                }
                return hartStaticPVUnitID;
            }
            set
            {
                if (hartStaticPVUnitID != value)
                {
                    hartStaticPVUnitID = value;

                    // Any real change refreshes the channel units, whichever process item is
                    // selected.
                    ElectricityM.Entity.HARTChannel.RefreshTVarUnits();
                }
            }
        }

        public Unit StaticPVUnit
        {
            get
            {
                if (HartStaticPVUnitID == 0)
                {
                    return new TextualUnit(string.Empty);
                }

                return GetHartProcessItemUnit(HartStaticPVUnitID, "StaticPVUnit");
            }
        }

        /// <summary>
        /// The range unit comes straight from the unit map, without the DD name substitution used
        /// for the process item units.
        /// </summary>
        public Unit SensorRangeUnit
        {
            get
            {
                if (hartRangUnitID == 0)
                    return new TextualUnit(string.Empty);

                return HUnitMaps.GetSystemUnitId(hartRangUnitID);
            }
        }

        /// <summary>
        /// Despite its name, this writes the unit of the currently selected process item: the
        /// parameter is "&lt;Item&gt;Unit", for example "SVUnit" when SV is selected. It returns
        /// false when the unit has no HART code, the parameter has no write command, the value is
        /// rejected, the device reports an error, or anything throws, including when no DD device
        /// is online.
        /// </summary>
        public bool SetPVUnit(Unit value)
        {
            try
            {
                ushort hartUnitCode;
                if (HUnitMaps.GetHartUnitId(value.Id, out hartUnitCode))
                {
                    Param param = this.HART.OnlineHartDDDevice.FindParam(this.ProccessItem.ToString() + "Unit");
                    if (param == null || param.WriteCommand == null)
                        return false;
                    // SetValue is applied to the result of Clone() rather than to the parameter
                    // found above, and -1 from SetValue means the value was rejected.
                    Param cloneParam = param.Clone();
                    if (cloneParam.SetValue(hartUnitCode) == -1)
                    {
                        return false;
                    }

                    // Only the device's reply decides success; the cached fields change when the
                    // device later reports the new parameter value.
                    HartError hError = this.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());
                    if (hError.IsNoError)
                    {
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Sends the range unit, URV and LRV together in a single write built on RangeUnit's write
        /// command. Every parameter is looked up and filled in before anything is sent, so any
        /// failure returns false with nothing written.
        /// </summary>
        public bool SetHartRange(float lrv, float urv, Unit unit)
        {
            try
            {
                Param lrvParam = this.HART.OnlineHartDDDevice.FindParam("LRV");
                if (lrvParam == null || lrvParam.WriteCommand == null)
                    return false;
                Param lrvClone = lrvParam.Clone();
                if (lrvClone.SetValue(lrv) == -1)
                {
                    return false;
                }

                Param urvParam = this.HART.OnlineHartDDDevice.FindParam("URV");
                if (urvParam == null || urvParam.WriteCommand == null)
                    return false;
                Param urvClone = urvParam.Clone();
                if (urvClone.SetValue(urv) == -1)
                {
                    return false;
                }

                ushort hartUnitCode;
                Param cloneParam = null;
                // A unit that has no HART code makes the whole call fail, rather than writing the
                // range without a unit.
                if (HUnitMaps.GetHartUnitId(unit.Id, out hartUnitCode))
                {
                    Param param = this.HART.OnlineHartDDDevice.FindParam("RangeUnit");
                    if (param == null || param.WriteCommand == null)
                        return false;
                    cloneParam = param.Clone();
                    if (cloneParam.SetValue(hartUnitCode) == -1)
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }

                // The data items are added in the order unit, URV, LRV, and that is the order used
                // to build the request data of the combined command.
                List<DataItem> dataItems = new List<DataItem>();
                dataItems.Add(new DataItem(cloneParam));
                dataItems.Add(new DataItem(urvClone));
                dataItems.Add(new DataItem(lrvClone));
                HARTCommand crorCommand = new HARTCommand(cloneParam.WriteCommand, dataItems);

                HartError hError = this.HART.OnlineHartDDDevice.SendCommand(crorCommand, crorCommand.GetRequestData());
                if (hError.IsNoError)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Writes LRV alone through its own write command; SetHartURV below does the same for URV.
        /// Both return false on lookup failure, rejection, device error or any exception.
        /// </summary>
        public bool SetHartLRV(float value)
        {
            try
            {
                Param param = this.HART.OnlineHartDDDevice.FindParam("LRV");
                if (param == null || param.WriteCommand == null)
                    return false;
                Param cloneParam = param.Clone();
                if (cloneParam.SetValue(value) == -1)
                {
                    return false;
                }

                HartError hError = this.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());
                if (hError.IsNoError)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        public bool SetHartURV(float value)
        {
            try
            {
                Param param = this.HART.OnlineHartDDDevice.FindParam("URV");
                if (param == null || param.WriteCommand == null)
                    return false;
                Param cloneParam = param.Clone();
                if (cloneParam.SetValue(value) == -1)
                {
                    return false;
                }

                HartError hError = this.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());
                if (hError.IsNoError)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Sends the transfer function as its integer enum value. The local TransferFunction is
        /// updated only after the device accepts the write.
        /// </summary>
        public bool SetTransferFunction(TransferFunctionType value)
        {
            try
            {
                Param param = this.HART.OnlineHartDDDevice.FindParam("TransferFunction");
                if (param == null || param.WriteCommand == null)
                    return false;
                Param cloneParam = param.Clone();
                if (cloneParam.SetValue((int)value) == -1)
                {
                    return false;
                }

                HartError hError = this.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());
                if (hError.IsNoError)
                {
                    TransferFunction = value;
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Reports the cached range and PV unit as they are and always returns true, even while the
        /// values are still NaN.
        /// </summary>
        public bool GetHartRange(out float lrv, out float urv, out Unit unit)
        {
            lrv = (float)HartLRV;
            urv = (float)HartURV;
            unit = PVUnit;

            return true;
        }

        /// <summary>
        /// Fills every output first and then returns false if the sensor range unit or the PV unit
        /// is unknown. In that case lower and upper are left in the sensor unit, unconverted.
        /// </summary>
        public bool GetHartRange(out float lrv, out float urv, out float lower, out float upper, out Unit unit)
        {
            lrv = (float)HartLRV;
            urv = (float)HartURV;
            lower = (float)HartLowerLimit;
            upper = (float)HartUpperLimit;
            unit = PVUnit;

            if (HartRangUnitID == 0 || HartPVUnitID == 0)
                return false;

            // The sensor limits are kept in the sensor range unit, so when that code differs from
            // the PV unit code they are converted into the PV unit to match LRV and URV.
            if (HartRangUnitID != HartPVUnitID)
            {
                lower = Units.Convert((float)HartLowerLimit, SensorRangeUnit, PVUnit);
                upper = Units.Convert((float)HartUpperLimit, SensorRangeUnit, PVUnit);
            }

            return true;
        }
        #endregion

        #region Function
        /// <summary>
        /// Checks whether the device still responds, by reading PercentOfRange.
        /// </summary>
        public bool HartCommunicationTest()
        {
            // In offline edit mode, while the SDC main form has not been flagged to exit, the test
            // passes without any bus traffic.
            if (sdcManager != null && sdcManager.GetDeviceEditMode() == DeviceEditMode.Offline)
            {
                if (!SDCManager.ExitSdcMainFormFlag)
                {
                    return true;
                }
            }
            Param param = this.HART.OnlineHartDDDevice.FindParam("PercentOfRange");
            HartError hError = this.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);
            // Only a communication failure counts as no response; any other error code still
            // proves the device answered.
            if (hError.ErrorCode == HartErrorCode.CommunicationFail)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// One read cycle, queued by StartToReadHartProcessInfo. Until device information has been
        /// read, it reads that information instead of a process value. After that, it reads the
        /// selected item's parameter and stores the value. Failures add to the no-response counter,
        /// and at 3 the device is dropped and polling restarts.
        /// </summary>
        private void GetHartProcessValue(XAsyncCall call, out XAsyncCallResult callResult)
        {
			string itemName = ProccessItem.ToString();
            double value = double.NaN;

            callResult = XAsyncCallResult.Null;

            if (!_IsHartProcessInfoInitialled)
            {
                callResult = GetHartDeviceInfo();
                // Reading the device information failed. The communication test decides whether
                // this counts as no response or whether the cycle can carry on as initialized
                // anyway.
                if (callResult == XAsyncCallResult.Null)
                {
                    if (!HartCommunicationTest())
                    {
                        _HartNoResponseCount++;
                    }
                    else
                    {
                        _HartNoResponseCount = 0;
                        // Set through the property so the channel range is set and the device is
                        // published as connected.
                        this.IsHartProcessInfoInitialled = true;
                    }
                }
                else
                {
                    _HartNoResponseCount = 0;
                    // GetHartDeviceInfo has already set the property, so only the field is set
                    // here.
                    _IsHartProcessInfoInitialled = true;
                }
            }
            else
            {
                try
                {
					// LoopCurrent has no parameter of its own, so the cycle reads PV, but the
					// result is not stored as the process value.
					if (ProccessItem == HartProcessItem.LoopCurrent)
                        itemName = HartProcessItem.PV.ToString();

                    Param param = this.HART.OnlineHartDDDevice.FindParam(itemName);
                    HartError hErr = HartError.NoError;
                    // The read command is sent with request data only when its request defines
                    // items; otherwise it is sent with none.
                    if (param.ReadCommand.Request != null && param.ReadCommand.Request.Count > 0)
                    {
                        hErr = this.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, param.ReadCommand.GetRequestData());
                    }
                    else
                    {
                        hErr = this.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);
                    }
                    if (hErr.IsNoError)
                    {
                        // The parameter's text form is parsed back to a number; a text that does
                        // not parse throws FormatException, which the catch below does not handle.
                        value = double.Parse(param.ToString());
                        callResult = XAsyncCallResult.Completed;
                        _HartNoResponseCount = 0;

                        if (ProccessItem != HartProcessItem.LoopCurrent)
                            SetHartProcessValue(value);
                    }
                    // On a communication failure the device is tested once more. Take three cycles
                    // that each fail both the read and the test: the counter goes to 1, then 2
                    // (storing NaN), then 3, which triggers the offline handling below.
                    if (hErr.ErrorCode == HartErrorCode.CommunicationFail)
                    {
                        if (!HartCommunicationTest())
                        {
                            _HartNoResponseCount++;
                            if (_HartNoResponseCount >= 2)
                            {
                                if (ProccessItem != HartProcessItem.LoopCurrent)
                                    SetHartProcessValue(value);
                            }
                        }
                        else
                        {
                            // The read failed but the test got an answer, so the cycle completes
                            // with 0 stored as the value.
                            value = 0;
                            callResult = XAsyncCallResult.Completed;
                            _HartNoResponseCount = 0;

                            if (ProccessItem != HartProcessItem.LoopCurrent)
                                SetHartProcessValue(value);
                        }
                    }
                    else
                    {
                        // Any other outcome, including a successful read, proves the device is
                        // there, so the counter starts over.
                        _HartNoResponseCount = 0;
                    }
                }
                catch (HartException)
                {
                    callResult = XAsyncCallResult.Null;
                }
            }
            // The offline steps run under the device lock: notify listeners, detach parameter
            // events, publish the disconnect, drop every connected device, clear the counter, and
            // restart the default polling.
            if (_HartNoResponseCount >= 3)
            {
                lock (HART.DeviceLocker)
                {
					TriggerOnNotifyDeviceOfflineEventHandler(HART.OnlineDevice.DeviceType);
					RegisterParamsEvent(false);
					DeviceConnectedPublished(HART.OnlineDevice, false);
                    HART.ClearAllConnectedDevices();
                    _HartNoResponseCount = 0;
                    StartToPollDevice();
                }
            }
            else
            {
                // While the active channel is not the HART channel, every cycle republishes the
                // disconnected state, which also resets the cached process information.
                if (IsHartConnected == false)
                {
                    DeviceConnectedPublished(HART.OnlineDevice, false);
                }
            }
        }

        /// <summary>
        /// Reads, in order, PVUnit, RangeUnit, Tag, the range, and the sensor limits. Each read is
        /// skipped when the parameter is already good, and the method stops with Null at the first
        /// failed read, leaving later parameters unread. On success it also builds the decimal
        /// table for the device and marks the information as read.
        /// </summary>
        private XAsyncCallResult GetHartDeviceInfo()
        {
            XAsyncCallResult callResult = XAsyncCallResult.Null;

            try
            {
                Param cPVUnit = this.HART.OnlineHartDDDevice.FindParam("PVUnit");
                if (!cPVUnit.IsGood)
                {
                    HartError hErr = this.HART.OnlineHartDDDevice.SendCommand(cPVUnit.ReadCommand, null);
                    if (!hErr.IsNoError)
                    {
                        return callResult;
                    }
                }

                Param cRangeUnit = this.HART.OnlineHartDDDevice.FindParam("RangeUnit");
                if (!cRangeUnit.IsGood)
                {
                    HartError hErr = this.HART.OnlineHartDDDevice.SendCommand(cRangeUnit.ReadCommand, null);
                    if (!hErr.IsNoError)
                    {
                        return callResult;
                    }
                }

                Param paramT = this.HART.OnlineHartDDDevice.FindParam("Tag");
                if (!paramT.IsGood)
                {
                    HartError hErr = this.HART.OnlineHartDDDevice.SendCommand(paramT.ReadCommand, null);
                    if (!hErr.IsNoError)
                    {
                        return callResult;
                    }
                }

                Param lrvParam = this.HART.OnlineHartDDDevice.FindParam("LRV");
                Param urvParam = this.HART.OnlineHartDDDevice.FindParam("URV");
                // Only LRV's read command is sent when either range value is not good, and URV's
                // status is then used as it is for the resolution below.
                if (!lrvParam.IsGood || !urvParam.IsGood)
                {
                    HartError hErr = this.HART.OnlineHartDDDevice.SendCommand(lrvParam.ReadCommand, null);
                    if (!hErr.IsNoError)
                    {
                        return callResult;
                    }
                }

                // A device without a "ProcessMenu" in its DD gets no decimal table;
                // DictProcessVariableResolution keeps whatever it held before.
                HartMenu hartProcessMenu = this.HART.OnlineHartDDDevice.FindMenu("ProcessMenu");

                if (hartProcessMenu != null)
                {
                    UniqueIdentifier id = this.HART.OnlineHartDDDevice.IdentifierInfo;
                    // The key is every identity field in lowercase hex, joined by underscores, so
                    // each physical device gets its own table.
                    string devpath = string.Format("{0:x}_{1:x}_{2:x}_{3:x}_{4:x}_{5:x}_{6:x}", id.Manufacture_ID, id.Device_Type, id.Universal_Revision, id.Device_Revision, id.Software_Revision, id.Hardware_Revision, id.Device_ID);
                    if (DictDeviceResolution.ContainsKey(devpath))
                    {
                        DictProcessVariableResolution = DictDeviceResolution[devpath];
                    }
                    else
                    {
                        DictProcessVariableResolution = new Dictionary<string, byte>();
                        // The resolution counts the characters before the decimal point of the URV
                        // text, the whole text when there is no point, capped at 6. So "100.5"
                        // gives 6 - 3 = 3 decimals, "20" gives 4, "-1.25" gives 4 because the sign
                        // counts, and "1234567.8" gives 0.
                        int Resolution = HartService.DefaultDecimals;
                        int count = 0;
                        if (urvParam.IsGood)
                        {
                            string resultStr = urvParam.ToString();
                            if (!string.IsNullOrEmpty(resultStr))
                            {
                                if (resultStr.Contains("."))
                                    count = resultStr.IndexOf('.');
                                else
                                    count = resultStr.Length;
                                if (count > HartService.DecimalsMaxLen)
                                    count = HartService.DecimalsMaxLen;
                                Resolution = HartService.DecimalsMaxLen - count;
                            }
                        }
                        else
                            LogHelper.WriteInfo(GetType(), "urvParam status is bad!");

                        // PVAO is fixed at 4 decimals and PercentOfRange at 2; every other process
                        // item uses the resolution worked out from URV.
                        foreach (HartMenu subMenu in hartProcessMenu.ChildMenuList)
                        {
                            if (subMenu.Name == "PVAO")
                                DictProcessVariableResolution.Add(subMenu.Name, 4);
                            else if (subMenu.Name == "PercentOfRange")
                                DictProcessVariableResolution.Add(subMenu.Name, 2);
                            else
                                DictProcessVariableResolution.Add(subMenu.Name, (byte)Resolution);
                        }
                        DictDeviceResolution.Add(devpath, DictProcessVariableResolution);
                    }


                }
                Param sensorLowerLimitParam = this.HART.OnlineHartDDDevice.FindParam("SensorLowerLimit");
                Param sensorUpperLimitParam = this.HART.OnlineHartDDDevice.FindParam("SensorUpperLimit");
                // As with the range, a single read command, the lower limit's, is sent when either
                // sensor limit is not good.
                if (!sensorLowerLimitParam.IsGood || !sensorUpperLimitParam.IsGood)
                {
                    HartError hErr = this.HART.OnlineHartDDDevice.SendCommand(sensorLowerLimitParam.ReadCommand, null);
                    if (!hErr.IsNoError)
                    {
                        return callResult;
                    }
                }

                callResult = XAsyncCallResult.Completed;
                // Set through the property, which sets the channel range and publishes the device
                // as connected.
                IsHartProcessInfoInitialled = true;
            }
            catch (HartException)
            {
                callResult = XAsyncCallResult.Null;
            }

            return callResult;
        }

        private void Param_OnParamsValueChangedEvent(HartDDDevice device, Param param)
        {
            // Called for parameter changes reported by the online device. Any exception, such as a
            // value that does not parse or a parameter that is not an EnumParam, is swallowed, and
            // the change is then ignored.
            try
            {
                // Names are matched without regard to case or surrounding spaces.
                switch (param.Name.ToLower().Trim())
                {
                    case "tag":
                        Tag = param.ToString();
                        break;

                    case "transferfunction":
                        EnumParam enumParam = param as EnumParam;
                        // The transfer function is taken from the enum value when the parameter is
                        // an EnumParam, and from its text otherwise.
                        if (enumParam != null)
                            RefreshTransferFuction((TransferFunctionType)enumParam.Value);                            
                        else
                            RefreshTransferFuction((TransferFunctionType)int.Parse(param.ToString()));
                        break;

                    case "lrv":
                        RefreshHartLRV(float.Parse(param.ToString()));
                        break;

                    case "urv":
                        RefreshHartURV(float.Parse(param.ToString()));
                        break;

                    case "sensorlowerlimit":
                        RefreshSensorLRV(float.Parse(param.ToString()));
                        break;

                    case "sensorupperlimit":
                        RefreshSensorURV(float.Parse(param.ToString()));
                        break;

                    case "sensorunit":
                        RefreshSensorUnit((ushort)((EnumParam)param).Value);
                        break;

                    case "pvunit":
                    case "rangeunit":
                        // A RangeUnit change is treated as a PV unit change too, and both force
                        // the next read cycle to fetch the device information again.
                        PVUnitParam_OnParamValueChangedEvent(param, HartProcessItem.PV);
                        FreshProccessInfo();                        
                        break;

                    case "svunit":
                        PVUnitParam_OnParamValueChangedEvent(param, HartProcessItem.SV);
                        break;

                    case "tvunit":
                        PVUnitParam_OnParamValueChangedEvent(param, HartProcessItem.TV);
                        break;

                    case "fvunit":
                        PVUnitParam_OnParamValueChangedEvent(param, HartProcessItem.FV);
                        break;

                    case "staticpvunit":
                        LogHelper.WriteInfo(GetType(), "Param_OnParamsValueChangedEvent():param.Name = staticpvunit");
                        PVUnitParam_OnParamValueChangedEvent(param, HartProcessItem.StaticPV);
                        break;

                    default:;
                        break;
                }
            }
            catch { }

        }

        /// <summary>
        /// Copies a reported unit code into the unit property of the given item; the setter raises
        /// the unit refresh only when the code changes. PVAO and PercentOfRange have no unit of
        /// their own here.
        /// </summary>
        private void PVUnitParam_OnParamValueChangedEvent(Param param, HartProcessItem item)
        {
            // The cast throws when the parameter is not an EnumParam; the caller's catch absorbs
            // it.
            ushort unitCode = (ushort)((EnumParam)param).Value;

            switch (item)
            {
                case HartProcessItem.PV:
                    HartPVUnitID = unitCode;
                    break;

                case HartProcessItem.SV:
                    HartSVUnitID = unitCode;
                    break;

                case HartProcessItem.TV:
                    HartTVUnitID = unitCode;
                    break;

                case HartProcessItem.FV:
                    HartFVUnitID = unitCode;
                    break;

                case HartProcessItem.StaticPV:
                    LogHelper.WriteInfo(GetType(), "PVUnitParam_OnParamValueChangedEvent():item = StaticPV,HartUnitCode = " + unitCode);
                    HartStaticPVUnitID = unitCode;
                    break;
                case HartProcessItem.PVAO:
                    break;
                case HartProcessItem.PercentOfRange:
                    break;
            }
        }

        /// <summary>
        /// Removing the handler before adding it means two registrations in a row still leave a
        /// single subscription. False detaches it, as done when the device goes offline.
        /// </summary>
        public void RegisterParamsEvent(bool value)
        {
            if (value)
            {
                HART.OnlineHartDDDevice.OnParamChanged -= Param_OnParamsValueChangedEvent;
                HART.OnlineHartDDDevice.OnParamChanged += Param_OnParamsValueChangedEvent;
            }
            else
            {
                HART.OnlineHartDDDevice.OnParamChanged -= Param_OnParamsValueChangedEvent;
            }
        }
        #endregion

        #region SDC

        /// <summary>
        /// Fallback for extended device types: it looks in the folder named after only the low byte
        /// of the type, and there it accepts only an older-or-equal DD revision. For example, type
        /// 0x1234 is looked up in "&lt;manufacturer&gt;/0034". A missing folder or no matching
        /// revision gives Not_Exists.
        /// </summary>
        private DDFileExistsStatus GetHART5DDExistsStatus(string mfcIdDDFilePath, ushort devType, byte devRev)
        {
            string dirPath = string.Format("{0}/{1:X4}", mfcIdDDFilePath, devType & 255);
            DirectoryInfo devTypeFolder = new DirectoryInfo(dirPath);

            if (!devTypeFolder.Exists)
            {
                return DDFileExistsStatus.Not_Exists;
            }

            string fileNamePattern = "*.fm?";
            FileInfo[] ddFileInfos = devTypeFolder.GetFiles(fileNamePattern);

            if (ddFileInfos.Length == 0)
            {
                return DDFileExistsStatus.Not_Exists;
            }
            if (!IsForwardDDExists(ddFileInfos, devRev))
            {
                return DDFileExistsStatus.Not_Exists;
            }

            return DDFileExistsStatus.ForwardDDExists;
        }

        /// <summary>
        /// Looks for a DD in "&lt;root&gt;/&lt;manufacturer as 6 hex digits&gt;/&lt;type as 4 hex
        /// digits&gt;". A file whose name starts with the exact device revision gives Exists. For a
        /// type above 0xFF, a missing folder or file falls back to the low-byte folder. For a
        /// smaller type, an older revision in the same folder gives ForwardDDExists.
        /// </summary>
        private DDFileExistsStatus GetDeviceDescriptionStatus(string rootPath, ushort mfcId, ushort devType, byte devRev)
        {
            string mfcIdPath = string.Format("{0}/{1:X6}", rootPath, mfcId);
            string dirPath = string.Format("{0}/{1:X4}", mfcIdPath, devType);
            DirectoryInfo devTypeFolder = new DirectoryInfo(dirPath);

            if (!devTypeFolder.Exists)
            {
                if (devType > 0xFF)
                {
                    return GetHART5DDExistsStatus(mfcIdPath, devType, devRev);
                }
                else
                {
                    return DDFileExistsStatus.Not_Exists;
                }
            }

            // Files are matched by name, starting with the revision in two hex digits; revision 3
            // gives the pattern "03??.fm?".
            string fileNamePattern = string.Format("{0:X2}??.fm?", devRev);
            FileInfo[] ddFileInfos = devTypeFolder.GetFiles(fileNamePattern);
            if (ddFileInfos.Length == 0)
            {
                if (devType > 0xFF)
                {
                    return GetHART5DDExistsStatus(mfcIdPath, devType, devRev);
                }
                else
                {
                    ddFileInfos = devTypeFolder.GetFiles("*.fm?");
                    if (ddFileInfos.Length == 0)
                    {
                        return DDFileExistsStatus.Not_Exists;
                    }
                    if (IsForwardDDExists(ddFileInfos, devRev))
                    {
                        return DDFileExistsStatus.ForwardDDExists;
                    }
                    else
                    {
                        return DDFileExistsStatus.Not_Exists;
                    }
                }
            }

            return DDFileExistsStatus.Exists;
        }

        /// <summary>
        /// Asks the user what to do when the DD is not an exact match, and returns the identity to
        /// hand to the SDC module. Cancel sets exitFlag and returns the identity unchanged. OK with
        /// no DD swaps in the generic identity. OK with an older DD keeps the device's own
        /// identity.
        /// </summary>
        private DeviceIdentity StartDeviceDescriptionOption(string deviceLibPath, DeviceIdentity devID, ref bool exitFlag)
        {
            string devInfo = string.Empty;
            ushort deviceType = devID.wDeviceType;
            // Types above 0xFF are reduced to their low byte for devices whose universal revision
            // is below 7. For example, 0x1234 with revision 5 is looked up as 0x0034, while the
            // same type with revision 7 stays 0x1234.
            if (devID.wDeviceType > 0xFF && devID.cUniversalRev < 7)
            {
                deviceType = (ushort)(devID.wDeviceType & 0xFF);
            }

            devInfo = string.Format("({0:X6}\\{1:X4}\\{2:X2})", devID.wManufacturer, deviceType, devID.cDeviceRev);
            DDFileExistsStatus ddStatus = GetDeviceDescriptionStatus(deviceLibPath, devID.wManufacturer, deviceType, devID.cDeviceRev);
            if (ddStatus != DDFileExistsStatus.Exists)
            {
                String msg = string.Empty;
                if (ddStatus == DDFileExistsStatus.Not_Exists)
                {
                    msg = StringsManager.GetString("SDC_DD_Generic_Enable_Notice");
                }
                else if (ddStatus == DDFileExistsStatus.ForwardDDExists)
                {
                    msg = StringsManager.GetString("SDC_DD_Forward_Compatbility_Notice");
                }

                String budyMessage = string.Format(msg, devInfo);

                LogHelper.WriteDebug(this.GetType(), budyMessage);

                DialogResult result = GlobalPopupManager.ShowMessagePopup(budyMessage,
                                                                          StringsManager.GetString(
                                                                              "SDC_HART_Setup"),
                                                                          MessageBoxButtons.OKCancel,
                                                                          MessageBoxIcon.Question);

                if (result == DialogResult.Cancel)
                {
                    exitFlag = true; //middle Exit
                }
                else if (ddStatus == DDFileExistsStatus.Not_Exists)
                {
                    exitFlag = false; //next 
                    devID.wManufacturer = 0x000026;
                    devID.wDeviceType = 0x0080;

                    if (devID.cDeviceRev < 5)
                    {
                        devID.cDeviceRev = 5;
                    }
                    else if (devID.cDeviceRev > 7)
                    {
                        devID.cDeviceRev = 7;
                    }
                }
            }

            return devID;
        }

        /// <summary>
        /// Applies the same generic substitution and clamp as StartDeviceDescriptionOption, without
        /// asking, for the case where IsSDCDDExists has already found no DD.
        /// </summary>
        private DeviceIdentity GetUniversalDeviceDescriptionOption(DeviceIdentity devID)
        {
            devID.wManufacturer = 0x000026;
            devID.wDeviceType = 0x0080;

            if (devID.cDeviceRev < 5)
            {
                devID.cDeviceRev = 5;
            }
            else if (devID.cDeviceRev > 7)
            {
                devID.cDeviceRev = 7;
            }

            return devID;
        }

        /// <summary>
        /// Checks the DD library for the online device in the same way as
        /// StartDeviceDescriptionOption. It stores the status for ConnectToSDC, and when there is
        /// no exact match it returns false with a formatted message and title for the caller to
        /// show.
        /// </summary>
        public bool IsSDCDDExists(out string title, out string msg)
        {
            msg = string.Empty;
            title = string.Empty;
            string deviceLibPath = FilePath.SDCard + "/HCF/DDL/Library";
            DeviceIdentity devID = ConvertT01DeviceIdentity(this.HART.OnlineHartDDDevice);
            string ddInfo = string.Empty;
            ushort deviceType = devID.wDeviceType;
            if (devID.wDeviceType > 0xFF && devID.cUniversalRev < 7)
            {
                deviceType = (ushort)(devID.wDeviceType & 0xFF);
            }
            ddInfo = string.Format("({0:X6}\\{1:X4}\\{2:X2})", devID.wManufacturer, deviceType, devID.cDeviceRev);
            LogHelper.WriteInfo(this.GetType(), "ddInfo:" + ddInfo);
            ddExistsStatus = GetDeviceDescriptionStatus(deviceLibPath, devID.wManufacturer, deviceType, devID.cDeviceRev);
            if (ddExistsStatus != DDFileExistsStatus.Exists)
            {
                if (ddExistsStatus == DDFileExistsStatus.Not_Exists)
                {
                    msg = StringsManager.GetString("SDC_DD_Generic_Enable_Notice");
                }
                else if (ddExistsStatus == DDFileExistsStatus.ForwardDDExists)
                {
                    msg = StringsManager.GetString("SDC_DD_Forward_Compatbility_Notice");
                }

                msg = string.Format(msg, ddInfo);
                title = StringsManager.GetString("SDC_HART_Setup");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on replies to HART commands 3 and 2 before the SDC module sees them. Each holds two
        /// 4-byte floats: bytes 0–3 and 5–8 for command 3, and bytes 0–3 and 4–7 for command 2.
        /// When the first float, read with its bytes reversed, falls outside 3.2..25 but read as
        /// stored falls inside, both floats are rewritten in reversed byte order in the caller's
        /// buffer. Any other reply is left untouched.
        /// </summary>
        private void HartFrameAnalysis(byte commandNo, IntPtr receivedData, byte receivedDataCount)
        {
            try
            {
                // Command 3 needs at least 9 bytes, and only the first 9 are examined; command 2
                // must be exactly 8 bytes.
                if (commandNo == 3 && receivedDataCount >= 9)
                {
                    byte[] cmd3Data = new byte[9];
                    Marshal.Copy(receivedData, cmd3Data, 0, 9);

                    byte[] bDataPV = new byte[4];
                    byte[] bDataLoop = new byte[4];
                    Buffer.BlockCopy(cmd3Data, 0, bDataPV, 0, 4);
                    Buffer.BlockCopy(cmd3Data, 5, bDataLoop, 0, 4);
                    float tempPV = BitConverter.ToSingle(bDataPV.Reverse().ToArray(), 0);
                    // The window 3.2..25 is the only test used to decide which byte order is
                    // right; a value outside it in both orders leaves the reply as received.
                    if (tempPV > 25 || tempPV < 3.2)
                    {
                        tempPV = BitConverter.ToSingle(bDataPV, 0);
                        if (tempPV <= 25 && tempPV >= 3.2)
                        {
                            Buffer.BlockCopy(bDataPV.Reverse().ToArray(), 0, cmd3Data, 0, 4);
                            Buffer.BlockCopy(bDataLoop.Reverse().ToArray(), 0, cmd3Data, 5, 4);

                            // Copies the corrected bytes back into the unmanaged receive buffer
                            // that the SDC module reads.
                            Marshal.Copy(cmd3Data, 0, receivedData, 9);
                        }
                    }
                }
                else if (commandNo == 2 && receivedDataCount == 8)
                {
                    byte[] cmd2Data = new byte[receivedDataCount];
                    Marshal.Copy(receivedData, cmd2Data, 0, receivedDataCount);

                    byte[] byData = new byte[4];
                    byte[] byPercent = new byte[4];
                    Buffer.BlockCopy(cmd2Data, 0, byData, 0, 4);
                    Buffer.BlockCopy(cmd2Data, 4, byPercent, 0, 4);
                    float tempData = BitConverter.ToSingle(byData.Reverse().ToArray(), 0);
                    if (tempData > 25 || tempData < 3.2)
                    {
                        tempData = BitConverter.ToSingle(byData, 0);
                        if (tempData <= 25 && tempData >= 3.2)
                        {
                            Buffer.BlockCopy(byData.Reverse().ToArray(), 0, cmd2Data, 0, 4);
                            Buffer.BlockCopy(byPercent.Reverse().ToArray(), 0, cmd2Data, 4, 4);

                            Marshal.Copy(cmd2Data, 0, receivedData, receivedDataCount);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine("==========LoopCurrent error proc execute Exception=======");
            }
        }

        /// <summary>
        /// Starts the SDC module online for the connected device. It registers the communication
        /// test and the raw command bridge, sets the DD library path and language, and picks the
        /// identity according to the stored DD status. IsSDCReady is true only if the module
        /// starts.
        /// </summary>
        public void ConnectToSDC()
        {
            if (sdcManager == null)
            {
                sdcManager = SDCManager.Entity;
            }

            if (sdcManager != null)
            {
                IsSDCReady = false;
                ISSDCError = false;
                // While the read loop is counting failures, the module is not started and
                // IsSDCReady stays false.
                if (_HartNoResponseCount > 0)
                {
                    return;
                }
                // Removing before adding keeps a single subscription across repeated connects.
                sdcManager.OnCommunicationTestEvent -= HartCommunicationTest;
                sdcManager.OnCommunicationTestEvent += HartCommunicationTest;
                sdcManager.DeviceLibPath = FilePath.SDCard + "/HCF/DDL/Library";
                sdcManager.CommModule.SendCommandSyncEvent = SendCommandForSDC;

                string lang = Helper.GetHARTCommunicatorLanguageName();
                // The device language uses the first two letters of the communicator language;
                // Japanese is mapped to English.
                if (lang.Substring(0, 2).Equals("Ja", StringComparison.OrdinalIgnoreCase))
                {
                    sdcManager.DeviceLanguage = "|en zz|";
                }
                else
                {
                    sdcManager.DeviceLanguage = "|" + lang.Substring(0, 2) + " zz|";
                }

                LogHelper.WriteDebug(this.GetType(), "HARTCommunicatorLanguage : " + sdcManager.DeviceLanguage);

                sdcManager.DeviceID = ConvertT01DeviceIdentity(this.HART.OnlineHartDDDevice);
                sdcManager.SetDeviceEditModeOnline();

                // With no prior IsSDCDDExists check, the status is worked out here with a prompt;
                // a cancel returns with the module not started.
                if (ddExistsStatus == DDFileExistsStatus.Unknown)
                {
                  ExitLoadDDFlag = false;
                  sdcManager.DeviceID = StartDeviceDescriptionOption(sdcManager.DeviceLibPath, sdcManager.DeviceID, ref ExitLoadDDFlag);
                  ddExistsStatus = DDFileExistsStatus.Unknown;
                  if (ExitLoadDDFlag) return;
                }
                else if (ddExistsStatus == DDFileExistsStatus.Not_Exists)
                {
                  sdcManager.DeviceID = GetUniversalDeviceDescriptionOption(sdcManager.DeviceID);
                }

                // The status is consumed here, so the next connect checks the library again.
                ddExistsStatus = DDFileExistsStatus.Unknown;

                try
                {
                  // An exception from StartUpSDCModule is only logged, and IsSDCReady then stays
                  // false.
                  if (sdcManager.StartUpSDCModule())
                  {
                    IsSDCReady = true;
                  }
                  else
                  {
                    IsSDCReady = false;
                  }
                }
                catch (Exception ex)
                {
                  LogHelper.WriteInfo(GetType(), string.Format("sdcManager.StartUpSDCModule() exception : {0}", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Starts the SDC module in offline edit mode for a given identity, without the DD library
        /// check. In this mode both HartCommunicationTest and SendCommandForSDC return without
        /// touching the bus.
        /// </summary>
        public void ConnectToSdcOffline(DeviceIdentity deviceID)
        {
            if (sdcManager == null)
            {
                sdcManager = SDCManager.Entity;
            }

            if (sdcManager != null)
            {
                IsSDCReady = false;
                ISSDCError = false;
                sdcManager.OnCommunicationTestEvent -= HartCommunicationTest;
                sdcManager.OnCommunicationTestEvent += HartCommunicationTest;
                sdcManager.DeviceLibPath = FilePath.SDCard + "/HCF/DDL/Library";
                sdcManager.CommModule.SendCommandSyncEvent = SendCommandForSDC;

                String lang = Helper.GetHARTCommunicatorLanguageName();
                if (lang.Substring(0, 2).Equals("Ja", StringComparison.OrdinalIgnoreCase))
                {
                    sdcManager.DeviceLanguage = "|en zz|";
                }
                else
                {
                    sdcManager.DeviceLanguage = "|" + lang.Substring(0, 2) + " zz|";
                }

                LogHelper.WriteDebug(this.GetType(), "HARTCommunicatorLanguage : " + sdcManager.DeviceLanguage);

                sdcManager.DeviceID = deviceID;
                sdcManager.SetDeviceEditModeOffline();

                if (sdcManager.StartUpSDCModule())
                {
                    IsSDCReady = true;
                }
                else
                {
                    IsSDCReady = false;
                }
            }
        }

        /// <summary>
        /// Runs the SDC main form on its own foreground thread. When the form closes, the thread
        /// checks that the same device still answers at its polling address; if not, it looks at
        /// the address the SDC module reports and restarts polling. If the device does answer, the
        /// cached device state is rebuilt and the previous process item is restored.
        /// </summary>
        public void ShowSDCForm()
        {
            if (sdcManager != null)
            {
                ThreadStart fn = delegate
                    {
                        try
                        {
                            // The current polling address is passed to the SDC module, which may
                            // change it while its form runs.
                            if (HART != null && HART.OnlineHartDDDevice != null)
                            {
                                SDCModule.SDCModule.SDCInstance.DevicePollingAddr = HART.OnlineHartDDDevice.PollingAddress;
                                LogHelper.WriteInfo(this.GetType(), string.Format("PollAddr {0} ", SDCModule.SDCModule.SDCInstance.DevicePollingAddr));

                            }

                            sdcManager.RunSDCMainForm();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteInfo(this.GetType(), string.Format("HartChannel ShowSDCForm thread got exception {0}", ex.ToString()));
                        }
                        finally
                        {
                            try
                            {
                                HartDDDevice hDevice = HART.OnlineHartDDDevice;
                                if (hDevice != null)
                                {
                                    var currentDevice = HART.StartPolling(hDevice.PollingAddress);
                                    // A missing device, or one with a different identity at the
                                    // old address, means the device moved or was replaced.
                                    if (currentDevice == null || !currentDevice.IdentifierInfo.IsEqual(hDevice.IdentifierInfo))
                                    {
                                        if (SDCModule.SDCModule.SDCInstance.DevicePollingAddr != hDevice.PollingAddress)
                                        {
                                            currentDevice = HART.StartPolling(SDCModule.SDCModule.SDCInstance.DevicePollingAddr);
                                            // The device identity is updated to the new address
                                            // only when a device answers at the address the SDC
                                            // module reported.
                                            if (currentDevice != null && currentDevice.IdentifierInfo.Polling_Address == SDCModule.SDCModule.SDCInstance.DevicePollingAddr)
                                            {
                                                LogHelper.WriteInfo(this.GetType(), string.Format("PollAddr change {0} to {1}", hDevice.PollingAddress, SDCModule.SDCModule.SDCInstance.DevicePollingAddr));
                                                hDevice.IdentifierInfo.Polling_Address = SDCModule.SDCModule.SDCInstance.DevicePollingAddr;
                                            }
                                        }

                                        StartToPollDevice();
                                    }
                                    else
                                    {
                                        // Same device at the same address: its parameter status is
                                        // cleared, its base info rebuilt, and device information
                                        // marked for a fresh read before the previous item is
                                        // selected again.
                                        SDCModule.SDCModule.SDCInstance.DevicePollingAddr = hDevice.PollingAddress;
                                        hDevice.ClearParamStatus();
                                        hDevice.SetDeviceBaseInfoParam(hDevice.IdentifierInfo);
                                        FreshProccessInfo();
                                        SetProccessItem(PreProcessItem);
                                    }
                                }
                            }
                            finally
                            {
                                // Runs whether or not the polling steps above threw; for an online
                                // session, the synchronize event is raised with false.
                                if (sdcManager.GetDeviceEditMode() == DeviceEditMode.Online)
                                    sdcManager.TriggerOnSynchronizeXmlHartParamsEvent(false);
                                AsyncWorker.ClearList();
                            }

                        }
                    };
                Thread sdcThread = new Thread(fn);
                // A foreground thread keeps the process alive until the form returns.
                sdcThread.IsBackground = false;
                sdcThread.Start();

                // On a multi-CPU system, the form thread is tied to a single processor through the
                // native affinity call; the handle is closed only when OpenThread returned one.
                if (SOLVIZA.Core.Settings.SystemSettings.MultiCPU)
                {
                    uint threadId = (uint)sdcThread.ManagedThreadId;
                    IntPtr threadHandle = Native.OpenThread(0x1F03FF, false, threadId);
                    Native.CeSetThreadAffinity(threadHandle, 1u);
                    if (threadHandle != IntPtr.Zero)
                        Native.CloseHandle(threadHandle);
                }

                Thread.Sleep(10);
            }            
        }

        /// <summary>
        /// SDC class library device information data type
        /// </summary>
        public SDCModule.DeviceIdentity ConvertT01DeviceIdentity(HartUniversalDevice device)
        {
            // A null device yields a default DeviceIdentity. The SDC-only fields that the HART
            // identifier does not supply are set to zero.
            SDCModule.DeviceIdentity deviceID = new SDCModule.DeviceIdentity();
            if (device != null)
            {
                deviceID.wManufacturer = device.IdentifierInfo.Manufacture_ID;
                deviceID.wDeviceType = device.IdentifierInfo.Device_Type;
                deviceID.cUniversalRev = device.IdentifierInfo.Universal_Revision;
                deviceID.cDeviceRev = device.IdentifierInfo.Device_Revision;
                deviceID.cSoftwareRev = device.IdentifierInfo.Software_Revision;
                deviceID.cHardwareRev = device.IdentifierInfo.Hardware_Revision;
                deviceID.cZeroFlags = device.IdentifierInfo.Device_Func_Flags;
                deviceID.PollAddr = device.IdentifierInfo.Polling_Address;
                deviceID.cRespPreambles = device.IdentifierInfo.Preambles;
                deviceID.dwDeviceId = device.IdentifierInfo.Device_ID;
                deviceID.cReqPreambles = 0;
                deviceID.cMaxDevVars = 0;
                deviceID.wCfgChngCnt = 0;
                deviceID.cExtDevStatus = 0;
                deviceID.cInternalFlags = 0;
            }
            return deviceID;
        }

        /// <summary>
        /// Synchronous bridge used by the SDC module for raw commands. It queues the exchange on
        /// the worker, waits until the worker has run it, copies back the reply length, and updates
        /// the SDC no-response counter. It returns the communication result, which is -1 in offline
        /// mode or when the exchange never ran.
        /// </summary>
        private int SendCommandForSDC(byte commandNo, IntPtr sendData, byte sendDataCount, IntPtr receivedData, ref byte receivedDataCount, IntPtr commStatus)
        {
            if (sdcManager != null && sdcManager.GetDeviceEditMode() == DeviceEditMode.Offline)
            {
                return -1;
            }

            SDCHartCommInfo infoData = new SDCHartCommInfo(commandNo, sendData, sendDataCount, receivedData, ref receivedDataCount, commStatus);
            // Queueing the command on the same worker puts SDC traffic in the same queue as the
            // polling and read calls.
            XAsyncCall call = new XAsyncCall(infoData, SDCHartCommTask);
            AsyncWorker.Add(call);

            // Waits in 200 ms slices until the worker has taken the call.
            while (call.RequiredToCall)
            {
                _suspendRunningEvent.WaitOne(200, false);
            }

            receivedDataCount = infoData.ReceivedDataCount;

            // A failure or an empty reply adds one to the SDC counter, unless the counter is
            // negative. An empty reply with result 0 and a zero first status byte takes the
            // increment back. For example, a counter of 2 ends at 2 in that case, and at 3 for a
            // real failure. Any non-empty successful reply resets it to 0.
            if (infoData.CommResult != 0 || infoData.ReceivedDataCount == 0)
            {
                if (sdcManager.SDCNoResponseCount >= 0)
                {
                    sdcManager.SDCNoResponseCount++;

                    if (infoData.CommResult == 0 && infoData.ReceivedDataCount == 0)
                    {
                        byte[] byResponse = new byte[2];
                        Marshal.Copy(infoData.CommStatus, byResponse, 0, 2);
                        if (byResponse[0] == 0)
                            sdcManager.SDCNoResponseCount--;
                    }
                }
            }
            else
                sdcManager.SDCNoResponseCount = 0;

            return infoData.CommResult;
        }

        /// <summary>
        /// Worker task behind SendCommandForSDC. It sends the raw command through the online device
        /// and passes each successful reply through HartFrameAnalysis. Exceptions are swallowed,
        /// which leaves CommResult at the value it had before.
        /// </summary>
        private void SDCHartCommTask(XAsyncCall call, out XAsyncCallResult callResult)
        {
            callResult = XAsyncCallResult.Null;

            try
            {
                SDCHartCommInfo infoData = (SDCHartCommInfo)call.Param;

                infoData.CommResult = HART.OnlineHartDDDevice.SendCommandForSDC(infoData.CommandNo,
                                                                                infoData.SendData,
                                                                                infoData.SendDataCount,
                                                                                infoData.ReceivedData,
                                                                                ref infoData.ReceivedDataCount,
                                                                                infoData.CommStatus);
                if (infoData.CommResult == 0)
                {
                    HartFrameAnalysis(infoData.CommandNo, infoData.ReceivedData, infoData.ReceivedDataCount);
                    callResult = XAsyncCallResult.Completed;
                }

            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Carries one raw SDC exchange between the calling thread and the worker. The pointers
        /// refer to buffers owned by the SDC caller.
        /// </summary>
        private class SDCHartCommInfo
        {
            public byte CommandNo;
            public IntPtr SendData;
            public byte SendDataCount;
            public IntPtr ReceivedData;
            /// <summary>
            /// A field rather than a property, so it can be passed by ref to the device call, which
            /// writes the received length into it.
            /// </summary>
            public byte ReceivedDataCount;
            public IntPtr CommStatus;
            public int CommResult;

            public SDCHartCommInfo(byte commandNo, IntPtr sendData, byte sendDataCount, IntPtr receivedData,
                                   ref byte receivedDataCount, IntPtr commStatus)
            {
                CommandNo = commandNo;
                SendData = sendData;
                SendDataCount = sendDataCount;
                ReceivedData = receivedData;
                ReceivedDataCount = receivedDataCount;
                CommStatus = commStatus;

                // Starts as -1 so that an exchange that never completes is reported as failed.
                CommResult = -1;
            }
        }        
        #endregion 

        #region HART PollingAddress
        public int HartPollingAddress
        {
            get { return hartPollingAddress; }
            set { hartPollingAddress = value; }
        }

        public bool PollingDisaEnable
        {
            get { return _PollingDisaEnable; }
            set { _PollingDisaEnable = value; }
        }

        /// <summary>
        /// Restarts polling at address 0 only, with connection enabled. The cached state is reset
        /// and the device is published as disconnected before the callback is queued. It does
        /// nothing while polling is disabled.
        /// </summary>
        public void StartToPollDevice()
        {
            if (PollingDisaEnable == false)
            {
                AsyncWorker.ClearList();
                _StartPollingAddress = 0;
                _EndPollingAddress = 0;
                // -1 makes the first callback wait 3 s before polling.
                hartPollingAddress = -1;

                DeviceConnectedPublished(HART.OnlineDevice, false);

                XAsyncCall call = new XAsyncCall(true, PollingHartDevcieCallBack, -1);
                AsyncWorker.Add(call);
            }
        }

        /// <summary>
        /// Polls one address directly on the calling thread and returns the device found there, or
        /// null; it also re-enables polling. At address 0 the device is first published as
        /// disconnected.
        /// </summary>
        public HartUniversalDevice StartToPollDevice(byte pollingAddress)
        {
            if (Entity.HART != null)
            {
                PollingDisaEnable = false;
                if (0 == pollingAddress)
                    DeviceConnectedPublished(HART.OnlineDevice, false);
                return Entity.HART.StartPolling(pollingAddress);
            }
            return null;
        }

        /// <summary>
        /// Scans an address range in the background. Devices found there are not connected, because
        /// the callback runs with connection switched off; only the polling-address event reports
        /// progress.
        /// </summary>
        public void StartToPollDevice(byte startAddress, byte endAddress)
        {
            AsyncWorker.ClearList();
            AsyncWorker.Start();
            if (HART != null)
            {
                _StartPollingAddress = startAddress;
                _EndPollingAddress = endAddress;
                hartPollingAddress = startAddress;

                DeviceConnectedPublished(HART.OnlineDevice, false);

                XAsyncCall call = new XAsyncCall(false, PollingHartDevcieCallBack, -1);
                AsyncWorker.Add(call);
            }
        }

        /// <summary>
        /// Makes the given device the online one, under the device lock. A device that is already
        /// online only gets its parameter events re-registered. Initial true marks the device
        /// information as already read, so the first read cycle goes straight to the process value.
        /// </summary>
        public bool ConnectToHartDevice(HartUniversalDevice hartDevice, bool Initial)
        {
            if (Entity.HART != null)
            {
                lock (Entity.HART.DeviceLocker)
                {
                    if (hartDevice == Entity.HART.OnlineHartDDDevice)
                    {
                        if (hartDevice != null)
                            RegisterParamsEvent(true);
                        return true;
                    }

                    if (Entity.HART.ConnectToDevice(hartDevice))
                    {
                        HartPollingAddress = hartDevice.PollingAddress;
                        if (Initial)
                        {
                            _IsHartProcessInfoInitialled = true;
                        }

                        if (hartDevice != null)
                            RegisterParamsEvent(true);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Forces the next read cycle to read the device information again; it writes the field
        /// directly, so no events fire.
        /// </summary>
        public void FreshProccessInfo()
        {
            _IsHartProcessInfoInitialled = false;
        }

        /// <summary>
        /// Drops any pending work and publishes the online device as disconnected, which also
        /// resets the cached process information.
        /// </summary>
        public void StopToReadHart()
        {
            AsyncWorker.ClearList();
            DeviceConnectedPublished(HART.OnlineHartDDDevice, false);
        }

        public void StartToReadHart()
        {
            StartToReadHart(true);
        }

        /// <summary>
        /// Initial true resets the tag, the units and the process item (back to PV) before reading,
        /// and forces the device information to be read again. With no online device this does
        /// nothing.
        /// </summary>
        public void StartToReadHart(bool Initial)
        {
            if (HART.OnlineHartDDDevice == null)
                return;

            if (Initial)
            {
                InitialInfo();
                _IsHartProcessInfoInitialled = false;
            }

            StartToReadHartProcessInfo();
        }

        public bool IsHartCommunicatorMode
        {
            get { return _IsHartCommunicatorMode; }
            set { _IsHartCommunicatorMode = value; }
        }

        /// <summary>
        /// Replaces any pending work with a single read call for the selected item, or starts
        /// polling when no device is online.
        /// </summary>
        public void StartToReadHartProcessInfo()
        {
            if (HART.OnlineHartDDDevice != null)
            {
                AsyncWorker.ClearList();

                // The queue has already been cleared, so choosing LoopCurrent in communicator mode
                // stops reading altogether.
                if (ProccessItem == HartProcessItem.LoopCurrent && _IsHartCommunicatorMode)
                {
                    return;           
                }

                String proccItemName = ProccessItem.ToString();
                XAsyncCall call = new XAsyncCall(proccItemName, GetHartProcessValue, -1, null);
                AsyncWorker.Add(call);
            }
            else
            {
                StartToPollDevice();
            }
        }

        public void PauseToReadHart()
        {
            AsyncWorker.PauseThread();
        }

        public void RestartToReadHart()
        {
            AsyncWorker.RestartThread();
        }

        /// <summary>
        /// Polls the address carried in the call's parameter, waiting 3 s first for address 0. The
        /// call completes whether or not a device answered, and an exception leaves the result
        /// Null.
        /// </summary>
        private void RemotePollingHartDevcieCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            callResult = XAsyncCallResult.Null;

            byte startAddress = (byte)call.Param;

            try
            {
                if (startAddress == 0)
                    Thread.Sleep(3000);
                HartUniversalDevice hartDevice = StartToPollDevice(startAddress);

                callResult = XAsyncCallResult.Completed;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Each run polls one address and then moves to the next. With a range of 0..0 it polls
        /// address 0 every time: after polling, the address goes to 1, which is outside the range,
        /// so the next run returns to 0. With connection enabled, a device that answers is
        /// connected and reading starts.
        /// </summary>
        public void PollingHartDevcieCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            callResult = XAsyncCallResult.Null;

            bool fgSetting = (bool)call.Param;

            // The 3 s wait happens only on the first run after polling starts.
            if (hartPollingAddress == -1)
            {
                Thread.Sleep(3000);
                hartPollingAddress = _StartPollingAddress;
            }

            // Wraps around to the start once the address has passed the end of the range, or when
            // it lies below the start.
            if (hartPollingAddress < _StartPollingAddress || hartPollingAddress > _EndPollingAddress)
                hartPollingAddress = _StartPollingAddress;

            if (OnHartPollingAddressChanged != null)
                OnHartPollingAddressChanged(hartPollingAddress);

            // The address is narrowed to a byte for the poll.
            HartUniversalDevice hartDevice = HART.StartPolling((byte)hartPollingAddress);

            if (hartDevice != null)
            {
                if (fgSetting == true)
                {
                    if (ConnectToHartDevice(hartDevice, false))
                    {
                        callResult = XAsyncCallResult.Completed;
                    }
                }
            }

            hartPollingAddress = hartPollingAddress + 1;

            // A successful connection hands over to the read loop. StartToReadHart(true) clears
            // the queue and adds the first read call.
            if (callResult == XAsyncCallResult.Completed && PollingDisaEnable == false)
            {
                StartToReadHart(true);
            }
        }

        #endregion

        #region Device Connected Events
        public event OnDeviceConnectedEventHandler OnHartDeviceConnected;
        public event OnHartProcessItemChangedEventHandler OnHartProcessItemChanged;
        public event OnHartPollingAddressChangedEventHandler OnHartPollingAddressChanged;

        public event OnNotifyDeviceOfflineEvetHandler OnNotifyDeviceOffline;

        /// <summary>
        /// Reports connected only while the HART channel is the current channel, and passes that
        /// result to subscribers. Any disconnect also resets the cached tag, units and process
        /// item.
        /// </summary>
        internal void DeviceConnectedPublished(HartUniversalDevice device, bool connect)
        {
            _IsHartConnected = connect && ElectricityM.Entity.CurrentChannel is Channels.EMHartChannel;

            if (!connect)
            {
                InitialInfo();
            }
            if (OnHartDeviceConnected != null)
                OnHartDeviceConnected(device, _IsHartConnected);
        }

        /// <summary>
        /// Removes every subscriber of the connection event at once; ClearHartProcessItemEvents
        /// does the same for the process-item event.
        /// </summary>
        public void ClearDeviceConnectedEvents()
        {
            OnHartDeviceConnected = null;
        }

        internal void HartProcessItemChangedPublished(HartUniversalDevice device, HartProcessItem item)
        {
            if (OnHartProcessItemChanged != null)
                OnHartProcessItemChanged(device, item);
        }

        public void ClearHartProcessItemEvents()
        {
            OnHartProcessItemChanged = null;
        }

        /// <summary>
        /// Raised from the read loop just before the device is dropped, with the device type of the
        /// device that stopped answering.
        /// </summary>
        public void TriggerOnNotifyDeviceOfflineEventHandler(string deviceType)
        {

            if (OnNotifyDeviceOffline != null)
                OnNotifyDeviceOffline(deviceType);

        }
        #endregion
    }
}
