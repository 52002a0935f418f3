using System;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Resources;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// HART channel: the loop current measured on the current item (item 2), the HART device on
    /// the loop read by HartService, and the wiring the device is connected with.
    /// </summary>
    public class EMHartChannel : EMItemChannel
    {
        /// <summary>The new wiring, each time it changes.</summary>
        public event Action<HartConnectWiringType> HartConnectWireChangeEvent;

        HartConnectWiringType connectWiringType = EMChannelProfile.HARTLoopPowerType;
        public HartConnectWiringType ConnectWiringType
        {
            get { return connectWiringType; }
            set
            {
                if (connectWiringType != value)
                {
                    connectWiringType = value;
                    if (HartConnectWireChangeEvent != null)
                        HartConnectWireChangeEvent(value);
                }
            }
        }

        /// <summary>The transmitter runs on the board's loop power with the internal resistor.</summary>
        public bool IsIPIR { get { return ConnectWiringType == HartConnectWiringType.IPIR; } }

        public double LoopCurrent { get { return SensorTrimmedVar.Value; } }
        public int LoopCurrentDecimals { get { return SensorTrimmedVar.Decimals; } }
        public string LoopCurrentText { get { return SensorTrimmedVar.ValueText; } }

        /// <summary>The decimals the device's process value is shown with.</summary>
        public int PvDecimals { get; set; }

        public EMHartChannel()
            : base(7, "(-30~30)mA", FunctionType.HARTCurrent, 2, ElectricUnit.mA, -30, 30,
            ChannelOverRangeLimitConfig.EM_mA_LRV, ChannelOverRangeLimitConfig.EM_mA_URV, "HART")
        {
            PvDecimals = 3;
        }

        /// <summary>
        /// The unit of the process item HartService reads: mA for the loop current, else the
        /// device's unit of that variable.
        /// </summary>
        public Unit ProcessItemUnit
        {
            get
            {
                switch (HartService.Entity.ProccessItem)
                {
                    case HartProcessItem.PV: return HartService.Entity.PVUnit;
                    case HartProcessItem.SV: return HartService.Entity.SVUnit;
                    case HartProcessItem.TV: return HartService.Entity.TVUnit;
                    case HartProcessItem.FV: return HartService.Entity.FVUnit;
                    default: return ElectricUnit.mA;
                }
            }
        }

        /// <summary>
        /// The channel shows the loop current before it is loaded (HartService reads its device) and
        /// while the process item is the loop current or the loop test (the D/A screens).
        /// </summary>
        bool ShowsLoopCurrent
        {
            get
            {
                return ElectricityM.Entity.CurrentChannel != this || HartService.Entity.ProccessItem == HartProcessItem.LoopCurrent
                    || HartService.Entity.ProccessItem == HartProcessItem.LoopTest;
            }
        }

        /// <summary>
        /// Unless the channel shows the loop current, the process item HartService reads, with
        /// PvDecimals.
        /// </summary>
        public override string PVText
        {
            get
            {
                if (ShowsLoopCurrent)
                    return base.PVText;
                return SOLVIZA.Core.TextFormat.Format(HartService.Entity.HartPVValue, PvDecimals);
            }
        }

        /// <summary>While the channel is loaded, the unit of the process item HartService reads.</summary>
        public override Unit Unit
        {
            get { return ElectricityM.Entity.CurrentChannel == this ? ProcessItemUnit : base.Unit; }
        }

        /// <summary>
        /// PV (whose value and unit the control centre, SCPI and the D/A screens show) is the loop
        /// current while the channel shows it, else the process item read, in its unit.
        /// </summary>
        void SetPV()
        {
            PV = ShowsLoopCurrent ? ScaledVar : new TVar(HartService.Entity.HartPVValue, Unit, Digits, PvDecimals, Digits);
        }

        /// <summary>PV follows each reading.</summary>
        public override bool SetProcessValues(params double[] processValues)
        {
            SetPV();
            return base.SetProcessValues(processValues);
        }

        /// <summary>
        /// Sets PV and tells the screens the unit of the process item now read.
        /// </summary>
        public void RefreshTVarUnits()
        {
            SetPV();
            TriggerOnChannelUnitChanged(ProcessItemUnit);
        }

        /// <summary>
        /// Once the device is read, the channel keeps the loop current range: its readings are the
        /// loop current.
        /// </summary>
        public void SetChannelRange()
        {
            Range = new TRange(InnerRange);
        }
    }
}
