/*
 * Describes one error segment by a lower and an upper TValue bound and the unit they are measured
 * in. It can be rebuilt from its serialized DISegmentInfo form.
 */
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Error;

namespace SOLVIZA.Documenting.Error
{
    public class SegmentInfo
    {
        private TValue _lower;
        public TValue Lower
        {
            get { return _lower; }
            set { _lower = value; }
        }
        private TValue _upper;
        public TValue Upper
        {
            get { return _upper; }
            set { _upper = value; }
        }
        private Unit _segmentUnit;
        public Unit SegmentUnit
        {
            get { return _segmentUnit; }
            set { _segmentUnit = value; }
        }
        /// <summary>
        /// Reads the name from SegmentUnit on each call rather than storing it.
        /// </summary>
        public string SegmentUnitName
        {
            get { return SegmentUnit.Name; }
        }

        public SegmentInfo()
        {
        }
        public SegmentInfo(TValue lower, TValue upper, Unit unit)
        {
            Lower = lower;
            Upper = upper;
            SegmentUnit = unit;
        }
        /// <summary>
        /// Rebuilds each bound from its stored value and decimal count. For example, Lower 1.5 with
        /// LowerDecimals 2 becomes a TValue of 1.5 at 2 decimals.
        /// </summary>
        public SegmentInfo(DISegmentInfo diInfo)
        {
            Lower = new TValue(diInfo.Lower, diInfo.LowerDecimals);
            Upper = new TValue(diInfo.Upper, diInfo.UpperDecimals);
            SegmentUnit = (Unit)diInfo.Unit;
        }
    }
}
