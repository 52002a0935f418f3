/*
 * Enters CalDD mode with the EM HART channel as the measure and the ES current channel as the
 * source. This pairing is fixed; the saved calibrator types are not used. It follows the same HART
 * loop-power branch as InitializeCalibrator. Because _Mode is CalDD, the OnStartUsing methods
 * leave the saved settings unchanged, apart from the external source alias mapping.
 */
using System.Collections.Generic;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Testing;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Core;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS.Channels;

namespace SOLVIZA.UI.Base
{
    public partial class ChannelManager
    {

        #region 29.CalDD
        protected void InitializeCalDD()
        {

            lock (_SyncObject)
            {
                // The Mode setter does not assign CalDD, so it is set here before the loads.
                _Mode = ManagerMode.CalDD;

                //如果存在正确的HART配置，就不做任何初始化

                this._CurrentChannels = new List<BaseChannel>() { 
                    ElectricityM.Entity.HARTChannel, //idx 0
                    ElectricityS.Entity.CurrentChannel //idx 1
                };

                // HART is always forced as the measure; on failure the EM HART channel is placed
                // anyway.
                if (!this.CalibratorLoadChannel(FunctionType.HART, true, null))
                {
                    this.CalibratorOnStartUsingMeasureChannel(ElectricityM.Entity.HARTChannel);
                }


                // On HART wiring the source becomes ESCSourceIn in External mode, and the method
                // returns early.
                if (this._CurrentChannels[0].FunctionType == FunctionType.HART)
                    if (EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.HartWiring)
                    {
                        ((ESCurrentChannel)ElectricityS.ChannelDic[FunctionType.ESCSourceIn]).Mode = CurrentMode.External;
                        if (_CurrentChannels[1].FunctionType != FunctionType.EPMADC)
                        {
                            this.CalibratorLoadChannel(FunctionType.ESCSourceIn, true, null);
                            this.CalibratorOnStartUsingSourceChannel(ElectricityS.Entity.CurrentChannel);
                        }
                        return;
                    }

                // Otherwise the source is ESCSourceIn, taken straight from the ES dictionary if
                // the load fails.
                if (!this.CalibratorLoadChannel(FunctionType.ESCSourceIn, true, null))
                {
                    this.CalibratorOnStartUsingSourceChannel(ElectricityS.ChannelDic[FunctionType.ESCSourceIn]);
                }
            }

        }
        #endregion
    }
}
