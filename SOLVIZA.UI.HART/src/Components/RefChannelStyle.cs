/*
 * Lists three reference-channel styles, valued 0 to 2; unassigned values default to ZeroScreen.
 */
namespace SOLVIZA.UI.HART.Components
{
    public enum RefChannelStyle
    {
        ZeroScreen,
        WithInputPanel,
        WithSmallInputPanel,
    }
}
