/*
 * Runs a step-by-step correction of an electric source's sine output for two items, frequency and
 * amplitude, and shows the stored result for the item picked. In the Ready state the result table
 * is filled through GetHistoryData and FilltbResult, and the left and right footer buttons either
 * restore the stored data or start a run. In the Calibrating state the same buttons step back and
 * forth through the points. Start sets the output to the first point and builds a process table.
 * NextAction and PreviousAction move the highlighted row and the output, and the cell-tap handler
 * takes typed values. Passing the last row calls Save, which parses the table, sends the record to
 * the device and closes the form, while currentCalIndex and CurrentRow are kept equal throughout a
 * run.
 */
using DataPurpose = SOLVIZA.UI.Setup.CalibrationType;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using SOLVIZA.UI.Components;
using SOLVIZA.UI.Base;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.ElectricS;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using SOLVIZA.Module.Base;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;

namespace SOLVIZA.UI.Setup.Calibration
{
	public class ESFrenquencySineCorrectForm : ucForm
	{
		#region Designer Code

		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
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
			this.SuspendLayout();
			this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
			this.btnFrequency = new SOLVIZA.Windows.Forms.ucRadioButton();
			this.btnAmplitude = new SOLVIZA.Windows.Forms.ucRadioButton();
			// 
			// titleBar
			// 
			this.titleBar.Location = new System.Drawing.Point(0, 50);
			this.titleBar.Name = "titleBar";
			this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.CalibrationAdvanced;
			this.titleBar.TabIndex = 0;
			// 
			// btnFrequency
			// 
			this.btnFrequency.Location = new System.Drawing.Point(5, 125);
			this.btnFrequency.Size = new System.Drawing.Size(225, 60);
			this.btnFrequency.Text = "Frequency";
			// 
			// btnAmplitude
			// 
			this.btnAmplitude.Location = new System.Drawing.Point(245, 125);
			this.btnAmplitude.Size = new System.Drawing.Size(225, 60);
			// 
			// ESFrenquencySineCorrectForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 800);
			this.Controls.Add(this.titleBar);
			this.Controls.Add(this.btnFrequency);
			this.Controls.Add(this.btnAmplitude);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ESFrenquencySineCorrectForm";
			this.Text = "ESFrenquencySineCorrectForm";
			this.ResumeLayout(false);
		}

		#endregion

		#endregion

		#region Private Fields
		/// <summary>
		/// Placeholder shown in result cells that have no stored value, including every cell when
		/// no history exists.
		/// </summary>
		private const string nanStr = "----";
		private const string nullTime = "------";
		/// <summary>
		/// Decimal places used when formatting values into cells; FilltbResult also uses it for
		/// stored values.
		/// </summary>
		private int decimals = 6;
		/// <summary>
		/// Row count of the result and process tables; reset from the item's DefaultCalPoints
		/// length or from the stored PointCount.
		/// </summary>
		private int pointsCount = 5;
		/// <summary>
		/// Index of the point being calibrated, -1 outside a run. During a run it equals
		/// CurrentRow, because only the row at that index has the cell-tap handler attached.
		/// </summary>
		private int currentCalIndex = -1;
		private SOLVIZA.UI.Components.ucTitleBar titleBar;
		private SOLVIZA.Windows.Forms.ucRadioButton btnFrequency;
		private SOLVIZA.Windows.Forms.ucRadioButton btnAmplitude;
		private SOLVIZA.Windows.Forms.ucLabel lblTime;
		private SOLVIZA.Windows.Forms.ucTable tbResult;
		private SOLVIZA.Windows.Forms.ucTable tbFrequency;
		private SOLVIZA.Windows.Forms.ucTable tbAmplitude;
		/// <summary>
		/// Process table of the running item (tbFrequency or tbAmplitude); NextAction,
		/// PreviousAction, Save and the cell handler all read it.
		/// </summary>
		private SOLVIZA.Windows.Forms.ucTable CurrentTable;
		private CalibrationItemInfo frequencyInfo = null;
		private CalibrationItemInfo amplituteInfo = null;
		private SOLVIZA.Windows.Forms.ucButton btnleft;
		private SOLVIZA.Windows.Forms.ucButton btnright;
		/// <summary>
		/// Refers to frequencyInfo or amplituteInfo; item id, unit and default points come from
		/// whichever is selected.
		/// </summary>
		private CalibrationItemInfo currentInfo = null;
		private FunctionType CalItem;
		private double StandarMeasureValue = 0;
		private double CaltoStandarlimit;
		private bool refreshProcessValue = false;
		private bool isSource = false;
		private string UnitStr;
		private float _maxError = 3;
		/// <summary>
		/// Stored data for the current item, or null when none exists or its purpose does not suit
		/// the role (see GetHistoryData).
		/// </summary>
		private SOLVIZA.Module.Common.CalibrationData historyCal;
		private SOLVIZA.Module.Common.CalibrationData newCalData;
		/// <summary>
		/// Row highlighted and hooked in the process table during a run.
		/// </summary>
		private int CurrentRow, CurrentColumn;
		private int rowCount, colCount;
		/// <summary>
		/// Last value given to State; both footer button handlers branch on it.
		/// </summary>
		private CalibrationState state = CalibrationState.None;

		#endregion

		#region Constructors
		public ESFrenquencySineCorrectForm(CalibrationRole role, SOLVIZA.Module.Base.ModuleType type, CalibrationItemInfo caliteminfo)
		{
			this.InitializeComponent();

			this.Role = role;

			this.CaltoStandarlimit = caliteminfo.CalPointsLimit;

			this.pointsCount = 3;
			this.frequencyInfo = caliteminfo;
			this.titleBar.RightButton.Visible = false;
            // The passed item is the frequency item; the amplitude item reuses its channel and
            // display range, in volts, with two default points, 1 and 25.
            this.amplituteInfo = new CalibrationItemInfo(caliteminfo.Channel, 10, frequencyInfo.DisplayRange, XmasCE.Application.Core.ElectricUnit.V, 1, new double[] { 1, 25 });

			// Foot buttons - Left
			this.btnleft = new ucButton();
			// Two 240-pixel footer buttons split the 480-pixel width; their images and actions
			// depend on State.
			this.btnleft.Size = new System.Drawing.Size(240, 60);
			this.btnleft.Location = new System.Drawing.Point(0, 740);
			this.btnleft.Tapped += new System.EventHandler(this.btnleft_Tapped);
			this.btnleft.Parent = this;
			// Foot buttons - Right
			this.btnright = new ucButton();
			this.btnright.Size = new System.Drawing.Size(240, 60);
			this.btnright.Location = new System.Drawing.Point(240, 740);
			this.btnright.Tapped += new System.EventHandler(this.btnright_Tapped);
			this.btnright.Parent = this;
			//
			//tbResult
			//
			this.tbResult = new ucTable();
			// Result table of the Ready view, showing stored reference and actual values per
			// point.
			this.tbResult.Location = new System.Drawing.Point(0, 200);
			this.tbResult.Size = new System.Drawing.Size(480, 500);
			this.tbResult.ColumnHeadAlwaysVisible = true;
			this.tbResult.ColumnHeadHeight = 70;
			this.tbResult.Parent = this;
			//
			//lblTime
			//
			this.lblTime = new ucLabel();
			this.lblTime.Size = new System.Drawing.Size(300, 40);
			this.lblTime.Location = new System.Drawing.Point(180, 660);
			// Until history is loaded the label shows the format string itself as a placeholder;
			// Ready and RestoreCalibrationData put it back when there is no stored date.
			this.lblTime.Text = XmasCE.Application.Core.DateTimeEx.FinalDateFormat;
            this.lblTime.Parent = this;

			//
			//btnFrequency
			//
			this.btnFrequency.Tapped += new System.EventHandler(this.btnFrequency_Tapped);
			//
			//btnAmplitude
			//
			this.btnAmplitude.Tapped += new System.EventHandler(this.btnAmplitude_Tapped);

			// Frequency is selected first; pointsCount is then taken from its default points,
			// replacing the 3 set above.
			this.btnFrequency.Checked = true;
			this.btnAmplitude.Checked = false;
			this.CurrentTable = this.tbFrequency;
			this.currentInfo = this.frequencyInfo;
			this.pointsCount = this.frequencyInfo.DefaultCalPoints.Length;
			this.UnitStr = currentInfo.CaliItemUnit.Name;
			this.btnAmplitude.Text = StringsManager.GetString("Amplitude");
			this.btnFrequency.Text = StringsManager.GetString("Applications_PowerQuality_Frequency");
			// Must come last: the Ready setter uses btnleft, btnright, tbResult and lblTime, so
			// they have to exist first, and it loads history and fills the table.
			this.State = CalibrationState.Ready;
		}

		#endregion

		#region Properties
        private XmasCE.Application.Core.CalibrationRole role;
        private XmasCE.Application.Core.CalibrationRole Role
        {
            get { return role; }
            set { role = value; }
		}
		/// <summary>
		/// Write-only; forwards the text to the title bar.
		/// </summary>
		public string Title
		{
			set
			{
				this.titleBar.Title = value;
			}
		}

		/// <summary>
		/// Write-only; besides storing the value, each state reconfigures the controls.
		/// </summary>
		private CalibrationState State
		{
			set
			{
				this.state = value;
				switch (value)
				{
					case CalibrationState.Ready:
						this.InterceptHomeKey = false;
						this.btnleft.Image = ImagesManager.BottomWhiteButton.Reset;
						this.btnright.Image = ImagesManager.BottomWhiteButton.Run;
						this.btnleft.Visible = true;
						this.tbResult.Visible = true;
						if (this.Role != CalibrationRole.Source)
						{
							this.btnFrequency.Visible = this.btnAmplitude.Visible = true;
						}
						// History is reloaded on every entry to Ready, so returning from a run
						// shows what the device now holds.
						this.GetHistoryData();
						if (this.historyCal != null)
						{
							// The row count follows the stored point count rather than the item's
							// defaults, so the table shows exactly the stored points.
							this.pointsCount = this.historyCal.PointCount;
                            this.lblTime.Text = this.historyCal.CalibrationDate.ToString(DateTimeEx.FinalDateFormat);
							this.lblTime.Visible = true;
						}
                        else this.lblTime.Text = DateTimeEx.FinalDateFormat;
                        this.lblTime.Visible = true;
                        this.FilltbResult();
						break;
					case CalibrationState.Calibrating:
						this.InterceptHomeKey = true;
						this.tbResult.Visible = false;
						this.lblTime.Visible = false;
						this.btnleft.Visible = true;
						this.btnFrequency.Visible = this.btnAmplitude.Visible = false;
						// CurrentTable must already be built and assigned (Start does this before
						// setting the state), since it is shown and its first row highlighted
						// here.
						this.CurrentTable.Visible = true;
						// The right button shrinks to 239 pixels at x=241; PreviousAction restores
						// 240 at x=240 when the run is left.
						this.btnright.Size = new System.Drawing.Size(239, 60);
						this.btnright.Location = new System.Drawing.Point(241, 740);
						this.btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;
						this.btnright.Image = ImagesManager.BottomWhiteButton.NextStep;

						this.currentCalIndex = 0;
						// Columns 2 and 3, reference and actual, of the first row are highlighted
						// as the active input row.
						for (int i=2; i<4; i++)
						{
							var cell = this.CurrentTable.Rows[this.currentCalIndex][i];
							this.CurrentTable.SetCellText(cell, cell.Text, cell.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
						}
						this.refreshProcessValue = true;
						break;
					case CalibrationState.Complete:
						// Toggles come back only for roles other than Source; the footer buttons
						// keep their step behaviour in this state.
						if (this.Role != CalibrationRole.Source)
						{
							this.btnFrequency.Visible = this.btnAmplitude.Visible = true;
							this.btnFrequency.Enabled = this.btnAmplitude.Enabled = true;
						}
						break;
				}
			}
		}

		#endregion
		/// <summary>
		/// Switches the result view to the amplitude item. pointsCount comes from the default
		/// points, not the stored PointCount as in Ready, so FilltbResult overlays at most that
		/// many stored points.
		/// </summary>
		private void btnAmplitude_Tapped(object sender, EventArgs e)
		{
			this.btnFrequency.Checked = false;
			this.btnAmplitude.Checked = true;
			CurrentTable = this.tbAmplitude;
			currentInfo = this.amplituteInfo;
			this.pointsCount = amplituteInfo.DefaultCalPoints.Length;
			this.UnitStr = currentInfo.CaliItemUnit.Name;
			this.GetHistoryData();
			this.FilltbResult();
		}
		/// <summary>
		/// Same as btnAmplitude_Tapped for the frequency item.
		/// </summary>
		private void btnFrequency_Tapped(object sender, EventArgs e)
		{
			this.btnFrequency.Checked = true;
			this.btnAmplitude.Checked = false;
			CurrentTable = this.tbFrequency;
			currentInfo = this.frequencyInfo;
			this.pointsCount = frequencyInfo.DefaultCalPoints.Length;
			this.UnitStr = currentInfo.CaliItemUnit.Name;
			this.GetHistoryData();
			this.FilltbResult();
		}

		/// <summary>
		/// Right footer button: Run in None or Ready, next step during a run.
		/// </summary>
		private void btnright_Tapped(object sender, EventArgs e)
		{
			switch (this.state)
			{
				case CalibrationState.None:
				case CalibrationState.Ready:
					this.Start();
					break;
				case CalibrationState.Calibrating:
				case CalibrationState.Complete:
					this.NextAction();
					break;
			}
		}
		/// <summary>
		/// Loads stored data for the current item and drops it when its purpose does not suit the
		/// role: Verification data always, Calibration data for the Source role, Correction data
		/// for the Standard and Sensor roles. This matches Save, which writes Correction for Source
		/// and Calibration for every other role.
		/// </summary>
		private void GetHistoryData()
		{
			ElectricityS.Commands.GetCalibrationData(Role, this.currentInfo.ItemId, out historyCal);
			if (null != this.historyCal)
			{
                if (historyCal.DataType == (byte)DataPurpose.Verification) this.historyCal = null;
                else if (historyCal.DataType == (byte)DataPurpose.Calibration && this.Role == CalibrationRole.Source)
                    this.historyCal = null;
                else if (historyCal.DataType == (byte)DataPurpose.Correction && (this.Role == CalibrationRole.Standard || this.Role == CalibrationRole.Sensor))
                    this.historyCal = null;
			}
        }

		/// <summary>
		/// Rebuilds the result table from scratch, one row per point with the item label and
		/// placeholders, then overlays stored values. Example: pointsCount 2 and stored points
		/// [49.9, NaN] give row 1 showing 49.9 and row 2 keeping the placeholder in the reference
		/// column.
		/// </summary>
		private void FilltbResult()
		{
			this.tbResult.Clear();
			tbResult.AddColumn(StringsManager.GetString("PumpEfficiencyTest_Index"), 60);
			tbResult.AddColumn(string.Empty, 140);
			tbResult.AddColumn(StringsManager.GetString("Calibration_Reference"), 140);
			tbResult.AddColumn(StringsManager.GetString("Calibration_AcutalValue"), 140);
			// The label column reads Frequency(Hz) or Amplitude(V), chosen by comparing the
			// currentInfo reference.
			var unitStr = this.currentInfo == this.frequencyInfo ? string.Format("{0}(Hz)", StringsManager.GetString("Applications_PowerQuality_Frequency")) : string.Format("{0}(V)", StringsManager.GetString("Amplitude"));
			for (int i = 0; i < this.pointsCount; i++)
			{
				this.tbResult.AddRow(50, new string[] { (i + 1).ToString(), unitStr, nanStr, nanStr });
			}
			if (this.historyCal != null && this.historyCal.CalibrationPoints != null)
			{
				// Bounded by both the stored count and pointsCount; ActualsPoints is read at the
				// same index as CalibrationPoints.
				for (int i = 0; i < this.historyCal.CalibrationPoints.Length && i < this.pointsCount; i++)
				{
					if (!float.IsNaN(historyCal.CalibrationPoints[i]))
					{
						this.tbResult.SetCellText(i, 2, XmasCE.Conversion.TextConverter.Format(historyCal.CalibrationPoints[i], decimals, false));
					}

					if (!float.IsNaN(historyCal.ActualsPoints[i]))
					{
						this.tbResult.SetCellText(i, 3, XmasCE.Conversion.TextConverter.Format(historyCal.ActualsPoints[i], decimals, false));
					}
				}
			}
			this.tbResult.Invalidate();
			this.Invalidate();
		}
		/// <summary>
		/// Left button in Ready: after confirmation, clears the stored data for the current item on
		/// the device.
		/// </summary>
		private void RestoreCalibrationData()
		{
			if (GlobalPopupManager.ShowMessagePopup(
				StringsManager.GetString("Calibration_Msg_AskToResotre"),
				StringsManager.GetString("Services_Calibration"),
				MessageBoxButtons.OKCancel,
				MessageBoxIcon.Question) == DialogResult.OK)
			{
				// Reached only when the user confirms with OK; Cancel changes nothing.
				bool result = ElectricityS.Commands.ClearCalibrationData(Role, currentInfo.ItemId);

				if (result)
				{
					GlobalPopupManager.ShowMessagePopup(
						StringsManager.GetString("Calibration_Msg_RestoreSucceed"),
						StringsManager.GetString("Services_Calibration"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
					// On success the view falls back to placeholders and the date placeholder; on
					// failure nothing local changes.
					this.historyCal = null;
					this.FilltbResult();
                    this.lblTime.Text = DateTimeEx.FinalDateFormat;
				}
				else
				{
					Sound.Error();
					GlobalPopupManager.ShowMessagePopup(
						StringsManager.GetString("Calibration_Msg_RestoreFailed"),
						StringsManager.GetString("Services_Calibration"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
			}
		}
		/// <summary>
		/// Steps back one point. From the first point it leaves the run and returns to Ready;
		/// otherwise it sets the output to the previous point before touching the table, so a
		/// failed output leaves index, row and highlight unchanged.
		/// </summary>
		private void PreviousAction()
		{
			currentCalIndex--;

			if (currentCalIndex == -1)
			{
				// Unhook the only hooked row before hiding the table, so the table carries no
				// handler when the run ends.
				this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Visible = false;
				this.btnright.Size = new System.Drawing.Size(240, 60);
				this.btnright.Location = new System.Drawing.Point(240, 740);
				this.FilltbResult();
				this.State = CalibrationState.Ready;
			}
			else
			{
				if (!SetOutput(this.currentInfo.DefaultCalPoints[currentCalIndex]))
				{
					currentCalIndex++;
					return;
				}

				var row = this.CurrentTable.Rows[CurrentRow];
				// The row being left has both cells cleared, so it must be refilled before
				// NextAction passes it again. E.g. with 3 points at index 1, Prev clears row 1 and
				// moves to row 0; Next returns to row 1, and the following Next beeps until both
				// its cells are filled.
				this.CurrentTable.SetCellText(row[2], string.Empty, row[2].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
				this.CurrentTable.SetCellText(row[3], string.Empty, row[3].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
				this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				row = this.CurrentTable.Rows[--CurrentRow];
				this.CurrentTable.SetCellText(row[2], row[2].Text, row[2].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
				this.CurrentTable.SetCellText(row[3], row[3].Text, row[3].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
				// Removing before adding keeps exactly one subscription, even if the row was
				// already hooked.
				this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick += this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick += this.ESFrenquencySineCorrectForm_OnTableCellClick;
				CurrentTable.Update();
			}
		}
		/// <summary>
		/// Steps forward one point. The row being left must have text in both its reference and
		/// actual cells, and the output must accept the next point; otherwise the index is rolled
		/// back and nothing moves. Example with 3 points: from index 1, Next checks row 1, sets
		/// point 2 and highlights row 2; from index 2 it goes to Save.
		/// </summary>
		private void NextAction()
		{
			currentCalIndex++;
			if (currentCalIndex < this.pointsCount)
			{
				if (string.IsNullOrEmpty(this.CurrentTable.Rows[this.currentCalIndex - 1][2].Text) ||
					string.IsNullOrEmpty(this.CurrentTable.Rows[this.currentCalIndex - 1][3].Text))
				{
					Sound.Error();
					currentCalIndex--;
					return;
				}

				if (!SetOutput(this.currentInfo.DefaultCalPoints[currentCalIndex]))
				{
					currentCalIndex--;
					return;
				}

				// CurrentRow is post-incremented: the old row is unhighlighted and unhooked, then
				// the new row, now equal to currentCalIndex, is highlighted and hooked as in
				// PreviousAction.
				var row = this.CurrentTable.Rows[CurrentRow++];
				this.CurrentTable.SetCellText(row[2], row[2].Text, row[2].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
				this.CurrentTable.SetCellText(row[3], row[3].Text, row[3].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
				row[2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				row[3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				row = this.CurrentTable.Rows[CurrentRow];
				this.CurrentTable.SetCellText(row[2], row[2].Text, row[2].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
				this.CurrentTable.SetCellText(row[3], row[3].Text, row[3].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
				this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick += this.ESFrenquencySineCorrectForm_OnTableCellClick;
				this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick += this.ESFrenquencySineCorrectForm_OnTableCellClick;
				CurrentTable.Update();
				return;
			}
			// This is reached when the index passes the last row. The index is moved back to the
			// last row first, so if Save does not close the form it stays in step with CurrentRow.
			currentCalIndex--;
			this.Save();
		}

		/// <summary>
		/// Drives the source to a point: for the frequency item StartOutput on channel 0 with the
		/// value, for the amplitude item a sine ESFrequencyConfig built with ElectricUnit.Hz and
		/// the value, applied to channel 0. Returns false after an error beep when the device
		/// rejects it; callers then roll back their step.
		/// </summary>
		private bool SetOutput(double targetValue)
		{
			if (this.currentInfo == this.frequencyInfo)
			{
				if (!ChannelManager.Entity.StartOutput(0, targetValue))
				{
					Sound.Error();
					return false;
				}
			}
			else
			{
				var config = new SOLVIZA.Module.ChannelConfigs.ESFrequencyConfig(XmasCE.Application.Core.ElectricUnit.Hz, targetValue, SOLVIZA.Module.ChannelConfigs.ESWaveShape.Sine);
				if (!ChannelManager.Entity.CurrentChannels[0].SetConfig(config))
				{
					Sound.Error();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the record from the process table's first pointsCount rows, reference from column
		/// 2 and actual from column 3, stamped with the current time. Only when the device accepts
		/// it is a local record written and the form closed; a rejection beeps and leaves the run
		/// on the last row.
		/// </summary>
		private void Save()
		{
			// Purpose is Correction for the Source role and Calibration otherwise; the byte cast
			// of pointsCount keeps only its low 8 bits in an unchecked context.
			this.newCalData = new SOLVIZA.Module.Common.CalibrationData(currentInfo.ItemId, Role == CalibrationRole.Source ? (byte)DataPurpose.Correction : (byte)DataPurpose.Calibration, (byte)pointsCount, new float[pointsCount], new float[pointsCount], DateTime.Now);

			try
			{
				// Row i maps to stored point i; float.Parse reads with the current culture's
				// number format.
				for (int i = 0; i < pointsCount; i++)
				{
					// An empty or non-numeric cell makes float.Parse throw. The exception is
					// logged with an error beep, nothing is sent to the device and the form stays open.
					this.newCalData.CalibrationPoints[i] = float.Parse(this.CurrentTable.Rows[i][2].Text);
					this.newCalData.ActualsPoints[i] = float.Parse(this.CurrentTable.Rows[i][3].Text);
				}
                bool result = ElectricityS.Commands.SetCalibrationData(Role, newCalData);

                if (result)
                {
					CalibrationRecordManager.SaveElectricSCaliRecord(this.Role, currentInfo, newCalData);
                    this.CloseForm();
                } else Sound.Error();
			}
			catch (Exception e)
			{
				LogHelper.WriteInfo(typeof(short), "SAVE:" + e.Message + e.StackTrace);
				Sound.Error();
			}
		}

		/// <summary>
		/// Detaches the cell handler from rows 1 up to rowCount of both process tables, disposes
		/// and nulls all three tables so a repeated call skips them, then sets DialogResult to OK,
		/// which ends a ShowDialog call on this form.
		/// </summary>
		private void CloseForm()
		{
            if (this.tbFrequency != null)
            {
                for (int i = 1; i < rowCount; i++)
                {
                    this.tbFrequency.Rows[i][2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
                    this.tbFrequency.Rows[i][3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
                }
                this.tbFrequency.Visible = false;
                this.tbFrequency.Dispose();
                this.tbFrequency = null;
            }
            if (this.tbAmplitude != null)
            {
                for (int i = 1; i < rowCount; i++)
                {
                    this.tbAmplitude.Rows[i][2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
                    this.tbAmplitude.Rows[i][3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
                }
                this.tbAmplitude.Visible = false;
                this.tbAmplitude.Dispose();
                this.tbAmplitude = null;
            }
            if (this.tbResult != null)
			{
				this.tbResult.Visible = false;
				this.tbResult.Dispose();
				this.tbResult = null;
            }
            this.DialogResult = DialogResult.OK;
		}

        /// <summary>
        /// Starts a run for the selected item; the output is set to point 0 before anything else,
        /// so a failure leaves the Ready view untouched.
        /// </summary>
        private void Start()
		{
			if (!SetOutput(this.currentInfo.DefaultCalPoints[0]))
			{
				// SetOutput has already beeped, so a failure here beeps twice.
				Sound.Error();
				return;
			}
			// Reset from the defaults, replacing any stored PointCount used by the Ready view.
			pointsCount = currentInfo.DefaultCalPoints.Length;
			// The Checked toggle picks the table; the toggle handlers keep it in step with
			// currentInfo.
			if (this.btnFrequency.Checked)
			{
				this.InitialFrequencyProcessTable();
				this.CurrentTable = this.tbFrequency;
				this.decimals = 6;
			}
			else
			{
				this.InititialAmplitudePorcessTable();
				this.CurrentTable = this.tbAmplitude;
				// After the amplitude config applied by SetOutput, output on channel 0 is started
				// with a fixed value.
				SOLVIZA.UI.Base.ChannelManager.Entity.StartOutput(0, 10000d);
				// From here on, values are written with 3 decimals, in the result table too.
				// A frequency run sets it back to 6.
				this.decimals = 3;
			}
			// Sets currentCalIndex to 0 and highlights row 0 of the CurrentTable assigned just
			// above.
			this.State = CalibrationState.Calibrating;

			currentCalIndex = 0;
			this.CurrentRow = 0;
			// Only row 0 gets the handler here; NextAction and PreviousAction move it with the
			// highlight.
			this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
			this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick -= this.ESFrenquencySineCorrectForm_OnTableCellClick;
			this.CurrentTable.Rows[CurrentRow][2].OnTableCellClick += this.ESFrenquencySineCorrectForm_OnTableCellClick;
			this.CurrentTable.Rows[CurrentRow][3].OnTableCellClick += this.ESFrenquencySineCorrectForm_OnTableCellClick;
		}
		/// <summary>
		/// Left footer button: restore stored data in None or Ready, previous step during a run.
		/// </summary>
		private void btnleft_Tapped(object sender, EventArgs e)
		{
			switch (this.state)
			{
				case CalibrationState.None:
				case CalibrationState.Ready:
					this.RestoreCalibrationData();
					break;
				case CalibrationState.Calibrating:
				case CalibrationState.Complete:
					this.PreviousAction();
					break;
			}
		}

		/// <summary>
		/// Creates tbFrequency on first use and otherwise clears it, so every run starts with fresh
		/// rows: index, label, default point as reference, empty actual. It stays hidden until the
		/// Calibrating state shows it.
		/// </summary>
		private void InitialFrequencyProcessTable()
		{
			if (this.tbFrequency == null)
			{
				this.tbFrequency = new ucTable();
				this.tbFrequency.Location = new System.Drawing.Point(15, 200);
				this.tbFrequency.Size = new System.Drawing.Size(450, 500);
				this.tbFrequency.Parent = this;
			}
			this.tbFrequency.Clear();
			this.tbFrequency.AddColumn(StringsManager.GetString("PumpEfficiencyTest_Index"), 60);
			this.tbFrequency.AddColumn(string.Empty, 130);
			this.tbFrequency.AddColumn(string.Format("{0}(Hz)", StringsManager.GetString("Calibration_Reference")), 130);
			this.tbFrequency.AddColumn(string.Format("{0}(Hz)", StringsManager.GetString("Calibration_AcutalValue")), 130);
			this.tbFrequency.ColumnHead.Height=50;
			for (int i = 0; i < pointsCount; i++)
			{
				// Rows start with null texts; column 3 stays null, so NextAction refuses to leave
				// a row until an actual value is typed.
				this.tbFrequency.AddRow(60, new string[4]);
			}

			for (int i = 0; i < this.frequencyInfo.DefaultCalPoints.Length; i++)
			{
				this.tbFrequency.SetRowText(i, new string[] { (i + 1).ToString(), string.Format("{0}(Hz)", StringsManager.GetString("Applications_PowerQuality_Frequency")), this.frequencyInfo.DefaultCalPoints[i].ToString(), null }, this.tbFrequency.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor);
			}
			this.tbFrequency.Visible = false;
		}
		/// <summary>
		/// Same as InitialFrequencyProcessTable for the amplitude item, with volt headers and
		/// amplituteInfo's default points.
		/// </summary>
		private void InititialAmplitudePorcessTable()
		{
			if (this.tbAmplitude == null)
			{
				this.tbAmplitude = new ucTable();
				this.tbAmplitude.Location = new System.Drawing.Point(15, 200);
				this.tbAmplitude.Size = new System.Drawing.Size(450, 500);
				this.tbAmplitude.Parent = this;
			}
			this.tbAmplitude.Clear();
			this.tbAmplitude.AddColumn(StringsManager.GetString("PumpEfficiencyTest_Index"), 60);
			this.tbAmplitude.AddColumn(string.Empty, 130);
			this.tbAmplitude.AddColumn(string.Format("{0}(V)", StringsManager.GetString("Calibration_Reference")), 130);
			this.tbAmplitude.AddColumn(string.Format("{0}(V)", StringsManager.GetString("Calibration_AcutalValue")), 130);
			this.tbAmplitude.ColumnHead.Height=50;
			for (int i = 0; i < pointsCount; i++)
			{
				this.tbAmplitude.AddRow(60, new string[4]);
			}

			for (int i = 0; i < this.amplituteInfo.DefaultCalPoints.Length; i++)
			{
				this.tbAmplitude.SetRowText(i, new string[] { (i + 1).ToString(), string.Format("{0}(V)", StringsManager.GetString("Amplitude")), this.amplituteInfo.DefaultCalPoints[i].ToString(), null }, this.tbAmplitude.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor);
			}
			this.tbAmplitude.Visible = false;
		}

        /// <summary>
        /// Runs when a hooked cell of the current row is tapped. It opens a numeric box prefilled
        /// from the cell, or 0 when the text does not parse, as with an empty actual cell.
        /// </summary>
        private void ESFrenquencySineCorrectForm_OnTableCellClick(object sender, EventArgs e)
        {
            var tc = sender as TableCell;
            int colindex = tc.ColumnNumber - 1;
            bool isFreqy = this.CurrentTable == tbFrequency;
            // For frequency the box is bounded by the item's standard low and high limits for the
            // current point and shows 6 decimals in Hz; for amplitude a default box is used.
            using (NewNumericBox box = isFreqy ? new NewNumericBox(frequencyInfo.CalSTDLowLimits[currentCalIndex], frequencyInfo.CalSTDHighLimits[currentCalIndex], 6, XmasCE.Application.Core.ElectricUnit.Hz.Name) : new NewNumericBox())
            {
                float defaultValue = 0;
                box.Title = this.CurrentTable.Rows[tc.RowNumber][1].Text;
                try
                {
                    box.Value = double.Parse(tc.Text);
                }
                catch
                {
                    box.Value = defaultValue;
                }
                box.TextSelected = true;
                if (box.ShowDialog() == DialogResult.OK)
                {
                    // For ColumnNumber 2 the typed value is applied to the output first; if the
                    // device rejects it the cell keeps its old text.
                    if (tc.ColumnNumber == 2)
                    {
                        if (isFreqy)
                        {
                            if (!SOLVIZA.UI.Base.ChannelManager.Entity.StartOutput(0, box.Value))
                            {
                                Sound.Error();
                                return;
                            }
                        }
                        else
                        {
                            SOLVIZA.Module.ChannelConfigs.ESFrequencyConfig config = new SOLVIZA.Module.ChannelConfigs.ESFrequencyConfig(XmasCE.Application.Core.ElectricUnit.Hz, box.Value, SOLVIZA.Module.ChannelConfigs.ESWaveShape.Sine);
                            if (!SOLVIZA.UI.Base.ChannelManager.Entity.CurrentChannels[0].SetConfig(config))
                            {
                                Sound.Error();
                                return;
                            }
                        }
                        // Stored as the point's target in currentInfo's default points, which
                        // PreviousAction reads at this index when setting the output again.
                        this.currentInfo.DefaultCalPoints[currentCalIndex] = box.Value;
                    }

                    // The entered value is shown with the current decimals (6, or 3 during an
                    // amplitude run). Save later parses this text, so the stored value has that
                    // precision.
                    var reval = TextFormat.Format((float)box.Value, decimals);
                    this.CurrentTable.SetCellText(tc, reval, this.CurrentTable.ForeColor);
                }
            }
        }
	}
}
