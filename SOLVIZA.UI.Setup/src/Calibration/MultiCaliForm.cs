/*
 * Runs an on-screen calibration of a pressure module. It first shows the stored calibration
 * points, then steps the user through a fixed list of setpoints, sending each point's reference
 * value and live raw reading to the module, and finally submits or aborts the session. The
 * constructor works out the pressure type, whether two or three points apply and the setpoint
 * list, then fills the history table. RunningIndex drives the whole flow: -1 is the history view,
 * 0 up to one less than the point count selects the active row, and a value equal to the count
 * means every point has been sent. The parallel arrays _setpoints, _stands and _measure hold
 * per-point state, and each module command goes through a helper that picks the multi-range or the
 * single-range variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Profile;
using XmasCE.IO.Log;
using XmasCE.OS;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;

using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Pressure;


namespace SOLVIZA.UI.Setup.Calibration
{
    /// <summary>
    /// Full-screen 480×800 form whose controls are placed at absolute positions. The history and
    /// process tables share one position, and Start and StopToHistory switch which of the two is
    /// visible.
    /// </summary>
    public class MultiCaliForm : ucForm
    {
        private const string nullTime = "------";
        System.ComponentModel.IContainer components = null;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 界面

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private ucLabel lblTime;
        private ucTable tbResult;
        private ucTable tbProcess;
        private ucButton btnleft;
        private ucButton btnright;

        /// <summary>
        /// Only the title bar is created here; the tables, label and buttons are built in the
        /// constructor.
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
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Normal;
            this.titleBar.TabIndex = 1;
            // 
            // MultiCaliForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MultiCaliForm";
            this.Text = "MultiCaliForm";
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Write-only and forwarded straight to the title bar. The constructor sets the initial
        /// title itself, so a value written here after construction replaces it.
        /// </summary>
        public string Title
        {
            set
            {
                this.titleBar.Title = value;
            }
        }

        /// <summary>
        /// The order of steps matters. _unit and _pType must be set before UnitStr and _isTwoPoints
        /// are derived, and CalculatePoints must run before anything uses RunningIndex or Start,
        /// because both read _setpoints.Length.
        /// </summary>
        public MultiCaliForm(CalibrationRole role,PressureModule pm)
        {
            InitializeComponent();
            Role = role;
            PM = pm;

            // Every value shown in the tables and number boxes is in this unit; sensor and module
            // values are converted into it.
            _unit = PM.PUnit;

            // A module whose auto-range manager has a callback is treated as a single range.
            // Automatic range switching is turned off, a fixed range selection is sent, and the
            // pressure type is taken from its first raw range. Such a module never counts as
            // IsMultipleRangeModule, which requires the callback to be null.
            if (PM.AutoRangeManager != null && PM.AutoRangeManager.CallBack != null)
            {
                LogHelper.WriteInfo(typeof(int), "duo+ 11");
                PM.PMCommands.SetDualRangeModuleAutoRangeEnable(false);
                PM.AutoRangeManager.SetSelectRanges(0x80);
                if (PM.AutoRangeManager.RawRangesInRawUnit[0].IsAbsolute)
                    _pType = PressureType.Absolute;
                else
                    _pType = PressureType.Gauge;
            }
            else
            {
                // Every other module, the dual-range metal case included, takes its type from the
                // inner range.
                _pType = PM.InnerRange.PType;
            }

            
            
            // The suffix marks absolute pressure, so kPa absolute gives "kPa.a" and kPa gauge
            // gives "kPa". The string is used in every column header and in the reference entry
            // box.
            UnitStr = string.Format("{0}{1}", _unit.Name, _pType == PressureType.Absolute ? ".a" : "");

            // Three points (low, zero, high) apply when the range crosses zero. Inner range
            // -100..600 has LRV < 0 < URV, so _isTwoPoints is false; 0..600 gives two points. On a
            // gauge multi-range module, a negative LRV on the first raw range has the same effect.
            // _pType must already be set, because IsComposeGuageValue reads it.
            _isTwoPoints = !((PM.InnerRange.LRV < 0 && PM.InnerRange.URV > 0) || (IsComposeGuageValue && pm.AutoRangeManager.RawRangesInRawUnit[0].LRV < 0));

            SuspendLayout();

            titleBar.Style = Components.TitleBarStyle.Normal;
            titleBar.Title = StringsManager.GetString("Calibration_Step0_0");
           
            // None stops the title-bar back button from closing the form by itself;
            // LeftButton_Tapped decides whether to cancel.
            titleBar.LeftButton.DialogResult = System.Windows.Forms.DialogResult.None;

            titleBar.LeftButton.Tapped += LeftButton_Tapped;

            // History table: one row per stored point, with the reference and the measured value.
            // It is visible until a session starts.
            tbResult = new ucTable();
            tbResult.Location = new System.Drawing.Point(0, 200);
            tbResult.Size= new System.Drawing.Size(480, 400);
            tbResult.ColumnHeadAlwaysVisible = true;
            tbResult.ColumnHeadHeight = 70;

            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 240);
            tbResult.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 240);

            // Process table, hidden until Start succeeds. Its columns are setpoint, reference and
            // live reading, which the cell-update calls address as columns 0, 1 and 2.
            tbProcess = new ucTable();
            tbProcess.Size = new System.Drawing.Size(480, 450);
            tbProcess.Location = new System.Drawing.Point(0, 200);
            tbProcess.Visible = false;
            tbProcess.ColumnHeadAlwaysVisible = true;
            tbProcess.ColumnHeadHeight = 70;

            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_CalPoint"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_Reference"), UnitStr), 160);
            tbProcess.AddColumn(string.Format("{0}\r\n({1})", StringsManager.GetString("Calibration_AcutalValue"), UnitStr), 160);

            // The label starts out showing the date format pattern; ShowHistory replaces it with
            // the stored calibration date when one can be read.
            lblTime = new ucLabel();
            lblTime.Size = new System.Drawing.Size(300, 40);
            lblTime.Location = new System.Drawing.Point(180, 660);
            lblTime.Text = DateTimeEx.FinalDateFormat;

            // The left button starts as Reset, which restores calibration, and becomes PrevStep
            // during a session. The right button goes from Run to NextStep to Save.
            btnleft = new ucButton();
            btnleft.Size = new System.Drawing.Size(239, 80);
            btnleft.Location = new System.Drawing.Point(0, 720);
            btnleft.Tapped += new EventHandler(btnleft_Tapped);
            btnleft.Image = ImagesManager.BottomWhiteButton.Reset;
            btnright = new ucButton();
            btnright.Size = new System.Drawing.Size(239, 80);
            btnright.Location = new System.Drawing.Point(239, 720);
            btnright.Image = ImagesManager.BottomWhiteButton.Run;
            btnright.Tapped += new EventHandler(btnright_Tapped);


            this.Controls.Add(tbProcess);
            this.Controls.Add(tbResult);
            this.Controls.Add(lblTime);
            this.Controls.Add(btnleft);
            this.Controls.Add(btnright);

            // ShowHistory reads _isTwoPoints and IsMultipleRangeModule, both settled by this
            // point.
            CalculatePoints();
            ShowHistory();

            ResumeLayout(false);
        }

        /// <summary>
        /// Before a session starts, backing out just cancels the form. During a session, including
        /// after the last point when the index equals the count, the user must confirm. The module
        /// session is then ended with CalAbort before the form closes with Cancel. Answering Cancel
        /// in the popup keeps the form open and the session running.
        /// </summary>
        void LeftButton_Tapped(object sender, EventArgs e)
        {

            if ( RunningIndex == -1)
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
            else
            {
                // 停止存储，返回
                // 弹出确认框

                if (System.Windows.Forms.DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToAbort"),
                                          StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return;
                }

                CalAbort(PM.Model, Role); 
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }



        /// <summary>
        /// Before a session this button performs Restore. If the module is online and the user
        /// confirms, the role's calibration is restored, any zero offset is cancelled and the
        /// history table is reloaded from the module. A failed restore plays the error sound and
        /// shows a warning. If the module is offline, nothing happens.
        /// </summary>
        void btnleft_Tapped(object sender, EventArgs e)
        {
            if (RunningIndex == -1) // 还未开始
            {
                if (PM.IsOnline)
                {
                    if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        if (Restore(PM.Model, PM.SWVersion, Role))
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"),
                                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            PM.CancelZero();
                            ShowHistory();
                            tbResult.Invalidate();
                            tbResult.ResumeLayout();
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
            else// 已经开始
            {
                // Rows 1 to count−1 step back one point. At row 0 there is no earlier point, so
                // the session is aborted and the history view returns.
                if (RunningIndex > 0 && RunningIndex < _setpoints.Length)
                {
                    PrePoint();
                }
                else
                {
                    StopToHistory();
                }
            }
        }

        /// <summary>
        /// The right button has three phases, chosen by RunningIndex: start a session, capture the
        /// active point, or save once every point has been captured.
        /// </summary>
        void btnright_Tapped(object sender, EventArgs e)
        {
            if (RunningIndex == -1) // 还未开始
            {
                // On success the process view replaces the history view. The right button moves to
                // x=241, next to the left button, which is now shown.
                if (Start())
                {
                    btnleft.Image = ImagesManager.BottomWhiteButton.PrevStep;
                    btnright.Size = new System.Drawing.Size(239, 80);
                    btnright.Location = new System.Drawing.Point(241, 720);
                    btnright.Image = ImagesManager.BottomWhiteButton.NextStep;

                    lblTime.Visible = tbResult.Visible = false;
                    tbProcess.Visible = btnleft.Visible = true;
                }
            }
            else if (RunningIndex >= 0 && RunningIndex < _setpoints.Length)// 已开始，且不是添加点
            {
                NextPoint();
            }
            else
            {
                // Here RunningIndex equals the point count: every point has been sent, and the
                // right button shows Save.
                Save();

            }
        }

        #region 改变设定值
        /// <summary>
        /// Edits the setpoint of the active row only; taps on any other row are ignored. Entry is
        /// bounded by the inner range converted to the display unit and rounded to the module's
        /// decimals, and the stored value is rounded the same way.
        /// </summary>
        void OnSetPointCell_Tapped(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            if (cell.RowNumber == RunningIndex)
            {
                using (NewNumericBox nb = new NewNumericBox(
                    Math.Round(Unit.Convert(PM.InnerRange.LRV, PM.InnerRange.PUnit, _unit), PM.Decimals),
                    Math.Round(Unit.Convert(PM.InnerRange.URV, PM.InnerRange.PUnit, _unit), PM.Decimals), PM.Decimals, _unit.Name))
                {
                    nb.Value = this._setpoints[RunningIndex];

                    nb.Title = StringsManager.GetString("Calibration_CalPoint");

                    if (nb.ShowDialog() == DialogResult.OK)
                    {
                        _setpoints[RunningIndex] = (float)Math.Round(nb.Value, PM.Decimals);
                        tbProcess.SetCellText(RunningIndex, 0, TextConverter.Format((double)_setpoints[RunningIndex], PM.Decimals), TableCell.ActiveForeColor);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user type the reference reading for the active row, within the bounds from
        /// GetStdLimit. The value goes into _stands, and NextPoint sends it to the module as the
        /// reference for that point. The limits are computed before the row check but only used
        /// when the row is active.
        /// </summary>
        void OnStandardCell_Tapped(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;

            double low = double.MinValue;
            double high = double.MaxValue;
            GetStdLimit(out low, out high);

            if (cell.RowNumber == RunningIndex)
            {
                using (NewNumericBox nb = new NewNumericBox(Math.Round(low, PM.Decimals), Math.Round(high, PM.Decimals), PM.Decimals, UnitStr))
                {
                    nb.Value = this._stands[RunningIndex];

                    nb.Title = StringsManager.GetString("Calibration_Reference");

                    if (nb.ShowDialog() == DialogResult.OK)
                    {
                        _stands[RunningIndex] = (float)Math.Round(nb.Value, PM.Decimals);

                        tbProcess.SetCellText(RunningIndex, 1, TextConverter.Format((double)_stands[RunningIndex], PM.Decimals), TableCell.ActiveForeColor);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Called from the module's value notification. UIHelper.UIThread moves the work onto the
        /// form's thread before the table is touched. Only the live column of the active row is
        /// updated, using the raw sensor value converted to the display unit.
        /// </summary>
        void PM_OnProcessValueChanged(IChannel sender)
        {
            UIHelper.UIThread(this, new UIThreadDelegate(
            delegate
            {
                double val = Unit.Convert(PM.SensorRawVar.Value, PM.SensorRawVar.Unit, _unit);

                if (RunningIndex >= 0 && RunningIndex < _setpoints.Length)
                {
                    string strval = string.Empty;
                    // NaN or infinite readings show as "----" instead of a formatted number.
                    // IsExceed also treats them as out of tolerance, so the cell is coloured as an
                    // alarm.
                    if (double.IsNaN(val) || double.IsInfinity(val))
                        strval = "----";
                    else
                        strval = TextConverter.Format(val, PM.Digits, PM.Decimals);

                    // The colour check compares the reading with the nominal setpoint, not the
                    // typed reference, using _maxError as the tolerance. Example: a range of
                    // 0..1000 gives a tolerance of 300; a setpoint of 500 and a reading of 850
                    // differ by 350, so the cell uses the alarm colour.
                    bool isExceed = IsExceed(_setpoints[RunningIndex], val);
                    tbProcess.SetCellText(RunningIndex, 2, strval, isExceed ? ThemesManager.Theme.AlarmTextClr : TableCell.ActiveForeColor);
                }
            }
    ));
        }
       
        /// <summary>
        /// Detaches the live-reading handler so that the module stops posting updates to a closed
        /// form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            PM.OnProcessValueChanged -= PM_OnProcessValueChanged;

            base.OnClosed(e);
        }
        #region 方法
        /// <summary>
        /// Rebuilds the history table from the module. It runs at construction and again after a
        /// successful restore.
        /// </summary>
        private void ShowHistory()
        {
           
            tbResult.RemoveAllRows();

            bool manufacture = false, user = false;
            int pointCount;

            bool ret = GetCalState(out manufacture,out user,out pointCount);

            // Placeholder rows are shown when GetCalState reports a user calibration while the
            // role is Manufacturer, or a manufacturer calibration for any other role. In that case
            // no point data is read.
            if ((Role == CalibrationRole.Manufacturer && user) || (Role != CalibrationRole.Manufacturer && manufacture))
            {
                // Two or three placeholder rows, matching the point count the single-range layout
                // uses.
                tbResult.AddRow(_rowHight, "----", "----");
                tbResult.AddRow(_rowHight, "----", "----");
                if (!_isTwoPoints)
                    tbResult.AddRow(_rowHight, "----", "----");
                lblTime.Text = DateTimeEx.FinalDateFormat;
            }
            else
            {
                // On a multi-range module, points are read by number from 1 up to the pointCount
                // that GetCalState reported.
                if (IsMultipleRangeModule) // 双量程模块
                {
                    
                    float ref_kPa, cal_kPa;
                    for (int calNo = 1; calNo <= pointCount; calNo++)
                    {
                        // A failed read is logged and its row is left out, so the table can end up
                        // with fewer rows than pointCount. Values arrive in kPa and are converted
                        // for display.
                        if (PM.PMCommands.ReadMultiRangeModuleCalPointData(Role, calNo, out ref_kPa, out cal_kPa))
                        {
                            tbResult.AddRow(_rowHight, TextConverter.Format((float)Unit.Convert(ref_kPa, PressureUnit.kPa, _unit), PM.Decimals),
                                                        TextConverter.Format((float)Unit.Convert(cal_kPa, PressureUnit.kPa, _unit), PM.Decimals));
                        }
                        else
                        {
                            LogHelper.WriteInfo(typeof(int), "ref_kPa:-------");
                        }
                    }
                   
                    
                }
                else
                {
                    float ref_kPa, cal_kPa;
                    // The single-range layout has fixed rows. A failed read adds an empty row so
                    // that the remaining rows keep their positions. Two-point mode reads the
                    // midpoint and highpoint, the same slots CalPointNormal writes for indices 0
                    // and 1.
                    if (_isTwoPoints)
                    {
                        // 量程起点
                        if (PM.PMCommands.CDPM_GetCalMidpoint(Role, out ref_kPa, out cal_kPa))
                            tbResult.AddRow(_rowHight, TextConverter.Format((float)Unit.Convert(ref_kPa, PressureUnit.kPa, _unit), PM.Decimals),
                                                       TextConverter.Format((float)Unit.Convert(cal_kPa, PressureUnit.kPa, _unit), PM.Decimals));
                        else
                            tbResult.AddRow(_rowHight, "", "");

                        // 量程终点
                        if (PM.PMCommands.CDPM_GetCalHighpoint(Role, out ref_kPa, out cal_kPa))
                            tbResult.AddRow(_rowHight, TextConverter.Format((float)Unit.Convert(ref_kPa, PressureUnit.kPa, _unit), PM.Decimals),
                                                       TextConverter.Format((float)Unit.Convert(cal_kPa, PressureUnit.kPa, _unit), PM.Decimals));
                        else
                            tbResult.AddRow(_rowHight, "", "");

                    }
                    else
                    {
                        // 量程起点
                        if (PM.PMCommands.CDPM_GetCalLowpoint(Role, out ref_kPa, out cal_kPa))
                            tbResult.AddRow(_rowHight, TextConverter.Format((float)Unit.Convert(ref_kPa, PressureUnit.kPa, _unit), PM.Decimals),
                                                       TextConverter.Format((float)Unit.Convert(cal_kPa, PressureUnit.kPa, _unit), PM.Decimals));
                        else
                            tbResult.AddRow(_rowHight, "", "");

                        // 零点
                        if (PM.PMCommands.CDPM_GetCalMidpoint(Role, out ref_kPa, out cal_kPa))
                            tbResult.AddRow(_rowHight, TextConverter.Format((float)Unit.Convert(ref_kPa, PressureUnit.kPa, _unit), PM.Decimals),
                                                        TextConverter.Format((float)Unit.Convert(cal_kPa, PressureUnit.kPa, _unit), PM.Decimals));
                        else
                            tbResult.AddRow(_rowHight, "", "");
                        // 量程终点
                        if (PM.PMCommands.CDPM_GetCalHighpoint(Role, out ref_kPa, out cal_kPa))
                            tbResult.AddRow(_rowHight, TextConverter.Format((float)Unit.Convert(ref_kPa, PressureUnit.kPa, _unit), PM.Decimals),
                                                       TextConverter.Format((float)Unit.Convert(cal_kPa, PressureUnit.kPa, _unit), PM.Decimals));
                        else
                            tbResult.AddRow(_rowHight, "", "");
                    }
                    
                }
                // The date is shown only if the read succeeds and returns non-empty text;
                // otherwise the label falls back to the format pattern.
                string calTime;
                if (PM.PMCommands.GetCalDate(PM.Model, PM.SWVersion, Role, out calTime) && !string.IsNullOrEmpty(calTime))
                {
                    lblTime.Text = calTime;
                    lblTime.Visible = true;
                }
                else
                {
                    lblTime.Text = DateTimeEx.FinalDateFormat;

                }

            }

        }

        /// <summary>
        /// 计算有效点值
        /// </summary>
        private void CalculatePoints()
        {
            // lrv and urv give the overall span in the display unit. They supply the single-range
            // setpoints and _maxError.
            float lrv, urv;

            lrv = 0; urv = 0;
            // 单通道计算
            if (IsMultipleRangeModule)
            {
                // 双量程为绝压时不支持组合
                if (IsComposeGuageValue)
                {
                    // For a gauge multi-range module, the span runs from the lowest raw LRV to the
                    // highest raw URV, each converted from the manager's split unit.
                    lrv = (float)Unit.Convert(PM.AutoRangeManager.RawRangesInFinalPUnit.Select(i => i.LRV).Min(), PM.AutoRangeManager.SplitUnit, _unit);
                    urv = (float)Unit.Convert(PM.AutoRangeManager.RawRangesInFinalPUnit.Select(i => i.URV).Max(), PM.AutoRangeManager.SplitUnit, _unit);
                }
                else
                {
                    // For an absolute multi-range module, the manager's combined display range is
                    // used instead.
                    lrv = (float)Unit.Convert(PM.AutoRangeManager.MultiDisplayRangeCombineInAbs.LRV, PM.AutoRangeManager.SplitUnit, _unit);
                    urv = (float)Unit.Convert(PM.AutoRangeManager.MultiDisplayRangeCombineInAbs.URV, PM.AutoRangeManager.SplitUnit, _unit);
                }
            }
            else
            {
                // For a single-range module, the span is the inner range.
                lrv = (float)Unit.Convert(PM.InnerRange.LRV, PM.InnerRange.Unit, _unit);
                urv = (float)Unit.Convert(PM.InnerRange.URV, PM.InnerRange.Unit, _unit);
            }
            List<float> setPoints = new List<float>();
            if (_isTwoPoints)
            {
                // Multi-range points are taken from every end of every raw range, not only from
                // lrv and urv.
                if (IsMultipleRangeModule)
                {
                    List<double> absVals = new List<double>();
                    absVals.AddRange(PM.AutoRangeManager.RawRangesInFinalPUnit.Select(i => Unit.Convert(i.LRV, PM.AutoRangeManager.SplitUnit, _unit)));
                    absVals.AddRange(PM.AutoRangeManager.RawRangesInFinalPUnit.Select(i => Unit.Convert(i.URV, PM.AutoRangeManager.SplitUnit, _unit)));

                    // Duplicates are removed by exact equality after conversion, then the values
                    // are sorted ascending. Example: raw ranges 0..100 and 0..700 give ends 0, 0,
                    // 100 and 700, which become the three points 0, 100 and 700, even in two-point
                    // mode.
                    List<float> multiControlPoinst = absVals.Distinct().OrderBy(i =>i).Select(i => (float)i).ToList();
                    setPoints.AddRange(multiControlPoinst);

                }
                else
                {
                    setPoints.Add(lrv);
                    setPoints.Add(urv);
                }
                
            }
            else
            {
                if (IsMultipleRangeModule)
                {
                    List<double> absVals = new List<double>();

                    absVals.AddRange(PM.AutoRangeManager.RawRangesInFinalPUnit.Select(i => Unit.Convert(i.LRV, PM.AutoRangeManager.SplitUnit, _unit)));
                    absVals.AddRange(PM.AutoRangeManager.RawRangesInFinalPUnit.Select(i => Unit.Convert(i.URV, PM.AutoRangeManager.SplitUnit, _unit)));
                    // In three-point mode zero is added as an extra point. Raw ranges -100..100
                    // and 100..700 give the points -100, 0, 100 and 700.
                    absVals.Add(0);

                    List<float> multiControlPoinst = absVals.Distinct().OrderBy(i => i).Select(i => (float)i).ToList();
                    setPoints.AddRange(multiControlPoinst);
                }
                else
                {
                    // Single range in three-point mode: low end, zero, high end, matching the low,
                    // mid and high slots in CalPointNormal.
                    setPoints.Add(lrv);
                    setPoints.Add(0);
                    setPoints.Add(urv);
                }
            }


            // The live-reading tolerance is 30 % of the span; for example, 0..600 gives 180.
            _maxError = (urv - lrv) * 0.3f;



            // 计算设定点
            int count = setPoints.Count;
            // The three arrays are parallel by point index and keep this size for the form's
            // lifetime. _stands starts at the nominal setpoints, and _measure stays zero until
            // NextPoint fills it in.
            _setpoints = new float[count];
            _stands = new float[count];
            _measure = new float[count];
            for (int kk = 0; kk < count; kk++)
            {
                _setpoints[kk] = setPoints[kk];
                _stands[kk] = setPoints[kk];
            }
        }

        /// <summary>
        /// 校验流程开始按钮点击
        /// </summary>
        private bool Start()
        {
            // Works only when the module is online. Any session still open is aborted first,
            // without checking the result, and a new one is started after a 100 ms pause.
            if (PM.IsOnline)
            {
                CalAbort(PM.Model, Role);
                System.Threading.Thread.Sleep(100);
                if (CalStart(PM.Model, Role))
                {
                    // Rows are rebuilt from the current arrays. _stands keeps any references typed
                    // in an earlier aborted session, so those values appear again here.
                    tbProcess.RemoveAllRows();
                    for (int row = 0; row < _setpoints.Length; row++)
                    {
                        var r = tbProcess.AddRow(_rowHight, new[] { TextConverter.Format((double)_setpoints[row], PM.Decimals), TextConverter.Format((double)_stands[row], PM.Decimals), "" });
                        // Only the reference cell gets a tap handler, so the reference is the
                        // value the user edits during a session.
                        r[1].OnTableCellClick += new EventHandler(OnStandardCell_Tapped);
                    }

                    // Live readings start flowing before row 0 is highlighted.
                    PM.OnProcessValueChanged += PM_OnProcessValueChanged;

                    // The rows must exist before this line, because the setter looks up and
                    // highlights tbProcess[0].
                    RunningIndex = 0;

                    return true;
                }
            }
            // Reached when the module is offline or CalStart fails; the caller keeps the history
            // view.
            Sound.Error();

            return false;
        }
        /// <summary>
        /// 进入下一个校准点
        /// </summary>
        private void NextPoint()
        {
            // Shares the lock with PrePoint so that reading and changing the index stay paired.
            lock (_locker)
            {
                // Equivalent to RunningIndex < count: a point can only be captured while a row is
                // active.
                if (RunningIndex + 1 <= _setpoints.Length)
                {
                    double myabs;
                    if (BMP.Entity.IsOnline)
                    {
                        myabs = Unit.Convert(BMP.Entity.PV.Value, BMP.Entity.PV.Unit, _unit);
                    }
                    else
                        myabs = Unit.Convert(101f, PressureUnit.kPa, _unit);

                    // The reading is kept in the display unit for the saved record; the module
                    // itself receives kPa.
                    _measure[RunningIndex] = (float)Unit.Convert(PM.SensorRawVar.Value, PM.SensorRawVar.Unit, _unit);


                    // The typed reference, not the nominal setpoint, is converted to kPa and sent
                    // as the reference. The raw sensor reading is converted to kPa and sent as the
                    // measured value.
                    double setpoint_kpa = PressureUnit.ConverttoKPa(_stands[RunningIndex], _unit);
                    // If the command fails, the error sound plays and the index does not change,
                    // so the same point can be tried again.
                    if (!CalPoint(RunningIndex, (float)setpoint_kpa, (float)PressureUnit.ConverttoKPa(PM.SensorRawVar.Value, (PressureUnit)PM.SensorRawVar.Unit)))
                    {
                        Sound.Error();
                        return;
                    }

                    // After the last point the user is asked whether to save immediately.
                    if (RunningIndex + 1 == _setpoints.Length)
                    {
                        if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToSave")
                                                                                    , StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                        {
                            // Save sets DialogResult to OK on success. Whatever the answer, the
                            // live reading stops and the right button becomes a full-width Save
                            // button with the left button hidden.
                            Save();
                        }

                        PM.OnProcessValueChanged -= PM_OnProcessValueChanged;
                        btnright.Size = new System.Drawing.Size(480, 80);
                        btnright.Location = new System.Drawing.Point(0, 720);
                        btnright.Image = ImagesManager.BottomWhiteButton.Save;
                        btnleft.Visible = false;

                    }
                    // On the last point the index becomes equal to the count, which the setter
                    // still accepts as in range.
                    RunningIndex += 1;
                }
            }
        }
        /// <summary>
        /// 退回上一个校准点
        /// </summary>
        private void PrePoint()
        {
            lock (_locker)
            {
                // The guard keeps the index at 0 or above.
                if (RunningIndex - 1 >= 0)
                {
                    // When coming back from the finished state, the live reading is attached
                    // again, because NextPoint detached it.
                    if (RunningIndex == _setpoints.Length)
                    {
                        PM.OnProcessValueChanged += PM_OnProcessValueChanged;
                    }

                    // The row being left shows its stored setpoint and reference again and its
                    // live column is cleared, because that point will be captured again. The
                    // setter then moves the highlight to the previous row.
                    if (RunningIndex < _setpoints.Length)
                    {
                        tbProcess.SetCellText(RunningIndex, 0, TextConverter.Format((double)_setpoints[RunningIndex], PM.Decimals));
                        tbProcess.SetCellText(RunningIndex, 1, TextConverter.Format((double)_stands[RunningIndex], PM.Decimals));
                        tbProcess.SetCellText(RunningIndex, 2, "");
                    }

                    RunningIndex -= 1;
                }
            }
        }
        /// <summary>
        /// 完成校准并保存
        /// </summary>
        private void Save()
        {
            // Submits the session. Only on success does it write the date, save the local record
            // of references and measurements, cancel the zero offset and close the form with OK.
            try
            {
                bool success = CalSubmit(PM.Model, Role);

                if (success)
                {
                    bool setCalDateResult;
                    // Modules with an auto-range manager use the quartz-module date command, all
                    // others use SetCalDate. The result of writing the date does not change what
                    // happens next.
                    if(PM.AutoRangeManager!=null)
                    {
                        setCalDateResult = PM.PMCommands.SetQuartzModuleCalDate(Role, DateTime.Now.ToString(DateTimeEx.FinalDateFormat));
                    }
                    else
                    {
                        setCalDateResult = PM.PMCommands.SetCalDate(Role, DateTime.Now.ToString(DateTimeEx.FinalDateFormat));
                    }

                    // The record stores the parallel _stands and _measure arrays together with the
                    // current time.
                    CalibrationRecordManager.SaveExtPMCaliRecord(Role, PM, _stands, _measure, DateTime.Now);

                    PM.CancelZero();

                    DialogResult = DialogResult.OK;
                }
                else
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"),
                                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            catch (Exception e)
            {
                // An exception logs its stack trace and shows the same message as a failed submit.
                // DialogResult is not set, so the form stays open.
                LogHelper.WriteDebug(typeof(MultiCaliForm), e.StackTrace);

                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_SaveFailed"),
                                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
        }
        /// <summary>
        /// 取消校准并退回历史界面
        /// </summary>
        private void StopToHistory()
        {
            // 发送中止指令，返回
            bool success = CalAbort(PM.Model, Role);

            // Only a successful abort returns to the history view; otherwise the process view
            // stays as it is.
            if (success)
            {
                PM.OnProcessValueChanged -= PM_OnProcessValueChanged;

                // Setting -1 goes through the setter's out-of-range branch, which releases
                // Home-key interception.
                RunningIndex = -1;

                btnleft.Image = ImagesManager.BottomWhiteButton.Reset;
                btnright.Image = ImagesManager.BottomWhiteButton.Run;

                lblTime.Visible = tbResult.Visible = true;
                tbProcess.Visible = false;
            }

        }


        #endregion
        #region 方法2
        private int RunningIndex
        {
            get
            {
                return _runningIndex;
            }
            set
            {
                // The valid range is 0 to the count inclusive; the count itself has no row in the
                // table.
                if (value >= 0 && value <= _setpoints.Length)
                {
                    // The Home key stays intercepted for the whole session and is released when
                    // the index leaves this range, for example when it is set to -1.
                    this.InterceptHomeKey = true;
                    tbProcess.SuspendLayout();

                    TableRow row = null;
                    // The previously active row loses its edit icon and returns to the default
                    // colours.
                    if (_runningIndex >= 0)
                    {
                        row = tbProcess[_runningIndex];
                        if (row != null)
                        {
                            row[1].Image = null;
                            tbProcess.SetCellText(row[0], null, row[0].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, false);
                            tbProcess.SetCellText(row[1], null, row[1].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, false);
                            tbProcess.SetCellText(row[2], null, row[2].Font, TableCell.DefaultForeColor, TableCell.DefaultBackColor, false);
                        }
                    }
                    _runningIndex = value;
                    // The new row gets the edit icon on its reference cell and the active colours;
                    // the null check covers an index that has no row.
                    row = tbProcess[_runningIndex];
                    if (row != null)
                    {
                        row[1].Image = ImagesManager.General.EditSmall;
                        tbProcess.SetCellText(row[0], null, row[0].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, false);
                        tbProcess.SetCellText(row[1], null, row[1].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, false);
                        tbProcess.SetCellText(row[2], null, row[2].Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, false);
                    }

                    tbProcess.Invalidate();
                    // Scrolls the table so that the active row is in view.
                    tbProcess.EnableRowVisible(row);
                    tbProcess.ResumeLayout();

                }
                else
                {
                    // Any value outside 0..count, such as -1, is stored without touching the
                    // table.
                    _runningIndex = value;
                    this.InterceptHomeKey = false;
                }
            }

        }

        #endregion
        #region 变量
        /// <summary>
        /// 校准部分
        /// </summary>

        private int _rowHight = 50;

        /// <summary>
        /// True means two points, false means three, or a zero point is added for multi-range
        /// modules; set once by the constructor.
        /// </summary>
        private bool _isTwoPoints = false;

        private string UnitStr = "";

        /// <summary>
        /// Tolerance for the live-reading colour; CalculatePoints replaces the initial 5 with 30 %
        /// of the span.
        /// </summary>
        private float _maxError = 5;

        /// <summary>
        /// -1 means no session is running; see the RunningIndex setter for the other values.
        /// </summary>
        private int _runningIndex = -1;
        /// <summary>
        /// 设定值
        /// </summary> 
        private float[] _setpoints = null;
        /// <summary>
        /// 标准值
        /// </summary> 
        private float[] _stands = null;
        /// <summary>
        /// 测量值
        /// </summary> 
        private float[] _measure = null;
        /// <summary>
        /// The lock object
        /// </summary>
        private object _locker = new object();


        // 压力模块的所有基本属性
        PressureUnit _unit;

        /// <summary>
        /// Decides the suffix in UnitStr, the limit rules in GetStdLimit and whether
        /// IsComposeGuageValue holds.
        /// </summary>
        PressureType _pType;

        /// <summary>
        /// 压力量校排气模块
        /// </summary>
        PressureModule PM;

        /// <summary>
        /// 当前校准等级
        /// </summary> 
        CalibrationRole _role;

        /// <summary>
        /// 当前校准等级
        /// </summary> 
        private CalibrationRole Role
        {
            get { return _role; }
            set { _role = value; }
        }
        #endregion
        #region 方法3

        /// <summary>
        /// True only for a DualRangeMetal model that has an auto-range manager without a callback;
        /// this selects every multi-range command variant in the form.
        /// </summary>
        public bool IsMultipleRangeModule
        {
            get
            {
                return PM.AutoRangeManager != null && PM.AutoRangeManager.CallBack == null && PM.Model == PressureModelCategory.DualRangeMetal;
            }
        }

        /// <summary>
        /// A gauge multi-range module, whose span and zero handling are composed from its raw
        /// ranges.
        /// </summary>
        private bool IsComposeGuageValue
        {
            get
            {
                return IsMultipleRangeModule && _pType == PressureType.Gauge;
            }
        }

        /// <summary>
        /// Sends one point, routed by module kind; the index is the row index in _setpoints.
        /// </summary>
        private bool CalPoint(int calIdx, float ref_value_kPa, float cal_value_kPa)
        {
            if (IsMultipleRangeModule)
            { return CalPointMulti(calIdx, ref_value_kPa, cal_value_kPa); }
            else
            { return CalPointNormal(calIdx, ref_value_kPa, cal_value_kPa); }
        }

        /// <summary>
        /// Maps a row index to a fixed slot. Two-point mode: 0 is the midpoint and 1 the highpoint.
        /// Three-point mode: 0 is low, 1 is mid and 2 is high. Any other index returns false
        /// without sending anything.
        /// </summary>
        private bool CalPointNormal(int calIdx, float ref_value_kPa, float cal_value_kPa)
        {
            switch (calIdx)
            {
                case 0:
                    if (_isTwoPoints)
                        return PM.PMCommands.CalMidpointRetries(PM, PM.Model, Role, PM.PUnit, ref_value_kPa, cal_value_kPa);
                    else
                        return PM.PMCommands.CalLowpointRetries(PM, PM.Model, Role, PM.PUnit, ref_value_kPa, cal_value_kPa);
                case 1:
                    if (_isTwoPoints)
                        return PM.PMCommands.CalHighpointRetries(PM, PM.Model, Role, PM.PUnit, ref_value_kPa, cal_value_kPa);
                    else
                        return PM.PMCommands.CalMidpointRetries(PM, PM.Model, Role, PM.PUnit, ref_value_kPa, cal_value_kPa);
                case 2:
                    return PM.PMCommands.CalHighpointRetries(PM, PM.Model, Role, PM.PUnit, ref_value_kPa, cal_value_kPa);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The module numbers points from 1, so row 0 is sent as point 1.
        /// </summary>
        private bool CalPointMulti(int calIdx, float ref_value_kPa, float cal_value_kPa)
        {
            return PM.PMCommands.SetMultiRangeModelCalPoint(PM.Model, Role, calIdx + 1, ref_value_kPa, cal_value_kPa);
        }



        /// <summary>
        /// Any non-finite value counts as exceeded; otherwise the absolute difference is compared
        /// with _maxError, and a difference exactly equal to it does not count.
        /// </summary>
        private bool IsExceed(double setPoint, double measureValue)
        {
            if (double.IsNaN(setPoint) || double.IsInfinity(setPoint) || double.IsNaN(measureValue) || double.IsInfinity(measureValue))
                return true;
            else if (Math.Abs(setPoint - measureValue) > _maxError)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Limits for the reference value the user may type at the current point. Absolute with a
        /// zero first point: 0 to min(120 kPa, 0.95 × end). Absolute with any other first point:
        /// start ± 5 % of span, clamped to at least 0 below; the top is at least 120 kPa but never
        /// above end − 5 % of span. Every later absolute point, intermediate multi-range points
        /// included, gets its own setpoint ± 5 % of span. Example: absolute 20..700 kPa gives span 680, so the
        /// first point allows 0..120 and later points 666..734.
        /// </summary>
        private void GetStdLimit(out double low, out double high)
        {
            // Unlimited by default. This remains when a gauge setpoint is neither zero, the first
            // point nor the last point, as happens with intermediate multi-range points.
            low = double.MinValue; high = double.MaxValue;
            // The first and last setpoints are used because CalculatePoints keeps the list ordered
            // from low to high.
            double start = _setpoints[0];
            double end = _setpoints[_setpoints.Length - 1];
            double span = end - start;

            if (_pType == PressureType.Absolute)
            {
                if (RunningIndex == 0)
                {
                    // 零点校准
                    if (_setpoints[RunningIndex] == 0)
                    {
                        low = 0;
                        high = Math.Min(Unit.Convert(120, PressureUnit.kPa, _unit), 0.95 * end);
                    }
                    else
                    {
                        low = Math.Max(0, start - span * 0.05);
                        high = Math.Min(Math.Max(start + span * 0.05, Unit.Convert(120, PressureUnit.kPa, _unit)), end - span * 0.05);
                    }
                    return;
                }
                else
                {
                    low = _setpoints[RunningIndex] - span * 0.05;
                    high = _setpoints[RunningIndex] + span * 0.05;
                    return;
                }
            }
            else// Gauge
            {
                // Gauge limits: a zero setpoint takes priority over the checks for the first and
                // last points.
                if (_setpoints[RunningIndex] == 0)
                {
                    if (start == 0)
                    {
                        // With zero as the first point, the lower limit is the higher of -50 kPa
                        // and -5 % of the span. For 0..2000 kPa that is max(-50, -100) = -50, so
                        // the limits are -50..100.
                        low = Math.Max(Unit.Convert(-50, PressureUnit.kPa, _unit), 0 - span * 0.05);
                        high = span * 0.05;
                    }
                    else if (end == 0)
                    {
                        low = -span * 0.05;
                        high = span * 0.05;
                    }
                    else
                    {
                        // Zero in the middle: 5 % of the distance to each end. For -100, 0, 600
                        // this gives -5..30.
                        low = 0 - Math.Abs(start) * 0.05;
                        high = 0 + end * 0.05;
                    }
                }
                else if (_setpoints[RunningIndex] == start)
                {
                    if (_isTwoPoints)
                    {
                        low = start - span * 0.05;
                        high = start + span * 0.05;
                    }
                    else
                    {
                        // A negative first point in three-point mode allows ±10 % of its
                        // magnitude, so -100 gives -110..-90.
                        low = (start - Math.Abs(start) * 0.1);
                        high = (start + Math.Abs(start) * 0.1);
                    }
                }
                else if (_setpoints[RunningIndex] == end)
                {
                    // The last point allows ±5 % of its own value, not of the span; 1000 gives
                    // 950..1050.
                    low = (end - end * 0.05);
                    high = (end + end * 0.05);
                }

            }
        }

        #endregion
        #region 方法4
        /// <summary>
        /// Multi-range modules also need the point count right after starting, because
        /// CalPointMulti numbers the points 1..count.
        /// </summary>
        private bool CalStart(PressureModelCategory category, CalibrationRole role)
        {
            if (IsMultipleRangeModule)
                return PM.PMCommands.MultiRangeModelCalStart(category, role) && PM.PMCommands.SetMultiRangeModelCalCount(category, role, _setpoints.Length);
            else
                return PM.PMCommands.CalStart(category, role);
        }

        /// <summary>
        /// Abort and submit use the same multi-range exit command; the flag chooses between
        /// discarding (false) and keeping (true).
        /// </summary>
        private bool CalAbort(PressureModelCategory category, CalibrationRole role)
        {
            if (IsMultipleRangeModule)
                return PM.PMCommands.ExitMutilRangeModelCal(category, role, false);
            else
                return PM.PMCommands.CalAbort(category, role);
        }
        private bool CalSubmit(PressureModelCategory category, CalibrationRole role)
        {
            if (IsMultipleRangeModule)
                return PM.PMCommands.ExitMutilRangeModelCal(category, role, true);
            else
                return PM.PMCommands.CalSubmit(category, role);
        }

        /// <summary>
        /// The multi-range restore takes no software version. The single-range restore uses the
        /// module's own model, version and Role rather than the parameters.
        /// </summary>
        private bool Restore(PressureModelCategory model, iVersion moduleSWVersion, CalibrationRole role)
        {
            if (IsMultipleRangeModule)
                return PM.PMCommands.RestoreMultiRangeModel(model, role);
            else
                return PM.PMCommands.Restore(PM.Model, PM.SWVersion, Role);
        }

        /// <summary>
        /// The point count is only read for multi-range modules; ShowHistory uses it to decide how
        /// many points to fetch.
        /// </summary>
        private bool GetCalState(out bool manufacturer, out bool user, out int pointCount)
        {
            if (IsMultipleRangeModule)
                return PM.PMCommands.GetMultiRangeModelCalState(out manufacturer, out user, out pointCount);
            else
                return PM.PMCommands.GetCalState(out manufacturer, out user, out pointCount);
        }
        #endregion
    }
}
