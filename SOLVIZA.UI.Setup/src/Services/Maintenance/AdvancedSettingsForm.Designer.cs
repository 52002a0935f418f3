namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    partial class AdvancedSettingsForm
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
            this.lbMultiCPU = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(19)))), ((int)(((byte)(23)))));
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Cancel_DefaultText;
            this.titleBar.TabIndex = 0;
            // 
            // lbMultiCPU
            // 
            this.lbMultiCPU.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(19)))), ((int)(((byte)(23)))));
            this.lbMultiCPU.BottomBorder = false;
            this.lbMultiCPU.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lbMultiCPU.HeadText = "MultiCPU";
            this.lbMultiCPU.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbMultiCPU.HeadTextWidth = 400;
            this.lbMultiCPU.IsShowColon = false;
            this.lbMultiCPU.LocalizableHeadTextKeyword = "MultiCPU_Setting";
            this.lbMultiCPU.Location = new System.Drawing.Point(0, 120);
            this.lbMultiCPU.Name = "lbMultiCPU";
            this.lbMultiCPU.Size = new System.Drawing.Size(480, 75);
            this.lbMultiCPU.SwitchOn = false;
            this.lbMultiCPU.TabIndex = 10;
            this.lbMultiCPU.TopBorder = false;
            this.lbMultiCPU.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lbMultiCPU_OnOptionsSelectedChanged);
            // 
            // AdvancedSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Text = "AdvancedSettingsForm";
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lbMultiCPU);
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbMultiCPU;
    }
}
