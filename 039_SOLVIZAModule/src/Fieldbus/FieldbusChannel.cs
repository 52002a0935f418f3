using System;
using System.Drawing;
using XmasCE.Application.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// One bus of the fieldbus module (FF or PA). It shows the process value of the connected
    /// device, which the screens hand in through SetProcessValues while reading is started.
    /// </summary>
    public class FieldbusChannel : BaseChannel
    {
        public FieldbusChannel(Guid id, string name, FunctionType functionType, Image image, Image active)
            : base(id, name, functionType, image, active)
        {
            this.Range = new TRange(TRange.Empty);
            this.SensorRawVar = new TVar(this.Range);
            this.SensorTrimmedVar = new TVar(this.Range);
            this.FilterVar = new TVar(this.Range);
            this.TaredVar = new TVar(this.Range);
            this.SV = this.PV = this.FV = this.TV = this.TaredVar;
        }

        public override bool IsCanMeasure { get { return true; } }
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

        /// <summary>
        /// The first value is the device's process value in the channel's unit; none keeps the value
        /// and only tells the listeners again.
        /// </summary>
        public bool SetProcessValues(params double[] processValues)
        {
            if (processValues != null && processValues.Length > 0)
                TVar.SetValue(this.TaredVar, processValues[0], this.Range.Unit);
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
