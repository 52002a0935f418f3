/*
 * Pop-up menu control for the measurement screen that shows, stacks, rounds and sizes its items to
 * fit the current channel. The constructor wires the tap handlers and icons. After Measure is set,
 * InitializeMenu runs InitializeMenuImpl on the UI thread, which hides every item and then shows
 * some again by function type, support flags and module identity. It packs the visible items from
 * the top, rounds the first and last, sets the height and MenuItemCount, and refreshes the icons
 * through ChangeShowImgae; Show opens the popup only when that count is positive. Tap handlers
 * pick the Hart, fieldbus or plain-channel path from Measure.CurrentChannel. Device forms open
 * through the static ShowHartForms and ShowFFPAForms delegates, which all instances share, while
 * setting forms edit and save the channel's own settings.
 */
using System;
using System.Text;
using System.Windows.Forms;

using XmasCE.IO.Log;
using XmasCE.IO.Profile;
using XmasCE.Application.Core;
using XmasCE.OS;

using SOLVIZA.Core;
using SOLVIZA.Resources;

using SOLVIZA.UI.Base.ModuleInformation;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.WireHelper;
using Helper = SOLVIZA.UI.WireHelper.Helper;

using SOLVIZA.Module.Base;
using SOLVIZA.Module.Functions;

using SOLVIZA.Module.Pressure;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Module.ExternalModules;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS.Channels;

using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;

namespace SOLVIZA.UI.Base.Channels
{
    /// <summary>
    /// Pop-up menu for the measurement screen. Which items appear depends on
    /// Measure.CurrentChannel, evaluated by InitializeMenu. Measure must be set before the menu is
    /// initialised or any item is tapped.
    /// </summary>
    public class ucMeasureMenu : ucMenu
    {
        /// <summary>
        /// The public items can be reached by the owning screen; the private ones are handled only
        /// inside this class, mostly by InitializeMenuImpl.
        /// </summary>
        public ucMenuItem MenuSettingItem;
        public ucMenuItem MenuFilter;
        public ucMenuItem MenuModuleInformation;
        public ucMenuItem MenuScale;
        public ucMenuItem MenuStatistics;
        public ucMenuItem MenuOnOff;
        public ucMenuItem MenuReset;
        public ucMenuItem MenuSearch;
        /// <summary>
        /// MenuProcess is shown for Hart, PAFF and PAProfibus channels; MenuService is shown only
        /// for Hart channels whose wiring is not a current loop.
        /// </summary>
        private ucMenuItem MenuProcess;
        private ucMenuItem MenuService;
        private ucMenuItem MenuWireHelper;
        private ucMenuItem MenuDifferentialHelper;
        /// <summary>
        /// ucMenuFieldbusService shares OnServiceClick with MenuService, and ucMenuFieldbusDecimals
        /// opens the resolution list for both Hart and fieldbus channels.
        /// </summary>
        private ucMenuItem ucMenuFieldbusService;
        private ucMenuItem ucMenuFieldbusDecimals;
        private ucMenuItem MenuSelfCalibration;

        /// <summary>
        /// Read by InitializeMenuImpl and every tap handler through CurrentChannel; while it is
        /// null those methods throw, and only the handlers with a try block turn that into the
        /// error sound.
        /// </summary>
        private ucMeasure m_Measure;
        /// <summary>
        /// Zero until the first InitializeMenuImpl pass, so Show does nothing before the menu has
        /// been initialised once.
        /// </summary>
        private int m_nMenuItemCount;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// These are static, so one handler pair serves every menu instance. While a handler is
        /// null its forms are not opened, and most such paths return without the error sound.
        /// </summary>
        public static ShowHartFormsEventHandler ShowHartForms = null;
        public static ShowPAFFFormEventHandler ShowFFPAForms = null;

        /// <summary>
        /// The designer container is released only on an explicit dispose; the base control is
        /// disposed on both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds fifteen items, each 75 pixels tall and, except MenuReset, 200 wide. Setup,
        /// search, process, service and the two fieldbus items start visible, but every pass of
        /// InitializeMenuImpl hides all items before choosing, so these starting flags do not reach
        /// the screen.
        /// </summary>
        private void InitializeComponent()
        {
            this.MenuReset = new ucMenuItem();
            this.MenuStatistics = new ucMenuItem();
            this.MenuOnOff = new ucMenuItem();
            this.MenuScale = new ucMenuItem();
            this.MenuModuleInformation = new ucMenuItem();
            this.MenuFilter = new ucMenuItem();
            this.MenuSettingItem = new ucMenuItem();
            this.MenuSearch = new ucMenuItem();
            this.MenuProcess = new ucMenuItem();
            this.MenuService = new ucMenuItem();
            this.MenuWireHelper = new ucMenuItem();
            this.MenuDifferentialHelper = new ucMenuItem();
            this.ucMenuFieldbusService = new ucMenuItem();
            this.ucMenuFieldbusDecimals = new ucMenuItem();
            this.MenuSelfCalibration = new ucMenuItem();
            this.SuspendLayout();
            // 
            // MenuWireHelper
            // 
            this.MenuWireHelper.ActiveImage = null;
            this.MenuWireHelper.AutoAdjustmentFont = true;
            this.MenuWireHelper.Border = true;
            this.MenuWireHelper.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuWireHelper.BottomLeftRound = false;
            this.MenuWireHelper.BottomRightRound = false;
            this.MenuWireHelper.ClickedHandler = new System.EventHandler(this.OnWireHelperTapped);
            this.MenuWireHelper.IsDefaultColorKey = true;
            this.MenuWireHelper.Layout = TextImageLayout.ImageAboveText;
            this.MenuWireHelper.LocalizableTextKeyword = "WireHelp";
            this.MenuWireHelper.Location = new System.Drawing.Point(0, 300);
            this.MenuWireHelper.Name = "WireHelp";
            this.MenuWireHelper.Size = new System.Drawing.Size(200, 75);
            this.MenuWireHelper.TabIndex = 4;
            this.MenuWireHelper.Text = "WireHelp";
            this.MenuWireHelper.TopLeftRound = false;
            this.MenuWireHelper.TopRightRound = false;
            this.MenuWireHelper.Visible = false;
            // 
            // MenuDifferentialHelper
            // 
            this.MenuDifferentialHelper.ActiveImage = null;
            this.MenuDifferentialHelper.AutoAdjustmentFont = true;
            this.MenuDifferentialHelper.Border = true;
            this.MenuDifferentialHelper.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuDifferentialHelper.BottomLeftRound = false;
            this.MenuDifferentialHelper.BottomRightRound = false;
            this.MenuDifferentialHelper.ClickedHandler = new System.EventHandler(this.OnZeroHelpTapped);
            this.MenuDifferentialHelper.IsDefaultColorKey = true;
            this.MenuDifferentialHelper.Layout = TextImageLayout.ImageAboveText;
            this.MenuDifferentialHelper.LocalizableTextKeyword = "ZeroHelp";
            this.MenuDifferentialHelper.Location = new System.Drawing.Point(0, 300);
            this.MenuDifferentialHelper.Name = "MenuDifferentialHelper";
            this.MenuDifferentialHelper.Size = new System.Drawing.Size(200, 75);
            this.MenuDifferentialHelper.TabIndex = 4;
            this.MenuDifferentialHelper.Text = "ZeroHelp";
            this.MenuDifferentialHelper.TopLeftRound = false;
            this.MenuDifferentialHelper.TopRightRound = false;
            this.MenuDifferentialHelper.Visible = false;
            // 
            // MenuSelfCalibration
            // 
            this.MenuSelfCalibration.ActiveImage = null;
            this.MenuSelfCalibration.AutoAdjustmentFont = true;
            this.MenuSelfCalibration.Border = true;
            this.MenuSelfCalibration.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuSelfCalibration.BottomLeftRound = false;
            this.MenuSelfCalibration.BottomRightRound = false;
            this.MenuSelfCalibration.ClickedHandler = new System.EventHandler(this.OnSelfCalibrationTapped);
            this.MenuSelfCalibration.IsDefaultColorKey = true;
            this.MenuSelfCalibration.Layout = TextImageLayout.ImageAboveText;
            this.MenuSelfCalibration.LocalizableTextKeyword = "MenuSelfCalibration";
            this.MenuSelfCalibration.Location = new System.Drawing.Point(0, 300);
            this.MenuSelfCalibration.Name = "MenuSelfCalibration";
            this.MenuSelfCalibration.Size = new System.Drawing.Size(200, 75);
            this.MenuSelfCalibration.TabIndex = 4;
            this.MenuSelfCalibration.Text = "Self-Calibration";
            this.MenuSelfCalibration.TopLeftRound = false;
            this.MenuSelfCalibration.TopRightRound = false;
            this.MenuSelfCalibration.Visible = false;
            // 
            // MenuReset
            // 
            this.MenuReset.ActiveImage = null;
            this.MenuReset.AutoAdjustmentFont = true;
            this.MenuReset.Border = true;
            this.MenuReset.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuReset.BottomLeftRound = false;
            this.MenuReset.BottomRightRound = false;
            this.MenuReset.ClickedHandler = null;
            this.MenuReset.IsDefaultColorKey = true;
            this.MenuReset.Layout = TextImageLayout.ImageAboveText;
            this.MenuReset.LocalizableTextKeyword = "Reset";
            this.MenuReset.Location = new System.Drawing.Point(100, 300);
            this.MenuReset.Name = "MenuReset";
            this.MenuReset.Size = new System.Drawing.Size(100, 75);
            this.MenuReset.TabIndex = 4;
            this.MenuReset.Text = "Reset";
            this.MenuReset.TopLeftRound = false;
            this.MenuReset.TopRightRound = false;
            this.MenuReset.Visible = false;
            // 
            // MenuStatistics
            // 
            this.MenuStatistics.ActiveImage = null;
            this.MenuStatistics.AutoAdjustmentFont = true;
            this.MenuStatistics.Border = true;
            this.MenuStatistics.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuStatistics.BottomLeftRound = false;
            this.MenuStatistics.BottomRightRound = false;
            this.MenuStatistics.ClickedHandler = null;
            this.MenuStatistics.IsDefaultColorKey = true;
            this.MenuStatistics.Layout = TextImageLayout.ImageAboveText;
            this.MenuStatistics.LocalizableTextKeyword = "Statistics";
            this.MenuStatistics.Location = new System.Drawing.Point(0, 300);
            this.MenuStatistics.Name = "MenuStatistics";
            this.MenuStatistics.Size = new System.Drawing.Size(200, 75);
            this.MenuStatistics.TabIndex = 4;
            this.MenuStatistics.Text = "Statistics";
            this.MenuStatistics.TopLeftRound = false;
            this.MenuStatistics.TopRightRound = false;
            this.MenuStatistics.Visible = false;
            // 
            // MenuOnOff
            // 
            this.MenuOnOff.ActiveImage = null;
            this.MenuOnOff.AutoAdjustmentFont = true;
            this.MenuOnOff.Border = true;
            this.MenuOnOff.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuOnOff.BottomLeftRound = false;
            this.MenuOnOff.BottomRightRound = false;
            this.MenuOnOff.ClickedHandler = null;
            this.MenuOnOff.IsDefaultColorKey = true;
            this.MenuOnOff.Layout = TextImageLayout.ImageAboveText;
            this.MenuOnOff.LocalizableTextKeyword = "OnOffInformation";
            this.MenuOnOff.Location = new System.Drawing.Point(0, 375);
            this.MenuOnOff.Name = "MenuOnOff";
            this.MenuOnOff.Size = new System.Drawing.Size(200, 75);
            this.MenuOnOff.TabIndex = 4;
            this.MenuOnOff.Text = "OnOffInformation";
            this.MenuOnOff.TopLeftRound = false;
            this.MenuOnOff.TopRightRound = false;
            this.MenuOnOff.Visible = false;
            // 
            // MenuScale
            // 
            this.MenuScale.ActiveImage = null;
            this.MenuScale.AutoAdjustmentFont = true;
            this.MenuScale.Border = true;
            this.MenuScale.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuScale.BottomLeftRound = false;
            this.MenuScale.BottomRightRound = false;
            this.MenuScale.ClickedHandler = null;
            this.MenuScale.IsDefaultColorKey = true;
            this.MenuScale.Layout = TextImageLayout.ImageAboveText;
            this.MenuScale.LocalizableTextKeyword = "Scale";
            this.MenuScale.Location = new System.Drawing.Point(0, 225);
            this.MenuScale.Name = "MenuScale";
            this.MenuScale.Size = new System.Drawing.Size(200, 75);
            this.MenuScale.TabIndex = 4;
            this.MenuScale.Text = "Scale";
            this.MenuScale.TopLeftRound = false;
            this.MenuScale.TopRightRound = false;
            this.MenuScale.Visible = false;
            // 
            // MenuModuleInformation
            // 
            this.MenuModuleInformation.ActiveImage = null;
            this.MenuModuleInformation.AutoAdjustmentFont = true;
            this.MenuModuleInformation.Border = true;
            this.MenuModuleInformation.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuModuleInformation.BottomLeftRound = false;
            this.MenuModuleInformation.BottomRightRound = false;
            this.MenuModuleInformation.ClickedHandler = null;
            this.MenuModuleInformation.IsDefaultColorKey = true;
            this.MenuModuleInformation.Layout = TextImageLayout.ImageAboveText;
            this.MenuModuleInformation.LocalizableTextKeyword = "Information_ModuleInfo";
            this.MenuModuleInformation.Location = new System.Drawing.Point(0, 150);
            this.MenuModuleInformation.Name = "MenuModuleInformation";
            this.MenuModuleInformation.Size = new System.Drawing.Size(200, 75);
            this.MenuModuleInformation.TabIndex = 3;
            this.MenuModuleInformation.Text = "Information_ModuleInfo";
            this.MenuModuleInformation.TopLeftRound = false;
            this.MenuModuleInformation.TopRightRound = false;
            this.MenuModuleInformation.Visible = false;
            // 
            // MenuFilter
            // 
            this.MenuFilter.ActiveImage = null;
            this.MenuFilter.AutoAdjustmentFont = true;
            this.MenuFilter.Border = true;
            this.MenuFilter.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuFilter.BottomLeftRound = false;
            this.MenuFilter.BottomRightRound = false;
            this.MenuFilter.ClickedHandler = null;
            this.MenuFilter.IsDefaultColorKey = true;
            this.MenuFilter.Layout = TextImageLayout.ImageAboveText;
            this.MenuFilter.LocalizableTextKeyword = "Filter";
            this.MenuFilter.Location = new System.Drawing.Point(0, 75);
            this.MenuFilter.Name = "MenuFilter";
            this.MenuFilter.Size = new System.Drawing.Size(200, 75);
            this.MenuFilter.TabIndex = 2;
            this.MenuFilter.Text = "Filter";
            this.MenuFilter.TopLeftRound = false;
            this.MenuFilter.TopRightRound = false;
            this.MenuFilter.Visible = false;
            // 
            // MenuSettingItem
            // 
            this.MenuSettingItem.ActiveImage = null;
            this.MenuSettingItem.AutoAdjustmentFont = true;
            this.MenuSettingItem.Border = true;
            this.MenuSettingItem.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuSettingItem.BottomLeftRound = false;
            this.MenuSettingItem.BottomRightRound = false;
            this.MenuSettingItem.ClickedHandler = null;
            this.MenuSettingItem.IsDefaultColorKey = true;
            this.MenuSettingItem.Layout = TextImageLayout.ImageAboveText;
            this.MenuSettingItem.LocalizableTextKeyword = "Setup";
            this.MenuSettingItem.Location = new System.Drawing.Point(0, 0);
            this.MenuSettingItem.Name = "MenuSettingItem";
            this.MenuSettingItem.Size = new System.Drawing.Size(200, 75);
            this.MenuSettingItem.TabIndex = 0;
            this.MenuSettingItem.Text = "Setup";
            this.MenuSettingItem.TopLeftRound = false;
            this.MenuSettingItem.TopRightRound = false;
            // 
            // MenuSearch
            // 
            this.MenuSearch.ActiveImage = null;
            this.MenuSearch.AutoAdjustmentFont = true;
            this.MenuSearch.Border = true;
            this.MenuSearch.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuSearch.BottomLeftRound = false;
            this.MenuSearch.BottomRightRound = false;
            this.MenuSearch.ClickedHandler = null;
            this.MenuSearch.IsDefaultColorKey = true;
            this.MenuSearch.Layout = TextImageLayout.ImageAboveText;
            this.MenuSearch.LocalizableTextKeyword = "HART_Polling";
            this.MenuSearch.Location = new System.Drawing.Point(0, 525);
            this.MenuSearch.Name = "MenuSearch";
            this.MenuSearch.Size = new System.Drawing.Size(200, 75);
            this.MenuSearch.TabIndex = 5;
            this.MenuSearch.Text = "HART_Polling";
            this.MenuSearch.TopLeftRound = false;
            this.MenuSearch.TopRightRound = false;
            // 
            // MenuProcess
            // 
            this.MenuProcess.ActiveImage = null;
            this.MenuProcess.AutoAdjustmentFont = true;
            this.MenuProcess.Border = true;
            this.MenuProcess.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuProcess.BottomLeftRound = false;
            this.MenuProcess.BottomRightRound = false;
            this.MenuProcess.ClickedHandler = null;
            this.MenuProcess.IsDefaultColorKey = true;
            this.MenuProcess.Layout = TextImageLayout.ImageAboveText;
            this.MenuProcess.LocalizableTextKeyword = "HART_Process";
            this.MenuProcess.Location = new System.Drawing.Point(0, 600);
            this.MenuProcess.Name = "MenuProcess";
            this.MenuProcess.Size = new System.Drawing.Size(200, 75);
            this.MenuProcess.TabIndex = 6;
            this.MenuProcess.Text = "HART_Process";
            this.MenuProcess.TopLeftRound = false;
            this.MenuProcess.TopRightRound = false;
            // 
            // MenuService
            // 
            this.MenuService.ActiveImage = null;
            this.MenuService.AutoAdjustmentFont = true;
            this.MenuService.Border = true;
            this.MenuService.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuService.BottomLeftRound = false;
            this.MenuService.BottomRightRound = false;
            this.MenuService.ClickedHandler = null;
            this.MenuService.IsDefaultColorKey = true;
            this.MenuService.Layout = TextImageLayout.ImageAboveText;
            this.MenuService.LocalizableTextKeyword = "HART_Service";
            this.MenuService.Location = new System.Drawing.Point(0, 675);
            this.MenuService.Name = "MenuService";
            this.MenuService.Size = new System.Drawing.Size(200, 75);
            this.MenuService.TabIndex = 7;
            this.MenuService.Text = "HART_Service";
            this.MenuService.TopLeftRound = false;
            this.MenuService.TopRightRound = false;
            // 
            // ucMenuFieldbusService
            // 
            this.ucMenuFieldbusService.ActiveImage = null;
            this.ucMenuFieldbusService.AutoAdjustmentFont = true;
            this.ucMenuFieldbusService.Border = true;
            this.ucMenuFieldbusService.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.ucMenuFieldbusService.BottomLeftRound = false;
            this.ucMenuFieldbusService.BottomRightRound = false;
            this.ucMenuFieldbusService.ClickedHandler = null;
            this.ucMenuFieldbusService.IsDefaultColorKey = true;
            this.ucMenuFieldbusService.Layout = TextImageLayout.ImageAboveText;
            this.ucMenuFieldbusService.LocalizableTextKeyword = "Fieldbus_Service";
            this.ucMenuFieldbusService.Location = new System.Drawing.Point(0, 675);
            this.ucMenuFieldbusService.Name = "FieldbusService";
            this.ucMenuFieldbusService.Size = new System.Drawing.Size(200, 75);
            this.ucMenuFieldbusService.TabIndex = 8;
            this.ucMenuFieldbusService.Text = "Fieldbus_Service";
            this.ucMenuFieldbusService.TopLeftRound = false;
            this.ucMenuFieldbusService.TopRightRound = false;
            // 
            // ucMenuFieldbusDecimals
            // 
            this.ucMenuFieldbusDecimals.ActiveImage = null;
            this.ucMenuFieldbusDecimals.AutoAdjustmentFont = true;
            this.ucMenuFieldbusDecimals.Border = true;
            this.ucMenuFieldbusDecimals.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.ucMenuFieldbusDecimals.BottomLeftRound = false;
            this.ucMenuFieldbusDecimals.BottomRightRound = false;
            this.ucMenuFieldbusDecimals.ClickedHandler = null;
            this.ucMenuFieldbusDecimals.IsDefaultColorKey = true;
            this.ucMenuFieldbusDecimals.Layout = TextImageLayout.ImageAboveText;
            this.ucMenuFieldbusDecimals.LocalizableTextKeyword = "Resolution";
            this.ucMenuFieldbusDecimals.Location = new System.Drawing.Point(0, 750);
            this.ucMenuFieldbusDecimals.Name = "FieldbusDecimals";
            this.ucMenuFieldbusDecimals.Size = new System.Drawing.Size(200, 75);
            this.ucMenuFieldbusDecimals.TabIndex = 8;
            this.ucMenuFieldbusDecimals.Text = "Resolution";
            this.ucMenuFieldbusDecimals.TopLeftRound = false;
            this.ucMenuFieldbusDecimals.TopRightRound = false;
            this.ucMenuFieldbusDecimals.ClickedHandler += new System.EventHandler(this.OnMenuResolutionClick);
            this.ucMenuFieldbusDecimals.Image = ImagesManager.Menu.Resolution;
            this.ucMenuFieldbusDecimals.ActiveImage = ImagesManager.Menu.Resolution;
            // 
            // ucMeasureMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(200, 800);
            this.Controls.Add(this.MenuDifferentialHelper);
            this.Controls.Add(this.MenuWireHelper);
            this.Controls.Add(this.MenuSelfCalibration);
            this.Controls.Add(this.MenuService);
            this.Controls.Add(this.MenuModuleInformation);
            this.Controls.Add(this.ucMenuFieldbusDecimals);
            this.Controls.Add(this.ucMenuFieldbusService);
            this.Controls.Add(this.MenuProcess);
            this.Controls.Add(this.MenuReset);
            this.Controls.Add(this.MenuStatistics);
            this.Controls.Add(this.MenuOnOff);
            this.Controls.Add(this.MenuFilter);
            this.Controls.Add(this.MenuScale);
            this.Controls.Add(this.MenuSettingItem);
            this.Controls.Add(this.MenuSearch);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ucMeasureMenu";
            this.Text = "ucMeasureMenu";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// InitializeComponent must run first, because the handlers and icons below are attached to
        /// the items it creates.
        /// </summary>
        public ucMeasureMenu()
        {
            InitializeComponent();
            this.SuspendLayout();

            // Most click handlers are attached here. Wiring help, zero help, self-calibration and
            // resolution are attached in InitializeComponent.
            MenuFilter.ClickedHandler += new EventHandler(OnFilterClick);
            // Image and ActiveImage always get the same picture; ChangeShowImgae later swaps both
            // together when a filter, scale or statistics state changes.
            MenuFilter.Image = ImagesManager.Menu.Menu_Filter;
            MenuFilter.ActiveImage = ImagesManager.Menu.Menu_Filter;

            MenuOnOff.ClickedHandler += new EventHandler(OnOnOffInfomationClick);
            MenuOnOff.Image = ImagesManager.Menu.Menu_SwitchInformation;
            MenuOnOff.ActiveImage = ImagesManager.Menu.Menu_SwitchInformation;

            MenuSettingItem.ClickedHandler += new EventHandler(OnSettingBTNClick);
            MenuSettingItem.Image = ImagesManager.Menu.Settings;
            MenuSettingItem.ActiveImage = ImagesManager.Menu.Settings;

            MenuScale.ClickedHandler += new EventHandler(OnScaleClick);
            MenuScale.Image = ImagesManager.Menu.Scale;
            MenuScale.ActiveImage = ImagesManager.Menu.Scale;

            MenuStatistics.ClickedHandler += new EventHandler(OnStatisticsClick);

            MenuModuleInformation.ClickedHandler += new EventHandler(OnInfoClick);
            MenuModuleInformation.Image = ImagesManager.Menu.menuModuleInformation;
            MenuModuleInformation.ActiveImage = ImagesManager.Menu.menuModuleInformation;

            MenuProcess.ClickedHandler += new EventHandler(OnProcessClick);
            MenuProcess.Image = ImagesManager.Menu.Process;
            MenuProcess.ActiveImage = ImagesManager.Menu.Process;

            MenuSearch.ClickedHandler += new EventHandler(OnSearchClick);
            MenuSearch.Image = ImagesManager.Menu.Search;
            MenuSearch.ActiveImage = ImagesManager.Menu.Search;

            MenuService.ClickedHandler += new EventHandler(OnServiceClick);
            MenuService.Image = ImagesManager.Menu.Service;
            MenuService.ActiveImage = ImagesManager.Menu.Service;

            // Reuses OnServiceClick, which decides between the Hart and fieldbus forms from the
            // current channel's function type, not from which item was tapped.
            ucMenuFieldbusService.ClickedHandler += new EventHandler(OnServiceClick);
            ucMenuFieldbusService.Image = ImagesManager.Menu.Service;
            ucMenuFieldbusService.ActiveImage = ImagesManager.Menu.Service;

            MenuStatistics.Image = ImagesManager.Menu.menuStatistic;
            MenuStatistics.ActiveImage = ImagesManager.Menu.menuStatistic;

            MenuWireHelper.Image = ImagesManager.Menu.WireHelp;
            MenuWireHelper.ActiveImage = ImagesManager.Menu.WireHelp;

            MenuDifferentialHelper.Image = ImagesManager.Menu.Help;
            MenuDifferentialHelper.ActiveImage = ImagesManager.Menu.Help;

            MenuSelfCalibration.Image = ImagesManager.Menu.SelfCali;
            MenuSelfCalibration.ActiveImage = ImagesManager.Menu.SelfCali;

            // Every child must be a ucMenuItem. Any other control makes the cast yield null and
            // the assignment throw.
            foreach (var item in this.Controls)
            {
                (item as ucMenuItem).DownBorder = true;
            }

            // Passing false resumes without forcing a layout pass; item positions are set
            // explicitly later by InitializeMenuImpl.
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Assigning a new value does not rebuild the menu; InitializeMenu has to be called
        /// afterwards for the items to match the new channel.
        /// </summary>
        public ucMeasure Measure
        {
            get { return m_Measure; }
            set { m_Measure = value; }
        }

        public override void Show(System.Windows.Forms.Control context, MenuPopupDirection popupDirection)
        {
            // MenuItemCount comes from InitializeMenuImpl. The popup is not shown when that pass
            // found no visible item.
            if (MenuItemCount > 0)
            {
                // The popup opens with the order, height and rounding fixed by the last
                // InitializeMenuImpl pass.
                base.Show(context, popupDirection);
            }
        }

        public void ChangeShowImgae()
        {
            // Runs on the UI thread. A null config leaves that item's icon unchanged.
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
                {
                    // Statistics, filter and scale are checked independently, and each enabled
                    // state selects the "on" variant for both pictures.
                    if (Measure.CurrentChannel.ChannelSettings.DataStatisticsConfig != null)
                    {
                        if (Measure.CurrentChannel.ChannelSettings.DataStatisticsConfig.Enable)
                        {
                            MenuStatistics.Image = ImagesManager.Menu.menuStatisticOn;
                            MenuStatistics.ActiveImage = ImagesManager.Menu.menuStatisticOn;
                        }
                        else
                        {
                            MenuStatistics.Image = ImagesManager.Menu.menuStatistic;
                            MenuStatistics.ActiveImage = ImagesManager.Menu.menuStatistic;
                        }
                    }

                    if (Measure.CurrentChannel.ChannelSettings.FilterConfig != null)
                    {
                        if (Measure.CurrentChannel.ChannelSettings.FilterConfig.Enable)
                        {
                            MenuFilter.Image = ImagesManager.Menu.Menu_Filter_Enble;
                            MenuFilter.ActiveImage = ImagesManager.Menu.Menu_Filter_Enble;
                        }
                        else
                        {
                            MenuFilter.Image = ImagesManager.Menu.Menu_Filter;
                            MenuFilter.ActiveImage = ImagesManager.Menu.Menu_Filter;
                        }
                    }

                    // Scale is tested through ScaleEnable, while statistics and filter use Enable.
                    if (Measure.CurrentChannel.ChannelSettings.ScaleConfig != null)
                    {
                        if (Measure.CurrentChannel.ChannelSettings.ScaleConfig.ScaleEnable)
                        {
                            MenuScale.Image = ImagesManager.Menu.Scale_Enble;
                            MenuScale.ActiveImage = ImagesManager.Menu.Scale_Enble;
                        }
                        else
                        {
                            MenuScale.Image = ImagesManager.Menu.Scale;
                            MenuScale.ActiveImage = ImagesManager.Menu.Scale;
                        }
                    }
                }), null);
        }

        /// <summary>
        /// Because the pass starts by hiding every item, any visibility a caller set directly on an
        /// item is lost when this runs.
        /// </summary>
        public void InitializeMenu()
        {
            // InitializeMenuImpl runs on the UI thread; the second delegate does nothing.
            UIHelper.UIThread(this, InitializeMenuImpl, delegate
                {
                });
        }

        /// <summary>
        /// InitializeMenuImpl resets this to zero and recounts on every pass, so a value set from
        /// outside lasts only until the next initialisation.
        /// </summary>
        public int MenuItemCount
        {
            get { return m_nMenuItemCount; }
            set { m_nMenuItemCount = value; }
        }

        /// <summary>
        /// Starts device polling for Hart, FF and Profibus channels; other function types do
        /// nothing, and no path here plays the error sound or catches an exception.
        /// </summary>
        private void OnSearchClick(object sender, EventArgs e)
        {
            if (Measure.CurrentChannel.FunctionType == FunctionType.Hart)
            {
                // The polling form's result is cast to DialogResult. On OK, Hart reading restarts
                // through StartToReadHart(false). On cancel, or with no handler registered,
                // process-information reading resumes instead.
                if (ShowHartForms != null 
                    && (DialogResult)ShowHartForms("PollingForm") == DialogResult.OK)
                {
                    SOLVIZA.Module.ElectricM.Hart.HartService.Entity.StartToReadHart(false);
                }
                else
                {
                    SOLVIZA.Module.ElectricM.Hart.HartService.Entity.StartToReadHartProcessInfo();
                }
            }
            else if (Measure.CurrentChannel.FunctionType == FunctionType.PAFF)
            {
                // Fieldbus reading restarts only when polling ends with OK.
                if (ShowFFPAForms != null
                    && (DialogResult)ShowFFPAForms(FieldbusType.FF, FieldbusFormType.Polling) == DialogResult.OK)
                {
                    // Both the service's process-information reading and the channel's own reading
                    // restart; the as-cast assumes a PAFF channel is a FieldbusChannel, and a null
                    // cast result throws.
                    FieldbusService.Entity.StartToReadProcessInfo();
                    (Measure.CurrentChannel as FieldbusChannel).StartToRead();
                }
            }
            else if (Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus)
            {
                // Same as the FF branch, with FieldbusType.Profibus passed to the form.
                if (ShowFFPAForms != null 
                    && (DialogResult)ShowFFPAForms(FieldbusType.Profibus, FieldbusFormType.Polling) == DialogResult.OK)
                {
                    FieldbusService.Entity.StartToReadProcessInfo();
                    (Measure.CurrentChannel as FieldbusChannel).StartToRead();
                }
            }
        }

        private void OnServiceClick(object sender, EventArgs e)
        {
            // Completed paths return inside the try. The error sound marks an exception, an
            // unsupported function type, or Hart process information or device menu not being
            // ready.
            try
            {
                if (Measure.CurrentChannel.FunctionType == FunctionType.Hart)
                {
                    // A disconnected Hart device returns silently, with no error sound.
                    if (!SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartConnected)
                        return;

                    if (SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartProcessInfoInitialled
                        && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice != null
                        && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                    {
                        // With no handler registered, the method still returns silently, and
                        // process-information reading is not restarted.
                        if (ShowHartForms != null)
                        {
                            // The form's return value is ignored; reading restarts after any
                            // close.
                            ShowHartForms("ServiceForm");
                            SOLVIZA.Module.ElectricM.Hart.HartService.Entity.StartToReadHartProcessInfo();
                        }
                        return;
                    }
                }
                else if (Measure.CurrentChannel.FunctionType == FunctionType.PAFF
                    || Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus)
                {
                    // Address 0 means no fieldbus device is connected; the method returns without
                    // the error sound.
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0)
                        return;

                    if (ShowFFPAForms != null)
                    {
                        // FF is passed for PAFF channels and Profibus otherwise;
                        // process-information reading restarts whatever result the form returns.
                        ShowFFPAForms(Measure.CurrentChannel.FunctionType == FunctionType.PAFF ? FieldbusType.FF : FieldbusType.Profibus,
                            FieldbusFormType.Service);
                        FieldbusService.Entity.StartToReadProcessInfo();
                    }
                    return;
                }
            }
            catch { }
            Sound.Error();
        }

        private void OnMenuResolutionClick(object sender, EventArgs e)
        {
            // Every completed path returns inside the try. The error sound plays only on an
            // exception, an unsupported function type, or Hart process information or device menu
            // not being ready.
            try
            {
                if (Measure.CurrentChannel.FunctionType == FunctionType.PAFF
                || Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus)
                {
                    // An address of 0 means no fieldbus device is connected, and the method
                    // returns without the error sound.
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0)
                        return;

                    // A direct cast: a PAFF or PAProfibus channel that is not a FieldbusChannel
                    // throws here, which the catch turns into the error sound.
                    var fieldbusChannel = (FieldbusChannel)Measure.CurrentChannel;
                    // The list opens on the channel's current Decimals, and the choice is written
                    // back through PvDecimals.
                    var decimals = fieldbusChannel.Decimals;
                    // The index of the chosen entry becomes the number of decimals. For example,
                    // picking "0.01" (index 2) stores 2.
                    var items = new string[] {  "1", "0.1", "0.01", "0.001", "0.0001" };
                    using (RadioListForm frm = new RadioListForm(StringsManager.GetString("Resolution"), items, decimals))
                    {
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            // Only an OK close changes the channel; cancelling leaves the decimals
                            // as they were.
                            fieldbusChannel.PvDecimals = frm.SelectedIndex;
                        }
                    }
                    return;
                }
                else if (Measure.CurrentChannel.FunctionType == FunctionType.Hart)
                {
                    if (!SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartConnected)
                        return;

                    if (SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartProcessInfoInitialled
                       && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice != null
                       && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                    {

                        // For Hart, the decimals belong to the ElectricityM HARTChannel, not to
                        // Measure.CurrentChannel.
                        var channel = SOLVIZA.Module.ElectricM.ElectricityM.Entity.HARTChannel;
                        var decimals = channel.PvDecimals;
                        // The list length caps the decimals: up to 5 by default, 4 for analogue
                        // channels 1 and 2, and 3 for analogue channel 3.
                        var items = new string[] { "1", "0.1", "0.01", "0.001", "0.0001", "0.00001" };
                        if (SOLVIZA.Module.ElectricM.Hart.HartService.Entity.ProccessItem == SOLVIZA.Module.ElectricM.Hart.HartProcessItem.AnalogueChannel1
                            || SOLVIZA.Module.ElectricM.Hart.HartService.Entity.ProccessItem == SOLVIZA.Module.ElectricM.Hart.HartProcessItem.AnalogueChannel2)
                        {
                            items = new string[] { "1", "0.1", "0.01", "0.001", "0.0001" };
                        }
                        else if (SOLVIZA.Module.ElectricM.Hart.HartService.Entity.ProccessItem == SOLVIZA.Module.ElectricM.Hart.HartProcessItem.AnalogueChannel3)
                        {
                            items = new string[] { "1", "0.1", "0.01", "0.001" };
                        }

                        using (RadioListForm frm = new RadioListForm(StringsManager.GetString("Resolution"), items, decimals))
                        {
                            if (frm.ShowDialog() == DialogResult.OK)
                            {
                                {
                                    // For example, with AnalogueChannel1 the list has five
                                    // entries, and picking the last one, "0.0001", stores 4.
                                    channel.PvDecimals = frm.SelectedIndex;
                                }
                            }
                        }

                        return;
                    }
                }
            }
            catch { }
            Sound.Error();
        }

        /// <summary>
        /// Public, unlike the other tap handlers. For Hart it lets the user pick a process item;
        /// for fieldbus it opens the process form. Exceptions are logged, and both exceptions and
        /// unsupported types end in the error sound.
        /// </summary>
        public void OnProcessClick(object sender, EventArgs e)
        {
            try
            {
                if (Measure.CurrentChannel.FunctionType == FunctionType.Hart)
                {
                    if (!SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartConnected)
                        return;

                    if (SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartProcessInfoInitialled
                       && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice != null
                       && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                    {

                        string finalResult = string.Empty;
                        if (ShowHartForms != null)
                        {
                            // A non-null result is the chosen process item, passed on as a string.
                            // Null means no choice was made, and reading resumes.
                            var result = ShowHartForms("ProcessForm");
                            if (result != null)
                            {
                                finalResult = (string)result;
                                // The chosen item goes to SetProccessItem as a string; this path
                                // does not call StartToReadHartProcessInfo itself.
                                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.SetProccessItem(finalResult);
                            }
                            else
                            {
                                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.StartToReadHartProcessInfo();
                            }
                        }
                        return;
                    }
                }
                else if (Measure.CurrentChannel.FunctionType == FunctionType.PAFF
                || Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus)
                {
                    // Unlike the service, resolution and setting handlers, address 0 does not
                    // return here: the branch is skipped and the method falls through to the error
                    // sound.
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr != 0)
                    {
                        string finalResult = string.Empty;
                        if (ShowFFPAForms != null)
                        {
                            var result = ShowFFPAForms(Measure.CurrentChannel.FunctionType == FunctionType.PAFF ? FieldbusType.FF : FieldbusType.Profibus, FieldbusFormType.Process);
                            // Any non-null result restarts both reading calls; a null result
                            // returns with no restart and no sound.
                            if (result != null)
                            {
                                SOLVIZA.Module.Fieldbus.FieldbusService.Entity.StartToReadProcessInfo();
                                (Measure.CurrentChannel as FieldbusChannel).StartToRead();
                            }
                        }
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and the error sound still follows.
                LogHelper.WriteInfo(typeof(ucMeasureMenu), ex.StackTrace);
            }
            Sound.Error();
        }

        /// <summary>
        /// Modal help for zeroing; InitializeMenuImpl shows this item only when the channel is the
        /// external differential module.
        /// </summary>
        private void OnZeroHelpTapped(object sender, EventArgs e)
        {
            using (SOLVIZA.UI.Base.Help.DifferentialZeroHelpForm frm = new SOLVIZA.UI.Base.Help.DifferentialZeroHelpForm())
            {
                frm.ShowDialog();
            }
        }

        private void OnSelfCalibrationTapped(object sender, EventArgs e)
        {
            // The channel is passed as a CurrentClampModule. This item is only made visible for
            // current clamps.
            using (SOLVIZA.UI.Base.SelfCalibration.CurrentClampSelfCalibratorForm frm
                         = new SOLVIZA.UI.Base.SelfCalibration.CurrentClampSelfCalibratorForm(CalibrationRole.COMMISSIONING,
                                                                           Measure.CurrentChannel as SOLVIZA.Module.CurrentClamp.CurrentClampModule))
            {
                // Always opened with CalibrationRole.COMMISSIONING; the dialog result is not
                // checked.
                frm.ShowDialog();
            }
        }

        private void OnWireHelperTapped(object sender, EventArgs e)
        {
            // Function types without a case, and those with an empty case, show no wiring help.
            FunctionType funcType = Measure.CurrentChannel.FunctionType;
            // Voltage input, the current and switch inputs, the combined voltage-and-current
            // inputs, fieldbus and ACM current each map to one fixed help key, passed with 0 as
            // the second argument.
            switch (funcType)
            {
                case FunctionType.AoSimulation: 
                case FunctionType.Hart:
                    break;
                case FunctionType.Uin:
                    Helper.show("EMMA", 0);
                    break;
                // Current, copied-current and switch inputs share one help key.
                case FunctionType.Iin:
                case FunctionType.IinCopy:
                case FunctionType.SwitchInput:
                    Helper.show("EMV&24V", 0);
                    break;
                case FunctionType.UinAndIin:
                case FunctionType.UinAndIinCopy:
                    Helper.show("EMV", 0);
                    break;
                case FunctionType.AIP25:
                    break;
                case FunctionType.UInp51:
                case FunctionType.AIP51:
                case FunctionType.TIP51:
                    break;
                case FunctionType.PAFF:
                case FunctionType.PAProfibus:
                    Helper.show("FIELDBUS", 0);
                    break;
                case FunctionType.DifferentialPressureAndAbsolutePressure:
                    break;
                case FunctionType.ACMCurrent:
                    Helper.show("ACM", 0);
                    break;
                default:
                    break;
            }
        }

        private void OnScaleClick(object sender, EventArgs e)
        {
            Module.Common.TRange range = Measure.CurrentChannel.Range;
            ScaleConfig channelScaleConfig = Measure.CurrentChannel.ChannelSettings.ScaleConfig;

            // Without a scale config or a range, the tap does nothing.
            if (channelScaleConfig != null && range != null)
            {
                // On OK the form's Config replaces the channel's config and is saved at once. This
                // handler does not update the scale icon; that happens when ChangeShowImgae runs.
                using (UI.Base.SettingForms.ScaleSettingForm frm = new UI.Base.SettingForms.ScaleSettingForm(channelScaleConfig, range))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        Measure.CurrentChannel.ChannelSettings.ScaleConfig = frm.Config;
                        Measure.CurrentChannel.SaveChannelSettings();
                    }
                }
            }
        }

        private void OnStatisticsClick(object sender, EventArgs e)
        {
            // Toggles statistics by replacing the config with a new one in the opposite state.
            // DataStatisticsConfig must not be null here, because its Enable is read first.
            Measure.CurrentChannel.ChannelSettings.DataStatisticsConfig = new DataStatisticsConfig(!Measure.CurrentChannel.ChannelSettings.DataStatisticsConfig.Enable);
            // Saved before the icon update. For example, a tap while Enable is false stores a
            // config with Enable true, and the item then shows menuStatisticOn.
            Measure.CurrentChannel.SaveChannelSettings();
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                if (Measure.CurrentChannel.ChannelSettings.DataStatisticsConfig.Enable)
                {
                    MenuStatistics.Image = ImagesManager.Menu.menuStatisticOn;
                }
                else
                {
                    MenuStatistics.Image = ImagesManager.Menu.menuStatistic;
                }
            }), null);
        }

        /// <summary>
        /// The form receives the whole channel; InitializeMenuImpl shows this item only for
        /// SwitchInput channels.
        /// </summary>
        private void OnOnOffInfomationClick(object sender, EventArgs e)
        {
            using (SwitchInfosForm frm = new SwitchInfosForm(Measure.CurrentChannel))
            {
                frm.ShowDialog();
            }
        }

        private void OnFilterClick(object sender, EventArgs e)
        {
            // The item is shown when FilterSupport is true, but a channel whose FilterConfig is
            // null still ignores the tap.
            SOLVIZA.Module.Functions.FilterConfig channelFilterConfig = Measure.CurrentChannel.ChannelSettings.FilterConfig;

            if (channelFilterConfig != null)
            {
                using (UI.Base.SettingForms.FilterSettingForm frm = new UI.Base.SettingForms.FilterSettingForm(channelFilterConfig))
                {
                    // Filter changes are applied and saved only when the form ends with OK.
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        Measure.CurrentChannel.ChannelSettings.FilterConfig = frm.FilterConfig;
                        Measure.CurrentChannel.SaveChannelSettings();
                    }
                }
            }
        }

        private void OnZeroClick(object sender, EventArgs e)
        {
            // Zeroing the external differential module needs confirmation. Cancelling returns
            // without the error sound.
            if (Measure.CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff)
            {
                if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("ZeroMarkedInfo"),
                    StringsManager.GetString("DifferentailPressureModule"),
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    return;
                }
            }
            // Zero reports failure by returning false, which is signalled only by the error sound.
            if (!Measure.CurrentChannel.Zero())
                Sound.Error();
        }

        private void OnInfoClick(object sender, EventArgs e)
        {
            // The checks run in this order. Any channel reaching the final else must be a
            // PressureModule, or the cast yields null and reading SN throws.
            if (Measure.CurrentChannel.ModuleType == ModuleType.DifferentialPressure)
            {
                // DifferentialPressure is matched by ModuleType first, so such a channel takes
                // this branch even if it would also match a later check.
                using (ModuleInformationForm frm =
                         new ModuleInformationForm(
                             Measure.CurrentChannel as SOLVIZA.Module.Pressure.DifferentialPressureModule))
                {
                    frm.ShowDialog();
                }
            }
            else if ((Measure.CurrentChannel as CurrentClampModule) != null)
            {
                using (ModuleInformationForm frm = new ModuleInformationForm(Measure.CurrentChannel as CurrentClampModule))
                {
                    frm.ShowDialog();
                }
            }
            else if (Measure.CurrentChannel as FieldbusChannel != null)
            {
                // Information comes from ExtBusA when it is online, otherwise from ExtBusB.
                using (ModuleInformationForm frm = new ModuleInformationForm(SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtBusA.IsOnline ? SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtBusA : SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtBusB))
                {
                    frm.ShowDialog();
                }
            }
            else
            {
                // The pressure module's SN and SWVersion are passed along with the module; the
                // dialog's OK result triggers nothing.
                using (ModuleInformationForm frm = new ModuleInformationForm(Measure.CurrentChannel as PressureModule, (Measure.CurrentChannel as PressureModule).SN, (Measure.CurrentChannel as PressureModule).SWVersion.ToString()))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {

                    }
                }
            }
        }

        private void OnSettingBTNClick(object sender, EventArgs e)
        {
            // The Hart branch is picked by channel type, not by FunctionType as elsewhere in this
            // menu.
            if (Measure.CurrentChannel as EMHartChannel != null)
            {
                // The try covers only the Hart branch; exceptions in the fieldbus or generic
                // branches propagate to the caller.
                try
                {
                    // A disconnected Hart device returns silently. An unready device menu or an
                    // exception ends in the error sound.
                    if (!SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartConnected)
                        return;

                    if (SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartProcessInfoInitialled
                        && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice != null
                        && SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                    {
                        if (ShowHartForms != null)
                        {
                            // The ItemList form's result is ignored; process-information reading
                            // restarts after it closes.
                            ShowHartForms("ItemList");
                            SOLVIZA.Module.ElectricM.Hart.HartService.Entity.StartToReadHartProcessInfo();
                        }
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Logs the full exception text as fatal, whereas OnProcessClick logs only the
                    // stack trace as info.
                    LogHelper.WriteFatal(GetType(), ex.ToString());
                }
                Sound.Error();
            }
            else if (Measure.CurrentChannel.FunctionType == FunctionType.PAFF
                || Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus)
            {
                // With no connected fieldbus device, the tap does nothing.
                if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0)
                    return;

                // With no handler registered, the tap does nothing; otherwise reading restarts
                // after the form closes, whatever its result.
                if (ShowFFPAForms != null)
                {
                    ShowFFPAForms(Measure.CurrentChannel.FunctionType == FunctionType.PAFF ? FieldbusType.FF : FieldbusType.Profibus,
                        FieldbusFormType.Setting);
                    FieldbusService.Entity.StartToReadProcessInfo();
                }
            }
            else if (!(ChannelSettingFormsMannager.ShowSettingForm(Measure.CurrentChannel)))
                Sound.Error();
        }

        /// <summary>
        /// For a non-Hart channel only the setup entry changes, and it is always re-enabled
        /// whatever enable is.
        /// </summary>
        public void SetHartItemEnable(bool enable)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                // The channel is read when the delegate runs on the UI thread, not when the method
                // is called.
                if (Measure.CurrentChannel as SOLVIZA.Module.ElectricM.Channels.EMHartChannel != null)
                {
                    // Decimals, setup, process and service are switched together; search and the
                    // fieldbus service entry keep their current state.
                    this.ucMenuFieldbusDecimals.Enabled = enable;
                    this.MenuSettingItem.Enabled  = enable;
                    this.MenuProcess.Enabled = this.MenuService.Enabled = enable;
                }
                else
                    this.MenuSettingItem.Enabled = true;
            }));
        }

        /// <summary>
        /// Unlike SetHartItemEnable, this sets control properties directly, so callers must already
        /// be on the UI thread.
        /// </summary>
        public void SetFFPAItemEnable(bool Enable)
        {
            this.MenuSettingItem.Enabled = this.MenuProcess.Enabled = Enable;
            this.ucMenuFieldbusDecimals.Enabled = Enable;
            // The count and address checks run before the dictionary indexer, which still requires
            // the current address to be a key. With the default DD loaded, the fieldbus service
            // entry stays disabled unless the connected device has category DeviceCategory.F軟件約定.
            if (Enable && FieldbusService.LoadDefaultDDFlag
             && FieldbusService.Entity.dictOnlineDevice.Count > 0
             && FieldbusService.Entity.CurrentConnectDeviceAddr != 0
             && FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr].deviceType != DeviceCategory.F軟件約定)
            {
                // Example: Enable is true, the default DD is loaded, and the device at the current
                // address has another category. Only the service entry is disabled, while setup,
                // process and decimals stay enabled.
                this.ucMenuFieldbusService.Enabled = false;
            }
            else
                this.ucMenuFieldbusService.Enabled = Enable;
        }

        /// <summary>
        /// Must run on the UI thread, which InitializeMenu ensures. Visibility is decided first and
        /// layout second, so every flag is final before the stacking loop reads it.
        /// </summary>
        private void InitializeMenuImpl()
        {
            // Pairs with the ResumeLayout at the end, so the many visibility and position changes
            // do not each trigger a layout.
            this.SuspendLayout();

            // Every item is hidden first so nothing shown for the previous channel carries over.
            // The steps below only switch items on, except for the wiring help.
            foreach (var item in this.Controls)
            {
                (item as ucBaseControl).Visible = false;
            }

            // Only these function types get the setup entry; every other type leaves it hidden.
            if (Measure.CurrentChannel.FunctionType == FunctionType.ACMCurrent
                || Measure.CurrentChannel.FunctionType == FunctionType.Hart
                || Measure.CurrentChannel.FunctionType == FunctionType.AIP25
                || Measure.CurrentChannel.FunctionType == FunctionType.AIP51
                || Measure.CurrentChannel.FunctionType == FunctionType.UInp51
                || Measure.CurrentChannel.FunctionType == FunctionType.DifferentialPressureAndAbsolutePressure
                || Measure.CurrentChannel.FunctionType == FunctionType.PAFF
                || Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus
                || Measure.CurrentChannel.FunctionType == FunctionType.Uin
                || Measure.CurrentChannel.FunctionType == FunctionType.Iin
                || Measure.CurrentChannel.FunctionType == FunctionType.IinCopy
                || Measure.CurrentChannel.FunctionType == FunctionType.UinAndIin)
            {
                // Example: a SwitchInput or AoSimulation channel is not in the list, so its menu
                // has no setup entry.
                MenuSettingItem.Visible = true;
            }
            // Filter and scale follow the channel's own support flags, whatever its function type.
            if (Measure.CurrentChannel.FilterSupport)
            {
                MenuFilter.Visible = true;
            }

            if (Measure.CurrentChannel.ScaleSupport)
            {
                MenuScale.Visible = true;
            }

            // Later steps override this one. Module channels hide the wiring help again, and the
            // fieldbus step at the end shows it once more, so PAFF and PAProfibus channels finish
            // with it visible.
            if (Measure.CurrentChannel.FunctionType != FunctionType.Hart)
                MenuWireHelper.Visible = true;

            // Module information is offered for the external pressure, differential and current
            // clamp modules and for fieldbus channels. These channels lose the wiring help at this
            // point.
            if (Measure.CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA || Measure.CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB || Measure.CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff || Measure.CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCA || Measure.CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCB
                || Measure.CurrentChannel.FunctionType == FunctionType.PAFF || Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus)
            {
                MenuModuleInformation.Visible = true;
                MenuWireHelper.Visible = false;
            }

            // Self-calibration is offered for current clamps, except the CC6280_P4000 range
            // module.
            if ((Measure.CurrentChannel as SOLVIZA.Module.CurrentClamp.CurrentClampModule) != null
                && (Measure.CurrentChannel as SOLVIZA.Module.CurrentClamp.CurrentClampModule).RangeModule
                != SOLVIZA.Module.CurrentClamp.CurrentClampRangeModule.CC6280_P4000)
            {
                MenuSelfCalibration.Visible = true;
            }

            if (Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus
                || Measure.CurrentChannel.FunctionType == FunctionType.PAFF)
            {
                MenuWireHelper.Visible = false;
            }

            if (Measure.CurrentChannel == SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff)
            {
                // Zero help is the only item tied to the external differential module alone.
                MenuDifferentialHelper.Visible = true;
            }

            // The zero button lives on the measure screen, not in this menu, but its visibility is
            // refreshed on every channel change.
            if (Measure.CurrentChannel.ZeroEnable)
            {
                Measure.btnZero.Visible = true;
            }
            else
            {
                Measure.btnZero.Visible = false;
            }
            // Statistics follows the channel's StatisticSupport flag.
            if (Measure.CurrentChannel.StatisticSupport)
            {
                MenuStatistics.Visible = true;
            }

            if (Measure.CurrentChannel.FunctionType == FunctionType.SwitchInput)
            {
                // The on/off information item appears only for switch inputs.
                MenuOnOff.Visible = true;
            }

            if (Measure.CurrentChannel.FunctionType == FunctionType.Hart)
            {
                MenuSearch.Visible = true;
                // A Hart function type is taken to mean an EMHartChannel, and the cast throws
                // otherwise. The service entry stays hidden for current-loop wiring.
                if (!(((SOLVIZA.Module.ElectricM.Channels.EMHartChannel)(Measure.CurrentChannel)).ConnectWiringType == Module.ChannelConfigs.HartConnectWiringType.CurrentLoop))
                {
                    MenuService.Visible = true;
                }
                // Re-enabled explicitly, since SetHartItemEnable and SetFFPAItemEnable can leave
                // it disabled.
                ucMenuFieldbusDecimals.Enabled = true;
                ucMenuFieldbusDecimals.Visible = true;
                MenuProcess.Visible = true;
            }

            if (Measure.CurrentChannel.FunctionType == FunctionType.PAFF
                || Measure.CurrentChannel.FunctionType == FunctionType.PAProfibus)
            {
                // Fieldbus channels get search, fieldbus service, resolution and process;
                // MenuService stays hidden, so the service entry they see is
                // ucMenuFieldbusService.
                MenuSearch.Visible = true;
                ucMenuFieldbusService.Visible = true;
                ucMenuFieldbusDecimals.Visible = true;
                MenuProcess.Visible = true;
                MenuWireHelper.Visible = true;
            }
         
            // tmpTop holds the running bottom edge, so the visible items are packed from the top
            // with no gaps.
            int tmpTop = 0;
            MenuItemCount = 0;
            // -1 means no visible item has been found yet.
            int firstIndex = -1;
            int lastIndex = 0;
            // Walks Controls from the last added to the first, so the on-screen order, top to
            // bottom, is the reverse of the Controls.Add calls in InitializeComponent: MenuSearch
            // comes first and MenuDifferentialHelper last. Reordering those Add calls reorders the
            // menu. The Location values set in the designer code are overwritten here.
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                // In Windows Forms a child's Visible reads false while its parent is hidden. This
                // can run while the popup is closed, so the flags set above are read through
                // VisibleReal.
                if ((this.Controls[i] as ucBaseControl).VisibleReal)
                {
                    if (firstIndex == -1)
                    {
                        // firstIndex is the highest visible index, which is the top item.
                        // lastIndex ends as the lowest visible index, which is the bottom item.
                        firstIndex = i;
                    }
                    this.MenuItemCount++;
                    // Example: three visible items of height 75 get Top 0, 75 and 150, and tmpTop
                    // ends at 225.
                    this.Controls[i].Top = tmpTop;
                    tmpTop = this.Controls[i].Bottom;
                    (this.Controls[i] as ucMenuItem).Round = false;
                    (this.Controls[i] as ucMenuItem).TopLeftRound = false;
                    (this.Controls[i] as ucMenuItem).TopRightRound = false;
                    (this.Controls[i] as ucMenuItem).BottomLeftRound = false;
                    (this.Controls[i] as ucMenuItem).BottomRightRound = false;
                    (this.Controls[i] as ucMenuItem).Border = true;
                    lastIndex = i;
                }
            }
            
            // Rounding and height change only when at least one item is visible. With none
            // visible, the previous height stays and Show does nothing.
            if (this.MenuItemCount > 0)
            {
                (this.Controls[firstIndex] as ucMenuItem).TopLeftRound = true;
                (this.Controls[firstIndex] as ucMenuItem).TopRightRound = true;
                (this.Controls[firstIndex] as ucMenuItem).Round = true;
                (this.Controls[lastIndex] as ucMenuItem).BottomLeftRound = true;
                (this.Controls[lastIndex] as ucMenuItem).BottomRightRound = true;
                (this.Controls[lastIndex] as ucMenuItem).Round = true;
                (this.Controls[lastIndex] as ucMenuItem).Border = false;
                // Height is the sum of the visible item heights. For example, four 75-pixel items
                // give 300.
                this.Height = tmpTop;
                // With one visible item, firstIndex and lastIndex are the same, so that item gets
                // all four corners rounded and no border. The icon refresh that follows runs only
                // when at least one item is visible.
                ChangeShowImgae();
            }


            // Item positions were set explicitly above, so no forced layout pass is needed here.
            this.ResumeLayout(false);
        }
    }
}
