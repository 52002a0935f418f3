/*
 * Routes incoming commands from a USB virtual serial port and from the BGM111 BLE module into the
 * SCPI listener, and reports communication activity to power management. Initialize opens the USB
 * client, starts the BLE service if Bluetooth is enabled, and arms the activity timeout;
 * ExitThread tears these down again. A static device monitor reopens or closes the USB client as
 * the serial device is attached or removed. Each accepted command restarts a 30-second timer and
 * signals the named active event; when the timer expires the inactive event is signalled instead.
 * BLE data arrives in chunks and is buffered until a line ending completes a command.
 */
using XmasCE.IO.Log;
using XmasCE.OS;
using XmasCE.OS.Devices;
using XmasCE.OS.Platform;
using XmasCE.Protocols.SCPI;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using SOLVIZA.Core.Power;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Communication.Comm
{
    public static class CommClients
    {
        /// <summary>
        /// Length of the activity window; CommActived multiplies it by 1000 because Timer.Change
        /// takes milliseconds.
        /// </summary>
        private const int COMM_DUETIME_SECONDS = 30;

        /// <summary>
        /// Created in the static constructor, so plug notifications are wired on first use of the
        /// class, before Initialize runs.
        /// </summary>
        private static XmasCE.OS.Devices.CEDeviceMonitor _DeviceMonitorInstance = null;
        public static void Initialize()
        {
            InitializeUsbClient(true);
            InitializeBGM111(true);
            InitialCommTimeout();
        }

        /// <summary>
        ///  static 构造函数
        /// </summary>
        static CommClients()
        {
            //设备监控静态类 => 设备监控类的静态属性构造初始化 => CEDeviceMonitor()构造函数
            Guid[] MonitoredClasses = new Guid[]{ XmasCE.OS.Devices.CEDeviceMonitor.USBSER_CLASS_GUID };
            _DeviceMonitorInstance = new CEDeviceMonitor(MonitoredClasses, false);
            _DeviceMonitorInstance.OnDeviceNotifications += new DeviceNotificationEventHandler(DeviceMonitor_OnDeviceNotifications);
        }
        /// <summary>
        /// USB插拔事件处理器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void DeviceMonitor_OnDeviceNotifications(object sender, CEDeviceNotificationEventArgs e)
        {
            // Only the device named "COM0:" is handled; other notifications of the monitored class
            // are ignored.
            if (e.Name == "COM0:")//iUSBClient设备
            {
                try
                {
                    if (e.Attached)
                    {
                        // On attach the serial layer is set up before the client is reopened; on
                        // detach the order is reversed, closing the client before the serial layer
                        // is torn down.
                        iUsbClient.Entity.InitializeUSBSerial();
                        //USBSerial枚举成功后，需要重新初始化自己这端。当然也可以在封装的实现内部自动实现初始化
                        InitializeUsbClient(true);
                    }
                    else
                    {
                        InitializeUsbClient(false);
                        iUsbClient.Entity.UnInitialUSBSerial();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and caught so no exception leaves the notification
                    // handler.
                    XmasCE.IO.Log.LogHelper.WriteInfo(typeof(CommClients), "Local: USB SerialClient attach/detach handling failed: " + ex.Message);

                }


            }

        }
        #region CommTimeout

        /// <summary>
        /// Handles to named events shared with the power manager; they stay zero until
        /// InitialCommTimeout opens them.
        /// </summary>
        private static IntPtr hEventCommActive = IntPtr.Zero;
        private static IntPtr hEventCommInActive = IntPtr.Zero;
        /// <summary>
        /// One-shot timer: a period of 0 means it fires at most once per Change call.
        /// </summary>
        private static Timer commTimer = null;
        /// <summary>
        /// Serialises each timer change with its pair of event writes, so the expiry callback
        /// cannot interleave its set and reset with an activity update.
        /// </summary>
        private static object eventModifiedSyncObject = new object();
        //初始化通讯超时延迟设备进入Idle;
        private static void InitialCommTimeout()
        {
            // Each step runs only if not yet done, so repeated calls reuse the timer and handles;
            // the timer starts disarmed with an infinite due time.
            if (null == commTimer)
                commTimer = new Timer(new TimerCallback(CommTimeoutCallback), null, Timeout.Infinite, 0);
            if (IntPtr.Zero == hEventCommActive)
                hEventCommActive = XmasCE.OS.Native.OpenEvent((uint)XmasCE.OS.Native.EVENT_ACCESS.EVENT_ALL_ACCESS, false, "PowerManager/CommActivity_Active");
            if (IntPtr.Zero == hEventCommInActive)
                hEventCommInActive = XmasCE.OS.Native.OpenEvent((uint)XmasCE.OS.Native.EVENT_ACCESS.EVENT_ALL_ACCESS, false, "PowerManager/CommActivity_InActive");
            // Arms the first window at once, so the device is reported active for 30 s after start
            // even with no traffic.
            StartCommTimeout();
        }

        /// <summary>
        /// Setter only: true re-arms the timer for 30 * 1000 = 30000 ms and sets the active event;
        /// false disarms it and resets the active event. Either way the inactive event is reset,
        /// and nothing happens before the timer exists.
        /// </summary>
        private static bool CommActived
        {
            set
            {
                if (null != commTimer)
                {
                    lock (eventModifiedSyncObject)
                    {
                        commTimer.Change(value ? COMM_DUETIME_SECONDS * 1000 : Timeout.Infinite, 0);
                        XmasCE.OS.Native.EventModify(hEventCommActive, value ? XmasCE.OS.Native.EVENT.EVENT_SET : XmasCE.OS.Native.EVENT.EVENT_RESET);
                        XmasCE.OS.Native.EventModify(hEventCommInActive, XmasCE.OS.Native.EVENT.EVENT_RESET);
                    }
                }
            }
        }
        private static void StartCommTimeout()
        {
            CommActived = true;
        }
        /// <summary>
        /// Unlike setting CommActived to false, this signals the inactive event immediately instead
        /// of leaving both events reset.
        /// </summary>
        private static void StopCommTimeout()
        {
            if (null != commTimer)
            {
                lock (eventModifiedSyncObject)
                {
                    commTimer.Change(Timeout.Infinite, 0);
                    XmasCE.OS.Native.EventModify(hEventCommActive, XmasCE.OS.Native.EVENT.EVENT_RESET);
                    XmasCE.OS.Native.EventModify(hEventCommInActive, XmasCE.OS.Native.EVENT.EVENT_SET);
                }
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread 30 s after the last activity; a later activity update
        /// re-arms the timer and flips both events back.
        /// </summary>
        private static void CommTimeoutCallback(object state)
        {
            lock (eventModifiedSyncObject)
            {
                XmasCE.OS.Native.EventModify(hEventCommInActive, XmasCE.OS.Native.EVENT.EVENT_SET);
                XmasCE.OS.Native.EventModify(hEventCommActive, XmasCE.OS.Native.EVENT.EVENT_RESET);
            }
        }
        #endregion

        #region USBClient  HANDLE;
        //初始化USBClient（VCOM）;
        public static void InitializeUsbClient(bool enabled)
        {
            if (enabled)
            {
                XmasCE.IO.Log.LogHelper.WriteInfo(typeof(CommClients), "Local: Initialize USB SerialClient enabled = true");
                // Removing before adding keeps a single subscription when this runs repeatedly,
                // such as from Initialize and again on every attach; removing a handler that was
                // never added has no effect.
                iUsbClient.Entity.OnUsbCommandReceived -= new iUsbClient.OnUsbCommandReceivedEventHandler(iUsbClient_OnCommandReceived);
                iUsbClient.Entity.OnUsbCommandReceived += new iUsbClient.OnUsbCommandReceivedEventHandler(iUsbClient_OnCommandReceived);

                ushort vid = 0, pid = 0;
                // The port is opened only when the reported PID is 221; otherwise the handler
                // stays subscribed but the client remains closed.
                USBFn.GetVIDPID(out vid, out pid);//判断USB口是否连接&&USBClient是否准备就绪;
                if (pid == 221)
                {
                    iUsbClient.Entity.Open();
                }
            }
            else
            {
                iUsbClient.Entity.OnUsbCommandReceived -= new iUsbClient.OnUsbCommandReceivedEventHandler(iUsbClient_OnCommandReceived);
                iUsbClient.Entity.Close();
            }
        }
        //接收USBClient（VCOM）数据处理;
        private static void iUsbClient_OnCommandReceived(byte[] buffer)
        {
            // While asleep the command is dropped and does not count as activity.
            if (PowerManager.IsSleeped) return;
            CommActived = true;
            // The USB client itself is passed along as the target for the reply.
            ScpiListener.Entity.WriteToCommandBuffer(buffer, iUsbClient.Entity);
        }

        #endregion

        #region BGM111 HANDLE;

        private static void InitializeBGM111(bool enable)
        {
            // With Bluetooth disabled in the host settings, neither enabling nor disabling touches
            // the BLE service.
            if (SOLVIZAHost.BTEnable)
            {
                if (enable)
                {
                    // Handlers are attached before Start, so events the service raises while
                    // starting reach them.
                    BGM111.BLEService.Instance.OnStatusChanged += BLE_OnStatusChanged;
                    BGM111.BLEService.Instance.OnDataReceived += BLE_OnDataReceived; //处理指令接收数据
                    BGM111.BLEService.Instance.OnBLELiveDataReceived += BLELiveDataReceived;
                    BGM111.BLEService.Instance.Start();
                }
                else
                {
                    BGM111.BLEService.Instance.OnStatusChanged -= BLE_OnStatusChanged;
                    BGM111.BLEService.Instance.OnDataReceived -= BLE_OnDataReceived;
                    BGM111.BLEService.Instance.OnBLELiveDataReceived -= BLELiveDataReceived;
                    BGM111.BLEService.Instance.Stop();
                }
            }
        }
        private static void BLE_OnStatusChanged(SOLVIZA.BGM111.BLEServiceStatus curStatus, SOLVIZA.BGM111.BLEServiceStatus preStatus)
        {
            // Broadcasting begins only once the service reports Started and the saved BLE settings
            // have it switched on.
            if (curStatus == SOLVIZA.BGM111.BLEServiceStatus.Started && SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened)
                BGM111.BLEService.Instance.StartBroadcasting();

        }

        /// <summary>
        /// Bytes received over BLE that are not yet followed by a line terminator, carried across
        /// calls.
        /// </summary>
        private static List<byte> bgmDataReceivedBytes = new List<byte>();

        /// <summary>
        /// Index where the next scan starts, so bytes already checked are not scanned again.
        /// </summary>
        private static int lastBgmSearchedIndex = 0;

        /// <summary>
        /// 接收BGM指令数据处理
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="attribute"></param>
        /// <param name="arrayValue"></param>
        private static void BLE_OnDataReceived(byte connection, ushort attribute, SOLVIZA.BGM111.ble_uint8array arrayValue)
        {
            // While asleep the chunk is discarded without being buffered and no activity is
            // recorded.
            if (PowerManager.IsSleeped) return;
            CommActived = true;
            bool isfind = false;
            int leftIndex = -1;
            bgmDataReceivedBytes.AddRange(arrayValue.data);
            int dataCount = bgmDataReceivedBytes.Count;
            int indexFlag = 0;
            StringBuilder sbResolvingTest = new StringBuilder(2);
            // Each '\r', '\n' or '\0' ends a command; the bytes from indexFlag up to it, plus a
            // directly following '\n', form one buffer for the SCPI listener. Example: buffered
            // "AB\r\nC" emits "AB\r\n" at i = 2 and moves indexFlag to 4, so i = 3 is skipped by
            // the i >= indexFlag test and "C" stays buffered.
            for (int i = lastBgmSearchedIndex; i < dataCount; i++)
            {
                if (bgmDataReceivedBytes[i] == '\n' || bgmDataReceivedBytes[i] == '\r' || bgmDataReceivedBytes[i]=='\0')
                {
                    if (i >= indexFlag)
                    {
                        isfind = true;
                        sbResolvingTest.Append((char)bgmDataReceivedBytes[i]);
                        // The pair is joined only when the '\n' is already buffered; if a chunk
                        // ends with '\r', the '\n' arriving in the next chunk is passed on as a
                        // command of its own.
                        if (i + 1 < dataCount && bgmDataReceivedBytes[i + 1] == '\n')
                        {
                            leftIndex = i + 1;
                            sbResolvingTest.Append('\n');
                        }
                        else
                            leftIndex = i;
                        byte[] buffer = bgmDataReceivedBytes.GetRange(indexFlag, leftIndex - indexFlag + 1).ToArray();
                        string resolvingBytes = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                        // Each command gets its own client carrying the sender's connection and
                        // attribute, so its reply is sent with "\r\n" appended.
                        BGM111Client currentClient = new BGM111Client(connection, attribute, "\r\n");
                        ScpiListener.Entity.WriteToCommandBuffer(buffer, currentClient);

                        indexFlag = leftIndex + 1;
                        sbResolvingTest = new StringBuilder(2);
                    }
                }
            }
            if (isfind)//如果找到行则删除已解析行以前数据并记录被搜索位置lastsearchcount
            {
                // Continuing the example, RemoveRange(0, 4) leaves "C", and the next scan starts
                // at index 1, the new end of the buffer.
                bgmDataReceivedBytes.RemoveRange(0, leftIndex + 1);
                lastBgmSearchedIndex = bgmDataReceivedBytes.Count;
            }
            else
                lastBgmSearchedIndex = Math.Max(0, dataCount - 1);
        }

        /// <summary>
        /// 用于测试BGM性能
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="attribute"></param>
        /// <param name="arrayValue"></param>
        private static void BLE_OnDataReceivedTest(byte connection, ushort attribute, SOLVIZA.BGM111.ble_uint8array arrayValue)
        {
            // Measures BLE throughput: the 8-byte payload "ccccdddd" starts a run, "ddddcccc" ends
            // it, and chunk lengths in between are summed; other 8-byte chunks are not counted.
            // The rate is bytes per second, so 10000 bytes over 2000 ms gives 10000 / 2.0 = 5000.
            if (arrayValue.len > 0)
            {
                if (arrayValue.len == 8)
                {
                    string val = Encoding.UTF8.GetString(arrayValue.data, 0, (int)arrayValue.len);
                    if (val == "ccccdddd" && !start)
                    {
                        start = true;
                        starTime = DateTime.Now;
                        receivedBytes = 0;
                    }
                    else if (val == "ddddcccc" && start)
                    {
                        start = false;
                        time = DateTime.Now.Subtract(starTime).TotalMilliseconds;
                        double rate = receivedBytes / (time / 1000.0);
                        XmasCE.IO.Log.LogHelper.WriteInfo(typeof(DateTime), "-------测试完成------\r\nreceivedBytes: " + receivedBytes + " time: " + time + " rate: " + rate + "\r\n--------------------");
                    }

                }
                else
                {
                    receivedBytes += (int)arrayValue.len;
                }
            }
        }

        /// <summary>
        /// 接收BGM液晶活动数据;
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="attribute"></param>
        /// <param name="bytes"></param>
        private static void BLELiveDataReceived(byte connection, ushort attribute, byte[] bytes)
        {
            if (PowerManager.IsSleeped) return;
            CommActived = true;
            // Live data is forwarded whole, without line buffering, using the same per-connection
            // reply client as commands.
            BGM111Client currentClient = new BGM111Client(connection, attribute, "\r\n");
            ScpiListener.Entity.WriteToCommandBuffer(bytes, currentClient);
        }
        #endregion

        /// <summary>
        /// 结束所有与外界的通讯
        /// </summary>
        public static void ExitThread()
        {
            // Stopping first leaves the timer disarmed and the inactive event signalled.
            StopCommTimeout();
            if (iUsbClient.Entity.IsOpen)
                iUsbClient.Entity.Close();
            // This also unsubscribes the USB handler, and calls Close again even when the port was
            // just closed above.
            InitializeUsbClient(false);
            InitializeBGM111(false);
        }

        /// <summary>
        /// State of the throughput measurement; start keeps markers paired, ignoring a second start
        /// or a stop without a start.
        /// </summary>
        private static bool start = false;
        private static int receivedBytes = 0;
        private static double time = 0;
        private static DateTime starTime = DateTime.Now;
    }
}
