/*
 * Models a measure-only clock channel whose value is in seconds, from 0 to 86400. Start and Stop
 * each send the device clock enable or disable command up to twice. Only when the device accepts
 * do they start or end the clock interval on the ElectricityS entity and update the run flag.
 * SetProcessValues reads that flag: while the clock is not running, it replaces each incoming
 * reading with the last tared value, so the shown time holds still.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Resources;
using System;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Module.ElectricS.Channels
{
    public class ESClockChannel : ElectricSChannel
    {
        /// <summary>
        /// Changed only by Start and Stop after the device answers. SetProcessValues reads it to
        /// decide whether a new reading is taken or the old value is kept.
        /// </summary>
        private bool isRun;

        public override string ItemText { get { return Name; } }
        public override bool IsCanMeasure { get { return true; } }
        public override bool IsCanSource { get { return false; } }
        public override bool IsCanAutoSource { get { return false; } }

        public bool IsRun { get { return isRun; } }

        public ESClockChannel()
            : base(new Guid(0, 100, 1, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0x00, 0x1B),
                  "(0~86400)s",
                  FunctionType.Clock,
                  13,
                  new TRange("s", 8, 0, 86400, TimeUnit.s, "", 0, 86400, 9),
                  ImagesManager.Channel.Clock,
                  ImagesManager.Channel.Clock_Active)
        {
            InnerRange = new TRange("s", 8, 0, 86400, TimeUnit.s, "", 0, 86400, 8);

            // The tared value starts at zero, and FV, TV, SV and PV are all assigned TaredVar.
            TVar.SetValue(TaredVar, 0, Unit);
            ScaleSupport = false;
            FV = TV = SV = PV = TaredVar;
        }

        public bool Start()
        {
            // At most two attempts are made. If both fail, isRun ends false and Start returns
            // false. The clock interval is started only after the device accepts the enable
            // command.
            for (int i = 0; i < 2; i++)
            {
                if (ElectricityS.Commands.ClockEnable(true))
                {
                    ElectricityS.Entity.StartClockInterval();
                    isRun = true;
                    break;
                }
                isRun = false;
            }
            return IsRun;
        }

        public bool Stop()
        {
            // At most two attempts are made. If both fail, isRun keeps its old value, so a channel
            // that could not stop still reads as running.
            for (int i = 0; i < 2; i++)
            {
                if (ElectricityS.Commands.ClockEnable(false))
                {
                    isRun = false;
                    ElectricityS.Entity.EndClockInterval();
                    return true;
                }
            }
            return false;
        }

        public override bool SetProcessValues(params double[] processValues)
        {
            // While stopped, the caller's array is overwritten in place with the current tared
            // value, so the steps below store that same value again and the reading freezes.
            // processValues must hold at least one element.
            if (!IsRun)
            {
                processValues[0] = TaredVar.Value;
            }

            if (SensorRawVar != null) TVar.SetValue(SensorRawVar, processValues[0], Unit);
            if (SensorTrimmedVar != null) TVar.SetValue(SensorTrimmedVar, processValues[0], Unit);

            var pv = processValues[0];

            TVar.SetValue(FilterVar, pv, Unit);
            TVar.SetValue(TaredVar, pv, Unit);

            TriggerOnTaredVarChanged(TaredVar);
            TriggerOnProcessValueChanged();

            return true;
        }
    }
}
