/*
 * Builds a list of device status bits from the current SDCModule instance. It adds eight standard
 * entries taken from the status byte, then one entry per extended response code. The constructor
 * must run InitializeComponent first, so the grid exists before list generation fills it and
 * before the draw and click handlers are attached. Clicking an entry opens a modal message showing
 * the entry's label and whether its bit is set. When there is no module instance, the list gets no
 * items and its total count is not set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.SDCControls.BaseComponent;

using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// SDCDeviceStatusForm:
    /// This form is used to update device status field, display device status
    /// </summary>
    public class SDCDeviceStatusForm : SDCBaseForm
    {
        #region Device Status Labels
        /// <summary>
        /// Order matches the mask walk from the high bit down: index 0 is bit 0x80 and index 7 is
        /// bit 0x01. The strings are looked up once, when the type is initialized.
        /// </summary>
        protected static string[] standardDeviceStatusLabels = new string[]
        {
            StringsManager.GetString("SDC_DeviceStatus_MalFunction"),
            StringsManager.GetString("SDC_DeviceStatus_ConfigChanged"),
            StringsManager.GetString("SDC_DeviceStatus_ColdStart"),
            StringsManager.GetString("SDC_DeviceStatus_MoreStatus"),
            StringsManager.GetString("SDC_DeviceStatus_PVAOFixed"),
            StringsManager.GetString("SDC_DeviceStatus_PVAOSaturated"),
            StringsManager.GetString("SDC_DeviceStatus_NonPVOutOfLimit"),
            StringsManager.GetString("SDC_DeviceStatus_PVOutOfLimit")
        };
        #endregion

        #region Members
        protected ucSDCBasePageGrid<SDCListItemData> deviceStatusList;
        #endregion

        public SDCDeviceStatusForm()
        {
            // Must precede GenerateDeviceStatusList, which adds to deviceStatusList; that field is
            // only created here.
            InitializeComponent();

            //Update UI
            GenerateDeviceStatusList();

            this.deviceStatusList.OnDrawItem = new SOLVIZA.Windows.Forms.ucGenericPageGrid<SDCListItemData, SDCListItemData>.OnDrawItemHandler(PageList_OnDrawItem);
            this.deviceStatusList.OnItemClicked = new SOLVIZA.Windows.Forms.ucGenericPageGrid<SDCListItemData, SDCListItemData>.OnItemClickedHandler(OnItemClicked);
            
        }
        private void InitializeComponent()
        {
            this.deviceStatusList = new ucSDCBasePageGrid<SDCListItemData>();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Form;
            // 
            // buttonHelp
            // 
            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;
            // 
            // buttonCommStatus
            // 
            this.sdcToolBar.ButtonCommStatus.Enabled = false;
            this.sdcToolBar.ButtonCommStatus.Visible = false;
            // 
            // buttonDeviceStatus
            // 
            this.sdcToolBar.ButtonDeviceStatus.Enabled = false;
            this.sdcToolBar.ButtonDeviceStatus.Visible = false;
            // 
            // deviceStatusList
            // 
            this.deviceStatusList.Enabled = true;
            this.deviceStatusList.Name = "deviceStatusList";
            // 
            // SDCDeviceStatusForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Title = StringsManager.GetString("SDC_DeviceStatus");
            this.Controls.Add(this.deviceStatusList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCDeviceStatusForm";
            this.ResumeLayout(false);

        }

        #region Methods
        protected void GenerateDeviceStatusList()
        {
            SDCModule.SDCModule currentModule = SDCModule.SDCModule.SDCInstance;

            if (currentModule != null)
            {
                GenerateStandardDeviceStatusList(currentModule);
                GenerateExtendDeviceStatusList(currentModule);

                // Eight standard entries plus ExtendDeviceStatusBitCount; this uses the module's
                // reported count rather than the number of extended entries actually added.
                this.deviceStatusList.TotalItemCount = currentModule.ExtendDeviceStatusBitCount + 8;
            }
        }

        protected void GenerateStandardDeviceStatusList(SDCModule.SDCModule currentModule)
        {
            Byte standardStatus = currentModule.StandardDeviceStatus;

            // Starts at the high bit and shifts right once per item. For a status of 0x41, items 1
            // and 7 are checked and all the others are not.
            Int32 sdMask = 0x80;

            SDCListItemData listItem;


            for (int i = 0; i < 8; i++)
            {
                listItem = new SDCListItemData();
                listItem.ItemStyle = ListItemStyle.SDCStandardWithToggleRadio;
                listItem.HeadText = SDCDeviceStatusForm.standardDeviceStatusLabels[i];
                // Any nonzero masked value converts to true.
                listItem.Checked = Convert.ToBoolean(sdMask & standardStatus);

                deviceStatusList.AddItem(listItem);
                sdMask = sdMask >> 1;
            }
        }

        protected void GenerateExtendDeviceStatusList(SDCModule.SDCModule currentModule)
        {
            // A null extended list adds nothing, leaving only the eight standard entries.
            List<SDCModule.ResponseCode> deviceStatusExtend = currentModule.ExtendDeviceStatus;

            if (deviceStatusExtend != null)
            {
                SDCListItemData listItem;
                int bitIndex = 0;

                foreach (SDCModule.ResponseCode item in deviceStatusExtend)
                {
                    listItem = new SDCListItemData();
                    listItem.ItemStyle = ListItemStyle.SDCStandardWithToggleRadio;
                    listItem.HeadText = item.BitLabel;
                    listItem.Checked = item.BitValue;
                    // The tag is the position within the extended list, starting at 0 regardless
                    // of the eight standard entries before it.
                    listItem.Tag = bitIndex;
                    deviceStatusList.AddItem(listItem);
                    bitIndex++;
                }
            }
        }
        #endregion

        #region Events and handlers
        private void OnItemClicked(SDCListItemData item)
        {
            // A checked entry is reported as "STATUS:MalFunction" whichever bit it stands for; an
            // unchecked one is reported as "STATUS:Normal".
            String messageContent = item.HeadText + Environment.NewLine + Environment.NewLine +
                                    (item.Checked ? "STATUS:MalFunction" : "STATUS:Normal");
            string title = SDCControlResourceManager.GetString("SDC_Standard_Device_Status_Title");

            // The using block disposes the dialog once ShowDialog returns.
            using (SDCMessageForm messageBox = new SDCMessageForm())
            {
                messageBox.DisableStatusButton = true;
                messageBox.MessageBox.Text = messageContent;
                messageBox.Title = title;
                messageBox.ShowDialog();
            }
        }

        private void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle, false, obj.Checked, obj.IsDynamic, (itemRect.Bottom <= (this.Height - itemRect.Height)));
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ;
            }
            base.Dispose(disposing);
        }
    }
}
