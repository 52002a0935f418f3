namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// The HART variable that a HART transmitter's process reading is taken from.
    /// </summary>
    public enum HARTProcessType
    {
        NULL,
        Unknow,
        Pressure,
        Percentage,
        Steps,
        Variable1,
        Variable2,
        Variable3,
        Variable4,
        Variable5,
        Variable6,
        Variable7
    }
}
