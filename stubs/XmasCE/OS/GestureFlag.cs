// Stand-in for the outside framework's XmasCE.OS.GestureFlag: the flags of GF as an enum.
namespace XmasCE.OS
{
    public enum GestureFlag : int
    {
        GF_BEGIN = GF.GF_BEGIN,
        GF_INERTIA = GF.GF_INERTIA,
        GF_END = GF.GF_END,
    }
}
