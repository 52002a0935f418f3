namespace SOLVIZA.UI.Setup.Calibration.Calibration
{
	partial class CalibrationDateInfoForm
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
			if (disposing &&
				components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.PAGE;
            this.ucTitleBar.TabIndex = 0;
            // 
            // CalibrationDateInfForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationDateInfForm";
            this.Text = "CalibrationDateInfForm";
            this.ResumeLayout(false);

		}

		#endregion

		private XmasCE.Application.Core.CalibrationRole Role { get { return this.cf; } set { this.cf = value; } }
		private XmasCE.Application.Core.CalibrationRole cf;		
	}
}
