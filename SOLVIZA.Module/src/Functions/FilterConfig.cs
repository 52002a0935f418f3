/*
 * Holds the parameters of a value filter: an on/off flag, the filter type, a window length, an
 * extremum count and a first-order factor. Constructors give defaults, a member-by-member copy or
 * explicit values. == and != compare all five members by value.
 */
namespace SOLVIZA.Module.Functions
{
    using SOLVIZA.Core;
    public class FilterConfig
    {
        private bool _enable;
        private FilterType _filterMode;
        private int _filterWindow;
        private int _extremumNumber;
        private double _firstOrderFilterFactor;
        public bool Enable
        {
            get
            {
                return _enable;
            }

            set
            {
                _enable = value;
            }
        }

        public FilterType FilterMode
        {
            get
            {
                return _filterMode;
            }

            set
            {
                _filterMode = value;
            }
        }

        public int FilterWindow
        {
            get
            {
                return _filterWindow;
            }

            set
            {
                _filterWindow = value;
            }
        }

        public int ExtremumNumber
        {
            get
            {
                return _extremumNumber;
            }

            set
            {
                _extremumNumber = value;
            }
        }

        public double FirstOrderFilterFactor
        {
            get
            {
                return _firstOrderFilterFactor;
            }

            set
            {
                _firstOrderFilterFactor = value;
            }
        }

        /// <summary>
        /// Defaults are off, Average, window 100, extremum count 0 and factor 1. The
        /// FilterType-only constructor chains to the same numbers with the chosen type.
        /// </summary>
        public FilterConfig()
        {
            Enable = false;
            FilterMode = FilterType.Average;
            FilterWindow = 100;
            ExtremumNumber = 0;
            FirstOrderFilterFactor = 1;
        }
        /// <summary>
        /// All five members are value types, so the new instance does not change when config does.
        /// Config must not be null, or reading its members throws.
        /// </summary>
        public FilterConfig(FilterConfig config)
        {
            this.Enable = config.Enable;
            this.FilterMode = config.FilterMode;
            this.FilterWindow = config.FilterWindow;
            this.ExtremumNumber = config.ExtremumNumber;
            this.FirstOrderFilterFactor = config.FirstOrderFilterFactor;
        }
        public FilterConfig(bool enable, FilterType filterType, int filterWindow, int extreNum, double firstOrderFilterFactor)
        {
            Enable = enable;
            FilterMode = filterType;
            FilterWindow = filterWindow;
            ExtremumNumber = extreNum;
            FirstOrderFilterFactor = firstOrderFilterFactor;
        }
        public FilterConfig(FilterType filterType)
            : this(false, filterType, 100, 0, 1)
        {

        }

        /// <summary>
        /// If either side is null, object.Equals makes two nulls equal and a null never equal to an
        /// instance. Otherwise every member must match, with the factor compared by exact double
        /// equality, so 0.1+0.2 and 0.3 count as different.
        /// </summary>
        public static bool operator ==(FilterConfig config1, FilterConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return object.Equals(config1, config2);
            }

            if (config1.Enable == config2.Enable && config1.FilterMode == config2.FilterMode && config1.FilterWindow == config2.FilterWindow && config1.ExtremumNumber == config2.ExtremumNumber && config1.FirstOrderFilterFactor == config2.FirstOrderFilterFactor)
                return true;

            return false;
        }

        /// <summary>
        /// Written out as the mirror of == rather than by calling it. A member added to one
        /// operator must be added to the other as well, or the two can disagree.
        /// </summary>
        public static bool operator !=(FilterConfig config1, FilterConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
            {
                return !object.Equals(config1, config2);
            }

            if (config1.Enable != config2.Enable || config1.FilterMode != config2.FilterMode || config1.FilterWindow != config2.FilterWindow || config1.ExtremumNumber != config2.ExtremumNumber || config1.FirstOrderFilterFactor != config2.FirstOrderFilterFactor)
                return true;

            return false;
        }
    }
}
