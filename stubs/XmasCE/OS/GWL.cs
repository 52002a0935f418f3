// Stand-in for the outside framework's XmasCE.OS.GWL: indexes of GetWindowLong/SetWindowLong, in
// both spellings that the callers use.
namespace XmasCE.OS
{
    public enum GWL : int
    {
        WNDPROC = -4, GWL_WNDPROC = WNDPROC,
        STYLE = -16, GWL_STYLE = STYLE,
        EXSTYLE = -20, GWL_EXSTYLE = EXSTYLE,
    }
}
