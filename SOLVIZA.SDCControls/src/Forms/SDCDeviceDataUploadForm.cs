/*
 * Shows a device's upload variables in a paged grid and moves their values between the device, the
 * grid and saved files. A device read walks the variable items of the menu given through
 * SetUploadVarItems and collects each value into valueList. It then turns those values into the
 * working list uploadVarDataInfoList. Loading a file fills the same working list and keeps a
 * cloned snapshot for change detection. Tapping a row opens an editor chosen by the variable's
 * edit control type, and the editor writes the new text into both the grid row and the matching
 * working-list entry. Sending replays the working list to the device on a pool thread, and the
 * title-bar OK button saves it to a file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using XmasCE.OS;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.UI.Components.PopupForms;
using System.IO;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.FullForms;
using XmasCE.Application.Core;
using SOLVIZA.SDCControls.Resources;
using System.Threading;


namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// Borderless 480 by 800 form holding the upload-variable grid, a progress bar, a file-name
    /// label, and load, send and save buttons along the bottom. It uses the title bar and tool bar
    /// it gets from SDCBaseForm.
    /// </summary>
    public class SDCDeviceDataUploadForm : SDCBaseForm
    {
        /// <summary>
        /// One popup ID per form instance. The show, progress and close calls for the splash popup
        /// all pass this same value, so they act on the same popup.
        /// </summary>
        Guid _UploadVarSplashingPopupID = Guid.NewGuid();
        /// <summary>
        /// Passed back through the ref parameter of OnNotifyDeviceUploadProcessEvent on every
        /// progress report, as the cancel request.
        /// </summary>
        protected bool isUserCancel = false;
        /// <summary>
        /// Grid whose rows are built one per working-list entry, in order. Rows are matched back to
        /// entries by comparing HeadText with Label, so two entries with the same label both
        /// resolve to the first one.
        /// </summary>
        protected ucSDCBasePageGrid<SDCListItemData> uploadVarList = new ucSDCBasePageGrid<SDCListItemData>();
        /// <summary>
        /// Working list that the editors change and that sends and saves use. A device read or a
        /// file load replaces it as a whole.
        /// </summary>
        private List<UploadVarDataInfo> uploadVarDataInfoList = new List<UploadVarDataInfo>();
        /// <summary>
        /// Snapshot cloned right after a file load. It is null after a device read or a list-based
        /// fill, and OnSaveUpload uses that to choose between saving in place and opening the save
        /// form.
        /// </summary>
        private List<UploadVarDataInfo> uploadVarDataOriginalList = null;
        /// <summary>
        /// Menu item whose DrawList supplies the device variables. Reads, sends, row edits and
        /// status notifications all search it by SymbolID, so it must be set through
        /// SetUploadVarItems before any of them run.
        /// </summary>
        private SDCDrawBase uploadVarItems = null;
        /// <summary>
        /// Header for the current data set. While IsEmpty() reports true, a device read builds a
        /// new one and OnSaveUpload does nothing.
        /// </summary>
        private UploadVarFileInfo uploadVarFileInfo = new UploadVarFileInfo();
        /// <summary>
        /// Path of the current data file, empty until a read or load computes one. Once it is set,
        /// a later load reuses it without checking that the file exists.
        /// </summary>
        private string fileNamePath = string.Empty;
        private System.ComponentModel.IContainer components = null;
        private ucProgressBar progressBar;
        private ucLabelButton lblFileName;
        private ucButton btnSaveUploadVar;
        private ucButton btnSendUploadVar;
        private ucButton btnLoadUploadVar;

        /// <summary>
        /// Raw values from the latest device read, one per DrawList item and in the same order.
        /// OnSaveUpload treats a non-empty list as data read from the device in this session.
        /// </summary>
        private List<string> valueList = new List<string>();
        /// <summary>
        /// Set while a send worker runs, so repeated taps on the send button return at once.
        /// </summary>
        private bool sendFlag = false;
        /// <summary>
        /// Backing field for RootMenu. The constructors set it to null.
        /// </summary>
        private SDCDrawMainTable rootMenu;

        #region Clean up code
        /// <summary>
        /// Disposes the designer container only when called from Dispose() rather than a finalizer,
        /// then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SDCDeviceDataUploadForm));
            this.progressBar = new SOLVIZA.Windows.Forms.ucProgressBar();
            this.lblFileName = new SOLVIZA.Windows.Forms.ucLabelButton();
            this.btnSaveUploadVar = new SOLVIZA.Windows.Forms.ucButton();
            this.btnSendUploadVar = new SOLVIZA.Windows.Forms.ucButton();
            this.btnLoadUploadVar = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();

            // 
            // progressBar
            // 
            this.progressBar.DisplayFormat = SOLVIZA.Windows.Forms.DisplayFormat.Percentage;
            this.progressBar.Font = new System.Drawing.Font("SimSun", 9F, FontStyle.Regular);
            this.progressBar.Location = new System.Drawing.Point(0, 125);
            this.progressBar.Name = "progressBar";
            this.progressBar.ProgressBar = ((System.Drawing.Image)(resources.GetObject("progressBar.ProgressBar")));
            this.progressBar.ProgressBarSolid = ((System.Drawing.Image)(resources.GetObject("progressBar.ProgressBarSolid")));
            this.progressBar.Size = new System.Drawing.Size(480, 30);
            this.progressBar.TabIndex = 1;
            this.progressBar.Text = "ucProgressBar1";
            this.progressBar.TransParent = false;

            // 
            // lblFileName
            // 
            this.lblFileName.Enabled = false;
            this.lblFileName.Font = new System.Drawing.Font("SimSun", 20F, FontStyle.Regular);
            this.lblFileName.Location = new System.Drawing.Point(5, 160);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(470, 40);
            this.lblFileName.TabIndex = 2;
            lblFileName.TextHeight = 40;
            this.lblFileName.Visible = true;
            this.lblFileName.ForeColor = Color.FromArgb(200, 200, 200);

            // 
            // btnLoadUploadVar
            // 
            this.btnLoadUploadVar.LocalizableTextKeyword = "LoadConfig";
            this.btnLoadUploadVar.Location = new System.Drawing.Point(5, 720);
            this.btnLoadUploadVar.Name = "btnLoadUploadVar";
            this.btnLoadUploadVar.Size = new System.Drawing.Size(150, 70);
            this.btnLoadUploadVar.TabIndex = 4;
            this.btnLoadUploadVar.Text = "LoadConfig";
            this.btnLoadUploadVar.TextHeight = 70;
            this.btnLoadUploadVar.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnLoadUploadVar.TransParent = false;
            this.btnLoadUploadVar.Tapped += new System.EventHandler(this.btnLoadUploadVar_Tapped);

            // 
            // btnSendUploadVar
            // 
            this.btnSendUploadVar.LocalizableTextKeyword = "SendConfig";
            this.btnSendUploadVar.Location = new System.Drawing.Point(165, 720);
            this.btnSendUploadVar.Name = "btnSaveUploadVar";
            this.btnSendUploadVar.Size = new System.Drawing.Size(150, 70);
            this.btnSendUploadVar.TabIndex = 0;
            this.btnSendUploadVar.Text = "SendConfig";
            this.btnSendUploadVar.TextHeight = 70;
            this.btnSendUploadVar.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnSendUploadVar.TransParent = false;
            this.btnSendUploadVar.Tapped += new System.EventHandler(this.btnSendUploadVar_Tapped);
            // 
            // btnSaveUploadVar
            // 
            this.btnSaveUploadVar.LocalizableTextKeyword = "SaveConfig";
            this.btnSaveUploadVar.Location = new System.Drawing.Point(325, 720);
            this.btnSaveUploadVar.Name = "btnSaveUploadVar";
            this.btnSaveUploadVar.Size = new System.Drawing.Size(150, 70);
            this.btnSaveUploadVar.TabIndex = 3;
            this.btnSaveUploadVar.Text = "SaveConfig";
            this.btnSaveUploadVar.TextHeight = 70;
            this.btnSaveUploadVar.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnSaveUploadVar.TransParent = false;
            this.btnSaveUploadVar.Tapped += new System.EventHandler(this.btnSaveUploadVar_Tapped);
            // 
            // SDCDeviceDataUploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnSaveUploadVar);
            this.Controls.Add(this.btnSendUploadVar);
            this.Controls.Add(this.btnLoadUploadVar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCDeviceDataUploadForm";
            this.Text = "SDCDeviceDataUploadForm";
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Builds an empty form. The grid has no rows and the title-bar OK button stays hidden
        /// until a list is rendered.
        /// </summary>
        public SDCDeviceDataUploadForm()
        {
            InitializeComponent();
            // The title starts as the device name. Loading a file later replaces it with the
            // header's name and notes.
            this.Title = SDCModule.SDCModule.SDCInstance.GetDeviceName();
            this.titleBar.Style = TitleBarStyle.OkCancel;
            this.titleBar.RightButton.Image = SOLVIZA.Resources.ImagesManager.General.Ok;
            // OK means save here, so it stays hidden until a rendered list gives it something to
            // save.
            this.titleBar.RightButton.Visible = false;
            // Tapping the title-bar OK runs OnSaveUpload.
            titleBar.RightButton.Tapped += new EventHandler(this.OnSaveUpload);
            this.RootMenu = null;
            this.uploadVarItems = null;
            this.sdcToolBar.Visible = false;
            this.SuspendLayout();
            // The grid hands custom drawing and tap handling back to this form.
            uploadVarList.OnDrawItem = this.PageList_OnDrawItem;
            uploadVarList.OnItemClicked = this.OnItemClicked;
            this.uploadVarList.Enabled = true;
            this.uploadVarList.Name = "uploadVarList";
            // The grid sits at y 120, over the same area as the progress bar (y 125) and the file
            // label (y 160). The status methods switch visibility between them instead of moving
            // anything.
            this.uploadVarList.Location = new Point(0, 120);
            this.Controls.Add(uploadVarList);
            this.ResumeLayout(false);
            // Removing before adding keeps exactly one subscription. A delegate for the same
            // method on the same instance compares equal, so any earlier copy is dropped and the
            // handler fires once per event. OnClosing removes it again.
            SDCModule.SDCModule.SDCInstance.NotifyUIUpdateAsyncEvent -= new SDCModule.NotifyUIUpdateAsyncEventHandler(NotifyUploadVarDataUpdate);
            SDCModule.SDCModule.SDCInstance.NotifyUIUpdateAsyncEvent += new SDCModule.NotifyUIUpdateAsyncEventHandler(NotifyUploadVarDataUpdate);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, then adopts a ready-made list and header,
        /// which OnLoad renders.
        /// </summary>
        public SDCDeviceDataUploadForm(List<UploadVarDataInfo> uploadVarDataInfoList, UploadVarFileInfo uploadVarFileInfo)
        {
            InitializeComponent();
            this.Title = SDCModule.SDCModule.SDCInstance.GetDeviceName();
            this.titleBar.Style = TitleBarStyle.OkCancel;
            this.titleBar.RightButton.Image = SOLVIZA.Resources.ImagesManager.General.Ok;
            this.titleBar.RightButton.Visible = false;
            titleBar.RightButton.Tapped += new EventHandler(this.OnSaveUpload);
            this.RootMenu = null;
            this.uploadVarItems = null;
            this.sdcToolBar.Visible = false;
            this.SuspendLayout();
            uploadVarList.OnDrawItem = this.PageList_OnDrawItem;
            uploadVarList.OnItemClicked = this.OnItemClicked;
            this.uploadVarList.Enabled = true;
            this.uploadVarList.Name = "uploadVarList";
            this.uploadVarList.Location = new Point(0, 120);
            this.Controls.Add(uploadVarList);
            this.ResumeLayout(false);
            SDCModule.SDCModule.SDCInstance.NotifyUIUpdateAsyncEvent -= new SDCModule.NotifyUIUpdateAsyncEventHandler(NotifyUploadVarDataUpdate);
            SDCModule.SDCModule.SDCInstance.NotifyUIUpdateAsyncEvent += new SDCModule.NotifyUIUpdateAsyncEventHandler(NotifyUploadVarDataUpdate);
            // The caller's list object itself is kept. Edits made in this form change the caller's
            // entries, and a later file load clears that same list before replacing the field.
            this.uploadVarDataInfoList = uploadVarDataInfoList;
            this.uploadVarFileInfo = uploadVarFileInfo;
        }


        /// <summary>
        /// Handler for the module's asynchronous UI-update event. It logs every message and, for
        /// message IDs 1034 and 1036, looks up the changed variable in uploadVarItems; no ID leads
        /// to any further action. Those two IDs require uploadVarItems to be set.
        /// </summary>
        private void NotifyUploadVarDataUpdate(uint messageID, uint changedItem)
        {
            LogHelper.WriteDebug(this.GetType(), " NotifyUploadVarDataUpdate , messageID:" + messageID.ToString() + ",changedItem:" + changedItem.ToString());
            switch ((int)messageID)
            {
                case 1034:
                case 1036:
                    var uploadVarItem = GetEditUploadVarItem(changedItem, uploadVarItems);
                    if (uploadVarItem != null)
                    {
                    }
                    break;
                case 1035:
                    break;
                case 1059:
                    break;
            }
        }

        /// <summary>
        /// After the base load, renders a list passed to the constructor and reveals the OK button.
        /// With no list, or an empty one, the form opens blank.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (uploadVarDataInfoList != null && uploadVarDataInfoList.Count > 0)
            {
                GenerateUploadVarList(uploadVarDataInfoList);
                this.titleBar.RightButton.Visible = true;
            }
        }

        /// <summary>
        /// Offline-mode refresh. It re-reads every variable without prompting (a forced read), and
        /// on success rebuilds the grid from the new working list. In online mode it does nothing.
        /// </summary>
        private void OnStartUpload()
        {
            if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Offline)
            {
                if (GetUploadVarProc(true))
                {
                    if (uploadVarDataInfoList != null)
                    {
                        // The grid is emptied first because the list overload of
                        // GenerateUploadVarList only appends rows.
                        if (uploadVarList.SDCItemList.Count != 0) uploadVarList.RemoveAllItems();
                        LogHelper.WriteDebug(this.GetType(), " GenerateUploadVarList ...");
                        GenerateUploadVarList(uploadVarDataInfoList);
                        this.titleBar.RightButton.Visible = true;
                        LogHelper.WriteDebug(this.GetType(), " GenerateUploadVarList OK !");
                    }
                }
            }
        }


        /// <summary>
        /// Unsubscribes before the base closing logic, so the module's UI-update event no longer
        /// reaches this form once it closes.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            SDCModule.SDCModule.SDCInstance.NotifyUIUpdateAsyncEvent -= new SDCModule.NotifyUIUpdateAsyncEventHandler(NotifyUploadVarDataUpdate);
            base.OnClosing(e);
        }

        /// <summary>
        /// Title-bar OK handler; an empty header means nothing happens. A file-loaded set is
        /// compared with its snapshot and, after confirmation, written back to fileNamePath. A
        /// file-loaded set here means a snapshot exists and no device values were read. Any other
        /// set goes to the save form.
        /// </summary>
        private void OnSaveUpload(object sender, EventArgs e)
        {
            if (!uploadVarFileInfo.IsEmpty())
            {
                // An empty valueList together with a snapshot means the data came from a file load
                // rather than a device read in this session.
                if (valueList.Count == 0 && uploadVarDataOriginalList != null)
                {
                    // A true result leads to the save prompt; false shows the unchanged message.
                    // Nothing is written when the comparison returns false.
                    if (SDCUploadVarMenuSupport.CompareFileData(uploadVarDataInfoList, uploadVarDataOriginalList, true))
                    {
                        System.Windows.Forms.DialogResult result = SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                            SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Save_UploadVar..."),
                            SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                            System.Windows.Forms.MessageBoxButtons.OKCancel,
                            System.Windows.Forms.MessageBoxIcon.Question
                        );
                        if (result == DialogResult.OK)
                        {
                            // The path is rebuilt from the header only if none is held yet.
                            if (string.IsNullOrEmpty(fileNamePath))
                            {
                                fileNamePath = SDCUploadVarMenuSupport.GetUploadVarFileName(uploadVarFileInfo);
                            }
                            // Overwrites the file at fileNamePath directly, without opening the
                            // save form.
                            SDCUploadVarMenuSupport.SaveDataToFile(uploadVarFileInfo, uploadVarDataInfoList, fileNamePath);
                            LogHelper.WriteDebug(this.GetType(), " Save Edit UploadVarFile OK :" + fileNamePath);
                            SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                               SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Save_UploadVar_OK"),
                               SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                               System.Windows.Forms.MessageBoxButtons.OK,
                               System.Windows.Forms.MessageBoxIcon.Information,5000
                            );
                        }
                    }
                    else
                    {
                        SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                          SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_UploadVar_DataUnchanged"),
                          SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                          System.Windows.Forms.MessageBoxButtons.OK,
                          System.Windows.Forms.MessageBoxIcon.Hand, 5000
                       );
                    }
                }
                else
                {
                    // Any exception from the save form is logged and swallowed, so this form stays
                    // usable.
                    try
                    {
                        using (SDCSaveUploadFileForm saveFrm = new SDCSaveUploadFileForm(uploadVarDataInfoList, uploadVarFileInfo))
                        {
                            saveFrm.ShowDialog();
                        }
                    }
                    catch (Exception exp)
                    {
                        LogHelper.WriteDebug(this.GetType(), "SDCSaveUploadFileForm err:" + exp.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The save button reads from the device with a confirmation prompt and then offers the
        /// save form. The boolean result is not used here.
        /// </summary>
        private void btnSaveUploadVar_Tapped(object sender, EventArgs e)
        {
            GetUploadVarProc(false);
        }

        /// <summary>
        /// Reads every variable in uploadVarItems.DrawList from the device, in order, into
        /// valueList, and converts the values into a new working list. It returns false only when a
        /// read fails, after closing the splash popup and re-enabling the buttons. It returns true
        /// when reading finishes, when the user cancels the prompt, or when there is nothing to
        /// read. ForcedRead skips both the confirmation prompt and the save form shown afterwards.
        /// </summary>
        private bool GetUploadVarProc(bool ForcedRead)
        {
            // The OK button is hidden at the start. This method never shows it again, so it stays
            // hidden until a caller renders a list.
            this.titleBar.RightButton.Visible = false;
            if (uploadVarItems != null && !uploadVarItems.IsDisposed && uploadVarItems.DrawList.Count > 0)
            {
                this.Title = SDCModule.SDCModule.SDCInstance.GetDeviceName();
                if (SDCModule.SDCModule.SDCInstance != null)
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.OK;
                    if (!ForcedRead)
                    {
                        result = SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                          SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_GET_UploadVar..."),
                          SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                          System.Windows.Forms.MessageBoxButtons.OKCancel,
                          System.Windows.Forms.MessageBoxIcon.Question
                        );
                    }
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // Disables the buttons and title bar, shows the progress bar and label,
                        // and hides and empties the grid. EndSaveUploadVarFormStatus later
                        // re-enables the controls but leaves the grid hidden.
                        BeginSaveUploadVarFormStatus();
                        GlobalPopupManager.ShowSplashingProgressPopup(_UploadVarSplashingPopupID,
                            SDCControlResourceManager.GetString("SDC_GET_UploadVar..."), SDCControlResourceManager.GetString("SDC_HART_Setup"));

                        // Provisional path from the device identity. Its characters feed the notes
                        // field below when a header has to be built.
                        fileNamePath = SDCUploadVarMenuSupport.GetUploadVarFileName(SDCModule.SDCModule.SDCInstance.DeviceIdentity);
                        // Cleared so that valueList positions line up with DrawList positions for
                        // GetUploadVarEditData.
                        valueList.Clear();
                        int index = 0;
                        int total = uploadVarItems.DrawList.Count;
                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), " GetDeviceUploadVarMenuData begin----");
                        foreach (SDCDrawBase drawBaseitem in uploadVarItems.DrawList)
                        {
                            string readValue = string.Empty;
                            if (SDCModule.SDCModule.SDCInstance.ReadVarValue(drawBaseitem, ref readValue))
                            {
                                index++;
                                // The integer division happens before the float conversion. With 3
                                // items, the progress steps are 33, 66 and 100.
                                float processValue = index * 100 / total;
                                this.progressBar.Value = processValue;
                                this.progressBar.Refresh();
                                valueList.Add(readValue);
                                GlobalPopupManager.SetSplashingProgressValue(_UploadVarSplashingPopupID, (int)processValue);
                            }
                            else
                            {
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), " ReadVarValue failed:----" + drawBaseitem.GetLabel() + "," + drawBaseitem.SymbolID.ToString());
                                GlobalPopupManager.CloseSplashingProgressPopup(_UploadVarSplashingPopupID);
                                EndSaveUploadVarFormStatus();
                                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_GET_UploadVar_Failed"),
                                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Hand, 5000
                                );
                                // One failed read stops the whole pass. The working list and the
                                // label are not updated, but fileNamePath already holds the
                                // provisional path.
                                return false;
                            }
                        }
                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), " GetDeviceUploadVarMenuData OK----" + valueList.Count.ToString());

                        // A header is built only when none exists. An existing header, such as one
                        // from a loaded file, is kept, and the final file name comes from it.
                        if (uploadVarFileInfo.IsEmpty())
                        {
                            // Variable 163 is read as the tag. If the read fails or returns empty
                            // text, the fixed tag literal below is used.
                            string tag = "";
                            if (!(SDCModule.SDCModule.SDCInstance.ReadVarValue(163, ref tag))
                                || string.IsNullOrEmpty(tag))
                            {
                                tag = "XXX";
                            }
                            // Takes the 14 characters that end 4 before the end of the path. For a
                            // 40-character path that is positions 22 to 35. The path must be at
                            // least 18 characters long, or Substring throws.
                            string notes = fileNamePath.Substring(fileNamePath.Length - 18, 14);
                            string name = SDCModule.SDCModule.SDCInstance.GetDeviceName();
                            string type = "Device";
                            // The header type is "User" in offline edit mode and "Device"
                            // otherwise.
                            if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Offline)
                                type = "User";
                            // The timestamp is local time in the "yyyy-MM-dd HH:mm:ss" format.
                            uploadVarFileInfo = new UploadVarFileInfo(tag, type, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), notes, name);
                        }

                        // The final path comes from the header and replaces the provisional one,
                        // and the label shows it.
                        fileNamePath = SDCUploadVarMenuSupport.GetUploadVarFileName(uploadVarFileInfo);
                        this.lblFileName.Text = fileNamePath;
                        // Pairs the DrawList items with valueList to produce the new working list.
                        uploadVarDataInfoList = SDCUploadVarMenuSupport.GetUploadVarEditData(uploadVarItems, valueList);
                        // Dropping the snapshot makes OnSaveUpload send freshly read data to the
                        // save form instead of comparing it with an older file.
                        uploadVarDataOriginalList = null;
                        GlobalPopupManager.CloseSplashingProgressPopup(_UploadVarSplashingPopupID);
                        EndSaveUploadVarFormStatus();
                        // Non-forced reads go on to the save form and the success message. Forced
                        // reads leave rendering and saving to the caller.
                        if (!ForcedRead)
                        {
                            try
                            {
                                using (SDCSaveUploadFileForm saveFrm = new SDCSaveUploadFileForm(uploadVarDataInfoList, uploadVarFileInfo))
                                {
                                    saveFrm.ShowDialog();
                                }
                            }
                            catch (Exception exp)
                            {
                                LogHelper.WriteDebug(this.GetType(), "SDCSaveUploadFileForm err:" + exp.Message);
                            }
                            SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                                SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_GET_UploadVar_OK"),
                                SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information, 5000
                            );
                        }
                    }
                }
            }
            return true;
        }

        private void btnLoadUploadVar_Tapped(object sender, EventArgs e)
        {
            LoadUploadVarProc(false);
        }

        /// <summary>
        /// Loads the working list from a file. When no path is held, it builds one from the tag in
        /// variable 163 plus the device identity, or from the identity alone when there is no tag.
        /// If that file is missing, it returns with only a log entry. A path already held from a
        /// read or an earlier load is used as is. ForcedLoad skips the prompt.
        /// </summary>
        private void LoadUploadVarProc(bool ForcedLoad)
        {
            // The grid is emptied first, even when the load stops afterwards.
            if (uploadVarList.SDCItemList.Count != 0) uploadVarList.RemoveAllItems();
            if (string.IsNullOrEmpty(fileNamePath))
            {
                string tag = "";
                if (!(SDCModule.SDCModule.SDCInstance.ReadVarValue(163, ref tag))
                    || string.IsNullOrEmpty(tag))
                {
                    fileNamePath = SDCUploadVarMenuSupport.GetUploadVarFileName(SDCModule.SDCModule.SDCInstance.DeviceIdentity);
                }
                else
                {
                    fileNamePath = SDCUploadVarMenuSupport.GetUploadVarFileName(tag, SDCModule.SDCModule.SDCInstance.DeviceIdentity);
                }
                if (!File.Exists(fileNamePath))
                {
                    LogHelper.WriteDebug(this.GetType(), "uploadVarFile not exist: " + this.lblFileName.Text);
                    return;
                }
            }

            if (!string.IsNullOrEmpty(fileNamePath))
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.OK;
                if (!ForcedLoad) result = SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                        SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Load_UploadVarMenu..."),
                        SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                        System.Windows.Forms.MessageBoxButtons.OKCancel,
                        System.Windows.Forms.MessageBoxIcon.Question
                    );
                if (result == DialogResult.OK)
                {
                    // GenerateUploadVarList shows its own message when the file yields no entries.
                    // The OK button and the label are set either way.
                    GenerateUploadVarList(fileNamePath);
                    this.titleBar.RightButton.Visible = true;
                    this.lblFileName.Text = fileNamePath;
                }
            }
        }

        /// <summary>
        /// Sends the working list to the device. It needs a rendered list and a path, asks for
        /// confirmation, and then runs the per-entry read-compare-write on a thread-pool thread so
        /// the UI stays responsive.
        /// </summary>
        private void btnSendUploadVar_Tapped(object sender, EventArgs e)
        {
            if (sendFlag)
            {
                return;
            }
            // OK is hidden as soon as a send starts, even if the prompt is cancelled. The send
            // path never shows it again.
            this.titleBar.RightButton.Visible = false;
            if (uploadVarList.SDCItemList.Count != 0 && !string.IsNullOrEmpty(fileNamePath))
            {
                System.Windows.Forms.DialogResult result = SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                  SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Send_UploadVar..."),
                  SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                  System.Windows.Forms.MessageBoxButtons.OKCancel,
                  System.Windows.Forms.MessageBoxIcon.Question
                );
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "send config...." + uploadVarDataInfoList.Count.ToString() + " ==========");
                    // The flag is raised before the worker is queued and cleared after the
                    // loop. Send taps are ignored while it is set.
                    sendFlag = true;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
                    {
                        int index = 0;
                        int readOkCount = 0;
                        int readTimeoutCnt = 0;
                        SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowSplashingProgressPopup(_UploadVarSplashingPopupID,
                               SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Send_UploadVar..."),
                               SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup")
                        );

                        // Each working-list entry is matched to a device variable by SymbolID.
                        // Entries with no match are skipped and count as neither ok nor error.
                        foreach (UploadVarDataInfo item in uploadVarDataInfoList)
                        {
                            var localSetting = GetEditUploadVarItem(item.SymbolID, uploadVarItems);
                            if (localSetting != null)
                            {
                                index++;
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), localSetting.SymbolID.ToString() + "," + localSetting.GetLabel() + "," + localSetting.GetVariableType() + "," + localSetting.GetVariableSize() + "," + item.Value + "-----" + index.ToString());
                                // Asks the module to read the variable before its value is taken,
                                // so the comparison below uses what the device reports.
                                SDCModule.SDCModule.SDCInstance.ReadVariables(new List<IntPtr>() { localSetting.GetItem() });
                                string readValue = string.Empty;
                                if (SDCModule.SDCModule.SDCInstance.ReadVarValue(localSetting, ref readValue))
                                {
                                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), localSetting.SymbolID.ToString() + " readValue: " + readValue + ", newValue:" + item.Value);
                                    if ((localSetting.GetVariableType() == variableType.SingleFloat || localSetting.GetVariableType() == variableType.SingleFloat) && readValue.Length > 8)
                                    {
                                    }
                                    else if (item.Value != readValue)
                                    {
                                        // A write happens only when the stored text differs from
                                        // the device text. readOkCount counts successful reads,
                                        // not writes; SetItemValue reports its own write failures
                                        // in a popup.
                                        SetItemValue(localSetting, item.Value);
                                    }
                                    readOkCount++;
                                    // Integer division over the full list count: 5 reads out of 8
                                    // entries gives 62. Skipped entries never advance the count,
                                    // so the bar can stop below 100.
                                    float processValue = readOkCount * 100 / uploadVarDataInfoList.Count;

                                    GlobalPopupManager.SetSplashingProgressValue(_UploadVarSplashingPopupID, (int)processValue);

                                    // Title updates are marshalled to the UI thread. The closures
                                    // capture the counters, so they show the values current when
                                    // each delegate runs.
                                    XmasCE.OS.UIHelper.UIThread(this, delegate
                                    {
                                        this.titleBar.Title = "Ok:" + readOkCount.ToString() + " err:" + readTimeoutCnt.ToString();
                                    }, delegate() { });

                                }
                                else
                                {
                                    readTimeoutCnt++;
                                    XmasCE.OS.UIHelper.UIThread(this, delegate
                                    {
                                        this.titleBar.Title = "Ok:" + readOkCount.ToString() + " err:" + readTimeoutCnt.ToString();
                                    }, delegate() { });
                                }
                            }
                        }

                        // The flag is cleared before the popup closes and the message appears, so
                        // a new send can start at that point.
                        sendFlag = false;
                        GlobalPopupManager.CloseSplashingProgressPopup(_UploadVarSplashingPopupID);

                        // The success message appears only when every entry was read. Otherwise
                        // the Ok/err counts in the title are the only result shown.
                        if (readOkCount == uploadVarDataInfoList.Count)
                        {
                            XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SendUploadVarMenuData OK ------");
                            XmasCE.OS.UIHelper.UIThread(this, delegate()
                            {
                                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Send_UploadVar_OK"),
                                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Information, 5000
                                );

                            }, delegate() { });


                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Writes one value text into a device variable through SDCVariable, parsing it by edit
        /// control type. It returns 0 on success, -1 when checkbox text is not hex, -2 when
        /// pre-edit actions fail, and otherwise the setter's code. Exceptions are logged and the
        /// result so far is returned. It runs on the send worker thread, so UI work is marshalled.
        /// </summary>
        private int SetItemValue(SDCDrawBase drawBaseitem, string strValue)
        {
            int result = 0;
            try
            {
                // The status is read here and read again before the commit, only for the log.
                instanceDataState status = drawBaseitem.GetVariableStatus();
                SDCVariable variableData = new SDCVariable(drawBaseitem.GetItem());
                if (variableData != null)
                {
                    if (variableData.InitialVariable() == RETURNCODE.SUCCESS)
                    {

                        if (variableData.DoPreEditActions() != RETURNCODE.SUCCESS)
                            return -2;

                        switch (variableData.EditControlType)
                        {
                            case VariableEditControlType.eCheckBox:
                                uint bitEnumValue = 0;
                                try
                                {
                                    // Checkbox text is parsed as hex, with or without the prefix.
                                    // "0x1F" and "1F" both give 31.
                                    if (strValue.Contains("0x") || strValue.Contains("0X"))
                                    {
                                        bitEnumValue = Convert.ToUInt32(strValue.Substring(2, strValue.Length - 2), 16);
                                    }
                                    else bitEnumValue = Convert.ToUInt32(strValue, 16);
                                }
                                catch (Exception e)
                                {
                                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), strValue + "Parse err: " + e.Message);
                                    return -1;
                                }
                                result = variableData.SetCheckBoxValue(bitEnumValue);
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetCheckBoxValue :" + strValue + "," + bitEnumValue.ToString());
                                break;
                            case VariableEditControlType.eComboBox:
                                // If the list cannot be read or no description matches the text,
                                // enumValue stays 0 and 0 is set.
                                uint enumValue = 0;
                                List<SDCModule.EnumData> itemList;
                                string selectedEnum;
                                if (variableData.GetComboBoxValue(out itemList, out selectedEnum) == RETURNCODE.SUCCESS)
                                {
                                    foreach (SDCModule.EnumData item in itemList)
                                    {
                                        if (item.DescriptionString == strValue)
                                        {
                                            enumValue = item.EnumValue;
                                            break;
                                        }
                                    }
                                }
                                result = variableData.SetComboBoxValue(enumValue);
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetComboBoxValue :" + enumValue.ToString());
                                break;
                            case VariableEditControlType.eDateBox:
                                result = variableData.SetDateBoxValue(strValue);
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetDateBoxValue :" + strValue);
                                break;
                            case VariableEditControlType.eEditBox:
                                result = variableData.SetEditBoxValue(strValue);
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetEditBoxValue :" + strValue);
                                break;
                        }

                        // A non-zero result shows a failure popup on the UI thread, and no device
                        // write is attempted.
                        if (result != 0)
                        {
                            XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetValue failed:" + drawBaseitem.SymbolID.ToString());

                            XmasCE.OS.UIHelper.UIThread(this, delegate()
                            {
                                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Write_UploadVar_Failed"),
                                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Hand, 5000
                                );

                            }, delegate() { });
                        }
                        else if (SDCModule.SDCModule.SDCInstance.IsVariablesChanged())
                        {
                            status = drawBaseitem.GetVariableStatus();
                            XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "CommitChange ... " + drawBaseitem.SymbolID.ToString() + " , " + status.ToString() + " *****");
                            // The device write happens only when the module reports changed
                            // variables. Its outcome is only logged and does not change the
                            // returned result.
                            if (SDCModule.SDCModule.SDCInstance.WriteVarValue(drawBaseitem))
                            {
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetItemValue OK: " + drawBaseitem.GetVariableStatus().ToString());
                            }
                            else XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetItemValue Failed:------ " + drawBaseitem.GetVariableStatus().ToString());
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "SetItemValue err: " + exp.Message);
            }
            return result;
        }

        /// <summary>
        /// Puts the form into the reading state. The grid is emptied because the read replaces its
        /// data.
        /// </summary>
        private void BeginSaveUploadVarFormStatus()
        {
            this.progressBar.Visible = true;
            this.lblFileName.Visible = true;
            this.uploadVarList.Visible = false;
            this.btnSendUploadVar.Enabled = false;
            this.btnSaveUploadVar.Enabled = false;
            this.btnLoadUploadVar.Enabled = false;
            this.titleBar.Enabled = false;
            if (uploadVarList.SDCItemList.Count != 0) uploadVarList.RemoveAllItems();
        }

        /// <summary>
        /// Re-enables the controls but leaves the progress bar shown and the grid hidden until
        /// LoadUploadVarFormStatus switches back.
        /// </summary>
        private void EndSaveUploadVarFormStatus()
        {
            this.btnSendUploadVar.Enabled = true;
            this.btnSaveUploadVar.Enabled = true;
            this.btnLoadUploadVar.Enabled = true;
            this.titleBar.Enabled = true;
        }

        /// <summary>
        /// Switches to the list view. Both GenerateUploadVarList overloads call it before adding
        /// rows.
        /// </summary>
        private void LoadUploadVarFormStatus()
        {
            this.progressBar.Visible = false;
            this.lblFileName.Visible = false;
            this.uploadVarList.Visible = true;
        }

        /// <summary>
        /// Progress callback for a device upload. It passes the cancel flag back through the ref
        /// parameter, then handles three cases on the UI thread. A negative value is a timeout: it
        /// closes the popup, re-enables the controls and shows a message. Exactly 100 finishes the
        /// upload: it builds a header if needed, saves the menu data and re-enables the controls,
        /// showing a success message in offline mode only. Any other value just moves the bar.
        /// </summary>
        protected void OnNotifyDeviceUploadProcessEvent(float process, ref bool isUserCanel)
        {
            isUserCanel = isUserCancel;
            XmasCE.OS.UIHelper.UIThread(this, delegate()
            {
                if (process < 0)
                {
                    SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.CloseSplashingProgressPopup(_UploadVarSplashingPopupID);
                    EndSaveUploadVarFormStatus();
                    SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                        SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_GET_UploadVar_Timeout"),
                        SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Hand, 5000
                    );
                }
                else
                {
                    this.progressBar.Value = process;
                    // Exact float comparison, so only a report of exactly 100 finishes; a report
                    // of 99.9 only moves the bar.
                    if (process == 100)
                    {
                        this.lblFileName.Text = fileNamePath;
                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), " GetDeviceUploadVarMenuData OK----");

                        if (uploadVarFileInfo.IsEmpty())
                        {
                            string tag = "";
                            if (!(SDCModule.SDCModule.SDCInstance.ReadVarValue(163, ref tag))
                                || string.IsNullOrEmpty(tag))
                            {
                                tag = "XXX";
                            }
                            string notes = fileNamePath.Substring(fileNamePath.Length - 18, 14);
                            string name = SDCModule.SDCModule.SDCInstance.GetDeviceName();
                            string type = "Device";
                            if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Offline)
                                type = "User";
                            uploadVarFileInfo = new UploadVarFileInfo(tag, type, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), notes, name);
                        }

                        // Saves the values held by uploadVarItems, not the working list, under the
                        // current header.
                        SDCUploadVarMenuSupport.SaveUploadVarMenuData(uploadVarItems, uploadVarFileInfo);
                        SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.CloseSplashingProgressPopup(_UploadVarSplashingPopupID);
                        EndSaveUploadVarFormStatus();
                        if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Offline)
                            SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                                SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_GET_UploadVar_OK"),
                                SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information, 5000
                            );
                    }
                }
            }, delegate()
            {
            });
        }

        /// <summary>
        /// Loads a file into the working list and the header; the header is replaced through the
        /// ref argument. It then renders the rows and takes a snapshot. When the file yields
        /// nothing, it shows a message and returns with the old list already cleared and the grid
        /// left as the caller set it.
        /// </summary>
        private void GenerateUploadVarList(string fileName)
        {
            // Clears the old list object in place, so a list handed to the constructor is emptied
            // as well.
            if (uploadVarDataInfoList != null) uploadVarDataInfoList.Clear();
            uploadVarDataInfoList = SDCUploadVarMenuSupport.LoadUploadVarMenuDataFileEx(fileName, ref uploadVarFileInfo);
            if (uploadVarDataInfoList == null || uploadVarDataInfoList.Count == 0)
            {
                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_UploadVarFile_NotExist"),
                    SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Hand, 5000
                );
                return;
            }
            else
            {
                LoadUploadVarFormStatus();
                // Name and notes are joined with no separator.
                this.Title = uploadVarFileInfo.name + uploadVarFileInfo.notes;
                uploadVarDataOriginalList = null;
                foreach (var item in uploadVarDataInfoList)
                {
                    SDCListItemData obj = new SDCListItemData();
                    obj.Enabled = true;
                    obj.ItemStyle = ListItemStyle.ListItem_Grid_2;
                    obj.HeadText = item.Label;
                    obj.TailText = item.Value;
                    obj.UnitText = item.Unit;
                    obj.Checked = item.IsMark;
                    uploadVarList.AddItem(obj);
                }
                // The snapshot is taken after the rows are built. OnSaveUpload compares the edited
                // working list against it.
                uploadVarDataOriginalList = SDCUploadVarMenuSupport.CloneUploadVarFileData(uploadVarDataInfoList);
                uploadVarList.Refresh();
            }
        }

        /// <summary>
        /// Renders a given list by appending one row per entry; callers clear the grid first. It
        /// drops the snapshot, so OnSaveUpload uses the save form. A null or empty list does
        /// nothing, not even switching the view.
        /// </summary>
        private void GenerateUploadVarList(List<UploadVarDataInfo> uploadVarDataList)
        {
            if (uploadVarDataList == null || uploadVarDataList.Count == 0)
                return;
            LoadUploadVarFormStatus();
            uploadVarDataOriginalList = null;

            foreach (var item in uploadVarDataList)
            {
                SDCListItemData obj = new SDCListItemData();
                obj.Enabled = true;
                obj.ItemStyle = ListItemStyle.ListItem_Grid_2;
                obj.HeadText = item.Label;
                obj.TailText = item.Value;
                obj.UnitText = item.Unit;
                obj.Checked = item.IsMark;
                uploadVarList.AddItem(obj);
            }

            uploadVarList.Refresh();
        }

        /// <summary>
        /// Handles a row tap. It finds the working entry by label and the device variable by
        /// SymbolID, then opens the editor for the variable's edit control type. Nothing happens if
        /// either lookup fails or the variable does not initialise.
        /// </summary>
        private void OnItemClicked(SDCListItemData item)
        {
            UploadVarDataInfo varInfo = GetEditUploadVarInfo(item);
            if (varInfo != null)
            {
                SDCDrawBase uploadVarItem = GetEditUploadVarItem(varInfo.SymbolID, uploadVarItems);
                if (uploadVarItem != null)
                {
                    SDCVariable variableData = new SDCVariable(uploadVarItem.GetItem());
                    if (variableData != null && variableData.InitialVariable() == RETURNCODE.SUCCESS)
                    {
                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), item.HeadText + " EditType: " + variableData.EditControlType.ToString() + ", varType: " + variableData.CurrentType.ToString() + ", size: " + varInfo.Size.ToString());
                        switch (variableData.EditControlType)
                        {
                            case VariableEditControlType.eCheckBox:
                                EditBitEnumParam(item, varInfo, variableData, uploadVarItem.GetVariableSize());
                                break;
                            case VariableEditControlType.eComboBox:
                                EditEnumParam(item, varInfo, variableData);
                                break;
                            case VariableEditControlType.eDateBox:
                                // Date text is split on '/'. The first part is the month and the
                                // second the day, and the year is always replaced with the current
                                // one. A day that does not exist in that year throws; the
                                // exception is caught and logged, and no editor opens.
                                string[] array = item.TailText.Split('/');
                                if (array.Length == 3)
                                {
                                    try
                                    {
                                        int year = int.Parse(array[2]);
                                        if (year != DateTime.Now.Year)
                                        {
                                            year = DateTime.Now.Year;
                                        }
                                        DateTime dateTime = new DateTime(year, int.Parse(array[0]), int.Parse(array[1]));
                                        EditDateParam(item, varInfo, dateTime);
                                    }
                                    catch (Exception)
                                    {
                                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "Parse date err: " + item.TailText);
                                    }
                                }

                                break;
                            case VariableEditControlType.eEditBox:
                                // The trimmed value is parsed as a float, and the bounds are
                                // chosen by signedness and byte size.
                                string showValue = varInfo.Value.Trim();
                                if (variableData.CurrentType == variableType.Signed_Integer)
                                {
                                    if (varInfo.Size == 1)
                                    {
                                        // A 1-byte signed value is limited to -128 through 127.
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), -128, 127);
                                        break;
                                    }
                                    else if (varInfo.Size == 2)
                                    {
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), -32768, 32767);
                                        break;
                                    }
                                    else if (varInfo.Size >= 3 && varInfo.Size < 8)
                                    {
                                        // Sizes 3 through 7 all share the 32-bit bounds.
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), -2147483648, 2147483647);
                                        break;
                                    }
                                    else if (varInfo.Size == 8)
                                    {
                                        // The bounds are passed as float, so the 64-bit limits
                                        // become their nearest float values.
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), -9223372036854775808, 9223372036854775807);
                                        break;
                                    }

                                }
                                else if (variableData.CurrentType == variableType.Unsigned_Integer)
                                {
                                    if (varInfo.Size == 1)
                                    {
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), 0, 255);
                                        break;
                                    }
                                    else if (varInfo.Size == 2)
                                    {
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), 0, 65535);
                                        break;
                                    }
                                    else if (varInfo.Size >= 3 && varInfo.Size < 8)
                                    {
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), 0, 4294967295);
                                        break;
                                    }
                                    else if (varInfo.Size == 8)
                                    {
                                        EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Numeric, float.Parse(showValue), 0, 18446744073709551615);
                                        break;
                                    }

                                }
                                else if (variableData.CurrentType == variableType.SingleFloat || variableData.CurrentType == variableType.DoubleFloat)
                                {
                                    // Floating types use the Decimal style, for which
                                    // EditNumericParam replaces these bounds with the full double
                                    // range.
                                    EditNumericParam(uploadVarItem, variableData, item, varInfo, SOLVIZA.Windows.Forms.TextStyle.Decimal, float.Parse(showValue), float.MinValue, float.MaxValue);
                                    break;
                                }
                                else if (variableData.CurrentType == variableType.Ascii
                                    || variableData.CurrentType == variableType.ISO_Latin_1
                                    || variableData.CurrentType == variableType.Packed_Ascii
                                    || variableData.CurrentType == variableType.Password)
                                {
                                    // Text types use the keypad editor, with length capped at the
                                    // entry's size.
                                    EditStringParam(item, varInfo);
                                    break;
                                }

                                // Any other type, or an integer size not listed above, opens no
                                // editor.
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws each row with the shared helper. The last argument is true when the row's bottom
        /// is at least one row height above the form's bottom. With a height of 800 and 60-pixel
        /// rows, that holds for rows ending at or before 740.
        /// </summary>
        private void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            SDCUIHelper.DrawNormalItem(g,
                itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle, false, obj.Checked, false, (itemRect.Bottom) <= (this.Height - itemRect.Height));
        }

        /// <summary>
        /// Linear search of DrawList that returns the first variable item with the given SymbolID,
        /// or null. The menu argument must not be null.
        /// </summary>
        private SDCDrawBase GetEditUploadVarItem(uint SymbolID, SDCDrawBase uploadVarItems)
        {
            foreach (var item in uploadVarItems.DrawList)
            {
                if (item.IsVariable() && item.SymbolID == SymbolID)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first working entry whose Label equals the row's HeadText, or null.
        /// </summary>
        private UploadVarDataInfo GetEditUploadVarInfo(SDCListItemData obj)
        {
            foreach (var list in uploadVarDataInfoList)
            {
                if (list.Label == obj.HeadText)
                {
                    return list;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first working entry with the given SymbolID, or null.
        /// </summary>
        private UploadVarDataInfo GetEditUploadVarInfo(uint symbolID)
        {
            foreach (var list in uploadVarDataInfoList)
            {
                if (list.SymbolID == symbolID)
                {
                    return list;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first grid row whose HeadText equals the label, or null.
        /// </summary>
        private SDCListItemData GetEditListItemData(string label)
        {
            foreach (var list in uploadVarList.SDCItemList)
            {
                if (list.HeadText == label)
                {
                    return list;
                }
            }

            return null;
        }

        /// <summary>
        /// After an enum variable that serves as a unit changes, copies its new text into the Unit
        /// of every working entry whose RelationsUnitID equals unitID, and into the matching rows.
        /// A unitID of 0 means no relation, so it returns at once. Entries whose variable is
        /// missing from uploadVarItems are logged and skipped.
        /// </summary>
        private void UpdateEditUnitRelationsVar(SDCListItemData objUnit, uint unitID)
        {
            if (unitID == 0) return;

            bool ret = false;
            foreach (UploadVarDataInfo varInfo in uploadVarDataInfoList)
            {
                if (varInfo.RelationsUnitID == unitID)
                {
                    var uploadVarItem = GetEditUploadVarItem(varInfo.SymbolID, uploadVarItems);
                    if (uploadVarItem != null)
                    {
                        varInfo.Unit = objUnit.TailText;
                        SDCListItemData obj = GetEditListItemData(varInfo.Label);
                        if (obj != null)
                        {
                            obj.UnitText = varInfo.Unit;
                            ret = true;
                        }
                        else XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "GetEditListItemData err --- " + unitID.ToString());
                    }
                    else XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "GetEditUploadVarItem err --- " + unitID.ToString());
                }

            }

            // Repaints only when at least one row's unit text changed.
            if (ret) this.uploadVarList.Refresh();
        }

        /// <summary>
        /// String editor. It opens a keypad with the current text, or a single space when the text
        /// is empty. On OK, the trimmed text goes into both the row and the entry and the method
        /// returns true. Cancel or an exception returns false.
        /// </summary>
        private bool EditStringParam(SDCListItemData obj, UploadVarDataInfo varInfo)
        {
            using (SDCKeypadBox keyPadBox = new SDCKeypadBox(false, false))
            {
                keyPadBox.Title = obj.HeadText;
                string padStr = obj.TailText.Trim();
                if (!string.IsNullOrEmpty(padStr))
                    keyPadBox.PadText = padStr;
                else
                {
                    keyPadBox.PadText = " ";
                }
                // The entry's size is the keypad's maximum length.
                keyPadBox.MaxLength = (int)varInfo.Size;
                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "EditStringParam() ..." + obj.HeadText + "," + keyPadBox.PadText + "," + keyPadBox.MaxLength.ToString());

                try
                {
                    System.Windows.Forms.DialogResult result = keyPadBox.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "after Value: " + keyPadBox.PadText.Trim());
                        obj.TailText = keyPadBox.PadText.Trim();
                        varInfo.Value = obj.TailText;
                        return true;
                    }
                }
                catch (Exception exp)
                {
                    LogHelper.WriteDebug(typeof(SDCDeviceDataUploadForm), exp.StackTrace);
                }
            }

            return false;
        }

        /// <summary>
        /// Date editor. On OK it writes the date back as month/day/year without zero padding (month
        /// 3, day 5 becomes "3/5/" followed by the year), the same layout the tap handler splits.
        /// </summary>
        private bool EditDateParam(SDCListItemData obj, UploadVarDataInfo varInfo, DateTime date)
        {
            using (DateEditForm frm = new DateEditForm(false, new DateTimeEx(date)))
            {
                frm.DisplayHomeButton(false);
                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "EditDateParam() ..." + obj.TailText);
                frm.Title = obj.HeadText;
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    obj.TailText = frm.CurrentDate.Date.Month.ToString() + "/" + frm.CurrentDate.Date.Day.ToString() + "/" + frm.CurrentDate.Date.Year.ToString();
                    varInfo.Value = obj.TailText;
                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "after Value: " + obj.TailText);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Numeric editor. It shows a box bounded by lower and upper (Numeric style only), with
        /// values rounded to decimalLimit digits. On OK it sets the text through the variable's
        /// edit box: success updates the row and entry, failure shows the error form. It returns
        /// true on OK and false on cancel.
        /// </summary>
        private bool EditNumericParam(SDCDrawBase drawBaseitem, SDCVariable variableData, SDCListItemData obj, UploadVarDataInfo varInfo, SOLVIZA.Windows.Forms.TextStyle style, float value, float lower, float upper)
        {
            string tempValue = string.Empty;
            // Stale, edited or invalid variables are re-read from the device first, so showValue
            // reflects the device.
            if (drawBaseitem.GetVariableStatus() == instanceDataState.STALE
                || drawBaseitem.GetVariableStatus() == instanceDataState.EDITED
                || drawBaseitem.GetVariableStatus() == instanceDataState.INVALID)
            {
                SDCModule.SDCModule.SDCInstance.ReadVarValue(drawBaseitem, ref tempValue);
            }

            string showValue = string.Empty;
            if (!string.IsNullOrEmpty(tempValue))
            {
                showValue = tempValue;
            }
            else
            {
                // Otherwise the current display value is used, without its unit when the item is
                // an SDCDrawVariable.
                SDCDrawVariable drawVariable = drawBaseitem as SDCDrawVariable;
                if (drawVariable != null)
                {
                    showValue = drawVariable.GetDisplayValueWithoutUnit();
                }
                else
                {
                    showValue = drawBaseitem.GetDisplayValue();
                }

            }


            // A negative limit becomes 0. For floats with a limit of 0, the digit count comes from
            // the stored text: "12.345" gives 3, and text without exactly one dot, such as "12",
            // gives 6.
            int decimalLimit = variableData.DecimalLimit;
            if (decimalLimit < 0) decimalLimit = 0;
            if ((variableData.CurrentType == variableType.SingleFloat
                    || variableData.CurrentType == variableType.DoubleFloat)
                    && decimalLimit == 0)
            {
                var tempStrs = varInfo.Value.Split('.');
                if (tempStrs.Length == 2)
                {
                    decimalLimit = tempStrs[1].Length;
                }
                else decimalLimit = 6;
            }

            // The Decimal style ignores lower and upper and uses the full double range.
            using (SDCNewNumericBox numericBox = new SDCNewNumericBox(style == SOLVIZA.Windows.Forms.TextStyle.Numeric ? Math.Round(lower, decimalLimit) : double.MinValue, style == SOLVIZA.Windows.Forms.TextStyle.Numeric ? Math.Round(upper, decimalLimit) : double.MaxValue, decimalLimit))
            {
                try
                {
                    numericBox.Style = style;
                    numericBox.Value = Math.Round(value, decimalLimit);
                    numericBox.Title = varInfo.Label;
                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "EditNumericParam() ..." + numericBox.Style.ToString() + "," + numericBox.Value.ToString() + "," + numericBox.Title + "," + decimalLimit.ToString() + "," + showValue);
                    if (numericBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var dValue = Math.Round(numericBox.Value, decimalLimit);
                        // Fixed-point format: 12.3456 with a limit of 2 gives "12.35".
                        string valueText = dValue.ToString("F" + decimalLimit);
                        if (style == SOLVIZA.Windows.Forms.TextStyle.Numeric)
                        {
                            if (SDCModule.SDCModule.SDCInstance.GetDeviceName().ToUpper().Contains("P628"))
                            {
                                if (varInfo.SymbolID == 8538 || varInfo.SymbolID == 8543 || varInfo.SymbolID == 9028)
                                {
                                    dValue = Math.Round(numericBox.Value * 10000, decimalLimit);
                                    valueText = Convert.ToString(dValue * 0.0001);
                                }
                            }
                            // In Numeric style the text sent is the value cast to long, so 42.0
                            // becomes "42".
                            valueText = ((long)dValue).ToString();
                        }
                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "after Value: " + valueText);
                        // Pre-edit and post-edit actions run only in online edit mode.
                        if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Online)
                            variableData.DoPreEditActions();
                        int res = variableData.SetEditBoxValue(valueText);

                        if (res != 0)
                        {
                            // A non-zero code shows the error form and leaves the row and the
                            // entry unchanged.
                            NotifySetValueFailed(res);
                        }
                        else
                        {
                            obj.TailText = valueText;
                            varInfo.Value = obj.TailText;
                        }

                        // After the attempt, the value shown before editing is set back into the
                        // variable. Only the row and the working entry keep the new text, and a
                        // later send writes any difference.
                        variableData.SetEditBoxValue(showValue);

                        if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Online)
                            variableData.DoPostEditActions();
                        // This check only logs the old and new values.
                        if (SDCModule.SDCModule.SDCInstance.IsVariablesChanged())
                        {
                            XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "VariablesChanged, new " + valueText + ", oldValue:" + showValue);
                        }
                        return true;
                    }

                }
                finally
                {
                    numericBox.Dispose();
                    numericBox.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Enum editor. It shows a radio list of descriptions, preselecting the one that matches
        /// the current text, or none (-1). On OK it maps the chosen index to its text and enum
        /// value. If the text changed, it updates the row, the entry and any entries that use this
        /// variable as their unit. It returns true on OK and false on cancel, an empty list or a
        /// failed read.
        /// </summary>
        private bool EditEnumParam(SDCListItemData obj, UploadVarDataInfo varInfo, SDCVariable variableData)
        {
            string selectedEnum;
            List<EnumData> itemList;
            if (variableData.GetComboBoxValue(out itemList, out selectedEnum) == RETURNCODE.SUCCESS)
            {
                if (itemList == null || itemList.Count == 0) return false;
                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), obj.HeadText + " ItemList: " + itemList.Count.ToString() + ", selectedEnum: " + selectedEnum);

                var enumItems = new List<string>();
                // Maps each list index to its enum value, in step with enumItems.
                Dictionary<int, uint> itemDictionary = new Dictionary<int, uint>();
                int i_index = 0;
                int selectedIndex = -1;
                foreach (var sItem in itemList)
                {
                    enumItems.Add(sItem.DescriptionString);
                    itemDictionary.Add(i_index, sItem.EnumValue);
                    if (sItem.DescriptionString == obj.TailText)
                    {
                        selectedIndex = i_index;
                    }
                    i_index++;
                }

                if (enumItems != null && enumItems.Count > 0)
                {
                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "before enumValue: " + (selectedIndex >= 0 ? itemDictionary[selectedIndex].ToString() : "-1") + ", string: " + obj.TailText);
                    using (SDCRadioListForm sdcRadioForm = new SDCRadioListForm(obj.HeadText, enumItems.ToArray(), selectedIndex))
                    {
                        try
                        {
                            XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "begin show SDCRadioListForm ... ");
                            sdcRadioForm.DisplayHomeButton(false);
                            if (sdcRadioForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                var readTailText = enumItems[sdcRadioForm.SelectedIndex];
                                var enumValue = itemDictionary[sdcRadioForm.SelectedIndex];
                                if (readTailText != obj.TailText)
                                {
                                    obj.TailText = readTailText;
                                    varInfo.Value = obj.TailText;
                                    // This variable's SymbolID is the unit ID that dependent
                                    // entries carry in RelationsUnitID.
                                    UpdateEditUnitRelationsVar(obj, varInfo.SymbolID);
                                }
                                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "after enumValue: " + enumValue.ToString() + ", string: " + obj.TailText);
                                return true;
                            }
                        }
                        finally
                        {
                            sdcRadioForm.Dispose();
                            sdcRadioForm.Close();
                        }
                    }
                }
            }
            else
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "GetComboBoxValue failed!");
            }

            return false;
        }

        /// <summary>
        /// Bit-enum editor. It parses the current hex text and preselects every item whose
        /// EnumValue shares a bit with it. On OK it ORs the chosen items' values into new text. It
        /// returns false only when the text fails to parse or the item list is empty.
        /// </summary>
        private bool EditBitEnumParam(SDCListItemData obj, UploadVarDataInfo varInfo, SDCVariable variableData, uint size)
        {
            List<EnumData> itemList = null;
            uint bitEnumValue = 0;
            try
            {
                if (obj.TailText.Contains("0x") || obj.TailText.Contains("0X"))
                {
                    bitEnumValue = Convert.ToUInt32(obj.TailText.Substring(2, obj.TailText.Length - 2), 16);
                }
                else bitEnumValue = Convert.ToUInt32(obj.TailText, 16);
            }
            catch (Exception e)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), obj.TailText + "Parse err: " + e.Message);
                return false;
            }

            uint value = 0;
            if (variableData.GetCheckBoxValue(ref itemList, ref value) == RETURNCODE.SUCCESS)
            {
                if (itemList == null || itemList.Count == 0) return false;
                var enumItems = new List<string>();
                var selectedIndexs = new List<int>();
                int i_index = 0;
                string strLabel = string.Empty;
                foreach (var item in itemList)
                {
                    enumItems.Add(item.DescriptionString);
                    // A current value of 0x05 selects the items with values 0x01 and 0x04, but not
                    // 0x02.
                    if ((bitEnumValue & item.EnumValue) != 0)
                    {
                        selectedIndexs.Add(i_index);
                        strLabel += item.DescriptionString + "|";
                    }
                    i_index++;
                }

                XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "before bitEnumValue: " + bitEnumValue.ToString("X") + ", string: " + strLabel);
                using (SDCCheckListBox  sdcBitEnumForm = new SDCCheckListBox(obj.HeadText, enumItems.ToArray(), selectedIndexs.ToArray(), true))
                {
                    try
                    {
                        sdcBitEnumForm.DisplayHomeButton(false);
                        if (sdcBitEnumForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var selectedIndexs_temp = sdcBitEnumForm.SelectedIndexArray;
                            uint bitValue = 0;
                            strLabel = string.Empty;
                            foreach (var i_temp in selectedIndexs_temp)
                            {
                                bitValue = bitValue | itemList[i_temp].EnumValue;
                                strLabel += itemList[i_temp].DescriptionString + "|";
                            }

                            // Padded to size*2 hex digits: size 2 with bits 0x01 and 0x08 gives
                            // "0x0009".
                            obj.TailText = "0x" + bitValue.ToString("X" + (size * 2).ToString());
                            varInfo.Value = obj.TailText;
                            XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "after bitEnumValue: " + obj.TailText + ", string: " + strLabel);
                        }
                    }
                    finally
                    {
                        sdcBitEnumForm.Dispose();
                        sdcBitEnumForm.Close();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Shows a modal message whose text is looked up from the error code.
        /// </summary>
        protected void NotifySetValueFailed(int errorCode)
        {
            using (SDCMessageForm frm = new SDCMessageForm())
            {
                frm.Title = SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Variable_Invalid_Input_Title");
                frm.MessageBox.Text = SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetSDC625APPErrorString(errorCode);
                frm.ShowDialog();
            }
        }

        public SDCDrawMainTable RootMenu
        {
            get { return this.rootMenu; }
            set { this.rootMenu = value; }
        }

        /// <summary>
        /// Stores only the reference. It must be called before reading, sending, editing rows or
        /// handling notifications, since all of them search its DrawList.
        /// </summary>
        public void SetUploadVarItems(SDCDrawBase uploadVarItems)
        {
            this.uploadVarItems = uploadVarItems;
        }
    }
}
