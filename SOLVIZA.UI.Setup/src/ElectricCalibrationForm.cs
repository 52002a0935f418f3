/*
 * Runs a point-by-point calibration of one item on either the measure board (ElectricM) or the
 * source board (ElectricS). In Ready it shows the stored record in a result table; while
 * calibrating it shows a live table with one row per point. The State setter rebuilds the screen
 * for each state. The right button starts a run and advances points through EM_btnStartNext or
 * ES_btnStartNext, and the left button steps back or, in Ready, clears stored data. Both paths
 * share currentCalIndex, pointsCount, CalPoints and newCalData, and Save writes newCalData to the
 * board and closes the form with OK on success.
 */
namespace SOLVIZA.UI.Setup
{
    using SOLVIZA.Core;
    using SOLVIZA.Marketing.Authoriaztion;
    using SOLVIZA.Module;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.Common;
    using SOLVIZA.Module.ElectricM;
    using SOLVIZA.Module.ElectricS;
    using OnChannelProcessValueChangedEventHandler = SOLVIZA.Module.ElectricM.OnChannelProcessValueChangedEventHandler;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Base;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.UI.Setup.Calibration;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using XmasCE.Application.Core;
    using XmasCE.Conversion;
    using XmasCE.IO.Log;
    using XmasCE.OS;

    /// <summary>
    /// Electric Calibration Form.
    /// </summary>
    public class ElectricCalibrationForm : ucForm
    {
        #region Constant.

        /// <summary>
        /// Placeholder text for result cells that have no value, and for the live cell when a
        /// reading is NaN or infinite.
        /// </summary>
        private const string nanStr = "----";
        private const string nullTime = "------";

        #endregion Constant.

        #region Instance Fields.

        private System.ComponentModel.IContainer components;

        private ucTitleBar titleBar;
        #endregion Instance Fields.

        #region Dispose.

        /// <summary>
        /// Release resource.
        /// </summary>
        /// <param name="disposing">Release state.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the ElectricityM event subscription is
            // removed in OnClosing and in Save instead.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.H1;
            this.titleBar.TabIndex = 0;
            // 
            // ElectricCalibrationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "EMCalibrationForm";
            this.Text = "EMCalibrationForm";
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code.

        /// <summary>
        /// sets or gets Role.
        /// </summary>
        private CalibrationRole Role { get; set; }

        /// <summary>Calibrates the item of the measure (ElectricM) or source (ElectricS) board.</summary>
        public ElectricCalibrationForm(CalibrationRole role, ModuleType moduleType, CalibrationItemInfo caliItemInfo)
        {
            // Must run first: titleBar is created here and is used a few lines below.
            InitializeComponent();
            this.Role = role;
            this.ModuleType = moduleType;
            this.CaliItemInfo = caliItemInfo;
            this.CalItemId = caliItemInfo.ItemId;
            this.CalItem = caliItemInfo.FunType;
            this.UnitStr = caliItemInfo.CaliItemUnit.Name;
            // The channel's decimals drive the formatting of every cell, the rounding of live
            // readings and the precision of each numeric entry box.
            this.decimals = caliItemInfo.Channel.Decimals;
            this.CaltoStandarlimit = caliItemInfo.CalPointsLimit;
            // This is the starting row count; the Ready state may replace it with the PointCount
            // of a stored record.
            this.pointsCount = caliItemInfo.DefaultCalPoints.Length;
            // InitMaxError switches on CalItem, so it has to follow the assignment of CalItem.
            // Items with no case there keep _maxError at 0, so IsExceed flags any nonzero
            // deviation for them.
            InitMaxError();

            // Clearing the button's DialogResult leaves closing to LeftButton_Tapped, which first
            // asks for confirmation while a run is in progress.
            this.titleBar.LeftButton.DialogResult = DialogResult.None;
            this.titleBar.LeftButton.Tapped += new EventHandler(this.LeftButton_Tapped);
            // CalibrationScreen.AddControls creates the time label, both tables and both bottom
            // buttons and returns them through out parameters. Those fields stay null until this
            // call, so nothing that touches them may run earlier.
            CalibrationScreen.AddControls(this, 480, new EventHandler(this.btnleft_Tapped), new EventHandler(this.btnright_Tapped),
                out this.lblTime, out this.tbResult, out this.tbProcess, out this.btnleft, out this.btnright);
            // Entering Ready loads history and fills the result table, so it needs the controls
            // returned above.
            this.State = CalibrationState.Ready;
        }

        #region Properties.

        /// <summary>
        /// Sets title.
        /// </summary>
        public string Title
        {
            set
            {
                // Only forwards the text to the title bar; there is no getter.
                titleBar.Title = value;
            }
        }

        /// <summary>
        /// These five controls are created and placed by CalibrationScreen.AddControls in the
        /// constructor, not by InitializeComponent.
        /// </summary>
        private ucLabel lblTime;
        private ucTable tbResult;
        private ucTable tbProcess;
        private ucButton btnleft;
        private ucButton btnright;

        #region protected State.

        /// <summary>
        /// Sets state.
        /// </summary>
        private CalibrationState State
        {
            // Every assignment rebuilds the screen for the new state, even when the value is
            // unchanged, so assigning Ready again reloads history. The property has no getter, so
            // the handlers read the state field instead.
            set
            {
                state = value;
                switch (value)
                {
                    case CalibrationState.Ready:
                        // No run is in progress in Ready, so the Home key is not intercepted.
                        InterceptHomeKey = false;
                        btnleft.Image = ImagesManager.BottomWhiteButton.Reset;
                        btnright.Image = ImagesManager.BottomWhiteButton.Run;
                        btnleft.Visible = true;
                        tbProcess.Visible = false;
                        tbResult.Visible = true;

                        // historyCal is only replaced when CalItem matches a case in
                        // GetHistroyData; for any other item it keeps its previous value.
                        GetHistroyData();
                        if (historyCal != null)
                        {//如果是原厂校准且校准记录是强发或空或有效值 
                            // A record is hidden when it is OEM, when it is User data and the role
                            // is Factory, or when it is Factory data and the role is Service or
                            // Qualified. Because && binds tighter than ||, each role test pairs
                            // only with its own DataType. For example, a User record under the
                            // Service role stays visible.
                            if (historyCal.DataType == (byte)CalibrationType.OEM
                                || historyCal.DataType == (byte)CalibrationType.User && Role == CalibrationRole.Factory //原厂校准不显示现场数据 
                                || historyCal.DataType == (byte)CalibrationType.Factory && (Role == CalibrationRole.Service || Role == CalibrationRole.Qualified)//现场校准不显示原厂值
                                )
                                historyCal = null;
                        }
                        if (historyCal != null)
                        {
                            // The result table then gets exactly as many rows as the record holds
                            // points.
                            pointsCount = historyCal.PointCount;
                            lblTime.Text = historyCal.CalibrationDate.ToString(DateTimeEx.FinalDateFormat);
                            lblTime.Visible = true;
                        }
                        else
                        {
                            // Without a record, the label shows the FinalDateFormat string itself
                            // as its placeholder text.
                            lblTime.Text = DateTimeEx.FinalDateFormat;
                            lblTime.Visible = true;
                        }
                        FilltbResult();
                        break;

                    case CalibrationState.Calibrating:
                        InterceptHomeKey = true;
                        tbResult.Visible = false;
                        lblTime.Visible = false;
                        btnleft.Visible = true;
                        tbProcess.Visible = true;
                        // The right button is widened to fill x 241 to 480 (241 + 239) beside the
                        // left button at the bottom edge.
                        btnright.Size = new Size(239, 80);
                        btnright.Location = new Point(240 + 1, 720);
                        btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;
                        btnright.Image = ImagesManager.BottomWhiteButton.NextStep;

                        // Every run starts again from the first point.
                        currentCalIndex = 0;
                        if (ModuleType == Module.Base.ModuleType.ElectricM)
                        {
                            // Measure init rebuilds CalPoints, newCalData and the table rows
                            // before live readings are allowed to arrive.
                            Measure_InittbProcessAndNewData();
                            // Removing the handler before adding it keeps exactly one subscription
                            // when Calibrating is entered again after a return to Ready. Delegates
                            // to the same method on the same instance compare equal, so -= finds
                            // the earlier one.
                            ElectricityM.Entity.OnChannelProcessValueChanged -= new OnChannelProcessValueChangedEventHandler(EM_Entity_OnChannelProcessValueChanged);
                            ElectricityM.Entity.OnChannelProcessValueChanged += new OnChannelProcessValueChangedEventHandler(EM_Entity_OnChannelProcessValueChanged);
                        }
                        else if (ModuleType == Module.Base.ModuleType.ElectricS)
                        {
                            // Source init reads CalPoints and newCalData, which ES_btnStartNext
                            // builds in its Ready branch just before it sets this state.
                            // Calibrating must therefore be entered from there for ElectricS.
                            Source_InittbProcessAndNewData();
                        }
                        // Highlights all three cells of row 0; for ElectricS this repeats the
                        // highlight that Source init already applied to the first row.
                        for (int i = 0; i < 3; i++)
                        {
                            TableCell item = tbProcess[currentCalIndex][i];
                            tbProcess.SetCellText(item, item.Text, item.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
                        }
                        // Set last, so the live handler writes into row 0 only after the table has
                        // been built.
                        refreshProcessValue = true;
                        break;

                    case CalibrationState.Complete:
                        break;
                }
            }
        }

        #endregion protected State.

        #region Event Handler.

        /// <summary>
        /// Handes Home Button Tapped.
        /// </summary>
        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            // The user is asked only during a run; choosing Cancel keeps the run and ignores the
            // Home press.
            if (state != CalibrationState.Ready)
            {
                if (DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToAbort"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }
            // Interception is switched off before forwarding, so the title bar's own home action
            // goes through unchanged.
            InterceptHomeKey = false;
            titleBar.btnHome_Tapped(sender, e);
        }

        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            if (state != CalibrationState.Ready)
            {
                //Cancel操作需要询问用户是否舍弃校准  
                if (DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToAbort"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }
            }
            // Setting DialogResult on a form shown modally closes it and returns Cancel to the
            // caller.
            this.DialogResult = DialogResult.Cancel;
        }

        private void btnleft_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Outside Ready, the left button acts as Previous.
                if (state == CalibrationState.Calibrating || state == CalibrationState.Complete)
                {
                    if (ModuleType == Module.Base.ModuleType.ElectricM)
                    {
                        EM_btnPrevious();
                    }
                    else if (ModuleType == Module.Base.ModuleType.ElectricS)
                    {
                        ES_btnPrevious();
                    }
                }
                else//状态 CalibrationState.Ready 清除校准数据
                {
                    // In Ready the left button acts as Reset: after confirmation it asks the board
                    // to clear this role's stored data for the item.
                    if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        bool result = false;
                        if (ModuleType == Module.Base.ModuleType.ElectricM)
                        {
                            result = ElectricityM.Commands.ClearCalibrationData(Role, CaliItemInfo.ItemId);
                        }
                        else if (ModuleType == Module.Base.ModuleType.ElectricS)
                        {
                            result = ElectricityS.Commands.ClearCalibrationData(Role, CaliItemInfo.ItemId);
                        }
                        if (result)
                        {

                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"),
                                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                            // Dropping the record makes FilltbResult show the placeholder in every
                            // row while keeping the current pointsCount.
                            historyCal = null;
                            FilltbResult();
                            lblTime.Text = DateTimeEx.FinalDateFormat;
                        }
                        else
                        {
                            Sound.Error();
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"),
                                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, with their message and stack trace; the user sees no
                // popup.
                XmasCE.IO.Log.LogHelper.WriteInfo(typeof(int), "restoreCaliData" + ex.Message + ex.StackTrace);
            }
        }

        private void btnright_Tapped(object sender, EventArgs e)
        {
            // Each module route handles Start when in Ready and Next or Save during a run.
            if (ModuleType == Module.Base.ModuleType.ElectricM)
            {
                EM_btnStartNext();
            }
            else if (ModuleType == Module.Base.ModuleType.ElectricS)
            {
                ES_btnStartNext();
            }
        }
        #endregion

        /// <summary>
        /// handle Forms Closing.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Unsubscribing here stops the ElectricityM entity from calling into a closed form.
            // For ElectricS no handler was added, and removing a handler that is not attached has
            // no effect.
            ElectricityM.Entity.OnChannelProcessValueChanged -= new OnChannelProcessValueChangedEventHandler(EM_Entity_OnChannelProcessValueChanged);
            base.OnClosing(e);
        }

        /// <summary>
        /// bind header information.
        /// </summary>
        private void FilltbResult()
        {
            // The table is rebuilt from scratch on every call: Clear runs first, then both columns
            // and all rows are added again.
            tbResult.Clear();
            tbResult.Visible = true;

            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 240);
            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 240);

            //new 
            for (int i = 0; i < pointsCount; i++)
            {               
                // Every row starts with the placeholder in both columns, so points that are
                // missing or NaN in the record keep showing it.
                tbResult.AddRow(50, new string[] { nanStr, nanStr });
            }

            //fill
            if (historyCal != null && historyCal.CalibrationPoints != null)
            {
                
                // The loop is bounded by both the record's length and pointsCount. ActualsPoints
                // is read at the same index, so it must be at least as long as CalibrationPoints.
                for (int i = 0; i < historyCal.CalibrationPoints.Length && i < pointsCount; i++)
                {
                    
                    if (!float.IsNaN(historyCal.CalibrationPoints[i]))
                    {
                        // Column 0 holds the reference value and column 1 the actual value, both
                        // formatted to the channel decimals.
                        tbResult.SetCellText(i, 0, TextConverter.Format(historyCal.CalibrationPoints[i], decimals, false));
                    }
                    if (!float.IsNaN(historyCal.ActualsPoints[i]))
                    {
                        tbResult.SetCellText(i, 1, TextConverter.Format(historyCal.ActualsPoints[i], decimals, false));
                    }
                }
            }
        }
        #endregion

        #region Old Code.

        #region Measure Method.

        /// <summary>
        /// 测量模块使用的校准点  
        /// </summary>
        private List<double> CalPoints;
        /// <summary>
        /// 单位显示文本  
        /// </summary>
        private string UnitStr;

        /// <summary>
        /// Resets the count and the points to the item's defaults, which discards any PointCount
        /// taken from a stored record while in Ready.
        /// </summary>
        private void Measure_InittbProcessAndNewData()
        {
            pointsCount = CaliItemInfo.DefaultCalPoints.Length;
            CalPoints = CaliItemInfo.DefaultCalPoints.ToList();

            // Actual values start at 0 and are filled in by Next from live readings. The type byte
            // is Factory for the Factory role and User for every other role, and the point count
            // is cast to byte, so it must stay at or below 255.
            double[] actualPoints = new double[pointsCount];
            newCalData = new CalibrationData(CalItemId, (byte)(Role == CalibrationRole.Factory ? CalibrationType.Factory : CalibrationType.User), (byte)pointsCount,
                CalPoints.ToArray(), actualPoints, DateTime.Now); 

            tbProcess.Clear();
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_CalPoint"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 160);

            for (int i = 0; i < pointsCount; i++)
            {
                string defaultStr = TextConverter.Format(CalPoints[i], decimals, false);
                string actualStr = TextConverter.Format(newCalData.CalibrationPoints[i], decimals, false);

                // Only two texts are given; the third column is filled by the live-value handler
                // while its row is current.
                tbProcess.AddRow(50, new string[] { defaultStr, actualStr });

                // Only the reference column is editable, through Measure_OnTableCellClick. The -=
                // before += prevents duplicate handlers when the rows are rebuilt.
                tbProcess[i][1].Image = ImagesManager.General.EditSmall;
                tbProcess[i][1].OnTableCellClick -= new EventHandler(Measure_OnTableCellClick);
                tbProcess[i][1].OnTableCellClick += new EventHandler(Measure_OnTableCellClick);
            }
        }

        /// <summary>
        /// 用户操作第一列，设置测量模块的校准点  
        /// </summary>
        private void Measure_OnTableCell_DefaultStandardClick(object sender, EventArgs e)
        {
            // The entry range is the item's default point plus or minus CaltoStandarlimit. For
            // example, a default of 10 with a limit of 3 allows 7 to 13.
            TableCell cell = sender as TableCell;
            int currentPointIndex = cell.RowNumber;
            double defaultValue = CaliItemInfo.DefaultCalPoints[currentPointIndex];
            double minValue = defaultValue - CaltoStandarlimit;
            double maxValue = defaultValue + CaltoStandarlimit;

            //流量修正内容原限制规则要求：大于零，继续走现用的限制规则，等价为 低限注入最小量程
            if (CalItem == FunctionType.MeasurementFlow)
                minValue = minValue < 0 ? 0 : minValue;
            // Pressure and temperature zero items on a Vortex module get the same lower bound of
            // 0.
            if (ModuleType == ModuleType.Vortex && (CaliItemInfo.FunType == FunctionType.PressureZero || CaliItemInfo.FunType == FunctionType.TemperatureZero))
                minValue = minValue < 0 ? 0 : minValue;

            using (NewNumericBox newNumBox = new NewNumericBox(minValue, maxValue, decimals, UnitStr))
            {
                newNumBox.Title = StringsManager.GetString("Calibration_CalPoint");
                try
                {
                    // When the cell text is not a number, such as the placeholder, parsing throws
                    // and the box starts at the default point instead.
                    newNumBox.Value = double.Parse(cell.Text);
                }
                catch
                {
                    newNumBox.Value = defaultValue;
                }
                newNumBox.TextSelected = true;

                if (newNumBox.ShowDialog() == DialogResult.OK)
                {
                    // The value is cast through float so the stored double carries the same
                    // precision as the float record data.
                    CalPoints[currentPointIndex] = (double)(float)newNumBox.Value;
                    tbProcess.SetCellText(currentPointIndex, 0, TextConverter.Format(CalPoints[currentPointIndex], decimals, false));
                }
            }
        }

        /// <summary>
        /// 用户操作第二列，设置测量模块的测量值  
        /// </summary>
        private void Measure_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            int currentPointIndex = cell.RowNumber;
            // The allowed range comes from the item's per-point standard low and high limits; the
            // local named defaultValue holds the low limit.
            double defaultValue = CaliItemInfo.CalSTDLowLimits[currentPointIndex];
            double maxValue = CaliItemInfo.CalSTDHighLimits[currentPointIndex];

            using (NewNumericBox newNumBox = new NewNumericBox(defaultValue, maxValue, decimals, UnitStr))
            {
                // cPoint is used only as the starting value when the cell text cannot be parsed.
                double cPoint = CalPoints[currentPointIndex];    //--20160817.对校准点的跳过值进行修正后，实际值（原先为指定值）
                newNumBox.Title = StringsManager.GetString("Calibration_Reference");
                try
                {
                    newNumBox.Value = double.Parse(cell.Text);
                }
                catch
                {
                    newNumBox.Value = cPoint;
                }
                newNumBox.TextSelected = true;

                if (newNumBox.ShowDialog() == DialogResult.OK)
                {
                    // The entered reference goes into CalibrationPoints; the matching actual value
                    // is taken from the live reading when Next is pressed.
                    newCalData.CalibrationPoints[currentPointIndex] = (float)newNumBox.Value;
                    tbProcess.SetCellText(currentPointIndex, 1, TextConverter.Format(newCalData.CalibrationPoints[currentPointIndex], decimals, false));
                }
            }
        }
        #endregion

        #region Source Method.

        /// <summary>
        /// Each row starts with the point value in all three columns. Only the current row is then
        /// activated, with editable reference and actual cells.
        /// </summary>
        private void Source_InittbProcessAndNewData()
        {
            tbProcess.Clear();
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_CalPoint"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 160);

            for (int i = 0; i < pointsCount; i++)
            {
                string defaultStr = TextConverter.Format(CalPoints[i], decimals, false);
                tbProcess.AddRow(50, new string[] { defaultStr, defaultStr, defaultStr });

            }
            // currentCalIndex is 0 here because the State setter resets it before calling this
            // method.
            TableCell cell = tbProcess[currentCalIndex][0];
            tbProcess.SetCellText(cell, cell.Text, cell.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
            cell = tbProcess[currentCalIndex][1];
            tbProcess.SetCellText(cell, cell.Text, cell.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
            // Column 1 edits the reference through targetCell_OnTableCellClick, and column 2 edits
            // the measured actual through measureCell_OnTableCellClick.
            cell.OnTableCellClick += new EventHandler(targetCell_OnTableCellClick);
            cell.Image = ImagesManager.General.EditSmall;
            TableCell measureCell = tbProcess[currentCalIndex][2];
            // The actual-value cell is drawn in the highlight text color, unlike the other two
            // active cells.
            tbProcess.SetCellText(measureCell, measureCell.Text, measureCell.Font, ThemesManager.Theme.HighlightTextClr, TableCell.ActiveBackColor, true);
            measureCell.OnTableCellClick += new EventHandler(measureCell_OnTableCellClick);
            measureCell.Image = ImagesManager.General.EditSmall;
        }

        /// <summary>
        /// The entry range is the row's current reference plus or minus CaltoStandarlimit. For
        /// example, a reference of 5 with a limit of 0.5 allows 4.5 to 5.5.
        /// </summary>
        private void measureCell_OnTableCellClick(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            int currentPointIndex = cell.RowNumber;
            float actualValue = newCalData.CalibrationPoints[currentPointIndex];   //--修正
            double minValue = actualValue - CaltoStandarlimit;
            double maxValue = actualValue + CaltoStandarlimit;
            using (NewNumericBox newNumBox = new NewNumericBox(minValue, maxValue, decimals, UnitStr))
            {
                newNumBox.Title = StringsManager.GetString("Calibration_AcutalValue");
                try
                {
                    newNumBox.Value = double.Parse(cell.Text);
                }
                catch
                {
                    newNumBox.Value = actualValue;
                }
                newNumBox.TextSelected = true;

                if (newNumBox.ShowDialog() == DialogResult.OK)
                {
                    // The entered value also becomes StandarMeasureValue as well as the row's
                    // actual value.
                    StandarMeasureValue = (float)newNumBox.Value;
                    newCalData.ActualsPoints[currentPointIndex] = (float)newNumBox.Value;
                    tbProcess.SetCellText(currentPointIndex, 2, TextConverter.Format(newCalData.ActualsPoints[currentPointIndex], decimals, false));
                }
            }
        }

        /// <summary>
        /// 用户改变校准点的值
        /// </summary>
        private void targetCell_OnTableCellClick(object sender, EventArgs e)
        {
            // The entry range comes from the item's per-point standard limits, and the box falls
            // back to the default point when the cell cannot be parsed.
            TableCell cell = sender as TableCell;
            int currentPointIndex = cell.RowNumber;
            double defaultValue = CaliItemInfo.DefaultCalPoints[currentPointIndex];
            double minValue = CaliItemInfo.CalSTDLowLimits[currentPointIndex];
            double maxValue = CaliItemInfo.CalSTDHighLimits[currentPointIndex];

            using (NewNumericBox newNumBox = new NewNumericBox(minValue, maxValue, decimals, UnitStr))
            {

                newNumBox.Title = StringsManager.GetString("Calibration_Reference");
                try
                {
                    newNumBox.Value = double.Parse(cell.Text);
                }
                catch
                {
                    newNumBox.Value = defaultValue;
                }
                newNumBox.TextSelected = true;

                if (newNumBox.ShowDialog() == DialogResult.OK)
                {
                    // Up to five attempts are made to drive the output to the entered value,
                    // stopping at the first success. If every attempt fails, nothing is stored,
                    // the table stays unchanged and no message is shown.
                    for (int i = 0; i < 5; i++)
                    {
                        if (ChannelManager.Entity.StartOutput(0, newNumBox.Value))
                        {
                            newCalData.CalibrationPoints[currentPointIndex] = (float)newNumBox.Value;
                            tbProcess.SetCellText(currentPointIndex, 1, TextConverter.Format(newCalData.CalibrationPoints[currentPointIndex], decimals, false));

                            // When TextConverter.Compare returns 1 for the gap between the new
                            // reference and the stored actual against CaltoStandarlimit, the
                            // actual is overwritten with the reference and its cell is redrawn.
                            if (TextConverter.Compare(Math.Abs(newNumBox.Value - newCalData.ActualsPoints[currentPointIndex]), CaltoStandarlimit) == 1)
                            {
                                newCalData.ActualsPoints[currentPointIndex] = (float)newNumBox.Value;
                                tbProcess.SetCellText(currentPointIndex, 2, TextConverter.Format(newCalData.ActualsPoints[currentPointIndex], decimals, false));
                            }
                            // CalPoints keeps the new target; ES_btnPrevious and the failure paths
                            // of ES_btnStartNext read it to drive the output again.
                            CalPoints[currentCalIndex] = (double)(float)newNumBox.Value;
                            break;
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Electric M.

        #region OnButtonClicked
        /// <summary>
        /// 电测上一步按钮点击  
        /// </summary>
        private void EM_btnPrevious()
        {
            // Live updates are paused while rows are restyled, so the event handler does not write
            // into a row that is changing.
            refreshProcessValue = false;
            if (currentCalIndex == 0)
            {
                // Previous at the first point returns to Ready and abandons the run.
                // refreshProcessValue stays false, so live events are ignored in Ready.
                State = CalibrationState.Ready;
            }
            else
            {
                //恢复上一行内容为不可选择状态  
                if (currentCalIndex == pointsCount)
                {
                    btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                    ElectricityM.Entity.OnChannelProcessValueChanged -= new OnChannelProcessValueChangedEventHandler(EM_Entity_OnChannelProcessValueChanged);
                    ElectricityM.Entity.OnChannelProcessValueChanged += new OnChannelProcessValueChangedEventHandler(EM_Entity_OnChannelProcessValueChanged);
                }
                else
                {
                    tbProcess.SetCellText(currentCalIndex, 2, "");
                    for (int i = 0; i < 3; i++)
                    {
                        TableCell item = tbProcess[currentCalIndex][i];
                        tbProcess.SetCellText(item, item.Text, item.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
                    }
                }
                // The previous row's earlier actual value stays in newCalData.ActualsPoints until
                // Next overwrites it.
                currentCalIndex--;
                // Next removed the edit image and the click handler from the reference cell, so
                // both are restored for the row that becomes current again.
                tbProcess[currentCalIndex][1].Image = ImagesManager.General.EditSmall;

                for (int i = 0; i < 3; i++)
                {
                    TableCell item = tbProcess[currentCalIndex][i];
                    tbProcess.SetCellText(item, item.Text, item.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
                }

                tbProcess[currentCalIndex][1].OnTableCellClick -= new EventHandler(Measure_OnTableCellClick);
                tbProcess[currentCalIndex][1].OnTableCellClick += new EventHandler(Measure_OnTableCellClick);
                refreshProcessValue = true;
            }
        }

        /// <summary>
        /// 电测下一步按钮点击  
        /// </summary>
        private void EM_btnStartNext()
        {
            // For the measure board, starting needs no output command; it only enters Calibrating.
            if (state == CalibrationState.Ready)
            {
                State = CalibrationState.Calibrating;
            }
            else if (state == CalibrationState.Calibrating)
            {
                refreshProcessValue = false;
                if (currentCalIndex < pointsCount)
                {
                    // EMValue is the latest reading stored by the live handler. It carries over
                    // from the previous point until a new event arrives.
                    double value = EMValue;
                    newCalData.ActualsPoints[currentCalIndex] = NumericConverter.ConvertToFloat(value);

                    tbProcess[currentCalIndex][0].OnTableCellClick -= new EventHandler(Measure_OnTableCell_DefaultStandardClick);
                    tbProcess.SetCellText(currentCalIndex, 2, TextConverter.Format(value, decimals, false));
                    tbProcess[currentCalIndex][1].OnTableCellClick -= new EventHandler(Measure_OnTableCellClick);
                    tbProcess[currentCalIndex][1].Image = null;
                    for (int i = 0; i < 3; i++)
                    {
                        TableCell item = tbProcess[currentCalIndex][i];
                        tbProcess.SetCellText(item, item.Text, item.Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, true);
                    }

                    currentCalIndex++;
                    // For example, with 3 points, Next at index 2 moves to 3 and triggers the save
                    // prompt. Whatever the answer, live updates end and the button shows Save, so
                    // a later press reaches Save through the else branch.
                    if (currentCalIndex == pointsCount)
                    {
                        if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToSave"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                        {
                            Save();
                        }
                        ElectricityM.Entity.OnChannelProcessValueChanged -= new OnChannelProcessValueChangedEventHandler(EM_Entity_OnChannelProcessValueChanged);
                        btnright.Image = ImagesManager.BottomWhiteButton.Save;
                    }
                    else
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            TableCell item = tbProcess[currentCalIndex][i];
                            tbProcess.SetCellText(item, item.Text, item.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, true);
                        }
                    }
                    refreshProcessValue = true;
                }
                else
                {
                    // currentCalIndex equals pointsCount here, so the right button acts as Save.
                    Save();
                }
            }
        }
        #endregion OnButtonClicked

        /// <summary>
        /// 电测值变化时触发  
        /// </summary>
        private void EM_Entity_OnChannelProcessValueChanged(ElectricityM electricity)
        {
            // The cell update runs inside UIHelper.UIThread for this form rather than directly in
            // the event callback.
            UIHelper.UIThread(this, delegate
            {
                // The flag is checked inside the delegate, so an update that was queued while a
                // step was restyling rows writes nothing.
                if (refreshProcessValue)
                {
                    TableCell cell = tbProcess[currentCalIndex, 2];
                    // Rounded to the channel decimals and then cast to float. For example, with 2
                    // decimals a raw value of 4.0067 becomes 4.01.
                    EMValue = (float)Math.Round(electricity.CurrentChannel.SensorRawVar.Value, decimals);
                    string valueText = string.Empty;
                    if (double.IsNaN(EMValue) || double.IsInfinity(EMValue))
                    {
                        valueText = nanStr;
                    }
                    else
                    {
                        valueText = TextConverter.Format(EMValue, decimals);
                    }
                    // The reading is passed as setPoint and the reference as measureValue;
                    // IsExceed uses the absolute difference, so the order does not matter.
                    bool isExecced = IsExceed(EMValue, newCalData.CalibrationPoints[currentCalIndex]);
                    // An exceeded reading is drawn in the alarm text color; otherwise the normal
                    // active color is used.
                    tbProcess.SetCellText(cell, valueText, isExecced ? ThemesManager.Theme.AlarmTextClr : TableCell.ActiveForeColor);
                }
            });
        }
        /// <summary>
        /// Returns true when either value is NaN or infinite, or when the absolute difference
        /// exceeds _maxError. With MinimumMeasurement (_maxError 3) and a reference of 10, a
        /// reading of 13.5 gives 3.5 and is flagged, while 12.9 is not.
        /// </summary>
        private bool IsExceed(double setPoint, double measureValue)
        {
            if (double.IsNaN(setPoint) ||
                double.IsInfinity(setPoint) ||
                double.IsNaN(measureValue) ||
                double.IsInfinity(measureValue))
                return true;
            else if (Math.Abs(setPoint - measureValue) > _maxError)
                return true;
            else
                return false;
        }
        #endregion Electric M.

        #region Electric S.

        #region OnButtonClicked

        private void ES_btnPrevious()
        {
            // Pauses live updates as EM_btnPrevious does, although the source path has no live
            // handler.
            refreshProcessValue = false;
            if (currentCalIndex == 0)
            {
                State = CalibrationState.Ready;
            }
            else
            {
                // The output is driven to the previous point's target before any row changes. If
                // that fails, the position stays where it was and StandarMeasureValue is restored.
                // The Min clamps the restore index when every point is done: with 4 points at
                // index 4, point 3 is used.
                StandarMeasureValue = CalPoints[currentCalIndex - 1];
                if (!ChannelManager.Entity.StartOutput(0, StandarMeasureValue))
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_SetTargetFailedMessage"),
                        StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    StandarMeasureValue = CalPoints[Math.Min(currentCalIndex, pointsCount - 1)];
                    refreshProcessValue = true;
                    return;
                }

                //恢复上一行内容为不可选择状态  
                if (currentCalIndex == pointsCount)
                {
                    btnright.Image = ImagesManager.BottomWhiteButton.NextStep;
                }
                else
                {
                    // Deactivates the current row: the edit handlers and images are removed and
                    // the default colors applied, so only one row can be edited at a time.
                    TableCell tableCell = tbProcess[currentCalIndex][0];
                    tbProcess.SetCellText(tableCell, tableCell.Text, tableCell.Font, TableCell.DefaultForeColor,
                                                     TableCell.DefaultBackColor, true);

                    tableCell = tbProcess[currentCalIndex][1];
                    tableCell.OnTableCellClick -= new EventHandler(targetCell_OnTableCellClick);
                    tableCell.Image = null;
                    tbProcess.SetCellText(tableCell, tableCell.Text, tableCell.Font, TableCell.DefaultForeColor,
                                                     TableCell.DefaultBackColor, true);

                    tableCell = tbProcess[currentCalIndex][2];
                    tableCell.OnTableCellClick -= new EventHandler(measureCell_OnTableCellClick);
                    tableCell.Image = null;
                    tbProcess.SetCellText(tableCell, tableCell.Text, tableCell.Font, TableCell.DefaultForeColor,
                                                     TableCell.DefaultBackColor, true);
                }
                // The previous row becomes current again, with its reference and actual cells
                // editable.
                currentCalIndex--;

                TableCell currentCell = tbProcess[currentCalIndex][0];
                tbProcess.SetCellText(currentCell, currentCell.Text, currentCell.Font, TableCell.ActiveForeColor,
                                                 TableCell.ActiveBackColor, true);

                currentCell = tbProcess[currentCalIndex][1];
                currentCell.Image = ImagesManager.General.EditSmall;
                tbProcess.SetCellText(currentCell, currentCell.Text, currentCell.Font, TableCell.ActiveForeColor,
                                                 TableCell.ActiveBackColor, true);
                currentCell.OnTableCellClick += new EventHandler(targetCell_OnTableCellClick);

                TableCell measureCell = tbProcess[currentCalIndex][2];
                measureCell.Image = ImagesManager.General.EditSmall;
                tbProcess.SetCellText(measureCell, measureCell.Text, measureCell.Font, ThemesManager.Theme.HighlightTextClr,
                                                 TableCell.ActiveBackColor, true);
                measureCell.OnTableCellClick += new EventHandler(measureCell_OnTableCellClick);
            }
        }

        /// <summary>
        /// 电源校准开始\下一步按钮被点击
        /// </summary>
        private void ES_btnStartNext()
        {
            // Start: the output must reach the first point before Calibrating is entered; on
            // failure the form stays in Ready.
            if (state == CalibrationState.Ready)
            {//开始校准 
                currentCalIndex = 0;

                pointsCount = CaliItemInfo.DefaultCalPoints.Length;
                CalPoints = CaliItemInfo.DefaultCalPoints.ToList();

                // Both the reference array and the actual array start from the default points, so
                // each actual initially equals its target.
                newCalData = new CalibrationData(CalItemId, (byte)(Role == CalibrationRole.Factory ? CalibrationType.Factory : CalibrationType.User), (byte)pointsCount,
                    CalPoints.ToArray(), CalPoints.ToArray(), DateTime.Now);
                StandarMeasureValue = CalPoints[0];

                if (!ChannelManager.Entity.StartOutput(0, StandarMeasureValue))
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_SetTargetFailedMessage"),
                        StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                State = CalibrationState.Calibrating;
            }
            else
            {//下一步 
                // Next: live updates are paused while rows are restyled.
                refreshProcessValue = false;
                if (currentCalIndex < pointsCount)
                {
                    //starget 下一个值 = 当前点 +1 当前正在的值为 =当前点 
                    if (currentCalIndex + 1 < pointsCount)
                    {
                        StandarMeasureValue = CalPoints[currentCalIndex + 1];
                        if (!ChannelManager.Entity.StartOutput(0, StandarMeasureValue))
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_SetTargetFailedMessage"),
                                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            StandarMeasureValue = CalPoints[currentCalIndex];
                            refreshProcessValue = true;
                            return;
                        }
                    }

                    //恢复上一行为不可编辑状态  
                    TableCell tableCell = tbProcess[currentCalIndex][0];
                    tbProcess.SetCellText(tableCell, tableCell.Text, tableCell.Font, TableCell.DefaultForeColor,
                                                 TableCell.DefaultBackColor, true);

                    tableCell = tbProcess[currentCalIndex][1];
                    tableCell.OnTableCellClick -= new EventHandler(targetCell_OnTableCellClick);
                    tableCell.Image = null;
                    tbProcess.SetCellText(tableCell, tableCell.Text, tableCell.Font, TableCell.DefaultForeColor,
                                                 TableCell.DefaultBackColor, true);

                    tableCell = tbProcess[currentCalIndex][2];
                    tableCell.OnTableCellClick -= new EventHandler(measureCell_OnTableCellClick);
                    tableCell.Image = null;
                    tbProcess.SetCellText(tableCell, tableCell.Text, tableCell.Font, TableCell.DefaultForeColor,
                                                 TableCell.DefaultBackColor, true);

                    //进度更新到下一个校准点 
                    currentCalIndex++;
                    // As in the measure path, reaching pointsCount asks whether to save and turns
                    // the right button into Save.
                    if (currentCalIndex == pointsCount)
                    {
                        if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToSave"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                        {
                            Save();
                        }
                        btnright.Image = ImagesManager.BottomWhiteButton.Save;
                    }
                    else
                    {
                        TableCell nextTableCell = tbProcess[currentCalIndex][0];
                        tbProcess.SetCellText(nextTableCell, nextTableCell.Text, nextTableCell.Font, TableCell.ActiveForeColor,
                                                         TableCell.ActiveBackColor, true);

                        nextTableCell = tbProcess[currentCalIndex][1];
                        nextTableCell.Image = ImagesManager.General.EditSmall;
                        tbProcess.SetCellText(nextTableCell, nextTableCell.Text, nextTableCell.Font, TableCell.ActiveForeColor,
                                                         TableCell.ActiveBackColor, true);
                        nextTableCell.OnTableCellClick += new EventHandler(targetCell_OnTableCellClick);

                        TableCell nextActualTableCell = tbProcess[currentCalIndex][2];
                        nextActualTableCell.Image = ImagesManager.General.EditSmall;
                        tbProcess.SetCellText(nextActualTableCell, nextActualTableCell.Text, nextActualTableCell.Font, ThemesManager.Theme.HighlightTextClr,
                                                         TableCell.ActiveBackColor, true);
                        nextActualTableCell.OnTableCellClick += new EventHandler(measureCell_OnTableCellClick);
                    }
                    refreshProcessValue = true;
                }
                else
                {
                    // All points are done, so the right button saves.
                    Save();
                }
            }
        }
        #endregion OnButtonClicked
        #endregion Electric S.

        #region Instance Fields.

        /// <summary>
        /// Number of decimals taken from the channel, used for all formatting, entry boxes and
        /// rounding.
        /// </summary>
        private int decimals;
        /// <summary>
        /// Gate for the live ElectricM handler; it is false in Ready and during each Next or
        /// Previous restyle.
        /// </summary>
        private bool refreshProcessValue = false;

        /// <summary>
        /// 用户到值偏离额定值的范围  
        /// </summary>
        private double CaltoStandarlimit;
        /// <summary>
        /// 校准点个数 
        /// </summary>
        int pointsCount;
        /// <summary>
        /// 当前校准点下标 
        /// </summary>
        int currentCalIndex;

        /// <summary>
        /// 校准时的校准ID,目前由电测和电源使用的ID相同  
        /// </summary>
        private byte CalItemId;

        /// <summary>
        /// 根据校准ID获得校准项目信息值  
        /// </summary>
        private CalibrationItemInfo CaliItemInfo;

        /// <summary>
        /// 校准类型--电测  
        /// </summary>
        private FunctionType CalItem;

        #region EM校准的测量值  
        /// <summary>
        /// 校准时的测量值--电测  
        /// </summary>
        private double EMValue;
        #endregion

        #region ES校准的测量值  
        /// <summary>
        /// 校准时的测量值--电源校准  
        /// </summary>
        private double StandarMeasureValue;
        #endregion

        #region ES M353,M400(温度\微差压校准)的测量值  
        private double TMValue;//温度  
        private double ACMValue;//微差压  
        #endregion

        /// <summary>
        /// Stored record shown in Ready. It is null when none was read, when the role filter hides
        /// it, or after a reset.
        /// </summary>
        private CalibrationData historyCal;
        /// <summary>
        /// Data for the current run, rebuilt at each start; its point indices line up with the rows
        /// of tbProcess.
        /// </summary>
        private CalibrationData newCalData;

        /// <summary>
        /// 模块类型  
        /// </summary>
        private ModuleType ModuleType;

        /// <summary>
        /// 值是否是source值  
        /// </summary>
        private bool isSource = false;

        /// <summary>
        /// Threshold used by IsExceed, set once by InitMaxError from CalItem.
        /// </summary>
        private float _maxError;  //初始设定每个项目最大允许偏差  

        /// <summary>
        /// 当前的校准状态 
        /// </summary>
        private CalibrationState state;

        #endregion Instance Fields.

        #region Old Method.

        /// <summary>
        /// 获取校准历史记录  
        /// </summary>
        private void GetHistroyData()
        {
            // Picks the board by item type. The
            // Zero/Minimum/Maximum/Flow/Current/Voltage/MilliVoltage/Frequency cases read from
            // ElectricityM and the Source/ElectricS cases read from ElectricityS.
            switch (CalItem)
            {
                case FunctionType.MeasurementZero:
                case FunctionType.MinimumMeasurement:
                case FunctionType.MaximumMeasurement:
                case FunctionType.MeasurementFlow:
                case FunctionType.Current:
                case FunctionType.Voltage:
                case FunctionType.MilliVoltage:
                case FunctionType.Frequency:
                    // The command's return value is ignored; historyCal is whatever the out
                    // parameter delivers.
                    ElectricityM.Commands.GetCalibrationData(Role, CalItemId, out historyCal);
                    break;
                case FunctionType.SourceBMVADC:
                case FunctionType.SourceUMVDC:
                case FunctionType.SourceIMADC:
                case FunctionType.SourceBMVAC:
                case FunctionType.SourceUMVAC:
                case FunctionType.SourceIMAAC:
                case FunctionType.ElectricS_Current:
                case FunctionType.ElectricS_Voltage:
                case FunctionType.ElectricS_MillVoltage:
                case FunctionType.ElectricS_SmallSpanVoltage:
                case FunctionType.ElectricS_HugeSpanVoltage:
                case FunctionType.ElectricS_Frequency:
                    ElectricityS.Commands.GetCalibrationData(Role, CalItemId, out historyCal);
                    break;
                case FunctionType.AllType:
                case FunctionType.EEPROM:
                    // AllType and EEPROM read nothing and leave historyCal as it was.
                    break;
            }
        }

        /// <summary>
        /// 通过校准ID，设置每个项目的最大允许偏差  
        /// </summary>
        private void InitMaxError()
        {
            // Items without a case keep the field's default of 0.
            switch (CalItem)
            {
                case FunctionType.MinimumMeasurement:
                    _maxError = 3;//minmea:10  
                    break;
                case FunctionType.MaximumMeasurement:
                    _maxError = 30;//maxmea:100  
                    break;
                case FunctionType.MeasurementZero:
                    _maxError = 3;//0  
                    break;
                case FunctionType.MeasurementFlow:
                    _maxError = 5000; //等效于不判断  
                    break;
                case FunctionType.TemperatureZero:
                    _maxError = 7.5f; //--20160815.依据规格书要求设置
                    break;
                case FunctionType.PressureZero:
                    _maxError = 400;  //--20160815.依据规格书要求设置  
                    break;
            }
        }

        /// <summary>
        /// 保存数据  
        /// </summary>
        private void Save()
        {
            // The record is stamped with the save time, replacing the time it was created at the
            // start of the run.
            newCalData.CalibrationDate = DateTime.Now;
            bool saved = false;
            if (ModuleType == ModuleType.ElectricM)
            {
                saved = ElectricityM.Commands.SetCalibrationData(Role, newCalData);
                if (saved)
                {
                    // Only after a successful measure-board save is Zero(true) sent and the local
                    // record written.
                    ElectricityM.Commands.Zero(true);
                    CalibrationRecordManager.SaveElectricMCaliRecord(Role, CaliItemInfo, newCalData);
                }
            }
            else if (ModuleType == ModuleType.ElectricS)
            {
                saved = ElectricityS.Commands.SetCalibrationData(Role, newCalData);
                if (saved)
                    CalibrationRecordManager.SaveElectricSCaliRecord(Role, CaliItemInfo, newCalData);
            }

            // On success the live subscription is removed and the form closes with OK. On failure
            // it stays on the same point, so the Save button can be pressed again.
            if (saved)
            {
                ElectricityM.Entity.OnChannelProcessValueChanged -= new OnChannelProcessValueChangedEventHandler(EM_Entity_OnChannelProcessValueChanged);
                DialogResult = DialogResult.OK;
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"),
                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #endregion Old Method.
    }
}
