/*
 * Shows a modal, paged, one-column list of fieldbus devices, built from a dictionary that maps
 * each address byte to a tag, together with a page indicator. The constructor sets up the grid,
 * loads the devices and subscribes to the service's module-offline event. Tapping a row opens
 * SetAddrTagForm while the module is online; an OK result there empties the list and the caller's
 * dictionary and closes this form with OK. A module-offline notification closes this form with
 * Abort unless a child form is open. The grid and the indicator keep each other's page index in
 * step through their page-change callbacks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.UI.Base;
using System.Text;
using XmasCE.OS;
using XmasCE.IO.Log;
using SOLVIZA.Module.Fieldbus;
using Timer = System.Timers.Timer;
using SOLVIZA.UI.Components;
using SOLVIZA.Module.ExternalModules;


namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    public class SetDeviceForm : ucForm
    {
        #region Designer

        private ucTitleBar titleBar;
        private ucAutoPageIndicator Indicator;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.Indicator = new ucAutoPageIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.Back;
            this.titleBar.Title = StringsManager.GetString("Fieldbus_Device_Settings");
            // 
            // Indicator
            // 
            this.Indicator.Location = new System.Drawing.Point(85, 690);
            this.Indicator.Size = new System.Drawing.Size(310, 35);
            this.Indicator.OnBtnPageTapped += new System.EventHandler(this.lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = new ucPageIndicator.OnPageIndexChangedHandler(this.IndicatorPageIndexChanged);
            this.Indicator.Visible = true;
            // 
            // SetDeviceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.Indicator);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "SetDeviceForm";
            this.Text = "SetDeviceForm";
            this.ResumeLayout(false);
        }

        #endregion

        #region Private Members

        private System.ComponentModel.IContainer components = null;

        private FieldbusType fieldbusType = FieldbusType.None;

        private List<FieldbusSetDevice> list = new List<FieldbusSetDevice>();

        private ucPageGrid<FieldbusSetDevice> pageList = new ucPageGrid<FieldbusSetDevice>();

        /// <summary>
        /// The constructor replaces this with the caller's dictionary reference, so clearing it
        /// also empties the dictionary the caller passed in.
        /// </summary>
        private Dictionary<byte, string> dicDevice = new Dictionary<byte, string>();

        /// <summary>
        /// True only while SetAddrTagForm is shown, so the offline handler does not pop up a tip or
        /// abort this form underneath the child.
        /// </summary>
        private bool OtherFormOpenFlag = false;

        #endregion

        public SetDeviceForm(FieldbusType fieldbusType, Dictionary<byte, string> dicDevice)
        {
            InitializeComponent();
            this.fieldbusType = fieldbusType;
            this.dicDevice = dicDevice;
            // Runs before AddDevice, so the grid starts with zero items and AddDevice then raises
            // the counts.
            InitialPageList();
            this.AddDevice(dicDevice);

            // Removing before adding leaves exactly one subscription for this form.
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            
        }

        #region Private Methods

        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                // Marshals the work onto the UI thread, because the event is raised by the
                // service.
                this.UIThread(delegate { 
                    FieldbusService.Entity.ClearConnectedDevices();
                    if (!OtherFormOpenFlag)
                    {
                        SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);
                        // Setting DialogResult on a modal form closes it and hands Abort back to
                        // the caller.
                        DialogResult = System.Windows.Forms.DialogResult.Abort;
                    }
                },
                delegate {
                    FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                });
            }
            catch (Exception)
            {
                // Unsubscribes so a failing handler is not called again, then beeps and logs.
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                Sound.Error();
                LogHelper.WriteDebug(typeof(SetDeviceForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Detaches from the service's event so it no longer calls into a closed form.
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            base.OnClosing(e);
        }

        private void InitialPageList()
        {
            this.pageList.Visible = true;
            this.pageList.ItemBorder = true;
            this.pageList.IsRoundItem = false;
            this.pageList.TopMargin = 0;
            this.pageList.BottomMargin = 0;
            this.pageList.Location = new System.Drawing.Point(0, 120);
            this.pageList.Size = new System.Drawing.Size(480, 550); 
            this.pageList.VerticalGap = 0;
            this.pageList.LeftMargin = 0;
            this.pageList.RightMargin = 0;
            this.pageList.ColumnCount = 1;
            this.pageList.RowCount = 8;
            this.pageList.TotalItemCount = list.Count;
            this.pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            this.pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            this.pageList.BackColor = ThemesManager.Theme.ListBackClr;
            this.pageList.OnItemClicked = PageList_OnItemClicked;
            this.pageList.GetPageData = PageList_GetPageData;
            this.pageList.OnDrawItem = PageList_OnDrawItem;
            this.pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
            this.pageList.Parent = this;
            // Syncs the indicator's page count and selected page with the grid's initial state.
            this.Indicator.TotalPageNo = pageList.TotalPageCount;
            PageList_OnPageIndexChanged(pageList.CurrentPageIndex, pageList.TotalPageCount);
        }

        private void AddDevice(Dictionary<byte, string> dicDevice)
        {
            foreach (var item in dicDevice)
            {
                // The address byte becomes a decimal string (key 5 gives "5"), which Byte.Parse in
                // PageList_OnItemClicked turns back into a byte.
                FieldbusSetDevice fieldItem = new FieldbusSetDevice(item.Key.ToString(), item.Value);
                list.Add(fieldItem);
                // Updating the counts per item keeps the indicator's total page count in step with
                // the list; the grid is redrawn once after the loop.
                this.pageList.TotalItemCount = list.Count;
                this.Indicator.TotalPageNo = this.pageList.TotalPageCount;
            }
            this.pageList.UpdateCurrentPage();
        }

        private void PageList_OnItemClicked(FieldbusSetDevice obj)
        {
            // Clicks are ignored while the fieldbus module is offline.
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                return;

            using (var form = new SetAddrTagForm(this.fieldbusType, Byte.Parse(obj.Addr), obj.Tag))
            {
                // The flag brackets ShowDialog, which blocks until the child closes.
                OtherFormOpenFlag = true;
                form.ShowDialog();
                OtherFormOpenFlag = false;
                if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // The child's OK ends this form: the list, grid, indicator and shared
                    // dictionary are emptied before closing with OK.
                    list.Clear();
                    this.pageList.TotalItemCount = list.Count;
                    this.Indicator.TotalPageNo = this.pageList.TotalPageCount;
                    dicDevice.Clear();
                    this.pageList.UpdateCurrentPage();
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else if (form.DialogResult == System.Windows.Forms.DialogResult.Abort && !FieldbusService.Entity.FieldbusModuleIsOnline)
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.Abort;
                }
            }
        }

        #region page list method
        private List<FieldbusSetDevice> PageList_GetPageData(int pageIndex)
        {
            // Returns one page slice, clamped to the remaining items; for example, with 8 items
            // per page and 19 devices, page 2 starts at 16, remaining is 3, so GetRange(16, 3),
            // while page 1 has 11 remaining and takes 8.
            int startIndex = pageIndex * this.pageList.ItemsPerPage;
            int remaining = list.Count - startIndex;
            return list.GetRange(pageIndex * this.pageList.ItemsPerPage, remaining > this.pageList.ItemsPerPage ? this.pageList.ItemsPerPage : remaining < 0 ? 0 : remaining);
        }

        private void PageList_OnDrawItem(Graphics g, FieldbusSetDevice obj, System.Drawing.Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The last flag is true only when another full row still fits below this item inside
            // the grid.
            FieldbusUIHelper.DrawNormalItem(g, itemRect, obj.Addr, null, null, obj.Tag, true, false,itemRect.Bottom<= pageList.Height-itemRect.Height);
            // An 18x36 arrow box at the right edge, centred vertically; for a 68-pixel row it sits
            // 16 pixels below the row top.
            var rect = new System.Drawing.Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
            GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, rect, Alignment.VCenter | Alignment.Right);
        }

        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            // Grid-to-indicator direction of the page sync.
            Indicator.SelectedPageIndex = currentPageIndex;
        }
        #endregion

        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            // Indicator-to-grid direction of the page sync.
            this.pageList.SetCurrentPage(pageIndex);
        }

        private void lblPage_Tapped(object sender, EventArgs e)
        {
            // Lets the user type a page number; the box shows and returns page numbers starting at
            // 1, while the grid counts pages from zero.
            using (NewNumericBox numBox = new NewNumericBox(1, pageList.TotalPageCount, 0))
            {
                numBox.Title = StringsManager.GetString("PageNumber");
                numBox.Style = TextStyle.MultiLine;
                numBox.Value = pageList.CurrentPageIndex + 1;
                if (numBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Converts back to a zero-based index and applies it to both the indicator and
                    // the grid.
                    var val = (int)numBox.Value;
                    Indicator.SelectedPageIndex = val - 1;
                    this.pageList.SetCurrentPage(val - 1);
                }
            }
        }

        #endregion

    }
}
