/*
 * An on-screen full keyboard of fixed 480×350 size that switches among four key panels (lowercase,
 * uppercase and two symbol pages) and turns touches or arrow-key navigation into key codes.
 * OnResize builds the panels and the per-row key counts. Mouse down and up, a hold-repeat timer
 * and ProcessKeyUp all feed key codes into OnBtnClick, which splits each code into a key type and
 * a character. Character keys go out through OnFullKeyboardClick or OnKeyboardEnter, while
 * function keys change the current panel or the Chinese mode and repaint at once. Painting always
 * goes through the current panel into an off-screen bitmap.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Drawing;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms.Keyboard;

namespace SOLVIZA.Windows.Forms
{
    // The keyboard's handlers stand in the namespace, where the screens that use it name them.
    public delegate void OnFullKeyboardClickEventHander(char c);
    public delegate void OnKeyboardEnterEventHander();
    public delegate void OnKeyboardLanguageChangedEventHandler(bool isChinese);

    public class ucKeypad : ucBaseControl
    {
        public event OnFullKeyboardClickEventHander OnFullKeyboardClick;

        public event OnKeyboardEnterEventHander OnKeyboardEnter;

        /// <summary>
        /// Raised only when IsChinese actually changes, including when it is forced off by
        /// IsSupportLanguageChange or FetchImageBySupportLanguage.
        /// </summary>
        public event OnKeyboardLanguageChangedEventHandler OnKeyboardLanguageChanged;

        private const int FULLKEYBOARD_HEIGHT = 350;
        private const int FULLKEYBOARD_WIDTH = 480;

        private Image uppercase;
        private Image uppercaseActive;
        private Image uppercaseDisable;
        private Image lowercase;
        private Image lowercaseActive;
        private Image lowercaseDisable;
        private Image symbol;
        private Image symbolActive;
        private Image symbolDisable;
        private Image symbol2nd;
        private Image symbolActive2nd;

        private bool isSupportLanguageChange = false;
        public bool IsSupportLanguageChange
        {
            get { return isSupportLanguageChange; }
            // Turning support on is accepted only while StringsManager.IsSimplifiedChinese is
            // true; otherwise the old value stays. Whenever the result is off, Chinese mode is
            // forced off too, which raises OnKeyboardLanguageChanged if it was on. The panels read
            // this flag only in OnResize, so a change shows after the next resize.
            set
            {
                if (!value || StringsManager.IsSimplifiedChinese)
                    isSupportLanguageChange = value;
                if(! isSupportLanguageChange)
                    IsChinese = false;
            }
        }
        private bool isChinese = false;
        public bool IsChinese
        {
            get { return isChinese; }
            set 
            {
                // Equal assignments are ignored so that the change event fires once per real
                // switch.
                if (isChinese != value)
                {
                    isChinese = value;
                    if (OnKeyboardLanguageChanged != null)
                        OnKeyboardLanguageChanged(isChinese);
                }
            }
        }
        /// <summary>
        /// Remembers the case chosen with the case key, so that leaving Chinese mode, or selecting
        /// the letter page, returns to lowercase or uppercase accordingly.
        /// </summary>
        private bool isLowercase = true;

        private bool IsLowercase
        {
            get { return isLowercase; }
            set { isLowercase = value; }
        }
        
        public ucKeypad()
        {
            BackColor = Resources.ThemesManager.Theme.BackColor;
        }

        private ucKeyPanel _lowercasePanel = null;
        private ucKeyPanel _uppercasePanel = null;
        private ucKeyPanel _symbolPanel = null;
        private ucKeyPanel _symbolPanel2nd = null;
        private ucKeyPanel _currentPanel = null;
        /// <summary>
        /// Number of keys in each of the four rows, used by arrow-key navigation to clamp and wrap
        /// the selected column.
        /// </summary>
        private int[] _columns = null;

        /// <summary>
        /// Every resize rebuilds all four panels and returns to the lowercase page, so the page in
        /// use is lost, while IsLowercase itself keeps its old value.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FetchImageBySupportLanguage();
            _lowercasePanel = new ucLowercaseKeyPanel(IsSupportLanguageChange, IsChinese, lowercase, lowercaseActive, null);
            _uppercasePanel = new ucUppercaseKeyPanel(IsSupportLanguageChange, IsChinese, uppercase, uppercaseActive, null);
            _symbolPanel = new ucSymbolKeyPanel(IsSupportLanguageChange, IsChinese, symbol, symbolActive, null);
            _symbolPanel2nd = new ucSymbolKeyPanel2nd(IsSupportLanguageChange, IsChinese, symbol2nd, symbolActive2nd, null);
            _currentPanel = _lowercasePanel;
            // The last row holds 5 keys when language switching is supported and 4 otherwise.
            _columns = new int[4] { 10, 9, 9, IsSupportLanguageChange ? 5 : 4 };
        }

        /// <summary>
        /// Chooses the image set matching IsSupportLanguageChange; only the non-language set also
        /// loads the disabled images, and that branch forces Chinese mode off.
        /// </summary>
        private void FetchImageBySupportLanguage()
        {
            if (IsSupportLanguageChange)
            {
                lowercase = Resources.ImagesManager.Control.FullKeyboard_Lowercase_Language;
                lowercaseActive = Resources.ImagesManager.Control.FullKeyboard_LowercaseActive_Language;
                uppercase = Resources.ImagesManager.Control.FullKeyboard_Uppercase_Language;
                uppercaseActive = Resources.ImagesManager.Control.FullKeyboard_UppercaseActive_Language;
                symbol = Resources.ImagesManager.Control.FullKeyboard_Symbol_Language;
                symbolActive = Resources.ImagesManager.Control.FullKeyboard_SymbolActive_Language;
                symbol2nd = Resources.ImagesManager.Control.FullKeyboard_Symbol2nd_Language;
                symbolActive2nd = Resources.ImagesManager.Control.FullKeyboard_Symbol2ndActive_Language;
            }
            else
            {
                IsChinese = false;
                uppercase = Resources.ImagesManager.Control.FullKeyboard_Uppercase;
                uppercaseActive = Resources.ImagesManager.Control.FullKeyboard_UppercaseActive;
                uppercaseDisable = Resources.ImagesManager.Control.FullKeyboard_UppercaseDisable;
                lowercase = Resources.ImagesManager.Control.FullKeyboard_Lowercase;
                lowercaseActive = Resources.ImagesManager.Control.FullKeyboard_LowercaseActive;
                lowercaseDisable = Resources.ImagesManager.Control.FullKeyboard_LowercaseDisable;
                symbol = Resources.ImagesManager.Control.FullKeyboard_Symbol;
                symbolActive = Resources.ImagesManager.Control.FullKeyboard_SymbolActive;
                symbolDisable = Resources.ImagesManager.Control.FullKeyboard_SymbolDisable;
                symbol2nd = Resources.ImagesManager.Control.FullKeyboard_Symbol2nd;
                symbolActive2nd = Resources.ImagesManager.Control.FullKeyboard_Symbol2ndActive;
            }
        }

        /// <summary>
        /// Returning true tells the designer to always serialize Width.
        /// </summary>
        private bool ShouldSerializeWidth()
        {
            return true;
        }

        public new System.Drawing.Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                // The assigned value is ignored; the control is always 480 wide and 350 high.
                base.Size = new System.Drawing.Size(FULLKEYBOARD_WIDTH, FULLKEYBOARD_HEIGHT);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Graphics g = this.CreateGraphics();
            // The panel handles the press with a temporary Graphics before the hold timer is
            // created or re-armed.
            _currentPanel.OnMouseDown(g, e.X, e.Y);
            g.Dispose();
            if (_holdingTimer == null)
            {
                _holdingTimer = new Timer();
                _holdingTimer.Tick += new EventHandler(_holdingTimer_Tick);
            }
            // The key under the pointer is remembered so the timer can repeat it; OnBtnClick
            // ignores a code of 0.
            _holdKeyCode = _currentPanel.GetKeycode(e.X, e.Y);
            // The first repeat comes after 500 ms, and each tick then shortens the interval to 200
            // ms; for example, holding for 1.1 s repeats at 500, 700, 900 and 1100 ms.
            _holdingTimer.Interval = 500;
            _holdingTimer.Enabled = true;
        }
        private int _holdKeyCode = 0;
        void _holdingTimer_Tick(object sender, EventArgs e)
        {
            _holdingTimer.Interval = 200;
            OnBtnClick(_holdKeyCode);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The release itself also emits the key the panel reports, so a quick tap fires once
            // and a hold fires once per tick plus once on release.
            if (_holdingTimer != null)
                _holdingTimer.Enabled = false;
            _holdKeyCode =0;
            Graphics g = this.CreateGraphics();
            int keycode = _currentPanel.OnMouseUp(g, e.X, e.Y);
            OnBtnClick(keycode);
            g.Dispose();
        }
        private Timer _holdingTimer=null;
        private void OnBtnClick(int keycode)
        {
            if (keycode != 0)
            {
                Utils.TouchingSound();
                // The code packs a key type and a character: GetBytes gives bytes in host order,
                // and each 16-bit half is rebuilt with its two bytes swapped. On a little-endian
                // host, 0x0D000100 gives the bytes 00 01 00 0D, so type = 1 and c = '\r'.
                byte[] cs = BitConverter.GetBytes(keycode);
                ucKeyType type = (ucKeyType)BitConverter.ToInt16(new byte[2] { cs[1], cs[0] }, 0);
                char c = BitConverter.ToChar(new byte[2] { cs[3], cs[2] }, 0);
                if (type == ucKeyType.Alpha || type == ucKeyType.BackgroundFunction)
                {
                    // In Chinese mode the return character goes out through OnFullKeyboardClick
                    // like any other character, instead of raising OnKeyboardEnter.
                    if (c == '\r' && !IsChinese)
                    {
                        // The hold timer is destroyed before OnKeyboardEnter is raised, so a held
                        // return key cannot repeat the enter event; the next press creates a new
                        // timer.
                        if (_holdingTimer != null)
                        {
                            _holdingTimer.Enabled = false;
                            _holdingTimer.Dispose();
                            _holdingTimer = null;
                        }
                        if (OnKeyboardEnter != null)
                            OnKeyboardEnter();
                    }
                    else
                    {
                        if (OnFullKeyboardClick != null)
                            OnFullKeyboardClick(c);
                    }
                }
                else
                {
                    // Any other key type is a function key: each handled code switches the panel
                    // or the mode, and code 7 is passed on as a character.
                    if (c == 17)
                    {
                        // Code 17 flips Chinese mode; entering it always shows the lowercase page,
                        // and leaving it restores the page matching IsLowercase.
                        IsChinese = !IsChinese;
                        if (IsChinese)
                        {
                            _currentPanel = _lowercasePanel;
                            _currentPanel.RefreshPanelKey(IsChinese);
                        }
                        else
                        {
                            if (IsLowercase)
                            {
                                _currentPanel = _lowercasePanel;
                                _currentPanel.RefreshPanelKey(IsChinese);
                            }
                            else
                            {
                                _currentPanel = _uppercasePanel;
                                _currentPanel.RefreshPanelKey(IsChinese);
                            }
                        }
                    }
                    else if (c == 18)
                    {
                        // Code 18 selects the letter page for the current mode and case without
                        // changing either.
                        if (IsChinese)
                        {
                            _currentPanel = _lowercasePanel;
                            _currentPanel.RefreshPanelKey(IsChinese);
                        }
                        else
                        {
                            if (IsLowercase)
                            {
                                _currentPanel = _lowercasePanel;
                                _currentPanel.RefreshPanelKey(IsChinese);
                            }
                            else
                            {
                                _currentPanel = _uppercasePanel;
                                _currentPanel.RefreshPanelKey(IsChinese);
                            }
                        }
                    }
                    else if (c == 19)
                    {
                        // Code 19 always shows the first symbol page; code 20 toggles between the
                        // two symbol pages, and from any other page it goes to the second one.
                        _currentPanel = _symbolPanel;
                        _currentPanel.RefreshPanelKey(IsChinese);
                    }
                    else if (c == 20)
                    {
                        if (_currentPanel == _symbolPanel2nd)
                            _currentPanel = _symbolPanel;
                        else
                            _currentPanel = _symbolPanel2nd;
                        _currentPanel.RefreshPanelKey(IsChinese);
                    }
                    else if (c == 15)
                    {
                        // Code 15 flips the case and shows the matching letter page, even while
                        // Chinese mode is on.
                        IsLowercase = !IsLowercase;
                        if (IsLowercase)
                        {
                            _currentPanel = _lowercasePanel;
                            _currentPanel.RefreshPanelKey(IsChinese);
                        }
                        else
                        {
                            _currentPanel = _uppercasePanel;
                            _currentPanel.RefreshPanelKey(IsChinese);
                        }
                    }
                    else if (c == 7)
                    {
                        if (OnFullKeyboardClick != null)
                            OnFullKeyboardClick(c);
                    }
                    // Every function-key code, handled or not, repaints the current panel straight
                    // onto the control, while character keys leave the display alone.
                    Graphics g = this.CreateGraphics();
                    _currentPanel.OnPaint(g, Selected, _selectedRowIndex, _selectedColumnIndex);
                    g.Dispose();
                }
            }
        }

        /// <summary>
        /// Drawing into a bitmap first and copying it in one call keeps partial frames off the
        /// screen. The selection state and indices are passed so the panel can draw the arrow-key
        /// cursor.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Bitmap bitmap = new Bitmap(Width, Height);
            Graphics bg = Graphics.FromImage(bitmap);
            bg.Clear(this.BackColor);
            _currentPanel.OnPaint(bg, Selected, _selectedRowIndex, _selectedColumnIndex);
            g.DrawImage(bitmap, 0, 0);

            bg.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint clears and covers the whole area itself, and the default
        /// erase would add a separate background pass.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released here as well, since it may still be running if the control is
            // disposed while a key is held.
            if (_holdingTimer != null)
            {
                _holdingTimer.Enabled = false;
                _holdingTimer.Dispose();
                _holdingTimer = null;
            }
            base.Dispose(disposing);
        }
        private int _selectedRowIndex = 0;
        private int _selectedColumnIndex = 0;
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                // A change of selection restarts navigation at row 0, column 0.
                if (base.Selected != value)
                {
                    _selectedRowIndex=_selectedColumnIndex=0;
                    base.Selected = value;
                }
            }
        }
        /// <summary>
        /// Arrow keys move a row and column cursor over the four rows using _columns. A move that
        /// stays inside the keyboard marks the event handled and repaints. A move that leaves it
        /// resets the cursor to 0,0 and leaves the event unhandled, so the caller can pass the key
        /// on.
        /// </summary>
        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            int keycode;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    _selectedRowIndex--;
                    if (_selectedRowIndex >= 0 && _selectedRowIndex <= 3)
                    {
                        e.Handled = true;
                        // Moving to a shorter row clamps the column to that row's last key.
                        if (_selectedColumnIndex > _columns[_selectedRowIndex] - 1)
                            _selectedColumnIndex = _columns[_selectedRowIndex] - 1;
                        this.Refresh();
                    }
                    else
                        _selectedRowIndex = _selectedColumnIndex = 0;
                    break;
                case Keys.Down:
                    _selectedRowIndex++;
                    if (_selectedRowIndex >= 0 && _selectedRowIndex <= 3)
                    {
                        e.Handled = true;
                        // For example, moving down from row 2, column 8 into a 4-key last row
                        // lands on column 3.
                        if (_selectedColumnIndex > _columns[_selectedRowIndex] - 1)
                            _selectedColumnIndex = _columns[_selectedRowIndex] - 1;
                        this.Refresh();
                    }
                    else
                        _selectedRowIndex = _selectedColumnIndex = 0;
                    break;
                case Keys.Left:
                    _selectedColumnIndex--;
                    if (_selectedColumnIndex >= 0 && _selectedColumnIndex <= _columns[_selectedRowIndex] - 1)
                    {
                        e.Handled = true;
                        this.Refresh();
                    }
                    else if (_selectedColumnIndex < 0 && _selectedRowIndex - 1 >= 0)
                    {
                        // Left from column 0 wraps to the last key of the row above; from row 0 it
                        // resets instead.
                        e.Handled = true;
                        _selectedRowIndex--;
                        _selectedColumnIndex = _columns[_selectedRowIndex] - 1;
                        this.Refresh();
                    }
                    else
                        _selectedRowIndex = _selectedColumnIndex = 0;
                    break;
                case Keys.Right:
                    _selectedColumnIndex++;
                    if (_selectedColumnIndex >= 0 && _selectedColumnIndex <= _columns[_selectedRowIndex] - 1)
                    {
                        e.Handled = true;
                        this.Refresh();
                    }
                    else if (_selectedColumnIndex > _columns[_selectedRowIndex] - 1 && _selectedRowIndex + 1 <= 3)
                    {
                        // Right past the last key wraps to column 0 of the next row, so row 0,
                        // column 9 goes to row 1, column 0; past the end of row 3 it resets.
                        e.Handled = true;
                        _selectedRowIndex++;
                        _selectedColumnIndex = 0;
                        this.Refresh();
                    }
                    else
                        _selectedRowIndex = _selectedColumnIndex = 0;
                    break;
                case Keys.Enter:
                    // Enter presses the key under the cursor through the same OnBtnClick path as a
                    // touch.
                    if (_selectedRowIndex >= 0 && _selectedRowIndex <= 3 && _selectedColumnIndex >= 0 && _selectedColumnIndex <= _columns[_selectedRowIndex] - 1)
                    {
                        e.Handled = true;
                        keycode = _currentPanel.GetSelectedKeycode(_selectedRowIndex, _selectedColumnIndex);
                        OnBtnClick(keycode);
                    }
                    break;
                default:
                    break;
            }
            return e.Handled;
        }
    }
}
