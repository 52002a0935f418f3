/*
 * Tracks the progress of one point while a process test runs: how many readings to take, how long
 * to dwell and how long to wait between readings, which reading is current, and whether the point
 * has been tapped. Assigning a new value to CurrentReadingIndex or Tapped raises the matching
 * base-class event through its protected trigger methods. Reset and ResetTapped clear the same
 * fields directly and raise no event. IsReadingComplete and IsReadMulti are both derived from
 * ReadingCount, so the count must be set before either is checked.
 */
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// 运行时检定点对象。
    /// 代表当前的检定点对象，其基类只有设定点信息，一般需要构造运行时检定点。
    /// </summary>
    public class TProcessRunningPoint : TRunningPoint
    {
        private int _dwellTimeSeconds;
        private int _readingIntervalSeconds;

        /// <summary>
        /// Starts at 1, so one reading completes the point until the constructor assigns the real
        /// count.
        /// </summary>
        private int _readingCount = 1;
        /// <summary>
        /// Number of readings already taken for this point; it starts at 0 and counts up towards
        /// ReadingCount.
        /// </summary>
        private int _currentReadingIndex = 0;
        private bool _tapped = false;

        /// <summary>
        /// 停留时间。
        /// </summary>
        public int DwellTimeSeconds
        {
            get { return _dwellTimeSeconds; }
            set { _dwellTimeSeconds = value; }
        }

        /// <summary>
        /// 需要读多少次。
        /// </summary>
        public int ReadingCount
        {
            get { return _readingCount; }
            set { _readingCount = value; }
        }

        /// <summary>
        /// 每次的间隙时间。
        /// </summary>
        public int ReadingIntervalSeconds
        {
            get { return _readingIntervalSeconds; }
            set { _readingIntervalSeconds = value; }
        }

        /// <summary>
        /// 当前所读值的次序。
        /// 若主动设置该属性，且值有变化，则会触发ReadingIndexChanged事件。
        /// </summary>
        public int CurrentReadingIndex
        {
            get { return _currentReadingIndex; }

            set
            {
                if (_currentReadingIndex != value)
                {
                    // The direction comes from comparing the new and old index: going from 2 to 3
                    // gives Increase and going from 3 to 1 gives Decrease. Equal values never get
                    // here, so there is no neutral case.
                    RunningPointActionType changedType = (value > _currentReadingIndex) ? RunningPointActionType.Increase : RunningPointActionType.Decrease;
                    _currentReadingIndex = value;

                    // The field is updated before the event fires, so handlers that read
                    // CurrentReadingIndex already see the new value.
                    TriggerReadingIndexChangedEvent(this, _currentReadingIndex, changedType);
                }
            }
        }

        /// <summary>
        /// 对当前点的测量是否完成。
        /// </summary>
        public bool IsReadingComplete
        {
            // With ReadingCount 3, the point is complete once the index reaches 3. If ReadingCount
            // is 0 or negative, the point counts as complete even at index 0.
            get { return this.CurrentReadingIndex >= this.ReadingCount; }
        }

        /// <summary>
        /// 是否读多个值。
        /// </summary>
        public override bool IsReadMulti
        {
            get
            {
                // Only a count of 2 or more counts as multi-reading; 1, 0 and negative counts all
                // give false.
                return this.ReadingCount > 1;
            }
        }

        /// <summary>
        /// 是否已触点。
        /// </summary>
        public bool Tapped
        {
            get { return _tapped; }

            set
            {
                if (_tapped != value)
                {
                    _tapped = value;

                    // Fires only on a real change, so setting the same state twice raises the
                    // event once.
                    TriggerTappedStateChangedEvent(this, _tapped);
                }
            }
        }
        #region 构造函数

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="setValue">设定值</param>
        /// <param name="repeatIndex">循环序号。</param>
        /// <param name="processDirection">过程方向。</param>
        /// <param name="processIndex">过程序号。</param>
        /// <param name="isAutoSkip">是否自动跳过。</param>
        /// <param name="dwellTimeSeconds">点的停留时间，单位秒。</param>
        /// <param name="readingCount">读数次数。</param>
        /// <param name="readingIntervalSeconds">读数间隔，单位秒。</param>
        public TProcessRunningPoint(TValue setValue, int repeatIndex, ProcessDirection processDirection, int processIndex, bool isAutoSkip,
            int dwellTimeSeconds, int readingCount, int readingIntervalSeconds)
            : base(setValue, repeatIndex, processDirection, processIndex, isAutoSkip)
        {
            // The values are stored as given, with no range check; the count goes through the
            // plain setter, so nothing fires here.
            this.DwellTimeSeconds = dwellTimeSeconds;
            this.ReadingCount = readingCount;
            this.ReadingIntervalSeconds = readingIntervalSeconds;
        }
        #endregion

        /// <summary>
        /// 重置。
        /// </summary>
        public override void Reset()
        {
            // Writes the field directly, bypassing the CurrentReadingIndex setter, so no
            // OnReadingIndexChanged event is raised when progress is cleared.
            this._currentReadingIndex = 0;
        }

        /// <summary>
        /// 重置触点。
        /// </summary>
        public override void ResetTapped()
        {
            // Clears the field directly, so OnTappedStateChanged does not fire even if the point
            // was tapped.
            this._tapped = false;
        }
    }//class end
}
