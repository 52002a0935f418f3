// Stand-in for the outside framework's XmasCE.OS.NativeConstant: the DT_* numbers of Native.DrawText.
namespace XmasCE.OS
{
    public static class NativeConstant
    {
        public const int DT_TOP = 0x0, DT_LEFT = 0x0, DT_CENTER = 0x1, DT_RIGHT = 0x2, DT_VCENTER = 0x4, DT_BOTTOM = 0x8;
    }
}
