// Stand-in for the outside framework's XmasCE.OS.Devices.CEDeviceMonitor: reports devices of the
// monitored classes as they attach and detach. Windows CE sends these notifications; this machine
// sends none, so the monitor only holds its handlers.
using System;

namespace XmasCE.OS.Devices
{
    public class CEDeviceMonitor
    {
        /// <summary>The USB serial function (the virtual COM port "COM0:").</summary>
        public static readonly Guid USBSER_CLASS_GUID = new Guid("{6B56B0C2-B7AA-4F61-8AB5-C8B0E4E4BCAD}");

        public event DeviceNotificationEventHandler OnDeviceNotifications;

        public CEDeviceMonitor(Guid[] monitoredClasses, bool includeAttached)
        {
        }
    }
}
