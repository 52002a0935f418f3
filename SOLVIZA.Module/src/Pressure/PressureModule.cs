/*
 * Drives one serial pressure module. It finds the baud rate and model and loads the serial number
 * and range. It then reads values from burst frames or by model-specific polling, and turns each
 * reading into filtered, tared and zero-corrected kPa variables with over-range flags. Assigning
 * SWVersion selects Model, and the live-data path, many commands and the zero offset branch on
 * Model. Handshake probes rates; DoInitialize switches to the running rate and loads the range;
 * DoConnect chooses burst or polling and starts stabilisation; DoOnlineWork handles one reading;
 * DoOfflineWork stops and returns the port to 4800. A sampler thread shares stabilizingPoint with
 * the reading path, delta_kPa holds a software zero offset, and channel settings are cached per SN
 * and applied through SetConfig.
 */
using SOLVIZA.Core;
using Settings = SOLVIZA.Core.Settings;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.ChannelConfigs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.Protocols.Ascii;

namespace SOLVIZA.Module.Pressure
{
    public class PressureModule : PressureChannel, IGetSourceValue, IModule, IExternalChannel
    {
        /// <summary>
        /// MatchBaudRate probes these rates in this order. The SELMETRA750 and SELMETRA700 probes run
        /// only at 9600.
        /// </summary>
        public static readonly int[] BaudRates = { 4800, 9600 };
        /// <summary>
        /// Registered with StabilizationManager in Start and removed in Stop. Its callback,
        /// ControllerStabilizingTask, sets Stabled from the sample statistics.
        /// </summary>
        private StabilzingTask _StabilizingTask;
        /// <summary>
        /// Sampler thread. UpdateSamplePoint keeps looping only while this field still refers to
        /// its own thread, so Stop (which nulls it) or a later Start (which replaces it) ends an
        /// older loop.
        /// </summary>
        private Thread _stabilizingUpdateTask;
        private bool firstTem;
        private int temperatureReadCount;
        /// <summary>
        /// Reported through MaxFailerCount and RunningPollingInterval. DoConnect and
        /// InitializeAmetekAPMModel set both according to the model and whether burst mode started.
        /// </summary>
        private int _retryCount;
        private int _runnigPollingInterval;

        private bool stabilizeUpdateThreadRunning;
        /// <summary>
        /// Milliseconds between stabilisation samples, 330 from the constructor. It is also passed
        /// to UpdateMeasureSamples, so the statistics window is sized for the same pace.
        /// </summary>
        private int updateStabilizeInterval;

        /// <summary>
        /// Last filtered pressure in kPa, taken before tare and zero offset are applied.
        /// SetProcessValues writes it on the reading path and the sampler thread reads it. It is
        /// NaN until the first reading.
        /// </summary>
        private float stabilizingPoint;
        /// <summary>
        /// Tries the SELMETRA750 version query twice, then falls back to the full SELMETRA700 handshake.
        /// The SWVersion assignment also re-selects Model through SetPressureModuleFeatures.
        /// </summary>
        public bool SelmetraHandshake()
        {
            string version;
            // Two attempts at the SELMETRA750 version query. On success, SWVersion selects the
            // model and the software zero offset is cleared.
            for (int i = 0; i < 2; i++)
            {
                if (PMCommands.GetSelmetra750FirmwareVersion(out version))
                {
                    SWVersion = new iVersion(version);
                    delta_kPa = 0;
                    return true;
                }
            }
            // The full handshake also loads the conversion constants and coefficients that
            // GetLiveData needs to turn SELMETRA700 raw counts into pressure.
            if (Selmetra700PHandShank())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Read only by GetLiveData in burst mode, where RunMode == 0 is passed to
        /// ReadLastBurstData.
        /// </summary>
        private int _RunMode;
        public int RunMode
        {
            get
            {
                return _RunMode;
            }
            set
            {
                _RunMode = value;
            }
        }
        /// <summary>
        /// One acquisition cycle: read a value, keep it as Livedata, push it through
        /// SetProcessValues and notify listeners. When the read fails, nothing is updated and false
        /// is returned.
        /// </summary>
        public bool DoOnlineWork()
        {
            PMLiveData data;
            if (GetLiveData(out data))
            {
                Livedata = data;
                // The arguments are the kPa pressure for both the trimmed and the raw slots, and
                // the barometer reading converted to kPa. SetProcessValues uses that third value
                // to shift between gauge and absolute.
                SetProcessValues(this.PType, data.PressurekPa, data.PressurekPa, Unit.Convert(BMP.Entity.PV.Value, BMP.Entity.PV.Unit, PressureUnit.kPa));
                this.TriggerOnProcessValueChanged();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each call creates a new stabilisation task and a new sampler thread. The thread gets the
        /// platform thread affinity before it starts. Called by DoConnect and
        /// InitializeAmetekAPMModel.
        /// </summary>
        public void Start()
        {
            _StabilizingTask = new StabilzingTask(null, ControllerStabilizingTask);
            StabilizationManager.Entity.Add(_StabilizingTask);
            stabilizeUpdateThreadRunning = true;
            _stabilizingUpdateTask = new Thread(new ThreadStart(UpdateSamplePoint));
            SOLVIZA.Core.Helper.SetThreadAffinity(_stabilizingUpdateTask);
            _stabilizingUpdateTask.Start();
        }
        /// <summary>
        /// Clearing the running flag and nulling the thread field let UpdateSamplePoint leave its
        /// loop at its next check; the thread is not joined. The auto-range manager is torn down
        /// and Stabled is reset before the task is unregistered.
        /// </summary>
        public void Stop()
        {
            this.Reset();
            stabilizeUpdateThreadRunning = false;
            UninitializeMultiRanges();
            Stabled = false;
            StabilizationManager.Entity.Remove(_StabilizingTask);
            _stabilizingUpdateTask = null;
        }
        /// <summary>
        /// Processes one reading, all in kPa: record raw and trimmed values, filter, set FilterVar,
        /// update the auto range and over-range flags, keep the stabilisation point, tare, subtract
        /// the software zero offset, set TaredVar and feed statistics. At least three values are
        /// needed. A shorter array throws; the exception is logged and true is still returned.
        /// </summary>
        public override bool SetProcessValues(PressureType dataPType, params double[] processValues)
        {
            //所有变量:kpa
            try
            {
                // The third value serves as the gauge/absolute shift below. DoOnlineWork supplies
                // the barometer reading in this slot.
                float temperature = (float)processValues[2];
                double processValue = processValues[0];
                // The raw slot is written only when a second value is given and the raw variable
                // exists.
                if ((processValues.Length > 1) && (this.SensorRawVar != null))
                    TVar.SetValue(this.SensorRawVar, processValues[1], PressureUnit.kPa);
                TVar.SetValue(this.SensorTrimmedVar, processValue, PressureUnit.kPa);
                if (this.Filter.IsRunning)
                {
                    // The filter gets the inner span in kPa as its scale; for example, a 0 to 2
                    // MPa range gives 2000.
                    processValue = Filter.GetFilterResult(processValue, PressureUnit.ConverttoKPa(this.InnerRange.Span, this.InnerRange.PUnit));
                }
                TPressureVar.SetTypeAndValue((TPressureVar)this.FilterVar, processValue, PressureUnit.kPa, this.InnerRange.PType, temperature);
                if (AutoRangeManager != null)
                {
                    // The auto range is chosen in the inner range's pressure type, so the reading
                    // is shifted by the third value when the types differ. Example: inner range
                    // absolute, reading 50 kPa gauge, third value 101.3, gives 151.3.
                    double absPressureKpa = processValue;
                    if (InnerRange.IsAbsolute && dataPType != PressureType.Absolute) absPressureKpa += temperature;
                    else if (!InnerRange.IsAbsolute && dataPType == PressureType.Absolute) absPressureKpa -= temperature;
                    if (AutoRangeManager.UpdateCurrentRange(absPressureKpa))
                    {
                        // The digits are saved before the range swap and restored after it, so an
                        // automatic range change keeps the display resolution.
                        int digits = PRange.Digits;
                        TPressureRange.SetPUnitAndPType(PRange, (PressureUnit)PRange.Unit, PRange.PType, AutoRangeManager.CurrentRange);
                        TRange.SetDigits(PRange, digits);
                    }

                    // With a range manager, the manager's kPa limits apply and the branch follows
                    // the channel's PType. Without one, the limits come from SetOverrangeLimits
                    // and the branch follows the inner range's type.
                    if (PType == PressureType.Absolute)
                    {
                        IsOverRange = processValue < AutoRangeManager.OverRangeLowLimitInkPaA || processValue > AutoRangeManager.OverRangeHighLimitInkPaA;
                        IsOverRangeAlarm = processValue < AutoRangeManager.OverRangeLowLowLimitInkPaA || processValue > AutoRangeManager.OverRangeHighHighLimitInkPaA;
                    }
                    else
                    {
                        IsOverRange = processValue < AutoRangeManager.OverRangeLowLimitInkPaG || processValue > AutoRangeManager.OverRangeHighLimitInkPaG;
                        IsOverRangeAlarm = processValue < AutoRangeManager.OverRangeLowLowLimitInkPaG || processValue > AutoRangeManager.OverRangeHighHighLimitInkPaG;
                    }
                }
                else
                {
                    if (this.InnerRange.PType == PressureType.Absolute)
                    {
                        IsOverRange = processValue < OverRangeLowLimitInkPaA || processValue > OverRangeHighLimitInkPaA;
                        IsOverRangeAlarm = processValue < OverRangeLowLowLimitInkPaA || processValue > OverRangeHighHighLimitInkPaA;
                    }
                    else
                    {
                        IsOverRange = processValue < OverRangeLowLimitInkPaG || processValue > OverRangeHighLimitInkPaG;
                        IsOverRangeAlarm = processValue < OverRangeLowLowLimitInkPaG || processValue > OverRangeHighHighLimitInkPaG;
                    }
                }
                // Captured before tare and the zero offset are applied. The sampler thread reads
                // it every updateStabilizeInterval ms.
                stabilizingPoint = (float)processValue;
                if (this.TareFunc.IsRunning)
                {
                    processValue = TareFunc.GetTaredValue(processValue, PressureUnit.kPa);
                }
                // This parses as ((not SELMETRA750 and not SELMETRA700) and absolute inner range) or
                // APM. The zero offset therefore applies to absolute ranges of the other models
                // and to every APM range.
                if ((Model != PressureModelCategory.SELMETRA750 &&
                    Model != PressureModelCategory.SELMETRA700) &&
                    this.InnerRange.IsAbsolute ||
                    Model == PressureModelCategory.APM)
                {
                    // ZeroLimitedMatched stores delta_kPa only while PRange is not absolute. For
                    // an absolute inner range, this subtraction therefore takes effect when the
                    // channel is displayed as gauge.
                    processValue -= delta_kPa;
                }
                TPressureVar.SetTypeAndValue((TPressureVar)this.TaredVar, processValue, PressureUnit.kPa, this.InnerRange.PType, temperature);
                // PV and SV refer to this tared variable, so listeners, statistics and the
                // displayed value all see the same number.
                this.TriggerOnTaredVarChanged(this.TaredVar);
                if (this.DataStatisticFunc.IsRunning)//保存数据到统计函数中。
                    this.DataStatisticFunc.AddNewValue(this.TaredVar.Value);
            }
            catch (Exception e)
            {
                // Every failure inside the pipeline ends up here; it is logged at debug level and
                // the method still returns true.
                LogHelper.WriteDebug(typeof(PressureModule), e.StackTrace);
            }
            return true;
        }
        /// <summary>
        /// Callback run by StabilizationManager. Stabled follows the sample statistics while the
        /// module is online, and is false while stabilisation is off. While the module is offline
        /// it is left unchanged.
        /// </summary>
        private void ControllerStabilizingTask()
        {
            PressureModule self = this;
            if (self.IsOnline)
            {
                if (self.IsStableRunning)
                {
                    self.Stabled = self.MeasureFuncSample.Statistics.StatisticInfo.IsStabled();
                }
                else
                {
                    self.Stabled = false;
                }
            }
        }
        /// <summary>
        /// Fetches one reading with the unit the device reports. Burst mode takes the newest frame
        /// already received; polled mode issues the model-specific command. Any failure, including
        /// an exception, returns false with a NaN kPa value.
        /// </summary>
        public bool GetLiveData(out PMLiveData liveData)
        {
            try
            {
                float pv;
                string punitText = string.Empty;
                if (IsBurst)
                {
                    string temp = ((AsyncAsciiDispatcher)this.Dispatcher).ReadLastBurstData(RunMode == 0);
                    // Only frames starting with "*P" count; an empty buffer or any other frame
                    // falls through to the NaN result.
                    if (!string.IsNullOrEmpty(temp) && temp.StartsWith("*P"))
                    {
                        AnalizeStr(temp, out pv, out punitText);
                        PressureUnit unit = PressureUnit.kPa;
                        try
                        {
                            // If the unit lookup throws, kPa stays. A name that resolves to a
                            // non-pressure unit gives null.
                            unit = Units.GetUnitByName(punitText) as PressureUnit;
                        }
                        catch (Exception) { }//预防输入的Unit不存在的情况 
                        liveData = new PMLiveData(pv, unit);

                        float temperature;
                        bool isok = GetModuleTemperature(out temperature);
                        return true;
                    }
                }
                else
                {
                    if (Model == PressureModelCategory.SELMETRA750)
                    {
                        if (PMCommands.ReadSelmetra750PV(out pv, out punitText))
                        {
                            PressureUnit unit = Units.GetUnitByName(punitText) as PressureUnit;

                            liveData = new PMLiveData(pv, unit);
                            return true;
                        }
                    }
                    else if (Model == PressureModelCategory.SELMETRA700)
                    {
                        ushort RAW_PS_u16, RAW_PSCAL_u16, RAW_PSSS_u16, RAW_PSDEV_u16, RAW_TS_u16, RAW_TL_u16, TL_s16;
                        if (PMCommands.ReadSelmetra700P(out RAW_PS_u16, out RAW_PSCAL_u16, out RAW_PSSS_u16, out RAW_PSDEV_u16, out RAW_TS_u16, out RAW_TL_u16, out TL_s16))
                        {
                            // Raw counts are converted with the constants and coefficients that
                            // Selmetra700PHandShank loaded. That handshake must therefore have run
                            // with allSteps true. The result is taken to be in the inner range's
                            // unit.
                            pv = (float)selmetra700PHelper.GetPressureValue(RAW_PS_u16, RAW_PSCAL_u16, RAW_PSSS_u16, RAW_PSDEV_u16, RAW_TS_u16, RAW_TL_u16, TL_s16);
                            // The converted value is labelled with the inner range's unit, since
                            // the SELMETRA700 reply carries no unit text.
                            liveData = new PMLiveData(pv, (PressureUnit)InnerRange.Unit);
                            return true;
                        }
                    }
                    else if (Model == PressureModelCategory.APM)
                    {
                        double pressure;
                        if (PMCommands.ReadAmetekAPMPV(out pressure))
                        {
                            // The APM reading is always labelled psi.
                            liveData = new PMLiveData((float)pressure, PressureUnit.psi);
                            return true;
                        }
                    }
                    else if (PMCommands.ReadPV(out pv, out punitText))
                    {
                        PressureUnit unit = Units.GetUnitByName(punitText) as PressureUnit;
                        liveData = new PMLiveData(pv, unit);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteDebug(typeof(PressureModule), e.StackTrace);
            }
            liveData = new PMLiveData(float.NaN, PressureUnit.kPa);
            return false;
        }

        /// <summary>
        /// Drains all buffered burst frames into a list converted to the channel unit PUnit. The
        /// unit is resolved from the first frame that parses and reused for the rest; if it never
        /// resolves, nothing is added. Always returns true, even with an empty list.
        /// </summary>
        public bool GetContinuousLiveData(out List<float> datas)
        {
            PressureUnit unit = null;
            float pv;
            string punitText = string.Empty;
            datas = new List<float>();
            // The cast means this requires the asynchronous dispatcher.
            var temps = ((AsyncAsciiDispatcher)this.Dispatcher).ReadBurstDataList();
            for (int index = 0; index < temps.Count; index++)
            {
                if (!string.IsNullOrEmpty(temps[index]) && temps[index].StartsWith("*P"))
                {
                    AnalizeStr(temps[index], out pv, out punitText);
                    if (unit == null)
                        unit = Units.GetUnitByName(punitText) as PressureUnit;
                    if (unit != null)
                        datas.Add(Unit.Convert(pv, unit, PUnit));
                }
            }
            return true;
        }

        /// <summary>
        /// Parses a "*P" frame. After the two-character prefix, the leading digits, '.' and '-'
        /// form the number, and the next word is the unit. Example: "*P 12.345 kPa G" gives 12.345
        /// and "kPa". When no character follows the number, unitText stays empty.
        /// </summary>
        private void AnalizeStr(string temp, out float pv, out string unitText)
        {
            pv = float.NaN;
            unitText = string.Empty;
            string pdata = temp.Substring(2).Trim();
            StringBuilder datasb = new StringBuilder();
            for (int index = 0, max = pdata.Length; index < max; index++)
            {
                char c = pdata[index];
                bool isNumber = c is '-' || c is '.' || (c >= '0' && c <= '9');
                if (isNumber) datasb.Append(c);
                else
                {
                    unitText = pdata.Substring(index).Trim().Split(' ')[0];
                    break;
                }
            }
            TextConverter.TryParse(datasb.ToString(), out pv);
        }

        /// <summary>
        /// Sampler thread body. While stabilisation is enabled, it adds the latest stabilizingPoint
        /// to the measurement samples every updateStabilizeInterval ms.
        /// </summary>
        private void UpdateSamplePoint()
        {
            while (stabilizeUpdateThreadRunning && Thread.CurrentThread == _stabilizingUpdateTask)
            {
                if (IsStableRunning)
                    AddMeasureSampleData(stabilizingPoint);
                Thread.Sleep(updateStabilizeInterval);
            }
        }
        /// <summary>
        /// Only DPI400 supports rate setting. For it, the module's current rate is read and
        /// returned, with the stored setting as fallback. CurrentConfig builds a fresh object on
        /// each get, so the rate read here is not written back to ChannelSettings. Other models
        /// return the stored setting.
        /// </summary>
        public int GetPMRate()
        {
            if (isSupportRateSetting(this))
            {
                int rate;
                bool result = PMCommands.GetMeasurementSpeed(out rate);
                PressureConfig config = (PressureConfig)CurrentConfig;
                if (result)
                {
                    //在外部修改了速度之后，能够感知到并且调整成正确的值
                    config.PMReadingRate = rate;
                }
                return config.PMReadingRate;
            }
            else
            {
                PressureChannelSettings channelSetting = (PressureChannelSettings)ChannelSettings;
                return channelSetting.PMReadingRate;
            }
        }

        /// <summary>
        /// The rate is stored only after the module accepts it. Models without rate support return
        /// false and keep the stored value.
        /// </summary>
        public bool SetPMRate(int rate)
        {
            if (isSupportRateSetting(this))
            {
                bool result = PMCommands.SetMeasurementSpeed(rate, Model, SWVersion);
                if (result)
                {
                    PressureChannelSettings channelSetting = (PressureChannelSettings)ChannelSettings;
                    channelSetting.PMReadingRate = rate;
                }
                return result;
            }
            return false;

        }
        /// <summary>
        /// DPI400 sends its stored rate to the module. Other models get a fixed rate of 3, or 10
        /// when the version category is exactly "PMK2005", and the stabilisation sampling is
        /// refreshed if it is running.
        /// </summary>
        public void InitPMRate()
        {
            if (isSupportRateSetting(this))
            {
                PressureChannelSettings channelSetting = (PressureChannelSettings)ChannelSettings;
                int rate = channelSetting.PMReadingRate;
                SetPMRate(rate);
            }
            else
            {
                PressureChannelSettings channelSetting = (PressureChannelSettings)ChannelSettings;
                channelSetting.PMReadingRate = 3;
                if (SWVersion.Category == "PMK2005")
                {
                    channelSetting.PMReadingRate = 10;//旧版PMK要10个读数之后对，第一次的注意值有偏差。
                }
                if (this.IsStableRunning)
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.IsStable);
            }
        }
        public override string ItemText//压力模块显示时候的标示。
        {
            get
            {
                // Empty until a display range exists, which is the case before Initialize or a
                // model-specific setup.
                return PRange!=null? GetPressureModuleDisplayRangeTextSupportMultiRange(true) :string.Empty;
            }
        }
        /// <summary>
        /// Command layer for this module. The constructor creates it with the bus address and
        /// dispatcher, and Dispatcher is read back from it.
        /// </summary>
        private PModuleCommands _CmdHelper;
        public PModuleCommands PMCommands
        {
            get
            {
                return _CmdHelper;
            }
            private set
            {
                _CmdHelper = value;
            }
        }
        /// <summary>
        /// Software zero offset in kPa. ZeroLimitedMatched sets it, SetProcessValues subtracts it
        /// for some models, GetPressureTypeDelta adds it, and handshakes, Initialize,
        /// InitializeAmetekAPMModel and CancelZero clear it.
        /// </summary>
        private double delta_kPa = 0;
        /// <summary>
        /// Checks that a gauge reading is near enough to zero to be zeroed, and as a side effect
        /// stores that reading in delta_kPa. The limit is the inner range's largest absolute value
        /// times ModuleZeroLimit. With 200 kPa and 0.05 the limit is 10 kPa: a reading of 3 kPa
        /// passes and sets delta_kPa to 3, while 12 kPa fails. An absolute display range always
        /// fails.
        /// </summary>
        public virtual bool ZeroLimitedMatched
        {
            get
            {
                bool matched = false;
                if (!PRange.IsAbsolute)
                {
                    matched = true;
                    double currVal = PressureUnit.ConverttoKPa(FilterVar.Value, FilterVar.Unit as PressureUnit);
                    if (Math.Abs(currVal) > PressureUnit.ConverttoKPa(InnerRange.MaxAbsValue * Settings.OverRangeProfile.ModuleZeroLimit, InnerRange.PUnit))
                        matched = false;
                    else
                        delta_kPa = currVal;
                }
                return matched;
            }
        }
        /// <summary>
        /// True for DPI400, or for a "CDP" category whose first version token is 3 or from 5 to 8.
        /// </summary>
        public static bool isSupportDirectCalibrator(PressureModule PM)
        {
            if (PM.Model == PressureModelCategory.DPI400 ||
                (PM.SWVersion.Category == "CDP" && (PM.SWVersion.Token[0] == 3 || (PM.SWVersion.Token[0] > 4 && PM.SWVersion.Token[0] < 9))))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only DPI400 allows reading-rate control. CurrentConfig, GetPMRate, SetPMRate and
        /// InitPMRate branch on this.
        /// </summary>
        public static bool isSupportRateSetting(PressureModule PM)
        {
            if (PM.Model == PressureModelCategory.DPI400)
                return true;
            return false;
        }
        /// <summary>
        /// Default reading rate per model. DPI150 gives 8 for first token 1, 50 for version 3.10
        /// and 3 otherwise. DPI400 asks the module and falls back to 3. Every other model gives 3.
        /// </summary>
        public int GetDefaultRate()
        {
            switch (Model)
            {
                case PressureModelCategory.DPI130:
                    return 3;
                case PressureModelCategory.DPI150:
                    int defaultRate = 3;
                    if (SWVersion.Token[0] == 1)
                    {
                        defaultRate = 8;
                    }
                    else if (SWVersion.Token[0] == 3 && SWVersion.Token[1] == 10)
                    {
                        defaultRate = 50;
                    }
                    return defaultRate;
                case PressureModelCategory.DPS:
                case PressureModelCategory.PMK:
                    return 3;
                case PressureModelCategory.DPI400:
                    int rate;
                    if (PMCommands.GetMeasurementSpeed(out rate))
                    {
                        return rate;
                    }
                    return 3;
                default:
                    return 3;
            }
        }
        /// <summary>
        /// Zeroing is offered only for non-absolute display ranges, the same condition
        /// ZeroLimitedMatched uses.
        /// </summary>
        public override bool ZeroEnable
        {
            get
            {
                return !PRange.IsAbsolute;
            }
        }
        /// <summary>
        /// Reads the module's sub-ranges for auto-ranging and fails when digitUpper is below 4. If
        /// the module reports more than one range, each is read in turn, and any failed read aborts
        /// with null ranges. Otherwise a dual-range module is read by selecting each of its two
        /// ranges and then restoring the range that was active.
        /// </summary>
        public bool GetMultiRanges(int digitUpper, out TPressureRange[] ranges, out bool isDualModule)
        {
            ranges = null;
            isDualModule = false;
            if (digitUpper < 4) return false;
            int rangeCount = 0;
            rangeCount = 2;
            List<TPressureRange> list = new List<TPressureRange>();
            double lower, upper;
            PressureUnit rangeUnit;
            PressureType rangeType;
            string accuracy;
            if (PMCommands.GetMultiRangesCount(out rangeCount) && (rangeCount > 1))
            {
                for (int i = 0; i < rangeCount; i++)
                {
                    if (PMCommands.GetMultiRangeInfo(i, out lower, out upper, out rangeUnit, out rangeType, out accuracy))
                    {
                        // The sub-ranges are named "Auto0", "Auto1" and so on.
                        list.Add(new TPressureRange("Auto" + i, lower, upper, rangeUnit, rangeType, digitUpper));
                    }
                    else
                    {
                        return false;
                    }
                }
                ranges = list.ToArray();
                return true;
            }
            else if (PMCommands.GetMultiRangesEnable())
            {
                isDualModule = true;
                bool flag = true;
                rangeType = PressureType.Absolute;
                // Automatic switching is turned off so that SetTargetIndexRange can select each
                // range. It stays off here; OnDualRangeModuleRangeChanged turns it back on for
                // index 128.
                flag &= PMCommands.SetDualRangeModuleAutoRangeEnable(false);
                int index;
                PMCommands.GetCurrentRangeIndex(out index);
                float lowFor2, upperFor2;
                int unitid;
                string ignoredText;
                for (int i = 0; i < 2; i++)
                {
                    // A range whose selection fails is skipped without clearing flag, so the
                    // result can hold fewer than two ranges.
                    if (PMCommands.SetTargetIndexRange(i))
                    {
                        flag &= PMCommands.GetRange(out lowFor2, out upperFor2, out unitid, out rangeType, out ignoredText);
                        list.Add(new TPressureRange("Auto" + i, lowFor2, upperFor2, (PressureUnit)Units.GetUnitById(unitid), rangeType, digitUpper));
                    }
                }
                flag &= PMCommands.SetTargetIndexRange(index);
                ranges = list.ToArray();
                // True only when disabling auto-range, every range read and the restore all
                // succeeded.
                return flag;
            }
            return false;
        }
        /// <summary>
        /// Builds the range label in the display unit and pressure type, with the bounds rounded to
        /// 7 decimals. Without an active auto range, it uses InnerRange with the display digits.
        /// Otherwise it uses the current auto range with that range's digits, prefixed "Auto:"
        /// while selection index 128 is active. With no unit or an invalid type, the blank NaN
        /// range text is returned.
        /// </summary>
        public override string GetPressureModuleDisplayRangeTextSupportMultiRange(bool supportExtendVacuum)
        {
            string text = TextConverter.FormatRange(6, float.NaN, float.NaN);
            if (this == null || this.Range.Unit == null || PType == PressureType.Invaild) return text;

            TPressureRange temfulrange = null;
            if (AutoRangeManager == null || AutoRangeManager.CurrentRange == null)
            {
                temfulrange = new TPressureRange(InnerRange);
                TPressureRange.SetPUnitAndPType(temfulrange, (PressureUnit)Range.Unit, PType, temfulrange);
                text = string.Format("{0} {1}",
                    TextConverter.FormatRange(Range.Digits,
                        (float)Math.Round(temfulrange.LRV, 7),
                        (float)Math.Round(temfulrange.URV, 7)),
                    temfulrange.UnitName);
            }
            else
            {
                temfulrange = new TPressureRange(AutoRangeManager.CurrentRange);
                TPressureRange.SetPUnitAndPType(temfulrange, (PressureUnit)Range.Unit, PType, temfulrange);
                text = string.Format("{0}{1} {2}",
                (AutoRangeManager.SelectIndex == 128 ? "Auto:" : string.Empty),//自动显示，提示
                            TextConverter.FormatRange(temfulrange.Digits,
                            (float)Math.Round(temfulrange.LRV, 7),
                            (float)Math.Round(temfulrange.URV, 7)),//实际量程的值
                 temfulrange.UnitName);
            }
            return text;
        }
        /// <summary>
        /// Hands other modules the displayed PV value with its decimals and unit, and whether it is
        /// absolute. Every assignment to PV in this class is a TPressureVar.
        /// </summary>
        public void GetSourceValue(out XmasCE.Application.Core.TValue outputValue, out XmasCE.Application.Core.Unit outputUnit, out bool isAbsolutePressure)
        {
            //存储的值要与检测模块的统一,因为要回传给计算模块和检测模块进行计算
            outputValue = new TValue(PV.Value, PV.Decimals);
            outputUnit = PV.Unit;
            isAbsolutePressure = (PV as TPressureVar).PType == PressureType.Absolute;
        }
        /// <summary>
        /// Loaded by SN on first access and then cached, so SN must be known before anything reads
        /// ChannelSettings. A later change of SN does not reload it.
        /// </summary>
        private PressureChannelSettings _channelSettings;
        public override ChannelSettings ChannelSettings
        {
            get
            {
                if (_channelSettings == null)
                {
                    _channelSettings = PressureChannelSettings.GetPressureChSettings(this, SN);
                    // The callback is hooked before the four features are applied. The four calls
                    // push the loaded configs into the filter, tare, stabilisation and statistics
                    // functions, and later setting changes go through the same handler.
                    _channelSettings.OnChannelFeatureSettingsChanged = ChannelSetting_OnChFuncItemConfigChanged;
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Filter);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.IsTare);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.IsStable);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Statistics);
                }
                return _channelSettings;
            }
        }
        public PressureChannelSettings PMChannelSettings
        {
            get
            {
                return (PressureChannelSettings)this.ChannelSettings;
            }
        }
        /// <summary>
        /// A new PressureConfig snapshot of the cached settings on every get. Changing it has no
        /// effect until it is passed to SetConfig.
        /// </summary>
        public override ChannelConfig CurrentConfig
        {
            get
            {
                return new PressureConfig(PMChannelSettings.Digits, PMChannelSettings.UnitID, isSupportRateSetting(this),
                    PMChannelSettings.PMReadingRate,
                    PMChannelSettings.PType, PMChannelSettings.FilterConfig, PMChannelSettings.TareConfig,
                    PMChannelSettings.StableConfig, PMChannelSettings.DataStatisticsConfig);
            }
        }
        /// <summary>
        /// Reloads the stored settings instead of using the cache. When the host does not allow
        /// pressure type changes, the type is forced to the inner range's type. DoConnect and
        /// InitializeAmetekAPMModel apply this through SetConfig.
        /// </summary>
        public override ChannelConfig ProfileConfig
        {
            get
            {
                PressureChannelSettings config = PressureChannelSettings.GetPressureChSettings(this, SN);
                if (!Settings.SOLVIZAHost.IsSupportPTypeChange)
                {
                    config.PType = this.InnerRange.PType;
                }
                return new PressureConfig(config.Digits, config.UnitID, isSupportRateSetting(this), config.PMReadingRate,
                    config.PType, config.FilterConfig, config.TareConfig,
                    config.StableConfig, config.DataStatisticsConfig);
            }
        }
        /// <summary>
        /// Copies a PressureConfig into the cached settings, rebuilds the display range and the
        /// variables' units and type, applies changed feature configs and saves. Returns false for
        /// a null or non-pressure config, or on an exception.
        /// </summary>
        public override bool SetConfig(ChannelConfig config)
        {
            try
            {
                bool success = false;
                bool isMesureConfigChanged = false;
                PressureConfig newPMConfig = config as PressureConfig;
                PressureChannelSettings oldPMConfig = (PressureChannelSettings)ChannelSettings;
                // Set by a unit, type, statistics or tare change; when set, the collected
                // statistics are reset near the end.
                bool rangeChanged = false;
                if (newPMConfig != null)
                {
                    if (oldPMConfig.UnitID != newPMConfig.UnitID)
                    {
                        oldPMConfig.UnitID = newPMConfig.UnitID;
                        rangeChanged = true;
                    }
                    if (oldPMConfig.PType != newPMConfig.PType)
                    {
                        oldPMConfig.PType = newPMConfig.PType;
                        rangeChanged = true;
                    }
                    oldPMConfig.Digits = newPMConfig.Digits;
                    // Multi-range modules take the display range from the active auto range; other
                    // modules derive it from InnerRange.
                    if (IsMultiRangeModule && AutoRangeManager.CurrentRange != null)
                    {
                        this.PRange = new TPressureRange(AutoRangeManager.CurrentRange);
                        TPressureRange.SetPUnitAndPType(this.PRange, (PressureUnit)Units.GetUnitById(oldPMConfig.UnitID), oldPMConfig.PType, this.PRange);
                    }
                    else
                    {
                        TPressureRange.SetPUnitAndPType(this.PRange, (PressureUnit)Units.GetUnitById(oldPMConfig.UnitID), oldPMConfig.PType, this.InnerRange);
                    }
                    TRange.SetDigits(PRange, oldPMConfig.Digits);
                    TVar.SetUnit(FilterVar, PRange.Unit, PRange.Digits, PRange.Decimals);
                    TVar.SetUnit(TaredVar, PRange.Unit, PRange.Digits, PRange.Decimals);
                    // 100 is used when no GetAtmosphere delegate is set. The atmosphere is passed
                    // with the new type to both variables.
                    double atmosphere = 100;
                    if (GetAtmosphere != null) atmosphere = GetAtmosphere();
                    TPressureVar.SetPType((TPressureVar)FilterVar, PRange.PType, atmosphere);
                    TPressureVar.SetPType((TPressureVar)TaredVar, PRange.PType, atmosphere);
                    if (oldPMConfig.DataStatisticsConfig != newPMConfig.DataStatisticsConfig)
                    {
                        isMesureConfigChanged = true;
                        rangeChanged = true;
                        oldPMConfig.DataStatisticsConfig = newPMConfig.DataStatisticsConfig;
                    }
                    if (oldPMConfig.FilterConfig != newPMConfig.FilterConfig)
                    {
                        isMesureConfigChanged = true;
                        oldPMConfig.FilterConfig = newPMConfig.FilterConfig;
                    }
                    if (oldPMConfig.TareConfig != newPMConfig.TareConfig)
                    {
                        rangeChanged = true;
                        isMesureConfigChanged = true;
                        oldPMConfig.TareConfig = newPMConfig.TareConfig;
                    }
                    if (oldPMConfig.StableConfig != newPMConfig.StableConfig)
                    {
                        LogHelper.WriteInfo(typeof(PressureModule), "4");
                        isMesureConfigChanged = true;
                        oldPMConfig.StableConfig = newPMConfig.StableConfig;
                    }
                    if (rangeChanged) this.DataStatisticFunc.Reset();
                    this.TriggerOnChannelConfigChanged(this.CurrentConfig);
                    // A feature config change saves both general and advanced settings; otherwise
                    // only the general settings are saved.
                    SaveChannelSettings(isMesureConfigChanged);
                    success = true;
                }
                return success;
            }
            catch (Exception e)
            {
                LogHelper.WriteDebug(typeof(PressureModule), e.StackTrace + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Over-range limits in kPa for gauge (G) and absolute (A). SetOverrangeLimits sets them,
        /// and SetProcessValues compares against them when there is no auto-range manager. They are
        /// NaN until a range is loaded, and comparisons with NaN are false, so no flag is raised
        /// before then.
        /// </summary>
        private double _OverRangeHighLimitInkPaG;//高报警限值
        private double _OverRangeHighHighLimitInkPaG;//高高限值
        private double _OverRangeLowLimitInkPaG;//低报警限值
        private double _OverRangeLowLowLimitInkPaG;//低低限值
        private double _OverRangeHighLimitInkPaA;//高报警限值
        private double _OverRangeHighHighLimitInkPaA;//高高限值
        private double _OverRangeLowLimitInkPaA;//低报警限值
        private double _OverRangeLowLowLimitInkPaA;//低低限值
        public double OverRangeHighLimitInkPaG
        {
            get { return _OverRangeHighLimitInkPaG; }
            protected set { _OverRangeHighLimitInkPaG = value; }
        }
        public double OverRangeHighHighLimitInkPaG
        {
            get { return _OverRangeHighHighLimitInkPaG; }
            protected set { _OverRangeHighHighLimitInkPaG = value; }
        }
        public double OverRangeLowLimitInkPaG
        {
            get { return _OverRangeLowLimitInkPaG; }
            protected set { _OverRangeLowLimitInkPaG = value; }
        }
        public double OverRangeLowLowLimitInkPaG
        {
            get { return _OverRangeLowLowLimitInkPaG; }
            protected set { _OverRangeLowLowLimitInkPaG = value; }
        }
        public double OverRangeHighLimitInkPaA
        {
            get { return _OverRangeHighLimitInkPaA; }
            protected set { _OverRangeHighLimitInkPaA = value; }
        }
        public double OverRangeHighHighLimitInkPaA
        {
            get { return _OverRangeHighHighLimitInkPaA; }
            protected set { _OverRangeHighHighLimitInkPaA = value; }
        }
        public double OverRangeLowLimitInkPaA
        {
            get { return _OverRangeLowLimitInkPaA; }
            protected set { _OverRangeLowLimitInkPaA = value; }
        }
        public double OverRangeLowLowLimitInkPaA
        {
            get { return _OverRangeLowLowLimitInkPaA; }
            protected set { _OverRangeLowLowLimitInkPaA = value; }
        }
        /// <summary>
        /// Derives the limits from the inner range for its own type, then converts them to the
        /// other type. Examples with PHighLimit 0.1: absolute 0 to 50 kPa uses max(50, 100) = 100,
        /// so high is 110 and both lows are 0. Gauge -100 to 200 kPa gives high 220 with no low
        /// limit. Gauge -100 to 0 gives high 10. Gauge 0 to 200 gives high 220 and lows of -50 kPa.
        /// </summary>
        protected bool SetOverrangeLimits(TPressureRange innerRange)
        {
            bool ok = false;
            //内部计算所有都是kpa
            PressureType rawPType = innerRange.PType;
            if (innerRange != null)
            {
                //当量程为绝压量程时，从高报警阀值转化高高阀值分两段：0~100kpa线性变化，正满量程倍数变化。
                //当量程为负压量程时，从高报警阀值转化高高阀值分两段：负量程的绝对值倍数变化，正满量程倍数变化。
                //当量程为正压量程时,高报警阀值，高高阀值均为正满量程倍数变化。
                if (innerRange.IsAbsolute)
                {
                    double uRvKPa = PressureUnit.ConverttoKPa(innerRange.URV, innerRange.PUnit);
                    uRvKPa = Math.Max(uRvKPa, 100);
                    OverRangeHighLimitInkPaA = uRvKPa + uRvKPa * Settings.OverRangeProfile.PHighLimit;
                    OverRangeHighHighLimitInkPaA = uRvKPa + uRvKPa * Settings.OverRangeProfile.PHighHighLimit;
                    OverRangeLowLimitInkPaA = 0;
                    OverRangeLowLowLimitInkPaA = 0;
                    this.SetOverRangeLimitInkPaNonRawType(rawPType);
                    ok = true;
                }
                else
                {
                    if (innerRange.LRV < 0)
                    {
                        OverRangeLowLimitInkPaG = Double.NegativeInfinity;
                        OverRangeLowLowLimitInkPaG = Double.NegativeInfinity;
                        if (innerRange.URV > 0)
                        {
                            // Computed in the range's own unit and then converted to kPa, whereas
                            // the absolute branch converts first.
                            OverRangeHighLimitInkPaG = PressureUnit.ConverttoKPa(innerRange.URV + Math.Abs(innerRange.URV) * Settings.OverRangeProfile.PHighLimit, innerRange.PUnit);
                            OverRangeHighHighLimitInkPaG = PressureUnit.ConverttoKPa(innerRange.URV + Math.Abs(innerRange.URV) * Settings.OverRangeProfile.PHighHighLimit, innerRange.PUnit);
                        }
                        else
                        {
                            OverRangeHighLimitInkPaG = PressureUnit.ConverttoKPa(Math.Abs(innerRange.LRV) * Settings.OverRangeProfile.PHighLimit, innerRange.PUnit);
                            OverRangeHighHighLimitInkPaG = PressureUnit.ConverttoKPa(Math.Abs(innerRange.LRV) * Settings.OverRangeProfile.PHighHighLimit, innerRange.PUnit);
                        }
                        this.SetOverRangeLimitInkPaNonRawType(rawPType);
                        ok = true;
                    }
                    else
                    {
                        OverRangeLowLowLimitInkPaG = -50;
                        OverRangeLowLimitInkPaG = -50;
                        OverRangeHighLimitInkPaG = PressureUnit.ConverttoKPa(innerRange.URV + innerRange.Span * Settings.OverRangeProfile.PHighLimit, innerRange.PUnit);
                        OverRangeHighHighLimitInkPaG = PressureUnit.ConverttoKPa(innerRange.URV + innerRange.Span * Settings.OverRangeProfile.PHighHighLimit, innerRange.PUnit);
                        this.SetOverRangeLimitInkPaNonRawType(rawPType);
                        ok = true;
                    }
                }
            }
            return ok;
        }
        /// <summary>
        /// Fills the limits for the type the range is not in from the limits for the type it is in,
        /// so SetProcessValues can compare in either type.
        /// </summary>
        protected void SetOverRangeLimitInkPaNonRawType(PressureType rawType)
        {
            PressureType nonRawType = rawType == PressureType.Absolute ? PressureType.Gauge : PressureType.Absolute;
            if (rawType == PressureType.Absolute)
            {
                OverRangeHighLimitInkPaG = Core.Helper.PTypeConvert(OverRangeHighLimitInkPaA, PressureUnit.kPa, rawType, nonRawType);
                OverRangeHighHighLimitInkPaG = Core.Helper.PTypeConvert(OverRangeHighHighLimitInkPaA, PressureUnit.kPa, rawType, nonRawType);
                OverRangeLowLimitInkPaG = Core.Helper.PTypeConvert(OverRangeLowLimitInkPaA, PressureUnit.kPa, rawType, nonRawType);
                OverRangeLowLowLimitInkPaG = Core.Helper.PTypeConvert(OverRangeLowLimitInkPaA, PressureUnit.kPa, rawType, nonRawType);
            }
            else
            {
                OverRangeHighLimitInkPaA = Core.Helper.PTypeConvert(OverRangeHighLimitInkPaG, PressureUnit.kPa, rawType, nonRawType);
                OverRangeHighHighLimitInkPaA = Core.Helper.PTypeConvert(OverRangeHighHighLimitInkPaG, PressureUnit.kPa, rawType, nonRawType);
                OverRangeLowLimitInkPaA = Core.Helper.PTypeConvert(OverRangeLowLimitInkPaG, PressureUnit.kPa, rawType, nonRawType);
                OverRangeLowLowLimitInkPaA = Core.Helper.PTypeConvert(OverRangeLowLimitInkPaG, PressureUnit.kPa, rawType, nonRawType);
            }
        }
        /// <summary>
        /// Last successful reading from DoOnlineWork, in the unit the device reported.
        /// </summary>
        public PMLiveData Livedata { get; private set; }
        /// <summary>
        /// True while the module streams frames. StartBurst and DoConnect set it. StopBurst,
        /// Handshake, failed starts, the SELMETRA paths and the APM setup clear it.
        /// </summary>
        public bool IsBurst { get; private set; }
        private TVar _TemperatureVar;
        public TVar TemperatureVar
        {
            get { return _TemperatureVar; }
            protected set { _TemperatureVar = value; }
        }
        /// <summary>
        /// The SV, TV and FV slots show the statistics maximum, minimum and average while
        /// statistics run; otherwise they are hidden and empty.
        /// </summary>
        public override bool SVVisible
        {
            get { return this.DataStatisticFunc.IsRunning; }
        }
        public override string SVItemText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.MAX_ITEMTEXT;
                }
                return string.Empty;
            }
        }
        public override string SVText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return TextFormat.Format(this.DataStatisticFunc.Max, this.Decimals);
                }
                return string.Empty;
            }
        }
        public override bool TVVisible
        {
            get { return this.DataStatisticFunc.IsRunning; }
        }
        public override string TVItemText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.MIN_ITEMTEXT;
                }
                return string.Empty;
            }
        }
        public override string TVText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return TextFormat.Format(this.DataStatisticFunc.Min, this.Decimals);
                }
                return string.Empty;
            }
        }
        public override bool FVVisible
        {
            get { return this.DataStatisticFunc.IsRunning; }
        }
        public override string FVItemText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.AVG_ITEMTEXT;
                }
                return string.Empty;
            }
        }
        public override string FVText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return TextFormat.Format(this.DataStatisticFunc.Average, this.Decimals);
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Sets defaults only; nothing is sent to the module. Version, SN and range come later from
        /// the handshake and Initialize, or from a model-specific setup. All four displayed values
        /// start as the same tared variable.
        /// </summary>
        public PressureModule(Guid id, string name, FunctionType funcType, Image normal, Image active, XmasCE.Comm.Dispatcher.IDispatcher dispatcher, XmasCE.Comm.Core.iSerialCommClient client, byte address, bool isProxied)
            : base(id, name, funcType, normal, active)
        {
            _StabilizingTask = null;
            _stabilizingUpdateTask = null;
            firstTem = true;
            temperatureReadCount = 0;
            stabilizeUpdateThreadRunning = false;
            updateStabilizeInterval = 330;
            stabilizingPoint = float.NaN;
            delta_kPa = 0;
            _channelSettings = null;
            _OverRangeHighLimitInkPaG = Double.NaN;
            _OverRangeHighHighLimitInkPaG = Double.NaN;
            _OverRangeLowLimitInkPaG = Double.NaN;
            _OverRangeLowLowLimitInkPaG = Double.NaN;
            _OverRangeHighLimitInkPaA = Double.NaN;
            _OverRangeHighHighLimitInkPaA = Double.NaN;
            _OverRangeLowLimitInkPaA = Double.NaN;
            _OverRangeLowLowLimitInkPaA = Double.NaN;
            // Holds the SELMETRA700 conversion constants and coefficient matrix that
            // Selmetra700PHandShank loads.
            selmetra700PHelper = new Selmetra700PHelper();
            OnModuleStatusChanged = null;
            sn = String.Empty;
            swVersion = iVersion.Default;
            hwVersion = iVersion.Default;
            moduleStatus = ModuleStatus.UnInitialized;
            _runnigPollingInterval = 100;
            _retryCount = 15;

            // Copied once from the host settings at construction.
            this.IsSupportPressureTypeChange = Settings.SOLVIZAHost.IsSupportPTypeChange;

            PMCommands = new PModuleCommands(address, dispatcher, client, isProxied);

            this.SensorRawVar = new TPressureVar(PressureType.Invaild, Unit.Empty, 0, 0);
            this.SensorTrimmedVar = new TPressureVar(PressureType.Invaild, Unit.Empty, 0, 0);
            this.FilterVar = new TPressureVar(PressureType.Invaild, Unit.Empty, 0, 0);
            this.TaredVar = new TPressureVar(PressureType.Invaild, Unit.Empty, 0, 0);
            this.ScaledVar = new TVar(Unit.Empty, 0, 0);
            this.SV = this.PV = this.FV = this.TV = this.TaredVar;

            //DPS600和DPS400支持滤波，平滑，清零，统计，稳定功能
            this.FilterSupport = true;
            this.StableSupport = true;
            this.TareSupport = true;
            this.StatisticSupport = true;
            //DPS600不支持设置偏置和无零改变迁移
            this.ScaleSupport = false;
            this.StepSupport = false;
            this.SlopeSupport = false;
        }

        /// <summary>
        /// Accepts only pressure units that are listed and enabled in UnitOptions. The unit is
        /// applied through SetConfig, so range, variables and saved settings follow it. Returns
        /// true even if SetConfig fails.
        /// </summary>
        public override bool SetUnit(Unit targetUnit)
        {
            PressureUnit puint = targetUnit as PressureUnit;
            if (puint != null && UnitOptions.ContainsKey(puint) && UnitOptions[puint])
            {
                PressureConfig pMConfig = (PressureConfig)CurrentConfig;
                pMConfig.UnitID = targetUnit.Id;
                SetConfig(pMConfig);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Applies one feature config from the settings and reports its new state. For
        /// stabilisation, the band is StableTolerance percent of the inner span in kPa: 0.05 on a
        /// 200 kPa span gives 0.05 × 0.01 × 200 = 0.1 kPa, used for both thresholds, and existing
        /// samples are cleared.
        /// </summary>
        private void ChannelSetting_OnChFuncItemConfigChanged(FeatureType item)
        {
            switch (item)
            {
                case FeatureType.Filter:
                    Filter.Config = this.ChannelSettings.FilterConfig;
                    this.TriggerOnChannelFeatureStateChanged(item, this.Filter.IsRunning);
                    break;
                case FeatureType.IsTare:
                    TareFunc.TareConfig = this.ChannelSettings.TareConfig;
                    this.TriggerOnChannelFeatureStateChanged(item, this.TareFunc.IsRunning);
                    break;
                case FeatureType.IsStable:
                    LogHelper.WriteInfo(typeof(PressureModule), "1-1");
                    if (this.IsStableRunning)
                    {
                        LogHelper.WriteInfo(typeof(PressureModule), "1-2");
                        UpdateMeasureSamples(updateStabilizeInterval,
                            this.ChannelSettings.StableConfig.StableTimeSeconds,
                            this.ChannelSettings.StableConfig.StableTolerance * 0.01 * PressureUnit.ConverttoKPa(InnerRange.Span, InnerRange.PUnit),
                            this.ChannelSettings.StableConfig.StableTolerance * 0.01 * PressureUnit.ConverttoKPa(InnerRange.Span, InnerRange.PUnit));
                        this.ClearMeasureSampleData();
                    }
                    this.TriggerOnChannelFeatureStateChanged(item, this.IsStableRunning);
                    break;
                case FeatureType.Statistics:
                    this.DataStatisticFunc.DataStatisticConfig = this.ChannelSettings.DataStatisticsConfig;
                    this.TriggerOnChannelFeatureStateChanged(item, this.DataStatisticFunc.IsRunning);
                    break;
            }
        }
        /// <summary>
        /// Saves both the general and the advanced settings under this module's SN.
        /// </summary>
        public override void SaveChannelSettings()
        {
            PressureChannelSettings.SaveGeneralConfig(this.SN, this.PMChannelSettings);
            PressureChannelSettings.SaveAdvancedConfig(this.SN, this.PMChannelSettings);
        }
        public void SaveChannelSettings(bool SaveAdvanceConfig)
        {
            if (SaveAdvanceConfig)
            {
                SaveChannelSettings();
            }
            else
            {
                PressureChannelSettings.SaveGeneralConfig(this.SN, this.PMChannelSettings);
            }

        }

        /// <summary>
        /// Switches the host serial port rate behind the dispatcher. The asynchronous dispatcher's
        /// received buffer is cleared first, which discards bytes received at the old rate. Returns
        /// false, leaving the port unchanged, for other dispatcher types or a non-serial client.
        /// </summary>
        protected bool SetCommClientBaudRate(XmasCE.Comm.Dispatcher.IDispatcher dispacther, int baudRate)
        {
            XmasCE.Comm.Core.iSerialCommClient serialClient = null;
            if (dispacther is AsciiDispatcher)
            {
                AsciiDispatcher asciiDispatcher = (dispacther as AsciiDispatcher);
                serialClient = asciiDispatcher.Client as XmasCE.Comm.Core.iSerialCommClient;
            }
            else if (dispacther is AsyncAsciiDispatcher)
            {
                AsyncAsciiDispatcher asciiDispatcher = (dispacther as AsyncAsciiDispatcher);
                asciiDispatcher.ClearReceived();
                serialClient = asciiDispatcher.Client as XmasCE.Comm.Core.iSerialCommClient;
            }
            if (serialClient != null)
            {
                serialClient.Client.BaudRate = baudRate;
                return true;
            }
            return false;
        }

        /// <summary>
        /// SELMETRA models never change rate. The host port switches only after the module
        /// acknowledges, and a version query then confirms the link. A DPI400 whose SetBaudRate
        /// fails falls through to SetBaudRateOld. If the check fails, the host stays at the new
        /// rate and false is returned.
        /// </summary>
        public bool ChangeBaudRate(int baudrate)
        {
            if (Model == PressureModelCategory.SELMETRA700 || Model==PressureModelCategory.SELMETRA750)
            {
                return false;
            }
            string value;
            if (Model == PressureModelCategory.DPI400 && PMCommands.SetBaudRate(baudrate))
            {
                SetCommClientBaudRate(Dispatcher, baudrate);
                if (PMCommands.GetFirmwareVersion(out value))
                    return true;
            }
            else if (PMCommands.SetBaudRateOld(baudrate))
            {
                SetCommClientBaudRate(Dispatcher, baudrate);
                if (PMCommands.GetFirmwareVersion(out value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tries each host rate in order and returns the first that answers, or 0 if none does. At
        /// 9600 the SELMETRA750 query and a short SELMETRA700 handshake are also tried. Any exception
        /// ends the probe with 0.
        /// </summary>
        public int MatchBaudRate()
        {
            try
            {
                string value;
                int index = 0;
                for (; index < BaudRates.Length; index++)
                {
                    SetCommClientBaudRate(Dispatcher, BaudRates[index]);
                    if (PMCommands.GetFirmwareVersion(100, out value))
                    {
                        // Assigning the version here also selects the model.
                        SWVersion = new iVersion(value);
                        return BaudRates[index];
                    }
                    if (BaudRates[index] == 9600 && PMCommands.GetSelmetra750FirmwareVersion(out value))
                    {
                        SWVersion = new iVersion(value);
                        delta_kPa = 0;
                        return BaudRates[index];
                    }
                    if (BaudRates[index] == 9600 && Selmetra700PHandShank(false))
                    {
                        return BaudRates[index];
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Probes the baud rate and, through the SWVersion set during the probe, the model, with
        /// burst mode assumed off. Returns true for any matched rate.
        /// </summary>
        public bool Handshake()
        {
            int baudRate = 0;
            IsBurst = false;
            baudRate = MatchBaudRate();
            return ((baudRate > 0) ? 1 : 0) != 0;
        }

        /// <summary>
        /// Lightweight presence check. SELMETRA700 answers only its Step1 command.
        /// </summary>
        public bool FastHandshank()
        {
            if (Model == PressureModelCategory.SELMETRA700)
            {
                return PMCommands.Step1();
            }
            else
            {
                string value;
                return GetModuleFirmwareVersion(out value);
            }
        }

        public bool  StartBurst()
        {
            // Cleared first so that a failure leaves polled mode. SELMETRA models have no burst mode.
            IsBurst = false;
            if (Model == PressureModelCategory.SELMETRA700 || Model == PressureModelCategory.SELMETRA750)
            {
                return false;
            }
            else if (PMCommands.SetBurstStart())
            {
                IsBurst = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// IsBurst changes only when the stop command succeeds; SELMETRA models leave it as it is.
        /// </summary>
        public bool  StopBurst()
        {
            if (Model == PressureModelCategory.SELMETRA700 ||Model== PressureModelCategory.SELMETRA750)
            {
                return false;
            }
            else if (PMCommands.SetBurstStop())
            {
                IsBurst = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the barometer reading in the channel unit. For an absolute inner range,
        /// delta_kPa is added in kPa before converting back.
        /// </summary>
        public double GetPressureTypeDelta()
        {
            if (InnerRange.PType == PressureType.Absolute)
            {
                double result = Unit.Convert(BMP.Entity.PV.Value, PRange.Unit, PressureUnit.kPa);
                result += delta_kPa;
                return Unit.Convert(result, BMP.Entity.PUnit, PUnit);
            }
            return Unit.Convert(BMP.Entity.PV.Value, BMP.Entity.PUnit, PUnit);
        }

        /// <summary>
        /// Zeroes only when the reading passes ZeroLimitedMatched, which also stores delta_kPa; on
        /// success the statistics restart. An out-of-limit reading plays the error sound and
        /// returns false without sending a command.
        /// </summary>
        public override bool Zero()
        {
            if (ZeroLimitedMatched)
            {
                if (PMCommands.Zero(this))
                {
                    if (this.DataStatisticFunc != null)
                    {
                        this.DataStatisticFunc.Reset();
                    }
                    return true;
                }
                return false;
            }
            else
            {
                SOLVIZA.Core.Sound.Error();
                return false;
            }
        }
        public override bool CancelZero()
        {
            // The software offset is cleared even if the module command fails.
            delta_kPa = 0;
            return PMCommands.CancelZero();
        }

        /// <summary>
        /// Static supply switch through Gpios.SetExtABEnable; PowerOn and PowerOff always report
        /// true.
        /// </summary>
        public static bool PowerOn()
        {
            Core.Platform.Gpios.SetExtABEnable(true);
            return true;
        }
        public static bool PowerOff()
        {
            Core.Platform.Gpios.SetExtABEnable(false);
            return true;
        }
        private Selmetra700PHelper selmetra700PHelper;
        public bool Selmetra700PHandShank()
        {
            return Selmetra700PHandShank(true);
        }
        /// <summary>
        /// State machine for the SELMETRA700 handshake; any failed step moves to 100 and returns
        /// false. Step1 must answer twice, Step2 loads normalisation constants, Step4 the SN and
        /// version, and Step6 the range. The full form then reads the Step8 constants and the
        /// coefficient matrix, and builds the range and variables in case 18.
        /// </summary>
        public bool Selmetra700PHandShank(bool allSteps)
        {
            string version;
            if (!allSteps)
            {
                // In the short form, a module that answers the SELMETRA750 query is not treated as
                // SELMETRA700.
                if (PMCommands.GetSelmetra750FirmwareVersion(out version))
                {
                    return false;
                }
            }

            int status = 0;
            while (true)
            {
                switch (status)
                {
                    case 0:
                        status = PMCommands.Step1() ? 1 : 100;
                        break;
                    case 1:
                        status = PMCommands.Step1() ? 2 : 100;
                        break;
                    case 2:
                        int Tk_PCB_u16, Pk_PCB_u16, PK_ASIC_u16, Pk_ASIC_u16, Reserved_u16;
                        status = PMCommands.Step2(out Tk_PCB_u16, out  PK_ASIC_u16, out Pk_PCB_u16, out  Pk_ASIC_u16, out  Reserved_u16) ? 3 : 100;
                        // Each 16-bit value is scaled to a fraction; for example, 32768 / 65535 is
                        // about 0.5. These are written even when Step2 fails, but the machine then
                        // stops.
                        selmetra700PHelper.Pknull = Pk_ASIC_u16 / 65535d;
                        selmetra700PHelper.Tkrough = Tk_PCB_u16 / 65535d;
                        selmetra700PHelper.Tknull = PK_ASIC_u16 / 65535d;
                        selmetra700PHelper.Pkrough = Pk_PCB_u16 / 65535d;
                        break;
                    case 3:
                        status = PMCommands.Step3() ? 4 : 100;
                        break;
                    case 4:
                        iVersion swVersion;
                        string sn;
                        status = PMCommands.Step4(out  sn, out swVersion) ? 5 : 100;
                        // Trailing NUL characters are trimmed from the SN.
                        SN = sn.Trim('\0');
                        SWVersion = swVersion;
                        // The SWVersion assignment above has just set Model from the version
                        // category. Any model other than SELMETRA700 aborts here.
                        status = Model == PressureModelCategory.SELMETRA700 ? status : 100;
                        break;
                    case 5:
                        status = PMCommands.Step5() ? 6 : 100;
                        break;
                    case 6:
                        float lower, upper;
                        int unit;
                        PressureType type;
                        string accuracy;
                        status = PMCommands.Step6(out lower, out upper, out unit, out type, out accuracy) ? 7 : 100;
                        if (status == 7)
                        {
                            PressureUnit pressureUnit = Units.GetUnitById(unit) as PressureUnit;
                            this.Accuracy = accuracy;
                            int digitLower, digitUpper;
                            GetDigitLimits(this, SWVersion, out digitLower, out digitUpper);
                            // The over-range bounds are 5% beyond the nominal range: -1 to 20
                            // gives -1.05 and 21. An absolute range never gets a negative lower
                            // bound.
                            double overLower = lower * 1.05;
                            double overUpper = upper * 1.05;
                            if (type == PressureType.Absolute && overLower < 0)
                                overLower = 0;

                            InnerRange = new TPressureRange("", digitUpper, Math.Round(lower, 7), Math.Round(upper, 7), pressureUnit, accuracy, overLower, overUpper, digitUpper,
                                type);
                        }
                        break;
                    case 7:
                        // Success with allSteps goes to 8. Success without it goes to -1, which
                        // the default case ends with true, leaving the constants, coefficients and
                        // display range unloaded. Failure goes to 100.
                        status = PMCommands.Step7() ? allSteps ? 8 : -1 : 100;
                        break;
                    case 8:
                        float k, b, divpa, divpt, subpa, subpt;
                        status = PMCommands.Step8(out k, out b, out divpa, out divpt, out subpa, out subpt) ? 9 : 100;
                        selmetra700PHelper.K = k;
                        selmetra700PHelper.B = b;
                        selmetra700PHelper.PDivide = divpa;
                        selmetra700PHelper.TDivide = divpt;
                        selmetra700PHelper.Psubstract = subpa;
                        selmetra700PHelper.TSubstract = subpt;
                        break;
                    case 9:
                        status = PMCommands.Step9() ? 10 : 100;
                        break;
                    case 10:
                        int matrixRows, matrixColumns;
                        string coeffStr;
                        int flag;
                        status = PMCommands.Step10(out matrixRows, out matrixColumns, out  coeffStr, out flag) ? 11 : 100;
                        selmetra700PHelper.matrixRows = matrixRows;
                        selmetra700PHelper.matrixColumns = matrixColumns;
                        List<double> coeffs = new List<double>();
                        int comm = 33;
                        int firstParam = 5;
                        // Coefficients come four per request, so rows × columns / 4 is rounded up:
                        // a 3 × 5 matrix takes 4 requests. Zero coefficients are dropped. The
                        // command code runs 33, 1, 97, 65, 33 and so on, the parameter 5, 7, 9 and
                        // so on, and any failed request returns false.
                        for (int i = 0; i < (matrixRows * matrixColumns) / 4d; i++)
                        {
                            double coeff0, coeff1, coeff2, coeff3;
                            if (PMCommands.StepGetCoeff(comm, firstParam, out coeff0, out coeff1, out coeff2, out coeff3))
                            {
                                if (coeff0 != 0)
                                    coeffs.Add(coeff0);
                                if (coeff1 != 0)
                                    coeffs.Add(coeff1);
                                if (coeff2 != 0)
                                    coeffs.Add(coeff2);
                                if (coeff3 != 0)
                                    coeffs.Add(coeff3);
                                comm = (comm - 32 < 0 ? 'a' : comm - 32);
                                firstParam += 2;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        selmetra700PHelper.SetCoeffMatric(coeffStr, coeffs.ToArray());
                        status = 18;
                        break;
                    case 18:
                        SetOverrangeLimits(InnerRange);
                        // Name is the range text, or the upper value followed by the unit when
                        // that text is longer than 20 characters.
                        Name = InnerRange.ToString().Length > 20 ? string.Format("{0}{1}", InnerRange.URV, InnerRange.Unit) : (InnerRange.ToString());
                        PRange = new TPressureRange(InnerRange);
                        this.SensorRawVar = new TPressureVar(InnerRange);
                        this.SensorTrimmedVar = new TPressureVar(PRange);
                        this.FilterVar = new TPressureVar(PRange);
                        this.TaredVar = new TPressureVar(PRange);
                        this.ScaledVar = new TVar(PRange);
                        this.PV = this.SV = this.TaredVar;
                        delta_kPa = 0;
                        return true;
                    case 100:
                        return false;
                    default:
                        return true;
                }
            }
        }
        public event OnModuleStatusChangedEventHandler OnModuleStatusChanged;
        /// <summary>
        /// Maps the function type to a module type; any other function type gives None.
        /// </summary>
        public override ModuleType ModuleType
        {
            get
            {
                ModuleType moduletype = SOLVIZA.Module.Base.ModuleType.None;
                switch (FunctionType)
                {
                    case FunctionType.MicroExtenalPressure:
                        moduletype = ModuleType.MicroExtenalPressure;
                        break;
                    case FunctionType.MicroIntegratedPressure:
                        moduletype = ModuleType.MicroIntegratedPressure;
                        break;
                    case FunctionType.BareExternalPressure:
                        moduletype = ModuleType.BareExternalPressure;
                        break;
                    default:
                        break;
                }
                return moduletype;
            }
        }
        public XmasCE.Comm.Dispatcher.IDispatcher Dispatcher
        {
            get
            {
                return PMCommands.Dispatcher;
            }
        }
        private string sn;//模块SN
        public string SN
        {
            get
            {
                return sn;
            }
            protected set
            {
                sn = value;
            }
        }
        private iVersion swVersion;//模块固件版本
        /// <summary>
        /// Setting the version also re-derives Model, factory calibration and the quartz flag
        /// through SetPressureModuleFeatures, so code that reads Model depends on a version having
        /// been assigned first.
        /// </summary>
        public virtual iVersion SWVersion
        {
            get
            {
                return swVersion;
            }
            set
            {
                swVersion = value;
                SetPressureModuleFeatures(this, value);
            }
        }
        private iVersion hwVersion;//模块硬件版本
        public virtual iVersion HWVersion
        {
            get
            {
                return hwVersion;
            }
            private set
            {
                hwVersion = value;
            }
        }
        private ModuleStatus moduleStatus;
        /// <summary>
        /// OnModuleStatusChanged is raised only on a real change. Moving to UnInitialized or
        /// OffLine clears InnerRange first, so a later connection must reload the range.
        /// </summary>
        public virtual ModuleStatus ModuleStatus
        {
            get
            {
                return moduleStatus;
            }
            protected set
            {
                if (moduleStatus != value)
                {
                    moduleStatus = value;
                    if (moduleStatus == ModuleStatus.UnInitialized || moduleStatus == ModuleStatus.OffLine)
                        InnerRange = TPressureRange.Empty;
                    if (OnModuleStatusChanged != null)
                        OnModuleStatusChanged(this, value);
                }
            }
        }
        public virtual SOLVIZA.Module.Base.IChannel[] Channels
        {
            get { return new SOLVIZA.Module.Base.IChannel[] { this }; }
        }
        public override bool IsOnline
        {
            get
            {
                return this.ModuleStatus == ModuleStatus.OnLine;
            }
            protected set
            {
                // true maps to OnLine and false to OffLine; this setter never produces
                // UnInitialized.
                this.ModuleStatus = value ? ModuleStatus.OnLine : ModuleStatus.OffLine;
            }
        }
        public IChannel Channel
        {
            get { return this; }
        }
        /// <summary>
        /// Builds the auto-range manager from the module's sub-ranges, in kPa. Dual-range modules
        /// also get the callback that sends range selections to the module. Selection index 128 is
        /// then applied, which the display text and the dual-range callback treat as automatic.
        /// Nothing changes when GetMultiRanges fails.
        /// </summary>
        protected void InitializeMultiRanges(int digitUpper)
        {
            bool isDualModule;
            TPressureRange[] rawAutoRanges;
            if (GetMultiRanges(digitUpper, out rawAutoRanges, out isDualModule))
            {
                RawAutoRanges = rawAutoRanges;
                AutoRangeManager = PressureMultiRangeManager.CreateManager(rawAutoRanges, PressureUnit.kPa);
                if (isDualModule)
                {
                    AutoRangeManager.CallBack = OnDualRangeModuleRangeChanged;
                }
                if (AutoRangeManager != null)
                    AutoRangeManager.OnMultiRangeModuleRangeChanged += AutoRangeManager_OnMultiRangeModuleRangeChanged;
                AutoRangeManager.SetSelectRanges(128);
            }
        }
        protected void AutoRangeManager_OnMultiRangeModuleRangeChanged()
        {
            TriggerOnAutoPressureRangeChanged();
        }
        /// <summary>
        /// Unhooks and destroys the manager, which returns SetProcessValues to the fixed limits.
        /// </summary>
        protected void UninitializeMultiRanges()
        {
            if (AutoRangeManager != null)
            {
                AutoRangeManager.OnMultiRangeModuleRangeChanged -= AutoRangeManager_OnMultiRangeModuleRangeChanged;
                AutoRangeManager.DistoryManager();
                AutoRangeManager = null;
                RawAutoRanges = null;
            }
        }
        /// <summary>
        /// Index 0 or 1 fixes the module on that range with automatic switching off, 128 turns
        /// automatic switching on, and any other index is ignored.
        /// </summary>
        private void OnDualRangeModuleRangeChanged(int index)
        {
            if (index == 0 || index == 1)
            {
                PMCommands.SetDualRangeModuleAutoRangeEnable(false);
                PMCommands.SetTargetIndexRange(index);
            }
            else if (index == 128)
            {
                PMCommands.SetDualRangeModuleAutoRangeEnable(true);
            }
        }
        /// <summary>
        /// Initialisation state machine: quartz sensors are first put into absolute mode (state 1),
        /// then the SN is read (10), then the range (20). A step that leaves the state unchanged is
        /// retried, and the fourth failure in a row returns false. On success the zero offset is
        /// cleared, the manufacture date is read, the display range and variables are built and the
        /// reading rate is applied.
        /// </summary>
        public virtual bool Initialize()
        {
            int status = 0;
            int previousStatus = status;
            int TwiceCount = 0;
            const int sucessfulSigns = Int32.MaxValue;
            while (true)
            {
                switch (status)
                {
                    case 0:
                        {
                            if (IsQuartzSensor)
                                status = 1;
                            else
                                status = 10;
                            break;
                        }
                    case 1:
                        {
                            PressureType workMode = PressureType.Invaild;
                            if (PMCommands.GetQuartzSensorWorkMode(out workMode))
                            {
                                if (workMode == PressureType.Absolute)
                                    status = 10;
                                else if (PMCommands.SetQuartzSensorWorkMode(PressureType.Absolute))
                                    status = 10;
                            }
                            break;
                        }
                    case 10:
                        {
                            // GetSN writes straight into the sn field behind SN.
                            if (GetSN(out sn))
                                status = 20;
                            break;
                        }
                    case 20:
                        {
                            float lower;
                            float upper;
                            int unit;
                            PressureType type;
                            string accuracy;
                            if (GetRange(out lower, out upper, out unit, out type, out accuracy))
                            {
                                PressureUnit pressureUnit = Units.GetUnitById(unit) as PressureUnit;
                                this.Accuracy = accuracy;
                                int digitLower, digitUpper;
                                GetDigitLimits(this, SWVersion, out digitLower, out digitUpper);
                                double overLower = lower * 1.05;
                                double overUpper = upper * 1.05;
                                if (type == PressureType.Absolute && overLower < 0)
                                    overLower = 0;
                                InnerRange = new TPressureRange("", digitUpper, Math.Round(lower, 7), Math.Round(upper, 7), pressureUnit, accuracy, overLower, overUpper, digitUpper, type);
                                SetOverrangeLimits(InnerRange);
                                status = sucessfulSigns;
                                Name = InnerRange.ToString().Length > 20 ? string.Format("{0}{1}", upper, Units.GetUnitById(unit)) : (InnerRange.ToString());
                                InitializeMultiRanges(digitUpper);
                            }
                            // For DPI400 the module clock is set on every pass through this step,
                            // whether or not the range read succeeded.
                            if (Model == PressureModelCategory.DPI400)
                            {
                                PMCommands.SetRTC(DateTimeEx.Now);
                            }
                            break;
                        }
                }
                if (status == sucessfulSigns)
                {
                    break;
                }
                else
                {
                    if (previousStatus == status)
                    {
                        // Post-increment: the old count first exceeds 2 on the fourth consecutive
                        // unchanged state.
                        if (TwiceCount++ > 2)
                            return false;
                    }
                    else
                    {
                        TwiceCount = 0;
                        previousStatus = status;
                    }
                }

            }
            delta_kPa = 0;
            string date;
            PMCommands.GetMFRDate(this, out date);
            MFRDate = date;
            this.PRange = new TPressureRange(InnerRange);
            this.SensorRawVar = new TPressureVar(InnerRange);
            this.SensorTrimmedVar = new TPressureVar(PRange);
            this.FilterVar = new TPressureVar(PRange);
            this.TaredVar = new TPressureVar(PRange);
            this.ScaledVar = new TVar(PRange);
            this.PV = this.SV = this.TaredVar;
            InitPMRate();
            return true;
        }
        public void SetModuleStatus(ModuleStatus status)
        {
            ModuleStatus = status;
        }
        /// <summary>
        /// Maps the version category to Model by substring, in this order. "DPS-EX" is tested
        /// before "DPS" because it contains it. "DS-01" also gives DPI400, an empty category DPI130
        /// and any other DPI150, so "CDP" becomes DPI150 and "PMK2005" PMK. Factory calibration is
        /// off for DPI130, DPI150 before 1.2, PMK before 1.3 and the SELMETRA and APM models.
        /// DPI150 major 3, 4 or 8 is a quartz sensor with 7 inner digits; all others get 6.
        /// </summary>
        private void SetPressureModuleFeatures(PressureModule pm, iVersion swVersion)
        {
            if (pm == null || swVersion == null)
                return;
            if (swVersion.Category.IndexOf("DPS-EX") != -1)
            {
                pm.Model = PressureModelCategory.DPI400;
            }
            else if (swVersion.Category.IndexOf("DPS") != -1)
            {
                pm.Model = PressureModelCategory.DPS;
            }
            else if (swVersion.Category.IndexOf("PMK") != -1)
            {
                pm.Model = PressureModelCategory.PMK;
            }
            else if (swVersion.Category.IndexOf("273") != -1)
            {
                pm.Model = PressureModelCategory.PC273;
            }
            else if (swVersion.Category.IndexOf("SELMETRA750") != -1)
            {
                pm.Model = PressureModelCategory.SELMETRA750;
            }
            else if (swVersion.Category.IndexOf("SELMETRA-700") != -1)
            {
                pm.Model = PressureModelCategory.SELMETRA700;
            }
            else if (swVersion.Category.IndexOf("AmetekAPM") != -1)
            {
                pm.Model = PressureModelCategory.APM;
            }
            else if (swVersion.Category.IndexOf("DS-01") != -1)
            {
                pm.Model = PressureModelCategory.DPI400;
            }
            else if (String.IsNullOrEmpty(swVersion.Category))
            {
                pm.Model = PressureModelCategory.DPI130;
            }
            else
            {
                pm.Model = PressureModelCategory.DPI150;
            }

            if (pm.Model == PressureModelCategory.DPI130 ||
                (pm.Model == PressureModelCategory.DPI150 && (swVersion.Major == 1 && swVersion.Minor < 2)))
            {
                pm.IsFactoryCalibrationEnable = false;
            }
            else if (pm.Model == PressureModelCategory.PMK &&
                (swVersion.Major == 1 && swVersion.Minor < 3))
            {
                pm.IsFactoryCalibrationEnable = false;
            }
            else if (pm.Model == PressureModelCategory.SELMETRA750 || pm.Model == PressureModelCategory.SELMETRA700 || pm.Model == PressureModelCategory.APM)
            {
                pm.IsFactoryCalibrationEnable = false;
            }
            else
                pm.IsFactoryCalibrationEnable = true;

            if (pm.Model == PressureModelCategory.DPI150 &&
                (swVersion.Major == 3 || swVersion.Major == 4 || swVersion.Major == 8))
            {
                pm.IsQuartzSensor = true;
                if (pm.InnerRange != null)
                    TRange.SetDigits(pm.InnerRange, 7);
            }
            else
            {
                pm.IsQuartzSensor = false;
                if (pm.InnerRange != null)
                    TRange.SetDigits(pm.InnerRange, 6);
            }
        }
        /// <summary>
        /// Display digit bounds default to 4 and 6. A percent accuracy of 0.01 or finer raises the
        /// upper bound to 7: "0.01%" gives 7, "0.02%" gives 6, and an unparsable value keeps 6.
        /// Quartz DPI150 versions always get 7 and are flagged as quartz here as well.
        /// </summary>
        private void GetDigitLimits(PressureModule pm, iVersion swVersion, out int digitLower, out int digitUpper)
        {
            digitLower = 4;
            digitUpper = 6;
            if (pm == null || swVersion == null)
                return;
            if (!string.IsNullOrEmpty(Accuracy) && Accuracy.Length > 0 && Accuracy.Substring(Accuracy.Length - 1) == "%")
            {
                try
                {
                    if (double.Parse(Accuracy.TrimEnd('%')) <= 0.01)
                    {
                        digitUpper = 7;
                    }
                }
                catch
                {

                }
            }
            if (pm.Model == PressureModelCategory.DPI150 &&
                (swVersion.Major == 3 || swVersion.Major == 4 || swVersion.Major == 8))
            {
                pm.IsQuartzSensor = true;
                digitLower = 4;
                digitUpper = 7;
            }
        }
        /// <summary>
        /// SELMETRA750 uses its own range command; every other model uses the common one.
        /// </summary>
        private bool GetRange(out float lower, out float upper, out int pressureUnitId, out PressureType type, out string accuracy)
        {
            lower = upper = float.NaN;
            pressureUnitId = 0;
            type = PressureType.Gauge;
            accuracy = string.Empty;
            accuracy = "----";
            if (Model == PressureModelCategory.SELMETRA750)
                return PMCommands.GetSelmetra750Range(out lower, out upper, out pressureUnitId, out type, out accuracy);
            else
                return PMCommands.GetRange(out lower, out upper, out pressureUnitId, out type, out accuracy);
        }
        /// <summary>
        /// SELMETRA750 uses its own SN command; the common command receives the model.
        /// </summary>
        public bool GetSN(out string sn)
        {
            sn = string.Empty;
            if (Model == PressureModelCategory.SELMETRA750)
                return PMCommands.GetSelmetra750SN(out sn);
            else
                return PMCommands.GetSerialNumber(Model, out sn);
        }
        /// <summary>
        /// SELMETRA700 has no temperature command, so it returns NaN and false.
        /// </summary>
        public bool GetModuleTemperature(out float temperatrue)
        {
            temperatrue = 0;
            if (Model == PressureModelCategory.SELMETRA700)
            {
                temperatrue = float.NaN;
                return false;
            }
            else if (Model == PressureModelCategory.SELMETRA750)
                return PMCommands.GetSelmetra750Temperature(out temperatrue);
            else
                return PMCommands.GetModuleTemperature(out temperatrue);
        }
        /// <summary>
        /// Tries the common version query, then the SELMETRA750 one, so FastHandshank answers for
        /// either kind of module.
        /// </summary>
        public bool GetModuleFirmwareVersion(out string value)
        {
            value = string.Empty;
            if (PMCommands.GetFirmwareVersion(out value))
                return true;
            else if (PMCommands.GetSelmetra750FirmwareVersion(out value))
                return true;
            return false;
        }
        /// <summary>
        /// Sets up an Ametek APM without a baud probe: fixed version, SN and range read from the
        /// module, 6 digits, over-range limits and display variables, then the polling settings,
        /// the profile config and stabilisation.
        /// </summary>
        public void InitializeAmetekAPMModel()
        {
            // Must come first, because this assignment sets Model to APM, and GetLiveData and
            // SetProcessValues branch on Model. The module then runs polled, like the SELMETRA
            // models.
            SWVersion = new iVersion("AmetekAPM", 0, 0, 0, 0);

            PMCommands.GetAmetekAPMSN(3, out sn);
            PType = PressureType.Gauge;
            Accuracy = string.Empty;
            float lower, upper;
            int pressureUnitId;
            string accuracy = string.Empty;
            PressureType type = PressureType.Gauge;
            PMCommands.GetAmetekAPMRange(out lower, out upper, out pressureUnitId, out type, out accuracy);
            InnerRange = new TPressureRange(6, lower, upper, Units.GetUnitById(pressureUnitId) as PressureUnit, accuracy, type);
            SetOverrangeLimits(InnerRange);
            PRange = new TPressureRange(InnerRange);
            Name = "AmetekAPM";

            this.SensorRawVar = new TPressureVar(InnerRange);
            this.SensorTrimmedVar = new TPressureVar(PRange);
            this.FilterVar = new TPressureVar(PRange);
            this.TaredVar = new TPressureVar(PRange);
            this.ScaledVar = new TVar(PRange);
            this.PV = this.SV = this.TaredVar;

            _retryCount = 5;
            _runnigPollingInterval = 100;
            IsBurst = false;
            delta_kPa = 0;
            SetConfig(this.ProfileConfig);
            Start();
        }

        #region IModule 成员

        /// <summary>
        /// 38400 for every model except DPI150 majors 3 and 8, which stay at 4800.
        /// </summary>
        public int RunningBaudRate
        {
            get
            {
                int rate = 38400;
                switch (Model)
                {
                    case PressureModelCategory.DPI150:
                        if (SWVersion.Major == 3 || SWVersion.Major == 8)
                            rate = 4800;
                        break;
                }
                return rate;
            }
        }

        public int MaxFailerCount
        {
            get
            {
                return _retryCount;
            }
        }

        public int RunningPollingInterval
        {
            get
            {
                return _runnigPollingInterval;
            }
        }

        /// <summary>
        /// Always true; no command is sent here, and the probing happens in Handshake.
        /// </summary>
        public bool DoHandShake()
        {
            return true;
        }

        /// <summary>
        /// Burst is stopped and the running rate applied before initialization. SELMETRA700 skips
        /// Initialize because its handshake already loaded the range. Returns false when pressure
        /// is disabled on the host.
        /// </summary>
        public bool DoInitialize()
        {
            StopBurst();
            ChangeBaudRate(RunningBaudRate);    // 切换到正常工作的波特率
            if (this.Model == PressureModelCategory.SELMETRA700)
            {
                return true;
            }
            else if (SOLVIZA.Core.Settings.SOLVIZAHost.PressureEnable)
            {
                return Initialize();
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// SELMETRA models run polled with 5 retries. Other models with burst get 15 retries at 100
        /// ms; without burst they get 3 retries at 330 ms, polled.
        /// </summary>
        public bool DoConnect()
        {
            if (this.Model == PressureModelCategory.SELMETRA700 || this.Model == PressureModelCategory.SELMETRA750)
            {
                _retryCount = 5;
                _runnigPollingInterval = 100;
                IsBurst = false;
                SetConfig(this.ProfileConfig);
                Start();
            }
            else
            {
                _retryCount = 15;
                _runnigPollingInterval = 100;
                if (!PMCommands.SetBurstStart())
                {
                    _retryCount = 3;
                    _runnigPollingInterval = 330;
                    IsBurst = false;
                }
                else
                {
                    IsBurst = true;
                }
                Start();
                SetConfig(this.ProfileConfig);
            }
            return true;
        }
        /// <summary>
        /// 4800 is the first rate MatchBaudRate tries, so the next probe starts on a matching port
        /// setting.
        /// </summary>
        public bool DoOfflineWork()
        {
            Stop();
            SetCommClientBaudRate(this.Dispatcher, 4800);
            return true;
        }
        #endregion

        #region IExternalChannel 成员

        /// <summary>
        /// Explicit interface member that forwards to the public DoOnlineWork.
        /// </summary>
        bool IExternalChannel.DoOnlineWork()
        {
            return this.DoOnlineWork();
        }
        #endregion
    }
}
