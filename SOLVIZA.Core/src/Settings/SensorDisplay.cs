namespace SOLVIZA.Core.Settings
{
    /// <summary>
    /// What a sensor is shown by in the lists: its name or its serial number.
    /// </summary>
    public enum SensorDisplay
    {
        Name,
        SN
    }
}
