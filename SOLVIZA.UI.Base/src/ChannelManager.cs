/*
 * Holds the shared pieces of ChannelManager: the placeholder channels, the module change events
 * that the loaders raise when a channel takes a slot, the mapping from FunctionType to ModuleType,
 * and the channel-number enums. Each event keeps its handlers in a private delegate field that the
 * loaders check for null before invoking. The add and remove accessors are synchronized on the
 * instance, which is a separate lock from _SyncObject. GetModuleType decides which channels the
 * multi-channel controller treats as the same module.
 */
using System.Runtime.CompilerServices;
using XmasCE.IO.Log;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Testing;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Core;
using SOLVIZA.Module.Pressure;
using System.Windows.Forms;

namespace SOLVIZA.UI.Base
{
    public partial class ChannelManager
    {
        #region Members
        /// <summary>
        /// Placeholder measure channel, set to NaN when the singleton is created.
        /// </summary>
        public NullChannel NullMeasureChannel = new NullChannel("Unknow", new TRange(4, 0, 10, ElectricUnit.V, ""), false);
        /// <summary>
        /// Placeholder source channel; it differs from the measure one only in its last constructor
        /// argument.
        /// </summary>
        public NullChannel NullSourceChannel = new NullChannel("Unknow", new TRange(4, 0, 10, ElectricUnit.V, ""), true);
        #endregion

        #region Events
        /// <summary>
        /// Raised when ExtPA is loaded as a measure channel.
        /// </summary>
        private OnEPMAMChangedEventHandler _OnEPMAMChanged = null;
        /// <summary>
        /// EP MA模块通道发生改变事件
        /// </summary>
        public event OnEPMAMChangedEventHandler OnEPMAMChanged
        {
            // MethodImplOptions.Synchronized locks the instance for the accessor, so concurrent
            // subscriptions do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEPMAMChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEPMAMChanged -= value;
            }
        }

        /// <summary>
        /// Raised when ExtPA is loaded as a source through EXTADC10A.
        /// </summary>
        private OnEPMASChangedEventHandler _OnEPMASChanged = null;
        public event OnEPMASChangedEventHandler OnEPMASChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEPMASChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEPMASChanged -= value;
            }
        }

        /// <summary>
        /// Raised when ExtPB is loaded as a measure channel.
        /// </summary>
        private OnEPMBMChangedEventHandler _OnEPMBMChanged = null;
        public event OnEPMBMChangedEventHandler OnEPMBMChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEPMBMChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEPMBMChanged -= value;
            }
        }

        /// <summary>
        /// Raised when ExtPB is loaded as a source through EXTADC10B.
        /// </summary>
        private OnEPMBSChangedEventHandler _OnEPMBSChanged = null;
        public event OnEPMBSChangedEventHandler OnEPMBSChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEPMBSChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEPMBSChanged -= value;
            }
        }

        /// <summary>
        /// Raised when the differential module is loaded as a measure channel through EXTADC34.
        /// </summary>
        private OnEPMDIFFChangedEventHandler _OnEPMDIFFChanged = null;
        public event OnEPMDIFFChangedEventHandler OnEPMDIFFChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEPMDIFFChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEPMDIFFChanged -= value;
            }
        }

        /// <summary>
        /// Same delegate type as the measure event; raised when the differential module is loaded
        /// as a source through EXTADC48.
        /// </summary>
        private OnEPMDIFFChangedEventHandler _OnEPMDIFFSChanged = null;
        public event OnEPMDIFFChangedEventHandler OnEPMDIFFSChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEPMDIFFSChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEPMDIFFSChanged -= value;
            }
        }

        /// <summary>
        /// Raised when ExtCCA is loaded as a measure channel.
        /// </summary>
        private OnEXTAMChangedEventHandler _OnEXTAMChanged = null;
        public event OnEXTAMChangedEventHandler OnEXTAMChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEXTAMChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEXTAMChanged -= value;
            }
        }

        /// <summary>
        /// Raised when ExtCCB is loaded as a measure channel.
        /// </summary>
        private OnEXTBMChangedEventHandler _OnEXTBMChanged = null;
        public event OnEXTBMChangedEventHandler OnEXTBMChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEXTBMChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEXTBMChanged -= value;
            }
        }

        /// <summary>
        /// Raised when ExtCOA is loaded as a source, or as the single slot in channel calibration.
        /// </summary>
        private OnEXTASChangedEventHandler _OnEXTASChanged = null;
        public event OnEXTASChangedEventHandler OnEXTASChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEXTASChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEXTASChanged -= value;
            }
        }

        /// <summary>
        /// Raised when ExtCOB is loaded as a source, or as the single slot in channel calibration.
        /// </summary>
        private OnEXTBSChangedEventHandler _OnEXTBSChanged = null;
        public event OnEXTBSChangedEventHandler OnEXTBSChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnEXTBSChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnEXTBSChanged -= value;
            }
        }

        private OnNullMeasureChangedEvnetHandler _OnNullMChanged = null;
        /// <summary>
        /// 空 模块通道发生改变事件
        /// </summary>
        public event OnNullMeasureChangedEvnetHandler OnNullMChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnNullMChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnNullMChanged -= value;
            }
        }

        private OnNullSourceChangedEvnetHandler _OnNullSChanged = null;
        /// <summary>
        /// 空 模块通道发生改变事件
        /// </summary>
        public event OnNullSourceChangedEvnetHandler OnNullSChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnNullSChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnNullSChanged -= value;
            }
        }

        /// <summary>
        /// Raised when a PA or FF channel becomes the measure, or when
        /// TriggerFieldbusChannelChanged is called.
        /// </summary>
        private OnFieldbusChangedEventHandler _OnFieldbusChanged = null;
        public event OnFieldbusChangedEventHandler OnFieldbusChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._OnFieldbusChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._OnFieldbusChanged -= value;
            }
        }

        /// <summary>
        /// 影响Fieldbus通道功能发生改变，比如担保性能试验模式改变的时候
        /// </summary>
        /// <param name="fieldbusCHannel"></param>
        public void TriggerFieldbusChannelChanged(FieldbusChannel fieldbusCHannel)
        {
            // Lets outside code raise the fieldbus event with any channel; nothing happens when
            // there are no subscribers.
            if (this._OnFieldbusChanged != null)
                this._OnFieldbusChanged(fieldbusCHannel);
        }
        #endregion

        #region Mode
        /// <summary>
        /// Groups function types by the module that provides them. The multi-channel controller
        /// treats two types with the same result as one slot.
        /// </summary>
        public static ModuleType GetModuleType(FunctionType type)
        {
            // Types without a case, such as PA, FF and EXTADC48, return 0, which
            // MultiChannelControllerLoadChannel refuses.
            ModuleType result = 0;

            switch (type)
            {
                case FunctionType.EPMADC:
                case FunctionType.EPMAIEE:
                case FunctionType.EPMAIMP:
                case FunctionType.EPMAOIA:
                case FunctionType.EPMAOIEE:
                case FunctionType.GSWITCH:
                case FunctionType.HART:
                    result = ModuleType.IEE;
                    break;
                case FunctionType.ESCSinkEx:
                case FunctionType.ESCSinkIn:
                case FunctionType.ESCSourceEx:
                case FunctionType.ESCSourceIn:
                case FunctionType.ESMPI:
                case FunctionType.ESMPOA:
                case FunctionType.ESMPOR:
                case FunctionType.ESPW:
                    result = ModuleType.ES;
                    break;
                case FunctionType.FgPInput:
                case FunctionType.FgMInput:
                case FunctionType.FgPOutput:
                case FunctionType.FgMOutput:
                    result = ModuleType.FgA;
                    break;
                case FunctionType.BJT510_P:
                    result = ModuleType.BJT510_P;
                    break;
                case FunctionType.EXTPA:
                // A source alias maps to the same module as its measure type, so EXTPA and
                // EXTADC10A share one slot.
                case FunctionType.EXTADC10A:
                    result = ModuleType.EXTPA;
                    break;
                case FunctionType.EXTPB:
                case FunctionType.EXTADC10B:
                    result = ModuleType.EXTPB;
                    break;
                case FunctionType.BMP:
                    result = ModuleType.BMP;
                    break;
                case FunctionType.EXTADC34:
                    result = ModuleType.EXTDiff;
                    break;
                case FunctionType.EXTCCA:
                    result = ModuleType.ExtCCA;
                    break;
                case FunctionType.EXTCCB:
                    result = ModuleType.ExtCCB;
                    break;
                case FunctionType.EXTADCCOA:
                    result = ModuleType.ExtCOA;
                    break;
                case FunctionType.EXTADCCOB:
                    result = ModuleType.ExtCOB;
                    break;
            }

            return result;
        }
        #endregion

        #region No
        #region 6.Datalogger
        /// <summary>
        /// Special channel numbers accepted by MutliChannelTestGetChannelList: -1 offers modules
        /// not yet added, -2 offers every allowed module.
        /// </summary>
        public enum DataLoggerChannelNo
        {
            AddedEnabled = -1,
            All = -2,
        }
        #endregion

        #region 50.Anolog Transmitter
        /// <summary>
        /// Channel numbers for AnologTransmitterGetChannelList; they match the measure and source
        /// slot indexes 0 and 1.
        /// </summary>
        public enum AnologTransmitterNo
        {
            Input = 0,
            Output = 1,
        }
        #endregion
        #endregion
    }
}
