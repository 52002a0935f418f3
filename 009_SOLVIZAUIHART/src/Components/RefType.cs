namespace SOLVIZA.UI.HART.Components
{
    /// <summary>
    /// ExtRef is 0, so an unassigned RefType defaults to it.
    /// </summary>
    public enum RefType
    {
        ExtRef,
        TemperatureM,
        TemperatureS,
        PressureM,
    }
}
