/*
 * Shows a title bar and options as radio buttons split into pages of eight, with one page panel
 * visible at a time. It closes with DialogResult.OK when an option is tapped, leaving that
 * option's position in SelectedIndex. Pages change in three ways that all end in ChangePage: a
 * horizontal pan or flick taken from WM_GESTURE in DefWndProc, the page indicator's page change
 * callback, or tapping the indicator to type a page number. pageList and CurrentPageIndex are the
 * shared state. ChangePage hides the current panel, shows the new one and keeps the indicator in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.OS;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Components.Components
{
    public class ucUnitRadioListForm : ucThreadForm
    {
        private const int mLeft = 5;
        private const int mTop = 5;
        private const int mSpace = 5;
        private const int itemPerTabPage = 8;
        private int selectedIndex;
        private ucAutoPageIndicator pageIndicator;
        private ucTitleBar ucTitleBar1;
        /// <summary>
        /// Candidate page index computed in ScrollPage.
        /// </summary>
        private int _linkIndex = 0;
        /// <summary>
        /// One panel per page in creation order; CurrentPageIndex indexes it, and ChangePage uses
        /// it without a bounds check, so indexes must stay within 0 to Count - 1.
        /// </summary>
        private List<ucPanel> pageList = new List<ucPanel>();
        private int CurrentPageIndex = 0;

        public int SelectedIndex
        {
            get { return selectedIndex; }
        }


        /// <summary>
        /// A pan must move further than this many pixels horizontally from its start before a page
        /// turns.
        /// </summary>
        private int _transitionAreaWidth = 150;//区域滑动距离
        public int TransitionAreaWidth
        {
            get { return _transitionAreaWidth; }
            set { _transitionAreaWidth = value; }
        }

        private POINTS _PanStartPt = new POINTS();//只是X 有滑动可以反馈
        /// <summary>
        /// Starts true so pans arriving before any gesture BEGIN are ignored. It is cleared at
        /// BEGIN and set again once a page actually turns, so one gesture turns at most one page.
        /// </summary>
        private bool _IsPageTurning = true;
        private System.ComponentModel.IContainer components = null;

       

        /// <summary>
        /// Panels are built before any is shown. With null or empty options no page exists, and the
        /// indicator keeps its designer settings.
        /// </summary>
        public ucUnitRadioListForm(string title, string[] options, int selIdx)
        {
            InitializeComponent();
            this.InterceptHomeKey = false;
            this.selectedIndex = selIdx;
            this.ucTitleBar1.Title = title;
            this.pageIndicator.OnBtnPageTapped+=btnPage_Tapped;
            this.pageIndicator.IndicatorPageChangeHander = PageIndexChanged;
            if (options != null && options.Length > 0)
            {
                CreateTabControls(options, selIdx);
                // Needed when no button matched selIdx, such as -1, because ChangePage then never
                // ran during creation and every panel is still hidden.
                pageList[CurrentPageIndex].Visible = true;
                // The indicator is shown only with more than one page; nine options, for example,
                // give two pages.
                this.pageIndicator.Visible = pageList.Count > 1;
                this.pageIndicator.TotalPageNo = pageList.Count;
            }
        }

        private void btnPage_Tapped(object sender, EventArgs e)
        {
            // The dialog is disposed by the using block. Its value is preset to the 1-based
            // current page, and the result is turned back into an index, so typing 3 shows
            // pageList[2].
            using (NewNumericBox nDlg = new NewNumericBox(1, pageList.Count, 0, null))
            {
                nDlg.Style = SOLVIZA.Windows.Forms.TextStyle.IntegerOrInt;
                nDlg.Value = CurrentPageIndex + 1;
                nDlg.Title = StringsManager.GetString("PageNumber");
                if (nDlg.ShowDialog() == DialogResult.OK)
                {
                    int step = (int)nDlg.Value;
                    ChangePage(step - 1);
                }
            }
        }

        /// <summary>
        /// Adds a hidden 480 by 600 panel below the title bar each time the running count reaches a
        /// multiple of eight, and binds each button to its position. When the position equals
        /// selIdx, the newest panel holds it, so ChangePage(pageList.Count - 1) shows it; selIdx 10
        /// gives Count 2 and shows the second page.
        /// </summary>
        private void CreateTabControls(string[] options, int selIdx)
        {
            int idx = 0;
            int indexInPages = 0;
            ucPanel page = null;
            foreach (string option in options)
            {
                if (idx % itemPerTabPage == 0)
                {
                    page = new ucPanel();
                    page.Location = new System.Drawing.Point(0, 120);
                    page.Size = new System.Drawing.Size(480, 600);
                    page.Visible = false;
                    this.Controls.Add(page);
                    pageList.Add(page);
                    indexInPages = 0;
                }

                ucRadioButton rbtn = CreatePageButtons(option, string.Empty, idx, page, indexInPages++);
                if (idx == selIdx)
                {
                    rbtn.Checked = true;
                    ChangePage(pageList.Count - 1);//默认选中页的设定
                
                }
                idx++;
            }
           
        }

        private ucRadioButton CreatePageButtons(string text, string localizableTextKeyword, int bindValue, ucPanel page, int indexInPages)
        {
            ucRadioButton rbtn = new ucRadioButton();
            rbtn.Image = null;
            rbtn.Size = new System.Drawing.Size(470, 70);//热点大小
            rbtn.BackColor = ThemesManager.Theme.RadioItemBackColor;
            rbtn.LocalizableTextKeyword = localizableTextKeyword;
            rbtn.Name = string.Format("rbtn{0}", bindValue);
            rbtn.Tag = bindValue;
            rbtn.Text = text;
            rbtn.Tapped += new EventHandler(btnItem_Click);
            // Uses the same spacing as the other constants, so row 3 sits at 5 + 3 * 75 = 230.
            rbtn.Location = new System.Drawing.Point(5, 5 + indexInPages * (rbtn.Height + 5));
            rbtn.Parent = page;
            rbtn.SetSelectedFeatures(bindValue);
            return rbtn;
        }

        private void btnItem_Click(object sender, EventArgs e)
        {
            ucRadioButton rbtn = sender as ucRadioButton;
            if (rbtn != null)
            {
                this.selectedIndex = (int)rbtn.Tag;
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Forwards the indicator's page change; the count argument is not used.
        /// </summary>
        private void PageIndexChanged(int currentPageIndex, int Count)
        {
            ChangePage(currentPageIndex);
        }

        /// <summary>
        /// The old panel is hidden before CurrentPageIndex moves; otherwise it would stay visible
        /// with the new panel at the same place.
        /// </summary>
        private void ChangePage(int pageIndex)
        {
            pageList[CurrentPageIndex].Visible = false;
            CurrentPageIndex = pageIndex;
            pageList[CurrentPageIndex].Visible = true;
            pageIndicator.SelectedPageIndex = CurrentPageIndex;
            pageList[CurrentPageIndex].Refresh();
            this.Refresh();
        }

        #region 滑动的处理
        protected override IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;
            // Mouse button messages fall through to the base handler like any other message. Only
            // a gesture that OnGesture reports as handled skips the base and returns zero.
            switch (msg)
            {
                case WM.LBUTTONDOWN:
                case WM.LBUTTONUP:
                case WM.LBUTTONDBLCLK:
                    break;
                case WM.GESTURE:
                    handled = OnGesture(lParam);
                    break;
                default:
                    break;
            }
            if (handled) return IntPtr.Zero;
            else return base.DefWndProc(hWnd, msg, wParam, lParam);
        }

        private bool OnGesture(IntPtr lParam)
        {
            bool bHandled = true;

            GESTUREINFO gi = new GESTUREINFO();
            // cbSize is filled in before GetGestureInfo so the call knows the size of the
            // structure it fills.
            gi.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(gi);

            Native.GetGestureInfo(lParam, ref gi);
            switch (gi.dwID)
            {
                // BEGIN records where the touch started and re-arms page turning for this gesture.
                case (int)GID.BEGIN:
                    _IsPageTurning = false;
                    _PanStartPt = gi.ptsLocation;
                    break;
                case (int)GID.END:
                    if (!_IsPageTurning)
                    {
                        _IsPageTurning = true;
                    }
                    break;
                case (int)GID.PAN:
                    if (!_IsPageTurning)
                    {
                        bool bSwitch = false;
                        // Only horizontal travel counts: a touch starting at X 300 and panned to X
                        // 120 gives -180, past the 150 limit, so the next page is shown. A
                        // rightward drag shows the previous page. The clamp keeps only the sign.
                        int x = gi.ptsLocation.X - _PanStartPt.X;
                        if (Math.Abs(x) > TransitionAreaWidth)
                        {
                            bSwitch = true;//检测到滑动可以进入反馈
                            x = x > 0 ? TransitionAreaWidth : -TransitionAreaWidth;
                        }

                        if (bSwitch)
                        {
                            // If no page exists in that direction, ScrollPage returns false, so
                            // later pan events of the same gesture keep trying.
                            if (x > 0)
                                _IsPageTurning = this.ScrollPage(false);
                            else
                                _IsPageTurning = this.ScrollPage(true);
                           
                        }

                    }
                    break;
                case (int)GID.SCROLL:
                    if (!_IsPageTurning)
                    {
                        GID_SCROLL_DIR direction = Native.GetGIDScrollDirection(gi.ullArguments);
                        int velocity = Native.GetGIDScrollVelocity(gi.ullArguments);
                        // A flick turns a page only above a velocity of 100. A LEFT direction
                        // shows the previous page and RIGHT the next.
                        if (velocity > 100)
                        {
                            if (direction == GID_SCROLL_DIR.LEFT)
                                _IsPageTurning = this.ScrollPage(false);
                            else if (direction == GID_SCROLL_DIR.RIGHT)
                                _IsPageTurning = this.ScrollPage(true);
                        }
                    }
                    break;
                // Other gesture IDs are reported as unhandled and go on to the base window
                // procedure.
                default:
                    bHandled = false;
                    break;
            }
            return bHandled;
        }

        /// <summary>
        /// Moves one page forward or back and returns true only when such a page exists; otherwise
        /// CurrentPageIndex is left unchanged.
        /// </summary>
        public bool ScrollPage(bool next)
        {
            if (next)
            {
                _linkIndex = CurrentPageIndex + 1;
                if (_linkIndex < pageList.Count)
                {
                    ChangePage(_linkIndex);
                    return true;
                     
                }
               
            }
            else
            {
                _linkIndex = CurrentPageIndex - 1;
                if (_linkIndex >= 0)
                {
                    ChangePage(_linkIndex);
                    return true;
                }

            }
            return false;

        }
        #endregion
        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pageIndicator = new SOLVIZA.Windows.Forms.ucAutoPageIndicator();
            this.ucTitleBar1 = new ucTitleBar();
            this.SuspendLayout();
            // 
            // pageIndicator
            // 
            this.pageIndicator.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular);
            this.pageIndicator.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.pageIndicator.Location = new System.Drawing.Point(85, 740);
            this.pageIndicator.Name = "pageIndicator";
            this.pageIndicator.SelectedPageIndex = 0;
            this.pageIndicator.Size = new System.Drawing.Size(310, 35);
            this.pageIndicator.TabIndex = 4;
            this.pageIndicator.TotalPageNo = 1;
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
            this.ucTitleBar1.TabIndex = 1;
            // 
            // ucUnitRadioListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.Controls.Add(this.pageIndicator);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ucUnitRadioListForm";
            this.Text = "ucUnitRadioListForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
