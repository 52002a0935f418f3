namespace SOLVIZA.UI.Setup.Calibration
{
    partial class CalibrationSelectForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liCancelZero = new SOLVIZA.Windows.Forms.ucListItem();
            this.liRestore = new SOLVIZA.Windows.Forms.ucListItem();
            this.liCalibration = new SOLVIZA.Windows.Forms.ucListItem();
            this.pictureBox = new SOLVIZA.Windows.Forms.ucPictureBox();
            this.liLinearCorrect = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // liLinearCorrect
            // 
            this.liLinearCorrect.Location = new System.Drawing.Point(0, 240);
            this.liLinearCorrect.Size = new System.Drawing.Size(480, 60);
            this.liLinearCorrect.Visible = false;
            this.liLinearCorrect.Tapped += new System.EventHandler(this.liLinearCorrect_Tapped);
            this.liLinearCorrect.HeadText = "LinearCorrect";
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.MainWithReturn;
            this.titleBar.TabIndex = 0;
            // 
            // liCancelZero
            // 
            this.liCancelZero.LocalizableHeadTextKeyword = "";
            this.liCancelZero.Location = new System.Drawing.Point(0, 120);
            this.liCancelZero.Name = "liCancelZero";
            this.liCancelZero.Size = new System.Drawing.Size(480, 60);
            this.liCancelZero.TabIndex = 1;
            this.liCancelZero.Text = "ucListItem1";
            this.liCancelZero.Tapped += new System.EventHandler(this.liCancelZero_Tapped);
            // 
            // liRestore
            // 
            this.liRestore.LocalizableHeadTextKeyword = "";
            this.liRestore.Location = new System.Drawing.Point(0, 240);
            this.liRestore.Name = "liRestore";
            this.liRestore.Size = new System.Drawing.Size(480, 60);
            this.liRestore.TabIndex = 2;
            this.liRestore.Text = "ucListItem1";
            this.liRestore.Tapped += new System.EventHandler(this.liRestore_Tapped);
            // 
            // liCalibration
            // 
            this.liCalibration.LocalizableHeadTextKeyword = "";
            this.liCalibration.Location = new System.Drawing.Point(0, 180);
            this.liCalibration.Name = "liCalibration";
            this.liCalibration.Size = new System.Drawing.Size(480, 60);
            this.liCalibration.TabIndex = 3;
            this.liCalibration.Text = "ucListItem1";
            this.liCalibration.Tapped += new System.EventHandler(this.liCalibration_Tapped);
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = SOLVIZA.Resources.ThemesManager.Theme.FormBackColor;
            this.pictureBox.Location = new System.Drawing.Point(50, 375);
            this.pictureBox.Size = new System.Drawing.Size(380, 400);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // CalibrationSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liCalibration);
            this.Controls.Add(this.liRestore);
            this.Controls.Add(this.liCancelZero);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.liLinearCorrect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationSelectForm";
            this.Text = "CalibrationSelectForm";
            this.ResumeLayout(false);
        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucListItem liCancelZero;
        private SOLVIZA.Windows.Forms.ucListItem liRestore;
        private SOLVIZA.Windows.Forms.ucListItem liCalibration;
        private SOLVIZA.Windows.Forms.ucPictureBox pictureBox;
        private SOLVIZA.Windows.Forms.ucListItem liLinearCorrect;
    }
}
