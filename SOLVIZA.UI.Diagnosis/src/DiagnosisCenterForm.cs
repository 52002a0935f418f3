/*
 * Shows the exceptions reported by ExceptionManager as a paged, one-column list of rounded cards,
 * each with its error code in red above its message. The constructor copies
 * ExceptionManager.DiagnosableExceptions into _exitExceptions and registers ExceptionDiagnosed,
 * which replaces that copy whenever a new diagnosis arrives and resizes the grid; Closing
 * unregisters it. The ucPageGrid pulls each page through pnlList_GetListPageData and paints items
 * through pnlList_DrawItem. The page indicator and the grid keep each other's selected page in
 * step. The title bar's right button opens ViewLogForm as a modal dialog.
 */
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.Application.ExceptionV2;
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Windows.Forms;
using SOLVIZA.Core;
using XmasCE.OS;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Diagnosis
{
    public class DiagnosisCenterForm : ucThreadForm
    {
        /// <summary>
        /// The form's own copy of the exceptions on display; the grid reads its pages from it, so
        /// TotalItemCount must be reset whenever its contents change.
        /// </summary>
        List<TException> _exitExceptions = new List<TException>();
        List<ucListItem> _items = new List<ucListItem>();
        /// <summary>
        /// Created lazily in InitialListBox; ExceptionDiagnosed checks it for null because the
        /// diagnosis callback is registered before the grid is built.
        /// </summary>
        ucPageGrid<TException> _pnlList = null;

        private System.ComponentModel.IContainer components;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private int itemWidth = 450;
        private int itemHeight = 75;
        private SOLVIZA.Windows.Forms.ucAutoPageIndicator ucAutoPageIndicator;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public DiagnosisCenterForm()
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString("DiagnosisCenter");
            titleBar.RightButton.Image = ImagesManager.General.DetailArrow;
            titleBar.RightButton.Tapped += RightButton_Tapped;
            // Removes the title bar's own home handler so that only HomeButton_Tapped runs for
            // this button.
            titleBar.HomeButton.Tapped -= titleBar.btnHome_Tapped;
            titleBar.HomeButton.Tapped += HomeButton_Tapped;
            ucAutoPageIndicator.OnBtnPageTapped += ucAutoPageIndicator_OnBtnPageTapped;
            // Page changes made on the indicator are forwarded to the grid;
            // pnlList_PageIndexChanged carries changes the other way.
            ucAutoPageIndicator.IndicatorPageChangeHander = IndicatorPageIndexChanged;
            _exitExceptions.AddRange(ExceptionManager.DiagnosableExceptions);
            // Plain assignment, not +=, so this form becomes the only receiver of diagnosis
            // results until Closing sets the callback back to null.
            ExceptionManager.OnExceptionDiagnosed = ExceptionDiagnosed;
            InitialListBox();
        }

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.ucAutoPageIndicator = new SOLVIZA.Windows.Forms.ucAutoPageIndicator();
            this.SuspendLayout();

            
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.ViewFlow;
            this.titleBar.TabIndex = 0;
            // 
            // ucAutoPageIndicator
            //
            this.ucAutoPageIndicator.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.ucAutoPageIndicator.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.ucAutoPageIndicator.Location = new System.Drawing.Point(85, 765);
            this.ucAutoPageIndicator.Name = "ucAutoPageIndicator";
            this.ucAutoPageIndicator.SelectedPageIndex = 0;
            this.ucAutoPageIndicator.Size = new System.Drawing.Size(310, 35);
            this.ucAutoPageIndicator.TabIndex = 1;
            this.ucAutoPageIndicator.TotalPageNo = 1;
            // 
            // Diagnosis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucAutoPageIndicator);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DiagnosisCenterForm";
            this.Text = "DiagnosisCenterForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(DiagnosisCenterForm_Closing);
            this.ResumeLayout(false);
        }



        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            // Disabling first stops further taps on this form from being handled while ToMainHome
            // navigates away.
            Enabled = false;
            ToMainHome();
        }

        private void InitialListBox()
        {
            if (_pnlList == null) 
                _pnlList = new ucPageGrid<TException>();
			_pnlList.Location = new System.Drawing.Point(0, 120);
			_pnlList.Size = new System.Drawing.Size(480, 620);
            _pnlList.RowCount = 7;
            _pnlList.ColumnCount = 1;
            _pnlList.IsRoundItem = true;
            _pnlList.RoundDiameter = 15;
            _pnlList.OnPageIndexChanged = pnlList_PageIndexChanged;
            _pnlList.GetPageData = pnlList_GetListPageData;
            _pnlList.OnDrawItem = pnlList_DrawItem;
            // The count must be set before TotalPageCount is read on the next lines, since the
            // grid derives its page total from it.
            _pnlList.TotalItemCount = _exitExceptions.Count;
            _pnlList.Parent = this;
            // The indicator is hidden when every item fits on one page.
            ucAutoPageIndicator.Visible = _pnlList.TotalPageCount > 1;
            this.ucAutoPageIndicator.TotalPageNo = _pnlList.TotalPageCount;
            // Called once by hand so the indicator shows the grid's starting page.
            pnlList_PageIndexChanged(_pnlList.CurrentPageIndex, _pnlList.TotalPageCount);
        }


        void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            this._pnlList.SetCurrentPage(pageIndex);
        }

        void ucAutoPageIndicator_OnBtnPageTapped(object sender, EventArgs e)
        {
            // The dialog works in 1-based page numbers from 1 to TotalPageCount, while the grid
            // uses 0-based indexes, hence the +1 and -1 below.
            using (NewNumericBox nb = new NewNumericBox(1, _pnlList.TotalPageCount))
            {
                nb.Style = TextStyle.SingleLine;
                nb.Value = _pnlList.CurrentPageIndex + 1;
                nb.Title = StringsManager.GetString("Skip");
                if (nb.ShowDialog() == DialogResult.OK)
                {
                    _pnlList.SetCurrentPage((int)nb.Value - 1);
                }
            }
        }

        void pnlList_DrawItem(Graphics g, TException obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            textFont = new Font("Lucida Sans Unicode", (float)14.0, FontStyle.Bold);
            Font messageFont = new Font("Lucida Sans Unicode", (float)12.0, FontStyle.Regular);
            // The item height is split into a code band and a message band in a 1:5 ratio; a
            // 75-pixel row gives 12 and 60 pixels.
            int level1Width = itemRect.Height / 6;
            int level2Width = level1Width * 5;
            // Chinese text gets a 1:2 split instead, so a 75-pixel row becomes 25 and 50 pixels.
            if (Helper.GetCurrentLanguageName() == "zh-CN")
            {
                level1Width = itemRect.Height / 3;
                level2Width = level1Width * 2;
            }
            Brush frmTextBrush = new SolidBrush(ThemesManager.Theme.AlarmTextClr);
            g.DrawString(obj.ErrorCode.ToString(), textFont, Brushes.Red, new Rectangle(itemRect.Left + 4, itemRect.Top, 50, level1Width), ucPageList<TException>.MiddleLeftFormat);
            StringFormat msgFormat = new StringFormat();
            msgFormat.Alignment = StringAlignment.Near;
            msgFormat.LineAlignment = StringAlignment.Near;
            // LineLimit keeps only whole lines inside the message band, so a long message is cut
            // at a line boundary rather than showing a half-clipped line.
            msgFormat.FormatFlags = StringFormatFlags.LineLimit;
            g.DrawString(obj.Message, messageFont, textBrush, new Rectangle(itemRect.Left + 4, itemRect.Top + level1Width, itemRect.Width, level2Width), msgFormat);

            textBrush.Dispose();
            textFont.Dispose();
            frmTextBrush.Dispose();
            messageFont.Dispose();
            msgFormat.Dispose();

        }

        List<TException> pnlList_GetListPageData(int pageIndex)
        {
            // Slices one page out of _exitExceptions, taking the smaller of ItemsPerPage and what
            // is left, never below 0. With 7 items per page and 16 exceptions, page 0 returns 7
            // and page 2 skips 14 and returns the remaining 2.
            int itemsToSkip = pageIndex * _pnlList.ItemsPerPage;
            int itemsRemain = _exitExceptions.Count - itemsToSkip;
            return _exitExceptions.GetRange(itemsToSkip, itemsRemain > _pnlList.ItemsPerPage ?
                _pnlList.ItemsPerPage : (itemsRemain < 0 ? 0 : itemsRemain));
        }

        void pnlList_PageIndexChanged(int currentPage, int count)
        {
            // Keeps the indicator's highlighted page in step when the grid changes page.
            ucAutoPageIndicator.SelectedPageIndex = currentPage;
        }


        void item_Click(TException info)
        {
           
        }


        Image GetTailImage(LBItem item)
        {
            return ImagesManager.General.DetailArrow;
        }

        private void CheckAllSelected()
        {

        }


        void ExceptionDiagnosed(List<TException> exceptions)
        {
            // The rebuild is wrapped in UIHelper.UIThread with this form, so the list and controls
            // are updated through the form's UI thread whichever thread delivered the diagnosis.
            UIHelper.UIThread(this, () =>
            {
                // The whole list is replaced, not merged, so the grid shows exactly the latest
                // diagnosis.
                _exitExceptions.Clear();
                
                _exitExceptions.AddRange(exceptions);
                if (_pnlList != null)
                {
                    // The count is reset before Update and Refresh so the repaint and the page
                    // indicator both use the new page total.
                    _pnlList.TotalItemCount = _exitExceptions.Count;

                    _pnlList.Update();
                    _pnlList.Refresh();
                    ucAutoPageIndicator.Visible = _pnlList.TotalPageCount > 1;
                    this.ucAutoPageIndicator.TotalPageNo = _pnlList.TotalPageCount;
                }
            });
        }

        /// <summary>
        /// Draws one exception onto a ucListItem with the same code-over-message layout and
        /// language-dependent band split as pnlList_DrawItem, but with 16-point bold text for both
        /// code and message.
        /// </summary>
        void DrawItem(ucListItem item, Graphics g)
        {
            TException ex = item.BindingObject as TException;
            Rectangle rect = new Rectangle(item.ClientRectangle.X, item.ClientRectangle.Y, item.ClientRectangle.Width - 10, item.ClientRectangle.Height);  //右侧空出10个单位给滚动条
            Font textFont = new Font("Lucida Sans Unicode", (float)16.0, FontStyle.Bold);
            Brush textBrush = new SolidBrush(item.ForeColor);
            int level1Width = rect.Height / 6;
            int level2Width = level1Width * 5;
            if (Helper.GetCurrentLanguageName() == "zh-CN")
            {
                level1Width = rect.Height / 3;
                level2Width = level1Width * 2;
            }
            Brush frmTextBrush = new SolidBrush(ThemesManager.Theme.AlarmTextClr);
            g.DrawString(ex.ErrorCode.ToString(), textFont, Brushes.Red, new Rectangle(rect.Left + 4, rect.Top, 50, level1Width), ucPageList<TException>.MiddleLeftFormat);
            StringFormat msgFormat = new StringFormat();
            msgFormat.Alignment = StringAlignment.Near;
            msgFormat.LineAlignment = StringAlignment.Near;
            msgFormat.FormatFlags = StringFormatFlags.LineLimit;
            g.DrawString(ex.Message, textFont, textBrush, new Rectangle(rect.Left + 4, rect.Top + level1Width, rect.Width, level2Width), msgFormat);
            textBrush.Dispose();
            textFont.Dispose();
            frmTextBrush.Dispose();
            msgFormat.Dispose();
        }

        void DiagnosisCenterForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unregistering here stops ExceptionManager from calling back into a closed form.
            ExceptionManager.OnExceptionDiagnosed = null;
            foreach (ucListItem item in _items)
            {
                item.Parent = null;
                item.Dispose();
            }
        }
        


        void btnViewLog_Tapped(object sender, EventArgs e)
        {
            using (ViewLogForm vf = new ViewLogForm())
            {
                vf.ShowDialog();
            }
        }


        /// <summary>
        /// Opens the exception log as a modal dialog and disposes it once the dialog closes.
        /// </summary>
        void RightButton_Tapped(object sender, EventArgs e)
        {
            using (ViewLogForm vf = new ViewLogForm())
            {
                vf.ShowDialog();
            }
        }
    }
}
