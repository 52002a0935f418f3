/*
 * Shows a read-only checklist of the eight bits in the device's standard communication status
 * byte. On load, GenerateCommStatusList reads the byte from the module's shared instance and adds
 * one disabled checkbox item per bit, most significant bit first. The OnDrawItem callback is then
 * set, and PageList_OnDrawItem paints each item through SDCUIHelper. The toolbar's help,
 * comm-status and device-status buttons are hidden and disabled on this form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.Resources;
using SDCModule;


namespace SOLVIZA.SDCControls.Forms
{
    public class SDCCommStatusForm : SDCBaseForm
    {
        /// <summary>
        /// Labels are looked up once, when the type is first initialised, and entry i labels bit 7
        /// − i; the first and last entries share the undefined text.
        /// </summary>
        protected static string[] standardCommStatusLabels = new string[] 
        { 
            StringsManager.GetString("SDC_CommStatus_Undefined"),
            StringsManager.GetString("SDC_CommStatus_VParityError"),
            StringsManager.GetString("SDC_CommStatus_OverRun"),
            StringsManager.GetString("SDC_CommStatus_FrameError"),
            StringsManager.GetString("SDC_CommStatus_LParityError"),
            StringsManager.GetString("SDC_CommStatus_Reserved"),
            StringsManager.GetString("SDC_CommStatus_BufferOverflow"),
            StringsManager.GetString("SDC_CommStatus_Undefined") 
        };


        protected ucSDCBasePageGrid<SDCListItemData> commStatusList = new ucSDCBasePageGrid<SDCListItemData>();


        public SDCCommStatusForm()
            : base()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // titleBar
            // 
            titleBar.Style = UI.Components.TitleBarStyle.OnlyClose;
            // 
            // sdcToolBar
            // 
            sdcToolBar.ButtonHelp.Enabled = false;
            sdcToolBar.ButtonHelp.Visible = false;
            sdcToolBar.ButtonCommStatus.Enabled = false;
            sdcToolBar.ButtonCommStatus.Visible = false;
            sdcToolBar.ButtonDeviceStatus.Enabled = false;
            sdcToolBar.ButtonDeviceStatus.Visible = false;

            // 
            // SDCCommStatusForm
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            ClientSize = new System.Drawing.Size(480, 800);
            Title = StringsManager.GetString("SDC_CommStatus");
            Controls.Add(this.commStatusList);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Name = "SDCDeviceStatusForm";

            ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GenerateCommStatusList();

            commStatusList.OnDrawItem = PageList_OnDrawItem;
        }

        protected void GenerateCommStatusList()
        {
            var sdcDevice = SDCModule.SDCModule.SDCInstance;
            // With no device instance the list stays empty.
            if (sdcDevice != null)
            {
                byte cStandardCommStatus = sdcDevice.StandardCommStatus;

                // The mask starts at bit 7 and shifts right on each pass. For example, a status of
                // 0x41 checks items 1 (0x40) and 7 (0x01).
                int byteType = 0x80;
                for (int index = 0; index < 8; index++)
                {
                    SDCListItemData data = new SDCListItemData();

                    data.Enabled = false;
                    data.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.CheckBox;
                    data.HeadText = standardCommStatusLabels[index];
                    data.Checked = Convert.ToBoolean(byteType & cStandardCommStatus);

                    this.commStatusList.AddItem(data);
                    byteType = byteType >> 1;
                }
                this.commStatusList.Refresh();
            }
        }

        void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The last argument is true when another full item height fits above the form's
            // bottom. With 60-pixel items on an 800-pixel form, that holds for items whose bottom
            // is at or above 740.
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle,
                                    false, obj.Checked, obj.IsDynamic, itemRect.Bottom <= this.Height - itemRect.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            base.Dispose(disposing);
        }
    }
}
