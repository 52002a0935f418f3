namespace SOLVIZA.BGM111
{
    public enum BLEServiceStatus
    {
        Unkown,
        Booted,
        /// <summary>The module has booted and answers commands.</summary>
        Initialized,
        Started = Initialized,
        Broadcasting,
        Connected
    }
}
