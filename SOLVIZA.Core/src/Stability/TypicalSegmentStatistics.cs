/*
 * Joins several TypicalStatistics segments into one sliding window over a SampledData buffer. The
 * constructor turns the boundaries into offsets from the last boundary. Update uses those offsets
 * to re-place every segment against a new head with the same shape, and MoveForward slides all
 * segments together. The combined figures are rebuilt from the segments each time StatisticInfo is
 * read. They go into one shared StatisticInfo, which also holds the limits set by
 * UpdateStatisticInfo.
 */
using System;

namespace SOLVIZA.Core.Stability
{
    /// <summary>
    /// Statistics over a long window kept as consecutive segments, each a TypicalStatistics. The
    /// boundaries b0..bk give the segments [b(i), b(i+1) - 1] and the last one [b(k-1), b(k)].
    /// </summary>
    internal class TypicalSegmentStatistics : IStatistics
    {
        private readonly int[] _Offsets;
        private readonly TypicalStatistics[] _Segments;
        private readonly StatisticInfo _StatisticInfo = new StatisticInfo();
        private SampledData _Data;

        public TypicalSegmentStatistics(SampledData data, int[] boundaries)
        {
            // The last boundary is the head, and every boundary is kept as an offset from it:
            // boundaries {0, 10, 20} give head 20 and offsets {-20, -10, 0}.
            int head = boundaries[boundaries.Length - 1];
            _Offsets = new int[boundaries.Length];
            for (int i = 0; i < boundaries.Length; i++)
                _Offsets[i] = boundaries[i] - head;
            _Segments = new TypicalStatistics[boundaries.Length - 1];
            for (int i = 0; i < _Segments.Length; i++)
                _Segments[i] = new TypicalStatistics(data, SegmentEnd(head, i), head + _Offsets[i]);
            _Data = data;
            _StatisticInfo.SampledData = data;
        }

        private int SegmentEnd(int head, int i)
        {
            // Every segment but the last stops one sample before the next one starts, and the last
            // ends at the head itself. With offsets {-20, -10, 0} and head 20, segment 0 ends at
            // 20 - 10 - 1 = 9 and segment 1 at 20, giving [0, 9] and [10, 20].
            return i == _Segments.Length - 1 ? head : head + _Offsets[i + 1] - 1;
        }

        public int Start { get { return _Segments[0].Tail; } }
        public int End { get { return _Segments[_Segments.Length - 1].Head; } }
        public bool IsEmpty { get { return Count == 0; } }
        public SampledData SampledData { get { return _Data; } }

        public int Count
        {
            get
            {
                int count = 0;
                foreach (TypicalStatistics segment in _Segments)
                    count += segment.Count;
                return count;
            }
        }

        public void Update(SampledData data, int currentHead)
        {
            _Data = data;
            _StatisticInfo.SampledData = data;
            // The same offsets are applied against the new head, so the window keeps its shape and
            // length.
            for (int i = 0; i < _Segments.Length; i++)
                _Segments[i].UpdateAttachInfo(data, SegmentEnd(currentHead, i), currentHead + _Offsets[i]);
        }

        public void MoveForward()
        {
            foreach (TypicalStatistics segment in _Segments)
                segment.MoveForward();
        }

        public void UpdateStatisticInfo(double stability, double targetDeviation)
        {
            _StatisticInfo.Stability = stability;
            _StatisticInfo.TargetDeviation = targetDeviation;
        }

        /// <summary>
        /// Min of the minima, max of the maxima, sum of the sums; any NaN sample leaves the whole
        /// window unbounded, as in one TypicalStatistics.
        /// </summary>
        public StatisticInfo StatisticInfo
        {
            get
            {
                // Starting from the infinities and zero lets any segment's values replace them;
                // with no samples Min stays +Infinity, so IsStabled returns false.
                double min = double.PositiveInfinity, max = double.NegativeInfinity, sum = 0;
                int count = 0;
                foreach (IStatistics segment in _Segments)
                {
                    StatisticInfo info = segment.StatisticInfo;
                    min = Math.Min(min, info.Min);
                    max = Math.Max(max, info.Max);
                    sum += info.Sum;
                    count += info.Count;
                }
                // The same instance is overwritten and returned on every read; the limits set by
                // UpdateStatisticInfo are left as they are.
                _StatisticInfo.Min = min;
                _StatisticInfo.Max = max;
                _StatisticInfo.Sum = sum;
                _StatisticInfo.Count = count;
                // An empty window gets +Infinity instead of dividing by zero.
                _StatisticInfo.Average = count == 0 ? double.PositiveInfinity : sum / count;
                return _StatisticInfo;
            }
        }
    }
}
