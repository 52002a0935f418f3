/*
 * Shows the enumerated items of one fieldbus parameter in a paged grid, lets the user pick one
 * label or check several, and turns that choice into a numeric value to write. Each constructor
 * stores the parameter and its current text value, sets the title bar by access code, copies the
 * enum items into a local list and configures the grid. Page changes from the grid and from the
 * indicator both go through InitPageCheckItem, which pre-checks items named in the current value.
 * On confirmation, RightButton_Tapped maps the selected label or the checked items to
 * writeParamValue, exposed through WriteParamValue, and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    public class EditEnumDataForm : ucForm
    {
        private FieldbusType fieldbusType;
        /// <summary>
        /// Set only when the user confirms the write; stays 0 on cancel, or when no enum label
        /// matches the selection.
        /// </summary>
        public uint WriteParamValue
        {
            get { return writeParamValue; }
        }
        private Module.Fieldbus.Param curParam = null;
        /// <summary>
        /// For Enumerated1 this holds a single label and is replaced on each click; for
        /// ContainedValueList20 it holds labels separated by '|'.
        /// </summary>
        private string curParamValue = string.Empty;
        private Param curParentParam = null;
        private uint writeParamValue = 0;
        private ushort paramIndex = 0;
        private byte paramSubIndex = 0;
        private List<EnumParam> list = new List<EnumParam>();
        /// <summary>
        /// Page indexes whose checks were already seeded from curParamValue, so returning to a page
        /// does not re-check items the user has since unchecked.
        /// </summary>
        private List<int> checkedPages = new List<int>();
        private ucPageGrid<EnumParam> pageList = new ucPageGrid<EnumParam>();
        private IContainer components = null;

        private ucTitleBar titleBar;
        private ucAutoPageNewIndicator Indicator;

        public EditEnumDataForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value is trimmed and, for Enumerated1, cut to 40 characters before it is compared
        /// with labels; null or empty leaves it empty. Read-only parameters get only a Close button
        /// and no tap handler, so they have no write path.
        /// </summary>
        public EditEnumDataForm(FieldbusType fieldbusType, Param param, string value)
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString(param.strLabel);
            this.curParam = param;
            if (!string.IsNullOrEmpty(value))
            {
                this.curParamValue = value.Trim();
            }
            if (this.curParam.emParmCode == FFParmCode.Enumerated1)
            {
                if (this.curParamValue.Length > 40)
                {
                    this.curParamValue = this.curParamValue.Substring(0, 40);
                }
            }
            this.fieldbusType = fieldbusType;
            if (curParam.emAccess == FFAccessCode.ReadOnly)
            {
                this.titleBar.Style = TitleBarStyle.Close;
            }
            else
            {
                this.titleBar.Style = TitleBarStyle.OkClose;
                titleBar.RightButton.Image = ImagesManager.General.Ok;
                this.titleBar.RightButton.Tapped += RightButton_Tapped;
            }
            InitPageDispalyItem(curParam);
            InitialPageList();
        }

        /// <summary>
        /// Unlike the other constructor, the value is stored as given, without trimming or
        /// truncation; writable parameters get an Apply-style title bar titled "Edit Parameters".
        /// </summary>
        public EditEnumDataForm(FieldbusType fieldbusType, Param param, Param parentParam, ushort odIndex, byte subIndex, string value)
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString(param.strLabel);
            curParam = param;
            curParamValue = value;
            curParentParam = parentParam;
            paramIndex = odIndex;
            paramSubIndex = subIndex;
            this.fieldbusType = fieldbusType;
            if (curParam.emAccess == FFAccessCode.ReadOnly)
            {
                this.titleBar.Style = TitleBarStyle.Close;
            }
            else
            {
                this.titleBar.Title = StringsManager.GetString("Edit Parameters");
                this.titleBar.Style = TitleBarStyle.Apply;
                this.titleBar.RightButton.Tapped += RightButton_Tapped;
            }
            InitPageDispalyItem(curParam);
            InitialPageList();
        }

        void RightButton_Tapped(object sender, EventArgs e)
        {
            DialogResult dr = GlobalPopupManager.ShowMessagePopup(
                        StringsManager.GetString("Fieldbus_ConfirmWriteParam"),
                        FieldbusService.ShowMessagePopupTitle,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question);
            if (dr == DialogResult.Cancel)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                writeParamValue = 0;
                // For a contained-value list each checked item becomes a bit. maxLength is the
                // highest bit index: 7 for a one-byte parameter, 15 for two bytes.
                if (curParam.emParmCode == FFParmCode.ContainedValueList20)
                {
                    EnumParam[] checkedItem = pageList.GetCheckedValues();
                    byte type = 0, maxLength = 7;
                    if (curParam.size == 2)
                        maxLength = 15;
                    // If any enum value lies beyond that bit range, the values cannot be bit
                    // positions, so type 1 adds them directly instead of shifting.
                    foreach (EnumParam ep in curParam.enumItem)
                    {
                        if ((curParam.size == 1 && ep.valueLower > 7) || (curParam.size == 2 && ep.valueLower > 15))
                        {
                            type = 1;
                            break;
                        }
                    }
                    // Checked items are matched back to the parameter's enum items by label; only
                    // the first match counts. Bits are numbered from the top: for size 1, value 0
                    // gives 1<<7 = 0x80 and value 3 gives 1<<4 = 0x10, so checking both writes
                    // 0x90.
                    foreach (EnumParam checkedParam in checkedItem)
                    {
                        foreach (EnumParam ep in curParam.enumItem)
                        {
                            if (ep.strLabel == checkedParam.strLabel)
                            {
                                if (type == 1)
                                {
                                    writeParamValue += ep.valueLower;
                                }
                                else
                                {
                                    uint bit = 1;
                                    uint bitPosition = maxLength - ep.valueLower;
                                    writeParamValue += bit << (int)bitPosition;
                                }
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Single-choice parameters write the value of the first enum item whose label
                    // equals the current selection.
                    foreach (EnumParam ep in curParam.enumItem)
                    {
                        if (ep.strLabel == curParamValue)
                        {
                            writeParamValue = ep.valueLower;
                            break;
                        }
                    }
                }
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// The local list is replaced only when the parameter has enum items; otherwise it stays as
        /// it was, empty on a new form.
        /// </summary>
        private void InitPageDispalyItem(Param param)
        {
            if (param.enumItem != null && param.enumItem.Count > 0)
            {
                list.Clear();
                foreach (EnumParam ep in param.enumItem)
                {
                    list.Add(ep);
                }
            }
        }

        /// <summary>
        /// Does work only for ContainedValueList20. It checks the items on the given page whose
        /// labels appear in the current value, then redraws.
        /// </summary>
        private void InitPageCheckItem(int currentPageIndex)
        {
            if (curParam.emParmCode == FFParmCode.ContainedValueList20)
            {
                // The count is clamped to the page. For example, with 10 items per page and 23
                // items, page 2 gives start 20 and count 3; a page past the end gives 0.
                int start = currentPageIndex * pageList.ItemsPerPage;
                int count = list.Count - start;
                if (count >= pageList.ItemsPerPage)
                    count = pageList.ItemsPerPage;
                else if (count <= 0)
                    count = 0;
                // A page takes its checks from the initial value only on its first visit.
                if (checkedPages.Contains(currentPageIndex))
                    count = 0;
                else
                    checkedPages.Add(currentPageIndex);
                List<string> contValueList = null;
                if (curParam.emParmCode == FFParmCode.ContainedValueList20)
                    contValueList = new List<string>(curParamValue.Split('|'));
                for (int i = 0; i < count; i++)
                {
                    EnumParam entity = list[start + i];
                    if (entity != null && entity.strLabel != null)
                    {
                        if (curParam.emParmCode == FFParmCode.ContainedValueList20)
                        {
                            foreach (string s in contValueList)
                            {
                                if (s == entity.strLabel)
                                {
                                    // The check is stored under the item's absolute list index,
                                    // not its position on the page.
                                    pageList.SetItemChecked(start + i, entity, true);
                                    break;
                                }
                            }
                        }
                    }
                }

                // The redraw is marshalled to the UI thread; the second callback is empty.
                UIHelper.UIThread(this, () =>
                {
                    pageList.UpdateCurrentPage();
                }, () =>
                {

                });
            }
        }

        /// <summary>
        /// Lays out a single-column, ten-row grid below the title bar and above the indicator.
        /// TotalItemCount must be set after the list is filled, because the indicator's page count
        /// is read from the grid below.
        /// </summary>
        private void InitialPageList()
        {
            pageList.Visible = true;
            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            pageList.Location = new Point(0, 120);
            pageList.Size = new Size(480, 600);
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            pageList.RowCount = 10;
            pageList.TotalItemCount = list.Count;
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;
            pageList.OnItemClicked = PageList_OnItemClicked;
            pageList.GetPageData = PageList_GetPageData;
            pageList.OnDrawItem = PageList_OnDrawItem;
            pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
            pageList.Parent = this;

            if (curParam.emParmCode == FFParmCode.ContainedValueList20)
            {
                pageList.ItemStyle = ListItemStyle.ImageAndButton;
                pageList._image = ImagesManager.Control.CheckBox_UnChecked;
                pageList._checkedImage = ImagesManager.Control.CheckBox_Checked;
            }
            if (curParam.emAccess == FFAccessCode.ReadOnly)
                pageList.Enabled = false;

            this.Indicator.TotalPageNo = this.pageList.TotalPageCount;

            // Opens a single-choice list on the page that holds the current label. index is
            // 1-based, so the 15th item with 10 rows gives (15-1)/10 = 1, the second page.
            if (curParam.emParmCode == FFParmCode.Enumerated1)
            {
                if (curParam.enumItem != null && curParam.enumItem.Count > 0)
                {
                    int index = 0;
                    foreach (var entity in curParam.enumItem)
                    {
                        index++;
                        if (curParamValue == entity.strLabel)
                        {
                            this.pageList.CurrentPageIndex = (index - 1) / this.pageList.RowCount;
                            break;
                        }
                    }
                }
            }
            // Called directly so the indicator and the initial checks match the starting page.
            PageList_OnPageIndexChanged(this.pageList.CurrentPageIndex, this.pageList.TotalPageCount);
        }

        /// <summary>
        /// Only single-choice parameters track the clicked label here; checkbox state for list
        /// parameters stays in the grid and is read with GetCheckedValues.
        /// </summary>
        private void PageList_OnItemClicked(EnumParam obj)
        {
            if (curParam.emParmCode == FFParmCode.Enumerated1)
                curParamValue = obj.strLabel;
        }

        /// <summary>
        /// Returns up to one page of items starting at pageIndex times the page size, clamping the
        /// count to the items left.
        /// </summary>
        private List<EnumParam> PageList_GetPageData(int pageIndex)
        {
            int start = pageIndex * this.pageList.ItemsPerPage;
            int count = list.Count - start;
            return list.GetRange(pageIndex * this.pageList.ItemsPerPage,
                count > this.pageList.ItemsPerPage ? this.pageList.ItemsPerPage : count < 0 ? 0 : count);
        }

        /// <summary>
        /// Single-choice items are drawn highlighted when their label equals the current selection;
        /// other items are drawn enabled only when the parameter is writable. The last argument is
        /// true when another full row fits below this item.
        /// </summary>
        private void PageList_OnDrawItem(Graphics g, EnumParam obj, Rectangle itemRect,
            Font textFont, Brush textBrush)
        {
            if (curParam.emParmCode == FFParmCode.Enumerated1)
            {
				FieldbusUIHelper.DrawProcessItem(g, itemRect, obj.strLabel,
					string.Empty, null, null, obj.strLabel == curParamValue,
                    (itemRect.Bottom <= this.pageList.Height - itemRect.Height));
            }
            else
            {
				FieldbusUIHelper.DrawNormalItem(g, itemRect, obj.strLabel,
                    null, null, null, curParam.emAccess == FFAccessCode.ReadOnly ? false : true, false, (itemRect.Bottom <= this.pageList.Height - itemRect.Height));
            }
        }

        /// <summary>
        /// Called when the grid changes page, so the indicator follows and the new page gets its
        /// first-visit checks.
        /// </summary>
        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            this.Indicator.SelectedPageIndex = currentPageIndex;
            this.InitPageCheckItem(currentPageIndex);
        }

        /// <summary>
        /// The reverse path: a page chosen on the indicator moves the grid, then seeds that page's
        /// checks.
        /// </summary>
        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            this.pageList.SetCurrentPage(pageIndex);
            this.InitPageCheckItem(pageIndex);
        }

        /// <summary>
        /// Asks for a 1-based page number between 1 and the page count and converts it to the
        /// 0-based index that the indicator and grid use.
        /// </summary>
        private void lblPage_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox numberBox = new NewNumericBox(1, this.pageList.TotalPageCount))
            {
                numberBox.Title = StringsManager.GetString("PageNumber");
                numberBox.Style = TextStyle.Integer;
                numberBox.Value = this.pageList.CurrentPageIndex + 1;
                if (numberBox.ShowDialog() == DialogResult.OK)
                {
                    int pageIndex = (int)numberBox.Value;
                    this.Indicator.SelectedPageIndex = pageIndex - 1;
                    this.pageList.SetCurrentPage(pageIndex - 1);
                }
            }
        }

	    #region Control Initialize

        /// <summary>
        /// Disposes the components container when one exists, then the base form.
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
        /// Builds the title bar and page indicator and wires the indicator's page button and
        /// page-change callback into this form; the grid is added later in InitialPageList.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.Indicator = new SOLVIZA.Windows.Forms.ucAutoPageNewIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            // 
            // Indicator
            // 
            this.Indicator.Location = new System.Drawing.Point(0, 740);
            this.Indicator.Size = new System.Drawing.Size(480, 60);
            this.Indicator.OnBtnPageTapped += new System.EventHandler(this.lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = this.IndicatorPageIndexChanged;
            this.Indicator.Visible = true;
            // 
            // EditEnumDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.Indicator);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "EditEnumDataForm";
            this.Text = "EditEnumDataForm";
            this.ResumeLayout(false);
        }

		#endregion
	}
}
