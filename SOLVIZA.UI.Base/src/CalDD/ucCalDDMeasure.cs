/*
 * Shows the live reading of one measurement channel in a 480x260 panel: a large process value with
 * its unit and item text, a row of statistic values, feature icons and, for HART and fieldbus
 * channels, device search and connection status. The ChannelManager switch events and the startup
 * HART channel all go through OnChannelChanged, which sets CurrentChannel. That setter moves the
 * per-channel subscriptions through RegisterModuleEvents, which also replays the channel's present
 * state into the labels. Callbacks reach the controls through UIHelper.UIThread, most with a
 * second delegate that detaches handlers, and SafeDispose must be called to drop subscriptions
 * because Dispose only releases components.
 */
using System;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.OS;
using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.ExceptionV2;
using System.Drawing;

namespace SOLVIZA.UI.Base.CalDD
{
    public partial class ucCalDDMeasure : ucUserControl
    {
        /// <summary>
        /// Field initializers have already run here, so valueColor already holds the theme fore
        /// color when it is applied to lblValue below.
        /// </summary>
        public ucCalDDMeasure()
        {
            // The designer creates the controls and wires their Tapped handlers, so it must run
            // before any control property is set in this constructor.
            InitializeComponent();

            this.SuspendLayout();

            // The reset button only gets its image here. Whether it is shown is decided later by
            // JudgeVisible from the channel's statistics settings.
            btnReset.Image = ImagesManager.General.Reset;
            
            ucAnimationBox.Images = ImagesManager.Animation.Searchings;

            // These fonts replace the designer's defaults, so the layout positions in the designer
            // were sized for them.
            lblItem.Font = new Font("Arial", 14, FontStyle.Bold);
            lblValue.Font = new Font("Arial", 68, FontStyle.Bold);
            lblValue.ForeColor = valueColor;
            lblUnit.Font = new Font("Arial", 22, FontStyle.Bold);
            lblUnit.AutoAdjustmentFont = true;

            // Assigning through the property, not the field, runs the setter. It fills the labels
            // from the first current channel and subscribes to that channel's events.
            // ChannelChangedEvent can have no subscribers yet at this point.
            this.CurrentChannel = ChannelManager.Entity.CurrentChannels[0];
            // Passing true subscribes to the ChannelManager switch events and then asks to switch
            // to the HART channel. Once that switch has run, the channel picked on the line above
            // has been replaced.
            RegisterEvents(true);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Normal color of the process value. Over-range handlers swap in the theme alarm color and
        /// return to this value when the alarm clears.
        /// </summary>
        public Color ValueColor
        {
            get { return valueColor; }
            // The setter recolors lblValue at once, even while the channel is over range, so the
            // alarm color is lost until the next over-range or stability callback.
            set
            {
                valueColor = value;
                lblValue.ForeColor = value;
            }
        }

        /// <summary>
        /// Write-only. Any later channel, config, scale or HART item change overwrites lblItem
        /// again, so a value set here lasts only until the next such event.
        /// </summary>
        public string ChannelRangeText { set { lblItem.Text = value; } }

        /// <summary>
        /// The channel whose values are displayed. Every other handler in the control reads it and
        /// assumes it is not null.
        /// </summary>
        public BaseChannel CurrentChannel
        {
            get { return _currentChannel; }
            // The order matters: handlers are detached from the old channel before the field
            // changes, then attached to the new one. The value must not be null, because its
            // image, item text and unit name are read at once.
            set
            {
                RegisterModuleEvents(false);

                _currentChannel = value;
                lblItemImg.Image = CurrentChannel.ActiveImage;
                lblItem.Text = CurrentChannel.ItemText;
                lblUnit.Text = CurrentChannel.UnitName;

                // Attaching also replays over-range, feature, config and process value state into
                // the controls, so the labels match the new channel before any event arrives.
                RegisterModuleEvents(true);

                // Subscribers are notified only after the new channel's handlers are attached, so
                // they see a fully switched control.
                if (ChannelChangedEvent != null)
                {
                    ChannelChangedEvent();
                }
            }
        }
        /// <summary>
        /// Raised with no arguments after each CurrentChannel assignment. Listeners read
        /// CurrentChannel to see what changed.
        /// </summary>
        public delegate void ChannelChangedHandler();
        public event ChannelChangedHandler ChannelChangedEvent;

        /// <summary>
        /// Cached singleton. RegisterEvents uses it to switch to its HART channel, and the HART
        /// connection handler reads that channel's unit and range text.
        /// </summary>
        private ElectricityM _electricityM = ElectricityM.Entity;
        private PressureModule _epmA = ExternalModules.Entity.ExtPA;
        private PressureModule _epmB = ExternalModules.Entity.ExtPB;

        private Image switchOn = ImagesManager.MainScreen.SwitchOpenAction;
        /// <summary>
        /// Theme fore color taken when the control is built. ValueColor can replace it later.
        /// </summary>
        private Color valueColor = ThemesManager.Theme.ForeColor;
        private Image switchOff = ImagesManager.MainScreen.SwitchClosedAction;
        /// <summary>
        /// Backing field for CurrentChannel. RegisterModuleEvents tests it for null before touching
        /// any channel event.
        /// </summary>
        private BaseChannel _currentChannel = null;
        private Image ImageSwitchOpened = ImagesManager.MainScreen.SwitchOpen;
        private Image ImageSwitchClosed = ImagesManager.MainScreen.SwitchClosed;

        /// <summary>
        /// Must be called before the control is dropped. It detaches the ChannelManager handlers
        /// and the current channel's handlers, which Dispose leaves in place.
        /// </summary>
        public void SafeDispose()
        {
            this.RegisterEvents(false);
            this.RegisterModuleEvents(false);
        }

        /// <summary>
        /// With false it only unsubscribes. With true it subscribes and then switches to the HART
        /// channel.
        /// </summary>
        public void RegisterEvents(bool initial)
        {
            // Every handler is removed first, so calling this again with true leaves exactly one
            // subscription each. Removing a delegate that was never added does nothing.
            ChannelManager.Entity.OnEPMAMChanged -= new OnEPMAMChangedEventHandler(ChannelManager_OnEPMAMChanged);
            ChannelManager.Entity.OnEPMBMChanged -= new OnEPMBMChangedEventHandler(ChannelManager_OnEPMBMChanged);
            ChannelManager.Entity.OnEPMDIFFChanged -= new OnEPMDIFFChangedEventHandler(ChannelManager_OnEPMDMChanged);
            ChannelManager.Entity.OnEXTAMChanged -= new OnEXTAMChangedEventHandler(ChannelManager_OnEXTAMChanged);
            ChannelManager.Entity.OnEXTBMChanged -= new OnEXTBMChangedEventHandler(ChannelManager_OnEXTBMChanged);
            ChannelManager.Entity.OnNullMChanged -= new OnNullMeasureChangedEvnetHandler(Entity_OnNullMChanged);
            ChannelManager.Entity.OnFieldbusChanged -= new OnFieldbusChangedEventHandler(Entity_OnFieldbusChanged);

            // Each of the seven events routes its channel into OnChannelChanged.
            if (initial)
            {
                ChannelManager.Entity.OnEPMAMChanged += new OnEPMAMChangedEventHandler(ChannelManager_OnEPMAMChanged);
                ChannelManager.Entity.OnEPMBMChanged += new OnEPMBMChangedEventHandler(ChannelManager_OnEPMBMChanged);
                ChannelManager.Entity.OnEPMDIFFChanged += new OnEPMDIFFChangedEventHandler(ChannelManager_OnEPMDMChanged);
                ChannelManager.Entity.OnFieldbusChanged += new OnFieldbusChangedEventHandler(Entity_OnFieldbusChanged);
                ChannelManager.Entity.OnEXTAMChanged += new OnEXTAMChangedEventHandler(ChannelManager_OnEXTAMChanged);
                ChannelManager.Entity.OnEXTBMChanged += new OnEXTBMChangedEventHandler(ChannelManager_OnEXTBMChanged);
                ChannelManager.Entity.OnNullMChanged += new OnNullMeasureChangedEvnetHandler(Entity_OnNullMChanged);
                // Called directly, not as an event: it makes the HART channel the starting display
                // whenever registration is turned on.
                _electricityM_OnChannelChanged(_electricityM);
            }
        }

        /// <summary>
        /// The stabled argument is not read. Only the channel's over-range flag and the manager
        /// mode pick the color.
        /// </summary>
        private void CurrentChannel_OnStabledStatusChanged(IChannel sender, bool stabled)
        {
            UIHelper.UIThread(this, () =>
            {
                // DataLogger mode never shows the alarm color. In any other mode an over-range
                // channel gets AlarmTextClr.
                if (ChannelManager.Entity.Mode != ManagerMode.DataLogger && this.CurrentChannel.IsOverRange)
                {
                    this.lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                }
                else
                {
                    this.lblValue.ForeColor = valueColor;
                }
            }
            , new UIThreadDelegate(() =>
            {
                // The second delegate detaches this control from the current channel's events.
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// Moves this control's subscriptions on _currentChannel. With false it only detaches. With
        /// true it re-attaches and pushes the channel's present state into the UI.
        /// </summary>
        private void RegisterModuleEvents(bool initial)
        {
            // A null channel or one with FunctionType.None is left alone, so no handlers are
            // removed from or added to it.
            if (_currentChannel != null
                && this.CurrentChannel.FunctionType != FunctionType.None)
            {

                // Everything is removed before any add, so a second call with true does not
                // double-subscribe.
                _currentChannel.OnStabledStatusChanged -= new OnStabledStatusChangedEventHandler(CurrentChannel_OnStabledStatusChanged);
                _currentChannel.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(_currentChannel_OnOverrangeChanged);
                _currentChannel.OnChannelFeatureStateChanged -= new OnChannelFeatureStateChangedEventHandler(_currentChannel_OnChannelFeatureStateChanged);
                _currentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(_currentChannel_OnProcessValueChanged);
                _currentChannel.OnChannelConfigChanged -= new OnConfigChangedEventHandler(_currentChannel_OnChannelConfigChanged);
                _currentChannel.OnChannelUnitChanged -= new OnUnitChangedEventHandler(_currentChannel_OnChannelUnitChanged);

                // HartService is a shared service, so its events are tied to this control only
                // while a HART channel is shown.
                if (this.CurrentChannel.FunctionType == FunctionType.HART)
                {
                    HartService.Entity.OnHartPollingAddressChanged -= new OnHartPollingAddressChangedEventHandler(Entity_OnHartPollingAddressChanged);
                    HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected);
                    HartService.Entity.OnHartProcessItemChanged -= new OnHartProcessItemChangedEventHandler(Entity_OnHartProcessItemChanged);
                    HartService.Entity.OnNotifyDeviceOffline -= new OnNotifyDeviceOfflineEvetHandler(Entity_OnNotifyDeviceOffline);
                }

                if (initial)
                {
                    // Each handler is attached and then called directly with the channel's current
                    // values, so the display is right without waiting for the next change.
                    _currentChannel.OnOverrangeChanged += new OnOverrangeChangedEventHandler(_currentChannel_OnOverrangeChanged);
                    _currentChannel.OnStabledStatusChanged += new OnStabledStatusChangedEventHandler(CurrentChannel_OnStabledStatusChanged);
                    _currentChannel.OnChannelUnitChanged += new OnUnitChangedEventHandler(_currentChannel_OnChannelUnitChanged);
                    _currentChannel.OnChannelFeatureStateChanged += new OnChannelFeatureStateChangedEventHandler(_currentChannel_OnChannelFeatureStateChanged);
                    _currentChannel.OnChannelConfigChanged += new OnConfigChangedEventHandler(_currentChannel_OnChannelConfigChanged);
                    // Sets the value color from the present over-range state.
                    _currentChannel_OnOverrangeChanged(this.CurrentChannel, this.CurrentChannel.IsOverRange);
                    // A missing filter, scale or tare config counts as that feature being off, so
                    // the Iconbar icon is turned off instead of left stale.
                    if (_currentChannel.ChannelSettings.FilterConfig != null) _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Filter, _currentChannel.ChannelSettings.FilterConfig.Enable);
                    else _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Filter, false);
                    if (_currentChannel.ChannelSettings.ScaleConfig != null) _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Scale, _currentChannel.ChannelSettings.ScaleConfig.ScaleEnable);
                    else _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Scale, false);
                    if (_currentChannel.ChannelSettings.TareConfig != null) _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Tare, _currentChannel.ChannelSettings.TareConfig.Enable);
                    else _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Tare, false);

                    // Replays the whole config refresh: unit, item text, visibility, value, color
                    // and wiring image.
                    _currentChannel_OnChannelConfigChanged(_currentChannel, this.CurrentChannel.CurrentConfig);
                    // The process value handler is attached only after the config refresh, and
                    // then called once more to fill in the newest value.
                    _currentChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(_currentChannel_OnProcessValueChanged);
                    _currentChannel_OnProcessValueChanged(_currentChannel);

                    // Removed again right before adding. The detach block above already did this,
                    // so this pair only keeps the counts at one if it is reached without that
                    // step.
                    if (this.CurrentChannel.FunctionType == FunctionType.HART)
                    {
                        HartService.Entity.OnHartPollingAddressChanged -= new OnHartPollingAddressChangedEventHandler(Entity_OnHartPollingAddressChanged);
                        HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected);
                        HartService.Entity.OnHartProcessItemChanged -= new OnHartProcessItemChangedEventHandler(Entity_OnHartProcessItemChanged);
                        HartService.Entity.OnNotifyDeviceOffline -= new OnNotifyDeviceOfflineEvetHandler(Entity_OnNotifyDeviceOffline);

                        HartService.Entity.OnHartPollingAddressChanged += new OnHartPollingAddressChangedEventHandler(Entity_OnHartPollingAddressChanged);
                        HartService.Entity.OnHartDeviceConnected += new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected);
                        HartService.Entity.OnHartProcessItemChanged += new OnHartProcessItemChangedEventHandler(Entity_OnHartProcessItemChanged);
                        HartService.Entity.OnNotifyDeviceOffline += new OnNotifyDeviceOfflineEvetHandler(Entity_OnNotifyDeviceOffline);
                    }
                }
            }
        }

        /// <summary>
        /// A ready module resets the value to a dashed placeholder in the normal color. Other
        /// statuses change nothing.
        /// </summary>
        private void ExtFieldbus_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            UIHelper.UIThread(this, () =>
            {
                if (status == ModuleStatus.ModuleReady)
                {
                    lblValue.Text = "-----";
                    lblValue.ForeColor = valueColor;
                }
            }
            , new UIThreadDelegate(() =>
            {
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// Like the fieldbus version, except a status other than ready re-reads the channel's unit
        /// name.
        /// </summary>
        private void ExtP_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            UIHelper.UIThread(this, () =>
            {
                if (status == ModuleStatus.ModuleReady)
                {
                    lblValue.Text = "-----";
                    lblValue.ForeColor = valueColor;
                }
                else
                {
                    lblUnit.Text = CurrentChannel.UnitName;
                }
            }
            , new UIThreadDelegate(() =>
            {
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// The sender is typed as a pressure channel, but the range text is only refreshed when it
        /// is also a PressureModule. Any other sender changes nothing.
        /// </summary>
        private void EPM_OnAutoPressureRangeChanged(PressureChannel sender, PressureMultiRangeManager manager)
        {
            UIHelper.UIThread(this, () =>
            {
                if (sender is PressureModule)
                {
                    lblItem.Text = (sender as PressureModule).GetPressureModuleDisplayRangeTextSupportMultiRange(true);
                }
            }
            , new UIThreadDelegate(() =>
            {
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// Same color rule as the stability handler, but it uses the reported flag instead of
        /// reading the channel, and it goes through ValueColor.
        /// </summary>
        private void _currentChannel_OnOverrangeChanged(IChannel sender, bool isOverrange)
        {
            UIHelper.UIThread(this, () =>
            {
                lblValue.ForeColor = (ChannelManager.Entity.Mode != ManagerMode.DataLogger && isOverrange)
                    ? ThemesManager.Theme.AlarmTextClr : this.ValueColor;
            }
            , new UIThreadDelegate(() =>
            {
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// Refreshes the unit text and decides whether tapping the unit opens a selection.
        /// </summary>
        private void _currentChannel_OnChannelUnitChanged(IChannel sender, Unit unit)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                lblUnit.Text = CurrentChannel.UnitName;

                // The tap handler is removed and then added only when UnitOptions exists. This
                // keeps at most one subscription and makes the unit label inert for channels
                // without unit choices.
                lblUnit.Tapped -= new EventHandler(lblUnit_Tapped);

                if (_currentChannel.UnitOptions != null)
                {
                    lblUnit.Tapped += new EventHandler(lblUnit_Tapped);
                }
            })
            , new UIThreadDelegate(() =>
            {
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// The Iconbar update runs on the calling thread, while JudgeVisible and the scale refresh
        /// below marshal to the UI thread themselves.
        /// </summary>
        private void _currentChannel_OnChannelFeatureStateChanged(IChannel sender, FeatureType item, bool isRunning)
        {
            this.Iconbar.OnChannelFeatureStateChanged(item, isRunning);
            this.JudgeVisible();
            // Only a scale change refreshes the item text here. Filter and tare changes only touch
            // icons and visibility.
            if (item == FeatureType.Scale)
            {
                UIHelper.UIThread(this, new UIThreadDelegate(() =>
                {
                    lblItem.Text = CurrentChannel.ItemText;
                })
                );
            }
        }

        /// <summary>
        /// Recomputes which statistic cells and the reset button are shown from the current
        /// channel's flags.
        /// </summary>
        private void JudgeVisible()
        {
            UIHelper.UIThread(this, 
                () =>
                {
                    // The five flags are passed in a fixed order: second, third, fourth, fifth and
                    // sixth value. ucStatistic maps them by position.
                    this.StatisticBar.ChangeVisible(new bool[] { CurrentChannel.SVVisible, CurrentChannel.TVVisible, CurrentChannel.FVVisible, CurrentChannel.FifthVVisible, CurrentChannel.SixthVVisible });

                    // The reset button needs both statistics support and an enabled statistics
                    // config. Channels without support always hide it, and their statistics config
                    // is never read.
                    if (this.CurrentChannel.StatisticSupport)
                    {
                        btnReset.Visible = this.CurrentChannel.ChannelSettings.DataStatisticsConfig.Enable;
                    }
                    else
                    {
                        btnReset.Visible = false;
                    }
                }
                , new UIThreadDelegate(() =>
                {
                    RegisterModuleEvents(false);
                }));
        }

        /// <summary>
        /// Config events from any channel other than the current one are ignored.
        /// </summary>
        private void _currentChannel_OnChannelConfigChanged(IChannel sender, ChannelConfig config)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                if (sender == this.CurrentChannel)
                {
                    lblUnit.Text = this.CurrentChannel.UnitName;
                    lblItem.Text = this.CurrentChannel.ItemText;
                    // Visibility is recomputed before the value refresh, because that refresh only
                    // fills statistic labels that are already visible.
                    this.JudgeVisible();
                    this._currentChannel_OnProcessValueChanged(sender);
                    this._currentChannel_OnOverrangeChanged(sender, this.CurrentChannel.IsOverRange);
                    // Only pressure channels have a Stabled flag to replay. Other channels keep
                    // the color set by the over-range call just before.
                    if(this.CurrentChannel is PressureChannel) this.CurrentChannel_OnStabledStatusChanged(sender, (this.CurrentChannel as PressureChannel).Stabled);

                    // Same unit-tap rule as the unit handler: detach, then attach only when
                    // UnitOptions exists.
                    lblUnit.Tapped -= new EventHandler(lblUnit_Tapped);
                    if (_currentChannel.UnitOptions != null)
                    {
                        lblUnit.Tapped += new EventHandler(lblUnit_Tapped);
                    }

                    // HART channels pick the IPIR button image from their wiring type. A wiring
                    // type not listed leaves the previous image. Other channels collapse the wide
                    // second-value label instead.
                    if (this.CurrentChannel is EMHartChannel)
                    {
                        switch ((this.CurrentChannel as EMHartChannel).ConnectWiringType)
                        {
                            case HartConnectWiringType.Internal_IPIR:
                                btnIPIR.Image = ImagesManager.Wiring.Communicator;
                                break;
                            case HartConnectWiringType.External_IPIR:
                                btnIPIR.Image = ImagesManager.Wiring.HART_IPIR_Small;
                                break;
                            case HartConnectWiringType.ElectricMValve:
                                btnIPIR.Image = ImagesManager.Wiring.Valve;
                                break;
                            case HartConnectWiringType.ExternalPowerLoop:
                                btnIPIR.Image = ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                                break;
                        }
                    }
                    else this.StatisticBar.ExpandSVLabel(false);
                }
            })
            , new UIThreadDelegate(() =>
            {
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// Pushes the current channel's process value and visible statistic values into the labels.
        /// Events from other channels are ignored.
        /// </summary>
        private void _currentChannel_OnProcessValueChanged(IChannel sender)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                if (sender == this.CurrentChannel)
                {
                    // Suspending layout groups the label updates below into one layout pass when
                    // ResumeLayout runs.
                    this.SuspendLayout();
                    
                    lblValue.Text = this.CurrentChannel.PVText;

                    // Each statistic cell is written only when VisibleReal is set, so hidden cells
                    // keep their old text until JudgeVisible shows them and the next value event
                    // arrives.
                    if (StatisticBar.lblSVValue.VisibleReal)
                    {
                        StatisticBar.lblSVValue.Text = this.CurrentChannel.SVItemText;
                        StatisticBar.lblSVValue.SecondText = this.CurrentChannel.SVText;
                    }
                    if (StatisticBar.lblTVValue.VisibleReal)
                    {
                        StatisticBar.lblTVValue.Text = this.CurrentChannel.TVItemText;
                        StatisticBar.lblTVValue.SecondText = this.CurrentChannel.TVText;
                    }
                    if (StatisticBar.lblFVValue.VisibleReal)
                    {
                        StatisticBar.lblFVValue.Text = this.CurrentChannel.FVItemText;
                        StatisticBar.lblFVValue.SecondText = this.CurrentChannel.FVText;
                    }
                    if (StatisticBar.lblFifVValue.VisibleReal)
                    {
                        StatisticBar.lblFifVValue.Text = this.CurrentChannel.FifthVItemText;
                        StatisticBar.lblFifVValue.SecondText = this.CurrentChannel.FifthVText;
                    }
                    if (StatisticBar.lblSixVValue.VisibleReal)
                    {
                        StatisticBar.lblSixVValue.Text = this.CurrentChannel.SixthVItemText;
                        StatisticBar.lblSixVValue.SecondText = this.CurrentChannel.SixthVText;
                    }

                    this.ResumeLayout();
                }
            })
            , new UIThreadDelegate(() =>
            {
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// The common path for every channel switch. It makes the channel current, syncs the
        /// manager, and resets the panel to the plain measuring layout before the HART-specific
        /// branch.
        /// </summary>
        private void OnChannelChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                // The setter does the unsubscribe, assign, resubscribe and state replay.
                // Everything after it only adjusts visibility and layout.
                this.CurrentChannel = channel;

                ChannelManager.Entity.CalibratorSynchronizationMeasureChannel(this.CurrentChannel);

                // Search prompt, IPIR button, polling address, search animation and device type
                // start hidden for every channel. The HART connection handler shows them again
                // when needed.
                ucManualSearch.Visible = false;
                btnIPIR.Visible = false;
                hartPollingAddress.Visible = false;
                ucAnimationBox.Visible = false;
                lblFieldBusDeviceType.Visible = false;

                StatisticBar.Visible = true;
                lblValue.Visible = true;
                lblUnit.Visible = true;

                // The second and third value cells go back to 120 by 55 so a layout left by a
                // previous channel does not carry over.
                this.StatisticBar.lblTVValue.Size = this.StatisticBar.lblSVValue.Size = new Size(120, 55);
                StatisticBar.ExpandSVLabel(false);

                // Only HART channels get extra work here. Other function types keep the default
                // layout set above.
                switch (this.CurrentChannel.FunctionType)
                {
                    case FunctionType.HART:
                        lblUnit.Text = string.Empty;
                        lblUnit.Visible = true;
                        lblValue.Image = null;
                        this.StatisticBar.lblSVValue.Image = null;
                        this.StatisticBar.lblTVValue.Image = null;
                        // Replays the service's present connection state through the normal
                        // connection handler, so the panel shows either live values or the search
                        // prompt at once.
                        Entity_OnHartDeviceConnected(HartService.Entity.HART.OnlineHartDDDevice, HartService.Entity.IsHartConnected);
                        break;
                }

                // Done after the switch so the tap handler matches the new channel's UnitOptions.
                lblUnit.Tapped -= new EventHandler(lblUnit_Tapped);

                if (_currentChannel.UnitOptions != null)
                {
                    lblUnit.Tapped += new EventHandler(lblUnit_Tapped);
                }
            })
            , new UIThreadDelegate(() =>
            {
            }));
        }

        /// <summary>
        /// Opens a unit picker for the current channel and applies the choice. A rejected unit
        /// plays the error sound and leaves the unit unchanged.
        /// </summary>
        private void lblUnit_Tapped(object sender, EventArgs e)
        {
            SelectionsBoxForm selectForm = null;
            try
            {
                // VPG, SlaveGauge and SPG channels get the extended picker. It also receives the
                // custom unit count, the pressure range and a list of units it may not modify. The
                // channel is then cast to PressureChannel, so these function types must be
                // pressure channels.
                if (this.CurrentChannel.FunctionType == FunctionType.VPG || this.CurrentChannel.FunctionType == FunctionType.SlaveGauge || this.CurrentChannel.FunctionType == FunctionType.SPG)
                {
                    // An offline pressure channel ignores the tap and opens no picker.
                    if (!this.CurrentChannel.IsOnline)
                    {
                        return;
                    }

                    selectForm = new SelectionsBoxForm(_currentChannel.UnitOptions, _currentChannel.Unit, CustomUnitEditForm.CUSTOM_COUNT, true, (this.CurrentChannel as PressureChannel).PRange);

                    selectForm.Title = StringsManager.GetString("UnitSelect");
                    selectForm.ProhibitionModifyUnits = ExternalModules.Entity.currentUnits;
                    if (selectForm.ShowDialog() == DialogResult.OK)
                    {
                        if (!_currentChannel.SetUnit(selectForm.unit))
                            Sound.Error();
                    }
                }
                else
                {
                    // Every other function type gets the basic picker with only the options and
                    // the current unit.
                    selectForm = new SelectionsBoxForm(_currentChannel.UnitOptions, _currentChannel.Unit);
                    selectForm.Title = StringsManager.GetString("UnitSelect");
                    if (selectForm.ShowDialog() == DialogResult.OK)
                    {
                        if (!_currentChannel.SetUnit(selectForm.unit))
                            Sound.Error();
                    }
                }
            }
            finally
            {
                // The finally block disposes the form on every path, including the early return,
                // where selectForm is still null.
                if (selectForm != null)
                    selectForm.Dispose();
            }
        }

        #region Event Handler of ModuleEvent(Step 01)
        /// <summary>
        /// Each ChannelManager switch handler below forwards its channel to OnChannelChanged. The
        /// second delegate removes both the manager and the channel subscriptions.
        /// </summary>
        private void Entity_OnNullMChanged(NullChannel nullMeasureChannel)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(nullMeasureChannel);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        private void Entity_OnFieldbusChanged(FieldbusChannel channel)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(channel);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// Not a ChannelManager event. RegisterEvents calls it directly to show the HART channel of
        /// ElectricityM.
        /// </summary>
        private void _electricityM_OnChannelChanged(ElectricityM electricity)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(electricity.HARTChannel);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        private void ChannelManager_OnEPMAMChanged(PressureModule pm)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(pm);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        private void ChannelManager_OnEPMBMChanged(PressureModule pm)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(pm);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        private void ChannelManager_OnEPMDMChanged(DifferentialPressureModule pm)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(pm);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        private void ChannelManager_OnEXTAMChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(channel);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        private void ChannelManager_OnEXTBMChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                this.OnChannelChanged(channel);
            })
            , new UIThreadDelegate(() =>
            {
                RegisterEvents(false);
                RegisterModuleEvents(false);
            }));
        }

        /// <summary>
        /// Offline channels ignore reset. An online channel without a statistics function also does
        /// nothing.
        /// </summary>
        private void btnReset_Tapped(object sender, EventArgs e)
        {
            if (!this.CurrentChannel.IsOnline)
            {
                return;
            }

            if (CurrentChannel.DataStatisticFunc != null)
                CurrentChannel.DataStatisticFunc.Reset();
        }
        #endregion


        /// <summary>
        /// Opens the supply configuration form through the CalDDUtils hook. When it closes with OK,
        /// the wiring image is refreshed and HART process reading restarts.
        /// </summary>
        private void btnIPIR_Tapped(object sender, EventArgs e)
        {
            if (CalDDUtils.Entity.ShowHartForms != null)
            {
                // The hook's result is cast to DialogResult, so it must return one. The switch
                // then casts the channel to EMHartChannel, which only holds while a HART channel
                // is shown.
                if ((DialogResult)CalDDUtils.Entity.ShowHartForms("SupplyConfig") == DialogResult.OK)
                {
                    switch ((CurrentChannel as EMHartChannel).ConnectWiringType)
                    {
                        case HartConnectWiringType.Internal_IPIR:
                            btnIPIR.Image = ImagesManager.Wiring.Communicator;
                            break;
                        case HartConnectWiringType.External_IPIR:
                            btnIPIR.Image = ImagesManager.Wiring.HART_IPIR_Small;
                            break;
                        case HartConnectWiringType.ElectricMValve:
                            btnIPIR.Image = ImagesManager.Wiring.Valve;
                            break;
                        case HartConnectWiringType.ExternalPowerLoop:
                            btnIPIR.Image = ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                            break;
                    }
                    HartService.Entity.StartToReadHartProcessInfo();
                }
            }
        }
        /// <summary>
        /// Handles a tap on the search prompt and also serves as the fallback for taps on the item
        /// label while no device is connected.
        /// </summary>
        private void OnSearchClick(object sender, EventArgs e)
        {
            if (this.CurrentChannel.FunctionType == FunctionType.HART)
            {
                // An OK from the polling form starts a fresh HART read. A cancel, or no form hook
                // at all, falls back to reading process info again.
                if (CalDDUtils.Entity.ShowHartForms != null && (DialogResult)CalDDUtils.Entity.ShowHartForms("PollingForm") == DialogResult.OK)
                {
                    HartService.Entity.StartToReadHart(false);
                }
                else
                {
                    HartService.Entity.StartToReadHartProcessInfo();
                }
            }
            else if (this.CurrentChannel.FunctionType == FunctionType.FieldbusFF)
            {
                if (CalDDUtils.Entity.ShowFFPAForms != null)
                {
                    if ((DialogResult)CalDDUtils.Entity.ShowFFPAForms(FieldbusType.FFModule, FieldbusFormType.SearchDevice) == DialogResult.OK)
                    {
                        FieldbusService.Entity.StartToReadProcessInfo();

                        // A zero device address counts as "no device connected", the same test
                        // lblItem_Tapped uses. Reading starts only with a device present.
                        if (FieldbusService.Entity.CurrentConnectDeviceAddr > 0)
                        {
                            (CurrentChannel as FieldbusChannel).StartToRead();
                        }
                    }
                }
            }
            else if (this.CurrentChannel.FunctionType == FunctionType.FieldbusPA)
            {
                // PA channels follow the FF path, only with the PA module type for the search
                // form.
                if (CalDDUtils.Entity.ShowFFPAForms != null)
                {
                    if ((DialogResult)CalDDUtils.Entity.ShowFFPAForms(FieldbusType.PAModule, FieldbusFormType.SearchDevice) == DialogResult.OK)
                    {
                        FieldbusService.Entity.StartToReadProcessInfo();

                        // As on the FF path, reading starts only when a device address other than
                        // zero is connected.
                        if (FieldbusService.Entity.CurrentConnectDeviceAddr > 0)
                        {
                            (CurrentChannel as FieldbusChannel).StartToRead();
                        }
                    }
                }
            }
            
        }
        /// <summary>
        /// Shows the selected HART process item and the channel's unit. The second delegate removes
        /// only this handler from HartService.
        /// </summary>
        private void Entity_OnHartProcessItemChanged(FieldBus.HART.Device.HartUniversalDevice sender, HartProcessItem item)
        {
            UIHelper.UIThread(this, () => 
            {
                lblItem.Text = HartService.Entity.ProccessItemText;
                lblUnit.Text = CurrentChannel.Unit.Name;
            }, 
            new UIThreadDelegate(() => 
            {
                HartService.Entity.OnHartProcessItemChanged -= new OnHartProcessItemChangedEventHandler(Entity_OnHartProcessItemChanged);
            }));
        }
        /// <summary>
        /// Clears the fieldbus channel's process values and then re-reads value, unit, item text
        /// and device type from the channel and the event item. For a non-fieldbus channel only the
        /// re-read runs.
        /// </summary>
        private void Entity_OnFieldbusProcessItemChanged(ProcessVariable item)
        {
            UIHelper.UIThread(this, () =>
            {
                FieldbusChannel fieldbusChannel = this.CurrentChannel as FieldbusChannel;
                if (fieldbusChannel != null)
                {
                    // Passing null is left for SetProcessValues to interpret. The labels below
                    // read the channel only after that call.
                    fieldbusChannel.SetProcessValues(null);
                }
                lblValue.Text = this.CurrentChannel.PVText;
                lblUnit.Text = this.CurrentChannel.UnitName;
                lblItem.Text = this.CurrentChannel.ItemText;
                lblFieldBusDeviceType.Text = item.DeviceType;
            },
            new UIThreadDelegate(() =>
            {
                FieldbusService.Entity.OnFieldbusProcessItemChangedEvent -= new FieldbusService.OnFieldbusProcessItemChangedEventHandler(Entity_OnFieldbusProcessItemChanged);
            }));
        }

        /// <summary>
        /// Tapping the item opens the process screen when a device is connected, or starts a search
        /// when none is. Other function types ignore the tap.
        /// </summary>
        private void lblItem_Tapped(object sender, EventArgs e)
        {
            if (this.CurrentChannel.FunctionType == FunctionType.HART)
            {
                if (HartService.Entity.IsHartConnected)
                {
                    CalDDUtils.Entity.OnProcessClick();
                }
                else
                {
                    OnSearchClick(this, e);
                }
            }
            else if (this.CurrentChannel.FunctionType == FunctionType.FieldbusFF || this.CurrentChannel.FunctionType == FunctionType.FieldbusPA)
            {
                // A device address of zero means no fieldbus device is connected, matching the
                // test in OnSearchClick.
                if (FieldbusService.Entity.CurrentConnectDeviceAddr != 0)
                {
                    CalDDUtils.Entity.OnProcessClick();
                }
                else
                {
                    OnSearchClick(this, e);
                }
            }
        }

        /// <summary>
        /// Shows a status message on the search prompt. The string is used as a localization
        /// keyword, not as display text.
        /// </summary>
        private void Entity_OnNotifyDeviceStatusEvet(string statusInfo)
        {
            UIHelper.UIThread(this, () =>
            {
                // The prompt's keyword changes here, and the connection handlers set it back to
                // the default search message once a device connects.
                this.ucManualSearch.LocalizableTextKeyword = statusInfo;
            });
        }

        /// <summary>
        /// A connection counts only when connected is true and errorInfo is null or empty. Anything
        /// else shows the search prompt in place of the value.
        /// </summary>
        private void Entity_OnFFPADeviceConnected(bool connected, string errorInfo)
        {
            UIHelper.UIThread(this,
                () =>
                {
                    if (connected && string.IsNullOrEmpty(errorInfo))
                    {
                        this.lblValue.Visible = true;
                        this.lblUnit.Visible = true;
                        this.lblValue.Text = this.CurrentChannel.PVText;
                        this.lblUnit.Text = this.CurrentChannel.UnitName;
                        this.lblItem.Text = this.CurrentChannel.ItemText;
                        this.lblFieldBusDeviceType.Visible = true;
                        lblFieldBusDeviceType.Text = FieldbusService.Entity.GetProcessVariable().DeviceType;
                        this.ucManualSearch.Visible = false;
                        // The default search message is restored so the next disconnect starts
                        // from it and not from the last status message.
                        this.ucManualSearch.LocalizableTextKeyword = "HART_ManuSearch_Info";
                        this.btnIPIR.Visible = false;
                        this.ucAnimationBox.Visible = false;
                    }
                    else
                    {
                        // The disconnected branch casts the channel to FieldbusChannel, so it only
                        // holds while a fieldbus channel is current.
                        this.lblItem.Text = (this.CurrentChannel as FieldbusChannel).Name;
                        this.lblUnit.Text = string.Empty;
                        this.lblUnit.Visible = false;
                        this.lblValue.Visible = false;
                        this.ucManualSearch.Visible = true;
                        this.ucAnimationBox.Visible = false;
                        lblFieldBusDeviceType.Text = string.Empty;
                        lblFieldBusDeviceType.Visible = false;
                        this.StatisticBar.lblSVValue.Text = string.Empty;
                    }
                });
        }

        /// <summary>
        /// Switches the HART panel between live values and the search prompt. It runs on connection
        /// events and when OnChannelChanged replays the service state.
        /// </summary>
        private void Entity_OnHartDeviceConnected(FieldBus.HART.Device.HartUniversalDevice sender, bool connected)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() => {
                // When the current channel is not HART, nothing changes, so a late HART event
                // cannot disturb another channel's display.
                if (CurrentChannel.FunctionType == FunctionType.HART)
                {
                    // Live values need both the connected flag and a non-null online device.
                    // Either one missing takes the disconnected branch.
                    if (connected && HartService.Entity.HART.OnlineHartDDDevice != null)
                    {
                        this.lblValue.ForeColor = (ChannelManager.Entity.Mode != ManagerMode.DataLogger && CurrentChannel.IsOverRange)
                            ? ThemesManager.Theme.AlarmTextClr : this.ValueColor;

                        lblValue.Visible = true;
                        lblUnit.Visible = true;
                        // In HARTCommunicator mode the device type label and the IPIR button stay
                        // hidden.
                        if (ChannelManager.Entity.Mode != ManagerMode.HARTCommunicator)
                        {
                            lblFieldBusDeviceType.Visible = true;
                            lblFieldBusDeviceType.Text = HartService.Entity.HART.OnlineHartDDDevice.DeviceType;
                            btnIPIR.Visible = true;
                        }

                        // The unit comes from the ElectricityM HART channel, not from
                        // CurrentChannel. The two are the same object only when that channel is
                        // current.
                        lblUnit.Text = _electricityM.HARTChannel.Unit.Name;
                        lblItem.Text = HartService.Entity.ProccessItemText;
                        ucManualSearch.Visible = false;
                        ucManualSearch.LocalizableTextKeyword = "HART_ManuSearch_Info";
                        hartPollingAddress.Visible = false;

                        switch ((CurrentChannel as EMHartChannel).ConnectWiringType)
                        {
                            case HartConnectWiringType.Internal_IPIR:
                                btnIPIR.Image = ImagesManager.Wiring.Communicator;
                                break;
                            case HartConnectWiringType.External_IPIR:
                                btnIPIR.Image = ImagesManager.Wiring.HART_IPIR_Small;
                                break;
                            case HartConnectWiringType.ElectricMValve:
                                btnIPIR.Image = ImagesManager.Wiring.Valve;
                                break;
                            case HartConnectWiringType.ExternalPowerLoop:
                                btnIPIR.Image = ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                                break;
                        }
                        ucAnimationBox.Visible = false;
                        // Run last so the statistic cells and reset button match the connected
                        // channel.
                        this.JudgeVisible();
                    }
                    else
                    {
                        lblFieldBusDeviceType.Text = string.Empty;
                        // Without a device the item label shows the channel's range text in place
                        // of the process item name.
                        lblItem.Text = _electricityM.HARTChannel.RangeText;

                        // The outer check already requires a HART channel, so this block always
                        // runs in the disconnected branch.
                        if (CurrentChannel.FunctionType == FunctionType.HART)
                        {
                            lblUnit.Text = string.Empty;
                            lblUnit.Visible = false;
                            lblValue.Visible = false;
                            switch ((CurrentChannel as EMHartChannel).ConnectWiringType)
                            {
                                case HartConnectWiringType.Internal_IPIR:
                                    btnIPIR.Image = ImagesManager.Wiring.Communicator;
                                    break;
                                case HartConnectWiringType.External_IPIR:
                                    btnIPIR.Image = ImagesManager.Wiring.HART_IPIR_Small;
                                    break;
                                case HartConnectWiringType.ElectricMValve:
                                    btnIPIR.Image = ImagesManager.Wiring.Valve;
                                    break;
                                case HartConnectWiringType.ExternalPowerLoop:
                                    btnIPIR.Image = ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                                    break;
                            }
                            // The IPIR button stays available while disconnected so the supply can
                            // be set up before searching, except in HARTCommunicator mode.
                            if (ChannelManager.Entity.Mode != ManagerMode.HARTCommunicator)
                                btnIPIR.Visible = true;
                            ucManualSearch.Visible = true;
                            hartPollingAddress.Visible = true;
                            ucAnimationBox.Visible = true;
                        }
                    }
                }
            }), new UIThreadDelegate(() =>
            {
                HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected);
            }));
        }

        /// <summary>
        /// Shows the polling address only while the label is visible. When hidden, the value is
        /// dropped and not stored for later.
        /// </summary>
        private void Entity_OnHartPollingAddressChanged(int pollingAddress)
        {
            UIHelper.UIThread(this, () =>
            {
                if (hartPollingAddress.Visible)
                    this.hartPollingAddress.Text = pollingAddress.ToString(); 
            },
            new UIThreadDelegate(()=>
            {
                HartService.Entity.OnHartPollingAddressChanged -= new OnHartPollingAddressChangedEventHandler(Entity_OnHartPollingAddressChanged);
            }));
        }

        /// <summary>
        /// Plays the error sound and shows a popup whose text is the localized offline message with
        /// the device type filled in.
        /// </summary>
        private void Entity_OnNotifyDeviceOffline(string deviceType)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                Sound.Error();

                string message = string.Format(StringsManager.GetString("Msg_HART_Device_Offline"), deviceType);

                GlobalPopupManager.ShowMessagePopup(message, StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
            })
            , new UIThreadDelegate(() =>
            {
            }));
        }

        /// <summary>
        /// Nothing is shown while FieldbusService.CalibratorMenuFlag is set. Otherwise the device
        /// type is trimmed before it is put into the message.
        /// </summary>
        private void Entity_OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                if (!FieldbusService.CalibratorMenuFlag)
                {
                    Sound.Error();

                    string message = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType.Trim());

                    GlobalPopupManager.ShowMessagePopup(message, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
                }
            })
            , new UIThreadDelegate(() =>
            {
            }));
        }

        /// <summary>
        /// The popup appears only when the service's offline tip count is zero and the calibrator
        /// menu flag is clear. Connected devices are cleared before it appears, and notifyInfo is a
        /// string key, not the message itself.
        /// </summary>
        private void Entity_OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                if (FieldbusService.Entity.FieldbusModuleOfflineTipCount == 0 && !FieldbusService.CalibratorMenuFlag)
                {
                    Sound.Error();
                    FieldbusService.Entity.ClearConnectedDevices();

                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(notifyInfo), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
                }
            })
            , new UIThreadDelegate(() =>
            {
            }));
        }
    }
}
