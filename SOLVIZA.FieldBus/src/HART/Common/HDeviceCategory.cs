namespace SOLVIZA.FieldBus.HART.Common
{
    /// <summary>
    /// Kind of field device, chosen from its description.
    /// </summary>
    public enum HDeviceCategory
    {
        Pressure,
        Temperature,
        Flow,
        FlowCategory = Flow,
        /// <summary>A category whose units 009 offers in a unit list; a description names it.</summary>
        Type4
    }

    /// <summary>
    /// Converts a value from this unit into another one.
    /// </summary>
    public interface IHUnitConverter
    {
        double Convert(double source, Unit.HUnit destUnit);
    }
}
