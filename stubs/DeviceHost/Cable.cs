// Stand-in of a cable to the calibrator for a user at this machine: a pseudo-terminal at a stable
// path (such as out/usb) joined to one of the program's ports. What a user writes there goes to
// the program's port; what the program sends comes back there, kept until it is read.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CommDevices;

namespace DeviceHost
{
    public class Cable : IDisposable
    {
        [DllImport("libc", SetLastError = true)] private static extern int symlink(string target, string path);

        private readonly Pty device;
        private readonly Pty user = new Pty();
        private readonly string link;

        /// <summary>The program's port (such as "COM0") and the path at which a user finds its far end.</summary>
        public Cable(string portName, string link)
        {
            device = new Pty(portName);
            this.link = link;
            Expose(user, link);
            new Thread(delegate() { Copy(user, device); }) { IsBackground = true }.Start();
            new Thread(delegate() { Copy(device, user); }) { IsBackground = true }.Start();
        }

        /// <summary>Makes the path a link to the terminal's far end, where a user opens it.</summary>
        internal static void Expose(Pty terminal, string link)
        {
            File.Delete(link);
            symlink(terminal.DevicePath, link);
        }

        /// <summary>The terminal a user opens (the link points at it).</summary>
        public string DevicePath { get { return user.DevicePath; } }

        private static void Copy(Pty from, Pty to)
        {
            byte[] buffer = new byte[1024];
            int n;
            while ((n = from.Read(buffer)) > 0)
            {
                byte[] data = new byte[n];
                Array.Copy(buffer, data, n);
                to.Write(data);
            }
        }

        public void Dispose()
        {
            File.Delete(link);
            user.Dispose();
            device.Dispose();
        }
    }
}
