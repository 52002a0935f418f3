/*
 * Base borderless form that replaces its native window procedure to route key, mouse, gesture and
 * activation messages into its own handling. Key-downs go to the selected control and, if
 * unhandled, start a shared repeat timer. Key-ups go to the selection, to function-key handlers,
 * or to grid navigation over controls kept in a row/column dictionary. All instances share static
 * state: the dialog stack guarded by FormListLocker, the repeat timer and its target form, and the
 * activation and closing hooks. ShowDialog pushes onto and pops off the stack, and BackToMain and
 * BackToHome close stacked forms by posting messages.
 */
namespace SOLVIZA.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using XmasCE.OS;
    using SOLVIZA.Resources;
    using SOLVIZA.Resources.Themes;

    public class ucForm : Form, ISelectableContainer
    {
        #region Public Event
        #region The enent indicate the changing from one form to another
        public delegate void OnucFormActivatedEventHandler(ucForm form);
        public delegate void OnucFormClosingEventHandler(ucForm form);
        /// <summary>
        /// Static hooks shared by every ucForm. OnActivated raises the activation pair and
        /// OnClosing the closing pair. The plain pair fires only when StatusBarVisible is set, and
        /// the SDC pair only when SDCStatusBarVisible is set.
        /// </summary>
        public static OnucFormActivatedEventHandler OnucFormActivated = null;
        public static OnucFormClosingEventHandler OnucFormClosing = null;

        public static OnucFormActivatedEventHandler OnSDCucFormActivated = null;
        public static OnucFormClosingEventHandler OnSDCucFormClosing = null;
        #endregion

        #region The event indicate the necessity of showing the form as dialog, if the invocation retuning false, the form will be returned as DialogResult.Abort without being displayed.
        
        /// <summary>
        /// Decides whether a form may be shown as a dialog
        /// </summary>
        public static PermitShowDialogEventHandler PermitShowDialog = null;
        #endregion

        #region Restricted

        /// <summary>
        /// Guards _ucFormList and _ForegroundForm. ShowDialog, BackToMain and BackToHome take it,
        /// and because it is public, outside code can hold the list steady with it too.
        /// </summary>
        public static readonly object FormListLocker = new object();

        /// <summary>
        /// Evaluated once, when the type is initialized, and used to skip native calls and resource
        /// disposal inside the designer.
        /// </summary>
        protected static readonly bool IsDesignMode = Utility.IsDesignTime;

        // This is a list of all the existing forms in a priority queue, the largest index shows the forground-most form
        protected static List<ucForm> _ucFormList = new List<ucForm>();  // This list is protected by FormListLocker 
        /// <summary>
        /// Set to the form entering ShowDialog. When a dialog returns, it becomes the new last
        /// entry of the list, or null once the list is empty.
        /// </summary>
        protected static ucForm _ForegroundForm = null;                  // This variable is protected by FormListLocker 

        public static ucForm ForegroundForm
        {
            get { return _ForegroundForm; }
        }

        public static List<ucForm> ucFormList
        {
            // Returns a fresh copy on each get, so callers can iterate while dialogs open or
            // close. Every access builds a new list and takes no lock by itself.
            get { return new List<ucForm>(_ucFormList); }
        }

        /// <summary>
        /// prevWndProc holds the window procedure replaced by Subclass and is zero when the form is
        /// not subclassed. newWndProc keeps the delegate handed to native code referenced, so the
        /// garbage collector cannot reclaim it while the window still calls it.
        /// </summary>
        protected nint prevWndProc = IntPtr.Zero;
        protected WndProcDelegate newWndProc;
        protected nint m_hwndControl = IntPtr.Zero;

        /// <summary>
        /// Set when this form receives a KEYDOWN and cleared on KEYUP or deactivation. KEYUP
        /// dispatches key handling only while it is set, so a key pressed in another window and
        /// released here is swallowed.
        /// </summary>
        protected bool _keyDownFlag = false;

        /// <summary>
        /// The last form to receive an activating WM_ACTIVATE. The repeat timer replays held keys
        /// into it.
        /// </summary>
        private static ucForm _activeForm = null;

        /// <summary>
        /// One timer shared by all forms for key repeat. The first tick comes 600 ms after a
        /// key-down and later ticks every 300 ms, each replaying _continousKeyEventArg through
        /// ProcessKeyUp.
        /// </summary>
        private static System.Windows.Forms.Timer _continousKeyDownTimer = null;
        private static XKeyEventArgs _continousKeyEventArg = XKeyEventArgs.Empty;
        private static int _continousInputCount = 0;
        private static readonly int _StartIntervalInMillisecond = 600;
        private static readonly int _ContinueIntervalInMillisecond = 300;

        #endregion
        #endregion

        #region Define the background color and border color of the Form

        /// <summary>
        /// Checked in OnActivated: when set, it is cleared and the direct child controls are
        /// un-weakened through RefreshControls(false).
        /// </summary>
        protected bool _RestoreWeakenedControls = false; // Indicate controls need to be restored weakened appearance
        protected bool _WeakenControls = false;

        /// <summary>
        /// Set true by the weaken window message and reset to false on every activation. The base
        /// setter only stores the flag.
        /// </summary>
        public virtual bool WeakenControls
        {
            get { return _WeakenControls; }
            set
            {
                _WeakenControls = value;
            }
        }

        private bool _border = false;    // Indicate whether the form has border

        /// <summary>
        /// Designer serialization hook: returning false keeps WeakenControls out of generated code.
        /// Border below is written only when it is true.
        /// </summary>
        private bool ShouldSerializeWeakenControls()
        {
            return false;
        }

        public bool Border
        {
            get { return _border; }
            set { _border = value; }
        }
        private bool ShouldSerializeBorder()
        {
            return _border;
        }

        private Font font = new Font("Lucida Sans Unicode", 12, FontStyle.Bold);
        /// <summary>
        /// At run time, replacing the font disposes the previous one unless it is in the theme's
        /// static font list, so callers must not keep using a font they handed in earlier.
        /// Assigning the same instance does nothing. In design mode the value is only stored.
        /// </summary>
        public override Font Font
        {
            get { return font; }
            set
            {
                if (!IsDesignMode)
                {
                    if (font != value)
                    {
                        Font tmp = font;
                        font = value;
                        if (tmp != null && !ThemesManager.Theme.StaticFontList.Contains(tmp))
                        {
                            tmp.Dispose();
                            tmp = null;
                        }
                    }
                }
                else
                    font = value;
            }
        }

        private Image image = null;
        public Image Image
        {
            get { return image; }
            set { image = value; }
        }

        private Bitmap background = null;

        /// <summary>
        /// This property indicates the background picture of the Form
        /// </summary>
        public Image Background
        {
            get
            {
                // Built lazily on first read at the form's current Width and Height: from Image
                // when one is set, otherwise filled with BackColor plus a 2-pixel theme-line
                // border if Border is on. The cached bitmap is reset only in Dispose, so later
                // size, color or image changes are not redrawn.
                if (background == null)
                {
                    // using the assigned paint buffer
                    background = new Bitmap(Width, Height);
                    Graphics g;
                    if (image != null)
                    {
                        g = Graphics.FromImage(background);
                        g.DrawImage(image, 0, 0);
                        g.Dispose();
                    }
                    else
                    {
                        g = Graphics.FromImage(background);
                        g.Clear(BackColor);
                        if (Border)
                            using (Pen pen = new Pen(ThemesManager.Theme.LineClr, 2))
                                GraphicsHelper.DrawRectangle(g, pen, ClientRectangle);
                        g.Dispose();
                    }
                }
                return background;
            }
        }

        #endregion

        #region Define the dialog result

        /// <summary>
        /// Defaults to true, and Show clears it. FormEscapeTapped uses it to choose between ending
        /// the dialog with Cancel and just hiding the form.
        /// </summary>
        private bool _modal = true;

        private bool Modal
        {
            get { return _modal; }
            set
            {
                _modal = value;
            }
        }

        #endregion

        #region Control GUI processes

        protected bool _AutoEnableToolBarKeyboardFunctions = true;

        private bool _interceptHomeKey = false;
        public bool InterceptHomeKey
        {
            get { return _interceptHomeKey; }
            set { _interceptHomeKey = value; }
        }

        #region Members and functions managing the setting of controllability

        #region Static constructor

        /// <summary>
        /// In design mode only, supplies a DarkTheme when no current theme resource is set, so the
        /// designer has theme colors and fonts to read.
        /// </summary>
        static ucForm()
        {
            #region Set the current theme
            if (IsDesignMode && ThemeResource.IsNullOrEmpty(ThemeResourceManager.CurrentThemeResource))
                ThemeResourceManager.CurrentThemeResource = new DarkTheme();
            #endregion
        }
        #endregion

        #region Saving the selections in a dictionay
        // Dictionary for saving the accessable controls
        private Dictionary<Int32, ISelectable> _SelectionDictionary = new Dictionary<Int32, ISelectable>();
        /// <summary>
        /// Maps GetKey(row, col) to the control at that grid cell. A cell holds at most one
        /// control, and a later one at the same cell replaces the earlier one.
        /// </summary>
        public Dictionary<Int32, ISelectable> SelectionDictionary
        {
            get
            {
                return _SelectionDictionary;
            }
        }

        /// <summary>
        /// Reading an empty cell gives null. Writing stores the control and widens the row and
        /// column bounds, which start at 0, so the grid always includes row 0 and column 0. The
        /// bounds never shrink here or in Remove. For example, setting cell (3, 2) on a fresh form
        /// makes RowMax 3 and ColumnMax 2.
        /// </summary>
        public ISelectable this[Int32 row, Int32 col]
        {
            get
            {
                Int32 key = GetKey(row, col);
                if (SelectionDictionary.ContainsKey(key))
                    return SelectionDictionary[key];
                else
                    return null;
            }
            set
            {
                Int32 key = GetKey(row, col);
                SelectionDictionary[key] = value;
                if (row < RowMin)
                    RowMin = row;
                else if (row > RowMax)
                    RowMax = row;

                if (col < ColumnMin)
                    ColumnMin = col;
                else if (col > ColumnMax)
                    ColumnMax = col;
            }
        }

        // Members for handling the selection process
        private ISelectable _Selection = null;
        /// <summary>
        /// Deselects the previous control first, then accepts the new one only if its SelectEnable
        /// is true; a null or disabled value leaves nothing selected. Navigation results also pass
        /// through here, so a visible but disabled control found by the search clears the
        /// selection.
        /// </summary>
        public virtual ISelectable Selection
        {
            get
            {
                return _Selection;
            }
            set
            {
                if (_Selection != null)
                    _Selection.Selected = false;

                if (value != null && value.SelectEnable)
                {
                    _Selection = value;
                    _Selection.Selected = true;
                }
                else
                {
                    _Selection = null;
                }
            }
        }

        #region Supporting Members for process keyboard like Cursor Up, Cursor Down, Home, Save
        /// <summary>
        /// Without a selection these fall back to RowMin and ColumnMin, which ProcessKeyUp uses as
        /// the starting point for navigation.
        /// </summary>
        public Int32 SelectionRow
        {
            get
            {
                return Selection != null ? Selection.SelectRow : RowMin;
            }
        }
        public Int32 SelectionColumn
        {
            get
            {
                return Selection != null ? Selection.SelectColumn : ColumnMin;
            }
        }

        private int _RowMin = 0;
        public Int32 RowMin
        {
            get { return _RowMin; }
            protected set { _RowMin = value; }
        }
        private int _RowMax = 0;
        public Int32 RowMax
        {
            get { return _RowMax; }
            protected set { _RowMax = value; }
        }
        private int _ColumnMin = 0;
        public Int32 ColumnMin
        {
            get { return _ColumnMin; }
            protected set { _ColumnMin = value; }
        }
        private int _ColumnMax = 0;
        public Int32 ColumnMax
        {
            get { return _ColumnMax; }
            protected set { _ColumnMax = value; }
        }

        #endregion

        // Key to dictionayr
        private Int32 GetKey(Int32 row, Int32 col)
        {
            // Packs row into the upper 16 bits and col into the lower 16; for example, row 2, col
            // 3 gives 0x20003. Keys stay distinct only while col lies within 0..65535, since a
            // negative col fills the upper bits.
            return (row << 16) | col;
        }
        /// <summary>
        /// Takes the control out of its previous container, stores it at its SelectRow/SelectColumn
        /// cell and points SelectionContainer here, so a control belongs to one container at a
        /// time.
        /// </summary>
        public void Add(ISelectable selection)
        {
            if (selection != null)
            {
                if (selection.SelectionContainer != null)
                    selection.SelectionContainer.Remove(selection);
                this[selection.SelectRow, selection.SelectColumn] = selection;
                selection.SelectionContainer = this;
            }
        }
        /// <summary>
        /// Deletes the entry only while the cell still holds this same control, so a different
        /// control placed at that cell since is left intact. The container link is cleared either
        /// way, and the grid bounds stay as they were.
        /// </summary>
        public void Remove(ISelectable selection)
        {
            if (selection != null)
            {
                Int32 key = GetKey(selection.SelectRow, selection.SelectColumn);
                if (SelectionDictionary.ContainsKey(key) && SelectionDictionary[key] == selection)
                {
                    SelectionDictionary.Remove(key);
                }
                selection.SelectionContainer = null;
            }
        }
        #endregion

        #region Keyboard functions
        /// <summary>
        /// Lets the selected control handle a key-down. Returning false here makes DefWndProc start
        /// the repeat timer, so with no selection, or a key the selection ignores, every held key
        /// repeats.
        /// </summary>
        protected virtual bool ProcessKeyDown(XKeyEventArgs e)
        {
            bool ret = false;
            if (Selection != null)
            {
                ret = Selection.ProcessKeyDown(e);
            }

            return ret;
        }
        /// <summary>
        /// Always returns true. Keys the selected control does not take get form handling. The
        /// first Escape drops the selection, and only a second Escape calls FormEscapeTapped. Enter
        /// touches the selected control's handle or, with nothing selected, calls FormEnterTapped.
        /// </summary>
        protected virtual bool ProcessKeyUp(XKeyEventArgs e)
        {
            bool ret = false;
            if (Selection != null)
            {
                ret = Selection.ProcessKeyUp(e);
            }

            if (!ret)
            {
                switch (e.KeyCode)
                {
                    #region Escape
                    case Keys.Escape:
                        if (Selection != null)
                            Selection = null;
                        else
                            FormEscapeTapped();
                        break;
                    #endregion

                    #region Enter
                    case Keys.Enter:
                        {
                            if (Selection != null)
                                Utils.OnTouch(Selection.ControlHandle);
                            else
                                FormEnterTapped();
                        }
                        break;
                    #endregion

                    #region Cursor Up/Down
                    case Keys.Up:
                    case Keys.Down:
                        // With nothing selected, row -1 makes Down start at RowMin of ColumnMin.
                        // Up steps below RowMin and wraps to the previous column, which from
                        // ColumnMin is ColumnMax, then scans up from RowMax there.
                        Selection = GetNextSelectionInColumn(
                            Selection == null ? -1 : SelectionRow,
                            SelectionColumn,
                            e.KeyCode == Keys.Down,
                            0);

                        break;
                    #endregion

                    case Keys.Left:
                    case Keys.Right:
                        // Same as above with rows and columns swapped. Right from nothing starts
                        // at ColumnMin of the current row. Left wraps to the previous row, which
                        // from RowMin is RowMax, and scans left from ColumnMax.
                        Selection = GetNextSelectionInRow(
                            SelectionRow,
                            Selection == null ? -1 : SelectionColumn,
                            e.KeyCode == Keys.Right,
                            0);
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Modal dialogs close with Cancel. Forms opened with Show are only hidden and stay alive.
        /// </summary>
        protected virtual void FormEscapeTapped()
        {
            if (Modal)
                DialogResult = DialogResult.Cancel;
            else
                Hide();
        }
        /// <summary>
        /// Setting DialogResult ends a modal dialog with OK.
        /// </summary>
        protected virtual void FormEnterTapped()
        {
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Scans one column at a time from (row, col), wrapping at a row's end to the next or
        /// previous row, and from the last row back to the first. It returns the first visible
        /// control it finds. Each wrap restarts the scan by recursion, carrying breakCount along.
        /// Once more steps than cells have been taken, it returns whatever is at the current cell,
        /// even null or hidden, so a grid with no visible control still ends. Example: with rows
        /// 0..1 and columns 0..2, Right from (0, 2) lands on (1, 0), and the step limit is 2 × 3 =
        /// 6.
        /// </summary>
        protected ISelectable GetNextSelectionInRow(Int32 row, Int32 col, Boolean isIncreasing, Int32 breakCount)
        {
            ISelectable selection = null;
            while (true)
            {
                if (isIncreasing)
                {
                    col++;
                    if (col < ColumnMin)
                        col = ColumnMin;
                    else if (col > ColumnMax)
                    {
                        col = ColumnMin;
                        row++;
                        if (row > RowMax || row < RowMin)
                        {
                            row = RowMin;
                        }
                        // isIncreasing is true in this branch, so the restart column is ColumnMin
                        // - 1, which the first step of the recursive call turns into ColumnMin.
                        selection = GetNextSelectionInRow(row, isIncreasing ? ColumnMin - 1 : ColumnMax + 1, isIncreasing, breakCount);
                        break;
                    }
                }
                else
                {
                    col--;
                    if (col > ColumnMax)
                        col = ColumnMax;
                    else if (col < ColumnMin)
                    {
                        col = ColumnMax;
                        row--;
                        if (row > RowMax || row < RowMin)
                        {
                            row = RowMax;
                        }
                        selection = GetNextSelectionInRow(row, isIncreasing ? ColumnMin - 1 : ColumnMax + 1, isIncreasing, breakCount);
                        break;
                    }
                }
                breakCount++;
                if (breakCount > (RowMax - RowMin + 1) * (ColumnMax - ColumnMin + 1))
                {
                    selection = this[row, col];
                    break;
                }
                selection = this[row, col];
                if (selection != null && selection.SelectVisible)
                    break;
            }
            return selection;
        }
        /// <summary>
        /// Same scan as GetNextSelectionInRow with the axes swapped: it moves down or up a column
        /// and wraps to the next or previous column, then around the grid. Example: with rows 0..2
        /// and columns 0..1, Down from (2, 0) continues at (0, 1).
        /// </summary>
        protected ISelectable GetNextSelectionInColumn(Int32 row, Int32 col, Boolean isIncreasing, Int32 breakCount)
        {
            ISelectable selection = null;
            while (true)
            {
                if (isIncreasing)
                {
                    row++;
                    if (row < RowMin)
                    {
                        row = RowMin;
                    }
                    else if (row > RowMax)
                    {
                        row = RowMin;
                        col++;
                        if (col > ColumnMax || col < ColumnMin)
                        {
                            col = ColumnMin;
                        }
                        // isIncreasing is true here, so the recursion restarts at RowMin - 1,
                        // whose first step is RowMin of the new column.
                        selection = GetNextSelectionInColumn(isIncreasing ? RowMin - 1 : RowMax + 1, col, isIncreasing, breakCount);
                        break;
                    }
                }
                else
                {
                    row--;
                    if (row > RowMax)
                        row = RowMax;
                    else if (row < RowMin)
                    {
                        row = RowMax;
                        col--;
                        if (col > ColumnMax || col < ColumnMin)
                        {
                            col = ColumnMax;
                        }
                        selection = GetNextSelectionInColumn(isIncreasing ? RowMin - 1 : RowMax + 1, col, isIncreasing, breakCount);
                        break;
                    }
                }

                breakCount++;
                if (breakCount > (RowMax - RowMin + 1) * (ColumnMax - ColumnMin + 1))
                {
                    selection = this[row, col];
                    break;
                }
                selection = this[row, col];
                if (selection != null && selection.SelectVisible)
                    break;
            }
            return selection;
        }
        #endregion

        protected virtual void SetKeyboardFunctions()
        {
            // Places the status bar row one past the last grid row. OnLoad calls this before
            // base.OnLoad, so Load handlers already see the value.
            StatusBarRow = RowMax + 1;
        }
        protected override void OnLoad(EventArgs e)
        {
            SetKeyboardFunctions();
            base.OnLoad(e);
        }
        protected virtual void ResetFormKeyboardFunctions()
        {
            #region Reset the ToolBar keys function
            // Iterates a copy of the values so that calls which change the dictionary cannot break
            // the enumeration. Each control gets (-1, -1, false) before the toolbar resets its own
            // keys.
            foreach (ISelectable selection in new List<ISelectable>(SelectionDictionary.Values))
            {
                selection.SetSelectedFeatures(-1, -1, false);
            }
            if (AutoEnableToolBarKeyboardFunctions && ToolBar != null)
            {
                ToolBar.ResetFormKeyboardFunctions();
            }
            #endregion

            #region Reset forms status
            // Clears the grid, sets all four bounds back to 0 and drops the selection, leaving the
            // grid state as it was after construction.
            SelectionDictionary.Clear();
            RowMax = ColumnMax = RowMin = ColumnMin = 0;
            Selection = null;
            #endregion
        }
        protected virtual bool IgnoreScreenLock(WM msg, XKeyEventArgs e)
        {
            // Only F2 and F5 get through while the screen is locked, on both key-down and key-up.
            // No other message bypasses the lock.
            bool result = false;
            switch (msg)
            {
                case WM.KEYDOWN:
                case WM.KEYUP:
                    if (e.KeyCode == Keys.F2 || e.KeyCode == Keys.F5)
                    {
                        result = true;
                    }
                    break;
            }
            return result;
        }

        // Handling processes for pressing the F2~F7 function keys
        protected Boolean ProcessFunctionKeyUp(XKeyEventArgs e)
        {
            // F7 goes to OnHomeFunctionKeyPress only when InterceptHomeKey is set. Every other
            // function key, and F7 otherwise, runs the handler mapped in
            // Keyboard.DefinedKeyEventHanlders. The method returns true in all cases.
            Boolean bHomeKeyTaken = false;

            switch (e.KeyCode)
            {
                case Keys.F7:
                    if (InterceptHomeKey)
                    {
                        bHomeKeyTaken = true;
                        OnHomeFunctionKeyPress(e.KeyCode);
                    }
                    break;
            }

            if (!bHomeKeyTaken)
            {
                #region Executing the eventhandler defined by keyMapper method
                ExecuteFunctionKeyPressHandler(e.KeyCode);
                #endregion
            }

            return true;
        }

        /// <summary>
        /// Looks the key up in the global map and runs its handler through Control.Invoke on the
        /// form's UI thread, waiting for it to finish, with this form as sender and null event
        /// args. An unmapped key does nothing.
        /// </summary>
        public void ExecuteFunctionKeyPressHandler(Keys key)
        {
            if (SOLVIZA.Windows.Keyboard.DefinedKeyEventHanlders != null && SOLVIZA.Windows.Keyboard.DefinedKeyEventHanlders.ContainsKey(key))
            {
                EventHandler eventHandler = SOLVIZA.Windows.Keyboard.DefinedKeyEventHanlders[key];
                base.Invoke(eventHandler, new object[] { this, null });
            }
        }

        /// <summary>
        /// Empty hooks for derived forms. Of these, only OnHomeFunctionKeyPress is called in this
        /// class, from ProcessFunctionKeyUp.
        /// </summary>
        protected virtual void OnVentFunctionKeyPress(Keys key) { }
        protected virtual void OnMeasureFunctionKeyPress(Keys key) { }
        protected virtual void OnControlFunctionKeyPress(Keys key) { }
        protected virtual void OnHomeFunctionKeyPress(Keys key) { }
        protected virtual void OnSaveFunctionKeyPress(Keys key) { }
        protected virtual void OnSetupKeyPress(Keys key) { }

        #endregion

        #region Processing events

        /// <summary>
        /// Subclassing follows handle creation. Because SuspendLayout reads Handle in the
        /// constructor, at run time this already happens while the form is being built.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsDesignMode)
                Subclass();

        }

        #region Subclass
        // Subclass

        private void Subclass()
        {
            // Keeps the delegate in newWndProc, saves the current procedure in prevWndProc, then
            // installs the delegate's native pointer, so every later message goes through
            // DefWndProc.
            newWndProc = new WndProcDelegate(DefWndProc);
            this.prevWndProc = Native.GetWindowLong(this.Handle, GWL.WNDPROC);
            Native.SetWindowLong(this.Handle, GWL.WNDPROC, Marshal.GetFunctionPointerForDelegate(newWndProc));
        }

        private void Unsubclass()
        {
            // Restores the saved procedure and zeroes prevWndProc, so a second call returns at
            // once.
            if (this.prevWndProc == IntPtr.Zero)
                return;
            Native.SetWindowLong(this.Handle, GWL.WNDPROC,(int) this.prevWndProc);
            this.prevWndProc = IntPtr.Zero;
        }

        /// <summary>
        /// Handles a message and either consumes it by returning zero (when ret is set) or forwards
        /// it to the saved procedure. pwp is read before the switch because WM_DESTROY's Unsubclass
        /// zeroes prevWndProc, yet the destroy message must still reach the old procedure.
        /// </summary>
        protected virtual nint DefWndProc(nint hWnd, WM msg, nint wParam, nint lParam)
        {
            bool ret = false;
            var pwp = prevWndProc;
            switch (msg)
            {
                case WM.DESTROY:
                    // Unsubclass the form
                    Unsubclass();
                    break;

                #region Processing the KeyUp message

                case WM.KEYUP:
                    // A key release stops key repeat before anything else, even while the screen
                    // is locked.
                    StopContinousKeyDownTimer();

                    XKeyEventArgs arg = new XKeyEventArgs((int)wParam, (int)lParam);
                    // While the screen is locked, a key that IgnoreScreenLock does not let through
                    // goes no further, and Utils.IsClickEventHandled decides whether the message
                    // is consumed.
                    if (ScreenLocker.Entity.Locked)
                    {
                        if (IgnoreScreenLock(msg, arg) == false)
                        {
                            // not to do any thing
                            ret = Utils.IsClickEventHandled(true);
                            break;
                        }
                    }

                    #region Processing Function Key
                    // Key-up handling runs only after a key-down this form received. F2 to F7 go
                    // to function-key processing and anything else to ProcessKeyUp; the message is
                    // consumed either way.
                    if (_keyDownFlag)
                    {
                        // Reset the key flag
                        _keyDownFlag = false;
                        switch (arg.KeyCode)
                        {
                            case Keys.F2:
                            case Keys.F3:
                            case Keys.F4:
                            case Keys.F5:
                            case Keys.F6:
                            case Keys.F7:
                                {
                                    ProcessFunctionKeyUp(arg);
                                }
                                break;
                            default:
                                {
                                    ProcessKeyUp(arg);
                                }
                                break;
                        }
                    }
                    #endregion

                    ret = true;
                    break;
                #endregion

                #region Processing the KeyDown message

                case WM.KEYDOWN:
                    arg = new XKeyEventArgs((int)wParam, (int)lParam);
                    if (ScreenLocker.Entity.Locked)
                    {
                        if (IgnoreScreenLock(msg, arg) == false)
                        {
                            // not to do any thing
                            ret = Utils.IsClickEventHandled(true);
                            break;
                        }
                    }

                    #region Procecctiog the keydown processings !
                    // ProcessKeyDown returning false arms the repeat timer with this key. The
                    // key-down is always consumed and sets _keyDownFlag for the matching key-up.
                    if (!ProcessKeyDown(arg))
                    {
                        // Setup for continous input
                        StartContinousKeyDownTimer(arg);
                    }

                    #endregion

                    ret = true;
                    _keyDownFlag = true;
                    break;
                #endregion

                #region Processing the ACTIVATE message
                case WM.ACTIVATE:
                    // A low word of zero means the window is being deactivated, so pending key
                    // state and repeat are dropped. On activation, the pending repeat argument is
                    // marked unhandled and this form becomes the repeat target. Both cases still
                    // forward to the saved procedure and return its result.
                    if (0 == Native.LOWORD((int) wParam))
                    {
                        // Reset the key flag
                        _keyDownFlag = false;
                        StopContinousKeyDownTimer();
                    }
                    else
                    {
                        if (!XKeyEventArgs.IsNullOrEmpty(_continousKeyEventArg))
                            _continousKeyEventArg.Handled = false;
                        _activeForm = this;
                    }
                    return Native.CallWindowProc(pwp, hWnd, msg, wParam, lParam);
                #endregion

                #region Processing the mouse button messages
                // Presses and double clicks are consumed when Utils.IsClickEventHandled says so. A
                // button release always reaches the saved procedure.
                case WM.LBUTTONDOWN:
                    ret = Utils.IsClickEventHandled(true);
                    break;

                case WM.LBUTTONUP:
                    break;

                case WM.LBUTTONDBLCLK:
                    ret = Utils.IsClickEventHandled(true);
                    break;
                #endregion

                #region Processing the GESTURE message
                // Consumed for the gesture IDs GestureProc recognizes; other gestures go on to the
                // saved procedure.
                case WM.GESTURE:
                    ret = GestureProc(lParam);
                    break;
                #endregion

                // Marks the form weakened and consumes the message. OnActivated resets the flag.
                case WM.COGNEX_WEAKEN:
                    {
                        WeakenControls = true;
                        ret = true;
                        break;
                    }

                // Not to handle the following message
                default:
                    break;
            }
            if (ret)
                return IntPtr.Zero;

            // If not defined the WindowProc message, use the system-defined windowproc
            return Native.CallWindowProc(pwp, hWnd, msg, wParam, lParam);
        }

        private Boolean GestureProc(nint lParam)
        {
            Boolean ret = true;

            #region Use Native API to get the Gesture type
            // cbSize must be set before GetGestureInfo fills the structure.
            GESTUREINFO gi = new GESTUREINFO();
            gi.cbSize = Marshal.SizeOf(gi);
            Native.GetGestureInfo(lParam, ref gi);
            #endregion

            #region Gestue processing
            // Returns true for the IDs listed below, which consumes the message, and false for any
            // other. Only the pan ID has an effect: it switches on Utils.TouchEnabled.
            switch (gi.dwID)
            {
                case 0x00000005:
                case 0x00000009:
                    break;

                // Pan Gesture
                case 0x0000000A:
                    if (!Utils.TouchEnabled)
                        Utils.TouchEnabled = true;
                    break;

                // Scroll
                case 0x0000000B:
                    break;

                // Rotation
                case 0x0000000C:
                    break;

                default:
                    ret = false;
                    break;
            }

            #endregion

            return ret;
        }

        #region Continous Input
        public static Int32 ContinousKeyPressInMilliSecond
        {
            get
            {
                // Gives 600 + count × 300 ms: 600 before any tick, 900 after the first tick at 600
                // ms, 1200 after the second. So the value matches the time when the next tick is
                // due.
                return _StartIntervalInMillisecond + _continousInputCount * _ContinueIntervalInMillisecond;
            }
        }
        private static void StartContinousKeyDownTimer(XKeyEventArgs e)
        {
            // Creates the shared timer once and hooks the tick handler. Each start restarts at the
            // 600 ms first interval with the new key. The input count is reset in
            // StopContinousKeyDownTimer, not here.
            if (_continousKeyDownTimer == null)
            {
                _continousKeyDownTimer = new System.Windows.Forms.Timer();
                _continousKeyDownTimer.Tick += new EventHandler(continousKeyDownTimer_Tick);
            }
            _continousKeyDownTimer.Interval = _StartIntervalInMillisecond;
            _continousKeyEventArg = e;
            _continousKeyDownTimer.Enabled = true;
        }
        private static void StopContinousKeyDownTimer()
        {
            // Does nothing until a timer exists; otherwise it zeroes the count, clears the stored
            // key and stops ticking.
            if (_continousKeyDownTimer != null)
            {
                _continousInputCount = 0;
                _continousKeyEventArg = XKeyEventArgs.Empty;
                _continousKeyDownTimer.Enabled = false;
            }
        }
        private static void continousKeyDownTimer_Tick(object sender, EventArgs e)
        {
            // The first tick shortens the interval to 300 ms for later ticks. Each tick replays
            // the held key's up handling on the last activated form, so a held arrow key keeps
            // moving the selection.
            if (_continousInputCount == 0)
                _continousKeyDownTimer.Interval = _ContinueIntervalInMillisecond;
            _continousInputCount++;

            if (_activeForm != null)
                _activeForm.ProcessKeyUp(_continousKeyEventArg);
        }
        #endregion
        #endregion

        #region StatusBarVisible, which indicates whether the status bar is visible
        private bool _statusBarVisible = true;
        /// <summary>
        /// Defaults to true, and only false gets serialized. It gates the plain activation and
        /// closing notifications.
        /// </summary>
        public bool StatusBarVisible
        {
            get { return _statusBarVisible; }
            set
            {
                _statusBarVisible = value;
            }
        }
        private bool ShouldSerializeStatusBarVisible()
        {
            return !_statusBarVisible;
        }
        #endregion

        protected override void OnActivated(EventArgs e)
        {
            // Order matters: notify the status bars, let the toolbar take its keyboard functions,
            // clear the weaken flag, restore weakened children if requested, run base activation
            // and its Activated handlers, then call PermitShowDialog with its result ignored.
            if (OnucFormActivated != null && StatusBarVisible)
                OnucFormActivated(this);

            if (OnSDCucFormActivated != null && SDCStatusBarVisible)
                OnSDCucFormActivated(this);

            if (AutoEnableToolBarKeyboardFunctions)
            {
                if (ToolBar != null)
                {
                    ToolBar.SetKeyboardFunctions(this);
                }
            }

            WeakenControls = false;

            if (_RestoreWeakenedControls)
            {
                _RestoreWeakenedControls = false;

                RefreshControls(false);
            }

            base.OnActivated(e);

            if (PermitShowDialog != null)
                PermitShowDialog();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
        }


        protected void RefreshControls(bool isWeaken)
        {
            // Only direct children of the three listed types change; nested controls are left to
            // their containers. The calls go to this class's SuspendLayout and ResumeLayout, which
            // toggle redraw and force a paint.
            this.SuspendLayout();
            foreach (Control item in this.Controls)
            {
                if (item is ucBaseControl)
                    ((ucBaseControl)item).Weakened = isWeaken;
                else if (item is ucUserControl)
                    ((ucUserControl)item).Weakened = isWeaken;
                else if (item is ucPanel)
                    ((ucPanel)item).Weakened = isWeaken;
            }
            this.ResumeLayout();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // base.OnClosing runs first so Closing handlers can cancel. Notifications go out only
            // for a close that will proceed.
            base.OnClosing(e);
            if (!e.Cancel)
            {
                if (OnucFormClosing != null && StatusBarVisible)
                    OnucFormClosing(this);

                if (OnSDCucFormClosing != null && SDCStatusBarVisible)
                    OnSDCucFormClosing(this);
            }
        }

        bool _SDCStatusBarVisible = false;
        public bool SDCStatusBarVisible
        {
            get { return _SDCStatusBarVisible; }
            set
            {
                _SDCStatusBarVisible = value;
            }
        }
        private bool ShouldSerializeSDCStatusBarVisible()
        {
            return !_SDCStatusBarVisible;
        }
        #endregion
        #endregion

        #region Show form as a dialog or not

        public void Show()
        {
            // Marks the form modeless so Escape hides it. This method hides rather than overrides
            // Form.Show, so a call through a Form reference reaches the base Show and leaves Modal
            // true.
            Modal = false;
            base.Show();
        }

        // Re-new the dialogresult with validate
        public virtual DialogResult ShowDialog()
        {
            DialogResult ret;

            // Under the lock, the newest listed form becomes the owner, and PermitShowDialog can
            // veto: an error sound plays, Abort is returned and nothing is shown. Otherwise this
            // form is pushed and marked foreground. The lock is released before the modal loop, so
            // nested dialogs can take it.
            lock (FormListLocker)
            {
                if (_ucFormList.Count > 0)
                    Owner = _ucFormList.Last();

                if (PermitShowDialog != null)
                {
                    if (!PermitShowDialog())
                    {
                        Core.Sound.Error();
                        return DialogResult.Abort;
                    }
                }

                _ucFormList.Add(this);
                _ForegroundForm = this;
            }

            // Blocks until the dialog closes; nested ShowDialog calls push above this form in the
            // meantime.
            ret = base.ShowDialog();

            lock (FormListLocker)
            {
                // Removes this form and makes the newest remaining form foreground, or null when
                // none remain.
                _ucFormList.Remove(this);
                // Adjust the foreground form
                if (_ucFormList.Count > 0)
                    _ForegroundForm = _ucFormList.Last();
                else
                    _ForegroundForm = null;
            }

            return ret;
        }

        #endregion

        #region Paint Operation
        protected override void OnPaint(PaintEventArgs e)
        {
            // Copies the cached background 1:1 to the origin on each paint. The Background getter
            // creates the bitmap on demand.
            if (Background != null)
            {
                Rectangle srcRect = new Rectangle(0, 0, background.Width, background.Height);
                e.Graphics.DrawImage(Background, 0, 0, srcRect, GraphicsUnit.Pixel);
            }
            else
            {
                Pen pen = new Pen(ThemesManager.Theme.LineClr);
                e.Graphics.DrawRectangle(pen, ClientRectangle);
                pen.Dispose();
            }
        }

        /// <summary>
        /// Left empty so the default erase does not run; OnPaint covers the client area with the
        /// full background bitmap.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #endregion

        #region Disposed method
        protected override void Dispose(Boolean disposing)
        {
            try
            {
                // Managed cleanup runs only when disposing: it releases the cached background and,
                // at run time, a font that is not in the theme's static list. Any exception is
                // swallowed so base.Dispose always runs.
                if (disposing)
                {
                    // if buffered background exsits, dispose it
                    if (background != null)
                    {
                        background.Dispose();
                        background = null;
                    }

                    // if in run-time mode, dispose the font object excluding the theme's static fonts
                    if (!IsDesignMode)
                    {
                        if (font != null && !ThemesManager.Theme.StaticFontList.Contains(font))
                        {
                            font.Dispose();
                            font = null;
                        }
                    }
                }
            }
            catch { }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Construction and layout
        public ucForm()
        {
            // KeyPreview is turned on after Initialize. InterceptHomeKey starts false, so F7 goes
            // to the mapped handlers.
            Initialize();
            KeyPreview = true;
            InterceptHomeKey = false;
        }

        private void Initialize()
        {
            // At its Location (the screen's top-left corner unless set), as Windows CE opens it;
            // set before SuspendLayout creates the window.
            StartPosition = FormStartPosition.Manual;
            // Reading Handle inside this SuspendLayout creates the window, and with it the
            // subclassing. The lines that follow set a 96 dpi scaling base, the theme back color,
            // a 480×800 client area, and no border or control box.
            SuspendLayout();
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = ThemesManager.Theme.FormBackColor;
            ClientSize = new Size(480, 800);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Name = "ucForm";
            ResumeLayout(false);
        }

        /// <summary>
        /// Hides Control.SuspendLayout: instead of pausing layout, it sends WM_SETREDRAW with 0 to
        /// stop repainting, and does nothing in design mode. Calls through a Control reference
        /// reach the base method instead.
        /// </summary>
        public new void SuspendLayout()
        {
            if (!IsDesignMode)
            {
                Native.SendMessage(Handle, WM.SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public new void ResumeLayout()
        {
            ResumeLayout(true);
        }

        /// <summary>
        /// Turns redraw back on and, when performLayout is true, sends WM_PAINT directly. No layout
        /// pass runs here.
        /// </summary>
        public new void ResumeLayout(bool performLayout)
        {
            if (!IsDesignMode)
            {
                Native.SendMessage(Handle, WM.SETREDRAW, new IntPtr(1), IntPtr.Zero);
                if (performLayout)
                {
                    Native.SendMessage(Handle, WM.PAINT, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }
        #endregion

        ~ucForm()
        {
            // Runs from the finalizer, where Dispose(false) skips the managed cleanup.
            Dispose(false);
        }

        #region Screen Lock
        /// <summary>
        /// 接收并处理锁屏状态变化事件。
        /// </summary>
        /// <param name="locked"></param>
        private void Entity_OnScreenLockChanged(bool locked)
        {
            // Applies the new lock state to this form's controls on the form's UI thread through
            // UIHelper.UIThread.
            UIHelper.UIThread(this, () => Utils.LockControls(this, locked));
        }

        /// <summary>
        /// 响应锁屏按钮的点击。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnLock_Click(object sender, EventArgs e)
        {
            // Toggles the shared lock first, then applies the new state to this form's controls on
            // its UI thread.
            ScreenLocker.Entity.Locked = !ScreenLocker.Entity.Locked;
            UIHelper.UIThread(this, () =>
            {
                Utils.LockControls(this, ScreenLocker.Entity.Locked);
            });
        }
        #endregion

        #region Form positioning properties

        #region ToolBar
        private ucPanel _ToolBar;
        public ucPanel ToolBar
        {
            get { return _ToolBar; }
            set { _ToolBar = value; }
        }
        /// <summary>
        /// Designer hooks returning false keep ToolBar, AutoEnableToolBarKeyboardFunctions and
        /// StatusBarRow out of generated code.
        /// </summary>
        public bool ShouldSerializeToolBar()
        {
            return false;
        }
        /// <summary>
        /// When true, activation hands the form to the toolbar's SetKeyboardFunctions, and
        /// ResetFormKeyboardFunctions resets the toolbar too.
        /// </summary>
        public bool AutoEnableToolBarKeyboardFunctions
        {
            get { return _AutoEnableToolBarKeyboardFunctions; }
            set { _AutoEnableToolBarKeyboardFunctions = value; }
        }
        public bool ShouldSerializeAutoEnableToolBarKeyboardFunctions()
        {
            return false;
        }
        // Indicate the default row of the status bar
        private Int32 _StatusBarRow;
        public int StatusBarRow
        {
            get { return _StatusBarRow; }
            set { _StatusBarRow = value; }
        }
        public bool ShouldSerializeStatusBarRow()
        {
            return false;
        }
        #endregion

        #endregion

        /// <summary>
        /// Set for the duration of BackToMain or BackToHome, so a nested call to either returns
        /// false at once. The finally blocks reset it on every exit.
        /// </summary>
        private static bool _HomeEntryFlag = false; // Indicate somebody is calling the BackToHome, it can only be called once
        /// <summary>
        /// Closes every form above the first by posting close messages, newest first. A form with
        /// InterceptHomeKey instead gets a posted F7 press and release, which reach its
        /// OnHomeFunctionKeyPress, and the walk stops there with true, leaving lower forms open.
        /// Otherwise the first form is activated. Posted messages are handled later, so the list is
        /// unchanged while this runs. Errors are logged and give false.
        /// </summary>
        public static bool BackToMain()
        {
            if (_HomeEntryFlag == false)
            {
                _HomeEntryFlag = true;
                try
                {
                    #region Send 16(WM_CLOSE msg) to all forms in the queue with the exception of the first one
                    lock (FormListLocker)
                    {
                        // Each ucFormList access builds a new copy; the lock keeps the contents
                        // the same across those copies.
                        for (Int32 i = ucFormList.Count - 1; i > 0; i--)
                        {
                            ucForm form = ucFormList[i];
                            if (form != null)
                            {
                                if (form.InterceptHomeKey)
                                {
                                    Native.PostMessage(form.Handle, (UInt32)WM.KEYDOWN, (IntPtr)Keys.F7, IntPtr.Zero);
                                    Native.PostMessage(form.Handle, (UInt32)WM.KEYUP, (IntPtr)Keys.F7, IntPtr.Zero);
                                    return true;
                                }
                                else
                                {
                                    Native.PostMessage(form.Handle, (int)WM.CLOSE, IntPtr.Zero, IntPtr.Zero);
                                }
                            }
                        }
                        if (ucFormList.Count > 0)
                        {
                            ucForm firstForm = ucFormList[0];
                            if (firstForm != null)
                                GraphicsHelper.Activate(firstForm);
                        }
                        return true;
                    }
                    #endregion
                }
                catch (Exception e)
                {
                    XmasCE.IO.Log.LogHelper.WriteError(typeof(ucForm), e.ToString());
                }
                finally
                {
                    _HomeEntryFlag = false;
                }
            }
            return false;
        }
        /// <summary>
        /// Keeps the first two forms. With exactly two, the second is closed or, if it intercepts
        /// Home, sent F7. With more, forms from the top down to index 2 are closed until one
        /// intercepts and gets F7. Only when the loop reaches index 1 is the second form activated.
        /// Example: with four forms and none intercepting, forms 3 and 2 get close messages and
        /// form 1 is activated. With fewer than two forms nothing is sent, and the method returns
        /// true.
        /// </summary>
        public static bool BackToHome()
        {
            if (_HomeEntryFlag == false)
            {
                _HomeEntryFlag = true;
                try
                {
                    #region Send 16(WM_CLOSE msg) to all forms in the queue with the exception of the first one
                    lock (ucForm.FormListLocker)
                    {
                        Int32 i = ucForm.ucFormList.Count - 1;

                        if (ucForm.ucFormList.Count == 2)
                        {
                            var form = ucForm.ucFormList[1];
                            if (form != null)
                            {
                                if (form.InterceptHomeKey)
                                {
                                    Native.PostMessage(form.Handle, (UInt32)WM.KEYDOWN, (IntPtr)Keys.F7, IntPtr.Zero);
                                    Native.PostMessage(form.Handle, (UInt32)WM.KEYUP, (IntPtr)Keys.F7, IntPtr.Zero);
                                }
                                else
                                {
                                    Native.PostMessage(form.Handle, (int)WM.CLOSE, IntPtr.Zero, IntPtr.Zero);

                                }
                            }
                            return true;
                        }

                        for (; i > 1; i--)
                        {
                            ucForm form = ucForm.ucFormList[i];
                            if (form != null)
                            {
                                if (form.InterceptHomeKey)
                                {
                                    Native.PostMessage(form.Handle, (UInt32)WM.KEYDOWN, (IntPtr)Keys.F7, IntPtr.Zero);
                                    Native.PostMessage(form.Handle, (UInt32)WM.KEYUP, (IntPtr)Keys.F7, IntPtr.Zero);
                                    break;
                                }
                                Native.PostMessage(form.Handle, (int)WM.CLOSE, IntPtr.Zero, IntPtr.Zero);
                            }
                        }

                        // i stays above 1 only when the loop broke at an intercepting form, which
                        // then handles Home itself.
                        if (i == 1)
                        {
                            var secondForm = ucForm.ucFormList[1];
                            if (secondForm != null)
                                GraphicsHelper.Activate(secondForm);
                        }

                        return true;
                    }
                    #endregion
                }
                catch (Exception e)
                {
                    XmasCE.IO.Log.LogHelper.WriteError(typeof(ucForm), e.ToString());
                }
                finally
                {
                    _HomeEntryFlag = false;
                }
            }
            return false;
        }
    }
}
