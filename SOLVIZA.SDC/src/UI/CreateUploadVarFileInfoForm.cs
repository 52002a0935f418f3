/*
 * Lets the user pick a manufacturer and then one or all device types, and lists each device type
 * as a heading row followed by its files in a one-column, eight-row paged grid. When a file row is
 * tapped and confirmed, a device identity is parsed from three directory names near the end of the
 * file's path and passed to OpenOfflineFormEvent, and the form closes with OK. The static FAC,
 * MODEL, FACINDEX and MODELINDEX fields outlive each instance, so the constructor restores the
 * previous choice. Both selection handlers fill filterModelList and then call UpdateShowList,
 * which rebuilds showList. The grid then pulls its pages from showList through GetPageData, and
 * the indicator's page is kept in step with the grid's page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using XmasCE.IO.Log;
using XmasCE.OS;
using SOLVIZA.Windows.Forms;
using System.Linq;
using SOLVIZA.SDCControls.Resources;
using SDCModule;

namespace SOLVIZA.SDC.UI
{
    /// <summary>
    /// Modal form: it closes only by setting DialogResult to OK after a file is opened, so callers
    /// read the outcome from ShowDialog.
    /// </summary>
    public class CreateUploadVarFileInfoForm : ucForm
    {
        /// <summary>
        /// Static, so shared by every instance: FAC holds the chosen manufacturer code, such as
        /// "26", and is empty until a manufacturer is chosen.
        /// </summary>
        static string FAC = string.Empty;
        /// <summary>
        /// Chosen device-type code, compared in the constructor against upper-cased codes from the
        /// model list; empty means every device type is listed.
        /// </summary>
        static string MODEL = string.Empty;
        /// <summary>
        /// Page index last shown in the manufacturer selection list, reopened there next time.
        /// </summary>
        static int FACINDEX = 0;
        /// <summary>
        /// Page index last shown in the device-type selection list.
        /// </summary>
        static int MODELINDEX = 0;
        public event OpenOnlineFormHandler OpenOnlineFormEvent;
        /// <summary>
        /// Raised with the DeviceIdentity parsed from the chosen file's path; without a subscriber,
        /// tapping a file does nothing beyond logging.
        /// </summary>
        public event OpenOfflineFormHandler OpenOfflineFormEvent;
        /// <summary>
        /// Manufacturer codes sorted by the default string comparer; the source of the manufacturer
        /// selection list.
        /// </summary>
        List<string> facList = null;
        /// <summary>
        /// Device-type codes of the selected manufacturer; liModel_Tapped may insert "All" at index
        /// 0, where it stays until "All" is picked or the list is reloaded.
        /// </summary>
        List<string> modelList = null;
        /// <summary>
        /// Device-type codes actually listed in the grid: either every entry of modelList or a
        /// single chosen code.
        /// </summary>
        List<string> filterModelList = null;
        /// <summary>
        /// Flattened grid rows: for each listed device type, a heading row and then one row per
        /// file.
        /// </summary>
        List<ItemInfo> showList = null;
        ucPageGrid<ItemInfo> pageGrid = null;
        ucTitleBar titleBar;
        ucListItem liManufacturers;
        ucListItem liModel;
        /// <summary>
        /// Code of the selected manufacturer; while it is null or empty, the device-type list
        /// cannot be opened.
        /// </summary>
        string selectFac = null;
        ucAutoPageNewIndicator indicator = null;
        /// <summary>
        /// Read on every draw to decide whether file rows show the detail arrow; SetDDTappedEnable
        /// changes it together with the click callback.
        /// </summary>
        bool _DDTappedEnable = true;
        /// <summary>
        /// Created up front; disposed and set to null when a file is opened, and again in Dispose
        /// if still present.
        /// </summary>
        ucDDLibraryMenu menu = new ucDDLibraryMenu();

        public CreateUploadVarFileInfoForm()
        {
            InitializeComponent();

            titleBar.Title = StringsManager.GetString("New");
            liManufacturers.Tapped += liManufacturers_Tapped;
            liModel.Tapped += liModel_Tapped;

            // Hidden until SetDDLibraryMenuVisible(true); DialogResult None keeps a tap from
            // closing the form, so the tap only opens the menu.
            titleBar.RightButton.Visible = false;
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Image = ImagesManager.Menu.More;
            titleBar.RightButton.Tapped += RightButton_Tapped;

            titleBar.HomeButton.Image = ImagesManager.General.HartHome;
            menu.MenuItemClickedEvent += menu_MenuItemClickedEvent;

            modelList = new List<string>();
            filterModelList = new List<string>();
            showList = new List<ItemInfo>();
            // Loaded once per instance; manufacturer display names are looked up from these codes
            // each time the list is opened.
            facList = DDFacModelUtils.Entity.GetFacList().OrderBy(i => i).ToList();

            //后面会在this中新建ucPageGrid图形提示组件.
            pageGrid = new ucPageGrid<ItemInfo>();
            // Placed at y 260, directly below the two list items that end there, with one column
            // of eight rows; the eight must match the divisor in UpdateShowList's page count.
            pageGrid.ItemBorder = true;
            pageGrid.IsRoundItem = false;
            pageGrid.TopMargin = 0;
            pageGrid.BottomMargin = 0;
            pageGrid.Location = new Point(0, 260);
            pageGrid.Size = new Size(480, 480);
            pageGrid.VerticalGap = 0;
            pageGrid.LeftMargin = 0;
            pageGrid.RightMargin = 0;
            pageGrid.ColumnCount = 1;
            pageGrid.RowCount = 8;
            pageGrid.Parent = this;
            // Zero here, because showList is still empty; UpdateShowList sets the real count.
            pageGrid.TotalItemCount = showList.Count;
            // These callbacks tie the grid to this form: drawing, clicks, swipes that change
            // pages, and the slice of showList for each page.
            pageGrid.OnDrawItem = DrawItems;
            pageGrid.OnItemClicked = OnItemClicked;
            pageGrid.OnPageIndexChanged = OnPageIndexChanged;
            pageGrid.GetPageData = GetPageData;
            pageGrid.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageGrid.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;

            // Placed at y 750, just below the grid, which ends at 740.
            indicator = new ucAutoPageNewIndicator();
            indicator.Parent = this;
            indicator.Size = new Size(480, 50);
            indicator.Location = new Point(0, 750);
            indicator.SelectedPageIndex = 0;
            // Tapping the page label opens a numeric box for jumping to a page.
            indicator.OnBtnPageTapped += lblPage_Tapped;
            indicator.IndicatorPageChangeHander = IndicatorPageIndexChanged;

            //显示上次已保存的内容
            selectFac = FAC;
            // Restores the choice saved by a previous instance, if any; with no saved
            // manufacturer, the grid stays empty.
            if (!string.IsNullOrEmpty(selectFac))
            {
                // SplitStr splits the display name into the name, at index 0, and the "0x" code,
                // at index 1; the code is shown as the main tail text.
                List<string> selectFacInfo = SplitStr(DDListUtils.Entity.GetManufacturerNameByMfrCode(selectFac));
                liManufacturers.TailText = selectFacInfo.ElementAt(1);
                liManufacturers.TailAdditionalText = selectFacInfo.ElementAt(0);

                // A fresh list from the source, so it holds no "All" entry left over from an
                // earlier instance.
                modelList = DDFacModelUtils.Entity.GetModelsList(selectFac);
                string modelStr = MODEL;
                if (string.IsNullOrEmpty(modelStr))
                {
                    this.filterModelList = new List<string>(modelList);
                    this.liModel.TailText = StringsManager.GetString("All");
                }
                else
                {
                    // Keeps only codes whose upper-case form equals the saved MODEL, so normally
                    // one entry, or none if the code no longer exists.
                    filterModelList = new List<string>(modelList.Where(i => i.ToUpper() == modelStr));
                    List<string> selectModelInfo = SplitStr(DDListUtils.Entity.GetModelByDevCode(selectFac, modelStr));
                    liModel.TailText = selectModelInfo.ElementAt(1);
                    liModel.TailAdditionalText = selectModelInfo.ElementAt(0);
                }

                // Rebuilds the rows and resets both grid and indicator to the first page.
                UpdateShowList();
            }
        }

        //draw the items.
        private void DrawItems(Graphics g, ItemInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // Draws two row styles: enabled rows are files, with an icon, the file name and an
            // optional arrow; disabled rows are device-type headings, in the highlight colour with
            // a font shrunk to fit. The font is created in either branch and disposed at the end.
            Font font = null;
            if (obj.enable)
            {
                font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
                // Icon sits 4 px from the left and is centred vertically: for a 60 px row and a 40
                // px image, it starts 10 px below the row top.
                int currentX = itemRect.Left + 4;
                Image img = ImagesManager.General.Item;
                Image arrow = ImagesManager.General.DetailArrow;
                Rectangle pictureBox = new Rectangle(currentX, (itemRect.Height - img.Height) / 2 + itemRect.Top, img.Width, img.Height);

                /*item picture*/
                GraphicsHelper.DrawImageWithDefaultColorKey(g, img, pictureBox);
                // Text starts 10 px after the icon.
                currentX += img.Width + 10;

                /*item text*/
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Near;
                Color fontColor = Color.White;
                SolidBrush solidBrush = new SolidBrush(fontColor);
                // The height of one space in this font is used as the line height, so the single
                // text line can be centred vertically.
                int lineHeight = (int)g.MeasureString(" ", font).Height;
                // Text width leaves room for the arrow and a 10 px gap even when the arrow is not
                // drawn.
                g.DrawString(obj.fileInfo.Name, font, solidBrush, new Rectangle(currentX, (itemRect.Height - lineHeight) / 2 + itemRect.Top, itemRect.Width - currentX - arrow.Width - 10, lineHeight), stringFormat);
                solidBrush.Dispose();
                stringFormat.Dispose();

                // Arrow shown only while tapping files is enabled.
                if (_DDTappedEnable)
                {
                    /*enter arrow picture*/
                    Rectangle arrowRect = new Rectangle(itemRect.Right - arrow.Width - 10, (itemRect.Height - arrow.Height) / 2 + itemRect.Top, arrow.Width, arrow.Height);
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, arrow, arrowRect);
                }
            }
            else
            {
                font = new Font("Lucida Sans Unicode", 18, FontStyle.Bold);
                Color fontColor = ThemesManager.Theme.HighlightTextClr;
                SolidBrush solidBrush = new SolidBrush(fontColor);
                StringFormat stringFormat = new StringFormat();
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                stringFormat.Alignment = StringAlignment.Near;
                // Heading text gets 10 px padding on each side.
                Rectangle itemRectBuffer = new Rectangle(itemRect.Left + 10, itemRect.Top, itemRect.Width - 20, itemRect.Height);
                Size renderSize = Native.MeasureString(g, obj.text, itemRectBuffer, true, font);
                Font former = font;
                // Shrinks the font 1 pt per pass until the measured text fits the padded box; for
                // example, an 18 pt heading too wide at 18 and 17 is drawn at 16.
                while (renderSize.Width > itemRectBuffer.Width || renderSize.Height > itemRectBuffer.Height)
                {
                    font = new Font(font.Name, font.Size - 1, font.Style);
                    renderSize = Native.MeasureString(g, obj.text, itemRectBuffer, true, font);
                    // Disposes each font as it is replaced; the final one is disposed after
                    // drawing.
                    former.Dispose();
                    former = font;
                }
                // Centres the heading vertically using the height measured with the final font.
                g.DrawString(obj.text, font, solidBrush, new Rectangle(itemRect.Left + 10, itemRect.Top + (itemRect.Height - renderSize.Height) / 2, itemRect.Width - 20, renderSize.Height), stringFormat);
                solidBrush.Dispose();
                stringFormat.Dispose();
            }
            font.Dispose();
        }

        //when an item was clicked, use the click handler to do the specific thing.
        private void OnItemClicked(ItemInfo info)
        {
            // Heading rows have enable false and fileInfo null, so they go to the else branch and
            // log nothing.
            FileInfo selectedFile = info.fileInfo;
            if (info != null && info.enable)
            {
                // Asks for confirmation; Cancel leaves the form open with nothing changed.
                DialogResult result = GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_NewUploadConfig"), SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result != DialogResult.OK)
                {
                    return;
                }

                LogHelper.WriteInfo(GetType(), "selectedFile:" + selectedFile.FullName);
                // Parses the device identity from the path instead of reading the file.
                if (selectedFile.FullName.Length > 20)
                {
                    //合法目录的定义：\xxx\xxxx\xxx\6704\11\17,长度为20, \6704\11\17为最后14个字符
                    string devInfoPath = selectedFile.FullName.Substring(selectedFile.FullName.Length - 20, 14);
                    string[] dDePath = devInfoPath.Split('\\', '/');
                    if (dDePath.Length == 3)
                    {
                        //初始化设备信息ddInfo.
                        SDCModule.DeviceIdentity ddInfo = new DeviceIdentity();
                        // Hex parse: the example gives manufacturer 0x26, device type 7 and
                        // revision 1. If a parse throws, the fields not yet set keep their
                        // defaults, and the log line and event below still run.
                        try
                        {
                            ddInfo.wManufacturer = Convert.ToUInt16(dDePath[0], 16);
                            ddInfo.wDeviceType = Convert.ToUInt16(dDePath[1], 16);
                            // Device types above 255 get universal revision 7 and the rest get 5;
                            // device type 7 from the example gets 5.
                            if (ddInfo.wDeviceType > 255)
                            {
                                ddInfo.cUniversalRev = 7;
                            }
                            else
                            {
                                ddInfo.cUniversalRev = 5;
                            }
                            ddInfo.cDeviceRev = Convert.ToByte(dDePath[2], 16);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteInfo(GetType(), "Convert.ToUInt err: " + ex.Message);
                        }
                        string logInfo = string.Format("ddInfo: mafac:{0},devType:{1},devRev:{2},UniversalRev:{3}", dDePath[0], dDePath[1], dDePath[2], ddInfo.cUniversalRev);
                        LogHelper.WriteInfo(GetType(), logInfo);

                        // The shared SDC instance is set before the event is raised, so the
                        // handler sees Online mode and a zero flag.
                        if (OpenOfflineFormEvent != null)
                        {
                            SDCModule.SDCModule.SDCInstance.UploadVarMenuMode = UploadVarMenuMode.Online;
                            SDCModule.SDCModule.SDCInstance.SendUploadVarFlag = 0;
                            OpenOfflineFormEvent(ddInfo);

                            if (menu != null)
                            {
                                // Menu released here because the form is closing; Dispose checks
                                // for null, so it is not disposed twice.
                                menu.Dispose();
                                menu = null;
                            }

                            // Setting DialogResult on a modal form closes it, and ShowDialog
                            // returns OK to the caller.
                            this.DialogResult = DialogResult.OK;
                        }
                    }
                }
            }
            else
            {
                if (selectedFile != null)
                {
                    LogHelper.WriteInfo(GetType(), "item not Enabled: " + selectedFile.FullName);
                }
            }
        }

        //when the page was changed by slip up down, change the indicator's position.
        private void OnPageIndexChanged(int currentPageIndex, int Count)
        { indicator.SelectedPageIndex = currentPageIndex; }

        //Get the current page's datasource from the showList.
        private List<ItemInfo> GetPageData(int pageIndex)
        {
            // Slices showList for one page. With 8 items per page and 19 rows, page 2 starts at 16
            // and returns 3 rows; page 3 would start past the end and gets an empty list.
            int count = pageIndex * pageGrid.ItemsPerPage;
            int length = showList.Count - count;
            if (length > 0)
            {
                return showList.GetRange(pageIndex * pageGrid.ItemsPerPage, (length > pageGrid.ItemsPerPage) ? pageGrid.ItemsPerPage : (length < 0 ? 0 : length));
            }
            return new List<ItemInfo>();
        }

        void menu_MenuItemClickedEvent(int index)
        {
            // Only index 0 of the library menu is handled; any other index does nothing.
            switch (index)
            {
                case 0:
                    using (DDVersionInfoForm dev = new DDVersionInfoForm())
                    {
                        dev.ShowDialog();
                    }
                    break;
            }
        }

        void RightButton_Tapped(object sender, EventArgs e)
        { menu.Show(titleBar.RightButton); }

        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            // Indicator taps drive the grid, mirroring OnPageIndexChanged, which drives the
            // indicator.
            pageGrid.CurrentPageIndex = pageIndex;
            this.pageGrid.UpdateCurrentPage();
        }

        void lblPage_Tapped(object sender, EventArgs e)
        {
            // The box works with one-based page numbers from 1 to TotalPageCount; entering 3
            // selects zero-based page 2 in both indicator and grid.
            using (NewNumericBox box = new NewNumericBox(1, pageGrid.TotalPageCount))
            {
                box.Title = StringsManager.GetString("PageNumber");
                box.Style = TextStyle.Integer;
                box.Value = pageGrid.CurrentPageIndex + 1;

                if (box.ShowDialog() == DialogResult.OK)
                {
                    int i = (int)box.Value;
                    indicator.SelectedPageIndex = i - 1;
                    this.pageGrid.CurrentPageIndex = i - 1;
                    this.pageGrid.UpdateCurrentPage();
                }
            }
        }

        /// <summary>
        /// Same confirm, parse and open flow as OnItemClicked, but for a ucListItem sender whose
        /// BindingObject is the FileInfo; change both together if the path rules change.
        /// </summary>
        void item_Tapped(object sender, EventArgs e)
        {
            ucListItem li = sender as ucListItem;
            FileInfo selectedFile = (FileInfo)(sender as ucListItem).BindingObject;
            if (li != null && li.Enabled)
            {
                DialogResult result = GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_NewUploadConfig"), SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result != DialogResult.OK)
                {
                    return;
                }

                LogHelper.WriteInfo(GetType(), "selectedFile:" + selectedFile.FullName);
                if (selectedFile.FullName.Length > 20)
                {
                    //合法目录的定义：\xxx\xxxx\xxx\6704\11\17,长度为20, \6704\11\17为最后14个字符
                    string devInfoPath = selectedFile.FullName.Substring(selectedFile.FullName.Length - 20, 14);
                    string[] dDePath = devInfoPath.Split('\\', '/');
                    if (dDePath.Length == 3)
                    {
                        //初始化设备信息ddInfo.
                        SDCModule.DeviceIdentity ddInfo = new DeviceIdentity();
                        try
                        {
                            ddInfo.wManufacturer = Convert.ToUInt16(dDePath[0], 16);
                            ddInfo.wDeviceType = Convert.ToUInt16(dDePath[1], 16);
                            if (ddInfo.wDeviceType > 255)
                            {
                                ddInfo.cUniversalRev = 7;
                            }
                            else
                            {
                                ddInfo.cUniversalRev = 5;
                            }
                            ddInfo.cDeviceRev = Convert.ToByte(dDePath[2], 16);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteInfo(GetType(), "Convert.ToUInt err: " + ex.Message);
                        }
                        string logInfo = string.Format("ddInfo: mafac:{0},devType:{1},devRev:{2},UniversalRev:{3}", dDePath[0], dDePath[1], dDePath[2], ddInfo.cUniversalRev);
                        LogHelper.WriteInfo(GetType(), logInfo);

                        if (OpenOfflineFormEvent != null)
                        {
                            SDCModule.SDCModule.SDCInstance.UploadVarMenuMode = UploadVarMenuMode.Online;
                            SDCModule.SDCModule.SDCInstance.SendUploadVarFlag = 0;
                            OpenOfflineFormEvent(ddInfo);

                            if (menu != null)
                            {
                                menu.Dispose();
                                menu = null;
                            }

                            this.DialogResult = DialogResult.OK;
                        }
                    }
                }
            }
            else
            {
                if (selectedFile != null)
                {
                    LogHelper.WriteInfo(GetType(), "item not Enabled: " + selectedFile.FullName);
                }
            }
        }

        void liModel_Tapped(object sender, EventArgs e)
        {
            string modelCode;
            List<string> selectModelInfo;

            // No manufacturer chosen yet, so there are no device types to offer.
            if (string.IsNullOrEmpty(selectFac))
            {
                return;
            }

            // The Contains check keeps repeated opens from adding "All" twice.
            if (!modelList.Contains("All"))
            {
                modelList.Insert(0, "All");
            }

            // Each code is shown through its display string, and SplitStr is passed so the list
            // can split names from codes.
            using (InfoSelectListForm<string> modelForm = new InfoSelectListForm<string>(modelList.Select(i => DDListUtils.Entity.GetModelByDevCode(selectFac, i)).ToList(), StringsManager.GetString("HART_Device_Type"), SplitStr))
            {
                // Reopens on the page the user last viewed.
                modelForm.SetCurrentPageIndex(MODELINDEX);
                if (modelForm.ShowDialog() == DialogResult.OK)
                {
                    MODELINDEX = modelForm.GetCurrentPageIndex();
                    // getCode keeps only the text after the last "0x", so "Name (0x1A)" gives
                    // "1A"; an unchanged selection skips the rebuild.
                    modelCode = getCode(modelForm.SelectItem);
                    if (modelCode != getCode(liModel.TailText))
                    {
                        SuspendLayout();
                        // Choosing "All" lists every device type again and clears the saved MODEL.
                        if (modelCode == "All")
                        {
                            // Removed before copying, so filterModelList holds real codes only.
                            modelList.Remove("All");
                            filterModelList.Clear();
                            filterModelList.AddRange(modelList);
                            liModel.TailText = StringsManager.GetString("All");
                            liModel.TailAdditionalText = "";
                            MODEL = string.Empty;
                        }
                        else
                        {
                            try
                            {
                                filterModelList.Clear();
                                filterModelList.Add(modelCode);
                                selectModelInfo = SplitStr(modelForm.SelectItem);
                                liModel.TailText = selectModelInfo.ElementAt(1);
                                liModel.TailAdditionalText = selectModelInfo.ElementAt(0);
                                // Saves the code without its "0x" prefix ("0x1A" becomes "1A"),
                                // the form the constructor compares against.
                                MODEL = getCode(selectModelInfo.ElementAt(1));
                            }
                            catch (Exception ex)
                            {
                                // On failure the layout resumes and the rows are not rebuilt,
                                // although filterModelList has already been cleared.
                                LogHelper.WriteInfo(GetType(), "liModel_Tapped err: " + ex.Message);
                                ResumeLayout();
                                return;
                            }
                        }
                        UpdateShowList();
                        ResumeLayout();
                    }
                }
            }
        }

        /// <summary>
        /// 厂商
        /// </summary>
        void liManufacturers_Tapped(object sender, EventArgs e)
        {
            // Display names for the sorted codes, in the same order as facList.
            List<string> nameList = facList.Select(i => DDListUtils.Entity.GetManufacturerNameByMfrCode(i)).ToList();
            using (InfoSelectListForm<string> manufacturersForm = new InfoSelectListForm<string>(nameList, StringsManager.GetString("HART_Manufacturer"), SplitStr))
            {
                manufacturersForm.SetCurrentPageIndex(FACINDEX);
                if (manufacturersForm.ShowDialog() == DialogResult.OK)
                {
                    SuspendLayout();
                    try
                    {
                        FACINDEX = manufacturersForm.GetCurrentPageIndex();
                        // For "Name (0x26)", selectFac becomes "26", index 0 of the split is "Name
                        // " and index 1 is "0x26".
                        selectFac = getCode(manufacturersForm.SelectItem);
                        List<string> itemsInfo = SplitStr(manufacturersForm.SelectItem);
                        liManufacturers.TailAdditionalText = itemsInfo.ElementAt(0);
                        liManufacturers.TailText = itemsInfo.ElementAt(1);

                        // Reloading discards any "All" entry; the new manufacturer starts with all
                        // of its device types listed.
                        modelList = DDFacModelUtils.Entity.GetModelsList(selectFac);
                        filterModelList.Clear();
                        // With no device types, filterModelList stays empty and the grid shows
                        // nothing.
                        if (modelList != null && modelList.Count > 0)
                            filterModelList.AddRange(modelList);
                    }
                    catch (Exception ex)
                    {
                        // On failure FAC and MODEL are not updated, so the saved choice stays as
                        // it was.
                        LogHelper.WriteInfo(GetType(), "liManufacturers_Tapped err: " + ex.Message + ex.StackTrace);
                        ResumeLayout();
                        return;
                    }
                    // A new manufacturer always resets the device type to "All", both on screen
                    // and in the static MODEL.
                    liModel.TailText = StringsManager.GetString("All");
                    liModel.TailAdditionalText = string.Empty;
                    FAC = selectFac;
                    MODEL = string.Empty;
                    liModel.Invalidate();
                    liManufacturers.Invalidate();
                    UpdateShowList();
                    ResumeLayout();
                }
            }
        }

        private void UpdateShowList()
        {
            // Adds a disabled heading row for each device type in filterModelList, followed by an
            // enabled row for each of its files, so count equals showList.Count.
            showList.Clear();
            try
            {
                if (filterModelList != null && filterModelList.Count > 0)
                {
                    int count = 0;
                    for (int i = 0; i < filterModelList.Count; i++)
                    {
                        ItemInfo item = new ItemInfo(DDListUtils.Entity.GetModelByDevCode(selectFac, filterModelList.ElementAt(i)));
                        showList.Add(item);
                        count += 1;

                        List<FileInfo> modelFiles = DDFacModelUtils.Entity.GetDDList(selectFac, filterModelList.ElementAt(i));
                        for (int j = 0; j < modelFiles.Count; j++)
                        {
                            item = new ItemInfo(modelFiles[j].Name, modelFiles[j]);
                            showList.Add(item);
                            count += 1;
                        }
                    }

                    // Rounds up to whole pages of eight: 17 rows give (17 + 7) / 8 = 3 pages.
                    indicator.TotalPageNo = (count + 7) / 8;
                    indicator.SelectedPageIndex = 0;
                    this.pageGrid.TotalItemCount = showList.Count;
                    this.pageGrid.CurrentPageIndex = 0;
                    this.pageGrid.UpdateCurrentPage();
                }
                else
                {
                    // No device types: one empty page, so the indicator still shows a page.
                    indicator.TotalPageNo = 1;
                    indicator.SelectedPageIndex = 0;
                    this.pageGrid.TotalItemCount = 0;
                    this.pageGrid.CurrentPageIndex = 0;
                    this.pageGrid.UpdateCurrentPage();
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; showList may be left partly filled and the grid not
                // refreshed.
                LogHelper.WriteInfo(GetType(), "updateShowList: " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// 得到rawStr最后16进制数据
        /// </summary>
        /// <param name="rawStr"></param>
        /// <returns></returns>
        private string getCode(string rawStr)
        {
            // Returns the text after the last "0x" with ')' trimmed; without "0x", the input is
            // returned unchanged, for example the localized "All" tail text.
            if (rawStr.LastIndexOf("0x") != -1)
            {
                return rawStr.Substring(rawStr.LastIndexOf("0x") + 2).Trim(new char[] { ')' });
            }
            return rawStr;
        }

        /// <summary>
        /// One grid row: either a heading, with text only and enable false, or a file, with its
        /// FileInfo and enable true. DrawItems and OnItemClicked branch on enable.
        /// </summary>
        private class ItemInfo
        {
            public string text = string.Empty;
            public FileInfo fileInfo = null;
            public bool enable = false;
            public ItemInfo(string text, FileInfo fileInfo, bool enable)
            {
                this.text = text; this.fileInfo = fileInfo; this.enable = enable;
            }
            public ItemInfo(string text, FileInfo fileInfo) : this(text, fileInfo, true) { }
            public ItemInfo(string text) : this(text, null, false) { }
        }

        /// <summary>
        /// 分字符串
        /// </summary>
        /// <param name="rawStr"></param>
        /// <returns></returns>
        private List<string> SplitStr(string rawStr)
        {
            // Splits at the last "0x": index 0 is the text before it minus one character (the
            // opening parenthesis in "Name (0x26)"), and index 1 is the "0x" part with ')'
            // trimmed.
            if (rawStr.LastIndexOf("0x") != -1)
            {
                List<string> splitedStr = new List<string>();
                // If "0x" is at index 0, the first part is empty rather than a negative-length
                // substring.
                splitedStr.Add(rawStr.Substring(0, (rawStr.LastIndexOf("0x") - 1) >= 0 ? rawStr.LastIndexOf("0x") - 1 : 0));
                splitedStr.Add(rawStr.Substring(rawStr.LastIndexOf("0x")).Trim(new char[] { ')' }));
                return splitedStr;
            }
            else
            {
                // Without "0x" it still returns two entries, {"", rawStr}, so callers can always
                // read index 1.
                List<string> list = new List<string>();
                list.Add("");
                list.Add(rawStr);
                return list;
            }
        }

        /// <summary>
        /// 设置创建新文件的Title名
        /// </summary>
        /// <param name="title"></param>
        public void SetTitle(string title)
        { this.titleBar.Title = title; }

        /// <summary>
        /// 设置是否可以选择dd文件查看详细
        /// </summary>
        /// <param name="enable"></param>
        public void SetDDTappedEnable(bool enable)
        {
            // Disabling both hides the arrows at the next repaint and removes the click callback;
            // enabling restores OnItemClicked.
            _DDTappedEnable = enable;
            if (!enable) { pageGrid.OnItemClicked = null; }
            else { pageGrid.OnItemClicked = new ucGenericPageGrid<ItemInfo, ItemInfo>.OnItemClickedHandler(OnItemClicked); }
        }

        /// <summary>
        /// 设置右键图标是否可见
        /// </summary>
        /// <param name="visible"></param>
        public void SetDDLibraryMenuVisible(bool visible)
        { titleBar.RightButton.Visible = visible; }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The menu is disposed here only if opening a file has not already done so.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && menu != null)
            {
                menu.Dispose();
                menu = null;
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liManufacturers = new SOLVIZA.Windows.Forms.ucListItem();
            this.liModel = new SOLVIZA.Windows.Forms.ucListItem();

            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.EditorMode;

            this.liManufacturers.Size = new System.Drawing.Size(480, 70);
            this.liManufacturers.Location = new System.Drawing.Point(0, 120);
            this.liManufacturers.LocalizableHeadTextKeyword = SOLVIZA.Resources.StringsManager.GetString("HART_Manufacturer");
            this.liModel.Size = new System.Drawing.Size(480, 70);
            this.liModel.Location = new System.Drawing.Point(0, 190);
            this.liModel.LocalizableHeadTextKeyword = SOLVIZA.Resources.StringsManager.GetString("HART_Device_Type");
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "CreateUploadVarFileInfoForm";
            this.Text = "CreateUploadVarFileInfoForm";
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liManufacturers);
            this.Controls.Add(this.liModel);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
