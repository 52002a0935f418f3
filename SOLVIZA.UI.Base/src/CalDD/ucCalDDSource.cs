/*
 * Displays and drives the source channel held in slot 1 of ChannelManager.Entity.CurrentChannels:
 * its icon, range text, unit and process value. Tapping the value opens a numeric entry box, and
 * tapping the unit opens a unit picker. Setting CurrentChannel detaches handlers from the old
 * channel, attaches them to the new one and replays the overrange, config and value handlers, so
 * the labels are current at once. ChannelManager notifications for pressure modules, external
 * channels and the null source all go through OnChannelChanged. That method swaps the channel,
 * syncs the calibrator and, for voltage, current and HART loop sources outside analog transmitter
 * mode, opens the manual step strip. A popup menu built on first use passes its item tags to
 * ucManualStep through a private event, and owners should call SafeDispose so the shared manager
 * and channel drop their references to this control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using XmasCE.OS;
using SOLVIZA.Core;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Conversion;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.UI.Base.ManualStep;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Pressure;
using XmasCE.IO.Log;

namespace SOLVIZA.UI.Base.CalDD
{
    /// <summary>
    /// This is channel source control, used in CALDD and Calibrator.
    /// </summary>
    public class ucCalDDSource : ucUserControl
    {
        System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// event when channel changed
        /// </summary>
        public delegate void ChannelChangedHandler();
        /// <summary>
        /// channel changed event
        /// </summary>
        public event ChannelChangedHandler ChannelChangedEvent = null;

        private ucButton btnManualStepMenu;
        private SOLVIZA.UI.Base.ManualStep.ucManualStep ucManualStep;
        private SOLVIZA.Windows.Forms.ucLabel lblItemImg;
        private SOLVIZA.UI.Components.Components.ucManualNumber lblValue;
        private SOLVIZA.Windows.Forms.ucLabel lblItem;
        private SOLVIZA.Windows.Forms.ucLabel lblUnit;
        private ucAutoStepInfo _stepInfo;
        private ucSlopeInfo _slopeInfo;

        private ElectricityS _electricityS = ElectricityS.Entity;
        private Module.Pressure.PressureModule _epmA = Module.Pressure.ExternalModules.Entity.ExtPA;
        private Module.Pressure.PressureModule _epmB = Module.Pressure.ExternalModules.Entity.ExtPB;
        private Module.Pressure.DifferentialPressureModule _epmDiff = Module.Pressure.ExternalModules.Entity.ExtDiff;

        /// <summary>
        /// When true, config changes refresh only the value and colour and leave lblUnit and
        /// lblItem untouched, so text set through ChannelRangeText survives them.
        /// </summary>
        private bool forTransmitter = false;

        /// <summary>
        /// When true, tapping the value does nothing, so no setpoint can be typed in from this
        /// control.
        /// </summary>
        private bool forbitEdit = false;//是否能够手动输入

        /// <summary>
        /// Lays out a 480 by 260 surface: icon and item text across the top, the unit at y 65, the
        /// large value at y 115 and the manual step strip at y 200. The strip and its menu button
        /// stay hidden until OnManualStepClick shows them.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblValue = new SOLVIZA.UI.Components.Components.ucManualNumber();
            this.lblItem = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.ucManualStep = new SOLVIZA.UI.Base.ManualStep.ucManualStep();
            this.lblItemImg = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnManualStepMenu = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // btnManualStepMenu
            // 
            this.btnManualStepMenu.Location = new System.Drawing.Point(420, 15);
            this.btnManualStepMenu.Size = new System.Drawing.Size(50, 50);
            this.btnManualStepMenu.Tapped += new System.EventHandler(btnManualStepMenu_Tapped);
            this.btnManualStepMenu.Visible = false;
            this.btnManualStepMenu.BringToFront();
            this.btnManualStepMenu.Image = Resources.ImagesManager.Menu.ManaulMenu;
            this.btnManualStepMenu.ActiveImage = Resources.ImagesManager.Menu.ManaulMenuActive;
            this.btnManualStepMenu.TransParent = true;

            // 
            // lblValue
            // 
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.RightCenter;
            this.lblValue.Location = new System.Drawing.Point(0, 115);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(420, 85);
            this.lblValue.TabIndex = 5;
            this.lblValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextOnly;
            this.lblValue.Tapped += new System.EventHandler(this.lblValue_Tapped);
            // 
            // lblItem
            // 
            this.lblItem.Alignment = SOLVIZA.Windows.Forms.Alignment.LeftCenter;
            this.lblItem.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblItem.IsDefaultColorKey = false;
            this.lblItem.Location = new System.Drawing.Point(73, 15);
            this.lblItem.Name = "lblItem";
            this.lblItem.Size = new System.Drawing.Size(158, 50);
            this.lblItem.TabIndex = 0;
            this.lblItem.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblItem.FormatTextAsRange = true;
            this.lblItem.OpenTextRectBackgroundBlock = true;
            // 
            // lblUnit
            // 
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.RightCenter;
            this.lblUnit.Location = new System.Drawing.Point(195, 65);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(225, 50);
            this.lblUnit.TabIndex = 7;
            this.lblUnit.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextOnly;
            this.lblUnit.AutoAdjustmentFont = true;
            this.lblUnit.Tapped += new System.EventHandler(this.lblUnit_Tapped);
            // 
            // ucManualStep
            // 
            this.ucManualStep.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.ucManualStep.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.ucManualStep.Location = new System.Drawing.Point(0, 200);
            this.ucManualStep.Name = "ucManualStep";
            this.ucManualStep.Size = new System.Drawing.Size(480, 60);
            this.ucManualStep.TabIndex = 20;
            this.ucManualStep.Visible = false;
            // 
            // lblItemImg
            // 
            this.lblItemImg.Alignment = SOLVIZA.Windows.Forms.Alignment.LeftCenter;
            this.lblItemImg.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblItemImg.IsDefaultColorKey = false;
            this.lblItemImg.Location = new System.Drawing.Point(15, 15);
            this.lblItemImg.Name = "lblItemImg";
            this.lblItemImg.Size = new System.Drawing.Size(50, 50);
            this.lblItemImg.TabIndex = 0;
            this.lblItemImg.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;

            // 
            // ucCalDDSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.ucManualStep);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblItem);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.lblItemImg);
            this.Controls.Add(this.btnManualStepMenu);
            this.Name = "ucCalDDSource";
            this.Size = new System.Drawing.Size(480, 260);
            this.BottomBorder = false;
            this.Border = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// True for the same three function types for which OnChannelChanged opens the manual step
        /// strip by itself.
        /// </summary>
        public bool isPersistentManualStep
        {
            get
            {
                return CurrentChannel.FunctionType == FunctionType.VOLT_SOURCE
                    || CurrentChannel.FunctionType == FunctionType.CURR_SOURCE
                    || CurrentChannel.FunctionType == FunctionType.HART_LOOP;
            }
        }

        private BaseChannel _currentChannel = null;
        public BaseChannel CurrentChannel
        {
            get
            {
                return _currentChannel;
            }
            set
            {
                // Detach from the outgoing channel first; doing it after the assignment would
                // leave the old channel's events still pointing at this control.
                RegisterModuleEvents(false);
                _currentChannel = value;
                // The setter dereferences the new value right away, so it must not be null.
                lblItemImg.Image = CurrentChannel.ActiveImage;
                lblItem.Text = CurrentChannel.ItemText;
                lblUnit.Text = CurrentChannel.UnitName;
                lblValue.ForeColor = ThemesManager.Theme.ForeColor;
                // Attaching also replays the overrange, config and value handlers, so colour and
                // text match the new channel before ChannelChangedEvent listeners run.
                RegisterModuleEvents(true); 
                if(ChannelChangedEvent != null)
                    ChannelChangedEvent();
            }
        }

        /// <summary>
        /// Write-only. The colour it sets lasts only until the next overrange, stability or channel
        /// change handler repaints lblValue.
        /// </summary>
        public bool OverlimitTag
        {
            set
            {
                if (value)
                    lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                else
                    lblValue.ForeColor = ThemesManager.Theme.ForeColor;
            }
        }

        /// <summary>
        /// Write-only override of the item caption. The unit change handler always overwrites it,
        /// and the config change handler does too unless forTransmitter is set.
        /// </summary>
        public string ChannelRangeText
        {
            set { lblItem.Text = value; }
        }


        public ucCalDDSource()
        {
            InitializeComponent();
            this.SuspendLayout();
            lblItem.Font = new Font("Arial", 14.0f, FontStyle.Bold);
            lblValue.Font = new Font("Arial", 68.0f, FontStyle.Bold);
            // Values edited directly on the number label go straight to output slot 1.
            lblValue.OnValueChanged += new SOLVIZA.UI.Components.Components.OnValueChangedHandle(lblValue_OnValueChanged);
            lblUnit.Font = new Font("Arial", 22.0f, FontStyle.Bold);
            // The setter already attaches module events. OnChannelChanged below repeats the
            // assignment, which is harmless because every attach removes before adding, and it
            // also syncs the calibrator and may open the manual step strip.
            CurrentChannel = ChannelManager.Entity.CurrentChannels[1];
            RegisterEvents(true);
            OnChannelChanged(CurrentChannel);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Detaches the menu dispatcher, the ChannelManager handlers and the channel handlers.
        /// ChannelManager.Entity is shared, and its events would otherwise keep delegates bound to
        /// this control.
        /// </summary>
        public void SafeDispose()
        {
            manualStepItemTappedEvent -= ucManualStep.MenuEventDispatcher;
            RegisterEvents(false);
            RegisterModuleEvents(false);
        }

        /// <summary>
        /// A false result from StartOutput is reported only by an error beep.
        /// </summary>
        private void lblValue_OnValueChanged(object sender, double value)
        {
            if (!ChannelManager.Entity.StartOutput(1, value))
            {
                Sound.Error();
            }
        }

        /// <summary>
        /// Regsiter channelmanager's event.
        /// </summary>
        /// <param name="initial"></param>
        public void RegisterEvents(bool initial)
        {
            // Every handler is removed first, so calling with true twice still leaves one
            // subscription each, and calling with false just detaches. Removing a delegate that
            // was never added does nothing.
            ChannelManager.Entity.OnEPMASChanged -= new OnEPMASChangedEventHandler(ChannelManager_OnEPMASChanged);
            ChannelManager.Entity.OnEPMBSChanged -= new OnEPMBSChangedEventHandler(ChannelManager_OnEPMBSChanged);
            ChannelManager.Entity.OnEPMDIFFSChanged -= new OnEPMDIFFChangedEventHandler(ChannelManager_OnEPMDiffSChanged);

            ChannelManager.Entity.OnEXTASChanged -= new OnEXTASChangedEventHandler(ChannelManager_OnEXTASChanged);
            ChannelManager.Entity.OnEXTBSChanged -= new OnEXTBSChangedEventHandler(ChannelManager_OnEXTBSChanged);

            ChannelManager.Entity.OnNullSChanged -= new OnNullSourceChangedEvnetHandler(Entity_OnNullSChanged);

            if (initial)
            {
                ChannelManager.Entity.OnEPMASChanged += new OnEPMASChangedEventHandler(ChannelManager_OnEPMASChanged);
                ChannelManager.Entity.OnEPMBSChanged += new OnEPMBSChangedEventHandler(ChannelManager_OnEPMBSChanged);
                ChannelManager.Entity.OnEPMDIFFSChanged += new OnEPMDIFFChangedEventHandler(ChannelManager_OnEPMDiffSChanged);

                ChannelManager.Entity.OnEXTASChanged += new OnEXTASChangedEventHandler(ChannelManager_OnEXTASChanged);
                ChannelManager.Entity.OnEXTBSChanged += new OnEXTBSChangedEventHandler(ChannelManager_OnEXTBSChanged);

                ChannelManager.Entity.OnNullSChanged += new OnNullSourceChangedEvnetHandler(Entity_OnNullSChanged);


                // For function types numbered 20 through 23, the displayed channel is replaced by
                // the one ElectricityS.Entity currently holds.
                if ((int)CurrentChannel.FunctionType >= 20 && (int)CurrentChannel.FunctionType <= 23)
                    _electricityS_OnChannelChanged(_electricityS);
            }
        }

        /// <summary>
        /// Colour precedence: the overrange alarm beats stability, and stability beats the normal
        /// colour. Events from any channel other than the displayed one are ignored.
        /// </summary>
        private void CurrentChannel_OnStabledStatusChanged(IChannel sender, bool stabled)
        {
            // The first delegate updates the label. The second delegate passed to
            // UIHelper.UIThread detaches this control from the channel, the same fallback used by
            // the channel handlers below.
            UIHelper.UIThread(this, delegate
            {
                if (sender == CurrentChannel)
                {
                    lblValue.ForeColor = (CurrentChannel.IsOverRange) ? ThemesManager.Theme.AlarmTextClr : (stabled) ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.ForeColor;
                }
            }, delegate
            {
                RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Does nothing while no channel is set or its function type is NONE, so such channels get
        /// neither handlers nor the initial refresh.
        /// </summary>
        private void RegisterModuleEvents(bool initial)
        {

            if (CurrentChannel != null)
            {
                if (CurrentChannel.FunctionType != FunctionType.NONE)
                {
                    // Removing before adding keeps at most one subscription per event, however
                    // often the setter runs.
                    CurrentChannel.OnStabledStatusChanged -= new OnStabledStatusChangedEventHandler(CurrentChannel_OnStabledStatusChanged);
                    _currentChannel.OnChannelConfigChanged -= new OnConfigChangedEventHandler(_currentChannel_OnChannelConfigChanged);
                    _currentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(_currentChannel_OnProcessValueChanged);
                    _currentChannel.OnChannelUnitChanged -= new OnUnitChangedEventHandler(_currentChannel_OnChannelUnitChanged);
                    _currentChannel.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(_currentChannel_OnOverrangeChanged);

                    if (initial)
                    {
                        _currentChannel.OnChannelUnitChanged += new OnUnitChangedEventHandler(_currentChannel_OnChannelUnitChanged);
                        CurrentChannel.OnStabledStatusChanged += new OnStabledStatusChangedEventHandler(CurrentChannel_OnStabledStatusChanged);
                        _currentChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(_currentChannel_OnProcessValueChanged);
                        _currentChannel.OnChannelConfigChanged += new OnConfigChangedEventHandler(_currentChannel_OnChannelConfigChanged);
                        _currentChannel.OnOverrangeChanged += new OnOverrangeChangedEventHandler(_currentChannel_OnOverrangeChanged);
                        // Replays the current state in the order overrange, config, then value.
                        // For pressure channels the config step recomputes the stability colour,
                        // which again puts overrange first.
                        _currentChannel_OnOverrangeChanged(CurrentChannel, CurrentChannel.IsOverRange);
                        _currentChannel_OnChannelConfigChanged(_currentChannel, _currentChannel.CurrentConfig);
                        _currentChannel_OnProcessValueChanged(_currentChannel);
                    }
                }
            }
        }

        /// <summary>
        /// Shows dashes when the module reports no transducer; other statuses leave the value text
        /// as it is.
        /// </summary>
        void ExtP_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            UIHelper.UIThread(this, delegate
            {
                if (status == ModuleStatus.NoTransducerFound)
                {
                    lblValue.Text = "-----";
                }
            }, delegate
            {
                RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// The sender is typed as PressureChannel, but the range text is rewritten only when it is
        /// a PressureModule instance.
        /// </summary>
        void EPM_OnAutoPressureRangeChanged(PressureChannel sender, PressureMultiRangeManager manager)
        {
            UIHelper.UIThread(this, delegate
            {
                if (sender is PressureModule)
                {
                    lblItem.Text = (sender as PressureModule).GetPressureModuleDisplayRangeTextSupportMultiRange(true);
                }
            }, delegate
            {
                RegisterModuleEvents(false);
            });
        }

        void _currentChannel_OnChannelConfigChanged(IChannel sender, ChannelConfig config)
        {
            UIHelper.UIThread(this, delegate
            {
                if (sender == CurrentChannel)
                {
                    this.SuspendLayout();
					if(!forTransmitter)
					{
                    lblUnit.Text = CurrentChannel.UnitName;
                    lblItem.Text = CurrentChannel.ItemText;
					}
                    // The value is redrawn together with the labels, and pressure channels also
                    // get their stability colour recomputed from their Stabled flag.
                    _currentChannel_OnProcessValueChanged(sender);
                    if (CurrentChannel is PressureChannel)
                        CurrentChannel_OnStabledStatusChanged(sender, (CurrentChannel as PressureChannel).Stabled);
                    this.ResumeLayout();
                }
            }, delegate
            {
                RegisterModuleEvents(false);
            });
        }

        void _currentChannel_OnProcessValueChanged(IChannel sender)
        {
            UIHelper.UIThread(this, delegate
            {
                if (sender == CurrentChannel)
                {
                    // Only the displayed channel's PVText is shown; updates from other channels
                    // are dropped.
                    lblValue.Text = CurrentChannel.PVText;
                }
            }, delegate
            {
                RegisterModuleEvents(false);
            });
        }

        void _currentChannel_OnOverrangeChanged(IChannel sender, bool isOverrange)
        {
            UIHelper.UIThread(this, delegate
            {
                // Unlike the stability handler, this does not check which channel raised the
                // event.
                lblValue.ForeColor = (isOverrange) ? ThemesManager.Theme.AlarmTextClr : ThemesManager.Theme.ForeColor;
            }, delegate
            {
                RegisterModuleEvents(false);
            });
        }
        
        /// <summary>
        /// Central switch point for every channel change source. Its fallback delegate is empty, so
        /// nothing is detached if the UI call is not made.
        /// </summary>
        void OnChannelChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, delegate
            {
                CurrentChannel = channel;
                // Tells the manager which channel is now the calibrator's source before any manual
                // step is opened.
                ChannelManager.Entity.CalibratorSynchronizationSourceChannel(CurrentChannel);
                if (channel.FunctionType == FunctionType.VOLT_SOURCE || channel.FunctionType == FunctionType.CURR_SOURCE || channel.FunctionType == FunctionType.HART_LOOP)
                {
                    if (ChannelManager.Entity.Mode != ManagerMode.AnologTransmitter)
                    {
                        // A null sender and null arguments make the strip start from 0 rather than
                        // from the displayed value.
                        OnManualStepClick(null, null);
                    }
                }
            }, delegate
            {
               
            });
        }

        /// <summary>
        /// Each ChannelManager notification here and below hands the announced channel to
        /// OnChannelChanged. Their fallback delegates detach both the manager and the channel
        /// handlers.
        /// </summary>
        void Entity_OnNullSChanged(NullChannel nullSourceChannel)
        {
            UIHelper.UIThread(this, delegate
            {
                OnChannelChanged(nullSourceChannel);
            }, delegate
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Takes its channel from ElectricityS.Entity rather than from the argument, which
        /// RegisterEvents passes as the cached _electricityS.
        /// </summary>
        void _electricityS_OnChannelChanged(ElectricityS electricity)
        {
            UIHelper.UIThread(this, delegate
            {
                OnChannelChanged(ElectricityS.Entity.CurrentChannel);
            }, delegate
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            });
        }

        void ChannelManager_OnEPMASChanged(PressureModule pm)
        {
            UIHelper.UIThread(this, delegate
            {
                OnChannelChanged(pm);
            }, delegate
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            });
        }

        void ChannelManager_OnEPMBSChanged(PressureModule pm)
        {
            UIHelper.UIThread(this, delegate
            {
                OnChannelChanged(pm);
            }, delegate
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            });
        }

        void ChannelManager_OnEPMDiffSChanged(DifferentialPressureModule pm)
        {
            UIHelper.UIThread(this, delegate
            {
                OnChannelChanged(pm);
            }, delegate
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            });
        }

        void ChannelManager_OnEXTASChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, delegate
            {
                OnChannelChanged(channel);
            }, delegate
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            });
        }

        void ChannelManager_OnEXTBSChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, delegate
            {
                OnChannelChanged(channel);
            }, delegate
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            });
        }

        private bool isPulseRuning = false;




        #region ManualStep

        void lblValue_Tapped(object sender, EventArgs e)
        {
			//影藏设置源的输入框
			if(!forbitEdit)
			{
            // Editing requires the slot 1 channel to be outputable, while the limits and start
            // value below come from CurrentChannel.
            IOutputable outputChannel = ChannelManager.Entity.CurrentChannels[1] as IOutputable;
            if (outputChannel != null)
            {
                TVar outputTargetPV = CurrentChannel.PV;
                TRange xferOutputInfo = CurrentChannel.Range;
                // With a transfer function, the limits come from its output side instead of the
                // channel's own range.
                if (CurrentChannel.TxferFunc != null)
                {
                    TStandardXferFunction txf = CurrentChannel.TxferFunc as TStandardXferFunction;
                    xferOutputInfo = txf.OutputInfo;
                }
                try
                {
                // Resistance simulation also accepts exactly 0 outside the range: with LRV 10 and
                // URV 400 the validator takes 0 and 250 but rejects 5. Frequency uses scientific
                // notation, and all other types get a plain LRV to URV box.
                using (NewNumericBox frmNumeric = (CurrentChannel.FunctionType == FunctionType.RESISTANCE_SIMULATE) ?
                    new NewNumericBox(string.Format("(0 ,{0} ~ {1}){2}", TextConverter.Format(xferOutputInfo.LRV, xferOutputInfo.Decimals, false), TextConverter.Format(xferOutputInfo.URV, xferOutputInfo.Decimals, false), xferOutputInfo.UnitName), CurrentChannel.PV.Decimals, delegate(double textValue)
                    {
                        return ((TextConverter.Compare(textValue, 0)) == 0 || TextConverter.IsValueInRange(textValue, xferOutputInfo.LRV, xferOutputInfo.URV, xferOutputInfo.Decimals));
                    }) :
                    (CurrentChannel.FunctionType == FunctionType.FREQ_SIMULATE) ?
                    new NewNumericBox(xferOutputInfo.LRV, xferOutputInfo.URV, xferOutputInfo.Decimals, xferOutputInfo.UnitName)
                    {
                        Style = TextStyle.Scientific
                    } :
                    new NewNumericBox(xferOutputInfo.LRV, xferOutputInfo.URV, xferOutputInfo.Decimals, xferOutputInfo.UnitName))
                {
                    // The box opens on the present value with its text selected, so typing
                    // replaces it.
                    frmNumeric.Value = outputTargetPV.Value;
                    frmNumeric.TextSelected = true;
                    frmNumeric.Title = StringsManager.GetString("Setpoint");
                    if (frmNumeric.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // While the step strip is visible, the typed value goes to the strip
                        // through SetValue instead of being output directly.
                        if (ucManualStep.Visible)
                        {
                            ucManualStep.SetValue(frmNumeric.Value);
                        }
                        else if (!ChannelManager.Entity.StartOutput(1, frmNumeric.Value))
                            Sound.Error();
                    }
                }
                }
                catch (Exception ex)
                {
                    // Failures while building or showing the box are only logged; no output is
                    // started.
                    LogHelper.WriteInfo(typeof(int), "SetVagueValue: " + ex.Message + ex.StackTrace);
                }
            }
			}
        }

        void lblUnit_Tapped(object sender, EventArgs e)
        {
            // Channels without unit options ignore the tap.
            if (CurrentChannel.UnitOptions != null)
            {
				// External pressure modules must be online. Their picker adds custom unit slots,
				// the channel's pressure range and the units listed in
				// ExternalModules.Entity.currentUnits as ones that may not be modified.
				if(CurrentChannel.FunctionType ==	SOLVIZA.Module.Base.FunctionType.EXTM_PM
					||  CurrentChannel.FunctionType == SOLVIZA.Module.Base.FunctionType.EXTM_DP)
				{
				   if (!CurrentChannel.IsOnline) return; //未在线，功能不可用
				   using (SelectionsBoxForm frmUnit = new SelectionsBoxForm(_currentChannel.UnitOptions, _currentChannel.Unit,
				        CustomUnitEditForm.CUSTOM_COUNT, true,((IChannel)CurrentChannel as PressureChannel).PRange))
					{
						frmUnit.Title = StringsManager.GetString("UnitSelect");
						
						 frmUnit.ProhibitionModifyUnits = Module.Pressure.ExternalModules.Entity.currentUnits;
						
						if (frmUnit.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							// A rejected unit only beeps; an accepted one reaches the labels
							// through OnChannelUnitChanged.
							if (!_currentChannel.SetUnit(frmUnit.unit)) Sound.Error();
						}
					}
				}
				else
				{
					using (SelectionsBoxForm frmUnit = new SelectionsBoxForm(_currentChannel.UnitOptions, _currentChannel.Unit))
					{
						frmUnit.Title = StringsManager.GetString("UnitSelect");

						if (frmUnit.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							if (!_currentChannel.SetUnit(frmUnit.unit)) Sound.Error();
						}
					}
				}
            }
        }

        /// <summary>
        /// Unlike the other channel handlers, this updates the labels directly without going
        /// through UIHelper.UIThread.
        /// </summary>
        private void _currentChannel_OnChannelUnitChanged(IChannel sender, Unit unit)
        {
            lblUnit.Text = CurrentChannel.UnitName;
            lblItem.Text = CurrentChannel.ItemText;
            //重新获取step值
            if (CurrentChannel.FunctionType == FunctionType.HART_LOOP)
            {
                // A HART loop reopens the step strip with a non-null sender, so it restarts from
                // the value text now displayed.
                OnManualStepClick(btnManualStepMenu, null);
            }
        }
        #endregion

        #region menu

        private bool CallBackHander(string obj)
        {
            return true;
        }

        #region ManualStepMenu


        /// <summary>
        /// Shows the step strip and its menu button for the current channel. The third argument
        /// flags resistance simulation and the fourth flags a voltage source.
        /// </summary>
        void OnManualStepClick(object sender, EventArgs e)
        {
            try
            {
                // Remove then add keeps exactly one dispatcher subscription, no matter how often
                // this runs.
                manualStepItemTappedEvent -= ucManualStep.MenuEventDispatcher;
                manualStepItemTappedEvent += new ManualStepDelegate(ucManualStep.MenuEventDispatcher);

                // The menu is built only on first use and reused afterwards.
                if (manualStepMenu == null)
                {
                    IntitialManualStepMenu();
                }

                // Voltage sources show the valve item in the third row, moving the custom item to
                // y 225 and growing the menu to four 75-pixel rows (300). Other types keep three
                // rows (225) with the custom item at y 150.
                if (CurrentChannel.FunctionType == FunctionType.VOLT_SOURCE)
                {
                    btnValve.Visible = true;
                    manualStepMenu.Size = new Size(200, 300);
                    customItem.Location = new Point(0, 225);
                }
                else
                {
                    btnValve.Visible = false;
                    customItem.Location = new Point(0, 150);
                    manualStepMenu.Size = new Size(200, 225);
                }

                btnManualStepMenu.Visible = true;
                ucManualStep.Visible = true;
                // Calls from OnChannelChanged pass nulls and start at "0"; calls with a sender
                // start from the displayed value text.
                if (sender == null && e == null)
                {
                    ucManualStep.OpenManualStep(CurrentChannel, "0", CurrentChannel.FunctionType == FunctionType.RESISTANCE_SIMULATE
                        , CurrentChannel.FunctionType == FunctionType.VOLT_SOURCE);
                }
                else
                {
                    ucManualStep.OpenManualStep(CurrentChannel, lblValue.Text, CurrentChannel.FunctionType == FunctionType.RESISTANCE_SIMULATE
                        , CurrentChannel.FunctionType == FunctionType.VOLT_SOURCE);
                }
                
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so the strip may be left partly set up.
                LogHelper.WriteInfo(typeof(ucCalDDSource), ex.StackTrace);
            }
        }

        /// <summary>
        /// Carries a menu item's tag as a string to the step strip's dispatcher.
        /// </summary>
        private delegate void ManualStepDelegate(string tag);
        //event Delegate 
        private event ManualStepDelegate manualStepItemTappedEvent;

        #endregion

        /// <summary>
        /// Null until IntitialManualStepMenu runs. OnManualStepClick builds it before making
        /// btnManualStepMenu visible, so the button never opens a missing menu.
        /// </summary>
        private ucMenu manualStepMenu;
        private ucMenuItem customItem;
        private ucMenuItem btnValve;

        /// <summary>
        /// Four 200 by 75 items stacked in a column, tagged 0, 1, "valve" and 2. The valve and
        /// custom items both start at y 150, and OnManualStepClick decides which layout applies.
        /// </summary>
        public void IntitialManualStepMenu()
        {
            manualStepMenu = new ucMenu();
            manualStepMenu.Size = new Size(50, 50);
            manualStepMenu.Location = new Point(420, 15);

            ucMenuItem item1 = new ucMenuItem();
            item1.Size = new Size(200, 75);
            item1.Location = new Point(0, 0);
            item1.Parent = manualStepMenu;
            item1.LocalizableTextKeyword = "Go_To_Percent_25";
            item1.TopLeftRound = true;
            item1.Round = true;
            item1.TopRightRound = true;
            item1.Border = true;
            item1.DownBorder = true;
            item1.ClickedHandler = Item_Tapped;
            item1.Tag = 0;

            ucMenuItem item2 = new ucMenuItem();
            item2.Size = new Size(200, 75);
            item2.Location = new Point(0, 75);
            item2.Parent = manualStepMenu;
            item2.LocalizableTextKeyword = "Go_To_Percent_100";
            item2.DownBorder = true;
            item2.Border = true;
            item2.ClickedHandler = Item_Tapped;
            item2.Tag = 1;

            btnValve = new ucMenuItem();
            btnValve.Border = true;
            btnValve.DownBorder = true;
            btnValve.LocalizableTextKeyword = ("Manual_Step_Valve");
            btnValve.ClickedHandler = Item_Tapped;
            btnValve.Location = new Point(0, 150);
            btnValve.Size = new Size(200, 75);
            btnValve.Visible = false;
            btnValve.Parent = manualStepMenu;
            btnValve.Tag = "valve";

            customItem = new ucMenuItem();
            customItem.Size = new Size(200, 75);
            customItem.Location = new Point(0, 150);
            customItem.Parent = manualStepMenu;
            customItem.LocalizableTextKeyword = "StepMode_Custom";
            customItem.DownBorder = true;
            customItem.BottomLeftRound = true;
            customItem.Round = true;
            customItem.BottomRightRound = true;
            customItem.ClickedHandler = Item_Tapped;
            customItem.Tag = 2;

        }

        void btnManualStepMenu_Tapped(object sender, EventArgs e)
        {
            // Pops the menu up and to the left of the button, which sits at the control's right
            // edge.
            manualStepMenu.Show(btnManualStepMenu, MenuPopupDirection.LeftTop);
        }

        public void UnintialManualStepMenu()
        {
            // Drops every subscriber, including the ucManualStep dispatcher, until
            // OnManualStepClick adds it again.
            manualStepItemTappedEvent = null;
        }

        void Item_Tapped(object sender, EventArgs e)
        {
            // Tags become strings, so the dispatcher receives "0", "1", "2" or "valve". With no
            // subscriber the tap is ignored.
            string tag = ((ucMenuItem)sender).Tag.ToString();
            if (manualStepItemTappedEvent != null)
            {
                manualStepItemTappedEvent(tag);
            }
        }

        
        #endregion
    }
}
