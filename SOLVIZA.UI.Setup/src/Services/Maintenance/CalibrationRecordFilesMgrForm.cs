/*
 * Shows the files of one folder as a paged two-column grid, newest first; each file name encodes a
 * display name and a time. In normal mode, tapping a file opens it in a record viewer. In delete
 * mode, taps toggle selection, and the tools menu can select the current page or delete the
 * selection after confirmation. _fileInfos feeds both the page data and the item counts, so a
 * deletion reloads it from disk and then refreshes the grid total, the indicator and the current
 * page. The page indicator and the grid pass page changes to each other through callbacks.
 */
namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Components.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using XmasCE.Application.Core;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    public class CalibrationRecordFilesMgrForm : ucForm
    {
        private IContainer components = null;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private DeleteSettingMenu menu = new DeleteSettingMenu();
        /// <summary>
        /// Files ticked in delete mode. Membership is tested by file name, and SetDeleteMode
        /// empties the list on every mode change.
        /// </summary>
        private List<FileInfo> _selectedInfos = new List<FileInfo>();
        private List<FileInfo> _fileInfos = new List<FileInfo>();
        private ucAutoPageIndicator Indicator;
        private ucPageGrid<FileInfo> _pageList;
        /// <summary>
        /// One select-all flag shared across pages; it is reset on every mode change and after a
        /// delete.
        /// </summary>
        private bool _selectedAll = false;
        private bool _deleteMode = false;
        private string recordPath = string.Empty;
        private string _title = string.Empty;

        public CalibrationRecordFilesMgrForm(string title, string filesPath, CalibrationRole role)
        {
            this.InitializeComponent();
            this.SuspendLayout();
            this._title = title;
            this.titleBar.Title = title;
            // Read-only roles get a plain title bar with only the back button, so neither the
            // tools menu nor delete mode can be reached.
            if (role == CalibrationRole.ReadOnly)
            {
                this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TitleBar;
                // With DialogResult set to None, the left button does not close the form by
                // itself. Its handler first leaves delete mode, and cancels the form only when not
                // in delete mode.
                this.titleBar.LeftButton.DialogResult = DialogResult.None;
                this.titleBar.LeftButton.Tapped += new EventHandler(this.titleBar_LeftButton_Tapped);
            }
            else
            {
                this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TitleIconLeftRightBar;
                this.titleBar.LeftButton.DialogResult = DialogResult.None;
                this.titleBar.LeftButton.Tapped += new EventHandler(this.titleBar_LeftButton_Tapped);
                this.titleBar.RightButton.DialogResult = DialogResult.None;
                this.titleBar.RightButton.Tapped += new EventHandler(this.titleBar_RightButton_Tapped);
                this.titleBar.RightButton.Image = ImagesManager.MainScreen.Tools;
            }
            this.menu.MenuDeleteMode.ClickedHandler += new EventHandler(this.btnDeleteMode_Tapped);
            this.menu.MenuDelete.ClickedHandler += new EventHandler(this.btnDelete_Tapped);
            this.menu.MenuSelectAll.ClickedHandler += new EventHandler(this.btnSelecteAll_Tapped);
            this.recordPath = filesPath;
            // The order matters. The file list is loaded before the grid is set up because the
            // grid takes its item count from it. SetDeleteMode runs last, so it finds the grid in
            // place and sets the normal item style and title.
            this.GetAllInfos();
            this.InitialPageList();
            this.SetDeleteMode(false);
            this.ResumeLayout(false);
        }

        private void titleBar_LeftButton_Tapped(object sender, EventArgs e)
        {
            if (this.DeleteMode)
                this.SetDeleteMode(false);
            else
                base.DialogResult = DialogResult.Cancel;
        }

        private void titleBar_RightButton_Tapped(object sender, EventArgs e)
        {
            this.menu.Show(this.titleBar.RightButton, SOLVIZA.UI.Components.MenuPopupDirection.RightDown);
        }

        /// <summary>
        /// Carries page changes from the indicator to the grid; pnlList_PageIndexChanged carries
        /// them from the grid back to the indicator.
        /// </summary>
        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            this._pageList.SetCurrentPage(pageIndex);
        }

        private bool DeleteMode
        {
            get
            {
                return this._deleteMode;
            }
            set
            {
                this._deleteMode = value;
            }
        }

        private void lblPage_Tapped(object sender, EventArgs e)
        {
            // The number box accepts values from 1 to TotalPageCount and shows the current page
            // 1-based. The chosen value is converted back to a 0-based index for both the
            // indicator and the grid.
            using (SOLVIZA.UI.Components.NewNumericBox box = new SOLVIZA.UI.Components.NewNumericBox(1.0, (double)this._pageList.TotalPageCount, 0, null))
            {
                box.Title = StringsManager.GetString("PageNumber");
                box.Style = TextStyle.Integer;
                box.Value = (double)(this._pageList.CurrentPageIndex + 1);
                if (box.ShowDialog() == DialogResult.OK)
                {
                    int pageNumber = (int)box.Value;
                    this.Indicator.SelectedPageIndex = pageNumber - 1;
                    this._pageList.SetCurrentPage(pageNumber - 1);
                }
            }
        }

        /// <summary>
        /// A missing folder leaves the list empty, giving an empty grid. Files are sorted by
        /// creation time, newest first.
        /// </summary>
        private void GetAllInfos()
        {
            this._fileInfos.Clear();
            if (Directory.Exists(this.recordPath))
            {
                DirectoryInfo recordFolder = new DirectoryInfo(this.recordPath);
                this._fileInfos = (from x in recordFolder.GetFiles().ToList<FileInfo>()
                                   orderby x.CreationTime descending
                                   select x).ToList<FileInfo>();
            }
        }

        private void InitialPageList()
        {
            if (this._pageList == null)
            {
                this._pageList = new ucPageGrid<FileInfo>();
            }
            this._pageList.Location = new Point(0, 120);
            this._pageList.Size = new Size(480, 600);
            // Each page has five rows and two columns. The grid spans y 120 to 720, between the
            // title bar and the indicator at y 740.
            this._pageList.RowCount = 5;
            this._pageList.ColumnCount = 2;
            this._pageList.TopMargin = 6;
            this._pageList.BottomMargin = 0;
            this._pageList.LeftMargin = 0;
            this._pageList.RightMargin = 0;
            this._pageList.HorizonGap = 4;
            this._pageList.VerticalGap = 6;
            this._pageList.ItemBorder = false;
            this._pageList.IsRoundItem = true;
            this._pageList.OnItemClicked = delegate (FileInfo item)
            {
                if (this.DeleteMode)
                {
                    // In delete mode, a tap toggles the item in the selection, matching by file
                    // name, and the title shows the running count.
                    if (this._selectedInfos.Exists(x => x.Name == item.Name))
                    {
                        this._selectedInfos.Remove(item);
                    }
                    else
                    {
                        this._selectedInfos.Add(item);
                    }
                    this.titleBar.Title = $"{StringsManager.GetString("Selected")} {this._selectedInfos.Count.ToString()}";
                }
                else
                {
                    // Outside delete mode, the item is looked up by full path in the loaded list
                    // and shown in a modal RecordDisplayForm.
                    int index = this._fileInfos.FindIndex(x => x.FullName == item.FullName);
                    using (RecordDisplayForm form = new RecordDisplayForm(this._fileInfos[index].FullName))
                    {
                        form.ShowDialog();
                    }
                }
            };
            this._pageList.OnPageIndexChanged = delegate(int pageNo, int pages)
            {
                this.pnlList_PageIndexChanged(pageNo, pages);
            };
            this._pageList.GetPageData = delegate(int pageIndex) {
                return this.pnlList_GetListPageData(pageIndex);
            };
            this._pageList.OnDrawItem = delegate(Graphics g, FileInfo obj, Rectangle itemRect, Font textFont, Brush textBrush) {
                this.pnlList_DrawItem(g, obj, itemRect, textFont, textBrush);
            };
            // Setting the total item count lets the grid compute TotalPageCount. That value is
            // copied to the indicator before the indicator moves to the grid's current page.
            this._pageList.TotalItemCount = this._fileInfos.Count;
            this._pageList.Parent = this;
            this.Indicator.TotalPageNo = this._pageList.TotalPageCount;
            this.pnlList_PageIndexChanged(this._pageList.CurrentPageIndex, this._pageList.TotalPageCount);
        }

        /// <summary>
        /// Draws one cell: a folder icon at the left, the parsed name on the top half and the
        /// parsed time, formatted by DateTimeEx, on the bottom half. Both texts start 70 pixels in.
        /// Fonts and brushes are created on each call and disposed at the end.
        /// </summary>
        private void pnlList_DrawItem(Graphics g, FileInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            int halfHeight = itemRect.Height / 2;
            Font font = new Font("Arial", 16f, FontStyle.Regular);
            Font font2 = new Font("Arial", 14f, FontStyle.Regular);
            Brush defaultBrush = new SolidBrush(Color.White);
            Brush timeBrush = new SolidBrush(Color.White);

            Image folderSmall = ImagesManager.General.FolderSmall;
            if (folderSmall != null)
            {
                SOLVIZA.Windows.Forms.GraphicsHelper.DrawImageWithDefaultColorKey(g, folderSmall, new Rectangle(itemRect.Left + 10, itemRect.Top + 10, folderSmall.Width, folderSmall.Height), Alignment.MiddleLeft);

            }
            this.GetItemInfo(obj.Name, out string name, out string time);
            g.DrawString(name, font, defaultBrush, new Rectangle(itemRect.Left + 70, itemRect.Top, itemRect.Width - 70, halfHeight), ucGenericPageList<string, string>.MiddleLeftFormat);
            g.DrawString(XmasCE.Application.Core.DateTimeEx.ToDateTimeString(DateTime.Parse(time), " "), textFont, timeBrush, new Rectangle(itemRect.Left + 70, itemRect.Top + halfHeight, itemRect.Width - 70, halfHeight), ucGenericPageList<string, string>.MiddleLeftFormat);
            font.Dispose();
            font2.Dispose();
            defaultBrush.Dispose();
            timeBrush.Dispose();
        }

        /// <summary>
        /// Reads a length-prefixed file name: two digits giving the name length, then the name,
        /// then two digits giving the time length, then the time with underscores turned into
        /// colons. For "03abc0812_30_00", nameLength is 3 and name is "abc". The time length "08"
        /// is read at index 5, and the time "12_30_00" starting at index 7 becomes "12:30:00". A
        /// name that does not follow this form makes int.Parse or Substring throw.
        /// </summary>
        private void GetItemInfo(string fileName, out string name, out string time)
        {
            int nameLength = int.Parse(fileName.Substring(0, 2));
            name = fileName.Substring(2, nameLength);
            int timeLength = int.Parse(fileName.Substring(nameLength + 2, 2));
            time = fileName.Substring(nameLength + 4, timeLength).Replace('_', ':');
        }

        /// <summary>
        /// Returns one page of files, starting at pageIndex * ItemsPerPage and taking a full page
        /// or whatever remains. With 23 files and 10 items per page, page 2 starts at index 20 and
        /// returns 3 files.
        /// </summary>
        private List<FileInfo> pnlList_GetListPageData(int pageIndex)
        {
            int index = pageIndex * this._pageList.ItemsPerPage;
            int count = this._fileInfos.Count - index;
            return this._fileInfos.GetRange(index, (count < 0) ? 0 : ((count < this._pageList.ItemsPerPage) ? count : this._pageList.ItemsPerPage));
        }

        private void pnlList_PageIndexChanged(int currentPage, int count)
        {
            this.Indicator.SelectedPageIndex = currentPage;
        }

        /// <summary>
        /// Acts only on the items of the current page. It flips the shared flag, ticks or unticks
        /// those cells in the grid, and adds or removes them from the selection without duplicates.
        /// On an empty page only the title is refreshed.
        /// </summary>
        private void btnSelecteAll_Tapped(object sender, EventArgs e)
        {
            List<FileInfo> currentPageItems = this.pnlList_GetListPageData(this._pageList.CurrentPageIndex);
            if (currentPageItems.Count > 0)
            {
                this._selectedAll = !this._selectedAll;
                // The icon shows the next action: unselect after selecting, select-all otherwise.
                this.menu.MenuSelectAll.Image = this._selectedAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
                this._pageList.CheckCurrentPageItems(this._selectedAll);
                for (int i = 0; i < currentPageItems.Count; i++)
                {
                    if (this._selectedAll)
                    {
                        if (!this._selectedInfos.Exists(x => x.Name == currentPageItems[i].Name))
                        {
                            this._selectedInfos.Add(currentPageItems[i]);
                        }
                    }
                    else if (this._selectedInfos.Exists(x => x.Name == currentPageItems[i].Name))
                    {
                        this._selectedInfos.Remove(currentPageItems[i]);
                    }
                }
            }
            this.titleBar.Title = $"{StringsManager.GetString("Selected")} {this._selectedInfos.Count.ToString()}";
        }

        /// <summary>
        /// Acts only when something is selected and the user confirms. Selected files are deleted
        /// one by one, then the list is reloaded from disk and the grid count, indicator and
        /// current page are refreshed before leaving delete mode.
        /// </summary>
        private void btnDelete_Tapped(object sender, EventArgs e)
        {
            if (this._selectedInfos.Count > 0)
            {
                if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToDeleteSelectedItems"), StringsManager.GetString("Snapshot"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    foreach (FileInfo info in this._selectedInfos)
                    {
                        File.Delete(info.FullName);
                    }
                    this.GetAllInfos();
                    this._pageList.TotalItemCount = this._fileInfos.Count;
                    this.Indicator.TotalPageNo = this._pageList.TotalPageCount;
                    this.pnlList_PageIndexChanged(this._pageList.CurrentPageIndex, this._pageList.TotalPageCount);
                    this._pageList.Update();
                    this.SetDeleteMode(false);
                    this._selectedAll = false;
                }
            }
        }

        private void btnDeleteMode_Tapped(object sender, EventArgs e)
        {
            this.SetDeleteMode(true);
        }

        /// <summary>
        /// Switches both the menu and the grid between normal and delete mode. Each switch resets
        /// the select-all flag and its icon and empties the selection.
        /// </summary>
        private void SetDeleteMode(bool isDelete)
        {
            this.DeleteMode = isDelete;
            this.menu.ChangeMode(isDelete);
            this._selectedAll = false;
            this.menu.MenuSelectAll.Image = ImagesManager.BottomWhiteButton.AllSelect;
            if (isDelete)
            {
                // In delete mode the back button becomes a cancel button, and the title moves to
                // the right and shows the selection count.
                this.titleBar.Alignment = Alignment.VMiddle_HRight;
                this.titleBar.LeftButton.Image = ImagesManager.General.Cancel;
                this.titleBar.Title = $"{StringsManager.GetString("Selected")} {this._selectedInfos.Count.ToString()}";
                this._selectedInfos.Clear();
                if (this._pageList != null)
                {
                    this._pageList.ItemStyle = ListItemStyle.Single;
                    this._pageList.UpdateCurrentPage();
                }
            }
            else
            {
                // Leaving delete mode restores the original title, the back icon and the plain
                // item style.
                this.titleBar.Alignment = Alignment.VMiddle_HLeft;
                this.titleBar.Title = this._title;
                this.titleBar.LeftButton.Image = ImagesManager.General.Back;
                this._selectedInfos.Clear();
                if (this._pageList != null)
                {
                    this._pageList.ItemStyle = ListItemStyle.None;
                    this._pageList.UpdateCurrentPage();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for a borderless 480x800 form. The title bar sits at y 50, and the page
        /// indicator sits at (85, 740) with size 310x35. The indicator's page button opens the
        /// page-number box, and its page changes drive the grid.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.Indicator = new ucAutoPageIndicator();
            base.SuspendLayout();
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TitleLeftRightBar;
            this.titleBar.TabIndex = 1;
            this.Indicator.Location = new Point(0x55, 740);
            this.Indicator.Size = new Size(310, 0x23);
            this.Indicator.OnBtnPageTapped += new EventHandler(this.lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = new SOLVIZA.Windows.Forms.ucPageIndicator.OnPageIndexChangedHandler(this.IndicatorPageIndexChanged);
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.ClientSize = new Size(480, 800);
            base.Controls.Add(this.titleBar);
            base.Controls.Add(this.Indicator);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "CalibrationRecordFilesMgrForm";
            this.Text = "CalibrationRecordFilesMgrForm";
            base.ResumeLayout(false);
        }
    }
}
