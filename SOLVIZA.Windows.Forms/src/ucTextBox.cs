/*
 * Holds a text and a caret, and edits them one keypad key at a time. InputChar decides for each
 * key whether to insert, delete, clear or move the caret. It routes every change through
 * InsertText, ClearText or BackspaceText, and each of those runs inside ReDrawCaret. ReDrawCaret
 * compares the text before and after the change, repaints, and raises TextChanged only when the
 * text differs. In Text style any key is typed as text. In other styles the key is read as a
 * numeric-pad command: a key containing a digit, a decimal point, an exponent, a sign, Clear, Back
 * or a caret move. OnPaint draws everything into a bitmap, including the selection highlight and a
 * caret measured back from the right edge.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 编辑框: a text box filled by a keypad through InputChar, with a caret after the character
    /// at InputIndex (-1: before the first). While TextSelected, the next input replaces the whole
    /// text. SetError shows the text in the error colour until it changes.
    /// </summary>
    public class ucTextBox : ucBaseControl
    {
        /// <summary>
        /// The code that ReDrawCaret runs before it repaints; it sets the text and inputIndex
        /// directly.
        /// </summary>
        public delegate void DrawCaretDelegate();

        private bool error = false;
        private bool isTextSelected = false;
        /// <summary>
        /// Raw caret position. It can fall outside the text after the text shrinks, so every read
        /// goes through InputIndex, which clamps it. -1 puts the caret before the first character.
        /// </summary>
        protected int inputIndex = -1;
        /// <summary>
        /// Border colour used while Selected, in place of BorderColor; set by SetSelectedFeatures.
        /// </summary>
        private Color selectedBorderColor = Color.LightSkyBlue;

        public ucTextBox()
        {
            BackColor = ThemesManager.Theme.TextBoxBackColor;
            ForeColor = ThemesManager.Theme.TextBoxForeColor;
            BorderColor = Color.FromArgb(93, 120, 151);
            Font = new Font("Arial", 24, FontStyle.Regular);
        }

        public Color BorderColor { get; set; }
        public bool Border { get; set; } = true;
        public bool DashBorder { get; set; }
        /// <summary>Shows the delete mark at the right.</summary>
        public bool DelectEnble { get; set; } = true;
        public bool HotTrack { get; set; }
        public int OverrideCornerRadius { get; set; }
        public int MaxLength { get; set; } = 20;
        public bool MultiLine { get; set; }
        public TextStyle Style { get; set; }
        public BoxStyle BoxStyle { get; set; }

        private bool active = false;
        public bool Active
        {
            get { return active; }
            set
            {
                // Repaints only on a real change, because the caret is drawn while Active.
                if (active == value) return;
                active = value;
                Refresh();
            }
        }

        public event EventHandler TextChanged;

        public override string Text
        {
            get { return text ?? string.Empty; }
            set
            {
                // An equal text returns early, so TextChanged is not raised and the caret stays
                // where it is.
                if (string.Equals(text, value))
                    return;
                TextNotRefresh = value;
                // The caret goes to the end: for "123", inputIndex becomes 2, after the last
                // character.
                inputIndex = Text.Length - 1;
                Refresh();
                // Raised here directly rather than through ReDrawCaret, so it fires once for each
                // new text set through this property.
                if (TextChanged != null)
                    TextChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Sets the text without repainting; clears the selection and the error.</summary>
        internal string TextNotRefresh
        {
            get { return Text; }
            set
            {
                // Any text change, typed or set, ends the whole-text selection and the error
                // colour.
                isTextSelected = false;
                error = false;
                text = value ?? string.Empty;
            }
        }

        public virtual bool TextSelected
        {
            get { return isTextSelected; }
            set
            {
                isTextSelected = value;
                // Repaints even when the value is unchanged, because the highlight depends on it.
                Refresh();
            }
        }

        /// <summary>The index of the character before the caret, -1 to Text.Length - 1.</summary>
        public int InputIndex
        {
            // Clamps on each read: with Text "12" and inputIndex 5 it returns 1; with an empty
            // text it returns -1.
            get { return Math.Max(-1, Math.Min(inputIndex, Text.Length - 1)); }
            // Goes through ReDrawCaret so the caret is repainted; the text is unchanged, so no
            // TextChanged follows.
            set { ReDrawCaret(delegate { inputIndex = Math.Max(-1, Math.Min(value, Text.Length - 1)); }); }
        }

        public void SetError()
        {
            // The text stays red until ClearError or the next text change, because TextNotRefresh
            // clears the flag.
            error = true;
            Refresh();
        }

        public void ClearError()
        {
            error = false;
            Refresh();
        }

        /// <summary>Selectable by the cursor keys, drawn with a border of its own colours.</summary>
        public void SetSelectedFeatures(Color unselectedBorderColor, Color selectedBorderColor)
        {
            BorderColor = unselectedBorderColor;
            this.selectedBorderColor = selectedBorderColor;
        }

        /// <summary>One key of a keypad: a character, or a command of the numeric pad.</summary>
        public void InputChar(string value)
        {
            if (value == null)
                return;
            // A line break does not clear a selection, so pressing Enter keeps the selected text.
            bool newLine = value == "\r" || value == "\n" || value == "\r\n" || value == "\n\r";
            if (BoxStyle == BoxStyle.Text)
            {
                // Character 8 is the backspace control character. With a selection, it clears the
                // whole text instead of one character.
                if ((value.Length == 1 && value[0] == (char)8) || string.Equals(value, "Back", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (TextSelected) ClearText();
                    else BackspaceText();
                }
                else
                {
                    if (TextSelected && !newLine) ClearText();
                    // The limit counts the whole key: with MaxLength 20, 19 characters and the key
                    // "ab", 21 exceeds 20, so only the sound plays. Line breaks count too and are
                    // inserted as text.
                    if (Text.Length + value.Length <= MaxLength)
                        InsertText(value);
                    else
                        Utils.TouchingSound();
                }
                return;
            }

            bool left = string.Equals(value, "Left", StringComparison.CurrentCultureIgnoreCase);
            bool right = string.Equals(value, "Right", StringComparison.CurrentCultureIgnoreCase);
            // Caret moves and line breaks keep the selection; any other key first replaces it with
            // empty text. A following Back then finds the text empty and does nothing.
            if (TextSelected && !newLine && !left && !right)
                ClearText();
            // Matches any key that contains a digit, and such a key is inserted as it stands.
            if (Regex.IsMatch(value, @"\d"))
            {
                // No digit may go before a leading minus: with "-5" and the caret at -1, the key
                // only sounds. When the text is already at MaxLength, the digit is dropped without
                // a sound.
                if (Text.Length > 0 && Text[0] == '-' && InputIndex == -1)
                    Utils.TouchingSound();
                else if (Text.Length < MaxLength)
                    InsertText(value);
            }
            else if (string.Equals(value, "Clear", StringComparison.CurrentCultureIgnoreCase))
                ClearText();
            else if (string.Equals(value, "Back", StringComparison.CurrentCultureIgnoreCase))
            {
                if (Text.Length > 0)
                    BackspaceText();
            }
            else if (value == ".")
            {
                int exponent = Text.IndexOf('E');
                // One decimal point at most, and only before the exponent. With "12E3" and the
                // caret after '3', InputIndex 3 is at least exponent 2, so the point is refused.
                // With the caret after '2' (InputIndex 1), it gives "12.E3".
                if (Text.IndexOf('.') == -1 && !(exponent >= 0 && InputIndex >= exponent))
                    InsertText(".");
            }
            else if (string.Equals(value, "+/-", StringComparison.CurrentCultureIgnoreCase))
                InsertText("-");
            else if (left)
                ReDrawCaret(delegate { inputIndex = Math.Max(-1, InputIndex - 1); });
            else if (right)
                ReDrawCaret(delegate { inputIndex = Math.Min(Text.Length - 1, InputIndex + 1); });
            else if (string.Equals(value, "Exp", StringComparison.CurrentCultureIgnoreCase))
            {
                // The exponent mark is allowed only once, and only while the text has no decimal
                // point.
                if (Text.IndexOf('E') == -1 && Text.IndexOf('.') == -1)
                    InsertText("E");
            }
        }

        public void InsertText(string value)
        {
            ReDrawCaret(delegate
            {
                // Inserts after the character before the caret, then moves the caret to the end of
                // what was inserted: "12" with InputIndex 0 and "5" gives "152" with inputIndex 1.
                int index = InputIndex;
                TextNotRefresh = Text.Insert(index + 1, value);
                inputIndex = index + value.Length;
            });
        }

        public void ClearText()
        {
            ReDrawCaret(delegate
            {
                TextNotRefresh = string.Empty;
                inputIndex = -1;
            });
        }

        public void BackspaceText()
        {
            ReDrawCaret(delegate
            {
                // A selection is removed whole, not one character at a time.
                if (TextSelected)
                {
                    TextNotRefresh = string.Empty;
                    inputIndex = -1;
                }
                else if (InputIndex >= 0)
                {
                    // Removes the character before the caret: "152" with InputIndex 1 gives "12"
                    // with inputIndex 0. At -1 nothing lies before the caret, so only the sound
                    // plays.
                    int index = InputIndex;
                    TextNotRefresh = Text.Remove(index, 1);
                    inputIndex = index - 1;
                }
                else
                    Utils.TouchingSound();
            });
        }

        /// <summary>Runs code that moves the caret or changes the text, then repaints (and tells of a new text).</summary>
        public void ReDrawCaret(DrawCaretDelegate code)
        {
            // Everything is handed to UIHelper.UIThread together with this control: reading the
            // old text, the change, the repaint and the event.
            XmasCE.OS.UIHelper.UIThread(this, delegate
            {
                // A snapshot for the comparison below, so caret-only moves raise no TextChanged.
                string before = Text;
                code();
                Refresh();
                if (TextChanged != null && Text != before)
                    TextChanged(this, EventArgs.Empty);
            });
        }

        private string ShownText
        {
            // Masked with one '*' per character, so the caret measurement in OnPaint uses the
            // masked widths.
            get { return Style == TextStyle.Password ? new string('*', Text.Length) : Text; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws into an off-screen bitmap and copies it once. The bitmap is at least 1×1, so a
            // zero-size control still gets a valid bitmap.
            using (Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // The area outside the box takes the parent's colour.
                    g.Clear(Parent != null ? Parent.BackColor : BackColor);
                    Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
                    using (Brush back = new SolidBrush(Enabled ? BackColor : Color.FromArgb(113, 113, 113)))
                        g.FillRectangle(back, rect);
                    // A Selected control gets a border even with Border off.
                    if (Border || Selected)
                        using (Pen pen = new Pen(Selected ? selectedBorderColor : BorderColor, 2))
                        {
                            if (DashBorder) pen.DashStyle = DashStyle.Dash;
                            g.DrawRectangle(pen, 1, 1, Width - 2, Height - 2);
                        }

                    string shown = ShownText;
                    // Single-line text is right-aligned, and both the selection box and the caret
                    // position are measured from the right edge.
                    TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter
                        | (MultiLine ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.Right);
                    Rectangle textRect = new Rectangle(8, 4, Width - 16, Height - 8);
                    Color color = error ? Color.Red : ForeColor;
                    // The highlight draws white text on a dark box, which overrides the error red.
                    if (TextSelected && shown.Length > 0)
                    {
                        Size size = TextRenderer.MeasureText(g, shown, Font, textRect.Size, flags);
                        // In single-line mode, the box is sized to the measured text and aligned
                        // right and centred vertically. In multi-line mode, it covers the whole
                        // text area.
                        Rectangle selection = MultiLine ? textRect
                            : new Rectangle(textRect.Right - size.Width, textRect.Top + (textRect.Height - size.Height) / 2, size.Width, size.Height);
                        using (Brush brush = new SolidBrush(Color.FromArgb(52, 62, 76)))
                            g.FillRectangle(brush, selection);
                        color = Color.White;
                    }
                    TextRenderer.DrawText(g, shown, Font, textRect, color, flags);

                    if (Active || Focused || Selected)
                    {
                        // The caret stands after the character at InputIndex.
                        string tail = shown.Substring(InputIndex + 1);
                        // The caret's x is the right edge minus the width of the text after the
                        // caret: with textRect.Right 192 and a tail 30 pixels wide, x is 162.
                        // InputIndex is clamped, so Substring starts between 0 and shown.Length.
                        int tailWidth = tail.Length == 0 ? 0 : TextRenderer.MeasureText(g, tail, Font, textRect.Size, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix).Width;
                        int x = textRect.Right - tailWidth;
                        using (Pen caret = new Pen(ForeColor, 2))
                            g.DrawLine(caret, x, textRect.Top + 4, x, textRect.Bottom - 4);
                    }
                }
                e.Graphics.DrawImage(bitmap, 0, 0);
            }
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole control from its bitmap; erasing first would
        /// only add a flash.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
