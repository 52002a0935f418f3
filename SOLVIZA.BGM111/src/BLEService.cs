/*
 * Drives a Bluetooth LE module over a serial port as a process-wide singleton. Start toggles the
 * module's enable line, opens the port, gives both native host libraries the same read, write and
 * peek callbacks, and launches two background threads. One thread waits for port receive events
 * and signals an AutoResetEvent. The other reads the firmware version, picks an SDK path from it,
 * and then loops without end: it pops module events, runs the pending Operation when none is
 * queued, and flushes one queued outgoing message per pass. Events drive Status, the connection
 * handle, the target attribute, the packet size and a handshake in which a client's '@' write
 * unlocks forwarding to OnDataReceived. Public methods only set Operation or enqueue data and then
 * set the event, so module commands run on the frame thread, while the handshake and live-data
 * timers call back on thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SOLVIZA.BGM111V2;
using SOLVIZA.BGM111V2.Common;
using XmasCE.Comm.Core;
using XmasCE.Comm.Serial;
using XmasCE.IO.Log;

namespace SOLVIZA.BGM111
{
    public class BLEService
    {
        /// <summary>
        /// Upper bound on the advertised name; the constructor passes it as maxLength to
        /// GetBLENameFromHostModel.
        /// </summary>
        public const int BELANME_MAXLENGTH = 13;

        /// <summary>
        /// Encoded as UTF-8 on each live-data tick and handed to OnBLELiveDataReceived; this class
        /// does not write it to the module itself.
        /// </summary>
        private const string _LiveDataCMD = "DATA:LIVe:ECHO?";

        /// <summary>
        /// These fields keep the delegates registered with native code in Start referenced for the
        /// life of the service, because a delegate referenced only from unmanaged code can be
        /// garbage-collected.
        /// </summary>
        private BGM111Native.OutputDelegate output;
        private BGM111Native.InputDelegate input;
        private BGM111Native.PeekDelegate peek;

        /// <summary>
        /// Second callback set, for the NcpHostCommon host API; it points at the same _Input,
        /// _Output and _Peek methods as the set above.
        /// </summary>
        private NcpHostCommon.FuncRead read;
        private NcpHostCommon.FuncWrite write;
        private NcpHostCommon.FuncPeek peek_v2;

        private static BLEService _Instance = null;
        /// <summary>
        /// Created lazily with double-checked locking on syncObj; the constructor is private, so
        /// this property is the only way to obtain a BLEService.
        /// </summary>
        public static BLEService Instance
        {
            get
            {
                if (_Instance == null)
                    lock (syncObj)
                        if (_Instance == null)
                        {
                            _Instance = new BLEService();
                        }
                return _Instance;
            }
        }

        /// <summary>
        /// Set true by StartBroadcasting (also reached from the handshake timeout) and false by
        /// StopBroadcasting and by the older firmware's boot event; a connection-closed event
        /// queues broadcasting again only while this is true.
        /// </summary>
        private bool _Enabled;
        public bool Enabled
        {
            get { return this._Enabled; }
            private set
            {
                _Enabled = value;
            }
        }

        private BLEServiceStatus _Status = BLEServiceStatus.Unkown;
        public BLEServiceStatus Status
        {
            get { return _Status; }
            // Raises OnStatusChanged only when the value really changes, passing the new status
            // first and the previous one second; the handler runs on whatever thread set Status,
            // which may be the frame thread or a timer thread.
            private set
            {
                if (_Status != value)
                {
                    BLEServiceStatus preStatus = _Status;

                    _Status = value;
                    OnStatusChanged?.Invoke(_Status, preStatus);
                }
            }
        }

        private byte[] _MACAddressBytes;
        public byte[] MACAddressBytes
        {
            get { return _MACAddressBytes; }
            private set { _MACAddressBytes = value; }
        }

        /// <summary>
        /// Formats exactly six bytes as colon-separated uppercase hex, e.g.
        /// {0x00,0x0B,0x57,0x1A,0x2B,0x3C} gives "00:0B:57:1A:2B:3C"; null or any other length
        /// gives an empty string.
        /// </summary>
        public string MACAddressText
        {
            get
            {
                if ((MACAddressBytes != null) && (MACAddressBytes.Length == 6))
                    return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", MACAddressBytes[0], MACAddressBytes[1], MACAddressBytes[2], MACAddressBytes[3], MACAddressBytes[4], MACAddressBytes[5]);
                else
                    return string.Empty;
            }
        }

        private string _BLEName;
        /// <summary>
        /// Read by StartBroadcast each time advertising starts, so a new value takes effect at the
        /// next broadcast start.
        /// </summary>
        public string BLEName
        {
            get { return _BLEName; }
            set { _BLEName = value; }
        }

        private ushort _VID;
        public ushort VID
        {
            get { return _VID; }
            set { _VID = value; }
        }

        private ushort _PID;
        public ushort PID
        {
            get { return _PID; }
            set { _PID = value; }
        }

        private string _FirmwareVersion;
        public string FirmwareVersion
        {
            get { return _FirmwareVersion; }
            private set { _FirmwareVersion = value; }
        }

        private BLEOperation _Operation;
        /// <summary>
        /// Pending command that the frame thread carries out whenever no event is waiting.
        /// HandleOperations sets it to None only after the command succeeds, so a failed start or
        /// stop is retried on the next idle pass.
        /// </summary>
        private BLEOperation Operation
        {
            get { return this._Operation; }
            set { this._Operation = value; }
        }

        private byte _ConnectionHandle;
        /// <summary>
        /// Taken from the connection-opened event and set back to 0 on close while Enabled;
        /// SendData(byte, ushort, byte[]) refuses any connection that differs from it.
        /// </summary>
        public byte ConnectionHandle
        {
            get { return _ConnectionHandle; }
            private set { _ConnectionHandle = value; }
        }

        private byte _BroadcastHandle;
        /// <summary>
        /// Filled from CreateBroadcast on the newer SDK path; on the older path it stays 0.
        /// </summary>
        public byte BroadcastHandle
        {
            get { return _BroadcastHandle; }
            set { _BroadcastHandle = value; }
        }

        private ushort _Attribute;
        /// <summary>
        /// Characteristic from the latest characteristic-status event; outgoing chunks are written
        /// to it, and incoming value events are handled only when they target it.
        /// </summary>
        public ushort Attribute
        {
            get { return _Attribute; }
            private set { _Attribute = value; }
        }

        /// <summary>
        /// Chunk size used by SendData(); starts at 20 and is replaced by the exchanged MTU minus
        /// 3, e.g. MTU 247 gives 244-byte chunks.
        /// </summary>
        private int MaxPackLength = 20;

        private bool _HandShaked;
        /// <summary>
        /// False until a client writes a value whose first byte is '@' to Attribute; until then
        /// incoming values are not forwarded. StartBroadcasting and the start-broadcast operation
        /// clear it again.
        /// </summary>
        public bool HandShaked
        {
            get { return _HandShaked; }
            private set { _HandShaked = value; }
        }

        public delegate void OnDataReceivedHandle(byte connection, ushort attribute, ble_uint8array arrayValue);
        public delegate void OnStatusChangedHandle(BLEServiceStatus curStatus, BLEServiceStatus preStatus);

        /// <summary>
        /// Public delegate fields rather than events, so assigning one replaces any earlier
        /// handler. OnDataReceived is invoked on the frame thread.
        /// </summary>
        public OnDataReceivedHandle OnDataReceived = null;
        public OnStatusChangedHandle OnStatusChanged = null;
        public delegate void OnBLELiveDataReceivedHandler(byte connection, ushort attribute, byte[] bytes);
        /// <summary>
        /// Invoked from the live-data timer's thread-pool callback.
        /// </summary>
        public OnBLELiveDataReceivedHandler OnBLELiveDataReceived = null;

        /// <summary>
        /// The port starts at 9600 baud. The newer path's boot event replaces it with a new
        /// 115200-baud port, and the reset operation sets 9600 again.
        /// </summary>
        private iSerialPort _SerialComm = new iSerialPort("COM7", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
        /// <summary>
        /// Set on the frame thread from the firmware version. While it is unknown, the
        /// SDK-switching helpers below take no module action and return false, except
        /// CreateBroadcast, which returns true, and StartBroadcast, which falls through to the
        /// older API.
        /// </summary>
        private BLESDKVersion SDKVersion = BLESDKVersion.unknown;

        private BLEService()
        {
            // The field already holds Unkown, so this assignment raises no OnStatusChanged.
            Status = BLEServiceStatus.Unkown;

            Enabled = false;
            HandShaked = false;

            // All-zero address until a boot event supplies the module's real one.
            MACAddressBytes = new byte[] { 0, 0, 0, 0, 0, 0 };
            BLEName = GetBLENameFromHostModel(SOLVIZA.Core.Settings.SOLVIZAHost.Model, BELANME_MAXLENGTH);
            // VID and PID are fixed here and passed with every broadcast start.
            VID = 0x2E19;//11801
            PID = 0x02A0;//672
        }

        /// <summary>
        /// Builds a name of at most maxLength characters. Any exception is logged and gives an
        /// empty string.
        /// </summary>
        private string GetBLENameFromHostModel(string model, int maxLength)
        {
            try
            {
                // No usable model (empty, or one or two characters starting with '?') falls back
                // to the host serial number, keeping its last maxLength characters, e.g. a
                // 16-character serial keeps characters 3 to 15. An empty or null serial is
                // returned as is.
                if (string.IsNullOrEmpty(model)
                    || ((model.Length == 1 || model.Length == 2) && model.StartsWith("?")))
                {
                    string serailnumner = SOLVIZA.Core.Settings.SOLVIZAHost.SerialNumber;
                    if (!string.IsNullOrEmpty(serailnumner))
                    {
                        if (serailnumner.Length > maxLength)
                            serailnumner = serailnumner.Substring(serailnumner.Length - maxLength, maxLength);
                    }
                    return serailnumner;
                }
                // The model already fits, so the loop rejoins every dash-separated part without
                // cutting any, e.g. "AB-12" stays "AB-12". A dash is added only after something
                // has been appended, so an empty leading part adds nothing.
                if (model.Length <= maxLength)
                {
                    string[] modelparts = model.Split(new char[] { '-' });

                    StringBuilder modelSB = new StringBuilder();
                    int curLength = 0;
                    foreach (string part in modelparts)
                    {
                        if ((curLength + (curLength > 0 ? 1 : 0) + part.Length) <= maxLength)
                        {
                            if (curLength > 0) modelSB.Append('-');
                            modelSB.Append(part);
                            curLength = modelSB.Length;
                        }
                        else
                            break;
                    }
                    return modelSB.ToString();
                }
                else
                {
                    // The model is too long. Text before the first dash is used when it fits, e.g.
                    // "PRO100-XL-ABCDEF" gives "PRO100"; a first part longer than maxLength is cut
                    // to maxLength.
                    int indexOfDash = model.IndexOf('-');
                    if (indexOfDash > 0)
                    {
                        if (indexOfDash <= maxLength)
                            return model.Substring(0, indexOfDash);
                        else
                            return model.Substring(0, maxLength);
                    }
                    else if (indexOfDash == 0)
                    {
                        // A model starting with '-' skips that dash and takes the next maxLength
                        // characters; the model is longer than maxLength here, so enough
                        // characters remain.
                        return model.Substring(1, maxLength);
                    }

                    // No dash at all: the first maxLength characters.
                    return model.Substring(0, maxLength);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(this.GetType(), ex.Message + ex.StackTrace);
                return "";
            }
        }

        private static object obj = new object();
        /// <summary>
        /// Lock for the lazy creation in Instance; it is static so that it exists before any
        /// instance does.
        /// </summary>
        private static object syncObj = new object();

        /// <summary>
        /// Returns false, after logging, if resetting the module, opening the port or registering
        /// the callbacks throws; no thread is started in that case. The event and threads are
        /// created only when their fields are null, so calling Start again reopens the port but
        /// reuses running threads.
        /// </summary>
        public bool Start()
        {
            if (_Wait2ReceiveEvent == null)
            {
                _Wait2ReceiveEvent = new AutoResetEvent(false);
            }
            try
            {
                // Holds the module's enable line off for 500 ms, then turns it on again before the
                // port is opened.
                SOLVIZA.Core.Platform.Gpios.SetBTEnable(false);
                System.Threading.Thread.Sleep(500);
                SOLVIZA.Core.Platform.Gpios.SetBTEnable(true);

                _SerialComm.WriteTimeout = 1000;
                _SerialComm.ReadTimeout = 1000;
                // A port that is still open is closed first so that Open starts from a fresh
                // handle; the 100 ms pause separates the close from the reopen.
                if (_SerialComm.isOpen)
                {
                    _SerialComm.Close();
                    Thread.Sleep(100);
                }
                var ret = _SerialComm.Open();
                // Drops any bytes left from before the module was toggled.
                _SerialComm.DiscardInBuffer();
                _SerialComm.DiscardOutBuffer();

                // Both host libraries get the same port callbacks, so whichever API the frame
                // thread later uses reads and writes through _SerialComm.
                output = _Output;
                input = _Input;
                peek = _Peek;
                BGM111Native.ble_initialize_nonblock(output, input, peek);

                read = _Input;
                write = _Output;
                peek_v2 = _Peek;
                NcpHostCommon.HostApiInitializeNonBlock(write, read, peek_v2);
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(this.GetType(), ex.Message);
                return false;
            }


            // Background threads, so they do not keep the process alive on exit.
            if (_SerialPortReceivedThread == null)
            {
                _SerialPortReceivedThread = new Thread(OnSerialPortReceiving);
                _SerialPortReceivedThread.IsBackground = true;
                SOLVIZA.Core.Helper.SetThreadAffinity(_SerialPortReceivedThread);
                _SerialPortReceivedThread.Start();
            }

            if (_BLEFrameReceivedThread == null)
            {
                _BLEFrameReceivedThread = new Thread(OnBLEFrameReceiving);
                _BLEFrameReceivedThread.IsBackground = true;
                SOLVIZA.Core.Helper.SetThreadAffinity(_BLEFrameReceivedThread);
                _BLEFrameReceivedThread.Start();
            }
            return true;
        }
        /// <summary>
        /// Tries to close the current connection, closes the port, aborts both threads and waits up
        /// to 1 s for each. Exceptions from Abort or Join are swallowed, and the fields are cleared
        /// in finally so a later Start creates new threads.
        /// </summary>
        public void Stop()
        {
            StopConnnect(ConnectionHandle);
            _SerialComm.Close();


            if (_SerialPortReceivedThread != null)
                try
                {
                    _SerialPortReceivedThread.Abort();
                    _SerialPortReceivedThread.Join(1000);
                }
                catch { }
                finally
                {
                    _SerialPortReceivedThread = null;
                }

            if (_BLEFrameReceivedThread != null)
                try
                {
                    _BLEFrameReceivedThread.Abort();
                    _BLEFrameReceivedThread.Join(1000);
                }
                catch { }
                finally
                {
                    _BLEFrameReceivedThread = null;
                }

            // Closing and clearing the event makes Start create a new one.
            if (_Wait2ReceiveEvent != null)
            {
                _Wait2ReceiveEvent.Close();
                _Wait2ReceiveEvent = null;
            }
        }

        private Thread _SerialPortReceivedThread = null;
        private AutoResetEvent _Wait2ReceiveEvent = null;
        private Thread _BLEFrameReceivedThread = null;
        /// <summary>
        /// Receive watcher: it only signals _Wait2ReceiveEvent, while the actual reads happen in
        /// _Input on the frame thread.
        /// </summary>
        private void OnSerialPortReceiving()
        {
            UInt32 eventMask;

            uint bufsize = 1024 * 2;
            byte[] lpBuf = new byte[bufsize];

            iSerialPort.COMSTAT lpStat;
            lpStat = new iSerialPort.COMSTAT();
            UInt32 lpErrs = 0;
            UInt32 dw;

            int _handle = _SerialComm.Handle;
            bool bresult;
            // If the port has no handle when the thread starts, the thread ends here; Start
            // creates another only after Stop has cleared the field.
            if (_handle == -1)
                return;
            bresult = iSerialPort.SetCommMask(_handle, iSerialPort.EV_RXCHAR);
            while (true)
            {
                // The handle is read again on each pass because the boot event and the reset
                // operation close, reopen or replace the port, which changes it.
                _handle = _SerialComm.Handle;
                if (_handle == -1)
                {
                    Thread.Sleep(50);
                    continue;
                }
                bresult = iSerialPort.SetCommMask(_handle, iSerialPort.EV_RXCHAR);
                // Blocks until the mask fires; the mask is re-armed before and after each wait so
                // only received-character events wake the loop.
                if (iSerialPort.WaitCommEvent(_handle, out eventMask, IntPtr.Zero))
                {
                    iSerialPort.SetCommMask(_handle, iSerialPort.EV_RXCHAR);
                    if ((eventMask & iSerialPort.EV_RXCHAR) != 0)
                    {
                        // ClearCommError reports line-error flags and queue counts. On any error
                        // the port is purged and no signal is given; otherwise the event is set
                        // only when bytes are queued.
                        if (iSerialPort.ClearCommError((IntPtr)_handle, ref lpErrs, ref lpStat) && (lpErrs != 0))
                            iSerialPort.PurgeComm(_handle, 5);
                        else
                        {
                            dw = lpStat.cbInQue;
                            if (dw > 0)
                            {
                                if (_Wait2ReceiveEvent != null) _Wait2ReceiveEvent.Set();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transmit callback for the native libraries: it copies dataLength bytes out of unmanaged
        /// memory and writes them all to the port.
        /// </summary>
        private void _Output(uint dataLength, IntPtr data)
        {
            byte[] send_data = new byte[dataLength];
            System.Runtime.InteropServices.Marshal.Copy(data, send_data, 0, (int)dataLength);

            _SerialComm.Write(send_data, (int)dataLength);
        }

        /// <summary>
        /// Blocking receive callback: it fills the native buffer with exactly dataLength bytes and
        /// returns dataLength, or returns -1 on timeout or on any exception.
        /// </summary>
        private int _Input(uint dataLength, IntPtr data)
        {
            int total = (int)dataLength;
            int totalRead = 0;

            byte[] bytes = new byte[total];
            try
            {
                int timeouts = 0;
                while (total > 0)
                {
                    int bytesToRead = _SerialComm.BytesToRead;
                    // It reads only once the whole remaining count is buffered. Read may still
                    // return fewer bytes, so total is recomputed from totalRead below.
                    if (total <= bytesToRead)
                    {
                        int intBytes = _SerialComm.Read(bytes, totalRead, total);
                        totalRead += intBytes;
                    }
                    else
                    {
                        // The wait scales with the transfer time of the missing bytes plus 100 ms,
                        // e.g. 4 bytes at 9600 baud give 32000/9600 = 3, so 103 ms, and at 115200
                        // baud 100 ms. A signal resets the counter, and the third wait in a row
                        // without one returns -1. A null event counts as signalled, so the loop
                        // then polls.
                        if (_Wait2ReceiveEvent == null || _Wait2ReceiveEvent.WaitOne(total * 1000 * 8 / _SerialComm.BaudRate + 100, false))
                            timeouts = 0;
                        else if (timeouts++ >= 2)
                            return -1;
                        continue;
                    }
                    total = (int)dataLength - totalRead;
                }

                // The native buffer is written only after every requested byte has arrived.
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, data, (int)dataLength);
            }
            catch
            {
                return -1;
            }
            return (int)dataLength;
        }

        /// <summary>
        /// Lets the non-blocking native APIs see how many bytes are waiting before they read.
        /// </summary>
        private int _Peek()
        {
            return _SerialComm.BytesToRead;
        }

        private int sleepTime = 4;
        /// <summary>
        /// Frame thread. It asks for the firmware version up to 20 times until a non-empty string
        /// comes back, then runs the event loop matching that version. With any other version the
        /// method returns and no events are processed.
        /// </summary>
        private void OnBLEFrameReceiving()
        {
            string firmwareversion = null;
            int readVersionTimes = 0;


            do
            {
                if (BGM111Native.ble_getFirmwareVersion(out firmwareversion))
                {
                    // Trailing NUL padding is trimmed before the version is compared.
                    FirmwareVersion = (null == firmwareversion) ? string.Empty : firmwareversion.TrimEnd('\0');
                }
                readVersionTimes++;
            } while (string.IsNullOrEmpty(firmwareversion) && readVersionTimes < 20);

            // Newer SDK path: reset the module, wait 2 s, allocate a broadcast handle and queue a
            // broadcast start, which the first idle pass carries out.
            if (FirmwareVersion == "V02.01")
            {
                NcpHostCommon.Reset(0);
                System.Threading.Thread.Sleep(2000);


                SDKVersion = BLESDKVersion.BGMSDK3_2_4;
                Operation = BLEOperation.StartBroadcasting;
                byte bdhandle = 0;
                if (CreateBroadcast(ref bdhandle))
                {
                    BroadcastHandle = bdhandle;
                }
                while (true)
                {
                    try
                    {
                        BlueToothApiMessage xEvents = new BlueToothApiMessage();
                        // A popped event is handled; otherwise the pending Operation runs, and
                        // with None that blocks on the receive event. Each pass then flushes at
                        // most one queued message.
                        StatusCode resultStatus = NcpHostCommon.PopEvent(ref xEvents);
                        if (resultStatus == StatusCode.Ok)
                            HandleEvents(xEvents);
                        else
                            HandleOperations(Operation);
                        SendData();
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged and the loop continues, so one bad event does not
                        // end the thread.
                        LogHelper.WriteInfo(this.GetType(), "PopEvent: " + ex.Message + ex.StackTrace);
                    }
                }
            }
            else if (FirmwareVersion == "V00.01")
            {
                //system_reset
                BGM111Native.ble_cmd_system_reset(0);
                // Older SDK path: after the reset and a 2 s pause it polls ble_peek_event. A zero
                // pointer means no event, and anything else is marshalled into a ble_cmd_packet.
                // No broadcast handle is allocated here.
                System.Threading.Thread.Sleep(2000);

                SDKVersion = BLESDKVersion.BGMSDK2_11_5;
                IntPtr xEvents = IntPtr.Zero;
                while (true)
                {
                    xEvents = BGM111Native.ble_peek_event();

                    if (xEvents == IntPtr.Zero)
                    {
                        HandleOperations(Operation);
                    }
                    else
                    {
                        ble_cmd_packet xEvent = (ble_cmd_packet)System.Runtime.InteropServices.Marshal.PtrToStructure(xEvents, typeof(ble_cmd_packet));
                        HandleEvents(ref xEvent);
                    }
                    SendData();
                }
            }
        }

        /// <summary>
        /// Sends the first queued message split into MaxPackLength chunks, then removes it. E.g. 45
        /// bytes with 20-byte chunks: packs = 3, so bytes 0-19 and 20-39 go in the loop and the
        /// last chunk is bytes 40-44 (5 bytes). 40 bytes give two full chunks. Each chunk goes
        /// through the retrying SendData overload, and its result is not checked, so the message is
        /// removed even if a chunk fails.
        /// </summary>
        private void SendData()
        {
            if (_senddatas.Count > 0 && _senddatas[0].Count > 0)
            {
                try
                {
                    // The lock is held for the whole transmission, so SendData(byte[]) callers
                    // wait until the current message has gone out.
                    lock (_senddatas)
                    {
                        var data = _senddatas[0].ToArray();

                        int packs = (data.Length + MaxPackLength - 1) / MaxPackLength;
                        for (int i = 0; i < packs - 1; i++)
                        {
                            byte[] pack = data.ToList().GetRange(i * MaxPackLength, MaxPackLength).ToArray();

                            SendData(this.ConnectionHandle, this.Attribute, pack);
                        }

                        int indexstart = (packs - 1) * MaxPackLength;
                        int leftlen = data.Length - indexstart;
                        byte[] lastpack = data.ToList().GetRange(indexstart, leftlen).ToArray();

                        SendData(this.ConnectionHandle, this.Attribute, lastpack);
                        _senddatas.RemoveAt(0);
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteInfo(typeof(int), "Exception: " + ex.Message + ex.StackTrace);
                }
            }

        }

        /// <summary>
        /// Event handler for the newer SDK, dispatching on the event id.
        /// </summary>
        private void HandleEvents(BlueToothApiMessage eventMessage)
        {
            switch (eventMessage.GetEventId())
            {
                case EventId.sl_bt_evt_system_boot_id:
                    Status = BLEServiceStatus.Booted;
                    // The module's address replaces the all-zero placeholder used in broadcasts.
                    BGM111DllV2.ble_getAddress(out byte[] address, out int size);
                    MACAddressBytes = address;

                    
                    uint iOutPutSize = 0;
                    uint iDataType = 2;
                    uint iSendDataLen = 128;
                    byte[] orgData = new byte[iSendDataLen];
                    byte[] message = new byte[] { 3, 2 };
                    // Sends the fixed user message {3, 2} to the module before the port is
                    // reopened at 115200 baud.
                    SOLVIZA.BGM111V2.User.UserAPI.UserMessageToTarget(iDataType, message, iSendDataLen, ref iOutPutSize, orgData);
                    _SerialComm.BaudRate = 115200;
                    _SerialComm.Close();
                    Thread.Sleep(100);
                    // A new port object replaces the old one. _Input, _Output and the receive
                    // thread all read the field, so they move to the new port.
                    _SerialComm = new iSerialPort("COM7", 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                    _SerialComm.DiscardInBuffer();
                    _SerialComm.DiscardOutBuffer();
                    var ok = _SerialComm.Open();
                    // Status passes Booted then Initialized, so subscribers see two changes; the
                    // StartBroadcasting operation queued at thread start then runs on the next
                    // idle pass.
                    Status = BLEServiceStatus.Initialized;
                    break;
                case EventId.sl_bt_evt_connection_opened_id:
                    sl_bt_evt_connection_opened_t connectionopened_evt = new sl_bt_evt_connection_opened_t();
                    connectionopened_evt.FromByteArray(eventMessage.data);
                    this.ConnectionHandle = connectionopened_evt.connection;
                    Status = BLEServiceStatus.Connected;
                    // A client gets 10 s to complete the '@' handshake before HandshakeTimer_Tick
                    // drops it.
                    StartHandshakeTimeout(10000);
                    break;
                case EventId.sl_bt_evt_connection_closed_id:
                    StopHandshakeTimeout();
                    StopLiveDataSendTimer();
                    // Both timers stop on close, but a broadcast restart is queued only if
                    // broadcasting was enabled. Status is not changed here.
                    if (Enabled)
                    {
                        ConnectionHandle = 0;
                        Operation = BLEOperation.StartBroadcasting;
                    }
                    break;
                case EventId.sl_bt_evt_gatt_server_characteristic_status_id:
                    sl_bt_evt_gatt_server_characteristic_status_t statuscharacteristics_evt = new sl_bt_evt_gatt_server_characteristic_status_t();
                    statuscharacteristics_evt.FromByteArray(eventMessage.data);
                    this.Attribute = statuscharacteristics_evt.characteristic;
                    // When the status flag reports a client-configuration change, the timeout
                    // restarts at 5 s and "CODE?\r\n" is written to the characteristic; a reply
                    // starting with '@' completes the handshake.
                    if (statuscharacteristics_evt.statusFlags == CharacteristicStatusFlag.TrueClientConfigChanged)
                    {
                        StartHandshakeTimeout(5000);
                        SendData(this.ConnectionHandle, this.Attribute, "CODE?\r\n");
                    }
                    break;
                case EventId.sl_bt_evt_gatt_mtu_exchanged_id:
                    sl_bt_evt_gatt_mtu_exchanged_t exchanged_evt = new sl_bt_evt_gatt_mtu_exchanged_t();
                    exchanged_evt.FromByteArray(eventMessage.data);
                    // E.g. MTU 23 gives 20, the starting value.
                    MaxPackLength = exchanged_evt.mtu - 3;
                    break;
                case EventId.sl_bt_evt_gatt_server_attribute_value_id:
                    sl_bt_evt_gatt_server_attribute_value_t valuechanged_evt = new sl_bt_evt_gatt_server_attribute_value_t();
                    valuechanged_evt.FromByteArray(eventMessage.data);
                    // Writes to other attributes are ignored.
                    if (valuechanged_evt.attribute == this.Attribute)
                    {
                        uint writenBytes = 0;
                        byte[] value = valuechanged_evt.value.data;
                        if (HandShaked)
                        {
                            if (OnDataReceived != null)
                            {
                                // Builds a length-prefixed copy, e.g. value {0x41,0x42} becomes
                                // {2,0x41,0x42}, which ble_uint8array.TryParse reads from offset
                                // 0.
                                byte length = (byte)value.Length;
                                byte[] V2 = new byte[length + 1];
                                V2[0] = length;

                                System.Array.Copy(value, 0, V2, 1, length);
                                OnDataReceived.Invoke(valuechanged_evt.connection, valuechanged_evt.attribute, ble_uint8array.TryParse(V2, 0));
                            }
                        }
                        else if (value[0] == '@')
                        {
                            StopHandshakeTimeout();
                            HandShaked = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Event handler for the older SDK: it dispatches on the message id taken from the packet
        /// header, and each case parses its own event struct.
        /// </summary>
        private void HandleEvents(ref ble_cmd_packet evt)
        {
            switch (BGM111Native.GetMsgId(evt.header))
            {
                case 0x0100A0:
                    {
                        // Unlike the newer path, this boot handling clears ConnectionHandle and
                        // Enabled and leaves the baud rate unchanged, so a later close queues no
                        // broadcast until StartBroadcasting is called.
                        Status = BLEServiceStatus.Booted;
                        this.ConnectionHandle = 0;
                        this.Enabled = false;

                        ble_msg_system_boot_evt_t bootevt = ble_msg_system_boot_evt_t.TryParse(evt.data);
                        ushort protocolVersion = (bootevt == null) ? (ushort)0 : bootevt.major;

                        BGM111Native.ble_getAddress(out var address);
                        MACAddressBytes = address;

                        Status = BLEServiceStatus.Initialized;
                    }
                    break;
                case 0x010800A0:
                    // Same handling as the connection-closed branch of the other overload: stop
                    // both timers, and queue broadcasting again only while Enabled.
                    StopHandshakeTimeout();
                    StopLiveDataSendTimer();
                    if (Enabled)
                    {
                        ConnectionHandle = 0;
                        Operation = BLEOperation.StartBroadcasting;
                    }
                    break;
                case 0x0800A0:
                    ble_msg_le_connection_opened_evt_t conevt = ble_msg_le_connection_opened_evt_t.TryParse(evt.data);
                    // An unparsable event leaves the handle at 0.
                    this.ConnectionHandle = (conevt != null) ? conevt.connection : (byte)0;
                    Status = BLEServiceStatus.Connected;
                    StartHandshakeTimeout(10 * 1000);
                    break;
                case 0x030A00A0:
                    // Same flow as the newer path: store the characteristic and, on a
                    // client-configuration status, restart the timeout at 5 s and send
                    // "CODE?\r\n".
                    ble_msg_gatt_server_characteristic_status_evt_t characteristicstatusevt = ble_msg_gatt_server_characteristic_status_evt_t.TryParse(evt.data);
                    this.Attribute = characteristicstatusevt.characteristic;
                    if (characteristicstatusevt.status_flags == ble_msg_gatt_server_characteristic_status_flag.gatt_server_client_config)
                    {
                        StartHandshakeTimeout(5 * 1000);
                        SendData(this.ConnectionHandle, this.Attribute, "CODE?\r\n");
                    }
                    break;
                case 0x0900A0:
                    gecko_msg_gatt_mtu_exchanged_evt_t mtuexcanevt = gecko_msg_gatt_mtu_exchanged_evt_t.TryParse(evt.data);
                    // MTU minus 3 becomes the chunk size, as in the newer path.
                    MaxPackLength = mtuexcanevt.mtu - 3;
                    break;
                case 0x0A00A0:
                    ble_msg_gatt_server_attribute_value_evt_t attributevalue = ble_msg_gatt_server_attribute_value_evt_t.TryParse(evt.data);
                    if (attributevalue.attribute == this.Attribute)
                    {
                        if (HandShaked)
                        {
                            if (OnDataReceived != null)
                            {
                                // The parsed ble_uint8array is passed on as is, with no length
                                // prefix added.
                                OnDataReceived.Invoke(attributevalue.connection, attributevalue.attribute, attributevalue.value);
                            }
                        }
                        else if (attributevalue.value.data[0] == '@')
                        {
                            StopHandshakeTimeout();
                            HandShaked = true;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Runs on the frame thread whenever no event is pending.
        /// </summary>
        private void HandleOperations(BLEOperation operation)
        {
            switch (operation)
            {
                case BLEOperation.StartBroadcasting:
                    HandShaked = false;
                    // When the BLE settings say BLE is not opened, the request is dropped without
                    // advertising.
                    if (!SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened)
                    {
                        Operation = BLEOperation.None;
                        break;
                    }
                    // A failed start leaves Operation unchanged, so it is tried again on the next
                    // idle pass.
                    if (StartBroadcast(BroadcastHandle))
                    {
                        Status = BLEServiceStatus.Broadcasting;
                        Operation = BLEOperation.None;
                    }
                    break;
                case BLEOperation.StopBroadcasting:
                    // A live connection is closed first; Status drops to Booted only once
                    // advertising has stopped.
                    if (Status == BLEServiceStatus.Connected)
                        if (StopConnnect(ConnectionHandle))
                            Status = BLEServiceStatus.Broadcasting;

                    if (StopBroadcast(BroadcastHandle))
                    {
                        Status = BLEServiceStatus.Booted;
                        Operation = BLEOperation.None;
                    }
                    break;
                case BLEOperation.Reset:
                    // Resets the module, waits 1 s, queues a broadcast restart and returns the
                    // port to 9600 baud, the rate in use before the newer path's boot event raises
                    // it to 115200.
                    Ble_Reset();
                    System.Threading.Thread.Sleep(1000);
                    Operation = BLEOperation.StartBroadcasting;

                    _SerialComm.BaudRate = 9600;
                    _SerialComm.Close();
                    _SerialComm.Open();
                    break;
                default:
                    // With nothing to do, the thread blocks until the receive watcher,
                    // SendData(byte[]), StartBroadcasting, StopBroadcasting or Reset sets the
                    // event, so the loop does not spin.
                    if (_Wait2ReceiveEvent != null)
                    {
                        _Wait2ReceiveEvent.WaitOne();
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the newer SDK allocates a broadcast handle; every other case reports success with
        /// handle 0.
        /// </summary>
        private bool CreateBroadcast(ref byte broadcastHandle)
        {
            broadcastHandle = 0;
            switch (SDKVersion)
            {
                case BLESDKVersion.BGMSDK3_2_4:
                    return BGM111DllV2.ble_createBroadcast(ref broadcastHandle);
                case BLESDKVersion.BGMSDK2_11_5:
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Exceptions are logged and give false; an unknown SDK version uses the older API.
        /// </summary>
        private bool StartBroadcast(byte broadcastHandle)
        {
            bool ret = false;
            try
            {
                switch (SDKVersion)
                {
                    case BLESDKVersion.BGMSDK3_2_4:
                        ret = BGM111DllV2.ble_startBroadcast(BLEName, VID, PID, MACAddressBytes, broadcastHandle);
                        break;
                    case BLESDKVersion.BGMSDK2_11_5:
                    default:
                        ret = BGM111Native.ble_startBroadcast(BLEName, VID, PID, MACAddressBytes);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(this.GetType(), ex.Message + ex.StackTrace);
            }
            return ret;
        }

        private bool StopConnnect(byte connectionHandle)
        {
            bool ret = false;
            switch (SDKVersion)
            {
                case BLESDKVersion.BGMSDK3_2_4:
                    ret = BGM111DllV2.ble_stopConnection(connectionHandle);
                    break;
                case BLESDKVersion.BGMSDK2_11_5:
                    ret = BGM111Native.ble_stopConnection(connectionHandle);
                    break;
            }
            return ret;
        }

        private bool StopBroadcast(byte broadcastHandle)
        {
            bool ret = false;
            switch (SDKVersion)
            {
                case BLESDKVersion.BGMSDK3_2_4:
                    ret = BGM111DllV2.ble_stopBroadcast(broadcastHandle);
                    break;
                case BLESDKVersion.BGMSDK2_11_5:
                    ret = BGM111Native.ble_stopBroadcast(broadcastHandle);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The older API's reset is reported as successful without a result from the module.
        /// </summary>
        private bool Ble_Reset()
        {
            bool ret = false;
            switch (SDKVersion)
            {
                case BLESDKVersion.BGMSDK3_2_4:
                    ret = NcpHostCommon.Reset(0) == StatusCode.Ok;
                    break;
                case BLESDKVersion.BGMSDK2_11_5:
                    BGM111Native.ble_cmd_system_reset(0);
                    ret = true;
                    break;
            }
            return ret;
        }


        /// <summary>
        /// One-shot timer: Change re-arms it with a new delay instead of creating another timer.
        /// </summary>
        private Timer _HandshakeTimer = null;
        private void StartHandshakeTimeout(int delayMilliseconds)
        {
            if (_HandshakeTimer == null)
                _HandshakeTimer = new Timer(HandshakeTimer_Tick, null, delayMilliseconds, Timeout.Infinite);
            else
                _HandshakeTimer.Change(delayMilliseconds, Timeout.Infinite);
        }

        private void StopHandshakeTimeout()
        {
            if (_HandshakeTimer != null)
                _HandshakeTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The handshake did not finish in time: drop the client if one is connected. The older SDK
        /// then resets the module, while the newer one restarts advertising, which also sets
        /// Enabled true.
        /// </summary>
        private void HandshakeTimer_Tick(object state)
        {
            if (Status == BLEServiceStatus.Connected)
                if (StopConnnect(ConnectionHandle))
                    Status = BLEServiceStatus.Broadcasting;
            if (SDKVersion == BLESDKVersion.BGMSDK2_11_5)
            {
                StopLiveDataSendTimer();
                Reset();
                return;
            }
            StartBroadcasting();
        }

        /// <summary>
        /// Checked in the tick as well as stopping the timer, because a callback already queued can
        /// still run after Change.
        /// </summary>
        private bool _livedataEnable = false;
        private int _LiveDataSendIntervalMilliseconds = 1000;
        private Timer _LiveDataSendTimer = null;
        /// <summary>
        /// The first tick comes after 50 ms, then one each interval.
        /// </summary>
        private void StartLiveDataSendTimer(int timeIntervalMillisecond)
        {
            _LiveDataSendIntervalMilliseconds = timeIntervalMillisecond;
            if (_LiveDataSendTimer == null)
                _LiveDataSendTimer = new Timer(LiveDataSendIntervalTick, null, 50, _LiveDataSendIntervalMilliseconds);
            else
                _LiveDataSendTimer.Change(50, _LiveDataSendIntervalMilliseconds);

            _livedataEnable = true;
        }
        private void StopLiveDataSendTimer()
        {
            _livedataEnable = false;
            if (_LiveDataSendTimer != null)
                _LiveDataSendTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void LiveDataSendIntervalTick(object state)
        {
            if (_livedataEnable)
            {
                var livedatasend2Host = System.Text.Encoding.UTF8.GetBytes(_LiveDataCMD);
                // Skips the tick while more than one message is waiting to be sent, so live-data
                // requests don't pile up behind a slow link.
                if (_senddatas.Count > 1)
                {
                    return;
                }

                if (OnBLELiveDataReceived != null)
                {
                    OnBLELiveDataReceived.Invoke(ConnectionHandle, Attribute, livedatasend2Host);
                }
            }
        }

        /// <summary>
        /// Refused with false unless a handshaked client is connected. Then isUpLoad starts the
        /// timer with the given interval or stops it; false is also returned if that throws.
        /// </summary>
        public bool DataLiveUpLoadStatusChanged(bool isUpLoad, int timeIntervalMillisecond)
        {
            if (!HandShaked || Status != BLEServiceStatus.Connected)
                return false;
            try
            {
                if (isUpLoad && Status == BLEServiceStatus.Connected)
                    StartLiveDataSendTimer(timeIntervalMillisecond);
                else
                    StopLiveDataSendTimer();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(this.GetType(), ex.Message);
                return false;
            }
        }

        private bool SendData(byte connection, ushort attribute, string cmd)
        {
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(cmd);
            return SendData(connection, attribute, buffer);
        }

        /// <summary>
        /// Rejects null data and any connection other than the current one. The length is cast to a
        /// byte. Up to 4 attempts are made, e.g. four failures in a row bring timeouts to 4 and
        /// break with false.
        /// </summary>
        private bool SendData(byte connection, ushort attribute, byte[] pData)
        {
            if (pData == null || connection != ConnectionHandle)
                return false;
            byte length = (byte)pData.Length;

            int timeouts = 0;
            bool result = false;
            while (!result)
            {
                result = BleSendData(connection, attribute, pData, length);
                if (result) break;
                if (++timeouts >= 4) break;
            }
            return result;
        }

        private bool BleSendData(byte connection, ushort attribute, byte[] data, byte dataLength)
        {
            bool ret = false;
            switch (SDKVersion)
            {
                case BLESDKVersion.BGMSDK3_2_4:
                    ret = BGM111DllV2.ble_sendData(connection, attribute, data, dataLength);
                    break;
                case BLESDKVersion.BGMSDK2_11_5:
                    // The older API takes an unmanaged buffer, so the bytes are copied into one
                    // that is freed right after the call.
                    IntPtr valuebuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataLength);
                    System.Runtime.InteropServices.Marshal.Copy(data, 0, valuebuffer, dataLength);
                    ret = BGM111Native.ble_sendData(connection, attribute, valuebuffer, dataLength);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(valuebuffer);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Queue of whole outgoing messages, each a copy of the caller's array, guarded by locking
        /// on the list itself; SendData() sends and removes them one at a time.
        /// </summary>
        private List<List<byte>> _senddatas = new List<List<byte>>();
        /// <summary>
        /// Ignores null or empty data, queues a copy and wakes the frame thread, which sends it in
        /// MaxPackLength chunks on a later pass.
        /// </summary>
        public void SendData(byte[] data)
        {
            if (data != null && data.Length > 0)
            {
                lock (_senddatas)
                    _senddatas.Add(new List<byte>(data));
                _Wait2ReceiveEvent?.Set();
            }
        }
        /// <summary>
        /// Only queues the request and returns true. Advertising actually starts on the frame
        /// thread, subject to the BLE settings and retried until it succeeds.
        /// </summary>
        public bool StartBroadcasting()
        {
            StopHandshakeTimeout();
            StopLiveDataSendTimer();
            Operation = BLEOperation.StartBroadcasting;
            Enabled = true;
            HandShaked = false;
            _Wait2ReceiveEvent?.Set();

            return true;
        }

        /// <summary>
        /// Queues a disconnect and stop for the frame thread; Enabled false keeps a later close
        /// from restarting broadcasting.
        /// </summary>
        public bool StopBroadcasting()
        {
            StopHandshakeTimeout();
            StopLiveDataSendTimer();
            Operation = BLEOperation.StopBroadcasting;
            Enabled = false;
            _Wait2ReceiveEvent?.Set();

            return true;
        }
        /// <summary>
        /// Queues the reset operation; the frame thread performs it and then restarts broadcasting.
        /// </summary>
        public void Reset()
        {
            Operation = BLEOperation.Reset;
            _Wait2ReceiveEvent?.Set();
        }
    }
}
