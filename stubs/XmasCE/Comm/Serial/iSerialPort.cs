// Stand-in for the outside framework's XmasCE.Comm.Serial.iSerialPort: a serial port over
// System.IO.Ports. Windows CE names a port "COM1"; here the environment variable SOLVIZA_COM1, where
// set, gives the device it stands for (such as a pseudo-terminal of a simulated board). The Win32
// comm-event calls work on the Handle of an open port.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

namespace XmasCE.Comm.Serial
{
    public class iSerialPort
    {
        public const uint EV_RXCHAR = 0x0001;

        [StructLayout(LayoutKind.Sequential)]
        public struct COMSTAT
        {
            public uint Flags;
            public uint cbInQue;
            public uint cbOutQue;
        }

        private static readonly Dictionary<int, iSerialPort> Opened = new Dictionary<int, iSerialPort>();
        private static int lastHandle;
        private readonly SerialPort port;
        // A device named by SOLVIZA_<port> is a pseudo-terminal, which Mono's SerialPort can't open
        // (it sets the DTR line): it is read and written as a file, raw, with these calls.
        private readonly string device;
        private int fd = -1;
        private int baudRate;

        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int ioctl(int fd, int request, out int value);
        [DllImport("libc")] private static extern int tcflush(int fd, int queue);
        [DllImport("libc")] private static extern int poll(int[] fds, uint count, int timeout);
        private const int O_RDWR = 2, O_NOCTTY = 0x100, FIONREAD = 0x541B, POLLIN = 1;

        public iSerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            PortName = portName;
            device = Environment.GetEnvironmentVariable("SOLVIZA_" + portName.TrimEnd(':'));
            if (string.IsNullOrEmpty(device))
                device = null;
            this.baudRate = baudRate;
            port = new SerialPort(device ?? portName, baudRate, parity, dataBits, stopBits);
            Handle = -1;
        }

        public string PortName { get; private set; }
        /// <summary>-1 while the port is closed.</summary>
        public int Handle { get; private set; }
        public bool isOpen { get { return device == null ? port.IsOpen : fd >= 0; } }
        public int BaudRate { get { return device == null ? port.BaudRate : baudRate; } set { if (device == null) port.BaudRate = value; baudRate = value; } }
        public StopBits StopBits { get { return port.StopBits; } set { port.StopBits = value; } }
        public int ReadTimeout { get { return port.ReadTimeout; } set { port.ReadTimeout = value; } }
        public int WriteTimeout { get { return port.WriteTimeout; } set { port.WriteTimeout = value; } }
        public int BytesToRead
        {
            get
            {
                int count;
                if (device != null)
                    return fd >= 0 && ioctl(fd, FIONREAD, out count) == 0 ? count : 0;
                return port.IsOpen ? port.BytesToRead : 0;
            }
        }

        /// <summary>False where the port can't be opened.</summary>
        public bool Open()
        {
            try
            {
                if (device != null)
                {
                    if (fd < 0 && (fd = open(device, O_RDWR | O_NOCTTY)) < 0)
                        return false;
                }
                else if (!port.IsOpen)
                    port.Open();
                lock (Opened)
                {
                    Handle = ++lastHandle;
                    Opened[Handle] = this;
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is InvalidOperationException)
            {
                return false;
            }
        }

        public void Close()
        {
            lock (Opened)
                Opened.Remove(Handle);
            Handle = -1;
            if (fd >= 0)
                close(fd);
            fd = -1;
            if (port.IsOpen)
                port.Close();
        }

        /// <summary>Nothing to drop while the port is closed.</summary>
        public void DiscardInBuffer() { if (fd >= 0) tcflush(fd, 0); else if (port.IsOpen) port.DiscardInBuffer(); }
        public void DiscardOutBuffer() { if (fd >= 0) tcflush(fd, 1); else if (port.IsOpen) port.DiscardOutBuffer(); }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (device == null)
                return port.Read(buffer, offset, count);
            int[] pollfd = { fd, POLLIN };
            if (fd < 0 || poll(pollfd, 1, ReadTimeout) <= 0)
                throw new TimeoutException();
            byte[] data = new byte[count];
            int n = (int)read(fd, data, (IntPtr)count);
            if (n <= 0)
                throw new IOException("the port is closed");
            Array.Copy(data, 0, buffer, offset, n);
            return n;
        }
        public void Write(byte[] buffer, int count) { Write(buffer, 0, count); }
        /// <summary>Nothing goes out while the port is closed.</summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (!isOpen)
                return;
            if (device == null)
            {
                port.Write(buffer, offset, count);
                return;
            }
            byte[] data = new byte[count];
            Array.Copy(buffer, offset, data, 0, count);
            if ((int)write(fd, data, (IntPtr)count) != count)
                throw new IOException("the port is closed");
        }

        private static iSerialPort Find(int handle)
        {
            lock (Opened)
            {
                iSerialPort sp;
                return Opened.TryGetValue(handle, out sp) ? sp : null;
            }
        }

        /// <summary>
        /// Win32 SetCommMask stores the events that WaitCommEvent then waits for, but this stub
        /// ignores the mask and only tells whether the handle belongs to a port it has opened.
        /// </summary>
        public static bool SetCommMask(int handle, uint mask)
        {
            return Find(handle) != null;
        }

        /// <summary>Waits until bytes have come in (EV_RXCHAR) or the port closes.</summary>
        public static bool WaitCommEvent(int handle, out uint eventMask, IntPtr overlapped)
        {
            // Win32, on a port opened for overlapped I/O, returns at once and signals the event
            // later, but this stub ignores overlapped, blocks while polling every 5 ms, and
            // reports only EV_RXCHAR.
            eventMask = 0;
            iSerialPort sp;
            while ((sp = Find(handle)) != null && sp.isOpen)
            {
                if (sp.BytesToRead > 0)
                {
                    eventMask = EV_RXCHAR;
                    return true;
                }
                Thread.Sleep(5);
            }
            return false;
        }

        public static bool ClearCommError(IntPtr handle, ref uint errors, ref COMSTAT stat)
        {
            iSerialPort sp = Find(handle.ToInt32());
            // Win32 fills errors with the port's error flags and fills every COMSTAT field, but
            // this stub always reports no errors and sets only cbInQue, leaving Flags and cbOutQue
            // as passed in.
            errors = 0;
            if (sp == null)
                return false;
            stat.cbInQue = (uint)sp.BytesToRead;
            return true;
        }

        /// <summary>Flags 1/4 drop what is being written, 2/8 what has come in.</summary>
        public static bool PurgeComm(int handle, uint flags)
        {
            iSerialPort sp = Find(handle);
            if (sp == null || !sp.isOpen)
                return false;
            // In Win32, flags 1 and 2 cancel pending overlapped writes and reads, but here they
            // discard the buffers just as 4 and 8 do.
            if ((flags & 0x5) != 0)
                sp.DiscardOutBuffer();
            if ((flags & 0xA) != 0)
                sp.DiscardInBuffer();
            return true;
        }
    }
}
