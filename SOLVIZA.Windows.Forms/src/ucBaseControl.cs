/*
 * A base Windows Forms control that subclasses its own native window to screen messages before
 * they reach the previous window procedure. Key messages are swallowed, and left-button messages
 * are checked through Utils helpers. Gesture messages are decoded into pan, tap, double-tap and
 * hold events. The control also disposes fonts it replaces unless they are shared theme fonts, and
 * it resolves Text through a localization keyword before falling back to the stored string.
 * Selection state (row, column, container) is kept in step with an ISelectableContainer taken from
 * the top-level control. Subclassing is installed in OnHandleCreated outside design mode and
 * removed when WM.DESTROY arrives.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using XmasCE.OS;
using SOLVIZA.Resources;


namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// Derived controls customise behaviour by overriding DefWndProc, the On* gesture methods,
    /// ProcessKeyUp/ProcessKeyDown and SetSelectedFeatures.
    /// </summary>
    public class ucBaseControl : Control, ISelectable
    {
        /// <summary>
        /// 是否位于设计模式
        /// </summary>
        protected readonly static bool IsDesignMode = Utility.IsDesignTime;
        /// <summary>
        /// Address of the window procedure that was active before Subclass ran; zero means the
        /// window is not subclassed, which Unsubclass checks.
        /// </summary>
        protected IntPtr prevWndProc = IntPtr.Zero;
        /// <summary>
        /// Holds the delegate whose function pointer is given to native code, so it stays
        /// referenced for as long as the window can call it; a delegate held only in a local could
        /// be garbage collected.
        /// </summary>
        protected WndProcDelegate newWndProc;
        private ISelectableContainer _SelectContainer;

        /// <summary>
        /// Gesture IDs that GestureProc switches on; any other ID falls to the default branch and
        /// is passed on unhandled.
        /// </summary>
        private const int GID_PAN = 4;
        private const int GID_HOLD = 9;
        private const int GID_TAP = 10;
        private const int GID_DOUBLETAP = 11;

        /// <summary>
        /// Runs once before the type is first used; in the designer, if no theme has been set, it
        /// installs DarkTheme so theme resources exist while rendering.
        /// </summary>
        static ucBaseControl()
        {
            if (IsDesignMode && Resources.Themes.ThemeResource.IsNullOrEmpty(Resources.Themes.ThemeResourceManager.CurrentThemeResource))
                Resources.Themes.ThemeResourceManager.CurrentThemeResource = new Resources.Themes.DarkTheme();
        }

        public ucBaseControl()
        {
            // Outside design mode this goes through the overridden Font setter, which disposes the
            // previous font unless it is shared; in design mode the setter ignores it.
            Font = new Font("Arial", 12, FontStyle.Bold);
        }

        protected override void Dispose(bool disposing)
        {
            // Text and keyword are cleared only on explicit disposal, not on finalization.
            if (disposing)
            {
                text = string.Empty;
                localKeyword = string.Empty;

                // 释放资源
                if (!IsDesignMode && !IsDisposed && base.Font != null && !Resources.ThemesManager.Theme.StaticFontList.Contains(base.Font))
                {
                    // Only fonts that are not in the theme's StaticFontList are disposed, because
                    // shared fonts are still used by other controls.
                    base.Font.Dispose();
                    base.Font = null;
                }
            }
            base.Dispose(disposing);
        }

        protected bool _Weakened = false;
        /// <summary>
        /// 按键弱化
        /// </summary>
        public virtual bool Weakened
        {
            get
            {
                return _Weakened;
            }
            set
            {
                // Invalidate runs only on a real change, so assigning the same value causes no
                // repaint.
                if (_Weakened != value)
                {
                    _Weakened = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Returning false keeps the designer from writing this property into generated code; the
        /// other ShouldSerialize methods that return false work the same way.
        /// </summary>
        private bool ShouldSerializeWeakened()
        {
            return false;
        }

        private bool enabled = true;
        /// <summary>
        /// 控件启用或禁用
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Enabling or disabling also sets SelectEnable to the same value. As a result,
                // re-enabling makes the control selectable even if SetSelectedFeatures never
                // turned selection on.
                if (enabled != value)
                {
                    enabled = value;
                    base.Enabled = value;
                    SelectEnable = enabled;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// 显示或隐藏控件,默认为False，
        /// 这里将一些额外的处理放在setter中
        /// </summary>
        public new bool Visible
        {
            // Because Visible hides the base property with new, only calls made through a
            // ucBaseControl reference reach this setter; calls made through Control skip the
            // VisibleReal update and the deselection.
            set
            {
                base.Visible = value;
                VisibleReal = value;
                // Hiding a selected control clears Selected, which also clears the container's
                // Selection if it pointed here.
                if (Selected && !value)
                    Selected = false;
            }
            get
            {
                return base.Visible;
            }
        }

        private bool _VisibleReal = true;
        /// <summary>
        /// 显示或隐藏控件的原始值，与Visible不同的是，这里的值包含了为了实现某些改变外观的需求而故意改变Visible属性的情况
        /// </summary>
        public bool VisibleReal
        {
            // The private setter means only the Visible setter updates this value.
            private set
            {
                _VisibleReal = value;
            }
            get
            {
                return _VisibleReal;
            }
        }

        /// <summary>
        /// 控件字体,因为xce上的Font必须释放,所以加以区分
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // In design mode assignments are ignored, so the designer keeps the base font.
                // Outside design mode the replaced font is disposed unless it is one of the shared
                // theme fonts or the default font that every control without its own font shares.
                if (!IsDesignMode)
                {
                    if (base.Font != value)
                    {
                        Font temp = base.Font;
                        base.Font = value;
                        // The replaced font survives when it is DefaultFont or a theme
                        // StaticFontList font, since both may be shared; any other previous font
                        // is disposed here.
                        if (temp != null && temp != DefaultFont && !Resources.ThemesManager.Theme.StaticFontList.Contains(temp))
                        {
                            temp.Dispose();
                            temp = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When true, DefWndProc sets the global Utils.TouchEnabled on left-button-down,
        /// double-click and gesture messages.
        /// </summary>
        private bool _touchEnabled = false;
        /// <summary>
        /// 控件是支持触摸事件
        /// </summary>
        public bool TouchEnabled
        {
            get
            {
                return _touchEnabled;
            }
            set
            {
                _touchEnabled = value;
            }
        }

        /// <summary>
        /// 控件文本
        /// </summary>
        protected string text = string.Empty;
        public override string Text
        {
            get
            {
                // The keyword takes priority. For example, if a keyword is set but StringsManager
                // returns an empty string, the stored text is returned instead.
                if (!string.IsNullOrEmpty(LocalizableTextKeyword))
                {
                    string localizedText = StringsManager.GetString(LocalizableTextKeyword);
                    if (!string.IsNullOrEmpty(localizedText))
                        return localizedText;
                }
                return text;
            }
            set
            {
                // The value is stored even while a keyword is set, so it appears only when the
                // lookup yields nothing.
                text = value;
                Refresh();
            }
        }
        private bool ShouldSerializeText()
        {
            // Checks the resolved Text, so the designer emits it only when the getter returns a
            // non-empty string.
            return !string.IsNullOrEmpty(this.Text);
        }

        /// <summary>
        /// 控件文本的关键词，这个属性优先级高于Text
        /// </summary>
        private string localKeyword = string.Empty;
        public string LocalizableTextKeyword
        {
            get
            {
                return localKeyword;
            }
            set
            {
                localKeyword = value;
                Refresh();
            }
        }
        private bool ShouldSerializeLocalizableTextKeyword()
        {
            return !string.IsNullOrEmpty(LocalizableTextKeyword);
        }

        /// <summary>
        /// 控件被锁定，除了锁定本控件及其子控件还会导致消息传递至父控件
        /// </summary>
        private bool locked = false;
        /// <summary>
        /// Locked is passed to Utils.IsClickEventHandled for button-down and double-click messages.
        /// For gestures that are not forwarded, it replaces GestureProc with that check.
        /// </summary>
        [DefaultValue(false)]
        public virtual bool Locked
        {
            get
            {
                return locked;
            }
            set
            {
                locked = value;
                Refresh();
            }
        }

        /// <summary>
        /// When true and a parent exists, gesture messages are resent to the parent and treated as
        /// handled here.
        /// </summary>
        private bool _IsForwardingClickToParent = false;
        /// <summary>
        /// 传递消息给父控件
        /// </summary>
        public bool IsForwardingClickToParent
        {
            get
            {
                return _IsForwardingClickToParent;
            }
            set
            {
                _IsForwardingClickToParent = value;
            }
        }
        private bool ShouldSerializeIsForwardingClickToParent()
        {
            return IsForwardingClickToParent;
        }

        protected Form FindFormInternal()
        {
            // Walks up the Parent chain; returns null when no ancestor is a Form, for example
            // while the control is still unparented.
            Control ctr = this;
            while (ctr != null && !(ctr is Form))
            {
                ctr = ctr.Parent;
            }
            return ctr as Form;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The handle must exist before its window procedure can be replaced; the designer
            // keeps the stock procedure.
            if (!IsDesignMode)
                Subclass();
        }

        private void Subclass()
        {
            // The method group binds to the four-argument DefWndProc below, not to
            // Control.DefWndProc. The old procedure is read before it is replaced so that messages
            // can be chained to it.
            newWndProc = DefWndProc;
            prevWndProc = (IntPtr)Native.GetWindowLong(Handle, GWL.WNDPROC);
            Native.SetWindowLong(Handle, GWL.WNDPROC, Marshal.GetFunctionPointerForDelegate(newWndProc));
        }

        private void Unsubclass()
        {
            // Returning on zero makes repeated calls harmless and skips windows that were never
            // subclassed.
            if (prevWndProc == IntPtr.Zero)
                return;
            Native.SetWindowLong(Handle, GWL.WNDPROC, (int)prevWndProc);
            prevWndProc = IntPtr.Zero;
        }

        /// <summary>
        /// Set on left-button-down when a mouse is attached, and consumed on left-button-up to call
        /// Utils.OnTouch. A gesture message clears it so one press is not handled both as a gesture
        /// and as a click.
        /// </summary>
        private bool mouseClickWaitforResponse = false;
        /// <summary>
        /// Works in two passes: the first switch decides whether the message is handled, and the
        /// second marks Utils.TouchEnabled. Handled messages return zero without reaching the
        /// previous procedure; all others are chained to it.
        /// </summary>
        protected virtual IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool eventHandled = false;
            // Captured before the switch because DESTROY calls Unsubclass, which zeroes
            // prevWndProc; the destroy message is still forwarded to the old procedure through
            // this copy.
            IntPtr retValue = prevWndProc;
            switch (msg)
            {
                case WM.DESTROY:
                    Unsubclass();
                    break;
                case WM.KEYDOWN:
                case WM.KEYUP:
                    // Key messages return at once, never reaching the previous procedure or the
                    // TouchEnabled pass.
                    return IntPtr.Zero;

                case WM.LBUTTONDOWN:
                    eventHandled = Utils.IsClickEventHandled(this.Locked);
                    if (Utils.MouseAttached)
                        mouseClickWaitforResponse = true;
                    break;
                case WM.LBUTTONDBLCLK:
                    eventHandled = Utils.IsClickEventHandled(this.Locked);
                    break;
                case WM.LBUTTONUP:
                    // Utils.OnTouch runs only for a press recorded earlier, while no splash parent
                    // is disabling input and the screen is unlocked. The flag is cleared either
                    // way, and the up message is still forwarded.
                    if (Utils.MouseAttached && mouseClickWaitforResponse && !Utils.SplashParentUnEnable && !ScreenLocker.Entity.Locked)
                    { 
                        Utils.OnTouch(Handle);
                    }
                    mouseClickWaitforResponse = false;
                    break;
                case WM.GESTURE:
                    // 当启用了MouseAttach模拟触摸功能时,为避免控件响应两次点击事件,过滤掉LBUTTONUP消息的一次调用
                    if (Utils.MouseAttached)
                        mouseClickWaitforResponse = false;

                    if (Utils.SplashParentUnEnable)
                        return IntPtr.Zero;

                    if (IsForwardingClickToParent && Parent != null)
                    {
                        // The parent receives the same message and parameters, so this control's
                        // Locked state and GestureProc are not consulted.
                        Native.SendMessage(Parent.Handle, msg, wParam, lParam);
                        eventHandled = true;
                    }
                    else
                    {
                        if (locked)
                        {
                            eventHandled = Utils.IsClickEventHandled(this.Locked);
                        }
                        else
                        {
                            eventHandled = GestureProc(lParam);
                        }
                    }
                    break;
            }

            switch (msg)
            {
                case WM.LBUTTONDOWN:
                case WM.LBUTTONDBLCLK:
                case WM.GESTURE:
                    // This is reached only by messages that did not return early, so it does not
                    // run for a gesture discarded by SplashParentUnEnable.
                    if (TouchEnabled)
                    {
                        Utils.TouchEnabled = true;
                    }
                    break;
            }
            if (eventHandled)
                return IntPtr.Zero;

            return Native.CallWindowProc(retValue, hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// 处理手势消息
        /// </summary>
        private bool GestureProc(IntPtr lParam)
        {
            // The return value means handled. Pan and unknown gestures return false and are
            // chained to the previous procedure; tap, double tap and hold return true.
            bool loop = true;

            GESTUREINFO gi = new GESTUREINFO();
            // cbSize must hold the structure size before GetGestureInfo fills it.
            gi.cbSize = Marshal.SizeOf(gi);
            Native.GetGestureInfo(lParam, ref gi);
            // Tap, double tap and hold report client coordinates, while pan reports the raw
            // ptsLocation values.
            Point position = PointToClient(new Point((int)gi.ptsLocation.X, (int)gi.ptsLocation.Y));
            switch (gi.dwID)
            {
                case GID_PAN:
                    // A pan event is raised only while Native.IsPanning reports an ongoing pan.
                    if (Native.IsPanning(ref gi) == true)
                        OnPan(new GestureEventArgs(gi.ptsLocation.X, gi.ptsLocation.Y));
                    loop = false;
                    break;
                case GID_TAP:
                    // If the global flag is off, the tap only turns it on and raises nothing. For
                    // example, the first tap with the flag false sets it, and the next tap raises
                    // Tapped.
                    if (Utils.TouchEnabled)
                        OnTap(new GestureEventArgs(position.X, position.Y));
                    else
                        Utils.TouchEnabled = true;
                    break;
                case GID_DOUBLETAP:
                    OnDoubleTap(new GestureEventArgs(position.X, position.Y));
                    break;
                case GID_HOLD:
                    OnHold(new GestureEventArgs(position.X, position.Y));
                    break;
                default:
                    loop = false;
                    break;
            }
            return loop;
        }

        /// <summary>
        /// Only Panning receives the gesture arguments; the tap, double-tap and hold handlers below
        /// pass EventArgs.Empty, so their position is not delivered.
        /// </summary>
        protected virtual void OnPan(GestureEventArgs e)
        {
            if (panEvent != null)
                panEvent(this, e);
        }

        protected virtual void OnTap(GestureEventArgs e)
        {
            if (tapEvent != null)
                tapEvent(this, EventArgs.Empty);
        }
        protected virtual void OnDoubleTap(GestureEventArgs e)
        {
            if (doubleTapEvent != null)
                doubleTapEvent(this, EventArgs.Empty);
        }
        protected virtual void OnHold(GestureEventArgs e)
        {
            if (holdEvent != null)
                holdEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gives derived classes read access to the Tapped subscribers, which are otherwise
        /// private.
        /// </summary>
        protected EventHandler TappedEvent
        {
            get
            {
                return tapEvent;
            }
        }

        /// <summary>
        /// The explicit accessors store handlers in private fields. Synchronized makes subscribing
        /// and unsubscribing lock on the instance.
        /// </summary>
        private EventHandler tapEvent = null;
        public event EventHandler Tapped
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tapEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tapEvent -= value; }
        }

        private EventHandler doubleTapEvent = null;
        public event EventHandler DoubleTapped
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { doubleTapEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { doubleTapEvent -= value; }
        }

        private EventHandler holdEvent = null;
        public event EventHandler Holding
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { holdEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { holdEvent -= value; }
        }

        private GestureEventHandler panEvent = null;
        public event GestureEventHandler Panning
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { panEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { panEvent -= value; }
        }

        /// <summary>
        /// 控件句柄
        /// </summary>
        public IntPtr ControlHandle
        {
            get
            {
                // Reading Handle creates the native window if it does not exist yet.
                return Handle;
            }
        }

        /// <summary>
        /// Changed only by the Enabled setter and SetSelectedFeatures through the protected setter.
        /// </summary>
        private bool _SelectEnable = false;
        /// <summary>
        /// 是否可选中
        /// </summary>
        public bool SelectEnable
        {
            get
            {
                return _SelectEnable;
            }
            protected set
            {
                _SelectEnable = value;
            }
        }
        private bool ShouldSerializeSelectEnable()
        {
            return false;
        }

        private bool _SelectVisible = true;
        /// <summary>
        /// 是否可显示选中效果
        /// </summary>
        public bool SelectVisible
        {
            get
            {
                // The stored flag is combined with visibility, selectability and enabled state, so
                // any of these being false hides the selection effect.
                return _SelectVisible && Visible && SelectEnable && Enabled;
            }
            set
            {
                _SelectVisible = value;
            }
        }
        private bool ShouldSerializeSelectVisible()
        {
            return false;
        }

        /// <summary>
        /// 容器
        /// </summary>
        public ISelectableContainer SelectionContainer
        {
            get
            {
                return _SelectContainer;
            }
            set
            {
                _SelectContainer = value;
            }
        }
        private bool ShouldSerializeSelectionContainer()
        {
            return false;
        }

        private bool _Selected = false;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public virtual bool Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                // Selecting makes this control the container's Selection. Deselecting clears the
                // container's Selection only if it still points here, which leaves another
                // control's selection untouched.
                if (_Selected != value)
                {
                    _Selected = value;

                    if (SelectionContainer != null)
                    {
                        if (_Selected)
                        {
                            if (SelectionContainer.Selection != this)
                                SelectionContainer.Selection = this;
                        }
                        else if (SelectionContainer.Selection == this)
                            SelectionContainer.Selection = null;
                    }
                    Refresh();
                }
            }
        }
        private bool ShouldSerializeSelected()
        {
            return Selected;
        }

        /// <summary>
        /// -1 means no layout position; SetSelectedFeatures registers a control only when both row
        /// and column are zero or more.
        /// </summary>
        private int _SelectRow = -1;
        /// <summary>
        /// 在布局中的行
        /// </summary>
        public int SelectRow
        {
            get
            {
                return _SelectRow;
            }
            protected set
            {
                _SelectRow = value;
            }
        }
        private bool ShouldSerializeSelectRow()
        {
            return false;
        }

        private int _SelectColumn = -1;
        /// <summary>
        /// 在布局中的列
        /// </summary>
        public int SelectColumn
        {
            get
            {
                return _SelectColumn;
            }
            protected set
            {
                _SelectColumn = value;
            }
        }
        private bool ShouldSerializeSelectColumn()
        {
            return false;
        }

        /// <summary>
        /// 响应按键抬起事件
        /// </summary>        
        public virtual bool ProcessKeyUp(XKeyEventArgs e)
        {
            // The base class handles no keys and returns false; derived controls override this to
            // report a key as handled.
            return false;
        }

        /// <summary>
        /// 处理按键按下事件
        /// </summary>        
        public virtual bool ProcessKeyDown(XKeyEventArgs e)
        {
            return false;
        }
        /// <summary>
        /// 默认使用Parent作为实现了ISelectableContainer的容器
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="selectEnable"></param>
        public virtual void SetSelectedFeatures(int row, int column, bool selectEnable)
        {
            // The top-level control is used only if it implements ISelectableContainer; otherwise
            // this is null and no registration happens.
            ISelectableContainer cntrTopLevelControl = TopLevelControl as ISelectableContainer;

            if (selectEnable)
            { //如果参数给出开启选中功能
                // A control that is already registered is first removed from its old container, so
                // calling again with a new row and column does not leave a stale entry.
                if (SelectEnable && SelectionContainer != null && SelectRow >= 0 && SelectColumn >= 0)
                {
                    //如果之前初始化过容器,就先去除
                    Utils.SetSelectableContainer(this, SelectionContainer, false);
                }
                SelectRow = row;
                SelectColumn = column;
                SelectEnable = true;

                // Registration needs non-negative coordinates. For example,
                // SetSelectedFeatures(-1, 2) still sets SelectEnable to true but leaves the
                // control unregistered.
                if (SelectEnable && cntrTopLevelControl != null && SelectRow >= 0 && SelectColumn >= 0)
                {
                    Utils.SetSelectableContainer(this, cntrTopLevelControl, true);
                }
            }
            else
            { //如果已经开启了选中功能
                if (SelectEnable && SelectionContainer != null && SelectRow >= 0 && SelectColumn >= 0)
                {
                    //原来已经开启的控件,再去掉选中功能
                    Utils.SetSelectableContainer(this, SelectionContainer, false);
                }
                // Resetting row and column to -1 returns the control to its unplaced state.
                SelectEnable = false;
                SelectRow = -1;
                SelectColumn = -1;
            }
        }
        public virtual void SetSelectedFeatures(int row, int column)
        {
            // This overload always turns selection on.
            SetSelectedFeatures(row, column, true);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            if (SelectEnable)
            {
                // A selectable control is removed from its current container and re-added to the
                // new top-level container before base.OnParentChanged runs, so ParentChanged
                // handlers see the updated registration.
                Utils.SetSelectableContainer(this, SelectionContainer, false);
                if (TopLevelControl is ISelectableContainer)
                {
                    Utils.SetSelectableContainer(this, TopLevelControl as ISelectableContainer, SelectEnable);
                }
            }
            base.OnParentChanged(e);
        }
    }
}
