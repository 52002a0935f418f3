using System;
using System.Collections.Generic;

namespace SOLVIZA.UI.Components.Chart
{
    /// <summary>
    /// 数据采样项类
    /// </summary>
    public class DataCollectorItem
    {
        private int _itemMaxCount = 120;//每项的最大数，默认120

        private List<DPoint> _itemPoints = new List<DPoint>();

        private bool _isFull;
        private double _max = 0;
        private double _min = 0;
        private double _average = 0;
        private double _peakToPeak = 0;

        double _ySum = 0;
        double _yySum = 0;

        double _standardDeviation = 0;
        /// <summary>
        /// Gets the count of item points.
        /// </summary>
        /// <value>The count of item points.</value>
        public int Count { get { return this._itemPoints.Count; } }

        /// <summary>
        /// Gets a value indicating whether this instance is full.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is full; otherwise, <c>false</c>.
        /// </value>
        public bool IsFull {
            get { return this._isFull; }
            private set { this._isFull = value; }
        }

        /// <summary>
        /// Gets the sum of all y values
        /// </summary>
        public double YSum
        {
            get { return this._ySum; }
            set { this._ySum = value; }
        }

        /// <summary>
        /// Gets the y2 sum.
        /// </summary>
        /// <value>The y2 sum.</value>
        public double YySum
        {
            get { return this._yySum; }
            set { this._yySum = value; }
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        public double Max
        {
            get { return this._max; }
            private set { this._max = value; }
        }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        /// <value>The minimum value.</value>
        public double Min
        {
            get { return this._min; }
            private set { this._min = value; }
        }
        
        /// <summary>
        /// Gets the average value.
        /// </summary>
        /// <value>The average value.</value>
        public double Average
        {
            get { return this._average; }
            private set { this._average = value; }
        }

        /// <summary>
        /// Gets the peak to peak value.
        /// </summary>
        /// <value>
        /// The peak to peak value.
        /// </value>
        public double PeakToPeak {
            get { return this._peakToPeak; }
            private set { this._peakToPeak = value; }
        }

        /// <summary>
        /// Gets the standard deviation value.
        /// </summary>
        public double StandardDeviation
        {
            get { return this._standardDeviation; }
            set { this._standardDeviation = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataCollectorItem(int capacity)
        {
            this._itemMaxCount = capacity;
            this._isFull = false;
        }

        /// <summary>
        /// Picks, among count points from index, the one whose Y is farthest from prevValue, so
        /// spikes survive downsampling. Ties keep the earlier point. Example: prev 5 and Ys 4, 9, 1
        /// give distances 1, 4, 4, so 9 is picked.
        /// </summary>
        private DPoint GetSamplePoint(double prevValue, int index, int count) {
            DPoint p = this._itemPoints[index];
            double minD = Math.Abs(p.Y - prevValue);
           
            for (int i = index + 1; i < index + count; i++)
            {
                double value = Math.Abs(this._itemPoints[i].Y - prevValue);
                if (value > minD)
                { 
                    p = this._itemPoints[i];
                    minD = value;
                }              
            }
            return p;
        }
        /// <summary>
        /// Adds the specified point.
        /// </summary>
        /// <param name="point">The point.</param>
        public void Add(DPoint point)
        {
            // Once full, points are dropped and the statistics stop changing.
            if (this._isFull)
                return;

            // The first point seeds max and min, so the initial 0 cannot stand in as an extreme
            // when all values share a sign.
            if (this._itemPoints.Count == 0)
                this._max = this._min = point.Y;

            this._itemPoints.Add(point);
            // Full is set when the count reaches capacity, so the point that fills it is kept. A
            // capacity of 0 or less still stores one point.
            this._isFull = this._itemPoints.Count >= this._itemMaxCount;

            this._ySum += point.Y;
            // Running sums of Y and Y² let the mean and deviation update in constant time per
            // point.
            this._yySum += Math.Pow(point.Y, 2);

            
            this._max = point.Y > this._max ? point.Y : this._max;
            this._min = point.Y < this._min ? point.Y : this._min;         
            this._average = this._ySum / this._itemPoints.Count;

            this._peakToPeak = this._max - this._min;
            // Population standard deviation as sqrt(mean of squares − mean²). Example: Ys 1 and 3
            // give sums 4 and 10 and mean 2, so 10/2 − 4 = 1, and the deviation is 1.
            this._standardDeviation = Math.Pow(Math.Max(0, this._yySum / this._itemPoints.Count - Math.Pow(this._average, 2)), 0.5);
        }

        /// <summary>
        /// A sampleWidth of 1 or less returns every point. Otherwise one point is kept per block,
        /// and the last block may be shorter: 10 points at width 4 give blocks 4, 4, 2, so 3
        /// points. Each block is compared against the previous pick, and the first against
        /// prevValue.
        /// </summary>
        public List<DPoint> GetDisplayPoints(double prevValue, int sampleWidth)
        {
            List<DPoint> pts = new List<DPoint>();

            if (sampleWidth <= 1)
            {
                pts.AddRange(this._itemPoints);
            }
            else {
                double dprevValue = prevValue;
                for (int i = 0; i < this._itemPoints.Count; )
                {
                    int tmpCount = ((i + sampleWidth) > this._itemPoints.Count) ? this._itemPoints.Count - i : sampleWidth;
                    
                    DPoint point = this.GetSamplePoint(dprevValue, i, tmpCount);
                    dprevValue = point.Y;
                    pts.Add(point);
                    i += tmpCount;
                }
            }
            return pts;
        }

        /// <summary>
        /// Needs at least one point and ascending X. Flag 0 only when x equals the first X and the
        /// last X is greater. Flag 1 when x is after the first X and up to the last X. A
        /// single-point item never covers x.
        /// </summary>
        public bool IsCoverX(double x, out int flag) {
            bool rt = false;
            flag = 0;
            if (this._itemPoints[0].X < x && this._itemPoints[this._itemPoints.Count - 1].X >= x)
            {
                flag = 1;
                rt = true;
            }
            else if (this._itemPoints[0].X <= x && this._itemPoints[this._itemPoints.Count - 1].X > x)
            {
                flag = 0;
                rt = true;
            }
            else
                rt = false;
            return rt;
        }
    }
}
