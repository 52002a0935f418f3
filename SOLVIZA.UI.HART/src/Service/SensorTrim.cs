/*
 * Builds a full-screen, paged list of sensor-trim actions for the HART device that is online when
 * the screen opens, and runs the chosen action. The constructor records that device and fills the
 * list once: for a temperature device, one entry per child of the given menu; otherwise, one entry
 * per trim parameter the device actually has. The paged grid pulls each page's slice from that
 * list and draws it, while the page indicator and the grid keep each other's page index in step. A
 * click first checks that the same device is still online, then passes the entry's name to a
 * handler. A handler either opens a SensorTrimProceed dialog for one trim type or, after the user
 * confirms, sends a parameter's write command under a splash popup and reports any error.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;

namespace SOLVIZA.UI.HART.Service
{
    /// <summary>
    /// Full-screen form listing the trim entries. Every action runs as a modal dialog or popup
    /// opened from the click handler, so only one trim or reset can run at a time.
    /// </summary>
    public class SensorTrim : ucForm
    {
        /// <summary>
        /// 写操作的时候使用，备用
        /// </summary>
        private static Guid _WritingPopupID = Guid.NewGuid();

        /// <summary>
        /// Channel passed to every SensorTrimProceed dialog that this screen opens.
        /// </summary>
        EMHartChannel hartChannel = null;
        /// <summary>
        /// The device that was online when this screen was built.
        /// </summary>
        private HartUniversalDevice trimDevice = null;
        /// <summary>
        /// Entries shown in the grid, in display order. It is filled once by InitializePages and
        /// then only read by paging and clicks. The Name of each entry is what
        /// PageList_OnItemClicked matches on.
        /// </summary>
        private List<HartItemInfo> list = new List<HartItemInfo>();

        /// <summary>
        /// C'tor
        /// </summary>
        public SensorTrim(HartMenu menu, EMHartChannel channel)
        {
            // Has to run first, because it creates ucTitleBar, whose Title is set just below.
            InitializeComponent();
            hartChannel = channel;
            // Snapshot of the online device. Each later click compares against it, so a device
            // swapped in after this point is refused instead of trimmed.
            trimDevice = HartService.Entity.HART.OnlineHartDDDevice;
            ucTitleBar.Title = StringsManager.GetString(StringsManager.Keys.HART_Sensor_Trim);

            // Layout is suspended while the grid and indicator are configured, so they are laid
            // out once when ResumeLayout is called.
            SuspendLayout();

            InitializePages(menu);

            ResumeLayout();
        }

        private void InitializePages(HartMenu menu)
        {
            // Temperature devices take their entries straight from the menu: one per child item,
            // in menu order, keeping the item's own name and label.
            if (HartService.Entity.HART.OnlineHartDDDevice.IsTemperatureHart)
            {
                foreach (var item in menu.ChildMenuList)
                {
                    HartItemInfo itemInfo = new HartItemInfo(item.Name, item.Label);
                    list.Add(itemInfo);
                }
            }
            else
            {
                // Each FindParam lookup decides whether an entry appears. A missing parameter
                // gives null, and its entry is left out.
                Param restoutTrimParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorTrimRestore");
                Param lowTrimParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("LowTrimPoint");
                Param highTrimParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("HighTrimPoint");
                Param singleTrimParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SingleTrimPoint");
                Param restoutTrimDPParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorTrimRestoreDP");
                Param lowTrimDPParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("LowTrimPointDP");
                Param highTrimDPParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("HighTrimPointDP");
                Param restoutTrimDP1Param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorTrimRestorePHi");
                Param lowTrimDP1Param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("LowTrimPointPHi");
                Param highTrimDP1Param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("HighTrimPointPHi");
                Param restoutTrimDP2Param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorTrimRestorePLo");
                Param lowTrimDP2Param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("LowTrimPointPLo");
                Param highTrimDP2Param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("HighTrimPointPLo");
                // Entries are added in a fixed order: plain reset, low/high pair, single point,
                // then reset and low/high pair for DP, PHi and PLo in turn. The labels are fixed
                // keys that are turned into display text only when drawn.
                if (restoutTrimParam != null)
                {
                    HartItemInfo resetInfo = new HartItemInfo(restoutTrimParam.Name, "Factory_Reset");
                    list.Add(resetInfo);
                }

                // Low and high trim are added only as a pair. If just one of the two parameters
                // exists, neither entry appears.
                if (lowTrimParam != null && highTrimParam != null)
                {
                    HartItemInfo lowInfo = new HartItemInfo(lowTrimParam.Name, "Low_Trim");
                    HartItemInfo highInfo = new HartItemInfo(highTrimParam.Name, "High_Trim");
                    list.AddRange(new HartItemInfo[] { lowInfo, highInfo });
                }
                if (singleTrimParam != null)
                {
                    HartItemInfo singleInfo = new HartItemInfo(singleTrimParam.Name, "Single_Trim");
                    list.Add(singleInfo);
                }

                if (restoutTrimDPParam != null)
                {
                    HartItemInfo resetInfo = new HartItemInfo(restoutTrimDPParam.Name, "Factory_Reset_DP");
                    list.Add(resetInfo);
                }

                if (lowTrimDPParam != null && highTrimDPParam != null)
                {
                    HartItemInfo lowInfo = new HartItemInfo(lowTrimDPParam.Name, "Low_Trim_DP");
                    HartItemInfo highInfo = new HartItemInfo(highTrimDPParam.Name, "High_Trim_DP");
                    list.AddRange(new HartItemInfo[] { lowInfo, highInfo });
                }

                if (restoutTrimDP1Param != null)
                {
                    HartItemInfo resetInfo = new HartItemInfo(restoutTrimDP1Param.Name, "Factory_Reset_PHi");
                    list.Add(resetInfo);
                }

                if (lowTrimDP1Param != null && highTrimDP1Param != null)
                {
                    HartItemInfo lowInfo = new HartItemInfo(lowTrimDP1Param.Name, "Low_Trim_PHi");
                    HartItemInfo highInfo = new HartItemInfo(highTrimDP1Param.Name, "High_Trim_PHi");
                    list.AddRange(new HartItemInfo[] { lowInfo, highInfo });
                }

                if (restoutTrimDP2Param != null)
                {
                    HartItemInfo resetInfo = new HartItemInfo(restoutTrimDP2Param.Name, "Factory_Reset_PLo");
                    list.Add(resetInfo);
                }

                if (lowTrimDP2Param != null && highTrimDP2Param != null)
                {
                    HartItemInfo lowInfo = new HartItemInfo(lowTrimDP2Param.Name, "Low_Trim_PLo");
                    HartItemInfo highInfo = new HartItemInfo(highTrimDP2Param.Name, "High_Trim_PLo");
                    list.AddRange(new HartItemInfo[] { lowInfo, highInfo });
                }
            }

            // The grid is 601 pixels tall starting at y 120, which places it between the title bar
            // at y 50 and the page indicator at y 750 set up in InitializeComponent.
            pageList.ItemBorder = true;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            pageList.Location = new Point(0, 120);
            pageList.Size = new Size(480, 601);
            pageList.IsRoundItem = false;
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            // With one column and eight rows, each page can show up to eight entries.
            pageList.RowCount = 8;
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;
            // This must be set after the list is complete, since the grid's page count comes from
            // it.
            pageList.TotalItemCount = list.Count;
            pageList.OnItemClicked = PageList_OnItemClicked;
            // The grid asks for each page's items through this callback and does not hold the list
            // itself.
            pageList.GetPageData = PageList_GetPageData;
            pageList.OnDrawItem = PageList_OnDrawItem;
            pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
            // pageList is created in its field initializer rather than in InitializeComponent, so
            // it is attached to the form here.
            pageList.Parent = this;

            ucPageIndicator.OnPageIndexChanged += new ucPageIndicator.OnPageIndexChangedHandler(PageIndicator_OnPageIndexChanged);
            // Read only after TotalItemCount is set, so the indicator gets the real number of
            // pages. With 11 entries and 8 per page, that is 2.
            ucPageIndicator.TotalPageNo = pageList.TotalPageCount;
            ucPageIndicator.SelectedPageIndex = 0;
        }

        private void PageList_OnItemClicked(HartItemInfo obj)
        {
            // Read fresh on every click; the device captured in the constructor is kept only for
            // the identity check.
            HartUniversalDevice device = HartService.Entity.HART.OnlineHartDDDevice;
            // With no online device, or one other than this screen was built for, the click is
            // dropped. The user is told to reconnect, and
            // polling and reading are started again; the chosen action is not retried afterwards.
            if (device == null || trimDevice == null || !device.IdentifierInfo.IsEqual(trimDevice.IdentifierInfo))
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.SDC_Device_Reconnect_Message),
                                       StringsManager.GetString(StringsManager.Keys.SDC_Device_Reconnect_Title),
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Information);
                HartService.Entity.StartToPollDevice();
                HartService.Entity.StartToReadHart();
                return;
            }

            // Temperature-device entries carry the menu item names, so they are matched against
            // their own set of names. Any name that matches nothing here does nothing.
            if (HartService.Entity.HART.OnlineHartDDDevice.IsTemperatureHart)
            {
                // A bare name and its 01 form both mean the first sensor.
                if (obj.Name.Equals("SensorTrimSinglePoint", StringComparison.OrdinalIgnoreCase) ||
                    obj.Name.Equals("SensorTrimSinglePoint01", StringComparison.OrdinalIgnoreCase))
                {
                    GotoSensorTrim(TrimType.SinglePoint_Sensor01, obj.Label);
                }
                else if (obj.Name.Equals("SensorTrimSinglePoint02", StringComparison.OrdinalIgnoreCase))
                {
                    // Anything for the second sensor runs only when the device reports that sensor
                    // enabled; otherwise a warning popup is shown and nothing is sent.
                    if (HartService.Entity.HART.OnlineHartDDDevice.IsSecondSensorEnable)
                    {
                        GotoSensorTrim(TrimType.SinglePoint_Sensor02, obj.Label);
                    }
                    else
                    {
                        MessageSensor02NotOnline();
                    }
                }
                else if (obj.Name.Equals("SensorUpperTrimPoint", StringComparison.OrdinalIgnoreCase) ||
                         obj.Name.Equals("SensorUpperTrimPoint01", StringComparison.OrdinalIgnoreCase))
                {
                    GotoSensorTrim(TrimType.High_Trim, obj.Label);
                }
                else if (obj.Name.Equals("SensorLowerTrimPoint", StringComparison.OrdinalIgnoreCase) ||
                         obj.Name.Equals("SensorLowerTrimPoint01", StringComparison.OrdinalIgnoreCase))
                {
                    GotoSensorTrim(TrimType.Low_Trim, obj.Label);
                }
                else if (obj.Name.Equals("SensorUpperTrimPoint02", StringComparison.OrdinalIgnoreCase))
                {
                    if (HartService.Entity.HART.OnlineHartDDDevice.IsSecondSensorEnable)
                    {
                        GotoSensorTrim(TrimType.High_Sensor02Trim, obj.Label);
                    }
                    else
                    {
                        MessageSensor02NotOnline();
                    }
                }
                else if (obj.Name.Equals("SensorLowerTrimPoint02", StringComparison.OrdinalIgnoreCase))
                {
                    if (HartService.Entity.HART.OnlineHartDDDevice.IsSecondSensorEnable)
                    {
                        GotoSensorTrim(TrimType.Low_Sensor02Trim, obj.Label);
                    }
                    else
                    {
                        MessageSensor02NotOnline();
                    }
                }
                else if (obj.Name.Equals("SensorTrimRestore", StringComparison.OrdinalIgnoreCase))
                {
                    // The item itself, not a string, is passed as sender, so lstTrimReset_Click
                    // falls back to the SensorTrimRestore parameter.
                    lstTrimReset_Click(obj, new EventArgs());
                }
                else if (obj.Name.Equals("SensorTrimRestore01", StringComparison.OrdinalIgnoreCase))
                {
                    lstTrimReset01_Click(obj, new EventArgs());
                }
                else if (obj.Name.Equals("SensorTrimRestore02", StringComparison.OrdinalIgnoreCase))
                {
                    lstTrimReset02_Click(obj, new EventArgs());
                }
                else if (obj.Name.Equals("LowTrimPoint", StringComparison.OrdinalIgnoreCase))
                {
                    lstLowTrim_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("HighTrimPoint", StringComparison.OrdinalIgnoreCase))
                {
                    lstHighTrim_Click(obj.Label, new EventArgs());
                }
            }
            else
            {
                // Entries built from parameters carry the parameter's Name, so these comparisons
                // mirror the names looked up in InitializePages.
                if (obj.Name.Equals("SensorTrimRestore", StringComparison.OrdinalIgnoreCase))
                {
                    // The form is passed as sender, which is not a string, so the default
                    // SensorTrimRestore parameter is used.
                    lstTrimReset_Click(this, new EventArgs());
                }
                else if (obj.Name.Equals("LowTrimPoint", StringComparison.OrdinalIgnoreCase))
                {
                    lstLowTrim_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("HighTrimPoint", StringComparison.OrdinalIgnoreCase))
                {
                    lstHighTrim_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("SingleTrimPoint", StringComparison.OrdinalIgnoreCase))
                {
                    lstSingleTrim_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("SensorTrimRestoreDP", StringComparison.OrdinalIgnoreCase))
                {
                    // The name is passed as a string, so lstTrimReset_Click looks up the DP
                    // restore parameter rather than the default one. The PHi and PLo resets below
                    // work the same way.
                    lstTrimReset_Click(obj.Name, new EventArgs());
                }
                else if (obj.Name.Equals("LowTrimPointDP", StringComparison.OrdinalIgnoreCase))
                {
                    lstLowTrimDP_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("HighTrimPointDP", StringComparison.OrdinalIgnoreCase))
                {
                    lstHighTrimDP_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("SensorTrimRestorePHi", StringComparison.OrdinalIgnoreCase))
                {
                    lstTrimReset_Click(obj.Name, new EventArgs());
                }
                else if (obj.Name.Equals("LowTrimPointPHi", StringComparison.OrdinalIgnoreCase))
                {
                    lstLowTrimHi_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("HighTrimPointPHi", StringComparison.OrdinalIgnoreCase))
                {
                    lstHighTrimHi_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("SensorTrimRestorePLo", StringComparison.OrdinalIgnoreCase))
                {
                    lstTrimReset_Click(obj.Name, new EventArgs());
                }
                else if (obj.Name.Equals("LowTrimPointPLo", StringComparison.OrdinalIgnoreCase))
                {
                    lstLowTrimLo_Click(obj.Label, new EventArgs());
                }
                else if (obj.Name.Equals("HighTrimPointPLo", StringComparison.OrdinalIgnoreCase))
                {
                    lstHighTrimLo_Click(obj.Label, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Used only by the temperature path. For any other device type this returns without
        /// opening anything.
        /// </summary>
        private void GotoSensorTrim(TrimType type, string label)
        {
            if (HartService.Entity.HART.OnlineHartDDDevice.IsTemperatureHart)
            {
                // The dialog is shown only if InitialForm returns true. The using block disposes
                // it whether or not it was shown.
                using (SensorTrimProceed trimProceed = new SensorTrimProceed(type, hartChannel))
                {
                    // The label comes from the menu item and is trimmed before GetDDLabel turns it
                    // into the title.
                    trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                    if (trimProceed.InitialForm())
                    {
                        trimProceed.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the current screen title as the popup caption, so the warning is labelled with this
        /// screen's name.
        /// </summary>
        private void MessageSensor02NotOnline()
        {
            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.HART_Msg_Sensor02NotOnline),
                   ucTitleBar.Title,
                   MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Grid paging, such as scrolling, pushes its new page index to the indicator.
        /// </summary>
        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            ucPageIndicator.SelectedPageIndex = currentPageIndex;
        }

        /// <summary>
        /// Taps on the indicator push the chosen page index back to the grid. Together with the
        /// handler above, this keeps both controls on the same page.
        /// </summary>
        private void PageIndicator_OnPageIndexChanged(int currentPageIndex, int count)
        {
            pageList.SetCurrentPage(currentPageIndex);
        }

        /// <summary>
        /// Returns the slice of the list for one page. The start is pageIndex × ItemsPerPage, and
        /// the count is the remaining items capped at ItemsPerPage and floored at 0. With 11 items
        /// and 8 per page: page 0 gives GetRange(0, 8); page 1 gives start 8 with 3 remaining, so
        /// GetRange(8, 3).
        /// </summary>
        private List<HartItemInfo> PageList_GetPageData(int pageIndex)
        {
            int places = pageIndex * pageList.ItemsPerPage;
            int counts = list.Count - places;
            return list.GetRange((pageIndex * pageList.ItemsPerPage),
                                (counts > pageList.ItemsPerPage ? pageList.ItemsPerPage : (counts < 0 ? 0 : counts)));
        }


        private void PageList_OnDrawItem(Graphics g,
                                         HartItemInfo obj,
                                         Rectangle itemRect,
                                         Font textFont,
                                         Brush textBrush)
        {
            // Labels are stored as keys, such as "Low_Trim" or menu labels, and are resolved to
            // display text only here.
            string label = HartUtils.GetDDLabel(obj.Label.Trim());
            // The last argument is true only when at least one more item's height fits below this
            // row in the grid. For example, with a 601-pixel grid and 75-pixel rows, a row ending
            // at 526 gives true and one ending at 601 gives false.
            HartUIHelper.DrawNormalItem(g, itemRect, label, null, null, null, true, false, itemRect.Bottom <= pageList.Height - itemRect.Height);

            // Draw arrow.
            Rectangle arrowRect = new Rectangle(itemRect.Right - 18,
                                                itemRect.Top + (itemRect.Height - 36) / 2,
                                                18,
                                                36);
            GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRect, Alignment.Center);
        }

        /// <summary>
        /// Each trim handler below follows the same pattern: build a SensorTrimProceed for one
        /// TrimType on this channel, title it from the entry's label, show it only if InitialForm
        /// succeeds, then dispose it.
        /// </summary>
        private void lstLowTrim_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.Low_Trim, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same flow as lstLowTrim_Click, with TrimType.High_Trim.
        /// </summary>
        private void lstHighTrim_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.High_Trim, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same flow, with TrimType.Single_Trim. This entry exists only when the device has a
        /// SingleTrimPoint parameter.
        /// </summary>
        private void lstSingleTrim_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.Single_Trim, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Looks up the parameter named by sender when sender is a string, otherwise the
        /// SensorTrimRestore parameter. The entry is
        /// silently skipped when the device lacks the parameter or the parameter has no write
        /// command.
        /// </summary>
        private void lstTrimReset_Click(object sender, EventArgs e)
        {
            // The cast gives null for any sender that is not a string, such as a HartItemInfo or
            // the form. That null selects the default parameter name.
            Param trimRestParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam(sender as string ?? "SensorTrimRestore");
            if (trimRestParam != null && trimRestParam.WriteCommand != null)
            {
                using (SensorTrimReset trimrst = new SensorTrimReset())
                {
                    trimrst.Title = HartUtils.GetDDLabel(trimRestParam.Label);
                    // Nothing is sent unless the user confirms with OK in the reset dialog.
                    if (trimrst.ShowDialog() == DialogResult.OK)
                    {
                        System.Windows.Forms.Application.DoEvents();   // Refresh before doing long things.
                        // The splash stays up while SendCommand blocks. The same static ID is used
                        // to open and close it, so the close targets this popup.
                        GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString(StringsManager.Keys.HART_Apply_Setting), StringsManager.GetString(StringsManager.Keys.HART));
                        // The request data comes from the write command itself, so no value is
                        // entered by the user for a reset.
                        HartError result = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(trimRestParam.WriteCommand, trimRestParam.WriteCommand.GetRequestData());
                        GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                        // Nothing is shown on success. A popup appears only when the result
                        // reports an error.
                        if (!result.IsNoError)
                        {
                            ResponseCode code = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(result, trimRestParam.WriteCommand);
                            string errorMsg = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, result, trimRestParam.WriteCommand);
                            // The text from HartUtils.GetErrorMessage is preferred, falling back
                            // to the response code's description. The icon is Information only
                            // when the code's class is Success, and Warning otherwise.
                            GlobalPopupManager.ShowMessagePopup(string.IsNullOrEmpty(errorMsg) ? code.Description : errorMsg,
                                                                StringsManager.GetString(StringsManager.Keys.HART),
                                                                MessageBoxButtons.OK,
                                                                code.CodeType == ResponseCodeClass.Success ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same confirm, send and report flow as lstTrimReset_Click, but fixed to the
        /// SensorTrimRestore01 parameter.
        /// </summary>
        private void lstTrimReset01_Click(object sender, EventArgs e)
        {
            Param trimRestParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorTrimRestore01");
            if (trimRestParam != null && trimRestParam.WriteCommand != null)
            {
                using (SensorTrimReset trimrst = new SensorTrimReset())
                {
                    trimrst.Title = HartUtils.GetDDLabel(trimRestParam.Label);
                    if (trimrst.ShowDialog() == DialogResult.OK)
                    {
                        System.Windows.Forms.Application.DoEvents();   // Refresh before doing long things.
                        GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString(StringsManager.Keys.HART_Apply_Setting), StringsManager.GetString(StringsManager.Keys.HART));
                        HartError result = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(trimRestParam.WriteCommand, trimRestParam.WriteCommand.GetRequestData());
                        GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                        if (!result.IsNoError)
                        {
                            ResponseCode code = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(result, trimRestParam.WriteCommand);
                            string errorMsg = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, result, trimRestParam.WriteCommand);
                            GlobalPopupManager.ShowMessagePopup(string.IsNullOrEmpty(errorMsg) ? code.Description : errorMsg,
                                                                StringsManager.GetString(StringsManager.Keys.HART),
                                                                MessageBoxButtons.OK,
                                                                code.CodeType == ResponseCodeClass.Success ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same flow again, fixed to the SensorTrimRestore02 parameter. Unlike the 02 trim entries,
        /// it is reached without checking IsSecondSensorEnable.
        /// </summary>
        private void lstTrimReset02_Click(object sender, EventArgs e)
        {
            Param trimRestParam = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorTrimRestore02");
            if (trimRestParam != null && trimRestParam.WriteCommand != null)
            {
                using (SensorTrimReset trimrst = new SensorTrimReset())
                {
                    trimrst.Title = HartUtils.GetDDLabel(trimRestParam.Label);
                    if (trimrst.ShowDialog() == DialogResult.OK)
                    {
                        System.Windows.Forms.Application.DoEvents();   // Refresh before doing long things.
                        GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString(StringsManager.Keys.HART_Apply_Setting), StringsManager.GetString(StringsManager.Keys.HART));
                        HartError result = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(trimRestParam.WriteCommand, trimRestParam.WriteCommand.GetRequestData());
                        GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                        if (!result.IsNoError)
                        {
                            ResponseCode code = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(result, trimRestParam.WriteCommand);
                            string errorMsg = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, result, trimRestParam.WriteCommand);
                            GlobalPopupManager.ShowMessagePopup(string.IsNullOrEmpty(errorMsg) ? code.Description : errorMsg,
                                                                StringsManager.GetString(StringsManager.Keys.HART),
                                                                MessageBoxButtons.OK,
                                                                code.CodeType == ResponseCodeClass.Success ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DP trims use the same dialog flow with their own trim types. These entries exist only
        /// when both LowTrimPointDP and HighTrimPointDP are present.
        /// </summary>
        private void lstLowTrimDP_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.Low_Trim_DP, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        private void lstHighTrimDP_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.High_Trim_DP, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Trim types for the PHi parameter pair, reached from the LowTrimPointPHi and
        /// HighTrimPointPHi entries.
        /// </summary>
        private void lstLowTrimHi_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.Low_Trim_High, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        private void lstHighTrimHi_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.High_Trim_High, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Trim types for the PLo parameter pair, reached from the LowTrimPointPLo and
        /// HighTrimPointPLo entries.
        /// </summary>
        private void lstLowTrimLo_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.Low_Trim_Low, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }

        private void lstHighTrimLo_Click(string label, EventArgs e)
        {
            using (SensorTrimProceed trimProceed = new SensorTrimProceed(TrimType.High_Trim_Low, hartChannel))
            {
                trimProceed.Title = HartUtils.GetDDLabel(label.Trim());
                if (trimProceed.InitialForm())
                {
                    trimProceed.ShowDialog();
                }
            }
        }
        #region Code that does not alter.

        /// <summary>
        /// Sets the grid's selection, with both arguments 0, before the base class sets up its
        /// keyboard handling.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            pageList.SetSelectedFeatures(0, 0);

            base.SetKeyboardFunctions();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when disposing is true and the container exists. The
            // base class then completes the disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the title bar and page indicator and sizes the form to 480×800 with no border.
        /// The grid is not created or placed here; that happens in InitializePages.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.ucPageIndicator = new SOLVIZA.Windows.Forms.ucPageIndicator();
            this.SuspendLayout();
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.ForwardArrow;
            this.ucTitleBar.TabIndex = 0;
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
            // SensorTrim
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucPageIndicator);
            this.Controls.Add(this.ucTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SensorTrim";
            this.Text = "SensorTrim";
            this.ResumeLayout(false);

        }

        private ucTitleBar ucTitleBar;

        private System.ComponentModel.IContainer components = null;
        private ucPageIndicator ucPageIndicator;
        /// <summary>
        /// Constructed at field initialization, before the constructor body runs, so
        /// InitializePages can configure it right away.
        /// </summary>
        private ucPageGrid<HartItemInfo> pageList = new ucPageGrid<HartItemInfo>();


        #endregion
    }
}
