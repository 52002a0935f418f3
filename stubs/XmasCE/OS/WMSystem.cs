// Stand-in for the outside framework's XmasCE.OS.WMSystem: the window messages, as in WM.
namespace XmasCE.OS
{
    public enum WMSystem : int
    {
        CLOSE = WM.CLOSE,
    }
}
