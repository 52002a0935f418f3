namespace SOLVIZA.UI.HART.Components
{
    /// <summary>
    /// ExtRef is 0, so an unassigned RefType defaults to it. The values 0 to 2 are the integer Tags
    /// of TemperatureRefSelectionForm's items (external, M, S), which the tap handler casts to this enum.
    /// </summary>
    public enum RefType
    {
        ExtRef,
        TemperatureM,
        TemperatureS,
        PressureM,
        External_Reference = ExtRef,
    }
}
