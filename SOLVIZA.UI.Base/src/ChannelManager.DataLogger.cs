/*
 * Manages the channel list for the data logger and air-tightness modes, where the list grows one
 * entry per module instead of using fixed measure and source slots. InitializeDataLogger starts an
 * empty list. The load methods refuse certain output-side functions, ask LoadChannel for the
 * module's channel, and either append it or replace the entry from the same module. The stop and
 * start helpers switch each channel's over-range alarm as it leaves or joins the list. The list
 * methods build drop-down choices from allowed modules, filtered by what is already present; the
 * load and list methods are reached through LoadChannel and GetChannelList, which hold the static
 * _SyncObject lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Testing;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Core;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.ElectricS;

namespace SOLVIZA.UI.Base
{
    public partial class ChannelManager
    {
        #region 6.Datalogger
        /// <summary>
        /// Starts empty; channels are added one per module through LoadChannel.
        /// </summary>
        protected void InitializeDataLogger()
        {
            lock (_SyncObject)
            {
                // _Mode is assigned here because the Mode setter leaves that assignment to this
                // method for DataLogger.
                _Mode = ManagerMode.DataLogger;
                // A new list object replaces the old one, so any release of the previous mode's
                // channels has to happen in the Mode setter before this runs.
                this._CurrentChannels = new List<BaseChannel>();
            }
        }

        /// <summary>
        /// In this mode it returns true even if the list was already empty. Other modes get false
        /// and an unchanged list.
        /// </summary>
        public bool DataLoggerClearChannels()
        {
            bool result = false;
            lock (_SyncObject)
            {
                // When the Mode setter leaves DataLogger, _Mode still holds DataLogger at this
                // point, because the setter changes it only afterwards, so the channels are
                // released.
                if (this._Mode == ManagerMode.DataLogger)
                {
                    if (this._CurrentChannels.Count > 0)
                    {
                        // Each channel is released before the list is emptied, so non-pressure
                        // channels lose their over-range alarm.
                        foreach (BaseChannel channel in this._CurrentChannels)
                        {
                            this.DataLoggerOnStopUsingChannel(channel);
                        }

                        this._CurrentChannels.Clear();
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// An out-of-range index, or any other mode, returns false. After a removal, later channels
        /// move down one index.
        /// </summary>
        public bool DataLoggerRemoveChannel(int channelIndex)
        {
            bool result = false;
            lock (_SyncObject)
            {
                if (this.Mode == ManagerMode.DataLogger)
                {
                    if (channelIndex >= 0)
                    {
                        if (this._CurrentChannels.Count > channelIndex)
                        {
                            // The channel is released while its index is still valid. Example:
                            // removing index 1 from [EPMADC, EXTPA, EXTCCA] releases EXTPA, and
                            // EXTCCA ends at index 1.
                            this.DataLoggerOnStopUsingChannel(this._CurrentChannels[channelIndex]);
                            this._CurrentChannels.RemoveAt(channelIndex);
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Output and sink functions are refused before anything is loaded. ESCSourceIn and
        /// ESCSourceEx are not in this list.
        /// </summary>
        protected bool DataLoggerLoadChannel(FunctionType type, ChannelConfig config)
        {
            // These types are refused before the module is touched, so the list stays as it is.
            // Because the source-side names are refused, the pressure modules can join only
            // through their measure functions.
            if (type == FunctionType.ESCSinkEx
                || type == FunctionType.ESCSinkIn
                || type == FunctionType.ESMPOR
                || type == FunctionType.ESMPI
                || type == FunctionType.ESMPOA
                || type == FunctionType.FgPOutput
                || type == FunctionType.FgMOutput
                || type == FunctionType.EXTADC10A
                || type == FunctionType.EXTADC10B
                || type == FunctionType.EXTADC48)
                return false;

            // Unmapped types such as PA and FF give 0 and are refused.
            ModuleType moduleType = GetModuleType(type);

            if (moduleType == 0)
                return false;

            // The scan stops at the first entry from the same module. Example: with [EPMADC,
            // EXTPA], loading HART maps to IEE and finds index 0.
            int removeIndex = -1;

            if (this._CurrentChannels.Count > 0)
            {
                int index = 0;
                foreach (BaseChannel BaseChannel in this._CurrentChannels)
                {
                    if (moduleType == GetModuleType(BaseChannel.FunctionType))
                    {
                        removeIndex = index;
                        break;
                    }

                    index++;
                }
            }

            BaseChannel targetChannel;
            // Loading is forced. LoadChannel returns pressure modules A and B without an IsOnline
            // check, so they can join even when the drop-down list would not offer them.
            bool result = this.LoadChannel(type, false, false, true, config, out targetChannel);

            if (result && targetChannel != null)
            {
                // Each module keeps one entry: a new module is appended, and a known one is
                // replaced in place after its old channel is released. Example: [EPMADC, EXTPA]
                // plus EXTPB gives three entries, while EPMAIEE would replace index 0.
                if (removeIndex == -1)
                {
                    this._CurrentChannels.Add(targetChannel);
                }
                else
                {
                    this.DataLoggerOnStopUsingChannel(this._CurrentChannels[removeIndex]);
                    this._CurrentChannels[removeIndex] = targetChannel;
                }

                // Every channel that joins gets its alarm switched on, pressure channels included.
                this.DataLoggerOnStartUsingChannel(targetChannel);
            }

            return result;
        }

        /// <summary>
        /// Only non-pressure channels have the alarm switched off, so a pressure channel leaves the
        /// list with its alarm still on.
        /// </summary>
        protected bool DataLoggerOnStopUsingChannel(BaseChannel targetChannel)
        {
            if (!(targetChannel is PressureChannel))
                targetChannel.OverRangeAlarmEnabled = false;

            return true;

        }

        protected bool DataLoggerOnStartUsingChannel(BaseChannel targetChannel)
        {
            targetChannel.OverRangeAlarmEnabled = true;
            return true;
        }

        /// <summary>
        /// -1 (AddedEnabled) lists modules not yet added, and a valid index lists alternatives from
        /// that entry's module. Any other value, including -2 (All), returns null, and so does -1
        /// once every allowed module is present.
        /// </summary>
        protected List<BaseChannel> DataLoggerGetChannelList(int channelNo)
        {
            List<BaseChannel> result = null;
            // 当前街通道添加进去
            // 并且更新channel显示下拉菜单
            if (channelNo == (int)DataLoggerChannelNo.AddedEnabled)
            {
                // ES and the EXTADCCO modules are not in this list, so the drop-down never offers
                // source channels, even though the load accepts ESCSourceIn and ESCSourceEx.
                List<ModuleType> allowModules = new List<ModuleType>
                {
                    ModuleType.IEE, 
                    ModuleType.EXTPA,
                    ModuleType.EXTPB,
                    ModuleType.EXTDiff,
                    ModuleType.BMP,
                    ModuleType.ExtCCA,
                    ModuleType.ExtCCB
                };

                // BMP is offered only when the host supports pressure type change.
                if (!Core.Settings.SOLVIZAHost.IsSupportPTypeChange)//不支持带压吹扫测试软件中去掉带压吹扫作为CH1格式
                {
                    allowModules.Remove(ModuleType.BMP);
                }

                //去除当前已经存在的模块类型
                if (this._CurrentChannels.Count > 0)
                {
                    // Entries whose module is not allowed, such as an ES entry, are skipped; each
                    // present module removes one choice.
                    foreach (BaseChannel BaseChannel in this._CurrentChannels)
                    {
                        ModuleType addonType = GetModuleType(BaseChannel.FunctionType);
                        if (allowModules.Contains(addonType))
                            allowModules.Remove(addonType);
                    }
                }

                // The result is built whenever a module is left, even if all of them are offline,
                // so callers can get an empty list here; null comes only when nothing is left to
                // add.
                if (allowModules.Count > 0)
                {
                    result = new List<BaseChannel>();
                    foreach (ModuleType item in allowModules)
                    {
                        DataLoggerGetChannelList(item, result);
                    }
                }
            }
            else if (channelNo >= 0 && channelNo < _CurrentChannels.Count)
            {
                result = new List<BaseChannel>();
                // An entry whose module adds nothing in the helper, such as ESCSourceIn mapping to
                // ES, gives an empty list rather than null.
                DataLoggerGetChannelList(GetModuleType(CurrentChannels[channelNo].FunctionType), result);
            }

            return result;
        }


        /// <summary>
        /// 气密性测试会使用这功能，将通道传递到数据表中
        /// </summary>
        /// <param name="channelNo"></param>
        /// <returns></returns>
        protected List<BaseChannel> AirTightnessGetChannelList(int channelNo)
        {
            // Air tightness offers only pressure modules A and B, and only for slot 0. Slot 1 and
            // other numbers return null.
            List<BaseChannel> result = null;
            List<ModuleType> allowModules = null;
            switch (channelNo)
            {
                case 0:
                    allowModules = new List<ModuleType>
                {
                    ModuleType.EXTPA,
                    ModuleType.EXTPB
                };
                    break;
                // Slot 1 leaves allowModules null, which gives a null result.
                case 1:
              break;
            }
            if (allowModules != null && allowModules.Count > 0)
            {
                result = new List<BaseChannel>();
                foreach (ModuleType item in allowModules)
                {
                    // The data logger helper is reused, so each pressure module appears only while
                    // online.
                    DataLoggerGetChannelList(item, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the multi-channel helper, the IEE case keeps GSWITCH, and also HART when
        /// HARTEnable is set. ES and the EXTADCCO modules add nothing here.
        /// </summary>
        protected void DataLoggerGetChannelList(ModuleType moduleType, List<BaseChannel> channelList)
        {
            switch (moduleType)
            {
                case ModuleType.IEE:
                    if (ElectricityM.Entity.IsOnline)
                    {
                        // Without HARTEnable, only HART is dropped, matched by its dictionary key.
                        if (Core.Settings.SOLVIZAHost.HARTEnable)
                            channelList.AddRange(ElectricityM.ChannelDic.Values.ToArray());
                        else
                            channelList.AddRange(ElectricityM.ChannelDic.Where(i => i.Key != FunctionType.HART).Select(i => i.Value).ToArray());
                    }
                    break;
                case ModuleType.EXTPA:
                    if (ExternalModules.Entity.ExtPA.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtPA);
                    }
                    break;
                case ModuleType.EXTPB:
                    if (ExternalModules.Entity.ExtPB.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtPB);
                    }
                    break;
                case ModuleType.EXTDiff:
                    // The differential module is offered whenever the configuration enables it,
                    // whether or not it reports online.
                    if (Core.Settings.DifferentialPressureModuleConfig.Enable)
                    {
                        channelList.Add(ExternalModules.Entity.ExtDiff);
                    }
                    break;
                case ModuleType.ExtCCA:
                    if (ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtCCA);
                    }
                    break;

                case ModuleType.ExtCCB:
                    if (ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtCCB);
                    }
                    break;
                // The BMP entity itself is added as a channel. The slot-number list reaches this
                // case only when the host supports pressure type change.
                case ModuleType.BMP:
                    if (BMP.Entity.IsOnline)
                    {
                        channelList.Add(BMP.Entity);
                    }
                    break;
                // ES, FgA, BJT510_P and the EXTADCCO modules land here and add nothing.
                default:
                    break;
            }
        }
        #endregion
        #region AirTightness
        /// <summary>
        /// Same one-per-module rule as the data logger, but ESMPOR, ESMPI and ESMPOA are accepted
        /// here.
        /// </summary>
        protected bool AirTightnessLoadChannel(FunctionType type, ChannelConfig config)
        {
            // The refused types leave the module untouched. Because EXTADC10A and EXTADC10B are
            // refused, pressure modules A and B can enter only as EXTPA and EXTPB.
            if (type == FunctionType.ESCSinkEx
                || type == FunctionType.ESCSinkIn
                || type == FunctionType.FgPOutput
                || type == FunctionType.FgMOutput
                || type == FunctionType.EXTADC10A
                || type == FunctionType.EXTADC10B
                || type == FunctionType.EXTADC48
            )
                return false;

            ModuleType moduleType = GetModuleType(type);

            if (moduleType == 0)
                return false;

            // The one-per-module search works as in the data logger. Example: with [EXTPA],
            // loading EXTPB appends, while loading EXTPA again replaces index 0 with the same
            // module object.
            int removeIndex = -1;

            if (this._CurrentChannels.Count > 0)
            {
                int index = 0;
                foreach (BaseChannel BaseChannel in this._CurrentChannels)
                {
                    if (moduleType == GetModuleType(BaseChannel.FunctionType))
                    {
                        removeIndex = index;
                        break;
                    }

                    index++;
                }
            }

            BaseChannel targetChannel;
            bool result = this.LoadChannel(type, false, false, true, config, out targetChannel);

            if (result && targetChannel != null)
            {
                if (removeIndex == -1)
                {
                    this._CurrentChannels.Add(targetChannel);
                }
                else
                {
                    // The old entry is released before the swap. When the same object comes back,
                    // as with EXTPA replacing EXTPA, the start call below turns its alarm on
                    // again.
                    this.AirTightnessOnStopUsingChannel(this._CurrentChannels[removeIndex]);
                    this._CurrentChannels[removeIndex] = targetChannel;
                }

                this.AirTightnessOnStartUsingChannel(targetChannel);
            }

            return result;
        }

        /// <summary>
        /// On release, pressure channels keep their over-range alarm.
        /// </summary>
        protected bool AirTightnessOnStopUsingChannel(BaseChannel targetChannel)
        {
            if (!(targetChannel is PressureChannel))
                targetChannel.OverRangeAlarmEnabled = false;

            return true;

        }

        protected bool AirTightnessOnStartUsingChannel(BaseChannel targetChannel)
        {
            // Every joining channel has its alarm switched on, whatever kind it is.
            targetChannel.OverRangeAlarmEnabled = true;
            return true;
        }
        #endregion

    }
}
