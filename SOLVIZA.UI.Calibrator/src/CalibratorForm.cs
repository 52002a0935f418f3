/*
 * A 480x800 borderless calibrator screen that stacks a measure panel and a source panel under a
 * title bar. Each panel's channel-change event copies its current channel's function type into the
 * other panel, so each knows what its partner is doing. The form also follows the external
 * pressure modules ExtPA and ExtPB through their status events, keeping the online one under a
 * shared lock. All subscriptions are made in the constructor and removed in OnClosing.
 */
namespace SOLVIZA.UI.Calibrator
{
    using System;
    using System.Windows.Forms;

    using SOLVIZA.Resources;
    using SOLVIZA.Module;
    using SOLVIZA.UI.Base;
    using SOLVIZA.UI.Base.ModuleInformation;
    using SOLVIZA.UI.Base.Channels;
    using SOLVIZA.UI.Components;

    public partial class CalibratorForm : ucThreadForm
    {
        public ucTitleBar titleBar;

        private ucMeasure measure = null;
        private ucSource source = null;

        private Timer _timer = null;

        #region Pressure------------------------------
        /// <summary>
        /// Written only by ExtP_OnModuleStatusChanged while holding syncObject; null while no
        /// external pressure module is online.
        /// </summary>
        private SOLVIZA.Module.Pressure.PressureModule _pressureModule = null;
        #endregion

        private ModuleInformationForm InfoForm = null;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Static, so one lock is shared by every instance of this form.
        /// </summary>
        private static object syncObject = new object();

        public CalibratorForm()
        {
            InitializeComponent();

            // The panels sit below the title bar, which is at y 50: measure at y 120 and source at
            // y 460.
            this.SuspendLayout();
            this.titleBar.LeftButton.Image = SOLVIZA.Resources.ImagesManager.General.Home;
            this.titleBar.IsShowHome = false;

            measure = new ucMeasure();
            measure.Location = new System.Drawing.Point(0, 120);
            measure.Parent = this;

            source = new ucSource();
            source.Location = new System.Drawing.Point(0, 460);
            source.Parent = this;

            // This must run after both panels exist, because the channel handlers read measure and
            // source.
            this.RegisterTransmitChanneltypeEvent(true);
            this.RegisterExtEvent(true);
            this.ResumeLayout(false);
            this.InterceptHomeKey = false;
        }

        private void titleBar_Tapped(object sender, EventArgs e)
        {
            // Setting DialogResult closes a form that was shown modally.
            this.DialogResult = DialogResult.Cancel;
        }

        #region 注册相关的事件
        /// <summary>
        /// Any existing subscription is removed before adding, so a second call with true does not
        /// subscribe twice; a call with false only unsubscribes.
        /// </summary>
        public void RegisterExtEvent(bool initial)
        {
            SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnModuleStatusChanged -= new SOLVIZA.Module.Base.OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
            SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnModuleStatusChanged -= new SOLVIZA.Module.Base.OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);

            if (initial)
            {
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnModuleStatusChanged += new SOLVIZA.Module.Base.OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnModuleStatusChanged += new SOLVIZA.Module.Base.OnModuleStatusChangedEventHandler(this.ExtP_OnModuleStatusChanged);
            }

        }



        /// <summary>
        /// Keeps the external pressure module that is online (the one last come online, while both
        /// are), for the form's pressure region; none once it goes offline.
        /// </summary>
        private void ExtP_OnModuleStatusChanged(SOLVIZA.Module.Base.IModule sender, SOLVIZA.Module.Base.ModuleStatus status)
        {
            lock (syncObject)
            {
                // "as" yields null for a sender that is not a PressureModule. The identity check
                // stops an offline report from the other module from clearing the module currently
                // held.
                if (status == SOLVIZA.Module.Base.ModuleStatus.Online)
                    _pressureModule = sender as SOLVIZA.Module.Pressure.PressureModule;
                else if (status == SOLVIZA.Module.Base.ModuleStatus.Offline && sender == _pressureModule)
                    _pressureModule = null;
            }
        }

        /// <summary>
        /// Uses the same remove-then-add pattern. With true, it also calls both handlers directly,
        /// so each panel starts with its partner's current type before any change fires.
        /// </summary>
        public void RegisterTransmitChanneltypeEvent(bool initial)
        {
            measure.ChannelChangedEvent -= new ucMeasure.ChannelChangedHandler(measure_ChannelChangedEvent);


            source.ChannelChangedEvent -= new ucSource.ChannelChangedHandler(source_ChannelChangedEvent);

            if (initial)
            {
                measure.ChannelChangedEvent += new ucMeasure.ChannelChangedHandler(measure_ChannelChangedEvent);
                source.ChannelChangedEvent += new ucSource.ChannelChangedHandler(source_ChannelChangedEvent);

                measure_ChannelChangedEvent();
                source_ChannelChangedEvent();
            }
        }

        void source_ChannelChangedEvent()
        {
            measure.CurrentSChannelType = source.CurrentChannel.FunctionType;
        }

        void measure_ChannelChangedEvent()
        {
            source.currentMChannelType = measure.CurrentChannel.FunctionType;
        }


        #endregion

        /// <summary>
        /// Unsubscribing comes before the panels are disposed, so no handler can reach a disposed
        /// panel. It also keeps the ExtPA and ExtPB events from holding the form.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            this.RegisterExtEvent(false);
            this.RegisterTransmitChanneltypeEvent(false);
            measure.SafeDispose();
            source.SafeDispose();
            base.OnClosing(e);
        }

        /// <summary>
        /// Only the designer container is disposed here; the two panels are disposed in OnClosing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.LocalizableTitleKeyword = "Calibrator";
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Titlebar2;
            this.titleBar.TabIndex = 0;
            this.titleBar.Title = "Calibrator";
            // 
            // CalibratorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Border = false;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibratorForm";
            this.Text = "CalibratorForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
