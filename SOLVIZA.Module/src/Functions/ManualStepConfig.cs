/*
 * Holds the settings of a manual step: a range's lower and upper bounds, its unit id and a step
 * percent, filled from a TRange, from plain values, or copied from another config.
 */
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.Functions
{
    public class ManualStepConfig
    {

        double _rangeLower;

        public double RangeLower
        {
            get { return _rangeLower; }
            set { _rangeLower = value; }
        }
        double _rangeUpper;

        public double RangeUpper
        {
            get { return _rangeUpper; }
            set { _rangeUpper = value; }
        }
        int _unitID;

        public int UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }

        /// <summary>
        /// The parameterless and range-only constructors keep this default of 0.25, because neither
        /// of them sets it.
        /// </summary>
        double _StepPercent = 0.25;

        public double StepPercent
        {
            get { return _StepPercent; }
            set { _StepPercent = value; }
        }


        public ManualStepConfig()
        {

        }
        /// <summary>
        /// Takes LRV, URV and the unit's Id from the range; both range and range.Unit must be
        /// non-null, since each is dereferenced.
        /// </summary>
        public ManualStepConfig(SOLVIZA.Module.Common.TRange range, double stepPercent)
        {
            _rangeLower = range.LRV;
            _rangeUpper = range.URV;
            _unitID = range.Unit.Id;
            _StepPercent = stepPercent;
        }
        /// <summary>
        /// Same copy as above, but StepPercent stays at its 0.25 default.
        /// </summary>
        public ManualStepConfig(SOLVIZA.Module.Common.TRange range)
        {
            _rangeLower = range.LRV;
            _rangeUpper = range.URV;
            _unitID = range.Unit.Id;
        }
        public ManualStepConfig(double RangeLower, double RangeUpper, int UnitID, double StepPercent)
        {
            this.RangeLower = RangeLower;
            this.RangeUpper = RangeUpper;
            this.StepPercent = StepPercent;
            this.UnitID = UnitID;
        }
        /// <summary>
        /// All four members are value types, so later edits to either config leave the other
        /// unchanged; config must be non-null.
        /// </summary>
        public ManualStepConfig(ManualStepConfig config)
        {
            this.RangeLower = config.RangeLower;
            this.RangeUpper = config.RangeUpper;
            this.StepPercent = config.StepPercent;
            this.UnitID = config.UnitID;
        }
    }
}
