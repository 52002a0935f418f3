// Stand-in for the outside framework XmasCE (see stubs/XmasCE): the extended window styles that
// the callers set (Win32 values).
namespace XmasCE.OS
{
    public enum WS_EX : int
    {
        TOPMOST = 0x00000008,
        NOACTIVATE = 0x08000000,
    }
}
