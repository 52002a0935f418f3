/*
 * Shows a list of upload-variable records as paged rows with checkboxes. The records are loaded
 * from a file or passed in. The user can mark rows, edit single values through dialogs chosen by
 * the variable's type, send the marked records, or save, copy, rename or delete the backing file.
 * Either constructor lays out the title bar, flip-tab panel and menu, then an init overload fills
 * dataInfos, may keep a cloned snapshot, and builds one page per eight rows with a page indicator.
 * A row tap goes through liContent_Tapped and ItemEditClicked to an Edit*Param method, which
 * writes the new text into both the row and its bound record. OnClosing compares the records with
 * the snapshot to decide whether to save, and the static HartOfflineFileUpdateFlag reports that
 * the file was written, copied, renamed or deleted. SetUploadVarItems must be called before rows
 * can be edited or sent, because both need uploadVarItems.
 */
namespace SOLVIZA.SDCControls.Forms {
    using SOLVIZA.SDCControls.Resources;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.Components;
    using SOLVIZA.UI.Components.FullForms;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.Windows.Forms;
    using SDCModule;
    using SDCModule.SDCDrawClass;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using XmasCE.Application.Core;
    using XmasCE.IO.Log;
    using XmasCE.OS;
    using SOLVIZAResources = SOLVIZA.Resources;

    /// <summary>
    /// The instance fields below are shared by the event handlers. The row controls, selectInfos
    /// and the save logic all refer to the one dataInfos list, so an edit made through a row is
    /// what gets compared, saved and sent.
    /// </summary>
    public class UploadVarDataInfoForm : ucThreadForm
    {
        private ucTitleBar titleBar;
        private ucButton btnAll;
        private ucButton btnSend;

        /// <summary>
        /// Set true only after SendUploadVarDataProc succeeds in btnSend_Tapped, so a caller can
        /// check it after the dialog closes to tell a completed send from a plain close.
        /// </summary>
        public bool SendUploadVarOkFlag = false;
        /// <summary>
        /// Path of the backing file. It stays empty when the form is built from a list, until
        /// SetFileName is called. OnClosing, the delete item and the rename item all read or change
        /// it.
        /// </summary>
        private string fileName = string.Empty;
        /// <summary>
        /// Drawing tree whose DrawList is searched by SymbolID. While it is null or empty, tapping
        /// a row does nothing and the Send button only logs and returns.
        /// </summary>
        private SDCDrawBase uploadVarItems = null;
        /// <summary>
        /// Deep copy of the records taken at load time. OnClosing checks for changes only while it
        /// is non-null. The delete menu item sets it to null so that closing does not write the
        /// deleted file again.
        /// </summary>
        private List<UploadVarDataInfo> uploadVarDataOriginalList = null;

        /// <summary>
        /// Records bound to the rows. The editors change these objects in place, so the list always
        /// holds the current values shown on screen.
        /// </summary>
        private List<UploadVarDataInfo> dataInfos = null;
        private ucFlipTabControl panel = null;
        /// <summary>
        /// SymbolIDs of the marked rows. Contains checks keep duplicates out. Its count is compared
        /// with dataInfos.Count to choose the Mark all or Unmark all label and whether Send is
        /// enabled.
        /// </summary>
        private List<uint> selectInfos = null;
        /// <summary>
        /// Created only inside init once records exist. It sits under the panel and is kept in step
        /// with it in both directions.
        /// </summary>
        private ucAutoPageNewIndicator indicator = null;
        /// <summary>
        /// True when every row is marked. It decides whether the next btnAll tap clears all marks
        /// or sets them all.
        /// </summary>
        private bool selectAll = false;
        private ucUploadVarDataInfoMenu menu = null;
        /// <summary>
        /// Set by the editors when a value really changes. It is recomputed with
        /// CompareFileData(..., false) before a "Device" file is retyped as "User".
        /// </summary>
        private bool itemValueChangeFlag = false;
        /// <summary>
        /// One ID per form, so the splash popup shown while critical parameters are read can be
        /// closed from btnSend_Tapped or from OnClosing.
        /// </summary>
        private Guid _ReadCriticalparamsSplashingPopupID = Guid.NewGuid();
        /// <summary>
        /// True only while SendUploadVarDataProc runs, so a close during the send skips the
        /// unsaved-changes prompt and the save.
        /// </summary>
        private bool sendFlag = false;
        /// <summary>
        /// Header of the backing file (name, type, ddInfo, notes). The file constructor fills it by
        /// ref during loading, and the menu actions and saving change it.
        /// </summary>
        private UploadVarFileInfo fileInfo = null;

        /// <summary>
        /// Enumeration lists cached per SymbolID for both the combo and the bit-enum editors. Only
        /// non-empty lists are stored, so a lookup that failed is tried again on the next edit.
        /// </summary>
        private Dictionary<uint, List<EnumData>> enumItemMap = new Dictionary<uint, List<EnumData>>();

        private IContainer components = null;

        /// <summary>
        /// Builds the form from a file path. The panel, selectInfos, the buttons and the menu must
        /// exist before init runs, because init adds pages to the panel and sets the button states.
        /// </summary>
        public UploadVarDataInfoForm(string fileName)
        {
            this.InitializeComponent();
            titleBar.IsShowHome = false;
            // With no backslash the whole path becomes the title. The title is replaced further
            // down whenever the loaded header allows it.
            titleBar.Title = fileName.Substring(fileName.LastIndexOf("\\") == -1 ? 0 : fileName.LastIndexOf("\\"));
            if (SDCModule.SDCInstance.UploadVarMenuMode == UploadVarMenuMode.UploadVar)
            {
                titleBar.Style = TitleBarStyle.LeftRight;
            }
            // DialogResult None stops a tap on the right button from closing the form on its own.
            // RightButton_Tapped decides what happens instead.
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Tapped += new EventHandler(RightButton_Tapped);
            this.panel = new ucFlipTabControl();
            this.panel.Size = new System.Drawing.Size(480, 560);
            this.panel.Location = new System.Drawing.Point(0, 120);
            // The panel fills the band between the title bar, which ends at 120, and the indicator
            // at 680. That band is 560 high, which is eight rows of 70.
            this.panel.Parent = this;
            this.panel.FooterHeight = 0;
            panel.OnFlipTabControlSelectIndexChanged += panel_OnFlipTabControlSelectIndexChanged;
            selectInfos = new List<uint>();
            btnAll.Text = SOLVIZAResources.StringsManager.GetString("SDC_MarkAll");
            btnAll.Tapped += btnAll_Tapped;

            btnSend.Text = SOLVIZAResources.StringsManager.GetString("SDC_UploadSend");
            btnSend.Tapped += btnSend_Tapped;

            // The menu is only shown outside UploadVar mode. Its item indexes are mapped to copy,
            // delete and rename in menu_MenuClickedEvent.
            menu = new ucUploadVarDataInfoMenu();
            menu.Size = new Size(140, 280);
            menu.MenuItemClickedEvent += new ucUploadVarDataInfoMenu.MenuItemClickedHandler(menu_MenuClickedEvent);
            // If the file yields no records, init sets DialogResult to Abort and creates no pages
            // or indicator.
            init(fileName);
            // A non-empty header name takes over the title. In UploadVar mode the next block
            // replaces it again with ddInfo.
            if (fileInfo != null && !fileInfo.IsEmpty()) titleBar.Title = fileInfo.name;
            if (fileInfo != null && SDCModule.SDCInstance.UploadVarMenuMode == UploadVarMenuMode.UploadVar)
            {
                titleBar.Title = fileInfo.ddInfo;
            }
            this.fileName = fileName;
            // Resets the static flag so that after this form closes it reflects only this form's
            // actions.
            HartOfflineFileUpdateFlag = false;
        }
        /// <summary>
        /// Builds the form from records already in memory, with the same layout as the file
        /// constructor. fileName stays empty unless SetFileName is called, which changes how
        /// OnClosing saves.
        /// </summary>
        public UploadVarDataInfoForm(List<UploadVarDataInfo> dataInfos, UploadVarFileInfo fileInfo)
        {
            this.InitializeComponent();
            titleBar.IsShowHome = false;
            if (SDCModule.SDCInstance.UploadVarMenuMode == UploadVarMenuMode.UploadVar)
            {
                titleBar.Style = TitleBarStyle.LeftRight;
            }
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Tapped += new EventHandler(RightButton_Tapped);
            this.panel = new ucFlipTabControl();
            this.panel.Size = new System.Drawing.Size(480, 560);
            this.panel.Location = new System.Drawing.Point(0, 120);
            this.panel.Parent = this;
            this.panel.FooterHeight = 0;
            panel.OnFlipTabControlSelectIndexChanged += panel_OnFlipTabControlSelectIndexChanged;
            selectInfos = new List<uint>();
            btnAll.Text = SOLVIZAResources.StringsManager.GetString("SDC_MarkAll");
            btnAll.Tapped += btnAll_Tapped;

            btnSend.Text = SOLVIZAResources.StringsManager.GetString("SDC_UploadSend");
            btnSend.Tapped += btnSend_Tapped;

            menu = new ucUploadVarDataInfoMenu();
            menu.Size = new Size(140, 280);
            menu.MenuItemClickedEvent += new ucUploadVarDataInfoMenu.MenuItemClickedHandler(menu_MenuClickedEvent);
            // Unlike the file overload, this init always takes a snapshot, so changes are checked
            // on close in every mode.
            init(dataInfos, fileInfo);
            if (fileInfo != null && !fileInfo.IsEmpty()) titleBar.Title = fileInfo.name;
            if (SDCModule.SDCInstance.UploadVarMenuMode == UploadVarMenuMode.UploadVar)
            {
                titleBar.Title = fileInfo.ddInfo;
            }
            HartOfflineFileUpdateFlag = false;
        }

        /// <summary>
        /// Keeps the page indicator in step when the user flips the panel directly.
        /// </summary>
        void panel_OnFlipTabControlSelectIndexChanged(int index)
        {
            indicator.SelectedPageIndex = index;
        }

        /// <summary>
        /// Gives OnClosing and the rename and delete items a path to write to or remove.
        /// </summary>
        public void SetFileName(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Must be set before rows can be edited or sent, since both look up draw items by SymbolID
        /// in this tree.
        /// </summary>
        public void SetUploadVarItems(SDCDrawBase uploadVarItems)
        {
            this.uploadVarItems = uploadVarItems;
        }

        /// <summary>
        /// Closes any leftover splash popup first. Unless a send is running or no snapshot exists,
        /// it then checks for changes and saves them. Saving goes to the current path, or to a
        /// generated name when the flag is 2, or through the save form.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            GlobalPopupManager.CloseSplashingPopup(_ReadCriticalparamsSplashingPopupID);
            if (!sendFlag && uploadVarDataOriginalList != null)
            {
                // The comparison with true gates any saving. The comparison with false, further
                // down, only decides whether the file type changes.
                if (SDCUploadVarMenuSupport.CompareFileData(dataInfos, uploadVarDataOriginalList, true))
                {
                    DialogResult result = DialogResult.OK;
                    // No question is asked when SendUploadVarFlag is 2 or the form is already
                    // closing with OK. result then stays OK and the save goes ahead.
                    if (SDCModule.SDCInstance.SendUploadVarFlag != 2
                        && this.DialogResult != DialogResult.OK)
                    {
                        result = GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_DataChange_NotSave"),
                            SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    }
                    if (result == DialogResult.OK)
                    {
                        // Without a path, flag 2 builds a file name from fileInfo and also
                        // publishes it as UploadFileNamePath. Otherwise the save form lets the
                        // user choose, but only when the form is not closing with OK.
                        if (string.IsNullOrEmpty(this.fileName))
                        {
                            if (SDCModule.SDCInstance.SendUploadVarFlag == 2)
                            {
                                this.fileName = SDCUploadVarMenuSupport.GetUploadVarFileName(fileInfo);
                                SDCModule.SDCInstance.UploadFileNamePath = fileName;
                                SDCUploadVarMenuSupport.SaveDataToFile(fileInfo, dataInfos, fileName);
                            }
                            else if (this.DialogResult != DialogResult.OK)
                            {
                                // The save form writes the data itself, and its result is not used
                                // further here.
                                using (SDCSaveUploadFileForm form = new SDCSaveUploadFileForm(dataInfos, fileInfo))
                                {
                                    if (form.ShowDialog() == DialogResult.OK)
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A changed value turns a "Device" file into "User" before it
                            // overwrites the existing path.
                            itemValueChangeFlag = SDCUploadVarMenuSupport.CompareFileData(dataInfos, uploadVarDataOriginalList, false);
                            if (itemValueChangeFlag && fileInfo.type == "Device")
                            {
                                fileInfo.SetType("User");
                            }
                            // Static flag that tells the caller the file on disk changed.
                            HartOfflineFileUpdateFlag = true;
                            SDCUploadVarMenuSupport.SaveDataToFile(fileInfo, dataInfos, fileName);
                        }
                    }
                }
            }
            // The base handler runs after any save. e.Cancel is never set here, so the form always
            // closes.
            base.OnClosing(e);          
        }

        /// <summary>
        /// In UploadVar mode this saves through SDCSaveUploadFileForm and closes the form with OK
        /// or Cancel. In other modes it opens the menu next to the button.
        /// </summary>
        void RightButton_Tapped(object sender, EventArgs e)
        {
            if (SDCModule.SDCInstance.UploadVarMenuMode == UploadVarMenuMode.UploadVar)
            {
                using (SDCSaveUploadFileForm form = new SDCSaveUploadFileForm(dataInfos, fileInfo))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_Save_UploadVar_OK"),
                               SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, 5000);
                        // Because DialogResult is OK, OnClosing skips the unsaved-changes question
                        // for this close.
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                        this.DialogResult = DialogResult.Cancel;
                }
            }
            else
                menu.Show(titleBar.RightButton, MenuPopupDirection.RightUp);
        }

        /// <summary>
        /// Index 0 copies, 1 deletes, 2 saves under a new name, and 3 does nothing. Any exception,
        /// for example from a null fileInfo, is logged with the index and not rethrown.
        /// </summary>
        private void menu_MenuClickedEvent(int index)
        {
            try
            {
                // The effective type is worked out once for the copy and rename branches. A
                // "Device" file whose values were edited is treated as "User".
                string type = fileInfo.type;
                itemValueChangeFlag = SDCUploadVarMenuSupport.CompareFileData(dataInfos, uploadVarDataOriginalList, false);
                if (itemValueChangeFlag && fileInfo.type == "Device")
                {
                    type = "User";
                }
                switch (index)
                {
                    case 0://copy
                        {
                            // The copy gets the current time and a "_Copy" suffix, for example
                            // "Pump" becomes "Pump_Copy". The original fileInfo is left unchanged.
                            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            UploadVarFileInfo copyFileInfo = new UploadVarFileInfo(fileInfo.name + "_Copy", type, time, fileInfo.ddInfo, fileInfo.notes);
                            using (SDCSaveUploadFileForm form = new SDCSaveUploadFileForm(dataInfos, copyFileInfo))
                            {
                                if (form.ShowDialog() == DialogResult.OK)
                                {
                                    HartOfflineFileUpdateFlag = true;
                                    this.DialogResult = DialogResult.OK;
                                }
                            }
                        }
                        break;
                    // Delete asks first, then removes the file if it exists.
                    case 1://delete
                        if (GlobalPopupManager.ShowMessagePopup(SOLVIZAResources.StringsManager.GetString("AskToDeleteSelectedItems"),
                                SOLVIZAResources.StringsManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            if (File.Exists(fileName))
                            {
                                File.Delete(fileName);
                            }
                            // Clearing the snapshot makes OnClosing skip its comparison, so
                            // closing does not recreate the deleted file.
                            uploadVarDataOriginalList = null;
                            HartOfflineFileUpdateFlag = true;
                            this.DialogResult = DialogResult.OK;
                        }
                        break;
                    case 2:
                        // The old type is kept so it can be restored if the user cancels the save
                        // form.
                        string beforeType = fileInfo.type;
                        fileInfo.type = type;
                        using (SDCSaveUploadFileForm form = new SDCSaveUploadFileForm(dataInfos, fileInfo))
                        {
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                // The old file is removed only after the new save succeeded.
                                if (File.Exists(fileName))
                                {
                                    File.Delete(fileName);
                                }
                                
                                // fileName now points at the path built from the updated header,
                                // so a save in OnClosing writes to the new file.
                                fileName = SDCUploadVarMenuSupport.GetUploadVarFileName(fileInfo);
                                HartOfflineFileUpdateFlag = true;
                                this.DialogResult = DialogResult.OK;
                            }
                            else
                            {
                                // Cancelling restores the type, which leaves fileInfo as it was.
                                fileInfo.type = beforeType;
                            }
                        }
                        break;
                    case 3:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(typeof(UploadVarDataInfoForm), "menu_MenuClickedEvent: index: " + index + " " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Checks, in order, that some row is marked, that the draw tree has items, and, when
        /// online, that the connected device matches ddInfo. It then asks for confirmation and
        /// either hands off or sends.
        /// </summary>
        private void btnSend_Tapped(object sender, EventArgs e)
        {
            // Nothing is marked, so there is nothing to send.
            if (selectInfos.Count == 0) return;
            // Sending needs the draw tree. Without it the method only logs.
            if (uploadVarItems == null || uploadVarItems.DrawList.Count == 0)
            {
                LogHelper.WriteDebug(this.GetType(), "uploadVarItems is empty!");
                return;
            }
            // Online mode needs a connected device. The search callback returns its info string by
            // ref.
            if (SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.OnLine)
            {
                string deviceInfo = string.Empty;
                if (SDCModule.SDCInstance.SearchConnectHartDeviceEvent != null
                    && SDCModule.SDCInstance.SearchConnectHartDeviceEvent(fileInfo.ddInfo, ref deviceInfo))
                {
                    // An empty string or any info that differs from the file's ddInfo blocks the
                    // send and shows an error.
                    if (string.IsNullOrEmpty(deviceInfo) || deviceInfo != fileInfo.ddInfo)
                    {
                        GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_DeviceInfo_NotMatch"), SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OK, MessageBoxIcon.Error, 5000);
                        return;
                    }
                }
                else
                {
                    // A missing callback or a failed search only logs and returns, with no message
                    // to the user.
                    LogHelper.WriteDebug(this.GetType(), "SearchConnectHartDeviceEvent failed! ------");
                    return;
                }
            }
            // Nothing is sent unless the user confirms.
            DialogResult result = GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_Send_UploadVar"),
                SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.OK)
            {
                // With flag 2 the form just closes with OK. SendUploadVarOkFlag stays false and
                // the caller handles the data.
                if (SDCModule.SDCInstance.SendUploadVarFlag == 2)
                {
                    LogHelper.WriteDebug(this.GetType(), "offline send congfig .....");
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    // The switch to LoadConfigure and the critical-parameter read happen only
                    // once. Later sends in that mode skip this block.
                    if (SDCModule.SDCInstance.DeviceEditMode != DeviceEditMode.LoadConfigure) //加载批量变量读写
                    {
                        SDCModule.SDCInstance.DeviceEditMode = DeviceEditMode.LoadConfigure;
                        GlobalPopupManager.ShowSplashingPopup(_ReadCriticalparamsSplashingPopupID,
                            SDCControlResourceManager.GetString("SDC_ReadCriticalParams"),
                            SDCControlResourceManager.GetString("SDC_HART_Setup"));
                        // The flag is set to this value for the duration of ReadCriticalParams and
                        // reset to 0 after a successful read.
                        SDCModule.SDCInstance.SendUploadVarFlag = 0xAA;
                        if (!SDCModule.ReadCriticalParams())
                        {
                            // A failed read closes the form with OK while SendUploadVarOkFlag
                            // stays false, so the caller can tell it from a successful send.
                            this.DialogResult = DialogResult.OK;
                            GlobalPopupManager.CloseSplashingPopup(_ReadCriticalparamsSplashingPopupID);
                            LogHelper.WriteDebug(this.GetType(), "ReadCriticalParams failed ------");
                            return;
                        }
                        SDCModule.SDCInstance.SendUploadVarFlag = 0;
                        GlobalPopupManager.CloseSplashingPopup(_ReadCriticalparamsSplashingPopupID);
                    }
                    // Set for the duration of the send, so a close during the send does not prompt
                    // or save in OnClosing.
                    sendFlag = true;
                    if (!SDCUploadMenu.SendUploadVarDataProc(dataInfos, uploadVarItems))
                    {
                        LogHelper.WriteDebug(this.GetType(), "SendUploadVarMenuData failed ------");
                        // The failure message goes through UIHelper.UIThread. The second delegate
                        // is empty.
                        UIHelper.UIThread(this, () =>
                            {
                                GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_Send_UploadVar_failed"),
                                    SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OK, MessageBoxIcon.Error, 5000);
                            }
                            , () => { }
                            );
                    }
                    else
                    {
                        // After a successful send, changed values are written back only when a
                        // path and a non-empty header exist. The same Device-to-User rule as in
                        // OnClosing applies.
                        if (dataInfos != null && uploadVarDataOriginalList != null && !string.IsNullOrEmpty(fileName) && !fileInfo.IsEmpty())
                        {
                            if (SDCUploadVarMenuSupport.CompareFileData(dataInfos, uploadVarDataOriginalList, true))
                            {
                                itemValueChangeFlag = SDCUploadVarMenuSupport.CompareFileData(dataInfos, uploadVarDataOriginalList, false);
                                if (itemValueChangeFlag && fileInfo.type == "Device")
                                {
                                    fileInfo.SetType("User");
                                }
                                HartOfflineFileUpdateFlag = true;
                                SDCUploadVarMenuSupport.SaveDataToFile(fileInfo, dataInfos, fileName);
                            }
                        }
                        // Marks the send as complete for the caller and closes the form.
                        SendUploadVarOkFlag = true;
                        this.DialogResult = DialogResult.OK;
                    }
                    sendFlag = false;
                }

            }
        }

        /// <summary>
        /// Toggles between marking and clearing every row. It sets ItemSelect on each row control
        /// on every page and IsMark on each record, and rebuilds selectInfos from scratch.
        /// </summary>
        private void btnAll_Tapped(object sender, EventArgs e)
        {
            selectInfos.Clear();
            // All rows are marked, so this tap clears them. selectInfos stays empty and Send is
            // disabled.
            if (selectAll)
            {
                for (int i = 0; i < panel.TabPages.Count; i++)
                {
                    for (int j = 0; j < panel.TabPages[i].Controls.Count; j++)
                    {
                        if (panel.TabPages[i].Controls[j] as ucListItemWithHeadSelectButton != null)
                            (panel.TabPages[i].Controls[j] as ucListItemWithHeadSelectButton).ItemSelect = false;
                    }

                }

                foreach (UploadVarDataInfo dataInfo in dataInfos)
                {
                    dataInfo.IsMark = false;
                }
                btnAll.Text = SOLVIZA.Resources.StringsManager.GetString("SDC_MarkAll");
                selectAll = false;
                btnSend.Enabled = false;
            }
            else
            {
                // Not all rows are marked, so every row on every page is checked.
                for (int i = 0; i < panel.TabPages.Count; i++)
                {
                    for (int j = 0; j < panel.TabPages[i].Controls.Count; j++)
                    {
                        if (panel.TabPages[i].Controls[j] as ucListItemWithHeadSelectButton != null)
                            (panel.TabPages[i].Controls[j] as ucListItemWithHeadSelectButton).ItemSelect = true;
                    }
                }
                // selectInfos was cleared at the top, so it ends up holding each record's SymbolID
                // once, assuming SymbolIDs are distinct.
                foreach (UploadVarDataInfo dataInfo in dataInfos)
                {
                    dataInfo.IsMark = true;
                    selectInfos.Add(dataInfo.SymbolID);
                }
                btnAll.Text = SOLVIZA.Resources.StringsManager.GetString("SDC_UnmarkAll");
                selectAll = true;
                if (!btnSend.Enabled) btnSend.Enabled = true;
            }
            // Redraws the button so the new label shows at once.
            btnAll.Refresh();
        }

        /// <summary>
        /// The indicator drives the panel, the reverse of panel_OnFlipTabControlSelectIndexChanged.
        /// </summary>
        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            panel.SelectedIndex = pageIndex;
        }

        /// <summary>
        /// Opens a number box to jump to a page. The user sees pages numbered from 1, and the
        /// choice is turned back into a zero-based index for both the indicator and the panel.
        /// </summary>
        private void lblPage_Tapped(object sender, EventArgs e)
        {
            // The range is 1 to the page count. For example, 17 records give (17 + 7) / 8 = 3, so
            // 1 to 3.
            using (SDCNewNumericBox numberic = new SDCNewNumericBox(1, (dataInfos.Count + 7) / 8))
            {
                numberic.Title = SOLVIZA.Resources.StringsManager.GetString("PageNumber");
                numberic.Style = TextStyle.Integer;
                numberic.Value = panel.SelectedIndex + 1;
                if (numberic.ShowDialog() == DialogResult.OK)
                {
                    // For example, entering 2 selects index 1, which is the second page.
                    int index = (int)numberic.Value;

                    indicator.SelectedPageIndex = index - 1;
                    panel.SelectedIndex = index - 1;
                }
            }
        }

        /// <summary>
        /// Loads the records, and the header by ref, from the file. It then builds the indicator
        /// and the pages and restores the marks saved in each record.
        /// </summary>
        private void init(string fileName)
        {
            dataInfos = SDCUploadVarMenuSupport.LoadUploadVarMenuDataFileEx(fileName, ref fileInfo);
            // With no records the form closes with Abort, and no indicator or page is created.
            if (dataInfos == null || dataInfos.Count == 0)
            {
                this.DialogResult = DialogResult.Abort;
            }
            else
            {
                // In UploadVar mode no snapshot is taken, so OnClosing never saves for forms built
                // this way in that mode.
                if (SDCModule.SDCInstance.UploadVarMenuMode != UploadVarMenuMode.UploadVar)
                {
                    uploadVarDataOriginalList = SDCUploadVarMenuSupport.CloneUploadVarFileData(dataInfos);
                }
                indicator = new ucAutoPageNewIndicator();
                indicator.Parent = this;
                indicator.Size = new System.Drawing.Size(480, 50);
                indicator.Location = new System.Drawing.Point(0, 680);
                indicator.SelectedPageIndex = 0;
                // Ceiling division at eight rows per page: 8 records give 1 page, 9 give 2.
                indicator.TotalPageNo = (dataInfos.Count + 7) / 8;
                indicator.OnBtnPageTapped += lblPage_Tapped;
                indicator.IndicatorPageChangeHander = IndicatorPageIndexChanged;

                if (dataInfos != null)
                {
                    int count = dataInfos.Count;
                    ucFlipTabPage flipTabPage = null;
                    selectInfos.Clear();
                    // A new page starts at every multiple of eight. Row i sits at 70 × (i % 8), so
                    // i = 10 goes on the second page at y = 140.
                    for (int i = 0; i < count; i++)
                    {
                        if (i % 8 == 0)
                        {
                            flipTabPage = new ucFlipTabPage();
                            flipTabPage.Parent = this.panel;
                        }
                        ucListItemWithHeadSelectButton item = new ucListItemWithHeadSelectButton();
                        item.BindingOBj = dataInfos[i];
                        // A checkbox change goes to itemSelectStatusChangedEvent, and a tap on the
                        // content goes to liContent_Tapped. Both carry the record itself.
                        item.SelectStatusChangedEvent += new ucListItemWithHeadSelectButton.SelectStatusChangedHander(itemSelectStatusChangedEvent);
                        item.liContent.Tapped += this.liContent_Tapped;
                        item.liContent.HeadText = dataInfos[i].Label;
                        item.liContent.TailText = dataInfos[i].Value;
                        item.liContent.TailTextColor = SOLVIZA.Resources.ThemesManager.Theme.DynamicValueClr;
                        item.liContent.TailAdditionalText = dataInfos[i].Unit;
                        item.liContent.BindingObject = dataInfos[i];
                        item.ItemSelect = dataInfos[i].IsMark;
                        // selectInfos is rebuilt from each record's stored IsMark.
                        if (item.ItemSelect && !selectInfos.Contains(dataInfos[i].SymbolID))
                            selectInfos.Add(dataInfos[i].SymbolID);
                        item.Size = new Size(480, 70);
                        item.Location = new System.Drawing.Point(0, 70 * (i % 8));
                        item.Parent = flipTabPage;
                    }
                    // When all rows start marked, the button offers Unmark all. When none are
                    // marked, Send is disabled. Otherwise Send keeps its default state.
                    if (selectInfos.Count == dataInfos.Count)
                    {
                        btnAll.Text = SOLVIZAResources.StringsManager.GetString("SDC_UnmarkAll");
                        selectAll = true;
                    }
                    else
                    {
                        btnAll.Text = SOLVIZAResources.StringsManager.GetString("SDC_MarkAll");
                        selectAll = false;
                        if (selectInfos.Count == 0)
                            btnSend.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same page building as the file overload, but it uses the given list and header. It has
        /// no Abort path and always takes a snapshot.
        /// </summary>
        private void init(List<UploadVarDataInfo> dataInfos, UploadVarFileInfo fileInfo)
        {
            this.dataInfos = dataInfos;
            this.fileInfo = fileInfo;
            // The clone becomes the baseline that OnClosing and btnSend_Tapped compare against.
            uploadVarDataOriginalList = SDCUploadVarMenuSupport.CloneUploadVarFileData(dataInfos);
            indicator = new ucAutoPageNewIndicator();
            indicator.Parent = this;
            indicator.Size = new System.Drawing.Size(480, 50);
            indicator.Location = new System.Drawing.Point(0, 680);
            indicator.SelectedPageIndex = 0;
            indicator.TotalPageNo = (dataInfos.Count + 7) / 8;
            indicator.OnBtnPageTapped += lblPage_Tapped;
            indicator.IndicatorPageChangeHander = IndicatorPageIndexChanged;

            if (dataInfos != null)
            {
                int count = dataInfos.Count;
                ucFlipTabPage flipTabPage = null;
                selectInfos.Clear();
                for (int i = 0; i < count; i++)
                {
                    if (i % 8 == 0)
                    {
                        flipTabPage = new ucFlipTabPage();
                        flipTabPage.Parent = this.panel;
                    }
                    ucListItemWithHeadSelectButton item = new ucListItemWithHeadSelectButton();
                    item.BindingOBj = dataInfos[i];
                    item.SelectStatusChangedEvent += new ucListItemWithHeadSelectButton.SelectStatusChangedHander(itemSelectStatusChangedEvent);
                    item.liContent.Tapped += this.liContent_Tapped;
                    item.liContent.HeadText = dataInfos[i].Label;
                    item.liContent.TailText = dataInfos[i].Value;
                    item.liContent.TailTextColor = SOLVIZA.Resources.ThemesManager.Theme.DynamicValueClr;
                    item.liContent.TailAdditionalText = dataInfos[i].Unit;
                    item.liContent.BindingObject = dataInfos[i];
                    item.ItemSelect = dataInfos[i].IsMark;
                    if (item.ItemSelect && !selectInfos.Contains(dataInfos[i].SymbolID))
                        selectInfos.Add(dataInfos[i].SymbolID);
                    item.Size = new Size(480, 70);
                    item.Location = new System.Drawing.Point(0, 70 * (i % 8));
                    item.Parent = flipTabPage;
                }
                if (selectInfos.Count == dataInfos.Count)
                {
                    btnAll.Text = SOLVIZAResources.StringsManager.GetString("SDC_UnmarkAll");
                    selectAll = true;
                }
                else
                {
                    btnAll.Text = SOLVIZAResources.StringsManager.GetString("SDC_MarkAll");
                    selectAll = false;
                    if (selectInfos.Count == 0)
                        btnSend.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The tapped row's BindingObject is the record. Editing goes ahead only when the record
        /// and a non-empty draw tree are both available.
        /// </summary>
        void liContent_Tapped(object sender, EventArgs e)
        {
            UploadVarDataInfo varInfo = (sender as ucListItem).BindingObject as UploadVarDataInfo;
            if (varInfo != null && uploadVarItems != null && uploadVarItems.DrawList.Count > 0)
            {
                ItemEditClicked(sender as ucListItem, varInfo);
            }
        }

        /// <summary>
        /// Keeps IsMark, selectInfos, selectAll, the btnAll label and the Send button in step with
        /// a single checkbox. Objects that are not records are ignored.
        /// </summary>
        void itemSelectStatusChangedEvent(object obj, bool select)
        {
            UploadVarDataInfo data = obj as UploadVarDataInfo;
            if (data == null)
                return;
            if (select)
            {
                data.IsMark = true;
                if (!selectInfos.Contains(data.SymbolID))
                    selectInfos.Add(data.SymbolID);
                // The label switches to Unmark all only once every record is marked.
                if (selectInfos.Count == dataInfos.Count)
                {
                    selectAll = true;
                    btnAll.Text = SOLVIZA.Resources.StringsManager.GetString("SDC_UnmarkAll");
                }
                if (!btnSend.Enabled) btnSend.Enabled = true;
            }
            else
            {
                data.IsMark = false;
                if (selectInfos.Contains(data.SymbolID))
                    selectInfos.Remove(data.SymbolID);
                // selectAll and the label go back only when the last mark is removed. While some
                // rows stay marked, selectAll keeps its value, so the next btnAll tap clears
                // everything if it was true.
                if (selectInfos.Count == 0)
                {
                    selectAll = false;
                    btnAll.Text = SOLVIZA.Resources.StringsManager.GetString("SDC_MarkAll");
                    btnSend.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Looks up the draw item for the record, wraps it in SDCVariable, and picks an editor from
        /// EditControlType. Missing items, a failed initialisation and other control types do
        /// nothing.
        /// </summary>
        private void ItemEditClicked(ucListItem item, UploadVarDataInfo varInfo)
        {            
            if (varInfo != null)
            {
                SDCDrawBase drawBaseitem = GetEditUploadVarItem(varInfo.SymbolID, uploadVarItems);
                if (drawBaseitem != null)
                {
                    // InitialVariable must return SUCCESS before EditControlType and CurrentType
                    // are read.
                    SDCVariable variableData = new SDCVariable(drawBaseitem.GetItem());
                    if (variableData != null && variableData.InitialVariable() == RETURNCODE.SUCCESS)
                    {
                        switch (variableData.EditControlType)
                        {
                            case VariableEditControlType.EditBitEnumeration:
                                EditBitEnumParam(item, varInfo, variableData, drawBaseitem.GetVariableSize());
                                break;
                            case VariableEditControlType.EditComboBox:
                                EditEnumParam(item, varInfo, variableData);
                                break;
                            case VariableEditControlType.EditDate:
                                // Expects month/day/year text, the form EditDateParam writes. Any
                                // other part count skips the edit.
                                string[] dates = item.TailText.Split('/');
                                if (dates.Length == 3)
                                {
                                    try
                                    {
                                        int year = int.Parse(dates[2]);
                                        // The parsed year is replaced by the current year. For
                                        // example, "3/15/2020" opens the editor on 15 March of the
                                        // current year, and a non-numeric part is logged.
                                        if (year != DateTime.Now.Year) year = DateTime.Now.Year;
                                        DateTime date = new DateTime(year, int.Parse(dates[0]), int.Parse(dates[1]));
                                        EditDateParam(item, varInfo, date);
                                    }
                                    catch (Exception)
                                    {
                                        LogHelper.WriteDebug(this.GetType(), "Parse date err: " + item.TailText);
                                    }
                                }
                                break;
                            case VariableEditControlType.EditNumeric:
                                // The allowed range comes from the type and Size in bytes. For
                                // example, signed Size 1 gives −128 to 127. Sizes 3 and 4 both use
                                // the 32-bit range, and sizes 5–7 or above 8 open no editor.
                                string value = varInfo.Value.Trim();
                                if (variableData.CurrentType == variableType.Integer)
                                {
                                    // The bounds are passed as float, and the value is parsed with
                                    // float.Parse, so a non-numeric value throws here.
                                    if (varInfo.Size == 1)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), sbyte.MinValue, sbyte.MaxValue);
                                    }
                                    else if (varInfo.Size == 2)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), Int16.MinValue, Int16.MaxValue);
                                    }
                                    else if (varInfo.Size <= 4)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), Int32.MinValue, Int32.MaxValue);
                                    }
                                    else if (varInfo.Size == 8)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), Int64.MinValue, Int64.MaxValue);
                                    }
                                }
                                else if (variableData.CurrentType == variableType.Unsigned)
                                {
                                    if (varInfo.Size == 1)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), byte.MinValue, byte.MaxValue);
                                    }
                                    else if (varInfo.Size == 2)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), UInt16.MinValue, UInt16.MaxValue);
                                    }
                                    else if (varInfo.Size <= 4)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), UInt32.MinValue, UInt32.MaxValue);
                                    }
                                    else if (varInfo.Size == 8)
                                    {
                                        EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Integer, float.Parse(value), UInt64.MinValue, UInt64.MaxValue);
                                    }
                                }
                                else if (variableData.CurrentType == variableType.Float || variableData.CurrentType == variableType.Double)
                                {
                                    // Float and Double both use the float range and the Float
                                    // style.
                                    EditNumericParam(drawBaseitem, variableData, item, varInfo, TextStyle.Float, float.Parse(value), float.MinValue, float.MaxValue);
                                }
                                else if (variableData.CurrentType == variableType.ASCII || variableData.CurrentType == variableType.EUC
                                    || variableData.CurrentType == variableType.PackedASCII || variableData.CurrentType == variableType.VisibleString)
                                {
                                    EditStringParam(item, varInfo);
                                }
                                break;
                           
                        }
                    }             
                }
            }
        }

        /// <summary>
        /// Linear search of DrawList that returns the first variable with the given SymbolID, or
        /// null if there is none.
        /// </summary>
        private SDCDrawBase GetEditUploadVarItem(uint SymbolID, SDCDrawBase uploadVarItems)
        {
            foreach (SDCDrawBase d in uploadVarItems.DrawList)
            {
            	if (d.IsVariable() && d.SymbolID == SymbolID)
			    {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// After an enum edit, each record whose RelationsUnitID equals unitID gets the edited
        /// row's TailText as its unit, and so does each on-screen row with the same label. A unitID
        /// of 0 means no relation.
        /// </summary>
        private void UpdateEditUnitRelationsVar(ucListItem objUnit, uint unitID)
        {
            // Zero is never a linked ID, so the scan is skipped.
            if (unitID == 0) return;
            bool ret = false;
            foreach (UploadVarDataInfo data in dataInfos)
            {
                if (data.RelationsUnitID == unitID)
                {
                    SDCDrawBase item = this.GetEditUploadVarItem(data.SymbolID, uploadVarItems);
                    if (item != null)
                    {
                        // The unit is stored on the record, so it is also saved and compared.
                        data.Unit = objUnit.TailText;
                        for (int i = 0; i < panel.TabPages.Count; i++)
                        {
                            for (int j = 0; j < panel.TabPages[i].Controls.Count; j++)
                            {
                                if ((panel.TabPages[i].Controls[j] as ucListItemWithHeadSelectButton) != null)
                                {
                                    ucListItem uli = (panel.TabPages[i].Controls[j] as ucListItemWithHeadSelectButton).liContent;
                                    // Rows are matched by label text, so every row sharing that
                                    // label is updated.
                                    if (uli.HeadText == data.Label)
                                    {
                                        uli.TailAdditionalText = data.Unit;
                                        ret = true;
                                        uli.Refresh();
                                    }
                                }
                            }
                        }
                    }
                    else
                        LogHelper.WriteDebug(this.GetType(), "GetEditUploadVarItem err --- " + unitID.ToString());
                }
            }
        }

        /// <summary>
        /// Edits a string value on a keypad and returns true only on OK. The trimmed result goes
        /// into the row, and into the record only if it differs.
        /// </summary>
        private bool EditStringParam(ucListItem obj, UploadVarDataInfo varInfo)
        {
            using (SDCKeypadBox keyPad = new SDCKeypadBox(false, false))
            {
                keyPad.Title = obj.HeadText;
                string value = obj.TailText.Trim();
                if (!string.IsNullOrEmpty(value))
                    keyPad.PadText = value;
                else
                {
                    // An empty value seeds the keypad with a single space instead of an empty
                    // string.
                    keyPad.PadText = " ";
                }
                // Size bytes becomes the character limit, for example Size 8 allows 8 characters.
                keyPad.MaxLength = (int)varInfo.Size;
                try
                {
                    DialogResult result = keyPad.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        obj.TailText = keyPad.PadText.Trim();
                        if (varInfo.Value != obj.TailText)
                        {
                            itemValueChangeFlag = true;
                            varInfo.Value = obj.TailText;
                        }
                        return true;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteDebug(this.GetType(), e.StackTrace);
                }
            }
            return false;
        }

        /// <summary>
        /// Edits a date and writes it back as month/day/year. Returns true on OK and false on
        /// cancel.
        /// </summary>
        private bool EditDateParam(ucListItem obj, UploadVarDataInfo varInfo, DateTime date)
        {
            using (DateEditForm form = new DateEditForm(false, new DateTimeEx(date)))
            {
                form.DisplayHomeButton(false);
                form.Title = obj.HeadText;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // No zero padding is added, so 5 March becomes "3/5/" followed by the year.
                    // The date case in ItemEditClicked splits exactly this form.
                    obj.TailText = form.CurrentDate.Date.Month.ToString() + "/" +
                        form.CurrentDate.Date.Day.ToString() + "/" + form.CurrentDate.Date.Year.ToString();
                    if (varInfo.Value != obj.TailText)
                    {
                        itemValueChangeFlag = true;
                        varInfo.Value = obj.TailText;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the device-side old value, lets the user pick a number, and checks it with
        /// SetEditBoxValue. It then puts the old value back, so only the record and the row keep
        /// the new value. Returns true on OK, including when validation fails.
        /// </summary>
        private bool EditNumericParam(SDCDrawBase drawBaseitem, SDCVariable variableData, ucListItem obj, UploadVarDataInfo varInfo,
            TextStyle style, float value, float lower, float upper)
        {
            string oldStringValue = string.Empty;
            // Initial, stale or not-loaded variables are read from the device first. Other states
            // use the value already shown.
            if (drawBaseitem.GetVariableStatus() == instanceDataState.InitialState
                || drawBaseitem.GetVariableStatus() == instanceDataState.StaleState
                || drawBaseitem.GetVariableStatus() == instanceDataState.NotLoaded)
            {
                SDCModule.SDCInstance.ReadVarValue(drawBaseitem, ref oldStringValue);
            }
            string oldValue = string.Empty;
            SDCDrawVariable variable = drawBaseitem as SDCDrawVariable;                   
            // A value read from the device wins. Otherwise the displayed value is used, without
            // the unit when the item is a draw variable.
            if (!string.IsNullOrEmpty(oldStringValue))
            {
                oldValue = oldStringValue;
            }
            else
            {
                if (variable != null)
                {
                    oldValue = variable.GetDisplayValueWithoutUnit();
                }
                else
                {
                    oldValue = drawBaseitem.GetDisplayValue();
                }
            }             
            
            // A negative limit is clamped to 0. For a float or double with limit 0, the digits
            // after the point in the stored value are used, so "12.345" gives 3 and "12" gives 6.
            int decimalCount = variableData.DecimalLimit;
            if (decimalCount < 0) decimalCount = 0;
            if ((variableData.CurrentType == variableType.Float || variableData.CurrentType == variableType.Double) && decimalCount == 0)
            {
                string[] valueArr = varInfo.Value.Split('.');
                if (valueArr.Length == 2)
                {
                    decimalCount = valueArr[1].Length;
                }
                else decimalCount = 6;
            }
            // Integer styles are limited to the type range. The float style gets the full double
            // range.
            using (SDCNewNumericBox numberic = new SDCNewNumericBox(style == TextStyle.Integer ? Math.Round(lower, decimalCount) : double.MinValue,
                style == TextStyle.Integer ? Math.Round(upper, decimalCount) : double.MaxValue, decimalCount))
            {
                try
                {
                    numberic.Style = style;
                    numberic.Value = Math.Round(value, decimalCount);
                    numberic.Title = varInfo.Label;
                    if (numberic.ShowDialog() == DialogResult.OK)
                    {
                        double newValue = Math.Round(numberic.Value, decimalCount);
                        // Integers are written by casting to long, for example 42.0 becomes "42".
                        // Other values get a fixed number of decimals.
                        string newStringValue = newValue.ToString("F" + decimalCount);
                        if (style == TextStyle.Integer)
                        {
                            newStringValue = ((long)newValue).ToString();
                        }                       
                        // In LoadConfigure mode the pre- and post-edit actions wrap the temporary
                        // write.
                        if (SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.LoadConfigure)
                            variableData.DoPreEditActions();
                        // A non-zero code means the value was rejected. The error is shown and the
                        // row keeps its old text.
                        int code = variableData.SetEditBoxValue(newStringValue);
                        if (code != 0)
                        {
                            this.NotifySetValueFailed(code);
                        }
                        else
                        {                           
                            obj.TailText = newStringValue;
                            if (varInfo.Value != obj.TailText)
                            {
                                itemValueChangeFlag = true;
                                varInfo.Value = obj.TailText;
                            }
                        }
                        // The old value is restored whatever the outcome. Outside LoadConfigure
                        // the variable is then read again from the device.
                        variableData.SetEditBoxValue(oldValue);
                        if (SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.LoadConfigure)
                            variableData.DoPostEditActions();
                        else
                            SDCModule.SDCInstance.ReadVariables(new List<IntPtr>() { drawBaseitem.GetItem() });
                        // Any change still pending in the module is aborted, so this editor never
                        // leaves a device edit pending.
                        if (SDCModule.SDCInstance.IsVariablesChanged())
                        {
                            SDCModule.SDCInstance.AbortChanges();
                            LogHelper.WriteDebug(this.GetType(), "VariablesChanged, new " + newStringValue + ", oldValue:" + oldValue);
                        }
                        return true;
                    }
                }
                finally
                {
                    if (numberic != null)
                        numberic.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Offers the enumeration labels in a radio list, taken from the cache or from
        /// GetComboBoxValue. A new choice updates the row, the record and any linked units. Returns
        /// true on OK and false on cancel or when there is no list.
        /// </summary>
        private bool EditEnumParam(ucListItem obj, UploadVarDataInfo varInfo, SDCVariable variableData)
        {
            string unit = string.Empty;
            List<EnumData> data = null;
            // The cache avoids asking the variable for the list again on later edits.
            if (enumItemMap.ContainsKey(varInfo.SymbolID))
            {
                data = enumItemMap[varInfo.SymbolID];
            }
            else
            {
                // Only a successful, non-empty list is cached.
                if (variableData.GetComboBoxValue(out data, out unit) == RETURNCODE.SUCCESS)
                {
                    if (data != null && data.Count > 0)
                        enumItemMap.Add(varInfo.SymbolID, data);
                }
            }
            if (data != null && data.Count > 0)
            {
                List<string> enumItems = new List<string>();
                Dictionary<int, uint> valueMap = new Dictionary<int, uint>();
                int i = 0;
                int selectIndex = -1;
                foreach (EnumData enumData in data)
                {
                    enumItems.Add(enumData.DescriptionString);
                    valueMap.Add(i, enumData.EnumValue);
                    // The current selection is the item whose label equals the row text. With no
                    // match, selectIndex stays −1.
                    if (enumData.DescriptionString == obj.TailText)
                    {
                        selectIndex = i;
                    }
                    ++i;
                }

                if (enumItems != null && enumItems.Count > 0)
                {
                    // The labels are shown in list order, so the index the form returns maps
                    // straight back into enumItems and valueMap.
                    using (SDCRadioListForm form = new SDCRadioListForm(obj.HeadText, enumItems.ToArray(), selectIndex))
                    {
                        form.DisplayHomeButton(false);
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            string value = enumItems[form.SelectedIndex];
                            uint enumValue = valueMap[form.SelectedIndex];
                            // Choosing the same label again changes nothing, and no units are
                            // updated.
                            if (value != obj.TailText)
                            {
                                obj.TailText = value;                               
                                if (varInfo.Value != obj.TailText)
                                {
                                    itemValueChangeFlag = true;
                                    varInfo.Value = obj.TailText;
                                }
                                // The record's own SymbolID is passed as the unit ID, so records
                                // whose RelationsUnitID equals it pick up the new label as their
                                // unit.
                                UpdateEditUnitRelationsVar(obj, varInfo.SymbolID);
                            }
                            return true;
                        }
                    }
                }
            }
            else
            {
                LogHelper.WriteDebug(this.GetType(), "GetComboBoxValue failed!");
            }
            return false;
        }

        /// <summary>
        /// Edits a bit-enumeration value in a checklist. The row text is parsed as hex, and a parse
        /// error returns false. Otherwise the result is returned as "0x" followed by hex digits,
        /// two per byte of size.
        /// </summary>
        private bool EditBitEnumParam(ucListItem obj, UploadVarDataInfo varInfo, SDCVariable variableData, uint size)
        {
            List<EnumData> data = null;
            uint value = 0;
            try
            {
                // Both "0x1F" and "1F" parse to 31. Text with no hex form goes to the catch.
                if (obj.TailText.Contains("0x") || obj.TailText.Contains("0X"))
                {
                    value = Convert.ToUInt32(obj.TailText.Substring(2, obj.TailText.Length - 2), 16);
                }
                else
                    value = Convert.ToUInt32(obj.TailText, 16);
            }
            catch (Exception exp)
            {
                LogHelper.WriteDebug(this.GetType(), obj.TailText + "Parse err: " + exp.Message);
                return false;
            }
            uint inputValue = 0;
            // Shares the cache with the combo editor, keyed by SymbolID.
            if (enumItemMap.ContainsKey(varInfo.SymbolID))
            {
                data = enumItemMap[varInfo.SymbolID];
            }
            else
            {
                if (variableData.GetCheckBoxValue(ref data, ref inputValue) == RETURNCODE.SUCCESS)
                {
                    if (data != null && data.Count > 0)
                        enumItemMap.Add(varInfo.SymbolID, data);
                }
            }
            if (data != null && data.Count > 0)
            {
                List<string> enumItems = new List<string>();
                List<int> selectIndexs = new List<int>();
                int i = 0;
                string txt = string.Empty;
                foreach (EnumData enumData in data)
                {
                    enumItems.Add(enumData.DescriptionString);
                    // An item starts checked when any of its bits are set, so a value of 0x06
                    // checks the 0x02 and 0x04 items.
                    if ((value & enumData.EnumValue) != 0)
                    {
                        selectIndexs.Add(i);
                        txt += enumData.DescriptionString + "|"; 
                    }
                    ++i;
                }

                using (SDCCheckListBox form = new SDCCheckListBox(obj.HeadText, enumItems.ToArray(), selectIndexs.ToArray(), true))
                {
                    form.DisplayHomeButton(false);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        int[] arr = form.SelectedIndexArray;                        
                        uint bitValue = 0;
                        txt = string.Empty;
                        // The new value is the OR of the checked items' values. Unchecked bits
                        // from the old value are dropped.
                        foreach (int index in arr)
                        {
                            bitValue |= data[index].EnumValue;
                            txt += data[index].DescriptionString + "|"; 
                        }
                        // Pads to size × 2 hex digits. For example, size 2 with 0x01 and 0x04
                        // checked gives "0x0005".
                        obj.TailText = "0x" + bitValue.ToString("X" + (size * 2));
                        if (varInfo.Value != obj.TailText)
                        {
                            itemValueChangeFlag = true;
                            varInfo.Value = obj.TailText;
                        }
                    }
                }
            }
            return true;
        }       

        /// <summary>
        /// Shows the title and the error text for the code that SetEditBoxValue returned.
        /// </summary>
        protected void NotifySetValueFailed(int errorCode)
        {
            using (SDCMessageForm f = new SDCMessageForm())
            {
                f.Title = SDCControlResourceManager.GetString("SDC_Variable_Invalid_Input_Title");
                f.MessageBox.Text = SDCControlResourceManager.GetSDC625APPErrorString(errorCode);
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Disposes the designer container when it exists, then the base form.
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
        /// Shared by all instances and reset by each constructor. It is set true after a save,
        /// copy, rename or delete changes the file store.
        /// </summary>
        public static bool HartOfflineFileUpdateFlag = false;
        /// <summary>
        /// Lays out a 480×800 screen: the title bar at 50–120, the panel at 120–680 (added by the
        /// constructors), the indicator at 680–730, and the two buttons side by side at 740.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnAll = new SOLVIZA.Windows.Forms.ucButton();
            this.btnSend = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.LeftMore;
            this.titleBar.RightButton.Image = SOLVIZAResources.ImagesManager.Menu.More;
            // 
            // btnAll
            // 
            this.btnAll.Size = new System.Drawing.Size(240, 60);
            this.btnAll.Location = new Point(0, 740);
            // 
            // btnSend
            // 
            this.btnSend.Size = new System.Drawing.Size(240, 60);
            this.btnSend.Location = new Point(240, 740); 
            // 
            // UploadVarDataInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "UploadVarDataInfoForm";
            this.Text = "UploadVarDataInfoForm";
            this.Controls.Add(this.titleBar);
            this.Controls.Add(btnAll);
            this.Controls.Add(btnSend);

            this.ResumeLayout(false);

        }
    }
}
