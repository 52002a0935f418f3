namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// The state of a running test.
    /// </summary>
    public enum RunningState
    {
        None
    }
}
