/*
 * Acts as the bus master for HART field devices. It wraps a HartDataLink, polls addresses 0 to 15
 * to discover slaves, sends commands to a chosen device, and replaces a polled device with a
 * richer object. That object is built from an XML device description under the startup folder's
 * Devices/HART tree, and may come from a class loaded by reflection from a DLL. The link's
 * ConnectedDevices map is filled by polling and overwritten by the Connect methods, with
 * _DeviceLocker serializing most access to it. Events report polled devices and communication
 * errors, and static helpers handle XOR checksums, big-endian floats and bit masks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.IO;
using System.Reflection;
using SOLVIZA.FieldBus.HART.DataLink;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD;
using XmasCE.OS;

namespace SOLVIZA.FieldBus.HART
{
    /// <summary>
    /// HART主类(Master Class)
    /// Thoery In Guid: MasterReqFrame, SlaveRespFrame, LinkLayer, TransistionPhysicalLayer
    /// </summary>
    public class Hart : IDisposable
    {
        /// <summary>
        /// 0~15
        /// </summary>
        public static readonly byte POLLING_ADDRESS_MIN = 0;

        /// <summary>
        /// 0~15
        /// </summary>
        public static readonly byte POLLING_ADDRESS_MAX = 15;

        /// <summary>
        /// 默认的设备类型
        /// </summary>
        public static readonly Common.HDeviceCategory DEFAULT_DEVICE_CATEGORY = Common.HDeviceCategory.Pressure;

        /// <summary>
        /// Backing field for DataLink; written through the property so the link gets a
        /// back-reference to this master, and set to null by Dispose.
        /// </summary>
        HartDataLink _DataLink;
        /// <summary>
        /// 总线数据链路层
        /// </summary>
        public HartDataLink DataLink
        {
            get
            {
                return _DataLink;
            }
            // Every assignment also points the link's Hart property back at this instance, so the
            // value must not be null.
            private set
            {
                _DataLink = value;

                //赋Hart主类到链路类上，方便在链路中反调当前Hart主类的属性和方法
                _DataLink.Hart = this;
            }
        }

        /// <summary>
        /// Set by Dispose; GetInstance checks it to replace a disposed shared instance, and Dispose
        /// returns early once it is true.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Abort request for range polling: the range overload clears it on entry and checks it
        /// before each address, so setting it from another thread stops the scan after the address
        /// in progress.
        /// </summary>
        private bool _IsPollingAbort = false;

        /// <summary>
        /// Guards the link's device map and the online-device selection. SendCommand, the
        /// single-address StartPolling overloads, ClearAllConnectedDevices and the address-based
        /// Connect methods all lock it, and since Monitor locks are reentrant, code already holding
        /// it may still call these members.
        /// </summary>
        private object _DeviceLocker = new object();

        /// <summary>
        /// 设备访问锁
        /// </summary>
        public object DeviceLocker
        {
            get
            {
                return _DeviceLocker;
            }
        }

        /// <summary>
        /// 全局类实例(HART协议为Master/Slave通讯方式，故该属性为Master的主类实例，默认一般为PC端)
        /// </summary>
        private static Hart _Entity = null;

        /// <summary>
        /// 当前链路是否已成功引用物理设备
        /// </summary>
        public bool HARTFunctionOpened
        {
            get
            {
                // Requires DataLink to be an ADDriverPDUDataLink, as EnableHARTFunction also does;
                // any other link type makes the cast throw InvalidCastException.
                return ((ADDriverPDUDataLink)DataLink).ADDriverInstance.HARTFunctionOpened;
            }
        }

        /// <summary>
        /// Device chosen by the last successful Connect call; ClearAllConnectedDevices and Dispose
        /// reset it to null.
        /// </summary>
        HartUniversalDevice _OnlineDevice = null;
        /// <summary>
        /// 当前在线操作的设备
        /// </summary>
        public HartUniversalDevice OnlineDevice
        {
            get
            {
                return _OnlineDevice;
            }
            private set
            {
                _OnlineDevice = value;
            }
        }

        /// <summary>
        /// 设备描述句柄
        /// </summary>
        private SOLVIZA.FieldBus.HARTDD.HartDDDevice _OnlineHartDDDevice = null;
        /// <summary>
        /// 当前在线的设备描述
        /// </summary>
        public SOLVIZA.FieldBus.HARTDD.HartDDDevice OnlineHartDDDevice
        {
            get
            {
                // Assigned only by ConnectToDevice(byte address), which also puts this object into
                // the device map; ClearAllConnectedDevices resets it.
                return _OnlineHartDDDevice;
            }
            private set
            {
                _OnlineHartDDDevice = value;
            }
        }

        
        #region 主类
        /// <summary>
        /// 防止外部直接调用Contructor
        /// </summary>
        private Hart()
        {
        }

        /// <summary>
        /// 外部注入实现了IDataExchange的数据交换接口实例
        /// </summary>
        public Hart(HartDataLink datalink)
        {
            // Instances built here are separate from the shared one that GetInstance hands out.
            DataLink = datalink;
        }

        /// <summary>
        /// 取得Hart主类实例，若调用者未提供DataLinkProxy进行初始化，使用默认设备
        /// ，若调用者已提供DataLinkProxy进行初始化该数据代理，则使用已初始化的DataLinkProxy为HART主类实例的数据代理
        /// </summary>
        public static Hart GetInstance<T>(T datalink) where T : HartDataLink
        {
            // Reuses the static instance unless it was never created or has been disposed. Every
            // call, even when reusing, replaces DataLink, so earlier holders of the instance see
            // the new link too.
            if (_Entity == null || _Entity.disposed)
            {
                _Entity = new Hart();
            }

            // A null argument makes a fresh T through its public parameterless constructor;
            // Activator throws MissingMethodException when T has none.
            if (datalink == null)
                _Entity.DataLink = Activator.CreateInstance<T>();
            else
            {
                _Entity.DataLink = datalink;
            }

            return _Entity;
        }

        /// <summary>
        /// 初始化Hart物理设备通讯链路
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            // Returns false without touching anything when no link is set, otherwise mirrors the
            // result of DataLink.Initialize.
            if (DataLink == null)
                return false;

            if (!DataLink.Initialize())
                return false;

            return true;
        }

        /// <summary>
        /// 发送HART命令(自动会重试)
        /// </summary>
        /// <param name="pollingAddress">设备轮询地址</param>
        /// <param name="command">命令</param>
        /// <param name="data">数据</param>
        /// <param name="theDevice">返回选中的设备</param>
        /// <returns></returns>
        public HartError SendCommand(byte pollingAddress, byte command, byte[] data, out HartUniversalDevice theDevice)
        {
            // The device lookup by a one-byte address array and the send both happen under the
            // lock, so no poll or reconnect can swap the device in between. When GetDevice returns
            // null, the out parameter is null and an UnexpectedDeviceError for this command is
            // returned.
            lock (_DeviceLocker)
            {
                theDevice = DataLink.GetDevice(new byte[] { pollingAddress });

                if (theDevice == null)
                    return HartError.UnexpectedDeviceError(command);

                return theDevice.SendCommand(command, data);
            }
        }

        /// <summary>
        /// 重置轮询中断标志
        /// </summary>
        public bool IsPollingAbort
        {
            get
            {
                return _IsPollingAbort;
            }
            set
            {
                _IsPollingAbort = value;
            }
        }

        /// <summary>
        /// 先检测链路上是否有指定设备，若有，则连接
        /// </summary>
        public HartUniversalDevice StartPolling(byte pollingAddress)
        {
            // Addresses outside 0 to 15 return null without sending anything.
            if (pollingAddress >= POLLING_ADDRESS_MIN && pollingAddress <= POLLING_ADDRESS_MAX)
            {
                lock (_DeviceLocker)
                {
                    var runtimeVariables = DataLink.RuntimeVariables;
                    // A single-address poll allows one send retry and three response retries; the
                    // overload taking a channel differs only in allowing eight response retries.
                    runtimeVariables.Retries = 1;
                    runtimeVariables.ResponseRetries = 3;
                    //如果只是检测设备所在位置，不通讯则在发送异常的情况下可以重试的重试会较少，只发送2桢即不发送
                    //该动作发送的重试帧应该大于1帧，第1帧是通信测试，第2帧是获取类型
                    HartError herror = DataLink.SendFrame(new HartFrame(pollingAddress));

                    // After a successful send the device is read from ConnectedDevices by its
                    // polling address; any exception from that lookup yields null, and a failed
                    // send also ends in null.
                    if (HartError.IsNullOrNoError(herror))
                    {
                        try
                        {
                            return DataLink.ConnectedDevices[pollingAddress];
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 先检测链路上是否有指定设备，若有，则连接
        /// </summary>
        public HartUniversalDevice StartPolling(ushort channel, byte pollingAddress)
        {
            // Same steps as the overload above, but with eight response retries instead of three.
            if (pollingAddress >= POLLING_ADDRESS_MIN && pollingAddress <= POLLING_ADDRESS_MAX)
            {
                lock (_DeviceLocker)
                {
                    var runtimeVariables = DataLink.RuntimeVariables;
                    runtimeVariables.Retries = 1;
                    runtimeVariables.ResponseRetries = 8;
                    //如果只是检测设备所在位置，不通讯则在发送异常的情况下可以重试的重试会较少，只发送2桢即不发送
                    //该动作发送的重试帧应该大于1帧，第1帧是通信测试，第2帧是获取类型
                    HartError herror = DataLink.SendFrame(new HartFrame(pollingAddress));

                    if (HartError.IsNullOrNoError(herror))
                    {
                        try
                        {
                            return DataLink.ConnectedDevices[pollingAddress];
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 从起始到结束轮询地址依次去发现链路总线上的设备
        /// </summary>
        /// <param name="startPollingAddress">起始轮询地址</param>
        /// <param name="endPollingAddress">结束轮询地址</param>
        /// <returns>返回总线上已连接的设备</returns>
        public HartUniversalDevice[] StartPolling(byte startPollingAddress, byte endPollingAddress)
        {
            // Clearing the flag first means an abort requested before this call does not affect
            // the new scan.
            IsPollingAbort = false;

            // Both ends are clamped to 15 and swapped when reversed, so the byte loop counter
            // stops at 15 and never wraps past 255; for example (20, 3) becomes a scan of 3 to 15.
            if (startPollingAddress > POLLING_ADDRESS_MAX) startPollingAddress = POLLING_ADDRESS_MAX;
            if (endPollingAddress > POLLING_ADDRESS_MAX) endPollingAddress = POLLING_ADDRESS_MAX;

            if (startPollingAddress > endPollingAddress)
            {
                byte tmp = startPollingAddress;
                startPollingAddress = endPollingAddress;
                endPollingAddress = tmp;
            }

            List<HartUniversalDevice> connectedDeviceList = new List<HartUniversalDevice>();

            HartUniversalDevice connectedDevice = null;
            // Each address goes through StartPolling(byte), which takes and releases the lock per
            // address, so other callers can interleave between addresses; addresses with no reply
            // are skipped.
            for (byte pollingAddress = startPollingAddress; pollingAddress <= endPollingAddress; pollingAddress++)
            {
                if (IsPollingAbort)
                {
                    break;
                }

                connectedDevice = StartPolling(pollingAddress);

                if (connectedDevice != null)
                    connectedDeviceList.Add(connectedDevice);
            }

            return connectedDeviceList.ToArray();
        }

        /// <summary>
        /// 轮询0~15地址上的所有设备
        /// </summary>
        public HartUniversalDevice[] StartPolling()
        {
            return StartPolling(POLLING_ADDRESS_MIN, POLLING_ADDRESS_MAX);
        }
        #endregion

        #region 当前连接设备
        /// <summary>
        /// 连接的设备集合
        /// </summary>
        public List<HartUniversalDevice> Devices
        {
            get
            {
                // Builds a new list from the link's ConnectedDevices values on each read, so
                // callers may change the map while iterating the result.
                List<HartUniversalDevice> deviceList = new List<HartUniversalDevice>(DataLink.ConnectedDevices.Count);
                deviceList.AddRange(DataLink.ConnectedDevices.Values);
                return deviceList;
            }
        }

        /// <summary>
        /// 清楚所有连接设备
        /// </summary>
        public void ClearAllConnectedDevices()
        {
            lock (_DeviceLocker)
            {
                // Empties the device map and burst frames and drops both online selections
                // together under the lock, so no Connect call sees a half-cleared state.
                DataLink.ConnectedDevices.Clear();
                DataLink.ClearBurstFrame();
                _OnlineDevice = null;
                _OnlineHartDDDevice = null;
            }
        }

        /// <summary>
        /// 连接指定设备
        /// </summary>
        /// <param name="address">物理链路上设备轮询地址</param>
        /// <returns></returns>
        public bool ConnectToDevice(byte address)
        {
            lock (_DeviceLocker)
            {
            // Devices returns a copy, so overwriting this address's map entry inside the loop does
            // not disturb the enumeration; only the first device with a matching polling address
            // is used.
            List<HartUniversalDevice> deviceList = Devices;

            foreach (HartUniversalDevice device in deviceList)
            {
                if (device.IdentifierInfo.Polling_Address == address)
                {
                    // OnlineDevice is set to the polled device itself, while the map entry for the
                    // address is replaced below by the new HartDDDevice.
                    OnlineDevice = device;
                    HartDDDevice onlineHartDDDevice = null;
                    XmlDocument dd = HartDDDevice.LoadDeviceDescription(device.IdentifierInfo);

                    // A reflection-built class is tried only when the description root has
                    // classRequired equal to True, compared without case. With no description or
                    // any other value, a plain HartDDDevice is built and later given whatever
                    // description was found, possibly null.
                    if (dd != null && string.Equals(dd.DocumentElement.GetAttribute("classRequired"), "True", StringComparison.OrdinalIgnoreCase))
                    {
                        onlineHartDDDevice = GetRealDevcieByDeviceDescripton(dd, device.IdentifierInfo) as HartDDDevice;

                        // When no class could be created, or the one created is not a
                        // HartDDDevice, the description is discarded and a plain HartDDDevice
                        // receives a null description.
                        if (null == onlineHartDDDevice)
                        {
                            dd = null;

                            //创建默认设备
                            onlineHartDDDevice = new HartDDDevice(this, device.IdentifierInfo);
                        }
                    }
                    else
                    {
                        onlineHartDDDevice = new HartDDDevice(this, device.IdentifierInfo);
                    }
                    //创建设备描述对象
                    OnlineHartDDDevice = onlineHartDDDevice;
                    //加载设备描述文件内容
                    OnlineHartDDDevice.LoadDeviceDescription(dd);
                    //构建设备数据模型
                    OnlineHartDDDevice.ParseDeviceDescription();

                    // After this, looking up the address in ConnectedDevices returns the
                    // HartDDDevice rather than the polled device.
                    DataLink.ConnectedDevices[address] = onlineHartDDDevice;
                    return true;
                }
            }
            return false;
            }
        }

        /// <summary>
        /// 连接指定设备
        /// 使用XML设备描述文件
        /// </summary>
        /// <param name="address">物理链路上设备轮询地址</param>
        /// <returns></returns>
        public HartUniversalDevice ConnectToDeviceDescription(byte address)
        {
            lock (_DeviceLocker)
            {
                foreach (HartUniversalDevice device in Devices)
                {
                    if (device.IdentifierInfo.Polling_Address == address)
                    {
                        // The description file is located by manufacturer ID, device type and
                        // revision; when none loads, null is returned and the online device is
                        // left unchanged.
                        XmlDocument dd = GetXMLDeviceDescription(device.IdentifierInfo.Manufacture_ID,
                            device.IdentifierInfo.Device_Type, device.IdentifierInfo.Device_Revision);

                        if (dd == null)
                        {
                            return null;
                        }
                        else
                        {
                            // A reflection-built device takes over the map entry after
                            // MemberwiseCopy is called on it with the polled device; when no class
                            // could be created, the polled device itself becomes the online
                            // device.
                            HartUniversalDevice runDevice = GetRealDevcieByDeviceDescripton(dd, device.IdentifierInfo);

                            if (runDevice != null)
                            {
                                runDevice.MemberwiseCopy(device);
                                DataLink.ConnectedDevices[device.IdentifierInfo.Polling_Address] = runDevice;
                            }
                            else
                                runDevice = device;

                            OnlineDevice = runDevice;
                            return runDevice;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 连接指定设备
        /// </summary>
        public bool ConnectToDevice(HartUniversalDevice theDevice)
        {
            if (theDevice == null) return false;
            if (DataLink.ConnectedDevices.ContainsKey(theDevice.PollingAddress) == false) return false;

            return ConnectToDevice(theDevice.PollingAddress);
        }

        /// <summary>
        /// 连接指定设备
        /// 使用HartCommonDevice设备描述
        /// </summary>
        /// <param name="address">设备轮询地址</param>
        /// <returns></returns>
        public HartUniversalDevice ConnectToDefaultDeviceDescription(byte address)
        {
            lock (_DeviceLocker)
            {
                foreach (HartUniversalDevice device in Devices)
                {
                    if (device.IdentifierInfo.Polling_Address == address)
                    {
                        // Manufacturer 0, type 0 and revision 0 select a generic description in
                        // the 000000/0000 folders; when it is absent, a HartCommonDevice is built
                        // from the description embedded in this assembly.
                        XmlDocument dd = GetXMLDeviceDescription(0, 0, 0);
                        HartUniversalDevice runDevcie = null;
                        if (dd == null)
                        {
                            runDevcie = new HartCommonDevice(this, device.IdentifierInfo);

                            // Any exception while loading the embedded resource is swallowed,
                            // leaving the HartCommonDevice without a DeviceDescription.
                            try
                            {
                                string manifestName = Assembly.GetExecutingAssembly().GetName().Name + ".Device.HartCommonDevcie.xml";
                                using (Stream stmDescriptor = Assembly.GetExecutingAssembly().
                                    GetManifestResourceStream(manifestName))
                                {
                                dd = new XmlDocument();
                                dd.Load(stmDescriptor);
                                }
                                runDevcie.DeviceDescription = dd;
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            runDevcie = GetRealDevcieByDeviceDescripton(dd, device.IdentifierInfo);
                        }

                        // runDevcie is null only when a description file exists but no class could
                        // be created from it; the polled device then stays both in the map and
                        // online.
                        if (runDevcie != null)
                        {
                            runDevcie.MemberwiseCopy(device);
                            DataLink.ConnectedDevices[device.IdentifierInfo.Polling_Address] = runDevcie;
                        }
                        else
                            runDevcie = device;

                        OnlineDevice = runDevcie;
                        return runDevcie;
                    }
                }
            }

            return null;
        }

        #endregion

        #region 设备描述认证

        /// <summary>
        /// HART设备类型目录
        /// </summary>
        private static string DD_GetDeviceTypeDirRelativePath(ushort mfcId, ushort devType)
        {
            // Device-type folder: the type as four uppercase hex digits inside the manufacturer
            // folder, so type 0x1A2B gives a folder named 1A2B.
            return Path.Combine(DD_GetManufacturerDirRelativePath(mfcId), string.Format("{0:X4}", devType));
        }

        /// <summary>
        /// HART制造商目录
        /// </summary>
        private static string DD_GetManufacturerDirRelativePath(ushort mfcId)
        {
            // Manufacturer folder: the ID as six uppercase hex digits under the root, so ID 0x26
            // gives a folder named 000026.
            return Path.Combine(DD_GetRootDirRelativePath(), string.Format("{0:X6}", mfcId));
        }

        /// <summary>
        /// HART根目录
        /// </summary>
        private static string DD_GetRootDirRelativePath()
        {
            // Root of all description files and device DLLs: Devices/HART under
            // XmasCE.OS.Utility.StartupPath.
            return Path.Combine(Path.Combine(XmasCE.OS.Utility.StartupPath, "Devices"), "HART");
        }

        /// <summary>
        /// Returns the same path as the relative variant, as do the other two Abs helpers below.
        /// </summary>
        private static string DD_GetDeviceTypeDirAbsPath(ushort mfcId, ushort devType)
        {
            return DD_GetDeviceTypeDirRelativePath(mfcId, devType);
        }

        private static string DD_GetManufacturerDirAbsPath(ushort mfcId)
        {
            return DD_GetManufacturerDirRelativePath(mfcId);
        }

        private static string DD_GetRootDirAbsPath()
        {
            return DD_GetRootDirRelativePath();
        }

        /// <summary>
        /// 获取设备描述文件的完整路径
        /// </summary>
        /// <param name="relativeFilePath"></param>
        /// <returns></returns>
        private static string DD_GetAbsFilePath(string relativeFilePath)
        {
            // Leading backslashes are stripped and the rest converted to the platform separator
            // before joining with the root. For example, \Vendor\x.dll becomes the root plus
            // Vendor/x.dll, and a null or empty path yields the root itself.
            if (!string.IsNullOrEmpty(relativeFilePath))
            {
                if (relativeFilePath.StartsWith("\\"))
                {
                    relativeFilePath = relativeFilePath.TrimStart(new char[] { '\\' });
                }
            }
            return Path.Combine(DD_GetRootDirRelativePath(), (relativeFilePath ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// 通过制造商编号, 设备类型编号和设备修改号码来获取设备的描述文档
        /// </summary>
        /// <param name="mfcId"></param>
        /// <param name="devType"></param>
        /// <param name="devRev"></param>
        /// <returns></returns>
        internal static XmlDocument GetXMLDeviceDescription(ushort mfcId, ushort devType, byte devRev)
        {
            // Returns null when no candidate path exists, when no file is at the path, or when
            // loading or parsing throws.
            string path = GetXMLDeviceDescriptionPath(mfcId, devType, devRev);
            if (path == null)
                return null;

            try
            {
                if (File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    return doc;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The path of a device's description file (the highest of its revision's files), or null
        /// where its folder has none.
        /// </summary>
        internal static string GetXMLDeviceDescriptionPath(ushort mfcId, ushort devType, byte devRev)
        {
            string devTypeDirPath = DD_GetDeviceTypeDirAbsPath(mfcId, devType);

            DirectoryInfo diDeviceTypePath = new DirectoryInfo(devTypeDirPath);

            if (!diDeviceTypePath.Exists)
                return null;

            // Only files named with the revision as two hex digits plus two more characters match:
            // revision 3 gives 03??.xml, which matches 0301.xml and 0302.xml.
            string filter = string.Format("{0:X2}??.xml", devRev);

            FileInfo[] files = diDeviceTypePath.GetFiles(filter);

            if (files.Length == 0)
                return null;

            byte maxRev = 0;
            filter = string.Empty;

            // Characters 3 and 4 of each name are parsed as a decimal byte and the highest wins,
            // so 0302.xml beats 0301.xml. Names that don't parse are skipped, and if none exceeds
            // 0 the result is the folder path itself, which File.Exists rejects in
            // GetXMLDeviceDescription.
            foreach (FileInfo file in files)
            {
                string strRev = file.Name.Substring(2, 2);
                byte revValue;
                try
                {
                    revValue = byte.Parse(strRev);
                    if (revValue > maxRev)
                    {
                        filter = file.Name;
                        maxRev = revValue;
                    }
                }
                catch
                {
                }
            }

            return Path.Combine(devTypeDirPath, filter);
        }

        /// <summary>
        /// 获取指定程序集的指定类对应的Type类型
        /// </summary>
        /// <param name="dllfile"></param>
        /// <param name="typename"></param>
        /// <returns></returns>
        private static Type GetTypeFromDllFile(string dllfile, string typename)
        {
            // Loads the assembly from the file and returns the named type, or null when the file
            // is missing, loading throws, or the assembly has no such type.
            Type type = null;

            if (File.Exists(dllfile))
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(dllfile);
                    type = assembly.GetType(typename);
                }
                catch
                {
                }
            }

            return type;
        }

        /// <summary>
        /// Builds a device of the class named by the root's class attribute, passing this master
        /// and the identifier to a public (Hart, UniqueIdentifier) constructor and attaching the
        /// description. The class is searched for in the DLL in the file attribute, then the
        /// device-type folder's DLL named by the type in four hex digits, then the manufacturer
        /// folder's DLL named by the ID in six hex digits, then HART.devices.dll in the root, then
        /// Type.GetType. Any missing attribute, type or constructor gives null, and so does any
        /// exception, including the one raised when the constructed object is not a
        /// HartUniversalDevice.
        /// </summary>
        public HartUniversalDevice GetRealDevcieByDeviceDescripton(XmlDocument doc, UniqueIdentifier identifier)
        {
            try
            {
                //读取文档根节点DeviceDescription
                XmlNode root = doc.DocumentElement;

                //读取框架类型属性
                XmlAttribute classAttr = root.Attributes["class"];

                //读取程序集文件属性
                XmlAttribute file = root.Attributes["file"];

                if (null != classAttr)
                {
                    Type type = null;
                    string dllfile;

                    if (null != file)
                    {
                        dllfile = DD_GetAbsFilePath(file.Value);
                        type = GetTypeFromDllFile(dllfile, classAttr.Value);
                    }

                    if (null == type)
                    {
                        dllfile = string.Format("{0}/{1:X4}.dll", DD_GetDeviceTypeDirAbsPath(
                            identifier.Manufacture_ID, identifier.Device_Type), identifier.Device_Type);

                        type = GetTypeFromDllFile(dllfile, classAttr.Value);
                    }

                    if (null == type)
                    {
                        dllfile = string.Format("{0}/{1:X6}.dll", DD_GetManufacturerDirAbsPath(identifier.Manufacture_ID), 
                            identifier.Manufacture_ID);

                        type = GetTypeFromDllFile(dllfile, classAttr.Value);
                    }

                    if (null == type)
                    {
                        dllfile = string.Format("{0}/HART.devices.dll", DD_GetRootDirAbsPath());
                        type = GetTypeFromDllFile(dllfile, classAttr.Value);
                    }

                    if (null == type)
                    {
                        type = Type.GetType(classAttr.Value);
                    }

                    if (null == type)
                        return null;

                    ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public,
                         null, new Type[] { typeof(Hart), typeof(UniqueIdentifier) }, null);

                    if (constructor != null)
                    {
                        HartUniversalDevice device = constructor.Invoke(new object[] { this, identifier }) as HartUniversalDevice;
                        device.DeviceDescription = doc;
                        return device;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// 轮询通讯事件类型
        /// </summary>
        /// <param name="sender"></param>
        public delegate void OnDevicePolledEventHandler(Hart sender, HartUniversalDevice device);

        /// <summary>
        /// Backing delegate for OnDevicePolled; add and remove lock on this instance while changing
        /// it.
        /// </summary>
        private OnDevicePolledEventHandler _OnDevicePolled = null;

        public event OnDevicePolledEventHandler OnDevicePolled
        {
            add
            {
                lock (this)
                    _OnDevicePolled += value;
            }
            remove
            {
                lock (this)
                    _OnDevicePolled -= value;
            }
        }

        /// <summary>
        /// 触发轮询事件
        /// </summary>
        internal void DevicePolledPublished(HartUniversalDevice device)
        {
            // Invokes the subscribers synchronously on the caller's thread; unlike ErrorPublished,
            // an exception thrown by a handler propagates to the caller.
            if (_OnDevicePolled != null)
                _OnDevicePolled.Invoke(this, device);
        }

        /// <summary>
        /// 执行点名通讯事件列表
        /// Invoke=null
        /// </summary>
        public void ClearDevicePolledEvents()
        {
            // Drops every subscriber at once, so DevicePolledPublished does nothing until a
            // handler is added again.
            if (_OnDevicePolled != null)
                _OnDevicePolled = null;
        }

        private EventHandler<HartErrorReceivedEventArgs> _ErrorReceived;

        /// <summary>
        /// 设备通讯异常接收事件
        /// </summary>
        public event EventHandler<HartErrorReceivedEventArgs> ErrorReceived
        {
            add
            {
                lock (this)
                    _ErrorReceived += value;
            }
            remove
            {
                lock (this)
                    _ErrorReceived -= value;
            }
        }

        internal void ErrorPublished(HartErrorReceivedEventArgs e)
        {
            // Errors reach subscribers through Raise, which discards any exception thrown by a
            // handler.
            Raise(e, this, ref _ErrorReceived);
        }

        /// <summary>
        /// Reads the delegate once into a local and calls that snapshot, so a subscriber removed
        /// meanwhile cannot cause a call through null. Exceptions from handlers are caught and
        /// discarded, which also skips the remaining handlers of a multicast delegate.
        /// </summary>
        protected static void Raise<T>(T e, object sender, ref EventHandler<T> eventDelegate) where T : EventArgs
        {
            EventHandler<T> handler = null;
            object current = eventDelegate;
            handler = (EventHandler<T>)System.Threading.Interlocked.Exchange(ref current, handler);
            if (handler != null)
            {
                try
                {
                    handler(sender, e);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 字节异或校验(HART协议做异或校验时，不包括起始符)
        /// 异或相同为0，异或不同为1
        /// </summary>
        /// <param name="data">待求异或校验的字节数组</param>
        /// <returns>字节异或校验值</returns>
        public static byte GetXor(byte[] data)
        {
            // XORs every byte in order; an empty array gives 0, and {0x82, 0x01} gives 0x83.
            int i = 0;
            byte checkByte = 0;
            while (i < data.Length)
                checkByte ^= data[i++];

            return checkByte;
        }

        /// <summary>
        /// 大端字节数组转浮点数
        /// </summary>
        /// <param name="bigEndianBytes">大端字节数组</param>
        /// <param name="startIndex">起始转换位</param>
        /// <returns></returns>
        public static float BytesToFloat(byte[] bigEndianBytes, int startIndex)
        {
            // Needs four bytes from startIndex, and returns NaN instead of throwing when they are
            // missing or the array is null. The bytes are reversed because BitConverter reads
            // machine order, which matches a little-endian host: {0x3F, 0x80, 0x00, 0x00} gives
            // 1.0f.
            if (bigEndianBytes != null && startIndex + 4 <= bigEndianBytes.Length)
            {
                byte[] littleEndianBytes = new byte[4] { 
                        bigEndianBytes[startIndex + 3], 
                        bigEndianBytes[startIndex + 2], 
                        bigEndianBytes[startIndex + 1], 
                        bigEndianBytes[startIndex] 
                        };

                return BitConverter.ToSingle(littleEndianBytes, 0);
            }
            else
                return float.NaN;
        }

        /// <summary>
        /// 浮点转大端字节数组
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public static byte[] FloatToBytes(float f)
        {
            byte[] bytes = BitConverter.GetBytes(f);
            // Reverses BitConverter's output into big-endian order on a little-endian host, the
            // inverse of BytesToFloat: 1.0f gives {0x3F, 0x80, 0x00, 0x00}.
            return new byte[4] { bytes[3], bytes[2], bytes[1], bytes[0] };
        }

        /// <summary>
        /// 返回与字节掩码相与之后去除低位0之后的结果
        /// </summary>
        /// <param name="rawData">生字节</param>
        /// <param name="mask">与字节掩码</param>
        /// <returns></returns>
        public static byte GetMaskByte(byte rawData, byte mask)
        {
            // A zero mask has no set bit to align to, so 0 is returned directly.
            if (mask == 0)
            {
                return 0;
            }
            else
            {
                byte temp = (byte)(rawData & mask);
                int times = 0;
                // Shifts value and mask right together until the mask's lowest bit is set, so the
                // masked field ends up at bit 0. For example, raw 0xB4 with mask 0x30 gives 0x30
                // after masking and 0x03 after four shifts.
                while ((mask & 0x01) == 0 && times < 8)
                {
                    temp >>= 1;
                    mask >>= 1;
                    times++;
                }
                return temp;
            }
        }

        /// <summary>
        /// 设置是否接受硬盘中的HART操作模块，
        /// 是则硬盘中HART操作模块被引用到当前执行通讯的线程中，
        /// 否则释放已经引用的HART操作模块。
        /// </summary>
        /// <param name="enable">
        /// 如果true并且HART操作模块尚未引用，则将HART操作模块引用到当前线程中，
        /// 如果false并且HART操作模块已处于引用状态，则将HART操作模块从当先线程引用中解除。
        /// </param>
        public void EnableHARTFunction(bool enable)
        {
            ((ADDriverPDUDataLink)DataLink).ADDriverInstance.EnableHARTFunction(enable);
        }

        #endregion

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Hart()
        {
            this.Dispose(false);
        }
        
        /// <summary>
        /// Only the Dispose path releases the data link and forgets the online device, while the
        /// finalizer path just marks the object disposed; repeated calls return at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (_DataLink != null)
                {
                    _DataLink.Dispose();
                    _DataLink = null;
                }

                _OnlineDevice = null;
            }
            disposed = true;
        }
    }
}
