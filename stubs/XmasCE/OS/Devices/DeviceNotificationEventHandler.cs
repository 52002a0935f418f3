// Stand-in for the outside framework's XmasCE.OS.Devices.DeviceNotificationEventHandler.
namespace XmasCE.OS.Devices
{
    public delegate void DeviceNotificationEventHandler(object sender, CEDeviceNotificationEventArgs e);
}
