/*
 * A fixed 0–15 V output channel that sets its inner range and a copy of it as the displayed range,
 * and labels itself with the range text plus the unit name.
 */
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using SOLVIZA.Module.ChannelConfigs;
using System;
namespace SOLVIZA.Module.ElectricS.Channels
{
    public class ESVoltageChannel : ElectricSChannel
    {
        public override string ItemText
        {
            get
            {
                return Range.RangeTextWithoutUnit + UnitName;
            }
        }

        public ESVoltageChannel() : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 21), "(0~15)V",
             FunctionType.VOutput, 2, new TRange("V", 6, 0, 15, ElectricUnit.V, "", 0, 15, 6), ImagesManager.Channel.VOut, ImagesManager.Channel.VOut_Active)
        {
            InnerRange = new TRange("V", 6, 0, 15, ElectricUnit.V, "", 0, 15, 6);
            // Range is built as a new TRange from InnerRange rather than by assigning it, in
            // contrast to the base-constructor range.
            Range = new TRange(InnerRange);
            TaskName = StringsManager.GetString("Measure_Voltage");
        }
        ESVRange index { get; set; }

        static object obj = new object();
    }
}
