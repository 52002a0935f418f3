/*
 * Shows a borderless 480 by 800 dialog with an updater title bar and a label holding the localized
 * recovery tip. The right title-bar button ends the dialog with DialogResult OK and the left one
 * ends it with Cancel, so the caller reads the choice from the result.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace App.Updater
{
    public class RecoveryTipForm : ucForm
    {
        ucTitleBar titleBar;
        ucLabel lblInfo;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
        this.titleBar = new ucTitleBar();
        this.lblInfo = new ucLabel();
        this.SuspendLayout(); 
        this.titleBar.Location = new Point(0, 0);
        this.titleBar.Name = "titleBar";
        this.titleBar.Size = new Size(480, 70);
        this.titleBar.TabIndex = 0;
        this.titleBar.Title = "";

        this.lblInfo.Location = new Point(0,70);
        this.lblInfo.Name = "lblInfo";
        this.lblInfo.Size = new Size(480, 300);
        this.lblInfo.TabIndex = 2;

        this.AutoScaleDimensions = new SizeF(96.0f,96.0f);
        this.AutoScaleMode= AutoScaleMode.Dpi;
        this.ClientSize = new Size(480, 800);
        this.ControlBox = false;
        this.Controls.Add(this.lblInfo);
        this.Controls.Add(this.titleBar);
        this.FormBorderStyle = FormBorderStyle.None;
        this.Name = "RecoveryTipForm";
        this.Text = "RecoveryTipForm";
        this.ResumeLayout(false);

        }
        IContainer components = null;
        public RecoveryTipForm()
        {
            this.InitializeComponent();
            // InitializeComponent has already resumed layout, so suspending again batches the
            // title, style, handler and text changes into one layout pass.
            this.SuspendLayout();
            this.titleBar.Title = StrResources.GetString("Update");
            this.titleBar.Style = TitleBarStyle.AppUpdater;
            this.titleBar.LeftButton.Tapped += new EventHandler(btnBack_Tapped);
            this.titleBar.RightButton.Tapped += new EventHandler(btnOK_Tapped);

            this.lblInfo.Transparent=false;
            this.lblInfo.Text=StrResources.GetString("Recovery_Tip");
            this.ResumeLayout(false);
        }
        private void btnOK_Tapped(object sender, EventArgs e)
        {
            this.DialogResult=DialogResult.OK;
        }
        private void btnBack_Tapped(object sender, EventArgs e)
        {
            this.DialogResult=DialogResult.Cancel;
        }
    }
}
