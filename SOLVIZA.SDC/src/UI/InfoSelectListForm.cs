/*
 * Shows a list of items in a one-column, eight-row paged grid with a page indicator below it, and
 * stores the tapped item in SelectItem before closing with DialogResult.OK. The grid fetches each
 * page's items through GetPageData and draws each one through DrawItems. Page changes can come
 * from the grid, from the indicator's page callback or from a page-number dialog, and each path
 * sets both the grid and the indicator so they stay in step. An optional handler can turn one item
 * into several values, and up to two of them are drawn per cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using System.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.SDC.UI
{
	public partial class InfoSelectListForm<T> : ucForm {

		public T SelectItem { get; set; }
        public delegate List<T> forkInfoHandler(T obj);
        private forkInfoHandler handler = null;
        private List<T> infos = null;
		
		private int leftMargin = 50;
		public int LeftMargin {
			get {
				return leftMargin;
			}
			set {
				leftMargin = value;
				// Recomputed from the form width; for example, a width of 480 with margins of 50
				// and 50 gives 380.
				itemWidth = base.Width - rightMargin - leftMargin;
			}
		}
		
		private int rightMargin = 50;
		public int RightMargin {
			get {
				return rightMargin;
			}
			set {
				rightMargin = value;
				itemWidth = base.Width - rightMargin - leftMargin;
			}
		}
		
		private int itemHeight = 0;
		private int itemWidth = 0;
		
		private ucPageGrid<T> pageGrid = null;
		private ucAutoPageNewIndicator indicator = null;

		public int GetCurrentPageIndex()
		{
			return indicator.SelectedPageIndex;
		}
		
		/// <summary>
		/// Takes a zero-based index, sets it on the indicator and the grid, then redraws the grid's
		/// current page.
		/// </summary>
		public void SetCurrentPageIndex(int index)
		{
			indicator.SelectedPageIndex = index;
			pageGrid.CurrentPageIndex = index;
			pageGrid.UpdateCurrentPage();
		}
		
		public InfoSelectListForm(List<T> infos, string title) : this(infos, title, null) {}

		public InfoSelectListForm(List<T> infos, string title, forkInfoHandler handler)
		{
			InitializeComponent();
			this.titleBar.Title = title;
			this.titleBar.Style = TitleBarStyle.Style2;
			this.titleBar.HomeButton.Image = SOLVIZA.Resources.ImagesManager.General.HartHome;
			// The caller's list is copied, so later changes to it are not seen by the grid.
			this.infos = new List<T>(infos);
            this.handler = handler;
            
			pageGrid = new ucPageGrid<T>();
			pageGrid.ItemBorder = true;
			pageGrid.IsRoundItem = true;
			pageGrid.TopMargin = 20;
			pageGrid.BottomMargin = 20;
			pageGrid.Location = new Point(0, 120);
            pageGrid.Size = new Size(480, 620);
			pageGrid.VerticalGap = 8;
			pageGrid.LeftMargin = 15;
			pageGrid.RightMargin = 15;
			pageGrid.ColumnCount = 1;
			pageGrid.RowCount = 8;
			pageGrid.Parent = this;
			pageGrid.TotalItemCount = infos.Count;
			pageGrid.OnDrawItem = new ucPageGrid<T>.OnDrawItemHandler(this.DrawItems);
			pageGrid.OnItemClicked = new ucPageGrid<T>.OnItemClickedHandler(this.OnItemClicked);
			pageGrid.OnPageIndexChanged = new ucPageGrid<T>.OnPageIndexChangedHandler(this.OnPageIndexChanged);
			pageGrid.GetPageData = new ucPageGrid<T>.GetPageDataHandler(this.GetPageData);
			pageGrid.ItemBackgroundColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackClr;
			pageGrid.ItemActiveBackgroundColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonActivedBackClr;
			
            indicator = new ucAutoPageNewIndicator();
            indicator.Parent = this;
			indicator.Size = new Size(480, 50);
			indicator.Location = new Point(0, 740);
			indicator.SelectedPageIndex = 0;
			// This is the page count rounded up, e.g. 17 items give (17 + 7) / 8 = 3 pages, and 0
			// items give 0; the 8 matches one column times eight rows.
			indicator.TotalPageNo = (infos.Count + 8 - 1) / 8;
			indicator.OnBtnPageTapped += new EventHandler(lblPage_Tapped);
			indicator.IndicatorPageChangeHander = new ucPageIndicator.OnPageIndexChangedHandler(this.IndicatorPageIndexChanged);
		}
		
		void DrawItems(Graphics g, T obj, Rectangle itemRect, Font textFont, Brush textBrush)
		{
            
            List<T> objs = null;
            if (handler != null)
            {
                // With a handler, a result of exactly one value is drawn centred in the cell.
                // Otherwise the first value goes left-aligned in the top half and the second
                // right-aligned in the bottom half, each inset by 10 px at the sides and 5 px at
                // top and bottom; any further values are not drawn.
                objs = handler(obj);
            }
            else
            {
                objs = new List<T>();
                objs.Add(obj);
            }

            
            // A new 18-point font with the caller's family and style is made for each draw and
            // disposed at the end.
            Font titleFont = new Font(textFont.Name, 18, textFont.Style);
            int flags;
            if (objs.Count == 1)
            {
                flags = 0x48000;
                flags |= Native.DT_CENTER;
                flags |= Native.DT_VCENTER;
                Native.DrawText(g, objs[0].ToString(), titleFont, Color.White, itemRect, flags);
            }
            else
            {
                flags = 0x48000;
                flags |= Native.DT_LEFT;
                flags |= Native.DT_VCENTER;
                Native.DrawText(g, objs[0].ToString(), titleFont, Color.White, new Rectangle(itemRect.Left + 10, itemRect.Top + 5, itemRect.Width - 20, itemRect.Height / 2 - 10), flags);
                flags = 0x48000;
                flags |= Native.DT_RIGHT;
                flags |= Native.DT_VCENTER;
                Native.DrawText(g, objs[1].ToString(), titleFont, Color.White, new Rectangle(itemRect.Left+10, itemRect.Top + itemRect.Height / 2 + 5, itemRect.Width - 20, itemRect.Height / 2 - 10), flags);
            }
			titleFont.Dispose();
		}
		
		private void OnItemClicked(T info)
		{
            // The grid and the form are hidden before DialogResult is set, which ends the modal
            // dialog.
            SelectItem = info;
			pageGrid.Visible = false;
			this.Visible = false;
			this.Invalidate();
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
		
		private void OnPageIndexChanged(int currentPageIndex, int Count)
		{
			indicator.SelectedPageIndex = currentPageIndex;
			pageGrid.SetCurrentPage(currentPageIndex);
		}
		
		private List<T> GetPageData(int pageIndex)
		{
			int startIndex = pageIndex * pageGrid.ItemsPerPage;
			int itemsRemained = infos.Count - startIndex;
			// The count is clamped to the range 0 to ItemsPerPage; e.g. with 8 per page and 19
			// items, page 2 starts at 16 and returns the 3 remaining items.
			return infos.GetRange(pageIndex * pageGrid.ItemsPerPage, itemsRemained > pageGrid.ItemsPerPage ? pageGrid.ItemsPerPage : itemsRemained < 0 ? 0 : itemsRemained);
		}
		
		private void IndicatorPageIndexChanged(int pageIndex, int count)
		{
			pageGrid.SetCurrentPage(pageIndex);
		}

		private void lblPage_Tapped(object sender, EventArgs e)
		{
			// The dialog accepts pages 1 to the page count and opens on the grid's SelectedIndex
			// plus one; the chosen number is turned back into a zero-based page index.
			using (NewNumericBox box = new NewNumericBox(1, (double)((infos.Count + 8 - 1) / 8), 0, null))
			{
				box.Title = SOLVIZA.Resources.StringsManager.GetString("PageNumber");
				box.Style = SOLVIZA.Windows.Forms.TextStyle.Style2;
				box.Value = (double)(pageGrid.SelectedIndex + 1);
				if (box.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					int pageNumber = (int)box.Value;
	                indicator.SelectedPageIndex = pageNumber - 1;
	                pageGrid.SetCurrentPage(pageNumber - 1);
				}
			}
		}
	}
}
