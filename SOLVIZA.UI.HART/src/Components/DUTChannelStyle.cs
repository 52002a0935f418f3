/*
 * Lists two styles for a DUT channel; ZeroScreen, valued 0, is the default.
 */
namespace SOLVIZA.UI.HART.Components
{
    public enum DUTChannelStyle
    {
        ZeroScreen,
        withoutRefChannel,
    }
}
