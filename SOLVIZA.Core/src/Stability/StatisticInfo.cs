namespace SOLVIZA.Core.Stability
{
    /// <summary>
    /// The results of a statistics window and the limits it is judged stable against.
    /// </summary>
    public class StatisticInfo
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Sum { get; set; }
        public int Count { get; set; }
        public double Average { get; set; }

        /// <summary>
        /// The largest spread (Max - Min) of a stable window.
        /// </summary>
        public double Stability { get; set; }

        /// <summary>
        /// The largest distance of any sample from the average in a stable window.
        /// </summary>
        public double TargetDeviation { get; set; }

        public SampledData SampledData { get; set; }

        /// <summary>
        /// True once the window holds its samples, none of them NaN, within both limits.
        /// </summary>
        public bool IsStabled()
        {
            if (Count <= 0 || double.IsNaN(Sum) || double.IsInfinity(Min) || double.IsInfinity(Max))
                return false;
            return Max - Min <= Stability
                && Max - Average <= TargetDeviation
                && Average - Min <= TargetDeviation;
        }
    }
}
