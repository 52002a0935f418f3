/*
 * Runs a linear correction calibration for one calibration item of a source module. In the None
 * state it loads saved history for the item and shows its reference and actual points. The right
 * button then moves to Ready, where the user sets the number of points and their references, and
 * on to Calibrating. While calibrating, each step drives the output to the next reference,
 * collects the measured actual values into newCalData, and finally writes them to the device. The
 * State setter rebuilds the layout for each phase, and the button handlers move the phases forward
 * and back. CalPoints, pointsCount, currentCalIndex and newCalData are shared by all of these
 * steps, and CalPoints stays null until the first right-button tap.
 */
using Validity = SOLVIZA.UI.Setup.CalibrationDataType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using SOLVIZA.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.Conversion;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using SOLVIZA.UI.Base;
using XmasCE.Application.Core;
using SOLVIZA.UI.Components.PopupForms;

namespace SOLVIZA.UI.Setup.Calibration
{
    public class CalibrationLinearCorrectForm : ucForm
    {
        public CalibrationLinearCorrectForm()
        {
            InitializeComponent();
            // The count button is only made visible in the Ready state, so its handler can rely on
            // CalPoints already being filled.
            btnCount.Tapped += new EventHandler(lbCount_Tapped);
        }

        /// <summary>The linear correction of a source item (ElectricityS.GetLinearCorrectInfo).</summary>
        public CalibrationLinearCorrectForm(ModuleType moduleType, CalibrationItemInfo info)
            : this()
        {
            // Copies the item's settings into fields. pointsCount starts as the default point
            // count, but the None state replaces it with the history's count when history exists.
            this.ModuleType = moduleType;
            this.isSource = moduleType == ModuleType.ElectricS;
            this.CaliItemInfo = info;
            this.CalItemId = info.ItemId;
            this.CalItem = info.FunType;
            this.UnitStr = info.CaliItemUnit.Name;
            this.decimals = info.Channel.Decimals;
            this.CaltoStandarlimit = info.CalPointsLimit;
            this.pointsCount = info.DefaultCalPoints.Length;
            InitMaxError();

            // With DialogResult.None the back button no longer closes the form by itself, so
            // LeftButton_Tapped can ask for confirmation before it sets the result.
            this.titleBar.LeftButton.DialogResult = DialogResult.None;
            this.titleBar.LeftButton.Tapped += new EventHandler(this.LeftButton_Tapped);
            // Creates the time label, the two tables and the bottom buttons. This must happen
            // before State is set, because the State setter uses all of them.
            CalibrationScreen.AddControls(this, 480, new EventHandler(this.btnleft_Tapped), new EventHandler(this.btnright_Tapped),
                out this.lblTime, out this.tbResult, out this.tbProcess, out this.btnleft, out this.btnright);
            // Entering None loads the history and fills the result table, so the form opens
            // showing the last saved calibration.
            this.State = CalibrationState.None;
        }
        /// <summary>
        /// Placeholder shown in result cells that have no saved value.
        /// </summary>
        private const string nanStr = "----";
        private const string nullTime = "------";
        /// <summary>
        /// Number of decimals used to format every point value in both tables.
        /// </summary>
        private int decimals = 0;
        #region Designer

        ucLabel lblTime;
        ucTable tbResult;
        ucTable tbProcess;
        ucButton btnleft;
        ucButton btnright;
        private CalibrationRole _role;
        /// <summary>
        /// Read only by GetHistroyData, which uses it to hide history of a type that does not match
        /// the role.
        /// </summary>
        private CalibrationRole Role { get { return _role; } set { _role = value; } }

        /// <summary>
        /// Set true while a calibration point is active and cleared during the steps that move
        /// between points.
        /// </summary>
        bool refreshProcessValue = false;
        /// <summary>
        /// Tolerance taken from CalPointsLimit. When a new reference moves too far from the
        /// recorded actual, the actual is reset to that reference.
        /// </summary>
        private double CaltoStandarlimit;

        public string Title { set { titleBar.Title = value; } }


        int pointsCount = 0;
        /// <summary>
        /// Row of the point being calibrated, from 0 to pointsCount. It equals pointsCount once the
        /// last point has been passed and the right button has become Save.
        /// </summary>
        int currentCalIndex = 0;

        byte CalItemId = 0;
        CalibrationItemInfo CaliItemInfo = null;
        FunctionType CalItem;

        double EMValue = 0;
        double StandarMeasureValue = 0;
        double TMValue = 0;
        double ACMValue = 0;
        /// <summary>
        /// Saved calibration for the item, or null when there is none or when the role filter hides
        /// it.
        /// </summary>
        CalibrationData historyCal = null;
        /// <summary>
        /// Data collected during the run. It is created when the user leaves Ready and written to
        /// the device by Save.
        /// </summary>
        CalibrationData newCalData = null;

        /// <summary>
        /// Working list of reference points. It is filled from DefaultCalPoints on the first
        /// right-button tap and resized by the count dialog.
        /// </summary>
        List<double> CalPoints;

        private string UnitStr = String.Empty;

        private ModuleType ModuleType;
        private Boolean isSource;

        private float _maxError = 0.0f;
        /// <summary>
        /// Maps the function type to a maximum error value. Function types that are not listed keep
        /// 0.
        /// </summary>
        void InitMaxError()
        {
            switch (CalItem)
            {
                case FunctionType.Volt:
                    _maxError = 3.0f;
                     
                    break;
                case FunctionType.Led:
                    _maxError = 30.0f;
                     
                    break;
                case FunctionType.Rtd:
                    _maxError = 3.0f;
                     
                    break;
                
                    
                case FunctionType.Resistance:
                    _maxError = 5000.0f;
                     
                    break;
                case FunctionType.VoltForRS2:
                    _maxError = 7.5f;
                     
                    break;
                case FunctionType.ResistanceForRS2:
                    _maxError = 400.0f;
                     
                    break;
            }
        }

        CalibrationState state = CalibrationState.None;

        /// <summary>
        /// Write-only property. Setting it stores the phase and reconfigures the visible controls,
        /// buttons and tables for that phase.
        /// </summary>
        private CalibrationState State
        {
            set
            {
                state = value;
                switch (value)
                {
                    case CalibrationState.None:
                        {
                            btnleft.Image = ImagesManager.BottomWhiteButton.Reset;
                            btnright.Image = ImagesManager.BottomWhiteButton.Run;
                            btnleft.Visible = true;
                            tbProcess.Visible = false;
                            tbResult.Visible = true;

                            // Reloads or filters historyCal before the table is filled, because
                            // FilltbResult reads both historyCal and pointsCount.
                            GetHistroyData();
                            if (historyCal != null)
                            {
                                // The saved point count replaces the default count, so the result
                                // table has one row per saved point.
                                pointsCount = historyCal.PointCount;
                                lblTime.Text = historyCal.CalibrationDate.ToString(DateTimeEx.FinalDateFormat);
                                lblTime.Visible = true;
                            }
                            else
                            {
                                // With no history, the label shows the date format text itself as
                                // an empty-date placeholder.
                                lblTime.Text = DateTimeEx.FinalDateFormat;
                                lblTime.Visible = true;
                            }

                            FilltbResult();
                            break;
                        }
                    case CalibrationState.Ready:
                        {
                            tbResult.Visible = false;
                            lblTime.Visible = false;
                            btnleft.Visible = true;
                            tbProcess.Visible = true;
                            // The right button is narrowed and moved to share the bottom row with
                            // the left button, which now acts as the previous-step button.
                            btnright.Size = new System.Drawing.Size(239, 80);
                            btnright.Location = new System.Drawing.Point(241, 720);
                            btnCount.Visible = true;

                            btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;
                            btnright.Image = ImagesManager.BottomWhiteButton.NextStep;

                            // Ready always begins from the first row, including when the user
                            // comes back from Calibrating.
                            currentCalIndex = 0;
                            // Builds the editable two-column table of index and reference for
                            // every point.
                            SourceInitProcesstable();
                            InterceptHomeKey = false;
                            break;
                        }
                    case CalibrationState.Calibrating:
                        {
                            // The home key is intercepted only while a run is in progress. Ready
                            // and the None setup leave it to the title bar.
                            InterceptHomeKey = true;
                            // Hides the count button so that the number of points cannot change
                            // after newCalData has been sized.
                            btnCount.Visible = false;
                            tbResult.Visible = false;
                            lblTime.Visible = false;
                            btnleft.Visible = true;
                            tbProcess.Visible = true;

                            btnright.Size = new System.Drawing.Size(239, 80);
                            btnright.Location = new System.Drawing.Point(241, 720);

                            btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;
                            btnright.Image = ImagesManager.BottomWhiteButton.NextStep;

                            currentCalIndex = 0;
                            // Rebuilds the process table with three columns and makes row 0 the
                            // active, editable row.
                            Source_InittbProcessAndNewData();
                            // Applies the active colors to all three cells of row 0. This also
                            // replaces the highlight color that Source_InittbProcessAndNewData
                            // gave the actual-value cell.
                            for (int i = 0; i < 3; i++)
                            {
                                TableCell cell = tbProcess[currentCalIndex][i];
                                tbProcess.SetCellText(cell, cell.Text, cell.Font,
                                TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                            }
                            refreshProcessValue = true;

                            break;
                        }
                    case CalibrationState.Complete:
                        break;
                }
            }
        }

        void lbCount_Tapped(object sender, EventArgs e)
        {
            // The arguments follow the low, high, decimals and unit order used for the reference
            // box, so the count is a whole number from 3 to 8.
            using (NewNumericBox box = new NewNumericBox(3, 8, 0, null))
            {
                box.Style = TextStyle.Small;
                box.Title = StringsManager.GetString("Count");
                try
                {
                    // If the box rejects the current count, it opens at 0 instead.
                    box.Value = pointsCount;
                }
                catch
                {
                    box.Value = 0;
                }
                box.TextSelected = true;
                if (box.ShowDialog() == DialogResult.OK)
                {
                    pointsCount = (int)box.Value;
                    // Grows the list with zero-valued points or cuts it from the end. For example,
                    // 5 points and a new count of 3 removes the last 2, while a new count of 7
                    // appends two 0.0 entries.
                    if (pointsCount >= CalPoints.Count)
                    {
                        CalPoints.AddRange(new double[pointsCount - CalPoints.Count]);
                    }
                    else
                    {
                        CalPoints.RemoveRange(pointsCount, CalPoints.Count - pointsCount);
                    }
                    // Pushes the resized list to the item info before the table is rebuilt. Old
                    // cell handlers are detached first so that no stale cell keeps a subscription.
                    ChangeCalCount();
                    ProcessTableCloseEvents();
                    SourceInitProcesstable();
                    tbProcess.Invalidate();
                    Invalidate();
                }
                
            }
        }
        /// <summary>
        /// Stores the points in the item info, with each point's lower and upper reference limits
        /// set to the point minus and plus CalPointsLimit. For example, a point of 10 with a limit
        /// of 0.5 gives 9.5 and 10.5. Nothing is stored while CalPoints is still null.
        /// </summary>
        private void ChangeCalCount()
        {
            if (CalPoints != null)
            {
                this.CaliItemInfo.SetCalPoints(CalPoints.ToArray(), CalPoints.Select(i => i - this.CaliItemInfo.CalPointsLimit).ToArray(), CalPoints.Select(i => i + CaliItemInfo.CalPointsLimit).ToArray());
            }
            
        }
        #endregion
        #region buttons

        /// <summary>
        /// Outside Ready it asks before leaving. Cancel keeps the form open, and OK releases the
        /// home-key interception before the title bar's home action runs.
        /// </summary>
        void HomeButton_Tapped(object sender, EventArgs e)
        {
            if (state != CalibrationState.Ready)
            {
                DialogResult result = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_Msg_AskToAbort),
                    StringsManager.GetString(StringsManager.Keys.Services_Calibration), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (DialogResult.Cancel == result) return;
            }
            InterceptHomeKey = false;
            titleBar.btnHome_Tapped(sender, e);
        }

        /// <summary>
        /// Back button of the title bar. Outside Ready it asks for confirmation, and if the user
        /// agrees the form closes with Cancel, so nothing collected in this run is saved.
        /// </summary>
        void LeftButton_Tapped(object sender, EventArgs e)
        {
            if (state != CalibrationState.Ready)
            {
                DialogResult result = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_Msg_AskToAbort),
                    StringsManager.GetString(StringsManager.Keys.Services_Calibration), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (DialogResult.Cancel == result) return;
            }
            
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// In None this button restores the item's stored correction on the device. In the other
        /// phases it steps back one point, but only for ElectricS modules. Any exception is logged
        /// and swallowed, so the form stays open.
        /// </summary>
        void btnleft_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (state == CalibrationState.None)
                {
                
                    if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_Msg_AskToResotre),
                        StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        Boolean isSuccess = false;

                        isSuccess = ElectricityS.Commands.RestoreLinearCorrectData(CaliItemInfo.ItemId);


                        if (isSuccess)
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_Msg_RestoreSucceed),
                                StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            // After a successful restore, no history is shown: the table goes back
                            // to placeholders and the label to the empty-date text.
                            historyCal = null;
                            FilltbResult();
                            lblTime.Text = DateTimeEx.FinalDateFormat;
                        }
                        else
                        {
                            Sound.Error();
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_Msg_RestoreFailed),
                                StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }
                else
                {
                    if (ModuleType == ModuleType.ElectricS)
                    {
                        ES_btnPrevious();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(typeof(int), "restoreCaliData" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Every right-button tap goes through ES_btnStartNext, which decides from the current
        /// phase what the tap does.
        /// </summary>
        void btnright_Tapped(object sender, EventArgs e)
        {
            ES_btnStartNext();
        }

        #endregion

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Rebuilds the two-column result table with one placeholder row per point. Saved values
        /// then overwrite the placeholders, except for NaN entries. Only the first pointsCount
        /// entries are used, so a longer history is cut off and a shorter one leaves the remaining
        /// rows as placeholders.
        /// </summary>
        private void FilltbResult()
        {
            tbResult.Clear();
            tbResult.Visible = true;
            
            tbResult.AddColumn(String.Format("{0}\r\n({1})", StringsManager.GetString(StringsManager.Keys.Calibration_Reference), UnitStr), 240); // "Reference Value
            tbResult.AddColumn(String.Format("{0}\r\n({1})", StringsManager.GetString(StringsManager.Keys.Calibration_AcutalValue), UnitStr), 240); // "Actual Value

            for (int i = 0; i < pointsCount; i++)
            {
                tbResult.AddRow(50, new String[] { nanStr, nanStr });
            }
            if (historyCal != null && historyCal.CalibrationPoints != null)
            {
                for (int i = 0; i < historyCal.CalibrationPoints.Length && i < pointsCount; i++)
                {
                    if (!float.IsNaN(historyCal.CalibrationPoints[i]))
                    {
                        tbResult.SetCellText(i, 0, TextConverter.Format(historyCal.CalibrationPoints[i], decimals, false));
                    }
                    if (!float.IsNaN(historyCal.ActualsPoints[i]))
                    {
                        tbResult.SetCellText(i, 1, TextConverter.Format(historyCal.ActualsPoints[i], decimals, false));
                    }
                }
            }
        }

        #region ES events

        /// <summary>
        /// Builds the three-column run table: point, reference and actual. Every cell in a row
        /// starts with that row's point value, so the actual defaults to the reference until the
        /// user enters a measurement. Only the active row gets edit icons and click handlers.
        /// </summary>
        private void Source_InittbProcessAndNewData()
        {
            tbProcess.Clear();
            tbProcess.AddColumn(String.Format("{0}\r\n({1})", StringsManager.GetString(StringsManager.Keys.Calibration_CalPoint), UnitStr), 160);
            tbProcess.AddColumn(String.Format("{0}\r\n({1})", StringsManager.GetString(StringsManager.Keys.Calibration_Reference), UnitStr), 160);
            tbProcess.AddColumn(String.Format("{0}\r\n({1})", StringsManager.GetString(StringsManager.Keys.Calibration_AcutalValue), UnitStr), 160);

            for (int i = 0; i < pointsCount; i++)
            {
                string pointText = TextConverter.Format(CalPoints[i], decimals, false);
                tbProcess.AddRow(50, new string[] { pointText, pointText, pointText });
            }

            TableCell cell = tbProcess[currentCalIndex][0];
            tbProcess.SetCellText(cell, cell.Text, cell.Font,
                TableCell.ActiveForeColor, TableCell.ActiveBackColor);

            cell = tbProcess[currentCalIndex][1];
            tbProcess.SetCellText(cell, cell.Text, cell.Font,
                TableCell.ActiveForeColor, TableCell.ActiveBackColor);
            cell.OnTableCellClick += new EventHandler(targetCell_OnTableCellClick);
            cell.Image = ImagesManager.General.EditSmall;

            cell = tbProcess[currentCalIndex][2];
            tbProcess.SetCellText(cell, cell.Text, cell.Font,
                ThemesManager.Theme.HighlightTextClr, TableCell.ActiveBackColor);
            cell.OnTableCellClick += new EventHandler(measureCell_OnTableCellClick);
            cell.Image = ImagesManager.General.EditSmall;

            tbProcess.Invalidate();
            Invalidate();
        }

        /// <summary>
        /// Builds the Ready table of index and reference. Every reference cell is editable through
        /// TargetCellTappedHandler.
        /// </summary>
        private void SourceInitProcesstable()
        {
            tbProcess.Clear();
            tbProcess.AddColumn(String.Format("{0}", StringsManager.GetString(StringsManager.Keys.PumpEfficiencyTest_Index)), 160);
            tbProcess.AddColumn(String.Format("{0}\r\n({1})", StringsManager.GetString(StringsManager.Keys.Calibration_Reference), UnitStr), 200);

            for (int i = 0; i < pointsCount; i++)
            {
                string pointText = TextConverter.Format(CalPoints[i], decimals, false);
                tbProcess.AddRow(50, new string[] { (i + 1).ToString(), pointText });
            }
            for (int i = 0; i < pointsCount; i++)
            {
                TableCell cell = tbProcess[i][1];
                // Removing the handler before adding it keeps a cell from being subscribed twice
                // when this table is rebuilt.
                cell.OnTableCellClick -= TargetCellTappedHandler;
                cell.OnTableCellClick += TargetCellTappedHandler;
                cell.Image = ImagesManager.General.EditSmall;
            }
            tbProcess.Invalidate();
            Invalidate();
        }

        /// <summary>
        /// Detaches the Ready handler from column 1 of every current row. This must run before the
        /// table is cleared and rebuilt.
        /// </summary>
        private void ProcessTableCloseEvents()
        {
            for (int i = 0; i < tbProcess.Rows.Count; i++)
            {
                TableCell cell = tbProcess[i][1];
                cell.OnTableCellClick -= TargetCellTappedHandler;
            }
        }
        /// <summary>
        /// Stores the user's measured actual value for the tapped row, both in newCalData and in
        /// column 2. If the cell text cannot be parsed, the box opens at 0.
        /// </summary>
        void measureCell_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            int curcellnum = cell.RowNumber;

            using (NewNumericBox box = new NewNumericBox())
            {
                box.Title = StringsManager.GetString(StringsManager.Keys.Calibration_AcutalValue);
                try
                {
                    box.Value = double.Parse(cell.Text);
                }
                catch
                {
                    box.Value = 0;
                }
                box.TextSelected = true;
                if (box.ShowDialog() == DialogResult.OK)
                {
                    // The value is narrowed to float because CalibrationData keeps float arrays.
                    StandarMeasureValue = (float)box.Value;
                    newCalData.ActualsPoints[curcellnum] = (float)box.Value;
                    tbProcess.SetCellText(curcellnum, 2, TextConverter.Format(newCalData.ActualsPoints[curcellnum], decimals, false));
                }
            }
        }

        /// <summary>
        /// Edits the reference of the tapped row during the run. The entry is bounded by that row's
        /// low and high limits from the item info. If the cell text cannot be parsed, the box opens
        /// at the default point.
        /// </summary>
        void targetCell_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            int curcellnum = cell.RowNumber;

            double defaultCalPoint = CaliItemInfo.DefaultCalPoints[curcellnum];
            double minerr = CaliItemInfo.CalSTDLowLimits[curcellnum];
            double maxerr = CaliItemInfo.CalSTDHighLimits[curcellnum];
            using (NewNumericBox box = new NewNumericBox(minerr, maxerr, decimals, UnitStr))
            {
                box.Title = StringsManager.GetString(StringsManager.Keys.Calibration_Reference);
                try
                {
                    box.Value = double.Parse(cell.Text);
                }
                catch
                {
                    box.Value = defaultCalPoint;
                }
                box.TextSelected = true;
                if (box.ShowDialog() == DialogResult.OK)
                {
                    // Tries up to five times to drive the output to the new value. If all five
                    // tries fail, nothing is stored and no message is shown.
                    for (int times = 0; times < 5; times++)
                    {
                        Boolean setSucceed = false;
                        // The pulse-frequency item is set through a frequency configuration in Hz.
                        // Every other item uses StartOutput on channel 0.
                        if (CalItemId == ESElectIndex.Freq_Pulse)
                        {
                            ESFrequencyConfig config = new ESFrequencyConfig(ElectricUnit.Hz, box.Value, ESWaveShape.NoWaveShape);
                            setSucceed = ElectricityS.Entity.CurrentChannel.SetConfig(config);
                        }
                        else
                        {
                            setSucceed = ChannelManager.Entity.StartOutput(0, box.Value);
                        }
                        if (setSucceed)
                        {
                            newCalData.CalibrationPoints[curcellnum] = (float)box.Value;
                            tbProcess.SetCellText(curcellnum, 1, TextConverter.Format(newCalData.CalibrationPoints[curcellnum], decimals, false));
                            // When TextConverter.Compare returns 1 for the gap against the
                            // tolerance, the actual is reset to the new reference. For example,
                            // with a tolerance of 0.5, an actual of 10 and a new reference of 12,
                            // the gap of 2 makes the actual 12.
                            if (TextConverter.Compare(Math.Abs(box.Value - newCalData.ActualsPoints[curcellnum]), CaltoStandarlimit) == 1)
                            {
                                newCalData.ActualsPoints[curcellnum] = (float)box.Value;
                                tbProcess.SetCellText(curcellnum, 2, TextConverter.Format(newCalData.ActualsPoints[curcellnum], decimals, false));
                            }
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shared handler for the reference cells. In Ready it only edits CalPoints and does not
        /// drive the output, and the value is not bounded. In any other phase it delegates to
        /// targetCell_OnTableCellClick.
        /// </summary>
        private void TargetCellTappedHandler(object sender, EventArgs e)
        {
            if (state == CalibrationState.Ready)
            {
                TableCell cell = sender as TableCell;
                int curcellnum = cell.RowNumber;

                using (NewNumericBox box = new NewNumericBox())
                {
                    box.Title = StringsManager.GetString(StringsManager.Keys.Calibration_Reference);
                    try
                    {
                        box.Value = double.Parse(cell.Text);
                    }
                    catch
                    {
                        box.Value = 0;
                    }
                    box.TextSelected = true;
                    if (box.ShowDialog() == DialogResult.OK)
                    {
                        CalPoints[curcellnum] = box.Value;
                        tbProcess.SetCellText(curcellnum, 1, TextConverter.Format(CalPoints[curcellnum], decimals, false));
                    }
                }
            }
            else
            {
                targetCell_OnTableCellClick(sender, e);
            }
        }
        /// <summary>
        /// Steps back one point. From row 0 it returns to None, which shows the history again and
        /// drops the run's table. Otherwise it first drives the output to the previous value in
        /// CalPoints. If that fails it stays on the current row and restores StandarMeasureValue.
        /// Only the StartOutput failure shows a message.
        /// </summary>
        private void ES_btnPrevious()
        {
            refreshProcessValue = false;
            if (currentCalIndex == 0)
            {
                State = CalibrationState.None;
            }
            else
            {
                StandarMeasureValue = CalPoints[currentCalIndex - 1];
                if (CalItemId == ESElectIndex.Freq_Pulse)
                {
                    ESFrequencyConfig config = new ESFrequencyConfig(ElectricUnit.Hz, StandarMeasureValue, ESWaveShape.NoWaveShape);
                    if (!ElectricityS.Entity.CurrentChannel.SetConfig(config))
                    {
                        StandarMeasureValue = CalPoints[currentCalIndex];
                        refreshProcessValue = true;
                        return;
                    }
                }
                else if (!ChannelManager.Entity.StartOutput(0, StandarMeasureValue))
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_SetTargetFailedMessage),
                        StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                         MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    StandarMeasureValue = CalPoints[currentCalIndex];
                    refreshProcessValue = true;
                    return;
                }

                // When currentCalIndex equals pointsCount, no row is active because the run is
                // past the last point, so only the NextStep image has to be restored.
                if (currentCalIndex == pointsCount)
                {
                    btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                }
                else
                {
                    TableCell cell = null;
                    cell = tbProcess[currentCalIndex][0];
                    tbProcess.SetCellText(cell, cell.Text, cell.Font,
                        TableCell.DefaultForeColor, TableCell.DefaultBackColor);

                    cell = tbProcess[currentCalIndex][1];
                    // Removing a new delegate works because delegates to the same method on the
                    // same object compare equal, so this unhooks the handler that was added when
                    // the row became active.
                    cell.OnTableCellClick -= new EventHandler(targetCell_OnTableCellClick);
                    cell.Image = null;
                    tbProcess.SetCellText(cell, cell.Text, cell.Font,
                        TableCell.DefaultForeColor, TableCell.DefaultBackColor);

                    cell = tbProcess[currentCalIndex][2];
                    cell.OnTableCellClick -= new EventHandler(measureCell_OnTableCellClick);
                    cell.Image = null;
                    tbProcess.SetCellText(cell, cell.Text, cell.Font,
                         TableCell.DefaultForeColor, TableCell.DefaultBackColor);
                }

                // Moves the active row up and makes its reference and actual cells editable again.
                currentCalIndex--;

                TableCell cellTarget = tbProcess[currentCalIndex][0];
                tbProcess.SetCellText(cellTarget, cellTarget.Text, cellTarget.Font,
                    TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                cellTarget = tbProcess[currentCalIndex][1];
                cellTarget.Image = ImagesManager.General.EditSmall;
                tbProcess.SetCellText(cellTarget, cellTarget.Text, cellTarget.Font,
                    TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                cellTarget.OnTableCellClick += new EventHandler(targetCell_OnTableCellClick);

                TableCell cellMeasure = tbProcess[currentCalIndex][2];
                cellMeasure.Image = ImagesManager.General.EditSmall;
                tbProcess.SetCellText(cellMeasure, cellMeasure.Text, cellMeasure.Font,
                    ThemesManager.Theme.HighlightTextClr, TableCell.ActiveBackColor);
                cellMeasure.OnTableCellClick += new EventHandler(measureCell_OnTableCellClick);
            }
        }

        /// <summary>
        /// Drives the phases with the right button. None loads the default points and moves to
        /// Ready. Ready creates newCalData, drives the output to the first point and moves to
        /// Calibrating. Calibrating moves one row forward or saves.
        /// </summary>
        private void ES_btnStartNext()
        {
            if (state == CalibrationState.None)
            {
                pointsCount = CaliItemInfo.DefaultCalPoints.Length;
                CalPoints = CaliItemInfo.DefaultCalPoints.ToList();
                State = CalibrationState.Ready;
                return;
            }
            else if (state == CalibrationState.Ready)
            {
                currentCalIndex = 0;
                // Both arrays start as copies of CalPoints, so every actual defaults to its
                // reference. For example, points 0, 5 and 10 give references and actuals of 0, 5
                // and 10.
                newCalData = new CalibrationData(CalItemId, Validity.VALID_WITH_USER_DATA, (byte)pointsCount,
                    CalPoints.ToArray(), CalPoints.ToArray(), DateTime.Now);

                StandarMeasureValue = CalPoints[0];
                if (CalItemId == ESElectIndex.Freq_Pulse)
                {
                    // For the pulse frequency, the output is started on channel 0 before the
                    // frequency itself is configured.
                    ChannelManager.Entity.StartOutput(0, 10000);
                    ESFrequencyConfig config = new ESFrequencyConfig(ElectricUnit.Hz, StandarMeasureValue, ESWaveShape.NoWaveShape);
                    if (!ElectricityS.Entity.CurrentChannel.SetConfig(config))
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_SetTargetFailedMessage),
                            StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // If the first point cannot be set, the form stays in Ready so the user
                        // can edit the points and try again.
                        return;
                    }
                }
                else if (!ChannelManager.Entity.StartOutput(0, StandarMeasureValue))
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_SetTargetFailedMessage),
                        StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    return;
                }

                State = CalibrationState.Calibrating;
                return;
            }
            else
            {
                refreshProcessValue = false;
                // Reached when the right button shows Save, because the user cancelled the save
                // prompt or the save failed. The next tap retries Save.
                if (currentCalIndex >= pointsCount)
                {
                    Save();
                    return;
                }
                // The output changes only when there is a next point. When the last row is left,
                // the output stays as it is and the row index moves past the end.
                if (currentCalIndex + 1 < pointsCount)
                {
                    Boolean setSucceed = false;
                    StandarMeasureValue = CalPoints[currentCalIndex + 1];
                    if (CalItemId == ESElectIndex.Freq_Pulse)
                    {
                        ESFrequencyConfig config = new ESFrequencyConfig(ElectricUnit.Hz, StandarMeasureValue, ESWaveShape.NoWaveShape);
                        setSucceed = ElectricityS.Entity.CurrentChannel.SetConfig(config);
                        // A frequency failure shows its message and returns here, so the shared
                        // failure check below only handles StartOutput.
                        if (!setSucceed)
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_SetTargetFailedMessage),
                            StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                             MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                            StandarMeasureValue = CalPoints[currentCalIndex];
                            refreshProcessValue = true;
                            return;
                        }
                    }
                    else
                    {
                        setSucceed = ChannelManager.Entity.StartOutput(0, StandarMeasureValue);
                    }
                    if (!setSucceed)
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_SetTargetFailedMessage),
                            StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        StandarMeasureValue = CalPoints[currentCalIndex];
                        refreshProcessValue = true;
                        return;
                    }
                }

                TableCell cell = tbProcess[currentCalIndex][0];
                tbProcess.SetCellText(cell, cell.Text, cell.Font,
                     TableCell.DefaultForeColor, TableCell.DefaultBackColor);
                cell = tbProcess[currentCalIndex][1];
                cell.OnTableCellClick -= new EventHandler(targetCell_OnTableCellClick);
                cell.Image = null;
                tbProcess.SetCellText(cell, cell.Text, cell.Font,
                     TableCell.DefaultForeColor, TableCell.DefaultBackColor);

                cell = tbProcess[currentCalIndex][2];
                cell.OnTableCellClick -= new EventHandler(measureCell_OnTableCellClick);
                cell.Image = null;
                tbProcess.SetCellText(cell, cell.Text, cell.Font,
                     TableCell.DefaultForeColor, TableCell.DefaultBackColor);
               

                // Example with pointsCount 3: taps at rows 0 and 1 drive the output to points 1
                // and 2, and a tap at row 2 moves the index to 3. The index then equals
                // pointsCount, the save prompt appears and the button shows Save.
                currentCalIndex++;
                if (currentCalIndex == pointsCount)
                {
                    DialogResult result = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_Msg_AskToSave),
                    StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    // If the user cancels, or the save fails, the form stays open and the next tap
                    // reaches the save branch above.
                    if (DialogResult.OK == result) Save();

                    btnright.Image = ImagesManager.BottomWhiteButton.Save;
                }
                else
                {

                    TableCell cellTarget = tbProcess[currentCalIndex][0];
                    tbProcess.SetCellText(cellTarget, cellTarget.Text, cellTarget.Font,
                        TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                    cellTarget = tbProcess[currentCalIndex][1];
                    cellTarget.Image = ImagesManager.General.EditSmall;
                    tbProcess.SetCellText(cellTarget, cellTarget.Text, cellTarget.Font,
                        TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                    cellTarget.OnTableCellClick += new EventHandler(targetCell_OnTableCellClick);

                    TableCell cellMeasure = tbProcess[currentCalIndex][2];
                    cellMeasure.Image = ImagesManager.General.EditSmall;
                    tbProcess.SetCellText(cellMeasure, cellMeasure.Text, cellMeasure.Font,
                        ThemesManager.Theme.HighlightTextClr, TableCell.ActiveBackColor);
                    cellMeasure.OnTableCellClick += new EventHandler(measureCell_OnTableCellClick);
                }
                // Set even after the last row, when no row is active.
                refreshProcessValue = true;
            }

        }

        private void GetHistroyData()
        {
            // The RS2 functions and the frequency read their history from the device. Other items
            // only filter an already loaded historyCal by role. With no data loaded, they stay null.
            switch (CalItem)
            {
                case FunctionType.VoltForRS2:
                case FunctionType.CurrentForRS2:
                case FunctionType.ResistanceForRS2:
                case FunctionType.ElectricS_Frequency:
                    // Each entry into None reads the history again from the device and overwrites
                    // historyCal through the out argument.
                    ElectricityS.Commands.GetLinearCorrectData(CalItemId, out historyCal);
                    break;
                default:
                    if (historyCal != null)
                    {
                        // NOT_COUNT_USERCAL data is never shown. Factory data is hidden from the
                        // User role, and user data is hidden from the Factory and Admin roles.
                        if (historyCal.DataType == Validity.NOT_COUNT_USERCAL)
                            historyCal = null;
                        else if (historyCal.DataType == Validity.FACTORY_CALIBRATION && this.Role == CalibrationRole.User)
                            historyCal = null;
                        else if (historyCal.DataType == Validity.USER_CALIRATION && (this.Role == CalibrationRole.Factory || this.Role == CalibrationRole.Admin))
                            historyCal = null;
                    }
                    break;
            }
        }


        #endregion

        #region Save
        /// <summary>
        /// Stamps the data with the time it is saved and writes it to the device. On success the
        /// dialog closes with OK. On failure a message is shown and the form stays in Calibrating.
        /// </summary>
        private void Save()
        {
            newCalData.CalibrationDate = DateTime.Now;
            Boolean setLCRes = false;
            setLCRes = ElectricityS.Commands.SetLinearCorrectData(newCalData);
            if (setLCRes)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.Calibration_Msg_SaveFailed),
                StringsManager.GetString(StringsManager.Keys.Services_Calibration),
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #endregion

        #region Components Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. Other cleanup is left to the base
            // class.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates only the title bar and the hidden count button. The tables, label and bottom
        /// buttons are added later by CalibrationScreen.AddControls in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnCount = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Normal_With_BackButton;
          
            // 
            // btnCount
            // 
            this.btnCount.Location = new System.Drawing.Point(380, 260);
            this.btnCount.Size = new System.Drawing.Size(90, 200);
            this.btnCount.LocalizableTextKeyword = "Setup";
            this.btnCount.Visible = false;
            this.btnCount.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnCount.ActivedBackColor = SOLVIZA.Resources.ThemesManager.Theme.ActiveButtonColor;
            // 
            // CalibrationLinearCorrectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnCount);         
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationLinearCorrectForm";
            this.Text = "CalibrationLinearCorrectForm";
            this.ResumeLayout(false);
           
        }

        /// <summary>
        /// Title bar whose back button goes through LeftButton_Tapped. Its title can be set through
        /// the Title property.
        /// </summary>
        private ucTitleBar titleBar;
        /// <summary>
        /// Opens the point-count dialog. It is visible only in Ready.
        /// </summary>
        private ucButton btnCount;

        #endregion

    }
}
