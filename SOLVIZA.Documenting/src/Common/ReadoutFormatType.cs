namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// How a dial gauge's readings are entered.
    /// </summary>
    public enum ReadoutFormatType
    {
        Value
    }
}
