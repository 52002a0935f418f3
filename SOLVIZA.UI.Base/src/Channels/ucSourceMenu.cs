/*
 * Builds and shows a pop-up menu of ten item controls for a source channel, most of which start
 * hidden, with only MenuSettingItem left visible by the designer code. The constructor creates the
 * items, gives each its icon and turns on its bottom border. Show calls InitializeMenuItems before
 * the base Show: it stacks the items whose VisibleReal is true, rounds the outer corners of the
 * top and bottom ones, and sets the menu height. The two enable methods switch single items on the
 * UI thread, and DisplayedMenuItemCount counts the items the layout would stack.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using XmasCE.OS;

using SOLVIZA.Module;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Base.Channels
{
    /// <summary>
    /// Pop-up menu for a source channel; Show stacks only the visible items and rounds the outer
    /// corners.
    /// </summary>
    public class ucSourceMenu : ucMenu
    {
        /// <summary>
        /// On screen the items stack in the reverse of their Controls.Add order: Setting at the
        /// top, then ModuleInformation, Slope, AutoStep, ManualStep, Stop, Trim, Zero, WireHelp,
        /// and DifferentialHelp at the bottom, skipping any item whose VisibleReal is false.
        /// </summary>
        public ucMenuItem MenuSettingItem;
        public ucMenuItem MenuAutoStep;
        public ucMenuItem MenuStop;
        public ucMenuItem MenuSlope;
        public ucMenuItem MenuManualStep;
        public ucMenuItem MenuTrim;
        public ucMenuItem MenuZero;
        public ucMenuItem MenuModuleInformation;
        public ucMenuItem MenuWireHelp;
        public ucMenuItem MenuDifferentialHelp;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base Dispose runs whether or not components is set.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            MenuStop = new ucMenuItem();
            MenuAutoStep = new ucMenuItem();
            MenuSettingItem = new ucMenuItem();
            MenuSlope = new ucMenuItem();
            MenuManualStep = new ucMenuItem();
            MenuTrim = new ucMenuItem();
            MenuZero = new ucMenuItem();
            MenuModuleInformation = new ucMenuItem();
            MenuWireHelp = new ucMenuItem();
            MenuDifferentialHelp = new ucMenuItem();
            SuspendLayout();

            MenuWireHelp.ActiveImage = null;
            MenuWireHelp.AutoAdjustmentFont = true;
            MenuWireHelp.Border = true;
            MenuWireHelp.BorderColor = Color.FromArgb(40, 40, 40);
            MenuWireHelp.BottomLeftRound = false;
            MenuWireHelp.BottomRightRound = false;
            MenuWireHelp.ClickedHandler = null;
            MenuWireHelp.ForeColor = Color.FromArgb(255, 255, 255);
            MenuWireHelp.IsDefaultColorKey = true;
            MenuWireHelp.Layout = TextImageLayout.ImageTop;
            MenuWireHelp.LocalizableTextKeyword = "WireHelp";
            MenuWireHelp.Location = new Point(0, 75);
            MenuWireHelp.Name = "";
            MenuWireHelp.Size = new Size(200, 75);
            MenuWireHelp.TabIndex = 1;
            MenuWireHelp.Text = "WireHelp";
            MenuWireHelp.TopLeftRound = false;
            MenuWireHelp.TopRightRound = false;
            MenuWireHelp.Visible = false;

            MenuDifferentialHelp.ActiveImage = null;
            MenuDifferentialHelp.AutoAdjustmentFont = true;
            MenuDifferentialHelp.Border = true;
            MenuDifferentialHelp.BorderColor = Color.FromArgb(40, 40, 40);
            MenuDifferentialHelp.BottomLeftRound = false;
            MenuDifferentialHelp.BottomRightRound = false;
            MenuDifferentialHelp.ClickedHandler = new EventHandler(OnZeroHelpTapped);
            MenuDifferentialHelp.ForeColor = Color.FromArgb(255, 255, 255);
            MenuDifferentialHelp.IsDefaultColorKey = true;
            MenuDifferentialHelp.Layout = TextImageLayout.ImageTop;
            MenuDifferentialHelp.LocalizableTextKeyword = "ZeroHelp";
            MenuDifferentialHelp.Location = new Point(0, 75);
            MenuDifferentialHelp.Name = "MenuDifferentialHelp";
            MenuDifferentialHelp.Size = new Size(200, 75);
            MenuDifferentialHelp.TabIndex = 1;
            MenuDifferentialHelp.Text = "ZeroHelp";
            MenuDifferentialHelp.TopLeftRound = false;
            MenuDifferentialHelp.TopRightRound = false;
            MenuDifferentialHelp.Visible = false;


            MenuZero.ActiveImage = null;
            MenuZero.AutoAdjustmentFont = true;
            MenuZero.Border = true;
            MenuZero.BorderColor = Color.FromArgb(40, 40, 40);
            MenuZero.BottomLeftRound = false;
            MenuZero.BottomRightRound = false;
            MenuZero.ClickedHandler = null;
            MenuZero.ForeColor = Color.FromArgb(255, 255, 255);
            MenuZero.IsDefaultColorKey = true;
            MenuZero.Layout = TextImageLayout.ImageTop;
            MenuZero.LocalizableTextKeyword = "Zero";
            MenuZero.Location = new Point(0, 75);
            MenuZero.Name = "MenuZero";
            MenuZero.Size = new Size(200, 75);
            MenuZero.TabIndex = 1;
            MenuZero.Text = "Zero";
            MenuZero.TopLeftRound = false;
            MenuZero.TopRightRound = false;
            MenuZero.Visible = false;

            MenuStop.ActiveImage = null;
            MenuStop.AutoAdjustmentFont = true;
            MenuStop.Border = true;
            MenuStop.BorderColor = Color.FromArgb(40, 40, 40);
            MenuStop.BottomLeftRound = false;
            MenuStop.BottomRightRound = false;
            MenuStop.ClickedHandler = null;
            MenuStop.ForeColor = Color.FromArgb(255, 255, 255);
            MenuStop.IsDefaultColorKey = true;
            MenuStop.Layout = TextImageLayout.ImageTop;
            MenuStop.LocalizableTextKeyword = "Stop";
            MenuStop.Location = new Point(0, 225);
            MenuStop.Name = "MenuStop";
            MenuStop.Size = new Size(200, 75);
            MenuStop.TabIndex = 1;
            MenuStop.Text = "Stop";
            MenuStop.TopLeftRound = false;
            MenuStop.TopRightRound = false;
            MenuStop.Visible = false;

            MenuAutoStep.ActiveImage = null;
            MenuAutoStep.AutoAdjustmentFont = true;
            MenuAutoStep.Border = true;
            MenuAutoStep.BorderColor = Color.FromArgb(40, 40, 40);
            MenuAutoStep.BottomLeftRound = false;
            MenuAutoStep.BottomRightRound = false;
            MenuAutoStep.ClickedHandler = null;
            MenuAutoStep.ForeColor = Color.FromArgb(255, 255, 255);
            MenuAutoStep.IsDefaultColorKey = true;
            MenuAutoStep.Layout = TextImageLayout.ImageTop;
            MenuAutoStep.LocalizableTextKeyword = "AutoStep";
            MenuAutoStep.Location = new Point(0, 75);
            MenuAutoStep.Name = "MenuAutoStep";
            MenuAutoStep.Size = new Size(200, 75);
            MenuAutoStep.TabIndex = 1;
            MenuAutoStep.Text = "AutoStep";
            MenuAutoStep.TopLeftRound = false;
            MenuAutoStep.TopRightRound = false;
            MenuAutoStep.Visible = false;

            MenuSettingItem.ActiveImage = null;
            MenuSettingItem.AutoAdjustmentFont = true;
            MenuSettingItem.Border = true;
            MenuSettingItem.BorderColor = Color.FromArgb(40, 40, 40);
            MenuSettingItem.BottomLeftRound = false;
            MenuSettingItem.BottomRightRound = false;
            MenuSettingItem.ClickedHandler = null;
            MenuSettingItem.ForeColor = Color.FromArgb(255, 255, 255);
            MenuSettingItem.IsDefaultColorKey = true;
            MenuSettingItem.Layout = TextImageLayout.ImageTop;
            MenuSettingItem.LocalizableTextKeyword = "Setup";
            MenuSettingItem.Location = new Point(0, 0);
            MenuSettingItem.Name = "MenuSettingItem";
            MenuSettingItem.Size = new Size(200, 75);
            MenuSettingItem.TabIndex = 0;
            MenuSettingItem.Text = "Setup";
            MenuSettingItem.TopLeftRound = false;
            MenuSettingItem.TopRightRound = false;

            MenuSlope.ActiveImage = null;
            MenuSlope.AutoAdjustmentFont = true;
            MenuSlope.Border = true;
            MenuSlope.BorderColor = Color.FromArgb(40, 40, 40);
            MenuSlope.BottomLeftRound = false;
            MenuSlope.BottomRightRound = false;
            MenuSlope.ClickedHandler = null;
            MenuSlope.ForeColor = Color.FromArgb(255, 255, 255);
            MenuSlope.IsDefaultColorKey = true;
            MenuSlope.Layout = TextImageLayout.ImageTop;
            MenuSlope.LocalizableTextKeyword = "SlopeOutput";
            MenuSlope.Location = new Point(0, 300);
            MenuSlope.Name = "MenuSlope";
            MenuSlope.Size = new Size(200, 75);
            MenuSlope.TabIndex = 1;
            MenuSlope.Text = "Slope";
            MenuSlope.TopLeftRound = false;
            MenuSlope.TopRightRound = false;
            MenuSlope.Visible = false;

            MenuManualStep.ActiveImage = null;
            MenuManualStep.AutoAdjustmentFont = true;
            MenuManualStep.Border = true;
            MenuManualStep.BorderColor = Color.FromArgb(40, 40, 40);
            MenuManualStep.BottomLeftRound = false;
            MenuManualStep.BottomRightRound = false;
            MenuManualStep.ClickedHandler = null;
            MenuManualStep.ForeColor = Color.FromArgb(255, 255, 255);
            MenuManualStep.IsDefaultColorKey = true;
            MenuManualStep.Layout = TextImageLayout.ImageTop;
            MenuManualStep.LocalizableTextKeyword = "ManualStep";
            MenuManualStep.Location = new Point(0, 150);
            MenuManualStep.Name = "MenuManualStep";
            MenuManualStep.Size = new Size(200, 75);
            MenuManualStep.TabIndex = 1;
            MenuManualStep.Text = "ManualStep";
            MenuManualStep.TopLeftRound = false;
            MenuManualStep.TopRightRound = false;
            MenuManualStep.Visible = false;

            MenuTrim.ActiveImage = null;
            MenuTrim.AutoAdjustmentFont = true;
            MenuTrim.Border = true;
            MenuTrim.BorderColor = Color.FromArgb(40, 40, 40);
            MenuTrim.BottomLeftRound = false;
            MenuTrim.BottomRightRound = false;
            MenuTrim.ClickedHandler = null;
            MenuTrim.ForeColor = Color.FromArgb(255, 255, 255);
            MenuTrim.IsDefaultColorKey = true;
            MenuTrim.Layout = TextImageLayout.ImageTop;
            MenuTrim.LocalizableTextKeyword = "Jog";
            MenuTrim.Location = new Point(0, 375);
            MenuTrim.Name = "MenuJog";
            MenuTrim.Size = new Size(200, 75);
            MenuTrim.TabIndex = 1;
            MenuTrim.TopLeftRound = false;
            MenuTrim.TopRightRound = false;
            MenuTrim.Visible = false;

            MenuModuleInformation.ActiveImage = null;
            MenuModuleInformation.AutoAdjustmentFont = true;
            MenuModuleInformation.Border = true;
            MenuModuleInformation.BorderColor = Color.FromArgb(40, 40, 40);
            MenuModuleInformation.BottomLeftRound = false;
            MenuModuleInformation.BottomRightRound = false;
            MenuModuleInformation.ClickedHandler = null;
            MenuModuleInformation.IsDefaultColorKey = true;
            MenuModuleInformation.Layout = TextImageLayout.ImageTop;
            MenuModuleInformation.LocalizableTextKeyword = "Information_ModuleInfo";
            MenuModuleInformation.Location = new Point(0, 35);
            MenuModuleInformation.Name = "MenuModuleInformation";
            MenuModuleInformation.Size = new Size(200, 75);
            MenuModuleInformation.TabIndex = 1;
            MenuModuleInformation.Text = "Information_ModuleInfo";
            MenuModuleInformation.TopLeftRound = false;
            MenuModuleInformation.TopRightRound = false;
            MenuModuleInformation.Visible = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = false;
            ClientSize = new Size(200, 600);
            Controls.Add(MenuDifferentialHelp);
            Controls.Add(MenuWireHelp);
            Controls.Add(MenuZero);
            Controls.Add(MenuTrim);
            Controls.Add(MenuStop);
            Controls.Add(MenuManualStep);
            Controls.Add(MenuAutoStep);
            Controls.Add(MenuSlope);
            Controls.Add(MenuModuleInformation);
            Controls.Add(MenuSettingItem);
            FormBorderStyle = FormBorderStyle.None;
            Name = "ucSourceMenu";
            Text = "ucSourceMenu";
            ResumeLayout(false);
        }

        #endregion

        private ucSource source;
        public ucSource Source
        {
            set { source = value; }
            get { return source; }
        }

        public ucSourceMenu()
        {
            // Must run first, because the image assignments below use the item fields it creates.
            InitializeComponent();

            // Each item gets the same picture for Image and ActiveImage.
            MenuAutoStep.Image = Resources.ImagesManager.Menu.Menu_AutoStep;
            MenuManualStep.Image = Resources.ImagesManager.Menu.Menu_Manual;
            MenuSettingItem.Image = Resources.ImagesManager.Menu.Settings;
            MenuAutoStep.ActiveImage = Resources.ImagesManager.Menu.Menu_AutoStep;
            MenuManualStep.ActiveImage = Resources.ImagesManager.Menu.Menu_Manual;
            MenuSettingItem.ActiveImage = Resources.ImagesManager.Menu.Settings;
            MenuSlope.Image = Resources.ImagesManager.Menu.Menu_Slope;
            MenuTrim.Image = Resources.ImagesManager.Menu.Menu_Jog;
            MenuZero.Image = Resources.ImagesManager.Menu.Zero;
            MenuStop.Image = Resources.ImagesManager.Menu.Stop;
            MenuSlope.ActiveImage = Resources.ImagesManager.Menu.Menu_Slope;
            MenuTrim.ActiveImage = Resources.ImagesManager.Menu.Menu_Jog;
            MenuZero.ActiveImage = Resources.ImagesManager.Menu.Zero;
            MenuStop.ActiveImage = Resources.ImagesManager.Menu.Stop;
            MenuModuleInformation.Image = Resources.ImagesManager.Menu.menuModuleInformation;
            MenuModuleInformation.ActiveImage = Resources.ImagesManager.Menu.menuModuleInformation;
            MenuWireHelp.Image = Resources.ImagesManager.Menu.WireHelp;
            MenuWireHelp.ActiveImage = Resources.ImagesManager.Menu.WireHelp;
            MenuDifferentialHelp.Image = Resources.ImagesManager.Menu.Help;
            MenuDifferentialHelp.ActiveImage = Resources.ImagesManager.Menu.Help;

            // Every child control must be a ucMenuItem, because the cast result is used without a
            // check.
            foreach (var item in Controls)
                (item as ucMenuItem).DownBorder = true;
        }

        public override void Show(Control context, MenuPopupDirection popupDirection)
        {
            // Suspending layout holds back layout passes while the Top values and Height change;
            // ResumeLayout below then lays out once.
            SuspendLayout();

            // Items are laid out before base.Show so the menu already has its final Height when it
            // is shown.
            InitializeMenuItems();

            base.Show(context, popupDirection);

            ResumeLayout();
        }

        private void InitializeMenuItems()
        {
            // Running y offset. For example, three visible 75-pixel items get Top values 0, 75 and
            // 150, and top ends at 225.
            int top = 0;
            // Stays -1 until a visible item is found, so at least one item must be visible when
            // the menu is shown.
            int firstui = -1;
            // Because the loop runs downward through the indexes, lastui ends on the lowest
            // visible index, which is the bottom item. If only one item is visible, firstui equals
            // lastui and that item gets all four corners rounded.
            int lastui = 0;
            // Walks backwards because the last control added (MenuSettingItem) must sit at the
            // top; the visible items stack down from it and the designer Location values are
            // overwritten.
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                var ucMenuItem = Controls[i] as ucMenuItem;
                // An item that is hidden keeps its old Top and adds nothing to Height.
                if (ucMenuItem != null && ucMenuItem.VisibleReal)
                {
                    if(firstui == -1)
                    {
                        firstui = i;
                    }
                    Controls[i].Top = top;
                    // Bottom is Top plus Height, so the next item starts directly under this one
                    // with no gap.
                    top = Controls[i].Bottom;
                    // Clears every corner first so an item that was first or last on an earlier
                    // Show loses its rounding.
                    ucMenuItem.Round = false;
                    ucMenuItem.TopLeftRound = false;
                    ucMenuItem.TopRightRound = false;
                    ucMenuItem.BottomLeftRound = false;
                    ucMenuItem.BottomRightRound = false;
                    // Border is set back on for every visible item on each Show.
                    ucMenuItem.Border = true;
                    lastui = i;
                }
            }
            (Controls[firstui] as ucMenuItem).TopLeftRound = true;
            (Controls[firstui] as ucMenuItem).TopRightRound = true;
            (Controls[firstui] as ucMenuItem).Round = true;
            (Controls[lastui] as ucMenuItem).BottomLeftRound = true;
            (Controls[lastui] as ucMenuItem).BottomRightRound = true;
            (Controls[lastui] as ucMenuItem).Round = true;

            // Height is the sum of the visible heights, e.g. three 75-pixel items give 225.
            Height = top;
        }

        /// <summary>
        /// Changing Enabled does not touch visibility, so the layout in Show is unaffected.
        /// </summary>
        public void ChangeTrimEnable(bool isEnable)
        {
            // Goes through UIHelper.UIThread so this can be called from any thread; the second
            // delegate does nothing.
            UIHelper.UIThread(this,
                      delegate { MenuTrim.Enabled = isEnable; },
                      delegate { });
        }

        /// <summary>
        /// Wired only to MenuDifferentialHelp in InitializeComponent; every other item has its
        /// ClickedHandler set to null there.
        /// </summary>
        private void OnZeroHelpTapped(object sender, EventArgs e)
        {
            // Modal; the form is disposed once the dialog closes.
            using (SOLVIZA.UI.Base.Help.DifferentialZeroHelpForm cf = new SOLVIZA.UI.Base.Help.DifferentialZeroHelpForm())
            {
                cf.ShowDialog();

            }
        }
        /// <summary>
        /// Same pattern as ChangeTrimEnable, applied to MenuSlope.
        /// </summary>
        public void ChangeSlopeEnable(bool isEnable)
        {
            UIHelper.UIThread(this,
                      delegate { MenuSlope.Enabled = isEnable; },
                      delegate { });
        }

        /// <summary>
        /// With the designer's 75-pixel items, Height after Show is this count times 75; for
        /// example, 4 visible items give 300.
        /// </summary>
        public int DisplayedMenuItemCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < Controls.Count; i++)
                {
                    // Also counts on every child being a ucMenuItem, and counts by VisibleReal as
                    // the layout does.
                    if ((this.Controls[i] as ucMenuItem).VisibleReal)
                    {
                        count++;
                    }
                }
                return count;
            }
        }
    }
}
