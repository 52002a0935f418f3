using System;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.DataTransport;

namespace SOLVIZA.BGM111V2.Common
{
    /// <summary>
    /// Binds the system commands and bridges the native library's serial I/O to an
    /// ISerialPortCommunication. All state is static, so one port serves the whole process.
    /// </summary>
    public class NcpHostCommon
    {


        // Define dll path
        public const string PATH = "Lib/SiliconLabsBleSDKCED.dll";

        // Define a delegate for serial port data transmitting
        public delegate void FuncWrite(uint length, IntPtr dataArray);

        // Define a delegate for serial port data receiving
        public delegate int FuncRead(uint length, IntPtr dataArray);

        // Define a delegate for serial port data peeking
        public delegate int FuncPeek();

        // Function delegate
        static FuncWrite funcWrite = new FuncWrite(SerialPortWrite);
        /// <summary>
        /// These delegates, together with funcWrite above, live in static fields so the garbage
        /// collector never reclaims them while the native library still holds their function
        /// pointers. A delegate created inline at the call would be collectable as soon as the call
        /// returned.
        /// </summary>
        static FuncRead funcRead = new FuncRead(SerialPortRead);
        /// <summary>
        /// Registered only by InitializeNonBlock. The blocking initialization passes just the write
        /// and read callbacks.
        /// </summary>
        static FuncPeek funcPeek = new FuncPeek(SerialPortPeek);
        // initialize api
        // sl_bt_api_initialize
        [DllImport(PATH, EntryPoint = "sl_bt_api_initialize", SetLastError = true)]
        public static extern StatusCode HostApiInitialize([MarshalAs(UnmanagedType.FunctionPtr)] FuncWrite funcWrite, [MarshalAs(UnmanagedType.FunctionPtr)]FuncRead funcRead);
        // sl_bt_api_initialize_nonblock
        [DllImport(PATH, EntryPoint = "sl_bt_api_initialize_nonblock", SetLastError = true)]
        public static extern StatusCode HostApiInitializeNonBlock([MarshalAs(UnmanagedType.FunctionPtr)] FuncWrite funcWrite, [MarshalAs(UnmanagedType.FunctionPtr)]FuncRead funcRead, [MarshalAs(UnmanagedType.FunctionPtr)]FuncPeek funcPeek);
        // ----------------------------
        // Command 'system'-endpoint 'identity_address'
        // sl_bt_system_get_identity_address
        [DllImport(PATH, EntryPoint = "sl_bt_system_get_identity_address")]
        public static extern StatusCode GetIdentityAddress(ref bd_addr address, ref AddressType type);
        // ----------------------------
        // Command 'system'-endpoint ''
        // sl_bt_wait_event
        [DllImport(PATH, EntryPoint = "sl_bt_wait_event")]
        public static extern StatusCode WaitEvent(ref BlueToothApiMessage blueToothApiMessage);
        // sl_bt_pop_event
        [DllImport(PATH, EntryPoint = "sl_bt_pop_event")]
        public static extern StatusCode PopEvent(ref BlueToothApiMessage blueToothApiMessage);
        // sl_bt_event_pending
        [DllImport(PATH, EntryPoint = "sl_bt_event_pending")]
        public static extern bool EventPending();
        // ----------------------------
        // Command 'system'-endpoint 'hello'
        // sl_bt_system_hello
        [DllImport(PATH, EntryPoint = "sl_bt_system_hello")]
        public static extern StatusCode SystemHello();
        // ----------------------------
        // Command 'system'-endpoint 'bluetooth'
        // sl_bt_system_start_bluetooth
        [DllImport(PATH, EntryPoint = "sl_bt_system_start_bluetooth")]
        public static extern StatusCode StartBluetooth();
        // sl_bt_system_stop_bluetooth
        [DllImport(PATH, EntryPoint = "sl_bt_system_stop_bluetooth")]
        public static extern StatusCode StopBluetooth();
        // ----------------------------
        // Command 'system'-endpoint 'version'
        // sl_bt_system_get_version
        [DllImport(PATH, EntryPoint = "sl_bt_system_get_version")]
        public static extern StatusCode SystemGetVersion(ref UInt16 major, ref UInt16 minor, ref UInt16 patch, ref UInt16 build, ref UInt32 bootloader, ref UInt32 hash);
        // ----------------------------
        // Command 'system'-endpoint 'reset'
        // sl_bt_system_reset
        [DllImport(PATH, EntryPoint = "sl_bt_system_reset")]
        public static extern StatusCode Reset(byte dfu);
        // sl_bt_system_halt
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_system_halt")]
        public static extern StatusCode Halt(byte halt);
        // ----------------------------
        // Command 'system'-endpoint 'linklayer'
        // sl_bt_system_linklayer_configure
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_system_linklayer_configure")]
        public static extern StatusCode LinkLayerConfigyre(byte key, UInt32 data_len, 
        [MarshalAs(UnmanagedType.LPArray)] byte[] data);
        // ---------------------------
        // Command 'system'-endpoint 'tx_power'
        // sl_bt_system_set_max_tx_power
        [DllImport(PATH, EntryPoint = "sl_bt_system_set_max_tx_power")]
        public static extern StatusCode SetMaxTxPower(Int16  power, ref Int16 set_power);
        // sl_bt_system_set_tx_power
        [DllImport(PATH, EntryPoint = "sl_bt_system_set_tx_power")]
        public static extern StatusCode SetTxPower(Int16 min_power, Int16 max_power, ref Int16 set_min, ref Int16 set_max);
        // sl_bt_system_get_tx_power_setting
        [DllImport(PATH, EntryPoint = "sl_bt_system_get_tx_power_setting")]
        public static extern StatusCode GetTxPowerSetting(ref Int16 support_min, ref Int16 support_max, ref Int16 set_min, ref Int16 set_max, ref Int16 rf_path_gain);
        // --------------------------
        // Command 'system'-endpoint 'identity_address'
        // sl_bt_system_set_identity_address
        [DllImport(PATH, EntryPoint = "sl_bt_system_set_identity_address")]
        public static extern StatusCode SetIdentityAddress(bd_addr address, byte type);
        // sl_bt_system_get_identity_address
        [DllImport(PATH, EntryPoint = "sl_bt_system_get_identity_address")]
        public static extern StatusCode GetIdentityAddress(ref bd_addr address, ref byte type);
        // ---------------------------
        // Command 'system'-endpoint 'random_data'
        // sl_bt_system_get_random_data
        [DllImport(PATH, EntryPoint = "sl_bt_system_get_random_data")]
        public static extern StatusCode GetRandomData(byte length, UInt32 max_data_size, ref UInt32 data_len,
        [MarshalAs(UnmanagedType.LPArray), Out] byte[] data);
        // --------------------------
        // Command 'system'-endpoint 'data_buffer'
        // sl_bt_system_data_buffer_write
        [DllImport(PATH, EntryPoint = "sl_bt_system_data_buffer_write")]
        public static extern StatusCode DataBufferWrite(UInt32 data_len, [MarshalAs(UnmanagedType.LPArray)] byte[] data);
        // sl_bt_system_data_buffer_clear
        [DllImport(PATH, EntryPoint = "sl_bt_system_data_buffer_clear")]
        public static extern StatusCode DataBufferClear();
        // --------------------------
        // Command 'system'-endpoint 'counters'
        // sl_bt_system_get_counters
        [DllImport(PATH, EntryPoint = "sl_bt_system_get_counters")]
        public static extern StatusCode GetCounters(byte reset, ref UInt16 tx_packets, ref UInt16 rx_packets, ref UInt16 crc_errors, ref UInt16 failures);
        // ---------------------------
        // Command 'system'-endpoint 'soft_timer'
        // sl_bt_system_set_soft_timer
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_system_set_soft_timer")]
        public static extern StatusCode SetSoftTime(UInt32 time, byte handle, byte single_shot);
        // sl_bt_system_set_lazy_soft_timer
        [DllImport(PATH, EntryPoint = "sl_bt_system_set_lazy_soft_timer")]
        public static extern StatusCode SetLaxySoftTime(UInt32 time, UInt32 slack, byte handle, byte single_shot);



        /// <summary>
        /// Sent data by serial port
        /// </summary>
        /// <param name="length">The length of data to be sent</param>
        /// <param name="dataArray">The sent data</param>
        private static void SerialPortWrite(UInt32 length, IntPtr dataArray)
        {
            // Copies the native buffer into managed memory because IPort works on byte arrays. The
            // (int) cast means a length above int.MaxValue becomes negative and makes Marshal.Copy
            // throw.
            byte[] dataToBeSend = new byte[length];
            Marshal.Copy(dataArray, dataToBeSend, 0, (int)length);
            // IPort is always assigned before the callbacks are registered, so it is set whenever
            // the library calls in here.
            IPort.Write(length, dataToBeSend);
           
        }

        /// <summary>
        /// Received data by serial port, in non block mode
        /// </summary>
        /// <param name="length">The length of data to be received</param>
        /// <param name="dataArray">The received data</param>
        /// <returns>The length of received data, if not data, return negative number</returns>
        private static int SerialPortRead(UInt32 length, IntPtr dataArray)
        {
            // The buffer is sized to the full request. Bytes that Read does not fill stay zero.
            byte[] dataReceived = new byte[length];
            int x = IPort.Read(length, ref dataReceived);
            // All length bytes are copied back whatever Read returned, so the native side must use
            // only the first x. If Read swaps in a shorter array through the ref, Marshal.Copy
            // throws.
            Marshal.Copy(dataReceived, 0, dataArray, (int)length);
            // Per the summary, a negative value signals that no data was available.
            return x;
        }
        /// <summary>
        /// Handed to the library only in non-blocking mode. The returned value comes straight from
        /// IPort.Peek.
        /// </summary>
        private static int SerialPortPeek()
        {
            return IPort.Peek();
        }
        /// <summary>
        /// Init interface between NCP host and physical uart port.
        /// </summary>
        /// <param name="port">The interface to physic uart port.</param>
        /// <returns>The result of initialization.</returns>
        public static StatusCode Initialize(ISerialPortCommunication port)
        {
            // The port is stored before the library is initialized, so any write or read the
            // library makes during initialization already has a target.
            IPort = port;
            // The status from the library is returned unchanged. On failure IPort stays replaced
            // anyway.
            return HostApiInitialize(funcWrite, funcRead);
        }
        /// <summary>
        /// Init interface between NCP host and physical uart port with non block mode.
        /// </summary>
        /// <param name="port">The interface to physic uart port.</param>
        /// <returns>The result of initialization.</returns>
        public static StatusCode InitializeNonBlock(ISerialPortCommunication port)
        {
            IPort = port;
            return HostApiInitializeNonBlock(funcWrite, funcRead, funcPeek);
        }
        /// <summary>
        /// Shared by every caller. A later Initialize or InitializeNonBlock replaces the port for
        /// all of them.
        /// </summary>
        private static ISerialPortCommunication IPort;
    }

}
