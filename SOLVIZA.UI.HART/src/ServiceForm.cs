using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
#if !CF
using SOLVIZA.Windows.Forms;
#endif
using SOLVIZA.Resources;
using SOLVIZA.Core;
using SOLVIZA.FieldBus.HART;
using XmasCE.Application.Core;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.FieldBus.HART.Common;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.HART.Service;
using SOLVIZA.Module.ElectricM.Hart;

namespace SOLVIZA.UI.HART
{
    public class ServiceForm : ucForm
    {
        private IContainer components = null;
        EMHartChannel hartChannel = null;
        List<HartItemInfo> list = new List<HartItemInfo>();
        ucPageGrid<HartItemInfo> liboxHartItems = new ucPageGrid<HartItemInfo>();

        public ServiceForm(HartMenu menu, EMHartChannel channel)
        {
            InitializeComponent();
            this.SuspendLayout();
            this.hartChannel = channel;
            this.ucTitleBar1.Title = StringsManager.GetString("HART_Service");

            this.Initial(menu);

            this.ResumeLayout();
        }

        void Initial(HartMenu menu)
        {
            HartService.Entity.AsyncWorker.ClearList();
            foreach (HartMenu child in menu.ChildMenuList)
            {

                HartItemInfo hiitem = new HartItemInfo(child.Name, child.Label, true);
                hiitem.Tag = child;

                if (child.Name.Equals("PressureZero", StringComparison.OrdinalIgnoreCase))
                {
                    if (HartService.Entity.HART.OnlineHartDDDevice.DeviceCategory == HDeviceCategory.Pressure ||
                           HartService.Entity.PVUnit is PressureUnit)
                    {
                        this.list.Add(hiitem);
                    }
                }
                else if (HartService.Entity.HART.OnlineHartDDDevice.IsTemperatureHart)
                {
                    if (child.Name.Equals("SensorTrim", StringComparison.OrdinalIgnoreCase))
                    {
                        HartMenu trimMenu = HartMenu.FindChildMenu("SensorTrim", HartService.Entity.HART.OnlineHartDDDevice.Menu);
                        if (trimMenu != null && trimMenu.ChildMenuList != null && trimMenu.ChildMenuList.Count > 0)
                        {
                            this.list.Add(hiitem);
                        }
                    }
                    else
                    {
                        this.list.Add(hiitem);
                    }
                }
                else
                {
                    this.list.Add(hiitem);
                }
            }

            this.liboxHartItems.ItemBorder = true;
            this.liboxHartItems.IsRoundItem = false;
            this.liboxHartItems.TopMargin = 0;
            this.liboxHartItems.BottomMargin = 0;
            this.liboxHartItems.Location = new Point(0, 120);
            this.liboxHartItems.Size = new Size(480, 620);
            this.liboxHartItems.VerticalGap = 0;
            this.liboxHartItems.LeftMargin = 0;
            this.liboxHartItems.RightMargin = 0;
            this.liboxHartItems.ColumnCount = 1;
            this.liboxHartItems.RowCount = 8;
            this.liboxHartItems.TotalItemCount = this.list.Count;
            this.liboxHartItems.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            this.liboxHartItems.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            this.liboxHartItems.BackColor = ThemesManager.Theme.ListBackClr;
            this.liboxHartItems.OnItemClicked = this.PageList_OnItemClicked;
            this.liboxHartItems.GetPageData = this.PageList_GetPageData;
            this.liboxHartItems.OnDrawItem = this.PageList_OnDrawItem;
            this.liboxHartItems.OnPageIndexChanged = this.PageList_OnPageIndexChanged;
            this.liboxHartItems.Parent = this;
            this.ucPageIndicator.OnPageIndexChanged += new ucPageIndicator.OnPageIndexChangedHandler(this.PageIndicator_OnPageIndexChanged);
            this.ucPageIndicator.TotalPageNo = this.liboxHartItems.TotalPageCount;
            this.ucPageIndicator.SelectedPageIndex = 0;
        }

        private void PageList_OnItemClicked(HartItemInfo obj)
        {
            this.MenuItem_Click(obj);
        }

        private List<HartItemInfo> PageList_GetPageData(int pageIndex)
        {
            int start = pageIndex * this.liboxHartItems.ItemsPerPage;
            int count = this.list.Count - start;
            return this.list.GetRange(count <= 0 ? 0 : start, count <= 0 ? 0 : (count < this.liboxHartItems.ItemsPerPage ? count : this.liboxHartItems.ItemsPerPage));
        }

        private void PageList_OnDrawItem(Graphics g, HartItemInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            string labelKey = string.Format("HART_{0}", obj.Label.Trim());
            string labelValue = StringsManager.GetString(labelKey);
            HartUIHelper.DrawNormalItem(g, itemRect, labelValue, null, null, null,
                true, false, itemRect.Bottom <= this.liboxHartItems.Height - itemRect.Height);

            Rectangle arrowRect = new Rectangle(itemRect.Right - 18,
                                                itemRect.Top + (itemRect.Height - 36) / 2,
                                                18, 36);
            GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRect, Alignment.Central);
        }

        private void MenuItem_Click(HartItemInfo sender)
        {
            HartMenu selectedMenu = (HartMenu)sender.Tag;

            if (selectedMenu == null)
                Sound.Error();
            else
            {
                string strName = selectedMenu.Name;
                if (strName.Equals("LoopTest", StringComparison.OrdinalIgnoreCase))
                {
                    if (HartService.Entity.HART.OnlineDevice.PollingAddress == 0)
                    {
                        using (DAService das = new DAService(DAType.Loop_Test, this.hartChannel))
                        {
                            das.Title = StringsManager.GetString("HART_Loop_Test");
                            das.ShowDialog();
                        }
                    }
                    else
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_Without0Address"), StringsManager.GetString("HART"),
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else if (strName.Equals("DATrim", StringComparison.OrdinalIgnoreCase))
                {
                    if (HartService.Entity.HART.OnlineDevice.PollingAddress == 0)
                    {
                        using (DATrim dat = new DATrim(this.hartChannel))
                        {
                            dat.Title = StringsManager.GetString("HART_DA_Trim");
                            dat.ShowDialog();
                        }
                    }
                    else
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_Without0Address"), StringsManager.GetString("HART"),
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else if (strName.Equals("PressureZero", StringComparison.OrdinalIgnoreCase))
                {
                    using (SensorTrimProceed stp = new SensorTrimProceed(TrimType.Zero_Trim, hartChannel))
                    {
                        stp.Title = StringsManager.GetString("HART_Pressure_Zero");
                        if (stp.InitialForm())
                        {
                            stp.ShowDialog();
                        }
                    }
                }
                else if (strName.Equals("PressureZeroHi", StringComparison.OrdinalIgnoreCase))
                {
                    using (SensorTrimProceed stp = new SensorTrimProceed(TrimType.Zero_Trim_High, hartChannel))
                    {
                        stp.Title = StringsManager.GetString("HART_Pressure_Zero_PHi");
                        if (stp.InitialForm())
                        {
                            stp.ShowDialog();
                        }
                    }
                }
                else if (strName.Equals("PressureZeroLo", StringComparison.OrdinalIgnoreCase))
                {
                    using (SensorTrimProceed stp = new SensorTrimProceed(TrimType.Zero_Trim_Low, hartChannel))
                    {
                        stp.Title = StringsManager.GetString("HART_Pressure_Zero_PLo");
                        if (stp.InitialForm())
                        {
                            stp.ShowDialog();
                        }
                    }
                }
                else if (strName.Equals("PressureZeroDP", StringComparison.OrdinalIgnoreCase))
                {
                    using (SensorTrimProceed stp = new SensorTrimProceed(TrimType.Zero_Trim_DP, hartChannel))
                    {
                        stp.Title = StringsManager.GetString("HART_Pressure_Zero_DP");
                        if (stp.InitialForm())
                        {
                            stp.ShowDialog();
                        }
                    }
                }
                else if (strName.Equals("AutoZero", StringComparison.OrdinalIgnoreCase))
                {
                    if (HartService.Entity.HART.OnlineHartDDDevice.DeviceCategory == HDeviceCategory.Flow)
                    {
                        Param hpm = HartService.Entity.HART.OnlineHartDDDevice.FindParam("AutoZero");
                        if (hpm != null && hpm.WriteCommand != null)
                        {
                            if (hpm.WriteCommand.Number == 52)
                            {
                                byte[] vars = new byte[4];
                                if ((vars = HartService.Entity.HART.OnlineHartDDDevice.GetDynamicVariableAssignments) != null)
                                {
                                    byte[] bindData = hpm.WriteCommand.GetRequestData();
                                    for (int i = 0; i < vars.Length; i++)
                                    {
                                        if (vars[i] == bindData[0])
                                        {
                                            if(i == 0)
                                                HartService.Entity.SetProccessItem(HartProcessItem.Process_Item1, true);
                                            else if (i == 1)
                                                HartService.Entity.SetProccessItem(HartProcessItem.Process_Item2, true);
                                            else if (i == 2)
                                                HartService.Entity.SetProccessItem(HartProcessItem.Process_Item3, true);
                                            else if (i == 3)
                                                HartService.Entity.SetProccessItem(HartProcessItem.Process_Item4, true);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        using (SensorTrimProceed stp = new SensorTrimProceed(TrimType.Flow_Zero_Trim, hartChannel))
                        {
                            stp.Title = StringsManager.GetString("HART_Auto_Zero");
                            if (stp.InitialForm())
                            {
                                stp.ShowDialog();
                            }
                        }
                    }
                }
                else if (strName.Equals("TotalizerControlReset", StringComparison.OrdinalIgnoreCase))
                {
                    if (HartService.Entity.HART.OnlineHartDDDevice.DeviceCategory == HDeviceCategory.Flow)
                    {
                        Param param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("TotalizerControlReset");
                        if (param != null && param.WriteCommand != null)
                        {
                            byte value = 0;

                            if (param is EnumParam)
                            {
                                EnumParam enumParam = param as EnumParam;

                                if (enumParam.Tables != null && enumParam.Tables.ContainsKey(4))
                                {
                                    foreach (KeyValuePair<uint, string> pair in enumParam.Tables)
                                    {
                                        if (pair.Value == "Reset")
                                        {
                                            value = (byte)pair.Key;
                                            param.SetValue(value);
                                            break;
                                        }
                                    }
                                }
                            }

                            using (SensorTrimReset reset = new SensorTrimReset())
                            {
                                reset.Title = HartUtils.GetDDLabel(param.Label);
                                if (reset.ShowDialog() == DialogResult.OK)
                                {
                                    Application.DoEvents();
                                    Guid splasingId = Guid.NewGuid();
                                    GlobalPopupManager.ShowSplashingPopup(splasingId, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
                                    HartError err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.WriteCommand, param.WriteCommand.GetRequestData());
                                    GlobalPopupManager.CloseSplashingPopup(splasingId);
                                    if (!err.IsNoError)
                                    {
                                        SOLVIZA.FieldBus.HARTDD.Parser.Common.ResponseCode response = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(err, param.WriteCommand);
                                        string message = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, err, param.WriteCommand);
                                        GlobalPopupManager.ShowMessagePopup(string.IsNullOrEmpty(message) ? response.Description : message, StringsManager.GetString("HART"),
                                          MessageBoxButtons.OK, response.CodeType == SOLVIZA.FieldBus.HARTDD.Parser.Common.ResponseCodeClass.Warning ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (strName.Equals("ReRange", StringComparison.OrdinalIgnoreCase))
                {
                    using (ReRangeSelectForm reRange = new ReRangeSelectForm())
                    {
                        reRange.Title = HartUtils.GetDDLabel("ReRange");
                        reRange.ShowDialog();
                    }
                }
                else if (strName.Equals("SensorTrim", StringComparison.OrdinalIgnoreCase))
                {
                    HartService.HartEntrySensorTirmFlag = true;
                    if (HartService.Entity.HART.OnlineHartDDDevice.IsTemperatureHart)
                    {
                        HartMenu sensorTrimMenu = HartMenu.FindChildMenu("SensorTrim", HartService.Entity.HART.OnlineHartDDDevice.Menu);
                        if (sensorTrimMenu != null && sensorTrimMenu.ChildMenuList != null && sensorTrimMenu.ChildMenuList.Count > 0)
                        {
                            using (SensorTrim st = new SensorTrim(sensorTrimMenu, hartChannel))
                            {
                                st.ShowDialog();
                            }
                        }
                    }
                    else
                    {
                        HartMenu serviceMenu = HartMenu.FindChildMenu("ServiceMenu", HartService.Entity.HART.OnlineHartDDDevice.Menu);
                        serviceMenu = HartMenu.FindChildMenu("SensorTrim", serviceMenu);
                        using (SensorTrim st = new SensorTrim(serviceMenu, hartChannel))
                        {
                            st.ShowDialog();
                        }
                    }
                    HartService.HartEntrySensorTirmFlag = false;
                }
            }
        }

        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            this.ucPageIndicator.SelectedPageIndex = currentPageIndex;
        }

        private void PageIndicator_OnPageIndexChanged(int currentPageIndex, int count)
        {
            this.liboxHartItems.SetCurrentPage(currentPageIndex);
        }

        #region Disposable
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            this.ucTitleBar1 = new SOLVIZA.UI.Components.ucTitleBar();
            this.ucPageIndicator = new ucPageIndicator();
            this.SuspendLayout();
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.White;
            this.ucTitleBar1.TabIndex = 0;
            this.ucTitleBar1.Title = SOLVIZA.Resources.StringsManager.GetString("HART_Service");
            // 
            // ucPageIndicator
            // 
            this.ucPageIndicator.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.ucPageIndicator.Location = new System.Drawing.Point(120, 750);
            this.ucPageIndicator.Name = "ucPageIndicator";
            this.ucPageIndicator.SelectedPageIndex = 0;
            this.ucPageIndicator.Size = new System.Drawing.Size(200, 50);
            this.ucPageIndicator.TabIndex = 1;
            this.ucPageIndicator.Text = "ucPageIndicator1";
            this.ucPageIndicator.TotalPageNo = 1;
            // 
            // ServiceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucPageIndicator);
            this.Controls.Add(this.ucTitleBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ServiceForm";
            this.Text = "ServiceForm";
            this.ResumeLayout(false);

        }

        #region Keyboard Support

        protected override void SetKeyboardFunctions()
        {
            this.liboxHartItems.SetSelectedFeatures(0, 0);
            base.SetKeyboardFunctions();
        }
        #endregion

        public static void ShowServiceForm(HartMenu menu, EMHartChannel channel)
        {
            if (menu == null || channel == null)
                return;
            using (ServiceForm sform = new ServiceForm(menu, channel))
            {
                sform.ShowDialog();
            }
        }

        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar1;
        private ucPageIndicator ucPageIndicator;
    }
}
