// Stand-in for the outside framework's XmasCE.OS.WMKeys: the keyboard messages, as in WM.
namespace XmasCE.OS
{
    public enum WMKeys : int
    {
        KEYDOWN = WM.KEYDOWN,
        KEYUP = WM.KEYUP,
    }
}
