namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// How an error is expressed: as a value in the unit, or as a percent.
    /// </summary>
    public enum ErrorDivideType
    {
        Value,
        Percent
    }
}
