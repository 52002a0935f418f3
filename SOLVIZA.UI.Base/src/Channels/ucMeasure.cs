/*
 * Displays one measurement channel's process value, unit, range text, feature icons and
 * statistics, and keeps them current from channel, module, HART and fieldbus events. A constructor
 * picks a channel from ChannelManager.Entity.CurrentChannels and assigns CurrentChannel. Its
 * setter detaches handlers from the old channel, refreshes the labels and calls
 * RegisterModuleEvents(true), which attaches the new channel's handlers and immediately replays
 * its over-range, feature, config and value state. RegisterEvents subscribes to the manager-level
 * channel-change events; each one routes through OnChannelChanged, which reassigns CurrentChannel
 * and sets which parts are visible for the new function type. Most handlers marshal their UI work
 * through UIHelper.UIThread and pass a second action that detaches event handlers; SafeDispose and
 * Dispose detach the same handlers.
 */
namespace SOLVIZA.UI.Base.Channels
{
    using SOLVIZA.Core;
    using SOLVIZA.FieldBus.HART;
    using SOLVIZA.FieldBus.HART.Device;
    using SOLVIZA.Module;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.BaseChannels;
    using SOLVIZA.Module.ChannelConfigs;
    using SOLVIZA.Module.Common;
    using SOLVIZA.Module.CurrentClamp;
    using SOLVIZA.Module.ElectricM;
    using SOLVIZA.Module.ElectricM.Channels;
    using SOLVIZA.Module.ElectricM.Hart;
    using SOLVIZA.Module.Fieldbus;
    using SOLVIZA.Module.Functions;
    using SOLVIZA.Module.Pressure;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Base.ChannelMenu;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Timers;
    using System.Windows.Forms;
    using XmasCE.Application.Core;
    using XmasCE.IO.Log;
    using XmasCE.OS;

    public partial class ucMeasure : ucUserControl
    {
        /// <summary>
        /// Electricity module singleton. Its OnChannelChanged drives OnChannelChanged, and its
        /// HARTChannel supplies the unit and range text shown for HART devices.
        /// </summary>
        private ElectricityM _electricityM = ElectricityM.Entity;
        /// <summary>
        /// Pressure module instances are captured when the control is built. RegisterEvents passes
        /// them to the matching change handlers to replay the current pressure channel.
        /// </summary>
        private SOLVIZA.Module.Pressure.PressureModule _epmA = ExternalModules.Entity.ExtPA;
        private SOLVIZA.Module.Pressure.PressureModule _epmB = ExternalModules.Entity.ExtPB;
        /// <summary>
        /// Differential module instance, replayed by RegisterEvents for
        /// DIFFERENTIAL_Pressure_Module channels.
        /// </summary>
        private DifferentialPressureModule _epmDiff = ExternalModules.Entity.ExtDiff;
        /// <summary>
        /// Popup opened by btnMenu. Its Measure back-reference is set before the first
        /// CurrentChannel assignment, because the config refresh that assignment triggers calls
        /// InitializeMenu and ChangeShowImgae on it. The HART and FFPA handlers enable or disable
        /// its items, and Dispose disposes it.
        /// </summary>
        private ucMeasureMenu menu = new ucMeasureMenu();
        /// <summary>
        /// Images placed on the TV and SV statistic labels while a switch channel is shown. The
        /// switch-status handler sets them lazily, only when both labels have no image.
        /// </summary>
        private Image switchOn = SOLVIZA.Resources.ImagesManager.MainScreen.SwitchOpenAction;
        /// <summary>
        /// Default foreground of lblValue. Handlers fall back to it when the value is neither
        /// over-range nor stable. In DataLogger mode every colour handler uses it whatever the
        /// state.
        /// </summary>
        private Color valueColor = SOLVIZA.Resources.ThemesManager.Theme.ForeColor;
        private Image switchOff = SOLVIZA.Resources.ImagesManager.MainScreen.SwitchClosedAction;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Backing field of CurrentChannel. It is null only until a constructor assigns a channel,
        /// and RegisterModuleEvents tests it so the first assignment has nothing to detach.
        /// </summary>
        private BaseChannel _currentChannel = null;
        /// <summary>
        /// Large switch images shown in lblValue in place of text for Switch_Measure channels.
        /// SwitchStatus.Open picks the opened image and any other status the closed one.
        /// </summary>
        private Image ImageSwitchOpened = SOLVIZA.Resources.ImagesManager.MainScreen.SwitchOpen;
        private Image ImageSwitchClosed = SOLVIZA.Resources.ImagesManager.MainScreen.SwitchClosed;
        /// <summary>
        /// Channel selection popup anchored at lblItemImg. ChannelNo is set only in DataLogger and
        /// AirTightness modes, and RefreshChannelMenu forwards status changes to it.
        /// </summary>
        private ucMeasureItemsMenu _itemMenu = new ucMeasureItemsMenu();
        /// <summary>
        /// Range popup for current clamp channels, opened from lblItem.
        /// </summary>
        private CurrentClampRangesMenu ccMenu = new CurrentClampRangesMenu();

        public delegate void ChannelChangedHandler();

        /// <summary>
        /// Raised at the end of every CurrentChannel assignment, after the new channel's handlers
        /// are attached and its labels refreshed.
        /// </summary>
        public event ChannelChangedHandler ChannelChangedEvent;

        /// <summary>
        /// Builds the control around the first entry of ChannelManager.Entity.CurrentChannels, so
        /// that list must hold at least one channel. Unlike the indexed constructor, this one also
        /// calls RegisterEvents(true), so it follows manager-level channel changes. It applies the
        /// HART communicator restrictions instead of a mode-specific layout.
        /// </summary>
        public ucMeasure()
        {
            this.InitializeComponent();
            this.SuspendLayout();
            this.btnReset.Image = SOLVIZA.Resources.ImagesManager.General.Reset;
            this.ucAnimationBox.Images = SOLVIZA.Resources.ImagesManager.Animation.Searchings;
            this.lblItem.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.lblValue.Font = new Font("Arial", 68F, FontStyle.Bold);
            this.lblValue.ForeColor = this.valueColor;
            this.lblUnit.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.lblUnit.AutoAdjustmentFont = true;
            this.btnMenu.Image = SOLVIZA.Resources.ImagesManager.Menu.More;
            this.btnMenu.ActiveImage = SOLVIZA.Resources.ImagesManager.Menu.More_Active;

            // HART communicator mode hides the menu button and disables the channel image, so
            // neither popup can be opened from here. The else branch restores both.
            if (ChannelManager.Entity.Mode == ManagerMode.HARTCommunicator)
            {
                this.btnMenu.Visible = false;
                this.lblItemImg.Enabled = false;
                // The designer wires lblItem.Tapped to lblItem_Tapped. In HART communicator mode it
                // is removed, so tapping the range text does nothing. Removal works with a new
                // delegate because delegates compare by target and method.
                this.lblItem.Tapped -= new EventHandler(this.lblItem_Tapped);
            }
            else
            {
                this.btnMenu.Visible = true;
                this.lblItemImg.Enabled = true;                
            }

            this.btnZero.Image = SOLVIZA.Resources.ImagesManager.General.Zero;
            this.btnZero.ActiveImage = SOLVIZA.Resources.ImagesManager.General.Zero_Active;
            this.btnZero.Tapped += new EventHandler(this.btnZero_Tapped);
            // Must be set before CurrentChannel, because that assignment runs
            // RegisterModuleEvents(true), whose config replay calls menu.InitializeMenu.
            this.menu.Measure = this;
            // Assigning through the property rather than the field attaches the channel's handlers
            // and fills the labels.
            this.CurrentChannel = ChannelManager.Entity.CurrentChannels[0];
            this.menu.InitializeMenu();        
            // Needs CurrentChannel already set. The replay switches on its FunctionType and may
            // hand OnChannelChanged the module's own current channel, which replaces the one
            // chosen above.
            this.RegisterEvents(true);            
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Tap handler for the SV statistic label, attached only for ACM channels by
        /// RegisterSVTappedEvent. It builds a new ACMConfig that copies the current PV setting and
        /// ACM type. For LIQ the PV setting flips, so RESISTANCE becomes CONDUCTIVITY and
        /// CONDUCTIVITY becomes RESISTANCE; for other types the same values are sent again. If
        /// SetConfig rejects the config, the error sound plays.
        /// </summary>
        private void lblSVValue_Tapped(object sender, EventArgs e)
        {
            if (CurrentChannel.FunctionType == FunctionType.ACM_Measure)
            {
                // CurrentConfig must be an ACMConfig here, because both as-cast results are
                // dereferenced without a null check.
                ACMConfig NewACMConfig = new ACMConfig();
                NewACMConfig.PVSetting = (CurrentChannel.CurrentConfig as ACMConfig).PVSetting;
                NewACMConfig.ACMtype = (CurrentChannel.CurrentConfig as ACMConfig).ACMtype;
                if (NewACMConfig.ACMtype == ACMType.LIQ)
                    NewACMConfig.PVSetting = NewACMConfig.PVSetting == ACMPV.RESISTANCE ? ACMPV.CONDUCTIVITY : ACMPV.RESISTANCE;
                if (!(CurrentChannel.SetConfig(NewACMConfig)))
                    Sound.Error();
            }
        }

        /// <summary>
        /// Builds the control for the channel at index, clamped to the list. With three channels, 5
        /// and -1 both select entry 0, while 2 selects entry 2. This constructor does not call
        /// RegisterEvents, so the channel is not replaced by manager-level changes unless
        /// RegisterEvents(true) is called later. It then applies the layout for DataLogger,
        /// AnologTransmitter or AirTightness mode; other modes keep the designer layout.
        /// </summary>
        public ucMeasure(int index)
        {
            this.InitializeComponent();
            this.SuspendLayout();
            this.btnReset.Image = SOLVIZA.Resources.ImagesManager.General.Reset;
            this.ucAnimationBox.Images = SOLVIZA.Resources.ImagesManager.Animation.Searchings;
            this.lblItem.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.lblValue.Font = new Font("Arial", 70F, FontStyle.Bold);
            this.lblValue.ForeColor = this.valueColor;
            this.lblUnit.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.btnMenu.Image = SOLVIZA.Resources.ImagesManager.Menu.More;
            this.btnMenu.ActiveImage = SOLVIZA.Resources.ImagesManager.Menu.More_Active;
            this.btnZero.Image = SOLVIZA.Resources.ImagesManager.General.Zero;
            this.btnZero.ActiveImage = SOLVIZA.Resources.ImagesManager.General.Zero_Active;
            this.btnZero.Tapped += new EventHandler(this.btnZero_Tapped);

            this.menu.Measure = this;
            this.CurrentChannel = ChannelManager.Entity.CurrentChannels[index > (ChannelManager.Entity.CurrentChannels.Count - 1) ? 0 : (index < 0 ? 0 : index)];

            if (ChannelManager.Entity.Mode == ManagerMode.DataLogger)
            {
                // The layout runs after CurrentChannel is assigned because it reads the channel's
                // ZeroEnable and FunctionType. It also runs before InitializeMenu.
                this.LayoutForDataLogger();
                // Uses the same clamped index as the channel lookup, so the item menu refers to
                // the channel actually shown.
                this._itemMenu.ChannelNo = index > (ChannelManager.Entity.CurrentChannels.Count - 1) ? 0 : (index < 0 ? 0 : index);
                this.menu.InitializeMenu();
                this.ucAnimationBox.Visible = false;
            }
            else if (ChannelManager.Entity.Mode == ManagerMode.AnologTransmitter)
            {
                this.LayoutForAnologTransmitter();
            }
            else if (ChannelManager.Entity.Mode == ManagerMode.AirTightness)
            {
                this._itemMenu.ChannelNo = index;
                this.LayoutForAirTightnessTest();
            }

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Turns the control into a read-only display. The tap handlers wired by the designer are
        /// removed, and the menu, animation and zero button are hidden. It also changes the channel
        /// itself: its filter and tare configs are replaced with new instances and, when statistics
        /// are supported, its statistics config with DataStatisticsConfig(false).
        /// </summary>
        private void LayoutForAnologTransmitter()
        {
            this.lblItem.Tapped -= new EventHandler(this.lblItem_Tapped);
            this.btnMenu.Tapped -= new EventHandler(this.btnMenu_Tapped);
            this.lblUnit.Tapped -= new EventHandler(lblUnit_Tapped);
            this.lblItemImg.Tapped -= new EventHandler(lblItemImg_Tapped);
            this.btnMenu.Visible = false;
            this.ucAnimationBox.Visible = false;
            this.btnZero.Visible = false;
            this.CurrentChannel.ChannelSettings.FilterConfig = new FilterConfig();
            this.CurrentChannel.ChannelSettings.TareConfig = new TareConfig();
            
            if (this.CurrentChannel.StatisticSupport)
            {
                this.CurrentChannel.ChannelSettings.DataStatisticsConfig = new DataStatisticsConfig(false);
            }
        }

        /// <summary>
        /// Stretches the control to 480 by 680 and spreads the parts over that height. Taps on the
        /// range text and the channel image are removed, while the unit and menu taps stay wired.
        /// </summary>
        private void LayoutForDataLogger()
        {
            this.lblItem.Tapped -= new EventHandler(this.lblItem_Tapped);
            this.lblItemImg.Tapped -= new EventHandler(lblItemImg_Tapped);
            this.Size = new Size(480, 680);

            #region Location adjustment

            // Centres the value vertically. With the designer height of 120, the value top is 680
            // / 2 - 120 / 2 = 280.
            this.lblValue.Top = this.Height / 2 - this.lblValue.Height / 2;
            this.lblUnit.Top = (this.lblValue.Top - this.lblItem.Bottom) / 2;
            this.lblUnit.Location = new Point(170, 66);
            this.lblUnit.Size = new Size(250, 70);
            this.lblUnit.AutoAdjustmentFont = true;
            

            this.Iconbar.Visible = false;

            // Pins the statistics bar 10 above the control's bottom edge and the zero button 10
            // above the bar. With the control at Top 0 these are 680 - 10 - 55 = 615 and 615 - 10
            // - 48 = 557.
            this.StatisticBar.Top = this.Bottom - 10 - this.StatisticBar.Height;
            this.btnZero.Top = this.StatisticBar.Top - 10 - this.btnZero.Height;

            // The search prompt sits 65 above the value, which is 215 for a value top of 280. The
            // animation and polling address line up with the value's top, and the device-type
            // label with the bar.
            this.ucManualSearch.Top = this.lblValue.Top - 65;
            this.ucAnimationBox.Top = this.lblValue.Top;
            this.lblFieldBusDeviceType.Top = this.StatisticBar.Top;
            this.hartPollingAddress.Top = this.ucAnimationBox.Top;
            // In this layout the zero button appears only when the channel's ZeroEnable is true.
            this.btnZero.Visible = this.CurrentChannel.ZeroEnable;
            #endregion
            // Current clamp channels get neither the search animation nor the menu button here.
            if (this.CurrentChannel.FunctionType == FunctionType.Current_Clamp_Measure)
            {
                this.ucAnimationBox.Visible = false;
                this.btnMenu.Visible = false;
            }
        }

        /// <summary>
        /// Compacts the control to 480 by 230 for air tightness tests. It uses smaller fonts, moves
        /// the top row to y 5, and hides the icon bar, statistics bar, search prompt and animation.
        /// </summary>
        private void LayoutForAirTightnessTest()
        {
            this.Size = new Size(480, 230);
            this.lblValue.Font = new Font("Arial", 40F, FontStyle.Bold);
            this.lblUnit.Font = new Font("Arial", 16F, FontStyle.Bold);
            this.lblItem.Top = 5;
            this.lblItemImg.Top = 5;
            this.btnMenu.Top = 5;

            #region Location adjustment

            // Centres the value in the 230 height. With the designer height of 120, the top is 115
            // - 60 = 55.
            this.lblValue.Top = this.Height / 2 - this.lblValue.Height / 2;
            this.lblUnit.Top = 55;
            this.lblUnit.Size = new Size(250, 40);


            this.Iconbar.Visible = false;
            this.StatisticBar.Visible = false;

            // 177 + 48 = 225 keeps the zero button inside the 230 height. The button shows only
            // when ZeroEnable is true.
            this.btnZero.Top = 177;
            this.ucManualSearch.Visible = false;
            this.ucAnimationBox.Visible = false;
            this.btnZero.Visible = this.CurrentChannel.ZeroEnable;
            #endregion
        }

        /// <summary>
        /// Detaches the manager, channel and SV tap handlers without disposing any control, so the
        /// instance stops reacting to events. Calling RegisterEvents(true) and reassigning
        /// CurrentChannel attaches them again.
        /// </summary>
        public void SafeDispose()
        {
            this.RegisterEvents(false);
            this.RegisterModuleEvents(false);
            this.RegisterSVTappedEvent(false);
        }

        /// <summary>
        /// Removes every manager-level subscription first, so repeated calls with true leave each
        /// handler subscribed once and a call with false only detaches. With true it resubscribes,
        /// then replays the change event that matches the current function type; the replay runs
        /// OnChannelChanged for that module's current channel. ACM_Measure, Current_Clamp_Measure
        /// and unlisted types get no replay.
        /// </summary>
        public void RegisterEvents(bool initial)
        {
            this._electricityM.OnChannelChanged -= this._electricityM_OnChannelChanged;
            ChannelManager.Entity.OnEPMAMChanged -= ChannelManager_OnEPMAMChanged;
            ChannelManager.Entity.OnEPMBMChanged -= ChannelManager_OnEPMBMChanged;
            ChannelManager.Entity.OnEPMDIFFChanged -= ChannelManager_OnEPMDMChanged;
            ChannelManager.Entity.OnEXTAMChanged -= ChannelManager_OnEXTAMChanged;
            ChannelManager.Entity.OnEXTBMChanged -= ChannelManager_OnEXTBMChanged;
            ChannelManager.Entity.OnNullMChanged -= this.Entity_OnNullMChanged;
            ChannelManager.Entity.OnFieldbusChanged -= new OnFieldbusChangedEventHandler(Entity_OnFieldbusChanged);

            if (initial)
            {
                this._electricityM.OnChannelChanged += _electricityM_OnChannelChanged;
                ChannelManager.Entity.OnEPMAMChanged += ChannelManager_OnEPMAMChanged;
                ChannelManager.Entity.OnEPMBMChanged += ChannelManager_OnEPMBMChanged;
                ChannelManager.Entity.OnEPMDIFFChanged += ChannelManager_OnEPMDMChanged;
                ChannelManager.Entity.OnFieldbusChanged += new OnFieldbusChangedEventHandler(Entity_OnFieldbusChanged);
                ChannelManager.Entity.OnEXTAMChanged += ChannelManager_OnEXTAMChanged;
                ChannelManager.Entity.OnEXTBMChanged += ChannelManager_OnEXTBMChanged;
                ChannelManager.Entity.OnNullMChanged += this.Entity_OnNullMChanged;

                switch (this.CurrentChannel.FunctionType)
                {
                    case FunctionType.Electricity_Module:
                    case FunctionType.Current_Measure:
                    case FunctionType.Voltage_Measure:
                    case FunctionType.Current_Source:
                    case FunctionType.Voltage_Source:
                    case FunctionType.Resistance_Measure:
                    case FunctionType.Thermocouple_Measure:
                    case FunctionType.RTD_Measure:
                    case FunctionType.Switch_Measure:
                    case FunctionType.HART_Measure:
                        this._electricityM_OnChannelChanged(this._electricityM);
                        break;
                    case FunctionType.Pressure_Module:
                        this.ChannelManager_OnEPMAMChanged(_epmA);
                        break;
                    case FunctionType.Pressure_Module_Two:
                        this.ChannelManager_OnEPMBMChanged(_epmB);
                        break;
                    case FunctionType.Ext_Fieldbus_Mode_Measure:
                    case FunctionType.Fieldbus_Transmitter_Mode_Measure:
                        // For the two fieldbus types, bus A wins when both buses are online. With
                        // neither online, nothing is replayed.
                        if (ExternalModules.Entity.ExtBusA.IsOnline)
                        {
                            this.Entity_OnFieldbusChanged(ExternalModules.Entity.ExtBusA.CurrentChannel);
                        }
                        else if (ExternalModules.Entity.ExtBusB.IsOnline)
                        { 
                            this.Entity_OnFieldbusChanged(ExternalModules.Entity.ExtBusB.CurrentChannel);
                        }
                        break;
                    case FunctionType.ACM_Measure:
                        break;
                    case FunctionType.Current_Clamp_Measure:
                        break;
                    case FunctionType.EXT_Pressure_Module_Measure:
                        this.ChannelManager_OnEXTAMChanged(ExternalModules.Entity.ExtCCA);
                        break;
                    case FunctionType.EXT_Pressure_Module_Two_Measure:
                        this.ChannelManager_OnEXTBMChanged(ExternalModules.Entity.ExtCCB);
                        break;
                    case FunctionType.DIFFERENTIAL_Pressure_Module:
                        this.ChannelManager_OnEPMDMChanged(_epmDiff);
                        break;
                }
            }
        }

        /// <summary>
        /// Colours the value by precedence. In DataLogger mode it uses valueColor. Otherwise an
        /// over-range reading gives the alarm colour, then a stable reading gives the stable
        /// colour, and anything else gives valueColor. Over-range is read from the channel rather
        /// than from the event, so a stable event cannot hide an over-range alarm.
        /// </summary>
        private void CurrentChannel_OnStabledStatusChanged(IChannel sender, bool stabled)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                if (this.CurrentChannel.IsOverRange)
                {
                    if (ChannelManager.Entity.Mode == ManagerMode.DataLogger)
                        this.lblValue.ForeColor = valueColor;
                    else
                        this.lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                }
                else
                {
                    if (ChannelManager.Entity.Mode == ManagerMode.DataLogger)
                        this.lblValue.ForeColor = valueColor;
                    else if (stabled)
                        this.lblValue.ForeColor = ThemesManager.Theme.StabledTextClr;
                    else
                        this.lblValue.ForeColor = valueColor;
                }
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// With initial false it only detaches; with true it detaches and then attaches, so this
        /// method does not leave a handler subscribed twice. Detaching covers the channel's own
        /// events plus the module or service events chosen by FunctionType. It must run while
        /// _currentChannel still refers to the channel that was subscribed, which is why the
        /// CurrentChannel setter calls it before replacing the field. Nothing happens when there is
        /// no channel or its type is None.
        /// </summary>
        private void RegisterModuleEvents(bool initial)
        {
            if (this._currentChannel != null && this.CurrentChannel.FunctionType != FunctionType.None)
            {
                this._currentChannel.OnStabledStatusChanged -= CurrentChannel_OnStabledStatusChanged;
                this._currentChannel.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(this._currentChannel_OnOverrangeChanged);
                this._currentChannel.OnChannelFeatureStateChanged -= new OnChannelFeatureStateChangedEventHandler(this._currentChannel_OnChannelFeatureStateChanged);
                this._currentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(this._currentChannel_OnProcessValueChanged);
                this._currentChannel.OnChannelConfigChanged -= new OnConfigChangedEventHandler(this._currentChannel_OnChannelConfigChanged);
                this._currentChannel.OnChannelUnitChanged -= new OnUnitChangedEventHandler(this._currentChannel_OnChannelUnitChanged);

                // Switch_Measure channels are assumed to be EMSwitchChannel, since the as-cast
                // result is used without a null check.
                if (this.CurrentChannel.FunctionType == FunctionType.Switch_Measure)
                {
                    (this._currentChannel as EMSwitchChannel).OnSwitchStatusChanged -= new OnSwitchStatusChangedEventHandler(this.ucMeasure_OnSwitchStatusChanged);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.Pressure_Module)
                {
                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnAutoPressureRangeChanged -= new OnAutoPressureRangeChangedEventHandler(this.EPM_OnAutoPressureRangeChanged);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.Pressure_Module_Two)
                {
                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnAutoPressureRangeChanged -= new OnAutoPressureRangeChangedEventHandler(this.EPM_OnAutoPressureRangeChanged);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.DIFFERENTIAL_Pressure_Module)
                {
                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.EXT_Pressure_Module_Measure)
                {
                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.EXT_Pressure_Module_Two_Measure)
                {
                    SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.Ext_Fieldbus_Mode_Measure || this.CurrentChannel.FunctionType == FunctionType.Fieldbus_Transmitter_Mode_Measure)
                {
                    ExternalModules.Entity.ExtBusA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(this.ExtFieldbus_OnModuleStatusChanged);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.HART_Measure)
                {
                    HartService.Entity.OnHartPollingAddressChanged -= new OnHartPollingAddressChangedEventHandler(this.Entity_OnHartPollingAddressChanged);
                    HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(this.Entity_OnHartDeviceConnected);
                    HartService.Entity.OnHartProcessItemChanged -= new OnHartProcessItemChangedEventHandler(this.Entity_OnHartProcessItemChanged);
                    HartService.Entity.OnNotifyDeviceOffline -= new OnNotifyDeviceOfflineEvetHandler(this.Entity_OnNotifyDeviceOffline);
                }

                if (this.CurrentChannel.FunctionType == FunctionType.Ext_Fieldbus_Mode_Measure || this.CurrentChannel.FunctionType == FunctionType.Fieldbus_Transmitter_Mode_Measure)
                {
                    FieldbusService.Entity.DeviceOnlineEvent -= new FieldbusService.DeviceOnlineHander(Entity_OnFFPADeviceConnected);
                    FieldbusService.Entity.OnFieldbusProcessItemChangedEvent -= new FieldbusService.OnFieldbusProcessItemChangedEventHandler(Entity_OnFieldbusProcessItemChanged);
                    FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(Entity_OnNotifyFieldbusDeviceOffline);
                    FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(Entity_OnNotifyFieldbusModuleOffline);
                    FieldbusService.Entity.OnNotifyDeviceStatusEvet -= new FieldbusService.OnNotifyDeviceStatusEvetHandler(Entity_OnNotifyDeviceStatusEvet);
                }
                // After attaching, the current state is pushed through the same handlers, so the
                // display matches the channel without waiting for its next event.
                if (initial)
                {
                    this._currentChannel.OnOverrangeChanged += new OnOverrangeChangedEventHandler(this._currentChannel_OnOverrangeChanged);
                    this._currentChannel.OnStabledStatusChanged += CurrentChannel_OnStabledStatusChanged;
                    this._currentChannel.OnChannelUnitChanged += _currentChannel_OnChannelUnitChanged;
                    this._currentChannel.OnChannelFeatureStateChanged += new OnChannelFeatureStateChangedEventHandler(this._currentChannel_OnChannelFeatureStateChanged);
                    this._currentChannel.OnChannelConfigChanged += new OnConfigChangedEventHandler(this._currentChannel_OnChannelConfigChanged);
                    this._currentChannel_OnOverrangeChanged(this.CurrentChannel, this.CurrentChannel.IsOverRange);

                    // A missing filter, scale or tare config is reported to the icon bar as not
                    // running.
                    if (this._currentChannel.ChannelSettings.FilterConfig != null)
                        this._currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Filter, this._currentChannel.ChannelSettings.FilterConfig.Enable);
                    else
                        this._currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Filter, false);

                    if (this._currentChannel.ChannelSettings.ScaleConfig != null)
                        this._currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Scale, this._currentChannel.ChannelSettings.ScaleConfig.ScaleEnable);
                    else
                        this._currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Scale, false);

                    if (this._currentChannel.ChannelSettings.TareConfig != null)
                        this._currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Tare, this._currentChannel.ChannelSettings.TareConfig.Enable);
                    else
                        this._currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Tare, false);

                    // The config replay also refreshes the unit, range text, visibility, menus,
                    // value and colours through _currentChannel_OnChannelConfigChanged.
                    this._currentChannel_OnChannelConfigChanged(this._currentChannel, this._currentChannel.CurrentConfig);

                    // Switch channels report through OnSwitchStatusChanged instead of
                    // OnProcessValueChanged, so only one of the two is attached. The replay passes
                    // null actions, which clears the switch action labels in the statistics bar.
                    if (this.CurrentChannel.FunctionType == FunctionType.Switch_Measure)
                    {
                        EMSwitchChannel switchChannel = this._currentChannel as EMSwitchChannel;
                        switchChannel.OnSwitchStatusChanged += new OnSwitchStatusChangedEventHandler(this.ucMeasure_OnSwitchStatusChanged);
                        this.ucMeasure_OnSwitchStatusChanged(switchChannel.CurrentStatus, null);
                    }
                    else
                    {
                        this._currentChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(this._currentChannel_OnProcessValueChanged);
                        this._currentChannel_OnProcessValueChanged(this._currentChannel);
                    }

                    if (this.CurrentChannel.FunctionType == FunctionType.HART_Measure)
                    {
                        //The call is used to remove the registration of multiple
                        HartService.Entity.OnHartPollingAddressChanged -= new OnHartPollingAddressChangedEventHandler(this.Entity_OnHartPollingAddressChanged);
                        HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(this.Entity_OnHartDeviceConnected);
                        HartService.Entity.OnHartProcessItemChanged -= new OnHartProcessItemChangedEventHandler(this.Entity_OnHartProcessItemChanged);
                        HartService.Entity.OnNotifyDeviceOffline -= new OnNotifyDeviceOfflineEvetHandler(this.Entity_OnNotifyDeviceOffline);
                        HartService.Entity.OnHartPollingAddressChanged += new OnHartPollingAddressChangedEventHandler(this.Entity_OnHartPollingAddressChanged);
                        HartService.Entity.OnHartDeviceConnected += new OnDeviceConnectedEventHandler(this.Entity_OnHartDeviceConnected);
                        HartService.Entity.OnHartProcessItemChanged += new OnHartProcessItemChangedEventHandler(this.Entity_OnHartProcessItemChanged);
                        HartService.Entity.OnNotifyDeviceOffline += new OnNotifyDeviceOfflineEvetHandler(this.Entity_OnNotifyDeviceOffline);
                    }

                    if (this.CurrentChannel.FunctionType == FunctionType.Ext_Fieldbus_Mode_Measure || this.CurrentChannel.FunctionType == FunctionType.Fieldbus_Transmitter_Mode_Measure)
                    {
                        ExternalModules.Entity.ExtBusA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(this.ExtFieldbus_OnModuleStatusChanged);
                    }

                    if (this.CurrentChannel.FunctionType == FunctionType.Pressure_Module)
                    { 
                        SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                        SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnAutoPressureRangeChanged += new OnAutoPressureRangeChangedEventHandler(this.EPM_OnAutoPressureRangeChanged);
                        // Pressure_Module channels must be PressureChannel instances here. The
                        // replay sets the range text only when the channel is also a
                        // PressureModule.
                        this.EPM_OnAutoPressureRangeChanged(this.CurrentChannel as PressureChannel, (this.CurrentChannel as PressureChannel).AutoRangeManager);
                    }

                    if (this.CurrentChannel.FunctionType == FunctionType.Pressure_Module_Two)
                    {
                        SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                        SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnAutoPressureRangeChanged += new OnAutoPressureRangeChangedEventHandler(this.EPM_OnAutoPressureRangeChanged);
                        this.EPM_OnAutoPressureRangeChanged(this.CurrentChannel as PressureChannel, (this.CurrentChannel as PressureChannel).AutoRangeManager);
                    }

                    if (this.CurrentChannel.FunctionType == FunctionType.DIFFERENTIAL_Pressure_Module)
                    {
                        SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                    }

                    if (this.CurrentChannel.FunctionType == FunctionType.EXT_Pressure_Module_Measure)
                    {
                        SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                    }

                    if (this.CurrentChannel.FunctionType == FunctionType.EXT_Pressure_Module_Two_Measure)
                    {
                        SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                    }

                    // FieldbusService is a shared instance, so each handler is removed before it
                    // is added. This leaves one subscription per handler however often this block
                    // runs.
                    if (this.CurrentChannel.FunctionType == FunctionType.Ext_Fieldbus_Mode_Measure || this.CurrentChannel.FunctionType == FunctionType.Fieldbus_Transmitter_Mode_Measure)
                    {
                        FieldbusService.Entity.DeviceOnlineEvent -= new FieldbusService.DeviceOnlineHander(Entity_OnFFPADeviceConnected);
                        FieldbusService.Entity.OnFieldbusProcessItemChangedEvent -= new FieldbusService.OnFieldbusProcessItemChangedEventHandler(Entity_OnFieldbusProcessItemChanged);
                        FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(Entity_OnNotifyFieldbusDeviceOffline);
                        FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(Entity_OnNotifyFieldbusModuleOffline);
                        FieldbusService.Entity.OnNotifyDeviceStatusEvet -= new FieldbusService.OnNotifyDeviceStatusEvetHandler(Entity_OnNotifyDeviceStatusEvet);
                        FieldbusService.Entity.DeviceOnlineEvent += new FieldbusService.DeviceOnlineHander(Entity_OnFFPADeviceConnected);
                        FieldbusService.Entity.OnFieldbusProcessItemChangedEvent += new FieldbusService.OnFieldbusProcessItemChangedEventHandler(Entity_OnFieldbusProcessItemChanged);
                        FieldbusService.Entity.OnNotifyDeviceOfflineEvent += new FieldbusService.OnNotifyDeviceOfflineEvetHandler(Entity_OnNotifyFieldbusDeviceOffline);
                        FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(Entity_OnNotifyFieldbusModuleOffline);
                        FieldbusService.Entity.OnNotifyDeviceStatusEvet += new FieldbusService.OnNotifyDeviceStatusEvetHandler(Entity_OnNotifyDeviceStatusEvet);
                    }
                }
            }
        }

        /// <summary>
        /// Only the Offline status is handled: the value shows five dashes in valueColor and the
        /// measure menu popup is hidden. Other statuses change nothing.
        /// </summary>
        private void ExtFieldbus_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                if (status == ModuleStatus.Offline)
                {
                    this.lblValue.Text = "-----";
                    this.lblValue.ForeColor = this.valueColor;
                    this.menu.Visible = false;
                }
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Offline is handled the same way as for the fieldbus module, and ModuleInfoReady
        /// refreshes the unit text from the channel. Other statuses change nothing.
        /// </summary>
        private void ExtP_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                if (status == ModuleStatus.Offline)
                {
                    this.lblValue.Text = "-----";
                    this.lblValue.ForeColor = this.valueColor;
                    this.menu.Visible = false;
                }
                else if (status == ModuleStatus.ModuleInfoReady)
                {
                    this.lblUnit.Text = this.CurrentChannel.UnitName;
                }
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Updates the range text only when the sender is a PressureModule, using its multi-range
        /// display text.
        /// </summary>
        private void EPM_OnAutoPressureRangeChanged(PressureChannel sender, PressureMultiRangeManager manager)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                if (sender is PressureModule)
                    this.lblItem.Text = (sender as PressureModule).GetPressureModuleDisplayRangeTextSupportMultiRange(true);
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// The alarm colour is used only outside DataLogger mode. When over-range clears,
        /// valueColor is restored.
        /// </summary>
        private void _currentChannel_OnOverrangeChanged(IChannel sender, bool isOverrange)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                if (isOverrange &&  ChannelManager.Entity.Mode != ManagerMode.DataLogger)
                    this.lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                else
                    this.lblValue.ForeColor = valueColor;
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// The tap handler is removed and then re-added only when UnitOptions is non-null. Channels
        /// without unit choices therefore ignore taps on the unit, and the handler is not doubled.
        /// The config change and channel change paths use the same pattern.
        /// </summary>
        private void _currentChannel_OnChannelUnitChanged(IChannel sender, Unit unit)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                this.lblUnit.Text = CurrentChannel.UnitName; 
                lblUnit.Tapped -= lblUnit_Tapped;

                if (this._currentChannel.UnitOptions != null)
                {
                    lblUnit.Tapped += lblUnit_Tapped;
                }
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Shows the open or closed image in lblValue, then updates the two switch action labels
        /// from the first action only. A non-null array must hold at least one action, because
        /// swActions[0] is read. Calling with no params arguments passes an empty array, not null.
        /// Null clears both labels' text, second text and images.
        /// </summary>
        private void ucMeasure_OnSwitchStatusChanged(SwitchStatus status, params SwitchAction[] swActions)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                if (this.CurrentChannel.FunctionType == FunctionType.Switch_Measure)
                {
                    this.lblValue.Image = status == SwitchStatus.Open ? this.ImageSwitchOpened : this.ImageSwitchClosed;
                    this.lblValue.Text = string.Empty;
                    if (swActions != null)
                    {
                        if (StatisticBar.lblTVValue.Image == null && StatisticBar.lblSVValue.Image == null)
                        {
                            StatisticBar.lblTVValue.Image = switchOn;
                            StatisticBar.lblSVValue.Image = switchOff;
                        }
                        switch (swActions[0].Status)
                        {
                            case SwitchStatus.Open:
                                // The colours trade places so that only the label of the latest
                                // action is green. After Open, the TV label is green. On a
                                // following Close, the TV label takes the SV label's non-green
                                // colour and the SV label turns green.
                                StatisticBar.lblSVValue.ForeColor = StatisticBar.lblTVValue.ForeColor;
                                StatisticBar.lblTVValue.Text = swActions[0].ToString();
                                StatisticBar.lblTVValue.ForeColor = Color.Green;
                                break;
                            case SwitchStatus.Close:
                                StatisticBar.lblTVValue.ForeColor = StatisticBar.lblSVValue.ForeColor;
                                StatisticBar.lblSVValue.Text = swActions[0].ToString();
                                StatisticBar.lblSVValue.ForeColor = Color.Green;
                                break;
                        }
                    }
                    else
                    {
                        StatisticBar.lblTVValue.Image = null;
                        StatisticBar.lblTVValue.Text = string.Empty;
                        StatisticBar.lblTVValue.SecondText = string.Empty;
                        StatisticBar.lblSVValue.SecondText = string.Empty;
                        StatisticBar.lblSVValue.Image = null;
                        StatisticBar.lblSVValue.Text = string.Empty;
                    }
                }
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Setting it recolours lblValue at once, and later state handlers reuse the stored colour.
        /// </summary>
        public System.Drawing.Color ValueColor
        {
            get
            {
                return valueColor;
            }
            set
            {
                valueColor = value;
                lblValue.ForeColor = value;
            }
        }

        /// <summary>
        /// Write-only. The next config, scale or device refresh replaces this text with the
        /// channel's own.
        /// </summary>
        public string ChannelRangeText
        {
            set
            {
                this.lblItem.Text = value;
            }
        }

        /// <summary>
        /// The setter works in order: it detaches from the old channel while the field still refers
        /// to it, then stores the new channel. It fills the image, range text, unit and colour,
        /// attaches and replays the new channel's events, and hooks the SV tap for ACM channels.
        /// Last, it raises ChannelChangedEvent. A null value fails at the ActiveImage read. The
        /// setter does no thread marshalling itself; OnChannelChanged calls it from inside
        /// UIHelper.UIThread.
        /// </summary>
        public BaseChannel CurrentChannel
        {
            get
            {
                return this._currentChannel;
            }
            set
            {
                this.RegisterModuleEvents(false);
                this._currentChannel = value;
                this.lblItemImg.Image = this.CurrentChannel.ActiveImage;
                this.lblItem.Text = this.CurrentChannel.ItemText;
                this.lblUnit.Text = CurrentChannel.UnitName;
                this.lblValue.ForeColor = this.ValueColor;
                this.RegisterModuleEvents(true);
                this.RegisterSVTappedEvent(CurrentChannel.FunctionType == FunctionType.ACM_Measure);
                if (this.ChannelChangedEvent != null)
                    this.ChannelChangedEvent();
            }
        }

        /// <summary>
        /// Write-only pass-through to the item menu.
        /// </summary>
        public FunctionType CurrentSChannelType 
        {
            set
            {
                this._itemMenu.CurrentSChannelType = value;
            }
        }

        /// <summary>
        /// Called from the config change handler so the item menu reflects the new channel status.
        /// </summary>
        public void RefreshChannelMenu()
        {
            this._itemMenu.ExtStatusChange();
        }

        /// <summary>
        /// Hides the item popup on the UI thread. The fallback action is empty.
        /// </summary>
        public void HideChannelMenu()
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                this._itemMenu.Hide();
            }, () =>
            {
               
            });
        }

        /// <summary>
        /// The icon bar and measure menu are updated directly, while visibility and the Scale range
        /// text go through the UI-thread helper. The sender is not read, so the replays in
        /// RegisterModuleEvents pass null. Only Scale changes re-read ItemText.
        /// </summary>
        private void _currentChannel_OnChannelFeatureStateChanged(IChannel sender, FeatureType item, bool isRunning)
        {
            this.Iconbar.OnChannelFeatureStateChanged(item, isRunning);
            this.menu.ChangeShowImgae();
            this.JudgeVisible();
            if (item == FeatureType.Scale)
            {
                UIHelper.UIThread(this, () =>
                {
                    lblItem.Text = this.CurrentChannel.ItemText;
                });
            }
        }

        /// <summary>
        /// Shows the statistic slots from the channel's five visibility flags, passed in the order
        /// SV, TV, FV, fifth, sixth. The reset button appears only when the channel supports
        /// statistics and its statistics config is enabled. A channel reporting StatisticSupport
        /// must carry a DataStatisticsConfig, because that config is read without a null check.
        /// </summary>
        private void JudgeVisible()
        {
            UIHelper.UIThread(this, () =>
            {                
                this.StatisticBar.ChangeVisible(new bool[] { CurrentChannel.SVVisible, CurrentChannel.TVVisible, CurrentChannel.FVVisible, CurrentChannel.FifthVVisible, CurrentChannel.SixthVVisible });
                // In the normal layout the zero button sits at 215 when the bar has four items and
                // at 272 otherwise, so it stays clear of the taller bar.
                if (ChannelManager.Entity.Mode != ManagerMode.AirTightness && ChannelManager.Entity.Mode != ManagerMode.DataLogger)
                    this.btnZero.Top = StatisticBar.HasFourItem ? 215 : 272;
                if (this.CurrentChannel.StatisticSupport)
                {
                    this.btnReset.Visible = this.CurrentChannel.ChannelSettings.DataStatisticsConfig.Enable;
                }
                else
                {
                    this.btnReset.Visible = false;
                }
            },
            () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Ignores configs from any channel other than the current one, compared by reference. It
        /// refreshes the labels, visibility and both menus, then replays the value, over-range and,
        /// for pressure channels, stable state.
        /// </summary>
        private void _currentChannel_OnChannelConfigChanged(IChannel sender, ChannelConfig config)
        {
            UIHelper.UIThread(this, () =>
            {
                if (sender == this.CurrentChannel)
                {
                    this.lblUnit.Text = CurrentChannel.UnitName;
                    this.lblItem.Text = CurrentChannel.ItemText;
        
                    this.JudgeVisible();
                    this.menu.InitializeMenu();
                    
                    this.RefreshChannelMenu();
                    this._currentChannel_OnProcessValueChanged(sender);
                    // Over-range is applied before stable state because the stable handler also
                    // checks over-range. A stable, in-range pressure reading ends in the stable
                    // colour, and an over-range one in the alarm colour.
                    this._currentChannel_OnOverrangeChanged(sender, CurrentChannel.IsOverRange);
                    if (this.CurrentChannel is PressureChannel)
                        this.CurrentChannel_OnStabledStatusChanged(sender, (this.CurrentChannel as PressureChannel).Stabled);
                    this.lblUnit.Tapped -= new EventHandler(this.lblUnit_Tapped);
                    if (this._currentChannel.UnitOptions != null)
                    {
                        this.lblUnit.Tapped += new EventHandler(this.lblUnit_Tapped);
                    }

                    // HART channels get the wiring image for their connection type, and a wiring
                    // type outside the four listed keeps the previous image. Other channels
                    // collapse the SV label.
                    if (CurrentChannel is EMHartChannel)
                    {
                        switch ((CurrentChannel as EMHartChannel).ConnectWiringType)
                        {
                            case HartConnectWiringType.Two_Wires_Communicator:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Communicator;
                                break;
                            case HartConnectWiringType.Two_Wires_IPIR_Transmitter:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.HART_IPIR_Small;
                                break;
                            case HartConnectWiringType.Two_Wires_IPIR_Valve:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Valve;
                                break;
                            case HartConnectWiringType.Two_Wires_ExtPIntR_Loop_Measure:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                                break;
                        }
                    }
                    else
                        StatisticBar.ExpandSVLabel(false);
                }
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Copies the current channel's texts into the display and skips events from other
        /// channels. Switch channels keep their image and empty value text. Each statistic label is
        /// written only while its VisibleReal is true, so hidden slots are not touched. Layout is
        /// suspended around the updates to batch them.
        /// </summary>
        private void _currentChannel_OnProcessValueChanged(IChannel sender)
        {
            UIHelper.UIThread(this, () =>
            {
                if (sender == this.CurrentChannel)
                {
                    this.SuspendLayout();

                    if (this.CurrentChannel.FunctionType != FunctionType.Switch_Measure)
                        this.lblValue.Text = this.CurrentChannel.PVText;

                    if(this.StatisticBar.lblSVValue.VisibleReal)
                    {
                        this.StatisticBar.lblSVValue.Text = this.CurrentChannel.SVItemText;
                        this.StatisticBar.lblSVValue.SecondText = this.CurrentChannel.SVText;
                    }
                    if(this.StatisticBar.lblTVValue.VisibleReal)
                    {
                        this.StatisticBar.lblTVValue.Text = this.CurrentChannel.TVItemText;
                        this.StatisticBar.lblTVValue.SecondText = this.CurrentChannel.TVText;
                    } 
                    if(this.StatisticBar.lblFVValue.VisibleReal)
                    {
                        this.StatisticBar.lblFVValue.Text = this.CurrentChannel.FVItemText;
                        this.StatisticBar.lblFVValue.SecondText = this.CurrentChannel.FVText;
                    }
                    if (this.StatisticBar.lblFifVValue.VisibleReal)
                    {
                        this.StatisticBar.lblFifVValue.Text = this.CurrentChannel.FifthVItemText;
                        this.StatisticBar.lblFifVValue.SecondText = this.CurrentChannel.FifthVText;
                    }
                    if (this.StatisticBar.lblSixVValue.VisibleReal)
                    {
                        this.StatisticBar.lblSixVValue.Text = this.CurrentChannel.SixthVItemText;
                        this.StatisticBar.lblSixVValue.SecondText = this.CurrentChannel.SixthVText;
                    }
                    
                    this.ResumeLayout();
                }
            }, () =>
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Common path for every manager-level channel change. It assigns CurrentChannel, which
        /// rewires the channel events, and synchronises the calibrator. It hides the per-device
        /// overlays and restores the value, unit, statistics bar and menu button. Then it adjusts
        /// the layout for the function type. The fallback action is empty.
        /// </summary>
        private void OnChannelChanged(BaseChannel channel)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                this.CurrentChannel = channel;
                // The calibrator is synchronised after the assignment, so it receives the new
                // channel.
                ChannelManager.Entity.CalibratorSynchronizationMeasureChannel(CurrentChannel);
                // Per-device overlays start hidden, and the type-specific replays below show the
                // ones the new channel needs.
                this.ucManualSearch.Visible = false;
                this.btnIPIR.Visible = false;
                this.hartPollingAddress.Visible = false;
                this.ucAnimationBox.Visible = false;
                this.lblFieldBusDeviceType.Visible = false;

                this.StatisticBar.Visible = true;
                this.lblValue.Visible = true;
                this.lblUnit.Visible = true;
                if (ChannelManager.Entity.Mode != ManagerMode.HARTCommunicator)
                {
                    this.btnMenu.Visible = true;
                }
                else
                { this.btnMenu.Visible = false; }
                
                // HART items are enabled here. For a HART channel with no device connected, the
                // connection replay below disables them again.
                this.menu.SetHartItemEnable(true);
                // The TV and SV labels are reset to 120 by 55 and the SV label collapsed before
                // the type switch. This undoes the wider labels a switch channel may have left.
                StatisticBar.lblTVValue.Size = StatisticBar.lblSVValue.Size = new Size(120, 55);
                StatisticBar.ExpandSVLabel(false);
                switch (CurrentChannel.FunctionType)
                {
                    case FunctionType.Switch_Measure:
                        this.StatisticBar.lblTVValue.Image = switchOn;
                        this.StatisticBar.lblSVValue.Image = switchOff;
                        StatisticBar.lblTVValue.SecondText = StatisticBar.lblSVValue.SecondText = StatisticBar.lblFVValue.SecondText = StatisticBar.lblFifVValue.SecondText = StatisticBar.lblSixVValue.SecondText = string.Empty;
                        // Switch channels use two 200-wide action labels, with the TV label moved
                        // to x 205 beside the SV label, and show no unit.
                        StatisticBar.lblTVValue.Size = StatisticBar.lblSVValue.Size = new Size(200, 55);
                        StatisticBar.lblTVValue.Location = new Point(205, 0);
                        this.lblUnit.Visible = false;
                        this.lblValue.Text = string.Empty;
                        this.lblValue.Image = (CurrentChannel as EMSwitchChannel).CurrentStatus == SwitchStatus.Open ? this.ImageSwitchOpened : this.ImageSwitchClosed;
                        break;
                    case FunctionType.HART_Measure:
                        this.lblUnit.Text = string.Empty;
                        this.lblUnit.Visible = true;
                        this.lblValue.Image = null;
                        this.StatisticBar.lblSVValue.Image = null;
                        this.StatisticBar.lblTVValue.Image = null;
                        // Replays the current HART connection, so either the value or the search
                        // prompt shows at once.
                        this.Entity_OnHartDeviceConnected(HartService.Entity.HART.OnlineHartDDDevice, HartService.Entity.IsHartConnected);
                        break;
                    case FunctionType.Ext_Fieldbus_Mode_Measure:
                    case FunctionType.Fieldbus_Transmitter_Mode_Measure:
                        this.lblUnit.Text = string.Empty;
                        this.lblUnit.Visible = true;
                        this.lblValue.Image = null;
                        this.StatisticBar.lblSVValue.Image = null;
                        this.StatisticBar.lblTVValue.Image = null;
                        // A device address of 0 is treated as no connected device, and the error
                        // text passed is null.
                        this.Entity_OnFFPADeviceConnected(FieldbusService.Entity.CurrentConnectDeviceAddr == 0 ? false : true, null);
                        break;
                    // An empty channel hides everything except the value label, which shows the
                    // channel's PVText.
                    case FunctionType.None:
                        this.ucAnimationBox.Visible = false;
                        this.btnIPIR.Visible = false;
                        this.lblValue.Image = null;
                        this.StatisticBar.Visible = false;
                        this.btnReset.Visible = false;
                        this.btnZero.Visible = false;
                        this.btnMenu.Visible = false;
                        this.lblValue.Text = this.CurrentChannel.PVText;
                        break;
                    default:
                        this.ucAnimationBox.Visible = false;
                        this.btnIPIR.Visible = false;
                        this.lblValue.Image = null;
                        this.StatisticBar.lblSVValue.Image = null;
                        this.StatisticBar.lblTVValue.Image = null;
                        break;
                }

                this.lblUnit.Tapped -= new EventHandler(this.lblUnit_Tapped);
                if (this._currentChannel.UnitOptions != null)
                {
                    this.lblUnit.Tapped += new EventHandler(this.lblUnit_Tapped);
                }
            },
            () =>
            {
            });
        }

        /// <summary>
        /// Opens the unit picker. For the three pressure module types, the channel must be online,
        /// and the dialog receives the custom unit count, the pressure range and the units that may
        /// not be modified. Other channels get the plain dialog. A unit rejected by SetUnit plays
        /// the error sound. The using block disposes the dialog after it closes.
        /// </summary>
        private void lblUnit_Tapped(object sender, EventArgs e)
        {
            if (CurrentChannel.FunctionType == FunctionType.Pressure_Module ||
                CurrentChannel.FunctionType == FunctionType.Pressure_Module_Two ||
                CurrentChannel.FunctionType == FunctionType.DIFFERENTIAL_Pressure_Module)
            {
                if (!CurrentChannel.IsOnline)
                    return;
                using (SelectionsBoxForm box = new SelectionsBoxForm(_currentChannel.UnitOptions, _currentChannel.Unit, CustomUnitEditForm.CUSTOM_COUNT, true, (CurrentChannel as PressureChannel).PRange))
                {
                    box.Title = StringsManager.GetString("UnitSelect");
                    box.ProhibitionModifyUnits = ExternalModules.Entity.currentUnits;
                    if (box.ShowDialog() == DialogResult.OK)
                    {
                        if (!(this._currentChannel.SetUnit(box.unit)))
                            Sound.Error();
                    }
                }
            }
            else
            {
                using (SelectionsBoxForm box = new SelectionsBoxForm(_currentChannel.UnitOptions, _currentChannel.Unit))
                {
                    box.Title = StringsManager.GetString("UnitSelect");
                    if (box.ShowDialog() == DialogResult.OK)
                    {
                        if (!(this._currentChannel.SetUnit(box.unit)))
                            Sound.Error();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the SV tap handler and adds it back only when initial is true and the channel is
        /// ACM, so at most one subscription exists.
        /// </summary>
        private void RegisterSVTappedEvent(bool initial)
        {
            this.StatisticBar.lblSVTappedHandler -= lblSVValue_Tapped;
            if (initial)
            {
                if (this.CurrentChannel.FunctionType == FunctionType.ACM_Measure)
                {
                    this.StatisticBar.lblSVTappedHandler += lblSVValue_Tapped;
                }
            }
        }

        /// <summary>
        /// Each manager-level change handler hands its channel to OnChannelChanged on the UI
        /// thread. Their fallback action detaches both the manager and the channel handlers.
        /// </summary>
        private void Entity_OnNullMChanged(NullChannel nullMeasureChannel)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(nullMeasureChannel);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Fieldbus variant of the routing above, showing the channel the event carries.
        /// </summary>
        private void Entity_OnFieldbusChanged(FieldbusChannel channel)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(channel);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Shows electricity.CurrentChannel rather than a channel passed in the event.
        /// </summary>
        private void _electricityM_OnChannelChanged(ElectricityM electricity)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(electricity.CurrentChannel);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Same routing for the OnEPMAMChanged event; the two handlers below do the same for
        /// OnEPMBMChanged and OnEPMDIFFChanged.
        /// </summary>
        private void ChannelManager_OnEPMAMChanged(PressureModule pm)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(pm);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        private void ChannelManager_OnEPMBMChanged(PressureModule pm)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(pm);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        private void ChannelManager_OnEPMDMChanged(DifferentialPressureModule pm)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(pm);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Same routing for the OnEXTAMChanged event; the next handler does the same for
        /// OnEXTBMChanged.
        /// </summary>
        private void ChannelManager_OnEXTAMChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(channel);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        private void ChannelManager_OnEXTBMChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this, () =>
            {
                this.OnChannelChanged(channel);
            },
            () =>
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// Zeroes the current channel, and an offline channel only sounds an error. The
        /// differential module also needs ExtPA and ExtPB both online and a confirmed prompt;
        /// cancelling returns without a sound. A failed Zero also sounds an error.
        /// </summary>
        private void btnZero_Tapped(object sender, EventArgs e)
        {
            if (this.CurrentChannel.IsOnline)
            {
                // Compared by reference with the shared differential module instance.
                if (CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff)
                {
                    if (!ExternalModules.Entity.ExtPA.IsOnline || !ExternalModules.Entity.ExtPB.IsOnline)
                    {
                        Sound.Error();
                        return;
                    }
                    else
                    {
                        if (GlobalPopupManager.ShowMessagePopup(
                                        StringsManager.GetString("ZeroMarkedInfo"),
                                        StringsManager.GetString("DifferentailPressureModule"),
                                        MessageBoxButtons.OKCancel,
                                        MessageBoxIcon.Question) != DialogResult.OK)
                            return;
                    }
                }

                if (!this.CurrentChannel.Zero())
                    Sound.Error();
            }
            else
            {
                Sound.Error();
            }    
        }

        /// <summary>
        /// Resets the running statistics only when the channel is online and has a statistics
        /// function. Otherwise the tap is silently ignored.
        /// </summary>
        private void btnReset_Tapped(object sender, EventArgs e)
        {
            if (this.CurrentChannel.IsOnline)
            {
                if (this.CurrentChannel.DataStatisticFunc != null)
                    this.CurrentChannel.DataStatisticFunc.Reset();
            }
        }

        /// <summary>
        /// The channel selection popup opens below and to the right of the channel image.
        /// </summary>
        private void lblItemImg_Tapped(object sender, EventArgs e)
        {
            this._itemMenu.Show(this.lblItemImg, MenuPopupDirection.RightBottom);
        }

        /// <summary>
        /// Dispatches a tap on the range text by channel kind. Current clamp channels get the range
        /// menu. HART and fieldbus channels open the measure menu's process view when a device is
        /// connected, and the search dialog otherwise. Other channels show the item menu, except in
        /// AnologTransmitter and DataLogger modes.
        /// </summary>
        private void lblItem_Tapped(object sender, EventArgs e)
        {
            if (this.CurrentChannel is CurrentClampChannel)
            {
                this.ccMenu.Show(this.lblItem, this.CurrentChannel as CurrentClampModule, MenuPopupDirection.Default);
            }
            else if (this.CurrentChannel.FunctionType == FunctionType.HART_Measure)
            {
                if (HartService.Entity.IsHartConnected)
                    this.menu.OnProcessClick(this, e);
                else
                    this.OnSearchClick(this, e);
            }
            else if (this.CurrentChannel.FunctionType == FunctionType.Fieldbus_Transmitter_Mode_Measure || this.CurrentChannel.FunctionType == FunctionType.Ext_Fieldbus_Mode_Measure)
            {
                // A device address of 0 counts as not connected, matching OnChannelChanged.
                if (FieldbusService.Entity.CurrentConnectDeviceAddr != 0)
                    this.menu.OnProcessClick(this, e);
                else
                    this.OnSearchClick(this, e);
            }
            else
            {
                if (ChannelManager.Entity.Mode == ManagerMode.AnologTransmitter || ChannelManager.Entity.Mode == ManagerMode.DataLogger)
                    return;
                this._itemMenu.Show(this.lblItemImg, MenuPopupDirection.RightBottom);
            }
        }

        /// <summary>
        /// The menu opens only while the channel is online.
        /// </summary>
        private void btnMenu_Tapped(object sender, EventArgs e)
        {
            if (this.CurrentChannel.IsOnline)
                this.menu.Show(this.btnMenu, MenuPopupDirection.LeftBottom);
        }

        /// <summary>
        /// Opens the supply config form through the shared ShowHartForms delegate. Nothing happens
        /// when the delegate is unset or the form returns anything other than OK. On OK, the wiring
        /// image is set from the channel's current wiring type and HART process info is read again.
        /// </summary>
        private void btnIPIR_Tapped(object sender, EventArgs e)
        {
            if (ucMeasureMenu.ShowHartForms != null && (DialogResult)ucMeasureMenu.ShowHartForms("SupplyConfig") == DialogResult.OK)
            {
                switch ((CurrentChannel as EMHartChannel).ConnectWiringType)
                {
                    case HartConnectWiringType.Two_Wires_Communicator:
                        this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Communicator;
                        break;
                    case HartConnectWiringType.Two_Wires_IPIR_Transmitter:
                        this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.HART_IPIR_Small;
                        break;
                    case HartConnectWiringType.Two_Wires_IPIR_Valve:
                        this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Valve;
                        break;
                    case HartConnectWiringType.Two_Wires_ExtPIntR_Loop_Measure:
                        this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                        break;
                }
                HartService.Entity.StartToReadHartProcessInfo();
            }
        }

        /// <summary>
        /// Starts a device search for the current protocol. For HART, an OK from the polling form
        /// starts a read with false; any other outcome, including an unset delegate, reads process
        /// info instead. Fieldbus transmitter mode opens the FF polling form and external mode the
        /// PA one. On OK, process info is read and, when a device address above 0 is set, the
        /// channel starts reading.
        /// </summary>
        private void OnSearchClick(object sender, EventArgs e)
        {
            if (this.CurrentChannel.FunctionType == FunctionType.HART_Measure)
            {
                if (ucMeasureMenu.ShowHartForms != null && (DialogResult)ucMeasureMenu.ShowHartForms("PollingForm") == DialogResult.OK)
                    HartService.Entity.StartToReadHart(false);
                else
                    HartService.Entity.StartToReadHartProcessInfo();
            }
            else if (this.CurrentChannel.FunctionType == FunctionType.Fieldbus_Transmitter_Mode_Measure)
            {
                if (ucMeasureMenu.ShowFFPAForms != null && (DialogResult)ucMeasureMenu.ShowFFPAForms(FieldbusType.FF, FieldbusFormType.Polling) == DialogResult.OK)
                {
                    FieldbusService.Entity.StartToReadProcessInfo();
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr > 0)
                        (this.CurrentChannel as FieldbusChannel).StartToRead();
                }
            }
            else if (this.CurrentChannel.FunctionType == FunctionType.Ext_Fieldbus_Mode_Measure)
            {
                if (ucMeasureMenu.ShowFFPAForms != null && (DialogResult)ucMeasureMenu.ShowFFPAForms(FieldbusType.PA, FieldbusFormType.Polling) == DialogResult.OK)
                {
                    FieldbusService.Entity.StartToReadProcessInfo();
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr > 0)
                        (this.CurrentChannel as FieldbusChannel).StartToRead();
                }
            }
        }

        /// <summary>
        /// Refreshes the range text from the HART service's process item text and the unit from the
        /// channel. The fallback detaches only this handler.
        /// </summary>
        private void Entity_OnHartProcessItemChanged(HartUniversalDevice sender, HartProcessItem item)
        {
            UIHelper.UIThread(this, () =>
            {
                this.lblItem.Text = HartService.Entity.ProccessItemText;
                this.lblUnit.Text = this.CurrentChannel.Unit.Name;
            },
            () =>
            {
                HartService.Entity.OnHartProcessItemChanged -= new OnHartProcessItemChangedEventHandler(this.Entity_OnHartProcessItemChanged);
            });
        }

        /// <summary>
        /// Refreshes the value, unit, range text and device type after the fieldbus process item
        /// changes. item must not be null, because its DeviceType is read.
        /// </summary>
        private void Entity_OnFieldbusProcessItemChanged(ProcessVariable item)
        {
            UIHelper.UIThread(this, () =>
            {
                FieldbusChannel fieldbusChannel = this.CurrentChannel as FieldbusChannel;
                if (fieldbusChannel != null)
                {
                    fieldbusChannel.SetProcessValues(null);
                }
                this.lblValue.Text = this.CurrentChannel.PVText;
                this.lblUnit.Text = this.CurrentChannel.UnitName;
                this.lblItem.Text = this.CurrentChannel.ItemText;
                this.lblFieldBusDeviceType.Text = item.DeviceType;
            },
            () =>
            {
                FieldbusService.Entity.OnFieldbusProcessItemChangedEvent -= new FieldbusService.OnFieldbusProcessItemChangedEventHandler(Entity_OnFieldbusProcessItemChanged);
            });
        }

        /// <summary>
        /// Uses the status string as the search prompt's localization key, and a successful
        /// connection resets it to HART_ManuSearch_Info. This overload takes no fallback action.
        /// </summary>
        private void Entity_OnNotifyDeviceStatusEvet(string statusInfo)
        {
            UIHelper.UIThread(this, () =>
            {
                this.ucManualSearch.LocalizableTextKeyword = statusInfo;
            });
        }

        /// <summary>
        /// A connection counts only when the error text is empty. In that case the value, unit,
        /// range and device type are shown, the search prompt is hidden with its key reset, and the
        /// menu's FFPA items are enabled. Otherwise the channel name replaces the range text, the
        /// value and unit are hidden, the search prompt appears, and the FFPA items are disabled.
        /// CurrentChannel must be a FieldbusChannel for that branch.
        /// </summary>
        private void Entity_OnFFPADeviceConnected(bool connected, string errorInfo)
        {
            UIHelper.UIThread(this, () =>
            {
                if (connected && string.IsNullOrEmpty(errorInfo))
                {
                    this.lblValue.Visible = true;
                    this.lblUnit.Visible = true;
                    this.lblValue.Text = this.CurrentChannel.PVText;
                    this.lblUnit.Text = this.CurrentChannel.UnitName;
                    this.lblItem.Text = this.CurrentChannel.ItemText;
                    this.lblFieldBusDeviceType.Visible = true;
                    this.lblFieldBusDeviceType.Text = FieldbusService.Entity.GetProcessVariable().DeviceType;
                    this.ucManualSearch.Visible = false;
                    this.ucManualSearch.LocalizableTextKeyword = "HART_ManuSearch_Info";
                    this.btnIPIR.Visible = false;
                    this.ucAnimationBox.Visible = false;
                    this.menu.SetFFPAItemEnable(true);
                }
                else
                {
                    this.lblItem.Text = (this.CurrentChannel as FieldbusChannel).Name;
                    this.lblUnit.Text = string.Empty;
                    this.lblUnit.Visible = false;
                    this.lblValue.Visible = false;
                    this.ucManualSearch.Visible = true;
                    this.ucAnimationBox.Visible = false;
                    this.lblFieldBusDeviceType.Text = string.Empty;
                    this.lblFieldBusDeviceType.Visible = false;
                    this.StatisticBar.lblSVValue.Text = string.Empty;
                    this.menu.SetFFPAItemEnable(false);
                }
            });
        }

        /// <summary>
        /// Acts only while a HART_Measure channel is shown. A connection with an online DD device
        /// shows the value, coloured as in the over-range handler, along with the unit and process
        /// item text. Outside communicator mode it also shows the device type and the wiring
        /// button, whose image follows the connection type. Otherwise the range text returns, the
        /// search prompt, polling address and animation appear, the value is hidden and the HART
        /// menu items are disabled. The fallback detaches only this handler.
        /// </summary>
        private void Entity_OnHartDeviceConnected(HartUniversalDevice sender, bool connected)
        {
            UIHelper.UIThread(this, () =>
            {
                if (this.CurrentChannel.FunctionType == FunctionType.HART_Measure)
                {
                    if (connected && HartService.Entity.HART.OnlineHartDDDevice != null)
                    {
                        if (this.CurrentChannel.IsOverRange && ChannelManager.Entity.Mode != ManagerMode.DataLogger)
                            this.lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                        else
                            this.lblValue.ForeColor = this.ValueColor;
                        this.lblValue.Visible = true;
                        this.lblUnit.Visible = true;
                        if (ChannelManager.Entity.Mode != ManagerMode.HARTCommunicator)
                        {
                            this.lblFieldBusDeviceType.Visible = true;
                            this.lblFieldBusDeviceType.Text = HartService.Entity.HART.OnlineHartDDDevice.DeviceType;
                            this.btnIPIR.Visible = true;
                        }
                        // The unit comes from the electricity module's HART channel, not from
                        // CurrentChannel.
                        this.lblUnit.Text = this._electricityM.HARTChannel.Unit.Name;
                        this.lblItem.Text = HartService.Entity.ProccessItemText;
                        this.ucManualSearch.Visible = false;
                        this.ucManualSearch.LocalizableTextKeyword = "HART_ManuSearch_Info";
                        this.hartPollingAddress.Visible = false;
                        switch ((this.CurrentChannel as EMHartChannel).ConnectWiringType)
                        {
                            case HartConnectWiringType.Two_Wires_Communicator:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Communicator;
                                break;
                            case HartConnectWiringType.Two_Wires_IPIR_Transmitter:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.HART_IPIR_Small;
                                break;
                            case HartConnectWiringType.Two_Wires_IPIR_Valve:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Valve;
                                break;
                            case HartConnectWiringType.Two_Wires_ExtPIntR_Loop_Measure:
                                this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                                break;
                        }
                        this.ucAnimationBox.Visible = false;
                        this.menu.SetHartItemEnable(true);
                        this.JudgeVisible();
                    }
                    else
                    {
                        this.lblFieldBusDeviceType.Text = string.Empty;
                        this.lblItem.Text = this._electricityM.HARTChannel.RangeText;
                        if (this.CurrentChannel.FunctionType == FunctionType.HART_Measure)
                        {
                            this.lblUnit.Text = string.Empty;
                            this.lblUnit.Visible = false;
                            this.lblValue.Visible = false;
                            switch ((this.CurrentChannel as EMHartChannel).ConnectWiringType)
                            {
                                case HartConnectWiringType.Two_Wires_Communicator:
                                    this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Communicator;
                                    break;
                                case HartConnectWiringType.Two_Wires_IPIR_Transmitter:
                                    this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.HART_IPIR_Small;
                                    break;
                                case HartConnectWiringType.Two_Wires_IPIR_Valve:
                                    this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.Valve;
                                    break;
                                case HartConnectWiringType.Two_Wires_ExtPIntR_Loop_Measure:
                                    this.btnIPIR.Image = SOLVIZA.Resources.ImagesManager.Wiring.ExtPIntR_Loop_thumb;
                                    break;
                            }
                            if (ChannelManager.Entity.Mode != ManagerMode.HARTCommunicator)
                                this.btnIPIR.Visible = true;
                            this.ucManualSearch.Visible = true;
                            this.hartPollingAddress.Visible = true;
                            this.ucAnimationBox.Visible = true;
                            this.menu.SetHartItemEnable(false);
                        }
                    }
                }
            },
            () =>
            {
                HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(this.Entity_OnHartDeviceConnected);
            });
        }

        /// <summary>
        /// The polling address text is updated only while its label is visible. The HART connection
        /// handler makes the label visible only in the disconnected state.
        /// </summary>
        private void Entity_OnHartPollingAddressChanged(int pollingAddress)
        {
            UIHelper.UIThread(this, () =>
            {
                if (this.hartPollingAddress.Visible)
                    this.hartPollingAddress.Text = pollingAddress.ToString();
            },
            () =>
            {
                HartService.Entity.OnHartPollingAddressChanged -= new OnHartPollingAddressChangedEventHandler(this.Entity_OnHartPollingAddressChanged);
            });
        }

        /// <summary>
        /// Sounds an error and shows the localised offline message with the device type filled in.
        /// </summary>
        private void Entity_OnNotifyDeviceOffline(string deviceType)
        {
            UIHelper.UIThread(this, () =>
            {
                Sound.Error();
                string message = string.Format(StringsManager.GetString("Msg_HART_Device_Offline"), deviceType);
                GlobalPopupManager.ShowMessagePopup(message, StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
            },
            () =>
            {
            });
        }

        /// <summary>
        /// Suppressed while FieldbusService.CalibratorMenuFlag is set. deviceType must not be null,
        /// because it is trimmed.
        /// </summary>
        private void Entity_OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            UIHelper.UIThread(this, () =>
            {
                if (!FieldbusService.CalibratorMenuFlag)
                {
                    Sound.Error();
                    string message = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType.Trim());
                    GlobalPopupManager.ShowMessagePopup(message, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
                }
            },
            () =>
            {
            });
        }

        /// <summary>
        /// Shows only when the offline tip count is 0 and the calibrator flag is clear. Connected
        /// devices are cleared before the popup, and notifyInfo is used as a string resource key.
        /// </summary>
        private void Entity_OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            UIHelper.UIThread(this, () =>
            {
                if (FieldbusService.Entity.FieldbusModuleOfflineTipCount == 0 && !FieldbusService.CalibratorMenuFlag)
                {
                    Sound.Error();
                    FieldbusService.Entity.ClearConnectedDevices();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(notifyInfo), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
                }
            },
            () =>
            {
            });
        }

        /// <summary>
        /// Disposes the three menus this control created, skipping any already disposed, then
        /// detaches the manager and channel handlers. The detaching runs whether or not disposing
        /// is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            if (disposing && (this.menu != null) && (!this.menu.IsDisposed)) menu.Dispose();
            if (disposing && (this._itemMenu != null) && (!this._itemMenu.IsDisposed)) this._itemMenu.Dispose();
            if (disposing && (ccMenu != null) && (!ccMenu.IsDisposed))
            {
                ccMenu.Dispose();
            }
            this.RegisterEvents(false);
            this.RegisterModuleEvents(false);
            base.Dispose(disposing);
        }
    }
}
