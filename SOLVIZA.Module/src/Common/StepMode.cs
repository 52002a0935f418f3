namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// How the points of an auto step are given: a number of points, a percent step, a value step
    /// or a custom list.
    /// </summary>
    public enum StepMode
    {
        Point,
        Percent,
        ValueMode,
        Custom,

        PointsMode = Point,
        PercentMode = Percent,
        CustomMode = Custom
    }
}
