namespace SOLVIZA.BGM111
{
    public enum BLEServiceStatus
    {
        Unkown,
        Booted,
        Initialized,
        /// <summary>Advertising; the screens and CommClients call it Started or Advertising.</summary>
        Broadcasting,
        Started = Broadcasting,
        Advertising = Broadcasting,
        Connected
    }
}
