/*
 * Declares a screen style for reference channels, where SpanScreen is an alias sharing
 * WithInputPanel's value, and a reference type.
 */
namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    public enum RefChannelStyle
    {
        ZeroScreen,
        WithInputPanel,
        WithSmallInputPanel,
        SpanScreen = WithInputPanel,
    }
    public enum RefType
    {
        ExtRef,
        TemperatureM,   // Temperature Main
        TemperatureS,   // Temperature Secondary
        PressureM,
    }
}
