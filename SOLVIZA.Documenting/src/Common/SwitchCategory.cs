namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// The kind of contact of a switch under test.
    /// </summary>
    public enum SwitchCategory
    {
        Analog,
        TEMPERATURESWITCH
    }
}
