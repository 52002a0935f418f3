/*
 * Runs a step-by-step calibration of a current output module's mA output and stores the result for
 * the caller's role. The State setter switches the screen between two views. The result view shows
 * stored data, filtered by role. In the process view the bottom buttons move currentCalIndex
 * through the points, drive the module's output to each point and make only that row's reference
 * and actual cells editable. Stepping past the last point leads to Save, which parses the table
 * into new data, writes it to the module, records it and closes with OK, and OnClosing stops all
 * outputs whichever way the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.CurrentOutput;
using SOLVIZA.Resources;
using static SOLVIZA.Module.Pressure.ExternalModules;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Calibration.Calibration.ExtClamp
{
    public partial class MultiOutputCaliForm : ucForm
    {
        /// <summary>
        /// Placeholder for result cells with no stored value, which is every cell when no history
        /// is shown.
        /// </summary>
        const String nanStr = "----";
        const String nullTime = "------";
        SOLVIZA.Module.CurrentOutput.CurrentOutputModule CO;

        /// <summary>
        /// Digit count taken from the module, used for every value formatted into both tables and
        /// for the numeric entry box.
        /// </summary>
        int decimals;

        #region UI

        private ucLabel lblTime;
        private ucTable tbResult;
        private ucTable tbProcess;
        private ucButton btnleft;
        private ucButton btnright;

        #endregion

        private double CaltoStandarlimit;

        /// <summary>
        /// Row count of both tables: set from the item's default points, replaced by the stored
        /// point count when history is shown, and reset to the default count when a run starts.
        /// </summary>
        private int pointsCount;
        /// <summary>
        /// Active row of the process table, from 0 to pointsCount; the value pointsCount means
        /// every point is done and the right button saves.
        /// </summary>
        private int currentCalIndex;
        private byte CalItemId;
        private CalibrationItemInfo CaliItemInfo;
        /// <summary>
        /// Stored calibration shown in the result view, or null when none exists or the role filter
        /// in the Ready state hides it.
        /// </summary>
        private CalibrationData historyCal;
        private CalibrationData newCalData;
        private List<double> CalPoints;
        private string UnitStr;

        /// <summary>
        /// Backing field read by the button handlers; the State property writes it and also runs
        /// the matching screen setup.
        /// </summary>
        private CalibrationState state;
        CalibrationRole bu;

        private CalibrationRole Role
        {
            get { return bu; }
            set { bu = value; }
        }


        /// <summary>
        /// The current output module's calibration, item 0 (the one Save writes), over its
        /// (0~25)mA output with the points and reference limits of the current clamp's mA item,
        /// whose Cppi codes the module shares.
        /// </summary>
        public MultiOutputCaliForm(CalibrationRole role, CurrentOutputModule channel)
        {
            InitializeComponent();
            this.Role = role;
            this.CO = channel;
            // Everything later read from CaliItemInfo (default points, per-point entry limits,
            // unit and item id) comes from this one item, and reference edits write back into its
            // default points.
            this.CaliItemInfo = new CalibrationItemInfo(channel, 0, channel.RangeText, ElectricUnit.mA, 2.0, new double[] { 4.0, 20.0 }, new double[] { 0.0, 20.0 }, new double[] { 4.0, 25.0 });
            this.CalItemId = CaliItemInfo.ItemId;
            this.CaltoStandarlimit = CaliItemInfo.CalPointsLimit;
            this.UnitStr = CaliItemInfo.CaliItemUnit.Name;
            this.decimals = channel.Decimals;
            this.pointsCount = CaliItemInfo.DefaultCalPoints.Length;

            // With DialogResult None the back arrow no longer closes the form by itself;
            // LeftButton_Tapped decides, asking first while a calibration is under way.
            this.titleBar.LeftButton.DialogResult = DialogResult.None;
            this.titleBar.LeftButton.Tapped += new EventHandler(this.LeftButton_Tapped);
            // Swaps the title bar's own home handler for HomeButton_Tapped, which confirms and
            // then calls that same handler, so going home happens once and only after
            // confirmation.
            this.titleBar.HomeButton.Tapped -= this.titleBar.btnHome_Tapped;
            this.titleBar.HomeButton.Tapped += new EventHandler(this.HomeButton_Tapped);
            // Creates the time label, both tables and the two bottom buttons and hands them back
            // through the out parameters; the State setter below needs them to exist.
            CalibrationScreen.AddControls(this, 480, new EventHandler(this.btnleft_Tapped), new EventHandler(this.btnright_Tapped),
                out this.lblTime, out this.tbResult, out this.tbProcess, out this.btnleft, out this.btnright);
            // Opens in the result view, which loads and shows stored data.
            this.State = CalibrationState.Ready;
        }

        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }

        private CalibrationState State
        {
            set
            {
                state = value;
                // Ready and Calibrating rebuild the screen; Complete only records the value.
                switch (value)
                {
                    case CalibrationState.Ready:
                        InterceptHomeKey = false;

                        btnleft.Image = Resources.ImagesManager.BottomWhiteButton.Reset;
                        btnright.Image = Resources.ImagesManager.BottomWhiteButton.Run;
                        btnleft.Visible = true;
                        // Only an Operator keeps the Reset button in this view; other roles get a
                        // single full-width Run button.
                        if (this.Role != CalibrationRole.Operator)
                        {
                            this.btnleft.Visible = false;
                            this.btnright.Size = new System.Drawing.Size(480,80);
                            this.btnright.Location = new System.Drawing.Point(0, 720);
                        }

                        tbProcess.Visible = false;
                        tbResult.Visible = true;
                        lblTime.Visible = true;
                        // After reading, data the role may not see is dropped: OEM data for every
                        // role, Factory data for an Operator, User data for Service and Admin. For
                        // example, an Admin whose stored data is User type gets an all-placeholder
                        // table.
                        CO.Commands.GetCalibrationData(this.Role, this.CalItemId, out historyCal);
                        if (historyCal != null)
                        {
                            if (historyCal.DataType == (byte)CalibrationType.OEM)
                                historyCal = null;
                            else if (historyCal.DataType == (byte)CalibrationType.Factory && this.Role == CalibrationRole.Operator)
                                historyCal = null; //Operator will not show factory data
                            else if (historyCal.DataType == (byte)CalibrationType.User
                                && (this.Role == CalibrationRole.Service || this.Role == CalibrationRole.Admin))
                                historyCal = null; //Service & Admin will not show user data
                        }

                        if (historyCal != null)
                        {
                            // Result rows follow the stored point count, which may differ from the
                            // default count.
                            pointsCount = historyCal.PointCount;
                            lblTime.Text = (historyCal.CalibrationDate.ToString(DateTimeEx.FinalDateFormat));
                        }
                        else
                        {
                            // With nothing stored to show, the date format pattern text itself
                            // stands where a date would be.
                            lblTime.Text = (DateTimeEx.FinalDateFormat);
                        }

                        FilltbResult();
                        break;

                    case CalibrationState.Calibrating:
                        // The output is driven to the first point before the view changes; on
                        // failure only the state field goes back to Ready and the view is left as
                        // it was.
                        if (!CO.StartOutput(CaliItemInfo.DefaultCalPoints[0], true))
                        {
                            Sound.Error();
                            state = CalibrationState.Ready;
                            break;
                        }

                        InterceptHomeKey = true;

                        tbResult.Visible = false;
                        lblTime.Visible = false;
                        btnleft.Visible = true;
                        tbProcess.Visible = true;
                        // The right button returns to half width because in this state the left
                        // button is Prev for every role.
                        this.btnright.Size = new System.Drawing.Size(239,80);
                        this.btnright.Location = new System.Drawing.Point(241,720);
                        btnleft.Image = Resources.ImagesManager.BottomWhiteButton.PrevStep;
                        btnright.Image = Resources.ImagesManager.BottomWhiteButton.NextStep;

                        currentCalIndex = 0;
                        Measure_InittbProcessAndNewData();

                        // Highlights all three cells of row 0 as the active step;
                        // Measure_InittbProcessAndNewData has already made its value cells
                        // editable.
                        for (int i = 0; i < 3; i++)
                        {
                            TableCell tableCell = tbProcess[currentCalIndex][i];
                            tbProcess.SetCellText(tableCell, tableCell.Text, tableCell.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                        }

                        break;
                    case CalibrationState.Complete:
                        break;
                }
            }
        }

        void HomeButton_Tapped(object sender, EventArgs e)
        {
            // While calibrating, Cancel in the abort popup keeps the form open and the run going.
            if (state != CalibrationState.Ready)
            {
                if (System.Windows.Forms.DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(
                    StringsManager.GetString("Calibration_Msg_AskToAbort"), StringsManager.GetString("Services_Calibration"),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }

            // Stops intercepting the home key, then passes the tap to the title bar handler that
            // the constructor detached.
            InterceptHomeKey = false;
            titleBar.btnHome_Tapped(sender, e);
        }

        void LeftButton_Tapped(object sender, EventArgs e)
        {
            // The popup appears only outside Ready; setting DialogResult to Cancel then closes the
            // form, and OnClosing stops the outputs.
            if (state != CalibrationState.Ready)
            {
                if (System.Windows.Forms.DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(
                    StringsManager.GetString("Calibration_Msg_AskToAbort"), StringsManager.GetString("Services_Calibration"),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }

            //Abort,closing action
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            return;
        }

        void btnleft_Tapped(object sender, EventArgs e)
        {
            // In Ready the left button is Reset: after confirmation the module restores this
            // item's data for the role, and the shown history and date are cleared.
            if (state == default(CalibrationState) || state == CalibrationState.Ready)
            {
                if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                {
                    bool result = this.CO.Commands.RestoreCalibrationData(Role, CaliItemInfo.ItemId);
                    if (result == true)
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                        historyCal = null;
                        FilltbResult();
                        lblTime.Text = (DateTimeEx.FinalDateFormat);
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            else //calibrating
            {
                // An index equal to pointsCount means the last forward tap set the Save image, so
                // stepping back puts NextStep back.
                if (currentCalIndex == pointsCount)
                {
                    btnright.Image = Resources.ImagesManager.BottomWhiteButton.NextStep;
                }

                //Prev,back action
                if (currentCalIndex == 0)//go back to ready page
                {
                    // From the first point, Prev leaves the run and returns to the result view.
                    FilltbResult();
                    State = CalibrationState.Ready;
                }
                else
                {
                    TableRow row = null;

                    // Past the end there is no highlighted row to clear and the output still sits
                    // on the last point, so only the index moves. Otherwise the previous point is
                    // driven first and nothing changes if that fails. With two points, Prev at
                    // index 2 moves to row 1, and Prev at row 1 drives point 0 and moves to row 0.
                    if (currentCalIndex < CaliItemInfo.DefaultCalPoints.Length)
                    {
                        if (!CO.StartOutput(CaliItemInfo.DefaultCalPoints[currentCalIndex - 1], true))
                        {
                            return;
                        }

                        //Hide EditSmall
                        row = tbProcess.Rows[currentCalIndex];
                        // Removes the edit handler and icon from the row being left, so only the
                        // active row opens the numeric box.
                        for (int i = 1; i < 3; i++)
                        {
                            row[i].OnTableCellClick -= ESForm_OnTableCellClick;
                            row[i].Image = null;
                        }

                        //Change Color
                        for (int i = 0; i < 3; i++)
                        {
                            tbProcess.SetCellText(row[i], row[i].Text, row[1].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor);
                        }
                    }

                    //Back one
                    currentCalIndex--;
                    row = tbProcess.Rows[currentCalIndex];

                    //show EditBut
                    for (int i = 1; i < 3; i++)
                    {
                        // Removing before adding keeps a single subscription, so one tap opens one
                        // box even when a row becomes active again.
                        row[i].OnTableCellClick -= ESForm_OnTableCellClick;
                        row[i].OnTableCellClick += ESForm_OnTableCellClick;
                        row[i].Image = Resources.ImagesManager.General.EditSmall;
                    }

                    //Change Color
                    for (int i = 0; i < 3; i++)
                    {
                        tbProcess.SetCellText(row[i], row[i].Text, row[i].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                    }
                }
            }
        }

        void btnright_Tapped(object sender, EventArgs e)
        {
            if (state == CalibrationState.Ready)
            {
                // Run from the result view starts the calibration at the first point.
                State = CalibrationState.Calibrating;
            }
            else
            {
                // At or past the end the button shows Save and saves at once; this is the path
                // after the save prompt was cancelled.
                if (currentCalIndex >= pointsCount)
                {
                    Save();
                }
                else
                {
                    //Hide EditSmall
                    TableRow row = tbProcess.Rows[currentCalIndex];
                    for (int i = 1; i < 3; i++)
                    {
                        row[i].OnTableCellClick -= ESForm_OnTableCellClick;
                        row[i].Image = null;
                    }

                    //Change Color
                    for (int i = 0; i < 3; i++)
                    {
                        tbProcess.SetCellText(row[i], row[i].Text, row[1].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor);
                    }

                    //Counter next
                    currentCalIndex++;

                    // Passing the last row asks to save. Whatever the answer, the button becomes
                    // Save and the index stays at pointsCount, so the next right tap saves and
                    // Prev steps back into the rows.
                    if (currentCalIndex >= pointsCount)
                    {
                        if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToSave"),
                                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                        {
                            Save();
                        }
                        btnright.Image = Resources.ImagesManager.BottomWhiteButton.Save;
                    }
                    else
                    {
                        // Refuses to advance when the reference or actual cell of the row just
                        // left is empty; the index is restored and an error sound plays.
                        if (string.IsNullOrEmpty(tbProcess.Rows[currentCalIndex - 1][1].Text) ||
                            string.IsNullOrEmpty(tbProcess.Rows[currentCalIndex - 1][2].Text))//设置没填的时候无法继续
                        {
                            Sound.Error();
                            currentCalIndex--;
                            return;
                        }
                        // Drives the output to the new row's point; on failure the index is
                        // restored.
                        if (!CO.StartOutput(CaliItemInfo.DefaultCalPoints[currentCalIndex], true))
                        {
                            currentCalIndex--;
                            return;
                        }

                        //show EditBur
                        row = tbProcess.Rows[currentCalIndex];
                        for (int i = 1; i < 3; i++)
                        {
                            row[i].OnTableCellClick -= ESForm_OnTableCellClick;
                            row[i].OnTableCellClick += ESForm_OnTableCellClick;
                            row[i].Image = Resources.ImagesManager.General.EditSmall;
                        }

                        //Change Color
                        for (int i = 0; i < 3; i++)
                        {
                            tbProcess.SetCellText(row[i], row[i].Text, row[i].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                        }
                    }
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Every way of closing, including Cancel from the back arrow and OK after saving,
            // turns the module outputs off.
            CO.StopAllOutputs();
            base.OnClosing(e);
        }


        #region Data Presentation

        /// <summary>
        /// Rebuilds the result table as two 240-pixel columns, reference and actual, with one row
        /// per point and each cell starting as nanStr. Stored values overwrite cells unless they
        /// are NaN. The loop stops at whichever is shorter, the stored points or pointsCount, so
        /// with three stored points and pointsCount 2 only two rows are filled.
        /// </summary>
        private void FilltbResult()
        {
            tbResult.Clear();

            tbResult.Visible = true;

            tbResult.AddColumn(
                string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 240);

            tbResult.AddColumn(
                string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 240);

            for (int i = 0; i < pointsCount; i++)
            {
                tbResult.AddRow(50, new string[] { nanStr, nanStr });
            }

            if (historyCal != null && historyCal.CalibrationPoints != null)
            {
                for (int i = 0; i < historyCal.CalibrationPoints.Length && i < pointsCount; i++)
                {
                    if (!float.IsNaN(historyCal.CalibrationPoints[i]))
                    {
                        tbResult.SetCellText(i, 0, historyCal.CalibrationPoints[i].Format(decimals, true));
                    }

                    if (!float.IsNaN(historyCal.ActualsPoints[i]))
                    {
                        tbResult.SetCellText(i, 1, historyCal.ActualsPoints[i].Format(decimals, true));
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the process table for a new run: three 160-pixel columns (point, reference,
        /// actual) across the 480-pixel width, one row per default point with all three cells
        /// preset to that point's text, and only row 0 editable.
        /// </summary>
        private void Measure_InittbProcessAndNewData()
        {
            // The output for point 0 is started again here; if it fails, the table is not rebuilt
            // and keeps its previous contents.
            if (!CO.StartOutput(CaliItemInfo.DefaultCalPoints[0], true))
            {
                Sound.Error();
                return;
            }

            tbProcess.Clear();

            tbProcess.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_CalPoint"), UnitStr), 160);

            tbProcess.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_Reference"), UnitStr), 160);

            tbProcess.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 160);

            // Resets pointsCount to the default count, because the Ready state may have taken it
            // from history.
            pointsCount = CaliItemInfo.DefaultCalPoints.Length;
            CalPoints = CaliItemInfo.DefaultCalPoints.ToList();

            currentCalIndex = 0;

            for (int i = 0; i < pointsCount; i++)
            {
                string text = CalPoints[i].Format(decimals, false);
                tbProcess.AddRow(50, new string[] { text, text, text });
            }

            // Detaching before attaching keeps row 0 at one subscription when a run is started
            // more than once.
            tbProcess.Rows[currentCalIndex][1].OnTableCellClick -= ESForm_OnTableCellClick;
            tbProcess.Rows[currentCalIndex][2].OnTableCellClick -= ESForm_OnTableCellClick;

            tbProcess.Rows[currentCalIndex][1].OnTableCellClick += ESForm_OnTableCellClick;
            tbProcess.Rows[currentCalIndex][2].OnTableCellClick += ESForm_OnTableCellClick;

            //Show EditBut
            tbProcess.Rows[currentCalIndex][1].Image = Resources.ImagesManager.General.EditSmall;
            tbProcess.Rows[currentCalIndex][2].Image = Resources.ImagesManager.General.EditSmall;
        }

        /// <summary>
        /// Opens a numeric box for the tapped reference or actual cell. Only the active row carries
        /// this handler, so currentCalIndex is the cell's row and selects its entry limits.
        /// </summary>
        void ESForm_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;

            int index = cell.ColumnNumber - 1;

            double min, max;

            min = CaliItemInfo.CalSTDLowLimits[currentCalIndex];
            max = CaliItemInfo.CalSTDHighLimits[currentCalIndex];

            using (SOLVIZA.UI.Components.NewNumericBox bp = new SOLVIZA.UI.Components.NewNumericBox(min, max, decimals, UnitStr))
            {
                float value = 0f;
                // The box is titled with the row's reference text.
                bp.Title = (tbProcess.Rows[cell.RowNumber][1]).Text;
                try
                {
                    bp.Value = double.Parse(cell.Text);
                }
                catch
                {
                    // Cell text that does not parse starts the box at 0.
                    bp.Value = value;
                }

                bp.TextSelected = true;

                if (bp.ShowDialog() == DialogResult.OK)
                {
                    // A new reference value is driven to the output at once and stored as the
                    // current step's default point, so later moves back to this step drive it. If
                    // the output fails, the cell keeps its old text. Actual values are only
                    // written to the cell.
                    if (cell.ColumnNumber == 1)
                    {
                        if (!CO.StartOutput(bp.Value, true))
                        {
                            Sound.Error();
                            return;
                        }

                        CaliItemInfo.DefaultCalPoints[currentCalIndex] = bp.Value;
                    }

                    // The value is cast to float before formatting, matching the float precision
                    // that Save parses back.
                    string pointText = (TextFormat.Format((float)bp.Value, decimals));
                    tbProcess.SetCellText(cell, pointText, tbProcess.ForeColor);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the new data from the process table, typed User for an Operator and Factory
        /// otherwise, with one reference and one actual value per row. A cell that fails
        /// float.Parse lands in the catch, which shows a save-failed popup, logs the stack trace
        /// and leaves the form open.
        /// </summary>
        private void Save()
        {
            try
            {
                newCalData = new CalibrationData(0,
                   Role == CalibrationRole.Operator ? (byte)CalibrationType.User : (byte)CalibrationType.Factory,
                   (byte)pointsCount, new float[pointsCount], new float[pointsCount], DateTime.Now);

                for (int i = 0; i < pointsCount; i++)
                {
                    this.newCalData.CalibrationPoints[i] = float.Parse(this.tbProcess.Rows[i][1].Text);
                    this.newCalData.ActualsPoints[i] = float.Parse(this.tbProcess.Rows[i][2].Text);
                }

                // Only after the module accepts the data is the record saved and the form closed
                // with OK; a false result shows the popup so the user can retry.
                bool result = this.CO.Commands.SetCalibrationData(this.Role, this.newCalData);
                if (result == true)
                {
                    CalibrationRecordManager.SaveCurrentOutputCaliRecord(Role, CO, CaliItemInfo, newCalData);//Save record
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"),
                        StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                LogHelper.WriteInfo(typeof(MultiOutputCaliForm), ex.StackTrace);
            }
        }
    }
}
