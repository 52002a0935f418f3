namespace SOLVIZA.App.WireHelp
{
	partial class TypicalWireForm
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

		private void InitializeComponent()
		{
			this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
			this.liCalibrationTransmitter = new SOLVIZA.Windows.Forms.ucListItem();
			this.liPItransmitter = new SOLVIZA.Windows.Forms.ucListItem();
			this.liIPtransmitter = new SOLVIZA.Windows.Forms.ucListItem();
			this.SuspendLayout();
			// 
			// liCalibrationTransmitter
			// 
			this.liCalibrationTransmitter.Location = new System.Drawing.Point(0, 120);
			this.liCalibrationTransmitter.Size = new System.Drawing.Size(480, 70);
			this.liCalibrationTransmitter.Tapped += new System.EventHandler(this.OnListItem_tapped);
			this.liCalibrationTransmitter.Tag = 0;
			this.liCalibrationTransmitter.LocalizableHeadTextKeyword = "Calibration Transmitter";
			// 
			// liPItransmitter
			// 
			this.liPItransmitter.Location = new System.Drawing.Point(0, 190);
			this.liPItransmitter.Size = new System.Drawing.Size(480, 70);
			this.liPItransmitter.Tapped += new System.EventHandler(this.OnListItem_tapped);
			this.liPItransmitter.Tag = 1;
			this.liPItransmitter.LocalizableHeadTextKeyword = "Calibration P/I Transmitter";
			// 
			// liIPtransmitter
			// 
			this.liIPtransmitter.Location = new System.Drawing.Point(0, 260);
			this.liIPtransmitter.Size = new System.Drawing.Size(480, 70);
			this.liIPtransmitter.Tapped += new System.EventHandler(this.OnListItem_tapped);
			this.liIPtransmitter.Tag = 2;
			this.liIPtransmitter.LocalizableHeadTextKeyword = "Calibration I/P Transmitter";
			// 
			// titleBar
			// 
			this.titleBar.Location = new System.Drawing.Point(0, 50);
			this.titleBar.Size = new System.Drawing.Size(480, 70);
			this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
			// 
			// TypicalWireForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.Controls.Add(this.titleBar);
			this.Controls.Add(this.liCalibrationTransmitter);
			this.Controls.Add(this.liPItransmitter);
			this.Controls.Add(this.liIPtransmitter);
			this.ClientSize = new System.Drawing.Size(480, 800);
			this.Name = "TypicalWireForm";
			this.Text = "TypicalWireForm";
			this.ResumeLayout(false);
		}

		private SOLVIZA.UI.Components.ucTitleBar titleBar;
		private SOLVIZA.Windows.Forms.ucListItem liCalibrationTransmitter;
		private SOLVIZA.Windows.Forms.ucListItem liPItransmitter;
		private SOLVIZA.Windows.Forms.ucListItem liIPtransmitter;
	}
}
