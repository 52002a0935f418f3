/*
 * Names the seven optional channel functions, Filter through Slope, which take the values 0 to 6
 * in the order listed.
 */
namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// The optional functions of a channel.
    /// </summary>
    public enum FeatureType
    {
        Filter,
        Stable,
        Tare,
        Statistic,
        Scale,
        Step,
        Slope,

        /// <summary>
        /// Each alias shares its target's value, so a switch cannot list both names as case labels.
        /// </summary>
        FT_FILTER = Filter,
        Filtering = Filter,
        Stabilize = Stable,
        IsStable = Stable,
        FT_TARE = Tare,
        Taring = Tare,
        IsTare = Tare,
        FT_STATISTIC = Statistic,
        Statistics = Statistic,
        DataStatistics = Statistic,
        FT_SCALE = Scale
    }
}
