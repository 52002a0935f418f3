/*
 * Computes min, max, sum, count and average for a window of a SampledData ring buffer,
 * recalculating only when the window has moved or been reattached. SampledData drives it through
 * IStatistics: Update reattaches the window at a new head, and MoveForward slides it by one
 * sample. The StatisticInfo getter performs the lazy recalculation. Head and Tail setters wrap raw
 * positions into the buffer and flip per-end lap flags, and IsEmpty and Count read those flags to
 * tell a wrapped window from an empty one.
 */
using System;

namespace SOLVIZA.Core.Stability
{
    /// <summary>
    /// Statistics over a window of SampledData.Datas. The window is bounded by Tail and Head, which
    /// are both inclusive ring indices in [0, Capacity). It may wrap past the end of the buffer,
    /// and results are cached until the window moves or is attached again.
    /// </summary>
    internal class TypicalStatistics : IStatistics
    {
        #region private fields
        /// <summary>
        /// MIN_DEFAULT and MAX_DEFAULT match what CalculateMinMaxAndSum returns after a NaN sample.
        /// A fresh object and a window containing NaN therefore report the same min and max.
        /// </summary>
        public const double MIN_DEFAULT = Double.NegativeInfinity;

        public const double MAX_DEFAULT = Double.PositiveInfinity;

        public const double SUM_DEFAULT = Double.NaN;

        public const double AVG_DEFAULT = Double.PositiveInfinity;
        
        private SampledData _Data = null;

        //Tail & head is closed interval
        private Boolean _IsTailUp = true;
        /// <summary>
        /// Each lap flag flips whenever its index wraps. Equal flags with Tail &gt; Head, or
        /// differing flags with Tail &lt; Head, mean an empty window.
        /// </summary>
        private int _Tail = -1;

        private bool _IsHeadUp = true;
        private int _Head = -1;

        private object syncObj = new object();

        private StatisticInfo _StatisticInfo = new StatisticInfo();

        private bool _DataChanged;
        private double _Min;
        private double _Max;
        private double _Sum;
        private bool DataChanged
        {
            get { return _DataChanged; }
            set { _DataChanged = value; }
        }

        private double Min
        {
            get { return _Min; }
            set { _Min = value; }
        }

        private double Max
        {
            get { return _Max; }
            set { _Max = value; }
        }

        private double Sum
        {
            get { return _Sum; }
            set { _Sum = value; }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Data is set first because the Head and Tail setters wrap against Data.Capacity. With
        /// null data both end at -1, and IsEmpty is true.
        /// </summary>
        public TypicalStatistics(SampledData data, int head, int tail)
        {
            this.Data = data;
            this.Head = head;
            this.Tail = tail;
            this.Min = MIN_DEFAULT;
            this.Max = MAX_DEFAULT;
            this.Sum = SUM_DEFAULT;
            this.DataChanged = true;
        }

        /// <summary>
        /// Lap flags are reset before the ends are set, so a negative tail flips only Tail's flag.
        /// Example: with capacity 10, head 2 and tail -2, Tail becomes 8 with its flag false. Count
        /// is then 10-8+2+1=5.
        /// </summary>
        public void UpdateAttachInfo(SampledData data, int head, int tail)
        {
            lock (this.syncObj)
            {
                this.Data = data;
                // Also on the same window: its samples may have changed (SampledData.Clear).
                this.DataChanged = true;

                this._IsHeadUp = this._IsTailUp = true;

                this.Tail = tail;
                this.Head = head;
            }
        }

	 /// <summary>
	 /// The tail is derived from the Count of the current window, before reattaching. An empty
	 /// window has Count 0, so the tail is head+1, and the window stays empty.
	 /// </summary>
	 public void UpdateAttachInfo(SampledData data, int head)
	 {
		UpdateAttachInfo(data, head, head-this.Count+1);
	 }

        /// <summary>
        /// Grows the window by one at the head, leaving the tail in place.
        /// </summary>
        internal void EndIncrement()
        {
            lock (this.syncObj)
            {
                this.Head++;
                this.DataChanged = true;
            }
        }

        /// <summary>
        /// Shrinks the window by one at the tail.
        /// </summary>
        internal void StartIncrement()
        {
            lock (this.syncObj)
            {
                this.Tail++;
                this.DataChanged = true;
            }
        }

        /// <summary>
        /// Slides both ends by one, keeping Count. Wrapping at capacity flips each end's lap flag.
        /// </summary>
        public void MoveForward()
        {
            lock (this.syncObj)
            {
                this.Tail++;
                this.Head++;
                this.DataChanged = true;
            }
        }

        #endregion

        #region private Method


        /// <summary>
        /// A wrapped window is split into two ranges. Example: with capacity 10, Tail 8 and Head 2,
        /// the ranges are 8..9 (the end is clamped from 10) and 0..2. An empty window passes null
        /// data and gets +infinity, -infinity and NaN.
        /// </summary>
        private void CalculateMinMaxAndAverage()
        {
            int start1 = this.Tail;
            int end1 = this.Head;
            int start2 = -1;
            int end2 = 0;

            double[] datas = null;

            if (!this.IsEmpty)
            {
                datas = this.Data.Datas;
                if (this.Tail > this.Head)
                {
                    end1 = this.HightLimit;
                    end2 = this.Head;
                    start2 = 0;
                }
            }
            double[] result = CalculateMinMaxAndSum(datas, start1, end1, start2, end2);

            this.Min = result[0];
            this.Max = result[1];
            this.Sum = result[2];
        }

        /// <summary>
        /// A start2 of -1 skips the second range. The start2 &lt;= end2 check still passes with -1
        /// and 0. The first NaN met stops the scan and resets all three results.
        /// </summary>
        public static double[] CalculateMinMaxAndSum(double[] datas, int start1, int end1, int start2, int end2)
        {
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            double sum = double.NaN;
            if (datas != null && start1 >= 0)
            {
                int count = datas.Length;
                if (end1 >= count)
                {
                    end1 = count - 1;
                }
                if (end2 >= count)
                {
                    end2 = count - 1;
                }
                if (start1 <= end1 && start2 <= end2)
                {
                    sum = 0;
                    bool isNaNData = false;

                    for (int i = start1; i <= end1; ++i)
                    {
                        double data = datas[i];
                        if (double.IsNaN(data))
                        {
                            isNaNData = true;
                            break;
                        }
                        if (data < min)
                        {
                            min = data;
                        }
                        if (data > max)
                        {
                            max = data;
                        }
                        sum += data;
                    }

                    if (!isNaNData && start2 >= 0)
                    {
                        for (int i = start2; i <= end2; ++i)
                        {
                            double data = datas[i];
                            if (double.IsNaN(data))
                            {
                                isNaNData = true;
                                break;
                            }
                            if (data < min)
                            {
                                min = data;
                            }
                            if (data > max)
                            {
                                max = data;
                            }
                            sum += data;
                        }
                    }

                    if (isNaNData)
                    {
                        min = double.NegativeInfinity;
                        max = double.PositiveInfinity;
                        sum = double.NaN;
                    }
                }



            }
            return new double[] { min, max, sum };
        }
        #endregion

        #region << IStatistics >>
        int IStatistics.Start
        {
            get
            {
                return this.Tail;
            }
        }

        int IStatistics.End
        {
            get
            {
                return this.Head;
            }
        }

        int IStatistics.Count
        {
            get
            {
                return this.Count;
            }
        }

        bool IStatistics.IsEmpty
        {
            get { return this.IsEmpty; }
        }

        SampledData IStatistics.SampledData
        {
            get { return this.Data; }
        }

        /// <summary>
        /// Reattaches with the given head and a tail derived from the current Count.
        /// </summary>
        void IStatistics.Update(SampledData data, int currentHead)
        {
            this.UpdateAttachInfo(data, currentHead);
        }


        /// <summary>
        /// Checked once without the lock and once inside it, so concurrent readers recalculate only
        /// once. The same StatisticInfo object is updated in place and returned each time.
        /// </summary>
        StatisticInfo IStatistics.StatisticInfo
        {
            get
            {
                if (this.DataChanged)
                {
                    lock (this.syncObj)
                    {
                        if (this.DataChanged)
                        {
                            this.DataChanged = false;
                            this.CalculateMinMaxAndAverage();
                            this._StatisticInfo.Min = this.Min;
                            this._StatisticInfo.Max = this.Max;
                            this._StatisticInfo.Sum = this.Sum;
                            this._StatisticInfo.Count = this.Count;
                            this._StatisticInfo.Average = this.Average;
                        }
                    }
                }
                return _StatisticInfo;
            }
        }

        /// <summary>
        /// Stores values computed by the caller. The next lazy recalculation leaves them untouched.
        /// </summary>
        public void UpdateStatisticInfo(double stability, double targetDeviation)
        {
            this.StatisticInfo.Stability = stability;
            this.StatisticInfo.TargetDeviation = targetDeviation;
        }
        #endregion



        #region Properties

        /// <summary>
        /// Also records the data on the current StatisticInfo object. The constructor's first call
        /// reaches the field initializer's instance.
        /// </summary>
        public SampledData Data
        {
            get { return _Data; }
            private set
            {
                this._Data = value;
                this.StatisticInfo.SampledData = value;
            }
        }

        private int HightLimit
        {
            get
            {
                return Data == null ? 0 : this.Data.Capacity;
            }
        }

        /// <summary>
        /// Values are first clamped below twice the capacity, then wrapped once. Examples with
        /// capacity 10: 13 becomes 3, -2 becomes 8, and 25 is clamped to 19, which becomes 9. Each
        /// wrap flips the lap flag.
        /// </summary>
        public int Tail
        {
            get { return _Tail; }
            private set
            {
                int highLimit = this.HightLimit;
                if (value >= highLimit * 2)
                {
                    value = highLimit * 2 - 1;
                }
                if (value < 0)
                {
                    this._IsTailUp = !this._IsTailUp;
                    this._Tail = highLimit + value;
                }
                else if (value >= highLimit)
                {
                    this._IsTailUp = !this._IsTailUp;
                    this._Tail = value - highLimit;
                }
                else
                {
                    this._Tail = value;
                }
            }
        }

        public int Head
        {
            get { return _Head; }
            private set
            {
                int highLimit = this.HightLimit;
                if (value >= highLimit * 2)
                {
                    value = highLimit * 2 - 1;
                }
                if (value < 0)
                {
                    this._IsHeadUp = !this._IsHeadUp;
                    this._Head = highLimit + value;
                }
                else if (value >= highLimit)
                {
                    this._IsHeadUp = !this._IsHeadUp;
                    this._Head = value - highLimit;
                }
                else this._Head = value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.Data == null ||
                  ((this._IsHeadUp == this._IsTailUp && this.Tail > this.Head) || (this._IsHeadUp != this._IsTailUp && this.Tail < this.Head));
            }
        }

        /// <summary>
        /// A wrapped window counts both sides. For example, with capacity 10, Tail 1 and Head 0,
        /// the count is 10-1+0+1=10.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.IsEmpty)
                    return 0;

                if (this.Tail <= this.Head)
                    return this.Head - this.Tail + 1;
                else
                {
                    return this.HightLimit - this.Tail + this.Head + 1;
                }

            }
        }

        /// <summary>
        /// An empty window gives +infinity. A NaN sum gives NaN.
        /// </summary>
        private double Average
        {
            get
            {
                int count = this.Count;
                return count == 0 ? Double.PositiveInfinity : this.Sum / this.Count;
            }
        }

        /// <summary>
        /// Null is ignored. Replacing the object marks the data changed, so the next read fills the
        /// new object.
        /// </summary>
        public StatisticInfo StatisticInfo
        {
            get { return _StatisticInfo; }
            set
            {
                if (value != null)
                {
                    lock (this.syncObj)
                    {
                        if (value != null)
                        {
                            this._StatisticInfo = value;
                            this.DataChanged = true;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
