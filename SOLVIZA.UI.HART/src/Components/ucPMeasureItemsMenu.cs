/*
 * Pops up a two-column menu of the external pressure channels that are currently online. When one
 * is tapped, it becomes the reference channel of the ucSensorTrimRefChannelControl given at
 * construction. The menu owns three fixed designer items. Show hides them all, then fills and
 * positions the first N, one per online channel in the order ExtPA, ExtPB, ExtDiff, rounds the
 * outer corners of the grid and sizes the menu to fit. Each item's Tag carries the channel's
 * FunctionType, which item_Click maps back to the matching Entity channel. Tapping the menu's own
 * surface hides it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.BaseChannels;
using static SOLVIZA.Module.Pressure.ExternalModules;

using SOLVIZA.Resources;
using SOLVIZA.UI.Base;

using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.HART.Components
{
    public class ucPMeasureItemsMenu : SOLVIZA.UI.Components.ucMenu
    {
        private MainMenu mainMenu1;

        private ucMenuItem ucMenuItem1;
        private ucMenuItem ucMenuItem2;
        private ucMenuItem ucMenuItem3;
        /// <summary>
        /// Receives the chosen channel through its RefChannel property in item_Click.
        /// </summary>
        ucSensorTrimRefChannelControl control = null;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ucPMeasureItemsMenu(ucSensorTrimRefChannelControl control)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.control = control;

            // Hooks the menu's own Click so that a tap outside any item closes it.
            base.Click += new EventHandler(ucMeasureItemsMenu_Click);

        }

        public override void Show(Control context, SOLVIZA.UI.Components.MenuPopupDirection popupDirection)
        {
            SuspendLayout();

            int index = 0;

            // Collects at most three channels, matching the three items in Controls.
            // Controls[index] below relies on that count and on Controls keeping the order in
            // which InitializeComponent added the items.
            List<BaseChannel> channels = new List<BaseChannel>();
            if (Entity.ExtPA.IsOnline)
            {
                channels.Add(Entity.ExtPA);
            }

            if (Entity.ExtPB.IsOnline)
            {
                channels.Add(Entity.ExtPB);
            }

            if (Entity.ExtDiff.IsOnline)
            {
                channels.Add(Entity.ExtDiff);
            }

            // Casts every child to ucMenuItem without a check, so the menu must contain only menu
            // items. Hiding all of them first clears entries left visible by an earlier Show when
            // fewer channels are now online.
            foreach (object o in this.Controls)
            {
                ucMenuItem t = o as ucMenuItem;
                t.Visible = false;
                t.SuspendLayout();
            }

            foreach (BaseChannel channel in channels)
            {
                ucMenuItem item = this.Controls[index] as ucMenuItem;

                item.Round = true;
                item.Border = true;

                item.DownBorder = true;

                item.TopRightRound = false;
                item.BottomLeftRound = false;
                item.BottomRightRound = false;
                item.TopLeftRound = false;
                item.Enabled = true;
                item.IsDefaultColorKey = true;

                item.Image = channel.Image;
                item.ActiveImage = channel.ActiveImage;
                item.ActiveBackColor = ThemesManager.Theme.MainMenuActiveBackClr;
                item.Text = channel.ItemText;

                // Stores the FunctionType rather than the channel object, so item_Click can switch
                // on it.
                item.Tag = channel.FunctionType;

                item.Visible = true;

                item.BorderColor = ThemesManager.Theme.MenuSeparateLineClr;
                item.ForeColor = ThemesManager.Theme.MainMenuItemTextClr;

                // Left-column items (even index) draw their left border in their own back colour,
                // which makes it invisible. Right-column items use the separator colour, giving a
                // line between the two columns.
                item.LeftBorderColor = (index % 2 == 0 ? item.BackColor : ThemesManager.Theme.MenuSeparateLineClr);

                // Removing the handler before adding it keeps exactly one subscription however
                // many times Show runs.
                item.ClickedHandler -= item_Click;

                item.ClickedHandler += new EventHandler(item_Click);

                // Places two items per row in 196-by-96 cells: index 0 at (0,0), 1 at (196,0) and
                // 2 at (0,96).
                item.Location = new Point((index % 2 == 0 ? 0 : 196), (index / 2) * 96);

                item.LeftBorder = true;

                index++;
            }

            // With two or three items, the top corners go to items 0 and 1. An even count rounds
            // the bottom corners of the last row's two items. With three, the lone bottom item
            // takes both bottom corners, and item 1, which has nothing beneath it, also rounds its
            // bottom-right.
            if (index > 1)
            {
                ucMenuItem item = this.Controls[0] as ucMenuItem;
                item.TopLeftRound = true;

                item = this.Controls[1] as ucMenuItem;
                item.TopRightRound = true;

                if (index % 2 == 0)
                {
                    item = this.Controls[index - 1] as ucMenuItem;
                    item.BottomRightRound = true;

                    item = this.Controls[index - 2] as ucMenuItem;
                    item.BottomLeftRound = true;
                    item.LeftBorder = true;

                }
                else
                {
                    item = this.Controls[index - 1] as ucMenuItem;
                    item.BottomRightRound = true;
                    item.BottomLeftRound = true;
                    item.LeftBorder = true;

                    item = this.Controls[index - 2] as ucMenuItem;
                    item.BottomRightRound = true;
                }
            }
            else
            {
                // Handles a single item, which gets all four corners. With no online channel this
                // still restyles item 0, but it stays hidden and the menu is not shown.
                ucMenuItem item = this.Controls[0] as ucMenuItem;
                item.TopRightRound = true;
                item.BottomLeftRound = true;
                item.BottomRightRound = true;
                item.TopLeftRound = true;
                item.LeftBorder = true;
                item.LeftBorderColor = item.BackColor;
            }

            // Width is always two columns (392 pixels), and height is rows times 96. For example,
            // 3 items give ceil(1.5) = 2 rows or 192 pixels, and 0 items give a height of 0.
            base.Size = new Size(2 * 196, (int)(Math.Ceiling((double)index / 2) * 96));

            this.IsMenuItemsFixed = false;

            foreach (object o in this.Controls)
            {
                ucMenuItem t = o as ucMenuItem;
                t.ResumeLayout();
            }

            // Skips the base popup entirely when no channel is online.
            if (index != 0)
            {
                base.Show(context, popupDirection);
            }
            ResumeLayout();
        }

        private void ucMeasureItemsMenu_Click(object sender, EventArgs e)
        {
            Hide();
        }
        private void item_Click(object sender, EventArgs e)
        {
            // Reads the Tag set in Show; FunctionType values other than the three external ones
            // leave RefChannel unchanged.
            FunctionType tag = (FunctionType)((ucMenuItem)sender).Tag;
            switch (tag)
            {
                case FunctionType.ExtPA:
                    control.RefChannel = Entity.ExtPA;
                    break;
                case FunctionType.ExtPB:
                    control.RefChannel = Entity.ExtPB;

                    break;
                case FunctionType.ExtDiff:
                    control.RefChannel = Entity.ExtDiff;
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.ucMenuItem1 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem2 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem3 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.SuspendLayout();
            // 
            // ucMenuItem1
            // 
            this.ucMenuItem1.ActiveImage = null;
            this.ucMenuItem1.AutoAdjustmentFont = true;
            this.ucMenuItem1.Border = false;
            this.ucMenuItem1.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.ucMenuItem1.BottomLeftRound = false;
            this.ucMenuItem1.BottomRightRound = false;
            this.ucMenuItem1.ClickedHandler = null;
            this.ucMenuItem1.IsDefaultColorKey = true;
            this.ucMenuItem1.Layout = SOLVIZA.Windows.Forms.TextImageLayout.VerticalTextCenter_ImageCenter;
            this.ucMenuItem1.Location = new System.Drawing.Point(0, 0);
            this.ucMenuItem1.Name = "ucMenuItem1";
            this.ucMenuItem1.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem1.TabIndex = 6;
            this.ucMenuItem1.Text = "ucMenuItem1";
            this.ucMenuItem1.TopLeftRound = false;
            this.ucMenuItem1.TopRightRound = false;
            this.ucMenuItem1.Visible = false;
            // 
            // ucMenuItem2
            // 
            this.ucMenuItem2.ActiveImage = null;
            this.ucMenuItem2.AutoAdjustmentFont = true;
            this.ucMenuItem2.Border = false;
            this.ucMenuItem2.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.ucMenuItem2.BottomLeftRound = false;
            this.ucMenuItem2.BottomRightRound = false;
            this.ucMenuItem2.ClickedHandler = null;
            this.ucMenuItem2.IsDefaultColorKey = true;
            this.ucMenuItem2.Layout = SOLVIZA.Windows.Forms.TextImageLayout.VerticalTextCenter_ImageCenter;
            this.ucMenuItem2.Location = new System.Drawing.Point(196, 0);
            this.ucMenuItem2.Name = "ucMenuItem2";
            this.ucMenuItem2.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem2.TabIndex = 12;
            this.ucMenuItem2.Text = "ucMenuItem2";
            this.ucMenuItem2.TopLeftRound = false;
            this.ucMenuItem2.TopRightRound = false;
            this.ucMenuItem2.Visible = false;
            // 
            // ucMenuItem3
            // 
            this.ucMenuItem3.ActiveImage = null;
            this.ucMenuItem3.AutoAdjustmentFont = true;
            this.ucMenuItem3.Border = false;
            this.ucMenuItem3.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.ucMenuItem3.BottomLeftRound = false;
            this.ucMenuItem3.BottomRightRound = false;
            this.ucMenuItem3.ClickedHandler = null;
            this.ucMenuItem3.IsDefaultColorKey = true;
            this.ucMenuItem3.Layout = SOLVIZA.Windows.Forms.TextImageLayout.VerticalTextCenter_ImageCenter;
            this.ucMenuItem3.Location = new System.Drawing.Point(0, 96);
            this.ucMenuItem3.Name = "ucMenuItem3";
            this.ucMenuItem3.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem3.TabIndex = 7;
            this.ucMenuItem3.Text = "ucMenuItem1";
            this.ucMenuItem3.TopLeftRound = false;
            this.ucMenuItem3.TopRightRound = false;
            this.ucMenuItem3.Visible = false;
            // 
            // ucPMeasureItemsMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(400, 680);
            this.Controls.Add(this.ucMenuItem1);
            this.Controls.Add(this.ucMenuItem2);
            this.Controls.Add(this.ucMenuItem3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ucPMeasureItemsMenu";
            this.Text = "ucPMeasureItemsMenu";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
