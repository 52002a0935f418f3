namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    partial class PMOverRangeInfoForm
    {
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
            this.Indicator = new SOLVIZA.Windows.Forms.ucAutoPageIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Exit;
            this.titleBar.TabIndex = 1;
            // 
            // Indicator
            // 
            this.Indicator.Location = new System.Drawing.Point(85, 740);
            this.Indicator.Size = new System.Drawing.Size(310, 35);
            this.Indicator.OnBtnPageTapped += new System.EventHandler(this.lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = new SOLVIZA.Windows.Forms.ucPageIndicator.OnPageIndexChangedHandler(this.IndicatorPageIndexChanged);
            // 
            // CalibrationRecordFilesMgrForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.Indicator);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationRecordFilesMgrForm";
            this.Text = "CalibrationRecordFilesMgrForm";
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucAutoPageIndicator Indicator;
    }
}
