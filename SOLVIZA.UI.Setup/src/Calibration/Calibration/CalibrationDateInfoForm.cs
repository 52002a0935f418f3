/*
 * Shows the calibration dates that the connected modules hold for one calibration role, as a
 * two-column table of item name and date. The constructor sets up the title bar and table. OnLoad
 * starts a background thread that reads, in order, the ElectricityM channels, the ElectricityS
 * channels, the BMP388 single-point and multi-point records, and external pressure modules A and
 * B. Each date found goes through UpdateRecord, which adds the row on the UI thread. OnClosing
 * raises _bExitRunningThread, which the thread checks only before each group, so a group already
 * being read still runs to its end.
 */
using System;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Core.Platform.BMP;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

using XmasCE.Application.Core;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Calibration.Calibration
{
	public partial class CalibrationDateInfoForm : ucForm
	{

		#region Constructor

		/// <summary>
		/// The role chooses which stored calibration set every later read asks the modules for.
		/// </summary>
		public CalibrationDateInfoForm(CalibrationRole role)
        {
			InitializeComponent();
			this.Role = role;

			//Title Bar 初始化
			this.ucTitleBar.Title = StringsManager.GetString("CalibrationDate");
			this.ucTitleBar.Style = TitleBarStyle.DIALOG;
			// The button has no dialog result of its own; LeftButton_Tapped closes the dialog by
			// setting the form's result to Cancel.
			this.ucTitleBar.LeftButton.DialogResult = DialogResult.None;
			this.ucTitleBar.LeftButton.Tapped += LeftButton_Tapped;

			//表格初始化
			this.tbProcess = new ucTable();
			this.tbProcess.Size = new System.Drawing.Size(470, 620);
			this.tbProcess.Location = new System.Drawing.Point(1, 130);
			this.tbProcess.Visible = false;
			this.tbProcess.ColumnHeadAlwaysVisible = true;
			this.tbProcess.ColumnHeadHeight = 70;
			this.tbProcess.Visible = true;
			// Two columns of 235 pixels each add up to the table's 470-pixel width.
			this.tbProcess.AddColumn("", width);
			this.tbProcess.AddColumn(StringsManager.GetString("CalibrationDate"), width);
			this.Controls.Add(tbProcess);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// IsBackground means this thread does not keep the process alive after the UI has
			// gone.
			System.Threading.Thread t = new System.Threading.Thread(ReadCalibrationDataThread) { IsBackground = true, Priority = System.Threading.ThreadPriority.AboveNormal };
			t.Start();
		}
		#endregion

		private void LeftButton_Tapped(object sender, EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void UpdateRecord(string channelName, string calibrationDate)
		{
			// The reads run on the worker thread, so the table is only touched through
			// UIHelper.UIThread; rows with an empty name or date are dropped.
			UIHelper.UIThread(this, delegate
			{
				if (string.IsNullOrEmpty(channelName) == false && string.IsNullOrEmpty(calibrationDate) == false)
				{
					tbProcess.AddRow(new string[] { channelName, calibrationDate });
				}
			});
		}

		private void ReadCalibrationDataThread()
        {
            // Any exception ends the whole scan silently, and rows already added stay in the
            // table.
            try
			{				
				//电学模块
				if (_bExitRunningThread == false && ElectricityM.Entity.IsOnline)
				{
					CalibrationData data = null;
					IChannel channel;
					CalibrationItemInfo item;
					for (int i = 0; i < EMCanCalibrateChannels.Length; i++)
					{
						channel = EMCanCalibrateChannels[i];
						item = ElectricityM.GetCalItemInfo(channel.FunctionType);
						ElectricityM.Commands.GetCalibrationData(this.Role, item.ItemId, out data);
						// A record is listed for any role if it is PRECISION, for the Trim role
						// only if it is REAL, and for the Precision or Hfl roles only if it is
						// STANDARD. For example, with Role = Trim a REAL record is shown but a
						// STANDARD one is skipped.
						if (data != null && (data.DataType == CalibrationDataType.PRECISION || (data.DataType == CalibrationDataType.REAL && this.Role == CalibrationRole.Trim) || (data.DataType == CalibrationDataType.STANDARD && ((this.Role == CalibrationRole.Precision) || (this.Role == CalibrationRole.Hfl)))))
						{
							UpdateRecord(channel.Name, data.CalibrationDate.ToString(DateTimeEx.FinalDateFormat));
						}
						// Resets data so that a null result on the next channel is not confused
						// with this channel's record.
						data = null;
					}
				}

				//电压电流模块
				if (_bExitRunningThread == false && ElectricityS.Entity.IsOnline)
				{
					// The channels of the board's generation that have a calibration item.
					ElectricSChannel[] channels = CalibrationItemSelectForm.SourceItems();

					CalibrationData data = null;
					IChannel channel;
					CalibrationItemInfo item;
					ChannelConfig chCfg;
					for (int i = 0; i < channels.Length; i++)
					{
						channel = channels[i];
						chCfg = null;
						switch (channel.FunctionType)
						{
							case FunctionType.ELECTRIC_FREQ:
								chCfg = new ESFrequencyConfig(ElectricUnit.Hz, 5);
								break;
						}
						// Unlike ElectricityM, the item lookup here also needs the channel's
						// ItemCode.
						item = ElectricityS.GetCalItemInfo(channel.FunctionType, (channel as ElectricSChannel).ItemCode);
						ElectricityS.Commands.GetCalibrationData(this.Role, item.ItemId, out data);
						if (data != null && (data.DataType == CalibrationDataType.PRECISION || (data.DataType == CalibrationDataType.REAL && this.Role == CalibrationRole.Trim) || (data.DataType == CalibrationDataType.STANDARD && ((this.Role == CalibrationRole.Precision) || (this.Role == CalibrationRole.Hfl)))))
						{
							UpdateRecord(channel.Name, data.CalibrationDate.ToString(DateTimeEx.FinalDateFormat));
						}
						data = null;
					}
				}

				//大气压模块
				if (_bExitRunningThread == false)
				{
                    int Day = 0;
                    int Month = 0;
                    int Year = 0;
                    BMPCalibrationPointData currentCalData = null;
                    DateTime Calibrationdate = DateTime.MinValue;
                    // A failed read is forced to null, so the checks below skip the row even if
                    // the out value was filled.
                    if (!BMP388.ReadSinglePointCalibrationData(Role, out currentCalData))
                        currentCalData = null;
                    BMP388.ReadCalibrationDate(currentCalData, out Day, out Month, out Year);
                    // A date is built only when the record carries flag 0x3c and all three date
                    // parts are positive; otherwise Calibrationdate stays MinValue and no row is
                    // added.
                    if (currentCalData != null && currentCalData.Flag == 0x3c && Day > 0 && Month > 0 && Year > 0)
                        Calibrationdate = new DateTime(Day, Month, Year);
                    if (currentCalData != null && currentCalData.Flag == 0x3c && currentCalData.MeaValues != null && Calibrationdate != DateTime.MinValue)

                    {
                        UpdateRecord(string.Format("ATM{0}", StringsManager.GetString("Calibration_SinglePoint")), Calibrationdate.ToString(DateTimeEx.FinalDateFormat));
                    }

                    // Clearing the date and record stops the single-point result from carrying
                    // over into the multi-point row.
                    Calibrationdate = DateTime.MinValue;
                    currentCalData = null;
                    if (!BMP388.ReadMultiPointCalibrationData(Role, out currentCalData))
                        currentCalData = null;
                    BMP388.ReadCalibrationDate(currentCalData, out Day, out Month, out Year);
                    if (currentCalData != null && currentCalData.Flag == 0x3c && Day > 0 && Month > 0 && Year > 0)
                        Calibrationdate = new DateTime(Day, Month, Year);
                    if (currentCalData != null && currentCalData.Flag == 0x3c && currentCalData.MeaValues != null && Calibrationdate != DateTime.MinValue)

                    {
                        UpdateRecord(string.Format("ATM{0}", StringsManager.GetString("Calibration_DualPoints")), Calibrationdate.ToString(DateTimeEx.FinalDateFormat));
                    }
				}

				//压力模块
				PressureModule pm;
				string date;
				if (_bExitRunningThread == false && ExternalModules.Entity.ExtPA.IsOnline)      //扩展压力A
				{
					pm = ExternalModules.Entity.ExtPA;
					// The module returns its date as a ready string, so it is listed as given,
					// without DateTimeEx formatting.
					if (pm.PMCommands.GetCalDate(pm.Model, pm.SWVersion, Role, out date))
					{
						UpdateRecord(string.Format("ExtA({0})", pm.Name), date);
					}
                  
				}

                if (_bExitRunningThread == false && ExternalModules.Entity.ExtPB.IsOnline)      //扩展压力B
				{
					pm = ExternalModules.Entity.ExtPB;
					if (pm.PMCommands.GetCalDate(pm.Model, pm.SWVersion, Role, out date))
					{
						UpdateRecord(string.Format("ExtB({0})", pm.Name), date);
					}
				}

			}
			catch (Exception)
			{
				
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			// The flag is set after base.OnClosing, so it takes effect only once the close goes
			// ahead; the worker sees it at its next group check.
			_bExitRunningThread = true;
		}

		/// <summary>
		/// Written on the UI thread and read on the worker thread.
		/// </summary>
		public bool _bExitRunningThread = false;

		/// <summary> 可校准的电学模块通道 </summary>
		public static ElectricMChannel[] EMCanCalibrateChannels = CalibrationItemSelectForm.EMCanCalibrateChannels;

		private int width = 235;
		ucTitleBar ucTitleBar;
		SOLVIZA.Windows.Forms.ucTable tbProcess;
	}
}
