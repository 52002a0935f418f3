/*
 * Describes an automatic stepped output: the range and unit, how step points are produced, the
 * stroke, dwell, cycle and start-delay settings, and the resulting point list. Points come from a
 * fixed count, a percentage of the span or a fixed value. The range constructor builds a default
 * five-point configuration, and GetStepPointList turns the mode and range into concrete points.
 * Check and CheckAndAdapt replace a stored configuration with those defaults when its range or
 * points fall outside a given value range.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Core;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Module.Functions
{
    /// <summary>
    /// 自动阶梯输出配置
    /// </summary>
    public class StepConfig
    {
       
        private int _delaySeconds = 0;
        public int DelaySeconds
        {
            get { return _delaySeconds; }
            set { _delaySeconds = value; }
        }
        private bool _enable = false;
        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
        private double _rangeLower;
        public double RangeLower
        {
            get { return _rangeLower; }
            set { _rangeLower = value; }
        }
        private double _rangeUpper;
        public double RangeUpper
        {
            get { return _rangeUpper; }
            set { _rangeUpper = value; }
        }
        private int _unitID;
        public int UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }
        private StepMode _stepMode;
        public StepMode StepMode
        {
            get { return _stepMode; }
            set { _stepMode = value; }
        }
        private int _pointsCount;
        public int PointsCount
        {
            get { return _pointsCount; }
            set { _pointsCount = value; }
        }
        private double _stepPercent;
        public double StepPercent
        {
            get { return _stepPercent; }
            set { _stepPercent = value; }
        }
        private double _stepValue;
        public double StepValue
        {
            get { return _stepValue; }
            set { _stepValue = value; }
        }
        private Stroke _stroke;
        public Stroke Stroke
        {
            get { return _stroke; }
            set { _stroke = value; }
        }
        private int _dwellTimeSeconds;
        public int DwellTimeSeconds
        {
            get { return _dwellTimeSeconds; }
            set { _dwellTimeSeconds = value; }
        }
        private int _cycleTime;
        public int CycleTime
        {
            get { return _cycleTime; }
            set { _cycleTime = value; }
        }
        private int _cycleInterval;
        public int CycleInterval
        {
            get { return _cycleInterval; }
            set { _cycleInterval = value; }
        }

        /// <summary>
        /// Holds the points actually used. The constructors fill it, and setting the mode or range
        /// properties does not recompute it.
        /// </summary>
        private List<double> _stepPointList = new List<double>();
        public List<double> StepPointList
        {
            get { return _stepPointList; }
            set { _stepPointList = value; }
        }

        public StepConfig() { }

        /// <summary>
        /// Copies every property; the point values go into this instance's own list, so changing
        /// one copy's list leaves the other alone.
        /// </summary>
        public StepConfig(StepConfig config)
        {
            this.Enable = config.Enable;
            this.RangeLower = config.RangeLower;
            this.RangeUpper = config.RangeUpper;
            this.UnitID = config.UnitID;
            this.StepMode = config.StepMode;
            this.PointsCount = config.PointsCount;
            this.StepPercent = config.StepPercent;
            this.StepValue = config.StepValue;
            this.Stroke = config.Stroke;
            this.DwellTimeSeconds = config.DwellTimeSeconds;
            this.CycleTime = config.CycleTime;
            this.CycleInterval = config.CycleInterval;
            this.StepPointList.Clear();
            this.StepPointList.AddRange(config.StepPointList);
            this.DelaySeconds = config.DelaySeconds;
        }

        public StepConfig(TRange range)
        {
            this.Enable = false;
            double lower, upper;
            // Temperature ranges are copied first so the caller's range is untouched. The bounds
            // are rounded inward to the range's decimals and the range is set to degrees Celsius
            // before its limits and unit id are read.
            if (range.Unit is TemperatureUnit)
            {
                range = new TRange(range);
                TRange.SetLrvUrv(range, Helper.Ceiling(range.LRV, range.Decimals), Helper.Floor(range.URV, range.Decimals));
                TRange.SetUnit(range, TemperatureUnit.C);
                lower = range.LRV;
                upper = range.URV;
            }
            else
            {
                lower = range.LRV;
                upper = range.URV;
            }
            this.RangeLower = lower;
            this.RangeUpper = upper;
            this.UnitID = range.Unit.Id;
            this.StepMode = StepMode.Point;
            this.PointsCount = 5;
            this.StepPercent = 25;
            // A quarter of the span rounded to the range's decimals, e.g. 0 to 100 gives 25, in
            // line with the 25 percent and five-point defaults.
            this.StepValue = Math.Round((this.RangeUpper - this.RangeLower) / 4, range.Decimals);
            this.Stroke = Stroke.NUpNDown;
            this.DwellTimeSeconds = 5;
            this.CycleTime = 1;
            this.CycleInterval = 0;
            this.StepPointList.Clear();
            // With Point mode and five points, 0 to 100 yields 0, 25, 50, 75, 100.
            this.StepPointList.AddRange(GetStepPointList());
            this.DelaySeconds = 0;
        }

        /// <summary>
        /// Point and Custom modes use PointsCount. Percent and the remaining mode step from
        /// RangeLower towards RangeUpper in either direction and end on RangeUpper.
        /// </summary>
        public List<double> GetStepPointList()
        {
            List<double> ptList = new List<double>();
            double step;
            if (StepMode == StepMode.Point || StepMode == StepMode.Custom)
            {
                // A count of one, zero or less gives the single point RangeLower.
                if (this.PointsCount <= 1)
                {
                    ptList.Add(this.RangeLower);
                }
                else
                {
                    // Evenly spaced with both ends included, e.g. 4 to 20 with 5 points gives step
                    // 4 and the points 4, 8, 12, 16, 20.
                    step = (this.RangeUpper - this.RangeLower) / (this.PointsCount - 1);
                    for (int i = 0; i < this.PointsCount; i++)
                    {
                        double value = RangeLower + i * step;
                        ptList.Add(value);
                    }
                }
            }
            else if (StepMode == StepMode.Percent)
            {
                if (TextConverter.IsGreaterEqual(this.RangeUpper, this.RangeLower))
                {
                    // ptCount is the number of whole steps in the span. One more point is added
                    // when those steps reach the end exactly, otherwise two, the last clipped to
                    // RangeUpper. For 0 to 100 at 30 percent, step is 30 and three whole steps
                    // cover 90, so five points are tried: 0, 30, 60, 90, then 120 exceeds 100 and
                    // 100 is added instead.
                    step = (this.RangeUpper - this.RangeLower) * this.StepPercent / 100;
                    int ptCount = (int)((this.RangeUpper - this.RangeLower) / step);

                    double span = this.RangeUpper - this.RangeLower;
                    double stepsSpan = step * ptCount;

                    if (TextConverter.IsGreaterEqual(stepsSpan, span))
                        ptCount++;
                    else
                        ptCount += 2;

                    for (int i = 0; i < ptCount; i++)
                    {
                        double value = RangeLower + i * step;
                        if (value > RangeUpper)
                        {
                            ptList.Add(RangeUpper);
                            break;
                        }
                        ptList.Add(value);
                    }
                }
                else
                {
                    // With RangeLower above RangeUpper, step and span are negative, hence the
                    // reversed comparisons. For 100 to 0 at 30 percent, step is -30 and ptCount is
                    // 3; -90 is not at most -100, so the points are 100, 70, 40, 10 and finally 0
                    // in place of -20.
                    step = (this.RangeUpper - this.RangeLower) * this.StepPercent / 100;
                    int ptCount = (int)((this.RangeUpper - this.RangeLower) / step);

                    double span = this.RangeUpper - this.RangeLower;
                    double stepsSpan = step * ptCount;

                    if (TextConverter.IsLessEqual(stepsSpan, span))
                        ptCount++;
                    else
                        ptCount += 2;

                    for (int i = 0; i < ptCount; i++)
                    {
                        double value = RangeLower + i * step;
                        if (value < RangeUpper)
                        {
                            ptList.Add(RangeUpper);
                            break;
                        }
                        ptList.Add(value);
                    }
                }
            }
            else
            {
                if (TextConverter.IsGreaterEqual(this.RangeUpper, this.RangeLower))
                {
                    // The sign of StepValue is ignored; the direction comes from the range. For 0
                    // to 10 with step 3, three whole steps cover 9, so the points are 0, 3, 6, 9
                    // and 10 in place of 12.
                    double absStepValue = Math.Abs(this.StepValue);
                    int ptCount = (int)((this.RangeUpper - this.RangeLower) / absStepValue);

                    double stepsSpan = (ptCount * absStepValue);
                    double span = (this.RangeUpper - this.RangeLower);

                    if (TextConverter.IsGreaterEqual(stepsSpan, span))
                        ptCount++;
                    else
                        ptCount += 2;

                    for (int i = 0; i < ptCount; i++)
                    {
                        double value = RangeLower + i * absStepValue;
                        if (value > RangeUpper)
                        {
                            ptList.Add(RangeUpper);
                            break;
                        }
                        ptList.Add(value);
                    }
                }
                else
                {
                    // Descending ranges subtract the step and compare absolute spans, e.g. 10 to 0
                    // with step 5 gives two whole steps covering 10 exactly, so three points: 10,
                    // 5, 0.
                    double absStepValue = Math.Abs(this.StepValue);
                    int ptCount = (int)(Math.Abs(this.RangeUpper - this.RangeLower) / absStepValue);

                    double stepsSpan = (ptCount * absStepValue);
                    double span = Math.Abs((this.RangeUpper - this.RangeLower));

                    if (TextConverter.IsLessEqual(stepsSpan, span))
                        ptCount++;
                    else
                        ptCount += 2;
                    for (int i = 0; i < ptCount; i++)
                    {
                        double value = RangeLower - i * absStepValue;
                        if (value < RangeUpper)
                        {
                            ptList.Add(RangeUpper);
                            break;
                        }
                        ptList.Add(value);
                    }
                }
            }
            return ptList;
        }

        /// <summary>
        /// Returns false for a null config or range, an unknown UnitID, or a unit the range cannot
        /// be set to; the copy newRange only serves that compatibility test. Everything after that
        /// is compared in the range's own unit.
        /// </summary>
        public static bool Check(StepConfig config, TRange range)
        {
            if (config == null)
            {
                return false;
            }
            if (range == null)
            {
                return false;
            }

            // 転成為值域的單位
            Unit unit = Units.GetUnitById(config.UnitID);

            if (unit == null)
            {
                return false;
            }

            TRange newRange = new TRange(range);

            if (!TRange.SetUnit(newRange, unit))
            {
                return false;
            }

            // The limits are rounded inward to the range's decimals, the same way the range
            // constructor rounds temperature ranges.
            double urv = Helper.Floor(range.URV, range.Decimals);
            double lrv = Helper.Ceiling(range.LRV, range.Decimals);

            // The variable named upper holds the converted RangeLower and lower holds the
            // converted RangeUpper, so the test below requires RangeLower not below lrv and
            // RangeUpper not above urv.
            double upper = Unit.Convert(config.RangeLower, unit, range.Unit);
            double lower = Unit.Convert(config.RangeUpper, unit, range.Unit);

            if (TextConverter.Compare(upper, lrv) < 0 || TextConverter.Compare(lower, urv) > 0)
            {
                return false;
            }

            // Every stored point must also lie within lrv to urv after conversion; a single point
            // outside rejects the whole configuration.
            foreach (var item in config.StepPointList)
            {
                double step = Unit.Convert(item, unit, range.Unit);
                if (TextConverter.Compare(step, lrv) < 0 || TextConverter.Compare(step, urv) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Passed by ref so the caller's variable is replaced by a fresh default built from the
        /// range when the check fails; a config that passes is kept as it is.
        /// </summary>
        public static void CheckAndAdapt(ref StepConfig config, TRange range)
        {
            if (Check(config, range))
                return;
            config = new StepConfig(range);
        }
    }
}
