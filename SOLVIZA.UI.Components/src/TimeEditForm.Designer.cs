namespace SOLVIZA.UI.Components
{
    partial class TimeEditForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.ucDateTime1 = new ucDateTime();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackOK;
            this.titleBar.TabIndex = 7;
            // 
            // ucDateTime1
            // 
            this.ucDateTime1.DateType = SOLVIZA.UI.Components.DateType.HourMinuteSecond;
            this.ucDateTime1.Is24Hour = true;
            this.ucDateTime1.Location = new System.Drawing.Point(23, 270);
            this.ucDateTime1.MaxHour = 23;
            this.ucDateTime1.MaxHours = 9999;
            this.ucDateTime1.MaxYear = 2048;
            this.ucDateTime1.MinHour = 0;
            this.ucDateTime1.MinHours = 0;
            this.ucDateTime1.MinYear = 2021;
            this.ucDateTime1.Name = "ucDateTime1";
            this.ucDateTime1.Size = new System.Drawing.Size(430, 300);
            this.ucDateTime1.TabIndex = 8;
            this.ucDateTime1.TimeDateStr = "";
            // 
            // DateEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucDateTime1);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DateEditForm";
            this.Text = "DateEditForm";
            this.ResumeLayout(false);

        }

        #endregion

        private ucTitleBar titleBar;
        private ucDateTime ucDateTime1;
    }
}
