// Stand-in for the outside framework's XmasCE.OS.GestureID: the gesture ids of GID under a second name.
namespace XmasCE.OS
{
    public static class GestureID
    {
        public const int NULL = GID.NULL, GID_NULL = GID.NULL;
        public const int BEGIN = GID.BEGIN, GID_BEGIN = GID.BEGIN;
        public const int END = GID.END, GID_END = GID.END;
        public const int ZOOM = GID.ZOOM, GID_ZOOM = GID.ZOOM;
        public const int PAN = GID.PAN, GID_PAN = GID.PAN;
        public const int ROTATE = GID.ROTATE, GID_ROTATE = GID.ROTATE;
        public const int TWOFINGERTAP = GID.TWOFINGERTAP, GID_TWOFINGERTAP = GID.TWOFINGERTAP;
        public const int PRESSANDTAP = GID.PRESSANDTAP, GID_PRESSANDTAP = GID.PRESSANDTAP;
        public const int SCROLL = GID.SCROLL, GID_SCROLL = GID.SCROLL;
        public const int HOLD = GID.HOLD, GID_HOLD = GID.HOLD;
        public const int TAP = GID.TAP, GID_TAP = GID.TAP;
        public const int DOUBLETAP = GID.DOUBLETAP, GID_DOUBLETAP = GID.DOUBLETAP;
        public const int INERTIA = GID.INERTIA, GID_INERTIA = GID.INERTIA;
    }
}
