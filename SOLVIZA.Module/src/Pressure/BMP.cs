/*
 * Provides the built-in barometer as one shared pressure channel. The Entity property creates the
 * single instance on first use under a lock, and the private constructor fixes its identity and an
 * hPa range with most channel features switched off. Initialize must run before readings are
 * applied, because it creates the variables that SetProcessValues writes. Start launches a
 * background thread that reads the BMP388 sensor through GetLiveData at the polling interval,
 * stores the latest BMPLiveData and pushes its six values into SetProcessValues, which raises the
 * change events. SetConfig changes unit, pressure type and digits, then saves the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using XmasCE.Application.Core;
using XmasCE.Comm.Dispatcher;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using XmasCE.IO.Log;
using SOLVIZA.Core.Platform.BMP;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Resources;
using SOLVIZA.Module.BaseChannels;

namespace SOLVIZA.Module.Pressure
{
    public class BMP : PressureModule
    {
        private static object syncObject = new object();

        /// <summary>
        /// volatile keeps the double-checked lock in Entity from handing other threads a partly
        /// constructed instance.
        /// </summary>
        private static volatile BMP entity = null;

        private BMPLiveData bm;

        public static BMP Entity
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both saw null from creating two instances.
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                        {
                            entity = new BMP();
                        }
                    }
                }

                return entity;
            }
        }

        public override bool IsCanSource
        {
            get
            {
                return false;
            }
        }

        public override bool ZeroEnable
        {
            get
            {
                return false;
            }
        }

        public BMPLiveData BMPLivedata
        {
            get => bm;
            private set => bm = value;
        }

        public override Dictionary<Unit, bool> UnitOptions
        {
            get
            {
                // Recomputed from the current PRange on every read, so it follows unit and range
                // changes made by SetConfig.
                return UnitSelectHelp.GetAValidWithoutCustomPressureUnits(PRange.PUnit, PRange.LRV, PRange.URV, PRange.DigitsLimit);
            }
        }

        AutoResetEvent _LiveDataRunningEvent = new AutoResetEvent(false);

        Thread tRunning = null;
        bool bExitRunningThread = false;

        Thread tUpdating = null;
        bool bExitUpdatingThread = false;

        int prePollingInterval = 1000;
        /// <summary>
        /// Both start at 1000 ms. pollingInterval is the wait between reads, and prePollingInterval
        /// is the value a resume returns to.
        /// </summary>
        int pollingInterval = 1000;

        private BMP() : base(new Guid("00000000-0064-0001-0000-000000000036"), "ATM", FunctionType.InternalAtmosphere, ImagesManager.Channel.Barotemer, ImagesManager.Channel.Barotemer_White, null, null, 1, false)
        {
            InnerRange = new TPressureRange(6, 300, 1250, PressureUnit.hPa, string.Empty, PressureType.Atm);
            PRange = new TPressureRange(6, 300, 1250, PressureUnit.hPa, string.Empty, PressureType.Atm);

            FilterSupport = false;
            StableSupport = false;
            TareSupport = false;
            StatisticSupport = false;
            ScaleSupport = false;
            StepSupport = false;
            SlopeSupport = false;
        }

        public override bool Initialize()
        {

            // Status becomes Ready before any sensor access; a failing sensor is reported only
            // later, when the reading thread sets Disconnected.
            ModuleStatus = ModuleStatus.Ready;

            SN = BMP388.GetSerialnumber();
            // An empty or null serial number falls back to the fixed text BMP388.
            if (string.IsNullOrEmpty(SN))
                SN = "BMP388";

            InnerRange = new TPressureRange(string.Empty, 6, 100, 1250, PressureUnit.hPa, string.Empty, -1 * 0.032542 * 0.85, 1.2 * 0.85, 7, PressureType.Atm);
            // Replaces the range set in the constructor. Every variable below is created from this
            // PRange, so they all share its unit and digits.
            PRange = new TPressureRange(InnerRange);

            TRange.SetUnit(PRange, Units.GetUnitById(PMChannelSettings.UnitID));
            SensorRawVar = new TPressureVar(PRange);
            SensorTrimmedVar = new TPressureVar(PRange);
            TV = new TPressureVar(PRange);
            FV = new TPressureVar(PRange);
            TaredVar = new TPressureVar(PRange);

            // PV and SV refer to the same object as TaredVar, so writing the tared value updates
            // all three.
            PV = SV = TaredVar;

            TemperatureVar = new TVar(Units.GetUnitById(SystemSettings.TempUnitID), 4, 2);
            return true;
        }

        public override bool SetProcessValues(PressureType dataPType, params double[] processValues)
        {
            // At least six values are needed, in this order: raw, trimmed, TV, FV, target and
            // temperature. Null or fewer values return false before any variable is touched, and
            // extra values are ignored.
            if (processValues == null || processValues.Length < 6)
                return false;

            PressureType trimmentPtype = (SensorTrimmedVar as TPressureVar).PType;
            if (SensorRawVar != null)
                TVar.SetValue(SensorRawVar, processValues[0], PressureUnit.kPa);

            if (SensorTrimmedVar != null)
                TVar.SetValue(SensorTrimmedVar, processValues[1], PressureUnit.kPa);

            if (TV != null)
                TVar.SetValue(TV, processValues[2], PressureUnit.kPa);

            if (FV != null)
                TVar.SetValue(FV, processValues[3], PressureUnit.kPa);

            // Only the target value is converted, from the caller's pressure type to the trimmed
            // variable's type, before it becomes the tared value. The other pressures are stored
            // as kPa directly.
            double targetValue = processValues[4];
            targetValue = Helper.PTypeConvert(targetValue, PressureUnit.kPa, dataPType, trimmentPtype);
            TVar.SetValue(TaredVar, targetValue, PressureUnit.kPa);

            TVar.SetValue(TemperatureVar, processValues[5], TemperatureUnit.C);

            // Both events fire only after every variable is written, so handlers see one complete
            // set of values.
            TriggerOnTaredVarChanged(TaredVar);
            TriggerOnProcessValueChanged();

            return true;
        }

        public void SetTemperatureUnit(TemperatureUnit unit)
        {
            // The unit is also written to SystemSettings, the same setting Initialize reads to
            // build TemperatureVar.
            SystemSettings.TempUnitID = unit.Id;
            TVar.SetUnit(TemperatureVar, unit, 4, 2);
        }

        public override bool SetUnit(Unit targetUnit)
        {
            return base.SetUnit(targetUnit);
        }

        public override bool SetConfig(ChannelConfig config)
        {
            bool result = false;
            bool saveAdvanceConfig = false;

            // A config that is not a PressureConfig returns false and changes nothing.
            PressureConfig cf = config as PressureConfig;
            PressureChannelSettings ps = (PressureChannelSettings)ChannelSettings;

            if (cf != null)
            {
                ps.UnitID = cf.UnitID;
                ps.PType = cf.PType;
                ps.Digits = cf.Digits;
                TPressureRange.SetPUnitAndPType(PRange, (PressureUnit)Units.GetUnitById(ps.UnitID), ps.PType, InnerRange);//范围

                TRange.SetDigits(PRange, ps.Digits);

                //Tare测量
                TVar.SetUnit(TaredVar, PRange.Unit, PRange.Digits, PRange.Decimals);
                // 100 is used as the atmosphere value when no GetAtmosphere delegate is set;
                // otherwise the delegate's result goes to SetPType.
                double atm = 100;
                if (GetAtmosphere != null)
                    atm = GetAtmosphere.Invoke();
                TPressureVar.SetPType(TaredVar as TPressureVar, PRange.PType, atm);

                TriggerOnChannelConfigChanged(CurrentConfig);

                // saveAdvanceConfig stays false on every path through this method.
                SaveChannelSettings(saveAdvanceConfig);

                result = true;
            }
            return result;
        }

        #region 测试线程（读bmp传感器数据）

        int PollingInterval
        {
            get
            {
                return pollingInterval;
            }
            set
            {
                // Only a positive current interval is remembered, so suspending twice cannot
                // overwrite the saved value with -1. Example: at 1000, Suspend gives pre 1000 and
                // current -1, and Resume sets 1000 again.
                if (pollingInterval > 0)
                    prePollingInterval = pollingInterval;
                pollingInterval = value;
            }
        }

        public void Start()
        {
            // Does nothing while a thread reference exists; Stop clears it so that a later Start
            // can create a new thread.
            if (tRunning == null)
            {
                bExitRunningThread = false;
                tRunning = new Thread(OnLiveDataRunning);
                tRunning.IsBackground = true;
                tRunning.Priority = ThreadPriority.AboveNormal;

                Helper.SetThreadAffinity(tRunning);
                tRunning.Start();
            }
        }

        public void Stop()
        {
            try
            {
                // Setting the event wakes a thread blocked in WaitOne. Join then waits at most 200
                // ms, and any exception is swallowed.
                _LiveDataRunningEvent.Set();
                bExitRunningThread |= true;

                if (tRunning != null)
                {
                    tRunning.Abort();
                    tRunning.Join(200);
                }
            }
            catch { }
            finally
            {
                tRunning = null;
            }
        }

        /// <summary>
        /// An interval of -1 makes WaitOne wait with no timeout, and resetting the event keeps the
        /// loop blocked until ResumeLiveDataRunning sets it.
        /// </summary>
        private void SuspendLiveDataRunning() { PollingInterval = -1; _LiveDataRunningEvent.Reset(); }

        private void ResumeLiveDataRunning() { PollingInterval = prePollingInterval; _LiveDataRunningEvent.Set(); }

        private void OnLiveDataRunning()
        {
            int failerCount = 0;
            BMPLiveData liveData = new BMPLiveData();
            while (!bExitRunningThread)
            {
                if (GetLiveData(out liveData))
                {
                    // A success resets the failure count but does not set ModuleStatus back to
                    // Ready.
                    failerCount = 0;
                    BMPLivedata = liveData;
                    SetProcessValues(PType, new double[] { BMPLivedata.PressureRaw, BMPLivedata.PressureProduce, BMPLivedata.PressureMulti, BMPLivedata.PressureOffset, BMPLivedata.Pressure, BMPLivedata.Temperature });
                }
                else
                {
                    failerCount++;
                }

                // After 30 consecutive failed reads, the module is marked Disconnected and
                // counting restarts. At the default 1000 ms interval, that is about 30 seconds
                // plus read time.
                if (failerCount >= 30)
                {
                    failerCount = 0;
                    ModuleStatus = ModuleStatus.Disconnected;
                }

                // Waits for the polling interval or until Stop or ResumeLiveDataRunning sets the
                // event, whichever comes first.
                _LiveDataRunningEvent.WaitOne(pollingInterval, false);
            }
        }

        public bool GetLiveData(out BMPLiveData liveData)
        {
            // On a failed read, the out value is a BMPLiveData with every value 0 and the method
            // returns false.
            liveData = new BMPLiveData();
            float rawValue, produceValue, multiValue, offsetValue, atmValue, temperature;
            if (BMP388.ReadValue(out rawValue, out produceValue, out multiValue, out offsetValue, out atmValue, out temperature))
            {
                liveData = new BMPLiveData(rawValue, produceValue, multiValue, offsetValue, atmValue, temperature);
                return true;
            }
            return false;
        }
        #endregion
    }
}
