/*
 * Lists the boot logo image files found in a BootLogo folder under the startup path and applies
 * the one the user taps. The constructor loads the file list first, then builds a one-column,
 * eight-row page grid wired to callbacks for data, drawing, clicks and page changes, and syncs the
 * page indicator. Tapping a name checks that the file still exists and asks the platform to set it
 * as the boot logo. It reports success or failure in a popup and closes with OK only on success. A
 * page-number dialog handler can jump the grid to a chosen page.
 */
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Service.Update
{
    public partial class UpdateBootLogoForm : ucForm
    {
        /// <summary>
        /// The trailing slash lets a file name be appended directly.
        /// </summary>
        private static string BootLogoDic = string.Format(@"{0}/BootLogo/", Utility.StartupPath);
        /// <summary>
        /// Accepted extension fragments; a file matches when its extension contains any entry.
        /// </summary>
        private static List<string> ImgTypes = new List<string>() { "tss" };

        public UpdateBootLogoForm()
        {
            this.InitializeComponent();
            titleBar.Title = StringsManager.GetString("Maintenance_UpdateBootLogo");

            this.SuspendLayout();
            // Called directly so that imgNames is filled before TotalItemCount is read below.
            UpdateBootLogoForm_Load(this, new EventArgs());
            if (_pnlList == null)
                _pnlList = new ucPageGrid<string>();
            _pnlList.Location = new Point(0, 120);
            _pnlList.Size = new Size(480, 645);
            _pnlList.ColumnCount = 1;
            _pnlList.RowCount = 8;
            _pnlList.OnItemClicked = new ucGenericPageGrid<string, string>.OnItemClickedHandler(pnlList_OnItemClicked);
            _pnlList.OnPageIndexChanged = new ucGenericPageGrid<string, string>.OnPageIndexChangedHandler(pnlList_PageIndexChanged);
            _pnlList.GetPageData = new ucGenericPageGrid<string, string>.GetPageDataHandler(pnlList_GetListPageData);
            _pnlList.OnDrawItem = new ucGenericPageGrid<string, string>.OnDrawItemHandler(pnlList_DrawItem);
            // With no BootLogo folder, imgNames stays empty and the grid has no items.
            _pnlList.TotalItemCount = imgNames.Count;
            _pnlList.Parent = this;
            // Called once by hand so the indicator matches the grid before any page change.
            pnlList_PageIndexChanged(_pnlList.CurrentPageIndex, _pnlList.TotalPageCount);
            this.ResumeLayout(false);
        }

        void pnlList_OnItemClicked(string fileName)
        {
            string BootLogoDic = string.Format(@"{0}/BootLogo/", Utility.StartupPath);
            if (Directory.Exists(BootLogoDic))
            {
                string BootLogoFilePath = BootLogoDic + fileName;
                // Shows the warning popup if the file was removed since listing or the platform
                // rejects it; if the folder itself is gone, nothing is shown.
                if (File.Exists(BootLogoFilePath) && SOLVIZA.Core.Platform.PlatformHelper.SetBootLogo(BootLogoFilePath))
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Maintenance_UpdateBootLogo_Success"), StringsManager.GetString("Maintenance_UpdateBootLogo"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Maintenance_UpdateBootLogo_Failed"), StringsManager.GetString("Maintenance_UpdateBootLogo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        List<string> pnlList_GetListPageData(int pageIndex)
        {
            // Returns every name from the page's first item to the end of the list; e.g. with 8
            // per page and 20 names, page 1 yields items 8 through 19, 12 names.
            int indexCount = pageIndex * _pnlList.ItemsPerPage;
            int lenght = imgNames.Count - indexCount;
            return imgNames.GetRange(indexCount, lenght);
        }

        void pnlList_PageIndexChanged(int currentPage, int count)
        {
            pageIndicator.TotalPageNo = count;
            pageIndicator.SelectedPageIndex = currentPage;
        }

        void pnlList_DrawItem(Graphics g, string obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The brush passed in is replaced by a theme-coloured one made here, which is disposed
            // after drawing; the 4-pixel inset keeps the text off the left edge.
            textBrush = new SolidBrush(SOLVIZA.Resources.ThemesManager.Theme.InfoTextClr);
            g.DrawString(obj, textFont, textBrush, new Rectangle(itemRect.Left + 4, itemRect.Top, itemRect.Width, itemRect.Height), ucGenericPageList<ucListItem, ucListItem>.MiddleLeftFormat);
            textBrush.Dispose();
        }

        private void UpdateBootLogoForm_Load(object sender, EventArgs e)
        {
            if (Directory.Exists(BootLogoDic))
            {
                List<FileInfo> imgFileInfo = new List<FileInfo>();
                DirectoryInfo theFolder = new DirectoryInfo(BootLogoDic);
                FileInfo[] fileInfos = theFolder.GetFiles();
                foreach (FileInfo nextFile in fileInfos)
                {
                    // A substring test on the extension, which includes the dot, so ".tss"
                    // matches.
                    if (ImgTypes.FindIndex(x => nextFile.Extension.Contains(x)) >= 0)
                    {
                        imgFileInfo.Add(nextFile);
                    }
                }
                // Both lists are rebuilt from the same filtered files, so their indexes line up.
                imgObj = imgFileInfo.ConvertAll<object>(x => x);
                imgNames = imgFileInfo.ConvertAll<string>(x => x.Name);
            }
        }

        private void btnPage_Tapped(object sender, EventArgs e)
        {
            using (NumericBox nb = new NumericBox())
            {
                nb.Style = SOLVIZA.Windows.Forms.TextStyle.Int;
                nb.LowLimit = 1;
                nb.HighLimit = _pnlList.TotalPageCount;
                // The dialog is 1-based while the grid's page index is 0-based, so the value is
                // shifted on the way in and again on the way out.
                nb.Value = _pnlList.CurrentPageIndex + 1;
                nb.Title = SOLVIZA.Resources.StringsManager.GetString("PageNumber");
                nb.RangeText = string.Format("({0}~{1})", (int)nb.LowLimit, (int)nb.HighLimit);
                if (nb.ShowDialog() == DialogResult.OK)
                {
                    int pageIndex = (int)nb.Value;
                    _pnlList.SetCurrentPage(pageIndex - 1);
                }
            }
        }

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
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.pageIndicator = new SOLVIZA.Windows.Forms.ucAutoPageIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackNullBoard;
            this.titleBar.TabIndex = 0;
            // 
            // pageIndicator
            // 
            this.pageIndicator.Font = new System.Drawing.Font("SimSun", 9F);
            this.pageIndicator.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.pageIndicator.Location = new System.Drawing.Point(85, 765);
            this.pageIndicator.Name = "pageIndicator";
            this.pageIndicator.SelectedPageIndex = 0;
            this.pageIndicator.Size = new System.Drawing.Size(310, 35);
            this.pageIndicator.TabIndex = 2;
            this.pageIndicator.TotalPageNo = 1;
            // 
            // FormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.pageIndicator);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "UpdateBootLogoForm";
            this.Text = "UpdateBootLogoForm";
            this.ResumeLayout(false);

        }

        #region ControlsDefination

        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        private ucAutoPageIndicator pageIndicator;
        /// <summary>
        /// Created in the constructor if it is still null there.
        /// </summary>
        private ucPageGrid<string> _pnlList = null;
        private List<object> imgObj = new List<object>();
        private List<string> imgNames = new List<string>();
        #endregion ControlsDefination
    }
}
