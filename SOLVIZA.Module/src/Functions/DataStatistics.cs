/*
 * Keeps a running minimum, maximum, sum, count and average over the values passed to AddNewValue,
 * using one lock that Reset also takes. Assigning a new DataStatisticsConfig clears all figures,
 * and IsRunning combines the channel support flag with the config's Enable flag.
 */
namespace SOLVIZA.Module.Functions
{
    public class DataStatistics
    {
        private bool _channelSupport;
        private DataStatisticsConfig _config;

        public static readonly string MAX_ITEMTEXT = "Max";
        public static readonly string MIN_ITEMTEXT = "Min";
        public static readonly string AVG_ITEMTEXT = "Avg";
        private readonly object dataLocker = new object();

        /// <summary>
        /// Null means no valid value has arrived since the last clear; the getters then report NaN
        /// rather than zero.
        /// </summary>
        private double? _Min = null;
        private double? _Max = null;
        private double? _Sum = null;
        private int _Count = 0;
        private double? _Average = null;
        public double Min
        {
            get { return _Min.HasValue ? _Min.Value : double.NaN; }
        }
        public double Max
        {
            get { return _Max.HasValue ? _Max.Value : double.NaN; }
        }
        public double Sum
        {
            get { return _Sum.HasValue ? _Sum.Value : double.NaN; }
        }
        public int Count
        {
            get { return _Count; }
        }

        public double Average
        {
            get { return _Average.HasValue ? _Average.Value : double.NaN; }
        }

        public bool ChannelSupport
        {
            get { return _channelSupport; }
            private set { _channelSupport = value; }
        }

        public DataStatisticsConfig DataStatisticConfig
        {
            get { return _config; }
            set
            {
                // A different non-null config clears all figures; null or the same instance
                // changes nothing.
                if (value != null && _config != value)
                {
                    _config = value;
                    Reset();
                }
            }
        }


        public DataStatistics(bool support, DataStatisticsConfig config)
        {
            ChannelSupport = support;
            DataStatisticConfig = config;

        }

        /// <summary>
        /// 功能启用且可支持.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                // A null config counts as not running, whatever ChannelSupport is.
                return DataStatisticConfig != null ? this.ChannelSupport && DataStatisticConfig.Enable : false;
            }
        }

        public void AddNewValue(double newValue)
        {
            lock (dataLocker)
            {
                // Only finite values update the figures.
                if (!double.IsInfinity(newValue) && !double.IsNaN(newValue))
                {
                    _Count++;
                    if (_Sum.HasValue) 
                        _Sum += newValue;
                    else
                        _Sum = newValue;

                    if (_Max.HasValue)
                    {
                        if (_Max.Value < newValue && _Max.HasValue)
                        {
                            _Max = newValue;
                        }
                    }
                    else
                    {
                        _Max = newValue;
                    }

                    if (_Min.HasValue)
                    {
                        if (_Min.Value > newValue && _Min.HasValue)
                        {
                            _Min = newValue;
                        }
                    }
                    else
                    {
                        _Min = newValue;
                    }

                    // The average is recomputed from the running sum on each call; for example,
                    // values 2, 4 and 9 give Sum 15, Count 3 and Average 5.
                    _Average = Sum / Count;
                }
                else
                {
                    // A NaN or infinite value clears the count, sum and average but leaves Min and
                    // Max as they were. The next finite value therefore starts a new sum while the
                    // extremes carry over.
                    _Count = 0;
                    _Average = _Sum = null;
                }
            }
        }
        /// <summary>
        /// 重置功能
        /// </summary>
        public void Reset()
        {
            // Takes the same lock as AddNewValue, so a reset never lands partway through an
            // update.
            lock (dataLocker)
            {
                _Min = null;
                _Max = null;
                _Count = 0;
                _Sum = null;
                _Average = null;
            }
        }
    }
}
