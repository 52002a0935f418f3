/*
 * Shows the stored HART offline upload files as a card list, two cards per page, with All, Device
 * and User tabs, and lets the user open, create or delete them. The constructor loads a map from
 * each file record to its file path. It keeps every record in infos and the current tab's subset
 * in Filteredinfos, and wires a page grid and a page indicator that mirror each other's page
 * index. Tapping a card either toggles its selection in delete mode or parses its device identity
 * and raises the offline event. Creating a file goes through a child form that receives the same
 * handlers, and OnActivated reloads the list when that side reports a file update. DeleteMode is
 * the shared switch that rearranges the bottom buttons, the card style and the title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using SDCModule;
using SOLVIZA.Core;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.SDCControls.Forms;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using XmasCE.OS;

namespace SOLVIZA.SDC.UI
{

    /// <summary>
    /// Fixed 480x800 layout; the constructor finishes wiring the controls after InitializeComponent
    /// has created them.
    /// </summary>
    public class HartOfflineForm : ucForm
    {
        #region Private Members

        /// <summary>
        /// Last page index shown on the All tab, stored by remenberIndex and restored by
        /// liAll_Tapped.
        /// </summary>
        private int allIndex;

        /// <summary>
        /// Last page index shown on the Device tab, restored by liDevice_Tapped.
        /// </summary>
        private int deviceIndex;
        #endregion

        #region Public Event
        /// <summary>
        /// Backing delegate for OpenOnlineFormEvent; this form never raises it and only forwards it
        /// to the creation form in liNew_Tapped.
        /// </summary>
        private OpenOnlineFormHandler openOnlineFormHandler = null;
        public event OpenOnlineFormHandler OpenOnlineFormEvent
        {
            add { openOnlineFormHandler += value; }
            remove { openOnlineFormHandler -= value; }
        }

        /// <summary>
        /// Backing delegate for OpenOfflineFormEvent; OnItemClicked raises it with a parsed
        /// DeviceIdentity, and while it is null a tapped card only sets the upload path and mode.
        /// </summary>
        private OpenOfflineFormHandler openOfflineFormHandler = null;
        public event OpenOfflineFormHandler OpenOfflineFormEvent
        {
            add { openOfflineFormHandler += value; }
            remove { openOfflineFormHandler -= value; }
        }
        #endregion

        #region Private UI Members

        private ucTitleBar titleBar;
        private ucRadioButton liAll;
        private ucRadioButton liDevice;
        private ucRadioButton liCustom;
        private ucButton btnNew;
        private ucButton btnDelete;
        private ucButton btnSelectAll;
        private ucButton btnDeletetAll;

        /// <summary>
        /// Drawn by DrawItems and fed page slices of Filteredinfos through GetPageData.
        /// </summary>
        private ucPageGrid<UploadVarFileInfo> pageGrid = null;
        /// <summary>
        /// Every loaded record, ordered descending by time; the tab filters are rebuilt from this
        /// list.
        /// </summary>
        List<UploadVarFileInfo> infos = null;
        /// <summary>
        /// Records of the checked tab; page counts, paging and Delete All all work on this list.
        /// </summary>
        List<UploadVarFileInfo> Filteredinfos = null;
        /// <summary>
        /// Records picked in delete mode; each DeleteMode change and each tab switch clears it.
        /// </summary>
        List<UploadVarFileInfo> _selectedInfos = null;
        /// <summary>
        /// Maps each record to the file path that the delete handlers remove; may be null when
        /// nothing was loaded.
        /// </summary>
        private Dictionary<UploadVarFileInfo, string> infosDic = null;
        private bool _selectAll = false;
        /// <summary>
        /// Last page index shown on the User tab, restored by liCustom_Tapped.
        /// </summary>
        private int userIndex = 0;
        /// <summary>
        /// Set only while a tab switch resets the grid page, so OnPageIndexChanged clears the
        /// selection instead of syncing the indicator.
        /// </summary>
        private bool ForbidFlag = false;
        private ucAutoPageNewIndicator Indicator = null;

        /// <summary>
        /// Set once a child form has been opened from here, so OnActivated knows a reload may be
        /// due.
        /// </summary>
        private bool refreshListFlag = false;

        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructor

        public HartOfflineForm()
        {
            // Must run first, because every control used below is created there.
            this.InitializeComponent();

            //init controls
            titleBar.Title = StringsManager.GetString("SDC_HART_Offline");
            // None stops the back button from closing the dialog by itself, so LeftButton_Tapped
            // can leave delete mode first.
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += new EventHandler(LeftButton_Tapped);
            titleBar.HomeButton.Image = ImagesManager.General.HartHome;

            liAll.Text = StringsManager.GetString("SDC_All_UploadFile");
            liAll.Tapped += new EventHandler(liAll_Tapped);
            liDevice.Text = StringsManager.GetString("SDC_Device_UploadFile");
            liDevice.Tapped += new EventHandler(liDevice_Tapped);
            liCustom.Text = StringsManager.GetString("SDC_User_UploadFile");
            liCustom.Tapped += new EventHandler(liCustom_Tapped);

            btnNew.Image = ImagesManager.BottomWhiteButton.Add;
            btnNew.Tapped += new EventHandler(liNew_Tapped);

            btnDelete.Image = ImagesManager.BottomWhiteButton.Delete;
            btnDelete.Tapped += new EventHandler(liDelete_Tapped);

            btnSelectAll.Tapped += new EventHandler(btnSelectAll_Tapped);
            btnSelectAll.Image = _selectAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;

            btnDeletetAll.Tapped += new EventHandler(btnDeleteAll_Tapped);
            btnDeletetAll.Image = ImagesManager.BottomWhiteButton.File_Clear;

            liAll.Checked = true;

            infosDic = SDCUploadVarMenuSupport.GetUploadFileInfoList();
            infos = new List<UploadVarFileInfo>();
            // A null map leaves the list empty; otherwise the records are copied in with the
            // highest time value first.
            if (infosDic != null)
                infos.AddRange(infosDic.Keys.OrderByDescending(i => i.time));
            Filteredinfos = new List<UploadVarFileInfo>(infos);
            // Starts as a copy of every record, but entering delete mode clears it before any
            // selection is made.
            _selectedInfos = new List<UploadVarFileInfo>(infos);

            pageGrid = new ucPageGrid<UploadVarFileInfo>();
            Indicator = new ucAutoPageNewIndicator();
            Indicator.Parent = this;
            Indicator.Size = new Size(480, 50);
            Indicator.Location = new Point(0, 680);
            Indicator.SelectedPageIndex = 0;
            // Two cards per page (one column, two rows), so the count rounds up: 5 records give (5
            // + 1) / 2 = 3 pages, and 0 records give 0 with the indicator hidden.
            Indicator.TotalPageNo = (Filteredinfos.Count + 1) / 2;
            Indicator.OnBtnPageTapped += new EventHandler(this.lblPage_Tapped);
            // Page changes made on the indicator are pushed to the grid through
            // IndicatorPageIndexChanged.
            Indicator.IndicatorPageChangeHander = this.IndicatorPageIndexChanged;
            Indicator.Visible = Filteredinfos.Count > 0;

            pageGrid.ItemBorder = false;
            pageGrid.IsRoundItem = true;
            pageGrid.TopMargin = 20;
            pageGrid.BottomMargin = 20;
            pageGrid.Location = new Point(0, 190);
            pageGrid.Size = new Size(480, 480);
            pageGrid.VerticalGap = 20;
            pageGrid.LeftMargin = 15;
            pageGrid.RightMargin = 15;
            pageGrid.ColumnCount = 1;
            pageGrid.RowCount = 2;
            pageGrid.Parent = this;
            pageGrid.ItemBorder = true;
            pageGrid.TotalItemCount = Filteredinfos.Count;
            pageGrid.RoundItemButtonBackColor = Color.FromArgb(0x212121);
            pageGrid.ItemStyle = ListItemStyle.tdesc;
            pageGrid.OnDrawItem = new ucGenericPageGrid<UploadVarFileInfo, UploadVarFileInfo>.OnDrawItemHandler(DrawItems);
            pageGrid.OnItemClicked = new ucGenericPageGrid<UploadVarFileInfo, UploadVarFileInfo>.OnItemClickedHandler(this.OnItemClicked);
            pageGrid.OnPageIndexChanged = new ucGenericPageGrid<UploadVarFileInfo, UploadVarFileInfo>.OnPageIndexChangedHandler(OnPageIndexChanged);
            // The grid pulls each page from Filteredinfos through GetPageData, so after
            // Filteredinfos is replaced it shows the new list only once TotalItemCount and
            // UpdateCurrentPage are refreshed.
            pageGrid.GetPageData = new ucGenericPageGrid<UploadVarFileInfo, UploadVarFileInfo>.GetPageDataHandler(GetPageData);
        }

        /// <summary>
        /// Indicator-to-grid sync; the opposite direction goes through OnPageIndexChanged.
        /// </summary>
        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            this.pageGrid.SetCurrentPage(pageIndex);
            this.remenberIndex(pageIndex);
        }

        /// <summary>
        /// Saves the page under whichever tab is checked so each tab reopens on its last page; any
        /// state other than All or Device counts as User.
        /// </summary>
        private void remenberIndex(int pageIndex)
        {
            if (liAll.Checked)
            {
                this.allIndex = pageIndex;
            }
            else if (liDevice.Checked)
            {
                this.deviceIndex = pageIndex;
            }
            else
            {
                this.userIndex = pageIndex;
            }
        }

        private void lblPage_Tapped(object sender, EventArgs e)
        {
            // Accepts 1 up to the page count; with 3 records that is 1 or 2.
            using (NewNumericBox num = new NewNumericBox(1, (Filteredinfos.Count + 1) / 2))
            {
                num.Title = StringsManager.GetString("PageNumber");
                num.Style = TextStyle.All;
                num.Value = this.pageGrid.SelectedIndex + 1;
                if (num.ShowDialog() == DialogResult.OK)
                {
                    // Converts the 1-based entry to the 0-based index used by the indicator, the
                    // grid and the stored tab index; entering 2 selects index 1.
                    int no = (int)num.Value;
                    this.Indicator.SelectedPageIndex = no - 1;
                    this.pageGrid.SetCurrentPage(no - 1);
                    this.remenberIndex(no - 1);
                }
            }
        }

        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            // In delete mode the back button only returns to normal mode; outside it, the button
            // closes the form with Cancel.
            if (DeleteMode)
            {
                SuspendLayout();
                DeleteMode = false;
                pageGrid.Update();
                ResumeLayout();
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            // Select-all acts on the current page only; on an empty page nothing changes, not even
            // the toggle.
            List<UploadVarFileInfo> pageData = GetPageData(pageGrid.CurrentPageIndex);
            if (pageData.Count > 0)
            {
                _selectAll = !_selectAll;
                btnSelectAll.Image = _selectAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
                pageGrid.CheckCurrentPageItems(_selectAll);

                // Adds or removes each item on this page without duplicates, so items picked on
                // other pages stay selected.
                for (int i = 0; i < pageData.Count; i++)
                {
                    if (_selectAll)
                    {
                        if (!_selectedInfos.Contains(pageData[i])) _selectedInfos.Add(pageData[i]);
                    }
                    else
                    {
                        if (_selectedInfos.Contains(pageData[i])) _selectedInfos.Remove(pageData[i]);
                    }
                }

                // Delete stays disabled until at least one record is selected.
                if (_selectedInfos.Count == 0) btnDelete.Enabled = false;
                else btnDelete.Enabled = true;
                // The title shows the selection count, e.g. the Selected text followed by 3.
                titleBar.Title = string.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
            }
        }

        private void btnDeleteAll_Tapped(object sender, EventArgs e)
        {
            // With nothing on the current tab the prompt is not shown.
            if (Filteredinfos.Count == 0) return;

            string deleteString = StringsManager.GetString("Delete");
            // Language names containing zh get no space between the verb and the tab name; others
            // read as Delete, a space, the tab name and a question mark.
            if (!Helper.GetHARTCommunicatorLanguageName().Contains("zh"))
            {
                deleteString += " ";
            }
            if (liAll.Checked)
            {
                deleteString += StringsManager.GetString("SDC_All_UploadFile");
            }
            else if (liDevice.Checked)
            {
                deleteString += StringsManager.GetString("SDC_Device_UploadFile");
            }
            else
            {
                deleteString += StringsManager.GetString("SDC_User_UploadFile");
            }
            deleteString += "?";
            if (GlobalPopupManager.ShowMessagePopup(deleteString, StringsManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                if (Filteredinfos.Count > 0)
                {
                    btnDelete.Enabled = false;
                    for (int i = 0; i < Filteredinfos.Count; i++)
                    {
                        // Each filtered record's path comes from infosDic; a path whose file no
                        // longer exists is skipped.
                        string path = infosDic[Filteredinfos[i]];
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }

                    // Drops the deleted records from the full list as well, so switching tabs does
                    // not bring them back.
                    infos.RemoveAll(i => Filteredinfos.Contains(i));
                    Filteredinfos.Clear();
                    this.pageGrid.TotalItemCount = this.Filteredinfos.Count;
                    this.pageGrid.UpdateCurrentPage();
                    Indicator.Visible = false;
                    DeleteMode = false;
                }
            }
        }

         /// <summary>
         /// Draws one card in five rows: name and type in row 0, time in row 1, device info in row
         /// 2 and notes across rows 3 and 4. Each font and brush it creates is disposed before it
         /// returns.
         /// </summary>
         private void DrawItems(Graphics g, UploadVarFileInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            int gap = 10;      
            // Five equal rows and four 10-pixel gaps: a 200-pixel card gives (200 - 40) / 5 =
            // 32-pixel rows.
            int cellHeight = (itemRect.Height - gap * 4) / 5;          
            
            Font boldFont = new Font(textFont.Name, 20, textFont.Style);
            Font bigFont = new Font(textFont.Name, 22, textFont.Style);

            // The name row ends 150 pixels short of the right edge to leave room for the type
            // label.
            Rectangle titleRect = new Rectangle(itemRect.Left + 5, itemRect.Top, itemRect.Width - 150, cellHeight);
            Rectangle notesRect = new Rectangle(itemRect.Left + 5, itemRect.Top + cellHeight * 3 + gap * 3, itemRect.Width - 10, cellHeight);
            string notesStr = obj.notes;
            Size notesSize = Native.MeasureString(Handle, notesStr, notesRect, textFont);          
            Font notesFont = boldFont;
            Brush notesBrush = new SolidBrush(Color.Gray);
            // The width of "A" serves as an average character width for estimating how much room
            // the note needs.
            Size letterSize = Native.MeasureString(Handle, "A", notesRect, textFont);            

            // If even half the note is estimated to be wider than the row, the note is split at
            // its midpoint, with the first half taking the extra character of an odd length (7
            // characters become 4 + 3), and the font is shrunk.
            if (letterSize.Width * notesStr.Length / 2 > notesRect.Width)
            {
                //draw two line note     
                string firstLine = notesStr.Substring(0, (notesStr.Length + 1) / 2);
                notesSize = Native.MeasureString(Handle, firstLine, notesRect, textFont);

                // Drops one point at a time until the first half fits the row width and half the
                // row height; at 12 points the loop stops and the text is drawn at that size
                // whether it fits or not.
                while ((notesSize.Width > notesRect.Width || notesSize.Height > notesRect.Height/2) && boldFont.Size > 12)  //font too big to shrink if firstline height < 10 long line don't display in ds300 loop forever
                {
                    boldFont = new Font(boldFont.Name, boldFont.Size-1, boldFont.Style);
                    notesSize = Native.MeasureString(Handle, firstLine, notesRect, boldFont);
                    // Disposes the font being replaced; the final one is disposed at the end
                    // through notesFont.
                    notesFont.Dispose();
                    notesFont = boldFont;
                }

                StringFormat sf = new StringFormat();
                // NoWrap keeps each half in its own row.
                sf.FormatFlags = StringFormatFlags.NoWrap;
                sf.LineAlignment = StringAlignment.Near;
                g.DrawString(firstLine, boldFont, notesBrush, new RectangleF(itemRect.Left + 5, itemRect.Top + cellHeight * 3 + gap * 3, itemRect.Width - 10, cellHeight), sf);
                string lastLine = notesStr.Substring((notesStr.Length + 1) / 2);
                g.DrawString(lastLine, boldFont, notesBrush, new RectangleF(itemRect.Left + 5, itemRect.Top + cellHeight * 4 + gap * 4, itemRect.Width - 10, cellHeight), sf);
                sf.Dispose();
            }
            else if (letterSize.Width * notesStr.Length > notesRect.Width)
            {               
                //wrap line according to character              
                int length = notesRect.Width/letterSize.Width;
                //draw two line note     
                string firstLine = notesStr.Substring(0, length);              

                StringFormat sf = new StringFormat();
                sf.FormatFlags = StringFormatFlags.NoWrap;
                sf.LineAlignment = StringAlignment.Near;
                g.DrawString(firstLine, boldFont, notesBrush, new RectangleF(itemRect.Left + 5, itemRect.Top + cellHeight * 3 + gap * 3, itemRect.Width - 10, cellHeight), sf);
                string lastLine = notesStr.Substring(length);                
                g.DrawString(lastLine, boldFont, notesBrush, new RectangleF(itemRect.Left + 5, itemRect.Top + cellHeight * 4 + gap * 4, itemRect.Width - 10, cellHeight), sf);
                sf.Dispose();
            }
            else
            {
                // A short note is drawn on one line at the starting 20-point size.
                g.DrawString(obj.notes, boldFont, notesBrush, new RectangleF(itemRect.Left + 5, itemRect.Top + cellHeight * 3 + gap * 3, itemRect.Width - 10, cellHeight));
            }

            int horFormat = 16;
            // These flags are shared by the name, device-info and time texts below.
            horFormat |= 0X04;

            Native.DrawText(g, obj.name, bigFont, Color.White, titleRect, horFormat);
            // Device info in row 2, converted to display text by SDCUploadVarMenuSupport.
            Native.DrawText(g, SDCUploadVarMenuSupport.GeDDInfoDisplayString(obj.ddInfo), bigFont, Color.Gray,
                new Rectangle(itemRect.Left + 5, itemRect.Top + (cellHeight + gap) * 2, itemRect.Width - 60, cellHeight), horFormat);
            // Time in row 1, drawn as stored in the record.
            Native.DrawText(g, obj.time, bigFont, Color.Gray,
                new Rectangle(itemRect.Left + 5, itemRect.Top + cellHeight + gap, itemRect.Width - 60, cellHeight), horFormat);

            int horLeftFormat = 6;
            // The type label sits in the top right of the card: at Right - 150 while the grid
            // style is none (delete mode) and 50 pixels further right in any other style.
            Native.DrawText(g, obj.type, bigFont, Color.Blue, 
                new Rectangle(itemRect.Right - 150 + (pageGrid.ItemStyle == ListItemStyle.none ? 0 : 50),
                itemRect.Top, 100, cellHeight), horLeftFormat);

            notesFont.Dispose();
            notesBrush.Dispose();
            bigFont.Dispose();
        }

        /// <summary>
        /// Called by the grid on a card tap; what happens depends on DeleteMode.
        /// </summary>
        private void OnItemClicked(UploadVarFileInfo info)
        {
            if (DeleteMode)
            {
                // In delete mode a tap toggles the record in the selection, and Delete and the
                // title follow the new count.
                if (_selectedInfos.Contains(info)) _selectedInfos.Remove(info);
                else  _selectedInfos.Add(info);
                if (_selectedInfos.Count == 0) btnDelete.Enabled = false;
                else btnDelete.Enabled = true;
                titleBar.Title = string.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
            }
            else
            {
                // Outside delete mode the record's file name and the HartOffline mode are placed
                // in the shared SDCInstance before any handler runs.
                var ddfilePath = SDCUploadVarMenuSupport.GetUploadVarFileName(info);
                SDCModule.SDCModule.SDCInstance.UploadFileNamePath = ddfilePath;
                SDCModule.SDCModule.SDCInstance.UploadVarMenuMode = UploadVarMenuMode.HartOffline;

                if (openOfflineFormHandler != null)
                {                  
                    LogHelper.WriteInfo(GetType(), "ddfilePath:" + SDCModule.SDCModule.SDCInstance.UploadFileNamePath);

                    // ddInfo is read as three hex fields split by underscores. For example,
                    // 26_1234_02 gives manufacturer 0x26 = 38, device type 0x1234 = 4660 and
                    // device revision 2. Any other field count opens nothing.
                    var idStr = info.ddInfo.Split('_');
                    if (idStr.Length == 3)
                    {
                        DeviceIdentity identity = new DeviceIdentity();
                        identity.wManufacturer = Convert.ToUInt16(idStr[0], 16);
                        identity.wDeviceType = Convert.ToUInt16(idStr[1], 16);
                        // Device types up to 255 get universal revision 5 and larger ones get 7,
                        // so 4660 in the example gets 7.
                        if (identity.wDeviceType <= 255) identity.cUniversalRev = 5;
                        else identity.cUniversalRev = 7;                        
                        identity.cDeviceRev = Convert.ToByte(idStr[2], 16);
                        SDCModule.SDCModule.SDCInstance.SendUploadVarFlag = 0;
                        SDCModule.SDCModule.SDCInstance.DeviceEditMode = DeviceEditMode.Offline;
                        // Cleared before the handler runs, so OnActivated reloads only if the
                        // opened side sets it again; refreshListFlag records that something was
                        // opened from here.
                        UploadVarDataInfoForm.HartOfflineFileUpdateFlag = false;
                        openOfflineFormHandler(identity);
                        refreshListFlag = true;
                    }
                }
            }
        }

        /// <summary>
        /// A grid page change updates the indicator and the stored tab index; while ForbidFlag is
        /// set during a tab switch, it only clears the selection.
        /// </summary>
        private void OnPageIndexChanged(int currentPageIndex, int Count)
        {
            if (!this.ForbidFlag)
            {
                this.Indicator.SelectedPageIndex = currentPageIndex;
                this.pageGrid.SetCurrentPage(currentPageIndex);
                this.remenberIndex(currentPageIndex);
                if (DeleteMode)
                {
                    List<UploadVarFileInfo> pageData = this.pageGrid.GetPageData(this.pageGrid.CurrentPageIndex);
                    // Select-all shows as active when every card on the new page is already
                    // selected; All is true on an empty page, which shows the unselect image.
                    this._selectAll = pageData.All(i => _selectedInfos.Contains(i));
                    btnSelectAll.Image = _selectAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
                }
            }
            else
            {
                _selectedInfos.Clear();
            }
        }

        /// <summary>
        /// Returns at most one page of Filteredinfos. With 5 records and 2 per page, index 2 gives
        /// start 4 and 1 item, while index 3 gives start 6, a count clamped from -1 to 0 and a
        /// start clamped to 5, which is an empty slice rather than an exception.
        /// </summary>
        private List<UploadVarFileInfo> GetPageData(int pageIndex)
        {
            int start = pageIndex * pageGrid.ItemsPerPage;
            int itemCount = Filteredinfos.Count - start;

            return this.Filteredinfos.GetRange(Math.Min(start, Filteredinfos.Count), itemCount > pageGrid.ItemsPerPage ? pageGrid.ItemsPerPage : itemCount < 0 ? 0:itemCount);
        }

        /// <summary>
        /// Switches to the User tab: rebuilds the filter, restores the tab's stored page, then
        /// resets selection and select-all. ForbidFlag covers only the page reset, so any page
        /// callback raised by it clears the selection instead of overwriting userIndex.
        /// </summary>
        private void liCustom_Tapped(object sender, EventArgs e)
        {
            ForbidFlag = true;
            liCustom.Checked = true;
            // Matches the type field exactly against "User".
            Filteredinfos = new List<UploadVarFileInfo>(infos.Where(i => i.type == "User"));
            Indicator.TotalPageNo = (Filteredinfos.Count + 1) / 2;
            Indicator.SelectedPageIndex = userIndex;
            Indicator.Visible = Filteredinfos.Count > 0;
            pageGrid.TotalItemCount = Filteredinfos.Count;
            pageGrid.CurrentPageIndex = Indicator.SelectedPageIndex;
            pageGrid.UpdateCurrentPage();
            ForbidFlag = false;
            _selectedInfos.Clear();
            // In delete mode Delete is disabled because the selection was just cleared.
            if (DeleteMode) btnDelete.Enabled = false;
            else btnDelete.Enabled = true;
            _selectAll = false;
            btnSelectAll.Image = _selectAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
            pageGrid.ClearCheckedItems();
            // ClearCheckedItems and Refresh remove leftover check marks from the previous tab.
            pageGrid.Refresh();
            titleBar.Title = string.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
        }

        /// <summary>
        /// Same steps as liCustom_Tapped, for records whose type is exactly "Device" and the page
        /// stored in deviceIndex.
        /// </summary>
        private void liDevice_Tapped(object sender, EventArgs e)
        {
            ForbidFlag = true;
            liDevice.Checked = true;
            Filteredinfos = new List<UploadVarFileInfo>(infos.Where(i => i.type == "Device"));
            Indicator.TotalPageNo = (Filteredinfos.Count + 1) / 2;
            Indicator.SelectedPageIndex = deviceIndex;
            Indicator.Visible = Filteredinfos.Count > 0;
            pageGrid.TotalItemCount = Filteredinfos.Count;
            pageGrid.CurrentPageIndex = Indicator.SelectedPageIndex;
            pageGrid.UpdateCurrentPage();
            ForbidFlag = false;
            _selectedInfos.Clear();
            if (DeleteMode) btnDelete.Enabled = false;
            else btnDelete.Enabled = true;
            _selectAll = false;
            btnSelectAll.Image = _selectAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
            pageGrid.ClearCheckedItems();
            pageGrid.Refresh();
            titleBar.Title = string.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
        }

        /// <summary>
        /// Same steps as liCustom_Tapped, showing every record and restoring the page stored in
        /// allIndex.
        /// </summary>
        private void liAll_Tapped(object sender, EventArgs e)
        {
            ForbidFlag = true;
            liAll.Checked = true;
            Filteredinfos = new List<UploadVarFileInfo>(infos);
            Indicator.TotalPageNo = (Filteredinfos.Count + 1) / 2;
            Indicator.SelectedPageIndex = allIndex;
            Indicator.Visible = Filteredinfos.Count > 0;
            pageGrid.TotalItemCount = Filteredinfos.Count;
            pageGrid.CurrentPageIndex = Indicator.SelectedPageIndex;
            pageGrid.UpdateCurrentPage();
            ForbidFlag = false;
            _selectedInfos.Clear();
            if (DeleteMode) btnDelete.Enabled = false;
            else btnDelete.Enabled = true;
            _selectAll = false;
            btnSelectAll.Image = _selectAll ? ImagesManager.BottomWhiteButton.UnSelect : ImagesManager.BottomWhiteButton.AllSelect;
            pageGrid.ClearCheckedItems();
            pageGrid.Refresh();
            titleBar.Title = string.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
        }

        /// <summary>
        /// The first tap enters delete mode with Delete disabled until something is selected; the
        /// second tap confirms and deletes the selected records.
        /// </summary>
        private void liDelete_Tapped(object sender, EventArgs e)
        {
            if (DeleteMode)
            {
                if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToDeleteSelectedItems"), StringsManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Files are deleted only when the path map exists; the records are removed
                    // from both lists either way.
                    if (infosDic != null)
                    {
                        for (int i = 0; i < _selectedInfos.Count; i++)
                        {
                            string path = infosDic[_selectedInfos[i]];
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                        }
                    }

                    infos.RemoveAll(i => _selectedInfos.Contains(i));
                    Filteredinfos.RemoveAll(i => _selectedInfos.Contains(i));
                    this.pageGrid.TotalItemCount = this.Filteredinfos.Count;
                    this.pageGrid.UpdateCurrentPage();
                    // The page count is recomputed from what remains, e.g. 5 records minus 2
                    // leaves (3 + 1) / 2 = 2 pages.
                    Indicator.TotalPageNo = (Filteredinfos.Count + 1) / 2;
                    Indicator.Visible = Filteredinfos.Count > 0;
                    // Leaving delete mode clears the selection and restores the normal buttons and
                    // title.
                    DeleteMode = false;
                }
            }
            else
            {
                DeleteMode = true;
                btnDelete.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the creation form modally in offline edit mode, with this form's subscribers
        /// attached for as long as the dialog is shown.
        /// </summary>
        private void liNew_Tapped(object sender, EventArgs e)
        {
            SDCModule.SDCModule.SDCInstance.DeviceEditMode = DeviceEditMode.Offline;
            using (CreateUploadVarFileInfoForm form = new CreateUploadVarFileInfoForm())
            {
                if (openOfflineFormHandler != null)
                {
                    // Removing before adding keeps a handler from being attached twice.
                    form.OpenOnlineFormEvent -= openOnlineFormHandler;
                    form.OpenOnlineFormEvent += openOnlineFormHandler;
                    form.OpenOfflineFormEvent -= openOfflineFormHandler;
                    form.OpenOfflineFormEvent += openOfflineFormHandler;
                }
                else
                {
                    LogHelper.WriteDebug(GetType(), "OpenOfflineFormEvent is null");
                }
                UploadVarDataInfoForm.HartOfflineFileUpdateFlag = false;
                form.ShowDialog();
                // Set after the dialog closes, so the next activation can reload if the creation
                // side set HartOfflineFileUpdateFlag.
                refreshListFlag = true;
                // Detaches the forwarded handlers before the form is disposed.
                form.OpenOnlineFormEvent -= openOnlineFormHandler;
                form.OpenOfflineFormEvent -= openOfflineFormHandler;
            }
        }
        #endregion

        #region Runtime

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Reloads only when a child form was opened from here and the file-update flag is set;
            // otherwise refreshListFlag stays set for a later activation.
            if(refreshListFlag && UploadVarDataInfoForm.HartOfflineFileUpdateFlag)
            {
                infosDic = SDCUploadVarMenuSupport.GetUploadFileInfoList();
                infos.Clear();
                if (infosDic != null)
                    infos.AddRange(infosDic.Keys.OrderByDescending(i => i.time));
                // Reapplies the checked tab's filter to the freshly loaded records; the current
                // page index is kept.
                if (liDevice.Checked)
                {
                    Filteredinfos = new List<UploadVarFileInfo>(infos.Where(i => i.type == "Device"));
                }
                else if (liCustom.Checked)
                {
                    Filteredinfos = new List<UploadVarFileInfo>(infos.Where(i => i.type == "User"));
                }
                else
                {
                    Filteredinfos = new List<UploadVarFileInfo>(infos);
                }

                this.pageGrid.TotalItemCount = this.Filteredinfos.Count;
                this.pageGrid.UpdateCurrentPage();
                Indicator.TotalPageNo = (Filteredinfos.Count + 1) / 2;
                Indicator.Visible = Filteredinfos.Count > 0;
                refreshListFlag = false;
            }
        }

        private bool _deleteMode = false;
        /// <summary>
        /// Setting the mode rearranges the bottom bar, switches the card style and always clears
        /// the selection.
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
                    // Delete mode bar: select-all at 0-160, Delete at 160-320 and Delete All at
                    // 320-480, with New hidden.
                    btnDelete.Location = new Point(160, 740);
                    btnDelete.Size = new Size(160, 60);
                    btnDeletetAll.Visible = true;
                    btnSelectAll.Visible = true;
                    btnSelectAll.Image = ImagesManager.BottomWhiteButton.AllSelect;
                    btnNew.Visible = false;
                    _selectedInfos.Clear();

                    if (pageGrid != null)
                    {
                        // Style none is the delete-mode card style; DrawItems also checks it to
                        // place the type label.
                        pageGrid.ItemStyle = ListItemStyle.none;
                        pageGrid.UpdateCurrentPage();
                    }
                    titleBar.Title = string.Format("{0}{1}", StringsManager.GetString("Selected"), _selectedInfos.Count);
                }
                else
                {
                    // Normal bar: Delete on the left half and New on the right half, 240 pixels
                    // each.
                    btnDelete.Location = new Point(0, 740);
                    btnDelete.Size = new Size(240, 60);
                    btnDelete.Visible = true;
                    btnDelete.Enabled = true;
                    btnSelectAll.Visible = false;
                    btnDeletetAll.Visible = false;
                    btnNew.Visible = true;
                    _selectedInfos.Clear();

                    if (pageGrid != null)
                    {
                        pageGrid.ItemStyle = ListItemStyle.tlabel;                      
                        pageGrid.UpdateCurrentPage();
                    }
                    // The title goes back to the screen name in place of the selection count.
                    titleBar.Title = StringsManager.GetString("SDC_HART_Offline");
                }
            }
        }

        #endregion

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the controls belong to the form's
            // Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.liAll = new ucRadioButton();
            this.liDevice = new ucRadioButton();
            this.liCustom = new ucRadioButton();
            this.titleBar = new ucTitleBar();
            this.btnNew = new SOLVIZA.Windows.Forms.ucButton();
            this.btnDelete = new SOLVIZA.Windows.Forms.ucButton();
            this.btnSelectAll = new SOLVIZA.Windows.Forms.ucButton();
            this.btnDeletetAll = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.RadioButton;
            //
            // liAll
            // 
            this.liAll.Size = new System.Drawing.Size(160, 70);
            this.liAll.Location = new System.Drawing.Point(0, 120);
            //
            // liDevice
            // 
            this.liDevice.Size = new System.Drawing.Size(160, 70);
            this.liDevice.Location = new System.Drawing.Point(160, 120);
            //
            // liCustom
            //
            this.liCustom.Size = new System.Drawing.Size(160, 70);
            this.liCustom.Location = new System.Drawing.Point(320, 120);

            this.btnDelete.Size = new System.Drawing.Size(240, 60);
            this.btnDelete.Location = new System.Drawing.Point(0, 740);

            this.btnNew.Size = new System.Drawing.Size(240, 60);
            this.btnNew.Location = new System.Drawing.Point(240, 740);

            this.btnSelectAll.Size = new System.Drawing.Size(160, 60);
            this.btnSelectAll.Location = new System.Drawing.Point(0, 740);
            this.btnSelectAll.Visible = false;

            this.btnDeletetAll.Size = new System.Drawing.Size(160, 60);
            this.btnDeletetAll.Location = new System.Drawing.Point(320, 740);
            this.btnDeletetAll.Visible = false;
            //
            // HartOfflineForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "HartOfflineForm";
            this.Text = "HartOfflineForm";
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liAll);
            this.Controls.Add(this.liDevice);
            this.Controls.Add(this.liCustom);
            this.Controls.Add(btnNew);
            this.Controls.Add(btnDelete);
            this.Controls.Add(btnSelectAll);
            this.Controls.Add(btnDeletetAll);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
