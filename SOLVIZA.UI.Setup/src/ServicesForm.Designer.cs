namespace SOLVIZA.UI.Setup
{
    partial class ServicesForm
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
            this.liUpdate = new SOLVIZA.Windows.Forms.ucListItem();
            this.liMaintenance = new SOLVIZA.Windows.Forms.ucListItem();
            this.liRestore = new SOLVIZA.Windows.Forms.ucListItem();
            this.liCalibration = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.TabIndex = 0;
            // 
            // liCalibration
            // 
            this.liCalibration.LocalizableHeadTextKeyword = "";
            this.liCalibration.Location = new System.Drawing.Point(0, 120);
            this.liCalibration.Name = "liCalibration";
            this.liCalibration.Size = new System.Drawing.Size(480, 80);
            this.liCalibration.TabIndex = 3;
            this.liCalibration.Tapped += new System.EventHandler(this.liCalibration_Tapped);
            this.liCalibration.Visible = true;
            // 
            // liUpdate
            // 
            this.liUpdate.Location = new System.Drawing.Point(0, 120);
            this.liUpdate.Name = "liUpdate";
            this.liUpdate.Size = new System.Drawing.Size(480, 80);
            this.liUpdate.TabIndex = 1;
            this.liUpdate.Text = "ucListItem1";
            this.liUpdate.Tapped += new System.EventHandler(this.liUpdate_Tapped);
            this.liUpdate.Visible = false;
            // 
            // liMaintenance
            // 
            this.liMaintenance.Location = new System.Drawing.Point(0, 200);
            this.liMaintenance.Name = "liMaintenance";
            this.liMaintenance.Size = new System.Drawing.Size(480, 80);
            this.liMaintenance.TabIndex = 2;
            this.liMaintenance.Text = "ucListItem1";
            this.liMaintenance.Tapped += new System.EventHandler(this.liMaintenance_Tapped);
            // 
            // liRestore
            // 
            this.liRestore.Location = new System.Drawing.Point(0, 280);
            this.liRestore.Name = "liRestore";
            this.liRestore.Size = new System.Drawing.Size(480, 80);
            this.liRestore.TabIndex = 3;
            this.liRestore.Text = "ucListItem1";
            this.liRestore.Tapped += new System.EventHandler(this.liRestore_Tapped);
            // 
            // ServicesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liRestore);
            this.Controls.Add(this.liMaintenance);
            this.Controls.Add(this.liUpdate);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liCalibration);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ServicesForm";
            this.Text = "ServicesForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
