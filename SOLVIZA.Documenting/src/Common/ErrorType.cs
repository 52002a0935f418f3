namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// What a tolerance is relative to: the span, the reading, or an absolute value.
    /// </summary>
    public enum ErrorType
    {
        RELATIVETOSPAN,
        RELATIVETOREADING,
        ABSOLUTE
    }
}
