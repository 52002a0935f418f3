/*
 * Builds a communication settings menu of up to three tappable rows under a title bar, each
 * opening its own settings dialog. The constructor reads the host feature flags once to decide
 * which rows show and where they sit, so later flag changes do not re-lay out an open form. Each
 * dialog is shown modally and disposed when it returns, and the serial row's tail text is
 * refreshed afterwards.
 */
#region Using

using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Base.SettingForms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

#endregion

namespace SOLVIZA.UI.Setup.Communication
{
    /// <summary>
    /// Communication settings menu. Rows for features the host does not enable are hidden, and the
    /// rows below move up to close the gap.
    /// </summary>
    public class CommunicationForm : SOLVIZA.Windows.Forms.ucForm
    {
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private ucListItem liBle;
        private ucListItem liExternCom;
        private ucListItem liExternConfig;
       

        #region Constructor

        public CommunicationForm()
        {
            // Must run first, because it creates the title bar and rows that the following lines
            // set texts and positions on.
            InitializeComponent();


            // ucTitleBar
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnlyTitle;
            this.titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("Setup_Communicaton");


            // liBle
            this.liBle.HeadText = Resources.StringsManager.GetString("Bluetooth");          
            this.liExternCom.HeadText = Resources.StringsManager.GetString("AviationToSerialPort");
            this.liExternConfig.HeadText = Resources.StringsManager.GetString("Ext_Protocol_Config");

            // Shows "A" or "B" only while the serial client is enabled; otherwise the text is
            // empty.
            this.liExternCom.TailAdditionalText = SOLVIZA.Core.Settings.SerialClientConfig.Enable ? (SOLVIZA.Core.Settings.SerialClientConfig.IsA ? "A" : "B") : string.Empty;

            if (!SOLVIZA.Core.Settings.SOLVIZAHost.BTEnable)
            {
                this.liBle.Visible = false;
                // Moves the rows up by one 70 px row each: 120 and 190 are where the Bluetooth and
                // serial rows were.
                this.liExternCom.Top = 120;
                this.liExternConfig.Top = 190;
            }

            // Example: with Bluetooth on and this flag off, the serial row stays at 190 and the
            // protocol row is hidden. With Bluetooth off and this flag on, the serial row sits at
            // 120 and the protocol row at 190.
            if (!SOLVIZA.Core.Settings.SOLVIZAHost.SelmetraEnable)
            {
                this.liExternConfig.Visible = false;
            }
            else if (!SOLVIZA.Core.Settings.SOLVIZAHost.BTEnable)
            {
                // Keeps the protocol row directly under the serial row when the Bluetooth row is
                // hidden.
                this.liExternConfig.Top = 190;
            }
           
        }

        #endregion
        void liBle_Tapped(object sender, EventArgs e)
        {
            // The using block disposes the dialog once ShowDialog returns, so each tap opens a
            // fresh instance.
            using (BLESettingForm f = new BLESettingForm())
            {
                f.ShowDialog();
            }
        }
        void liExternCom_Tapped(object sender, EventArgs e)
        {
            using (ExternComSettingForm f = new ExternComSettingForm())
            {
                f.ShowDialog(); 
                // Refreshed after the dialog closes, because the dialog may have changed the
                // serial settings.
                this.liExternCom.TailAdditionalText = SOLVIZA.Core.Settings.SerialClientConfig.Enable ? (SOLVIZA.Core.Settings.SerialClientConfig.IsA ? "A" : "B") : string.Empty;
            }
        }

        void liExternConfig_Tapped(object sender, EventArgs e)
        {

            using (ExternSelmetraConfigForm f = new ExternSelmetraConfigForm())
            {
                f.ShowDialog();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Design
        /// <summary>
        /// Places the rows at 120, 190 and 260, each 480 by 70, under the title bar at 50, and
        /// wires each row's Tapped event to its handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liBle = new SOLVIZA.Windows.Forms.ucListItem();
            this.liExternCom = new SOLVIZA.Windows.Forms.ucListItem();
            this.liExternConfig = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "ucTitleBar1";
            this.titleBar.Style = default(SOLVIZA.UI.Components.TitleBarStyle);
            this.titleBar.TabIndex = 0;
            // 
            // liBle
            // 
            this.liBle.LocalizableHeadTextKeyword = "";
            this.liBle.Location = new System.Drawing.Point(0, 120);
            this.liBle.Name = "liBle";
            this.liBle.Size = new System.Drawing.Size(480, 70);
            this.liBle.TabIndex = 1;
            this.liBle.Text = "ucListItem1";
            this.liBle.TouchEnabled = false;
            this.liBle.Tapped+=new EventHandler(liBle_Tapped);
            //
            //liExternCom
            // 
            this.liExternCom.LocalizableHeadTextKeyword = "";
            this.liExternCom.Location = new System.Drawing.Point(0, 190);
            this.liExternCom.Name = "liExternCom";
            this.liExternCom.Size = new System.Drawing.Size(480, 70);
            this.liExternCom.TabIndex = 2;
            this.liExternCom.Text = "ucListItem2";
            this.liExternCom.TouchEnabled = false;
            this.liExternCom.Tapped += new EventHandler(liExternCom_Tapped);
            //
            //liExternConfig
            // 
            this.liExternConfig.LocalizableHeadTextKeyword = "";
            this.liExternConfig.Location = new System.Drawing.Point(0, 260);
            this.liExternConfig.Name = "liExternConfig";
            this.liExternConfig.Size = new System.Drawing.Size(480, 70);
            this.liExternConfig.TabIndex = 2;
            this.liExternConfig.Text = "ucListItem2";
            this.liExternConfig.TouchEnabled = false;
            this.liExternConfig.Tapped += new EventHandler(liExternConfig_Tapped);

            // 
            // CommunicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liExternCom);
            this.Controls.Add(this.liBle);
            this.Controls.Add(this.liExternConfig);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CommunicationForm";
            this.Text = "CommunicationForm";
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
    }
}
