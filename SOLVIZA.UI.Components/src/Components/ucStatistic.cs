/*
 * Shows up to five paired-text labels in one row and pages between them when five are visible.
 * ChangeVisible picks the visible subset from AllLabels, and RePanel sizes and positions the
 * labels for that count and shows them. OnPaint draws page dots over the background. Horizontal
 * pan or fast scroll gestures only arm PageTimer; its next tick calls PageSkip, which flips pages
 * and records the current one in SelectedIndex for OnPaint to highlight. Select gestures are
 * hit-tested against the visible labels and forwarded to the matching public tap handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using XmasCE.OS;
using XmasCE.IO.Profile;

using SOLVIZA;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Resources.Themes;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.UI.Components.Components
{
    public partial class ucStatistic : ucUserControl
    {
        /// <summary>
        /// True only when exactly four labels are visible, the one layout that keeps the full
        /// 480-pixel width.
        /// </summary>
        public bool HasFourItem { get { return CoupletLabels.Count == 4; } }


        /// <summary>
        /// Tap callbacks for the five labels, called from the SELECT gesture with the tapped label
        /// as sender and null EventArgs. Each is null until a caller assigns it and is cleared
        /// again in Dispose.
        /// </summary>
        public System.EventHandler lblSVTappedHandler = null;
        public System.EventHandler lblTVTappedHandler = null;
        public System.EventHandler lblFVTappedHandler = null;
        public System.EventHandler lblFiVTappedHandler = null;
        public System.EventHandler lblSixVTappedHandler = null;

        /// <summary>
        /// 各页小点
        /// </summary>
        private Image pointActive = ImagesManager.Control.SmallPoint_Active;
        private Image pointNormal = ImagesManager.Control.SmallPoint_Normal;

        /// <summary>
        /// 当前界面下方小点的标记
        /// </summary>
        private int SelectedIndex = 0;

        /// <summary>
        /// 图表跳页定时器
        /// </summary>
        private Timer PageTimer = new Timer();

        /// <summary>
        /// 是否放大左拉图表
        /// </summary>
        private bool expandsvLabel = false;

        /// <summary>
        /// 可视的CoupletLabel
        /// </summary>
        private List<ucCoupletLabel> CoupletLabels = new List<ucCoupletLabel>();

        /// <summary>
        /// 所有ucCoupletLabel
        /// </summary>
        private List<ucCoupletLabel> AllLabels = new List<ucCoupletLabel>();

        /// <summary>
        /// 分页小点的边框大小
        /// </summary>
        private int _tabButtonWidth = 25;

        /// <summary>
        /// 分页小点的高度
        /// </summary>
        private int FooterHeight = 20;

        /// <summary>
        /// 分页小点的宽度
        /// </summary>
        private int FooterWidth = 20;

        /// <summary>
        /// 开始拉动界面的PT
        /// </summary>
        private POINTS _PanStartPt = new POINTS();

        /// <summary>
        /// True：未拉动
        /// </summary>
        private bool _IsPageTurning = true;

        #region Constructor

        public ucStatistic()
        {
            InitializeComponent();

            Border = false;
            BottomBorder = false;

            // A 100 ms delay separates a recognized swipe from the page flip. The tick handler
            // disables the timer again, so each arming yields one tick.
            PageTimer.Interval = 100;
            PageTimer.Tick+=new EventHandler(PageTimer_Tick);

            lblSVValue.AutoAdjustmentFont = true;
            lblTVValue.AutoAdjustmentFont = true;
            lblFVValue.AutoAdjustmentFont = true;
            lblFifVValue.AutoAdjustmentFont = true;
            lblSixVValue.AutoAdjustmentFont = true;

            // The order of this list fixes the index meaning used by ChangeVisible and by the tap
            // dispatch: 0 SV, 1 TV, 2 FV, 3 FifV, 4 SixV.
            AllLabels.Add(lblSVValue);
            AllLabels.Add(lblTVValue);
            AllLabels.Add(lblFVValue);
            AllLabels.Add(lblFifVValue);
            AllLabels.Add(lblSixVValue);
        }

        private void PageTimer_Tick(object sender, EventArgs e)
        {
            // CoupletLabels is built only from AllLabels, so more than four means all five; with
            // fewer, the tick just stops the timer.
            if (CoupletLabels.Count > 4)
                PageSkip();

            PageTimer.Enabled = false;
        }

        #endregion



        #region Public Methods

        #region 放大左下表
        /// <summary>
        /// 放大左下表
        /// </summary>
        /// <param name="big">true放大</param>
        public void ExpandSVLabel(bool big)
        {
            // The flag is stored before relayout because RePanel reads it. It changes the layout
            // only when zero to two or five labels are visible, where TV widens from 120 to 240
            // pixels.
            expandsvLabel = big;
            RePanel();
        }
        #endregion
        #endregion

        #region Private Methods

        #region 排表
        private void RePanel()
        {
            // Positions are assigned to named labels, not to CoupletLabels entries. Every branch
            // ends with the control 410 wide except the four-label case, which keeps 480 for four
            // 120-pixel columns. SV is never moved and stays at its designer position, x = 0.
            switch (this.CoupletLabels.Count)
            {
                case 0:
                case 1:
                case 2:
                    this.Size = new Size(480, 55);
                    this.lblTVValue.Size = new Size(120, 55);
                    this.lblTVValue.Location = new Point(120, 0);
                    if (expandsvLabel)
                    {
                        this.lblTVValue.Size = new Size(240, 55);
                    }
                    this.Size = new Size(410, 55);
                    break;
                case 3:
                    this.lblTVValue.Size = new Size(120, 55);
                    this.Size = new Size(480, 55);
                    this.lblTVValue.Location = new Point(120, 0);
                    this.lblFVValue.Location = new Point(240, 0);
                    this.Size = new Size(410, 55);
                    break;
                case 4:
                    this.Size = new Size(480, 55);
                    this.lblTVValue.Size = new Size(120, 55);
                    this.lblTVValue.Location = new Point(120, 0);
                    this.lblFVValue.Location = new Point(240, 0);
                    this.lblFifVValue.Location = new Point(360, 0);
                    break;
                // Five labels form two pages: FV, FifV and SixV at 0, 120 and 240, and SV with TV
                // at 0 and 120. This leaves x from 360 free for the page dots.
                case 5:
                    this.lblTVValue.Size = new Size(120, 55);
                    this.Size = new Size(480, 55);
                    if (expandsvLabel)
                    {
                        this.lblTVValue.Size = new Size(240, 55);
                    }
                    this.lblTVValue.Location = new Point(120, 0);
                    this.lblFVValue.Location = new Point(0, 0);
                    this.lblFifVValue.Location = new Point(120, 0);
                    this.lblSixVValue.Location = new Point(240, 0);
                    this.Size = new Size(410, 55);
                    break;

            }

            // Every label is hidden first, so a label dropped by the latest ChangeVisible does not
            // stay on screen.
            this.lblSVValue.Visible = false;
            this.lblTVValue.Visible = false;
            this.lblFVValue.Visible = false;
            this.lblFifVValue.Visible = false;
            this.lblSixVValue.Visible = false;

            // With five labels, the last three (indices 2 to 4) are shown first, and SelectedIndex
            // is reset to 0 below.
            if (this.CoupletLabels.Count > 4)
            {                
                for (int i = CoupletLabels.Count - 3; i <= CoupletLabels.Count - 1; i++)
                {
                    this.CoupletLabels[i].Visible = true;
                    this.CoupletLabels[i].Refresh();
                }
            }
            else
            {
                for (int i = 0; i < CoupletLabels.Count; i++)
                {
                    this.CoupletLabels[i].Visible = true;
                    this.CoupletLabels[i].Refresh();
                }
            }

            this.SelectedIndex = 0;
            this.Refresh();
        }
        #endregion

        #region 控件在分页模式下的UI处理
        /// <summary>
        /// Toggles between the two pages. From SelectedIndex 0 it shows entries 0 to Count − 4 (SV
        /// and TV when all five are visible) and sets 1; from 1 it shows the last three and sets 0.
        /// The work is passed to UIHelper.UIThread with an empty second delegate.
        /// </summary>
        private void PageSkip()
        {
            UIHelper.UIThread(this, () =>
            {
                this.lblSVValue.Visible = false;
                this.lblTVValue.Visible = false;
                this.lblFVValue.Visible = false;
                this.lblFifVValue.Visible = false;
                this.lblSixVValue.Visible = false;

                if (SelectedIndex == 0)
                {
                    for (int i = 0; i < CoupletLabels.Count - 3; i++)
                    {
                        this.CoupletLabels[i].Visible = true;
                    }

                    SelectedIndex = 1;
                }
                else
                {
                    for (int i = CoupletLabels.Count - 3; i < CoupletLabels.Count; i++)
                    {
                        this.CoupletLabels[i].Visible = true;
                    }

                    SelectedIndex = 0;
                }

                this.Refresh();

            }, delegate()
            {

            });
        }
        #endregion

        #endregion

        #region 界面显示
        /// <summary>
        /// 界面显示
        /// </summary>
        /// <param name="visible">0：Labels[0]，1：Labels[1]，2：Labels[2]，3：Labels[3]，4：Labels[4]</param>
        public void ChangeVisible(params bool[] visible)
        {
            // Arguments are matched by position against AllLabels, so visible[i] true adds
            // AllLabels[i]. For example, (true, false, true) shows SV and FV. At most five
            // arguments are expected.
            CoupletLabels.Clear();
            for (int i = 0; i < visible.Count(); i++)
            {
                if (visible[i])
                {
                    CoupletLabels.Add(AllLabels[i]);
                }
            }

            RePanel();
        }
        #endregion



        #region 重绘图标
        /// <summary>
        /// Paints off-screen into either a copy of BackgroundImage or a bitmap cleared to
        /// BackColor. It then adds the dots and the optional darkening, and copies the result to
        /// the screen in one DrawImage call.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap bmp;
            System.Drawing.Graphics g;

            if (BackgroundImage != null)
            {
                bmp = new Bitmap(BackgroundImage);
                g = Graphics.FromImage(bmp);
            }
            else
            {
                bmp = new Bitmap(Width, Height);
                g = Graphics.FromImage(bmp);
                g.Clear(BackColor);
            }

            if (CoupletLabels.Count > 4)
            {
                int pageCount = CoupletLabels.Count / 3 * _tabButtonWidth;

                int startPos = 360; 
                // Draws Count / 3 + 1 dots. For five labels that is 2 dots, at x = 360 and 385
                // (25-pixel step, 20-pixel width) and y = (55 − 20) / 2 = 17, with the dot at
                // SelectedIndex drawn active.
                for (int i = 0; i <= CoupletLabels.Count / 3; i++)
                {
                    if (i == SelectedIndex)
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, pointActive, new Rectangle(startPos + _tabButtonWidth * i, (this.Height - FooterHeight)/ 2, FooterWidth, FooterHeight), Alignment.Center);
                    else
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, pointNormal, new Rectangle(startPos + _tabButtonWidth * i, (this.Height - FooterHeight) / 2, FooterWidth, FooterHeight), Alignment.Center);
                }

            }

            if (Weakened)
            {
                // MakeDarker returns a new bitmap that replaces bmp, and the using block disposes
                // the undarkened one.
                using (Bitmap bmpWeakend = bmp)
                {
                    bmp = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(bmpWeakend);
                }
            }

            e.Graphics.DrawImage(bmp, 0, 0);            

            g.Dispose();
            bmp.Dispose();
        }



        #endregion

        #region Protected Methods
        #region WndProc
        protected override IntPtr WndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;
            switch (msg)
            {
                case WM.LBUTTONDOWN:
                case WM.LBUTTONUP:
                case WM.LBUTTONDBLCLK:
                    break;
                case WM.GESTURE:
                    handled = OnGesture(lParam);
                    break;
            }

            // A message that OnGesture consumed returns zero and skips the base procedure. Plain
            // mouse messages and everything else fall through to it.
            if (handled)
                return IntPtr.Zero;
            else            
                return base.WndProc(hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// Returns true for the gesture IDs it processes; the default branch returns false so the
        /// base procedure sees the rest.
        /// </summary>
        private bool OnGesture(IntPtr lParam)
        {
            bool handled = true;

            GESTUREINFO gi = new GESTUREINFO();
            gi.cbSize = Marshal.SizeOf(gi);
            Native.GetGestureInfo(lParam, ref gi);
            switch (gi.dwID)
            {
                // BEGIN arms paging for this gesture by clearing _IsPageTurning and records the
                // start point. PAN and SCROLL do nothing while the flag is true, and END sets it
                // back.
                case GID.BEGIN:
                    _IsPageTurning = false;
                    _PanStartPt = gi.ptsLocation;
                    break;

                case GID.END:
                    if (_IsPageTurning != true)
                    {
                        _IsPageTurning = true; 
                    }
                    break;

                case GID.PAN:
                    if (_IsPageTurning != true)
                    {
                        bool isChange = false;
                        // Only horizontal movement counts. Once the finger is more than 100 pixels
                        // from the anchor in either direction, the anchor moves to the current
                        // point, so a long drag re-arms the timer at each further 100 pixels.
                        // Direction is ignored because PageSkip only toggles.
                        int distance = gi.ptsLocation.X - _PanStartPt.X;//左小右大

                        if (Math.Abs(distance) > 100)
                        {
                            isChange = true;
                        }

                        if (isChange)
                        {
                            _PanStartPt = gi.ptsLocation;
                            PageTimer.Enabled = true;
                        }
                    }
                    break;

                case GID.SCROLL:
                    if (_IsPageTurning != true)
                    {
                        // Velocity is decoded from the gesture arguments, and only values above
                        // 1000 arm the page flip.
                        int velocity = Native.GetGIDScrollVelocity(gi.ullArguments);
                        if (velocity > 1000)
                        {
                            PageTimer.Enabled = true;
                        }
                    }
                    break;
                case GID.SELECT:
                    for (int i = 0; i < AllLabels.Count; i++)
                    {
                        // The tap point is compared with each visible label's bounds in screen
                        // coordinates. The first hit wins, and the break after the switch ends the
                        // search.
                        if (AllLabels[i].Visible && AllLabels[i].RectangleToScreen(AllLabels[i].ClientRectangle).Contains(new Point((int)gi.ptsLocation.X, (int)gi.ptsLocation.Y)))
                        {
                            // The switch uses the AllLabels index, so each handler stays tied to
                            // its own label whichever subset is visible.
                            switch (i)
                            {
                                case 0:
                                    if (lblSVTappedHandler != null)
                                    {
                                        lblSVTappedHandler(AllLabels[i], null);
                                    }
                                    break;
                                case 1:
                                    if (lblTVTappedHandler != null)
                                    {
                                        lblTVTappedHandler(AllLabels[i], null);
                                    }
                                    break;
                                case 2:
                                    if (lblFVTappedHandler != null)
                                    {
                                        lblFVTappedHandler(AllLabels[i], null);
                                    }
                                    break;
                                case 3:
                                    if (lblFiVTappedHandler != null)
                                    {
                                        lblFiVTappedHandler(AllLabels[i], null);
                                    }
                                    break;
                                case 4:
                                    if (lblSixVTappedHandler != null)
                                    {
                                        lblSixVTappedHandler(AllLabels[i], null);
                                    }
                                    break;
                            }

                            break;
                        }
                    }
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // PageTimer is disposed whatever the value of disposing, and the tap handlers are
            // cleared so the control drops its references to the callers' delegates.
            if (PageTimer != null)
            {
                PageTimer.Dispose();
            }

            this.lblSVTappedHandler = null;
            this.lblTVTappedHandler = null;
            this.lblFVTappedHandler = null;
            this.lblFiVTappedHandler = null;
            this.lblSixVTappedHandler = null;

            base.Dispose(disposing);
        }
        #endregion
        #endregion
    }
}
