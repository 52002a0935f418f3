/*
 * Provides a channel that only displays a value pushed in from outside, with no sensor, filter,
 * tare or scaling logic of its own. The constructor builds five variables on the given range and
 * aliases PV, SV, FV and TV to TaredVar. SetProcessValues writes one number into every variable
 * and raises OnTaredVarChanged, and GetSourceValue hands the PV value out through IGetSourceValue.
 */
using System;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Functions;
using SOLVIZA.Resources;

namespace SOLVIZA.Module.BaseChannels
{
    public class IndicationChannel : BaseChannel, IGetSourceValue
    {
        /// <summary>
        /// Starts false; SetCanSource turns it on and nothing here turns it off.
        /// </summary>
        private bool iscanSource = false;
        public override bool IsCanSource 
        {
            get
            {
                return iscanSource;
            }
        }
        public override ChannelType ChannelType
        {
            get { return ChannelType.Indication; }
        }
        public override bool IsIndication
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Range must be non-null because Accuracy is read from it. Every instance gets Guid.Empty
        /// and FunctionType.Unknown, so CompareTo returns 0 for any two of them.
        /// </summary>
        public IndicationChannel(string name, TRange range)
            : base(Guid.Empty, name, FunctionType.Unknown, ImagesManager.Channel.Output, ImagesManager.Channel.Output_Active)
        {
            this.IsOnline = true;
            this.Range = range;
            this.Accuracy = range.Accuracy;

            this.SensorRawVar = new TVar(this.Range);

            this.SensorTrimmedVar = new TVar(this.Range);

            this.FilterVar = new TVar(this.Range);

            this.TaredVar = new TVar(this.Range);

            this.ScaledVar = new TVar(this.Range);

            // After this line the four slots are one object, so PVText, SVText, FVText and TVText
            // show the same text while the aliasing holds.
            this.SV = this.PV = this.FV = this.TV = this.TaredVar;

            this.SlopeSupport = this.StepSupport = this.TareSupport = this.StepSupport = this.StatisticSupport = this.StableSupport = this.FilterSupport = false;
            
        }
        /// <summary>
        /// Writes pv unchanged into every stage in the range unit; for example 12.5 lands in raw,
        /// trimmed, filtered, tared and scaled alike, and PV then reads 12.5 through TaredVar.
        /// Returns true in all cases.
        /// </summary>
        public bool SetProcessValues(double pv)
        {
            TVar.SetValue(this.SensorRawVar, pv, Range.Unit);
            TVar.SetValue(this.SensorTrimmedVar, pv, Range.Unit);
            TVar.SetValue(this.FilterVar, pv, Range.Unit);
            TVar.SetValue(this.TaredVar, pv, Range.Unit);
            TVar.SetValue(this.ScaledVar, pv, Range.Unit);
            TriggerOnTaredVarChanged(this.TaredVar);
            return true;
        }
        public void SetCanSource()
        {
            iscanSource = true;
        }

        /// <summary>
        /// The value is taken from PV, the shared TaredVar, with its decimals, and the unit is the
        /// range unit; it is never reported as absolute pressure.
        /// </summary>
        public void GetSourceValue(out TValue outputValue, out Unit outputUnit, out bool isAbsolutePressure)
        {
            isAbsolutePressure = false;
            outputUnit = Range.Unit;
            outputValue = new TValue(this.PV.Value, this.PV.Decimals);
        }
    }
}
