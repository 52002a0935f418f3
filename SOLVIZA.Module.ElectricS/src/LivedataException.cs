namespace SOLVIZA.Module.ElectricS
{
    /// <summary>
    /// The output (OE) exception a live-data frame reports; the frames the board sends carry none.
    /// </summary>
    public enum LivedataException
    {
        None
    }
}
