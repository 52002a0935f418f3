/*
 * Draws a numeric touch keypad from the key layout of a ucNumericKeyPanel and turns presses into
 * events. Mouse down and up pass the pointer position to the panel. On release, the code the panel
 * returns is unpacked into a character, which raises either OnPadEnter or OnPadKeyPressed with a
 * label and a Keys value. Setting IsScientificNum or Style rebuilds the panel and works out again
 * which keys are enabled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms.Keyboard;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// value is the text from KeyText and key is the matching Keys value from KeyOf.
    /// </summary>
    public delegate void OnKeyboardClickEventHander(string value, Keys key);
    public delegate void OnPadEnterEventHandler(object sender, EventArgs e);

    /// <summary>
    /// 数字键盘: the keys of ucNumericKeyPanel (digits, ".", "+/-", back, enter, and "Exp" on the
    /// scientific pad), each drawn with its label. A key raises OnPadKeyPressed with the text a
    /// ucTextBox takes in InputChar ("0".."9", ".", "+/-", "Exp", "Back"); enter raises OnPadEnter.
    /// </summary>
    public class ucNumericKeyPad : ucBaseControl
    {
        private ucKeyPanel panel;
        private bool isScientificNum = false;
        private TextStyle style = TextStyle.Decimal;

        public event OnKeyboardClickEventHander OnPadKeyPressed;
        public event OnPadEnterEventHandler OnPadEnter;

        public ucNumericKeyPad()
        {
            BackColor = ThemesManager.Theme.BackColor;
            ForeColor = ThemesManager.Theme.TextButtonForeClr;
            Font = new Font("Arial", 24, FontStyle.Bold);
            CreatePanel();
        }

        /// <summary>Adds the exponent key.</summary>
        public bool IsScientificNum
        {
            get { return isScientificNum; }
            set
            {
                isScientificNum = value;
                CreatePanel();
            }
        }

        /// <summary>An integer pad has no decimal point; a password pad no sign.</summary>
        public TextStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                CreatePanel();
            }
        }

        private void CreatePanel()
        {
            Bitmap normal = new Bitmap(480, 350), active = new Bitmap(480, 350);
            // Replacing the panel also replaces its ActiveKeyButton, so a key highlighted in the
            // old panel is no longer drawn as active.
            panel = new ucNumericKeyPanel(isScientificNum, false, normal, active);
            foreach (var row in panel.KeyButtons.Values)
                foreach (ucKeyButton key in row)
                    key.Enable = !(key.KeyChar == '.' && (style == TextStyle.Integer || style == TextStyle.Password))
                        && !(key.KeyChar == '\u0015' && (style == TextStyle.UnsignedDecimal || style == TextStyle.Password));
            Invalidate();
        }

        /// <summary>The text of a key on the pad and to the text box.</summary>
        private static string KeyText(char c)
        {
            switch (c)
            {
                case '\b': return "Back";
                case '\r': return "Enter";
                case '\u0015': return "+/-";
                case '\u0016': return "Exp";
                default: return c.ToString();
            }
        }

        private static Keys KeyOf(char c)
        {
            // Digits map by offset, so '7' gives Keys.D0 + 7, which is Keys.D7.
            if (c >= '0' && c <= '9')
                return Keys.D0 + (c - '0');
            switch (c)
            {
                case '\b': return Keys.Back;
                case '\r': return Keys.Enter;
                case '.': return Keys.Decimal;
                case '\u0015': return Keys.Subtract;
                // Every character not listed above, the Exp key included, reports Keys.E.
                default: return Keys.E;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Locked || !Enabled)
                return;
            // The panel is given the position to hit-test, and Invalidate repaints so that the
            // highlight drawn from ActiveKeyButton follows it.
            using (Graphics g = CreateGraphics())
                panel.OnMouseDown(g, e.X, e.Y);
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Locked || !Enabled)
                return;
            int keycode;
            using (Graphics g = CreateGraphics())
                keycode = panel.OnMouseUp(g, e.X, e.Y);
            Invalidate();
            base.OnMouseUp(e);
            // A code of 0 raises no event and plays no sound.
            if (keycode == 0)
                return;
            // The key code packs the key type and the character, as ucKeyPanel.OnMouseUp does.
            byte[] cs = BitConverter.GetBytes(keycode);
            // The character is rebuilt from the two upper bytes of the code, taken in swapped
            // order.
            char c = BitConverter.ToChar(new byte[2] { cs[3], cs[2] }, 0);
            Utils.TouchingSound();
            // Enter goes only to OnPadEnter, never to OnPadKeyPressed, so its "Enter" label is
            // used only for drawing.
            if (c == '\r')
            {
                if (OnPadEnter != null)
                    OnPadEnter(this, EventArgs.Empty);
            }
            else if (OnPadKeyPressed != null)
                OnPadKeyPressed(KeyText(c), KeyOf(c));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Keys are drawn into an off-screen bitmap and copied to the screen in one step;
            // Math.Max keeps the bitmap at least 1 by 1, because a zero-sized bitmap cannot be
            // created.
            using (Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(BackColor);
                    // One flag per possible char value marks the keys already painted, so the
                    // first key met with a given KeyChar decides which rectangle is used.
                    bool[] drawn = new bool[char.MaxValue + 1];
                    foreach (var row in panel.KeyButtons.Values)
                        foreach (ucKeyButton key in row)
                        {
                            // A tall key stands in two rows: it is drawn once.
                            if (drawn[key.KeyChar])
                                continue;
                            drawn[key.KeyChar] = true;
                            Rectangle r = key.DestinateRec;
                            // Only the key the panel reports as active gets the pressed colour.
                            Color back = key == panel.ActiveKeyButton ? ThemesManager.Theme.ButtonActivedBackClr : ThemesManager.Theme.ButtonBackClr;
                            Native.RoundRect(g, DashStyle.Solid, 1, ThemesManager.Theme.ButtonBorderClr, back, r, 16, 16);
                            // Disabled keys keep their frame, but their label is drawn in the
                            // theme's disabled text colour.
                            GraphicsHelper.DrawString(g, KeyText(key.KeyChar), Font, key.Enable ? ForeColor : ThemesManager.Theme.DisabledTextClr, r, Alignment.MiddleCenter, true);
                        }
                }
                e.Graphics.DrawImage(bitmap, 0, 0);
            }
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole client area with the bitmap, so erasing
        /// first would only add flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
