/*
 * Drives one 0–25 mA current source device over a serial link, acting as both the module and its
 * only channel. The channel host walks it through IExternalChannel: DoInitialize sets the default
 * baud rate, stops burst upload and reads versions and serial number; DoConnect tries burst upload
 * and tunes the retry count and polling interval; DoOnlineWork reads live data into the process
 * variables and relays slope state; DoOfflineWork stops outputs. Every StartOutput overload ends
 * in InternalSetTargetValue, which sends the set-point and arms a target-arrival timer. Output
 * changes and that timer are serialized through OutputLocker.
 */
using System;
using System.Drawing;
using System.Text;
using System.IO.Ports;
using System.Threading;
using XmasCE.Application.Core;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.Protocols.Cppi;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Output;
using XmasCE.IO.Log;
using XmasCE.Conversion;
using SOLVIZA.Module.Testing;


namespace SOLVIZA.Module.CurrentOutput
{
	/// <summary>
	/// Implements the module, external channel, output and source-value roles in one object.
	/// </summary>
	public class CurrentOutputModule : BaseChannel, IModule, IExternalChannel, IOutputable, IGetSourceValue
	{
		public const int RunningBaudRate = 9600;
		public const byte Address = 1;
		public const int DefaultBaudRate = 9600;

		public event OnModuleStatusChangedEventHandler OnModuleStatusChanged;

		string sn = string.Empty;
		string deviceType = string.Empty;
		iVersion swVersion = iVersion.Default;
		iVersion hwVersion = iVersion.Default;
		ModuleStatus moduleStatus = ModuleStatus.Unknown;
		/// <summary>
		/// Polling interval in ms and allowed failure count; DoConnect overwrites both depending on
		/// whether burst upload could be enabled.
		/// </summary>
		int _runnigPollingInterval = 200;
		int _retryCount = 10;
		iSerialCommClient CommClient = null;

		public IDispatcher Dispatcher
		{
			get
			{
				if (Commands != null)
					return Commands.Dispatcher;
				return null;
			}
		}

		public override ModuleType ModuleType
		{
			get
			{
				// Only the current input and current output function types map to a module type;
				// any other FunctionType reports Unknown.
				ModuleType ret = ModuleType.Unknown;
				switch (FunctionType)
				{
					case FunctionType.CurrentInput:
						ret = ModuleType.CurrentInput;
						break;
					case FunctionType.CurrentOutput:
						ret = ModuleType.CurrentOutput;
						break;
				}
				return ret;
			}
		}

		public string SN
		{
			get { return this.sn; }
			set { this.sn = value; }
		}

		public string DeviceType
		{
			get { return this.deviceType; }
			set { this.deviceType = value; }
		}

		public virtual iVersion SWVersion
		{
			get { return swVersion; }
			set { this.swVersion = value; }
		}

		public virtual iVersion HWVersion
		{
			get { return hwVersion; }
		}

		public ModuleStatus ModuleStatus
		{
			get { return moduleStatus; }
			protected set
			{
				// The event fires only on an actual change, so setting the same status twice
				// raises nothing.
				if (moduleStatus != value)
				{
					moduleStatus = value;
					if (this.OnModuleStatusChanged != null)
						this.OnModuleStatusChanged(this, value);
				}
			}
		}

		/// <summary>
		/// The module is its own single channel, so both Channels and Channel return this instance.
		/// </summary>
		public virtual IChannel[] Channels { get { return new IChannel[] { this }; } }

		public IChannel Channel { get { return this; } }

		public override bool IsOnline
		{
			get { return this.ModuleStatus == ModuleStatus.Online; }
		}

		public bool Initialize()
		{
			// Each device query must succeed in turn; the first failure returns false and leaves
			// ModuleStatus as it was. Only the device-type read may fail without effect.
			if (!StopBurst())
				return false;

			if (!Commands.GetFirmwareVersion(out swVersion))
			{
				return false;
			}

			if (!Commands.GetHardwareVersion(out hwVersion))
				return false;

			if (!Commands.GetSerialNumber(out sn))
				return false;
			
			Commands.GetDeviceType(out deviceType);

			// Fixed 0–25 mA range with 6 digits. The process variables are rebuilt from it, and TV,
			// FV, PV and SV share TaredVar.
			InnerRange = new Common.TRange("", 6, 0, 25, ElectricUnit.mA, string.Empty, 6);

			this.Range = new Common.TRange(InnerRange);
			this.SensorRawVar = new TVar(InnerRange);
			this.SensorTrimmedVar = new TVar(Range);
			this.FilterVar = new TVar(Range);
			this.TaredVar = new TVar(Range);
            this.ScaledVar = new TVar(Range);
			this.TV = this.FV = this.PV = this.SV = TaredVar;
			this.Name = InnerRange.RangeText;

			// Initialize itself never sets Online; in this class any other status change goes
			// through SetModuleStatus.
			ModuleStatus = ModuleStatus.Handshaked;
			return true;
		}


		public int MaxFailerCount
		{
			get { return this._retryCount; }
		}

		public int RunningPollingInterval
		{
			get { return _runnigPollingInterval; }
		}

		void IExternalChannel.SetModuleStatus(ModuleStatus status)
		{
			ModuleStatus = status;
		}

		bool IExternalChannel.DoHandShake()
		{
			// No handshake exchange is made; the device is first queried in DoInitialize through
			// Initialize.
			return true;
		}


		bool IExternalChannel.DoInitialize()
		{
			// The results of these two calls are ignored; the StopBurst inside Initialize is the
			// one whose failure counts.
			ChangeBaudRate(DefaultBaudRate);
			StopBurst();
			return this.Initialize();
		}

		bool IExternalChannel.DoConnect()
		{
			// Burst mode is tried first with a 100 ms upload period, 15 allowed failures and 100
			// ms polling; if the device refuses auto upload it falls back to plain polling every
			// 330 ms with 3 allowed failures. The profile configuration is applied either way and
			// the method always reports success.
			this._retryCount = 15;
			this._runnigPollingInterval = 100;
			IsBurst = true;
			if (!Commands.SetAutoUpload(true, true, 100))
			{
				this._retryCount = 3;
				this._runnigPollingInterval = 330;
				IsBurst = false;
			}
			SetConfig(ProfileConfig); 
			return true;
		}

		bool IExternalChannel.DoOnlineWork()
		{
			return OnRunning();
		}

		bool IExternalChannel.DoOfflineWork()
		{
			StopAllOutputs();
			// DefaultBaudRate - 4800 gives 4800 with the default of 9600; only the local port
			// speed changes, no command goes to the device.
			SetCommClientBaudRate(Commands.Dispatcher, DefaultBaudRate-4800);
			return true;
		}
		
		public event OnTargetChangedEventHandler OnTargetChanged;
        public event OnCurrentOutputOutputTypeChangedEventHandler OnChannelOutputTypeChanged;

        public override ChannelType ChannelType
        {
            get { return ChannelType.CurrentOutput; }
        }

        public override bool IsCanMeasure { get { return false; } }

        public override bool IsCanSource { get { return true; } }
        
        public CurrentOutputCommands Commands { get; private set; }

        public CurrentOutPutLiveData LiveData { get; private set; }

        public override string ItemText
        {
            get { return this.Range != null ? Range.RangeText : string.Empty; }
        }

		/// <summary>
		/// Set by OnRunning whenever the board reports a new source type or slope stage, state or
		/// cycle count; an AutoResetEvent releases one waiter per Set.
		/// </summary>
		public AutoResetEvent BoardSlopeStateFresh_ResetEvent
		{
			get { return _BoardSlopeStateFresh_ResetEvent; }
		}

        /// <summary>
        /// Chooses how GetLiveData reads: the newest pushed telegram when true, an explicit request
        /// when false.
        /// </summary>
        public bool IsBurst { get; private set; }

        public byte SourceMode
        {
            get;
            protected set;
        }

        public override ChannelSettings ChannelSettings
        {
            get
            {
                // Created on first access from this channel and the serial number, then cached; a
                // first access before Initialize uses the empty serial number.
                if (_channelSettins == null)
                {
                    _channelSettins = CurrentOutputChannelSettings.GetElectricChSettings(this, sn);
                }
                return _channelSettins;
            }
        }

        public CurrentOutputChannelSettings CurrentOutputChannelSettings
        {
            get
            {
                return (CurrentOutputChannelSettings)ChannelSettings;
            }
        }

        public int LivedataInterval
        {
            get { return livedataInterval; }
        }

		public CurrentOutputModule(Guid id, string name, FunctionType funcType, Image normal, Image active, iSerialCommClient client)
			: base(id, name, funcType, normal, active)
		{
			// The commands object is bound to the given client and fixed device address 1; most
			// device traffic in this class goes through it.
			Commands = new CurrentOutputCommands(client, Address);
			InnerRange = new Common.TRange("", 6, 0, 25, ElectricUnit.mA, string.Empty, 6);
			Range = new Common.TRange(InnerRange);
			SourceMode = 0;
			SensorRawVar = new TVar(ElectricUnit.mA, 6, 2);
			SensorTrimmedVar = new TVar(ElectricUnit.mA, 6, 2);
			FilterVar = new TVar(ElectricUnit.mA, 6, 2);
			TaredVar = new TVar(ElectricUnit.mA, 6, 2);
			// Until Initialize rebuilds them from the range, the variables carry mA with 6 digits
			// and 2 decimals, and ScaledVar has no unit.
			ScaledVar = new TVar(XmasCE.Application.Core.Unit.Empty, 0, 0);
			TV = FV = PV = SV = TaredVar;
			// Only step and slope output are offered; filter, stability, tare, statistics and
			// scaling stay off.
			FilterSupport = false;
			StableSupport = false;
			TareSupport = false;
			StatisticSupport = false;
			ScaleSupport = false;
			StepSupport = true;
			SlopeSupport = true;

			IsExitAutoStep = IsExitSlope = false;

			// The slope-capable manager is created once here; its output type changes are
			// re-raised as OnChannelOutputTypeChanged.
			_OutputManagerEntity = new OutputManagerWithSlope(this);
			OutputManagerEntity.OnOutputTypeChanged += new OnOutputTypeChangedEventHandler(OutputManagerEntity_OnOutputTypeChanged);
		}

		public bool StartBurst()
		{
			// Auto upload uses the LivedataInterval period (200 by default); IsBurst changes only
			// when the device accepts the command.
			if (Commands.SetAutoUpload(true, true, LivedataInterval))
			{
				IsBurst = true;
				return true;
			}
			return false;
		}

		public bool StopBurst()
		{
			if (Commands.SetAutoUpload(false, true, LivedataInterval))
			{
				IsBurst = false;
				return true;
			}
			return false;
		}

		public override TXferFunction TxferFunc
		{
			get { return _tXferFunction; }
		}

		public virtual bool SetProcessValues(params double[] processValues)
		{
			// Only the first value is used, so the array must hold at least one element; raw,
			// trimmed, filtered and tared variables all get the same reading, and because TV, FV,
			// PV and SV share TaredVar they update too.
			if (this.SensorRawVar != null)
				TVar.SetValue(this.SensorRawVar, processValues[0], Unit);
			if (this.SensorTrimmedVar != null)
				TVar.SetValue(this.SensorTrimmedVar, processValues[0], Unit);

			double value = processValues[0];

			TVar.SetValue(this.FilterVar, value, Unit);
			TVar.SetValue(this.TaredVar, value, Unit);
			// Tared-variable listeners are notified before the general process-value event.
			TriggerOnTaredVarChanged(this.TaredVar);
			TriggerOnProcessValueChanged();
			return true;
		}


        void ChannelSetting_OnChFuncItemConfigChanged(FeatureType item)
        {
            ScaleConfig scaleConfig;
            // Only the Scale feature is handled; for any other item the settings are still saved.
            switch (item)
            {
                case FeatureType.Scale:
                    scaleConfig = ChannelSettings.ScaleConfig;
                    if (scaleConfig != null && scaleConfig.ScaleEnable)
                    {
                        // Scaling on: a transfer function is built from the config and ScaledVar
                        // takes its output unit, digits and decimals; a textual unit is renamed to
                        // the configured name. Statistics are reset in both branches.
                        _tXferFunction = new TStandardXferFunction(scaleConfig);
                        Unit unit = Units.GetUnitById(scaleConfig.OutputUnitID);
                        if (unit is TextualUnit)
                            unit.Name = scaleConfig.OutputUnitName;

                        TVar.SetUnit(ScaledVar, unit,scaleConfig.OutputDigits,scaleConfig.OutputDecimals);
                        this.DataStatisticFunc.Reset();
                    }
                    else
                    {
                        // Scaling off: the transfer function is dropped and ScaledVar mirrors
                        // TaredVar's unit and format.
                        this._tXferFunction = null;
                        TVar.SetUnit(ScaledVar, TaredVar.Unit, TaredVar.Digits,TaredVar.Decimals);
                        DataStatisticFunc.Reset(); 
                    }
                    TriggerOnChannelUnitChanged(ScaledVar.Unit);
                    // The feature state sent is true only while a transfer function exists.
                    TriggerOnChannelFeatureStateChanged(item, _tXferFunction != null);
                    break;
                default:
                    break;
            }
            SaveChannelSettings();
        }
		#region Add New
		private CurrentOutputChannelSettings _channelSettins = null;
		AutoResetEvent _BoardSlopeStateFresh_ResetEvent = new AutoResetEvent(false);
		#endregion
		#region Old
		int livedataInterval = 200;

		protected TXferFunction _tXferFunction = null;
        #endregion
        #region Testing support
		public event OnProcessOutputStatusChangedEventHandler OnProcessOutputStatusChanged;
		public event OnTargetArrivalChangedEventHandler OnTargetArrivalChanged;
		public event OnSlopeStatusChangedEventHandler OnSlopeStatusChanged;
		object _OutputLocker = new object();
		OutputManagerWithSlope _OutputManagerEntity = null;
		TargetArrivalTimer _TargetArrivalTmr = null;
		bool _TargetArrived = false;
		double _target = 0;
		double _targetInDisplayUnit = 0;
		AutoResetEvent suspendRunningEvent = new AutoResetEvent(false);
		Thread tRunning = null;
		volatile bool bExitRunningThread = false;
		int prePollingInterval = 200;
		int pollingInterval = 200;
		/// <summary>
		/// Toggles between 0 and 1 after each successful live-data read; in polling mode every
		/// other request passes true to Commands.GetLiveData.
		/// </summary>
		int _runFlag = 0;

		public void TriggerOnProcessOutputStatusChanged(IOutputable output, OnTargetArrivalChangedEventHandler preAction, OnTargetArrivalChangedEventHandler currentAction)
		{
			if (OnProcessOutputStatusChanged != null)
			{
				// Raised only when the arrival callback changes, for example from none to a dwell
				// callback; repeated starts with the same callback stay silent.
				if (currentAction != preAction)
					OnProcessOutputStatusChanged(output, OutputManagerEntity.IsAutoStepOutput);
			}
		}
		void OutputManagerEntity_OnOutputTypeChanged(IOutputable channel, OutputType currentType, OutputType preType)
		{
			TriggerOnChannelOutputTypeChanged(currentType);
		}
		private void TriggerOnChannelOutputTypeChanged(OutputType type)
		{
            if (OnChannelOutputTypeChanged != null)
                OnChannelOutputTypeChanged(type);
		}
		public void TriggerOnTargetArrivalChanged(bool isArrived, ref bool isStop)
		{
			if (OnTargetArrivalChanged != null)
				OnTargetArrivalChanged(this, isArrived, ref isStop);
		}

		public void TriggerOnSlopeStatusChanged(SourceType outputType,byte slopeStage, byte slopeState, uint cycleCount)
		{
			if (OnSlopeStatusChanged != null)
				OnSlopeStatusChanged(this.FunctionType, outputType, slopeStage,slopeState, cycleCount);
		}

		public object OutputLocker
		{
			get { return _OutputLocker; }
		}

        public OutputManager OutputManagerEntity
        {
            get { return _OutputManagerEntity; }
        }

		protected TargetArrivalTimer TargetArrivalTmr
		{
			get
			{
				// Double-checked creation under OutputLocker, so concurrent first callers share
				// one timer.
				if (_TargetArrivalTmr == null)
				{
					lock (_OutputLocker)
					{
						if (_TargetArrivalTmr == null)
							_TargetArrivalTmr = new TargetArrivalTimer(this);
					}
				}
				return _TargetArrivalTmr;
			}
		}

		public bool TargetArrived
		{
			get { return _TargetArrived; }
			protected set
			{
				// On each change listeners are told first, then the timer is started on arrival or
				// stopped otherwise.
				if (_TargetArrived != value)
				{
					_TargetArrived = value;
					bool isStop = false;
					if (OnTargetArrivalChanged != null)
						OnTargetArrivalChanged(this, _TargetArrived, ref isStop);
					if (_TargetArrived)
						TargetArrivalTmr.Start();
					else
						TargetArrivalTmr.Stop();
				}
			}
		}

		public double Target
		{
			get { return _target; }
			protected set
			{
				// Only a changed value raises OnTargetChanged; the value is the one returned by
				// CalculateOutputValue.
				if (_target != value)
				{
					_target = value;
					if (OnTargetChanged != null)
						OnTargetChanged(this, value);

				}
			}
		}

		public double TargetInDisplayUnit
		{
			get { return _targetInDisplayUnit; }
			protected set
			{
				if (_targetInDisplayUnit != value)
				{
					_targetInDisplayUnit = value;
				}
			}
		}

		public bool IsExitAutoStep
		{
			get;
			set;
		}

		public bool IsExitSlope
		{
			get;
			set;
		}

		public bool StartOutput(double tartgetValue)
		{
			return StartOutput(tartgetValue, null, false);
		}

		public bool StartOutput(double tartgetValue, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick)
		{
			return StartOutput(tartgetValue, delaySec, targetDelayArrivedTick, null, false);
		}

		public bool StartOutput(double targetValue, Unit unit, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick)
		{
			return StartOutput(targetValue, unit, delaySec, targetDelayArrivedTick, null, false);
		}

		public bool StartOutput(double tartgetValue, bool isRawValue)
		{
			return StartOutput(tartgetValue, isRawValue, null, false);
		}

		public bool StartOutput(double targetValue, ChannelConfig config, bool noSave)
		{
			return StartOutput(targetValue, -1, null, config, noSave);
		}

		public bool StartOutput(double targetValue, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick, ChannelConfig config, bool noSave)
		{
			return InternalSetTargetValue(targetValue, delaySec, false, targetDelayArrivedTick, config, noSave);
		}

		public bool StartOutput(double targetValue, Unit unit, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick, ChannelConfig config, bool noSave)
		{
			double outputTaregetValue = 0f;
			if (unit == null)
			{
				return InternalSetTargetValue(targetValue, delaySec, false, targetDelayArrivedTick, config, noSave);
			}
			else if (unit.Convert(targetValue, this.Range.Unit, out outputTaregetValue))
			{
				return InternalSetTargetValue(outputTaregetValue, delaySec, false, targetDelayArrivedTick, config, noSave);
			}
			return false;
		}

		public bool StartOutput(double targetValue, bool isRawValue, ChannelConfig config, bool noSave)
		{
			return InternalSetTargetValue(targetValue, -1, isRawValue, null, config, noSave);
		}

		public bool StartOutput(TestingPoint testPoints)
		{
			if (testPoints != null)
			{
				// An illegal point value falls back to the current Target, which is then passed
				// with the point's unit, dwell time and callback.
				return StartOutput(testPoints.Point.IsIllegalValue ? Target : (double)testPoints.Point, testPoints.PointUnit, testPoints.DwellTimeSeconds, testPoints.TargetDelayArrivedTick, null, false);
			}
			return false;
		}

		public virtual double CalculateOutputValue(double outputValueInDisplayUnit, ChannelConfig config, out double amptitude, out double frequency)
		{
			// The base implementation sends the display value unchanged with zero amplitude and
			// frequency; subclasses can map it differently.
			amptitude = frequency = 0;
			return outputValueInDisplayUnit;
		}

        protected virtual bool InternalSetTargetValue(double value, int delaySec, bool isRawValue, OnTargetArrivalChangedEventHandler targetDelayArrivedTick, ChannelConfig config, bool noSave)
		{
			lock (OutputLocker)
			{
				// A running slope owns the output, so a fixed set-point is refused while
				// IsSlopeOutput is true.
				if (OutputManagerEntity.IsSlopeOutput)
				{
					return false;
				}

				// The previous callback is kept so the status event below fires only if the
				// callback actually changes.
				OnTargetArrivalChangedEventHandler preAction = TargetArrivalTmr.TargetArrivalTick;

				// The timer is cleared and stopped before the device is told anything, so an old
				// dwell cannot fire during the switch.
				TargetArrivalTmr.Reset(-1, null);
				TargetArrivalTmr.Stop();

				double amplitude = 0;
				double frequency = 0;
				double actValue = CalculateOutputValue(value, config, out amplitude, out frequency);
				
                // Item 0 is set with mode 1 for a raw value and 0 otherwise; the value goes to the
                // device as a float.
                if (Commands.SetSourceItem((byte)0, (isRawValue ? (byte)1 : (byte)0), NumericConverter.ConvertToFloat(actValue)))
				{
					// Cleared directly, without the event, so the TargetArrived = true below
					// always sees a change, raises OnTargetArrivalChanged and starts the timer
					// even when the previous target had already arrived.
					_TargetArrived = false;

					// The config is applied only after the device accepted the value.
					if (config != null) 
                        OnConfigChanged(config, noSave);

					Target = actValue;
					TargetInDisplayUnit = value;
					TargetArrivalTmr.Reset(delaySec,
										targetDelayArrivedTick);
					TargetArrived = true;
					TriggerOnProcessOutputStatusChanged(this, preAction, TargetArrivalTmr.TargetArrivalTick);
					return true;
				}
				// On failure the requested callback is compared with the previous one.
				TriggerOnProcessOutputStatusChanged(this, preAction, targetDelayArrivedTick);
				return false;
			}
		}

		public bool StopOutput()
		{
			lock (OutputLocker)
			{
				// Only the arrival timer is cleared; the device keeps its current output, unlike
				// CloseOutput.
				TargetArrivalTmr.Reset(-1, null);
                if (OnProcessOutputStatusChanged != null)
                {
                    OnProcessOutputStatusChanged(this, false);
                }
			}
			return true;
		}

		public virtual bool CloseOutput()
		{	

			lock (OutputLocker)
			{
				TargetArrivalTmr.Reset(-1, null);

				Target = 0;

				// The device output is set to 0 with the current SourceMode; Target is already 0
				// even if this command fails.
				bool ret = Commands.SetSourceItem(0, this.SourceMode, 0);

				if (ret)
				{
					if (OnProcessOutputStatusChanged != null)
                    	{
                        	OnProcessOutputStatusChanged(this, false);
                    	}
				}
				return ret;
			}

		}

		public bool PauseProcessOutput()
		{
			lock (OutputLocker)
			{
				// Same timer reset as StopOutput but without a status event.
				TargetArrivalTmr.Reset(-1, null);
			}
			return true;
		}

		public bool StopAllOutputs()
		{
			bool ret = true;
			lock (OutputLocker)
			{
				// The way to stop depends on the manager's output type: slope and limit variation
				// stop the slope, other types stop auto-step, and with no output the source is
				// closed.
				OutputType type = OutputManagerEntity.Type;
				if (type == OutputType.Slope || type == OutputType.LimitVariation)
				{
					OutputManagerWithSlope man = (OutputManagerWithSlope)OutputManagerEntity;
					ret = man.StopSlope();
                    // Online, the slope status is cleared only if the device accepted the stop;
                    // offline it is cleared regardless of StopSlope's result.
                    if (IsOnline)
                    {
                        if (ret)
	                    {
	                        man.OnModuleSlopeStatusChanged(SourceType.SourceOff, 0, 0, 0);
	                        man.Type = OutputType.None;
	                    }
                    }
                    else
                    {
                        man.OnModuleSlopeStatusChanged(SourceType.SourceOff, 0, 0, 0);
                        man.Type = OutputType.None;
                    }
				}
                else if (type != OutputType.None)
					ret = OutputManagerEntity.StopAutoStep();
                else ret = CloseOutput();

			}
			return ret;
		}
		#endregion New

		public virtual bool StartSlope(SlopeConfig slopeConfig)
		{
		    return Commands.StartSlope(slopeConfig);
		}

		public bool PauseSlope()
		{
			// Slope state codes used here: 1 pauses, 2 continues and 3 stops.
			return Commands.SetSlopeState(1);
		}

		public bool ContinueSlope()
		{
			// If the board already reports the source off, continuing restarts the slope from the
			// saved slope configuration.
			if(LiveData.SourceType == SourceType.SourceOff)
				return StartSlope(ChannelSettings.SlopeConfig);
			return Commands.SetSlopeState(2);
		}

		public bool StopSlope()
		{
		    // With the source already off no command is sent; only the manager's slope status is
		    // reset to off.
		    if (LiveData.SourceType == SourceType.SourceOff)
		    {
		        OutputManagerWithSlope ol = (OutputManagerWithSlope)this.OutputManagerEntity;
		        if (ol != null)
		        {
		            ol.OnModuleSlopeStatusChanged(SourceType.SourceOff, 0, 0, 0);
		            return true;
		        }
		        return false;
		    }
            LogHelper.WriteDebug(typeof(CurrentOutputModule), "ww");
            return Commands.SetSlopeState(3);
		}

		protected bool SetCommClientBaudRate(IDispatcher dispacther, int baudRate)
		{
			iSerialCommClient comClient = null;
			// Both dispatcher types expose a serial client; the async one also clears its received
			// data before the port speed changes. Returns false when neither yields a serial
			// client.
			if (dispacther is iCppiV2Dispatcher)
			{
				iCppiV2Dispatcher tmpDispatcher = dispacther as iCppiV2Dispatcher;
				comClient = tmpDispatcher.Client as iSerialCommClient;
			}
			else if (dispacther is AsyncICppiV2Dispatcher)
			{
				AsyncICppiV2Dispatcher tmpDispatcher = dispacther as AsyncICppiV2Dispatcher;
				tmpDispatcher.ClearReceived();
				comClient = tmpDispatcher.Client as iSerialCommClient;
			}
			if (comClient != null)
			{
			    comClient.Client.BaudRate = baudRate;
				return true;
			}
			return false;
		}

		public bool ChangeBaudRate(int baudrate)
		{
			// The port is opened if needed so the baud-rate command can go out.
			if (!(Commands.Dispatcher as AsyncICppiV2Dispatcher).Client.IsOpen)
			{
				(Commands.Dispatcher as AsyncICppiV2Dispatcher).Client.Connect();
			}

			// Order matters: the device is told the new rate, with two stop bits, while the port
			// still runs at the old rate, gets 100 ms, and only then is the local port switched;
			// the result is always true.
			Commands.SetBaudrate(baudrate, StopBits.Two);
              Thread.Sleep(100);
			SetCommClientBaudRate(this.Dispatcher, baudrate);
			return true;
		}

		public void GetSourceValue(out TValue outputValue, out Unit outputUnit, out bool isAbsolutePressure)
		{
		    // During a slope the live PV is reported since the target keeps moving; otherwise the
		    // last requested target in display units, both with PV's decimals and unit.
		    if (OutputManagerEntity.IsSlopeOutput)
		    {
		        outputValue = new TValue(base.PV.Value, base.PV.Decimals);
		    }
		    else
		    {
                outputValue = new TValue(TargetInDisplayUnit, base.PV.Decimals);
		    }
			outputUnit = base.PV.Unit;
			isAbsolutePressure = false;
		}

		public string GetDiagnosisCode()
		{
			// The result begins with 1 if any diagnosis flag is set, else 0, followed by each set
			// flag's code in fixed order. Example: AD_PWR_ERR and AD1_TMP_ERR give "1,203,206,"
			// which the trim turns into "1,203,206"; with no flags "0," becomes "0".
			StringBuilder sbCode = new StringBuilder();
			string state = "0";
			
			if(LiveData.DiagnosisData.D_3V_ERR)
			{
				state = "1";
				sbCode.Append("201,");
			}
			
			if(LiveData.DiagnosisData.AD_PWR_ERR)
			{
				state = "1";
				sbCode.Append("203,");
			}
			
			if(LiveData.DiagnosisData.AD_REF_ERR)
			{
				state = "1";
				sbCode.Append("204,");
			}
			
			if(LiveData.DiagnosisData.AD1_REF_DET_ERR)
			{
				state = "1";
				sbCode.Append("205,");
			}
			
			if(LiveData.DiagnosisData.AD1_TMP_ERR)
			{
				state = "1";
				sbCode.Append("206,");
			}
			
			if(LiveData.DiagnosisData.AD1_DLDO_PSM_ERR)
			{
				state = "1";
				sbCode.Append("208,");
			}
			
			if(LiveData.DiagnosisData.AD1_ALDO_PSM_ERR)
			{
				state = "1";
				sbCode.Append("209,");
			}
			
			string code = state + "," + sbCode.ToString();
			return code.Trim(new char[]{','});
		}
		/// <summary>
		/// 获得 本设备异常数据状态码
		/// </summary>
		/// <returns></returns>
		public string GetExceptionCode()
		{
			// Same format with codes 301 and 302: both flags set gives "1,301,302"; none gives
			// "0".
			StringBuilder sbCode = new StringBuilder();
			string state = "0";
			
			if(LiveData.Power24VError)
			{
				state = "1";
				sbCode.Append("301,");
			}
			
			if(LiveData.STM32Error)
			{
				state = "1";
				sbCode.Append("302,");
			}
			
			string code = state + "," + sbCode.ToString();
			return code.Trim(new char[]{','});
		}

        bool OnRunning()
        {
            // The flag is read once so the request and the later toggle use the same value.
            int runFlag = _runFlag;
            CurrentOutPutLiveData liveData;
            SourceType preSourceType = SourceType.SourceOff;
            byte preSlopeStage = 0;
            byte preSlopeState = 0;
            uint preSlopeCycleCount = 0;
            bool isSourceTypeChanged = false;
            if (GetLiveData(runFlag, out liveData))
            {
                // Previous values come from the old LiveData before it is replaced.
                preSourceType = LiveData.SourceType;
                preSlopeStage = LiveData.SlopeStage;
                preSlopeState = LiveData.SlopeState;
                preSlopeCycleCount = LiveData.SlopeCount;
                isSourceTypeChanged = false;

                LiveData = liveData;
                // A change counts if the source type differs, or during a ramp if stage, state or
                // cycle count differs; a ramp moving from stage 1 to 2 notifies the slope manager,
                // while a steady ramp does not.
                if (preSourceType != LiveData.SourceType
                    || (LiveData.SourceType == SourceType.SourceRamp && (preSlopeStage != LiveData.SlopeStage || preSlopeState != LiveData.SlopeState || preSlopeCycleCount != LiveData.SlopeCount)))
                    isSourceTypeChanged = true;
                SetProcessValues(LiveData.SourceValue);
                OutputManagerWithSlope os = ((IOutputable)this).OutputManagerEntity as OutputManagerWithSlope;
                if (os != null && isSourceTypeChanged)
                {
                    this.BoardSlopeStateFresh_ResetEvent.Set();
                    os.OnModuleSlopeStatusChanged(LiveData.SourceType, LiveData.SlopeStage, LiveData.SlopeState, LiveData.SlopeCount);
                }
                // Only a successful read flips the flag, so a failed poll repeats the same request
                // next time.
                _runFlag = runFlag == 0 ? 1 : 0;
                return true;
            }
            return false;
        }

		private bool GetLiveData(int runFlag, out CurrentOutPutLiveData liveData)
		{
			try
			{
                // In burst mode the newest pushed telegram is parsed, and one with bad status
                // falls through to return false; otherwise a request is made, its flag alternating
                // with runFlag.
                if (IsBurst)
                {
                	AsyncICppiV2Dispatcher icppi = (AsyncICppiV2Dispatcher)Commands.Dispatcher;
                    iCppiV2Telegram telegram = icppi.ReadLastBurstData();
                    if (iCppiV2Telegram.IsStatusOk(telegram))
                        return CurrentOutPutLiveData.Parse(telegram.Block, out liveData);
                }
                else
                    return Commands.GetLiveData(runFlag == 0, out liveData);
			}
			catch (Exception ex)
			{
                // Exceptions are logged at info level and reported as a failed read with default
                // data.
                XmasCE.IO.Log.LogHelper.WriteInfo(typeof(CurrentOutputModule), ex.StackTrace);
			}
			liveData = default(CurrentOutPutLiveData);
			return false;
		}
		public int PollingInterval
		{
			get { return pollingInterval; }
			private set
			{
				// The old interval is kept only when it was positive, so 0 or a negative value
				// never becomes prePollingInterval.
				if (pollingInterval > 0)
					prePollingInterval = pollingInterval;
				pollingInterval = value;
			}
		}

		public int RunMode { get; set; }
	}
}
