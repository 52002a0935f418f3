/*
 * Lists the over-range pressure records fetched from a PressureModule in a paged grid of eight
 * rows by one column, each drawn as the pressure in the module's unit above its time stamp. Roles
 * other than Work also get a delete-all button that clears the records on the module. Two handlers
 * keep the grid and the page indicator in step: IndicatorPageIndexChanged moves the grid when the
 * indicator changes, and pnlList_PageIndexChanged moves the indicator when the grid changes. The
 * page-number box sets both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Components;
using XmasCE.OS;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    public partial class PMOverRangeInfoForm : ucForm
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds all records, filled once in the constructor; the grid pages through this list.
        /// </summary>
        private List<OverPItem> _allItems = new List<OverPItem>();
        private PressureModule PM;
        private ucPageGrid<OverPItem> _pageList;

        public PMOverRangeInfoForm(string title,PressureModule pm, CalibrationRole role)
        {
            InitializeComponent();
            this.SuspendLayout();
            titleBar.Title = title;
            PM = pm;
            if (role == CalibrationRole.Work)
            {
                titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Cancel_DefaultText;
                titleBar.LeftButton.DialogResult = DialogResult.None;
                titleBar.LeftButton.Tapped += titleBar_LeftButton_Tapped;
            }
            else
            {
                titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.DeleteAll_Exit;
                titleBar.LeftButton.DialogResult = DialogResult.None;
                titleBar.LeftButton.Tapped += titleBar_LeftButton_Tapped;
                titleBar.RightButton.DialogResult = DialogResult.None;
                titleBar.RightButton.Tapped += titleBar_RightButton_Tapped;
                titleBar.RightButton.Image = ImagesManager.File.DeleteAll;
            }
            // Makes up to three attempts and stops at the first that returns true; if all fail,
            // the grid is built from whatever the list holds afterwards.
            for (int i = 0; i < 3; i++)
            {
                if (PM.PMCommands.GetOverPItems(ref _allItems))
                    break;
            }
            InitialPageList();
            this.ResumeLayout(false);
        }

        void titleBar_LeftButton_Tapped(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        void titleBar_RightButton_Tapped(object sender, EventArgs e)
        {
            // Makes up to three clear attempts; the dialog returns OK whether or not any of them
            // succeeded.
            for (int i = 0; i < 3; i++)
            {
                if (PM.PMCommands.ClearOverPItems())
                    break;
            }
            this.DialogResult = DialogResult.OK;
        }
        #region 翻页控件相关
        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            _pageList.SetCurrentPage(pageIndex);
        }
        private void lblPage_Tapped(object sender, System.EventArgs e)
        {
            using (NewNumericBox nbox = new NewNumericBox(1, _pageList.TotalPageCount, 0))
            {
                nbox.Title = StringsManager.GetString("PageNumber");
                nbox.Style = SOLVIZA.Windows.Forms.TextStyle.UnsignedDecimal;
                nbox.Value = _pageList.CurrentPageIndex + 1;
                if (nbox.ShowDialog() == DialogResult.OK)
                {
                    // The box shows 1-based page numbers: index 2 is shown as 3, and entering 3
                    // selects index 2 on both the indicator and the grid.
                    int pageNumber = (int)nbox.Value;
                    Indicator.SelectedPageIndex = pageNumber - 1;
                    _pageList.SetCurrentPage(pageNumber - 1);
                }
            }
        }
        #endregion

        #region 数据表格初始化
        private void InitialPageList()
        {
            if (_pageList == null)
                _pageList = new ucPageGrid<OverPItem>();
            _pageList.Location = new Point(0, 120);
            _pageList.Size = new Size(480, 600);
            _pageList.RowCount = 8;
            _pageList.ColumnCount = 1;
            _pageList.TopMargin = 6;
            _pageList.BottomMargin = 5;
            _pageList.LeftMargin = 0;
            _pageList.RightMargin = 0;
            _pageList.HorizonGap = 4;
            _pageList.VerticalGap = 2;
            _pageList.ItemBorder = false;
            _pageList.IsRoundItem = true;
            _pageList.OnPageIndexChanged = new ucGenericPageGrid<OverPItem, OverPItem>.OnPageIndexChangedHandler(pnlList_PageIndexChanged);
            _pageList.GetPageData = new ucGenericPageGrid<OverPItem, OverPItem>.GetPageDataHandler(pnlList_GetListPageData);
            _pageList.OnDrawItem = new ucGenericPageGrid<OverPItem, OverPItem>.OnDrawItemHandler(pnlList_DrawItem);
            // The item count is set after the handlers are attached, and TotalPageCount is read
            // only after it, so the indicator gets the page count for this number of items.
            _pageList.TotalItemCount = _allItems.Count;
            _pageList.Parent = this;
            Indicator.TotalPageNo = _pageList.TotalPageCount;
            // Moves the indicator to the grid's starting page.
            pnlList_PageIndexChanged( _pageList.CurrentPageIndex, _pageList.TotalPageCount);
        }

        //绘制每条记录内容
        void pnlList_DrawItem(Graphics g, OverPItem obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {      
            // The top half holds the pressure and the bottom half the time stamp; with integer
            // division, a 75-pixel item gives two 37-pixel halves.
            int itemH = itemRect.Height / 2;
            // Uses its own font and brush instead of the ones passed in; both are created and
            // disposed for every item drawn.
            Font font = new Font("Arial", 18, FontStyle.Regular);
            Brush brush = new System.Drawing.SolidBrush(Color.White);
            // Converts the stored kPa value to the module's unit, formats it with the module's
            // decimals and appends the unit name.
            String p_point = String.Format("{0} {1}", XmasCE.Conversion.TextConverter.Format(XmasCE.Application.Core.PressureUnit.ConvertFromKPa(obj.Value_kPa, PM.PUnit), PM.Decimals, false), PM.PUnit.Name);
            g.DrawString(p_point, font, brush,
                new Rectangle(itemRect.Left, itemRect.Top, itemRect.Width, itemH), ucGenericPageList<string, string>.MiddleLeftFormat);
            g.DrawString(obj.DateTime.ToDateTimeString(" "), font, brush,
                new Rectangle(itemRect.Left, itemRect.Top + itemH, itemRect.Width, itemH), ucGenericPageList<string, string>.MiddleRightFormat);
           
            font.Dispose();
            brush.Dispose();
        }

        private void GetItemInfo(string fileName, out string name, out string time)
        {
            // Parses a length-prefixed name: two digits for the name length, then the name, then
            // two digits for the time length, then the time with underscores turned into colons.
            // For example, 04Test0512_30 yields Test and 12:30. Non-numeric prefixes or lengths
            // past the end of the string throw.
            Int32 nameLength = Int32.Parse(fileName.Substring(0, 2));
            name = fileName.Substring(2, nameLength);
            Int32 timeLength = Int32.Parse(fileName.Substring(nameLength + 2, 2));
            time = fileName.Substring(nameLength + 4, timeLength).Replace('_', ':');
        }
        //分页算法
        private List<OverPItem> pnlList_GetListPageData(Int32 pageIndex)
        {
            //数据分页
            Int32 starIndex = pageIndex * _pageList.ItemsPerPage;
            // Counts the items left from this page's start: with 19 items and 8 per page, page 2
            // starts at 16 and leaves 3, while page 1 leaves 11.
            Int32 getCount = _allItems.Count - starIndex;
            // The count is clamped between 0 and ItemsPerPage, so page 1 returns 8 items and page
            // 2 returns 3.
            return _allItems.GetRange(starIndex, getCount < 0 ? 0 : getCount < _pageList.ItemsPerPage ? getCount : _pageList.ItemsPerPage);
        }
        void pnlList_PageIndexChanged(Int32 currentPage, Int32 count)
        {
            Indicator.SelectedPageIndex = currentPage;
        }
        #endregion
    }
}
