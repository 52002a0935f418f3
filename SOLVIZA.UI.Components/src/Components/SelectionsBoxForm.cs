/*
 * Shows a modal grid of choice buttons, two columns by eight rows, with sixteen buttons per flip
 * page and as many pages as the items need. One constructor takes plain strings, and another takes
 * units mapped to an enabled flag. Two more constructors chain to the unit one and add a
 * custom-unit title button and recolored trailing entries. Tapping any button stores its name in
 * Selected and its bound Unit in unit, moves the active highlight, and sets DialogResult to OK.
 * The custom-unit button opens CustomUnitEditForm, then rewrites the existing buttons' text and
 * bindings from a refreshed unit list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.OS;
using XmasCE.Application.Core;
using SOLVIZA.Core;
using SOLVIZA.Module.Common;

namespace SOLVIZA.UI.Components.Components
{
    public class SelectionsBoxForm : ucThreadForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // ucTitleBar
            // 

            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = TitleBarStyle.BackRightCustom;
  
            this.ucTitleBar.TabIndex = 0;
            
            // 
            // SelectionsBoxForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SelectionsBoxForm";
            this.Text = "SensorTypeForm";
            this.ResumeLayout(false);

        }
        public string Title
        {
            get
            {
                return this.ucTitleBar.Title;
                
            }
            set
            {
                this.ucTitleBar.Title = value;

            }
        }
        private const int CONTROL_HEIGHT = 70;
        private const int CONTROL_WIDTH = 225;
        private const int CONTROL_DISTANCE_X = 15;
        private const int CONTROL_DISTANCE_Y = 15;
        private const int perPageCount = 16;
        private ucTitleBar ucTitleBar;
        private string _selected;
        public string Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }
        private SOLVIZA.Windows.Forms.ucFlipTabControl tabButtons;
        private int index = 0;
        private List<ucButton> Buttons = new List<ucButton>();
        public SelectionsBoxForm(List<string> source, int? indexOrNull)
        {
            InitializeComponent();
            this.ucTitleBar.Title = Title;

            tabButtons = new ucFlipTabControl();
            tabButtons.Size = new Size(480, 680);
            tabButtons.Location = new Point(0, 120);
            tabButtons.Parent = this;
            // Ceiling division for the page count: 33 items gives 33 / 16 = 2 with a remainder, so
            // 3 pages, and 32 items gives exactly 2.
            int per = (source.Count % perPageCount == 0 ? source.Count / perPageCount : source.Count / perPageCount + 1);
            for (int i = 0; i < per; i++)
            {
                ucFlipTabPage flip = new ucFlipTabPage();

                tabButtons.Controls.Add(flip);
                // Buttons.Count is the running index into source across all pages, so the last
                // page stops once every item has a button.
                for (int j = 0; j < perPageCount && (Buttons.Count < source.Count); j++)
                {
                    ucButton button = new ucButton();
                    // j % 2 picks the column and j / 2 the row: j = 5 gives x = 15 + 225 = 240 and
                    // y = 70 * 2 + 15 = 155.
                    button.Location = new Point(CONTROL_DISTANCE_X + ((j % 2)) * CONTROL_WIDTH, CONTROL_HEIGHT * (j / 2) + CONTROL_DISTANCE_Y);
                    button.Name = source[Buttons.Count].ToString();
                    button.Size = new System.Drawing.Size(215, 60);
                    button.Image = ImagesManager.Control.Button;
                    button.ActiveImage = ImagesManager.Control.Button_Active;
                    button.TabIndex = Buttons.Count ;
                    button.Text = source[Buttons.Count].ToString();
                    button.Parent = flip;
                    button.Round = false;
                    button.TextHeight = 50;
                    button.TransParent = true;
                    button.AutoAdjustmentFont = true;
                    button.Tapped += new EventHandler(ucButton_Tapped);
                    Buttons.Add(button);
                }
            }
            tabButtons.SelectedIndex = 0;
            // The index must lie within source, because it indexes both source and Buttons, and
            // the page holding it is i / 16, so i = 20 opens page 1.
            if (indexOrNull != null)
            {
                int i = (int)indexOrNull;
                Selected = source[i];
                SelectedBTN = Buttons[i];
                SelectedBTN.Active = true;
                tabButtons.SelectedIndex = i / perPageCount;
            }
        }

        /// <summary>
        /// Handed to CustomUnitEditForm when the custom-unit button is tapped.
        /// </summary>
        public Unit[] ProhibitionModifyUnits { get; set; }

        /// <summary>
        /// Set on a matching preselection and by each tap on a button that carries a bound Unit, so
        /// it keeps the earlier value when the tapped button has none.
        /// </summary>
        public Unit unit;
        /// <summary>
        /// Units are compared with the preselection by Id, not by reference, and each Unit value
        /// sets whether its button is enabled.
        /// </summary>
        public SelectionsBoxForm(Dictionary<Unit, bool> source, Unit indexOrNull)
        {
            index = 0;
            Buttons = new List<ucButton>();
            InitializeComponent();
            this.SuspendLayout();
            
            this.ucTitleBar.Style = TitleBarStyle.Back;

            tabButtons = new ucFlipTabControl();
            tabButtons.AutoScroll = false;
            tabButtons.Size = new Size(480, 680);
            tabButtons.Location = new Point(0, 120);
            tabButtons.Parent = this;
            ucFlipTabPage flip = new ucFlipTabPage();
            flip.AutoScroll = false;
            tabButtons.Controls.Add(flip);
            int j = 0;
            foreach (var item in source)
            {
                ucButton button = new ucButton();
                button.Location = new Point(CONTROL_DISTANCE_X + ((j % 2)) * CONTROL_WIDTH, CONTROL_HEIGHT * (j / 2) + CONTROL_DISTANCE_Y);
                button.Name = item.Key.ToString();
                button.Size = new System.Drawing.Size(215, 60);
                button.Image = ImagesManager.Control.Button;
                button.ActiveImage = ImagesManager.Control.Button_Active;
                button.TabIndex = Buttons.Count;
                button.Text = item.Key.ToString();
                button.BindingObject = item.Key;
                button.Enabled = item.Value;
                button.Parent = flip;
                button.Round = false;
                button.TextHeight = 50;
                button.TransParent = true;
                button.AutoAdjustmentFont = true;
                button.Tapped += new EventHandler(ucButton_Tapped);
                if (indexOrNull != null)
                {
                    if (item.Key.Id == indexOrNull.Id)
                    {
                        SelectedBTN = button;
                        // The index is stored 1-based so that 0 can mean no match, and the page
                        // selection below relies on that.
                        index = Buttons.Count+1;
                        Selected = button.Name;
                        unit = item.Key;
                        // This sets Focused rather than Active, unlike the string constructor, and
                        // it happens before the button is added, so index counts it.
                        SelectedBTN.Focused = true;
                    }
                }
                Buttons.Add(button);
                j++;
                // A new page starts after every 16 buttons, but only while more units remain.
                if (j >= perPageCount && Buttons.Count < source.Count)
                {
                    flip = new ucFlipTabPage();
                    flip.AutoScroll = false;
                    tabButtons.Controls.Add(flip);
                    j = 0;
                }

            }
            // Converts the 1-based index to a page: 16 is the last button on page 0 (16 % 16 == 0
            // gives 16 / 16 - 1 = 0), 17 gives page 1, and 0 (no match) stays on page 0.
            tabButtons.SelectedIndex = index == 0 ? 0 : (index % perPageCount == 0? index / perPageCount-1:index / perPageCount);
            this.ResumeLayout(false);
            InterceptHomeKey = false;
       
        }

        /// <summary>
        /// Overwrites only the text and binding of existing buttons, in dictionary order. Names and
        /// enabled states stay as they were, buttons beyond the dictionary keep their old values,
        /// and a dictionary longer than Buttons runs past the list.
        /// </summary>
        public void RefreshUnit(Dictionary<Unit, bool > source)
        {
            this.UIThread(() =>
            {
                int j = 0;
                foreach (var item in source)
                {
                    Buttons[j].Text = item.Key.ToString();
                    Buttons[j].BindingObject = item.Key;
                    j++;
                }
            }, () => { }
            );
        }
        /// <summary>
        /// These three fields are only read by RightButton_Tapped to decide which unit list to
        /// reload.
        /// </summary>
        bool IsAValidPressureUnits;
        Dictionary<Unit, bool> Source;
        TPressureRange TPrange;
        /// <summary>
        /// Builds the grid through the unit constructor first, then always swaps the title bar to
        /// the custom-unit style and wires its right button.
        /// </summary>
        public SelectionsBoxForm(Dictionary<Unit, bool> source, Unit indexOrNull,int lightNumber,bool isAValidPressureUnits,TPressureRange tPrange):this(source, indexOrNull)
        {
            IsAValidPressureUnits = isAValidPressureUnits;
            TPrange = tPrange;
            Source = source;
            this.ucTitleBar.Style = TitleBarStyle.BackRightCustom;
            ucTitleBar.RightButton.Tapped += new System.EventHandler(this.RightButton_Tapped);

            ucTitleBar.RightButton.Image = ImagesManager.General.CustomUnit;

            // Recolors the last lightNumber buttons, counting back from the end: 10 buttons with
            // lightNumber 3 colors indexes 9, 8 and 7, and 0 colors none.
            for (int i = Buttons.Count - 1; i > Buttons.Count - 1 - lightNumber; i--)
                Buttons[i].ForeColor = ThemesManager.Theme.FocusedTextClr;

        }
        /// <summary>
        /// Same as the previous constructor, except the custom-unit button is only added when
        /// isSupportCustomUnit is true; otherwise the Back style set by the chained constructor
        /// remains.
        /// </summary>
        public SelectionsBoxForm(Dictionary<Unit, bool> source, Unit indexOrNull, int lightNumber, bool isAValidPressureUnits, TPressureRange tPrange,bool isSupportCustomUnit)
            : this(source, indexOrNull)
        {
            IsAValidPressureUnits = isAValidPressureUnits;
            TPrange = tPrange;
            Source = source;
            if (isSupportCustomUnit)
            {
                this.ucTitleBar.Style = TitleBarStyle.BackRightCustom;
                ucTitleBar.RightButton.Tapped += new System.EventHandler(this.RightButton_Tapped);
                ucTitleBar.RightButton.Image = ImagesManager.General.CustomUnit;
            }
            for (int i = Buttons.Count - 1; i > Buttons.Count - 1 - lightNumber; i--)
                Buttons[i].ForeColor = ThemesManager.Theme.FocusedTextClr;

        }
        void RightButton_Tapped(object sender, EventArgs e)
        {
            try
            {
                // kPa is the dialog's starting unit when nothing is selected; otherwise the
                // selected button's binding is cast to PressureUnit.
                PressureUnit pUnit = PressureUnit.kPa;
                if (SelectedBTN != null)
                {
                    pUnit = (PressureUnit)SelectedBTN.BindingObject;
                }
                using (var dialog = new CustomUnitEditForm(pUnit))
                {
                    dialog.ProhibitionModifyUnits = ProhibitionModifyUnits;
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // After OK, the list is narrowed to units valid for the range when
                        // requested. Cancel keeps a narrowed list, otherwise restores the full list.
                        if (IsAValidPressureUnits && TPrange != null)
                            Source = UnitSelectHelp.GetAValidPressureUnits(TPrange.PUnit, TPrange.LRV, TPrange.URV, TPrange.DigitsLimit);
                        else
                            Source = UnitSelectHelp.PressureUnits;
                    }
                    else
                    {
                        if (!(IsAValidPressureUnits && TPrange != null))
                            Source = UnitSelectHelp.PressureUnits;
                    }
                    // The buttons are rewritten even after Cancel, using whichever list Source
                    // holds at this point.
                    RefreshUnit(Source);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed cast of the binding, is only logged, and the
                // form stays open.
                LogHelper.WriteDebug(typeof(SelectionsBoxForm), ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only buttons built by this form are wired here, so the sender is always a ucButton.
        /// Setting DialogResult ends the modal dialog with OK.
        /// </summary>
        private void ucButton_Tapped(object sender,EventArgs e)
        {
            ucButton btn = sender as ucButton;
            if(btn.BindingObject != null) unit =(Unit)(btn.BindingObject);
            Selected = btn.Name;
            if (SelectedBTN != null)
            {
                SelectedBTN.Active = false;
           }
            SelectedBTN = btn;
            btn.Active = true;
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        
        private ucButton _selectedBTN;
        /// <summary>
        /// Tracks the highlighted button so the next tap or the custom-unit dialog can use it.
        /// </summary>
        private ucButton SelectedBTN
        {
            get { return _selectedBTN; }
            set { _selectedBTN = value; }
        }
    }
}
