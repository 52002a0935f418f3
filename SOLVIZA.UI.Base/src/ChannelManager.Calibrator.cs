/*
 * Switches the measure and source channels used by the calibrator-style modes. Slot 0 of
 * _CurrentChannels always holds the measure channel and slot 1 the source channel. The Initialize
 * methods seed both slots, then try to reload the types saved in CalibratorChannelSettings, and
 * fall back to the modules' current channels when a load fails. CalibratorLoadChannel does the
 * switch: it stops the outgoing channel, loads the new one through the shared LoadChannel, places
 * it in its slot through the OnStartUsing methods and raises the per-module change events. The
 * OnStartUsing methods write the chosen types back to CalibratorChannelSettings (outside CalDD
 * mode), and the next Initialize call reads them from there. A HART measure channel on HART wiring
 * puts the ESCSourceIn channel into External current mode; other measure channels put it back to
 * Internal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Testing;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Core;
using SOLVIZA.Module.Fieldbus;
using XmasCE.IO.Log;

namespace SOLVIZA.UI.Base
{
    public partial class ChannelManager
    {
        #region 20.FieldbusCommunicator
        /// <summary>
        /// Sets up the PA or FF communicator. It runs after the Mode setter has already assigned
        /// _Mode, so reading Mode here gives the mode being entered.
        /// </summary>
        protected void InitializeFieldbusCommunicator()
        {
            // Holds the shared lock so that no other load or output call sees the channel list
            // half-built.
            lock (_SyncObject)
            {
                // Bus A is used whenever it is online. Otherwise bus B is taken without checking
                // whether B is online.
                FieldbusModule module = ExternalModules.Entity.ExtBusA.IsOnline ? ExternalModules.Entity.ExtBusA : ExternalModules.Entity.ExtBusB;
                // Slot 0 becomes the bus's FF channel in FFCommunicator mode and its PA channel
                // otherwise. Slot 1 is seeded with the ES current channel, so the load call below
                // can index both slots.
                this._CurrentChannels = new List<BaseChannel>() { 
                    (Mode == ManagerMode.FFCommunicator ? module.ChannelDic[FunctionType.FF] : module.ChannelDic[FunctionType.PA]), 
                    ElectricityS.Entity.CurrentChannel //idx 1
                };

                // Reloads the saved source type through the HART loader with forceLoad true. If
                // that fails, slot 1 keeps the ES current channel, which is still registered as
                // the source so that its type is saved.
                if (!this.HARTCommunicatorLoadChannel(CalibratorChannelSettings.SChannelType, true, null))
                {
                    this.CalibratorOnStartUsingSourceChannel(ElectricityS.Entity.CurrentChannel);
                }
            }
        }
        #endregion

        #region 30.Calibrator
        /// <summary>
        /// Enters Calibrator mode. It seeds both slots, restores the saved measure channel, then
        /// either sets up the HART loop-power case or restores the saved source channel.
        /// </summary>
        protected void InitializeCalibrator()
        {
            lock (_SyncObject)
            {
                // _Mode is set here because the Mode setter does not assign it for Calibrator.
                _Mode = ManagerMode.Calibrator;
                // Both slots must exist before CalibratorLoadChannel runs, because it reads and
                // writes _CurrentChannels[0] and [1] by index.
                this._CurrentChannels = new List<BaseChannel>() { 
                    ElectricityM.Entity.CurrentChannel, //idx 0
                    ElectricityS.Entity.CurrentChannel //idx 1
                };

                // Restores the measure type remembered from the last session. On failure the EM
                // current channel goes into slot 0 and also has its over-range alarm enabled.
                if (!this.CalibratorLoadChannel(CalibratorChannelSettings.MChannelType, true, null))
                {
                    this.CalibratorOnStartUsingMeasureChannel(ElectricityM.Entity.CurrentChannel);
                }

                // When the restored measure is HART and the loop is on HART wiring, the ES current
                // channel is switched to External mode. The saved source type is then skipped
                // because of the return below.
                if (this._CurrentChannels[0].FunctionType == FunctionType.HART)
                    if (EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.HartWiring)
                    {
                        ((ESCurrentChannel)ElectricityS.ChannelDic[FunctionType.ESCSourceIn]).Mode = CurrentMode.External;
                        // Unless slot 1 holds EPMADC, ESCSourceIn is loaded and the ES current
                        // channel is placed into slot 1.
                        if (_CurrentChannels[1].FunctionType != FunctionType.EPMADC)
                        {
                            this.CalibratorLoadChannel(FunctionType.ESCSourceIn, true, null);
                            this.CalibratorOnStartUsingSourceChannel(ElectricityS.Entity.CurrentChannel);
                        }
                        // Leaves the method, still inside the lock, so the saved SChannelType is
                        // not loaded over the HART source.
                        return;
                    }

                // Normal path: restores the saved source type, or falls back to the ES current
                // channel.
                if (!this.CalibratorLoadChannel(CalibratorChannelSettings.SChannelType, true, null))
                {
                    this.CalibratorOnStartUsingSourceChannel(ElectricityS.Entity.CurrentChannel);
                }
            }
        }



        /// <summary>
        /// Leaves a calibrator-style mode. The source is stopped first, and that step reads slot 0
        /// to decide whether outputs must be stopped, so slot 0 must still be valid.
        /// </summary>
        protected void ExitCalibrator()
        {
            this.CalibratorOnStopUsingSourceChannel();
            this.CalibratorOnStopUsingMeasureChannel();
        }

        /// <summary>
        /// Convenience overload. The forceLoad flag is overridden to true inside the three-argument
        /// version, so both overloads behave the same.
        /// </summary>
        protected bool CalibratorLoadChannel(FunctionType type, ChannelConfig config)
        {
            return this.CalibratorLoadChannel(type, false, config);
        }

        /// <summary>
        /// Reports the source channel's present value, unit and pressure kind through out
        /// parameters, using the same signature as a source-value callback.
        /// </summary>
        void ChannelManager_OnGetSourceValue(out TValue outputValue, out Unit outputUnit, out bool isAbsolutePressure)
        {
            // Reads slot 1, so the source slot must be filled before this runs.
            TVar var = this._CurrentChannels[1].PV;
            outputValue = new TValue(var.Value, var.Decimals);
            outputUnit = var.Unit;
            isAbsolutePressure = false;

            // isAbsolutePressure stays false unless the PV is a TPressureVar whose PType is
            // Absolute. Example: an electrical current PV always reports false.
            TPressureVar pvar = var as TPressureVar;
            if (pvar != null)
                isAbsolutePressure = (pvar.PType == PressureType.Absolute);
        }

        /// <summary>
        /// Lists the channels the user can pick for a slot. 0 gives measure candidates, 1 gives
        /// source candidates, and any other number returns null.
        /// </summary>
        protected List<BaseChannel> CalibratorGetChannelList(int channelNo)
        {
            List<BaseChannel> result = null;
            switch (channelNo)
            {
                // Measure candidates: three fixed EM channels, then every channel of each online
                // fieldbus module, then the online pressure and external modules, in that order.
                case 0:
                    result = new List<BaseChannel>();
                    if (ElectricityM.Entity.IsOnline)
                    {
                        result.Add(ElectricityM.ChannelDic[FunctionType.EPMAIEE]);
                        result.Add(ElectricityM.ChannelDic[FunctionType.EPMADC]);
                        result.Add(ElectricityM.ChannelDic[FunctionType.HART]);
                    }

                    // The whole ChannelDic of each online bus is added, so both buses' PA and FF
                    // channels can appear.
                    if (ExternalModules.Entity.ExtBusA.IsOnline)
                        result.AddRange(ExternalModules.Entity.ExtBusA.ChannelDic.Values.ToArray());

                    if (ExternalModules.Entity.ExtBusB.IsOnline)
                        result.AddRange(ExternalModules.Entity.ExtBusB.ChannelDic.Values.ToArray());

                    // ExtPA and ExtPB are offered in both lists. The same object serves as a
                    // measure or a source depending on the slot it is loaded into.
                    if (ExternalModules.Entity.ExtPA.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtPA);
                    }

                    if (ExternalModules.Entity.ExtPB.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtPB);
                    }

                    if (ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtCCA);
                    }

                    if (ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtCCB);
                    }
                    break;
                // Source candidates: the ES source and output channels, then the online pressure
                // and external output modules.
                case 1:
                    result = new List<BaseChannel>();
                    if (ElectricityS.Entity.IsOnline)
                    {
                        // Keeps only ESCSourceEx, ESMPOA and ESCSourceIn from the ES dictionary.
                        // Their order follows the dictionary's enumeration.
                        result.AddRange(ElectricityS.ChannelDic.Values.Where(i => i.FunctionType == FunctionType.ESCSourceEx || i.FunctionType == FunctionType.ESMPOA || i.FunctionType == FunctionType.ESCSourceIn).ToArray());
                    }

                    if (ExternalModules.Entity.ExtPA.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtPA);
                    }

                    if (ExternalModules.Entity.ExtPB.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtPB);
                    }

                    if (ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtCOA);
                    }

                    if (ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        result.Add(ExternalModules.Entity.ExtCOB);
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Starts the source output. Only channel 1 can output in these modes; any other channelNo
        /// returns false.
        /// </summary>
        protected bool CalibratorStartOutput(int channelNo, double targetValue, Unit unit, int delaySec, ChannelConfig config, OnTargetArrivalChangedEventHandler targetDelayArrivedTick)
        {
            // Channel 1 is the source slot.
            if (channelNo == 1)
            {
                bool result = false;
                // A source that does not implement IOutputable gives false without an error.
                IOutputable output = _CurrentChannels[1] as IOutputable;

                if (output != null)
                {
                    result = output.StartOutput(targetValue, unit, delaySec, targetDelayArrivedTick, config, false);
                }

                // For ESCSourceIn in External mode, the target is also stored in Output_mA_Value.
                // The return value still comes only from StartOutput.
                if (_CurrentChannels[1].FunctionType == FunctionType.ESCSourceIn &&
                    ((ESCurrentChannel)_CurrentChannels[1]).Mode == CurrentMode.External)
                {
                    ((ESCurrentChannel)_CurrentChannels[1]).Output_mA_Value = targetValue;
                }
                return result;
            }

            return false;
        }

        /// <summary>
        /// Makes slot 0 match a channel chosen elsewhere. The check is by reference, against a copy
        /// of the list.
        /// </summary>
        public bool CalibratorSynchronizationMeasureChannel(BaseChannel targetChannel)
        {
            // If the channel differs, the current one is stopped and the new one placed. The stop
            // method always returns true, so the start always runs.
            if (!(this.CurrentChannels[0] == targetChannel))
            {
                return this.CalibratorOnStopUsingMeasureChannel() &&
                    this.CalibratorOnStartUsingMeasureChannel(targetChannel);
            }
            return true;
        }

        /// <summary>
        /// Releases the measure channel in slot 0 before it is replaced or the mode is left. Always
        /// returns true.
        /// </summary>
        protected bool CalibratorOnStopUsingMeasureChannel()
        {
            BaseChannel currentMeasureChannel = this.CurrentChannels[0];
            // Non-pressure channels lose the over-range alarm. EXTADC34 also loses it unless the
            // source slot uses the same differential module, because that module serves both
            // slots.
            if (!(currentMeasureChannel is PressureChannel) ||
                ((currentMeasureChannel.FunctionType == FunctionType.EXTADC34 && this.CurrentChannels[1].FunctionType != FunctionType.EXTADC34)))
            {
                currentMeasureChannel.OverRangeAlarmEnabled = false;
            }

            // A switch channel is detached from its source-value provider and cleared. The cast
            // assumes a GSWITCH channel is an EMSwitchChannel.
            if (currentMeasureChannel.FunctionType == FunctionType.GSWITCH)
            {
                var mch = currentMeasureChannel as EMSwitchChannel;
                mch.OnGetSourceValue = null;
                mch.Clear();
            }

            return true;
        }

        /// <summary>
        /// Places a channel into slot 0 with no stop step; callers stop the previous channel first
        /// when they need to.
        /// </summary>
        protected bool CalibratorOnStartUsingMeasureChannel(BaseChannel targetChannel)
        {
            this._CurrentChannels[0] = targetChannel;

            // In CalDD mode the saved measure type is left untouched.
            if (Entity.Mode != ManagerMode.CalDD)
            {
                CalibratorChannelSettings.MChannelType = this._CurrentChannels[0].FunctionType;
            }
            // Every measure channel gets its over-range alarm enabled, whatever its kind.
            this._CurrentChannels[0].OverRangeAlarmEnabled = true;
            return true;
        }

        /// <summary>
        /// Makes slot 1 match a channel chosen elsewhere. Unlike the measure version, the old
        /// source is not stopped first.
        /// </summary>
        public bool CalibratorSynchronizationSourceChannel(BaseChannel targetChannel)
        {
            if (!(targetChannel == this._CurrentChannels[1]))
            {
                return this.CalibratorOnStartUsingSourceChannel(targetChannel);
            }
            return true;
        }

        /// <summary>
        /// Releases the source channel in slot 1 before a new source is loaded or the mode is left.
        /// Always returns true.
        /// </summary>
        protected bool CalibratorOnStopUsingSourceChannel()
        {
            IOutputable output = _CurrentChannels[1] as IOutputable;


                // Outputs are stopped unless slot 0 is HART on HART wiring; in that case the
                // source's outputs are left running. The existing comment says the stop is
                // repeated until it succeeds.
                if (output != null && !(_CurrentChannels[0].FunctionType == FunctionType.HART
                        && EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.HartWiring))
                {
                    //停止所有任务,直到成功
                    Helper.ExecuteFunc(3, 100, () => { return output.StopAllOutputs(); });
                }

            // EXTADC34 in the source slot loses its alarm only when the measure slot is not the
            // same differential module.
            BaseChannel currentSourceChannel = this.CurrentChannels[1];
            if (currentSourceChannel.FunctionType == FunctionType.EXTADC34 && this.CurrentChannels[0].FunctionType != FunctionType.EXTADC34)

            {
                currentSourceChannel.OverRangeAlarmEnabled = false;
            }

            return true;
        }

        /// <summary>
        /// Places a channel into slot 1 and records which source type to restore next time.
        /// </summary>
        protected bool CalibratorOnStartUsingSourceChannel(BaseChannel targetChannel)
        {
            // The previous source is not stopped here; CalibratorLoadChannel and the Exit path do
            // that.
            this._CurrentChannels[1] = targetChannel;
            //S类型的通道，会跟随M通道改变
            switch (CurrentChannels[1].FunctionType)
            {
                // The external modules report their measure-side type. Saving that type would
                // bring them back as a measure through CalibratorLoadChannel, so the source alias
                // is saved instead. Example: ExtPA in slot 1 reports EXTPA, so EXTADC10A is
                // stored, and the next InitializeCalibrator loads EXTADC10A into slot 1.
                case FunctionType.EXTPA:
                    CalibratorChannelSettings.SChannelType = FunctionType.EXTADC10A;
                    break;
                case FunctionType.EXTPB:
                    CalibratorChannelSettings.SChannelType = FunctionType.EXTADC10B;
                    break;
                case FunctionType.EXTADC34:
                    CalibratorChannelSettings.SChannelType = FunctionType.EXTADC48;
                    break;
                // All other types are saved as they are, except in CalDD mode.
                default:
                    if (Entity.Mode != ManagerMode.CalDD)
                    {
                        CalibratorChannelSettings.SChannelType = this._CurrentChannels[1].FunctionType;
                    }
                    break;
            }

            // Only pressure channels get the alarm enabled when they become the source.
            if (targetChannel is PressureChannel)
            {
                targetChannel.OverRangeAlarmEnabled = true;
            }

            return true;
        }

        #region Methods
        /// <summary>
        /// Lists the picks for the analog transmitter mode by AnologTransmitterNo. Any other number
        /// returns null, and an offline module gives an empty list.
        /// </summary>
        protected List<BaseChannel> AnologTransmitterGetChannelList(int channelNo)
        {
            List<BaseChannel> result = null;
            switch (channelNo)
            {
                // Input offers four fixed EM channels in this order.
                case (int)ChannelManager.AnologTransmitterNo.Input:
                    {
                        result = new List<BaseChannel>();
                        if (ElectricityM.Entity.IsOnline)
                        {
                            result.Add(ElectricityM.ChannelDic[FunctionType.EPMADC]);
                            result.Add(ElectricityM.ChannelDic[FunctionType.EPMAIMP]);
                            result.Add(ElectricityM.ChannelDic[FunctionType.EPMAOIA]);
                            result.Add(ElectricityM.ChannelDic[FunctionType.EPMAIEE]);
                        }
                    }
                    break;
                case (int)ChannelManager.AnologTransmitterNo.Output:
                    {
                        result = new List<BaseChannel>();
                        if (ElectricityS.Entity.IsOnline)
                        {
                            // The ES2 variant offers ESMPOA and ESMPOR in place of ESCSourceEx.
                            if (ElectricityS.Entity.isES2)
                            {
                                result.Add(ElectricityS.ChannelDic[FunctionType.ESMPOA]);
                                result.Add(ElectricityS.ChannelDic[FunctionType.ESMPOR]);
                                result.Add(ElectricityS.ChannelDic[FunctionType.ESCSourceIn]);
                                result.Add(ElectricityS.ChannelDic[FunctionType.ESCSinkEx]);
                            }
                            else
                            {
                                result.Add(ElectricityS.ChannelDic[FunctionType.ESCSourceEx]);
                                result.Add(ElectricityS.ChannelDic[FunctionType.ESCSourceIn]);
                                result.Add(ElectricityS.ChannelDic[FunctionType.ESCSinkEx]);
                            }
                        }
                    }
                    break;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Central channel switch for the Calibrator, CalDD and AnologTransmitter modes. It returns
        /// whether the module load succeeded, and returns false if an exception is thrown.
        /// </summary>
        protected bool CalibratorLoadChannel(FunctionType type, bool forceLoad, ChannelConfig config)
        {
            try
            {
                // Whatever the caller passes, forceLoad is true from here on.
                if (!forceLoad)

                    forceLoad = true;

                // Source-side types stop the current source's outputs before the new load.
                // EXTADC10A/B, EXTADC48 and the COA/COB aliases are included.
                if (type == FunctionType.ESCSourceIn || type == FunctionType.ESCSourceEx
                    || type == FunctionType.ESCSinkEx || type == FunctionType.ESCSinkIn
                    || type == FunctionType.ESMPOR || type == FunctionType.ESMPI || type == FunctionType.ESMPOA
                    || type == FunctionType.FgMOutput || type == FunctionType.FgPOutput
                    || type == FunctionType.EXTADC10A || type == FunctionType.EXTADC10B || type == FunctionType.EXTADC48
                    || type == FunctionType.EXTADCCOA || type == FunctionType.EXTADCCOB)
                {
                    if (!CalibratorOnStopUsingSourceChannel())
                        return false;
                }

                BaseChannel targetChannel;
                // The load passes isOriginal false and noSave false.
                bool isCanLoad = LoadChannel(type, false, false, forceLoad, config, out targetChannel);
                if (isCanLoad)
                {
                    // Measure-side types release the current measure channel first. PA, FF, EXTCCA
                    // and EXTCCB are not in this list, so for them the old measure channel is
                    // replaced without this step.
                    if (type == FunctionType.EPMADC || type == FunctionType.EPMAIEE || type == FunctionType.EPMAIMP
                        || type == FunctionType.EPMAOIA || type == FunctionType.EPMAOIEE || type == FunctionType.GSWITCH
                        || type == FunctionType.HART || type == FunctionType.FgPInput || type == FunctionType.FgMInput
                        || type == FunctionType.EXTPA || type == FunctionType.EXTPB || type == FunctionType.EXTADC34
                        || type == FunctionType.BJT510_P)
                    {
                        this.CalibratorOnStopUsingMeasureChannel();


                    // This check runs while slot 0 still holds the outgoing channel. When leaving
                    // HART-on-HART-wiring for another measure type, the source's current mode goes
                    // back to Internal. The cast assumes slot 1 is an ESCurrentChannel.
                    if ((this.CurrentChannels[0].FunctionType == FunctionType.HART)
                        && (SOLVIZA.Module.ElectricM.Channels.EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.HartWiring)
                            && (type != FunctionType.HART))
                    {
                        ((ESCurrentChannel)this.CurrentChannels[1]).Mode = CurrentMode.Internal;
                    }

                    
                }
                   // Puts the loaded channel into its slot and raises the matching module event.
                   // Types without a case here, such as ESPW or BMP, are loaded but not placed.
                   switch (type)
                    {
                        case FunctionType.EPMADC:
                        case FunctionType.EPMAIEE:
                        case FunctionType.EPMAIMP:
                        case FunctionType.EPMAOIA:
                        case FunctionType.EPMAOIEE:
                        case FunctionType.GSWITCH:
                        case FunctionType.HART:
                        case FunctionType.FgPInput:
                        case FunctionType.FgMInput:
                            this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                            // A switch measure reads its comparison value from the source. It is
                            // linked to slot 1 when slot 1 can provide one, and then reloads its
                            // data.
                            if (type == FunctionType.GSWITCH)
                            {
                                if (this._CurrentChannels[1] != null && this._CurrentChannels[1] is IGetSourceValue)
                                {
                                    ((EMSwitchChannel)(targetChannel)).OnGetSourceValue = this._CurrentChannels[1] as IGetSourceValue;
                                    ((EMSwitchChannel)(targetChannel)).LoadData();
                                }
                                else
                                {
                                    ((EMSwitchChannel)(targetChannel)).OnGetSourceValue = null;
                                }
                            }

                            // HART on HART wiring needs ESCSourceIn in External mode in slot 1.
                            // The nested public LoadChannel takes _SyncObject again; Monitor locks
                            // are re-entrant, so the same thread does not block.
                            if(type == FunctionType.HART
                                && EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.HartWiring)
                            {
                                // When slot 1 already holds ESCSourceIn, only its mode is changed.
                                if (this._CurrentChannels[1].FunctionType != FunctionType.ESCSourceIn)
                                {
                                    this.LoadChannel(FunctionType.ESCSourceIn, null);
                                    this.CalibratorOnStartUsingSourceChannel(ElectricityS.Entity.CurrentChannel);
                                }
                                ((ESCurrentChannel)this._CurrentChannels[1]).Mode = CurrentMode.External;
                            }
                            else if(this._CurrentChannels[1].FunctionType == FunctionType.ESCSourceIn)
                            {
                                ((ESCurrentChannel)this._CurrentChannels[1]).Mode = CurrentMode.Internal;
                            }
                            break;
                        case FunctionType.ESCSourceIn:
                        case FunctionType.ESCSourceEx:
                        case FunctionType.ESCSinkEx:
                        case FunctionType.ESCSinkIn:
                        case FunctionType.ESMPOR:
                        case FunctionType.ESMPI:
                        case FunctionType.ESMPOA:
                        case FunctionType.FgPOutput:
                        case FunctionType.FgMOutput:
                            this.CalibratorOnStartUsingSourceChannel(targetChannel);
                            // A new source is relinked into a switch measure channel so that the
                            // switch compares against the current source.
                            if (this._CurrentChannels[0] != null)
                            {
                                if (this._CurrentChannels[0].FunctionType == FunctionType.GSWITCH)
                                {
                                    if (this._CurrentChannels[1] is IGetSourceValue)
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = this._CurrentChannels[1] as IGetSourceValue;
                                    }
                                    else
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = null;
                                    }
                                }
                            }
                            // ESCSourceIn is External only when paired with HART on HART wiring;
                            // otherwise loading it resets it to Internal.
                            if (type == FunctionType.ESCSourceIn && this._CurrentChannels[0].FunctionType == FunctionType.HART
                                && EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.HartWiring)
                            {
                                ((ESCurrentChannel)this._CurrentChannels[1]).Mode = CurrentMode.External;
                            }
                            else if (type == FunctionType.ESCSourceIn)
                            {
                                ((ESCurrentChannel)this._CurrentChannels[1]).Mode = CurrentMode.Internal;
                            }
                            break;
                        // Fieldbus channels fill the measure slot. The event gets bus A's current
                        // channel when A is online, otherwise bus B's.
                        case FunctionType.PA:
                        case FunctionType.FF:
                            this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                            // No event is raised when neither bus is online.
                            if (this._OnFieldbusChanged != null)
                            {
                                if (ExternalModules.Entity.ExtBusA.IsOnline)
                                {
                                    this._OnFieldbusChanged(ExternalModules.Entity.ExtBusA.CurrentChannel);
                                }
                                else if (ExternalModules.Entity.ExtBusB.IsOnline)
                                {
                                    this._OnFieldbusChanged(ExternalModules.Entity.ExtBusB.CurrentChannel);
                                }
                            }
                            break;
                        // The EXT measure cases place the module and raise its measure-side event.
                        // The source-side cases below raise their own source events.
                        case FunctionType.EXTPA:
                            this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                            if (this._OnEPMAMChanged != null)
                                this._OnEPMAMChanged(ExternalModules.Entity.ExtPA);
                            break;
                        case FunctionType.EXTPB:
                            this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                            if (this._OnEPMBMChanged != null)
                                this._OnEPMBMChanged(ExternalModules.Entity.ExtPB);
                            break;
                        case FunctionType.EXTADC34:
                            this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                            if (this._OnEPMDIFFChanged != null)
                                this._OnEPMDIFFChanged(ExternalModules.Entity.ExtDiff);
                            break;
                        case FunctionType.EXTCCA:
                            this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                            if (this._OnEXTAMChanged != null)
                                this._OnEXTAMChanged(ExternalModules.Entity.ExtCCA);
                            break;
                        case FunctionType.EXTCCB:
                            this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                            if (this._OnEXTBMChanged != null)
                                this._OnEXTBMChanged(ExternalModules.Entity.ExtCCB);
                            break;
                        // EXTADC10A places the same ExtPA object as EXTPA, but into the source
                        // slot, and then relinks a switch measure.
                        case FunctionType.EXTADC10A:
                            this.CalibratorOnStartUsingSourceChannel(targetChannel);
                            if (this._OnEPMASChanged != null)
                                this._OnEPMASChanged(ExternalModules.Entity.ExtPA);
                            // This relink block is repeated for each external source alias so that
                            // a switch measure follows its new source.
                            if (this._CurrentChannels[0] != null)
                            {
                                if (this._CurrentChannels[0].FunctionType == FunctionType.GSWITCH)
                                {
                                    if (this._CurrentChannels[1] is IGetSourceValue)
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = this._CurrentChannels[1] as IGetSourceValue;
                                    }
                                    else
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = null;
                                    }
                                }
                            }
                            break;
                        case FunctionType.EXTADC10B:
                            this.CalibratorOnStartUsingSourceChannel(targetChannel);
                            if (this._OnEPMBSChanged != null)
                                this._OnEPMBSChanged(ExternalModules.Entity.ExtPB);
                            if (this._CurrentChannels[0] != null)
                            {
                                if (this._CurrentChannels[0].FunctionType == FunctionType.GSWITCH)
                                {
                                    if (this._CurrentChannels[1] is IGetSourceValue)
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = this._CurrentChannels[1] as IGetSourceValue;
                                    }
                                    else
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = null;
                                    }
                                }
                            }
                            break;
                        case FunctionType.EXTADC48:
                            this.CalibratorOnStartUsingSourceChannel(targetChannel);
                            if (this._OnEPMDIFFSChanged != null)
                                this._OnEPMDIFFSChanged(ExternalModules.Entity.ExtDiff);
                            if (this._CurrentChannels[0] != null)
                            {
                                if (this._CurrentChannels[0].FunctionType == FunctionType.GSWITCH)
                                {
                                    if (this._CurrentChannels[1] is IGetSourceValue)
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = this._CurrentChannels[1] as IGetSourceValue;
                                    }
                                    else
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = null;
                                    }
                                }
                            }
                        break;
                        case FunctionType.EXTADCCOA:
                            this.CalibratorOnStartUsingSourceChannel(targetChannel);
                            if (this._OnEXTASChanged != null)
                                this._OnEXTASChanged(ExternalModules.Entity.ExtCOA);
                            if (this._CurrentChannels[0] != null)
                            {
                                if (this._CurrentChannels[0].FunctionType == FunctionType.GSWITCH)
                                {
                                    if (this._CurrentChannels[1] is IGetSourceValue)
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = this._CurrentChannels[1] as IGetSourceValue;
                                    }
                                    else
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = null;
                                    }
                                }
                            }
                            break;
                        case FunctionType.EXTADCCOB:
                            this.CalibratorOnStartUsingSourceChannel(targetChannel);
                            if (this._OnEXTBSChanged != null)
                                this._OnEXTBSChanged(ExternalModules.Entity.ExtCOB);
                            if (this._CurrentChannels[0] != null)
                            {
                                if (this._CurrentChannels[0].FunctionType == FunctionType.GSWITCH)
                                {
                                    if (this._CurrentChannels[1] is IGetSourceValue)
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = this._CurrentChannels[1] as IGetSourceValue;
                                    }
                                    else
                                    {
                                        ((EMSwitchChannel)(this._CurrentChannels[0])).OnGetSourceValue = null;
                                    }
                                }
                            }
                            break;
                    }
                }

                // True when the module accepted the type, even for types the switch above does not
                // place.
                return isCanLoad;
            }
            catch (Exception exc)
            {
                // Only the stack trace is logged. Slot changes made before the exception stay in
                // place.
                LogHelper.WriteInfo(typeof(ChannelManager), exc.StackTrace);
                return false;
            }
        }
        #endregion
    }
}
