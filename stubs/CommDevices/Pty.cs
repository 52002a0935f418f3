// Part of the stand-ins of the communication devices: a pseudo-terminal whose far end stands for a
// serial port of the calibrator. The program opens the far end (SOLVIZA_<port> names it, see
// XmasCE.Comm.Serial.iSerialPort); the device stand-in reads and writes this end.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace CommDevices
{
    public class Pty : IDisposable
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100;

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);

        private int _Master;
        private readonly int _Slave;

        public string DevicePath { get; private set; }

        /// <summary>Opens a pseudo-terminal and names it as the program's port (e.g. "COM7").</summary>
        public Pty(string portName)
            : this()
        {
            Environment.SetEnvironmentVariable("SOLVIZA_" + portName, DevicePath);
        }

        /// <summary>Opens a pseudo-terminal that no port of the program names (a cable's other end).</summary>
        public Pty()
        {
            _Master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_Master < 0 || grantpt(_Master) != 0 || unlockpt(_Master) != 0)
                throw new InvalidOperationException("no pseudo-terminal");
            DevicePath = Marshal.PtrToStringAnsi(ptsname(_Master));
            // Held open so that the program may close and reopen its end without a hang-up.
            _Slave = open(DevicePath, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(_Slave, termios);
            cfmakeraw(termios);
            tcsetattr(_Slave, 0, termios);
        }

        /// <summary>Reads what the program wrote; blocks until something comes, 0 once disposed.</summary>
        public int Read(byte[] buffer)
        {
            while (_Master >= 0)
            {
                int n = (int)read(_Master, buffer, (IntPtr)buffer.Length);
                if (n > 0)
                    return n;
                Thread.Sleep(10);
            }
            return 0;
        }

        public void Write(byte[] data)
        {
            lock (this)
                write(_Master, data, (IntPtr)data.Length);
        }

        public void Dispose()
        {
            int master = _Master;
            _Master = -1;
            close(_Slave);
            close(master);
        }
    }
}
