// Stand-in for the outside framework's XmasCE.OS.GID: the gesture ids of GESTUREINFO.dwID, in both
// spellings that the callers use. The stand-in's gestures carry begin, end and inertia of a pan in
// dwFlags (GF); INERTIA is only a value for the callers that name it.
namespace XmasCE.OS
{
    public static class GID
    {
        public const int NULL = 0, GID_NULL = NULL;
        public const int BEGIN = 1, GID_BEGIN = BEGIN;
        public const int END = 2, GID_END = END;
        public const int ZOOM = 3, GID_ZOOM = ZOOM;
        public const int PAN = 4, GID_PAN = PAN;
        public const int ROTATE = 5, GID_ROTATE = ROTATE;
        public const int TWOFINGERTAP = 6, GID_TWOFINGERTAP = TWOFINGERTAP;
        public const int PRESSANDTAP = 7, GID_PRESSANDTAP = PRESSANDTAP;
        public const int SCROLL = 8, GID_SCROLL = SCROLL, GDI_SCROLL = SCROLL;
        public const int HOLD = 9, GID_HOLD = HOLD, LONGPRESS = HOLD;
        public const int TAP = 10, GID_TAP = TAP, SELECT = TAP;
        public const int DOUBLETAP = 11, GID_DOUBLETAP = DOUBLETAP;
        public const int INERTIA = 0x10, GID_INERTIA = INERTIA;
    }
}
