// Stand-in for the outside framework's XmasCE.OS.GF: the flags of GESTUREINFO.dwFlags, in both spellings.
namespace XmasCE.OS
{
    public static class GF
    {
        public const int GF_BEGIN = 0x01, BEGIN = GF_BEGIN;
        public const int GF_INERTIA = 0x02, INERTIA = GF_INERTIA;
        public const int GF_END = 0x04, END = GF_END;
    }
}
