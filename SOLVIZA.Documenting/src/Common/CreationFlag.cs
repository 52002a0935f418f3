namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// Who made a task or group: this calibrator (Local) or its user from a PC (Personal). Stored as an integer.
    /// </summary>
    public enum CreationFlag
    {
        Local,
        Personal
    }
}
