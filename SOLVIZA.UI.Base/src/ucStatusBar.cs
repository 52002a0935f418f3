/*
 * Shows the top status bar: clock, battery, Bluetooth, 24 V loop power, two external module slots
 * (A and B), a notification button and a lock icon. Two lazily built instances exist: the main bar
 * from Entity and a second one from SDCEntity, marked by IsSDCStatusBar. The constructor
 * subscribes to clock, power, Bluetooth, exception, snapshot, screen lock and external module
 * events, and calls each handler once with the current state so the display starts in step. Most
 * handlers marshal their work through UIHelper.UIThread and pass a second delegate that
 * unsubscribes their event group. Alarms and prompts blink by letting a timer swap an icon between
 * its image and null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.BGM111;
using SOLVIZA.Module;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM;
using XmasCE.Application.Core;
using XmasCE.Application.ExceptionV2;
using XmasCE.IO.Log;
using XmasCE.OS;
using SOLVIZA.Windows.Forms;

using System.Text;

using XmasCE.Application;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Windows;
using SOLVIZA.Core;
using SOLVIZA.Core.Power;
using SOLVIZA.Resources;
using XmasCE.IO.Profile;
using SOLVIZA.Core.Settings;
using XmasCE.Conversion;
using SOLVIZA.UI.Components.PopupForms;

namespace SOLVIZA.UI.Base
{
	/// <summary>
	/// Status bar control for 480 by 50 pixels. Tapping it, or any child that forwards clicks,
	/// opens the control centre as a modal dialog.
	/// </summary>
	public class ucStatusBar : ucUserControl
	{
		/// <summary>
		/// True only for the instance built by SDCEntity. It decides which bar shows the snapshot
		/// shutter form and which singleton a tap is marshalled to.
		/// </summary>
		public bool IsSDCStatusBar
		{
			get
			{
				return _IsSDCStatusBar;
			}
		}

		private bool _IsSDCStatusBar = false;
		/// <summary>
		/// Guards against opening a second control centre. It is cleared before ShowDialog and set
		/// again after the dialog returns.
		/// </summary>
		private bool isTappedEventEnable = true;
		/// <summary>
		/// Passed on to each control centre opened from a tap, together with the battery and ATM
		/// flags below.
		/// </summary>
		private bool isTappedDateTimeEventEnable = true;
		/// <summary>
		/// Built on the first successful snapshot, then reused. snapTimer hides it again, and
		/// Dispose disposes it.
		/// </summary>
		private ShottingForm snapFomr = null;
		/// <summary>
		/// Runs while module A reports overrange. Each 500 ms tick swaps the indicator between the
		/// alarm image and no image, so the icon blinks once per second.
		/// </summary>
		private Timer ExtAOverrangeTimer = new Timer();
		private Timer ExtBOverrangeTimer = new Timer();
		private Timer _ElectricSourceOutputingTimer = new Timer();
		/// <summary>
		/// Runs while diagnosable exceptions exist, blinking btnNotify every 500 ms.
		/// </summary>
		private Timer btnNotifyPromptTimer = new Timer();
		/// <summary>
		/// One-shot timer that hides the shutter form 300 ms after it is shown.
		/// </summary>
		private Timer snapTimer = null;
		private Timer _ScreenLockPromptTimer=new Timer();
		/// <summary>
		/// Counts the ticks of the lock prompt blink. The tick handler uses it to choose the image
		/// and to decide when to stop.
		/// </summary>
		private int _ScreentLockPromptTickCount = 0;
		private bool isTappedBatteryEventEnable = true;
		private bool _tappedATMEneble = true;

		/// <summary>
		/// Set when the SDC bar is constructed. Dispose clears it together with _SDCStatusBar, so
		/// the next SDCEntity access builds a fresh bar.
		/// </summary>
		static bool _SDCStatusBarCreated = false;
		public static bool SDCStatusBarCreated
		{
			get
			{
				return _SDCStatusBarCreated;
			}
		}
		static object _SDCSyncObject = new object();
		static ucStatusBar _SDCStatusBar = null;
		/// <summary>
		/// Double-checked locking. The inner null test stops two threads that both saw null from
		/// building two bars.
		/// </summary>
		public static ucStatusBar SDCEntity
		{
			get
			{
				if (_SDCStatusBar == null)
				{
					lock(_SDCSyncObject)
					{
						if (_SDCStatusBar == null)
						{
							_SDCStatusBar = new ucStatusBar(true);
						}
					}
				}
				return _SDCStatusBar;
			}
		}

		static object syncObject = new object();
		static ucStatusBar statusBar = null;
		/// <summary>
		/// Same lazy pattern as SDCEntity, for the main bar. Dispose leaves this field as it is.
		/// </summary>
		public static ucStatusBar Entity
		{
			get
			{
				if (statusBar == null)
				{
					lock (syncObject)
					{
						if (statusBar == null)
						{
							statusBar = new ucStatusBar();
						}
					}
				}

				return statusBar;
			}
		}

		private IContainer components = null;

		private ucStatusBar()
			:this(false)
		{ }

		/// <summary>
		/// Layout is suspended while the children are configured, then resumed at the end without a
		/// forced layout pass.
		/// </summary>
		private ucStatusBar(bool isSDCStatusBar)
		{
			InitializeComponent();
			SuspendLayout();

			// Forwarding clicks to the parent makes a tap on any of these children raise this
			// bar's Tapped event.
			lblTime.IsForwardingClickToParent = true;
			this.lblBluetooth.IsForwardingClickToParent = true;
			this.lblExtBIndicator.IsForwardingClickToParent = true;
			this.lblExtAIndicator.IsForwardingClickToParent = true;
			this.btnNotify.IsForwardingClickToParent = true;
			batteryIndicator.IsForwardingClickToParent = true;

			btnLock.IsForwardingClickToParent = true;
			lbl24V.IsForwardingClickToParent = true;
			
			_IsSDCStatusBar = isSDCStatusBar;
			if (_IsSDCStatusBar) _SDCStatusBarCreated = true;

			this.Location = new Point(0,0);

			this.Border = false;
			this.BottomBorder = true;

			this.BackColor = SOLVIZA.Resources.ThemesManager.Theme.StatusBarBackClr;
			this.ForeColor = SOLVIZA.Resources.ThemesManager.Theme.StatusBarForeClr;
			this.batteryIndicator.BackColor = BackColor;

			this.lblBluetooth.Image = ImagesManager.StatusBar.Bluetooth;
			this.lbl24V.Image = ImagesManager.ControlCenter.V24On;
			this.lblExtAIndicator.Image = ImagesManager.StatusBar.ExtASmall;
			((Control)lblExtAIndicator).Visible = false;
			this.lblExtBIndicator.Image = ImagesManager.StatusBar.ExtBSmall;
			((Control)lblExtBIndicator).Visible = false;
			this.btnNotify.Image = ImagesManager.StatusBar.NotifyCenter;

			lblTime.IsForwardingClickToParent = true;
			lblTime.Font = new Font("Arial", 16, FontStyle.Bold);

			this.btnLock.Image = ImagesManager.StatusBar.Lock;
			// Locked comes from the base control. A bar built while the screen is locked shows the
			// lock icon at once.
			this.btnLock.Visible = Locked;

			// Without Bluetooth, its label is hidden and the three icons to its left shift right
			// by 38 px. For example, lbl24V moves from 354 to 392, and its 44 px width then ends
			// at 436, where the Bluetooth label (404 + 32) used to end. Ext A moves from 278 to
			// 316 and Ext B from 316 to 354.
			if (!SOLVIZAHost.BTEnable)
			{
				this.lblBluetooth.Visible = false;
				this.lblExtAIndicator.Left += 38;
				this.lblExtBIndicator.Left += 38;
				this.lbl24V.Left += 38;
			}

			btnNotifyPromptTimer.Interval = 500;
			btnNotifyPromptTimer.Tick += new EventHandler(btnNotifyPromptTimer_Tick);

			snapTimer = new Timer();
			snapTimer.Interval = 300;
			snapTimer.Tick += new EventHandler(this.sanpTimer_Tick);

			ExtAOverrangeTimer.Interval = 500;
			ExtAOverrangeTimer.Tick += new EventHandler(this.extAOverrangeTimer_Tick);

			ExtBOverrangeTimer.Interval = 500;
			ExtBOverrangeTimer.Tick += new EventHandler(this.extBOverrangeTimer_Tick);

			// The prompt handler is assigned, not added. The bar constructed last holds it.
			ScreenLocker.Entity.OnScreentLockPrompt = new SOLVIZA.Windows.OnScreentLockPromptHandler(Entity_OnScreenLockPrompt);

			// Both calls pass true, which subscribes and pushes the current state into the icons.
			RegisterControllerEvents(true);
			RegisterEvents(true);

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Removes every subscription first, so repeated calls never stack duplicate handlers;
		/// removing a handler that was never added has no effect. With initial false it only
		/// unsubscribes. That form is used by the fallback delegates and by Dispose.
		/// </summary>
		private void RegisterEvents(bool initial)
		{
			ElectricityM.Entity.OnLoopPowerEnabledChanged -= new OnLoopPowerEnabledChangedEventHandler(Entity_OnLoopPowerEnabledChanged);
			ExceptionManager.OnExceptionDiagnosingStatusChanged -= ExceptionDiagnosingStatusChanged;
			SystemClock.OnDateTimeChanged -= SystemClock_OnDateTimeChanged;
			PowerManager.OnBatteryStatusInfoChanged -= PowerManager_OnBatteryStatusInfoChanged;
			BLEService.Instance.OnStatusChanged -= new BLEService.OnStatusChangedHandle(Entity_OnBLEStateChanged);
			SOLVIZA.Core.Snapshot.Entity.OnSnapshotStateChanged -= new SOLVIZA.Core.Snapshot.OnSnapshotStateChangedEventHandler(Entity_OnSnapshotStateChanged);
			ScreenLocker.Entity.OnScreenLockChanged -= new OnScreenLockChangedEventHandler(Entity_OnScreenLockChanged);
			if (initial)
			{
				ElectricityM.Entity.OnLoopPowerEnabledChanged += new OnLoopPowerEnabledChangedEventHandler(Entity_OnLoopPowerEnabledChanged);
				// Each subscription is followed by a direct call with the current value, so the
				// icon is right before the first event arrives.
				Entity_OnLoopPowerEnabledChanged(ElectricityM.Entity, ElectricityM.Entity.LoopPowerEnabled);

				ScreenLocker.Entity.OnScreenLockChanged += new OnScreenLockChangedEventHandler(Entity_OnScreenLockChanged);
				SOLVIZA.Core.Snapshot.Entity.OnSnapshotStateChanged += new SOLVIZA.Core.Snapshot.OnSnapshotStateChangedEventHandler(Entity_OnSnapshotStateChanged);

				SystemClock.OnDateTimeChanged += SystemClock_OnDateTimeChanged;
				SystemClock_OnDateTimeChanged(this,DateTimeEx.Now);

				PowerManager.OnBatteryStatusInfoChanged += PowerManager_OnBatteryStatusInfoChanged;
				PowerManager_OnBatteryStatusInfoChanged(null, PowerManager.BatteryInfo);

				// Bluetooth is subscribed only when the host enables it. Otherwise the label stays
				// hidden, as the constructor left it.
				if (SOLVIZAHost.BTEnable)
				{
					BLEService.Instance.OnStatusChanged += new BLEService.OnStatusChangedHandle(Entity_OnBLEStateChanged);
					Entity_OnBLEStateChanged(BLEService.Instance.Status, BLEService.Instance.Status);
				}

				ExceptionManager.OnExceptionDiagnosingStatusChanged += ExceptionDiagnosingStatusChanged;
				// The flag passed is whether the diagnosable exception list currently has any
				// entries.
				ExceptionDiagnosingStatusChanged((ExceptionManager.DiagnosableExceptions.Count > 0));
			}
		}

		/// <summary>
		/// Same remove-then-add pattern for the external modules. Slot A listens to PA, CCA, COA
		/// and BusA; slot B listens to PB, CCB, COB, Serial and BusB. Overrange events are wired
		/// only for PA, PB, CCA and CCB.
		/// </summary>
		private void RegisterControllerEvents(bool isRegister)
		{			
			ExternalModules.Entity.ExtPA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
			ExternalModules.Entity.ExtPB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);
			ExternalModules.Entity.ExtCCA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
			ExternalModules.Entity.ExtCCB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);
			ExternalModules.Entity.ExtCOA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
			ExternalModules.Entity.ExtCOB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);
			ExternalModules.Entity.ExtSerial.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);

			ExternalModules.Entity.ExtBusA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
			ExternalModules.Entity.ExtBusB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);

			ExternalModules.Entity.ExtPB.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(EPMB_OnOverpressureChanged);
			ExternalModules.Entity.ExtPA.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(EPMA_OnOverpressureChanged);
			ExternalModules.Entity.ExtCCA.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(EPMA_OnOverpressureChanged);
			ExternalModules.Entity.ExtCCB.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(EPMB_OnOverpressureChanged);

			if (isRegister)
			{
				ExternalModules.Entity.ExtPA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
				ExternalModules.Entity.ExtPB.OnModuleStatusChanged	+= new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);
				ExternalModules.Entity.ExtCCA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
				ExternalModules.Entity.ExtCCB.OnModuleStatusChanged	+= new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);
				ExternalModules.Entity.ExtCOA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
				ExternalModules.Entity.ExtCOB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);
				ExternalModules.Entity.ExtSerial.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);//加入SerialModule后及时更新状态栏显示
				ExternalModules.Entity.ExtBusA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(Entity_OnExtAOnlineStatusChanged);
				ExternalModules.Entity.ExtBusB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(Entity_OnExtBOnlineStatusChanged);

				// Pushes the current status of the module type reported online in slot A. The
				// default case pushes nothing, so the indicator keeps its hidden state.
				switch (ExternalModules.Entity.ExtA_Online_Type)
				{
					case FunctionType.EXTBUSA: Entity_OnExtAOnlineStatusChanged(ExternalModules.Entity.ExtPA, ExternalModules.Entity.ExtPA.ModuleStatus); break;
					case FunctionType.EXT_CC_A: Entity_OnExtAOnlineStatusChanged(ExternalModules.Entity.ExtCCA, ExternalModules.Entity.ExtCCA.ModuleStatus); break;
					case FunctionType.EXT_CO_A: Entity_OnExtAOnlineStatusChanged(ExternalModules.Entity.ExtCOA, ExternalModules.Entity.ExtCOA.ModuleStatus); break;
					case FunctionType.ExternalFieldbus: Entity_OnExtAOnlineStatusChanged(ExternalModules.Entity.ExtBusA, ExternalModules.Entity.ExtBusA.ModuleStatus); break;
					default: break;
				}

				switch (ExternalModules.Entity.ExtB_Online_Type)
				{
					case FunctionType.EXTBUSB: Entity_OnExtBOnlineStatusChanged(ExternalModules.Entity.ExtPB, ExternalModules.Entity.ExtPB.ModuleStatus); break;
					case FunctionType.EXT_CC_B: Entity_OnExtBOnlineStatusChanged(ExternalModules.Entity.ExtCCB, ExternalModules.Entity.ExtCCB.ModuleStatus); break;
					case FunctionType.EXT_CO_B: Entity_OnExtBOnlineStatusChanged(ExternalModules.Entity.ExtCOB, ExternalModules.Entity.ExtCOB.ModuleStatus); break;
					case FunctionType.ExternalFieldbus: Entity_OnExtBOnlineStatusChanged(ExternalModules.Entity.ExtBusB, ExternalModules.Entity.ExtBusB.ModuleStatus); break;
					default: break;
				}

				// The serial module is pushed whenever it is online, independent of the slot B
				// type chosen above.
				if (ExternalModules.Entity.ExtSerial.IsOnline)
				{
					Entity_OnExtBOnlineStatusChanged(ExternalModules.Entity.ExtSerial, ExternalModules.Entity.ExtSerial.ModuleStatus);
				}

				ExternalModules.Entity.ExtPB.OnOverrangeChanged += new OnOverrangeChangedEventHandler(EPMB_OnOverpressureChanged);
				ExternalModules.Entity.ExtPA.OnOverrangeChanged += new OnOverrangeChangedEventHandler(EPMA_OnOverpressureChanged);
				ExternalModules.Entity.ExtCCA.OnOverrangeChanged += new OnOverrangeChangedEventHandler(EPMA_OnOverpressureChanged);
				ExternalModules.Entity.ExtCCB.OnOverrangeChanged += new OnOverrangeChangedEventHandler(EPMB_OnOverpressureChanged);
			}
		}

		/// <summary>
		/// 外部扩展模块B在线状态改变,刷新邦定显示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="status"></param>
        private void Entity_OnExtBOnlineStatusChanged(IModule sender, ModuleStatus status)
		{
			// On ONLINE the matching active image is set, otherwise the plain one. After the
			// switch, visibility follows the status. A module type with no case keeps its old
			// image but still gets that visibility.
			UIHelper.UIThread(this, delegate()
				{
					if (status == ModuleStatus.ONLINE)
					{
						switch (sender.ModuleType)
						{
							case ModuleType.EXTCOB: 
								lblExtBIndicator.Image = ImagesManager.StatusBar.ExtBSmallActive_output; 
								break;
							case ModuleType.EXTCCB: 
								lblExtBIndicator.Image = ImagesManager.StatusBar.ExtBSmallActive_Clamp; 
								break;
							case ModuleType.EXTPB:
								lblExtBIndicator.Image = ImagesManager.StatusBar.ExtBSmallActive;
								break;
							case ModuleType.EXTBUSA: lblExtBIndicator.Image = ImagesManager.StatusBar.ExtFieldbusSmall_Active; break;
							case ModuleType.EXTSERIAL: 
								// The serial module may occupy slot A or slot B, depending on
								// SerialClientConfig.IsA. It sets that slot's visibility itself
								// and returns early, so the closing visibility line for slot B
								// does not run.
								if (SerialClientConfig.IsA)
								{
									lblExtAIndicator.Visible = true;
									lblExtAIndicator.Image = ExternalModules.Entity.ExtSerial.Image;
								}
								else
								{
									lblExtBIndicator.Visible = true;
									lblExtBIndicator.Image = ExternalModules.Entity.ExtSerial.Image;
								}
								Refresh();
								return;
						}
					}
					else
					{
						switch (sender.ModuleType)
						{
							case ModuleType.EXTCOB: 
								lblExtBIndicator.Image = ImagesManager.StatusBar.ExtBSmall_output; 
								break;
							case ModuleType.EXTCCB: 
								lblExtBIndicator.Image = ImagesManager.StatusBar.ExtBSmall_Clamp; 
								break;
                            case ModuleType.EXTPB:
                                lblExtBIndicator.Image = ImagesManager.StatusBar.ExtBSmall;
								break;
							
							case ModuleType.EXTBUSA: lblExtBIndicator.Image = ImagesManager.StatusBar.ExtFieldbusSmall; break;
							case ModuleType.EXTSERIAL: 
								if (!SerialClientConfig.IsA)
								{
									lblExtBIndicator.Visible = false;
								}
								else
								{
									lblExtAIndicator.Visible = false;
								}
								Refresh();
								return;
						}
					}
					lblExtBIndicator.Visible = (status == ModuleStatus.ONLINE);
				}, delegate()
				{
					RegisterControllerEvents(false);
				});
		}

		/// <summary>
		/// 外部扩展模块A在线状态改变,刷新邦定显示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="status"></param>
		private void Entity_OnExtAOnlineStatusChanged(IModule sender, ModuleStatus status)
		{
			// Mirrors the slot B handler for slot A, without a serial case. Visibility always ends
			// up equal to status == ONLINE, which can also hide an icon that the serial branch of
			// the B handler showed.
			UIHelper.UIThread(this, delegate()
				{
					if (status == ModuleStatus.ONLINE)
					{
						switch (sender.ModuleType)
						{
							case ModuleType.EXTCOA:
								lblExtAIndicator.Image = ImagesManager.StatusBar.ExtASmallActive_output;
								break;
							case ModuleType.EXTCCA:
								lblExtAIndicator.Image = ImagesManager.StatusBar.ExtASmallActive_Clamp;
								break;
							case ModuleType.EXTPA:
								lblExtAIndicator.Image = ImagesManager.StatusBar.ExtASmallActive;
								break;
							case ModuleType.EXTBUSA: lblExtAIndicator.Image = ImagesManager.StatusBar.ExtFieldbusSmall_Active; break;
						}
					}
					else
					{
						switch (sender.ModuleType)
						{
							case ModuleType.EXTCOA:
								lblExtAIndicator.Image = ImagesManager.StatusBar.ExtASmall_output;
								break;
							case ModuleType.EXTCCA:
								lblExtAIndicator.Image = ImagesManager.StatusBar.ExtASmall_Clamp;
								break;
							case ModuleType.EXTPA:
								lblExtAIndicator.Image = ImagesManager.StatusBar.ExtASmall;
								break;
							case ModuleType.EXTBUSA: lblExtAIndicator.Image = ImagesManager.StatusBar.ExtFieldbusSmall; break;
						}
					}
					lblExtAIndicator.Visible = (status == ModuleStatus.ONLINE);
				}, delegate()
				{
					RegisterControllerEvents(false);
				});
		}

		/// <summary>
		/// 系统时钟发生改变
		/// 刷新时钟显示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="dateTimeEx"></param>
		/// <returns></returns>
		void SystemClock_OnDateTimeChanged(object sender, DateTimeEx dateTimeEx)
		{
			UIHelper.UIThread(this, delegate()
			  {
				  // The text comes from DateTimeEx.ToTimeString, so its format is set there and
				  // not here.
				  this.lblTime.Text = dateTimeEx.ToTimeString();
			  }, delegate()
				{
					RegisterEvents(false);
				});
		}

		void PowerManager_OnBatteryStatusInfoChanged(object sender, BatteryStatusInfo batteryStatus)
		{
			UIHelper.UIThread(this, delegate()
			  {
				  // The whole status object goes to the indicator, which draws the level and
				  // charge state itself.
				  this.batteryIndicator.BatteryStatus = batteryStatus;
			  }, delegate()
				{
					RegisterEvents(false);
				});
		}

		void Entity_OnLoopPowerEnabledChanged(ElectricityM electricity, bool enabled)
		{
			UIHelper.UIThread(this, delegate()
			  {
				  this.lbl24V.Image = enabled ? ImagesManager.ControlCenter.V24On : ImagesManager.StatusBar.V24Off;
			  }, delegate()
				{
					RegisterEvents(false);
				});
		}

		/// <summary>
		/// BLE状态改变
		/// 更新BLE状态显示
		/// </summary>
		/// <param name="curStatus"></param>
		/// <param name="preStatus"></param>
		private void Entity_OnBLEStateChanged(BLEServiceStatus curStatus, BLEServiceStatus preStatus)
		{
			UIHelper.UIThread(this, delegate()
			  {
				  // The label is shown whenever this runs. Advertising selects the normal icon,
				  // Connected the connected icon, and any other status the disabled icon.
				  this.lblBluetooth.Visible = true;
				  if (curStatus == BLEServiceStatus.Advertising) this.lblBluetooth.Image = ImagesManager.StatusBar.Bluetooth;
				  else if (curStatus == BLEServiceStatus.Connected) this.lblBluetooth.Image = ImagesManager.StatusBar.BluetoothConnected;
				  else this.lblBluetooth.Image = ImagesManager.StatusBar.BlueToothDisable;
			  }, delegate()
				{
					RegisterEvents(false);
				});
		}

		private void extAOverrangeTimer_Tick(object sender, EventArgs e)
		{
			// Toggling against null makes the icon blink. EPMA_OnOverpressureChanged restores a
			// real image when the alarm ends.
			this.lblExtAIndicator.Image = (this.lblExtAIndicator.Image == ImagesManager.StatusBar.ExtASmallAlarm ? null : ImagesManager.StatusBar.ExtASmallAlarm);
		}

		private void extBOverrangeTimer_Tick(object sender, EventArgs e)
		{
			this.lblExtBIndicator.Image = (this.lblExtBIndicator.Image == ImagesManager.StatusBar.ExtBSmallAlarm ? null : ImagesManager.StatusBar.ExtBSmallAlarm);
		}

		private void EPMA_OnOverpressureChanged(IChannel sender, bool isOverrange)
		{
			UIHelper.UIThread(this, delegate()
			  {
				  // Starting the timer is enough to blink; the first tick swaps in the alarm
				  // image. Re-enabling a running timer keeps it going.
				  if (isOverrange)
				  {
					  ExtAOverrangeTimer.Enabled = true;
				  }
				  else
				  {
					  ExtAOverrangeTimer.Enabled = false;
					  // After the alarm ends, the clamp image is restored when slot A is the
					  // EXT_CC_A type, and the pressure image in every other case.
					  lblExtAIndicator.Image = (ExternalModules.Entity.ExtA_Online_Type == FunctionType.EXT_CC_A ? ImagesManager.StatusBar.ExtASmallActive_Clamp : ImagesManager.StatusBar.ExtASmallActive);
				  }
			  }, delegate()
				{
					RegisterControllerEvents(false);
				});
		}

		private void EPMB_OnOverpressureChanged(IChannel sender, bool isOverrange)
		{
			UIHelper.UIThread(this, delegate()
			  {
				  if (isOverrange)
				  {
					  ExtBOverrangeTimer.Enabled = true;
				  }
				  else
				  {
					  ExtBOverrangeTimer.Enabled = false;
					  // Same rule for slot B: the clamp image for EXT_CC_B, the pressure image
					  // otherwise.
					  lblExtBIndicator.Image = (ExternalModules.Entity.ExtB_Online_Type == FunctionType.EXT_CC_B ? ImagesManager.StatusBar.ExtBSmallActive_Clamp : ImagesManager.StatusBar.ExtBSmallActive);
				  }
			  }, delegate()
				{
					RegisterControllerEvents(false);
				});
		}

		private void ExceptionDiagnosingStatusChanged(bool diagnosed)
		{
			UIHelper.UIThread(this, delegate()
			{
				if (diagnosed)
				{
					btnNotifyPromptTimer.Enabled = true;
					// The active image is set at once, so the first timer tick blanks it and the
					// blink starts from a visible icon.
					this.btnNotify.Image = SOLVIZA.Resources.ImagesManager.StatusBar.NotifyCenterActive;
				}
				else
				{
					btnNotifyPromptTimer.Enabled = false;
					this.btnNotify.Image = SOLVIZA.Resources.ImagesManager.StatusBar.NotifyCenter;
				}
			}, delegate()
			{
				RegisterEvents(false);
			});
		}

		private void btnNotifyPromptTimer_Tick(object sender, EventArgs e)
		{
			// Same null toggle as the overrange timers, with a period of 500 ms.
			this.btnNotify.Image = (this.btnNotify.Image == ImagesManager.StatusBar.NotifyCenterActive ? null : ImagesManager.StatusBar.NotifyCenterActive);
		}

		/// <summary>
		/// Both bars may be subscribed, so each receives every snapshot result. isSDC selects which
		/// bar shows the shutter form.
		/// </summary>
		private void Entity_OnSnapshotStateChanged(bool succeed, string message, bool isSDC)
		{
			UIHelper.UIThread(this, delegate()
			{
				//显示画面快照时可能会对菜单产生依赖，导致对象disposed异常
				if (succeed)
				{
					// The camera sound plays before the bar check, in every bar that receives a
					// success.
					Core.Sound.Camera();
					if (isSDC == IsSDCStatusBar)
					{
						if (snapFomr == null)
						{
							snapFomr = new ShottingForm();
						}
						// Shown here and hidden 300 ms later by snapTimer, which works as a
						// one-shot timer.
						snapFomr.Show();
						snapTimer.Enabled = true;
					}
				}
				else
				{
					snapTimer.Enabled = false;
					// On failure, the message key and the title key "Snapshot" are looked up
					// through StringsManager before the warning popup is shown.
					if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(message), StringsManager.GetString("Snapshot"), MessageBoxButtons.OK, MessageBoxIcon.Warning) == DialogResult.Abort)
					{
						return;
                    }
				}
			}, delegate()
			{
				RegisterEvents(false);
			});
		}

		/// <summary>
		/// Disables itself on the first tick, so each snapshot hides the form exactly once.
		/// </summary>
		private void sanpTimer_Tick(object sender, EventArgs e)
		{
			snapFomr.Hide();
			snapTimer.Enabled =false;
		}

		private void ucStatusBar_Tapped(object sender, EventArgs e)
		{
			Utils.TouchingSound();
			// A tap ends any running lock prompt blink, which can leave the lock icon blank or
			// shown.
			this._ScreenLockPromptTimer.Enabled = false;
			// The sender is this bar, because children forward their clicks to it. Its flag picks
			// the singleton whose UI thread runs the dialog.
			bool isSDCUse = (sender as ucStatusBar).IsSDCStatusBar;
			UIHelper.UIThread((isSDCUse ? ucStatusBar.SDCEntity : ucStatusBar.Entity),delegate()
			{	try
				{
					if (isTappedEventEnable)
					{
						SetTappedEventEnable(false);
						// Passing Locked lets the control centre open in the locked state. The
						// using block disposes it as soon as the modal dialog returns.
						using (ucControlCenter controlCenter = new ucControlCenter(this.Locked))//进控制中心窗体时是否锁住状态栏
						{
							controlCenter.SetTappedDataTimeEventEnable(this.isTappedDateTimeEventEnable);
							controlCenter.SetTappedBatteryEventEnable(this.isTappedBatteryEventEnable);
							controlCenter.SetTappedATMEnable(this._tappedATMEneble);
							controlCenter.IsSDCControlCenter = isSDCUse;
							controlCenter.ShowDialog();
						}
						SetTappedEventEnable(true);
					}
				}
				catch (Exception ex)
				{ LogHelper.WriteInfo(typeof(ucStatusBar), this.GetType() + "\n" + ex); }
				finally
				{
					// While locked, the lock icon is drawn ungreyed again after the dialog, and
					// the bar is repainted.
					if (this.Locked)
					{
						this.btnLock.IsGrayed = false;
						this.Refresh();
					}
				}
			}, delegate 
			{ 
			});
		}

		/// <summary>
		/// The bar is locked with its screen, yet still takes a tap: the control centre it opens
		/// locked is where the screen is unlocked.
		/// </summary>
		protected override IntPtr WndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
		{
			// Only gesture messages arriving while locked are intercepted here. Every other
			// message goes to the base handler.
			if (msg == WM.GESTURE && Locked)
			{
				GESTUREINFO gi = new GESTUREINFO();
				// GetGestureInfo reads cbSize to learn the structure size, so it must be set
				// before the call.
				gi.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(gi);
				Native.GetGestureInfo(lParam, ref gi);
				if (gi.dwID == GID.TAP)
				{
					// The tap is turned into OnTap at the gesture location, and zero is returned
					// so the base handler does not process it again.
					OnTap(new GestureEventArgs(gi.ptsLocation.X, gi.ptsLocation.Y));
					return IntPtr.Zero;
				}
			}
			return base.WndProc(hWnd, msg, wParam, lParam);
		}

		/// <summary>
		/// Ties the bar to a form before locking it. With no parent, it adopts the foreground form.
		/// If the foreground form is the control centre, it takes the form listed just before it
		/// instead. For example, in the list [Main, Settings, ControlCenter] it picks Settings. If
		/// the control centre is at index 0, no parent is set and nothing is locked.
		/// </summary>
		private void Entity_OnScreenLockChanged(bool locked)
		{
			UIHelper.UIThread(this, delegate()
			{
				try
				{
					if (this.Parent == null)
					{
						if (ucForm.ForegroundForm.GetType() == typeof(ucControlCenter))
						{
							int existsIndex = ucForm.ucFormList.FindIndex(p => p == ucForm.ForegroundForm);
							if (existsIndex > 0)
							{
								this.Parent = ucForm.ucFormList[existsIndex - 1];
							}
						}
						else
						{
							this.Parent = ucForm.ForegroundForm;
						}
					}
					if (this.Parent != null)
					{
						// Locks the parent's controls as well as this bar. The lock icon is then
						// shown or hidden to match.
						Utils.LockControls(this.Parent, locked);
						this.Locked = locked;
						this.SetLockVisible(locked);
					}
				}
				catch (Exception ex)
				{ LogHelper.WriteInfo(typeof(ucStatusBar), this.GetType() + "\n" + ex); }
			});
		}

		private void Entity_OnScreenLockPrompt()
		{
			// Each prompt restarts the count at zero. The tick handler is removed before it is
			// added, so it is never attached twice.
			this._ScreentLockPromptTickCount = 0;
			this._ScreenLockPromptTimer.Interval = 300;
			this._ScreenLockPromptTimer.Tick -= new EventHandler(_ScreenLockPromptTimer_Tick);
			this._ScreenLockPromptTimer.Tick += new EventHandler(_ScreenLockPromptTimer_Tick);
			this._ScreenLockPromptTimer.Enabled = true;
		}

		void _ScreenLockPromptTimer_Tick(object sender, EventArgs e)
		{
			UIHelper.UIThread(this, delegate()
			{
				try
				{
					Core.Sound.Prompt();
					// Even counts blank the icon, odd counts show it. Ticks 0 to 5 give blank,
					// lock, blank, lock, blank, lock, and the timer stops at count 5. That is
					// three blinks over about 1.8 s, ending with the icon visible and a sound on
					// every tick.
					if (_ScreentLockPromptTickCount % 2 == 0) this.btnLock.Image = null;
					else
					{
						this.btnLock.Image = ImagesManager.StatusBar.Lock;
						if (this._ScreentLockPromptTickCount >= 4)
						{ this._ScreenLockPromptTimer.Enabled = false; }
					}
					this._ScreentLockPromptTickCount++;
				}
				catch (Exception ex)
				{ LogHelper.WriteInfo(typeof(ucStatusBar), this.GetType() + "\n" + ex); }
			});
		}

		public void SetTappedEventEnable(bool enable)
		{ isTappedEventEnable = enable; }

		public void SetTappedDateTimeEventEnable(bool enable)
		{ isTappedDateTimeEventEnable = enable; }

		public void SetTappedBatteryEventEnable(bool enable)
		{ isTappedBatteryEventEnable = enable; }
		
		/// <summary>
		/// Restores the lock image when it is shown, because a prompt blink may have left the image
		/// null.
		/// </summary>
		public void SetLockVisible(bool isVisble)
		{
			this.btnLock.Visible = isVisble;
			if (isVisble)
			{
				this.btnLock.Image = ImagesManager.StatusBar.Lock;
			}
			this.Refresh();
		}

		public void SetATMTabEnable(bool enable)
		{ _tappedATMEneble = enable; }

		/// <summary>The bar's selectable labels take the form's status bar row, one column each.</summary>
		public void SetKeyboardFunctions(int startRow, int startColumn)
		{
			// Hidden controls are skipped, so columns stay consecutive. For example, with
			// startColumn 3 and five visible selectable children, they take columns 3 to 7 in
			// Controls order.
			foreach (Control ctl in this.Controls)
				if (ctl is ISelectable && ctl.Visible)
					((ISelectable)ctl).SetSelectedFeatures(startRow, startColumn++, true);
		}

		/// <summary>The bar's selectable labels leave the form's keyboard selection.</summary>
		public void ResetFormKeyboardFunctions()
		{
			// Hidden controls are reset too. The value -1 stands for no row and no column.
			foreach (Control ctl in this.Controls)
				if (ctl is ISelectable)
					((ISelectable)ctl).SetSelectedFeatures(-1, -1, false);
		}

		/// <summary>
		/// Stops each timer before disposing it and sets the field to null, so a second Dispose
		/// skips them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
				if (this._ElectricSourceOutputingTimer != null)
				{
					this._ElectricSourceOutputingTimer.Enabled = false;
					this._ElectricSourceOutputingTimer.Dispose();
					this._ElectricSourceOutputingTimer = null;
				}
				if (this.ExtAOverrangeTimer != null)
				{
					this.ExtAOverrangeTimer.Enabled = false;
					this.ExtAOverrangeTimer.Dispose();
					this.ExtAOverrangeTimer = null;
				}
				if (this.ExtBOverrangeTimer != null)
				{
					this.ExtBOverrangeTimer.Enabled = false;
					this.ExtBOverrangeTimer.Dispose();
					this.ExtBOverrangeTimer = null;
				}
				if (snapTimer != null)
				{
					snapTimer.Enabled = false;
					snapTimer.Dispose();
					snapTimer = null;
				}
				if (btnNotifyPromptTimer != null)
				{
					btnNotifyPromptTimer.Enabled = false;
					btnNotifyPromptTimer.Dispose();
					btnNotifyPromptTimer = null;
				}
				if (snapFomr != null)
				{
					snapFomr.Hide();
					snapFomr.Dispose();
					snapFomr = null;
				}
				// Only the SDC bar clears its singleton slot, which lets SDCEntity build a new one
				// later.
				if (this == _SDCStatusBar)
				{
					_SDCStatusBarCreated = false;
					_SDCStatusBar = null;
				}
				// Unsubscribes the clock, power, Bluetooth, exception, snapshot, screen lock and
				// loop power handlers. The external module handlers are not removed here.
				RegisterEvents(false);
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTime = new SOLVIZA.Windows.Forms.ucLabel();
			this.lblBluetooth = new SOLVIZA.Windows.Forms.ucLabel();
			this.lblExtBIndicator = new SOLVIZA.Windows.Forms.ucLabel();
			this.lblExtAIndicator = new SOLVIZA.Windows.Forms.ucLabel();
			this.btnNotify = new SOLVIZA.Windows.Forms.ucLabel();
			this.batteryIndicator = new SOLVIZA.UI.Componets.Components.ucBatteryStatusIndicator();
			this.btnLock = new SOLVIZA.Windows.Forms.ucLabel();
			this.lbl24V = new SOLVIZA.Windows.Forms.ucLabel();
			this.SuspendLayout();
			// 
			// lblTime
			// 
			this.lblTime.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.lblTime.IsDefaultColorKey = false;
			this.lblTime.Location = new System.Drawing.Point(1, 11);
			this.lblTime.Name = "lblTime";
			this.lblTime.Size = new System.Drawing.Size(100, 28);
			this.lblTime.TabIndex = 1;
			this.lblTime.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
			// 
			// lblBluetooth
			// 
			this.lblBluetooth.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.lblBluetooth.IsDefaultColorKey = true;
			this.lblBluetooth.Location = new System.Drawing.Point(404, 9);
			this.lblBluetooth.Name = "lblBluetooth";
			this.lblBluetooth.Size = new System.Drawing.Size(32, 32);
			this.lblBluetooth.TabIndex = 2;
			this.lblBluetooth.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
			//   
			// lblExtBIndicator
			//   
			this.lblExtBIndicator.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.lblExtBIndicator.IsDefaultColorKey = true;
			this.lblExtBIndicator.Location = new System.Drawing.Point(316, 9);
			this.lblExtBIndicator.Name = "lblExtBIndicator";
			this.lblExtBIndicator.Size = new System.Drawing.Size(32, 32);
			this.lblExtBIndicator.TabIndex = 3;
			this.lblExtBIndicator.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
			// 
			// lblExtAIndicator
			// 
			this.lblExtAIndicator.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.lblExtAIndicator.IsDefaultColorKey = true;
			this.lblExtAIndicator.Location = new System.Drawing.Point(278, 9);
			this.lblExtAIndicator.Name = "lblExtAIndicator";
			this.lblExtAIndicator.Size = new System.Drawing.Size(32, 32);
			this.lblExtAIndicator.TabIndex = 3;
			this.lblExtAIndicator.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
			// 
			// btnNotify
			// 
			this.btnNotify.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.btnNotify.IsDefaultColorKey = true;
			this.btnNotify.Location = new System.Drawing.Point(442, 9);
			this.btnNotify.Name = "btnNotify";
			this.btnNotify.Size = new System.Drawing.Size(32, 32);
			this.btnNotify.TabIndex = 3;
			this.btnNotify.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
			// 
			// batteryIndicator
			// 
			this.batteryIndicator.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
			this.batteryIndicator.IsForwardingClickToParent = true;
			this.batteryIndicator.IsVertical = false;
			this.batteryIndicator.Location = new System.Drawing.Point(107, 9);
			this.batteryIndicator.Name = "batteryIndicator";
			this.batteryIndicator.Size = new System.Drawing.Size(60, 32);
			this.batteryIndicator.TabIndex = 4;
			this.batteryIndicator.Text = "ucBatteryStatusIndicator1";
			// 
			// btnLock
			// 
			this.btnLock.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.btnLock.IsDefaultColorKey = true;
			this.btnLock.Location = new System.Drawing.Point(173, 9);
			this.btnLock.Name = "btnLock";
			this.btnLock.Size = new System.Drawing.Size(32, 32);
			this.btnLock.TabIndex = 3;
			this.btnLock.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
			// 
			// lbl24V
			// 
			this.lbl24V.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.lbl24V.IsDefaultColorKey = true;
			this.lbl24V.Location = new System.Drawing.Point(354, 9);
			this.lbl24V.Name = "lbl24V";
			this.lbl24V.Size = new System.Drawing.Size(44, 32);
			this.lbl24V.TabIndex = 3;
			this.lbl24V.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
			// 
			// ucStatusBar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.batteryIndicator);
			this.Controls.Add(this.btnLock);
			this.Controls.Add(this.lbl24V);
			this.Controls.Add(this.btnNotify);
			this.Controls.Add(this.lblExtAIndicator);
			this.Controls.Add(this.lblExtBIndicator);
			this.Controls.Add(this.lblBluetooth);
			this.Controls.Add(this.lblTime);
			this.Name = "ucStatusBar";
			this.Size = new System.Drawing.Size(480, 50);
			this.Tapped += new System.EventHandler(this.ucStatusBar_Tapped);
			this.ResumeLayout(false);
		}

		#endregion

		private SOLVIZA.Windows.Forms.ucLabel lblTime;
		private SOLVIZA.Windows.Forms.ucLabel lblBluetooth;
		private SOLVIZA.Windows.Forms.ucLabel lblExtBIndicator;
		/// <summary>
		/// Slot A shows the A-side modules, or the serial module when SerialClientConfig.IsA is
		/// set.
		/// </summary>
		private SOLVIZA.Windows.Forms.ucLabel lblExtAIndicator;
		private SOLVIZA.Windows.Forms.ucLabel btnNotify;
		private SOLVIZA.UI.Componets.Components.ucBatteryStatusIndicator batteryIndicator;
		private SOLVIZA.Windows.Forms.ucLabel btnLock;
		private SOLVIZA.Windows.Forms.ucLabel lbl24V;
	}
}
