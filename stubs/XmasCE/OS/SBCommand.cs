// Stand-in for the outside framework's XmasCE.OS.SBCommand: scroll bar commands, in both spellings.
namespace XmasCE.OS
{
    public enum SBCommand : int
    {
        SB_LINEUP = 0, LINEUP = SB_LINEUP, SB_LINELEFT = SB_LINEUP, LINELEFT = SB_LINEUP,
        SB_LINEDOWN = 1, LINEDOWN = SB_LINEDOWN, SB_LINERIGHT = SB_LINEDOWN, LINERIGHT = SB_LINEDOWN,
        SB_PAGEUP = 2, PAGEUP = SB_PAGEUP,
        SB_PAGEDOWN = 3, PAGEDOWN = SB_PAGEDOWN,
        SB_THUMBPOSITION = 4, THUMBPOSITION = SB_THUMBPOSITION,
        SB_THUMBTRACK = 5, THUMBTRACK = SB_THUMBTRACK,
        SB_TOP = 6, TOP = SB_TOP,
        SB_BOTTOM = 7, BOTTOM = SB_BOTTOM,
        SB_ENDSCROLL = 8, ENDSCROLL = SB_ENDSCROLL,
    }
}
