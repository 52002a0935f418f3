/*
 * Describes a cyclic slope between a lower and an upper value in a given unit, with a cycle time,
 * dwell times at each end, and rise and fall times. The range-based constructor derives the bounds
 * and unit from a TRange. Check tests whether a stored config still fits a range. CheckAndAdapt
 * replaces a config that fails Check with a default one built from that range.
 */
namespace SOLVIZA.Module.Functions
{
    using XmasCE.Application.Core;
    using XmasCE.Conversion;
    using SOLVIZA.Core;
    using SOLVIZA.Module.Common;
    public class SlopeConfig
    {
        public static readonly int TIME_LIMIT_LOWER = 1;
        public static readonly int TIME_LIMIT_UPPER = 60;
        public static readonly int CYCLE_TIME_LIMIT_UPPER = 100;

        private int _cycleTime;
        private double _lower;
        private double _upper;
        private int _unitID;
        private uint _lowerDwellTime;
        private uint _upperDwellTime;
        private uint _riseTime;
        private uint _fallTime;
        public int CycleTime
        {
            get
            {
                return _cycleTime;
            }

            set
            {
                _cycleTime = value;
            }
        }

        public double Lower
        {
            get
            {
                return _lower;
            }

            set
            {
                _lower = value;
            }
        }

        public double Upper
        {
            get
            {
                return _upper;
            }

            set
            {
                _upper = value;
            }
        }

        public int UnitID
        {
            get
            {
                return _unitID;
            }

            set
            {
                _unitID = value;
            }
        }

        public uint LowerDwellTime
        {
            get
            {
                return _lowerDwellTime;
            }

            set
            {
                _lowerDwellTime = value;
            }
        }

        public uint UpperDwellTime
        {
            get
            {
                return _upperDwellTime;
            }

            set
            {
                _upperDwellTime = value;
            }
        }

        public uint RiseTime
        {
            get
            {
                return _riseTime;
            }

            set
            {
                _riseTime = value;
            }
        }

        public uint FallTime
        {
            get
            {
                return _fallTime;
            }

            set
            {
                _fallTime = value;
            }
        }

        /// <summary>
        /// Leaves every member at zero; callers fill in the properties themselves.
        /// </summary>
        public SlopeConfig()
        {

        }
        public SlopeConfig(SlopeConfig config)
        {
            this.CycleTime = config.CycleTime;
            this.Lower = config.Lower;
            this.Upper = config.Upper;
            this.UnitID = config.UnitID;
            this.LowerDwellTime = config.LowerDwellTime;
            this.UpperDwellTime = config.UpperDwellTime;
            this.RiseTime = config.RiseTime;
            this.FallTime = config.FallTime;
        }

        /// <summary>
        /// Defaults built from a range: cycle time 1, both dwell times 2, rise and fall times 5,
        /// with the bounds taken from the range.
        /// </summary>
        public SlopeConfig(TRange range)
            : this(1, range, 2, 2, 5, 5)
        {

        }

        public SlopeConfig(int cycleTime, TRange range, uint lowerDwellTime, uint upperDwellTime, uint riseTime, uint fallTime)
        {
            double lower, upper;
            // Range is reassigned to new TRange(range) before SetLrvUrv and SetUnit, so those
            // calls act on that new object and not the caller's. For temperature, the bounds are
            // passed through Ceiling and Floor at the range's decimal count while still in the
            // original unit, then converted to C. Electric ranges are converted to Hz, and any
            // other range is used as given.
            if (range.Unit.UnitType == UnitType.Temperature)
            {
                range = new TRange(range);
                TRange.SetLrvUrv(range, Core.Helper.Ceiling(range.LRV, range.Decimals), Core.Helper.Floor(range.URV, range.Decimals));
                TRange.SetUnit(range, XmasCE.Application.Core.TemperatureUnit.C);
                lower = range.LRV;
                upper = range.URV;
            }
            else if (range.Unit.UnitType == UnitType.Electric)
            {
                range = new TRange(range);
                TRange.SetUnit(range, XmasCE.Application.Core.ElectricUnit.Hz);
                lower = range.LRV;
                upper = range.URV;
            }
            else
            {
                lower = range.LRV;
                upper = range.URV;
            }

            Lower = lower;
            Upper = upper;
            // UnitID is read from the possibly converted range, so it names the unit that Lower
            // and Upper are expressed in.
            UnitID = range.Unit.Id;

            CycleTime = cycleTime;
            LowerDwellTime = lowerDwellTime;
            UpperDwellTime = upperDwellTime;
            RiseTime = riseTime;
            FallTime = fallTime;
        }

        /// <summary>
        /// Returns false on a null argument, an unknown UnitID, a range that SetUnit cannot convert
        /// to that unit, or NaN in either pair of bounds. Otherwise the stored bounds are converted
        /// into the range's own unit. They must not fall below the Ceiling-adjusted LRV or above
        /// the Floor-adjusted URV, as judged by TextConverter.Compare.
        /// </summary>
        public static bool Check(SlopeConfig config, TRange range)
        {
            if (config == null || range == null)
                return false;

            Unit unit = Units.GetUnitById(config.UnitID);
            if (unit == null)
                return false;

            TRange rangeInUnit = new TRange(range);
            if (!TRange.SetUnit(rangeInUnit, unit))
                return false;

            if (double.IsNaN(config.Lower) || double.IsNaN(config.Upper) || double.IsNaN(rangeInUnit.LRV) || double.IsNaN(rangeInUnit.URV))
            {
                return false;
            }

            double low = Unit.Convert(config.Lower, unit, range.Unit);
            double high = Unit.Convert(config.Upper, unit, range.Unit);

            if (TextConverter.Compare(low, Core.Helper.Ceiling(range.LRV, range.Decimals)) < 0 ||
                TextConverter.Compare(high, Core.Helper.Floor(range.URV, range.Decimals)) > 0)
                return false;
            return true;
        }

        /// <summary>
        /// The ref parameter lets a config that fails Check be replaced in the caller's variable,
        /// while a passing config is left untouched. A null config is also replaced, since Check
        /// returns false for it. Range must not be null, because the replacement is built from it.
        /// </summary>
        public static void CheckAndAdapt(ref SlopeConfig config, TRange range)
        {
            if (Check(config, range))
                return;

            config = new SlopeConfig(range);
        }
    }
}
