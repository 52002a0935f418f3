namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// The direction of a test point in the process: rising (UP) or falling (DOWN).
    /// </summary>
    public enum ProcessDirection
    {
        UP,
        DOWN,

        Up = UP
    }
}
