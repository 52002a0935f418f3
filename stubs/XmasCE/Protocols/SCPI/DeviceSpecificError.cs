// Stand-in for the outside framework's XmasCE.Protocols.SCPI.DeviceSpecificError: SCPI
// device-specific errors (-300 to -399).
namespace XmasCE.Protocols.SCPI
{
    public enum DeviceSpecificError
    {
        DeviceSpecificError = -300,
        QueueOverflow = -350
    }
}
