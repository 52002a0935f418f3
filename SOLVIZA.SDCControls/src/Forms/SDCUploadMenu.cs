using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.Resources;
using SDCModule;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// The values of SDCModule.SendUploadVarFlag that the main form reads: 2 while the offline
    /// edit of a parameter set is open (UploadVarDataInfoForm tests 2), SendStatus while a saved
    /// set waits to be sent to the connected device, SendFailed_Cancel after such a send failed.
    /// </summary>
    public enum UploadVarMenuFlag : byte
    {
        NoUpload = 0,
        SendEditMenu = 2,
        SendStatus = 3,
        SendFailed_Cancel = 4,
    }

    /// <summary>Symbol IDs the screens look for among the root menu's items.</summary>
    public enum Symbols : uint
    {
        /// <summary>The DD's upload variables menu (the parameter set), as the engine numbers it.</summary>
        UploadVariableMenu = 1100,
    }

    /// <summary>
    /// The main form's menu of parameter sets (the DD's upload variable menu): read the set from
    /// the device, or open a saved set; both open UploadVarDataInfoForm, where the set is edited,
    /// saved and sent. ClickFlag tells the main form's timer that a set was handled (it then reads
    /// its variables again), 255 after a send that failed; UploadItemValueChangeFlag counts the
    /// ticks for which the main list is redrawn.
    /// </summary>
    public class SDCUploadMenu : ucMenu
    {
        private static bool communicationError = false;
        private static readonly Guid _UploadVarSplashingPopupID = Guid.NewGuid();

        private SDCDrawBase uploadVarItems = null;
        private List<UploadVarDataInfo> uploadVarDataList = null;
        private UploadVarFileInfo uploadVarFileInfo = new UploadVarFileInfo();
        private ucMenuItem btnRead;
        private ucMenuItem btnOpen;

        public byte ClickFlag { get; set; }
        public int UploadItemValueChangeFlag { get; set; }

        public void InitializeMenu()
        {
            btnRead = new ucMenuItem();
            btnRead.Size = new Size(240, 70);
            btnRead.Location = new Point(0, 0);
            btnRead.Text = SDCControlResourceManager.GetString("SDC_GET_UploadVar");
            btnRead.ClickedHandler = new EventHandler(btnRead_Tapped);
            btnRead.DownBorder = true;
            btnOpen = new ucMenuItem();
            btnOpen.Size = new Size(240, 70);
            btnOpen.Location = new Point(0, 70);
            btnOpen.Text = SDCControlResourceManager.GetString("SDC_HART_UploadSelection");
            btnOpen.ClickedHandler = new EventHandler(btnOpen_Tapped);
            ClientSize = new Size(240, 140);
            Controls.Add(btnRead);
            Controls.Add(btnOpen);
        }

        public void SetUploadVarItems(SDCDrawBase items)
        {
            uploadVarItems = items;
        }

        public static void SetCommunicationError(bool error)
        {
            communicationError = error;
        }

        public List<UploadVarDataInfo> GetUploadVarDataList()
        {
            return uploadVarDataList;
        }

        public UploadVarFileInfo GetUploadVarFileInfo()
        {
            return uploadVarFileInfo;
        }

        /// <summary>
        /// Reads every variable of the parameter set from the device. Without forcedRead the user
        /// confirms first. False when there is no set, the user cancels or a read fails.
        /// </summary>
        public bool GetUploadVarMenuDataProc(bool forcedRead)
        {
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            if (uploadVarItems == null || uploadVarItems.IsDisposed || uploadVarItems.DrawList.Count == 0)
                return false;
            if (!forcedRead && GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_GET_UploadVar..."),
                    SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return false;

            communicationError = false;
            GlobalPopupManager.ShowSplashingProgressPopup(_UploadVarSplashingPopupID,
                SDCControlResourceManager.GetString("SDC_GET_UploadVar..."), SDCControlResourceManager.GetString("SDC_HART_Setup"));
            List<string> valueList = new List<string>();
            foreach (SDCDrawBase item in uploadVarItems.DrawList)
            {
                string readValue = string.Empty;
                if (communicationError || !module.ReadVarValue(item, ref readValue))
                {
                    LogHelper.WriteDebug(this.GetType(), "ReadVarValue failed: " + item.GetLabel());
                    CloseSplashingProgressPopup();
                    return false;
                }
                valueList.Add(readValue);
                GlobalPopupManager.SetSplashingProgressValue(_UploadVarSplashingPopupID, valueList.Count * 100 / uploadVarItems.DrawList.Count);
            }
            uploadVarDataList = SDCUploadVarMenuSupport.GetUploadVarEditData(uploadVarItems, valueList);

            string tag = string.Empty;
            if (!module.ReadVarValue(163, ref tag) || string.IsNullOrEmpty(tag))
                tag = "XXX";
            string type = module.DeviceEditMode == DeviceEditMode.Offline ? "User" : "Device";
            uploadVarFileInfo = new UploadVarFileInfo(tag, type, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), string.Empty, module.GetDeviceName());
            CloseSplashingProgressPopup();
            return uploadVarDataList != null && uploadVarDataList.Count > 0;
        }

        /// <summary>
        /// Writes the marked values of a parameter set into the device, each into the variable of
        /// its symbol ID. False when a variable can't be found, takes no value or is not written.
        /// </summary>
        public static bool SendUploadVarDataProc(List<UploadVarDataInfo> dataInfos, SDCDrawBase uploadVarItems)
        {
            if (dataInfos == null || uploadVarItems == null || uploadVarItems.IsDisposed)
                return false;
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            communicationError = false;
            int sent = 0;
            GlobalPopupManager.ShowSplashingProgressPopup(_UploadVarSplashingPopupID,
                SDCControlResourceManager.GetString("SDC_Send_UploadVar..."), SDCControlResourceManager.GetString("SDC_HART_Setup"));
            bool ok = true;
            module.SendUploadVarFlag = (byte)HART_COMMAND_TYPE.SEND;
            foreach (UploadVarDataInfo info in dataInfos)
            {
                SDCDrawBase item = uploadVarItems.DrawList.Find(d => d.SymbolID == info.SymbolID);
                if (!info.IsMark)
                    continue;
                if (item == null || SetValue(item, info.Value) != 0 || !module.WriteVarValue(item) || communicationError)
                {
                    LogHelper.WriteDebug(typeof(SDCUploadMenu), "Send failed: " + info.Label + " = " + info.Value);
                    ok = false;
                    break;
                }
                GlobalPopupManager.SetSplashingProgressValue(_UploadVarSplashingPopupID, ++sent * 100 / dataInfos.Count);
            }
            module.SendUploadVarFlag = (byte)HART_COMMAND_TYPE.NONE;
            GlobalPopupManager.CloseSplashingProgressPopup(_UploadVarSplashingPopupID);
            return ok;
        }

        /// <summary>Sets a variable from its saved text, as the editor of its kind takes it.</summary>
        private static int SetValue(SDCDrawBase item, string value)
        {
            SDCVariable variable = new SDCVariable(item.GetItem());
            if (variable.InitialVariable() != RETURNCODE.SUCCESS || variable.DoPreEditActions() != RETURNCODE.SUCCESS)
                return -2;
            switch (variable.EditControlType)
            {
                case VariableEditControlType.eCheckBox:
                    string hex = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? value.Substring(2) : value;
                    return variable.SetCheckBoxValue(Convert.ToUInt32(hex, 16));
                case VariableEditControlType.eComboBox:
                    List<EnumData> enumList;
                    string selected;
                    if (variable.GetComboBoxValue(out enumList, out selected) != RETURNCODE.SUCCESS)
                        return -1;
                    EnumData data = enumList.Find(e => e.DescriptionString == value);
                    return data == null ? -1 : variable.SetComboBoxValue(data.EnumValue);
                case VariableEditControlType.eDateBox:
                    return variable.SetDateBoxValue(value);
                default:
                    return variable.SetEditBoxValue(value);
            }
        }

        public void CloseSplashingProgressPopup()
        {
            GlobalPopupManager.CloseSplashingProgressPopup(_UploadVarSplashingPopupID);
        }

        private void btnRead_Tapped(object sender, EventArgs e)
        {
            if (GetUploadVarMenuDataProc(false))
                ShowUploadVarDataInfoForm(new UploadVarDataInfoForm(uploadVarDataList, uploadVarFileInfo));
        }

        private void btnOpen_Tapped(object sender, EventArgs e)
        {
            string fileName = string.Empty;
            using (UploadFileSelectForm form = new UploadFileSelectForm(SDCUploadVarMenuSupport.GetUploadFileInfoList()))
            {
                if (form.ShowDialog() == DialogResult.OK)
                    fileName = form.SelectFileName;
            }
            if (!string.IsNullOrEmpty(fileName))
                ShowUploadVarDataInfoForm(new UploadVarDataInfoForm(fileName));
        }

        private void ShowUploadVarDataInfoForm(UploadVarDataInfoForm form)
        {
            using (form)
            {
                form.SetUploadVarItems(uploadVarItems);
                form.ShowDialog();
                ClickFlag = (byte)(form.SendUploadVarOkFlag || !communicationError ? 1 : 255);
                if (form.SendUploadVarOkFlag)
                    UploadItemValueChangeFlag = 4;
            }
        }
    }
}
