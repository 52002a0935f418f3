/*
 * Runs a step-by-step calibration of the current clamp module's active range in a touch form that
 * ends through its DialogResult. The constructor picks the reference defaults and limits for that
 * range, builds the tables and buttons, and then enters the Ready state, whose setter loads the
 * stored calibration record into the result table. In Ready, the right button switches the module
 * to the range and enters Calibrating. There, each row shows a live reading pushed by the module's
 * process-value event, Next captures it into a new record and Previous steps back. After the last
 * row, Save sends the record to the module, and closing the form resends the range and detaches
 * the event handler.
 */
#region Using Directives

using System;





using System.Collections.Generic;

using System.Linq;

using System.Text;

using System.Windows.Forms;
using System.Drawing;


using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.OS;

using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Module.Common;

#endregion

namespace SOLVIZA.UI.Base.SelfCalibration
{
    public class CurrentClampSelfCalibratorForm : ucForm
    {       
        #region Fields
        /// <summary>
        /// Placeholder text for result cells that have no stored value, including stored NaN
        /// points.
        /// </summary>
        private const string nanStr = "----";
        private const string nullTime = "------";
        private ucTitleBar titleBar;
        /// <summary>
        /// Module that supplies the range, the commands and the live readings; it is set once in
        /// the constructor.
        /// </summary>
        private CurrentClampModule CC;

        private CalibrationState state = CalibrationState.None;
        private ucLabel lblTime;
        private ucTable tbResult;
        private ucTable tbProcess;
        private ucButton btnleft;
        private ucButton btnright;
        /// <summary>
        /// Stored record shown in the Ready view; it is null when the module returned none or when
        /// its data type is filtered out for this role.
        /// </summary>
        CalibrationData historyCal = null;
        /// <summary>
        /// Record being built during Calibrating; it is recreated each time that state is entered,
        /// and column 1 edits and captured readings are written into its arrays.
        /// </summary>
        CalibrationData newCalData = null;
        
        byte _itemID = 0;
        /// <summary>
        /// Number of decimals used for every value formatted in both tables.
        /// </summary>
        int decimals = 3;
        CalibrationRole role;
        /// <summary>
        /// Gate for the live-reading handler; it is true only while a row is active and awaiting
        /// capture, so readings are ignored between steps and after the last row.
        /// </summary>
        bool refreshProcessValue = false;
        double CaltoStandarlimit = 0;
        /// <summary>
        /// Row count of both tables; it comes from the stored record in Ready and from the default
        /// points in Calibrating.
        /// </summary>
        int pointsCount = 5;
        /// <summary>
        /// Row being measured; it equals pointsCount once every row has been captured, which is the
        /// Save step.
        /// </summary>
        int currentCalIndex = -1;
        byte CalItemId = 0;
        CalibrationItemInfo CaliItemInfo = null;

        /// <summary>
        /// Per-row default points for the current run, also used as the fallback value when a
        /// reference cell cannot be parsed.
        /// </summary>
        List<double> CalPoints = new List<double>();
        string UnitStr = "";
        /// <summary>
        /// Latest reading from the module; it starts as NaN and is only updated while
        /// refreshProcessValue is true.
        /// </summary>
        double CurrentValue = double.NaN;
        private global::System.ComponentModel.IContainer components = null;
        #endregion Field

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();         
            this.SuspendLayout();
            //
            // titleBar
            //
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.MediumRefresh;
            this.titleBar.TabIndex = 1;
            //     
            // SelfCalibratorForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);           
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CurrentClampSelfCalibratorForm";
            this.Text = "CurrentClampSelfCalibratorForm";
            this.ResumeLayout(false);
        }

        #region Properties
        private CalibrationRole Role
        {
            get { return role; }
            set { role = value; }

        }

        public string Title { set { titleBar.Title = value; } }

        /// <summary>
        /// Sets the State.
        /// </summary>
        /// 

        private CalibrationState State
        {
            set
            {
                // The field is stored before the switch, so state checks in handlers see the new
                // state even for values with no layout case.
                state = value;
                switch (value)
                {
                    case CalibrationState.Ready:

                        btnleft.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.Reset;
                        btnright.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.Run;
                        btnleft.Visible = true;
                        // Only the Sensor role gets the restore button; other roles get a single
                        // full-width Run button across the 480-pixel bottom bar.
                        if (Role != CalibrationRole.Sensor)
                        {
                            btnleft.Visible = false;
                            btnright.Size = new Size(480, 80);
                            btnright.Location = new Point(0, 720);
                        }
                        tbProcess.Visible = false;
                        tbResult.Visible = true;
                        lblTime.Visible = true;
                        // Reloads the stored record every time Ready is entered, so returning from
                        // Calibrating shows the module's current data.
                        CC.CClampCommands.GetCalibrationData(Role, CalItemId, out historyCal);
                        if (historyCal != null)
                        {

                            // Drops records this role must not show as history: FactoryCalG for
                            // every role, BackupFactoryCalG for Sensor, and BackupUserCalG for
                            // TransmitAI and TransmitAO.
                            if (historyCal.DataType == (byte)CalibrationDataTypeEnum.FactoryCalG)
                                historyCal = null;
                            else if (historyCal.DataType == (byte)CalibrationDataTypeEnum.BackupFactoryCalG && Role == CalibrationRole.Sensor)
                                historyCal = null;
                            else if (historyCal.DataType == (byte)CalibrationDataTypeEnum.BackupUserCalG && (Role == CalibrationRole.TransmitAI || Role == CalibrationRole.TransmitAO))
                                historyCal = null;

                        }

                        if (historyCal != null)
                        {

                            // The result table takes its row count from the stored record, so a
                            // record with a different point count still lines up.
                            pointsCount = historyCal.PointCount;
                            lblTime.Text = historyCal.CalibrationDate.ToString(DateTimeEx.FinalDateFormat);
                        }
                        else
                        {
                            // With no usable record, the label shows the date format pattern
                            // itself as a blank-date placeholder.
                            lblTime.Text = DateTimeEx.FinalDateFormat;
                        }
                        FilltbResult();
                        break;

                    case CalibrationState.Calibrating:
                        tbResult.Visible = false;
                        lblTime.Visible = false;
                        btnleft.Visible = true;
                        tbProcess.Visible = true;
                        // Splits the bottom bar back into two 239-pixel buttons with a 2-pixel
                        // gap, undoing the widened layout from Ready.
                        btnright.Size = new Size(239, 80);
                        btnright.Location = new Point(241, 720);
                        btnleft.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.PrevStep;
                        btnright.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.NextStep;

                        // Every run restarts at the first row with a freshly built table and
                        // record.
                        currentCalIndex = 0;
                        Measure_InittbProcessAndNewData();

                        // Detaching before attaching keeps the handler from being attached twice
                        // when Calibrating is entered again after stepping back to Ready.
                        CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
                        CC.OnProcessValueChanged += CurrentChannel_OnProcessValueChanged;

                        // Highlights all three cells of the active row.
                        for (int i = 0; i < 3; i++)
                        {
                            TableCell c = tbProcess[currentCalIndex][i];
                            tbProcess.SetCellText(c, c.Text, c.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
                        }
                        refreshProcessValue = true;
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion

        #region Method

        #region Common

        public CurrentClampSelfCalibratorForm(CalibrationRole role, CurrentClampModule cc)
        {
            InitializeComponent();

            this.Role = role;
            this.CC = cc;
            // The calibration item is the module's range at the time the form opens; both this id
            // and CalItemId, taken from the item info, are used in later commands.
            this._itemID = CC.CurrentRange;
            switch (_itemID)
            {
                // Only these two ranges get item info; each supplies the unit, default points and
                // reference limit arrays used by the tables and editors.
                case (Byte)CurrentClampRangeModule.Range25:
                    CaliItemInfo = new CalibrationItemInfo(cc, _itemID, "mA", ElectricUnit.mA, 2,
                        new double[] { 4, 20 },
                        new double[] { 0, 20 },
                        new double[] { 4, 25 });
                    break;
                case (Byte)CurrentClampRangeModule.Range100:
                    CaliItemInfo = new CalibrationItemInfo(cc, _itemID, "mA", ElectricUnit.mA, 2,
                        new double[] { 0, 100 },
                        new double[] { 0, 95 },
                        new double[] { 4, 100 });
                    break;
                default:
                    break;
            }
            // Caches values from the item info so later steps read them from fields.
            this.CalItemId = CaliItemInfo.ItemId;
            this.CaltoStandarlimit = CaliItemInfo.CalPointsLimit;
            this.UnitStr = CaliItemInfo.CaliItemUnit.Name;
            this.pointsCount = CaliItemInfo.DefaultCalPoints.Length;

            this.SuspendLayout();
            //
            // Title
            //
            titleBar.Style = TitleBarStyle.Input;
            // The title shows the full span of the selected range, and any range other than
            // Range25 gets the 100 mA text.
            titleBar.Title = _itemID == (Byte)CurrentClampRangeModule.Range25 ? "(-25~25)mA" : "(-100~100)mA";
            // Keeps the title-bar button from setting a dialog result itself, so LeftButton_Tapped
            // decides whether the form closes.
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += LeftButton_Tapped;
            //
            // tbResult
            //
            #region tbResult(History)
            tbResult = new ucTable();
            tbResult.Location = new System.Drawing.Point(0, 200);

            tbResult.Size = new System.Drawing.Size(480, 400);
            tbResult.ColumnHeadAlwaysVisible = true;
            tbResult.ColumnHeadHeight = 70;
            #endregion
            //
            // tbProcess
            //
            #region tbProcess
            tbProcess = new ucTable();
            tbProcess.Size = new System.Drawing.Size(480, 450);
            tbProcess.Location = new Point(0, 200);
            tbProcess.Visible = false;
            tbProcess.ColumnHeadAlwaysVisible = true;
            tbProcess.ColumnHeadHeight = 90;
            #endregion
            //
            // lblTime
            //
            #region lblTime
            lblTime = new ucLabel();
            lblTime.Size = new System.Drawing.Size(300, 40);
            lblTime.Location = new Point(180, 660);
            lblTime.Text = DateTimeEx.FinalDateFormat;
            #endregion
            //
            // btnleft,btnright
            //
            #region btnleft
            btnleft = new ucButton();
            btnleft.Size = new System.Drawing.Size(239, 80);
            btnleft.Location = new Point(0, 720);

            btnleft.Tapped += btnleft_Tapped;
            #endregion

            #region btnright
            btnright = new ucButton();
            btnright.Size = new System.Drawing.Size(239, 80);
            btnright.Location = new Point(241, 720);
            btnright.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.Run;
            btnright.Tapped += btnright_Tapped;
            #endregion

            this.Controls.Add(this.tbProcess);
            this.Controls.Add(this.tbResult);
            this.Controls.Add(this.lblTime);
            this.Controls.Add(this.btnleft);
            this.Controls.Add(this.btnright);
            // Ready is entered only after all controls exist, because the State setter changes the
            // buttons, tables and label and reads the stored record.
            this.State = CalibrationState.Ready;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Handles the OnTap event of the ucButton_Left control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            // Outside Ready a run may be in progress, so the user must confirm aborting; choosing
            // Cancel keeps the form open.
            if (state != CalibrationState.Ready)
            {
                if (DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(
                    Resources.StringsManager.GetString("Calibration_Msg_AskToAbort"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    return;
            }
            base.DialogResult = DialogResult.Cancel;
        }

        private void btnleft_Tapped(object sender, EventArgs e)
        {
            // The left button steps back while measuring; in Ready it offers to restore the
            // module's calibration data.
            if (state == CalibrationState.Calibrating || state == CalibrationState.Complete)
            {
                btnPrevious();
            }
            else
            {
                if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    bool bSucc;
                    bSucc = bSucc = CC.CClampCommands.RestoreCalibrationData(this.Role, this._itemID);
                    // After a successful restore, the result table is redrawn with placeholders
                    // only and the date is blanked; a failure leaves the view unchanged and plays
                    // the error sound.
                    if (bSucc)
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        this.historyCal = null;
                        FilltbResult();
                        this.lblTime.Text = DateTimeEx.FinalDateFormat;
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        private void btnright_Tapped(object sender, EventArgs e)
        {
            btnStartNext();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Resends the module's range on close, including when the user cancels, and warns if
            // the command fails.
            if (!this.CC.CClampCommands.SetRange(this.CC.CurrentRange))
            {
                GlobalPopupManager.ShowMessagePopup(Resources.StringsManager.GetString("Calibration_Msg_SwitchRangeFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Detaches the handler so the module no longer calls into a closed form.
            CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
            base.OnClosing(e);
        }

        private void FilltbResult()
        {
            // Rebuilds the table from scratch: two 240-pixel columns, pointsCount placeholder
            // rows, and then the stored values.
            tbResult.Clear();
            this.tbResult.Visible = true;

            //col
            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 240);
            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 240);

            //rows
            for (int i = 0; i < pointsCount; i++)
            {
                tbResult.AddRow(50, new string[] { nanStr, nanStr });
            }
            if (historyCal != null && historyCal.CalibrationPoints != null)
            {
                // Fills at most pointsCount rows; NaN entries keep the placeholder.
                for (int i = 0; i < historyCal.CalibrationPoints.Length && i < pointsCount; i++)
                {
                    if (!float.IsNaN(historyCal.CalibrationPoints[i]))
                    {
                        tbResult.SetCellText(i, 0, TextConverter.Format(historyCal.CalibrationPoints[i], decimals, true));
                    }
                    if (!float.IsNaN(historyCal.ActualsPoints[i]))
                    {
                        tbResult.SetCellText(i, 1, TextConverter.Format(historyCal.ActualsPoints[i], decimals, true));
                    }
                }
            }
        }
        #endregion Common

        #region Measurement

        private void Measure_InittbProcessAndNewData()
        {
            // Resets to the item's defaults, so a stored record's point count does not carry into
            // the new run.
            this.pointsCount = CaliItemInfo.DefaultCalPoints.Length;
            // ToList makes a new list, so CalPoints can change without touching the item info's
            // array.
            this.CalPoints = CaliItemInfo.DefaultCalPoints.ToList();


            // Actual values start at zero and are filled in row by row by btnStartNext.
            double[] initActualValues = new double[pointsCount];
            // Sensor runs produce a BackupUserCalG record and all other roles a BackupFactoryCalG
            // record; the reference points start as the defaults.
            this.newCalData = new CalibrationData(CalItemId,
                (byte)(Role == CalibrationRole.Sensor ? CalibrationDataTypeEnum.BackupUserCalG : CalibrationDataTypeEnum.BackupFactoryCalG),
                (byte)pointsCount,
                CalPoints.ToArray(),
                initActualValues,
                DateTime.Now);
            tbProcess.Clear();
            //col
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_CalPoint"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 160);
            //rows
            for (int i = 0; i < pointsCount; i++)
            {

                string strPoint = TextConverter.Format(CalPoints[i], decimals, false);
                string strPiont = TextConverter.Format(newCalData.CalibrationPoints[i], decimals, false);
                // Only the first two columns get text here; column 2 is later filled by the live
                // reading and the captured value.
                tbProcess.AddRow(50, new string[] { strPoint, strPiont });

                // Only the reference column is editable, marked by the edit icon; detaching first
                // prevents duplicate click handlers.
                tbProcess[i][1].Image = SOLVIZA.Resources.ImagesManager.General.EditSmall;
                tbProcess[i][1].OnTableCellClick -= Measure_OnTableCellClick;
                tbProcess[i][1].OnTableCellClick += Measure_OnTableCellClick;
            }
        }

        /// <summary>
        /// Hanldes the click on the default or standard value in the table.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Measure_OnTableCell_DefaultStandardClick(object sender, EventArgs e)
        {
            TableCell tc = sender as TableCell;
            int rowIndex = tc.RowNumber;

            double DefaultValue = CaliItemInfo.DefaultCalPoints[rowIndex];
            double min = DefaultValue - CaltoStandarlimit;
            double max = DefaultValue + CaltoStandarlimit;
            using (NewNumericBox numBox = new NewNumericBox(min, max, decimals, UnitStr))
            {
                numBox.Title = StringsManager.GetString("Calibration_CalPoint");
                try
                {
                    numBox.Value = double.Parse(tc.Text);

                }
                catch
                {
                    numBox.Value = DefaultValue;
                }
                numBox.TextSelected = true;
                if (numBox.ShowDialog() == DialogResult.OK)
                {
                    CalPoints[rowIndex] = (Single)numBox.Value;
                    tbProcess.SetCellText(rowIndex, 0, TextConverter.Format(CalPoints[rowIndex], decimals, false));
                }
            }
        }

        /// <summary>
        /// Lets the user enter the reference actually applied for a row, bounded by that row's low
        /// and high limits from the item info.
        /// </summary>
        private void Measure_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell tc = sender as TableCell;
            int rowIndex = tc.RowNumber;
            double min = CaliItemInfo.CalSTDLowLimits[rowIndex];
            double max = CaliItemInfo.CalSTDHighLimits[rowIndex];
            using (NewNumericBox numBox = new NewNumericBox(min, max, decimals, UnitStr))
            {
                double oldValue;
                oldValue = CalPoints[rowIndex];
                numBox.Title = StringsManager.GetString("Calibration_Reference");
                try
                {
                    // The cell text is the starting value; if it does not parse, the row's default
                    // point is used instead.
                    numBox.Value = double.Parse(tc.Text);
                }
                catch
                {
                    numBox.Value = oldValue;
                }
                numBox.TextSelected = true;
                if (numBox.ShowDialog() == DialogResult.OK)
                {
                    // The value is stored as a single-precision float in the new record, and the
                    // cell is reformatted with 3 decimals.
                    newCalData.CalibrationPoints[rowIndex] = (Single)numBox.Value;
                    tbProcess.SetCellText(rowIndex, 1, TextConverter.Format(newCalData.CalibrationPoints[rowIndex], decimals, false));

                }
            }
        }

        private void btnPrevious()
        {
            // Pauses live updates so the handler does not write into a row while the highlight
            // moves.
            refreshProcessValue = false;
            // Stepping back from the first row leaves the run: the handler is detached and Ready
            // reloads the stored record.
            if (currentCalIndex == 0)
            {
                CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;

                State = CalibrationState.Ready;
            }
            else
            {
                // At the Save step no row is active, so only the right button's image is returned
                // from Save to Next.
                if (currentCalIndex == pointsCount)
                {
                    btnright.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.NextStep;
                }
                else
                {
                    // Clears the uncaptured live reading from the row being left and removes its
                    // highlight.
                    tbProcess.SetCellText(currentCalIndex, 2, "");
                    for (int i = 0; i < 3; i++)
                    {
                        TableCell c = tbProcess[currentCalIndex][i];
                        tbProcess.SetCellText(c, c.Text, c.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
                    }
                }
                // The previous row becomes active again, and its edit icon and click handler,
                // removed at capture, are restored so its reference can be changed. Its earlier
                // reading stays in the record until Next captures a new one.
                currentCalIndex--;
                for (int i = 0; i < 3; i++)
                {
                    TableCell c = tbProcess[currentCalIndex][i];
                    tbProcess.SetCellText(c, c.Text, c.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
                }
                tbProcess[currentCalIndex][1].Image = SOLVIZA.Resources.ImagesManager.General.EditSmall;
                tbProcess[currentCalIndex][1].OnTableCellClick -= Measure_OnTableCellClick;
                tbProcess[currentCalIndex][1].OnTableCellClick += Measure_OnTableCellClick;
                refreshProcessValue = true;
            }
        }

        private void btnStartNext()
        {
            // From Ready, the module is switched to the item's range before measuring starts.
            if (state == CalibrationState.Ready)
            {
                this.CC.CClampCommands.SetRange(_itemID);
                State = CalibrationState.Calibrating;
            }
            else
            {
                refreshProcessValue = false;
                // When every row is captured, the right button shows Save, and tapping it saves
                // directly.
                if (currentCalIndex >= pointsCount)
                {
                   
                    Save();
                    return;
                }

                // Captures the latest reading; if no reading has arrived since the form opened,
                // NaN is stored and shown.
                double actualValue = CurrentValue;
                 newCalData.ActualsPoints[currentCalIndex] = NumericConverter.ConvertToFloat(actualValue);
                tbProcess.SetCellText(currentCalIndex, 2,
                     TextConverter.Format(actualValue, decimals, false));

                // Locks the captured row's reference by removing the edit icon and its click
                // handler.
                tbProcess[currentCalIndex][1].OnTableCellClick -= Measure_OnTableCellClick;
                tbProcess[currentCalIndex][1].Image = null;
                for (int i = 0; i < 3; i++)
                {
                    TableCell c = tbProcess[currentCalIndex][i];
                    tbProcess.SetCellText(c, c.Text, c.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
                }

                currentCalIndex++;

                // After the last capture, the user is asked to save. Declining leaves the form at
                // the Save step, where the right button, now showing Save, or the left button,
                // which steps back, continue the run. Live updates stay off here.
                if (currentCalIndex >= pointsCount)
                {
                    if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(
                        StringsManager.GetString("Calibration_Msg_AskToSave"),
                        StringsManager.GetString("Services_Calibration"),
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        Save();
                    }
                    btnright.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.Save;
                    return;
                }      
                // Moves the highlight to the next row and resumes live updates for it.
                for (int i = 0; i < 3; i++)
                {
                    TableCell c = tbProcess[currentCalIndex][i];
                    tbProcess.SetCellText(c, c.Text, c.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
                }
                refreshProcessValue = true;
            }
        }

        #endregion

        #endregion

     

        #region CurrentChannel_OnProcessValueChanged

        private void CurrentChannel_OnProcessValueChanged(IChannel sender)
        {
            // The event may be raised off the UI thread, so the cell update is marshalled through
            // UIHelper.UIThread.
            UIHelper.UIThread(this, delegate
            {
                if (refreshProcessValue)
                {
                    // Column 2 of the active row shows the live value, in the alarm color when
                    // IsExceed reports it outside tolerance of that row's reference.
                    TableCell cell = this.tbProcess[this.currentCalIndex, 2];
                    CurrentValue = CC.SensorRawVar.Value;
                    // The reading is passed as setPoint and the row's reference as measureValue.
                    bool reading = IsExceed(CurrentValue, newCalData.CalibrationPoints[this.currentCalIndex]);
                    tbProcess.SetCellText(cell, TextConverter.Format(CurrentValue, decimals),
                    reading ? ThemesManager.Theme.AlarmTextClr : TableCell.ActiveForeColor);
                }
            });
        }

        /// <summary>
        /// During Calabrating to see whether the reading value is acceptable.
        /// </summary>
        private bool IsExceed(double setPoint, double measureValue)
        {
            if (Double.IsNaN(setPoint) || Double.IsInfinity(setPoint) || Double.IsNaN(measureValue)
                || Double.IsInfinity(measureValue))
                return true;
            if (System.Math.Abs(setPoint - measureValue) > measureValue * 0.1)
                return true;

            return false;
        }
        #endregion

        #region Save
        private void Save()
        {
            // The record is stamped with the save time instead of the time the run began.
            newCalData.CalibrationDate = DateTime.Now;
            bool bSucc = false;
            bSucc = CC.CClampCommands.SetCalibrationData(Role, newCalData);
            if (bSucc)
            {
                // On success, setting DialogResult ends the form. On failure a warning is shown
                // and the form stays at the Save step, so the user can try again.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion Save

        #region Private Enums

        /// <summary>
        /// btnleft_Tapped treats Complete like Calibrating; the transitions shown move only between
        /// Ready and Calibrating.
        /// </summary>
        private enum CalibrationState
        {
            None,
            Ready,
            Calibrating,
            Complete
        }
        #endregion
    }
}
