/*
 * Subtracts a configured tare offset from a reading. The offset and its unit come from TareConfig,
 * and GetTaredValue converts the offset into the reading's unit before subtracting. IsRunning
 * reports whether tare applies, which needs both channel support and an enabled config.
 */
using System;
using System.Text;
using XmasCE.Application.Core;
using SOLVIZA.Module.ChannelConfigs;

namespace SOLVIZA.Module.Functions
{
    public class TareFunction
    {
        private bool _channelSupport;
        private TareConfig _tareConfig;
        public bool ChannelSupport
        {
            get { return _channelSupport; }
            private set { _channelSupport = value; }
        }
        /// <summary>
        /// Null assignments are ignored, so once set the config cannot be cleared; if the
        /// constructor receives null, it stays null and IsRunning is false.
        /// </summary>
        public TareConfig TareConfig
        {
            get
            {
                return _tareConfig;
            }
            set
            {
                if (value != null)
                {
                    if (_tareConfig != value)
                    {
                        _tareConfig = value;
                    }
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                if (this.TareConfig != null)
                    return this.ChannelSupport && this.TareConfig.Enable;
                return false;
            }
        }
        public TareFunction(bool channelSupport, TareConfig config)
        {
            this.ChannelSupport = channelSupport;
            this.TareConfig = config;
        }

        /// <summary>
        /// Does not check IsRunning and needs a non-null TareConfig. With matching units, a value
        /// of 10.0 and a tare of 2.0 give 8.0.
        /// </summary>
        public double GetTaredValue(double value, Unit unit)
        {
            return value - Unit.Convert(TareConfig.TareValue, Units.GetUnitById(this.TareConfig.UnitID), unit);
        }
    }
}
