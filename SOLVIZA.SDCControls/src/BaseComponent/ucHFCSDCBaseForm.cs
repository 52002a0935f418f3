/*
 * Builds the shared layout for device screens: a title bar near the top and an SDC toolbar docked
 * at the bottom. A single static copy-value callback is shared by every form through the register
 * and unregister methods. Closing stops the toolbar timer before the base closing logic runs, and
 * Title passes straight through to the title bar.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

using SOLVIZA.UI.Components;
using XmasCE.OS;
using XmasCE.IO.Log;
using XmasCE.Application.Core;

using SOLVIZA.SDCControls.Forms;

using SDCModule;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.BaseComponent
{
    /// <summary>
    /// Base for all device screens: title bar at the top, SDC toolbar docked at the bottom, 480x800
    /// with no border.
    /// </summary>
    public class ucHFCSDCBaseForm : ucThreadForm
    {
        public delegate bool OnCopyValueTextEventHandler(string valueText);

        /// <summary>
        /// Static, so one handler serves every form and the last registration wins.
        /// </summary>
        public static OnCopyValueTextEventHandler OnCopyValueText = null;

        protected SOLVIZA.UI.Components.ucTitleBar titleBar;
        protected SDCToolBar sdcToolBar;

        private System.ComponentModel.IContainer components = null;

        public ucHFCSDCBaseForm()
        {
            // Must run first, because it creates titleBar and sdcToolBar, which OnClosing and
            // Title use without null checks.
            InitializeComponent();

            // Every derived screen starts with the SDC status bar shown and the base status bar
            // hidden.
            this.SDCStatusBarVisible = true;
            this.StatusBarVisible = false;
        }

        public void RegisterGetChannelTextEventHandler(OnCopyValueTextEventHandler copyValueText)
        {
            // A null argument is ignored and keeps the current handler; use
            // UnregisterGetChannelTextEventHandler to clear it.
            if (copyValueText != null) OnCopyValueText = copyValueText;
        }

        public void UnregisterGetChannelTextEventHandler()
        {
            OnCopyValueText = null;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops the toolbar timer before the base closing logic runs.
            sdcToolBar.DisposeTimer();
            base.OnClosing(e);
        }

        /// <summary>
        /// components stays null unless designer code assigns it, so the check avoids a null
        /// dereference; base disposal runs either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region // Windows Form Designer generated code

        /// <summary>
        /// The title bar covers y 50 to 120 and the toolbar y 740 to 800, which leaves 620 pixels
        /// between them for content.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.sdcToolBar = new SDCToolBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.AboutBackButton;
            this.titleBar.TabIndex = 0;
            // 
            // sdcToolBar
            // 
            this.sdcToolBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.sdcToolBar.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.sdcToolBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.sdcToolBar.Location = new System.Drawing.Point(0, 740);
            this.sdcToolBar.Name = "sdcToolBar";
            this.sdcToolBar.Size = new System.Drawing.Size(480, 60);
            this.sdcToolBar.SupportUploadData = false;
            this.sdcToolBar.TabIndex = 1;
            // 
            // ucHFCSDCBaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.sdcToolBar);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ucHFCSDCBaseForm";
            this.Text = "HFCSDCBaseForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Keeps no value of its own; it reads and writes the title bar, so it works only after
        /// InitializeComponent.
        /// </summary>
        public string Title 
        {
            get { return titleBar.Title; }
            set { titleBar.Title = value; }
        }

        #endregion // Windows Form Designer generated code
    }
}
