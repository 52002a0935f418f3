/*
 * Drives a full-screen calibration dialog for one measuring item of a current clamp module, moving
 * between a Ready state and a Calibrating state through the State setter. Ready shows the stored
 * calibration that matches the role and offers restore or start. Calibrating walks through the
 * default points one row at a time. A subscription to CC.OnProcessValueChanged streams live
 * readings into the active row while refreshProcessValue allows it, and each Next press freezes
 * one reading into newCalData. After the last point, Save writes newCalData to the module and a
 * record, and closing the form sets the module back to its current range.
 */
#region Using Directives

using CALTYPE = SOLVIZA.UI.Setup.CalibrationType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using SOLVIZA.Resources;

using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;

using SOLVIZA.UI.Components.PopupForms;
using XmasCE.Application.Core;
using XmasCE.OS;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using XmasCE.Conversion;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Core;
#endregion Using Directives


namespace SOLVIZA.UI.Setup.Calibration.Calibration.ExtClamp
{
    public class MultiClampCaliForm : ucForm
    {
        #region Type
        #endregion

        #region Constants

        /// <summary>
        /// Placeholder shown in result cells that have no stored value.
        /// </summary>
        private const string nanStr = "----";
        private const string nullTime = "------";

        #endregion

        /// <summary>
        /// Module that supplies calibration commands, range switching and the live reading event
        /// used throughout the form.
        /// </summary>
        private CurrentClampModule CC;

        ucLabel lblTime;
        ucTable tbResult, tbProcess;
        ucButton btnleft, btnright;

        private ucTitleBar titleBar;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Item selector from the caller; it picks the item info in the constructor and is passed
        /// as the range to SetRange when calibration starts.
        /// </summary>
        byte _itemID = 0;

        /// <summary>
        /// Number of decimals used for every displayed value and for the numeric entry boxes.
        /// </summary>
        private int decimals = 3;

        /// <summary>
        /// Gate for the live-reading handler: while false, incoming readings are ignored, so it is
        /// cleared before any step that moves currentCalIndex.
        /// </summary>
        private bool refreshProcessValue = false;

        #region Variables

        /// <summary>
        /// Half-width of the allowed edit window around a default calibration point; it is copied
        /// from the item info.
        /// </summary>
        private double CaltoStandarlimit = 0;
        /// <summary>
        /// Row count for both tables; the constructor and each new calibration set it to the
        /// default point count, and Ready replaces it with the stored count when a matching
        /// calibration exists.
        /// </summary>
        private int pointsCount = 5;

        /// <summary>
        /// Row being measured; it is -1 until calibration starts and equals pointsCount once every
        /// point has been taken.
        /// </summary>
        int currentCalIndex = -1;

        /// <summary>
        /// historyCal is the stored calibration shown in Ready, or null when none matches the role;
        /// newCalData collects the reference values and readings of the run in progress.
        /// </summary>
        CalibrationData historyCal, newCalData;

        byte CalItemId = 0;

        CalibrationItemInfo CaliItemInfo = null;
        private List<double> CalPoints = new List<double>();
        private string UnitStr = "";
        /// <summary>
        /// Latest live reading for the active row; NaN means no reading has arrived since the row
        /// became active.
        /// </summary>
        private double CurrentValue = double.NaN;

        private CalibrationRole Role { get; set; }

        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }
        CalibrationState state = CalibrationState.None;
        /// <summary>
        /// Setting the state also rebuilds the screen for it. Ready reloads the stored calibration,
        /// and Calibrating starts a fresh run at row 0. Complete changes only the stored value.
        /// </summary>
        private CalibrationState State
        {
            set
            {
                state = value;
                switch (value)
                {
                    case CalibrationState.Ready:
                        InterceptHomeKey = false;

                        btnleft.Image = ImagesManager.BottomWhiteButton.Reset;
                        btnright.Image = ImagesManager.BottomWhiteButton.Run;
                        btnleft.Visible = true;
                        // Only the device role may restore, so for other roles the left button is
                        // hidden and the right button spans the full 480-pixel width.
                        if (Role != CalibrationRole.DeviceCal)
                        {
                            btnleft.Visible = false;
                            btnright.Size = new Size(480, 80);
                            btnright.Location = new Point(0, 720);
                        }

                        tbProcess.Visible = false;
                        tbResult.Visible = true;
                        lblTime.Visible = true;

                        // Reads the stored calibration for this role and item; a null result
                        // leaves the result table showing placeholders.
                        CC.CClampCommands.GetCalibrationData(Role, CalItemId, out historyCal);
                        // Discards a stored calibration whose type does not belong to this role: a
                        // factory type is never shown, a user type is hidden for DeviceCal, and a
                        // sensor type is hidden for FactoryCal and DataReading.
                        if (historyCal != null)
                        {
                            if (historyCal.DataType == (byte)CALTYPE.Factory)
                            {
                                historyCal = null;                              
                            }
                            else if (historyCal.DataType == (byte)CALTYPE.User 
                                && Role == CalibrationRole.DeviceCal)
                            {
                                historyCal = null;                              
                            }
                            else if(historyCal.DataType == (byte)CALTYPE.Sensor
                                && (Role == CalibrationRole.FactoryCal || Role == CalibrationRole.DataReading))
                            {
                                historyCal = null;  
                            }
                        }
                        
                        // The result table takes its row count from the stored calibration, so a
                        // stored run with a different number of points is shown in full.
                        if (historyCal != null)
                        {
                            pointsCount = historyCal.PointCount;
                            lblTime.Text = historyCal.CalibrationDate.ToString(DateTimeEx.FinalDateFormat);
                        }
                        else
                        {
                            // With no matching calibration, the date label shows the format
                            // pattern text itself as a placeholder.
                            lblTime.Text = DateTimeEx.FinalDateFormat;
                        }

                        FilltbResult();

                        break;
                    case CalibrationState.Calibrating:
                        InterceptHomeKey = true;

                        tbResult.Visible = false;
                        lblTime.Visible = false;
                        btnleft.Visible = true;

                        tbProcess.Visible = true;
                        btnright.Size = new Size(239, 80);
                        btnright.Location = new Point(241, 720);
                        btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;

                        btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                        // Each entry into Calibrating restarts at row 0 with no reading and a
                        // freshly built newCalData, so values from an earlier run are not kept.
                        currentCalIndex = 0;
                        CurrentValue = double.NaN;
                        Measure_InittbProcessAndNewData();


                        // Removing before adding keeps a single subscription when the form returns
                        // to Calibrating after stepping back to Ready.
                        CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
                        CC.OnProcessValueChanged += CurrentChannel_OnProcessValueChanged;
                        // Highlights all three cells of the active row.
                        for (int i = 0; i < 3; i++)
                        {
                            var tempCell = tbProcess[currentCalIndex][i];
                            tbProcess.SetCellText(tempCell, tempCell.Text, tempCell.Font,
                                  TableCell.ActiveForeColor, TableCell.ActiveBackColor);
                        }

                        // Live readings are enabled only after the table and newCalData exist,
                        // because the handler indexes both with currentCalIndex.
                        refreshProcessValue = true;
                        break;
                    case CalibrationState.Complete:
                        break;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the item info from itemID, then creates the tables, label and buttons in code and
        /// ends by entering Ready, which already calls the module to load stored data.
        /// </summary>
        public MultiClampCaliForm(CalibrationRole role,CurrentClampModule cc,byte itemID)
        {
            InitializeComponent();
            Role = role;
            CC = cc;
            _itemID = itemID;
            // Only item IDs 0 and 1 set CaliItemInfo. Any other value leaves it null, and the
            // property reads below then throw.
            switch(_itemID)
            {
                case 0://Measure

                     // minimum value of 0mA(4mA) and maximum of 25mA(20mA) 
                    CaliItemInfo = new CalibrationItemInfo(cc, itemID, "mA", ElectricUnit.mA, 2.0, new double[] { 4.0, 20.0 }, new double[] { 0.0, 20.0 }, new double[] { 4.0, 25.0 });
                    break;
                case 1://Accessory CT
                    CaliItemInfo = new CalibrationItemInfo(cc, itemID, "mA", ElectricUnit.mA, 2.0, new double[] { 0.0, 100.0 }, new double[] { 0.0, 95.0 }, new double[] { 4.0, 100.0 });
                    break;
            }
            CalItemId = CaliItemInfo.ItemId;
            CaltoStandarlimit = CaliItemInfo.CalPointsLimit;	
            UnitStr = CaliItemInfo.CaliItemUnit.Name;
            

            // Uses the length of the default point list, two for both items, so pointsCount is 2
            // before Ready possibly replaces it.
            this.pointsCount = CaliItemInfo.DefaultCalPoints.Length;
            SuspendLayout();
          
            titleBar.Style = TitleBarStyle.NormalClose;
            // Replaces the title shown by the title bar with a fixed range text chosen by item.
            titleBar.Title = itemID == 0 ? "(-25~25)mA" : "(-100~100)mA";
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += new EventHandler(LeftButton_Tapped);

            tbResult = new ucTable();
            tbResult.Location = new Point(0, 200);
            tbResult.Size = new Size(480, 400);
            tbResult.ColumnHeadAlwaysVisible = true;
            tbResult.ColumnHeadHeight = 70;

            tbProcess = new ucTable();
            tbProcess.Size = new Size(480, 450);
            tbProcess.Location = new Point(0, 200);
            tbProcess.Visible = false;
            tbProcess.ColumnHeadAlwaysVisible = true;
            tbProcess.ColumnHeadHeight = 90;

            lblTime = new ucLabel();
            lblTime.Size = new Size(300, 40);
            lblTime.Location = new Point(180, 660);
            lblTime.Text = DateTimeEx.FinalDateFormat;

            btnleft = new ucButton();
            btnleft.Size = new Size(239, 80);
            btnleft.Location = new Point(0, 720);
            btnleft.Tapped += new EventHandler(btnleft_Tapped);

            btnright = new ucButton();
            btnright.Size = new Size(239, 80);
            btnright.Location = new Point(241, 720);
            btnright.Image = ImagesManager.BottomWhiteButton.Run;
            btnright.Tapped += new EventHandler(btnright_Tapped);

            Controls.Add(tbProcess);
            Controls.Add(tbResult);
            Controls.Add(lblTime);
            Controls.Add(btnleft);
            Controls.Add(btnright);
             // Entering Ready here fills the result table and sets the date label before the form
             // is shown.
             State =  CalibrationState.Ready;
            ResumeLayout(false);
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Leaving the form needs confirmation outside Ready, because a run in progress would be
        /// lost; choosing Cancel keeps the form open.
        /// </summary>
        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            if (state != CalibrationState.Ready)
            {
                if (DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToAbort"),
                   StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }
            DialogResult = DialogResult.Cancel;  
        }

        /// <summary>
        /// In Calibrating the left button steps back one row. In Ready, where it is visible only
        /// for DeviceCal, it asks to restore the module's calibration for this item.
        /// </summary>
        private void btnleft_Tapped(object sender, EventArgs e)
        {
            if (state == CalibrationState.Calibrating || state == CalibrationState.Complete)
            {
                btnPrevious();
            }
            else
            {
                if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"),
                   StringsManager.GetString("Services_Calibration"),
                   MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    bool result;
                    // The module reports success as a bool; nothing on screen changes unless it
                    // succeeds.
                    result = CC.CClampCommands.RestoreCalibrationData(Role, _itemID);
					
                    if (result)
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // After a successful restore, the stored values are no longer shown: the
                        // table falls back to placeholders and the date to its placeholder.
                        historyCal = null;
                        FilltbResult();
                        lblTime.Text = DateTimeEx.FinalDateFormat;
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            
        }
        private void btnright_Tapped(object sender, EventArgs e)
        {
            btnStartNext();
        }

        /// <summary>
        /// Sets the module back to its current range whatever state the form is in. A failure only
        /// shows a warning and does not stop closing. Unsubscribing stops readings from reaching a
        /// closed form.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!CC.CClampCommands.SetRange(CC.CurrentRange))
            {
                GlobalPopupManager.ShowMessagePopup( StringsManager.GetString("Calibration_Msg_SwitchRangeFailed"),
                   StringsManager.GetString("Services_Calibration"),
                   MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
            base.OnClosing(e);
        }

        /// <summary>
        /// Rebuilds the result table with a reference column and an actual column, and fills
        /// pointsCount rows with placeholders before overwriting them from historyCal.
        /// </summary>
        private void FilltbResult()
        {
            tbResult.Clear();
            tbResult.Visible = true;
           
            tbResult.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_Reference"), UnitStr), 240);
            tbResult.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 240);

            for (int i = 0; i < pointsCount; i++)
            {
                tbResult.AddRow(50, new string[] { nanStr,nanStr });
            }

            // Copies at most pointsCount stored pairs and skips NaN entries, so those cells keep
            // the placeholder. ActualsPoints is indexed within the bound of CalibrationPoints and
            // must be at least as long.
            if (historyCal != null && historyCal.CalibrationPoints != null)
            {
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
        /// <summary>
        /// Starts a new run from the item defaults. CalPoints holds the nominal point of each row,
        /// and newCalData takes the same values as its reference points and a zeroed reading array.
        /// </summary>
        private void Measure_InittbProcessAndNewData()
        {
            pointsCount = CaliItemInfo.DefaultCalPoints.Length;
            CalPoints = CaliItemInfo.DefaultCalPoints.ToList();

            double[] actualsPoints = new double[pointsCount];

            // The stored type depends on the role: DeviceCal writes a factory-type calibration and
            // every other role writes a user type, which matches the filter applied in Ready.
            newCalData = new CalibrationData(CalItemId, 
                (byte)((Role == CalibrationRole.DeviceCal) ? CALTYPE.Factory : CALTYPE.User), 
                (byte)pointsCount,
                        CalPoints.ToArray(), actualsPoints, DateTime.Now);

            tbProcess.Clear();
            tbProcess.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_CalPoint"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_Reference"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})",
                StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 160);
            for (int i = 0; i < pointsCount; i++)
            {
                string actual = TextConverter.Format(CalPoints[i], decimals, false);
                string reference = TextConverter.Format(newCalData.CalibrationPoints[i], decimals, false);

                // Each row shows the nominal point and the editable reference; the reference cell
                // gets an edit icon and a click handler, removed first so a rebuild never stacks
                // handlers.
                tbProcess.AddRow(50, new string[] { actual, reference });
                tbProcess[i][1].Image = ImagesManager.General.EditSmall;
                tbProcess[i][1].OnTableCellClick -= Measure_OnTableCellClick;
                tbProcess[i][1].OnTableCellClick += Measure_OnTableCellClick;
            }
        }
        /// <summary>
        /// Edits a nominal point within plus or minus CaltoStandarlimit of its default. For
        /// example, a default of 4.0 with a limit of 2.0 gives an entry range of 2.0 to 6.0.
        /// Unreadable cell text starts the box at the default.
        /// </summary>
        private void Measure_OnTableCell_DefaultStandardClick(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            int rowIndex = cell.RowNumber;
            double midValue = CaliItemInfo.DefaultCalPoints[rowIndex];
            double minValue = midValue-CaltoStandarlimit;
            double maxValue = midValue + CaltoStandarlimit;

            using (NewNumericBox newNumeric = new NewNumericBox(minValue, maxValue, decimals, this.UnitStr))
            {
                newNumeric.Title = StringsManager.GetString("Calibration_CalPoint");
                try
                {
                    newNumeric.Value = double.Parse(cell.Text);
                }
                catch
                {
                    newNumeric.Value = midValue;
                }
                newNumeric.TextSelected = true;
                if (newNumeric.ShowDialog() == DialogResult.OK)
                {
                    CalPoints[rowIndex] = (float)newNumeric.Value;
                    tbProcess.SetCellText(rowIndex, 0,
                      TextConverter.Format(CalPoints[rowIndex], decimals, false));
                }
            }
        }

        /// <summary>
        /// Lets the operator enter the reference value actually applied at this row, bounded by the
        /// item's per-row low and high limits. The result is stored in newCalData, which the
        /// live-reading colouring then compares against.
        /// </summary>
        private void Measure_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            int rowIndex = cell.RowNumber;


            double minValue = CaliItemInfo.CalSTDLowLimits[rowIndex];
            double maxValue = CaliItemInfo.CalSTDHighLimits[rowIndex];
            using (NewNumericBox newNumeric = new NewNumericBox(minValue, maxValue, decimals, this.UnitStr))
            {
                double calPoint = CalPoints[rowIndex];
                newNumeric.Title = StringsManager.GetString("Calibration_Reference");
                try
                {
                    // If the cell text does not parse as a number, the box opens at the row's
                    // nominal point instead.
                    newNumeric.Value = double.Parse(cell.Text);
                }
                catch
                {
                    newNumeric.Value = calPoint;
                }
                newNumeric.TextSelected = true;
                if (newNumeric.ShowDialog() == DialogResult.OK)
                {
          

                    // Stored as float because newCalData keeps its points in single precision.
                    newCalData.CalibrationPoints[rowIndex] = (float)newNumeric.Value;
                    tbProcess.SetCellText(rowIndex, 1,
                        TextConverter.Format(newCalData.CalibrationPoints[rowIndex], decimals, false));
                }
            }

        }
        /// <summary>
        /// Steps back one row. From row 0 it returns to Ready. From the finished position it only
        /// restores the Next image, because no row is active there. Otherwise it clears the active
        /// row's reading and highlight first.
        /// </summary>
        private void btnPrevious()
        {
            // Readings are paused while currentCalIndex changes so the handler cannot write into a
            // row being reset.
            refreshProcessValue = false;
            if (currentCalIndex == 0)
            {
                CC.OnProcessValueChanged -= CurrentChannel_OnProcessValueChanged;
                State = CalibrationState.Ready;
                return;
            }
            else if (currentCalIndex == pointsCount)
            {
                // At index pointsCount the right button shows Save; stepping back brings back
                // Next.
                btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
            }
            else
            {
                // Only the displayed reading is cleared; the value already saved in newCalData for
                // this row is overwritten when Next is pressed on it again.
                tbProcess.SetCellText(currentCalIndex, 2, "");
                for (int i = 0; i < 3; i++)
                {
                    var tempCell = tbProcess[currentCalIndex][i];
                    tbProcess.SetCellText(tempCell, tempCell.Text, tempCell.Font,
                          TableCell.DefaultForeColor, TableCell.DefaultBackColor);
                }
            }

            // The row stepped back to becomes active again, and the previous value is discarded so
            // a fresh reading is needed before Next.
            currentCalIndex--;
            CurrentValue = double.NaN;
            for (int i = 0; i < 3; i++)
            {
                var tempCell = tbProcess[currentCalIndex][i];
                tbProcess.SetCellText(tempCell, tempCell.Text, tempCell.Font,
                      TableCell.ActiveForeColor, TableCell.ActiveBackColor);
            }

            // Next removed the edit icon and handler from this row, so they are put back to allow
            // its reference to be edited again.
            tbProcess[currentCalIndex][1].Image = ImagesManager.General.EditSmall;
            tbProcess[currentCalIndex][1].OnTableCellClick -= Measure_OnTableCellClick;
            tbProcess[currentCalIndex][1].OnTableCellClick += Measure_OnTableCellClick;
            refreshProcessValue = true;
        }
        /// <summary>
        /// The right button starts calibration from Ready, records the current reading and advances
        /// in Calibrating, and saves once every point is taken. For example, with two points, Next
        /// on row 0 and then on row 1 asks to save, and a later press calls Save directly.
        /// </summary>
        private void btnStartNext()
        {
            if (state == CalibrationState.Ready)
            {
                // The range switch must succeed before calibration starts; on failure the form
                // stays in Ready.
                if (!CC.CClampCommands.SetRange(_itemID))
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SwitchRangeFailed"),
                       StringsManager.GetString("Services_Calibration"),
                       MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                State = CalibrationState.Calibrating;
                return;
            }

            // Paused before the checks so the active row cannot change under the handler; each
            // path that keeps measuring turns it back on.
            refreshProcessValue = false;

            // Reached after the last point, when the right button shows Save.
            if (currentCalIndex >= pointsCount)
            {
                Save();
                return;
            }


            // This captures the last value the handler stored for this row. Before any reading
            // arrives, it is NaN and Next waits for a reading.
            double value = CurrentValue;
            if (double.IsNaN(value))
            {
                refreshProcessValue = true;
                return;
            }

            // Freezes the reading into newCalData and shows it in the reading column.
            newCalData.ActualsPoints[currentCalIndex] = NumericConverter.ConvertToFloat(value);
            tbProcess.SetCellText(currentCalIndex, 2, TextConverter.Format(value, decimals, false));
            // A measured row's reference is locked by removing its edit handler and icon.
            tbProcess[currentCalIndex][1].OnTableCellClick -= Measure_OnTableCellClick;
            tbProcess[currentCalIndex][1].Image = null;
            for (int i = 0; i < 3; i++)
            {
                var tempCell = tbProcess[currentCalIndex][i];
                tbProcess.SetCellText(tempCell, tempCell.Text, tempCell.Font,
                      TableCell.DefaultForeColor, TableCell.DefaultBackColor);
            }

            // The next row starts without a reading, so Next has no effect on it until a new value
            // arrives.
            currentCalIndex++;
            CurrentValue = double.NaN;
            // After the last row, refreshProcessValue stays false because currentCalIndex now
            // equals pointsCount and would index past the table. Declining the save prompt still
            // leaves Save on the right button.
            if (currentCalIndex >= pointsCount)
            {
                if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToSave"),
                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    Save();
                }

                btnright.Image = ImagesManager.BottomWhiteButton.Save;
                return;
            }

            for (int i = 0; i < 3; i++)
            {
                var tempCell = tbProcess[currentCalIndex][i];
                tbProcess.SetCellText(tempCell, tempCell.Text, tempCell.Font,
                      TableCell.ActiveForeColor, TableCell.ActiveBackColor);
            }

            refreshProcessValue = true;
        }

        /// <summary>
        /// The reading event can arrive off the UI thread, so the work is marshalled onto it before
        /// the table is touched.
        /// </summary>
        private void CurrentChannel_OnProcessValueChanged(IChannel sender)
        {
            UIHelper.UIThread(this, () =>
            {
                if (refreshProcessValue)
                {
                    // The reading is taken from CC.SensorRawVar rather than from the channel that
                    // raised the event, and it replaces CurrentValue each time.
                    var cell = tbProcess[currentCalIndex, 2];
                    CurrentValue = CC.SensorRawVar.Value;

                    // Out-of-tolerance readings are only coloured with the alarm colour; they do
                    // not block Next.
                    bool isExceed = IsExceed(CurrentValue, newCalData.CalibrationPoints[currentCalIndex]);
                    tbProcess.SetCellText(cell, TextConverter.Format(CurrentValue, decimals),
                        isExceed ? ThemesManager.Theme.AlarmTextClr : TableCell.ActiveForeColor);
                }
            });
        }

        /// <summary>
        /// Returns true when either value is NaN or infinite, or when their difference exceeds 10
        /// percent of the second argument. With a reference of 20, a reading of 22.5 differs by
        /// 2.5, more than 2.0, and is flagged, while 21.5 is not. A reference of 0 gives a
        /// threshold of 0, so any nonzero difference is flagged.
        /// </summary>
        private bool IsExceed(double setPoint, double measureValue)
        {
            if (double.IsNaN(setPoint) || double.IsInfinity(setPoint) ||
                double.IsNaN(measureValue) || double.IsInfinity(measureValue))
                return true;
            else if (Math.Abs(setPoint - measureValue) > measureValue * 0.1)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Stamps the run with the current time and writes it to the module. Only on success is a
        /// record saved and the dialog closed with OK. On failure a warning is shown and the form
        /// stays at the final step, so pressing Save tries again.
        /// </summary>
        private void Save()
        {
            newCalData.CalibrationDate = DateTime.Now;
            bool result = false;

            // The module call returns whether the write succeeded; this result decides both the
            // record save and the dialog result.
            result = CC.CClampCommands.SetCalibrationData(Role, newCalData);

            if (result)
            {
                CalibrationRecordManager.SaveExtCurrentClampCaliRecord(Role, CC, CaliItemInfo, newCalData);
            }
            if (result)
            {

                DialogResult = DialogResult.OK;

            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"),
                                       StringsManager.GetString("Services_Calibration"),
                                       MessageBoxButtons.OK, MessageBoxIcon.Warning);
               
            }
            
          
        }
     
        #endregion

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates only the title bar and sizes the borderless form to 480 by 800; the constructor
        /// adds the other controls and changes the title bar style afterward.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.BackClose;
            this.titleBar.TabIndex = 1;
            // 
            // MultiClampCaliForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "MultiClampCaliForm";
            this.Text = "MultiClampCaliForm";
            this.ResumeLayout(false);
        }
    }
}
