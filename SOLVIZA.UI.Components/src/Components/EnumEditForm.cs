/*
 * Popup list that lets the user pick one entry from a table of uint keys and display strings. The
 * constructor copies the dictionary pairs into a list in enumeration order and wires a paged list
 * control to three callbacks: one that returns a page slice of that list, one that draws an
 * entry's text, and one that handles a click. Clicking an entry stores its key in SelectValue and
 * closes the dialog with OK. Setting SelectValue before showing the form highlights the matching
 * row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components.Components
{
    /// <summary>
    /// 枚举值编辑窗体
    /// </summary>
    public class EnumEditForm : ucForm
    {
        #region Variable Definition
        private List<KeyValuePair<uint, string>> list;
        private ucPageItemList<KeyValuePair<uint, string>> pageList;
        private ucTitleBar ucTitleBar1;
        private uint selectValue;
        
        /// <summary>
        /// 空构造函数不可用
        /// </summary>
        public EnumEditForm(Dictionary<uint, string> tables)
        {
            this.list = new List<KeyValuePair<uint, string>>();
            this.pageList = new ucPageItemList<KeyValuePair<uint, string>>();

            // Must run before Title is used, since it creates the title bar that Title reads and
            // writes.
            InitializeComponent();

            base.SuspendLayout();

            foreach (KeyValuePair<uint, string> keyValue in tables)
            {
                list.Add(keyValue);
            }

            // Placed at y 120, below the title bar that InitializeComponent puts at y 50.
            this.pageList.Location = new Point(0, 120);
            this.pageList.Size = new Size(480, 390);
            this.pageList.RowsPerPage = 6;
            this.pageList.RowHeight = 50;
            this.pageList.TotalItemCount = list.Count;
            this.pageList.ItemStyle = ListItemStyle.Text;
            this.pageList.GetPageData = this.PageList_GetPageData;
            this.pageList.OnDrawItem = this.PageList_OnDrawItem;
            this.pageList.OnItemClicked = this.PageList_OnItemClicked;
            // Setting Parent is what adds the list to this form's controls.
            this.pageList.Parent = this;
            base.ResumeLayout();
        }
        #endregion

        #region Properity
        /// <summary>
        /// 获取或设置弹出窗体标题
        /// </summary>
        public string Title
        {
            get { return this.ucTitleBar1.Title; }
            set { this.ucTitleBar1.Title = value; }
        }

        /// <summary>
        /// 设置编辑器的值
        /// </summary>
        public uint SelectValue
        {
            set
            {
                if (value < 0)
                    value = 0;

                // Linear search for the first row with a matching key; with no match the row
                // selection is left alone, but the value is still stored.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Key == value)
                    {
                        this.pageList.SelectedRowIndex = i;
                        this.pageList.UpdateCurrentPage();
                        break;
                    }
                }
                this.selectValue = value;
            }
            get { return this.selectValue; }
        }
        #endregion

        #region private methods
        /// <summary>
        /// 页面项被点击
        /// </summary>
        /// <param name="obj"></param>
        void PageList_OnItemClicked(KeyValuePair<uint, string> obj)
        {
            // Goes through the setter, so the clicked row is also re-selected before the dialog
            // closes.
            this.SelectValue = obj.Key;
            this.DialogResult = DialogResult.OK;
        }
        List<KeyValuePair<uint, string>> PageList_GetPageData(int pageIndex)
        {
            // Example with 6 rows per page and 14 entries: page 2 starts at index 12, maxcount is
            // 2, so 2 entries are returned; pages 0 and 1 return 6 each.
            int tmpcount = pageIndex * pageList.RowsPerPage;
            int maxcount = list.Count - tmpcount;
            return list.GetRange(pageIndex * pageList.RowsPerPage, maxcount > pageList.RowsPerPage ? pageList.RowsPerPage : (maxcount >= 0 ? maxcount : 0));
        }
        void PageList_OnDrawItem(Graphics g, KeyValuePair<uint, string> obj, Rectangle itemRect, Font textFont, Font secondtextFont, Brush textBrush)
        {
            // Text is drawn only in the left half of the row, vertically centred.
            g.DrawString(obj.Value, textFont, textBrush, new Rectangle(itemRect.Left, itemRect.Top, itemRect.Width / 2, itemRect.Height), ucGenericPageList<KeyValuePair<uint, string>, KeyValuePair<uint, string>>.MiddleLeftFormat);
        }
        #endregion

        #region 代码优化
        private IContainer components = null;
        /// <summary>
        /// Releases the designer container if one was created; the base form handles the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the 480x800 borderless form with a back-style title bar; the page list is added
        /// later in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitleBar1 = new ucTitleBar();
            this.SuspendLayout();

            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = TitleBarStyle.Back;
            this.ucTitleBar1.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "EnumEditForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
