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
    /// Output mode of a current channel; the explicit values pin each mode's number.
    /// </summary>
    public enum CurrentMode
    {
        Common = 0,
        Valve = 1,
    }
}
