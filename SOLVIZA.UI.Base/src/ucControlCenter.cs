/*
 * Builds a full-screen control-center panel of tiles and buttons that shows live readings (date
 * and time, battery, the ATM and temperature values from BMP.Entity, the two electrical channels,
 * and external slots A, B and differential) and offers quick actions: screen lock, Bluetooth
 * broadcasting, 24 V loop power, diagnosis, snapshot and external configuration. The constructor
 * lays everything out once, based on host capabilities. OnLoad then calls RegisterEvents and
 * RegisterModule, which subscribe to system, power, pressure, Bluetooth and module events and call
 * each handler once so the tiles show current values at once. Every handler routes its update
 * through UIHelper.UIThread with a finalized delegate that detaches the subscriptions, and closing
 * or disposing the form detaches them as well. The slot A and slot B tiles are shared by several
 * module kinds, and a module status change calls RelayoutACM to repack the visible external tiles.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.IO;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Base.ModuleInformation;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.UI.Base.SettingForms;
using XmasCE.IO.Log;
using SOLVIZA.BGM111;
using XmasCE.OS;
using SOLVIZA.Module.Pressure;
using XmasCE.Application.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Resources;
using SOLVIZA.Module;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.ElectricM;
using XmasCE;
using XmasCE.Application.ExceptionV2;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Core.Power;
using SOLVIZA.Core;
using Snapshot = SOLVIZA.Core.Snapshot;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components;
namespace SOLVIZA.UI.Base
{
	public class ucControlCenter : ucThreadForm
	{
	
	#region Delegates and Events
		/// <summary>
		/// Static hook shared by all instances, and any assignment replaces the previous one.
		/// _Info_Tapped passes it a tile's value text and treats a true result as "copied": it
		/// shows a confirmation popup and closes the panel.
		/// </summary>
		public static OnGetItemValueTextEventHandler OnGetItemValueText = null;

		/// <summary>
		/// Static hook read through SupportCopy. When nothing is assigned, copying counts as
		/// unsupported.
		/// </summary>
		public static OnGetSupportCopyEventHandler OnGetSupportCopy = null;

		static EventHandler _OnLockClickEvent;
		public static event EventHandler OnLockClickEvent
		{
			add
			{
				_OnLockClickEvent += value;
			}
			remove
			{
				_OnLockClickEvent -= value;
			}
		}

		/// <summary>
		/// Static callbacks raised by the date/time, notify and battery taps. Each is raised only
		/// if assigned, and the date/time and battery taps are also gated by the instance flags
		/// below.
		/// </summary>
		public static EventHandler OnSystemDateTimeInfoTapped = null;
		public static EventHandler OnDiagnosisCenterTapped = null;
		public static EventHandler OnBatteryInfoTapped = null;
	#endregion


        #region Fields
        public bool _isSDCControlCenter = false;
		protected Timer _Timer = null;
		static readonly string NotValueString = "------";
		static readonly string NotUnitString = "---";

		private UI.Components.Components.ucBatteryButton _BatteryInfo = new SOLVIZA.UI.Components.Components.ucBatteryButton();
        private ucRuningInfoButton _ATMInfo = new ucRuningInfoButton();
		private ucRuningInfoButton _DateTimeInfo = new ucRuningInfoButton();
        private ucRuningInfoButton _TempInfo = new ucRuningInfoButton();
        private ucRuningInfoButton _EMInfo = new ucRuningInfoButton();
        private ucRuningInfoButton _ESInfo = new ucRuningInfoButton();
        private ucRuningInfoButton _EPAInfo = new ucRuningInfoButton();
        private ucRuningInfoButton _EPBInfo = new ucRuningInfoButton();
        private ucRuningInfoButton _EPDiffInfo = new ucRuningInfoButton();
		/// <summary>
		/// Offers all three temperature units in the unit selection box opened by _TempInfo_Tapped.
		/// </summary>
		private Dictionary<Unit, bool> Tempunits = new Dictionary<Unit, bool> { { TemperatureUnit.K, true }, { TemperatureUnit.F, true }, { TemperatureUnit.C, true } };
		/// <summary>
		/// Gate flags read by the tap handlers and set through the public SetTapped* methods.
		/// Turning a flag off makes the matching tap do nothing, and the tile stays visible.
		/// </summary>
		private bool _ChangeATMUnitEnable = true;
		private bool isTappedDataTimeEventEnable = true;
		private bool isTappedBatteryEventEnable = true;
		/// <summary>
		/// A single id per instance, passed to the popup manager for both HART loop-power warnings
		/// in btn24V_Tapped.
		/// </summary>
		private Guid _HARTIPIR_CLOSE24V_FORMID = Guid.NewGuid();

		private System.ComponentModel.IContainer components = null;
		private SOLVIZA.Windows.Forms.ucButton btnLock;
		private SOLVIZA.Windows.Forms.ucButton btnBlueTooth;
		private SOLVIZA.Windows.Forms.ucButton btn24V;
		private SOLVIZA.Windows.Forms.ucButton btnNotify;
		private SOLVIZA.Windows.Forms.ucButton btnBack;
		private SOLVIZA.Windows.Forms.ucButton btnSnapShot;
		private SOLVIZA.Windows.Forms.ucButton btnExt;
        #endregion

		/// <summary>
		/// Asked once in the constructor to choose the tile tap handlers. A later change in the
		/// hook's answer does not rewire the tiles.
		/// </summary>
		public bool SupportCopy
		{
			get
			{
				bool supportCopy = false;
				if (OnGetSupportCopy != null)
				{
					supportCopy = OnGetSupportCopy();
				}
				return supportCopy;
			}
		}

		/// <summary>
		/// Read by the snapshot tick and copied into Snapshot.Entity.isSDC just before the screen
		/// is captured.
		/// </summary>
		public bool IsSDCControlCenter { get; set; }

		#region Constructor
		/// <summary>
		/// lockEnabled true gives a lock-only panel: one 200x200 lock button centered on the form,
		/// with no info tiles and no other action buttons shown. At the designer's 480x800 size,
		/// the button sits at ((480-200)/2, (800-200)/2) = (140, 300). False builds the full panel
		/// described below.
		/// </summary>
		public ucControlCenter(bool lockEnabled)
			: base()
		{
			InitializeComponent();
			this.SuspendLayout();

			this.BackColor = Color.FromArgb(49, 59, 77);
            StatusBarVisible = false;
            SDCStatusBarVisible = false;
            this.btnBack.Image = ImagesManager.ControlCenter.Collapse;
            // Hooking the form's own Click means a tap on empty background closes the panel, just
            // like the back strip at the top.
            this.Click += new EventHandler(BtnBack_Click);
			if (lockEnabled)
			{

                this.btnLock.Size = new Size(200, 200);
				this.btnLock.TransParent = true;
				this.btnLock.CancelSelectedColor = true;
                this.btnLock.Location = new Point((this.Width - this.btnLock.Width) / 2, (this.Height - this.btnLock.Height) / 2);
                this.btnLock.Image = ImagesManager.ControlCenter.UnlockDisabled;
                this.btnLock.ActiveImage = ImagesManager.ControlCenter.Unlock;

                
			}
			else
			{
                // The lock button is usable only while the screen locker itself is enabled.
                btnLock.Enabled = ScreenLocker.Entity.Enabled;
                
                // The full panel is a two-column grid. Columns start at x=15 and x=247 and are 218
                // wide; rows are 80 tall and start every 90 pixels (70, 160, 250, 340, 430, 520,
                // 610). A 170-tall button fills two rows (80 + 10 + 80), and a 100-wide button
                // fills half of the right column (247 and 365, since 365 + 100 = 247 + 218).
                _DateTimeInfo.HeaderImage = ImagesManager.ControlCenter.DateTime;
                _DateTimeInfo.Location = new Point(15, 70);
                _DateTimeInfo.Size = new Size(218, 80);
                _DateTimeInfo.Enabled = true;
                _DateTimeInfo.IsDefaultColorKey = true;
                _DateTimeInfo.ValueColor = ThemesManager.Theme.LabelBoxValueTextForeClr;
                _DateTimeInfo.Tapped += new EventHandler(_DateTimeInfo_Tapped);
				Controls.Add(_DateTimeInfo);

                _BatteryInfo.HeaderImage = ImagesManager.ControlCenter.Battery;
                _BatteryInfo.Location = new Point(15, 160);
                _BatteryInfo.Size = new Size(218, 80);
                _BatteryInfo.IsDefaultColorKey = true;
                _BatteryInfo.Enabled = true;
                _BatteryInfo.Tapped += new EventHandler(_BatteryInfo_Tapped);
                Controls.Add(_BatteryInfo);

                _TempInfo.HeaderImage = ImagesManager.ControlCenter.Temp;
                _TempInfo.Location = new Point(15, 250);
                _TempInfo.Size = new Size(218, 80);
                _TempInfo.IsDefaultColorKey = true;
                _TempInfo.Enabled = true;
                _TempInfo.Tapped += new EventHandler(_TempInfo_Tapped);
                Controls.Add(_TempInfo);


                _ATMInfo.HeaderImage = ImagesManager.ControlCenter.ATM;
                _ATMInfo.Location = new Point(15, 340);
                _ATMInfo.Size = new Size(218, 80);
                _ATMInfo.IsDefaultColorKey = true;
                _ATMInfo.Enabled = true;
                _ATMInfo.Tapped += new EventHandler(_ATMInfo_Tapped);
                Controls.Add(_ATMInfo);

                // The electrical tiles take their header image from the channel that is current at
                // construction time. Later value updates change only their text.
                _EMInfo.HeaderImage = ElectricityM.Entity.CurrentChannel.ActiveImage;
                _EMInfo.Location = new Point(15, 430);
                _EMInfo.Size = new Size(218, 80);
                _EMInfo.IsDefaultColorKey = true;
                // The EM, ES and external tiles start disabled. The SupportCopy branch at the end
                // of the constructor enables them again with the matching tap handler.
                _EMInfo.Enabled = false;
                Controls.Add(_EMInfo);

                _ESInfo.HeaderImage = ElectricityS.Entity.CurrentChannel.ActiveImage;
                _ESInfo.Location = new Point(247, 430);
                _ESInfo.IsDefaultColorKey = true;
                _ESInfo.Size = new Size(218, 80);
                _ESInfo.Enabled = false;
                Controls.Add(_ESInfo);

                


                _EPAInfo.HeaderImage = ExternalModules.Entity.ExtPA.ActiveImage;
                _EPAInfo.Location = new Point(15, 520);
                _EPAInfo.IsDefaultColorKey = true;
                _EPAInfo.Size = new Size(218, 80);
                _EPAInfo.Enabled = false;
                Controls.Add(_EPAInfo);

                _EPBInfo.HeaderImage = ExternalModules.Entity.ExtPB.ActiveImage;
                _EPBInfo.Location = new Point(247, 520);
                _EPBInfo.IsDefaultColorKey = true;
                _EPBInfo.Size = new Size(218, 80);
                _EPBInfo.Enabled = false;
                Controls.Add(_EPBInfo);

                _EPDiffInfo.HeaderImage = ExternalModules.Entity.ExtDiff.ActiveImage;
                _EPDiffInfo.Location = new Point(247, 610);
                _EPDiffInfo.IsDefaultColorKey = true;
                _EPDiffInfo.Size = new Size(218, 80);
                _EPDiffInfo.Enabled = false;
                Controls.Add(_EPDiffInfo);

				this.btnBlueTooth.Visible = true;
				this.btn24V.Visible = true;
				this.btnNotify.Visible = true;
				this.btnSnapShot.Visible = true;

				this.btnSnapShot.BackColor = ThemesManager.Theme.ucRunningInfoBackClr;
				this.btnSnapShot.ActivedBackColor = ThemesManager.Theme.LabelBoxActivedBackColor;

				this.btn24V.BackColor = ThemesManager.Theme.ucRunningInfoBackClr;
				this.btn24V.ActivedBackColor = ThemesManager.Theme.LabelBoxActivedBackColor;

                
                this.btnNotify.BackColor = ThemesManager.Theme.ucRunningInfoBackClr;
                this.btnNotify.ActivedBackColor = ThemesManager.Theme.LabelBoxActivedBackColor;


                this.btnExt.BackColor = ThemesManager.Theme.ucRunningInfoBackClr;
                this.btnExt.ActivedBackColor = ThemesManager.Theme.LabelBoxActivedBackColor;


                this.btnBlueTooth.BackColor = ThemesManager.Theme.ucRunningInfoBackClr;
                this.btnBlueTooth.ActivedBackColor = ThemesManager.Theme.LabelBoxActivedBackColor;

                
                this.btnLock.BackColor = ThemesManager.Theme.ucRunningInfoBackClr;
                this.btnLock.ActivedBackColor = ThemesManager.Theme.LabelBoxActivedBackColor; 

                this.btnLock.Round = this.btn24V.Round = this.btnNotify.Round
                   = this.btnExt.Round = this.btnBlueTooth.Round = this.btnLock.Round = this.btnSnapShot.Round = true;
               
				this.btnNotify.Image = ImagesManager.ControlCenter.Notify;
				this.btnNotify.Tapped += new EventHandler(btnNotify_Tapped);
				this.btnLock.Image = ImagesManager.ControlCenter.LockDisabled;
                this.btnLock.ActiveImage = ImagesManager.ControlCenter.Lock;
                this.btnLock.TransParent = false;
                this.btn24V.Image = ImagesManager.ControlCenter.V24On;
				this.btnBlueTooth.Image = ImagesManager.ControlCenter.BlueToothOff;
				this.btnSnapShot.Image = ImagesManager.ControlCenter.SnapShot;
				this.btnExt.Image = ImagesManager.ControlCenter.Ext_Potocol;

				// check whether the button of bt, 24v and bt&8801 need show or hide
				if (!SOLVIZAHost.IsSupportPTypeChange)
				{
					_TempInfo.Visible = false;
					_ATMInfo.Visible = false;
                    
                    if (!SOLVIZAHost.BTEnable && !SOLVIZAHost.SelmetraEnable)
					{
						this.btnBlueTooth.Visible = false;
						btn24V.Location = new Point(15, 250);
						btn24V.Size = new Size(218, 170);
						btnNotify.Size = new Size(218, 170);
						btnNotify.Location = new Point(247, 250);
					}
					else if (SOLVIZAHost.BTEnable && !SOLVIZAHost.SelmetraEnable)
					{
						btnBlueTooth.Location = new Point(15, 250);
						btnBlueTooth.Size = new Size(218, 80);
						btn24V.Location = new Point(15, 340);
						btn24V.Size = new Size(218, 80);
						btnNotify.Size = new Size(218, 170);
						btnNotify.Location = new Point(247, 250);
					}
					else if (!SOLVIZAHost.BTEnable && SOLVIZAHost.SelmetraEnable)
					{
						this.btnBlueTooth.Visible = false;
						btn24V.Location = new Point(15, 250);
						btn24V.Size = new Size(218, 170);
						// With Selmetra enabled, Notify shrinks to the left half of the right
						// column, so btnExt can take the other half at x=365.
						btnNotify.Size = new Size(100, 170);
						btnNotify.Location = new Point(247, 250);
                        
						this.btnExt.Visible = true;
						btnExt.Location = new Point(365, 250);
						btnExt.Size = new Size(100, 170);
					}
					else
					{
						btnBlueTooth.Location = new Point(15, 250);
						btnBlueTooth.Size = new Size(218, 80);
						btn24V.Location = new Point(15, 340);
						btn24V.Size = new Size(218, 80);
						btnNotify.Size = new Size(100, 170);
						btnNotify.Location = new Point(247, 250);
                        
						this.btnExt.Visible = true;
						btnExt.Location = new Point(365, 250);
						btnExt.Size = new Size(100, 170);
					}
				}
				else
				{
                    // With P-type change support, the temperature and ATM tiles keep the left
                    // column, so the buttons keep the designer's 100x80 cells in the right column
                    // (BT 247,250; Notify 365,250; 24V 247,340; Ext 365,340). Only the gaps are
                    // adjusted: a missing Bluetooth button lets 24V grow to 170 at (247,250), and
                    // a missing Ext button lets Notify grow to 170.
                    if (!SOLVIZAHost.BTEnable && !SOLVIZAHost.SelmetraEnable)
					{
						this.btnBlueTooth.Visible = false;
						btn24V.Size = new Size(100, 170);
						btn24V.Location = new Point(247, 250);
						btnNotify.Height = 170;
					}
					else if (SOLVIZAHost.BTEnable && !SOLVIZAHost.SelmetraEnable)
					{
						btnNotify.Height = 170;
					}
					else if (!SOLVIZAHost.BTEnable && SOLVIZAHost.SelmetraEnable)
					{
						this.btnBlueTooth.Visible = false;
						btn24V.Size = new Size(100, 170);
						btn24V.Location = new Point(247, 250);
                        
						this.btnExt.Visible = true;
					}
					else
					{
						this.btnExt.Visible = true;
					}

				}

                // Each Tapped event is cleared of the other handler before its own is added, so an
                // external tile has exactly one of the copy or module-info actions. In copy mode
                // all five reading tiles copy their value. Otherwise only the three external tiles
                // respond, by opening module information, and EM/ES stay disabled.
                if (SupportCopy)
                {
                    _EMInfo.Tapped += new EventHandler(_Info_Tapped);
                    _ESInfo.Tapped += new EventHandler(_Info_Tapped);
                    _EPAInfo.Tapped -= new EventHandler(ShowPAInfo);
                    _EPBInfo.Tapped -= new EventHandler(ShowPBInfo);
                    _EPDiffInfo.Tapped -= new EventHandler(ShowDiffInfo);
                    _EPAInfo.Tapped += new EventHandler(_Info_Tapped);
                    _EPBInfo.Tapped += new EventHandler(_Info_Tapped);
                    _EPDiffInfo.Tapped += new EventHandler(_Info_Tapped);
                    _EMInfo.Enabled = _ESInfo.Enabled  = _EPAInfo.Enabled  = _EPBInfo.Enabled = _EPDiffInfo.Enabled = true;
                }
                else
                {
                    _EPAInfo.Tapped -= new EventHandler(_Info_Tapped);
                    _EPBInfo.Tapped -= new EventHandler(_Info_Tapped);
                    _EPDiffInfo.Tapped -= new EventHandler(_Info_Tapped);
                    _EPAInfo.Tapped += new EventHandler(ShowPAInfo);
                    _EPBInfo.Tapped += new EventHandler(ShowPBInfo);
                    _EPDiffInfo.Tapped += new EventHandler(ShowDiffInfo);
                    _EPAInfo.Enabled = _EPBInfo.Enabled = _EPDiffInfo.Enabled = true;
                }
			}

            // Disposal also detaches every event and module subscription, which covers a form
            // disposed without going through OnClosing.
            this.Disposed += new EventHandler(ucRunningInfoForm_Disposed);
			this.InterceptHomeKey = false;
			this.ResumeLayout();
		}
		#endregion

        #region Snaphost related
        /// <summary>
        /// Returns the number of files in the snapshot folder. It returns 0 when the SD card folder
        /// does not exist or when listing the files throws.
        /// </summary>
        int GetSnapshotCount()
        {
            if (Directory.Exists(FilePath.SDCard))
            {
                DirectoryInfo di = new DirectoryInfo(FilePath.Snapshots);
                try
                {
                    FileInfo[] fileNames = di.GetFiles();
                    return fileNames.Length;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            else return 0;
	}
		#endregion

		#region Temperture related
		/// <summary>
		/// Opens a unit picker preselected with the current temperature unit and applies the choice
		/// only on OK. The finalized delegate detaches this handler from the temperature tile.
		/// </summary>
		private void _TempInfo_Tapped(object sender, EventArgs e)
		{

			UIHelper.UIThread(this, () =>
			{
				using (SelectionsBoxForm menu = new SelectionsBoxForm(Tempunits, BMP.Entity.TemperatureVar.Unit))
				{
					menu.Title = StringsManager.GetString("UnitSelect");
                    if (menu.ShowDialog() == DialogResult.OK)
                    {
                        BMP.Entity.SetTemperatureUnit(menu.unit as TemperatureUnit);
                    }
                }
			}, () => // finalized
			{
				_TempInfo.Tapped -= new EventHandler(_TempInfo_Tapped);
			}
			);
		}
		#endregion

		#region Air Tapped related
		/// <summary>
		/// Works only while SetTappedATMEnable has left the flag on. If SetUnit rejects the chosen
		/// unit, an error sound plays. Any exception from the dialog is logged and the unit stays
		/// unchanged.
		/// </summary>
		private void _ATMInfo_Tapped(object sender, EventArgs e)
		{
            if(_ChangeATMUnitEnable)
            {
            UIHelper.UIThread(this, () =>
              {
                  try
                  {

                      using (SelectionsBoxForm menu = new SelectionsBoxForm(BMP.Entity.UnitOptions, BMP.Entity.Unit, 0, true, BMP.Entity.PRange, false))
                      {
                          menu.Title = StringsManager.GetString("UnitSelect");
                          if (menu.ShowDialog() == DialogResult.OK)
                          {
                              if (!BMP.Entity.SetUnit(menu.unit)) Sound.Error();
                          }
                      }
                  }
                  catch (Exception ex)
                  {
                      LogHelper.WriteInfo(typeof(int), "~~" + ex.Message);
                  }
              }, () => // finalized
              {
                  _ATMInfo.Tapped -= new EventHandler(_ATMInfo_Tapped);
              }
              );
            }
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Subscriptions are made on load, not in the constructor, and both calls fill the tiles
		/// immediately before the base load runs.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			RegisterEvents(true);
			RegisterModule(true);
			base.OnLoad(e);
		}

		/// <summary>
		/// Removes every handler first and re-adds only when isRegister is true. Calling it with
		/// false therefore just detaches, and repeated calls with true do not subscribe the same
		/// handler twice. After each subscription, the handler is called directly with the current
		/// value so the tile is correct before the first event arrives.
		/// </summary>
		private void RegisterEvents(bool isRegister)
		{
			SystemClock.OnDateTimeChanged -= new OnDateTimeChangedHandler(SystemClock_OnDateTimeChanged);
			PowerManager.OnBatteryStatusInfoChanged -= new OnBatteryStatusInfoChangedHandler(PowerManager_OnBatteryStatusInfoChanged);
			BLEService.Instance.OnStatusChanged -= new BLEService.OnStatusChangedHandle(Entity_OnBLEStateChanged);
			ElectricityM.Entity.OnLoopPowerEnabledChanged -= new OnLoopPowerEnabledChangedEventHandler(Entity_OnLoopPowerEnabledChanged);
			BMP.Entity.OnTaredVarChanged -= new OnTaredVarChangedEventHandler(ATM_OnPVChanged);
			ExceptionManager.OnExceptionDiagnosingStatusChanged -= ExceptionDiagnosingStatusChanged;
			if (isRegister)
			{
				SystemClock.OnDateTimeChanged += new OnDateTimeChangedHandler(SystemClock_OnDateTimeChanged);
				SystemClock_OnDateTimeChanged(this, DateTimeEx.Now);

				PowerManager.OnBatteryStatusInfoChanged += new OnBatteryStatusInfoChangedHandler(PowerManager_OnBatteryStatusInfoChanged);
				PowerManager_OnBatteryStatusInfoChanged(null, PowerManager.BatteryInfo);

				BMP.Entity.OnTaredVarChanged += new OnTaredVarChangedEventHandler(ATM_OnPVChanged);
				ATM_OnPVChanged(null, null);

				ElectricityM.Entity.OnLoopPowerEnabledChanged += new OnLoopPowerEnabledChangedEventHandler(Entity_OnLoopPowerEnabledChanged);
				Entity_OnLoopPowerEnabledChanged(ElectricityM.Entity, ElectricityM.Entity.LoopPowerEnabled);

				// Bluetooth status is followed only when the host has BT enabled. Otherwise the
				// button is shown off and disabled.
				if (SOLVIZAHost.BTEnable)
				{
					BLEService.Instance.OnStatusChanged += new BLEService.OnStatusChangedHandle(Entity_OnBLEStateChanged);
					Entity_OnBLEStateChanged(BLEService.Instance.Status, BLEService.Instance.Status);
				}
				else
				{
					this.btnBlueTooth.Image = ImagesManager.ControlCenter.BlueToothOff;
					btnBlueTooth.Enabled = false;
				}

				ExceptionManager.OnExceptionDiagnosingStatusChanged += ExceptionDiagnosingStatusChanged;
				// The initial notify icon shows the alarm image when at least one diagnosable
				// exception already exists.
				ExceptionDiagnosingStatusChanged(ExceptionManager.DiagnosableExceptions.Count > 0);
			}
		}

		/// <summary>
		/// Same detach-then-attach pattern as RegisterEvents, covering the EM/ES channels and every
		/// external module kind. Value and status events are attached for all of them, but the
		/// initial fill below calls only the handlers of the module kind that is online in each
		/// slot, because each slot's tile is shared.
		/// </summary>
		private void RegisterModule(bool isRegister)
		{
			ElectricityM.Entity.CurrentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(EM_OnProcessValueChanged);

			ElectricityS.Entity.CurrentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(ES_OnProcessValueChanged);

			ExternalModules.Entity.ExtPA.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(EPA_OnProcessValueChanged);

			ExternalModules.Entity.ExtPB.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(EPB_OnProcessValueChanged);

			ExternalModules.Entity.ExtDiff.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(EPDiff_OnProcessValueChanged);

			ExternalModules.Entity.ExtCCA.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(ECCA_OnProcessValueChanged);
			ExternalModules.Entity.ExtCCB.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(ECCB_OnProcessValueChanged);
			ExternalModules.Entity.ExtCOA.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(ECOA_OnProcessValueChanged);
			ExternalModules.Entity.ExtCOB.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(ECOB_OnProcessValueChanged);


			ExternalModules.Entity.ExtBusA.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(ExtBusA_OnProcessValueChanged);
			ExternalModules.Entity.ExtBusB.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(ExtBusB_OnProcessValueChanged);

			ExternalModules.Entity.ExtPB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtPB_OnModuleStatusChanged);

			ExternalModules.Entity.ExtPA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtPA_OnModuleStatusChanged);

			ExternalModules.Entity.ExtDiff.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtDiff_OnModuleStatusChanged);

			ExternalModules.Entity.ExtCCA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtCCA_OnModuleStatusChanged);
			ExternalModules.Entity.ExtCCB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtCCB_OnModuleStatusChanged);
			ExternalModules.Entity.ExtCOA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtCOA_OnModuleStatusChanged);
			ExternalModules.Entity.ExtCOB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtCOB_OnModuleStatusChanged);

			ExternalModules.Entity.ExtBusA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtFieldbusA_OnModuleStatusChanged);
			ExternalModules.Entity.ExtBusB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtFieldbusB_OnModuleStatusChanged);


			if (isRegister)
			{

				ElectricityM.Entity.CurrentChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(EM_OnProcessValueChanged);
				EM_OnProcessValueChanged(null);

				ElectricityS.Entity.CurrentChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(ES_OnProcessValueChanged);
				ES_OnProcessValueChanged(null);


				ExternalModules.Entity.ExtPA.OnProcessValueChanged += new OnProcessValueChangedEventHandler(EPA_OnProcessValueChanged);
				EPA_OnProcessValueChanged(null);

				ExternalModules.Entity.ExtPB.OnProcessValueChanged += new OnProcessValueChangedEventHandler(EPB_OnProcessValueChanged);
				EPB_OnProcessValueChanged(null);

				ExternalModules.Entity.ExtDiff.OnProcessValueChanged += new OnProcessValueChangedEventHandler(EPDiff_OnProcessValueChanged);
				EPDiff_OnProcessValueChanged(null);


				ExternalModules.Entity.ExtCCA.OnProcessValueChanged += new OnProcessValueChangedEventHandler(ECCA_OnProcessValueChanged);
				ExternalModules.Entity.ExtCCB.OnProcessValueChanged += new OnProcessValueChangedEventHandler(ECCB_OnProcessValueChanged);
				ExternalModules.Entity.ExtCOA.OnProcessValueChanged += new OnProcessValueChangedEventHandler(ECOA_OnProcessValueChanged);
				ExternalModules.Entity.ExtCOB.OnProcessValueChanged += new OnProcessValueChangedEventHandler(ECOB_OnProcessValueChanged);

				ExternalModules.Entity.ExtBusA.OnProcessValueChanged += new OnProcessValueChangedEventHandler(ExtBusA_OnProcessValueChanged);
				ExternalModules.Entity.ExtBusB.OnProcessValueChanged += new OnProcessValueChangedEventHandler(ExtBusB_OnProcessValueChanged);

				ExternalModules.Entity.ExtPB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtPB_OnModuleStatusChanged);
				ExtPB_OnModuleStatusChanged(ExternalModules.Entity.ExtPB, ExternalModules.Entity.ExtPB.ModuleStatus);

				ExternalModules.Entity.ExtPA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtPA_OnModuleStatusChanged);
				ExtPA_OnModuleStatusChanged(ExternalModules.Entity.ExtPA, ExternalModules.Entity.ExtPA.ModuleStatus);

				ExternalModules.Entity.ExtDiff.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtDiff_OnModuleStatusChanged);
				ExtDiff_OnModuleStatusChanged(ExternalModules.Entity.ExtDiff, ExternalModules.Entity.ExtDiff.ModuleStatus);

				ExternalModules.Entity.ExtCCA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtCCA_OnModuleStatusChanged);
				ExternalModules.Entity.ExtCCB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtCCB_OnModuleStatusChanged);
				ExternalModules.Entity.ExtCOA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtCOA_OnModuleStatusChanged);
				ExternalModules.Entity.ExtCOB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtCOB_OnModuleStatusChanged);

				ExternalModules.Entity.ExtBusA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtFieldbusA_OnModuleStatusChanged);
				ExternalModules.Entity.ExtBusB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtFieldbusB_OnModuleStatusChanged);
				// Slot A's tile (_EPAInfo) shows whichever module kind is reported online: current
				// clamp, current output or fieldbus. Any other value, including the pressure
				// module, falls to the pressure case.
				switch (ExternalModules.Entity.ExtA_Online_Type)
				{
					case FunctionType.ExternalCurrentClampA:
						ExtCCA_OnModuleStatusChanged(ExternalModules.Entity.ExtCCA, ExternalModules.Entity.ExtCCA.ModuleStatus);
						ECCA_OnProcessValueChanged(null);
						break;

					case FunctionType.ExternalCurrentOutputA:
						ExtCOA_OnModuleStatusChanged(ExternalModules.Entity.ExtCOA, ExternalModules.Entity.ExtCOA.ModuleStatus);
						ECOA_OnProcessValueChanged(null);

						break;

					case FunctionType.Fieldbus:
						ExtFieldbusA_OnModuleStatusChanged(ExternalModules.Entity.ExtBusA, ExternalModules.Entity.ExtBusA.ModuleStatus);
						ExtBusA_OnProcessValueChanged(null);
						break;

                    case FunctionType.ExternalPressureModuleA:
                    default:
						ExtPA_OnModuleStatusChanged(ExternalModules.Entity.ExtPA, ExternalModules.Entity.ExtPA.ModuleStatus);
						EPA_OnProcessValueChanged(null);
						break;

				}


				// Slot B mirrors slot A on _EPBInfo, and any unlisted type falls back to the
				// pressure module B handlers.
				switch (ExternalModules.Entity.ExtB_Online_Type)
				{
					case FunctionType.ExternalCurrentClampB:
						ExtCCB_OnModuleStatusChanged(ExternalModules.Entity.ExtCCB, ExternalModules.Entity.ExtCCB.ModuleStatus);
						ECCB_OnProcessValueChanged(null);
						break;

					case FunctionType.ExternalCurrentOutputB:
						ExtCOB_OnModuleStatusChanged(ExternalModules.Entity.ExtCOB, ExternalModules.Entity.ExtCOB.ModuleStatus);
						ECOB_OnProcessValueChanged(null);
						break;

					case FunctionType.Fieldbus:
						ExtFieldbusB_OnModuleStatusChanged(ExternalModules.Entity.ExtBusB, ExternalModules.Entity.ExtBusB.ModuleStatus);
						ExtBusB_OnProcessValueChanged(null);
						break;

                    case FunctionType.ExternalPressureModuleB:
                    default:
						ExtPB_OnModuleStatusChanged(ExternalModules.Entity.ExtPB, ExternalModules.Entity.ExtPB.ModuleStatus);
						EPB_OnProcessValueChanged(null);
						break;

				}
			}
		}

		/// <summary>
		/// Repacks the external tiles into rows of two starting at y=520. displayEPA means "next
		/// free cell is the left column". Example: with both slots online, A goes to (15,520), B to
		/// (247,520), y becomes 610, and Diff goes to (15,610). With only B online, B goes to
		/// (15,520) and Diff to (247,520). With neither online, Diff goes to (15,520).
		/// </summary>
		private void RelayoutACM()
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					bool displayEPA = true; int y = 520;

					if (ExternalModules.Entity.ExtA_Online)
					{
						_EPAInfo.Location = new Point(15, y);
						displayEPA = !displayEPA;
					}

					if (ExternalModules.Entity.ExtB_Online)
					{
						if (displayEPA)
						{
							_EPBInfo.Location = new Point(15, y);
						}
						else
						{
							_EPBInfo.Location = new Point(247, y);
							y += 90;
						}
						displayEPA = !displayEPA;
					}

					_EPDiffInfo.Location = (displayEPA ? new Point(15, y) : new Point(247, y));

				},
				() => // finalized
				{

				}
			);
		}
		#endregion

		#region EventHandlers
		/// <summary>
		/// Copies the current EM channel's unit name and value text into its tile. The sender
		/// argument is not used, which is why the initial fill passes null. The finalized delegate
		/// detaches all module subscriptions.
		/// </summary>
		private void EM_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					_EMInfo.UnitText = ElectricityM.Entity.CurrentChannel.PV.UnitName;
					_EMInfo.ValueText = ElectricityM.Entity.CurrentChannel.PVText;
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ES_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					_ESInfo.UnitText = ElectricityS.Entity.CurrentChannel.PV.UnitName;
					_ESInfo.ValueText = ElectricityS.Entity.CurrentChannel.PVText;
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		#region External Modules
		/// <summary>
		/// Slot A pressure value. It writes to the same tile as the clamp, output and fieldbus
		/// handlers of slot A, so the most recent event of any of them sets the text.
		/// </summary>
		private void EPA_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					_EPAInfo.UnitText = ExternalModules.Entity.ExtPA.PV.UnitName;
					_EPAInfo.ValueText = ExternalModules.Entity.ExtPA.PVText;
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		/// <summary>
		/// On Running, the tile takes the sender's active image and is shown; on any other status
		/// it is hidden. In both cases the external tiles are repacked, because RelayoutACM reads
		/// the online flags of both slots.
		/// </summary>
		private void ExtPA_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (status == ModuleStatus.Running)
					{
						_EPAInfo.HeaderImage = (sender as BaseChannel).ActiveImage;
						_EPAInfo.Show();
					}
					else
					{
						_EPAInfo.Hide();
					}
					RelayoutACM();
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void EPB_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					_EPBInfo.UnitText = ExternalModules.Entity.ExtPB.PV.UnitName;
					_EPBInfo.ValueText = ExternalModules.Entity.ExtPB.PVText;
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtPB_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (status == ModuleStatus.Running)
					{
						_EPBInfo.HeaderImage = (sender as BaseChannel).ActiveImage;
						_EPBInfo.Show();
					}
					else
					{
						_EPBInfo.Hide();
					}
					RelayoutACM();
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void EPDiff_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					_EPDiffInfo.UnitText = ExternalModules.Entity.ExtDiff.PV.UnitName;
					_EPDiffInfo.ValueText = ExternalModules.Entity.ExtDiff.PVText;
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		/// <summary>
		/// The differential tile keeps the header image set in the constructor, so only its
		/// visibility changes here.
		/// </summary>
		private void ExtDiff_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (status == ModuleStatus.Running)
					{
						_EPDiffInfo.Show();
					}
					else
					{
						_EPDiffInfo.Hide();
					}
					RelayoutACM();
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		#region ModuleExtA Current / Output
		/// <summary>
		/// Failures while reading the clamp's value are swallowed, which leaves the tile showing
		/// its previous text.
		/// </summary>
		private void ECCA_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					try
					{
						_EPAInfo.UnitText = ExternalModules.Entity.ExtCCA.PV.UnitName;
						_EPAInfo.ValueText = ExternalModules.Entity.ExtCCA.PVText;
					}
					catch { }
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtCCA_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{


					if (status == ModuleStatus.Running)
					{
						_EPAInfo.HeaderImage = (sender as BaseChannel).ActiveImage;
						_EPAInfo.Show();
					}
					else
					{
						_EPAInfo.Hide();
					}
					RelayoutACM();
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ECCB_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					try
					{
						_EPBInfo.UnitText = ExternalModules.Entity.ExtCCB.PV.UnitName;
						_EPBInfo.ValueText = ExternalModules.Entity.ExtCCB.PVText;
					}
					catch { }
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtCCB_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (status == ModuleStatus.Running)
					{
						_EPBInfo.HeaderImage = (sender as BaseChannel).ActiveImage;
						_EPBInfo.Show();
					}
					else
					{
						_EPBInfo.Hide();
					}
					RelayoutACM();

				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}
		#endregion

		#region ModuleExtA Oil Sensor
		private void ECOA_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					try
					{
						_EPAInfo.UnitText = ExternalModules.Entity.ExtCOA.PV.UnitName;
						_EPAInfo.ValueText = ExternalModules.Entity.ExtCOA.PVText;
					}
					catch { }
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtCOA_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{

					if (status == ModuleStatus.Running)
					{
						_EPAInfo.HeaderImage = (sender as BaseChannel).ActiveImage;
						_EPAInfo.Show();
					}
					else
					{
						_EPAInfo.Hide();
					}
					RelayoutACM();

				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ECOB_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					try
					{
						_EPBInfo.UnitText = ExternalModules.Entity.ExtCOB.PV.UnitName;
						_EPBInfo.ValueText = ExternalModules.Entity.ExtCOB.PVText;
					}
					catch { }
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtCOB_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (status == ModuleStatus.Running)
					{
						_EPBInfo.HeaderImage = (sender as BaseChannel).ActiveImage;
						_EPBInfo.Show();
					}
					else
					{
						_EPBInfo.Hide();
					}

					RelayoutACM();
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}
		#endregion

		#region ModuleExtA Fieldbus
		/// <summary>
		/// Fieldbus modules expose the header image on their current channel, not on the sender.
		/// Exceptions here are written to the debug log, and the tile keeps its earlier state.
		/// </summary>
		private void ExtFieldbusA_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					try
					{
						if (status == ModuleStatus.Running)
						{
							_EPAInfo.HeaderImage = ExternalModules.Entity.ExtBusA.CurrentChannel.ActiveImage;
							_EPAInfo.Show();
						}
						else
						{
							_EPAInfo.Hide();
						}

						RelayoutACM();
					}
					catch (Exception exx)
					{
						LogHelper.WriteDebug(typeof(ucControlCenter), exx.StackTrace);
					}
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtBusA_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					try
					{
						// For fieldbus, the unit name is read directly from the current channel,
						// not from a PV object as in the other modules.
						_EPAInfo.UnitText = ExternalModules.Entity.ExtBusA.CurrentChannel.UnitName;
						_EPAInfo.ValueText = ExternalModules.Entity.ExtBusA.CurrentChannel.PVText;
					}
					catch (Exception exx)
					{
						LogHelper.WriteDebug(typeof(ucControlCenter), exx.StackTrace);
					}
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtFieldbusB_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (status == ModuleStatus.Running)
					{
						_EPBInfo.HeaderImage = ExternalModules.Entity.ExtBusB.CurrentChannel.ActiveImage;
						_EPBInfo.Show();
					}
					else
					{
						_EPBInfo.Hide();
					}

					RelayoutACM();
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}

		private void ExtBusB_OnProcessValueChanged(IChannel sender)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					try
					{
						_EPBInfo.UnitText = ExternalModules.Entity.ExtBusB.CurrentChannel.UnitName;
						_EPBInfo.ValueText = ExternalModules.Entity.ExtBusB.CurrentChannel.PVText;
					}
					catch (Exception exx)
					{
						LogHelper.WriteDebug(typeof(ucControlCenter), exx.StackTrace);
					}
				},
				() => // finalized
				{
					RegisterModule(false);
				}
			);
		}
		#endregion
		#endregion
		#endregion


		#region Info
		/// <summary>
		/// Copy-mode tap shared by the EM, ES and external tiles. It hands the tapped tile's value
		/// text to OnGetItemValueText. Only when the hook returns true does it show the copied
		/// message and close the panel; false leaves the panel open without a message.
		/// </summary>
		void _Info_Tapped(object sender, EventArgs e)
		{
			if (OnGetItemValueText != null && sender is ucRuningInfoButton)
			{
				ucRuningInfoButton info = (ucRuningInfoButton)sender;
				bool noticed = false;
				if (OnGetItemValueText(info.ValueText))
				{
					noticed = true;
					GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("RunningInfo_Coppied"), StringsManager.GetString("RunningInfo"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				if (noticed)
				{
					this.Close();
				}
			}
		}

		/// <summary>
		/// Shows module information for slot A, checking in the order pressure module, current
		/// clamp, current output. Only the pressure module passes its serial number and software
		/// version. If none of the three is online, nothing opens.
		/// </summary>
		private void ShowPAInfo(object sender, EventArgs e)
		{
			if (ExternalModules.Entity.ExtPA.IsOnline)
			{
				var eip = ExternalModules.Entity.ExtPA;
				using (var moduleInfo = new ModuleInformationForm(eip, eip.SN, eip.SWVersion.ToString()))
				{
					moduleInfo.ShowDialog();
				}
			}
			else if (ExternalModules.Entity.ExtCCA.IsOnline)
			{
				using (var moduleInfo = new ModuleInformationForm(ExternalModules.Entity.ExtCCA))
				{
					moduleInfo.ShowDialog();
				}
			}
			else if (ExternalModules.Entity.ExtCOA.IsOnline)
			{
				using (var moduleInfo = new ModuleInformationForm(ExternalModules.Entity.ExtCOA))
				{
					moduleInfo.ShowDialog();
				}
			}
		}

		private void ShowPBInfo(object sender, EventArgs e)
		{
			if (ExternalModules.Entity.ExtPB.IsOnline)
			{
				var eip = ExternalModules.Entity.ExtPB;
				using (var moduleInfo = new ModuleInformationForm(eip, eip.SN, eip.SWVersion.ToString()))
				{
					moduleInfo.ShowDialog();
				}
			}
			else if (ExternalModules.Entity.ExtCCB.IsOnline)
			{
				using (var moduleInfo = new ModuleInformationForm(ExternalModules.Entity.ExtCCB))
				{
					moduleInfo.ShowDialog();
				}
			}
			else if (ExternalModules.Entity.ExtCOB.IsOnline)
			{
				using (var moduleInfo = new ModuleInformationForm(ExternalModules.Entity.ExtCOB))
				{
					moduleInfo.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Differential module information opens only when the differential module is enabled in
		/// its configuration; the online state is not checked.
		/// </summary>
		private void ShowDiffInfo(object sender, EventArgs e)
		{
			if (DifferentialPressureModuleConfig.Enable)
			{
				var epdiff = ExternalModules.Entity.ExtDiff;
				using (var moduleInfo = new ModuleInformationForm(epdiff))
				{
					moduleInfo.ShowDialog();
				}
			}
		}
		#endregion

		/// <summary>
		/// The event's date fills the tile's unit line and the time fills its value line.
		/// </summary>
		private void SystemClock_OnDateTimeChanged(object sender, DateTimeEx dateTimeEx)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					_DateTimeInfo.UnitText = dateTimeEx.ToDateString();
					_DateTimeInfo.ValueText = dateTimeEx.ToTimeString();
				},
				() => // finalized
				{
					RegisterEvents(false);
				}
			);
		}


		private void _DateTimeInfo_Tapped(object sender, EventArgs e)
		{
			if (isTappedDataTimeEventEnable)
			{
				if (OnSystemDateTimeInfoTapped != null) OnSystemDateTimeInfoTapped(sender, e);
			}
		}

		/// <summary>
		/// Shows the battery level in the tile's unit line. A LifePercent of 85 shows as "85% ".
		/// </summary>
		private void PowerManager_OnBatteryStatusInfoChanged(object sender, BatteryStatusInfo batInfo)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					_BatteryInfo.UnitText = (batInfo.LifePercent).ToString() + "% ";

				},
				() => // finalized
				{
					RegisterEvents(false);
				}
			);
		}

		private void _BatteryInfo_Tapped(object sender, EventArgs e)
		{
			if (isTappedBatteryEventEnable)
			{
				if (OnBatteryInfoTapped != null)
				{
					OnBatteryInfoTapped(sender, e);
				}
			}
		}

		/// <summary>
		/// Both event arguments are ignored, because the values are read from BMP.Entity. That lets
		/// registration call it with nulls. It updates the ATM and temperature tiles together, and
		/// only while a temperature variable exists; otherwise both tiles keep their previous text.
		/// </summary>
		private void ATM_OnPVChanged(IChannel sender, TVar value)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (BMP.Entity.TemperatureVar != null)
					{
						_ATMInfo.UnitText = BMP.Entity.UnitName;
						_ATMInfo.ValueText = BMP.Entity.PVText;

						_TempInfo.UnitText = BMP.Entity.TemperatureVar.UnitName;
                        _TempInfo.ValueText = BMP.Entity.TemperatureVar.ValueText;
					}
				},
				() => // finalized
				{
					RegisterEvents(false);
				}
			);
		}

		/// <summary>
		/// Toggles the screen lock state and closes the panel. An exception from either step is
		/// logged, and the panel then stays open.
		/// </summary>
		private void btnLock_Tapped(object sender, EventArgs e)
		{
			try
			{
				ScreenLocker.Entity.Locked = !ScreenLocker.Entity.Locked;
                this.Close();
			}
			catch (Exception ex)
			{
				LogHelper.WriteInfo(typeof(ucControlCenter), ex.ToString());
			}
		}

		/// <summary>
		/// Started shows the on image, Connected the connected image, and any other status the off
		/// image. The previous status is not used, so registration passes the current status for
		/// both.
		/// </summary>
		private void Entity_OnBLEStateChanged(BLEServiceStatus curStatus, BLEServiceStatus preStatus)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (curStatus == BLEServiceStatus.Started)
						btnBlueTooth.Image = ImagesManager.ControlCenter.BlueToothOn;
					else if (curStatus == BLEServiceStatus.Connected)
						btnBlueTooth.Image = ImagesManager.ControlCenter.BlueToothConnected;
					else
						btnBlueTooth.Image = ImagesManager.ControlCenter.BlueToothOff;
				},
				() => // final
				{
					RegisterEvents(false);
				});
		}

		/// <summary>
		/// A Connected or Started service counts as on. The tap stops broadcasting and stores
		/// IsOpened false; otherwise it stores IsOpened true and starts broadcasting. The button
		/// image changes later, through OnStatusChanged.
		/// </summary>
		private void btnBlueTooth_Tapped(object sender, EventArgs e)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (BLEService.Instance.Status == BLEServiceStatus.Connected || BLEService.Instance.Status == BLEServiceStatus.Started)
					{
						BLEService.Instance.StopBroadcasting();
						SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened = false;
					}
					else
					{
						SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened = true;
						BLEService.Instance.StartBroadcasting();	
					}

				},
				()=> // final
				{
					RegisterEvents(false);
				});
        }

		/// <summary>
		/// Reflects the loop-power state in the 24V button image. Registration calls it with the
		/// current LoopPowerEnabled value.
		/// </summary>
		private void Entity_OnLoopPowerEnabledChanged(ElectricityM electricity, bool enabled)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					this.btn24V.Image = enabled ? ImagesManager.ControlCenter.V24On : ImagesManager.ControlCenter.V24Off;
				},
				() => // final
				{
					RegisterEvents(false);
				});
		}

		/// <summary>
		/// On a HART channel, two states are refused with a warning instead of a toggle: IPIR with
		/// loop power on, and non-IPIR with loop power off. Every other combination, including any
		/// non-HART channel, flips LoopPowerEnabled through SetLoopPower. The button image follows
		/// through OnLoopPowerEnabledChanged.
		/// </summary>
		private void btn24V_Tapped(object sender, EventArgs e)
		{
            if (ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HART &&ElectricityM.Entity.HARTChannel.IsIPIR && ElectricityM.Entity.LoopPowerEnabled)
            {
                GlobalPopupManager.ShowMessagePopup(_HARTIPIR_CLOSE24V_FORMID,
               StringsManager.GetString("HART_IPIR_Close24V"),
                StringsManager.GetString("HART"),
               MessageBoxButtons.OK,
               MessageBoxIcon.Exclamation);
            }
            else if(ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HART && !ElectricityM.Entity.HARTChannel.IsIPIR && !ElectricityM.Entity.LoopPowerEnabled)
            {
                GlobalPopupManager.ShowMessagePopup(_HARTIPIR_CLOSE24V_FORMID,
                StringsManager.GetString("HART_EPER_Close24V"),
                 StringsManager.GetString("HART"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
            }
            else
			ElectricityM.Entity.SetLoopPower(!ElectricityM.Entity.LoopPowerEnabled);
		}

		private void btnExt_Tapped(object sender, EventArgs e)
		{
			using (ExternSelmetraConfigForm extSelmetra = new ExternSelmetraConfigForm())
			{
				extSelmetra.ShowDialog();
			}
		}

		/// <summary>
		/// The panel closes first, and a one-shot 200 ms timer captures the screen afterwards. The
		/// tick disables the timer before capturing, so a slow CopyScreen cannot fire a second
		/// capture, and then disposes it. The timer is created locally; _Timer is not involved.
		/// </summary>
		private void btnSnapshot_Click(object sender, EventArgs e)
		{
            this.Close();
            Timer shot = new Timer();
            shot.Tick += (s, a) => {
                shot.Enabled = false;
                Snapshot.Entity.isSDC = this.IsSDCControlCenter;
                Snapshot.Entity.CopyScreen();
                shot.Dispose();
            };
            shot.Interval = 200;
            shot.Enabled = true;
		}

		void btnNotify_Tapped(object sender, EventArgs e)
		{
			if (OnDiagnosisCenterTapped != null) OnDiagnosisCenterTapped(sender, e);
		}

		/// <summary>
		/// Switches the notify icon between the alarm and normal images. Registration calls it with
		/// whether any diagnosable exception exists.
		/// </summary>
		private void ExceptionDiagnosingStatusChanged(bool diagnosed)
		{
			UIHelper.UIThread
			(
				this,
				() =>
				{
					if (diagnosed)
					{
						btnNotify.Image = ImagesManager.ControlCenter.NotifyAlarm;
					}
					else
					{
						btnNotify.Image = ImagesManager.ControlCenter.Notify;
					}
				},
				() => // Final
				{
					RegisterEvents(false);
				}
			);
		}

		void ucRunningInfoForm_Disposed(object sender, EventArgs e)
		{
			RegisterEvents(false);
			RegisterModule(false);
		}

		/// <summary>
		/// Detaching on close stops module and system events from updating a form that is going
		/// away. The calls only remove handlers, so repeating them on dispose has no further
		/// effect.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			RegisterEvents(false);
			RegisterModule(false);
			base.OnClosing(e);
		}

		private void BtnBack_Click(object sender, EventArgs e)
		{
			// when user want to goto main menu, then close control center form
                this.Close();
		}

		public void SetTappedDataTimeEventEnable(bool enable)
		{
			isTappedDataTimeEventEnable = enable;
		}

		public void SetTappedBatteryEventEnable(bool enable)
		{
			isTappedBatteryEventEnable = enable;
		}

		/// <summary>
		/// Besides gating the unit picker, this also enables or disables the ATM tile itself.
		/// </summary>
		public void SetTappedATMEnable(bool enable)
		{
			_ChangeATMUnitEnable = enable;
			_ATMInfo.Enabled = enable;
		}

		/// <summary>
		/// Disposes the designer container when disposing, and stops and releases _Timer if one was
		/// ever assigned.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (_Timer != null)
			{
				_Timer.Enabled = false;
				_Timer.Dispose();
				_Timer = null;
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Designer defaults. The constructor later overrides sizes, locations, images and
		/// visibility according to lockEnabled and host capabilities. btnBack is the transparent
		/// 480x56 strip across the top, and tapping it closes the panel.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnBlueTooth = new SOLVIZA.Windows.Forms.ucButton();
			this.btnLock = new SOLVIZA.Windows.Forms.ucButton();
			this.btn24V = new SOLVIZA.Windows.Forms.ucButton();
			this.btnNotify = new SOLVIZA.Windows.Forms.ucButton();
			this.btnBack = new SOLVIZA.Windows.Forms.ucButton();
			this.btnSnapShot = new SOLVIZA.Windows.Forms.ucButton();
			this.btnExt = new SOLVIZA.Windows.Forms.ucButton();
			this.SuspendLayout();
			// 
			// btnBlueTooth
			// 
			this.btnBlueTooth.Location = new System.Drawing.Point(247, 250);
			this.btnBlueTooth.Name = "btnBlueTooth";
			this.btnBlueTooth.Size = new System.Drawing.Size(100, 80);
			this.btnBlueTooth.TabIndex = 1;
			this.btnBlueTooth.TextHeight = 50;
			this.btnBlueTooth.TransParent = false;
			this.btnBlueTooth.Tapped += new System.EventHandler(this.btnBlueTooth_Tapped);
			this.btnBlueTooth.Visible = false;
			// 
			// btnLock
			// 
			this.btnLock.Location = new System.Drawing.Point(247, 70);
			this.btnLock.Name = "btnLock";
			this.btnLock.Size = new System.Drawing.Size(100, 170);
			this.btnLock.TabIndex = 0;
			this.btnLock.TextHeight = 50;
			this.btnLock.TransParent = false;
			this.btnLock.Tapped += new System.EventHandler(this.btnLock_Tapped);
			// 
			// btn24V
			// 
			this.btn24V.Location = new System.Drawing.Point(247, 340);
			this.btn24V.Name = "btn24V";
			this.btn24V.Size = new System.Drawing.Size(100, 80);
			this.btn24V.TabIndex = 1;
			this.btn24V.TextHeight = 50;
			this.btn24V.TransParent = false;
			this.btn24V.Tapped += new System.EventHandler(this.btn24V_Tapped);
			this.btn24V.Visible = false;
			// 
			// btnNotify
			// 
			this.btnNotify.Location = new System.Drawing.Point(365, 250);
			this.btnNotify.Name = "btnNotify";
			this.btnNotify.Size = new System.Drawing.Size(100, 80);
			this.btnNotify.TabIndex = 1;
			this.btnNotify.TextHeight = 50;
			this.btnNotify.TransParent = false;
			this.btnNotify.Visible = false;
			// 
			// btnExt
			// 
			this.btnExt.Location = new System.Drawing.Point(365, 340);
			this.btnExt.Name = "btnExt";
			this.btnExt.Size = new System.Drawing.Size(100, 80);
			this.btnExt.TabIndex = 1;
			this.btnExt.TextHeight = 50;
			this.btnExt.TransParent = false;
			this.btnExt.Tapped += new System.EventHandler(this.btnExt_Tapped);
			this.btnExt.Visible = false;
			// 
			// btnSnapShot
			// 
			this.btnSnapShot.Location = new System.Drawing.Point(365, 70);
			this.btnSnapShot.Size = new System.Drawing.Size(100, 170);
			this.btnSnapShot.Name = "btnSnapShot";
			this.btnSnapShot.TransParent = false;
			this.btnSnapShot.Tapped += new System.EventHandler(this.btnSnapshot_Click);
			this.btnSnapShot.Visible = false;
			// 
			// btnBack
			// 
			this.btnBack.Location = new System.Drawing.Point(0, 0);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(480, 56);
			this.btnBack.TabIndex = 0;
			this.btnBack.TextHeight = 50;
			this.btnBack.TransParent = true;
			this.btnBack.Tapped += new System.EventHandler(this.BtnBack_Click);
			// 
			// ucControlCenter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 800);
			this.Controls.Add(this.btnNotify);
			this.Controls.Add(this.btn24V);
			this.Controls.Add(this.btnBlueTooth);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnLock);
			this.Controls.Add(this.btnSnapShot);
			this.Controls.Add(this.btnExt);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ucControlCenter";
			this.StatusBarVisible = false;
			this.Text = "ucControlCenter";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
