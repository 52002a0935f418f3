/*
 * Builds the HART automatic-mode screen. It has a title bar, a measure view, a source view and a
 * panel of five buttons whose taps are forwarded to CalDDUtils.Entity. The layout is rebuilt in
 * two places: when the HART wiring type changes, using the type carried by the event, and when a
 * HART device connects or disconnects, using EMChannelProfile.HARTLoopPowerType. Both handlers run
 * their work through UIHelper.UIThread and pick one of two layouts. In loop power a short panel at
 * the bottom leaves room for the source view; otherwise a tall panel covers that area and the
 * source view is hidden. The constructor subscribes to both singletons and OnClosing detaches
 * them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Base.CalDD {
    /// <summary>
    /// CalDDForm
    /// </summary>
    public class ucCalDDForm : ucForm {
        /// <summary>
        /// Components container
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;
        /// <summary>
        /// ucTitleBar
        /// </summary>
        private ucTitleBar titleBar;
        /// <summary>
        /// ucPanel
        /// </summary>
        private ucPanel panel;
        /// <summary>
        /// ucCalDD Measure
        /// </summary>
        private ucCalDDMeasure measure = null;
        /// <summary>
        /// ucCalDD Source
        /// </summary>
        private ucCalDDSource source = null;
        /// <summary>
        /// The five buttons are created in InitializeComponent and parented to panel. Their size
        /// and position are reset by both layout handlers, and all but btnSearch are enabled only
        /// while a HART device is connected.
        /// </summary>
        private ucButton btnSearch;
        private ucButton btnSetting;
        private ucButton btnProcess;
        private ucButton btnService;
        private ucButton btnDecimals;

        /// <summary>
        /// CalDDForm
        /// </summary>
        public ucCalDDForm() {
            // This must run first, because it creates titleBar, panel and the buttons that the
            // rest of the constructor configures and subscribes to.
            this.InitializeComponent();

            // Measure
            this.measure = new ucCalDDMeasure();
            // The measure view sits directly under the title bar (y 50 plus height 70 = 120) and
            // spans down to y 380, where the source view starts. The source view ends at 640,
            // where the loop-power panel begins.
            this.measure.Location = new System.Drawing.Point(0, 120);
            this.measure.Size = new System.Drawing.Size(480, 260);
            // Setting Parent attaches the view to the form, so it does not appear in the
            // Controls.Add calls of InitializeComponent.
            this.measure.Parent = this;

            // Source
            this.source = new ucCalDDSource();
            this.source.Size = new System.Drawing.Size(480, 260);
            this.source.Location = new System.Drawing.Point(0, 380);
            this.source.Parent = this;

            this.titleBar.Title = StringsManager.GetString("HART_Automatic_Mode");
            this.btnSearch.Tapped += new EventHandler(this.btnSearch_Tapped);
            this.btnSetting.Tapped += new EventHandler(this.btnSetting_Tapped);
            this.btnProcess.Tapped += new EventHandler(this.btnProcess_Tapped);
            this.btnService.Tapped += new EventHandler(this.btnService_Tapped);
            this.btnDecimals.Tapped += new EventHandler(this.btnDecimals_Tapped);

            // Each button gets the same image for its normal and active state, image above text, a
            // localized label and the theme colors; the same pattern repeats for all five.
            this.btnSearch.Image = ImagesManager.Menu.Search;
            this.btnSearch.ActiveImage = ImagesManager.Menu.Search;
            this.btnSearch.TextImageRelationStyle = TextImageRelationStyle.ImageAboveText;
            this.btnSearch.Text = StringsManager.GetString("HART_Polling");
            this.btnSearch.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnSearch.ActivedBackColor = ThemesManager.Theme.ButtonActivedBackClr;
            this.btnSetting.Image = ImagesManager.Menu.Settings;
            this.btnSetting.ActiveImage = ImagesManager.Menu.Settings;
            this.btnSetting.TextImageRelationStyle = TextImageRelationStyle.ImageAboveText;
            this.btnSetting.Text = StringsManager.GetString("Setup");
            this.btnSetting.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnSetting.ActivedBackColor = ThemesManager.Theme.ButtonActivedBackClr;
            this.btnProcess.Image = ImagesManager.Menu.Process;
            this.btnProcess.ActiveImage = ImagesManager.Menu.Process;
            this.btnProcess.TextImageRelationStyle = TextImageRelationStyle.ImageAboveText;
            this.btnProcess.Text = StringsManager.GetString("HART_Process");
            this.btnProcess.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnProcess.ActivedBackColor = ThemesManager.Theme.ButtonActivedBackClr;
            this.btnService.Image = ImagesManager.Menu.Service;
            this.btnService.ActiveImage = ImagesManager.Menu.Service;
            this.btnService.TextImageRelationStyle = TextImageRelationStyle.ImageAboveText;
            this.btnService.Text = StringsManager.GetString("HART_Service");
            this.btnService.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnService.ActivedBackColor = ThemesManager.Theme.ButtonActivedBackClr;
            this.btnDecimals.Image = ImagesManager.Menu.Resolution;
            this.btnDecimals.ActiveImage = ImagesManager.Menu.Resolution;
            this.btnDecimals.TextImageRelationStyle = TextImageRelationStyle.ImageAboveText;
            this.btnDecimals.Text = StringsManager.GetString("Resolution");
            this.btnDecimals.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnDecimals.ActivedBackColor = ThemesManager.Theme.ButtonActivedBackClr;

            // Removing the handler before adding it keeps this form's handler attached only once,
            // even if it was already on the event.
            HartService.Entity.OnHartDeviceConnected -= Entity_OnHartDeviceConnected;
            HartService.Entity.OnHartDeviceConnected += Entity_OnHartDeviceConnected;

            ElectricityM.Entity.HARTChannel.HartConnectWireChangeEvent -= HARTChannel_HartConnectWireChangeEvent;
            ElectricityM.Entity.HARTChannel.HartConnectWireChangeEvent += HARTChannel_HartConnectWireChangeEvent;
            // Runs the connection handler once with the current state, so the layout and button
            // enablement match the device before any event arrives. It also replaces the first
            // layout set in InitializeComponent.
            Entity_OnHartDeviceConnected(null, HartService.Entity.IsHartConnected);
        }

        /// <summary>
        /// Relays out the panel for the wiring type passed in. Unlike the connection handler, it
        /// leaves the Enabled state of the buttons unchanged.
        /// </summary>
        private void HARTChannel_HartConnectWireChangeEvent(HartConnectWiringType type) {
            UIHelper.UIThread(this, () => {
                btnService.Visible = true;
                // In loop power, a 480x160 panel at y 640 fills the form down to its 800 pixel
                // height below the source view and holds a two-by-two grid of 75-high buttons.
                if (type == HartConnectWiringType.LoopPower) {
                    this.btnSearch.Size = new System.Drawing.Size(225, 75);
                    this.btnSearch.Location = new System.Drawing.Point(10, 0);
                    this.btnSearch.Parent = this.panel;
                    this.btnSearch.Round = true;

                    this.btnSetting.Size = new System.Drawing.Size(225, 75);
                    this.btnSetting.Location = new System.Drawing.Point(245, 0);
                    this.btnSetting.Parent = this.panel;
                    this.btnSetting.Round = true;

                    this.btnProcess.Size = new System.Drawing.Size(225, 75);
                    this.btnProcess.Location = new System.Drawing.Point(10, 85);
                    this.btnProcess.Parent = this.panel;
                    this.btnProcess.Round = true;

                    this.btnService.Size = new System.Drawing.Size(225, 75);
                    this.btnService.Location = new System.Drawing.Point(245, 85);
                    this.btnService.Parent = this.panel;
                    this.btnService.Round = true;
                    // btnService is hidden because btnDecimals is placed on the same spot at (245,
                    // 85) and shown instead.
                    btnService.Visible = false;

                    this.btnDecimals.Size = new System.Drawing.Size(225, 75);
                    this.btnDecimals.Location = new System.Drawing.Point(245, 85);
                    this.btnDecimals.Parent = this.panel;
                    this.btnDecimals.Round = true;
                    btnDecimals.Visible = true;

                    this.panel.Size = new System.Drawing.Size(480, 160);
                    this.panel.Location = new System.Drawing.Point(0, 640);
                    source.Visible = true;
                }
                else {
                    // For any other wiring, the panel starts at y 380, where the source view sits,
                    // and is 420 high, reaching 800. The source view is hidden, and the five
                    // 100-high buttons are set on three rows at y 10, 120 and 230.
                    this.panel.Size = new System.Drawing.Size(480, 420);
                    this.panel.Location = new System.Drawing.Point(0, 380);

                    this.btnSearch.Size = new System.Drawing.Size(225, 100);
                    this.btnSearch.Location = new System.Drawing.Point(10, 10);
                    this.btnSearch.Parent = this.panel;

                    this.btnSetting.Size = new System.Drawing.Size(225, 100);
                    this.btnSetting.Location = new System.Drawing.Point(245, 10);
                    this.btnSetting.Parent = this.panel;

                    this.btnProcess.Size = new System.Drawing.Size(225, 100);
                    this.btnProcess.Location = new System.Drawing.Point(10, 120);
                    this.btnProcess.Parent = this.panel;

                    this.btnService.Size = new System.Drawing.Size(225, 100);
                    this.btnService.Location = new System.Drawing.Point(245, 120);
                    this.btnService.Parent = this.panel;

                    this.btnDecimals.Size = new System.Drawing.Size(225, 100);
                    this.btnDecimals.Location = new System.Drawing.Point(10, 230);
                    this.btnDecimals.Parent = this.panel;

                    source.Visible = false;

                    Refresh();
                }
            }, () => {
                // This second delegate given to UIHelper.UIThread detaches this handler from the
                // channel's wiring event.
                ElectricityM.Entity.HARTChannel.HartConnectWireChangeEvent -= HARTChannel_HartConnectWireChangeEvent;
            });
        }

        /// <summary>
        /// The connected flag drives button enablement, while the layout follows
        /// EMChannelProfile.HARTLoopPowerType rather than the sender. The sender can be null, as in
        /// the constructor call.
        /// </summary>
        private void Entity_OnHartDeviceConnected(HartUniversalDevice sender, bool connected) {
            UIHelper.UIThread(this, () => {

                btnService.Visible = true;
                if (EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.LoopPower)
                {
                    btnService.Visible = true;

                    this.btnSearch.Size = new System.Drawing.Size(225, 75);
                    this.btnSearch.Location = new System.Drawing.Point(10, 0);
                    this.btnSearch.Parent = this.panel;
                    this.btnSearch.Round = true;

                    this.btnSetting.Size = new System.Drawing.Size(225, 75);
                    this.btnSetting.Location = new System.Drawing.Point(245, 0);
                    this.btnSetting.Parent = this.panel;
                    this.btnSetting.Round = true;

                    this.btnProcess.Size = new System.Drawing.Size(225, 75);
                    this.btnProcess.Location = new System.Drawing.Point(10, 85);
                    this.btnProcess.Parent = this.panel;
                    this.btnProcess.Round = true;

                    this.btnService.Size = new System.Drawing.Size(225, 75);
                    this.btnService.Location = new System.Drawing.Point(245, 85);
                    this.btnService.Parent = this.panel;
                    this.btnService.Round = true;
                    btnService.Visible = false;

                    this.btnDecimals.Size = new System.Drawing.Size(225, 75);
                    this.btnDecimals.Location = new System.Drawing.Point(245, 85);
                    this.btnDecimals.Parent = this.panel;
                    this.btnDecimals.Round = true;
                    btnDecimals.Visible = true;

                    this.panel.Size = new System.Drawing.Size(480, 160);
                    this.panel.Location = new System.Drawing.Point(0, 640);
                    source.Visible = true;
                }
                else
                {
                    this.panel.Size = new System.Drawing.Size(480, 420);
                    this.panel.Location = new System.Drawing.Point(0, 380);

                    this.btnSearch.Size = new System.Drawing.Size(225, 100);
                    this.btnSearch.Location = new System.Drawing.Point(10, 10);
                    this.btnSearch.Parent = this.panel;

                    this.btnSetting.Size = new System.Drawing.Size(225, 100);
                    this.btnSetting.Location = new System.Drawing.Point(245, 10);
                    this.btnSetting.Parent = this.panel;

                    this.btnProcess.Size = new System.Drawing.Size(225, 100);
                    this.btnProcess.Location = new System.Drawing.Point(10, 120);
                    this.btnProcess.Parent = this.panel;

                    this.btnService.Size = new System.Drawing.Size(225, 100);
                    this.btnService.Location = new System.Drawing.Point(245, 120);
                    this.btnService.Parent = this.panel;

                    this.btnDecimals.Size = new System.Drawing.Size(225, 100);
                    this.btnDecimals.Location = new System.Drawing.Point(10, 230);
                    this.btnDecimals.Parent = this.panel;

                    source.Visible = false;

                    Refresh();
                }
                // The chained assignment gives four buttons the same value. btnSearch is left out,
                // so with connected false polling stays available while service, process, setup
                // and resolution are disabled.
                this.btnService.Enabled =
                this.btnProcess.Enabled =
                this.btnSetting.Enabled =
                this.btnDecimals.Enabled = connected;
            }, () => {
                // Plays the same role as in the wiring handler, detaching this handler from
                // HartService.Entity.
                HartService.Entity.OnHartDeviceConnected -= Entity_OnHartDeviceConnected;
            });
        }

        /// <summary>
        /// Each tap handler forwards straight to CalDDUtils.Entity, which carries out the action;
        /// the form keeps no state for it.
        /// </summary>
        private void btnService_Tapped(object sender, EventArgs e) {
            CalDDUtils.Entity.OnServiceClick();
        }

        private void btnDecimals_Tapped(object sender, EventArgs e) {
            CalDDUtils.Entity.OnDecimalsClick();
        }

        private void btnProcess_Tapped(object sender, EventArgs e) {
            CalDDUtils.Entity.OnProcessClick();
        }

        private void btnSetting_Tapped(object sender, EventArgs e) {
            CalDDUtils.Entity.OnSettingBTNClick();
        }

        private void btnSearch_Tapped(object sender, EventArgs e) {
            CalDDUtils.Entity.OnSearchClick();
        }

        /// <summary>
        /// Detaches both handlers from the long-lived singletons so they stop calling into this
        /// form. It then disposes the measure and source views created in the constructor before
        /// the base closing logic runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            HartService.Entity.OnHartDeviceConnected -= Entity_OnHartDeviceConnected;
            ElectricityM.Entity.HARTChannel.HartConnectWireChangeEvent -= HARTChannel_HartConnectWireChangeEvent;
            measure.SafeDispose();
            source.SafeDispose();
            base.OnClosing(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // components stays null unless something assigns it, so it is disposed only in that
            // case; base.Dispose runs either way.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and a first layout between SuspendLayout and ResumeLayout, on a
        /// 480x800 client area scaled by DPI from a 96 dpi base. The button and panel positions set
        /// here are replaced by the connection handler that the constructor calls.
        /// </summary>
        private void InitializeComponent() {
            this.titleBar = new ucTitleBar();
            this.panel = new ucPanel();
            this.btnSearch = new ucButton();
            this.btnProcess = new ucButton();
            this.btnService = new ucButton();
            this.btnSetting = new ucButton();
            this.btnDecimals = new ucButton();
            this.SuspendLayout();

            // title bar
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = TitleBarStyle.Back;

            // Panel
            this.panel.Size = new System.Drawing.Size(480, 130);
            this.panel.Location = new System.Drawing.Point(0, 450);

            // btnSearch
            this.btnSearch.Size = new System.Drawing.Size(225, 60);
            this.btnSearch.Location = new System.Drawing.Point(10, 0);
            this.btnSearch.Parent = this.panel;
            this.btnSearch.Round = true;

            // btnSetting
            this.btnSetting.Size = new System.Drawing.Size(225, 60);
            this.btnSetting.Location = new System.Drawing.Point(245, 0);
            this.btnSetting.Parent = this.panel;
            this.btnSetting.Round = true;

            // btnProcess
            this.btnProcess.Size = new System.Drawing.Size(225, 60);
            this.btnProcess.Location = new System.Drawing.Point(10, 70);
            this.btnProcess.Parent = this.panel;
            this.btnProcess.Round = true;

            // btnService
            this.btnService.Size = new System.Drawing.Size(225, 60);
            this.btnService.Location = new System.Drawing.Point(245, 70);
            this.btnService.Parent = this.panel;
            this.btnService.Round = true;

            // btnDecimals
            this.btnDecimals.Size = new System.Drawing.Size(225, 60);
            this.btnDecimals.Location = new System.Drawing.Point(70, 70);
            this.btnDecimals.Parent = this.panel;
            this.btnDecimals.Round = true;

            // ucCalDDForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "ucCalDDForm";
            this.Text = "ucCalDDForm";
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.panel);
            this.ResumeLayout(false);
        }
    }
}
