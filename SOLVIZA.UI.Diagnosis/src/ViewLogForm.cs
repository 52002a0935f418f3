/*
 * Shows the diagnosis log text files as a paged list, newest lines first, and lets the user delete
 * them. GetAllInfos reads log.txt from RunningDiagnosisManager.LogDirectoryPath and, when
 * DiagnosisParams.NotificationRollBackupIndex is above 0, the numbered backup file; it reverses
 * each file's lines and concatenates them into _fileInfos, which the grid pages through
 * pnlList_GetListPageData. A 10-second timer and the delete button both call UpdateResults, which
 * rereads the files and resets the grid's item count and the page indicator. Each line is drawn as
 * three fields split on a non-breaking space.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using SOLVIZA.Resources;
using System.Collections.Generic;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Diagnosis;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;

namespace SOLVIZA.UI.Diagnosis
{
    public class ViewLogForm : ucForm
    {

        #region 常量

        private const int RESULTS_VERTIAL_INTERVEL = 2; //结果项垂直方向之间的距离
        private const int RESULTS_HORIZONTAL_INTERVEL = 2; //结果项水平方法之间的距离

        #endregion

        #region 界面控件

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucButton btnDelete;
        private SOLVIZA.Windows.Forms.ucAutoPageIndicator pageIndicator;
        /// <summary>
        /// Lines from log.txt followed by lines from the backup file; this is the only list the
        /// grid reads.
        /// </summary>
        private List<string> _fileInfos = new List<string>();
        /// <summary>
        /// Lines of log.txt, newest first; replaced wholesale by GetLogs on every reload.
        /// </summary>
        private List<string> logTxts = new List<string>();
        /// <summary>
        /// Lines of the numbered backup log, newest first; reloaded only when
        /// NotificationRollBackupIndex is above 0.
        /// </summary>
        private List<string> logIndexs = new List<string>();
        private ucPageGrid<string> _pnlList = null;
        private System.Windows.Forms.Timer refreshTimer = new System.Windows.Forms.Timer();
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region 初始化

        /// <summary>
        /// 构造函数
        /// </summary>
        public ViewLogForm()
        {
            InitializeComponent();
            titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("ExceptionLog");
            titleBar.LeftButton.Image = ImagesManager.General.Back;
            titleBar.LeftButton.Tapped += new EventHandler(TopButton_Tapped);
            btnDelete.Image = ImagesManager.BottomWhiteButton.Delete;
            pageIndicator.OnBtnPageTapped += btnPage_Tapped;
            pageIndicator.IndicatorPageChangeHander = IndicatorPageIndexChanged;
            // Layout is suspended while the files are read and the grid is built and added, then
            // resumed once at the end.
            this.SuspendLayout();
            GetAllInfos();
            InitialPageList();
            // The interval is in milliseconds, so the log files are reread every 10 seconds while
            // the form is open.
            refreshTimer.Interval = 10000;
            refreshTimer.Tick +=new EventHandler(refreshTimer_Tick);
            refreshTimer.Enabled = true;
            this.ResumeLayout(false);
        }

        void GetAllInfos()
        {
            logTxts.Clear();
            logTxts = GetLogs(string.Format("{0}/log.txt", RunningDiagnosisManager.LogDirectoryPath));
            // Reversing lists the lines appended last first.
            logTxts.Reverse();

            if (SOLVIZA.Diagnosis.DiagnosisParams.NotificationRollBackupIndex > 0)
            {
                logIndexs.Clear();
                // The backup name is "log" plus the index, so index 2 reads log2.txt in the same
                // directory.
                logIndexs = GetLogs(string.Format("{0}/log{1}.txt", RunningDiagnosisManager.LogDirectoryPath, SOLVIZA.Diagnosis.DiagnosisParams.NotificationRollBackupIndex));
                logIndexs.Reverse();
            }

            // Current log lines come before backup lines, so the list runs newest-first through
            // log.txt and then newest-first through the backup.
            _fileInfos.Clear();
            _fileInfos.AddRange(logTxts);
            _fileInfos.AddRange(logIndexs);

        }

        /// <summary>
        /// Returns the file's lines, or an empty list when the file is missing or has zero length.
        /// </summary>
        private List<string> GetLogs(string path)
        {
            List<string> logs = new List<string>();
            if (File.Exists(path))
            {
                // FileShare.ReadWrite lets the file be opened while another writer still holds it
                // open.
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (fs.Length>0)
                {
                    byte[] bs = new byte[fs.Length];
                    fs.Read(bs, 0, bs.Length);
                    string str = Encoding.UTF8.GetString(bs, 0, bs.Length);
                    fs.Close();
                    // CRLF is first collapsed to LF and trailing newlines are trimmed, so
                    // splitting on either '\r' or '\n' gives one entry per line with no empty
                    // final entry: "a\r\nb\r\n" becomes "a" and "b".
                    string[] logInfos = str.Replace("\r\n", "\n").TrimEnd('\n').Split(new char[] { '\r', '\n' });
                    for (int i = 0; i < logInfos.Length; i++)
                    {
                        logs.Add(logInfos[i]);
                    }
                }
                fs.Close();
               
            }
            return logs;
        }

        #endregion

        #region 事件处理

        private void InitialPageList()
        {
            if (_pnlList == null) _pnlList = new ucPageGrid<string>();
            _pnlList.Location = new System.Drawing.Point(0, 120);
            _pnlList.Size = new System.Drawing.Size(480, 585);
            _pnlList.ColumnCount = 1;
            _pnlList.RowCount = 6;
            _pnlList.RoundDiameter = 15;
            _pnlList.ItemBackgroundColor = ThemesManager.Theme.WorkspaceBackClr;
            _pnlList.HorizonGap = RESULTS_HORIZONTAL_INTERVEL;
            _pnlList.VerticalGap = RESULTS_VERTIAL_INTERVEL;
            _pnlList.OnPageIndexChanged = pnlList_PageIndexChanged;
            _pnlList.GetPageData = pnlList_GetListPageData;
            _pnlList.OnDrawItem = pnlList_DrawItem;
            // Must be set before TotalPageCount is read on the next lines.
            _pnlList.TotalItemCount = _fileInfos.Count;
            _pnlList.Parent = this;
            this.pageIndicator.Visible = _pnlList.TotalPageCount > 1;            
            pageIndicator.TotalPageNo = _pnlList.TotalPageCount;
            pnlList_PageIndexChanged(_pnlList.CurrentPageIndex, _pnlList.TotalPageCount);
        }

        void pnlList_DrawItem(Graphics g, string obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The item is split into five equal rows, one header row for the first two fields and
            // four for the message; a 100-pixel item gives 20 and 80 pixels.
            int itemHeight = itemRect.Height / 5;
            Font lineFont = new Font("Lucida Sans Unicode", (float)14.0, FontStyle.Bold);
            // Each log line is expected to hold at least three fields separated by U+00A0: s[0]
            // goes right-aligned in the header's right half, s[1] in blue in a 50-pixel box at the
            // left, and s[2] as the message below.
            string[] s = obj.Split('\u00A0');
            g.DrawString(s[0], lineFont, textBrush, new Rectangle(itemRect.Left + itemRect.Width/2, itemRect.Top, itemRect.Width/2, itemHeight), ucPageList<string>.MiddleRightFormat);
            g.DrawString(s[1], lineFont, Brushes.Blue, new Rectangle(itemRect.Left + 4, itemRect.Top, 50, itemHeight), ucPageList<string>.MiddleLeftFormat);

            StringFormat msgFormat = new StringFormat();
            msgFormat.Alignment = StringAlignment.Near;
            msgFormat.LineAlignment = StringAlignment.Near;
            msgFormat.FormatFlags = StringFormatFlags.LineLimit;

            // The message box is narrowed by one row height on the right, and LineLimit keeps only
            // whole lines inside it.
            g.DrawString(s[2], lineFont, textBrush, new Rectangle(itemRect.Left, itemRect.Top+itemHeight, itemRect.Width - itemHeight, itemHeight * 4), msgFormat);
            Pen linePen = new Pen(ThemesManager.Theme.LineClr);
            g.DrawLine(linePen, itemRect.Left, itemRect.Bottom, itemRect.Left + itemRect.Width, itemRect.Bottom);
            lineFont.Dispose();
            linePen.Dispose();
            msgFormat.Dispose();
        }

        List<string> pnlList_GetListPageData(int pageIndex)
        {
            // Same page slice as the diagnosis list: with 6 items per page and 20 lines, page 3
            // skips 18 and returns the last 2.
            int itemsToSkip = pageIndex * _pnlList.ItemsPerPage;
            int itemsRemain = _fileInfos.Count - itemsToSkip;
            return _fileInfos.GetRange(itemsToSkip, itemsRemain > _pnlList.ItemsPerPage ?
                _pnlList.ItemsPerPage : (itemsRemain < 0 ? 0 : itemsRemain));
        }

        void pnlList_PageIndexChanged(int currentPage, int count)
        {
            pageIndicator.SelectedPageIndex = currentPage;
        }

        private void UpdateResults()
        {
            GetAllInfos();
            _pnlList.TotalItemCount = _fileInfos.Count;
            // The count is reset before UpdateCurrentPage so the grid works from the size of the
            // reloaded list.
            _pnlList.UpdateCurrentPage();
            pageIndicator.Visible = _pnlList.TotalPageCount > 1;
            pageIndicator.TotalPageNo = _pnlList.TotalPageCount;
        }

        void refreshTimer_Tick(object sender, EventArgs e)
        {
            UpdateResults();
        }

        void TopButton_Tapped(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form when it was opened with ShowDialog.
            DialogResult = DialogResult.Cancel;
        }

        void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            this._pnlList.SetCurrentPage(pageIndex);
        }

        void btnPage_Tapped(object sender, EventArgs e)
        {
            // The dialog uses 1-based page numbers, converted back to the grid's 0-based index on
            // OK.
            using (NewNumericBox nb = new NewNumericBox(1, _pnlList.TotalPageCount))
            {
                nb.Style = TextStyle.SingleLine;
                nb.Value = _pnlList.CurrentPageIndex + 1;
                nb.Title = StringsManager.GetString("PageNumber");
                if (nb.ShowDialog() == DialogResult.OK)
                {
                    int page = (int)nb.Value;
                    _pnlList.SetCurrentPage(page - 1);
                }
            }
        }

        private void btnDelete_Tapped(object sender, EventArgs e)
        {
            // Asks for confirmation; only OK clears the logs.
            if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToDeleteAllItems"),
                StringsManager.GetString("ExceptionLog"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                // After FactoryClearLog the list is reread from disk, so it shows whatever the
                // files now hold.
                RunningDiagnosisManager.FactoryClearLog(false);
                UpdateResults();
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Unhooking and disposing the timer stops further ticks, and nulling it makes a second
            // Dispose call skip this block.
            if (refreshTimer != null)
            {
                refreshTimer.Tick -= new EventHandler(refreshTimer_Tick);
                refreshTimer.Dispose();
                refreshTimer = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnDelete = new SOLVIZA.Windows.Forms.ucButton();
            this.pageIndicator = new SOLVIZA.Windows.Forms.ucAutoPageIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackOnly;
            this.titleBar.TabIndex = 0;
            // 
            // btnDelete
            // 
            this.btnDelete.CancelSelectedColor = false;
            this.btnDelete.Location = new System.Drawing.Point(0, 740);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(480, 60);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.TextHeight = 50;
            this.btnDelete.TransParent = false;
            this.btnDelete.Tapped += new System.EventHandler(this.btnDelete_Tapped);
            // 
            // pageIndicator
            // 
            this.pageIndicator.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.pageIndicator.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.pageIndicator.Location = new System.Drawing.Point(85, 703);
            this.pageIndicator.Name = "pageIndicator";
            this.pageIndicator.SelectedPageIndex = 0;
            this.pageIndicator.Size = new System.Drawing.Size(310, 35);
            this.pageIndicator.TabIndex = 2;
            this.pageIndicator.TotalPageNo = 1;
            // 
            // ViewLogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.pageIndicator);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnDelete);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ViewLogForm";
            this.Text = "ViewLogForm";
            this.ResumeLayout(false);
        }
    }
}
