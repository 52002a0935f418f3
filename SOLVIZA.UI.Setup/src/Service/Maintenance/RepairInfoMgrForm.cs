/*
 * Shows the maintenance records stored as JSON profile files in the repair-history folder as a
 * paged grid of two columns by five rows, and lets the user add or delete records. The constructor
 * loads every record from disk, builds the grid and starts in browse mode. The two bottom buttons
 * change meaning with DeleteMode: in browse mode the left one enters delete mode and the right one
 * opens the add dialog; in delete mode the left one toggles selection of the current page and the
 * right one deletes the selection after confirmation. After each add or delete the whole list is
 * reloaded from disk and the grid's item count is reset. The selection list is shared by the
 * click, select-all and delete handlers and is emptied whenever the mode is set.
 */
namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    using SOLVIZA.Core;
    using SOLVIZA.Module;
    using SOLVIZA.Module.BaseChannels;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using XmasCE.Application.Core;
    using XmasCE.Resources.Strings;
    using SOLVIZA.UI.Setup.Services.Maintenance;
    using static SOLVIZA.Module.Pressure.ExternalModules;
    using SOLVIZA.Marketing.Authoriaztion;
    using SOLVIZA.UI.Diagnosis;

    public class RepairInfoMgrForm : ucForm
    {
        /// <summary>
        /// Used both to read every record file and as the target folder for Add and Delete, which
        /// also get FILENAME, a yearly period and the repair date, so TimeSpanJsonProfile decides
        /// which file an entry lands in.
        /// </summary>
        private string FOLDER = FilePath.RepairHistory;
        private string FILENAME = "Maintenance";

        private ucPageGrid<RepairInfo> _pnlList = null;
        /// <summary>
        /// Records picked in delete mode, matched by Id when testing membership; cleared each time
        /// DeleteMode is assigned.
        /// </summary>
        private List<RepairInfo> _selectedInfos = new List<RepairInfo>();
        private List<RepairInfo> _allRepairInfos = new List<RepairInfo>();
        /// <summary>
        /// True when the current page counts as fully selected; it drives the left button's image
        /// and which way the next select-all tap goes.
        /// </summary>
        private bool _selectedAll = false;
        private bool _deleteMode = false;
        

        public RepairInfoMgrForm(CalibrationRole role)
       {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString("Maintenance_Record");
            titleBar.Style = TitleBarStyle.SaveBack;
            titleBar.LeftButton.Tapped += new EventHandler(BackButton_Tapped);
            titleBar.LeftButton.Image = ImagesManager.General.Back;
            this.SuspendLayout();
            pageIndicator.OnBtnPageTapped += new EventHandler(btnPage_Tapped);
            pageIndicator.IndicatorPageChangeHander = new ucPageIndicator.OnPageIndexChangedHandler(IndicatorPageIndexChanged);
            
            // Build List
            GetAllInfos();
            // Order matters: records must be loaded before the grid is built, because
            // InitialListBox reads their count into TotalItemCount.
            InitialListBox();
            // Title
            DeleteMode = false;
            this.ResumeLayout(false);
        }

        #region Paging control methods

        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            _pnlList.SetCurrentPage(pageIndex);
        }
        #endregion

        /// <summary>
        /// Rebuilds the record list from scratch: a missing folder is created and yields no
        /// records, otherwise every file in it is read. Paths are sorted first, so records appear
        /// in file-name order and, within a file, in stored order. Files that fail to load are
        /// skipped without notice.
        /// </summary>
        private void GetAllInfos()
        {
            _allRepairInfos.Clear();
            string[] fileEntries = new string[0];

            if (!Directory.Exists(FOLDER))
                Directory.CreateDirectory(FOLDER);
            else
                fileEntries = Directory.GetFiles(FOLDER);

            List<string> files = fileEntries.ToList();
            files.Sort();
            for (int i = 0; i < files.Count; i++)
            {
                // This instance is replaced by the out parameter of LoadProfile.
                TimeSpanJsonProfile<RepairInfo> profile = new TimeSpanJsonProfile<RepairInfo>();
                if (TimeSpanJsonProfile<RepairInfo>.LoadProfile(files[i], out profile))
                    _allRepairInfos.AddRange(profile.Data);
            }
        }

        private void InitialListBox()
        {

            if (_pnlList == null)
                _pnlList = new ucPageGrid<RepairInfo>();
            // The grid sits below the title bar and above the page indicator at y 705.
            _pnlList.Location = new Point(0, 120);
            _pnlList.Size = new Size(480, 600);
            _pnlList.ColumnCount = 2;
            _pnlList.RowCount = 5;

            _pnlList.OnItemClicked = new ucGenericPageGrid<RepairInfo, RepairInfo>.OnItemClickedHandler(item_Click);
            _pnlList.OnPageIndexChanged = new ucGenericPageGrid<RepairInfo, RepairInfo>.OnPageIndexChangedHandler(pnlList_PageIndexChanged);
            _pnlList.GetPageData = new ucGenericPageGrid<RepairInfo, RepairInfo>.GetPageDataHandler(pnlList_GetListPageData);
            _pnlList.OnDrawItem = new ucGenericPageGrid<RepairInfo, RepairInfo>.OnDrawItemHandler(pnlList_DrawItem);
            _pnlList.TotalItemCount = _allRepairInfos.Count;

            _pnlList.Parent = this;

            // Update GridPage
            this.pnlList_PageIndexChanged(_pnlList.CurrentPageIndex, _pnlList.TotalPageCount);
        }

        /// <summary>
        /// Splits the cell into three equal bands by integer division: brief info left-aligned with
        /// a 4-pixel inset, operator right-aligned, then the date in the caller's font. A 120-pixel
        /// cell gives bands at Top, Top+40 and Top+80. The font and brushes are created per call
        /// and disposed at the end.
        /// </summary>
        private void pnlList_DrawItem(Graphics g, RepairInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            int recHeight = itemRect.Height / 3;
            Font font = new Font("Arial", 14, FontStyle.Regular);
            Brush briefBrush = new SolidBrush(Color.Green);
            Brush operatorBrush = new SolidBrush(ThemesManager.Theme.MenuActiveBackClr);
            Brush dateBrush = new SolidBrush(ThemesManager.Theme.TitleBarForeClr);
           
            g.DrawString(obj.BriefInfo, font, briefBrush, new Rectangle(itemRect.Left + 4, itemRect.Top, itemRect.Width, recHeight), ucGenericPageList<string, string>.MiddleLeftFormat);
            g.DrawString(obj.Operator, font, operatorBrush, new Rectangle(itemRect.Left, itemRect.Top + recHeight, itemRect.Width, recHeight), ucGenericPageList<string, string>.MiddleRightFormat);
            // Formats a four-digit year, two-digit month and two-digit day joined by
            // DateTimeEx.DateSeparator.
            g.DrawString(obj.RepairDate.ToString("yyyy" + DateTimeEx.DateSeparator + "MM" + DateTimeEx.DateSeparator + "dd"), textFont, dateBrush, new Rectangle(itemRect.Left, itemRect.Top + recHeight * 2, itemRect.Width, recHeight), ucGenericPageList<string, string>.MiddleRightFormat);
          
            font.Dispose();
            briefBrush.Dispose();
            operatorBrush.Dispose();
            dateBrush.Dispose();
        }

        #region Form event handlers

        /// <summary>
        /// Returns the slice for one page: m is the first index and n the records left from there,
        /// capped at a page's size. With 23 records and 10 per page, page 2 gives m = 20, n = 3 and
        /// three items; page 0 gives ten. With no records, page 0 returns an empty list.
        /// </summary>
        private List<RepairInfo> pnlList_GetListPageData(int pageIndex)
        {
            int m = pageIndex * _pnlList.ItemsPerPage;
            int n = _allRepairInfos.Count - m;
            return _allRepairInfos.GetRange(m, n < _pnlList.ItemsPerPage ? n : _pnlList.ItemsPerPage);

        }

        private void pnlList_PageIndexChanged(int currentPage, int count)
        {
            pageIndicator.TotalPageNo = count;
            pageIndicator.SelectedPageIndex = currentPage;
            if (DeleteMode)
            {
                // Same arithmetic as the page slice; on the last page of 23 records this is 3. A
                // page with fewer checked items than this offers select-all, otherwise
                // unselect-all.
                int itemsOnPage = Math.Min(_allRepairInfos.Count - currentPage * _pnlList.ItemsPerPage, _pnlList.ItemsPerPage);
                if (_pnlList.GetCurrentPageSelectedCount(_pnlList.CurrentPageIndex) < itemsOnPage)
                {
                    _selectedAll = false;
                    btnLeft.Image = ImagesManager.File.SelectAll;
                }
                else
                {
                    _selectedAll = true;
                    btnLeft.Image = ImagesManager.File.UnSelectAll;
                }
            }
        }

        /// <summary>
        /// In delete mode a tap toggles the record in the selection, so Delete is enabled only
        /// while something is selected, and the title shows the running count. In browse mode it
        /// shows the record's repair content.
        /// </summary>
        void item_Click(RepairInfo info)
        {
            if (DeleteMode)
            {
                if (_selectedInfos.Exists(x => x.Id == info.Id))
                {
                    _selectedInfos.Remove(info);
                    if (_selectedInfos.Count == 0)
                    {
                        btnRight.Enabled = false;
                    }
                }
                else
                {
                    _selectedInfos.Add(info);
                    btnRight.Enabled = true;
                }

                titleBar.Title = StringsManager.GetString("Selected") + _selectedInfos.Count;
            }
            else// Show detail info 
            {
                GlobalPopupManager.ShowMessagePopup(info.RepairContent, StringsManager.GetString("Maintenance_RepairContent"), MessageBoxButtons.OK, MessageBoxIcon.Information);         
            }
        }

        private void btnLeft_Tapped(object sender, EventArgs e)
        {
            // In delete mode this flips selection of every item on the current page, both in the
            // grid's check marks and in _selectedInfos, adding only absent records and removing
            // only present ones. An empty page changes nothing.
            if (DeleteMode)
            {
                List<RepairInfo> currentPageItems = pnlList_GetListPageData(_pnlList.CurrentPageIndex);
                if (currentPageItems.Count > 0)
                {
                    _selectedAll = !_selectedAll;
                    btnLeft.Image = _selectedAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
                    _pnlList.CheckCurrentPageItems(_selectedAll);
                    for (int i = 0; i < currentPageItems.Count; i++)
                    {
                        if (_selectedAll)
                        {
                            if (!_selectedInfos.Exists(x => x.Id == currentPageItems[i].Id))
                                _selectedInfos.Add(currentPageItems[i]);
                        }
                        else
                        {
                            if (_selectedInfos.Exists(x => x.Id == currentPageItems[i].Id))
                                _selectedInfos.Remove(currentPageItems[i]);
                        }
                    }
                    btnRight.Enabled = (_selectedInfos.Count > 0);
                    titleBar.Title = StringsManager.GetString("Selected") + _selectedInfos.Count;
                }
            }
            else
            {
                // The setter clears the selection, so the next line always disables Delete until
                // an item is picked.
                DeleteMode = true;
                btnRight.Enabled = _selectedInfos.Count > 0;
            }
        }

        private void btnRight_Tapped(object sender, EventArgs e)
        {
            if (DeleteMode)
            {
                if (_selectedInfos.Count <= 0)
                    return;
                // Only on OK: each selected record is deleted from the file for its repair date,
                // then the list is reloaded and the grid recounted before leaving delete mode.
                if (SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToDeleteSelectedItems"), StringsManager.GetString("Services_Maintenance"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    foreach (RepairInfo info in _selectedInfos)
                    {
                        
                        TimeSpanJsonProfile<RepairInfo>.Delete(info, FOLDER, FILENAME, PeriodType.Year, info.RepairDate);
                    }
                    GetAllInfos();
                    _pnlList.TotalItemCount = _allRepairInfos.Count;
                    _pnlList.UpdateCurrentPage();
                    // Re-enabled because in browse mode this button is Add.
                    btnRight.Enabled = true;
                    DeleteMode = false;
                }
            }
            else
            {
                //Add item
                using (RepairInfoForm f = new RepairInfoForm())
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        // The new record is written to disk and the list reloaded from files
                        // rather than appended in memory, keeping the grid in file order.
                        TimeSpanJsonProfile<RepairInfo>.Add(f.Info, FOLDER, FILENAME, PeriodType.Year, f.Info.RepairDate);
                        GetAllInfos();
                        _pnlList.TotalItemCount = _allRepairInfos.Count;
                        _pnlList.UpdateCurrentPage();
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user type a one-based page number limited to 1..TotalPageCount and converts it
        /// to the grid's zero-based index; with three pages, entering 3 selects index 2.
        /// </summary>
        private void btnPage_Tapped(object sender, EventArgs e)
        {
            using (NumericBox nb = new NumericBox())
            {
                nb.Style = TextStyle.Integer;
                nb.LowLimit = 1;
                nb.HighLimit = _pnlList.TotalPageCount;
                nb.Value = _pnlList.CurrentPageIndex + 1;
                nb.Title = StringsManager.GetString("PageNumber");
                nb.RangeText = string.Format("({0}~{1})", (int)nb.LowLimit, (int)nb.HighLimit);
                if (nb.ShowDialog() == DialogResult.OK)
                {
                    int page = (int)nb.Value;
                    _pnlList.SetCurrentPage(page - 1);
                }
            }
        }

   
       /// <summary>
       /// Each assignment empties the selection and select-all flag, swaps both button images,
       /// switches the grid between multi-select and plain click style and redraws the page so old
       /// check marks disappear. The null check covers assignment before the grid is built.
       /// </summary>
       private bool DeleteMode
        {
            get
            {
                return _deleteMode;
            }
            set
            {
                _deleteMode = value;
                if (_deleteMode)
                {
                    btnLeft.Image = ImagesManager.BottomWhiteButton.AllSelect;
                    btnRight.Image = ImagesManager.File.File_Delete;
                    _selectedInfos.Clear();
                    _selectedAll = false;
                    if (_pnlList != null)
                    {
                        _pnlList.ItemStyle = ListItemStyle.MultiSelectClick;
                        _pnlList.UpdateCurrentPage();
                    }
                }
                else
                {
                    btnLeft.Image = ImagesManager.BottomWhiteButton.Delete;
                    btnRight.Image = ImagesManager.BottomWhiteButton.Add;
                    titleBar.Title = StringsManager.GetString("Maintenance_Record");
                    _selectedInfos.Clear();
                    _selectedAll = false;
                    if (_pnlList != null)
                    {
                        _pnlList.ItemStyle = ListItemStyle.Click;
                        _pnlList.UpdateCurrentPage();
                    }
                }
            }
        }

        /// <summary>
        /// In delete mode Back only returns to browse mode; otherwise setting DialogResult closes
        /// the form.
        /// </summary>
        private void BackButton_Tapped(object sender, EventArgs e)
        {
            // Exit Delete Mode
            if (DeleteMode)
            {
                DeleteMode = false;
                btnRight.Enabled = true;
                titleBar.Title = StringsManager.GetString("Maintenance_Record");
            }
            else
                this.DialogResult = DialogResult.OK;
        }
        #endregion

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        private ucButton btnRight;
        private ucButton btnLeft;
        private ucAutoPageIndicator pageIndicator;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a borderless 480x800 form: title bar near the top, page indicator above two
        /// half-width buttons along the bottom edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.btnRight = new ucButton();
            this.btnLeft = new ucButton();
            this.pageIndicator = new ucAutoPageIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.TabIndex = 0;
            // 
            // btnRight
            // 
            this.btnRight.CancelSelectedColor = false;
            this.btnRight.Location = new Point(240, 740);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new Size(240, 60);
            this.btnRight.TabIndex = 3;
            this.btnRight.TextHeight = 50;
            this.btnRight.TransParent = false;
            this.btnRight.Tapped += new EventHandler(this.btnRight_Tapped);
            // 
            // btnLeft
            // 
            this.btnLeft.CancelSelectedColor = false;
            this.btnLeft.Location = new Point(0, 740);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new Size(240, 60);
            this.btnLeft.TabIndex = 3;
            this.btnLeft.TextHeight = 50;
            this.btnLeft.TransParent = false;
            this.btnLeft.Tapped += new EventHandler(this.btnLeft_Tapped);
            // 
            // pageIndicator
            // 
            this.pageIndicator.Font = new Font("SimSun", 9F, FontStyle.Regular);
            this.pageIndicator.ForeColor = Color.FromArgb(200, 200, 200);
            this.pageIndicator.Location = new Point(85, 705);
            this.pageIndicator.Name = "pageIndicator";
            this.pageIndicator.SelectedPageIndex = 0;
            this.pageIndicator.Size = new Size(310, 35);
            this.pageIndicator.TabIndex = 2;
            this.pageIndicator.TotalPageNo = 1;
            // 
            // RepairInfoMgrForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.pageIndicator);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnRight);
            this.Controls.Add(this.btnLeft);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "RepairInfoMgrForm";
            this.Text = "RepairInfoForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
