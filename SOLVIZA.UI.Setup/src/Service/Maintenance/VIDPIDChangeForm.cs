/*
 * Shows a full-screen dialog for choosing between two fixed USB vendor/product ID pairs, and
 * applies the chosen pair. The constructor builds one radio button per pair, tags each button with
 * its index and checks the one that matches the current vendor ID. Tapping a button writes that
 * pair through USBFn, updates the controller and saves the registry behind a splash popup. The
 * dialog then closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core.Platform;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.OS.Platform;

namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    public class VidPidChangeForm : ucForm
    {
        private ucTitleBar titleBar;
        /// <summary>
        /// Index into items of the checked button. It stays 0, the Microsoft pair, unless the
        /// constructor sees the SOLVIZA vendor ID.
        /// </summary>
        private int selectItem = 0;
        private List<ucRadioButton> items = new List<ucRadioButton>();

        /// <summary>
        /// fix tapped meanless problem in wince
        /// </summary>
        bool entryFlag = false;

        private System.ComponentModel.IContainer components = null;

        public VidPidChangeForm(ushort vid)
        {
            InitializeComponent();
            SuspendLayout();
            titleBar.Title = StringsManager.GetString("EditPIDVID");

            ucRadioButton microsoftButton = new ucRadioButton();
            microsoftButton.Location = new Point(20, 140);
            microsoftButton.Text = string.Format("Microsoft: VID-{0} PID-{1}", ((ushort)0x45E).ToString("X4"), ((ushort)0xCE).ToString("X4"));
            microsoftButton.Tapped += new EventHandler(btnItem_Click);
            // btnItem_Click reads this index back, where 0 selects the Microsoft pair and anything
            // else the SOLVIZA pair.
            microsoftButton.Tag = 0;
            microsoftButton.Parent = this;
            microsoftButton.Size = new Size(440, 55);
            items.Add(microsoftButton);

            ucRadioButton solvizaButton = new ucRadioButton();
            solvizaButton.Location = new Point(20, 200);
            solvizaButton.Text = string.Format("SOLVIZA: VID-{0} PID-{1}", ((ushort)0x2E19).ToString("X4"), ((ushort)0xDD).ToString("X4"));
            solvizaButton.Tapped += new EventHandler(btnItem_Click);
            solvizaButton.Tag = 1;
            solvizaButton.Parent = this;
            solvizaButton.Size = new Size(440, 55);
            items.Add(solvizaButton);

            // Only an exact match checks the second button. For example, 0x45E or any unknown ID
            // leaves index 0 checked.
            if (vid == (ushort)(0x2E19))
                selectItem = 1;

            items[selectItem].Checked = true;
            ResumeLayout(false);
        }

        void btnItem_Click(object sender, EventArgs e)
        {
            // entryFlag is never reset, so only the first tap on this form does any work and later
            // taps are ignored.
            if (!entryFlag)
            {
                entryFlag = true;
                ucRadioButton b = sender as ucRadioButton;
                if (b != null)
                {
                    Guid guid = GlobalPopupManager.ShowSplashingPopup(StringsManager.GetString("PIDChanging"), StringsManager.GetString("EditPIDVID"));
                    try
                    {
                        // The Tag was stored as a boxed int in the constructor, so this cast
                        // unboxes it directly.
                        int index = (Int32)b.Tag;
                        if (index == 0)
                            USBFn.SetVIDPID(0x45E, 0xCE);
                        else
                            USBFn.SetVIDPID(0x2E19, 0xDD);

                        // The new IDs are written before the controller update and the registry
                        // save, with fixed pauses of 0.5 s and 1 s under the splash.
                        USBFn.UpdateUFNController();
                        System.Threading.Thread.Sleep(500);
                        PlatformHelper.SaveRegistry();
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch
                    {
                    }
                    // This runs whether or not the calls above threw, because the empty catch
                    // drops any exception. The result is OK either way.
                    GlobalPopupManager.CloseSplashingPopup(guid);
                    DialogResult = DialogResult.OK;
                }
            }
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.CaptionAndOKButton;
            this.titleBar.Name = "titleBar";
            this.titleBar.TabIndex = 0;
            // 
            // VidPidChangeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "VidPidChangeForm";
            this.Text = "VidPidChangeForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
