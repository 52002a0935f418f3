// Stand-in for the outside framework's XmasCE.OS.Devices.CEDeviceNotificationEventArgs: a device
// (by its name, such as "COM0:") that attached or detached.
using System;

namespace XmasCE.OS.Devices
{
    public class CEDeviceNotificationEventArgs : EventArgs
    {
        public string Name { get; private set; }
        public bool Attached { get; private set; }

        public CEDeviceNotificationEventArgs(string name, bool attached)
        {
            Name = name;
            Attached = attached;
        }
    }
}
