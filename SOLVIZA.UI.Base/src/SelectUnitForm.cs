/*
 * Lets the user pick a unit in two ways: by typing a custom name on the on-screen keypad, or by
 * choosing from pressure, temperature or flow lists. Keypad characters reach the text box through
 * the full-keyboard event, which also keeps the clear button's active state in step with the text.
 * The title bar's OK button and the keypad's Enter both end in OnOKTouch, which wraps the typed
 * text in a TextualUnit. Each category button opens a SelectionsBoxForm picker, and an OK there
 * maps the chosen name back to a Unit through Units.GetUnitByName before this dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Resources;

using XmasCE.Application.Core;

namespace SOLVIZA.UI.Base {
    /// <summary>
    /// Dialog for picking a unit. Selected is set only on the paths that also set DialogResult to
    /// OK.
    /// </summary>
    public class SelectUnitForm : SOLVIZA.Windows.Forms.ucForm {
        private System.ComponentModel.IContainer components = null;
        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar;
        private SOLVIZA.Windows.Forms.ucButton PressureBTN;
        private SOLVIZA.Windows.Forms.ucButton TemperatureBTN;
        private SOLVIZA.Windows.Forms.ucButton FlowBTN;
        private SOLVIZA.Windows.Forms.ucKeypad ucKeypad;
        private SOLVIZA.Windows.Forms.ucTextBox CustomUnitTxt;
        private SOLVIZA.Windows.Forms.ucButton UnitTxtClearBTN;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Places the controls on a 480 by 800 surface, with the keypad filling the bottom 350
        /// pixels. It wires the three category buttons, the clear button and the keypad's character
        /// event. OK and keypad Enter are wired later, in the constructor.
        /// </summary>
        private void InitializeComponent() {
            this.PressureBTN = new SOLVIZA.Windows.Forms.ucButton();
            this.TemperatureBTN = new SOLVIZA.Windows.Forms.ucButton();
            this.FlowBTN = new SOLVIZA.Windows.Forms.ucButton();
            this.ucKeypad = new SOLVIZA.Windows.Forms.ucKeypad();
            this.CustomUnitTxt = new SOLVIZA.Windows.Forms.ucTextBox();
            this.UnitTxtClearBTN = new SOLVIZA.Windows.Forms.ucButton();
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // PressureBTN
            // 
            this.PressureBTN.AutoAdjustmentFont = true;
            this.PressureBTN.LocalizableTextKeyword = "Measure_Pressure";
            this.PressureBTN.Location = new System.Drawing.Point(47, 347);
            this.PressureBTN.Name = "PressureBTN";
            this.PressureBTN.Size = new System.Drawing.Size(110, 55);
            this.PressureBTN.TabIndex = 2;
            this.PressureBTN.Text = "Measure_Pressure";
            this.PressureBTN.TextHeight = 50;
            this.PressureBTN.TransParent = false;
            this.PressureBTN.Tapped += new System.EventHandler(this.PressureBTN_Tapped);
            // 
            // TemperatureBTN
            // 
            this.TemperatureBTN.AutoAdjustmentFont = true;
            this.TemperatureBTN.LocalizableTextKeyword = "Temperature";
            this.TemperatureBTN.Location = new System.Drawing.Point(180, 347);
            this.TemperatureBTN.Name = "TemperatureBTN";
            this.TemperatureBTN.Size = new System.Drawing.Size(110, 55);
            this.TemperatureBTN.TabIndex = 3;
            this.TemperatureBTN.Text = "Temperature";
            this.TemperatureBTN.TextHeight = 50;
            this.TemperatureBTN.TransParent = false;
            this.TemperatureBTN.Tapped += new System.EventHandler(this.TemperatureBTN_Tapped);
            // 
            // FlowBTN
            // 
            this.FlowBTN.AutoAdjustmentFont = true;
            this.FlowBTN.LocalizableTextKeyword = "Flow";
            this.FlowBTN.Location = new System.Drawing.Point(311, 347);
            this.FlowBTN.Name = "FlowBTN";
            this.FlowBTN.Size = new System.Drawing.Size(110, 55);
            this.FlowBTN.TabIndex = 4;
            this.FlowBTN.Text = "Flow";
            this.FlowBTN.TextHeight = 50;
            this.FlowBTN.TransParent = false;
            this.FlowBTN.Tapped += new System.EventHandler(this.FlowBTN_Tapped);
            // 
            // ucKeypad
            // 
            this.ucKeypad.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.ucKeypad.IsChinese = false;
            this.ucKeypad.IsSupportLanguageChange = true;
            this.ucKeypad.Location = new System.Drawing.Point(0, 450);
            this.ucKeypad.Name = "ucKeypad";
            this.ucKeypad.Selected = false;
            this.ucKeypad.Size = new System.Drawing.Size(480, 350);
            this.ucKeypad.TabIndex = 6;
            this.ucKeypad.OnFullKeyboardClick += new SOLVIZA.Windows.Forms.OnFullKeyboardClickEventHander(this.CustomUnitText_OnPadKeyPressed);
            // 
            // CustomUnitTxt
            // 
            this.CustomUnitTxt.BoxStyle = SOLVIZA.Windows.Forms.BoxStyle.BottomLine;
            this.CustomUnitTxt.DashBorder = false;
            this.CustomUnitTxt.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(56)))), ((int)(((byte)(225)))));
            this.CustomUnitTxt.InputIndex = -1;
            this.CustomUnitTxt.Location = new System.Drawing.Point(47, 213);
            this.CustomUnitTxt.MaxLength = 20;
            this.CustomUnitTxt.Name = "CustomUnitTxt";
            this.CustomUnitTxt.Selected = true;
            this.CustomUnitTxt.Size = new System.Drawing.Size(336, 70);
            this.CustomUnitTxt.TabIndex = 7;
            // 
            // UnitTxtClearBTN
            // 
            this.UnitTxtClearBTN.Location = new System.Drawing.Point(389, 213);
            this.UnitTxtClearBTN.Name = "UnitTxtClearBTN";
            this.UnitTxtClearBTN.Round = true;
            this.UnitTxtClearBTN.Size = new System.Drawing.Size(70, 70);
            this.UnitTxtClearBTN.TabIndex = 8;
            this.UnitTxtClearBTN.TextHeight = 50;
            this.UnitTxtClearBTN.TransParent = false;
            this.UnitTxtClearBTN.Tapped += new System.EventHandler(this.CustomUnitTextClearBTN_Tapped);
            // 
            // ucTitleBar
            //
            this.ucTitleBar.LocalizableTitleKeyword = "UnitSelect";
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnlyOK;
            this.ucTitleBar.TabIndex = 0;
            this.ucTitleBar.Title = "UnitSelect";
            // 
            // SelectUnitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.UnitTxtClearBTN);
            this.Controls.Add(this.CustomUnitTxt);
            this.Controls.Add(this.ucKeypad);
            this.Controls.Add(this.FlowBTN);
            this.Controls.Add(this.TemperatureBTN);
            this.Controls.Add(this.PressureBTN);
            this.Controls.Add(this.ucTitleBar);
            this.Font = new System.Drawing.Font("Microsoft YaHei", 8F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SelectUnitForm";
            this.Text = "SelectUnitForm";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Field initializers run before the constructor body, so both images are already loaded
        /// when the constructor hands them to the clear button.
        /// </summary>
        System.Drawing.Image ClcBTNImage = ImagesManager.Control.Delete;
        System.Drawing.Image ClcBTNImageActive = ImagesManager.Control.DeleteActive;

        /// <summary>
        /// 选择的单位
        /// </summary>
        public Unit Selected { get; private set; }

        public SelectUnitForm() {
            InitializeComponent();

            UnitTxtClearBTN.Image = ClcBTNImage;
            UnitTxtClearBTN.ActiveImage = ClcBTNImageActive;
            // It starts inactive because the text box starts empty.
            UnitTxtClearBTN.Active = false;
            // Both backgrounds match the form, so only the image shows the active state.
            UnitTxtClearBTN.BackColor = this.BackColor;
            UnitTxtClearBTN.ActivedBackColor = this.BackColor;

            CustomUnitTxt.Focus();
            // This runs after InitializeComponent, so the custom unit is limited to 8 characters,
            // not the designer's 20.
            CustomUnitTxt.MaxLength = 8;

            // The title bar is created inside InitializeComponent, so its button can only be
            // reached after that call.
            ucTitleBar.RightButton.Tapped += OnOKTouch;
            ucKeypad.OnKeyboardEnter += new SOLVIZA.Windows.Forms.OnKeyboardEnterEventHander(ucKeypad_OnKeyboardEnter);
        }

        void ucKeypad_OnKeyboardEnter() {
            // Enter on the keypad takes the same path as the OK button. The arguments are not
            // used.
            OnOKTouch(null, null);
        }

        /// <summary>
        /// Empty text is ignored, so the dialog stays open and Selected keeps its previous value.
        /// </summary>
        void OnOKTouch(object sender, EventArgs e) {
            // For example, typing kPa gives a TextualUnit named kPa and closes the dialog with OK.
            if(!string.IsNullOrEmpty(CustomUnitTxt.Text)) {
                Selected = new TextualUnit(CustomUnitTxt.Text);
                this.DialogResult = DialogResult.OK;
            }
        }

        void PressureBTN_Tapped(object sender, EventArgs e) {
            // Unlike the other categories, the pressure names come from
            // UnitSelectHelp.PressureUnits rather than Units.GetUnits. The picker uses the longer
            // constructor, which also takes CustomUnitEditForm.CUSTOM_COUNT.
            using(SOLVIZA.UI.Components.Components.SelectionsBoxForm frm = new SOLVIZA.UI.Components.Components.SelectionsBoxForm(SOLVIZA.Core.UnitSelectHelp.PressureUnits, null, CustomUnitEditForm.CUSTOM_COUNT, false, null, false)) {
                frm.Title = ucTitleBar.Title;
                if (frm.ShowDialog() == DialogResult.OK) {
                    Selected = XmasCE.Application.Core.Units.GetUnitByName(frm.Selected);
                    // This runs only when the picker returned OK, so cancelling the picker leaves
                    // this dialog open. Setting DialogResult closes a form shown with ShowDialog.
                    this.DialogResult = frm.DialogResult;
                }
            }
        }

        void TemperatureBTN_Tapped(object sender, EventArgs e) {
            // The names keep the order in which Units.GetUnits returns them.
            List<string> TemperatureNames = new List<string>(XmasCE.Application.Core.Units.GetUnits(XmasCE.Application.Core.UnitType.Temperature).Select(i => { return i.Name; }));
            ShowWindow(TemperatureNames);
        }

        void FlowBTN_Tapped(object sender, EventArgs e) {
            // The list shows VFLow units first, then NGls, then MFLow, in that order.
            List<string> FlowNames = new List<string>(XmasCE.Application.Core.Units.GetUnits(XmasCE.Application.Core.UnitType.VFLow).Select(i => { return i.Name; }));
            FlowNames.AddRange(XmasCE.Application.Core.Units.GetUnits(XmasCE.Application.Core.UnitType.NGls).Select(i => { return i.Name; }));
            FlowNames.AddRange(XmasCE.Application.Core.Units.GetUnits(XmasCE.Application.Core.UnitType.MFLow).Select(i => { return i.Name; }));
            ShowWindow(FlowNames);
        }

        /// <summary>
        /// On OK, the chosen name is mapped back to a unit and this dialog closes with OK.
        /// </summary>
        void ShowWindow(List<string> UnitGroup) {
            // Shared by the temperature and flow buttons; it follows the pressure path but uses
            // the two-argument picker constructor.
            using(SOLVIZA.UI.Components.Components.SelectionsBoxForm frm = new SOLVIZA.UI.Components.Components.SelectionsBoxForm(UnitGroup, null)) {
                frm.Title = ucTitleBar.Title;
                if(frm.ShowDialog() == DialogResult.OK) {
                    Selected = XmasCE.Application.Core.Units.GetUnitByName(frm.Selected);
                    this.DialogResult = frm.DialogResult;
                }
            }
        }

        void CustomUnitText_OnPadKeyPressed(char keyChar) {
            // Each key press arrives as a single character and is inserted through InputChar; the
            // text length is read only after the insertion.
            CustomUnitTxt.InputChar(keyChar.ToString());
            // The clear button is active only while there is text to clear.
            UnitTxtClearBTN.Active = CustomUnitTxt.Text.Length > 0;
        }

        void CustomUnitTextClearBTN_Tapped(object sender, EventArgs e) {
            // After clearing there is no text, so the button is set inactive directly rather than
            // from the text length.
            CustomUnitTxt.ClearText();
            UnitTxtClearBTN.Active = false;
        }
    }
}
