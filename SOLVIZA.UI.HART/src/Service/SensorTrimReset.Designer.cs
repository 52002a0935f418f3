using SOLVIZA.Windows.Forms;
namespace SOLVIZA.UI.HART.Service
{
    partial class SensorTrimReset
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.ucLabel1 = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnSend = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.longTitleStyle;
            this.titleBar.TabIndex = 0;
            // 
            // ucLabel1
            // 
            this.ucLabel1.LocalizableTextKeyword = "HART_Confirm";
            this.ucLabel1.Location = new System.Drawing.Point(60, 300);
            this.ucLabel1.Name = "ucLabel1";
            this.ucLabel1.Size = new System.Drawing.Size(360, 200);
            this.ucLabel1.TabIndex = 1;
            this.ucLabel1.Text = "HART_Confirm";
            this.ucLabel1.Text = "确定要执行此操作？";
            this.ucLabel1.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextOnly;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(5, 725);
            this.btnSend.Size = new System.Drawing.Size(470, 70);
            this.btnSend.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnSend.ForeColor = System.Drawing.Color.White;
            this.btnSend.Name = "Send";
            this.btnSend.Image = SOLVIZA.Resources.ImagesManager.General.SendNew;
            this.btnSend.Tapped += new System.EventHandler(this.btnSend_Tapped);
            // 
            // SensorTrimReset
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucLabel1);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnSend);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SensorTrimReset";
            this.Text = "SensorTrimReset";
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private ucLabel ucLabel1;
        private ucButton btnSend;

    }
}
