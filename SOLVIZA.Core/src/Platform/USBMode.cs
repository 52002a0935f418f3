namespace SOLVIZA.Core.Platform
{
    /// <summary>
    /// Whether the USB port is host (drives a device) or slave (is the device).
    /// </summary>
    public enum USBMode
    {
        SLAVE,
        HOST
    }
}
