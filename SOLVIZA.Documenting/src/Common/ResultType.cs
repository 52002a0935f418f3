namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// The kind of a stored test result. Stored as an integer in the result table.
    /// </summary>
    public enum ResultType
    {
    }
}
