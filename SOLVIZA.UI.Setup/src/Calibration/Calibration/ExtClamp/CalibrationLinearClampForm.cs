/*
 * Runs a touch-screen form that calibrates the linear correction of a current clamp module for one
 * item, moving between screens through the State property. On the idle screen it reads the stored
 * correction from the module and lists its reference and actual values. The right button then
 * loads default target points for editing. A second tap builds a new CalibrationData, switches the
 * module range and starts linear correction. While measuring, process-value events refresh the
 * live reading of the highlighted row, each Next tap stores that reading and advances, and after
 * the last row the data is written back to the module. Closing the form resets the module range,
 * stops linear correction and detaches the event handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.OS;
using System.Linq;
namespace SOLVIZA.UI.Setup.Calibration.Calibration.ExtClamp
{
    public class CalibrationLinearClampForm : ucForm
    {
        /// <summary>
        /// Placeholder for result cells that have no stored value; every row shows it when no
        /// stored correction exists.
        /// </summary>
        const string nanStr = "----";
        const string nullTime = "------";
        CurrentClampModule CC;
        ucLabel lblTime;
        ucTable tbResult;
        ucTable tbProcess;
        CalibrationRole Role { get; set; }
        /// <summary>
        /// Item ID from the caller. It picks the item description in the constructor, is the range
        /// set on the module when measuring starts, and is the item restored on the idle screen.
        /// </summary>
        byte _itemID = 0;
        /// <summary>
        /// Number of decimal places for every value shown in the tables.
        /// </summary>
        int decimals = 3;
        /// <summary>
        /// Gates the live process-value handler. It is cleared while a row is being stored or
        /// undone, so the handler never writes into a row that is changing, and set again once the
        /// active row is settled.
        /// </summary>
        bool refreshProcessValue = false;
        /// <summary>
        /// Half-width of the allowed band around a default point, taken from the item description.
        /// </summary>
        double CaltoStandarlimit = 0;
        /// <summary>
        /// Number of rows in both tables. It comes from the item defaults, from stored history on
        /// the idle screen, or from the count dialog.
        /// </summary>
        int pointsCount = 5;
        /// <summary>
        /// Row being measured. It runs from 0 up to pointsCount, and the value pointsCount means
        /// every row has been recorded and the right button saves.
        /// </summary>
        int currentCalIndex = -1;
        ucButton btnleft, btnright;
        private byte CalItemId = 0;
        private CalibrationItemInfo CaliItemInfo = null;
        CalibrationData historyCal;
        /// <summary>
        /// Target points edited in the Ready state. It must hold at least pointsCount entries,
        /// because both table builders index it up to that count.
        /// </summary>
        private List<double> CalPoints = new List<Double>();
        /// <summary>
        /// Correction data being built. Its reference array starts from CalPoints, and its actual
        /// array is filled one row per Next step.
        /// </summary>
        CalibrationData newCalData;
        string UnitStr = "";
        /// <summary>
        /// Latest raw sensor reading, written by the event handler and recorded by the Next step.
        /// It is NaN until the first event arrives.
        /// </summary>
        double CurrentValue = double.NaN;
        bool isSource = false;
        float _maxError = 3;
        /// <summary>
        /// Half-width of the band the reference dialog allows around a cell's current value while
        /// measuring.
        /// </summary>
        float limitValue = 1f;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Write-only; it forwards the text to the title bar.
        /// </summary>
        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }
        CalibrationState state = CalibrationState.None;
        /// <summary>
        /// Assigning a state rebuilds the screen for it, so this setter is the way to move between
        /// screens. It first clears home-key interception, which only the Calibrating case turns
        /// back on.
        /// </summary>
        CalibrationState State
        {
            set
            {
                state = value;
                InterceptHomeKey = false;

                switch (value)
                {

                    case CalibrationState.None:
                        {

                            btnleft.Image = ImagesManager.BottomWhiteButton.Reset;
                            btnright.Image = ImagesManager.BottomWhiteButton.Run;

                            btnleft.Visible = true;
                            tbProcess.Visible = false;
                            tbResult.Visible = true;
                            btnCount.Visible = false;

                            // Reads the stored correction for this item from the module;
                            // historyCal stays null when none is returned.
                            CC.CClampCommands.GetLinearCorrectData(CalItemId, out historyCal);

                            if (historyCal != null)
                            {
                                // The row count follows the stored data so the result table
                                // matches it.
                                pointsCount = historyCal.PointCount;
                                lblTime.Text = historyCal.CalibrationDate.ToString(DateTimeEx.FinalDateFormat);
                                lblTime.Visible = true;
                            }
                            else
                            {
                                // Without stored data, the label shows the date format pattern
                                // itself as a placeholder.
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


                            // Only Ready and Calibrating set the right button's size and position
                            // here, on top of the constructor's layout.
                            btnright.Size = new Size(240, 80);
                            btnright.Location = new Point(480 - 239, 800 - 80);
                            btnCount.Visible = true;
                            btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;

                            btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                            currentCalIndex = 0;
                        // This reads CalPoints, so CalPoints must already hold pointsCount
                        // entries. btnStartNext loads the defaults before entering this state.
                        MeasureInitProcesstable();

                            break;
                        }
                    case CalibrationState.Calibrating:
                        {
                            InterceptHomeKey = true;
                            btnCount.Visible = false;
                            tbResult.Visible = false;
                            lblTime.Visible = false;
                            btnleft.Visible = true;
                            tbProcess.Visible = true;

                            btnright.Size = new Size(240, 80);
                            btnright.Location = new Point(480 - 239, 800 - 80);
                            btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;
                            btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                            currentCalIndex = 0;
                            // Builds the three-column table from newCalData, so newCalData must
                            // exist before this state is set, as btnStartNext ensures.
                            Measure_InittbProcessAndNewData();
                            CC.CClampCommands.StartLinearCorrect(true);
                            // Removing before adding keeps a single subscription when this state
                            // is entered again after stepping back to Ready.
                            CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
                            CC.OnProcessValueChanged += CurrentChannel_OnProcessValueChanged;
                            // Highlights all three cells of row 0 as the active point.
                            for (int c = 0; c < 3; c++)
                            {
                                var cell = tbProcess[currentCalIndex][c];
                                tbProcess.SetCellText(cell, cell.Text, cell.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                            }
                            // Live readings start only after the table exists and row 0 is active.
                            refreshProcessValue = true;
                            break;
                        }
                    case CalibrationState.Complete:
                        break;


                }
            }
        }
        private ucButton btnCount;
        public CalibrationLinearClampForm(CurrentClampModule cc, byte itemID)
        {
            InitializeComponent();
            CC = cc;
            _itemID = itemID;
            // Picks the item description by ID; the two cases differ in the number arrays passed.
            switch (_itemID)
            {
                case 0:
                    this.CaliItemInfo = new CalibrationItemInfo(cc, itemID, "mA", ElectricUnit.mA, 2,
                      new double[] { 4, 20 }, new double[] { 0, 20 }, new double[] { 4, 25 });

                    break;
                case 1:
                    this.CaliItemInfo = new CalibrationItemInfo(cc, itemID, "mA", ElectricUnit.mA, 2,
                      new double[] { 0, 100 }, new double[] { 0, 95 }, new double[] { 4, 100 });
                    break;
            }


            CalItemId = CaliItemInfo.ItemId;

            CaltoStandarlimit = CaliItemInfo.CalPointsLimit;
            UnitStr = CaliItemInfo.CaliItemUnit.Name;

            // The default row count is the number of default points, until stored data overrides
            // it on the idle screen.
            pointsCount = CaliItemInfo.DefaultCalPoints.Length;

            SuspendLayout();
            titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
            titleBar.Title = StringsManager.GetString("Calibration_ATM");

            // DialogResult None stops the back button from closing the form on its own, so
            // LeftButton_Tapped decides.
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += LeftButton_Tapped;

            // Both tables sit at the same location; the state setter shows one at a time.
            tbResult = new SOLVIZA.Windows.Forms.ucTable();
            tbResult.Location = new Point(0, 200);
            tbResult.Size = new Size(480, 400);
            tbResult.ColumnHeadAlwaysVisible = true;
            tbResult.ColumnHeadHeight = 70;

            tbProcess = new SOLVIZA.Windows.Forms.ucTable();
            tbProcess.Size = new Size(480, 500);
            tbProcess.Location = new Point(0, 200);
            tbProcess.Visible = false;
            tbProcess.ColumnHeadAlwaysVisible = true;
            tbProcess.ColumnHeadHeight = 70;

            lblTime = new SOLVIZA.Windows.Forms.ucLabel();
            lblTime.Size = new Size(300, 40);
            lblTime.Location = new Point(180, 50 + 70 + 130 + 400 + 10);
            lblTime.Text = DateTimeEx.FinalDateFormat;

            btnleft = new SOLVIZA.Windows.Forms.ucButton();
            btnleft.Size = new Size(239, 80);
            btnleft.Location = new Point(0, 800 - 80);
            btnleft.Tapped += new EventHandler(btnleft_Tapped);


            btnright = new SOLVIZA.Windows.Forms.ucButton();
            btnright.Size = new Size(239, 80);
            btnright.Location = new Point(480 - 239, 800 - 80);
            btnright.Image = ImagesManager.BottomWhiteButton.Run;
            btnright.Tapped += new EventHandler(btnright_Tapped);
            // btnCount is created in InitializeComponent, so this subscription must come after
            // that call.
            btnCount.Tapped += lbCount_Tapped;

            Controls.Add(tbProcess);
            Controls.Add(tbResult);
            Controls.Add(lblTime);
            Controls.Add(btnleft);
            Controls.Add(btnright);

            // Setting the idle state last is needed because its setter uses the module, both
            // tables, the label and both buttons created above, and it loads the stored
            // correction.
            State = CalibrationState.None;

            ResumeLayout(false);

        }
        /// <summary>
        /// Lets the user choose 2 to 8 points, then resizes CalPoints to match. Growing appends
        /// zero entries and shrinking drops the tail. For example, going from 5 to 7 adds two 0.0
        /// points, and going to 3 removes the last two.
        /// </summary>
        void lbCount_Tapped(object sender, EventArgs e)
        {
            using (var nForm = new SOLVIZA.UI.Components.NewNumericBox(2, 8, 0, null)
            {
                Style = TextStyle.Special,

                Title = StringsManager.GetString("Count")
            })
            {
                try
                {
                    nForm.Value = pointsCount;
                }
                catch
                {
                    // If the current count cannot be shown, the dialog starts at 0.
                    nForm.Value = 0;
                }
                nForm.TextSelected = true;
                if (nForm.ShowDialog() == DialogResult.OK)
                {

                    pointsCount = (int)nForm.Value;
                    if (pointsCount >= CalPoints.Count)
                    {
                        CalPoints.AddRange(new double[pointsCount - CalPoints.Count]);
                    }
                    else
                    {
                        CalPoints.RemoveRange(pointsCount, CalPoints.Count - pointsCount);
                    }
                    // The Ready table is rebuilt so its rows follow the new pointsCount.
                    MeasureInitProcesstable();
                    tbProcess.Invalidate();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Pushes the current points into the item description with bounds of each point minus and
        /// plus CalPointsLimit. For example, a point of 4 with a limit of 0.5 gives bounds of 3.5
        /// and 4.5.
        /// </summary>
        void ChangeCalCount()
        {
            if (CalPoints != null)
            {
                CaliItemInfo.SetCalPoints(CalPoints.ToArray(), CalPoints.Select(i => i - CaliItemInfo.CalPointsLimit).ToArray(), CalPoints.Select(i => i + CaliItemInfo.CalPointsLimit).ToArray());
            }
        }
        void LeftButton_Tapped(object sender, EventArgs e)
        {
            // Leaving while editing points or measuring asks first; Cancel keeps the form open.
            if (state == CalibrationState.Ready || state == CalibrationState.Calibrating)
            {
                if (DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToAbort"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }
            // Setting the dialog result closes the modal form, which runs OnClosing.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Left bottom button. While measuring it steps back a row. In Ready it returns to the idle
        /// screen, which reloads stored data. On the idle screen it offers to restore the module's
        /// correction for this item.
        /// </summary>
        void btnleft_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (state == CalibrationState.Calibrating || state == CalibrationState.Complete)
                {
                    btnPrevious();
                    return;
                }
                else if (state == CalibrationState.Ready)
                    State = CalibrationState.None;
                else
                {

                    if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        bool ReturnValue;
                        ReturnValue = CC.CClampCommands.RestoreLinearCorrectData(_itemID);
                        if (ReturnValue)
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            // After a restore, stored values are dropped so the result table shows
                            // only placeholders; pointsCount keeps its last value.
                            historyCal = null;
                            FilltbResult();
                            lblTime.Text = DateTimeEx.FinalDateFormat;
                        }
                        else
                        {
                            Sound.Error();
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions here are logged and not rethrown, so the form stays open in its
                // current state.
                LogHelper.WriteInfo(typeof(int), "restoreCaliData" + ex.Message + ex.StackTrace);
            }


        }
        void btnright_Tapped(object sender, EventArgs e)
        {
            btnStartNext();
        }
        /// <summary>
        /// Runs on every close, including from the idle screen. It sets the range back to the
        /// module's current range, stops linear correction and removes the live handler.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!CC.CClampCommands.SetRange(CC.CurrentRange))
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SwitchRangeFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            CC.CClampCommands.StartLinearCorrect(false);
            CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
            base.OnClosing(e);
        }

        /// <summary>
        /// Rebuilds the result table with pointsCount placeholder rows, then overwrites the cells
        /// the stored data covers. Rows past the stored arrays and NaN values keep the placeholder.
        /// For example, three stored points with pointsCount 5 fill rows 0 to 2 and leave rows 3
        /// and 4 as placeholders.
        /// </summary>
        private void FilltbResult()
        {
            tbResult.Clear();
            tbResult.Visible = true;
            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 240);
            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 240);
            for (int i = 0; i < pointsCount; i++)
            {
                tbResult.AddRow(50, nanStr, nanStr);
            }
            if (historyCal != null && historyCal.CalibrationPoints != null)
            {
                for (int i = 0; i < historyCal.CalibrationPoints.Length && i < pointsCount; i++)
                {
                    if (!float.IsNaN(historyCal.CalibrationPoints[i]))
                    {
                        tbResult.SetCellText(i, 0, TextConverter.Format(historyCal.CalibrationPoints[i], decimals, false));
                    }
                    // ActualsPoints uses the same loop bound as CalibrationPoints, so both stored
                    // arrays are expected to have equal length.
                    if (!float.IsNaN(historyCal.ActualsPoints[i]))
                    {
                        tbResult.SetCellText(i, 1, TextConverter.Format(historyCal.ActualsPoints[i], decimals, false));
                    }
                }
            }
        }
        /// <summary>
        /// Builds the measuring table. Column 0 shows the targets from CalPoints, column 1 the
        /// editable references from newCalData, and column 2 stays empty until a reading is taken.
        /// </summary>
        void Measure_InittbProcessAndNewData()
        {
            tbProcess.Clear();

            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_CalPoint"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 160);

            for (int i = 0; i < pointsCount; i++)
            {
                var calPointString = TextConverter.Format(CalPoints[i], decimals, false);
                var newString = TextConverter.Format(newCalData.CalibrationPoints[i], decimals, false);
                tbProcess.AddRow(50, calPointString, newString);
                // Only the reference column is editable. Its icon and handler are removed when the
                // row's reading is stored.
                tbProcess[i][1].Image = ImagesManager.General.EditSmall;
                tbProcess[i][1].OnTableCellClick -= Measure_OnTableCellClick;
                tbProcess[i][1].OnTableCellClick += Measure_OnTableCellClick;


            }
            tbProcess.Invalidate();
            Invalidate();
        }

        /// <summary>
        /// Edits a target point within that row's default point plus or minus CaltoStandarlimit.
        /// For example, a default of 20 with a limit of 5 allows 15 to 25. The result is narrowed
        /// to float before storing.
        /// </summary>
        void Measure_OnTableCell_DefaultStandardClick(object sender, EventArgs e)
        {
            TableCell defineCell = sender as TableCell;
            var rowNumber = defineCell.RowNumber;
            double DefaultValue = CaliItemInfo.DefaultCalPoints[rowNumber];
            double minValue, maxValue;
            minValue = DefaultValue - CaltoStandarlimit;
            maxValue = DefaultValue + CaltoStandarlimit;
            using (var nForm = new SOLVIZA.UI.Components.NewNumericBox(minValue, maxValue, decimals, UnitStr)
            {
                Title = StringsManager.GetString("Calibration_CalPoint")
            })
            {

                try
                {
                    nForm.Value = double.Parse(defineCell.Text);
                }
                catch
                {
                    nForm.Value = DefaultValue;
                }
                nForm.TextSelected = true;
                if (nForm.ShowDialog() == DialogResult.OK)
                {
                    CalPoints[rowNumber] = (float)nForm.Value;
                    tbProcess.SetCellText(rowNumber, 0, TextConverter.Format(CalPoints[rowNumber], decimals, false));
                }
            }

        }
        /// <summary>
        /// Edits a row's reference within its shown value plus or minus limitValue. With the cell
        /// showing 4.000 and limitValue 1, the dialog accepts 3 to 5.
        /// </summary>
        void Measure_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell defineCell = sender as TableCell;
            var rowNumber = defineCell.RowNumber;
            double minValue, maxValue;
            minValue = double.Parse(defineCell.Text) - limitValue;
            maxValue = double.Parse(defineCell.Text) + limitValue;
            using (var nForm = new SOLVIZA.UI.Components.NewNumericBox(minValue, maxValue, decimals, UnitStr))
            {
                var defaultValue = CalPoints[rowNumber];

                nForm.Title = StringsManager.GetString("Calibration_Reference");

                try
                {
                    nForm.Value = double.Parse(defineCell.Text);
                }
                catch
                {
                    nForm.Value = defaultValue;
                }
                nForm.TextSelected = true;
                if (nForm.ShowDialog() == DialogResult.OK)
                {
                    // Only newCalData changes, so column 0 keeps the target while the saved
                    // reference follows the edit; the value is narrowed to float.
                    newCalData.CalibrationPoints[rowNumber] = (float)nForm.Value;
                    tbProcess.SetCellText(rowNumber, 1, TextConverter.Format(newCalData.CalibrationPoints[rowNumber], decimals, false));
                }
            }
        }
        /// <summary>
        /// Builds the Ready table of 1-based row numbers and target points from CalPoints; each
        /// target cell opens TargetCellTappedHandler.
        /// </summary>
        private void MeasureInitProcesstable()
        {
            tbProcess.Clear();
            tbProcess.AddColumn(string.Format("{0}", StringsManager.GetString("PumpEfficiencyTest_Index")), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 200);
            for (int i = 0; i < pointsCount; i++)
            {
                string vString = TextConverter.Format(CalPoints[i], decimals, false);
                tbProcess.AddRow(50, (i + 1).ToString(), vString);
            }
            for (int i = 0; i < pointsCount; i++)
            {
                var item = tbProcess[i][1];
                // Remove-then-add keeps one handler per cell when the table is rebuilt.
                item.OnTableCellClick -= TargetCellTappedHandler;
                item.OnTableCellClick += TargetCellTappedHandler;
                item.Image = ImagesManager.General.EditSmall;
            }
            tbProcess.Invalidate();
            Invalidate();

        }

        /// <summary>
        /// Acts only in the Ready state. The dialog has no range limits, and an unparsable cell
        /// starts it at 0. The result goes into CalPoints, which the next Start copies into
        /// newCalData.
        /// </summary>
        private void TargetCellTappedHandler(object sender, EventArgs e)
        {
            if (state == CalibrationState.Ready)
            {
                var cell = sender as TableCell;
                int rowIndex = cell.RowNumber;
                using (var nForm = new SOLVIZA.UI.Components.NewNumericBox())
                {
                    nForm.Title = StringsManager.GetString("Calibration_Reference");
                    try
                    {
                        nForm.Value = double.Parse(cell.Text);
                    }
                    catch
                    {
                        nForm.Value = 0;
                    }
                    nForm.TextSelected = true;
                    if (nForm.ShowDialog() == DialogResult.OK)
                    {
                        CalPoints[rowIndex] = nForm.Value;
                        tbProcess.SetCellText(rowIndex, 1, TextConverter.Format(CalPoints[rowIndex], decimals, false));
                    }
                }
            }
        }

        /// <summary>
        /// Steps back one row while measuring. At row 0 it returns to Ready and keeps CalPoints. At
        /// pointsCount, when all rows are done, it only restores the Next image, since no row has
        /// that index. Otherwise it blanks and unhighlights the current row. The previous row is
        /// then highlighted and its reference cell made editable again, and its stored actual value
        /// stays until the next Next overwrites it.
        /// </summary>
        void btnPrevious()
        {
            // Live updates stop first so the handler cannot write into a row while the active row
            // changes.
            refreshProcessValue = false;
            if (currentCalIndex == 0)
            {
                // Unsubscribing here stops updates on the Ready screen; entering Calibrating again
                // subscribes anew.
                CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
                State = CalibrationState.Ready;
            }
            else
            {
                if (currentCalIndex == pointsCount)
                {
                    btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                }
                else
                {
                    tbProcess.SetCellText(currentCalIndex, 2, "");
                    for (int c = 0; c < 3; c++)
                    {
                        var cell = tbProcess[currentCalIndex][c];
                        tbProcess.SetCellText(cell, cell.Text, cell.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor);
                    }
                }
                currentCalIndex -= 1;
                for (int c = 0; c < 3; c++)
                {
                    var cell = tbProcess[currentCalIndex][c];
                    tbProcess.SetCellText(cell, cell.Text, cell.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                }
                tbProcess[currentCalIndex][1].Image = ImagesManager.General.EditSmall;
                tbProcess[currentCalIndex][1].OnTableCellClick -= Measure_OnTableCellClick;
                tbProcess[currentCalIndex][1].OnTableCellClick += Measure_OnTableCellClick;
                refreshProcessValue = true;
            }
        }

        /// <summary>
        /// Right bottom button. From idle it loads the default points and shows Ready. From Ready
        /// it builds newCalData, switches the module range to this item and starts measuring. While
        /// measuring it stores the live reading for the active row and advances, and once every row
        /// is recorded it saves.
        /// </summary>
        private void btnStartNext()
        {
            if (state == CalibrationState.None)
            {
                pointsCount = CaliItemInfo.DefaultCalPoints.Length;
                // A fresh copy of the defaults replaces any earlier edits or count changes.
                CalPoints = CaliItemInfo.DefaultCalPoints.ToList();
                State = CalibrationState.Ready;

            }
            else if (state == CalibrationState.Ready)
            {
                currentCalIndex = 0;
                // Reference and actual arrays are given as two separate copies of CalPoints.
                newCalData = new CalibrationData(CalItemId, (byte)CalibrationType.User, (byte)pointsCount, CalPoints.ToArray(), CalPoints.ToArray(), DateTime.Now);
                // The range is set before entering Calibrating, whose setter starts linear
                // correction; OnClosing sets it back.
                CC.CClampCommands.SetRange(_itemID);
                State = CalibrationState.Calibrating;


            }
            else
            {
                refreshProcessValue = false;
                // Reached when the button already shows Save after the last row, for example after
                // the save prompt was declined.
                if (currentCalIndex >= pointsCount)
                {
                    Save();
                    return;
                }
                else
                {
                    // Takes the last reading delivered by the event handler; CurrentValue is still
                    // NaN if no reading has arrived yet.
                    double value = CurrentValue;
                    newCalData.ActualsPoints[currentCalIndex] = NumericConverter.ConvertToFloat(value);
                    tbProcess.SetCellText(currentCalIndex, 2, TextConverter.Format(value, decimals, false));
                    // The stored row is locked: its reference cell loses its handler and icon
                    // until btnPrevious restores them.
                    tbProcess[currentCalIndex][1].OnTableCellClick -= Measure_OnTableCellClick;
                    tbProcess[currentCalIndex][1].Image = null;
                    for (int c = 0; c < 3; c++)
                    {
                        var cell = tbProcess[currentCalIndex][c];
                        tbProcess.SetCellText(cell, cell.Text, cell.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor);
                    }
                    // Example with pointsCount 5: storing row 4 makes currentCalIndex 5, which
                    // leads to the save prompt.
                    currentCalIndex += 1;
                    if (currentCalIndex >= pointsCount)
                    {
                        if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToSave"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                        {
                            Save();
                        }
                        // If the prompt is declined, the button shows Save and the next tap
                        // reaches the save branch above.
                        btnright.Image = ImagesManager.BottomWhiteButton.Save;
                        return;
                    }
                    for (int c = 0; c < 3; c++)
                    {
                        var cell = tbProcess[currentCalIndex][c];
                        tbProcess.SetCellText(cell, cell.Text, cell.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                    }
                    refreshProcessValue = true;
                }
            }
        }


        /// <summary>
        /// The body runs through UIHelper.UIThread for this form before touching the table. It
        /// reads CC.SensorRawVar rather than the sender, keeps the reading in CurrentValue for the
        /// Next step, and colours the active cell with the alarm colour when IsExceed reports a
        /// deviation.
        /// </summary>
        void CurrentChannel_OnProcessValueChanged(IChannel sender)
        {
            UIHelper.UIThread(this, () =>
            {
                if (refreshProcessValue)
                {
                    var cell = tbProcess[currentCalIndex, 2];
                    CurrentValue = CC.SensorRawVar.Value;
                    // Arguments go in as (reading, reference), so the 10 percent band comes from
                    // the reference. With a reference of 20, a reading of 22.5 is off by 2.5,
                    // which is more than 2, and shows the alarm colour; 21.5 stays normal.
                    Boolean isException = IsExceed(CurrentValue, newCalData.CalibrationPoints[currentCalIndex]);
                    tbProcess.SetCellText(cell, TextConverter.Format(CurrentValue, decimals), isException ? ThemesManager.Theme.AlarmTextClr : TableCell.ActiveForeColor);
                }
            });
        }

        /// <summary>
        /// True when either value is NaN or infinite, or when they differ by more than a tenth of
        /// the second argument. With a second argument of 0, any nonzero difference counts as
        /// exceeding.
        /// </summary>
        bool IsExceed(double setPoint, double measureValue)
        {
            if (double.IsNaN(setPoint) || double.IsInfinity(setPoint) || double.IsNaN(measureValue) || double.IsInfinity(measureValue))
            {
                return true;
            }
            else
                if (Math.Abs(setPoint - measureValue) > measureValue * 0.1)
                {
                    return true;
                }
                else
                    return false;
        }

        /// <summary>
        /// Stamps the new data with the current time and writes it to the module. Only on success
        /// is the record saved and the dialog result set to OK, which closes the form. On failure a
        /// warning is shown and the form stays open, so the right button can save again.
        /// </summary>
        private void Save()
        {
            newCalData.CalibrationDate = DateTime.Now;
            bool ReturnValue = false;
            ReturnValue = CC.CClampCommands.SetLinearCorrectData(newCalData);
            if (ReturnValue)
            {
                ///记录数据的时间和工作人员
                CalibrationRecordManager.SaveExtCurrentClampCaliRecord(Role, CC, CaliItemInfo, newCalData);
            }


            if (ReturnValue)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }


        /// <summary>
        /// Disposes the designer components along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnCount = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.SpecialButton;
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
            // CalibrationLinearClampForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnCount);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationLinearClampForm";
            this.Text = "CalibrationLinearClampForm";
            this.ResumeLayout(false);

        }

        #endregion

    }

}
