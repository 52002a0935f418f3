/*
 * Enters the analog transmitter mode. It fills slot 0 with the saved measure channel and slot 1
 * with the saved source channel through the calibrator loaders, then turns off the measure
 * channel's over-range alarm.
 */
using System.Collections.Generic;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Testing;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Core;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using XmasCE.IO.Log;
using System.Windows.Forms;

namespace SOLVIZA.UI.Base
{
    public partial class ChannelManager
    {
        #region Methods
        protected void InitializeAnologTransmitter()
        {
            lock (_SyncObject)
            {
                // The Mode setter also assigns this mode before calling here.
                _Mode = ManagerMode.AnologTransmitter;
                this._CurrentChannels = new List<BaseChannel>() { 
                    ElectricityM.Entity.CurrentChannel, //idx 0
                    ElectricityS.Entity.CurrentChannel //idx 1
                };

                // Uses the same saved types and fallbacks as the calibrator. There is no HART
                // loop-power branch here.
                if (!this.CalibratorLoadChannel(CalibratorChannelSettings.MChannelType, true, null))
                {
                    this.CalibratorOnStartUsingMeasureChannel(ElectricityM.Entity.CurrentChannel);
                }

                if (!this.CalibratorLoadChannel(CalibratorChannelSettings.SChannelType, true, null))
                {
                    this.CalibratorOnStartUsingSourceChannel(ElectricityS.Entity.CurrentChannel);
                }

                // Runs after both loads because CalibratorOnStartUsingMeasureChannel always
                // enables the alarm.
                this._CurrentChannels[0].OverRangeAlarmEnabled = false;
            }
        }
        #endregion
    }
}
