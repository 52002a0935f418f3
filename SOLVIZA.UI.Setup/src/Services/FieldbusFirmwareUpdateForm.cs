/*
 * Lists the fieldbus firmware files found under FieldbusFirmwareUpdate.FileRootPath, one version
 * per row, and flashes the tapped one into the fieldbus module over FieldbusService.SerialPortNum.
 * The constructor clears any connected fieldbus device, builds the version-to-path dictionary and
 * the row list, configures the paged grid and creates a 500 ms timer. Tapping a row and confirming
 * shows a splash, resets progress to 0, starts the timer, disables the form and runs
 * FirmwareUpdatePro on a background thread. The timer polls progress into the title, while the
 * worker closes the splash, reports the result and re-enables the form through Invoke. A separate
 * button reads and shows the module's current version strings.
 */
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Fieldbus;
using SOLVIZA.UI.Fieldbus.FieldbusUI;
using SOLVIZA.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace SOLVIZA.UI.Setup.Services
{
    public partial class FieldbusFirmwareUpdateForm : ucForm
    {
        /// <summary>
        /// Static, so every instance shares one splash ID; the show and close calls for both the
        /// update and the version read use it.
        /// </summary>
        private static Guid _FieldbusUpdatePopupID = Guid.NewGuid();

        /// <summary>
        /// A Forms timer, so its ticks run on the UI thread; it is enabled only for the length of
        /// an update.
        /// </summary>
        private System.Windows.Forms.Timer firmwareUpdateTime = null;

        /* FirmwareVersion to FilePath*/
        private Dictionary<string, string> dicFirmwareVersion = null;


        /// <summary>
        /// Set by PageList_OnItemClicked before the worker thread starts, and read by
        /// FirmwareUpdatePro as the dictionary key for the file path.
        /// </summary>
        private string _CurrentFirmwareVersion = null;
        /// <summary>
        /// Version strings shown in the grid, in the dictionary's enumeration order; it stays empty
        /// when no firmware files are found.
        /// </summary>
        private List<string> list = new List<string>();

        private ucPageGrid<string> pageList = new ucPageGrid<string>();

        public FieldbusFirmwareUpdateForm()
        {
            InitializeComponent();
            titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("FieldbusFirmwareUpdate");
            titleBar.Style = TitleBarStyle.Line2;
            if (FieldbusService.Entity.CurrentConnectDeviceAddr > 0)
            {
                FieldbusService.Entity.ClearConnectedDevices();
            }
            InitDisplayItem();

            InitialPageList();

            // Started by an item click; it is stopped either by its own tick at 100% or by the
            // worker on failure.
            firmwareUpdateTime = new System.Windows.Forms.Timer();
            firmwareUpdateTime.Interval = 500;
            firmwareUpdateTime.Tick += new System.EventHandler(firmwareUpdateTime_Tick);
            firmwareUpdateTime.Enabled = false;
        }

        /// <summary>
        /// Polls the module's progress into the title bar; a reading of 42 shows the localized
        /// prefix followed by " : 42%". Only a reading of exactly 100 stops the timer.
        /// </summary>
        private void firmwareUpdateTime_Tick(object sender, EventArgs e)
        {
            short nProgrs = FieldbusFirmwareUpdate.CommModuleGetFirmwareUpdateProgress();
            titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("FirmwareUpdate") + " : " + nProgrs.ToString() + "%";
            if (nProgrs == 100)
            {
                firmwareUpdateTime.Enabled = false;
            }
        }

        private void InitDisplayItem()
        {
            // When no files are listed, dicFirmwareVersion stays null and the version list stays
            // empty, so the grid has no row to click.
            List<string> list = FieldbusFirmwareUpdate.GetFieldbusFirmwarePathList(FieldbusFirmwareUpdate.FileRootPath);
            if (list.Count > 0)
            {
                dicFirmwareVersion = FieldbusFirmwareUpdate.GetFieldbusFirmwareVersionInfo(list);
                if (dicFirmwareVersion.Count > 0)
                {
                    foreach (KeyValuePair<string, string> kvp in dicFirmwareVersion)
                    {
                        this.list.Add(kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the background thread started by PageList_OnItemClicked, so changes to the timer
        /// and to Enabled go through Invoke. A return of 0 means success and any other value is
        /// shown as the failure code. On success the timer is left to stop itself when progress
        /// reads 100.
        /// </summary>
        public void FirmwareUpdatePro()
        {
            try
            {
                // A version missing from the dictionary throws here and is then reported through
                // the catch block like a failed update.
                string sFileName = dicFirmwareVersion[_CurrentFirmwareVersion];//get file full name rom dic
                short nRet = FieldbusFirmwareUpdate.CommModuleFirmwareUpdate(FieldbusService.SerialPortNum, sFileName);
                if (0 == nRet)//OK
                {
                    GlobalPopupManager.CloseSplashingPopup(_FieldbusUpdatePopupID);
                    GlobalPopupManager.ShowMessagePopup("Fieldbus Firmware Update OK!", SOLVIZA.Resources.StringsManager.GetString("Fieldbus Firmware Update"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    this.Invoke((EventHandler)((e, f) => { firmwareUpdateTime.Enabled = false; }));
                    GlobalPopupManager.CloseSplashingPopup(_FieldbusUpdatePopupID);
                    GlobalPopupManager.ShowMessagePopup("Fieldbus Firmware Update Failed: " + nRet.ToString(), SOLVIZA.Resources.StringsManager.GetString("Fieldbus Firmware Update"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fieldbus Firmware Update Exception: " + ex.Message + ex.StackTrace);
                this.Invoke((EventHandler)((e, f) => { firmwareUpdateTime.Enabled = false; }));
                GlobalPopupManager.CloseSplashingPopup(_FieldbusUpdatePopupID);
                GlobalPopupManager.ShowMessagePopup("Fieldbus Firmware Update Failed: " + ex.Message, SOLVIZA.Resources.StringsManager.GetString("Fieldbus Firmware Update"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Re-enables the form that PageList_OnItemClicked disabled, whether the update
                // succeeded, failed or threw.
                this.Invoke((EventHandler)((e, f) =>{ Enabled = true; }));
            }
        }

        /// <summary>
        /// Configures one column and eight rows in a 480 by 480 area. TotalItemCount is taken from
        /// the list filled by InitDisplayItem, which is why the constructor calls that first.
        /// </summary>
        private void InitialPageList()
        {
            pageList.Visible = true;
            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            pageList.Location = new Point(0, 120);
            pageList.Size = new Size(480, 480);
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            pageList.RowCount = 8;
            pageList.TotalItemCount = list.Count;
            pageList.ItemBackgroundColor = SOLVIZA.Resources.ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ListBackClr;
            pageList.OnItemClicked = PageList_OnItemClicked;
            pageList.GetPageData = PageList_GetPageData;
            pageList.OnDrawItem = PageList_OnDrawItem;
            pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
            pageList.Parent = this;
            PageList_OnPageIndexChanged(pageList.CurrentPageIndex, pageList.TotalPageCount);
        }
        /// <summary>
        /// The confirmation shows the version plus a warning line, and only OK continues. Progress
        /// is reset to 0 before the timer starts, so the first tick does not show a value left from
        /// an earlier update. The form stays disabled until the worker's finally block re-enables
        /// it.
        /// </summary>
        private void PageList_OnItemClicked(string firmwareVersion)
        {
            string message = "\nDo not remove the fieldbus module or power off the power during the firmware upgrade!";

            DialogResult ret = GlobalPopupManager.ShowMessagePopup(firmwareVersion + message, titleBar.Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (ret == DialogResult.Cancel) return;

            if (dicFirmwareVersion.ContainsKey(firmwareVersion))
            {
                this._CurrentFirmwareVersion = firmwareVersion;
                GlobalPopupManager.ShowSplashingPopup(_FieldbusUpdatePopupID, "Fieldbus Firmware Update ...", "Firmware Update");
                FieldbusFirmwareUpdate.CommModuleSetFirmwareUpdateProgress(0);
                firmwareUpdateTime.Enabled = true;
                this.Enabled = false;
                (new Thread(() =>
                {
                    // Runs on a highest-priority background thread, so the UI thread stays free
                    // for the progress timer and the thread does not keep the process alive.
                    FirmwareUpdatePro();
                }) { Priority = ThreadPriority.Highest, IsBackground = true }).Start();
            }
        }
        /// <summary>
        /// Returns up to ItemsPerPage versions starting at pageIndex * ItemsPerPage. With 8 per
        /// page and 11 versions, page 1 starts at 8 and gets 3; a negative remaining count is
        /// clamped to 0.
        /// </summary>
        private List<string> PageList_GetPageData(int pageIndex)
        {
            int index = pageIndex * pageList.ItemsPerPage;
            int count = list.Count - index;
            return list.GetRange(pageIndex * pageList.ItemsPerPage, count > pageList.ItemsPerPage ? pageList.ItemsPerPage : count < 0 ? 0 : count);
        }
        private void PageList_OnDrawItem(Graphics g, string obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The last argument is true for each row whose bottom leaves room for at least one
            // more row height inside the grid.
            FieldbusUIHelper.DrawNormalItem(g, itemRect, obj, string.Empty, string.Empty, null, true, false, itemRect.Bottom <= pageList.Height - itemRect.Height);
        }

        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {

        }

        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            pageList.SetCurrentPage(pageIndex);
        }

        /// <summary>
        /// Asks for a one-based page number from 1 to TotalPageCount and converts it to the grid's
        /// zero-based index; entering 2 selects page index 1.
        /// </summary>
        private void lblPage_Tapped(object sender, EventArgs e)
        {
            using (var frm = new Components.NewNumericBox(1, pageList.TotalPageCount, 0, null))
            {
                frm.Title = SOLVIZA.Resources.StringsManager.GetString("PageNumber");
                frm.Style = Windows.Forms.TextStyle.None;
                frm.Value = pageList.CurrentPageIndex + 1;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    int pageNum = (int)frm.Value;
                    pageList.SetCurrentPage(pageNum - 1);
                }
            }
        }

        /// <summary>
        /// Reads the module's current version into two ref strings and shows them on two lines. The
        /// read runs on the UI thread between showing and closing the splash, and a nonzero result
        /// is shown as the failure code.
        /// </summary>
        private void btnReadFieldbusVersionInfo_Tapped(object sender, EventArgs e)
        {
            string sAll = null;
            string sMain = null;

            GlobalPopupManager.ShowSplashingPopup(_FieldbusUpdatePopupID, "Read Fieldbus Version Info ...", "Read Fieldbus Current Version");
            //step 1. Read Current Fieldbus Version Info
            short nRet = FieldbusFirmwareUpdate.GetFieldbusVersionInfo(ref sAll, ref sMain);
            if (0 == nRet)//OK
            {
                GlobalPopupManager.CloseSplashingPopup(_FieldbusUpdatePopupID);
                string versionInfo = sAll + "\n" + sMain;
                GlobalPopupManager.ShowMessagePopup(versionInfo, SOLVIZA.Resources.StringsManager.GetString("Fieldbus Current Version"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                GlobalPopupManager.CloseSplashingPopup(_FieldbusUpdatePopupID);
                GlobalPopupManager.ShowMessagePopup("Read Fieldbus Version Info Failed: " + nRet.ToString(), SOLVIZA.Resources.StringsManager.GetString("Fieldbus Current Version"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
