// Stand-in for the outside framework's XmasCE.OS.GID_SCROLL_DIR: the direction a flick scrolls the
// view (a finger flicked up scrolls DOWN), packed in GESTUREINFO.ullArguments of a GID.SCROLL gesture.
namespace XmasCE.OS
{
    public enum GID_SCROLL_DIR : int
    {
        UP = 0, SCR_UP = UP,
        DOWN = 1, SCR_DOWN = DOWN,
        LEFT = 2, SCR_LEFT = LEFT,
        RIGHT = 3, SCR_RIGHT = RIGHT,
    }
}
