/*
 * Implements a touch-oriented text box that paints itself and keeps its own caret index instead of
 * relying on a native edit control. Keypad input arrives as strings through InputChar, either
 * directly or from ProcessKeyUp via TranslateKeyCode, and is routed to InsertText, ClearText or
 * BackspaceText. Each edit runs inside ReDrawCaret, which hides and destroys the native caret,
 * applies the change, places a new caret through DrawCaret and refreshes. OnPaint draws text,
 * bottom border strip and delete glyph into an off-screen bitmap, and stores textHead and textTop
 * for the caret and mouse hit-testing. Mouse presses map coordinates to a caret index, and
 * pressing then releasing over the right-hand delete glyph clears the text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using System.Text.RegularExpressions;
using System.Windows.Forms;

using XmasCE.OS;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Windows.Drawing;
using SDCModule;
using SOLVIZA.Resources;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// Signature for a check that receives the typed character, the current box text and whether
    /// that text is selected, and answers with a bool.
    /// </summary>
    public delegate bool SDCTextEditBoxIsInputValidEventHandler(Char key, string editBoxText, bool isEditBoxTextSelected);

    /// <summary>
    /// Caret convention used throughout: the index names the character to the left of the caret, so
    /// -1 means before the first character and Text.Length - 1 means after the last.
    /// </summary>
    public class SDCTextBox : ucBaseControl
    {

        /// <summary>
        /// Container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base control
        /// release its own resources.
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
        /// Applies a designer default size of 442 x 160 inside a suspended layout;
        /// ResumeLayout(false) does not force an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new System.Drawing.Size(442, 160);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// These colours are static, so they are shared by every SDCTextBox; the BorderColor setter
        /// writes _borderColor and thereby changes the normal border colour of all instances at
        /// once.
        /// </summary>
        static Color _borderColor = Color.FromArgb(93, 120, 151);//背景边框颜色
        static Color FocusedBorderColor = Color.FromArgb(0, 91, 192);//激活状态时背景边框颜色
        static Color SelectedForeColor = Color.FromArgb(255, 255, 255);//文本被选中时文本颜色
        static Color SelectedBackColor = Color.FromArgb(52, 62, 76);//文本被选中时矩形框颜色
        static Color  DisenableBackColor = Color.FromArgb(113, 113, 113);//禁用时背景边框颜色
        /// <summary>
        /// Draw caret delegate
        /// </summary>
        public delegate void DrawCaretDelegate();
        /// <summary>
        /// 边框显示
        /// </summary>
        private bool _border = true;//编辑框的边框显示
        /// <summary>
        /// Delete-glyph state: DelectTapped is true between a press on the glyph and the matching
        /// release, and _DelectWidth is the right-hand space that OnPaint subtracts when computing
        /// textHead.
        /// </summary>
        private bool  delectEnble = true;
        protected Image Delect = ImagesManager.Control.Delete;
        protected Image Delect_Active = ImagesManager.Control.DeleteActive;
        protected bool DelectTapped = false;
        protected int _DelectWidth = 0;
        /// <summary>
        /// Border color.
        /// </summary>
        public Color BorderColor
        {
            // Write-only, and it writes the shared static field, not a per-instance value.
            set
            {
                _borderColor = value;
            }
        }

        public bool Border
        {
            get
            {
                return _border;
            }
            set
            {
                _border = value;
            }
        }

        public bool DelectEnble
        {
            get { return delectEnble; }
            // Enabling reserves the glyph width plus a 10 px margin; disabling keeps only the 10
            // px margin. The constructor sets _DelectWidth to the bare glyph width, so the margin
            // appears only after this setter runs.
            set {
                delectEnble=value;
                if(delectEnble)  _DelectWidth = Delect.Width+10;
                else
                {
                    _DelectWidth = 10;
                }
            }
        }

        // Text changed event.
        private EventHandler TextChangedEvent = null;

        /// <summary>
        /// Backed by a private delegate that is invoked only from the Text setter when the value
        /// actually changes; edits made through TextNotRefresh by the keypad helpers do not pass
        /// through that setter, so they raise no event.
        /// </summary>
        public event EventHandler TextChanged
        {
            add
            {
                TextChangedEvent += (value);
            }
            remove
            {
                TextChangedEvent -= (value);
            }
        }

        private bool _dashBorder = false;
        /// <summary>
        /// Dash border.
        /// </summary>
        public bool DashBorder
        {
            get { return _dashBorder; }
            set { _dashBorder = value; }
        }

        /// <summary>
        /// Designer serialization hook: the value is written out only when it differs from its
        /// default, here when the dashed border is on.
        /// </summary>
        private bool ShouldSerializeDashBorder()
        {
            return _dashBorder;
        }

        /// <summary>
        /// OnPaint subtracts this from the bottom when placing single-line text: y = Height -
        /// textImageHeight - decimalLength - 1, e.g. Height 40, image 24, decimalLength 2 gives y =
        /// 13.
        /// </summary>
        private int decimalLength = 2;
        /// <summary>
        /// Decimal length.
        /// </summary>
        public int DecimalLength
        {
            get { return decimalLength; }
            set { decimalLength = value; }
        }

        private bool ShouldSerializeDecimalLength()
        {
            return (decimalLength != 2);
        }

        private bool passwordProtected = false;
        /// <summary>
        /// Is password.
        /// </summary>
        public bool IsPassword
        {
            get { return passwordProtected; }
            set { passwordProtected = value; }
        }

        /// <summary>
        /// Checked in InputChar: in Text style an insert is allowed while Text.Length +
        /// value.Length &lt;= MaxLength (19 + "ab" = 21 &gt; 20 is refused with a sound), and in
        /// Numberic style a digit is inserted only while Text.Length &lt; MaxLength.
        /// </summary>
        private int maxLength = 20;

        /// <summary>
        /// Max length.
        /// </summary>
        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; }
        }

        private bool ShouldSerializeMaxLength()
        {
            return (maxLength != 20);
        }

        private bool _isShowCaret = true;
        /// <summary>
        /// Is show caret.显示Caret（光标）
        /// </summary>
        public bool IsShowCaret
        {
            get
            {
                return _isShowCaret;
            }
            set
            {
                // DrawCaret creates a caret only when this flag is set and the control has focus;
                // the refresh repaints with the new setting.
                _isShowCaret = value;
                this.Refresh();
            }
        }

        private bool ShouldSerializeIsShowCaret()
        {
            return !_isShowCaret;
        }

        private bool ShouldSerializeBorder()
        {
            return !Border;
        }

        /// <summary>
        /// 是否激活。
        /// 激活时，边框颜色为状态颜色；
        /// 非激活时，边框颜色为控件设定的颜色。
         /// </summary>
        private bool active= false;

        /// <summary>
        /// Set true on mouse down and false on mouse up or click; OnPaint uses it, together with
        /// Focused, to pick the focus border colour. Repaints only when the value really changes.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                if (active != value)
                {
                    active = value;
                    this.Refresh();
                }
            }
        }

        public override string Text
        {
            get
            {
                // Normalises a null base text to empty so the many Text.Length uses in this class
                // never see null.
                if (base.Text == null)
                {
                    base.Text = String.Empty;
                }

                return base.Text;
            }
            set
            {
                // Work happens only for a different value. The caret index read before the change
                // is compared with the index read after, because the InputIndex getter clamps it
                // to the new length. Example: caret 4 in "12345", new text "12": getter clamps to
                // 1, differs, so the caret is redrawn and set to Length, which the setter clamps
                // to 1, the end; empty text gives -1.
                if (!string.Equals(base.Text, value))
                {
                    //如果控件的值发生改变，清空控件，并重绘
                    int tmp = InputIndex;
                    // Selection and error colouring are dropped so the new value paints in the
                    // normal foreground colour.
                    isTextSelected = false;
                    error = false;
                    base.Text = value;
                    if (tmp != InputIndex)
                    {
                        ReDrawCaret(
                            () =>
                            {
                               InputIndex = this.Text.Length > 0 ? this.Text.Length : -1;
                            });
                    }
                    if (TextChangedEvent != null)
                    {
                        //激活TextChange时间
                        TextChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        private bool ShouldSerializeText()
        {
            return !string.IsNullOrEmpty(this.Text);
        }
        /// <summary>
        /// 文本属性（不刷新）
        /// </summary>
        internal string TextNotRefresh
        {
            get
            {
                return base.Text;
            }
            set
            {
                isTextSelected = false;
                error = false;
                text = value;
            }
        }

        /// <summary>
        /// 是否显示错误颜色
        /// </summary>
        private bool error = false;

        /// <summary>
        /// 错误内容的颜色
        /// </summary>
        public void SetError()
        {
            // OnPaint checks the error flag after the selection flag, so the theme's error text
            // colour wins over the selected colour. The flag is cleared by ClearError, by a Text
            // change and by TextNotRefresh.
            error = true;
            this.Refresh();
        }

        /// <summary>
        /// 清除错误内容的颜色。使用默认的颜色
        /// </summary>
        public void ClearError()
        {
            error = false;
            this.Refresh();
        }

        /// <summary>
        /// 文本是否被选中
        /// </summary>
        private bool isTextSelected = false;

        /// <summary>
        /// When true, single-line text paints white on a dark rectangle, and the next typed value
        /// in InputChar replaces the whole text via ClearText. A mouse press clears it, and the
        /// Right key in ProcessKeyUp toggles it.
        /// </summary>
        public virtual bool TextSelected
        {
            get { return isTextSelected; }
            set
            {
                isTextSelected = value;
                this.Refresh();
            }
        }

        private bool ShouldSerializeTextSelected()
        {
            return isTextSelected;
        }

        /// <summary>
        /// 多行
        /// </summary>
        private bool multiLine = false;

        /// <summary>
        /// Switches painting, mouse hit-testing and caret placement to the wrapped layout produced
        /// by GetMultiText.
        /// </summary>
        public bool MultiLine
        {
            get { return multiLine; }
            set
            {
                multiLine = value;
            }
        }

        private bool ShouldSerializeMultiLine()
        {
            return multiLine;
        }


        /// <summary>
        /// 数据类型
        /// </summary>
        private SDCTextType textStyle = SDCTextType.Integer;

        public SDCTextType Style
        {
            get { return textStyle; }
            set
            {
                textStyle = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Serialization.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeStyle()
        {
            return textStyle != SDCTextType.Integer;
        }

        /// <summary>
        /// 输入框不同状态时不同样式
        /// </summary>
        private BoxStyle boxStyle = BoxStyle.Numberic;

        /// <summary>
        /// Chooses the InputChar branch: Text accepts arbitrary strings, Numberic accepts digits
        /// and named keys; any other value makes InputChar ignore the input.
        /// </summary>
        public BoxStyle BoxStyle
        {
            get { return boxStyle; }
            set
            {
                if (boxStyle != value)
                {
                    boxStyle = value;
                    this.Refresh();
                }
            }
        }
        /// <summary>
        /// Serialization.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBoxStyle()
        {
            return boxStyle != BoxStyle.Numberic;
        }

        /// <summary>
        /// 输入框中光标所停留的位置
        /// </summary>
        private int inputIndex = -2;  //光标停留位置，为-1表示光标的位置在刚开始的地方，如果=Text的长度表示在最后一个位置。

        // 光标的高度和顶端坐标
        private float caretHeght = 0f;
        /// <summary>
        /// Recomputed by the Font setter as a vertically centred offset, then overwritten by
        /// OnPaint to Height minus the text height whenever text is present; the single-line caret
        /// is positioned at this y.
        /// </summary>
        private int caretTop = 0;

        /// <summary>
        /// 输入框中光标所停留的位置
        /// </summary>
        public int InputIndex
        {
            get
            {
                // Clamps a stored index that is out of range, including the initial -2, to the
                // last position and writes it back. Example: "123" with inputIndex -2 yields 2,
                // the end; empty text yields -1.
                if (inputIndex < -1 || inputIndex > this.Text.Length - 1)
                    inputIndex = this.Text.Length - 1;
                return inputIndex;
            }
            set
            {
                // Out-of-range requests are clamped rather than rejected: with "123", 5 becomes 2
                // and -3 becomes -1. The assignment goes through ReDrawCaret, so every set
                // recreates the caret and repaints; the editing helpers write the field directly,
                // so no nested redraw happens there.
                int newIndex = inputIndex;
                if (value >= -1 && value < this.Text.Length)
                    newIndex = value;
                else if (value < -1)
                    newIndex = -1;
                else
                    newIndex = this.Text.Length - 1;
               
                ReDrawCaret(delegate { inputIndex = newIndex; });
            }
        }

        public override Font Font
        {
                get
                {
                    return base.Font;
                }
                set
                {
                    // Caret height is taken from the measured height of "A" and centred: Height 40
                    // with a 19 px caret gives (int)(21) / 2 = 10.
                    base.Font = value;
                    if (value != null)
                    {
                        Graphics gImage = this.CreateGraphics();
                        // 计算光标的高度和起始坐标
                        caretHeght = gImage.MeasureString("A", value).Height;
                        caretTop = (int)(this.Height - caretHeght) / 2;
                        base.Font = value;
                        gImage.Dispose();
                    }
                }
            }

        public Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                // Declared as a new member rather than an override, so only assignments made
                // through an SDCTextBox reference pick a font. Height >= 55 gives 28 pt, >= 45
                // gives 22, >= 35 gives 16, otherwise 12; a height of 50 gives 22. Assigning Font
                // then recomputes the caret metrics.
                base.Size=value;
                float fontSize = 12;
                if (this.Height >= 55) fontSize = 28;
                else if (this.Height >= 45) fontSize = 22;
                else if (this.Height >= 35) fontSize = 16;

                this.Font = new Font("Bitstream Vera Sans Mono", fontSize);//起始欲输入文字

            }
        }

        // string alignment.
        public StringAlignment Alignment = StringAlignment.Near;

        /// <summary>
        ///  Mouse is down ?
        /// </summary>
        private bool _isMouseDowm = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SDCTextBox()
        {
           
            // Colours come from the current theme when the control is constructed.
            this.BackColor = ThemesManager.Theme.TextBoxBackColor;
            this.ForeColor = ThemesManager.Theme.TextBoxForeColor;


            _DelectWidth = Delect.Width;//默认需要删除键
            // Runs an empty edit through the caret redraw path; DrawCaret creates no caret unless
            // the control is focused, so this mainly triggers a refresh.
            ReDrawCaret(
                            () =>
                            {
                                
                            });
        }

        
        #region Event handle
        protected override void OnMouseDown(MouseEventArgs e)
        {// 鼠标按下事件
            // Ignored when disabled or locked. A press inside the rightmost Delect.Width pixels
            // marks the delete glyph as pressed so it repaints with the active image.
            if (this.Enabled && !this.Locked)
            {
                if (e.X > this.Width - Delect.Width && DelectEnble)
                {
                    DelectTapped = true;
                    this.Refresh();
                }
                if (TextSelected)
                    TextSelected = false;

                // Focus is taken before the caret index is set, because DrawCaret, reached through
                // the InputIndex setter, draws only for a focused control.
                this.Focus();
                _isMouseDowm = true;
                InputIndex = GetSelectedIndexFromPointX(e.X,e.Y); // 光标移到鼠标单击的位置
                Active = true; // 文本框显示为激活状态
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {// 鼠标弹起事件
            // Runs only if this control saw the matching press. A pending delete clears the text
            // only when the release is still over the glyph and inside the control's height, so
            // sliding off cancels it; toggling DelectTapped returns it to false.
            if (this.Enabled && !this.Locked && _isMouseDowm)
            {
                _isMouseDowm = false;
                Active = false;
                if (DelectTapped)
                {
                    if (e.X > this.Width - Delect.Width && e.Y < this.Height && e.Y > 0) this.Text = string.Empty;
                    DelectTapped = !DelectTapped;
                    this.Refresh();
                }
                else
                {
                    // Without a delete press, the caret follows the release point, which lets a
                    // drag end where the finger stops.
                    InputIndex = GetSelectedIndexFromPointX(e.X, e.Y); // 光标移到鼠标单击的位置
                }
                base.OnMouseUp(e);
            }
        }

        protected override void OnClick(EventArgs e)
        { // TextBox的单击事件触发时，文本框显示非激活状态
            // When not locked, plays the touch sound, drops the active state, then lets the base
            // raise Click.
            if (!Locked)
            {
                Utils.TouchingSound();
                Active = false;
                //开放操作
                base.OnClick(e);
            }
        }

        /// <summary>
        /// A double tap is handled exactly like a single click.
        /// </summary>
        protected override void OnDoubleTap(GestureEventArgs e)
        {
            OnClick(e);
        }

        private int GetSelectedIndexFromPointX(int x, int y)
        {
            int xInText = x;
            Graphics g = this.CreateGraphics();
            if (!this.MultiLine)
            {// 如果文本窗口不支持多行
                int index = CalculateSingleLineMinIndex(g, xInText,
                    this.Text, this.Font);
                g.Dispose();
                return index;
            }
            else
            {// 如果文本窗口支持多行
                float len = g.MeasureString("a", this.Font).Height;
                string multiText = GetMultiText(g, this.Text, this.Font, this.Width);
                string[] lines = multiText.Split(new char[] { '\n' });
                // Below the last line puts the caret at the end; above the text puts it after the
                // first character.
                if (y > lines.Length * len + textTop)
                {
                    g.Dispose();
                    return this.Text.Length - 1;
                }

                if (y < textTop)
                {
                    g.Dispose();
                    return 0;
                }

                int inputIdnex = 0;
                if (lines.Length <= 1)
                {
                    inputIdnex = CalculateSingleLineMinIndex(g, xInText,
                        this.Text, this.Font);
                }
                else
                {
                    int line = 0;
                    int befLength = 0;
                    for (int i = 0; i <= lines.Length; i++)
                    {
                        if (y >= i * len + textTop && y <= (i + 1) * len + textTop)
                        {
                            line = i;
                            break;
                        }
                        else if (y > i * len + textTop)
                        {
                            befLength += lines[i].Length;
                        }
                    }
                    int index = CalculateSingleLineMinIndex(g, xInText,
                        lines[line], this.Font);
                    inputIdnex = befLength + index;
                }
                g.Dispose();
                return inputIdnex;
            }
        }

        /// <summary>
        /// 计算单行的控件中鼠标点击位置处所对应的文本中的光标位置
        /// </summary>
        /// <param name="g">绘图对象</param>
        /// <param name="xInText">点击的X坐标</param>
        /// <param name="text">文本内容</param>
        /// <param name="font">字体</param>
        /// <returns>光标位置</returns>
        protected virtual int CalculateSingleLineMinIndex(Graphics g, float xInText, string text, Font font)
        {
            // Example: Width 200, active glyph 30, text 120 px wide. With Far alignment the blank
            // space left of the text is headPad = 200 - 30 - 120 = 50. With Near alignment it is 0
            // when the text fits; for 250 px of text it becomes 170 - 250 = -80, meaning the text
            // is shifted left and only its right end is visible.
            if (xInText <= 0)
                return 0;
            int w = this.Width; // 控件的宽度
            int headPad = this.Width;
            if (DelectEnble)
            {
               w = this.Width - Delect_Active.Width;
               headPad -= Delect_Active.Width;
            }
            int textLen = (int)g.MeasureString(text, font).Width;

            headPad -= textLen;
            // 计算空余宽度
            if (Alignment == StringAlignment.Near)
            {
                if (w >= textLen)
                    headPad = 0;
                else
                {
                    headPad = w - textLen;
                }
            }

            // The width of "w" sets the click tolerance; a click beyond the text end returns the
            // last index and one in the blank left area returns -1.
            int len = (int)g.MeasureString("w", font).Width;//点击范围  //取一个数作为对照，根据字体而定
            if (xInText >= headPad + g.MeasureString(text, font).Width)
            {
                return text.Length - 1;
            }
            if (xInText <= headPad)
            {
                return -1;
            }


            int inputIdx = -1;
            // Picks the first character whose right edge lies within half a "w" width of the click
            // (integer halving). With 10 px characters, "w" 12 px, tolerance 6 and headPad 0: x =
            // 23 hits edge 20, index 1; x = 15 hits edge 10 first, index 0. When no edge is close
            // enough, the result stays -1.
            for (int i = 0; i < text.Length; i++)
            {
                // 加上左端空白坐标才是实际的此字符的坐标
                float charIdxInText = g.MeasureString(text.Substring(0, i + 1), font).Width + headPad;
                if (Math.Abs(xInText - charIdxInText) < len / 2)
                {
                    inputIdx = i;
                    break;
                }
            }
            return inputIdx;
        }
        #endregion

        /// <summary>
        /// A double click is treated as a single click.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        { // 双击，作单击处理
            OnClick(e);
        }

        /// <summary>
        /// Everything is drawn into backImage and copied to the screen in one DrawImage; together
        /// with the empty OnPaintBackground this avoids visible intermediate states. Border colour
        /// precedence: focused or active, then disabled, then the configured colour.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        { // 文本框绘制

            Bitmap backImage = new Bitmap(this.Width, this.Height);
            Graphics gImage = Graphics.FromImage(backImage);
            Region rgn = new Region(this.ClientRectangle); // 重绘区
            
            gImage.Clip = rgn;
            int textWith = this.Width; // 控件可使用的宽度
            Color foreColor = this.ForeColor;
           
            // 绘制背景
            Color borderColor = Color.Empty; // 边框颜色
            if (this.Focused || Active)
                borderColor = FocusedBorderColor; // 激活状态的边框颜色
            else if (!this.Enabled)
            {
                borderColor = DisenableBackColor;
            }
            else
                borderColor = _borderColor; // 控件设定的边框颜色

            gImage.Clear(this.BackColor);

           
            int tryeWidth = this.Width;
             // 绘制控件中的文本
             if (this.Text.Length > 0)
                {
                SizeF mSize = gImage.MeasureString(this.Text, this.Font); // 字符串的宽度
               
                // Text sits at the bottom, so the caret top is set to Height minus the text height
                // to line up with it.
                caretTop = this.Height - (int)mSize.Height;
                if (isTextSelected)
                    foreColor = SelectedForeColor;
                if (error)
                    foreColor = ThemesManager.Theme.ErrorTextClr;

                // 计算光标的上下 左右的位置 
                // 计算控件可使用的宽度和高度 ：因为实际控件是贴在屏幕上的，绘图之后要先显示出来，
                // 而左右边距基本上可以。所以计算高度宽度的时候要在这里减上左右上下的边框的宽度，
                textWith -= (int)mSize.Width;

                // 定义绘图需要的变量         
                Font font = this.Font;
                bool fontDispose = false;
                string showText = this.Text;
                            
                Brush bsh = new SolidBrush(foreColor);
                if (multiLine)
                {
                    // textTop and textHead are stored here for DrawCaret and hit-testing; textHead
                    // right-aligns the unwrapped text width against the delete area with a 5 px
                    // gap.
                    textTop = (this.Height - (int)mSize.Height) / 2;
                    textHead = this.Width - (int)mSize.Width - _DelectWidth - 5;
                    
                    showText = GetMultiText(gImage, this.Text, this.Font, this.Width);
                    gImage.DrawString(showText, font, bsh, textHead, textTop);
                }
                else
                { 
    
                    if (this.IsPassword)
                    {
                        // Password mode draws one '*' per character and remeasures, so layout and
                        // clipping use the masked width.
                        showText = new string('*', this.Text.Length);
                        mSize = gImage.MeasureString(showText, this.Font);
                    }
                    textTop = (this.Height - (int)mSize.Height) /2;
                    textHead = this.Width - (int)mSize.Width - _DelectWidth - 5;                 
                   
                    // Text is rendered into its own bitmap 4 px larger than the measurement, with
                    // a 2 px inset, so the selection background covers just the text.
                    Bitmap imageTextOnly = new Bitmap((int)mSize.Width + 4, (int)mSize.Height + 4);

                    Graphics gDrawText = Graphics.FromImage(imageTextOnly);
                    if (isTextSelected)
                        gDrawText.Clear(SelectedBackColor);
                    else
                        gDrawText.Clear(this.BackColor);
                    gDrawText.DrawString(showText, font,
                                          bsh, 2, 2);

                    // When the text bitmap is wider than the control, copying starts at its right
                    // part so the end of the text stays visible: a 260 px image in a 200 px
                    // control is copied from x = 60.
                    Rectangle srcRect = new Rectangle(
                        imageTextOnly.Width > tryeWidth ? imageTextOnly.Width - tryeWidth : 0
                        , 0   //垂直坐标，左上角顶点
                       , tryeWidth    //长
                       , this.Height       //宽
                        );
                    if (Alignment == StringAlignment.Far)
                        gImage.DrawImage(imageTextOnly, textWith > 0 ? textWith : 0,
                            this.Height - imageTextOnly.Height - decimalLength - 1
                            , srcRect, GraphicsUnit.Pixel);
                    else
                    {
                        gImage.DrawImage(imageTextOnly, 0, 
                            this.Height - imageTextOnly.Height - decimalLength - 1
                            , srcRect, GraphicsUnit.Pixel);
                    }


                    gDrawText.Dispose();
                    imageTextOnly.Dispose();
                }
                bsh.Dispose();
                if (fontDispose)
                {
                    font.Dispose();
                    font = null;
                }
            }
            else
            {// 控件中没有文本，计算Y坐标以便画光标的坐标
                // With no text, only a reference letter is measured, to give the caret a vertical
                // position.
                SizeF mSize = gImage.MeasureString("X", this.Font);
                textTop = (this.Height - (int)mSize.Height) / 2;
            }

            // 把边框画在图片上
            if (Border)
            {
                Pen mPen = new Pen(borderColor);
                if (DashBorder)
                    mPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                // Despite the name, Border paints a filled strip: the rectangle starts 3 px above
                // the bottom and is clipped to the client area, so a 40 px control gets rows 37 to
                // 39 in the border colour.
                Brush brush = new SolidBrush(borderColor);
                gImage.FillRectangle(brush, new Rectangle(0, this.Height - 3, this.Width, this.Height));
                brush.Dispose();
                mPen.Dispose();
            }

             // 绘制删除按钮
            if (DelectEnble)
            {
                int delectX;
                int delectY;
                  // The glyph sits flush right and vertically centred; the pressed state swaps in
                  // the active image until the release.
                  if (DelectTapped)
                 {
                     delectX = this.Width - Delect_Active.Width;
                     delectY = (this.Height -  Delect_Active.Height) / 2;
                     GraphicsHelper.DrawImageWithDefaultColorKey(gImage, Delect_Active, delectX, delectY);
            
                  }
                  else
                  {
                      delectX = this.Width - Delect.Width;
                      delectY = (this.Height -  Delect.Height) / 2;
                      GraphicsHelper.DrawImageWithDefaultColorKey(gImage, Delect, delectX, delectY);
            
                  }
            }
            // A darkened copy replaces the buffer and the original bitmap is disposed.
            if (this.Weakened)
            {
                Bitmap b = backImage;
                // 变灰图片
                backImage = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(b);

                b.Dispose();
            }
            // The buffer, its Graphics and the clip region are created and disposed on every
            // paint.
            e.Graphics.DrawImage(backImage, 0, 0); // 把重画好的图片显示给控件
            gImage.Dispose();
            backImage.Dispose();
            rgn.Dispose();
        }

        #region 光标重绘
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // After a resize the caret goes to the end, since the setter clamps Length to Length -
            // 1, or to -1 for empty text.
            ReDrawCaret(
                            () =>
                            {
                                InputIndex = this.Text.Length > 0 ? this.Text.Length : -1;
                            });
        }

        /// <summary>
        /// Erasing is skipped because OnPaint clears and redraws the whole buffer itself; a
        /// separate erase would only add flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Don't do anything
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }
#endregion
        #region  Static Help function

        /// <summary>
        /// 此函数用于把文本绘制成多行文本
        /// </summary>
        /// <param name="gImage">绘图对象</param>
        /// <param name="txtValue">文本内容</param>
        /// <param name="font">绘制字体</param>
        /// <param name="width">控件宽度</param>
        /// <returns>绘制好的文本</returns>
        private static String GetMultiText(System.Drawing.Graphics gImage, String txtValue,
             System.Drawing.Font font, float width)
        {
            // Greedy wrap into width - 12 px. For each line it finds the first prefix that is too
            // wide and keeps the one before it. Example: 100 px available, 30 px characters,
            // "abcdefg": 4 characters measure 120, so "abc" is kept, then "def", and "g" remains,
            // giving "abc\ndef\ng". A single character wider than the space still forms a
            // one-character line, so the loop always advances; a one-character remainder is never
            // split.
            string retValue = txtValue;
            float textWith = width - 12; // 控件可使用的宽度
            string sValue = txtValue;
            List<string> lines = new List<string>();

            while (sValue.Length > 1 && gImage.MeasureString(sValue, font).Width > textWith)
            {
                int cut = 0;
                for (int i = 0; i < sValue.Length; i++)
                {
                    if (gImage.MeasureString(sValue.Substring(0, i + 1), font).Width > textWith)
                    {
                        cut = Math.Max(i - 1, 0);
                        break;
                    }
                }
                lines.Add(sValue.Substring(0, cut + 1));
                sValue = sValue.Remove(0, cut + 1);

            }
            if (lines.Count > 0)
            {
                retValue = string.Empty;
                foreach (var item in lines)
                {
                    retValue += item + '\n';
                }
                retValue += sValue;
            }
            else
            {
                retValue = sValue;
            }
            return retValue;
        }

        /// <summary>
        /// Written by OnPaint and read by DrawCaret and GetSelectedIndexFromPointX, so both follow
        /// the most recently painted layout; 6 is the value before the first paint.
        /// </summary>
        int textHead = 6;
        int textTop = 6;
        /// <summary>
        /// 绘制光标
        /// </summary>
        /// <param name="gImage">绘图对象</param>
        /// <param name="p">光标左边紧邻的字符串</param>
        /// <param name="font">绘图字体</param>
        private void DrawCaret(Graphics gImage, string p, Font font)
        {
            // Win32 allows one caret per thread, which is why ReDrawCaret destroys the old one
            // before this creates a 1 px wide caret of the measured height. endStr is the text to
            // the right of the caret.
            if (this.IsShowCaret && this.Focused)
            {
                int tryWidth = this.Width - 1; // 获取绘图时需要用的宽度
                #region 计算光标的上下 左右的位置
                // 计算光标的上下 左右的位置 
                string endStr = p.Substring(InputIndex + 1, text.Length - InputIndex - 1);
                if (!MultiLine)
                {
                    string fullText = text;
                    int fullLen = (int)gImage.MeasureString(fullText, font).Width;
                    SizeF endStrSize = gImage.MeasureString(endStr, font);
                    int x;
                    // Single-line x is measured back from the right edge by the width of the text
                    // after the caret. For Near alignment with narrow text, tryWidth 199, full
                    // text 80 and text after the caret 30: x = 80 - 199 - 30 = -149, so the caret
                    // lands at 50, the width before the caret. For Far alignment it lands at 199 -
                    // 30 = 169.
                    if (Alignment == StringAlignment.Near && fullLen < tryWidth)
                        x = (int)(fullLen - tryWidth - endStrSize.Width);
                    else
                    {
                        x = (int)(-endStrSize.Width);
                    }
                    Native.CreateCaret(this.Handle, 0, 1, (int)caretHeght);
                    Native.SetCaretPos(tryWidth + (x > 0 ? 0 : x), caretTop);
                    Native.ShowCaret(this.Handle);
                }
                else
                {
                    SizeF endStrSize = gImage.MeasureString(endStr, font);
                 
                    // Multi-line wraps only the text up to the caret; the caret x is the width of
                    // its last wrapped line plus textHead, and y steps down one line height per
                    // earlier line from textTop.
                    string multStr = GetMultiText(gImage, p.Substring(0, InputIndex + 1), this.Font, this.Width);
                    string[] resolve = multStr.Split(new char[] { '\n' });
                    float x = gImage.MeasureString(resolve[resolve.Length - 1], font).Width + textHead;
                    float y = gImage.MeasureString(resolve[0], font).Height * (resolve.Length-1)+textTop;

                    Native.CreateCaret(this.Handle, 0, 1, (int)caretHeght);
                    Native.SetCaretPos((int)x, (int)y);
                    Native.ShowCaret(this.Handle);
                }
                #endregion
            }
        
        }

        #endregion

        #region 关于文本输入方式 Description：模拟数字键盘输入

        private bool isExponent
        {
            get
            {
                // Exponent mode is detected by an 'E' anywhere in the text.
                return this.Text.Contains("E");
            }
        }
        
        /// <summary>
        /// 输入一个字符(超过长度则发出声音，程序代码中判断预防意外情况，增加兼容性)
        /// </summary>
        /// <param name="value">输入的字符</param>
        public void InputChar(string value)
        {
            // 控件输入字符
            if (this.BoxStyle == SOLVIZA.Windows.Forms.BoxStyle.Text)
            { 
                //键盘样式
                if ((value.Length == 1 && ((int)value[0]) == 8)
                   || string.Equals(value,"Back",StringComparison.CurrentCultureIgnoreCase))
                {
                    // Backspace arrives either as character code 8 or as the word "Back"; with a
                    // selection the whole text is cleared instead.
                    if(TextSelected)ClearText();
                    else BackspaceText();
                }
                else
                {
                    // Line-break strings leave the selection intact; anything else replaces the
                    // selected text before the length check.
                    if (TextSelected && value != "\r" && value != "\n" && value != "\r\n" && value != "\n\r") ClearText();
                    if (this.Text.Length + value.Length <= this.MaxLength)
                        InsertText(value);
                    else
                        Utils.TouchingSound();
                }
            }
            else if (this.BoxStyle == SOLVIZA.Windows.Forms.BoxStyle.Numberic)
            {
                //数字键盘样式
                if (TextSelected && value != "\r" && value != "\n" && value != "\r\n" && value != "\n\r"
                    && !string.Equals(value, "Left", StringComparison.CurrentCultureIgnoreCase)
                    && !string.Equals(value, "Right", StringComparison.CurrentCultureIgnoreCase)) ClearText();

                // The pattern matches a digit anywhere in the value, and the whole value is then
                // inserted.
                Regex r = new Regex(@"\d");
                if (r.IsMatch(value))
                {
                    // A digit may not go before a leading minus, that is, while the caret is at
                    // -1.
                    if (this.Text.Length > 0 && this.Text[0] == '-' && InputIndex == -1)
                    {
                        // 当第一个字符是负号时，光标的位置不能在此处
                        Utils.TouchingSound();
                    }
                    else if (this.Text.Length < this.MaxLength)
                    {
                        InsertText(value);
                    }
                }
                else if (string.Equals(value, "Clear", StringComparison.CurrentCultureIgnoreCase))//清空
                {
                    ClearText();
                }
                else if (string.Equals(value, "Back", StringComparison.CurrentCultureIgnoreCase))//退格
                {
                    if (this.Text.Length > 0)
                    {
                        BackspaceText();
                    }
                }
                else if (string.Equals(value, "."))//小数点
                {
                    // Only one decimal point is allowed, and none at or after the 'E': for "1E5"
                    // with the caret at 2, the point is refused.
                    if (this.Text.IndexOf('.') == -1) // 没有此符号才进行增加
                    {
                        if (isExponent && InputIndex >= this.Text.IndexOf('E'))
                        {// 有指数符号且此前没有小数点则不插入，因为指数不能作小数
                       
                        } 
                        else
                        {
                            InsertText(".");
                        }
                    }
                }
                else if (string.Equals(value, "+/-", StringComparison.CurrentCultureIgnoreCase))//"-"负号
                {//添加“－”
                    // Inserts a '-' at the caret on every press; an existing sign is not removed.
                    InsertText("-");
                }
                else if (string.Equals(value, "Left", StringComparison.CurrentCultureIgnoreCase))//向左
                {// 光标左移
                    // The InputIndex setter clamps at both ends and itself runs a nested caret
                    // redraw.
                    ReDrawCaret(delegate { InputIndex -= 1; });
                }
                else if (string.Equals(value, "Right", StringComparison.CurrentCultureIgnoreCase))//向右
                {// 光标右移
                    ReDrawCaret(delegate { InputIndex += 1; });
                }
                else if (string.Equals(value, "Exp", StringComparison.CurrentCultureIgnoreCase))//指数
                {// 输入指数
                    // 'E' is accepted only once and only while there is no decimal point.
                    if(!isExponent)
                    {
                        if (this.Text.IndexOf('.') == -1) // 没有此符号才进行增加
                        {
                            InsertText("E");
                        }
                    }
                }
            }
        }

        public void InsertText(string value)
        {
            // Inserts after the character left of the caret and advances the caret field by the
            // inserted length: "12" with the caret at 0 plus "9" gives "192" with the caret at 1.
            ReDrawCaret(delegate
            {
                ///插入文本内容
                this.TextNotRefresh = this.Text.Insert(InputIndex + 1, value);
                this.inputIndex += value.Length; // 插入文本后，光标移动的位置等于插入文本的位置加上所插入文本的长度
            });
        }

        public void ClearText()
        {
            // Empties the text and puts the caret before the first position.
            ReDrawCaret(delegate {
                // 清空文本
                TextNotRefresh = String.Empty;
                inputIndex = -1;
            });
        }

        public void BackspaceText()
        {
            ReDrawCaret(delegate
            {
                if (TextSelected)
                    ClearText();
                else
                {
                    // Removes the character left of the caret. Away from the end the caret moves
                    // back one; at the end it needs no change because the getter clamps to the new
                    // last index. "123" with the caret at 2 becomes "12" with 2 clamped to 1; with
                    // the caret at 0 it becomes "23" with the caret at -1; at -1 only a sound
                    // plays.
                    if (InputIndex >= 0)
                    {
                        if (InputIndex + 1 != this.Text.Length)
                        {
                            TextNotRefresh = this.Text.Remove(InputIndex, 1);
                            inputIndex--;
                        }
                        else
                            TextNotRefresh = this.Text.Remove(InputIndex, 1);
                    }
                    else
                        Utils.TouchingSound();
                }
            });
        }

        /// <summary>
        /// 在此控件的指定位置上插入文本
        /// </summary>
        /// <param name="value">需要插入的文本</param>
        /// <param name="index">指定的位置索引</param>
        public void IndexInsertText(string value,int index)
        {
            // Inserts at an explicit position, but the caret still advances by the inserted length
            // from wherever it was.
            ReDrawCaret(delegate
            {
                ///插入文本内容
                this.TextNotRefresh = this.Text.Insert(index, value);
                this.inputIndex += value.Length; // 插入文本后，光标移动的位置等于插入文本的位置加上所插入文本的长度
            });
        }

        /// <summary>
        /// 在此控件的指定位置删除文本
        /// </summary>
        /// <param name="index">需要删除的文本位置索引</param>
        public void IndexBackspaceText(int index)
        {
            // Removes the character at the given position; whether the caret steps back depends on
            // the caret position, not on that index.
            ReDrawCaret(delegate
            {
                if (InputIndex + 1 != this.Text.Length && InputIndex >= 0)
                {
                    TextNotRefresh = Text.Remove(index, 1);
                    inputIndex--;
                }
                else
                    TextNotRefresh = Text.Remove(index, 1);
            });
        }

        #region ReDrawCaret
        public void ReDrawCaret(DrawCaretDelegate code)
        {
            // Order matters: the old caret is hidden and destroyed first, the edit runs next, then
            // DrawCaret measures the updated text (masked in password mode), and the refresh
            // repaints the text.
            UIHelper.UIThread(this, delegate
            {
                Native.HideCaret(this.Handle);
                Native.DestroyCaret();
                code(); // 元指针操作处理
                Graphics gImage = this.CreateGraphics();
                this.DrawCaret(gImage, this.IsPassword?
                    new string('*',this.Text.Length):this.Text
                    , this.Font);
                gImage.Dispose();
                this.Refresh();
            },() => { });
        }
        #endregion
        #region 触摸屏输入类型转换
        /// <summary>
        /// 将触摸屏键盘字符转换为真实的按键
        /// </summary>
        /// <param name="keyCode">输入的按键值</param>
        /// <param name="str">返回字符</param>
        /// <returns>是否为有效的字符</returns>
        private bool TranslateKeyCode(Keys keyCode, out string str)
        {
            // Touch keypad mapping: Left is backspace, Right is a valid key with no text, and
            // digits come from the offset from D0, e.g. D5 - D0 = 5 gives "5". Decimal gives ".",
            // Add gives "+/-", and any other key is reported as not handled.
            bool isInput = true;
            str = string.Empty;
            switch (keyCode)
            {
                case Keys.Left://  37:
                    str = "Back";
                    break;
                case Keys.Right://  39:
                    str = string.Empty;
                    break;
                case Keys.D0: // 0 键
                case Keys.D1: // 1 键
                case Keys.D2: // 2 键
                case Keys.D3: // 3 键
                case Keys.D4: // 4 键
                case Keys.D5: // 5 键
                case Keys.D6: // 6 键
                case Keys.D7: // 7 键
                case Keys.D8: // 8 键
                case Keys.D9:// 9 键
                    str = ((char)('0' + keyCode - Keys.D0)).ToString();
                    break;
                case Keys.Decimal://  110:
                    str = ".";
                    break;
                case Keys.Add://107:
                    str = "+/-";
                    break;
                default:
                    isInput = false;
                    break;
            }

            return isInput;
        }
        #endregion
        #region Process Cmd Key
        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            string str = string.Empty;
            // Handled keys return true; Right inserts nothing and toggles the selection instead.
            bool isInput = TranslateKeyCode(e.KeyCode, out str);
            if (isInput)
            {
                // 是按键，输入此按键对应的字符
                if(!string.IsNullOrEmpty(str))
                    InputChar(str);
                if(e.KeyCode == Keys.Right)
                    TextSelected = !TextSelected;
            }
            return isInput;
        }
        #endregion
        #endregion
    }
}
