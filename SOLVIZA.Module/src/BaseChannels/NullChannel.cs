/*
 * Provides a placeholder channel that shows fixed dashes for its value and unit and an empty item
 * text, while still holding variables on a real range. It is built like the indication channel:
 * five variables on the given range, with PV, SV, FV and TV aliased to TaredVar. SetProcessValues
 * writes one value into all of them and raises OnTaredVarChanged. The isSource flag only chooses
 * between output and input images.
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
    public class NullChannel : BaseChannel
    {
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
        /// These fixed texts replace the Range-based ones, so the displayed unit and PV stay as
        /// dashes whatever SetProcessValues stores; SVText, FVText and the others still read the
        /// shared variable.
        /// </summary>
        public override string UnitName
        {
            get
            {
                return "----";
            }
        }
        public override string PVText
        {
            get
            {
                return "------";
            }
        }
        /// <summary>
        /// The override returns a constant empty string, so a value set through the protected
        /// ItemText setter does not appear.
        /// </summary>
        public override string ItemText
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// Range is required, since Accuracy is read from it. The base call always passes the
        /// output images, and when isSource is false they are replaced with the input images
        /// afterwards.
        /// </summary>
        public NullChannel(string name, TRange range, bool isSource)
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

            this.SV = this.PV = this.FV = this.TV = this.TaredVar;

            this.SlopeSupport = this.StepSupport = this.TareSupport = this.StepSupport = this.StatisticSupport = this.StableSupport = this.FilterSupport = false;

            if (!isSource)
            {
                this.Image = ImagesManager.Channel.Input;
                this.ActiveImage = ImagesManager.Channel.Input_Active;
            }
        }
        /// <summary>
        /// pv goes unchanged into every stage in the range unit, and true is returned in all cases.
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
        /// <summary>
        /// Only affects IsCanSource; this class does not implement IGetSourceValue.
        /// </summary>
        public void SetCanSource()
        {
            iscanSource = true;
        }
    }
}
