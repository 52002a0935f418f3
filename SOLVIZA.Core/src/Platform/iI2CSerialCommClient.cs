/*
 * Adapts an i2c_imx7 handle to the IComm interface. Connect releases any earlier handle,
 * initializes the named port, opens it and applies the slave address size, bit rate, slave address
 * and timeout. _initializeResult records which stage was reached. Writes go straight to
 * Imx7I2c_Write, while reads only take bytes from _ReceivedBuffer under _Locker. Subscribed
 * handlers are kept in one delegate and raised by _Client_OnDataReceived.
 */
using System;
using System.Linq.Expressions;
using System.Text;
using System.Collections.Generic;
using XmasCE.OS;
using XmasCE.Comm.Core;
using SOLVIZA.Core.Platform.TdxAllLibraries;
using XmasCE.IO;
using XmasCE.Comm.Serial;
using static SOLVIZA.Core.Platform.TdxAllLibraries.TdxCommon;

namespace SOLVIZA.Core.Platform
{
    public partial class iI2CSerialCommClient : IComm
    {
        private const uint I2C_FAILURE = 0xffffffff;

        private string _PortName = String.Empty;

        private uint _SlaveAddressSize = 0;

        private uint _SlaveAddress = 0;

        private uint _BitRateHz = 0;

        private uint _Timeout = 0;

        /// <summary>
        /// Stage code: 0 closed or never connected, 1 after Init, 2 after Open, 3 after
        /// configuration; -1, -2 and -3 mark a failed Init, Open or configuration.
        /// </summary>
        private int _initializeResult = 0;

        /// <summary>
        /// Bytes waiting for Read; every access is made under _Locker.
        /// </summary>
        private List<byte> _ReceivedBuffer = new List<byte>();

        /// <summary>
        /// Guards _ReceivedBuffer and Close, and is public through Locker.
        /// </summary>
        private object _Locker = new object();

        /// <summary>
        /// Only stores the settings; the bus is untouched until Connect.
        /// </summary>
        public iI2CSerialCommClient(string portName, uint slaveAddressSize, uint slaveAddress, uint bitRateHz, uint timeout)
        {
            _PortName = portName;
            _SlaveAddressSize = slaveAddressSize;
            _SlaveAddress = slaveAddress;
            _BitRateHz = bitRateHz;
            _Timeout = timeout;
        }

        private IntPtr _Client = IntPtr.Zero;

        public IntPtr Client
        {
            get { return _Client; }
        }

        public bool ClientValid
        {
            get { return _Client != IntPtr.Zero && _Client != Native.INVALID_HANDLE_VALUE; }
        }

        public string PortName
        {
            get { return _PortName; }
        }

        public uint SlaveAddressSize
        {
            get { return _SlaveAddressSize; }
        }

        public uint SlaveAddress
        {
            get { return _SlaveAddress; }
        }

        public uint BitRateHz
        {
            get { return _BitRateHz; }
        }

        public uint Timeout
        {
            get { return _Timeout; }
        }

        public bool IsOpen
        {
            // A stage of 1, where the handle is initialized but not opened, already counts as
            // open.
            get { return _initializeResult >= 1; }
        }

        /// <summary>
        /// Used only inside the event accessors.
        /// </summary>
        object syncLocker = new Object();

        public object Locker
        { get { return _Locker; } }

        /// <summary>
        /// Returns true only when the stage reaches 3; on any exception it returns false and leaves
        /// the stage where it got to.
        /// </summary>
        public bool Connect()
        {
            try
            {
                if (ClientValid)
                {
                    // Close is skipped at stage 1 or -2, where the handle was never opened; Deinit
                    // runs for every valid old handle.
                    if (_initializeResult != 1 && _initializeResult != -2)
                        i2c_imx7.Imx7I2c_Close(_Client);
                    i2c_imx7.Imx7I2c_Deinit(_Client);
                    _Client = IntPtr.Zero;
                }
                // A usable new handle sets the stage to 1, and anything else sets it to -1.
                _Client = i2c_imx7.Imx7I2c_Init(_PortName);
                if (ClientValid)
                    _initializeResult = 1;
                else
                    _initializeResult = -1;

                if (ClientValid)
                {
                    // The stage is 1 at this point, so Open runs on every connect.
                    if (_initializeResult >= 1 && _initializeResult < 2 || _initializeResult == -2)
                    {
                        if (!this.Open())
                        {
                            return false;
                        }
                    }

                    // The &= makes all four settings get tried; any failure sets -3 and returns
                    // false with the handle still open.
                    bool result = i2c_imx7.Imx7I2c_SetConfigInt(_Client, "SlaveAddrSize", _SlaveAddressSize, ParamStorageType.StoreVolatile);
                    result &= i2c_imx7.Imx7I2c_SetConfigInt(_Client, "BitRateHz", _BitRateHz, ParamStorageType.StoreVolatile);
                    result &= i2c_imx7.Imx7I2c_SetConfigInt(_Client, "SlaveAddr", _SlaveAddress, ParamStorageType.StoreVolatile);
                    result &= i2c_imx7.Imx7I2c_SetConfigInt(_Client, "Timeout", _Timeout, ParamStorageType.StoreVolatile);

                    if (!result)
                    {
                        _initializeResult = -3;
                        return false;
                    }
                    _initializeResult = 3;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Acts only at stage 1 or -2, setting 2 on success and -2 on failure; at any other stage,
        /// including an already opened handle, it returns false.
        /// </summary>
        private bool Open()
        {
            try
            {
                if (ClientValid)
                {
                    if (_initializeResult >= 1 && _initializeResult < 2 || _initializeResult == -2)
                    {
                        if (!i2c_imx7.Imx7I2c_Open(_Client))
                        {
                            _initializeResult = -2;
                            return false;
                        }
                        _initializeResult = 2;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public void Close()
        {
            lock (_Locker)
            {
                if (ClientValid)
                {
                    // Deinit runs only after a successful Close, and the handle is cleared only
                    // when both succeed, so a failure leaves _Client set.
                    bool result = i2c_imx7.Imx7I2c_Close(_Client);

                    if (result)
                        result = i2c_imx7.Imx7I2c_Deinit(_Client);

                    if (result)
                        _Client = IntPtr.Zero;

                    // The stage drops to 0 even when the handle could not be released.
                    _initializeResult = 0;
                }
            }
        }

        /// <summary>
        /// 读取时钟线
        /// </summary>
        public uint GetSclState()
        {
            // result starts at 0, and the return value of Imx7I2c_GetConfigInt is ignored.
            uint result = 0;
            i2c_imx7.Imx7I2c_GetConfigInt(_Client, "ioScl", ref result);
            return result;
        }

        public void DiscardInputBuffer()
        {
            lock (_Locker)
            {
                _ReceivedBuffer.Clear();
            }
        }

        public void DiscardOutputBuffer()
        {
        }

        /// <summary>
        /// Bytes received and not yet read.
        /// </summary>
        public int Available
        {
            get { lock (_Locker) { return _ReceivedBuffer.Count; } }
        }

        public int Read(byte[] buffer)
        {
            // Asks for every waiting byte at offset 0, so more waiting bytes than buffer.Length,
            // or an empty buffer, throws ArgumentOutOfRangeException.
            return Read(buffer, 0, Available);
        }

        public byte ReadByte()
        {
            byte[] buffer = new byte[1];
            // A returned 0 is either a zero byte or nothing waiting.
            int result = this.Read(buffer, 1);
            if (result != 0)
            {
                byte buff = buffer[0];
                buffer = null;
                return buff;
            }
            else
            {
                return 0;
            }

        }

        public int Read(byte[] buffer, int size)
        {
            return Read(buffer, 0, size);
        }

        public int Read(byte[] buffer, int offset, int size)
        {
            if (buffer == null)
                throw new ArgumentNullException();
            // An offset equal to buffer.Length is rejected even when size is 0.
            if (!(offset < buffer.Length))
                throw new ArgumentOutOfRangeException();
            if (offset + size > buffer.Length)
                throw new ArgumentOutOfRangeException();

            lock (_Locker)
            {
                if (!ClientValid)
                {
                    // Throws without a valid handle even if bytes are already buffered.
                    throw new Exception("Client not valid");
                }

                // Both branches take min(size, Count) from the front. Example: with 10 waiting,
                // offset 2 and size 4, the first branch takes 4; with 5 waiting, the second branch
                // takes min(4, 5) = 4.
                if (_ReceivedBuffer.Count > offset + size)
                {
                    List<byte> data = _ReceivedBuffer.GetRange(0, size);
                    _ReceivedBuffer.RemoveRange(0, size);
                    Array.Copy(data.ToArray(), 0, buffer, offset, data.Count);

                    return data.Count;
                }
                else if (_ReceivedBuffer.Count > 0)
                {
                    int count = Math.Min(size, _ReceivedBuffer.Count);
                    List<byte> data = _ReceivedBuffer.GetRange(0, count);
                    _ReceivedBuffer.RemoveRange(0, count);
                    Array.Copy(data.ToArray(), 0, buffer, offset, data.Count);
                    return data.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        #region Write
        public void Write(byte[] buffer)
        {
            // A null buffer throws NullReferenceException at buffer.Length.
            Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int size)
        {
            Write(buffer, 0, size);
        }

        public void Write(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var bytes = Encoding.UTF8.GetBytes(str);
                Write(bytes);
            }
        }

        public void Write(byte[] buffer, int offset, int size)
        {
            // Writes lock this instance, which is a different lock from _Locker.
            lock (this)
            {
                byte[] data = buffer;
                // A copy is made only when a slice is asked for; a whole buffer goes through as it
                // is.
                if (offset != 0 || size != buffer.Length)
                {
                    data = new byte[size];
                    Array.Copy(buffer, offset, data, 0, size);
                }
                // Success requires the reported count to equal the full length; anything else
                // throws.
                bool result = i2c_imx7.Imx7I2c_Write(_Client, data, (uint)data.Length) == data.Length;
                if (!result)
                    throw new Exception("Write failed");
            }
        }

        #endregion

        /// <summary>
        /// Handlers are combined here and invoked with this client as the sender.
        /// </summary>
        private DataReceivedEventHandler _dataReceivedEventHandler = null;
        public event DataReceivedEventHandler OnDataReceived
        {
            add
            {
                if (_dataReceivedEventHandler == null)
                {
                    lock (syncLocker)
                    {
                        if (_dataReceivedEventHandler == null)
                        {
                        }
                    }
                }
                _dataReceivedEventHandler += value;
            }
            remove
            {
                _dataReceivedEventHandler -= value;
                if (_dataReceivedEventHandler == null)
                {
                    lock (syncLocker)
                    {
                        if (_dataReceivedEventHandler == null)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The port argument is ignored, and handlers receive this client instead.
        /// </summary>
        private void _Client_OnDataReceived(iSerialPort sp)
        {
            if (_dataReceivedEventHandler != null)
                _dataReceivedEventHandler(this);
        }
    }
}
