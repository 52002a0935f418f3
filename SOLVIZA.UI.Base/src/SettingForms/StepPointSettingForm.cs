/*
 * Edits a list of setpoint values that lie between a low and a high limit, with one
 * ucStepPointButton per value. The constructor copies the given values into _PointList, and Init
 * builds a matching button for each one. The add, close and value-change handlers keep buttonsList
 * and _PointList at the same length, so the two lists share positions. Each button's Tag holds its
 * position and is renumbered when a button is removed. RefreshLayout places every button and the
 * add button again after each change, switching to two columns at eight points.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Base.SettingForms
{
    public class StepPointSettingForm : ucForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Removal stops when this many points remain, and adding stops at MAXCOUNT; both are
        /// compared against integer counts.
        /// </summary>
        double MINCOUNT = 2;
        double MAXCOUNT = 16;

        int _digits = 7;
        bool isFrequency = false;

        /// <summary>
        /// This is a working copy of the values, so adds, removals and edits here leave the
        /// constructor's list untouched.
        /// </summary>
        List<double> _PointList = new List<double>();
        List<ucStepPointButton> buttonsList = new List<ucStepPointButton>();
        private int Decimals { get; set; }

        private double HighLimit;

        private double LowLimit;

        private Unit PointUnit { get; set; }

        /// <summary>
        /// Returns the live list, so reading it after editing gives the edited and possibly
        /// reversed values.
        /// </summary>
        public List<double> PointList
        {
            get { return _PointList; }
        }

        public StepPointSettingForm(
            double lowLimit,
            double highLimit,
            int decimals,
            Unit unit,
            List<double> pointList,
            bool isFrequencyChannel,
            int digits)
        {
            this.InitializeComponent();
            this.ucTitleBar1.Title = StringsManager.GetString("Setpoint");

            this.btnReverse.Image = ImagesManager.General.Inverted;
            this.btnReverse.ActiveImage = ImagesManager.General.Inverted_Active;

            HighLimit = highLimit;
            LowLimit = lowLimit;
            this.Decimals = decimals;
            this.PointUnit = unit;
            _digits = digits;

            foreach (double d in pointList)
            {
                _PointList.Add(d);
            }
            isFrequency = isFrequencyChannel;

            // Init must run after the list, limits, unit and digits are set, because it copies
            // them into every button.
            this.Init();

            this.btnAdd.Round = true;
            this.btnAdd.Tapped += new EventHandler(btnAdd_Tapped);
            this.btnReverse.Tapped += new EventHandler(btnReverse_Tapped);

        }

        /// <summary>
        /// Behaves like the main constructor, except that isSort decides whether the reverse button
        /// is shown.
        /// </summary>
        public StepPointSettingForm(
            double lowLimit,
            double highLimit,
            int decimals,
            Unit unit,
            List<double> pointList,
            bool isFrequencyChannel,
            int digits,
            bool isSort)
            : this(lowLimit, highLimit, decimals, unit, pointList, isFrequencyChannel, digits)
        {
            if (isSort)
            {
                this.btnReverse.Visible = true;
            }
            else
            {
                this.btnReverse.Visible = false;
            }
        }

        /// <summary>
        /// Reverses only the order of the values. The buttons keep their places and Tags, so button
        /// 0 now shows the former last value. The loop assumes both lists have the same length.
        /// </summary>
        void btnReverse_Tapped(object sender, EventArgs e)
        {
            // Reverse the list
            _PointList.Reverse();

            // Update all cells
            for (int i = 0; i < _PointList.Count; i++)
            {
                buttonsList[i].Value = _PointList[i];
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Detaches the handlers of the buttons that are still present; removed buttons were
            // already detached in btnClose_tapped.
            for (int i = 0; i < buttonsList.Count; i++)
            {
                buttonsList[i].btnCloseEvent -= btnClose_tapped;
                buttonsList[i].ValueChangeEvent -= PointChanged;
            }
            base.Dispose(disposing);
        }
        private void Init()
        {
            for (int i = 0; i < _PointList.Count; i++)
            {
                ucStepPointButton btn = new ucStepPointButton(isFrequency);
                btn.Tag = i;
                btn.URV = HighLimit;
                btn.LRV = LowLimit;
                btn.digits = _digits;
                btn.Decimals = this.Decimals;
                btn.unit = PointUnit.Name;
                btn.Value = _PointList[i];
                btn.btnCloseEvent += new btnCloseHander(btnClose_tapped);
                btn.ValueChangeEvent += new ValueChangeHander(PointChanged);
                // Under eight points there is one wide column (Mode 0) with 75-pixel rows starting
                // at y=130; otherwise there are two columns 230 pixels apart. Example: point 5 of
                // 10 goes to x=14+230=244, y=130+2*75=280.
                if (_PointList.Count < 8)
                {
                    btn.Mode = 0;
                    btn.Location = new System.Drawing.Point(14, 130 + i * 75);
                }
                else
                {
                    btn.Mode = 1;
                    btn.Location = new System.Drawing.Point(14 + (i % 2) * 230, 130 + (i / 2) * 75);
                }
                btn.Parent = this;
                buttonsList.Add(btn);
            }
            // The add button is shown only while there are 15 points or fewer, which matches the
            // MAXCOUNT limit of 16.
            btnAdd.Visible = _PointList.Count <= 15;
            btnAdd.Size = buttonsList.Count > 0 ? buttonsList[0].Size : new System.Drawing.Size(452, 65);
            // Puts the add button in the next free slot; with 9 buttons that is
            // x=(9%2)*230+14=244, y=(9/2)*75+130=430.
            btnAdd.Location = _PointList.Count < 8 ? new System.Drawing.Point(10, buttonsList.Count * 75 + 130)
                                 : new System.Drawing.Point((buttonsList.Count % 2) * 230 + 14, (buttonsList.Count / 2) * 75 + 130);
            btnAdd.Image = buttonsList.Count < 8 ? ImagesManager.General.Add452w : ImagesManager.General.Add222w;
            btnAdd.ActiveImage = buttonsList.Count < 8 ? ImagesManager.General.Add452w_Active : ImagesManager.General.Add222w_Active;
        }

        void btnAdd_Tapped(object sender, EventArgs e)
        {
            if (buttonsList.Count < MAXCOUNT)
            {
                ucStepPointButton btn = new ucStepPointButton(isFrequency);
                // The new button takes the next position and starts at zero, and the same zero is
                // appended to _PointList so positions stay aligned.
                btn.Tag = buttonsList.Count;
                btn.URV = HighLimit;
                btn.LRV = LowLimit;
                btn.digits = _digits;
                btn.unit = PointUnit.Name;
                btn.Decimals = this.Decimals;
                btn.Value = 0;
                btn.btnCloseEvent += new btnCloseHander(btnClose_tapped);
                btn.ValueChangeEvent += new ValueChangeHander(PointChanged);

                // This Mode is provisional, because RefreshLayout sets Mode and location for every
                // button from the new count.
                btn.Mode = buttonsList.Count < 8 ? 0 : 1;
                buttonsList.Add(btn);
                _PointList.Add(btn.Value);
                btn.Parent = this;
                RefreshLayout();
            }
        }

        void btnClose_tapped(int index)
        {
            // Never removes a point below MINCOUNT, so at least two points always remain.
            if (_PointList.Count > MINCOUNT)
            {
                // Later buttons move down one position, so their Tags are decremented before the
                // removal to keep each Tag equal to its list index.
                for (int i = index + 1; i < buttonsList.Count; i++)
                {
                    buttonsList[i].Tag = i - 1;
                }
                ucStepPointButton btn = buttonsList[index];
                buttonsList.RemoveAt(index);
                _PointList.RemoveAt(index);
                // Unhooking before Dispose stops the disposed button from calling back into this
                // form.
                btn.btnCloseEvent -= btnClose_tapped;
                btn.ValueChangeEvent -= PointChanged;
                btn.Parent = null;
                btn.Dispose();
                RefreshLayout();
            }
        }
        /// <summary>
        /// Stores an edited value at index. Because Tags follow positions, the same index addresses
        /// the matching entry in _PointList.
        /// </summary>
        void PointChanged(double value, int index)
        {
            this._PointList[index] = value;
        }
        void RefreshLayout()
        {
            this.SuspendLayout(); int i;
            for (i = 0; i < buttonsList.Count; i++)
            {
                if (buttonsList.Count < 8)
                {
                    buttonsList[i].Mode = 0;
                    buttonsList[i].Location = new System.Drawing.Point(14, 130 + i * 75);
                }
                else
                {
                    buttonsList[i].Mode = 1;
                    buttonsList[i].Location = new System.Drawing.Point(14 + (i % 2) * 230, 130 + (i / 2) * 75);
                }
            }
            // At 16 buttons the add button is hidden rather than moved; otherwise it takes the
            // first point button's size and goes in the next slot.
            if (buttonsList.Count >= MAXCOUNT)
            {
                btnAdd.Visible = false;
            }
            else
            {
                btnAdd.Visible = true;
                btnAdd.Size = buttonsList.Count > 0 ? buttonsList[0].Size : new System.Drawing.Size(452, 75);
                btnAdd.Location = _PointList.Count < 8 ? new System.Drawing.Point(10, buttonsList.Count * 75 + 130)
                                    : new System.Drawing.Point((buttonsList.Count % 2) * 230 + 14, (buttonsList.Count / 2) * 75 + 130);
                btnAdd.Image = buttonsList.Count < 8 ? ImagesManager.General.Add452w : ImagesManager.General.Add222w;
                btnAdd.ActiveImage = buttonsList.Count < 8 ? ImagesManager.General.Add452w_Active : ImagesManager.General.Add222w_Active;
            }
            this.ResumeLayout();
        }

        #region windows form UI designer generated codes

        #region Windows Form desinger generated codes
        /// <summary>
        /// Required method for Designer support, do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitleBar1 = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnReverse = new SOLVIZA.Windows.Forms.ucButton();
            this.btnAdd = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // btnReverse
            // 
            this.btnReverse.Location = new System.Drawing.Point(0, 740);
            this.btnReverse.Size = new System.Drawing.Size(480, 60);
            this.btnReverse.IsDefaultColorKey = false;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(10, 130);
            this.btnAdd.Size = new System.Drawing.Size(220, 60);
            this.btnAdd.IsDefaultColorKey = false;
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.Descripitive;
            this.ucTitleBar1.TabIndex = 0;
            // 
            // StepPointSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnReverse);
            this.Controls.Add(this.ucTitleBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "StepPointSettingForm";
            this.Text = "StepPointSettingForm";
            this.ResumeLayout(false);
        }
        #endregion

        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar1;
        private SOLVIZA.Windows.Forms.ucButton btnReverse;
        private SOLVIZA.Windows.Forms.ucButton btnAdd;

        #endregion
    }
}
