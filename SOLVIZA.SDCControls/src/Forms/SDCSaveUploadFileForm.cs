/*
 * A dialog showing the upload file's metadata as five rows: name, type, time, the ddInfo display
 * string and notes. It saves the uploaded variable data when the title bar's OK button is tapped.
 * The constructor builds the rows from uploadVarFileInfo. OnItemClicked sends taps on the name and
 * notes rows to EditStringParam, which writes accepted text into both the info object and the row.
 * OnSaveUpload checks its inputs and the file name, asks before overwriting an existing file, then
 * saves and sets DialogResult to OK. Rows are told apart only by their localised heading text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.IO.Log;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCSaveUploadFileForm : ucThreadForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The caller's object; EditStringParam changes its name and notes fields, and OnSaveUpload
        /// saves it.
        /// </summary>
        private UploadVarFileInfo uploadVarFileInfo = null;
        /// <summary>
        /// The data that SaveDataToFile writes; an empty list makes the OK tap do nothing.
        /// </summary>
        private List<UploadVarDataInfo> uploadVarDataInfoList = null;
        protected ucTitleBar titleBar;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it was created; the grid and title bar go through
            // base disposal as child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Cancel;
            this.titleBar.TabIndex = 0;
            // 
            // SDCDeviceDataUploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCDeviceDataUploadForm";
            this.Text = "SDCDeviceDataUploadForm";
            this.Controls.Add(this.titleBar);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Created when the field is initialised, before the constructor body; it is added to
        /// Controls at the end of the constructor.
        /// </summary>
        protected ucSDCBasePageGrid<SDCListItemData> pageList = new ucSDCBasePageGrid<SDCListItemData>();

        /// <summary>
        /// uploadVarFileInfo must be non-null, because its fields are read here without a check.
        /// </summary>
        public SDCSaveUploadFileForm(List<UploadVarDataInfo> uploadVarDataInfoList, UploadVarFileInfo uploadVarFileInfo)            
        {
            this.uploadVarFileInfo = uploadVarFileInfo;
            this.uploadVarDataInfoList = uploadVarDataInfoList;

            // Must come before the title-bar setup below, because the title bar is created here.
            InitializeComponent();

            this.titleBar.Title = StringsManager.GetString("SDC_Save_UploadVarTitle");
            // Replaces the Cancel style set in InitializeComponent.
            this.titleBar.Style = TitleBarStyle.Save;
            this.titleBar.RightButton.Image = ImagesManager.General.Ok;
            this.titleBar.RightButton.Visible = true;
            // The right button is the only way to save.
            this.titleBar.RightButton.Tapped += OnSaveUpload;
            this.titleBar.IsShowHome = false;

            this.SuspendLayout();

            this.pageList.OnDrawItem = PageList_OnDrawItem;
            this.pageList.OnItemClicked = OnItemClicked;
            this.pageList.Enabled = true;
            this.pageList.Name = "saveUploadFile";

            this.pageList.Location = new Point(0, 120);

            SDCListItemData fileNameItem = new SDCListItemData();
            fileNameItem.Enabled = true;
            fileNameItem.ItemStyle = ListItemStyle.Normal;
            fileNameItem.HeadText = StringsManager.GetString("SDC_UploadFileName");
            fileNameItem.TailText = uploadVarFileInfo.name;
            // Checked only makes the row draw an arrow. Taps are routed by heading text, so name
            // and notes are the rows that both show an arrow and open the editor.
            fileNameItem.Checked = true;
            pageList.AddItem(fileNameItem);

            SDCListItemData typeItem = new SDCListItemData();
            typeItem.Enabled = true;
            typeItem.ItemStyle = ListItemStyle.Normal;
            typeItem.HeadText = StringsManager.GetString("SDC_UploadFileType");
            typeItem.TailText = uploadVarFileInfo.type;

            pageList.AddItem(typeItem);

            SDCListItemData timeItem = new SDCListItemData();
            timeItem.Enabled = true;
            timeItem.ItemStyle = ListItemStyle.Normal;
            timeItem.HeadText = StringsManager.GetString("DateTime_Time");
            timeItem.TailText = uploadVarFileInfo.time;
            pageList.AddItem(timeItem);

            SDCListItemData ddInfo = new SDCListItemData();
            ddInfo.Enabled = true;
            ddInfo.ItemStyle = ListItemStyle.Normal;
            ddInfo.HeadText = StringsManager.GetString("SDC_UploadFileDDInfo");
            ddInfo.TailText = SDCUploadVarMenuSupport.GeDDInfoDisplayString(uploadVarFileInfo.ddInfo);
            pageList.AddItem(ddInfo);

            SDCListItemData notesItem = new SDCListItemData();
            notesItem.Enabled = true;
            notesItem.ItemStyle = ListItemStyle.Normal;
            notesItem.HeadText = StringsManager.GetString("Note");
            notesItem.TailText = uploadVarFileInfo.notes;
            notesItem.Checked = true;
            pageList.AddItem(notesItem);

            this.Controls.Add(this.pageList);
            this.ResumeLayout(false);
        }

        private void OnSaveUpload(object sender, EventArgs e)
        {
            // If the info is null or empty, or there is no data, the tap is ignored with no
            // message.
            if (uploadVarFileInfo != null && !uploadVarFileInfo.IsEmpty()
                && uploadVarDataInfoList != null && uploadVarDataInfoList.Count > 0)
            {
                // The name is checked again here because the value loaded in the constructor was
                // never validated.
                if (!FileNameValidator.IsValidFileName(uploadVarFileInfo.name))
                {
                    GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_UploadFileNameInvalid"), SDCControlResourceManager.GetString("SDC_HART_Setup"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, 5000);
                    return;
                }

                // The full path comes from the whole info object, not just the name.
                string fileName = SDCUploadVarMenuSupport.GetUploadVarFileName(uploadVarFileInfo);

                // HartOfflineFileUpdateFlag is set only when no file exists yet; an overwrite
                // confirmed below leaves it unchanged.
                if (System.IO.File.Exists(fileName))
                {
                    DialogResult result = GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_UploadFileExist_Overwrite"), SDCControlResourceManager.GetString("SDC_HART_Setup"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question);
                    // Any answer other than OK abandons the save and leaves the form open.
                    if (result != DialogResult.OK)
                    {
                        return;
                    }
                }
                else
                    UploadVarDataInfoForm.HartOfflineFileUpdateFlag = true;

                SDCUploadVarMenuSupport.SaveDataToFile(uploadVarFileInfo, uploadVarDataInfoList, fileName);

                // Setting DialogResult on a modal form closes it with OK.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }
        private void OnItemClicked(SDCListItemData obj)
        {
            // Rows whose heading matches neither string, such as type, time and ddInfo, ignore
            // taps.
            if (obj.HeadText == StringsManager.GetString("SDC_UploadFileName")
                || obj.HeadText == StringsManager.GetString("Note"))
            {
                EditStringParam(obj);
            }
        }

        private void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The final argument is true when the row ends at least one row height above the
            // form's bottom. For example, with height 800 and rows 70 tall, it is true for a row
            // whose bottom is at most 730.
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, null, obj.TailText, SOLVIZA.Windows.Forms.ListItemStyle.Normal, obj.Checked, false, false, (itemRect.Bottom <= this.Height - itemRect.Height));
            if (obj.Checked)
            {
                // An 18×36 box against the row's right edge, centred vertically. For a row at top
                // 120 with height 70, the box top is 120 + (70 − 36) / 2 = 137.
                Rectangle rect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, rect, Alignment.Right);
            }
        }

        private bool EditStringParam(SDCListItemData obj)
        {
            // Open keypadBox
            using (SDCKeypadBox keypadBox = new SDCKeypadBox(false, false))
                {
                    keypadBox.Title = obj.HeadText;
                    // Trim is called on TailText directly, so a null tail text throws before the
                    // keypad opens.
                    string tagName = obj.TailText.Trim();
                    if (!string.IsNullOrEmpty(tagName))
                        keypadBox.PadText = tagName;
                    else
                    {
                        // An empty current value seeds the keypad with one space; the Trim on
                        // return turns it back into an empty string.
                        keypadBox.PadText = " ";
                    }

                    // Keypad input is limited to 32 characters.
                    keypadBox.MaxLength = 32;
                
                try
                {
                    DialogResult result = keypadBox.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        // Trimmed, so leading and trailing spaces never reach the info object or
                        // the row.
                        string value = keypadBox.PadText.Trim();
                        if (obj.HeadText == StringsManager.GetString("SDC_UploadFileName"))
                        {
                            if (FileNameValidator.IsValidFileName(value))
                            {
                                uploadVarFileInfo.name = value;
                            }
                            else
                            {
                                GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_UploadFileNameInvalid"), SDCControlResourceManager.GetString("SDC_HART_Setup"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, 5000);
                                // A rejected name leaves both the info object and the row
                                // unchanged.
                                return false;
                            }
                        }
                        else
                        if (obj.HeadText == StringsManager.GetString("Note"))
                        {
                            uploadVarFileInfo.notes = value;
                        }

                        // Reached for the name and notes rows alike; the row text always mirrors
                        // what was stored.
                        obj.TailText = value;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the keypad or the validation is logged with its stack
                    // trace only, and the method returns false.
                    LogHelper.WriteDebug(this.GetType(), ex.StackTrace);
                }
            }
            return false;
        }
    }
}
