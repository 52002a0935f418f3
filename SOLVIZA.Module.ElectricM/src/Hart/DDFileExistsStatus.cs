namespace SOLVIZA.Module.ElectricM.Hart
{
    /// <summary>
    /// Whether the device description of a connected device is in the library: its own revision,
    /// only an earlier one (ForwardDDExists), or none.
    /// </summary>
    public enum DDFileExistsStatus
    {
        Unknown,
        Not_Exists,
        Exists,
        ForwardDDExists
    }
}
