/*
 * Lets the user zero a pressure module against a single reference pressure. The constructor builds
 * a one-row table. Its first cell holds the reference value, which defaults to 100 kPa expressed
 * in the module's unit. Its second cell shows the live sensor reading, refreshed from the module's
 * process-value event on the UI thread. Tapping the reference cell edits it through a numeric
 * dialog, and tapping the save button converts the reference back to kPa and sends a zero command,
 * closing with OK only when that command reports success. The event subscription made in the
 * constructor is removed when the form closes.
 */
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.Conversion;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Calibration
{
    public partial class SingleCaliForm : ucForm
    {
        private XmasCE.Application.Core.CalibrationRole Role;

        private ucButton btnOK;
        private ucTable runningTable;
        private TableRow _row;
        private XmasCE.Application.Core.PressureUnit _unit;
        private XmasCE.Application.Core.PressureType _pType;
        private PressureModule PM;
        private ucTitleBar titleBar;

        /// <summary>
        /// Reference pressure held in the module's unit captured at construction (_unit), not in
        /// kPa; it is converted to kPa only when sent with the zero command.
        /// </summary>
        private float _standardValue = 0f;
        private System.ComponentModel.IContainer components = null;

        public SingleCaliForm(PressureModule pm)
        {
            // Must run first, because titleBar is created there; the style set just below then
            // overrides the one InitializeComponent assigns.
            InitializeComponent();

            this.SuspendLayout();
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackNullBoard;

            btnOK = new ucButton();
            btnOK.Location = new Point(0, 720);
            btnOK.Size = new Size(480, 80);
            btnOK.TransParent = false;
            btnOK.Image = SOLVIZA.Resources.ImagesManager.File.Save;
            btnOK.Tapped += new EventHandler(btnOK_Tapped);
            btnOK.Parent = this;

            runningTable = new ucTable();
            runningTable.Location = new Point(5, 230);
            runningTable.Size = new System.Drawing.Size(470, 300);
            runningTable.Font = new Font("Arial", 20, FontStyle.Bold);
            runningTable.Parent = this;
            runningTable.PaddingTop = 0;
            runningTable.ColumnHeadHeight = 60;
            runningTable.ColumnHeadAlwaysVisible = true;

            // Both column headers append the module unit name and the same suffix to their
            // localized captions.
            runningTable.AddColumn(StringsManager.GetString("Calibration_Reference") + "(" + pm.Unit.Name + ".a)", 235);
            runningTable.AddColumn(StringsManager.GetString("Calibration_Pressure") + "(" + pm.Unit.Name + ".a)", 235);

            PM = pm;
            _unit = PM.PUnit;
            _pType = PM.InnerRange.PType;
            // Default reference is 100 kPa converted into the module's unit, so the initial cell
            // text depends on that unit.
            _standardValue = (float)XmasCE.Application.Core.PressureUnit.ConvertFromKPa(100, _unit);
            // Cell 0 shows the reference formatted to the module's decimals; cell 1 starts empty
            // until the first process-value event fills it.
            _row = runningTable.AddRow(80, new string[]{TextConverter.Format(_standardValue, PM.Decimals), string.Empty});
            // Only the reference cell is editable; the reading cell gets no click handler.
            _row[0].OnTableCellClick += new EventHandler(SingleCaliForm_OnTableCellClick);
            runningTable.SetCellText(_row[0], null, runningTable.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, false);
            runningTable.SetCellText(_row[1], null, runningTable.Font, TableCell.ActiveForeColor, TableCell.ActiveBackColor, false);
            // This subscription is removed again in OnClosed.
            PM.OnProcessValueChanged += new OnProcessValueChangedEventHandler(PM_OnProcessValueChanged);

            this.ResumeLayout();
            InterceptHomeKey = false;
        }

        void PM_OnProcessValueChanged(IChannel sender)
        {
            // The event may arrive off the UI thread, so the table update is marshalled onto it.
            UIHelper.UIThread(this, () =>
            {
               
                // Uses the raw sensor value, converted from whatever unit it carries into the
                // form's unit.
                double SensorVar = XmasCE.Application.Core.Unit.Convert(PM.SensorRawVar.Value, PM.SensorRawVar.Unit, _unit);
                string svar = string.Empty;
                // A conversion that yields NaN or infinity shows dashes instead of a number.
                if (double.IsNaN(SensorVar) || double.IsInfinity(SensorVar))
                    svar = "----";
                else
                    svar = TextConverter.Format(SensorVar, PM.Digits, PM.Decimals);
                runningTable.SetCellText(0, 1, svar, TableCell.ActiveForeColor);
            });
        }

        void SingleCaliForm_OnTableCellClick(object sender, EventArgs e)
        {
            using (NewNumericBox nnb = new NewNumericBox())
            {
                nnb.Value = _standardValue;
                nnb.Title = SOLVIZA.Resources.StringsManager.GetString("Calibration_Reference");
                if (nnb.ShowDialog() == DialogResult.OK)
                {
                    // Rounded to the module's decimal count so the stored value matches what is
                    // displayed; e.g. with 2 decimals an entry of 101.3256 becomes 101.33.
                    // Cancelling the dialog keeps the previous value.
                    _standardValue = (float)Math.Round(nnb.Value, PM.Decimals);
                    runningTable.SetCellText(0, 0, TextConverter.Format(_standardValue, PM.Decimals), TableCell.ActiveForeColor);
                }
            }
        }

        private void btnOK_Tapped(object sender, EventArgs e)
        {
            // The zero command takes kPa, so the reference is converted back; when it returns
            // false the form stays open and an error sound plays.
            if (PM.PMCommands.Zero(XmasCE.Application.Core.PressureUnit.ConverttoKPa(_standardValue, _unit)))
                DialogResult = DialogResult.OK;
            else
                SOLVIZA.Core.Sound.Error();
        }

        /// <summary>
        /// Write-only, and passed straight through to the title bar.
        /// </summary>
        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching keeps the module from invoking the handler on a closed form.
            PM.OnProcessValueChanged -= PM_OnProcessValueChanged;
            base.OnClosed(e);
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackHomeBoard;
            this.titleBar.TabIndex = 1;
            // 
            // SingleCaliForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SingleCaliForm";
            this.Text = "SingleCaliForm";
            this.ResumeLayout(false);
        }
    }
}
