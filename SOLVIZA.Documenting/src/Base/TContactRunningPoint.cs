/*
 * Represents a running point in a switch contact test, adding a low limit, a high limit and a slew
 * rate to the base running point. StartValue and EndValue pick an end of the limits from
 * ProcessDirection: an Up stroke runs from LowLimit to HighLimit, and any other direction runs the
 * reverse way. The copy constructor reuses one point's set value, auto-skip flag, limits and slew
 * rate for another repeat, direction or process index. IsTheSameContactPoint matches two points by
 * repeat index, process index and set value.
 */
using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.Base
{
    public class TContactRunningPoint : TRunningPoint
    {
        private double _lowLimit;
        public double LowLimit
        {
            get { return _lowLimit; }
            set { _lowLimit = value; }
        }
        private double _highLimit;
        public double HighLimit
        {
            get { return _highLimit; }
            set { _highLimit = value; }
        }

        private double _slewRate;
        public double SlewRate
        {
            get { return _slewRate; }
            set { _slewRate = value; }
        }

        /// <summary>
        /// With limits 2 and 8, an Up point starts at 2, and a point in any other direction starts
        /// at 8.
        /// </summary>
        public double StartValue
        {
            get
            {
                return ProcessDirection == ProcessDirection.Up ? LowLimit : HighLimit;
            }
        }
        /// <summary>
        /// This mirrors StartValue, so with limits 2 and 8 an Up point ends at 8 and any other
        /// point ends at 2.
        /// </summary>
        public double EndValue
        {
            get
            {
                return ProcessDirection == ProcessDirection.Up ? HighLimit : LowLimit;
            }
        }

        public TContactRunningPoint(TValue setValue, Int32 repeatIndex, ProcessDirection processDirection,
            Int32 processIndex, bool isAutoSkip, Double lowLimit, Double highLimit, Double slewRate)
            : base(setValue, repeatIndex, processDirection, processIndex, isAutoSkip)
        {
            LowLimit = lowLimit;
            HighLimit = highLimit;
            SlewRate = slewRate;
        }
        /// <summary>
        /// The point argument must not be null, because its members are read in the this(...) call
        /// before the body runs.
        /// </summary>
        public TContactRunningPoint(TContactRunningPoint point, Int32 repeatIndex, ProcessDirection direction, Int32 processIndex)
            : this(point.SetValue, repeatIndex, direction, processIndex, point.IsAutoSkip, point.LowLimit, point.HighLimit, point.SlewRate)
        {
        }

        /// <summary>
        /// Returns false if either point is null. Direction, limits and slew rate are not compared,
        /// so an up point and a down point with equal indices and set value count as the same.
        /// SetValue is compared with whatever == means for TValue.
        /// </summary>
        public static bool IsTheSameContactPoint(TContactRunningPoint firstPoint, TContactRunningPoint secondPoint)
        {
            if (null != firstPoint && null != secondPoint
                && firstPoint.RepeatIndex == secondPoint.RepeatIndex
                && firstPoint.ProcessIndex == secondPoint.ProcessIndex
                && firstPoint.SetValue == secondPoint.SetValue)
                return true;
            else
                return false;
        }
    }
}
