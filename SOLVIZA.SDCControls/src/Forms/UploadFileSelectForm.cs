/*
 * Presents a modal picker of uploaded variable files, newest first, three per page in a one-column
 * page grid with a page indicator below. The constructor takes only the dictionary's keys, sorts
 * them by time descending, copies them into Filteredinfos and wires the grid's callbacks.
 * GetPageData supplies each page's slice, DrawItems paints each entry, and OnItemClicked stores
 * the chosen file name in SelectFileName and sets DialogResult to OK. Page changes that start in
 * the grid, the indicator or the page-number keypad are passed on to the others, so all of them
 * show the same page.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using XmasCE.OS;

namespace SOLVIZA.SDCControls.Forms
{
    public class UploadFileSelectForm : ucThreadForm
    {
        private ucTitleBar titleBar;
        /// <summary>
        /// The designer container is released only when disposing is true.
        /// </summary>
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
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TITLE;
            // 
            // UploadFileSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "UploadFileSelectForm";
            this.Text = "UploadFileSelectForm";
            this.Controls.Add(this.titleBar);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        private ucPageGrid<UploadVarFileInfo> pageGrid = null;
        private List<UploadVarFileInfo> infos = null;
        /// <summary>
        /// The grid pages through this list, which starts as a copy of the sorted infos.
        /// </summary>
        private List<UploadVarFileInfo> Filteredinfos = null;
        private ucAutoPageNewIndicator Indicator = null;

        /// <summary>
        /// This stays empty until an item is clicked.
        /// </summary>
        public string SelectFileName = string.Empty;
        public UploadFileSelectForm(Dictionary<UploadVarFileInfo, string> infosDic)
        {
            InitializeComponent();

            this.titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("SDC_HART_UploadSelection");
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TITLE;
            this.titleBar.IsShowHome = false;
            this.infos = new List<UploadVarFileInfo>();
            if (infosDic != null)
            {
                // Items are ordered by their time value. A null dictionary leaves the list empty,
                // and the indicator is then hidden.
                this.infos.AddRange(infosDic.Keys.OrderByDescending(i => i.time));
            }

            this.Filteredinfos = new List<UploadVarFileInfo>(this.infos);

            this.pageGrid = new ucPageGrid<UploadVarFileInfo>();
            this.Indicator = new ucAutoPageNewIndicator();
            this.Indicator.Parent = this;
            this.Indicator.Size = new Size(480, 50);
            this.Indicator.Location = new Point(0, 740);
            this.Indicator.SelectedPageIndex = 0;
            // The page count is found by rounding up the division by three items per page. For
            // example, 7 items give (7+2)/3 = 3 pages, and 0 items give 0 pages.
            this.Indicator.TotalPageNo = (Filteredinfos.Count + 2) / 3;
            this.Indicator.OnBtnPageTapped += lblPage_Tapped;
            this.Indicator.IndicatorPageChangeHander = IndicatorPageIndexChanged;
            Indicator.Visible = Filteredinfos.Count > 0;

            this.pageGrid.ItemBorder = false;
            this.pageGrid.IsRoundItem = true;
            this.pageGrid.TopMargin = 20;
            this.pageGrid.BottomMargin = 20;
            pageGrid.Location = new Point(0, 120);
            pageGrid.Size = new Size(480, 650);
            pageGrid.VerticalGap = 20;
            pageGrid.LeftMargin = 15;
            pageGrid.RightMargin = 15;
            // One column and three rows give three items per page, the same three that the
            // page-count sums use.
            pageGrid.ColumnCount = 1;
            pageGrid.RowCount = 3;
            pageGrid.Parent = this;
            pageGrid.ItemBorder = true;
            pageGrid.TotalItemCount = this.Filteredinfos.Count;
            pageGrid.RoundItemButtonBackColor = Color.FromArgb(0x212121);
            pageGrid.ItemStyle = ListItemStyle.FLAT ;
            // Drawing, clicks, page changes and page data are all supplied by the callbacks of
            // this form.
            pageGrid.OnDrawItem = DrawItems;
            pageGrid.OnItemClicked = OnItemClicked;
            pageGrid.OnPageIndexChanged = OnPageIndexChanged;
            pageGrid.GetPageData = GetPageData;
        }

        /// <summary>
        /// When the indicator changes page, the grid is moved to the same page.
        /// </summary>
        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            pageGrid.SetCurrentPage(pageIndex);
        }

        void lblPage_Tapped(object sender, EventArgs e)
        {
            // The keypad accepts pages 1 to the page count of infos and starts at the grid's
            // SelectedIndex + 1. The 1-based entry is converted back to a 0-based index for both
            // the indicator and the grid.
            using (SDCNewNumericBox keypad = new SDCNewNumericBox(1, (infos.Count + 2) / 3, 0))
            {
                keypad.Title = SOLVIZA.Resources.StringsManager.GetString("PageNumber");
                keypad.Style = TextStyle.STRING;
                keypad.Value = pageGrid.SelectedIndex + 1;
                if (keypad.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    int pageindex = (int)keypad.Value;
                    Indicator.SelectedPageIndex = pageindex - 1;
                    pageGrid.SetCurrentPage(pageindex - 1);
                }
            }
        }

        private void DrawItems(Graphics g, UploadVarFileInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            int gap = 10;
            // Each item is split into five rows separated by 10 px gaps. For example, a height of
            // 190 gives rows of (190 - 40) / 5 = 30 px. Row 0 holds the name on the left and the
            // type on the right, row 1 the time, row 2 the info string, and rows 3 and 4 the
            // notes.
            int itemH = (itemRect.Height - gap * 4) / 5;
            Font font24Underline = new Font(textFont.Name, 20, textFont.Style);
            Font font24 = new Font(textFont.Name, 22, textFont.Style);
            Rectangle nameRect = new Rectangle(itemRect.Left + 5, itemRect.Top, itemRect.Width - 150, itemH);
            Rectangle binNameRect = new Rectangle(itemRect.Left + 5, itemRect.Top + itemH * 3 + gap * 3, itemRect.Width - 10, itemH);
            string fullName = obj.notes;
            Size fullNameSize = Native.MeasureString(this.Handle, fullName, binNameRect, textFont);
            Font fontName = font24Underline;
            Brush gray68BufferBrash = new SolidBrush(Color.Gray);
            Size wordSize = Native.MeasureString(this.Handle, "A", binNameRect, textFont);
            // The notes width is estimated as the width of "A" times the length, and this chooses
            // one of three layouts. For example, with "A" 12 px wide and a 300 px box, 60
            // characters give 12*60/2 = 360 > 300, so the text is split into halves here.
            if (wordSize.Width * fullName.Length/2 > binNameRect.Width)
            {
                // The first half gets the extra character of an odd length; for example, 61
                // characters split into 31 and 30.
                string ShowName = fullName.Substring(0, (fullName.Length + 1) / 2);
                fullNameSize = Native.MeasureString(this.Handle, ShowName, binNameRect, textFont);
                // The font starts at 20 and shrinks one point at a time, down to 12 at the
                // smallest. It stops once the first half fits the box width and is no taller than
                // half the row height.
                while ((fullNameSize.Width > binNameRect.Width || fullNameSize.Height > binNameRect.Height / 2) && (fontName.Size >12))
                {
                    font24Underline = new Font(font24Underline.Name, font24Underline.Size - 1, font24Underline.Style);
                    fullNameSize = Native.MeasureString(this.Handle, ShowName, binNameRect, font24Underline);
                    fontName.Dispose();
                    fontName = font24Underline;
                }
                StringFormat stringFormat = new StringFormat();
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                stringFormat.LineAlignment = StringAlignment.Near;
                g.DrawString(ShowName, fontName, gray68BufferBrash, new RectangleF(itemRect.Left + 5, itemRect.Top+itemH*3+gap*3, itemRect.Width-10, itemH),stringFormat);
                ShowName = fullName.Substring((fullName.Length + 1) / 2);
                g.DrawString(ShowName, fontName, gray68BufferBrash, new RectangleF(itemRect.Left + 5, itemRect.Top + itemH * 4+gap*4, itemRect.Width - 10, itemH), stringFormat);
                stringFormat.Dispose();
            }
            else if (wordSize.Width * fullName.Length > binNameRect.Width)
            {
                // Half the text fits but the whole does not, so the text is cut after as many
                // characters as fit. For example, 40 characters at 12 px in a 300 px box fill
                // 300/12 = 25 characters on row 3, and the remaining 15 go on row 4.
                int charCountPerLine = binNameRect.Width / wordSize.Width; 
                string ShowName = fullName.Substring(0, charCountPerLine);
                StringFormat stringFormat = new StringFormat();
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                stringFormat.LineAlignment = StringAlignment.Near;
                g.DrawString(ShowName, fontName, gray68BufferBrash, new RectangleF(itemRect.Left + 5, itemRect.Top + itemH * 3 + gap * 3, itemRect.Width - 10, itemH), stringFormat);
                ShowName = fullName.Substring(charCountPerLine);
                g.DrawString(ShowName, fontName, gray68BufferBrash, new RectangleF(itemRect.Left + 5, itemRect.Top + itemH * 4 + gap * 4, itemRect.Width - 10, itemH), stringFormat);
                stringFormat.Dispose();
            }
            else
            {
                // The notes fit on a single line, so they are drawn once on row 3.
                g.DrawString(obj.notes, fontName, gray68BufferBrash, new RectangleF(itemRect.Left + 5, itemRect.Top + itemH * 3 + gap * 3, itemRect.Width - 10, itemH));
            }
            // The name, info and time are drawn with word breaking and vertical centring.
            int textFormat = (int)Native.DrawTextFormatFlags.DT_WORDBREAK;
            textFormat = textFormat  | (int)Native.DrawTextFormatFlags.DT_VCENTER;
            Native.DrawText(g, obj.name, font24,Color.White, nameRect, textFormat);
            Native.DrawText(g, SDCUploadVarMenuSupport.GeDDInfoDisplayString(obj.ddInfo), font24, Color.Gray, 
                new Rectangle(itemRect.Left + 5, itemRect.Top + (itemH + gap) * 2, itemRect.Width - 60, itemH), textFormat);
            Native.DrawText(g, obj.time, font24, Color.Gray, 
                new Rectangle(itemRect.Left + 5, itemRect.Top + itemH + gap, itemRect.Width - 60, itemH), textFormat);
            
            // The type is right-aligned in a 100 px box. With the FLAT style used here it is
            // shifted 50 px right, ending at the item's right edge.
            int typeFormat = (int)(Native.DrawTextFormatFlags.DT_VCENTER | Native.DrawTextFormatFlags.DT_RIGHT);
            Native.DrawText(g, obj.type, font24, Color.Blue,
               new Rectangle(itemRect.Right - 150 + (this.pageGrid.ItemStyle == ListItemStyle.GAP_FLAT? 0 : 50), itemRect.Top, 100, itemH), typeFormat);

            // The fonts and the brush created for this item are released after drawing.
            font24Underline.Dispose();
            gray68BufferBrash.Dispose();
            font24.Dispose();
        }

        private void OnItemClicked(UploadVarFileInfo info)
        {
            // SelectFileName is set before DialogResult, so the name is already there when OK is
            // reported.
            SelectFileName = SDCUploadVarMenuSupport.GetUploadVarFileName(info);
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// When the grid changes page, the indicator is updated to match.
        /// </summary>
        private void OnPageIndexChanged(int currentPageIndex, int Count)
        {
            Indicator.SelectedPageIndex = currentPageIndex;
            pageGrid.SetCurrentPage(currentPageIndex);
        }

        private List<UploadVarFileInfo> GetPageData(int pageIndex)
        {
            // The slice starts at pageIndex * ItemsPerPage, and its count is clamped between 0 and
            // ItemsPerPage. For example, 7 items at 3 per page give page 2 a start of 6 and a
            // count of 1.
            int iLeft = (pageIndex * pageGrid.ItemsPerPage);
            int iCount = this.Filteredinfos.Count - iLeft;
            return this.Filteredinfos.GetRange(pageIndex * pageGrid.ItemsPerPage, iCount > pageGrid.ItemsPerPage ? pageGrid.ItemsPerPage : (iCount < 0 ? 0 : iCount));
        }
    }
}
