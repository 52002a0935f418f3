namespace SOLVIZA.App.WireHelp
{
	partial class BasicWireForm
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
			this.liEMV = new SOLVIZA.Windows.Forms.ucListItem();
			this.liEMMASink = new SOLVIZA.Windows.Forms.ucListItem();
			this.liEMMASRC = new SOLVIZA.Windows.Forms.ucListItem();
			this.liEMV24V = new SOLVIZA.Windows.Forms.ucListItem();
			this.liESV = new SOLVIZA.Windows.Forms.ucListItem();
			this.liESMASink = new SOLVIZA.Windows.Forms.ucListItem();
			this.liESMASRC = new SOLVIZA.Windows.Forms.ucListItem();
			this.liESMASink_Measure = new SOLVIZA.Windows.Forms.ucListItem();
			this.liESMASRC_Measure = new SOLVIZA.Windows.Forms.ucListItem();
			this.liEREP = new SOLVIZA.Windows.Forms.ucListItem();
			this.liEREPLoop = new SOLVIZA.Windows.Forms.ucListItem();
			this.liIRIP = new SOLVIZA.Windows.Forms.ucListItem();
			this.liEPIR = new SOLVIZA.Windows.Forms.ucListItem();
			this.liValve = new SOLVIZA.Windows.Forms.ucListItem();
			this.liFieldbus = new SOLVIZA.Windows.Forms.ucListItem();
			this.liFieldbusExt = new SOLVIZA.Windows.Forms.ucListItem();
			this.liExtCurrentOutputSink = new SOLVIZA.Windows.Forms.ucListItem();
			this.liExtCurrentOutputSRC = new SOLVIZA.Windows.Forms.ucListItem();
			this.liExtCurrentOutput24V = new SOLVIZA.Windows.Forms.ucListItem();
			this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
			// 
			// titleBar
			// 
			this.titleBar.Size = new System.Drawing.Size(480, 70);
			this.titleBar.Location = new System.Drawing.Point(0, 50);
			this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
			// 
			// liEMV
			// 
			this.liEMV.Location = new System.Drawing.Point(0, 120);
			this.liEMV.Size = new System.Drawing.Size(480, 70);
			this.liEMV.Tag = 0;
			this.liEMV.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liEMV.HeadText = SOLVIZA.Resources.StringsManager.GetString("Wiring_Voltage_Measure");
			// 
			// liEMMASink
			// 
			this.liEMMASink.Location = new System.Drawing.Point(0, 190);
			this.liEMMASink.Size = new System.Drawing.Size(480, 70);
			this.liEMMASink.Tag = 1;
			this.liEMMASink.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liEMMASink.HeadText = SOLVIZA.Resources.StringsManager.GetString("Wiring_Current_Measure");
			// 
			// liEMMASRC
			// 
			this.liEMMASRC.Location = new System.Drawing.Point(0, 190);
			this.liEMMASRC.Size = new System.Drawing.Size(480, 70);
			this.liEMMASRC.Tag = 2;
			this.liEMMASRC.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liEMMASRC.HeadText = SOLVIZA.Resources.StringsManager.GetString("Wiring_Current_Measure") + "&24V";
			// 
			// liEMV24V
			// 
			this.liEMV24V.Location = new System.Drawing.Point(0, 120);
			this.liEMV24V.Size = new System.Drawing.Size(480, 70);
			this.liEMV24V.Tag = 3;
			this.liEMV24V.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liEMV24V.HeadText = "V&24V";
			// 
			// liESV
			// 
			this.liESV.Location = new System.Drawing.Point(0, 260);
			this.liESV.Size = new System.Drawing.Size(480, 70);
			this.liESV.Tag = 4;
			this.liESV.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liESV.HeadText = SOLVIZA.Resources.StringsManager.GetString("Wiring_Voltage_Output");
			// 
			// liESMASRC
			// 
			this.liESMASRC.Location = new System.Drawing.Point(0, 330);
			this.liESMASRC.Size = new System.Drawing.Size(480, 70);
			this.liESMASRC.Tag = 5;
			this.liESMASRC.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liESMASRC.HeadText = SOLVIZA.Resources.StringsManager.GetString("Wiring_Current_Output");
			// 
			// liESMASRC_Measure
			// 
			this.liESMASRC_Measure.Location = new System.Drawing.Point(0, 330);
			this.liESMASRC_Measure.Size = new System.Drawing.Size(480, 70);
			this.liESMASRC_Measure.Tag = 6;
			this.liESMASRC_Measure.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liESMASRC_Measure.HeadText = SOLVIZA.Resources.StringsManager.GetString("Wiring_Current_Output") + "&" + SOLVIZA.Resources.StringsManager.GetString("BackTest");
			// 
			// liESMASink
			// 
			this.liESMASink.Location = new System.Drawing.Point(0, 330);
			this.liESMASink.Size = new System.Drawing.Size(480, 70);
			this.liESMASink.Tag = 7;
			this.liESMASink.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liESMASink.HeadText = SOLVIZA.Resources.StringsManager.GetString("mASinkOutput");
			// 
			// liESMASink_Measure
			// 
			this.liESMASink_Measure.Location = new System.Drawing.Point(0, 330);
			this.liESMASink_Measure.Size = new System.Drawing.Size(480, 70);
			this.liESMASink_Measure.Tag = 8;
			this.liESMASink_Measure.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liESMASink_Measure.HeadText = SOLVIZA.Resources.StringsManager.GetString("mASinkOutput") + "&" + SOLVIZA.Resources.StringsManager.GetString("BackTest");
			// 
			// liIRIP
			// 
			this.liIRIP.Location = new System.Drawing.Point(0, 400);
			this.liIRIP.Size = new System.Drawing.Size(480, 70);
			this.liIRIP.Tag = 9;
			this.liIRIP.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liIRIP.HeadText = "HART:" + SOLVIZA.Resources.StringsManager.GetString("HART_IPIR");
			// 
			// liEREP
			// 
			this.liEREP.Location = new System.Drawing.Point(0, 400);
			this.liEREP.Size = new System.Drawing.Size(480, 70);
			this.liEREP.Tag = 10;
			this.liEREP.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liEREP.HeadText = "HART:" + SOLVIZA.Resources.StringsManager.GetString("HART_EPER");
			// 
			// liEPIR
			// 
			this.liEPIR.Location = new System.Drawing.Point(0, 400);
			this.liEPIR.Size = new System.Drawing.Size(480, 70);
			this.liEPIR.Tag = 11;
			this.liEPIR.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liEPIR.HeadText = "HART:" + SOLVIZA.Resources.StringsManager.GetString("HART_EPIR");
			// 
			// liEREPLoop
			// 
			this.liEREPLoop.Location = new System.Drawing.Point(0, 400);
			this.liEREPLoop.Size = new System.Drawing.Size(480, 70);
			this.liEREPLoop.Tag = 12;
			this.liEREPLoop.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liEREPLoop.HeadText = "HART:" + SOLVIZA.Resources.StringsManager.GetString("HART_EPER") + "-" + SOLVIZA.Resources.StringsManager.GetString("HART_Loop_Current");
			// 
			// liValve
			// 
			this.liValve.Location = new System.Drawing.Point(0, 400);
			this.liValve.Size = new System.Drawing.Size(480, 70);
			this.liValve.Tag = 13;
			this.liValve.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liValve.HeadText = "HART:" + SOLVIZA.Resources.StringsManager.GetString("ValveOpeningGauge");
			// 
			// liFieldbus
			// 
			this.liFieldbus.Location = new System.Drawing.Point(0, 400);
			this.liFieldbus.Size = new System.Drawing.Size(480, 70);
			this.liFieldbus.Tag = 14;
			this.liFieldbus.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liFieldbus.HeadText = SOLVIZA.Resources.StringsManager.GetString("Fieldbus_IPower");
			// 
			// liFieldbusExt
			// 
			this.liFieldbusExt.Location = new System.Drawing.Point(0, 400);
			this.liFieldbusExt.Size = new System.Drawing.Size(480, 70);
			this.liFieldbusExt.Tag = 15;
			this.liFieldbusExt.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liFieldbusExt.HeadText = SOLVIZA.Resources.StringsManager.GetString("Fieldbus_EPower");
			// 
			// liExtCurrentOutput24V
			// 
			this.liExtCurrentOutput24V.Location = new System.Drawing.Point(0, 330);
			this.liExtCurrentOutput24V.Size = new System.Drawing.Size(480, 70);
			this.liExtCurrentOutput24V.Tag = 16;
			this.liExtCurrentOutput24V.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liExtCurrentOutput24V.HeadText = SOLVIZA.Resources.StringsManager.GetString("Ext_Output") + ": 24V";
			// 
			// liExtCurrentOutputSRC
			// 
			this.liExtCurrentOutputSRC.Location = new System.Drawing.Point(0, 330);
			this.liExtCurrentOutputSRC.Size = new System.Drawing.Size(480, 70);
			this.liExtCurrentOutputSRC.Tag = 17;
			this.liExtCurrentOutputSRC.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liExtCurrentOutputSRC.HeadText = SOLVIZA.Resources.StringsManager.GetString("Ext_Output") + ": " + SOLVIZA.Resources.StringsManager.GetString("Wiring_Current_Output");
			// 
			// liExtCurrentOutputSink
			// 
			this.liExtCurrentOutputSink.Location = new System.Drawing.Point(0, 330);
			this.liExtCurrentOutputSink.Size = new System.Drawing.Size(480, 70);
			this.liExtCurrentOutputSink.Tag = 18;
			this.liExtCurrentOutputSink.Tapped += new System.EventHandler(this.OnListItemTapped);
			this.liExtCurrentOutputSink.HeadText = SOLVIZA.Resources.StringsManager.GetString("Ext_Output") + ": " + SOLVIZA.Resources.StringsManager.GetString("mASinkOutput");
			// 
			// BasicWireForm
			// 
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 800);
			this.Controls.Add(this.titleBar);
			this.Controls.Add(this.liEMV);
			this.Controls.Add(this.liEMMASink);
			this.Controls.Add(this.liEMMASRC);
			this.Controls.Add(this.liEMV24V);
			this.Controls.Add(this.liESV);
			this.Controls.Add(this.liESMASRC);
			this.Controls.Add(this.liESMASRC_Measure);
			this.Controls.Add(this.liESMASink);
			this.Controls.Add(this.liESMASink_Measure);
			this.Controls.Add(this.liIRIP);
			this.Controls.Add(this.liEREP);
			this.Controls.Add(this.liEPIR);
			this.Controls.Add(this.liEREPLoop);
			this.Controls.Add(this.liValve);
			this.Controls.Add(this.liFieldbus);
			this.Controls.Add(this.liFieldbusExt);
			this.Controls.Add(this.liExtCurrentOutput24V);
			this.Controls.Add(this.liExtCurrentOutputSRC);
			this.Controls.Add(this.liExtCurrentOutputSink);
			this.Text = "BasicWireForm";
			this.AutoScroll = true;
		}

		private SOLVIZA.Windows.Forms.ucListItem liEMV;
		private SOLVIZA.Windows.Forms.ucListItem liEMMASink;
		private SOLVIZA.Windows.Forms.ucListItem liEMMASRC;
		private SOLVIZA.Windows.Forms.ucListItem liEMV24V;
		private SOLVIZA.Windows.Forms.ucListItem liESV;
		private SOLVIZA.Windows.Forms.ucListItem liESMASink;
		private SOLVIZA.Windows.Forms.ucListItem liESMASRC;
		private SOLVIZA.Windows.Forms.ucListItem liESMASink_Measure;
		private SOLVIZA.Windows.Forms.ucListItem liESMASRC_Measure;
		private SOLVIZA.Windows.Forms.ucListItem liIRIP;
		private SOLVIZA.Windows.Forms.ucListItem liEREP;
		private SOLVIZA.Windows.Forms.ucListItem liEPIR;
		private SOLVIZA.Windows.Forms.ucListItem liEREPLoop;
		private SOLVIZA.Windows.Forms.ucListItem liValve;
		private SOLVIZA.Windows.Forms.ucListItem liFieldbus;
		private SOLVIZA.Windows.Forms.ucListItem liFieldbusExt;
		private SOLVIZA.Windows.Forms.ucListItem liExtCurrentOutputSink;
		private SOLVIZA.Windows.Forms.ucListItem liExtCurrentOutputSRC;
		private SOLVIZA.Windows.Forms.ucListItem liExtCurrentOutput24V;
		private SOLVIZA.UI.Components.ucTitleBar titleBar;
	}
}
