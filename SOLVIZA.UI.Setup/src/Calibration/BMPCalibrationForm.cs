/*
 * Runs the barometer calibration screen: it first shows the last stored single-point or dual-point
 * calibration, then steps the user through each calibration point while showing the live reading,
 * and finally writes the reference and measured pairs to the sensor. The State setter switches the
 * layout between the history view and the step-by-step view. The two bottom buttons move forward
 * and back through the points, using currentCalIndex as the cursor. Live readings arrive through
 * BMP.Entity.OnTaredVarChanged and are drawn only while refreshProcessValue is set. Save converts
 * the captured values back to kPa, writes them to the device and closes the form with OK when the
 * write succeeds.
 */
using SOLVIZA.Core;
using SOLVIZA.Core.Platform.BMP;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.OS;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Setup.Calibration
{
    /// <summary>
    /// BMP calibration control
    /// </summary>
    public class BMPCalibrationForm : ucForm
    {
        #region declare variables

        /// <summary>
        /// Placeholder text for cells with no stored value and for live readings that are NaN or
        /// infinite.
        /// </summary>
        const string nanStr = "----";
        /// <summary>
        /// One point for single-point calibration and two for dual-point; set each time the form
        /// enters the Ready state.
        /// </summary>
        private int pointsCount;// Determine how many calibration points need to be collected 

        /// <summary>
        /// Selects which stored calibration set is read and written, and whether the saved record
        /// is flagged as a manufacturer calibration.
        /// </summary>
        CalibrationRole Role;

        bool _isMultiCalibration;
        PressureUnit _unit;
        /// <summary>
        /// Digits and decimals of the barometer's own display; they are used for every formatted
        /// value and for rounding the nominal and reference points.
        /// </summary>
        int _digits;
        int _decimals;

        // Data of calibration history
        BMPCalibrationPointData historyCal;
        /// <summary>
        /// Stays DateTime.MinValue unless the stored record has a valid flag and a positive year,
        /// month and day.
        /// </summary>
        DateTime _historyCaliDate;

        // Status data of calibration 
        int currentCalIndex;
        /// <summary>
        /// Row of tbProcess being captured; it runs from 0 to pointsCount, and pointsCount means
        /// every point has been captured and the right button now saves.
        /// </summary>
        bool refreshProcessValue;
        /// <summary>
        /// Turned off around a capture or a step back so that a live update cannot write into the
        /// row while the cursor moves, then turned on again.
        /// </summary>
        double maxError;
        /// <summary>
        /// Allowed distance between a live reading and its reference, in the display unit, before
        /// the reading is drawn in the alarm colour.
        /// </summary>
        System.Collections.Generic.List<double> CalPoints;
        /// <summary>
        /// Both arrays are index-aligned with the process table rows and hold display-unit values;
        /// the standard values start as the nominal points and can be edited per row.
        /// </summary>
        double[] _measureValues;
        double[] _standardValues;

        private ucLabel lblTime;
        private ucTable tbResult;
        private ucTable tbProcess;
        private ucButton btnleft;
        private ucButton btnright;
        private IContainer components;
        private ucTitleBar titleBar;
        #endregion

        /// <summary>
        /// The barometer's calibration, single point (an offset) or dual point (a line), in the
        /// barometer's display unit. The nominal points are not in the first commit: the single
        /// point is the standard atmosphere, the dual points the two ends of the range the
        /// maker's line is drawn over (30 and 120 kPa, BMP388.cs); a reading farther than the
        /// reference window (10 kPa) from its reference is shown in the alarm colour.
        /// </summary>
        public BMPCalibrationForm(CalibrationRole role, bool isMulti)
        {
            InitializeComponent();
            this.Role = role;
            this._isMultiCalibration = isMulti;
            // Falls back to kPa when the entity's unit is not a pressure unit, so every later
            // conversion has a valid target.
            this._unit = BMP.Entity.Unit as PressureUnit ?? PressureUnit.kPa;
            this._digits = BMP.Entity.Digits;
            this._decimals = BMP.Entity.Decimals;
            // For example, with the unit in kPa the window is 10; all the pairs are converted back
            // to kPa only when they are saved.
            this.maxError = Unit.Convert(10, PressureUnit.kPa, _unit);
            this.CalPoints = new System.Collections.Generic.List<double>();
            // Nominal points are rounded to the display decimals so the table text and the
            // starting reference values match exactly what the user sees.
            foreach (double kPa in isMulti ? new double[] { 30, 120 } : new double[] { 101.325 })
                this.CalPoints.Add(Math.Round(Unit.Convert(kPa, PressureUnit.kPa, _unit), _decimals));

            this.titleBar.Title = StringsManager.GetString(isMulti ? "Calibration_DualPoints" : "Calibration_SinglePoint");
            // Keeps the title bar's back button from closing the dialog by itself, so
            // LeftButton_Tapped can ask before aborting.
            this.titleBar.LeftButton.DialogResult = DialogResult.None;
            this.titleBar.LeftButton.Tapped += new EventHandler(this.LeftButton_Tapped);
            // Replaces the title bar's own home handler with one that asks for confirmation first;
            // HomeButton_Tapped calls the original after that.
            this.titleBar.HomeButton.Tapped -= this.titleBar.btnHome_Tapped;
            this.titleBar.HomeButton.Tapped += new EventHandler(this.HomeButton_Tapped);
            // The time label, both tables and both bottom buttons are created by the shared
            // calibration screen helper rather than by InitializeComponent, so they are null until
            // this call.
            CalibrationScreen.AddControls(this, 480, new EventHandler(this.btnleft_Tapped), new EventHandler(this.btnright_Tapped),
                out this.lblTime, out this.tbResult, out this.tbProcess, out this.btnleft, out this.btnright);
            // Entering Ready must come after the controls exist, because it lays out the buttons
            // and fills the history table.
            this.State = CalibrationState.Ready;
        }

        #region core logic

        CalibrationState state;
        private CalibrationState State
        {
            set
            {
                state = value;
                switch (value)
                {
                    case CalibrationState.Ready:
                        // In the history view the home key behaves normally; it is intercepted
                        // only while a calibration is in progress.
                        InterceptHomeKey = false;
                        btnleft.Visible = false;
                        // A single full-width Run button sits on the bottom strip (y 720 to 800 of
                        // the 800-pixel form).
                        btnright.Size = new System.Drawing.Size(480, 80);
                        btnright.Location = new System.Drawing.Point(0, 720);
                        btnright.Image = ImagesManager.BottomWhiteButton.Run;
                        tbProcess.Visible = false;
                        tbResult.Visible = true;
                        lblTime.Visible = true;
                        pointsCount = _isMultiCalibration ? 2 : 1;
                        // History is read again each time Ready is entered, so returning from step
                        // 0 shows whatever is currently stored.
                        GetHistoryData();
                        FillHistoryTb();
                        break;

                    case CalibrationState.Calibrating:
                        InterceptHomeKey = true;
                        tbResult.Visible = false;
                        lblTime.Visible = false;
                        btnleft.Visible = true;
                        // The strip is split between Previous (left) and Next (239 pixels from x
                        // 241) once calibration starts.
                        btnright.Size = new System.Drawing.Size(239, 80);
                        btnright.Location = new System.Drawing.Point(241, 720);
                        tbProcess.Visible = true;
                        btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;
                        btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                        currentCalIndex = 0;
                        currentCalIndex = 0;
                        refreshProcessValue = true;

                        InittbProcessTb();

                        // References are reset to the nominal points each time a calibration
                        // starts, which discards edits from an earlier attempt.
                        _standardValues = CalPoints.ToArray();
                        _measureValues = new double[pointsCount];

                        // Unsubscribing first keeps one subscription even when Calibrating is
                        // entered again after a step back to Ready.
                        BMP.Entity.OnTaredVarChanged -= this.Entity_OnTaredVarChanged;
                        BMP.Entity.OnTaredVarChanged += this.Entity_OnTaredVarChanged;

                        // Highlights all three cells of the first row as the active point.
                        for (int columnIndex = 0; columnIndex < 3; columnIndex++)
                        {
                            SOLVIZA.Windows.Forms.TableCell cell = this.tbProcess[currentCalIndex][columnIndex];
                            this.tbProcess.SetCellText(cell, cell.Text, cell.Font, SOLVIZA.Windows.Forms.TableCell.ActiveForeColor, SOLVIZA.Windows.Forms.TableCell.ActiveBackColor, true);
                        }
                        break;

                    case CalibrationState.Complete:
                        break;
                }
            }
        }

        /// <summary>
        /// Asks before leaving in the middle of a calibration; cancelling the popup keeps the form
        /// open and in the same state.
        /// </summary>
        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            if (state != CalibrationState.Ready)
            {
                if (DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToAbort"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }

            // Releases the home key before handing over to the title bar's default handler.
            InterceptHomeKey = false;
            titleBar.btnHome_Tapped(sender, e);
        }

        /// <summary>
        /// The same abort confirmation as the home button, but the form closes with Cancel instead
        /// of going home.
        /// </summary>
        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            if (state != CalibrationState.Ready)
            {
                if (DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToAbort"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Detaches from the sensor event on every close path, so a closed form no longer receives
        /// live readings.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            BMP.Entity.OnTaredVarChanged -= this.Entity_OnTaredVarChanged;
            base.OnClosing(e);
        }
        #endregion
        #region core

        /// <summary>
        /// Builds a two-column table (2 × 240 = 480 pixels, the form's width) with one placeholder
        /// row per point, then overwrites the cells that have stored values.
        /// </summary>
        void FillHistoryTb()
        {
            // Until a stored date is found, the label shows the date format pattern itself as a
            // placeholder.
            lblTime.Text = DateTimeEx.FinalDateFormat;

            this.tbResult.Clear();
            this.tbResult.Visible = true;

            this.tbResult.AddColumn($"{StringsManager.GetString("Calibration_Reference")}\r\n({_unit.Name})", 240);
            this.tbResult.AddColumn($"{StringsManager.GetString("Calibration_AcutalValue")}\r\n({_unit.Name})", 240);
            for (int i = 0; i < pointsCount; i++)
            {
                this.tbResult.AddRow(50, new string[] { nanStr, nanStr });
            }

            // Stored values are shown only when the record's flag equals 0x3C; any other record
            // keeps the placeholders.
            if (historyCal != null && historyCal.Flag == 0x3C && historyCal.MeaValues != null)
            {
                // A record with a valid flag but no usable date shows dashes instead of a date.
                lblTime.Text = _historyCaliDate != DateTime.MinValue ? _historyCaliDate.ToString(DateTimeEx.FinalDateFormat) : "------";

                // Stored values are in kPa and are converted to the display unit; rows with NaN
                // entries keep the placeholder.
                for (int i = 0; i < historyCal.MeaValues.Length && i < pointsCount; i++)
                {
                    if (!double.IsNaN(historyCal.RefValues[i]))
                    {
                        this.tbResult.SetCellText(i, 0, TextConverter.Format(Unit.Convert(historyCal.RefValues[i], PressureUnit.kPa, (Unit)_unit), _digits, _decimals));
                    }

                    if (!double.IsNaN(historyCal.MeaValues[i]))
                    {
                        this.tbResult.SetCellText(i, 1, TextConverter.Format(Unit.Convert(historyCal.MeaValues[i], PressureUnit.kPa, (Unit)_unit), _digits, _decimals));
                    }
                }
            }
            else
            {
                lblTime.Text = DateTimeEx.FinalDateFormat;
            }
        }

        /// <summary>
        /// Initialize the calibration process table
        /// </summary>
        void InittbProcessTb()
        {
            // Three columns of 160 pixels each fill the 480-pixel width; the nominal point and the
            // editable reference both start with the same text.
            this.tbProcess.Clear();
            this.tbProcess.AddColumn($"{StringsManager.GetString("Calibration_CalPoint")}\r\n({_unit.Name})", 160);
            this.tbProcess.AddColumn($"{StringsManager.GetString("Calibration_Reference")}\r\n({_unit.Name})", 160);
            this.tbProcess.AddColumn($"{StringsManager.GetString("Calibration_AcutalValue")}\r\n({_unit.Name})", 160);

            for (var i = 0; i < pointsCount; i++)
            {
                var currentCalPoint = SOLVIZA.Core.TextFormat.Format(CalPoints[i], _decimals);
                this.tbProcess.AddRow(50, new string[] { currentCalPoint, currentCalPoint});
                // Only the reference column can be edited; removing the handler before adding it
                // keeps one handler per cell when the table is rebuilt.
                this.tbProcess[i][1].OnTableCellClick -= BMPCalibrationForm_OnTableCellClick;
                this.tbProcess[i][1].OnTableCellClick += BMPCalibrationForm_OnTableCellClick;
                this.tbProcess[i][1].Image = ImagesManager.General.EditSmall;
            }
        }

        /// <summary>
        /// Steps back one point. At point 0 it returns to the history view, and outside calibration
        /// it closes the form with Cancel.
        /// </summary>
        private void btnleft_Tapped(object sender, EventArgs e)
        {
            if (state == CalibrationState.Calibrating)
            {
                refreshProcessValue = false;
                if (currentCalIndex == 0)
                {
                    BMP.Entity.OnTaredVarChanged -= this.Entity_OnTaredVarChanged;
                    State = CalibrationState.Ready;
                }
                else
                {
                    // When every point has been captured, stepping back only changes the Save
                    // image back to Next; the last row keeps its captured text until live updates
                    // overwrite it.
                    if (currentCalIndex == pointsCount)
                    {
                        btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                    }
                    else
                    {
                        // Otherwise the current, not yet captured row is cleared and drawn in the
                        // default colours before the cursor moves up.
                        tbProcess.SetCellText(currentCalIndex, 2, "");
                        for (int i = 0; i < 3; i++)
                        {
                            var cell = this.tbProcess[currentCalIndex][i];
                            this.tbProcess.SetCellText(cell, cell.Text, cell.Font, SOLVIZA.Windows.Forms.TableCell.DefaultForeColor, SOLVIZA.Windows.Forms.TableCell.DefaultBackColor, true);
                        }
                    }
                    // Example with two points: after both captures the index is 2; Previous sets
                    // it to 1 and highlights row 1 again, and live updates resume on that row.
                    currentCalIndex--;
                    for (int i = 0; i < 3; i++)
                    {
                        var cell = this.tbProcess[currentCalIndex][i];
                        this.tbProcess.SetCellText(cell, cell.Text, cell.Font, SOLVIZA.Windows.Forms.TableCell.ActiveForeColor, SOLVIZA.Windows.Forms.TableCell.ActiveBackColor, true);
                    }
                    refreshProcessValue = true;
                }
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }
        /// <summary>
        /// In Ready it starts the calibration. While calibrating it captures the current reading
        /// for the active row, or saves once every row has been captured.
        /// </summary>
        private void btnright_Tapped(object sender, EventArgs e)
        {
            if (state == CalibrationState.Ready)
            {
                State = CalibrationState.Calibrating;
            }
            else
            {
                // The index equals pointsCount only after the last capture, when the button shows
                // the Save image; the capture branch below is then skipped.
                if (currentCalIndex == pointsCount )
                {
                    Save();
                }

                if (currentCalIndex <= pointsCount-1)
                {
                    // Live updates are paused so the captured value written below is not
                    // overwritten while the row is still active.
                    refreshProcessValue = false;
                    // Dual-point calibration captures the sensor's trimmed value, while
                    // single-point captures the tared value TV; both are converted to the display
                    // unit.
                    double pressureVal = _isMultiCalibration ? Unit.Convert(BMP.Entity.SensorTrimmedVar.Value, BMP.Entity.SensorTrimmedVar.Unit, _unit) : Unit.Convert(BMP.Entity.TV.Value, BMP.Entity.TV.Unit, _unit);
                    _measureValues[currentCalIndex] = pressureVal;
                    tbProcess.SetCellText(currentCalIndex, 2, TextConverter.Format(pressureVal, _digits, _decimals));
                    for (int i = 0; i < 3; i++)
                    {
                        var cell = this.tbProcess[currentCalIndex][i];
                        this.tbProcess.SetCellText(cell, cell.Text, cell.Font, SOLVIZA.Windows.Forms.TableCell.DefaultForeColor, SOLVIZA.Windows.Forms.TableCell.DefaultBackColor, true);
                    }

                    currentCalIndex++;
                    // After the last point the user is asked straight away; declining leaves the
                    // Save button in place for a later save.
                    if (currentCalIndex == pointsCount)
                    {
                        if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToSave"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                        {
                            Save();
                        }
                        btnright.Image = ImagesManager.BottomWhiteButton.Save;
                    }
                    else
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            var cell = this.tbProcess[currentCalIndex][i];
                            this.tbProcess.SetCellText(cell, cell.Text, cell.Font, SOLVIZA.Windows.Forms.TableCell.ActiveForeColor, SOLVIZA.Windows.Forms.TableCell.ActiveBackColor, true);
                        }
                    }
                    refreshProcessValue = true;
                }
            }
        }
        /// <summary>
        /// Opens a numeric box for a reference value. The dual-point range is the nominal point ±10
        /// kPa, for example 20 to 40 kPa for the 30 kPa point when the unit is kPa.
        /// </summary>
        private void BMPCalibrationForm_OnTableCellClick(object sender, EventArgs e)// input the reference pressure value
        {
            if (state == CalibrationState.Calibrating)
            {
                var currentCell = sender as SOLVIZA.Windows.Forms.TableCell;
                int rowIndex = currentCell.RowNumber;
                double minPressure = CalPoints[rowIndex] - Unit.Convert(10, PressureUnit.kPa, _unit);
                double maxPressure = CalPoints[rowIndex] + Unit.Convert(10, PressureUnit.kPa, _unit);
                // Single-point references may instead be anywhere from 50 to 120 kPa, converted to
                // the display unit.
                if (!this._isMultiCalibration)
                {
                    minPressure = Unit.Convert(50, PressureUnit.kPa, _unit);
                    maxPressure = Unit.Convert(120, PressureUnit.kPa, _unit);
                }
                using (NewNumericBox calPressureBox = new NewNumericBox(Math.Round(minPressure, _decimals), Math.Round(maxPressure, _decimals), _decimals, _unit.Name)
                {
                    Value = _standardValues[rowIndex],
                    Title = StringsManager.GetString("Calibration_Reference")
                })
                {
                    if (calPressureBox.ShowDialog() == DialogResult.OK)
                    {
                        // The entered value is rounded to the display decimals so the stored
                        // reference matches the cell text.
                        _standardValues[rowIndex] = Math.Round(calPressureBox.Value, _decimals);
                        tbProcess.SetCellText(rowIndex, 1, TextConverter.Format(_standardValues[rowIndex], _decimals));
                    }
                }
            }
        }
        /// <summary>
        /// Sensor updates can arrive off the UI thread, so the table update is marshalled onto the
        /// form's thread.
        /// </summary>
        private void Entity_OnTaredVarChanged(IChannel sender, TVar value)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(() =>
            {
                try
                {
                    // Nothing is drawn while a capture or step back is moving the cursor, or when
                    // the cursor is past the last row.
                    if (refreshProcessValue)
                    {
                        double pressureVal = _isMultiCalibration ? Unit.Convert(BMP.Entity.SensorTrimmedVar.Value, BMP.Entity.SensorTrimmedVar.Unit, _unit) : Unit.Convert(BMP.Entity.TV.Value, BMP.Entity.TV.Unit, _unit);
                        if (currentCalIndex >= 0 && currentCalIndex < pointsCount)
                        {
                            var cell = this.tbProcess[currentCalIndex, 2];
                            string textVal = string.Empty;
                            // Invalid readings are shown as the placeholder and also count as out
                            // of range in IsExceed.
                            if (Double.IsNaN(pressureVal) || Double.IsInfinity(pressureVal))
                            {
                                textVal = nanStr;
                            }
                            else
                            {
                                textVal = TextConverter.Format(pressureVal, _digits, _decimals);
                            }
                            // The reading is compared with the row's current reference, so an
                            // edited reference changes the colour from the next update.
                            var isExceed = IsExceed(_standardValues[currentCalIndex], pressureVal);
                            this.tbProcess.SetCellText(currentCalIndex, 2, textVal, isExceed ? SOLVIZA.Resources.ThemesManager.Theme.AlarmTextClr : SOLVIZA.Windows.Forms.TableCell.ActiveForeColor);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while updating the table are logged and ignored, so one bad update
                    // does not stop later ones.
                    LogHelper.WriteInfo(typeof(TVar), "!!" + ex.ToString());
                }

            }));
        }

        /// <summary>
        /// Loads the stored calibration for the current role and mode; a failed read leaves
        /// historyCal null, and the date is kept only for a record with a valid flag and date.
        /// </summary>
        void GetHistoryData()
        {
            this._historyCaliDate = DateTime.MinValue;
            int year = 0, month = 0, day = 0;
            if (this._isMultiCalibration)
            {
                if (!BMP388.ReadMultiPointCalibrationData(this.Role, out this.historyCal)) historyCal = null;

                // The date is read even when the record is null; the check below decides whether
                // that date is used.
                BMP388.ReadCalibrationDate(historyCal, out year, out month, out day);
                if (historyCal != null && historyCal.Flag == 0x3C && year > 0 && month > 0 && day > 0)
                    this._historyCaliDate = new DateTime(year, month, day);

            }
            else
            {
                if (!BMP388.ReadSinglePointCalibrationData(this.Role, out this.historyCal)) historyCal = null;

                BMP388.ReadCalibrationDate(historyCal, out year, out month, out day);
                if (historyCal != null && historyCal.Flag == 0x3C && year > 0 && month > 0 && day > 0)
                    this._historyCaliDate = new DateTime(year, month, day);
            }
        }
        /// <summary>
        /// Writes the captured pairs to the sensor and, only when that write succeeds, keeps a
        /// calibration record, releases the live feed and closes the form.
        /// </summary>
        void Save()
        {
            bool saveFlag = false;

            // One timestamp goes into both the device data and the saved record.
            DateTime calTime = DateTime.Now; // time when calibration was finished     

            if (this._isMultiCalibration)
            {
                // Pairs are stored as floats in kPa, reference then measured for each point,
                // whatever unit is shown on screen.
                BMPCalibrationPointData data = new BMPCalibrationPointData(Role == CalibrationRole.Manufacturer, NumericConverter.DoubleToFloat(Unit.Convert(this._standardValues[0], this._unit, PressureUnit.kPa)), NumericConverter.DoubleToFloat(Unit.Convert(this._measureValues[0], this._unit, PressureUnit.kPa)), NumericConverter.DoubleToFloat(Unit.Convert(this._standardValues[1], this._unit, PressureUnit.kPa)), NumericConverter.DoubleToFloat(Unit.Convert(this._measureValues[1], this._unit, PressureUnit.kPa)), calTime);
                saveFlag = BMP388.WriteMultiPointCalibrationData(this.Role, data);
                // The record is saved only after the device write succeeds.
                if (saveFlag)
                {
                    CalibrationRecordManager.SaveBMPCaliRecord(this.Role, isMulti: true, data, calTime);
                }
            }
            else
            {
                BMPCalibrationPointData data = new BMPCalibrationPointData(Role == CalibrationRole.Manufacturer, NumericConverter.DoubleToFloat(Unit.Convert(this._standardValues[0], this._unit, PressureUnit.kPa)), NumericConverter.DoubleToFloat(Unit.Convert(this._measureValues[0], this._unit, PressureUnit.kPa)), calTime);
                saveFlag = BMP388.WriteSinglePointCalibrationData(this.Role, data);
                if (saveFlag)
                {
                    CalibrationRecordManager.SaveBMPCaliRecord(this.Role, isMulti: false, data, calTime);
                }
            }

            if (saveFlag)
            {
                State = CalibrationState.Complete;
                BMP.Entity.OnTaredVarChanged -= this.Entity_OnTaredVarChanged;
                // After a successful write, BMP388.InitialCalibrationData is called before the
                // form closes with OK.
                BMP388.InitialCalibrationData();
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // On failure the form stays in the calibrating view with the captured values, so
                // the user can try Save again or step back.
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Any NaN or infinite input counts as out of range. Otherwise the reading is out of range
        /// only when TextConverter.Compare returns 1 for the absolute difference against maxError;
        /// for example, a reference of 101.33 kPa and a reading of 112.00 kPa differ by 10.67.
        /// </summary>
        bool IsExceed(double stdVal, double meaVal)// judge whether the measured value exceeds the limit
        {
            if (Double.IsNaN(stdVal) || Double.IsInfinity(stdVal) || Double.IsNaN(meaVal) || Double.IsInfinity(meaVal))
                return true;
            var result = TextConverter.Compare(Math.Abs(meaVal - stdVal), this.maxError);

            return result == 1;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup creates only the title bar and the 480 × 800 borderless form; the
        /// remaining controls are added in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.HomeButton;
            this.titleBar.TabIndex = 0;
            // 
            // BMPCalibrationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "BMPCalibrationForm";
            this.Text = "BMPCalibrationForm";
            this.ResumeLayout(false);
        }
    }
}
