using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Resources;
using UnitUtil = XmasCE.Application.Core.Unit;

namespace SOLVIZA.Module.ElectricS.Channels
{
    /// <summary>
    /// Common current switch state change event.
    /// </summary>
    public delegate void OnCurrentSwitchStatusHandler(bool switchOn);

    /// <summary>
    /// Output mode of a current channel; the explicit values pin each mode's number. The screens
    /// name the two modes in several schemes: those names are aliases (the plain internal source;
    /// the source that drives a valve or the HART loop).
    /// </summary>
    public enum CurrentMode
    {
        Common = 0,
        Valve = 1,

        Internal = Common,
        Measure = Common,
        可调直流电流源 = Common,
        External = Valve,
        Source = Valve,
        ES_CurrentSink = Valve,
        读取并调整 = Valve,
    }
}
