// Stand-in for the outside framework's XmasCE.OS.ScrollWindowExFlags: flags of Native.ScrollWindowEx.
namespace XmasCE.OS
{
    public enum ScrollWindowExFlags : uint
    {
        SW_SCROLLCHILDREN = 0x0001,
        SW_INVALIDATE = 0x0002,
        SW_ERASE = 0x0004,
    }
}
