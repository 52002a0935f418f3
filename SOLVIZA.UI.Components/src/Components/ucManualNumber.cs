/*
 * Numeric display that, in manual mode, lets the user step a value one digit at a time. Turning
 * manual mode on parses the text into Value, measures a digit cell and builds Textes. Textes has
 * one entry per digit, holding its right-edge x, place value and digit, indexed from the rightmost
 * digit. Index picks the digit whose place value becomes the step. Up and Down through
 * OnButtonTappedEventHandler apply that step once, then a repeat timer keeps applying it while a
 * second timer shortens the repeat interval. Value rejects results outside CurrentRange and stops
 * both timers. Painting goes through an offscreen bitmap that OnResize rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components.Components
{
    public class ucManualNumber : ucNumericLabel
    {
        /// <summary>
        /// Step run on every repeat tick. The Up or Down branch sets it before starting the timer,
        /// and timer_Tick calls it directly.
        /// </summary>
        private TimerAction CurrentAction;

        /// <summary>
        /// Place value of the selected digit, e.g. 0.01 for the hundredths digit; it is added or
        /// subtracted once per step.
        /// </summary>
        private double valueChange = 0;

        /// <summary>
        /// Ordered from the rightmost digit leftward, so Textes[0] is the least significant digit;
        /// the decimal point has no entry.
        /// </summary>
        private List<NumberData> Textes;

        /// <summary>
        /// Text length at the last full rebuild. ReCalculateList only rewrites digits in place
        /// while the length and decimal position are unchanged.
        /// </summary>
        private int _PreLength = 0;

        private int perWidth = 0;
        private int perHeight = 0;

        private int colonWidth = 0;
        private BtnImage btnNext;
        private BtnImage btnPre;

        private Timer timer;
        private Timer touchTimer;

        public event OnValueChangedHandle OnValueChanged;
        private double _value = 0;
        private int _Index = 0;
        /// <summary>
        /// Decimal places used to round Value; a full rebuild in ReCalculateList recounts it from
        /// the digits after the point.
        /// </summary>
        private int _decimals = 7;

        /// <summary>
        /// Number of characters from the decimal point to the end of the text, point included, as
        /// of the last ReCalculateList, e.g. 4 for " 12.345". It is length + 1 when the text has no
        /// point.
        /// </summary>
        private int _ColonIndex = 0;

        private bool isManualNumber = false;

        #region 属性                    

        public double Value
        {
            get { return _value; }
            private set
            {
                // Rounding comes first, so a step such as 12.345 + 0.01 lands on 12.355 rather
                // than a binary neighbour.
                value = Math.Round(value, _decimals);

                // Accepted only between the range ends as adjusted by Core.Helper.Ceiling and
                // Floor at _decimals places; a value equal to either end is allowed.
                if (value >= Core.Helper.Ceiling(CurrentRange.LRV, _decimals) && value <= Core.Helper.Floor(CurrentRange.URV, _decimals))
                {
                    _value = value;
                    if (OnValueChanged != null) OnValueChanged(this, _value);
                }
                else
                {                    
                    // An out-of-range result keeps the old value and disables both timers, so
                    // holding Up stops at the limit instead of retrying on every tick.
                    touchTimer.Enabled = false;
                    timer.Enabled = false;
                }
            }
        }

        TRange currentRange;

        public TRange CurrentRange
        {
            get { return currentRange; }
            set { currentRange = value; }
        }
        public override String Text
        {
            get { return text; }
            set
            {
                text = value;              
                //如果当前为手动输入，则计算
                if (isManualNumber)
                {
                    // Difference between TextConverter.Integerbits of URV and of the parsed text,
                    // both truncated to long. double.Parse throws on text that is not a number.
                    int repairValue = TextConverter.Integerbits((long)CurrentRange.URV) - TextConverter.Integerbits((long)double.Parse(text));

                    if (repairValue > 0)
                    {
                        for (int i = 0; i < repairValue; i++)
                        {
                            if (text.Length > 8)
                                break;
                            // Each zero is inserted after the first character, e.g. a difference
                            // of 2 turns " 5.000" into " 005.000". Padding stops once the text is
                            // longer than 8 characters.
                            text = text.Insert(1, "0");
                        }
                    }
                    ReCalculateList();
                }
                Refresh();
            }
        }

        public int Index
        {
            get { return _Index; }
            set
            {
                // An out-of-range index is ignored, which is how Left and Right stop at the ends
                // of the digit list.
                if (value >=0 && value <= Textes.Count - 1)
                {
                    _Index = value;
                    // Both markers sit at the left edge of the selected digit's cell, Next at the
                    // top and Pre at the bottom. OnPaint places the digit highlight from btnPre's
                    // x.
                    btnPre.Location = new Point(Textes[_Index].Position_X - perWidth, Height - btnPre.Image.Height);
                    btnNext.Location = new Point(Textes[_Index].Position_X - perWidth, 0);
                    valueChange = Textes[_Index].Value;
                }
            }
        }

        public bool IsManualNumber
        {
            get { return isManualNumber; }
            set
            {
                isManualNumber = value;

                // Order matters: widths are measured before ReCalculateList lays out the cells,
                // and the selection goes back to the least significant digit afterwards.
                if (isManualNumber)
                {
                    Value  = Convert.ToDouble(text);
                    XmasCE.IO.Log.LogHelper.WriteInfo(typeof(ucManualNumber), "Value:" + Value);
                    CalculateWidth();
                    ReCalculateList();
                    _Index = 0;
                    btnPre.Location = new Point(Textes[0].Position_X - perWidth, Height - btnPre.Image.Height);
                    btnNext.Location = new Point(Textes[0].Position_X - perWidth, 0);
                    valueChange = Textes[0].Value;
                }
                Refresh();
            }
        }        

        /// <summary>
        /// Offscreen buffer the size of the control, replaced in OnResize whenever the size
        /// changes.
        /// </summary>
        private Bitmap _image = null;
        private Graphics _gImage = null;
        private RectangleF _drawTextRect = RectangleF.Empty;

        /// <summary>
        /// Lives only during a paint: OnPaint creates both brushes when they are null and disposes
        /// them before returning.
        /// </summary>
        private Brush _foreBrush = null;

        private Brush _textDisableBrush = null;

        private float _spaceChWidth = float.NaN;

        private float _negChWidth = float.NaN;

        private float _symbolWidth = float.NaN;

        /// <summary>
        /// Size the buffer was last built for, so a resize notification at the same size keeps the
        /// existing buffer.
        /// </summary>
        private Size _LastSize = Size.Empty;

        #endregion

        private System.ComponentModel.IContainer components = null;
        public ucManualNumber()
        {
            InitializeComponent();


            // Measured with the constructor-time Font; a later font change is picked up only when
            // IsManualNumber is set true again.
            CalculateWidth();

            Textes = new List<NumberData>();

            // Pre is the down marker and Next the up marker; their positions follow the selected
            // digit.
            btnPre = new BtnImage(ImagesManager.General.TrimDown, ImagesManager.General.TrimDown_Active);
            btnPre.Size = new Size(50, 50);

            btnNext = new BtnImage(ImagesManager.General.TrimUp, ImagesManager.General.TrimUp_Active);
            btnNext.Size = new Size(50, 50);

            // Repeat timer. It starts at 300 ms, but OnMouseUp and the default direction reset it
            // to 500 ms.
            timer = new Timer();
            timer.Interval = 300;
            timer.Tick += timer_Tick;

            // Acceleration timer: every 500 ms it shortens the repeat interval.
            touchTimer = new Timer();
            touchTimer.Interval = 500;
            touchTimer.Tick += touchTimer_Tick;
        }

        /// <summary>
        /// Example: from 500 ms the repeat drops to 450, 400 and so on down to 100 ms, then this
        /// timer turns itself off and the repeat stays at 100 ms.
        /// </summary>
        void touchTimer_Tick(object sender, EventArgs e)
        {
            if (timer.Interval > 100)
                timer.Interval -= 50;
            else
            {
                touchTimer.Enabled = false;
            }
        }

        void btnNext_Tapped()
        {
            // Reads the current Text, not _value, and leaves Text unchanged, so each tick steps
            // from whatever Text holds at that moment.
            Value = Convert.ToDouble(Text) + valueChange;
        }

        private void btnNext_MouseDown()
        {
            CurrentAction = new TimerAction(btnNext_Tapped);
        }

        private void btnPre_MouseDown()
        {
            CurrentAction = new TimerAction(btnPre_Tapped);
        }

        void btnPre_Tapped()
        {
            Value = Convert.ToDouble(Text) - valueChange;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            CurrentAction();
        }

        /// <summary>
        /// Maps the text onto Textes. If the length and decimal position match the last rebuild, it
        /// only rewrites the digits. Otherwise it rebuilds every entry, recounts _decimals and
        /// re-anchors the selection and markers.
        /// </summary>
        private void ReCalculateList()
        {
            int i = Text.IndexOf("."), g, t = 0;

            // Fast path: digits are rewritten from the right, skipping the point and the first
            // character, while cell positions and place values stay as last built.
            if ((_ColonIndex == 0 || _ColonIndex == text.Length - i) && text.Length == _PreLength)
            {
                for (int j = text.Length - 1; j >= 1; j--)
                {
                    if (j != i)
                    {
                        // Subtracting 48, the code of '0', turns a digit character into its
                        // numeric value.
                        Textes[t].Number = Convert.ToChar(text[j]) - 48;
                        t += 1;
                    }
                }
            }
            else
            {
                _decimals = 0;
                Textes.Clear();
                // Cells are laid out leftward from the control's right edge; each digit takes
                // perWidth and the point takes colonWidth. For " 12.345", the entries from right
                // to left get place values 0.001, 0.01, 0.1, 1, 10 and 100, and _decimals ends at
                // 3.
                g = Size.Width;
                for (int j = Text.Length - 1; j >= 0; j--)
                {
                    if (j == i)
                    {
                        g -= colonWidth;
                        continue;
                    }

                    //如果存在小数点

                    if (i > 0)
                        //小数
                        if (j - i > 0)
                        {
                            // Rounded to the digit's own count of decimal places, so the power of
                            // 0.1 is stored without binary noise.
                            Textes.Add(new NumberData(g, Math.Round(Math.Pow(0.1, j - i), j - i), Convert.ToChar(Text[j]) - 48));
                            _decimals += 1;
                        }
                        else
                        {
                            //整数
                            Textes.Add(new NumberData(g, Math.Pow(0.1, j - i + 1), Convert.ToChar(Text[j]) - 48));
                        }
                    else
                    {
                        // Without a point, the place value is 10 raised to the number of
                        // characters to the digit's right.
                        Textes.Add(new NumberData(g, Math.Pow(10, text.Length - j - 1), Convert.ToChar(Text[j]) - 48));
                    }

                    g -= perWidth;
                }

                // The leftmost entry is dropped when its place value reaches URV or the text is
                // longer than 8 characters, so it cannot become a step.
                if (Textes[Textes.Count - 1].Value >= CurrentRange.URV || text.Length > 8)
                {
                    Textes.RemoveAt(Textes.Count - 1);
                }

                _PreLength = text.Length;
                i = text.Length - Text.IndexOf(".");

                // A non-zero selection shifts with the decimal position so it stays on the same
                // place value. For example, if _ColonIndex was 4 and is now 5, index 2 becomes 2 -
                // 4 + 5 = 3.
                if (_Index != 0)
                    _Index = _Index - _ColonIndex + i;

                // Clamped to between 0 and text.Length - 3; for a 7-character text, any index of 5
                // or more becomes 4.
                if (_Index < 0)
                    _Index = 0;
                else if (_Index >= text.Length - 2)
                {
                    _Index = text.Length - 3;
                }
                btnPre.Location = new Point(Textes[_Index].Position_X - perWidth, Height - btnPre.Image.Height);
                btnNext.Location = new Point(Textes[_Index].Position_X - perWidth, 0);
                valueChange = Textes[_Index].Value;
            }

            // Saved for the next call's fast-path test and index shift.
            i = text.Length - Text.IndexOf(".");
            _ColonIndex = i;
        }

        private void CalculateWidth()
        {
            // Only measures text: the constructor runs it before the control has a size, and a
            // bitmap of no size can't be made.
            Bitmap bm = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bm);
            Size s = g.MeasureString("8", Font).ToSize();
            perWidth = s.Width;
            perHeight = s.Height;
            s = g.MeasureString(".", Font).ToSize();
            colonWidth = s.Width;
            bm.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// In manual mode a touch selects the digit whose cell spans the touch x; base.OnMouseDown
        /// is not called.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (isManualNumber)
            {
                int position = 0;
                int i = 0;

                foreach (NumberData data in Textes)
                {
                    if (e.X > data.Position_X - perWidth && e.X < data.Position_X)
                    {
                        position = data.Position_X;
                        valueChange = data.Value;
                        break;
                    }
                    i += 1;
                }

                // position stays 0 when the touch misses every cell, and the selection is then
                // left unchanged.
                if (position != 0)
                {
                    Index = i;
                }
            }
        }

        /// <summary>
        /// Releasing stops both timers and clears both markers' pressed flags.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            timer.Enabled = false;
            touchTimer.Enabled = false;

            btnNext.Active = false;
            btnPre.Active = false;

            timer.Interval = 500;
            Refresh();
        }

        /// <summary>
        /// Draws everything into _image first, then copies it to the screen once, darkening that
        /// copy when Weakened.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // The Graphics on the buffer is kept across paints; OnResize replaces it.
            if (_gImage == null)
            {
                _gImage = Graphics.FromImage(_image);
                _gImage.Clip = new Region(ClientRectangle);
            }            

            Rectangle drawTextRect = ClientRectangle;            

            //先画背景
            if (Transparent && Parent is ucPanel)
            {
                ucPanel panel = Parent as ucPanel;

                if (panel != null && panel.Image != null)
                {
                    // The panel image is stretched to the panel's size, and the part under this
                    // control's Bounds is copied in, so a transparent control shows the pixels
                    // behind it.
                    Bitmap parentImgBmp = new Bitmap(panel.Width, panel.Height);
                    Graphics gPanel = Graphics.FromImage(parentImgBmp);

                    gPanel.DrawImage(panel.Image, new Rectangle(0, 0, panel.Width, panel.Height), new Rectangle(0, 0, panel.Image.Width, panel.Image.Height), GraphicsUnit.Pixel);

                    _gImage.DrawImage(parentImgBmp, 0, 0, Bounds, GraphicsUnit.Pixel);

                    gPanel.Dispose();
                    parentImgBmp.Dispose();
                }
                else
                    _gImage.Clear(panel.BackColor);
            }
            else
            {
                _gImage.Clear(BackColor);
                if (Image != null)
                {
                    Rectangle newImageBounds = SOLVIZA.Windows.Forms.TextImageRelation.CalculateTextImageRelationRectangle(
                        TextImageRelationStyle, ClientRectangle, Image, out drawTextRect);
                    GraphicsHelper.DrawImageWithDefaultColorKey(_gImage, Image, newImageBounds, Alignment);
                }
            }

            if (IsDesignMode)
            {
                Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
                Pen pen = new Pen(Color.White, 1);

                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                _gImage.DrawRectangle(pen, rect);
                pen.Dispose();                
            }
            else if (Border)
            {
                Pen pen = new Pen(BorderColor, 1);
                Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);

                _gImage.DrawRectangle(pen, rect);
                pen.Dispose();
            }

            //绘制数字            
            Font newFont = Font;
            bool bDisposeFont = false, bDisposeForeBrush = false, bDisposeTextDisableBrush = false;

            if (!string.IsNullOrEmpty(Text))
            {
                if (_foreBrush == null)
                {
                    bDisposeForeBrush = true;
                    _foreBrush = new SolidBrush(ForeColor);
                }
                if (_textDisableBrush == null)
                {
                    bDisposeTextDisableBrush = true;
                    _textDisableBrush = new SolidBrush(DisabledForeColor);
                }

                _spaceChWidth = g.MeasureString(" ", Font).Width;
                _negChWidth = g.MeasureString("-", Font).Width;
                // The sign column is as wide as the wider of a space and a minus, so the digits
                // start at the same x whether or not the number is negative.
                _symbolWidth = _spaceChWidth > _negChWidth ? _spaceChWidth : _negChWidth;
                string text = Text;
                char sym = ' ';
                HorizontalAlignment horzAlign = GraphicsHelper.HorizonAlign(Alignment);

                // For left and right alignment the sign is split off and drawn in its own column;
                // centered text keeps its first character.
                if (horzAlign != HorizontalAlignment.Center)
                {
                    if (text[0] == ' ')
                        text = text.TrimStart(' ');
                    else if (text[0] == '-')
                    {
                        sym = '-';
                        text = text.Substring(1);
                    }
                }

                Size textSize = g.MeasureString(text, Font).ToSize();

                if (AutoAdjustmentFont)
                {
                    // Shrinks the font one point at a time until the text plus the sign column
                    // fits. Once the size is below 9 points it stops, even if the text still
                    // overflows. Each replaced font created here is disposed.
                    while (textSize.Width + _symbolWidth > drawTextRect.Width)
                    {
                        if (newFont.Size < 9)
                        {
                            textSize = g.MeasureString(text, newFont).ToSize();
                            break;
                        }
                        Font disposeFont = newFont;
                        newFont = new Font(newFont.Name, newFont.Size - 1, newFont.Style);
                        if (bDisposeFont)
                        {
                            disposeFont.Dispose();
                            disposeFont = null;
                        }
                        textSize = g.MeasureString(text, newFont).ToSize();
                        _spaceChWidth = g.MeasureString(" ", newFont).Width;
                        _negChWidth = g.MeasureString("-", newFont).Width;
                        _symbolWidth = _spaceChWidth > _negChWidth ? _spaceChWidth : _negChWidth;
                        bDisposeFont = true;
                    }
                }

                float baseX = 0, baseY = 0;
                VerticalAlignment vertAlign = GraphicsHelper.VerticalAlign(Alignment);

                // Vertical placement: centered, 2 px from the top for Near, or 2 px above the
                // bottom otherwise.
                if (vertAlign == VerticalAlignment.Center)
                {
                    baseY = (drawTextRect.Height - textSize.Height) / 2;
                }
                else if (vertAlign == VerticalAlignment.Near)
                {
                    baseY = 2;
                }
                else
                {
                    baseY = drawTextRect.Height - textSize.Height - 2;
                }

                float fWidth = float.NaN;

                if (horzAlign == HorizontalAlignment.Center)
                {
                    // The leading character's width is swapped for the sign-column width. For
                    // example, with textSize 40, space 4 and minus 6, fWidth is 42, so in a
                    // 100-wide rect baseX is 29.
                    fWidth = textSize.Width - (text[0] == '-' ? _negChWidth : _spaceChWidth);
                    fWidth = fWidth + _symbolWidth;
                    baseX = (drawTextRect.Width - fWidth) / 2;
                    if (baseX < 2) baseX = 2;
                }
                else if (horzAlign == HorizontalAlignment.Left)
                {
                    baseX = 2;
                }
                else
                {
                    baseX = drawTextRect.Width - textSize.Width - 4;
                }

                baseX = baseX + drawTextRect.Left;
                baseY = baseY + drawTextRect.Top;

                if (horzAlign == HorizontalAlignment.Center)
                {
                    _gImage.DrawString(text, newFont,
                        Enabled ? _foreBrush : _textDisableBrush, baseX, baseY);


                    // Highlights the selected digit by drawing a background image and the digit
                    // again, in the unscaled Font, in a cell starting 4 px left of that digit's
                    // left edge.
                    if (isManualNumber)
                    {
                        Rectangle sign = new Rectangle(btnPre.Location.X - 4, Height / 2 - perHeight / 2, perWidth, perHeight);
                        Rectangle signBackgroud = new Rectangle(btnPre.Location.X - 4, Height / 2 - perHeight / 2 + 10, perWidth, perHeight - 20);

                        Image img = ImagesManager.General.TrimBackgroud;
                        GraphicsHelper.DrawImageWithDefaultColorKey(_gImage, img, signBackgroud, Alignment);

                        _gImage.DrawString(Textes[Index].Number.ToString(), Font, _foreBrush, sign);
                    }
                }
                else
                {
                    _gImage.DrawString(sym.ToString(), newFont,
                        Enabled ? _foreBrush : _textDisableBrush, baseX, baseY);
                    _gImage.DrawString(text, newFont,
                        Enabled ? _foreBrush : _textDisableBrush, baseX + _symbolWidth, baseY);
                }
            }

            if (Selected)
                GraphicsHelper.DrawHollowRoundRectangle(_gImage, System.Drawing.Drawing2D.DashStyle.Solid
                    , 2, ThemesManager.Theme.LabelBoxSelectedBorderClr
                    , new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height)
                    , 24, 24);

            // Brushes and any shrunken font made during this paint are released here.
            if (bDisposeForeBrush)
            {
                _foreBrush.Dispose();
                _foreBrush = null;
            }

            if (bDisposeTextDisableBrush)
            {
                _textDisableBrush.Dispose();
                _textDisableBrush = null;
            }

            if (bDisposeFont) newFont.Dispose();

            if (_image != null)
            {
                if (Weakened)
                {
                    Bitmap weakenedImage = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(_image);
                    e.Graphics.DrawImage(weakenedImage, 0, 0);
                    weakenedImage.Dispose();
                }
                else
                    e.Graphics.DrawImage(_image, 0, 0);
            }
        }

        /// <summary>
        /// Rebuilds the offscreen bitmap and its Graphics at the new size, with a clip limiting
        /// drawing to the client area.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (_LastSize != Size)
            {
                _LastSize = Size;

                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                }
                if (_gImage != null)
                {
                    _gImage.Dispose();
                    _gImage = null;
                }

                _image = new Bitmap(Width, Height);
                _gImage = Graphics.FromImage(_image);
                _gImage.Clip = new Region(ClientRectangle);
            }
        }

        /// <summary>
        /// Up and Down apply one step at once and then start repeating it. Left moves the selection
        /// one digit toward the more significant end and Right toward the less significant end. Any
        /// other value stops repeating and resets the interval to 500 ms.
        /// </summary>
        public void OnButtonTappedEventHandler(DirectionEventArgs direction)
        {
            switch (direction)
            {
                case DirectionEventArgs.Up:
                    btnNext_Tapped();
                    btnNext_MouseDown();
                    timer.Enabled = true;
                    touchTimer.Enabled = true;
                    break;
                case DirectionEventArgs.Down:
                    btnPre_Tapped();
                    btnPre_MouseDown();
                    timer.Enabled = true;
                    touchTimer.Enabled = true;
                    break;
                case DirectionEventArgs.Left:
                    Index += 1;
                    break;
                case DirectionEventArgs.Right:
                    Index -= 1;
                    break;
                default:
                    timer.Enabled = false;
                    touchTimer.Enabled = false;
                    timer.Interval = 500;
                    Refresh();
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {            
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && timer != null)
            {
                // Handlers are detached before each timer is disposed.
                timer.Tick -= new EventHandler(timer_Tick);
                timer.Dispose();
            }
            if (disposing && touchTimer != null)
            {
                touchTimer.Tick -= new EventHandler(touchTimer_Tick);
                touchTimer.Dispose();
            }
            if (disposing && _gImage != null)
            {
                _gImage.Dispose();
                _gImage = null;
            }
            if (disposing && _image != null)
            {
                _image.Dispose();
                _image = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

        }
    }

    /// <summary>
    /// One digit cell: its right-edge x in control pixels, the place value used as the step, and
    /// the digit shown.
    /// </summary>
    class NumberData
    {
        int number;

        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        int position_X;

        public int Position_X
        {
            get { return position_X; }
            set { position_X = value; }
        }

        double value;

        public double Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public NumberData(int position_X, double value, int number)
        {
            Position_X = position_X;
            Value = value;
            Number = number;
        }
    }

    /// <summary>
    /// Position marker whose Left, Top, Right and Bottom are derived from Location and Size.
    /// </summary>
    class BtnImage
    {
        Point location;
        Size size;

        public bool Active;

        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public Point Location
        {
            get { return location; }
            set
            {
                location = value;
                // Edges use the size at the moment Location is set, so Size has to be set first; a
                // later Size change does not update Right or Bottom.
                Left = Location.X;
                Top = Location.Y;
                Right = Location.X + size.Width;
                Bottom = Location.Y + size.Height;
            }
        }        

        public Size Size
        {
            get { return size; }
            set
            {
                size = value;
            }
        }

        public Image Image;
        public Image ActiveImage;

        public BtnImage(Image image, Image activeImage)
        {
            Image = image;
            ActiveImage = activeImage;
        }
    }
}
