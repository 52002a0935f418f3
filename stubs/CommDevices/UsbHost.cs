// Stand-in for the PC at the other end of the calibrator's USB virtual COM port (the USB function
// port COM0): it writes command lines into the port and reads the answer lines back.
using System.Collections.Concurrent;
using System.Text;
using System.Threading;

namespace CommDevices
{
    public class UsbHost : System.IDisposable
    {
        private readonly Pty _Port = new Pty("COM0");
        private readonly BlockingCollection<string> _Lines = new BlockingCollection<string>();

        public UsbHost()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void WriteLine(string line)
        {
            _Port.Write(Encoding.ASCII.GetBytes(line + "\r\n"));
        }

        /// <summary>The next answer line, or null after the timeout.</summary>
        public string ReadLine(int timeoutMilliseconds)
        {
            string line;
            return _Lines.TryTake(out line, timeoutMilliseconds) ? line : null;
        }

        private void Run()
        {
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[256];
            int n;
            while ((n = _Port.Read(buffer)) > 0)
                foreach (char c in Encoding.ASCII.GetString(buffer, 0, n))
                {
                    if (c != '\r' && c != '\n')
                        line.Append(c);
                    else if (line.Length > 0)
                    {
                        _Lines.Add(line.ToString());
                        line.Length = 0;
                    }
                }
        }

        public void Dispose()
        {
            _Port.Dispose();
        }
    }
}
