using System.Collections.Generic;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// The settings of a process test: how often it repeats, its stroke, how many readings are
    /// taken at each point, the waits, and the points to test. Stored as DITProcessTestSettings.
    /// </summary>
    public class TProcessTestSettings
    {
        private ushort _repeats = 1;
        public ushort Repeats
        {
            get { return _repeats; }
            set { _repeats = value; }
        }

        private Stroke _processMode = Stroke.NUpNDown;
        public Stroke ProcessMode
        {
            get { return _processMode; }
            set { _processMode = value; }
        }

        private ushort _readingTimes = 1;
        public ushort ReadingTimes
        {
            get { return _readingTimes; }
            set { _readingTimes = value; }
        }

        private ushort _dwellTimeSeconds;
        public ushort DwellTimeSeconds
        {
            get { return _dwellTimeSeconds; }
            set { _dwellTimeSeconds = value; }
        }

        private ushort _readingIntervalSeconds;
        public ushort ReadingIntervalSeconds
        {
            get { return _readingIntervalSeconds; }
            set { _readingIntervalSeconds = value; }
        }

        private List<TPoint> _testPointList = new List<TPoint>();
        public List<TPoint> TestPointList
        {
            get { return _testPointList; }
            set { _testPointList = value; }
        }

        public TProcessTestSettings(ushort repeats, Stroke processMode, ushort readingTimes, ushort dwellTimeSeconds, ushort readingIntervalSeconds, List<TPoint> testPoints)
        {
            Repeats = repeats;
            ProcessMode = processMode;
            ReadingTimes = readingTimes;
            DwellTimeSeconds = dwellTimeSeconds;
            ReadingIntervalSeconds = readingIntervalSeconds;
            TestPointList = testPoints;
        }

        public TProcessTestSettings(DITProcessTestSettings diSetting)
            : this(diSetting.Repeats, diSetting.ProcessMode, diSetting.ReadingTimes, diSetting.DwellTimeSeconds,
                diSetting.ReadingIntervalSeconds, DITProcessTestSettings.ConvertToPoints(diSetting.TestPointList))
        {
        }

        /// <summary>
        /// The stored form; each kind of settings returns its own.
        /// </summary>
        public virtual DITProcessTestSettings ConvertToDITProcessTestSettings()
        {
            return new DITProcessTestSettings(this);
        }

        /// <summary>
        /// The stored form of the points; null and empty give an empty list.
        /// </summary>
        public static List<DITPoint> ConvertToDIPoints(List<TPoint> points)
        {
            List<DITPoint> diPoints = new List<DITPoint>(points == null ? 0 : points.Count);
            if (points != null)
                foreach (TPoint point in points)
                    diPoints.Add(point);
            return diPoints;
        }
    }
}
