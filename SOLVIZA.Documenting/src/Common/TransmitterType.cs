namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// How a transmitter reports its output: analog current, HART, Foundation Fieldbus or Profibus PA.
    /// </summary>
    public enum TransmitterType
    {
        Analog,
        HART,
        FF,
        PA
    }
}
