/*
 * Lists the snapshot images found in the snapshots folder, newest first, in a paged grid of two
 * columns and five rows, and lets the user open one in a detail view or delete some or all of
 * them. Each image has a JSON header in a separate folder giving its display name and time.
 * GetAllInfos reads the image files, and GetFileInfos writes a header for any image that lacks
 * one, renaming that image to a new GUID. It then fills InfoDic, which the grid's draw callback
 * reads. UpdateResults repeats that read-then-header sequence and refreshes the grid, both after
 * deletions and when the snapshot entity reports a successful capture. The DeleteMode property
 * switches the bottom buttons and grid style between browsing and selecting, and clears the
 * selection each time.
 */
using SOLVIZA.Core;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.IO;
using XmasCE.OS;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Snapshot
{
    public partial class SnapshotMgrForm : ucForm
    {
        /// <summary>
        /// 当前是否处于删除模式
        /// </summary>
        private bool DeleteMode {
            // Reads the backing field only; all layout changes happen in the setter.
            get {
                return _deleteMode;
            }
            // Both branches clear _selectedInfos and reset _selectedAll, so entering or leaving
            // delete mode always starts with nothing selected. In delete mode the 480-wide delete
            // button shrinks to the middle 160 pixels, between select-all at x 0 and delete-all at
            // x 320.
            set {
                _deleteMode = value;
                if (_deleteMode) {
                    btnDelete.Size = new Size(160, 60);
                    btnDelete.Location = new Point(160, 740);
                    btnDelete.Image = ImagesManager.File.File_Delete;
                    btnSelecteAll.Visible = true;
                    btnDeleteAll.Visible = true;
                    _selectedAll = false;
                    btnSelecteAll.Image = ImagesManager.BottomWhiteButton.AllSelect;
                    _selectedInfos.Clear();
                    // The grid is null until InitialPageList runs, so the style switch is skipped
                    // if this runs before the grid is built.
                    if (_pnlList != null) {
                        _pnlList.ItemStyle = ListItemStyle.NoneStyle;
                        _pnlList.UpdateCurrentPage();
                    }
                    // Title shows the "Selected" label followed by the count, which is 0 here
                    // because the list was just cleared.
                    titleBar.Title = string.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
                } else {
                    btnDelete.Image = ImagesManager.BottomWhiteButton.Delete;
                    btnDelete.Size = new Size(480, 60);
                    btnDelete.Location = new Point(0, 740);
                    btnDelete.Visible = true;
                    _selectedAll = false;
                    btnSelecteAll.Visible = false;
                    btnDeleteAll.Visible = false;
                    _selectedInfos.Clear();
                    if (_pnlList != null) {
                        _pnlList.ItemStyle = ListItemStyle.FullOfItemStyle;
                        _pnlList.UpdateCurrentPage();
                    }
                    titleBar.Title = StringsManager.GetString("SnapshotResults");
                }
            }
        }
        /// <summary>
        /// Files ticked in delete mode, matched by file name rather than by object identity.
        /// </summary>
        private List<FileInfo> _selectedInfos = new List<FileInfo>();
        /// <summary>
        /// Image files in the snapshots folder, sorted by creation time with the newest first; the
        /// grid pages over this list.
        /// </summary>
        private List<FileInfo> _fileInfos = new List<FileInfo>();
        private ucPageGrid<FileInfo> _pnlList = null;
        private bool _selectedAll = false;
        /// <summary>
        /// Maps an image file name, extension included, to "name,time" taken from its header;
        /// GetItemInfo splits it on the comma.
        /// </summary>
        private Dictionary<string, string> InfoDic = new Dictionary<string, string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public SnapshotMgrForm()
        {
            // Setting DialogResult to None keeps a tap on the left title button from closing the
            // dialog by itself, so TopButton_Tapped can first leave delete mode.
            InitializeComponent();
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += new EventHandler(TopButton_Tapped);
            pageIndicator.OnBtnPageTapped += new EventHandler(btnPage_Tapped);
            pageIndicator.IndicatorPageChangeHander = new ucPageIndicator.OnPageIndexChangedHandler(IndicatorPageIndexChanged);
            Core.Snapshot.Entity.OnSnapshotStateChanged += new Core.Snapshot.OnSnapshotStateChangedEventHandler(Entity_OnSnapshotStateChanged);
            btnDeleteAll.Image = ImagesManager.BottomWhiteButton.File_Clear;
            this.SuspendLayout();

            // Order matters: the files must be read and their headers created or renamed before
            // the grid takes its item count from _fileInfos. DeleteMode is set only after the grid
            // exists, so that its item style is applied.
            GetAllInfos();
            GetFileInfos();
            InitialPageList();
            
            DeleteMode = false;

            this.ResumeLayout(false);
        }

        private bool _deleteMode = false;
        /// <summary>
        /// Rebuilds _fileInfos from the snapshots folder, creating the folder first if needed, so
        /// an empty list results rather than an exception.
        /// </summary>
        private void GetAllInfos()
        {
            _fileInfos.Clear();
            if (!System.IO.Directory.Exists(Core.FilePath.Snapshots))
                System.IO.Directory.CreateDirectory(Core.FilePath.Snapshots);
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Core.FilePath.Snapshots);
            FileInfo[] fileList = di.GetFiles();
            //为文件列表排序
            _fileInfos = fileList.ToList().OrderByDescending(x => x.CreationTime).ToList();
        }
        /// <summary>
        /// For each image, reads its header or creates one, and records the name and time in
        /// InfoDic. The header path uses the file name minus its last four characters, the
        /// extension. A missing header gets a new GUID, a "Snapshot" name and a time, and the image
        /// is renamed to that GUID. For example, with 3 files and one missing header, that file is
        /// named "Snapshot003".
        /// </summary>
        private void GetFileInfos()
        {
            InfoDic.Clear();
            // The counter starts at the file count and grows once per created header, so it both
            // numbers new names and signals whether any file was renamed.
            int i = _fileInfos.Count;
            foreach (FileInfo info in _fileInfos) {
                string name, time;
                string headerPath = string.Format(@"{0}/{1}.json", Core.FilePath.SnapshotHeaders, info.Name.Substring(0, info.Name.Length - 4));
                if (!File.Exists(headerPath)) {
                    if (!Directory.Exists(Core.FilePath.SnapshotHeaders))
                        Directory.CreateDirectory(Core.FilePath.SnapshotHeaders);
                    Guid ID = Guid.NewGuid();
                    string Name = "Snapshot" + (i++).ToString("000");
                    string Time;
                    // A file already named with a GUID has no time in its name, so the current
                    // time is used; otherwise the time is the text between the first 12 characters
                    // and the last four, with '_' turned into ':' and the space into 'T'.
                    if (IsGuidByArr(info.Name.Substring(0, info.Name.Length - 4)))
                        Time = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
                    else
                        Time = info.Name.Substring(12, info.Name.Length - 16).Replace('_', ':').Replace(' ', 'T');
                    Core.SnapshotHeader header = new Core.SnapshotHeader(ID, Name, Time);
                    //创建记录文件
                    string header_str = JsonConvert.SerializeObject(header);
                    StreamWriter headerfile = new StreamWriter(Core.FilePath.SnapshotHeaders + @"/" + ID.ToString() + ".json");
                    headerfile.Write(header_str);
                    headerfile.Close();
                    //重命名截图文件
                    File.Move(info.FullName, string.Format(@"{0}/{1}.png", Core.FilePath.Snapshots, ID.ToString()));
                    //保存记录
                    InfoDic.Add(ID.ToString() + ".png", string.Format("{0},{1}", Name, Time));
                    // InfoDic is keyed by the new GUID name, since the old FileInfo no longer
                    // matches a file on disk.
                    continue;
                } else {
                    StreamReader reader = new StreamReader(headerPath, Encoding.UTF8);
                    String strHeader = reader.ReadToEnd();   //读出JSON
                    reader.Close();                         //关闭
                    reader.Dispose();                       //释放
                    Core.SnapshotHeader header = JsonConvert.DeserializeObject<Core.SnapshotHeader>(strHeader);
                    // Here the existing file name is the key, because the file was not renamed.
                    InfoDic.Add(info.Name, string.Format("{0},{1}", header.Name, header.Time));
                }
            }
            // Renames leave _fileInfos holding stale names, so the folder is read again when any
            // header was created.
            if (i != _fileInfos.Count)
                GetAllInfos();
        }
        /// <summary>
        /// Returns true for a 36-character string made of exactly five dash-separated groups whose
        /// characters are all ASCII letters or digits. Group lengths are not checked.
        /// </summary>
        private bool IsGuidByArr(string strSrc)
        {
            if (string.IsNullOrEmpty(strSrc) || strSrc.Length != 36)
            {
                return false;
            }
            else
            {
                string[] items = strSrc.Split('-');
                if (items.Length != 5)
                {
                    return false;
                }
                for (int i = 0; i < items.Length; i++)
                {
                    for (int j = 0; j < items[i].Length; j++)
                    {
                        if ((items[i][j] < '0' || items[i][j] > '9') && (items[i][j] < 'A' || items[i][j] > 'Z') && (items[i][j] < 'a' || items[i][j] > 'z'))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Initial List
        /// </summary>
        private void InitialPageList()
        {
            //初始化列表
            if (_pnlList == null)
                _pnlList = new ucPageGrid<FileInfo>();

            // The grid sits below the title bar and above the page indicator at y 705.
            _pnlList.Location = new Point(0, 120);
            _pnlList.Size = new Size(480, 600);

            _pnlList.ColumnCount = 2;
            _pnlList.RowCount = 5;
            _pnlList.TopMargin = 15;
            _pnlList.LeftMargin = 15;
            _pnlList.VerticalGap = 10;
            _pnlList.HorizonGap = 10;
            _pnlList.RightMargin = 15;
            _pnlList.BottomMargin = 15;
            _pnlList.IsRoundItem = true;
            _pnlList.RoundDiameter = 15;
            // The grid pulls each page through GetPageData, draws items through OnDrawItem, and
            // reports clicks and page changes back to this form.
            _pnlList.OnItemClicked = item_Click;
            _pnlList.OnPageIndexChanged = pnlList_PageIndexChanged;
            _pnlList.GetPageData = pnlList_GetListPageData;
            _pnlList.OnDrawItem = pnlList_DrawItem;
            _pnlList.TotalItemCount = _fileInfos.Count;
            _pnlList.Parent = this;
            // The indicator is shown only when there is more than one page.
            pageIndicator.Visible = _pnlList.TotalPageCount > 1;
            pageIndicator.TotalPageNo = _pnlList.TotalPageCount;
            // Called directly once so the indicator and select-all button match the starting page.
            pnlList_PageIndexChanged(_pnlList.CurrentPageIndex, _pnlList.TotalPageCount);

        }
        /// <summary>
        /// Draws the snapshot icon at the top left, the name in the top half to the right of the
        /// icon, and the date and time across the bottom half. The font and brushes are created for
        /// each item and disposed at the end.
        /// </summary>
        private void pnlList_DrawItem(System.Drawing.Graphics g, FileInfo obj, System.Drawing.Rectangle itemRect, System.Drawing.Font textFont, System.Drawing.Brush textBrush)
        {
            string name, time;
            GetItemInfo(obj.Name, out name, out time);
            int tempHeight = itemRect.Height / 2;
            Font font = new Font("Arial", 16, FontStyle.Regular);
            Brush writeBrush = new SolidBrush(Color.White);
            Brush readBrush = new SolidBrush(Color.White);
            Image img = ImagesManager.Setup.DataManage_SnapshotIcon;
            if (img != null)
                GraphicsHelper.DrawImageWithDefaultColorKey(g, img, new Rectangle(itemRect.Left + 10, itemRect.Top + 10, img.Width, img.Height), Alignment.Left | Alignment.VCenter);
            g.DrawString(name, font, writeBrush, new Rectangle(itemRect.Left + 10 + img.Width + 10, itemRect.Top, itemRect.Width - img.Width, tempHeight), ucListBox.MiddleLeftFormat);
            // GetItemInfo has already replaced 'T' with a space, so DateTime.Parse receives text
            // such as "2020-01-02 03:04:05".
            g.DrawString(DateTimeEx.ToDateTimeString(DateTime.Parse(time), " "), font, readBrush, new Rectangle(itemRect.Left + 10, itemRect.Top + tempHeight, itemRect.Left + itemRect.Width, tempHeight), ucListBox.MiddleLeftFormat);
            font.Dispose();
            writeBrush.Dispose();
            readBrush.Dispose();
        }
        /// <summary>
        /// Get the pnlList's Page Data
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        private List<FileInfo> pnlList_GetListPageData(int pageIndex)
        {
            //计算需要搜索的起始下标
            int start = pageIndex * _pnlList.ItemsPerPage;
            // Items remaining from the start of the page, clamped below to 0 and above to one
            // page. For example, with 23 files and 10 items per page, page 2 starts at 20 and
            // returns 3 items.
            int count = _fileInfos.Count - start;
            pageIndicator.Visible = pageIndicator.TotalPageNo > 1;
            return _fileInfos.GetRange(start, count < 0 ? 0 : (count < _pnlList.ItemsPerPage ? count : _pnlList.ItemsPerPage));
        }
        /// <summary>
        /// pnlList's PageIndex Changed
        /// </summary>
        /// <param name="currentPage"></param>
        /// <param name="count"></param>
        private void pnlList_PageIndexChanged(int currentPage, int count)
        {
            // Keeps the indicator in step when the page changes from the grid side, then rechecks
            // the select-all state for the new page.
            pageIndicator.SelectedPageIndex = currentPage;
            JudgeBtnSelectAllState();
        }
        /// <summary>
        /// Only in delete mode: the button offers "unselect" when every item shown on the current
        /// page is checked. With 23 files and 10 per page, page 2 shows min(23 − 20, 10) = 3 items,
        /// so three checked items flip it.
        /// </summary>
        private void JudgeBtnSelectAllState()
        {
            if (DeleteMode) {
                int shownCount = Math.Min(_fileInfos.Count - _pnlList.CurrentPageIndex * _pnlList.ItemsPerPage, _pnlList.ItemsPerPage);
                if (_pnlList.GetCurrentPageSelectedCount(_pnlList.CurrentPageIndex) < shownCount) {
                    _selectedAll = false;
                    btnSelecteAll.Image = ImagesManager.BottomWhiteButton.AllSelect;
                } else {
                    _selectedAll = true;
                    btnSelecteAll.Image = ImagesManager.BottomWhiteButton.UnSelect;
                }
            }
        }

        /// <summary>
        /// In delete mode, a click toggles the file in the selection by name. Otherwise it opens
        /// the detail form at this file's index in the full list. When that form returns OK, the
        /// list is re-read, since files may have changed there.
        /// </summary>
        private void item_Click(FileInfo info)
        {
            if (DeleteMode) {
                if (_selectedInfos.Exists(x => x.Name == info.Name))
                    _selectedInfos.RemoveAll(x => x.Name == info.Name);
                else
                    _selectedInfos.Add(info);
                JudgeBtnSelectAllState();
                // Delete stays disabled until at least one item is selected, which is the state
                // btnDelete_Tapped leaves it in.
                btnDelete.Enabled = _selectedInfos.Count > 0;
                titleBar.Title = String.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
            } else {
                int index = _fileInfos.FindIndex(x => x.FullName == info.FullName);
                using (SnapShotDetailForm detail = new SnapShotDetailForm(_fileInfos, index, InfoDic)) {
                    DialogResult dr = detail.ShowDialog();
                    if (dr == DialogResult.OK) {
                        _pnlList.SuspendLayout();
                        UpdateResults();
                        _pnlList.ResumeLayout();
                    }
                }
            }
        }

        /// <summary>
        /// Get Item's Info(Data and name)
        /// </summary>
        /// <param name="str"></param>
        /// <param name="name"></param>
        /// <param name="time"></param>
        private void GetItemInfo(string str, out string name, out string time)
        {
            // Uses the header data from InfoDic when present. Otherwise it parses a
            // length-prefixed name: two digits give the length of a skipped part, and two more
            // digits give the length of the time. For example, "03xyz0412_3" gives 3, then "04" at
            // index 5, then time "12:3" from index 7. Any parse failure falls back to the generic
            // name and the current time.
            try {
                if (InfoDic.Keys.Contains(str)) {
                    string[] values = InfoDic[str].Split(',');
                    name = values[0];
                    time = values[1].Replace('T', ' ');
                    return;
                }
                int i = int.Parse(str.Substring(0, 2));
                name = StringsManager.GetString("Snapshot");
                int n = int.Parse(str.Substring(i + 2, 2));
                time = str.Substring(i + 4, n).Replace('_', ':');

            } catch (Exception) {
                name = StringsManager.GetString("Snapshot");
                time = DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// Same read, header and rename sequence as the constructor. The grid's count and page
        /// total are reset before redrawing, so pages shrink or grow with the folder.
        /// </summary>
        private void UpdateResults()
        {
            GetAllInfos();
            GetFileInfos();
            _pnlList.TotalItemCount = _fileInfos.Count;
            pageIndicator.TotalPageNo = _pnlList.TotalPageCount;
            _pnlList.UpdateCurrentPage();
        }
        /// <summary>
        /// Only successful captures trigger a refresh. The refresh is passed to
        /// UIHelper.UIThreadSafe with this form rather than run directly from the event.
        /// </summary>
        private void Entity_OnSnapshotStateChanged(bool succeed, string message, bool isSDC)
        {
            if (succeed)
                UIHelper.UIThreadSafe(this, delegate()
                {
                    UpdateResults();
                });
        }

        /// <summary>
        /// The left button first backs out of delete mode and re-enables Delete. Only outside
        /// delete mode does it close the form with Cancel.
        /// </summary>
        private void TopButton_Tapped(object sender, EventArgs e)
        {
            if (DeleteMode) {   //处于删除模式，回到编辑模式
                this.SuspendLayout();
                DeleteMode = false;
                btnDelete.Enabled = true;
                _pnlList.Update();
                this.ResumeLayout();
            } else {
                //不处于删除模式，取消删除，退回到主菜单
                this.DialogResult = DialogResult.Cancel;
            }
        }
        /// <summary>
        /// pnlList PageIndex Change's Handle
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="count"></param>
        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            // The indicator reports zero-based page indexes, which go straight to the grid.
            _pnlList.SetCurrentPage(pageIndex);
        }

        /// <summary>
        /// Set Current Page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPage_Tapped(object sender, EventArgs e)
        {
            // The numeric box works in one-based page numbers from 1 to the page total, so the
            // value is shifted by one each way.
            using (NewNumericBox nb = new NewNumericBox(1, _pnlList.TotalPageCount)) {
                nb.Style = TextStyle.Integer;
                nb.Value = _pnlList.CurrentPageIndex + 1;
                nb.Title = StringsManager.GetString("PageNumber");
                DialogResult dr = nb.ShowDialog();
                if (dr == DialogResult.OK) {
                    int index = (int)(nb.Value);
                    _pnlList.SetCurrentPage(index - 1);
                }
            }
        }

        /// <summary>
        /// BtnDelete Tapped Handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Tapped(object sender, EventArgs e)
        {
            // The first tap only enters delete mode, with Delete disabled until something is
            // picked. A later tap, with a selection and confirmation, removes each selected image
            // and its header, then refreshes and leaves delete mode.
            if (DeleteMode) {
                if (_selectedInfos.Count > 0) {
                    if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToDeleteSelectedItems"), StringsManager.GetString("Snapshot"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK) {
                        foreach (var info in _selectedInfos) {
                            // The header is named like the image minus its four-character
                            // extension. It is deleted only if present, while the image is always
                            // deleted.
                            string headerPath = string.Format(@"{0}/{1}.json", Core.FilePath.SnapshotHeaders, info.Name.Substring(0, info.Name.Length - 4));
                            if (File.Exists(headerPath)) { 
                                File.Delete(headerPath);
                            }
                            File.Delete(info.FullName);
                        }
                        UpdateResults();
                        DeleteMode = false;
                    }
                }
            } else {
                btnDelete.Enabled = false;
                DeleteMode = true;
            }
        }
        /// <summary>
        /// 删除所有数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteAll_Tapped(object sender, EventArgs e)
        {
            // After confirmation, removes the whole snapshots folder and recreates it empty. The
            // header folder is only made sure to exist; its files are not deleted here.
            if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToDeleteAllItems"), StringsManager.GetString("DataLogger"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK) {
                DirectoryInfo di = new DirectoryInfo(Core.FilePath.Snapshots);
                di.Delete(true);
                if (!Directory.Exists(Core.FilePath.Snapshots))
                    Directory.CreateDirectory(Core.FilePath.Snapshots);
                if (!Directory.Exists(Core.FilePath.SnapshotHeaders))
                    Directory.CreateDirectory(Core.FilePath.SnapshotHeaders);
                //更新界面
                UpdateResults();
                DeleteMode = false;
                btnDelete.Enabled = true;
            }
        }
        /// <summary>
        /// 全选/取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelecteAll_Tapped(object sender, EventArgs e)
        {
            // Works on the current page only: it toggles the state, checks or unchecks every item
            // on that page, and adds or removes those files from _selectedInfos by name.
            // Selections on other pages are kept. Nothing happens when the page is empty.
            var currentPageItems = pnlList_GetListPageData(_pnlList.CurrentPageIndex);
            if (currentPageItems.Count > 0) {
                _selectedAll = !_selectedAll;
                btnSelecteAll.Image = _selectedAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
                _pnlList.CheckCurrentPageItems(_selectedAll);
                // Delete enablement follows the grid's own checked items, not _selectedInfos.
                btnDelete.Enabled = _pnlList.GetCheckedValues().Count() > 0;
                for (int i = 0; i < currentPageItems.Count; i++) {
                    if (_selectedAll) {
                        if (!_selectedInfos.Exists(x => x.Name == currentPageItems[i].Name))
                            _selectedInfos.Add(currentPageItems[i]);
                    } else {
                        if (_selectedInfos.Exists(x => x.Name == currentPageItems[i].Name))
                            _selectedInfos.RemoveAll(x => x.Name == currentPageItems[i].Name);
                    }
                }
                titleBar.Title = String.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribes so the snapshot entity's event no longer holds this form or triggers
            // refreshes after it closes.
            Core.Snapshot.Entity.OnSnapshotStateChanged -= Entity_OnSnapshotStateChanged;
            base.OnClosed(e);
        }
    }
}
