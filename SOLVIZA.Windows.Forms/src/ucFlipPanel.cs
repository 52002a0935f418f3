/*
 * A panel that paints its own background and turns touch input from its native window into flip
 * and tap notifications. OnPaint builds the background in an off-screen bitmap: it stretches Image
 * if one is set, otherwise has GraphicsHelper draw it when TransParent is set, otherwise fills it
 * with BackColor. Outside the designer, OnHandleCreated replaces the window procedure with
 * DefWndProc and keeps the old one in prevWndProc. Until WM_DESTROY undoes this, DefWndProc routes
 * left-clicks through the Locked check and sends gesture messages to GestureProc. GestureProc
 * turns horizontal pans into FlipOperateEvent calls through Flip and turns taps into Tapped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;
using System.Runtime.InteropServices;
using SOLVIZA.Resources;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace SOLVIZA.Windows.Forms {
    /// <summary>
    /// 翻頁面板
    /// </summary>
    public class ucFlipPanel : Panel {

        #region 預定義

        /// <summary>
        /// 全局靜態全局配置
        /// </summary>
        protected static readonly bool IsDesignMode = Utility.IsDesignTime;

        /// <summary>
        /// 老的窗口消息回調函數
        /// </summary>
        protected IntPtr prevWndProc;

        /// <summary>
        /// 新的窗口消息回調函數
        /// </summary>
        protected WndProcDelegate newWndProc;

        #endregion

        #region 屬性

        /// <summary>
        /// Repaints on change. DefWndProc passes this value to Utils.IsClickEventHandled for
        /// left-button down and double-click messages, and that result decides whether the message
        /// is swallowed.
        /// </summary>
        [DefaultValue(false)]
        public virtual bool Locked {
            get { return locked; }
            set {
                locked = value;
                Refresh();
            }
        }

        /// <summary>
        /// 修改背景
        /// </summary>
        public Image Image {
            get { return image; }
            set {
                image = value;
                Refresh();
            }
        }

        private Boolean ShouldSerializeImage() {
            return this.Image != null;
        }

        //改写BackColor，让平台默认样式可以驳回 2010-05-17
        private Boolean ShouldSerializeBackColor() {
            // While TransParent is set, BackColor is not serialized, so the theme colour assigned
            // in the constructor stays in effect.
            if (TransParent) return false;
            return true;
        }

        /// <summary>
        /// 背景是否透明（背景為None時有效）
        /// </summary>
        public bool TransParent {
            get { return transparent; }
            // Unlike Image and Locked, this setter does not repaint, so the change shows on the
            // next paint.
            set { transparent = value; }
        }

        private Boolean ShouldSerializeTransParent() {
            return (transparent);
        }
        #endregion
        #region 字段

        /// <summary>
        /// 鎖定操作
        /// </summary>
        private bool locked = false;

        /// <summary>
        /// 背景
        /// </summary>
        private Image image = null;

        /// <summary>
        /// 是否透明
        /// </summary>
        private bool transparent = false;

        /// <summary>
        /// 翻頁臨界值
        /// </summary>
        private int deathArea = 15;
        #endregion
        #region 逻辑事件

        /// <summary>
        /// 翻页委托
        /// </summary>
        /// <param name="filpDirection">向左或相右翻页</param>
        public delegate void FlipOperateHandler(FlipDirection filpDirection);
        /// <summary>
        /// 翻页事件
        /// </summary>
        private event FlipOperateHandler FlipOperateEvent = null;

        /// <summary>
        /// Public add/remove pair over the private FlipOperateEvent. Both accessors lock on the
        /// instance so that concurrent subscriptions cannot overwrite each other.
        /// </summary>
        public event FlipOperateHandler FilpOperateEvent {
            add {
                lock (this) {
                    FlipOperateEvent += value;
                }
            }
            remove {
                lock (this) {
                    FlipOperateEvent -= value;
                }
            }
        }
        #endregion

        #region 构造

        public ucFlipPanel() {
            BackColor = ThemesManager.Theme.FlipPanelBackColor;
        }

        /// <summary>
        /// The whole background is composed in a bitmap of the client size and copied to the screen
        /// with one DrawImage call. A set Image takes precedence over TransParent, and TransParent
        /// over BackColor.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            //绘制背景
            Bitmap bkBmp = new Bitmap(this.Width, this.Height);
            Graphics bkBmpGraphics = Graphics.FromImage(bkBmp);

            if (Image == null) {
                if (TransParent) {
                    GraphicsHelper.DrawBackground(bkBmpGraphics, this);
                }
                else {
                    bkBmpGraphics.Clear(this.BackColor);
                }
            }
            else {
                //拉伸绘制背景图片
                IntPtr destHdc = bkBmpGraphics.GetHdc();
                // StretchBlt needs raw device contexts for both bitmaps. Each context is released
                // before its Graphics is used again or disposed. The image is scaled from its full
                // size to Width by Height.
                using (Graphics imageGraphics = Graphics.FromImage(Image)) {
                    IntPtr srcHdc = imageGraphics.GetHdc();
                    Native.StretchBlt(destHdc, 0, 0, this.Width, this.Height, srcHdc, 0, 0, Image.Width, Image.Height, 0x00CC0020u);//SRCCOPY
                    imageGraphics.ReleaseHdc(srcHdc);
                }
                bkBmpGraphics.ReleaseHdc(destHdc);
            }

            e.Graphics.DrawImage(bkBmp, 0, 0);

            bkBmpGraphics.Dispose();
            bkBmp.Dispose();
        }
        /// <summary>
        /// Left empty because OnPaint covers the whole client area itself, so the base class does
        /// not paint a background first.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
            //屏蔽掉基类
        }
        /// <summary>
        /// <para>翻页操作</para>
        /// </summary>
        private bool Flip(int delta) {
            FlipDirection flipDirection = FlipDirection.None;


            // delta is the pan start X minus the current X. Magnitudes under deathArea (15) do
            // nothing and return false; otherwise exactly one branch matches. For example, start
            // 100 and now 80 gives 20, a flip Left, while start 100 and now 120 gives -20, a flip
            // Right. The event fires only if a handler is attached, but true is returned either
            // way.
            if (Math.Abs(delta) < deathArea) {
                return false;
            }
            else {
                #region 指定翻页方向
                if (delta <= -deathArea) {
                    flipDirection = FlipDirection.Right;
                }
                else if (delta >= deathArea) {
                    flipDirection = FlipDirection.Left;
                }

                if (FlipOperateEvent != null)
                    FlipOperateEvent(flipDirection);
                #endregion
                return true;
            }
        }

        #endregion

        #region 窗口消息捕获

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);

            // Subclassing is skipped in the designer, so no gesture or click filtering happens at
            // design time.
            if (!IsDesignMode)
                Subclass();
        }

        /// <summary>
        /// 子类化窗口
        /// </summary>
        private void Subclass() {
            // newWndProc is kept in a field because native code holds only a function pointer to
            // it. Without that reference the delegate could be collected while the window still
            // calls it. The previous procedure is read before the new one is installed so that
            // messages can be forwarded to it.
            newWndProc = new WndProcDelegate(DefWndProc);
            prevWndProc = (IntPtr)Native.GetWindowLong(this.Handle, GWL.GWL_WNDPROC);
            Native.SetWindowLong(this.Handle, GWL.GWL_WNDPROC, Marshal.GetFunctionPointerForDelegate(newWndProc));
        }

        /// <summary>
        /// 取消窗口子類化
        /// </summary>
        private void Unsubclass() {
            // Returns early if the window was never subclassed or was already restored. Clearing
            // prevWndProc afterwards makes repeated calls harmless.
            if (prevWndProc == IntPtr.Zero) return;
            Native.SetWindowLong(this.Handle, GWL.GWL_WNDPROC, (int)prevWndProc);
            prevWndProc = IntPtr.Zero;
        }

        /// <summary>
        /// 消息回調函數
        /// </summary>
        protected virtual IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam) {
            bool handled = false;
            // Captured before the branches so that WM_DESTROY is still forwarded to the original
            // procedure, even though Unsubclass clears prevWndProc.
            IntPtr result = prevWndProc;

            if (msg == WM.WM_DESTROY) {
                Unsubclass();
            }
            else if (msg == WM.WM_LBUTTONDOWN || msg == WM.WM_LBUTTONDBLCLK) {
                handled = Utils.IsClickEventHandled(Locked);
            }
            else if (msg == WM.WM_GESTURE) {
                handled = GestureProc(lParam);
            }

            // A handled message returns zero without reaching the original procedure; every other
            // message, including WM_DESTROY, is forwarded.
            return handled ? IntPtr.Zero : Native.CallWindowProc(result, hWnd, msg, wParam, lParam);
        }

        #endregion

        #region WM_GESTURE (触摸消息處理)
        /// <summary>
        /// Screen position where the current pan began, or where the last flip fired. Its
        /// horizontal distance from the current point is what Flip measures.
        /// </summary>
        POINTS _PanStartPt = new POINTS();

        private bool GestureProc(IntPtr lParam) {
            // Every gesture ID listed in the switch counts as handled, even the empty cases, so
            // only unlisted IDs go on to the original procedure.
            bool handled = true;
            GESTUREINFO gi = new GESTUREINFO();
            gi.cbSize = Marshal.SizeOf(gi);

            Native.GetGestureInfo(lParam, ref gi);
            switch (gi.dwID) {
                case (int)GestureID.GID_BEGIN:
                    break;
                case (int)GestureID.GID_END:
                    break;
                case (int)GestureID.GID_PAN:
                    // The begin flag records the start point. Messages with no flags are mid-pan:
                    // they flip as soon as the threshold is crossed and then measure again from
                    // the current point, so one long pan can flip several times. An end without
                    // inertia gives the remaining distance one last check.
                    if ((gi.dwFlags & (int)GestureFlag.GF_BEGIN) != 0) {
                        _PanStartPt = gi.ptsLocation;
                    }
                    else if (gi.dwFlags == 0) {
                        int deltaX = _PanStartPt.X - gi.ptsLocation.X;

                        if (Flip(deltaX)) {
                            _PanStartPt = gi.ptsLocation;
                        }
                    }
                    else if ((gi.dwFlags & (int)GestureFlag.GF_END) != 0 && (gi.dwFlags & (int)GestureFlag.GF_INERTIA) == 0) {
                        Flip(_PanStartPt.X - gi.ptsLocation.X);
                    }

                    break;
                case (int)GestureID.GID_PRESSANDTAP:
                    break;
                case (int)GestureID.GID_ROTATE:
                    break;
                case (int)GestureID.GID_TWOFINGERTAP:
                    break;
                case (int)GestureID.GID_ZOOM:
                    break;
                case (int)GestureID.GID_INERTIA:
                    break;
                case (int)GestureID.GID_NULL:
                    break;
                case (int)GestureID.GID_TAP:
                    // Gesture coordinates are in screen space and are converted to client
                    // coordinates before OnTap is called.
                    Point tapPointInClient = this.PointToClient(new Point((int)gi.ptsLocation.X, (int)gi.ptsLocation.Y));
                    OnTap(new GestureEventArgs(tapPointInClient.X, tapPointInClient.Y));
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }
        #endregion

        #region 触发Tap事件

        private event EventHandler tapped = null;
        public event EventHandler Tapped {
            add {
                lock (this) {
                    tapped += value;
                }
            }
            remove {
                lock (this) {
                    tapped -= value;
                }
            }
        }

        protected virtual void OnTap(EventArgs e) {
            if (tapped != null)
                tapped(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// The assigned image is only dereferenced and not disposed, so whoever supplied it still
        /// owns it. Setting Parent to null removes the panel from its parent's controls. Exceptions
        /// during this cleanup are swallowed, and base.Dispose always runs in finally.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    if (this.image != null) {
                        this.image = null;
                    }

                    this.Parent = null;
                }
            }
            catch {
            }
            finally {
                base.Dispose(disposing);//调用父类
            }
        }
    }
}
