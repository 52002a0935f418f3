// Stand-in for the outside framework's XmasCE.Application.Core.UnitType: the quantity a unit measures.
namespace XmasCE.Application.Core
{
    public enum UnitType
    {
        None,
        Pressure,
        Temperature,
        Electric,
        Voltage,
        Current,
        Resistance,
        Frequency,
        VFLow,
        MFLow,
        NGls
    }
}
