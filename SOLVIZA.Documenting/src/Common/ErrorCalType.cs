namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// Which side of the instrument its error is computed on: the input or the output.
    /// </summary>
    public enum ErrorCalType
    {
        Output,
        Input
    }
}
