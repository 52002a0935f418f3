namespace SOLVIZA.UI.HART.Service
{
    using SOLVIZA.Module.ElectricM;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.Components;
    using SOLVIZA.UI.Base;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.UI.HART.Components;
    using System;
    using System.Windows.Forms;

    partial class DAService
    {
       private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private UI.Components.Components.ucFetchNumericSmallBox ucInputPad;
        private ucTitleBar titleBar;
        private ucTestModule tmCurrent;
        private ucHartPV tmPV;
        private SOLVIZA.Windows.Forms.ucButton btnOutput4mA;
        private SOLVIZA.Windows.Forms.ucButton btnOutput8mA;
        private SOLVIZA.Windows.Forms.ucButton btnOutput12mA;
        private SOLVIZA.Windows.Forms.ucButton btnOutput16mA;
        private SOLVIZA.Windows.Forms.ucButton btnOutput20mA;
        private SOLVIZA.Windows.Forms.ucButton btnSend;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucInputPad = new SOLVIZA.UI.Components.Components.ucFetchNumericSmallBox();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnOutput4mA = new SOLVIZA.Windows.Forms.ucButton();
            this.btnOutput8mA = new SOLVIZA.Windows.Forms.ucButton();
            this.btnOutput12mA = new SOLVIZA.Windows.Forms.ucButton();
            this.btnOutput16mA = new SOLVIZA.Windows.Forms.ucButton();
            this.btnOutput20mA = new SOLVIZA.Windows.Forms.ucButton();
            this.tmCurrent = new SOLVIZA.UI.HART.Components.ucTestModule();
            this.tmPV = new SOLVIZA.UI.HART.Components.ucHartPV();
            this.btnSend = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // ucInputPad
            // 
            this.ucInputPad.Location = new System.Drawing.Point(0, 540);
            this.ucInputPad.Size = new System.Drawing.Size(480, 120);
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TitleCenter;
            this.titleBar.TabIndex = 22;
            // 
            // btnOutput4mA
            // 
            this.btnOutput4mA.Location = new System.Drawing.Point(10, 590);
            this.btnOutput4mA.Name = "btnOutput4mA";
            this.btnOutput4mA.Size = new System.Drawing.Size(225, 60);
            this.btnOutput4mA.TabIndex = 0;
            this.btnOutput4mA.Tag = "4";
            this.btnOutput4mA.Text = "4 mA";
            this.btnOutput4mA.Round = true;
            this.btnOutput4mA.TransParent = false;
            this.btnOutput4mA.Visible = false;
            this.btnOutput4mA.Tapped += new System.EventHandler(this.btnOutput_Tapped);
            // 
            // btnOutput8mA
            // 
            this.btnOutput8mA.Location = new System.Drawing.Point(245, 590);
            this.btnOutput8mA.Name = "btnOutput8mA";
            this.btnOutput8mA.Size = new System.Drawing.Size(225, 60);
            this.btnOutput8mA.TabIndex = 19;
            this.btnOutput8mA.Tag = "8";
            this.btnOutput8mA.Round = true;
            this.btnOutput8mA.Text = "8 mA";
            this.btnOutput8mA.TransParent = false;
            this.btnOutput8mA.Visible = false;
            this.btnOutput8mA.Tapped += new System.EventHandler(this.btnOutput_Tapped);
            // 
            // btnOutput12mA
            // 
            this.btnOutput12mA.Location = new System.Drawing.Point(10, 660);
            this.btnOutput12mA.Name = "btnOutput12mA";
            this.btnOutput12mA.Size = new System.Drawing.Size(225, 60);
            this.btnOutput12mA.TabIndex = 20;
            this.btnOutput12mA.Tag = "12";
            this.btnOutput12mA.Text = "12 mA";
            this.btnOutput12mA.Round = true;
            this.btnOutput12mA.TransParent = false;
            this.btnOutput12mA.Visible = false;
            this.btnOutput12mA.Tapped += new System.EventHandler(this.btnOutput_Tapped);
            // 
            // btnOutput16mA
            // 
            this.btnOutput16mA.Location = new System.Drawing.Point(245, 660);
            this.btnOutput16mA.Name = "btnOutput16mA";
            this.btnOutput16mA.Size = new System.Drawing.Size(225, 60);
            this.btnOutput16mA.TabIndex = 21;
            this.btnOutput16mA.Tag = "16";
            this.btnOutput16mA.Text = "16 mA";
            this.btnOutput16mA.Round = true;
            this.btnOutput16mA.TransParent = false;
            this.btnOutput16mA.Visible = false;
            this.btnOutput16mA.Tapped += new System.EventHandler(this.btnOutput_Tapped);
            // 
            // btnOutput20mA
            // 
            this.btnOutput20mA.Location = new System.Drawing.Point(10, 730);
            this.btnOutput20mA.Name = "btnOutput20mA";
            this.btnOutput20mA.Size = new System.Drawing.Size(225, 60);
            this.btnOutput20mA.TabIndex = 22;
            this.btnOutput20mA.Tag = "20";
            this.btnOutput20mA.Text = "20 mA";
            this.btnOutput20mA.Round = true;
            this.btnOutput20mA.TransParent = false;
            this.btnOutput20mA.Visible = false;
            this.btnOutput20mA.Tapped += new System.EventHandler(this.btnOutput_Tapped);
            // 
            // tmCurrent
            // 
            this.tmCurrent.DisplayUnit = null;
            this.tmCurrent.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.tmCurrent.Location = new System.Drawing.Point(0, 120);
            this.tmCurrent.Name = "tmCurrent";
            this.tmCurrent.Size = new System.Drawing.Size(480, 210);
            this.tmCurrent.TabIndex = 13;
            this.tmCurrent.ValueAlignmentPosition = 155;
            // 
            // tmPV
            // 
            this.tmPV.DataBits = 6;
            this.tmPV.Decimal = -1;
            this.tmPV.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.tmPV.Hart = null;
            this.tmPV.HartProcessName = null;
            this.tmPV.Location = new System.Drawing.Point(0, 330);
            this.tmPV.Name = "tmPV";
            this.tmPV.Size = new System.Drawing.Size(480, 210);
            this.tmPV.TabIndex = 12;
            this.tmPV.ValueAlignmentPosition = 155;
            this.tmPV.OnNumericBoxPadEnterEvent += new SOLVIZA.UI.HART.Components.ucHartPV.OnNumericBoxPadEnterEventHandler(this.ucInputPad_OnNumericBoxPadEnterEvent);
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(5, 725);
            this.btnSend.Size = new System.Drawing.Size(470, 70);
            this.btnSend.Alignment = SOLVIZA.Windows.Forms.Alignment.Center;
            this.btnSend.ForeColor = System.Drawing.Color.White;
            this.btnSend.Name = "Send";
            this.btnSend.Image = ImagesManager.General.SendNew;
            this.btnSend.Tapped += new System.EventHandler(SendButton_Tapped);
            this.btnSend.Visible = false;
            // 
            // DAService
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.btnOutput4mA);
            this.Controls.Add(this.btnOutput16mA);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.tmCurrent);
            this.Controls.Add(this.tmPV);
            this.Controls.Add(this.ucInputPad);
            this.Controls.Add(this.btnOutput8mA);
            this.Controls.Add(this.btnOutput12mA);
            this.Controls.Add(this.btnOutput20mA);
            this.Controls.Add(this.btnSend);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DAService";
            this.Text = "LoopTestForm";
            this.ResumeLayout(false);

        }

       #endregion
        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }
    }
}
