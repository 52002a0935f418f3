using System;
using System.Drawing;
using System.Globalization;
using XmasCE.Application.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// One bus of the fieldbus module (FF or PA). It shows the process value of the connected
    /// device that FieldbusService reads (SetProcessValues), with the service's decimals at first.
    /// </summary>
    public class FieldbusChannel : BaseChannel
    {
        public FieldbusChannel(Guid id, string name, FunctionType functionType, Image image, Image active)
            : base(id, name, functionType, image, active)
        {
            this.Range = new TRange(string.Empty, TRange.Empty.Digits, FieldbusService.Entity.Decimals, 0, 0, TRange.Empty.Unit, string.Empty);
            this.SensorRawVar = new TVar(this.Range);
            this.SensorTrimmedVar = new TVar(this.Range);
            this.FilterVar = new TVar(this.Range);
            this.TaredVar = new TVar(this.Range);
            this.SV = this.PV = this.FV = this.TV = this.TaredVar;
        }

        public override bool IsCanMeasure { get { return true; } }

        private ChannelSettings _channelSettings;
        /// <summary>The bus's settings (002's FieldbusChannelSettings: no filter, scale or tare).</summary>
        public override ChannelSettings ChannelSettings
        {
            get { return _channelSettings ?? (_channelSettings = new FieldbusChannelSettings()); }
        }
        public iVersion SWVersion { get; set; }
        public bool IsReading { get; private set; }

        public void StartToRead()
        {
            IsReading = true;
        }

        public void StopToRead()
        {
            IsReading = false;
        }

        private string _unitName;
        /// <summary>The unit of the connected device's process value, once one is read.</summary>
        public override string UnitName
        {
            get { return string.IsNullOrEmpty(_unitName) ? base.UnitName : _unitName; }
        }

        /// <summary>
        /// The first value is the device's process value in the channel's unit; none takes the
        /// service's last reading of the connected device (its value, unit and item).
        /// </summary>
        public bool SetProcessValues(params double[] processValues)
        {
            if (processValues != null && processValues.Length > 0)
                TVar.SetValue(this.TaredVar, processValues[0], this.Range.Unit);
            else
            {
                ProcessVariable item = FieldbusService.Entity.GetProcessVariable();
                double value;
                TVar.SetValue(this.TaredVar, double.TryParse(item.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN, this.Range.Unit);
                _unitName = item.Unit;
                ItemText = item.Label;
            }
            TriggerOnProcessValueChanged();
            return true;
        }

        /// <summary>The decimals the process value is shown with (the resolution menu sets it).</summary>
        public int PvDecimals
        {
            get { return this.Decimals; }
            set { this.Decimals = value; }
        }
    }
}
