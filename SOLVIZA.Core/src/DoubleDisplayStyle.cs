namespace SOLVIZA.Core
{
    /// <summary>
    /// How DoubleNumConverter writes a number: plain digits or with an exponent.
    /// </summary>
    public enum DoubleDisplayStyle
    {
        Decimal,
        ScientificNotation
    }
}
