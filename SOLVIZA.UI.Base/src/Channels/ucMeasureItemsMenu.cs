/*
 * Builds a popup grid of channel tiles from the ChannelManager channel list and loads the channel
 * whose tile is clicked. Show compares the current list with the cached channelList. It rebuilds
 * only when the two differ or a refresh was requested through CurrentSChannelType or
 * ExtStatusChange. A rebuild restyles the designer-created tiles in Controls order, lays them out
 * in two columns, rounds the outer corners and resizes the popup. Each tile's Tag carries its
 * FunctionType, which the click handlers cast back to load that channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Base.Channels
{
	public class ucMeasureItemsMenu : ucMenu
	{
		private ucMenuItem ucMenuItem12;
		private ucMenuItem ucMenuItem11;
		private ucMenuItem ucMenuItem10;
		private ucMenuItem ucMenuItem9;
		private ucMenuItem ucMenuItem8;
		private ucMenuItem ucMenuItem2;
		private ucMenuItem ucMenuItem7;
		private ucMenuItem ucMenuItem6;
		private ucMenuItem ucMenuItem5;
		private ucMenuItem ucMenuItem4;
		private ucMenuItem ucMenuItem3;
		private ucMenuItem ucMenuItem1;
        private ucMenuItem ucMenuItem13;
        private ucMenuItem ucMenuItem14;
		/// <summary>
		/// InitializeComponent never assigns this, so it stays null and Dispose skips it.
		/// </summary>
		private IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Controls.Add appends, so the add order below sets the indices Show reuses: ucMenuItem14
		/// becomes Controls[0] and ucMenuItem1 becomes Controls[13]. The positions set here are
		/// only starting values, because Show moves every tile it uses.
		/// </summary>
		private void InitializeComponent()
		{
            this.ucMenuItem12 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem11 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem10 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem9 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem8 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem2 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem7 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem6 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem5 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem4 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem3 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem1 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem13 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.ucMenuItem14 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.SuspendLayout();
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
            this.ucMenuItem12.IsDefaultColorKey = true;
            this.ucMenuItem12.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem12.Location = new System.Drawing.Point(196, 480);
            this.ucMenuItem12.Name = "ucMenuItem12";
            this.ucMenuItem12.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem12.TabIndex = 8;
            this.ucMenuItem12.Text = "ucMenuItem2";
            this.ucMenuItem12.TopLeftRound = false;
            this.ucMenuItem12.TopRightRound = false;
            this.ucMenuItem12.Visible = false;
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
            this.ucMenuItem11.IsDefaultColorKey = true;
            this.ucMenuItem11.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem11.Location = new System.Drawing.Point(196, 384);
            this.ucMenuItem11.Name = "ucMenuItem11";
            this.ucMenuItem11.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem11.TabIndex = 10;
            this.ucMenuItem11.Text = "ucMenuItem2";
            this.ucMenuItem11.TopLeftRound = false;
            this.ucMenuItem11.TopRightRound = false;
            this.ucMenuItem11.Visible = false;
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
            this.ucMenuItem10.IsDefaultColorKey = true;
            this.ucMenuItem10.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem10.Location = new System.Drawing.Point(196, 288);
            this.ucMenuItem10.Name = "ucMenuItem10";
            this.ucMenuItem10.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem10.TabIndex = 9;
            this.ucMenuItem10.Text = "ucMenuItem2";
            this.ucMenuItem10.TopLeftRound = false;
            this.ucMenuItem10.TopRightRound = false;
            this.ucMenuItem10.Visible = false;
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
            this.ucMenuItem9.IsDefaultColorKey = true;
            this.ucMenuItem9.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem9.Location = new System.Drawing.Point(196, 192);
            this.ucMenuItem9.Name = "ucMenuItem9";
            this.ucMenuItem9.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem9.TabIndex = 11;
            this.ucMenuItem9.Text = "ucMenuItem2";
            this.ucMenuItem9.TopLeftRound = false;
            this.ucMenuItem9.TopRightRound = false;
            this.ucMenuItem9.Visible = false;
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
            this.ucMenuItem8.IsDefaultColorKey = true;
            this.ucMenuItem8.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem8.Location = new System.Drawing.Point(196, 96);
            this.ucMenuItem8.Name = "ucMenuItem8";
            this.ucMenuItem8.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem8.TabIndex = 13;
            this.ucMenuItem8.Text = "ucMenuItem2";
            this.ucMenuItem8.TopLeftRound = false;
            this.ucMenuItem8.TopRightRound = false;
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
            this.ucMenuItem2.IsDefaultColorKey = true;
            this.ucMenuItem2.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem2.Location = new System.Drawing.Point(196, 0);
            this.ucMenuItem2.Name = "ucMenuItem2";
            this.ucMenuItem2.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem2.TabIndex = 12;
            this.ucMenuItem2.Text = "ucMenuItem2";
            this.ucMenuItem2.TopLeftRound = false;
            this.ucMenuItem2.TopRightRound = false;
            this.ucMenuItem2.Visible = false;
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
            this.ucMenuItem7.IsDefaultColorKey = true;
            this.ucMenuItem7.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem7.Location = new System.Drawing.Point(0, 480);
            this.ucMenuItem7.Name = "ucMenuItem7";
            this.ucMenuItem7.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem7.TabIndex = 4;
            this.ucMenuItem7.Text = "ucMenuItem1";
            this.ucMenuItem7.TopLeftRound = false;
            this.ucMenuItem7.TopRightRound = false;
            this.ucMenuItem7.Visible = false;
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
            this.ucMenuItem6.IsDefaultColorKey = true;
            this.ucMenuItem6.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem6.Location = new System.Drawing.Point(0, 384);
            this.ucMenuItem6.Name = "ucMenuItem6";
            this.ucMenuItem6.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem6.TabIndex = 3;
            this.ucMenuItem6.Text = "ucMenuItem1";
            this.ucMenuItem6.TopLeftRound = false;
            this.ucMenuItem6.TopRightRound = false;
            this.ucMenuItem6.Visible = false;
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
            this.ucMenuItem5.IsDefaultColorKey = true;
            this.ucMenuItem5.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem5.Location = new System.Drawing.Point(0, 288);
            this.ucMenuItem5.Name = "ucMenuItem5";
            this.ucMenuItem5.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem5.TabIndex = 2;
            this.ucMenuItem5.Text = "ucMenuItem1";
            this.ucMenuItem5.TopLeftRound = false;
            this.ucMenuItem5.TopRightRound = false;
            this.ucMenuItem5.Visible = false;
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
            this.ucMenuItem4.IsDefaultColorKey = true;
            this.ucMenuItem4.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem4.Location = new System.Drawing.Point(0, 192);
            this.ucMenuItem4.Name = "ucMenuItem4";
            this.ucMenuItem4.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem4.TabIndex = 5;
            this.ucMenuItem4.Text = "ucMenuItem1";
            this.ucMenuItem4.TopLeftRound = false;
            this.ucMenuItem4.TopRightRound = false;
            this.ucMenuItem4.Visible = false;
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
            this.ucMenuItem3.IsDefaultColorKey = true;
            this.ucMenuItem3.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem3.Location = new System.Drawing.Point(0, 96);
            this.ucMenuItem3.Name = "ucMenuItem3";
            this.ucMenuItem3.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem3.TabIndex = 7;
            this.ucMenuItem3.Text = "ucMenuItem1";
            this.ucMenuItem3.TopLeftRound = false;
            this.ucMenuItem3.TopRightRound = false;
            this.ucMenuItem3.Visible = false;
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
            this.ucMenuItem1.IsDefaultColorKey = true;
            this.ucMenuItem1.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem1.Location = new System.Drawing.Point(0, 0);
            this.ucMenuItem1.Name = "ucMenuItem1";
            this.ucMenuItem1.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem1.TabIndex = 6;
            this.ucMenuItem1.Text = "ucMenuItem1";
            this.ucMenuItem1.TopLeftRound = false;
            this.ucMenuItem1.TopRightRound = false;
            this.ucMenuItem1.Visible = false;
            // 
            // ucMenuItem13
            // 
            this.ucMenuItem13.ActiveBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(102)))), ((int)(((byte)(239)))));
            this.ucMenuItem13.ActiveImage = null;
            this.ucMenuItem13.AutoAdjustmentFont = true;
            this.ucMenuItem13.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(91)))), ((int)(((byte)(119)))));
            this.ucMenuItem13.Border = false;
            this.ucMenuItem13.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem13.BottomLeftRound = false;
            this.ucMenuItem13.BottomRightRound = false;
            this.ucMenuItem13.ClickedHandler = null;
            this.ucMenuItem13.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem13.IsDefaultColorKey = true;
            this.ucMenuItem13.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem13.Location = new System.Drawing.Point(0, 576);
            this.ucMenuItem13.Name = "ucMenuItem13";
            this.ucMenuItem13.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem13.TabIndex = 14;
            this.ucMenuItem13.Text = "ucMenuItem1";
            this.ucMenuItem13.TopLeftRound = false;
            this.ucMenuItem13.TopRightRound = false;
            this.ucMenuItem13.Visible = false;
            // 
            // ucMenuItem14
            // 
            this.ucMenuItem14.ActiveBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(102)))), ((int)(((byte)(239)))));
            this.ucMenuItem14.ActiveImage = null;
            this.ucMenuItem14.AutoAdjustmentFont = true;
            this.ucMenuItem14.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(91)))), ((int)(((byte)(119)))));
            this.ucMenuItem14.Border = false;
            this.ucMenuItem14.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ucMenuItem14.BottomLeftRound = false;
            this.ucMenuItem14.BottomRightRound = false;
            this.ucMenuItem14.ClickedHandler = null;
            this.ucMenuItem14.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ucMenuItem14.IsDefaultColorKey = true;
            this.ucMenuItem14.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageIn305075LayoutC;
            this.ucMenuItem14.Location = new System.Drawing.Point(196, 576);
            this.ucMenuItem14.Name = "ucMenuItem14";
            this.ucMenuItem14.Size = new System.Drawing.Size(196, 96);
            this.ucMenuItem14.TabIndex = 15;
            this.ucMenuItem14.Text = "ucMenuItem2";
            this.ucMenuItem14.TopLeftRound = false;
            this.ucMenuItem14.TopRightRound = false;
            this.ucMenuItem14.Visible = false;
            // 
            // ucMeasureItemsMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 680);
            this.Controls.Add(this.ucMenuItem14);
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
            this.Name = "ucMeasureItemsMenu";
            this.Text = "ucMeasureItemsMenu";
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Holds the channels the tiles were last built from and is compared with the fresh list on
		/// each Show.
		/// </summary>
		private List<BaseChannel> channelList = new List<BaseChannel>();
		/// <summary>
		/// Counts the tiles filled in the last rebuild; 0 means Show will not display the popup.
		/// </summary>
		private int _index = 0;

		/// <summary>
		/// Selects which channel list is requested when the mode is not Calibrator.
		/// </summary>
		public int ChannelNo = 0;

		/// <summary>
		/// Starts true so the first Show always rebuilds.
		/// </summary>
		private bool _TSChannelUpdated = true;

		private FunctionType currentSType = (FunctionType)(-1);
		/// <summary>
		/// Setting any value, even the current one, forces a rebuild on the next Show.
		/// </summary>
		public FunctionType CurrentSChannelType
		{
			set
			{
				currentSType = value;
				_TSChannelUpdated = true;
			}
		}

		/// <summary>
		/// Set by ExtStatusChange and cleared as soon as a rebuild begins.
		/// </summary>
		private bool refreshTag = false;

		public ucMeasureItemsMenu()
		{
			InitializeComponent();
			// A click on the popup's own surface, outside any tile, hides it.
			Click += new EventHandler(ucMeasureItemsMenu_Click);
		}

		void ucMeasureItemsMenu_Click(object sender, EventArgs e)
		{
			this.Hide();
		}

		public override void Show(Control context, MenuPopupDirection popupDirection)
		{
			SuspendLayout();
			// Calibrator mode always reads channel list 0.
			List<BaseChannel> list = ChannelManager.Entity.GetChannelList(ChannelManager.Entity.Mode == ManagerMode.Calibrator ? 0 : ChannelNo);
			IsMenuItemsFixed = true;
			// Except compares as sets, so a change in order or duplicates alone does not trigger a
			// rebuild. The type setter or ExtStatusChange can force one.
			if (channelList.Except(list).Count() != 0 || list.Except(channelList).Count() != 0 || _TSChannelUpdated || refreshTag)
			{
				refreshTag = false;
				_index = 0;
				channelList = list;
				// Hides every tile first, so tiles left over from a longer previous list do not
				// stay visible.
				foreach (ucMenuItem item in Controls)
				{
					item.Visible = false;
					item.SuspendLayout();
				}

				foreach (BaseChannel p in channelList)
				{
					// Tiles are reused by position in Controls, not by designer name, so there
					// must be at least as many tiles as channels; an extra channel makes the cast
					// yield null.
					ucMenuItem g = Controls[_index] as ucMenuItem; 
					g.Round = true;
					g.Border = true;
					g.DownBorder = true;
					g.TopRightRound = false;
					g.BottomLeftRound = false;
					g.BottomRightRound = false;
					g.TopLeftRound = false;
					g.Enabled = true;
					g.IsDefaultColorKey = true;
					g.Image = p.Image;
					g.ActiveImage = p.ActiveImage;
					g.ActiveBackColor = ThemesManager.Theme.MainMenuActiveBackClr;
					g.Text = p.Name;
					// Click handlers read this Tag back as the FunctionType to load.
					g.Tag = p.FunctionType;
					g.Visible = true;
					g.BorderColor = ThemesManager.Theme.MenuSeparateLineClr;
					g.ForeColor = ThemesManager.Theme.MainMenuItemTextClr;
					// Only right-column tiles show a separating left border; left-column tiles
					// blend it into their own background.
					g.LeftBorderColor = _index % 2 == 0 ? g.BackColor : ThemesManager.Theme.MenuSeparateLineClr;
					// Removing before adding keeps a single subscription to the same handler
					// across repeated rebuilds.
					g.ClickedHandler -= new EventHandler(SDCitem_Click);
					g.ClickedHandler -= new EventHandler(item_Click);
					g.ClickedHandler += ChannelManager.Entity.Mode == ManagerMode.HARTCommunicator ? new EventHandler(SDCitem_Click) : new EventHandler(item_Click);
					// Two 196-wide columns with 96-high rows; index 5 lands at (196, 192).
					g.Location = new Point((_index % 2) == 0 ? 0 : 196, (_index / 2) * 96);
					g.LeftBorder = true;
					_index++;
				}

				// With 5 tiles the last one, Controls[4], sits alone in the bottom row and gets
				// both bottom corners. Controls[3], at (196, 96), has no tile below it, so it gets
				// a bottom-right corner.
				if (_index > 1)
				{
					ucMenuItem itemt = (Controls[0] as ucMenuItem);
					itemt.TopLeftRound = true;
					itemt = (Controls[1] as ucMenuItem);
					itemt.TopRightRound = true;

					if (_index % 2 == 0)
					{
						itemt = (Controls[_index - 1] as ucMenuItem);
						itemt.BottomRightRound = true;
						itemt = (Controls[_index - 2] as ucMenuItem);
						itemt.BottomLeftRound = true;
						itemt.LeftBorder = true;
					}
					else
					{
						itemt = (Controls[_index - 1] as ucMenuItem);
						itemt.BottomRightRound = true;
						itemt.BottomLeftRound = true;
						itemt.LeftBorder = true;
						itemt = (Controls[_index - 2] as ucMenuItem);
						itemt.BottomRightRound = true;
					}
				}
				else
				{
					// A single tile is rounded on all four corners. This branch also runs on an
					// empty list, restyling the hidden first tile.
					ucMenuItem itemt = (Controls[0] as ucMenuItem);
					itemt.TopRightRound = true;
					itemt.BottomLeftRound = true;
					itemt.BottomRightRound = true;
					itemt.TopLeftRound = true;
					itemt.LeftBorder = true;
					itemt.LeftBorderColor = itemt.BackColor;
				}

				// Height is whole rows, so 7 tiles give ceil(3.5) = 4 rows = 384.
				Size = new System.Drawing.Size(392, (int)(Math.Ceiling((double)_index / 2) * 96));
				IsMenuItemsFixed = false;

				// With more than 10 tiles, that is six or more rows, the popup is offset 30 up.
				if (_index > 10)
				{
					RelativeLocation = new System.Drawing.Point(0,-30);
				}
				else
				{
					RelativeLocation = new System.Drawing.Point(0,  0);
				}

				foreach (ucMenuItem item in Controls)
				{
					item.ResumeLayout();
				}
			}

			// An empty list leaves the popup unshown.
			if (_index != 0)
			{
				base.Show(context, popupDirection);

				// Cleared only after showing, so an empty list is rebuilt on the next call.
				_TSChannelUpdated = false;
			}

			ResumeLayout();
		}

		/// <summary>
		/// Forces the next Show to rebuild even when the channel list is unchanged.
		/// </summary>
		public void ExtStatusChange()
		{
			refreshTag = true;
		}

		/// <summary>
		/// Used outside HARTCommunicator mode; a failed load only plays the error sound.
		/// </summary>
		private void item_Click(object sender, EventArgs e)
		{
			FunctionType functiontype = (FunctionType)(sender as ucMenuItem).Tag;

			if (!ChannelManager.Entity.LoadChannel(functiontype, null))
			{
				Sound.Error();
			}
		}
		
		/// <summary>
		/// Used in HARTCommunicator mode, where channels of the HART modem module are refused with
		/// a message instead of being loaded.
		/// </summary>
		private void SDCitem_Click(object sender, EventArgs e)
		{
			FunctionType functiontype = (FunctionType)(sender as ucMenuItem).Tag;

			// IECPreambles stays loadable even though it belongs to the modem module.
			if (ChannelManager.GetModuleType(functiontype) == ModuleType.HARTModem && functiontype != FunctionType.IECPreambles)
			{
				GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HartComunicatorIsUsingMessage"), StringsManager.GetString("Information_HART_Communicator"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				if (!ChannelManager.Entity.LoadChannel(functiontype, null))
				{
					Sound.Error();
				}
			}
		}
	}
}
