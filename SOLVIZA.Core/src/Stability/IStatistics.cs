namespace SOLVIZA.Core.Stability
{
    /// <summary>
    /// Statistics over a window of a SampledData buffer that slides forward with each new sample.
    /// </summary>
    public interface IStatistics
    {
        /// <summary>
        /// Ring index of the oldest sample in the window.
        /// </summary>
        int Start { get; }

        /// <summary>
        /// Ring index of the newest sample in the window.
        /// </summary>
        int End { get; }

        int Count { get; }
        bool IsEmpty { get; }
        SampledData SampledData { get; }
        StatisticInfo StatisticInfo { get; }

        /// <summary>
        /// Attaches the window to the buffer, ending at currentHead and keeping its Count.
        /// </summary>
        void Update(SampledData data, int currentHead);

        /// <summary>
        /// Slides the window by one sample.
        /// </summary>
        void MoveForward();

        /// <summary>
        /// Sets the limits the window is judged stable against.
        /// </summary>
        void UpdateStatisticInfo(double stability, double targetDeviation);
    }
}
