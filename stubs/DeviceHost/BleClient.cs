// Stand-in of a phone at the other end of the BLE link, for a user at this machine: a
// pseudo-terminal at a stable path (such as out/ble). What a user writes there is the phone's
// write to the module's data characteristic (the phone connects first, when the module
// advertises); what the program notifies comes back there, kept until it is read.
using System;
using System.IO;
using System.Text;
using System.Threading;
using CommDevices;

namespace DeviceHost
{
    public class BleClient : IDisposable
    {
        private readonly Bgm111Module module;
        private readonly Pty user = new Pty();
        private readonly string link;
        private volatile bool stopped;

        public BleClient(Bgm111Module module, string link)
        {
            this.module = module;
            this.link = link;
            Cable.Expose(user, link);
            new Thread(Write) { IsBackground = true }.Start();
            new Thread(Notify) { IsBackground = true }.Start();
        }

        private void Write()
        {
            byte[] buffer = new byte[256];
            int n;
            while ((n = user.Read(buffer)) > 0)
            {
                if (!module.Connected && module.Advertising)
                    module.Connect();
                if (module.Connected)
                    module.Write(Encoding.UTF8.GetString(buffer, 0, n));
            }
        }

        private void Notify()
        {
            while (!stopped)
            {
                string text = module.ReadNotification(500);
                if (text != null)
                    user.Write(Encoding.UTF8.GetBytes(text));
            }
        }

        public void Dispose()
        {
            stopped = true;
            File.Delete(link);
            user.Dispose();
        }
    }
}
