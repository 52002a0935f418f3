/*
 * Shows the channels from the channel manager as a two-column grid of tiles in a popup menu, and
 * loads a channel's function type when its tile is clicked. Show fetches the current channel list
 * and rebuilds the tiles only when the set of channels differs from the last build, when
 * CurrentMChannelType was assigned, or after ExtStatusChange. A rebuild reuses the thirteen
 * designer tiles by their position in Controls and restyles, moves and resizes them, so the
 * designer layout is replaced. The click handler is attached during the rebuild, and it reads the
 * function type stored in each tile's Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.UI.Components;
using XmasCE.OS;
using XmasCE.IO.Log;
using SOLVIZA.Windows.Forms;

using SOLVIZA.Module.BaseChannels;

namespace SOLVIZA.UI.Base.Channels
{
    public class ucSourceItemsMenu : ucMenu
    {
        /// <summary>
        /// Releases the designer container before the base control, and only when disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Code
        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        #endregion

        #region Private Methods

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucMenuItem1 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem2 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem3 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem4 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem5 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem6 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem7 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem8 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem9 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem10 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem11 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem12 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem13 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.SuspendLayout();
            // 
            // ucMenuItem1
            // 
            this.ucMenuItem1.ActiveImage = null;
            this.ucMenuItem1.AutoAdjustmentFont = true;
            this.ucMenuItem1.Border = false;
            this.ucMenuItem1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem1.BottomLeftRound = false;
            this.ucMenuItem1.BottomRightRound = false;
            this.ucMenuItem1.ClickedHandler = null;
            this.ucMenuItem1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem1.IsDefaultColorKey = true;
            this.ucMenuItem1.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem1.Location = new System.Drawing.Point(0, 0);
            this.ucMenuItem1.Name = "ucMenuItem1";
            this.ucMenuItem1.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem1.TabIndex = 0;
            this.ucMenuItem1.Text = "ucMenuItem1";
            this.ucMenuItem1.TopLeftRound = false;
            this.ucMenuItem1.TopRightRound = false;
            this.ucMenuItem1.Visible = true;
            // 
            // ucMenuItem2
            // 
            this.ucMenuItem2.ActiveImage = null;
            this.ucMenuItem2.AutoAdjustmentFont = true;
            this.ucMenuItem2.Border = false;
            this.ucMenuItem2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem2.BottomLeftRound = false;
            this.ucMenuItem2.BottomRightRound = false;
            this.ucMenuItem2.ClickedHandler = null;
            this.ucMenuItem2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem2.IsDefaultColorKey = true;
            this.ucMenuItem2.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem2.Location = new System.Drawing.Point(196, 0);
            this.ucMenuItem2.Name = "ucMenuItem2";
            this.ucMenuItem2.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem2.TabIndex = 1;
            this.ucMenuItem2.Text = "ucMenuItem2";
            this.ucMenuItem2.TopLeftRound = false;
            this.ucMenuItem2.TopRightRound = false;
            this.ucMenuItem2.Visible = true;
            // 
            // ucMenuItem3
            // 
            this.ucMenuItem3.ActiveImage = null;
            this.ucMenuItem3.AutoAdjustmentFont = true;
            this.ucMenuItem3.Border = false;
            this.ucMenuItem3.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem3.BottomLeftRound = false;
            this.ucMenuItem3.BottomRightRound = false;
            this.ucMenuItem3.ClickedHandler = null;
            this.ucMenuItem3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem3.IsDefaultColorKey = true;
            this.ucMenuItem3.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem3.Location = new System.Drawing.Point(0, 96);
            this.ucMenuItem3.Name = "ucMenuItem3";
            this.ucMenuItem3.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem3.TabIndex = 0;
            this.ucMenuItem3.Text = "ucMenuItem1";
            this.ucMenuItem3.TopLeftRound = false;
            this.ucMenuItem3.TopRightRound = false;
            this.ucMenuItem3.Visible = true;
            // 
            // ucMenuItem4
            // 
            this.ucMenuItem4.ActiveImage = null;
            this.ucMenuItem4.AutoAdjustmentFont = true;
            this.ucMenuItem4.Border = false;
            this.ucMenuItem4.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem4.BottomLeftRound = false;
            this.ucMenuItem4.BottomRightRound = false;
            this.ucMenuItem4.ClickedHandler = null;
            this.ucMenuItem4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem4.IsDefaultColorKey = true;
            this.ucMenuItem4.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem4.Location = new System.Drawing.Point(0, 192);
            this.ucMenuItem4.Name = "ucMenuItem4";
            this.ucMenuItem4.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem4.TabIndex = 0;
            this.ucMenuItem4.Text = "ucMenuItem1";
            this.ucMenuItem4.TopLeftRound = false;
            this.ucMenuItem4.TopRightRound = false;
            this.ucMenuItem4.Visible = true;
            // 
            // ucMenuItem5
            // 
            this.ucMenuItem5.ActiveImage = null;
            this.ucMenuItem5.AutoAdjustmentFont = true;
            this.ucMenuItem5.Border = false;
            this.ucMenuItem5.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem5.BottomLeftRound = false;
            this.ucMenuItem5.BottomRightRound = false;
            this.ucMenuItem5.ClickedHandler = null;
            this.ucMenuItem5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem5.IsDefaultColorKey = true;
            this.ucMenuItem5.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem5.Location = new System.Drawing.Point(0, 288);
            this.ucMenuItem5.Name = "ucMenuItem5";
            this.ucMenuItem5.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem5.TabIndex = 0;
            this.ucMenuItem5.Text = "ucMenuItem1";
            this.ucMenuItem5.TopLeftRound = false;
            this.ucMenuItem5.TopRightRound = false;
            this.ucMenuItem5.Visible = true;
            // 
            // ucMenuItem6
            // 
            this.ucMenuItem6.ActiveImage = null;
            this.ucMenuItem6.AutoAdjustmentFont = true;
            this.ucMenuItem6.Border = false;
            this.ucMenuItem6.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem6.BottomLeftRound = false;
            this.ucMenuItem6.BottomRightRound = false;
            this.ucMenuItem6.ClickedHandler = null;
            this.ucMenuItem6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem6.IsDefaultColorKey = true;
            this.ucMenuItem6.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem6.Location = new System.Drawing.Point(0, 384);
            this.ucMenuItem6.Name = "ucMenuItem6";
            this.ucMenuItem6.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem6.TabIndex = 0;
            this.ucMenuItem6.Text = "ucMenuItem1";
            this.ucMenuItem6.TopLeftRound = false;
            this.ucMenuItem6.TopRightRound = false;
            this.ucMenuItem6.Visible = true;
            // 
            // ucMenuItem7
            // 
            this.ucMenuItem7.ActiveImage = null;
            this.ucMenuItem7.AutoAdjustmentFont = true;
            this.ucMenuItem7.Border = false;
            this.ucMenuItem7.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem7.BottomLeftRound = false;
            this.ucMenuItem7.BottomRightRound = false;
            this.ucMenuItem7.ClickedHandler = null;
            this.ucMenuItem7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem7.IsDefaultColorKey = true;
            this.ucMenuItem7.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem7.Location = new System.Drawing.Point(0, 480);
            this.ucMenuItem7.Name = "ucMenuItem7";
            this.ucMenuItem7.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem7.TabIndex = 0;
            this.ucMenuItem7.Text = "ucMenuItem1";
            this.ucMenuItem7.TopLeftRound = false;
            this.ucMenuItem7.TopRightRound = false;
            this.ucMenuItem7.Visible = true;
            // 
            // ucMenuItem8
            // 
            this.ucMenuItem8.ActiveImage = null;
            this.ucMenuItem8.AutoAdjustmentFont = true;
            this.ucMenuItem8.Border = false;
            this.ucMenuItem8.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem8.BottomLeftRound = false;
            this.ucMenuItem8.BottomRightRound = false;
            this.ucMenuItem8.ClickedHandler = null;
            this.ucMenuItem8.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem8.IsDefaultColorKey = true;
            this.ucMenuItem8.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem8.Location = new System.Drawing.Point(196, 96);
            this.ucMenuItem8.Name = "ucMenuItem8";
            this.ucMenuItem8.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem8.TabIndex = 1;
            this.ucMenuItem8.Text = "ucMenuItem2";
            this.ucMenuItem8.TopLeftRound = false;
            this.ucMenuItem8.TopRightRound = false;
            this.ucMenuItem8.Visible = true;
            // 
            // ucMenuItem9
            // 
            this.ucMenuItem9.ActiveImage = null;
            this.ucMenuItem9.AutoAdjustmentFont = true;
            this.ucMenuItem9.Border = false;
            this.ucMenuItem9.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem9.BottomLeftRound = false;
            this.ucMenuItem9.BottomRightRound = false;
            this.ucMenuItem9.ClickedHandler = null;
            this.ucMenuItem9.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem9.IsDefaultColorKey = true;
            this.ucMenuItem9.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem9.Location = new System.Drawing.Point(196, 192);
            this.ucMenuItem9.Name = "ucMenuItem9";
            this.ucMenuItem9.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem9.TabIndex = 1;
            this.ucMenuItem9.Text = "ucMenuItem2";
            this.ucMenuItem9.TopLeftRound = false;
            this.ucMenuItem9.TopRightRound = false;
            this.ucMenuItem9.Visible = true;
            // 
            // ucMenuItem10
            // 
            this.ucMenuItem10.ActiveImage = null;
            this.ucMenuItem10.AutoAdjustmentFont = true;
            this.ucMenuItem10.Border = false;
            this.ucMenuItem10.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem10.BottomLeftRound = false;
            this.ucMenuItem10.BottomRightRound = false;
            this.ucMenuItem10.ClickedHandler = null;
            this.ucMenuItem10.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem10.IsDefaultColorKey = true;
            this.ucMenuItem10.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem10.Location = new System.Drawing.Point(196, 288);
            this.ucMenuItem10.Name = "ucMenuItem10";
            this.ucMenuItem10.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem10.TabIndex = 1;
            this.ucMenuItem10.Text = "ucMenuItem2";
            this.ucMenuItem10.TopLeftRound = false;
            this.ucMenuItem10.TopRightRound = false;
            this.ucMenuItem10.Visible = true;
            // 
            // ucMenuItem11
            // 
            this.ucMenuItem11.ActiveImage = null;
            this.ucMenuItem11.AutoAdjustmentFont = true;
            this.ucMenuItem11.Border = false;
            this.ucMenuItem11.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem11.BottomLeftRound = false;
            this.ucMenuItem11.BottomRightRound = false;
            this.ucMenuItem11.ClickedHandler = null;
            this.ucMenuItem11.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem11.IsDefaultColorKey = true;
            this.ucMenuItem11.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem11.Location = new System.Drawing.Point(196, 384);
            this.ucMenuItem11.Name = "ucMenuItem11";
            this.ucMenuItem11.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem11.TabIndex = 1;
            this.ucMenuItem11.Text = "ucMenuItem2";
            this.ucMenuItem11.TopLeftRound = false;
            this.ucMenuItem11.TopRightRound = false;
            this.ucMenuItem11.Visible = true;
            // 
            // ucMenuItem12
            // 
            this.ucMenuItem12.ActiveImage = null;
            this.ucMenuItem12.AutoAdjustmentFont = true;
            this.ucMenuItem12.Border = false;
            this.ucMenuItem12.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem12.BottomLeftRound = false;
            this.ucMenuItem12.BottomRightRound = false;
            this.ucMenuItem12.ClickedHandler = null;
            this.ucMenuItem12.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem12.IsDefaultColorKey = true;
            this.ucMenuItem12.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem12.Location = new System.Drawing.Point(196, 480);
            this.ucMenuItem12.Name = "ucMenuItem12";
            this.ucMenuItem12.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem12.TabIndex = 1;
            this.ucMenuItem12.Text = "ucMenuItem2";
            this.ucMenuItem12.TopLeftRound = false;
            this.ucMenuItem12.TopRightRound = false;
            this.ucMenuItem12.Visible = true;
            // 
            // ucMenuItem13
            // 
            this.ucMenuItem13.ActiveImage = null;
            this.ucMenuItem13.AutoAdjustmentFont = true;
            this.ucMenuItem13.Border = false;
            this.ucMenuItem13.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem13.BottomLeftRound = false;
            this.ucMenuItem13.BottomRightRound = false;
            this.ucMenuItem13.ClickedHandler = null;
            this.ucMenuItem13.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem13.IsDefaultColorKey = true;
            this.ucMenuItem13.Layout = SOLVIZA.Windows.Forms.TextImageLayout.AjustToFit;
            this.ucMenuItem13.Location = new System.Drawing.Point(0, 576);
            this.ucMenuItem13.Name = "ucMenuItem13";
            this.ucMenuItem13.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem13.TabIndex = 1;
            this.ucMenuItem13.Text = "ucMenuItem2";
            this.ucMenuItem13.TopLeftRound = false;
            this.ucMenuItem13.TopRightRound = false;
            this.ucMenuItem13.Visible = true;
            // 
            // ucSourceItemsMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(400, 600);
            this.Controls.Add(this.ucMenuItem13);
            this.Controls.Add(this.ucMenuItem12);
            this.Controls.Add(this.ucMenuItem11);
            this.Controls.Add(this.ucMenuItem10);
            this.Controls.Add(this.ucMenuItem9);
            this.Controls.Add(this.ucMenuItem8);
            this.Controls.Add(this.ucMenuItem2);
            this.Controls.Add(this.ucMenuItem7);
            this.Controls.Add(this.ucMenuItem6);
            this.Controls.Add(this.ucMenuItem5);
            this.Controls.Add(this.ucMenuItem4);
            this.Controls.Add(this.ucMenuItem3);
            this.Controls.Add(this.ucMenuItem1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ucSourceItemsMenu";
            this.Text = "ucSourceItemsMenu";
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        /// <summary>
        /// These thirteen tiles are the only slots Show can fill. Their designer locations and
        /// texts are overwritten on each rebuild.
        /// </summary>
        private ucMenuItem ucMenuItem1;
        private ucMenuItem ucMenuItem2;
        private ucMenuItem ucMenuItem3;
        private ucMenuItem ucMenuItem4;
        private ucMenuItem ucMenuItem5;
        private ucMenuItem ucMenuItem6;
        private ucMenuItem ucMenuItem7;
        private ucMenuItem ucMenuItem8;
        private ucMenuItem ucMenuItem9;
        private ucMenuItem ucMenuItem10;
        private ucMenuItem ucMenuItem11;
        private ucMenuItem ucMenuItem12;
        private ucMenuItem ucMenuItem13;

        /// <summary>
        /// The list used for the last rebuild. Show compares it with a freshly fetched list to
        /// decide whether to rebuild.
        /// </summary>
        List<BaseChannel> channelList = new List<BaseChannel>();
        /// <summary>
        /// Number of tiles filled by the last rebuild. It also decides whether Show displays the
        /// menu at all.
        /// </summary>
        int _index = 0;

        /// <summary>
        /// Set by ExtStatusChange and cleared when a rebuild starts.
        /// </summary>
        bool refreshTag = false;

        /// <summary>
        /// Starts true so the first Show always builds the tiles.
        /// </summary>
        bool _TMChannelUpdated = true;
        /// <summary>
        /// Any assignment forces a rebuild on the next Show, even when the value is unchanged.
        /// </summary>
        public FunctionType CurrentMChannelType
        {
            set
            {
                currentMType = value;
                _TMChannelUpdated = true;
            }
        }

        /// <summary>
        /// Forces the next Show to rebuild the tiles, even when the channel set is unchanged.
        /// </summary>
        public void ExtStatusChange()
        {
            refreshTag = true;
        }

        FunctionType currentMType = FunctionType.OLD6_Reserved;

        static UIThreadDelegate uiDelegate;

        /// <summary>
        /// The tiles must exist before Show runs, because Show indexes into Controls.
        /// </summary>
        public ucSourceItemsMenu()
            : base()
        {
            InitializeComponent();

            // Clicks on the menu background go to the handler that hides the menu.
            this.Click += new EventHandler(ucSourceItemsMenu_Click);
        }

        /// <summary>
        /// Clicking the menu background hides it on the UI thread.
        /// </summary>
        private void ucSourceItemsMenu_Click(object sender, EventArgs e)
        {
            UIHelper.UIThread(this,
            () =>
            {
                this.Hide();
            },
            () =>
            {
            });
        }

        /// <summary>
        /// The order is suspend layout, fetch channels, rebuild if needed, show only when at least
        /// one tile was filled, then resume layout.
        /// </summary>
        public override void Show(Control context, MenuPopupDirection popupDirection)
        {
            this.SuspendLayout();
            #region [update menu items]

            List<BaseChannel> list = ChannelManager.Entity.GetChannelList(1);

            // Set on every Show. It returns to false only at the end of a rebuild, so a Show
            // without a rebuild leaves it true.
            this.IsMenuItemsFixed = true;

            // Rebuild only when the set of channels differs, the current type was set, or
            // ExtStatusChange was called. Except compares membership only, so a reorder alone does
            // not trigger a rebuild.
            if (channelList.Except(list).Count() != 0 || list.Except(channelList).Count() != 0 || _TMChannelUpdated || refreshTag)
            {
                refreshTag = false;
                // The tile count restarts at zero, so tiles are refilled from the first slot.
                _index = 0;

                channelList = list;

                // Every control in this form must be a ucMenuItem, because the cast result is used
                // without a check.
                foreach (object item in Controls)
                {
                    // Every tile is hidden first, so slots left over from a longer earlier list
                    // stay hidden.
                    ucMenuItem menuItem = item as ucMenuItem;
                    menuItem.Visible = false;
                    menuItem.SuspendLayout();
                }

                foreach (BaseChannel channel in channelList)
                {
                    // Controls is in the order the tiles were added, so slot 0 is ucMenuItem13.
                    // The channel list must have at most thirteen entries, or this index runs past
                    // Controls.
                    ucMenuItem mItem = this.Controls[_index] as ucMenuItem;

                    // All corners are reset here because a previous rebuild may have rounded a
                    // tile that is now in the middle.
                    mItem.Round = true;
                    mItem.Border = true;
                    mItem.DownBorder = true;
                    mItem.Enabled = true;
                    mItem.TopRightRound = false;
                    mItem.BottomLeftRound = false;
                    mItem.BottomRightRound = false;
                    mItem.TopLeftRound = false;
                    mItem.Image = channel.Image;
                    mItem.ActiveImage = channel.ActiveImage;
                    mItem.Text = channel.Name;
                    // item_Click casts Tag back to FunctionType, so Tag must always hold one.
                    mItem.Tag = channel.FunctionType;
                    mItem.Visible = true;
                    mItem.ForeColor = ThemesManager.Theme.MainMenuItemTextClr;
                    mItem.BorderColor = ThemesManager.Theme.MenuSeparateLineClr;
                    mItem.ActiveBackColor = ThemesManager.Theme.MainMenuActiveBackClr;
                    // Left-column tiles hide their left border by painting it in their own back
                    // colour. Right-column tiles show the separator line.
                    mItem.LeftBorderColor = _index % 2 == 0 ? mItem.BackColor : ThemesManager.Theme.MenuSeparateLineClr;
                    // Removing before adding keeps exactly one handler per tile across repeated
                    // rebuilds.
                    mItem.ClickedHandler -= new EventHandler(item_Click);
                    mItem.ClickedHandler += new EventHandler(item_Click);
                    // Two columns of 196x96 tiles filled row by row. For example, index 5 goes to
                    // (196, 192).
                    mItem.Location = new System.Drawing.Point(_index % 2 == 0 ? 0 : 196, _index / 2 * 96);

                    mItem.LeftBorder = true;

                    _index++;
                }

                // Round the outer corners. With an odd count the last tile sits alone in the left
                // column and takes both bottom corners, and the tile before it closes the right
                // column.
                if (_index > 1)
                {
                    ucMenuItem mItem = this.Controls[0] as ucMenuItem;
                    mItem.TopLeftRound = true;
                    mItem.LeftBorder = true;
                    mItem.LeftBorderColor = mItem.BackColor;

                    mItem = this.Controls[1] as ucMenuItem;
                    mItem.TopRightRound = true;

                    if (_index % 2 == 0)
                    {
                        mItem = this.Controls[_index - 1] as ucMenuItem;
                        mItem.BottomRightRound = true;

                        mItem = this.Controls[_index - 2] as ucMenuItem;
                        mItem.BottomLeftRound = true;

                        mItem.LeftBorder = true;
                    }
                    else
                    {
                        mItem = this.Controls[_index - 1] as ucMenuItem;
                        mItem.BottomRightRound = true;
                        mItem.BottomLeftRound = true;

                        mItem = this.Controls[_index - 2] as ucMenuItem;
                        mItem.BottomRightRound = true;
                    }
                }
                else
                {
                    // This branch runs for one channel and also for none. With no channels it
                    // styles the hidden first tile. Painting the border in the back colour hides
                    // it.
                    ucMenuItem mItem = this.Controls[0] as ucMenuItem;
                    mItem.Round = true;
                    mItem.TopRightRound = true;
                    mItem.BottomLeftRound = true;
                    mItem.BottomRightRound = true;
                    mItem.TopLeftRound = true;
                    mItem.Border = true;
                    mItem.BorderColor = mItem.BackColor;
                }

                // Height is whole rows. For example, 5 channels give ceil(2.5) = 3 rows, so 288.
                this.Size = new System.Drawing.Size(392, (int)(Math.Ceiling(_index / 2d) * 96));

                // The tiles resume layout only after every position and corner flag is set, so
                // each tile lays out once.
                this.IsMenuItemsFixed = false;

                foreach (object item in Controls)
                {
                    ucMenuItem menuItem = item as ucMenuItem;
                    menuItem.ResumeLayout();
                }
            }

            #endregion

            // With no channels the menu is not shown. _TMChannelUpdated stays set, so the next
            // Show rebuilds again. Without a rebuild, _index keeps the previous count.
            if (_index != 0)
            {
                // The flag is cleared only after a successful show, so an empty menu keeps
                // requesting rebuilds.
                base.Show(context, popupDirection);
                _TMChannelUpdated = false;
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// The sender is the clicked tile, and its Tag holds the FunctionType stored during the
        /// rebuild.
        /// </summary>
        void item_Click(object sender, EventArgs e)
        {
            FunctionType t = (FunctionType)((ucMenuItem)sender).Tag;

            // These three function types are loaded as their replacement types.
            if (t == FunctionType.Z_OLD_54_ElectricSwitchMode2)
            {
                t = FunctionType.Z_OLD_55_ElectricSwitchMode3;
            }
            else if (t == FunctionType.Z_OLD_57_Electric4Function)
            {
                t = FunctionType.Z_OLD_58_Electric5Function;
            }
            else if (t == FunctionType.Z_OLD_60_ElectricTerminalTestMode)
            {
                t = FunctionType.Z_OLD_61_ElectricHydraulicTestMode;
            }
            // A failed load only sounds an error. The menu stays as it is.
            if (!ChannelManager.Entity.LoadChannel(t, null, false))
            {
                // LoadChannel is called with a null second argument and false, and a false result
                // only plays the error sound.
                Sound.Error();
            }
        }
    }
}
