/*
 * Keeps a bounded, downsampled copy of an endless stream of chart points. AddDataPoint tracks the
 * Y range of every raw point and stores points one by one until the raw count reaches the
 * capacity. Compression then halves the stored list and the ratio doubles, so from then on
 * CollectPoint groups incoming points and passes on only each group's minimum and maximum.
 * GetDisplayPoints returns the first raw point followed by the sampled list.
 */
using System.Collections.Generic;

namespace SOLVIZA.UI.Components.Chart
{
    public class DataCollector
    {
        /// <summary>
        /// Raw count at which the first compression runs; after that the sampled list stays between
        /// half this size and this size.
        /// </summary>
        private int _capacity = 512;
        /// <summary>
        /// Counts raw points added since construction or Clear, not stored ones; it sets when the
        /// next compression runs.
        /// </summary>
        private int _totalCount = 0;

        /// <summary>
        /// Extremes of Y over every raw point, including points dropped by sampling.
        /// </summary>
        public double YMin { get; private set; } = 0;
        public double YMax { get; private set; } = 0;

        /// <summary>
        /// AddDataPoint, Clear and GetDisplayPoints take this lock.
        /// </summary>
        private object _locker = new object();
        private List<DPoint> _sampledDataList = new List<DPoint>();

        /// <summary>
        /// Returned ahead of the sampled list, so the first point stays visible after compression
        /// drops it.
        /// </summary>
        private DPoint _firstPoint;
        private DPoint _singleCollectedMin;
        private DPoint _singleCollectedMax;
        /// <summary>
        /// Points in the current group; a group closes at twice _compressionRadio points.
        /// </summary>
        private int _singleCollectedCount = 0;
        private uint _compressionRadio = 1; // 1 2 4 8 ...

        public DataCollector() : this(512)
        {
        }

        public DataCollector(int capacity)
        {
            _capacity = capacity;
            _totalCount = 0;
        }

        /// <summary>
        /// Turns each block of four into its largest and smallest point by DPoint's comparison
        /// operators, kept in list order: for a block ranking 5, 9, 2, 7 the max (second) is added
        /// before the min (third). A copy is needed because the list is cleared and refilled.
        /// </summary>
        private void Compression()
        {
            var sampledDataListCopy = new List<DPoint>(_sampledDataList);
            _sampledDataList.Clear();

            for (int i = 0; i < sampledDataListCopy.Count; i += 4)
            {
                int maxIndex = 0;
                int minIndex = 0;

                for (int j = 0; j < 4 && i + j < sampledDataListCopy.Count; j++)
                {
                    if (j == 0)
                        minIndex = maxIndex = i + j;
                    else
                    {
                        if (sampledDataListCopy[i + j] > sampledDataListCopy[maxIndex])
                            maxIndex = i + j;

                        if (sampledDataListCopy[i + j] < sampledDataListCopy[minIndex])
                            minIndex = i + j;
                    }
                }

                if (minIndex < maxIndex)
                {
                    _sampledDataList.Add(sampledDataListCopy[minIndex]);
                    _sampledDataList.Add(sampledDataListCopy[maxIndex]);
                }
                else
                {
                    _sampledDataList.Add(sampledDataListCopy[maxIndex]);
                    _sampledDataList.Add(sampledDataListCopy[minIndex]);
                }
            }
        }

        /// <summary>
        /// Adds one point to the current group and returns true when the group is full, handing out
        /// its extremes and starting a new group; with ratio 2 every fourth call returns true. On
        /// false the out values are just the input and are ignored.
        /// </summary>
        private bool CollectPoint(DPoint point, out DPoint min, out DPoint max)
        {
            max = min = point; // default value

            if (_singleCollectedCount == 0)
            {
                _singleCollectedMax = _singleCollectedMin = point;
            }
            else
            {
                if (point > _singleCollectedMax)
                    _singleCollectedMax = point;

                if (point < _singleCollectedMin)
                    _singleCollectedMin = point;
            }

            _singleCollectedCount++;

            if (_singleCollectedCount >= _compressionRadio * 2)
            {
                min = _singleCollectedMin;
                max = _singleCollectedMax;
                _singleCollectedCount = 0;
                return true;
            }

            return false;
        }

        public void Clear()
        {
            lock (_locker)
            {
                _totalCount = 0;
                _sampledDataList.Clear();
                _compressionRadio = 1;
                _singleCollectedCount = 0;
            }
        }

        /// <summary>
        /// With capacity 512, compression runs at 512, 1024, 2048 raw points and so on. Between two
        /// runs the new points arrive in groups of twice the ratio, each adding two entries, so the
        /// list climbs from 256 back to 512.
        /// </summary>
        public void AddDataPoint(DPoint point)
        {
            lock (_locker)
            {
                if (_totalCount == 0)
                {
                    _firstPoint = point;
                    YMin = YMax = point.Y;
                }
                else
                {
                    if (YMax < point.Y)
                        YMax = point.Y;

                    if (YMin > point.Y)
                        YMin = point.Y;
                }

                if (_compressionRadio == 1)
                    _sampledDataList.Add(point);
                else
                {
                    if (CollectPoint(point, out var min, out var max))
                    {
                        // The pair is stored in ascending X order.
                        if (min.X < max.X)
                        {
                            _sampledDataList.Add(min);
                            _sampledDataList.Add(max);
                        }
                        else
                        {
                            _sampledDataList.Add(max);
                            _sampledDataList.Add(min);
                        }
                    }
                }

                _totalCount++;
                if (_totalCount >= _compressionRadio * _capacity)
                {
                    Compression();
                    _compressionRadio *= 2;
                }
            }
        }

        /// <summary>
        /// The result is a new list built under the lock, so callers can enumerate it while points
        /// keep arriving.
        /// </summary>
        public List<DPoint> GetDisplayPoints()
        {
            var displayPoints = new List<DPoint>();
            lock (_locker)
            {
                displayPoints.Add(_firstPoint);
                displayPoints.AddRange(_sampledDataList);
            }
            return displayPoints;
        }
    }
}
