/*
 * Draws a numeric value as a row of large digit cells, one per place value plus slots for the
 * decimal point and the minus sign, and lets the user step the value by pressing the upper or
 * lower half of the selected cell. Cells are indexed right to left. InitialTargetLables splits
 * ValueText into labels, OnPaint lays out one rectangle per index into labelContainer and draws
 * it, and the mouse handlers hit-test against those rectangles. A press on the selected cell
 * starts a 200 ms repeat timer, and the release selects a cell and applies one more step. Each
 * step goes through the private Value setter, which rounds, range-checks and raises
 * OnValueChanged, while GetDigitDelta, GetMaxDelta and IsNumberDigit map an index to its place
 * value or slot kind.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using SOLVIZA.Resources;
using XmasCE.Conversion;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// ucNumericUpDownLabel - a numeric updown label control with per-digit selection, based on ucBaseControl.
    /// </summary>
    public class ucNumericUpDownLabel : ucBaseControl
    {
        #region Class Members

        #region Events
        /// <summary>
        /// OnValueChanged event
        /// </summary>
        public event OnValueChangedHandle OnValueChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Initial Value
        /// </summary>
        public float InitialValue
        {
            set
            {
                if (value < MinValue && value > MaxValue) value = MinValue;
                // Rounding to Decimals keeps the value on the grid the cells can show; with
                // Decimals 2, 3.14159 becomes 3.14.
                value = (float)Math.Round(value, Decimals);
                // maxValue is the first integer part that no longer fits in the Digits - Decimals
                // integer cells. Digits 6 and Decimals 2 give 10^4 = 10000, so 9999.99 passes with
                // integer part 9999, while 10000 is ignored without a sound.
                int maxValue = (int)Math.Pow(10, (Digits - Decimals));
                if ((int)Math.Abs(value) < maxValue)
                {
                    // Unlike Value, this setter raises no OnValueChanged, and the selection is
                    // reset only when the stored value actually changes.
                    if (_value != value)
                    {
                        _value = value;
                        ResetSelectDigit();
                    }
                }
            }
        }//initial value

        /// <summary>
        /// Value Property
        /// </summary>
        public float Value
        {
            get
            {
                return _value;
            }

            private set
            {
                value = (float)Math.Round(value, Decimals);
                int maxValue = (int)Math.Pow(10, (Digits - Decimals));

                // A value is accepted when it lies in [MinValue, MaxValue], or when it lies
                // outside but closer to the range than the current value, so a value left outside
                // by a change of the limits can still be stepped back. With MaxValue 9999.99 and
                // Value 9999.99, stepping up by 1 gives 10000.99, which is above MaxValue and not
                // below Value, so it is refused.
                if (((value >= MinValue && value <= MaxValue) || ((value > MaxValue && Value > value) || (value < MinValue && Value < value))) &&
                    (int)Math.Abs(value) < maxValue)
                {
                    // OnValueChanged fires on every accepted assignment, including when the
                    // rounded value equals the current one.
                    _value = value; if (OnValueChanged != null) OnValueChanged(this, _value);
                }
                else
                {
                    // A refused step only sounds a prompt and leaves _value untouched.
                    Utils.PromptSound();
                }
            }
        }//value

        /// <summary>
        /// Digits
        /// </summary>
        public int Digits
        {
            get { return _digits; }
            set
            {
                // Only 3 to 7 digits are accepted; any other count, or a repeat of the current
                // one, changes nothing.
                if (value >= 3 && value <= 7 && _digits != value)
                {
                    _digits = value;

                    // In zoom mode the cell size and font grow as the digit count shrinks. The
                    // control height is the cell height plus topMargin and bottomMargin, e.g. 160
                    // + 27 + 10 = 197 for four digits.
                    if (Zoomable)
                    {
                        if (value == 3)
                        {
                            base.Height = 212 + topMargin + bottomMargin; //The label height is 212.
                            lblHeight = 212;
                            lblWidth = 132;
                            minusWidth = 35;
                            this.Font = new System.Drawing.Font("Arial", 100f, FontStyle.Bold);
                        }
                        else if (value == 4)
                        {
                            base.Height = 160 + topMargin + bottomMargin; //The label height is 160.
                            lblHeight = 160;
                            lblWidth = 100;
                            minusWidth = 31;
                            this.Font = new System.Drawing.Font("Arial", 90f, FontStyle.Bold);

                        }
                        else if (value == 5)
                        {
                            base.Height = 128 + topMargin + bottomMargin; //The label height is 128.
                            lblHeight = 128;
                            lblWidth = 80;
                            minusWidth = 31;
                            this.Font = new System.Drawing.Font("Arial", 72f, FontStyle.Bold);

                        }
                        else if(value == 7)
                        {
                            base.Height = 106 + topMargin + bottomMargin; //The label height is 106.
                            lblHeight = 106;
                            lblWidth = 57;
                            minusWidth = 21;
                            this.Font = new System.Drawing.Font("Arial", 58f, FontStyle.Bold);
                        }
                        else
                        {
                            // Six digits falls through to here and gets the same 106 px cells as
                            // seven, but 66 px wide instead of 57.
                            base.Height = 106 + topMargin + bottomMargin; //The label height is 106.
                            lblHeight = 106;
                            lblWidth = 66;
                            minusWidth = 21;
                            this.Font = new System.Drawing.Font("Arial", 58f, FontStyle.Bold);
                        }
                    }
                    else
                    {
                        // Without zoom, height and font stay as the constructor set them, and only
                        // the cell width and right margin change. Each digit fewer than six adds
                        // 40 px to rightMargin (6 gives 7, 5 gives 47, 4 gives 87, 3 gives 127),
                        // which pushes the shorter row further left.
                        switch(value)
                        {
                        case 3:
                            lblWidth = 66;
                            rightMargin = 127;
                            break;
                        case 4:
                            lblWidth = 66;
                            rightMargin = 87;
                            break;
                        case 5:
                            lblWidth = 66;
                            rightMargin = 47;
                            break;
                        case 7:
                            lblWidth = 57;
                            rightMargin = 7;
                            break;
                        default:
                            lblWidth = 66;
                            rightMargin = 7;
                            break;
                        }
                    }

                    // The selected index depends on the layout, so it goes back to the lowest
                    // digit after any digit-count change.
                    ResetSelectDigit();
                }
            }
        }//@property

        /// <summary>
        /// Decimals
        /// </summary>
        public int Decimals
        {
            get { return _decimals; }
            set
            {
                // Decimals takes any value with no range check. Because it moves the decimal-point
                // slot, the selection is reset to the lowest digit.
                if (_decimals != value)
                {
                    _decimals = value;
                    ResetSelectDigit();
                }
            }
        }//@property

        /// <summary>
        /// MinValue
        /// </summary>
        public float MinValue { get { return _minValue; } set { _minValue = value; } }

        /// <summary>
        /// MaxValue
        /// </summary>
        public float MaxValue { get { return _maxValue; } set { _maxValue = value; } }

        /// <summary>
        /// Zoomable
        /// </summary>
        public bool Zoomable
        {
            set
            {
                _zoomable = value;
                Digits = _digits;
            }

            get
            {
                return _zoomable;
            }
        }
        #endregion

        /// <summary>
        /// ValueText
        /// </summary>
        private string ValueText { get { return TextConverter.Format(Value, Digits, Decimals).Trim(); } }

        // Fields
        private float _value = 0f;
        /// <summary>
        /// The defaults of six cells and two decimals match the ±9999.99 limits below and the 106
        /// px layout the constructor sets up.
        /// </summary>
        private int _digits = 6;
        private int _decimals = 2;
        /// <summary>
        /// The limits are checked neither against each other nor against Digits; the Value setter
        /// applies both the range and the digit capacity.
        /// </summary>
        private float _minValue = -9999.99f;
        private float _maxValue = 9999.99f;
        
        /// <summary>
        /// _zoomable picks which of the two size tables the Digits setter uses.
        /// </summary>
        private bool _zoomable = false;

        //Label-Style fields of 106px height
        private Color backColor = ThemesManager.Theme.WorkspaceBackClr;
        /// <summary>
        /// Text colours for unselected and selected cells, taken from the current theme when the
        /// control is created.
        /// </summary>
        private Color textColor = ThemesManager.Theme.UpDownLabelTextColor;
        private Color activeTextColor = ThemesManager.Theme.ActiveUpDownLabelTextColor;

        /// <summary>
        /// Cell backgrounds for normal and selected cells, arrows for a held (black) or idle (gray)
        /// half, and the half-height dash drawn beside unselected cells.
        /// </summary>
        private Image backImage = ImagesManager.Window.UpDownLabel_BackImage;
        private Image activeBackImage = ImagesManager.Window.UpDownLabel_ActiveBackImage;
        private Image blackUp = ImagesManager.Window.UpDownLabel_BlackUp;
        private Image blackDown = ImagesManager.Window.UpDownLabel_BlackDown;
        private Image grayUp = ImagesManager.Window.UpDownLabel_GrayUp;
        private Image grayDown = ImagesManager.Window.UpDownLabel_GrayDown;
        private Image halfDashLine = ImagesManager.Window.UpDownLabel_DashLine;

        /// <summary>
        /// labels holds one string per cell index, where index 0 is the rightmost character of
        /// ValueText. Both lists are rebuilt on every paint and share the same indexing.
        /// </summary>
        private List<string> labels = new List<string>();
        /// <summary>
        /// labelContainer keeps each cell's rectangle from the last paint, so the mouse handlers
        /// only see cells as they were last drawn.
        /// </summary>
        private List<Rectangle> labelContainer = new List<Rectangle>();

        /// <summary>
        /// selectDigit is the cell the arrows act on, downSelect the cell under the last press and
        /// moveSelect the cell under the last release; a selection change needs the last two to
        /// match.
        /// </summary>
        private int selectDigit = 0;
        private int downSelect = 0;
        private int moveSelect = 0;

        /// <summary>
        /// Cell geometry in pixels. The Digits setter overwrites lblWidth and lblHeight, and
        /// decimalWidth is the side of the square drawn for the point.
        /// </summary>
        private int lblWidth = 66;
        private int lblHeight = 106;
        private int decimalWidth = 12;
        private int minusWidth = 22;
        /// <summary>
        /// rightMargin is the gap from the control's right edge to the rightmost cell, and
        /// topMargin moves every cell and mark down.
        /// </summary>
        private int rightMargin = 7;
        private int topMargin = 27;
        private int bottomMargin = 10;

        /// <summary>
        /// These flags are set while the pointer holds the upper or lower half of the selected
        /// cell, and OnPaint uses them for the black arrow and the half-black digit.
        /// </summary>
        private bool upperMouseDown = false;
        private bool lowerMouseDown = false;
        /// <summary>
        /// Repeat timers for held presses. upRec and downRec remember the pressed half so that a
        /// release inside it counts as one more step.
        /// </summary>
        private System.Windows.Forms.Timer upTimer = new System.Windows.Forms.Timer();
        private Rectangle upRec;
        private System.Windows.Forms.Timer downTimer = new System.Windows.Forms.Timer();
        private Rectangle downRec;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ucNumericUpDownLabel()
        {
            // The default layout is for six digits, and 106 px cells plus the margins give a
            // height of 143 px.
            this.Font = new System.Drawing.Font("Arial", 58f, FontStyle.Bold);
            base.Width = 470;
            base.Height = 106 + topMargin + bottomMargin;
            // With no decimals, index 0 is a placeholder slot, so the lowest digit is index 1, the
            // same rule ResetSelectDigit uses.
            if (Decimals == 0) selectDigit = 1;
            else selectDigit = 0;

            // Each tick while a half is held applies one step, about five per second. The timers
            // start disabled and run only between a press and its release.
            downTimer.Interval = 200;
            downTimer.Tick += new EventHandler(downTimer_Tick);
            upTimer.Interval = 200;
            upTimer.Tick += new EventHandler(upTimer_Tick);

            this.upTimer.Enabled = false;
            this.downTimer.Enabled = false;
        }

        /// <summary>
        /// Clean all resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Timers are disposed and nulled, and the lists emptied and dropped, only on the
                // disposing path.
                if (downTimer != null) { downTimer.Dispose(); downTimer = null; }
                if (upTimer != null) { upTimer.Dispose(); upTimer = null; }
                if (labels != null) { labels.Clear(); labels = null; }
                if (labelContainer != null) { labelContainer.Clear(); labelContainer = null; }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// When selected digits are changed, the selected digit pos will be reset according to Digit and Decimal.
        /// </summary>
        public void ResetSelectDigit()
        {
            // Index 0 is the lowest digit when there are decimals. With Decimals 0 it is the
            // placeholder slot added in OnPaint, so the units digit at index 1 is chosen.
            if (Decimals == 0) selectDigit = 1;
            else selectDigit = 0;
            this.Invalidate();
        }

        /// <summary>
        /// OnResize
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
        }

        /// <summary>
        /// OnMouseDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            //Get pressed down digit to prepare for moving operation.
            for (int i = 0; i < labelContainer.Count; i++)
            {
                // The loop stops at the first matching cell that is not the point or sign slot. If
                // none matches, downSelect keeps its value from the previous press.
                if (labelContainer[i].Contains(e.X, e.Y))
                {
                    // When Decimals is 0, index Decimals is the placeholder slot, so it is
                    // excluded too.
                    if (i != Decimals && i != Digits + 1) //When mouse down points at decimal label or sign label, do not record downSelect digit.
                    {
                        downSelect = i;
                        break;
                    }
                }
            }

            //Handling pressing up/down digit operation.
            if (labelContainer[selectDigit].Contains(e.X, this.Height / 2) && e.Y <= labelContainer[selectDigit].Y + labelContainer[selectDigit].Height / 2)
            {
                // Only the cell that is already selected reacts to a press. X is tested against
                // its column at mid-height, and the cell's own vertical midpoint splits upper from
                // lower, with a press exactly on the midpoint counting as upper. Pressing any
                // other cell only records downSelect, and that cell becomes selected on release.
                upperMouseDown = true;
                // upRec covers the whole top half of the control above this cell, so a release
                // anywhere in that band counts as an upward click.
                upRec = new Rectangle(labelContainer[selectDigit].X, 0, lblWidth, this.Height / 2);
                this.upTimer.Enabled = true;
            }
            else if (labelContainer[selectDigit].Contains(e.X, this.Height / 2) && e.Y >= labelContainer[selectDigit].Y + labelContainer[selectDigit].Height / 2)
            {
                lowerMouseDown = true;
                // downRec covers the bottom half of the control below this cell in the same way.
                downRec = new Rectangle(labelContainer[selectDigit].X, this.Height / 2, lblWidth, this.Height / 2);
                this.downTimer.Enabled = true;
            }

            // The control is redrawn at once so the pressed arrow appears before the first timer
            // tick.
            Invalidate();

            base.OnMouseDown(e);
        }

        /// <summary>
        /// downTimer_Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void downTimer_Tick(object sender, EventArgs e)
        {
            // Each tick subtracts the selected cell's place value. The Value setter may refuse it
            // with a sound, and the value then stays as it was.
            Value -= (float)GetDigitDelta(selectDigit);
            Invalidate();
        }

        /// <summary>
        /// upTimer_Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void upTimer_Tick(object sender, EventArgs e)
        {
            // Each tick adds the selected cell's place value, subject to the same checks in the
            // Value setter.
            Value += (float)GetDigitDelta(selectDigit);
            Invalidate();
        }

        /// <summary>
        /// OnMouseUp
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // moveSelect takes the first cell under the release point, point and sign slots
            // included; outside all cells it keeps its previous value.
            for (int i = 0; i < labelContainer.Count; i++)
            {
                if (labelContainer[i].Contains(e.X, e.Y))
                {
                    moveSelect = i; break;
                }
            }

            // Pressing and releasing over the same cell selects it, while dragging from one cell
            // to another leaves the selection as it was.
            if (moveSelect == downSelect)
            {
                selectDigit = moveSelect;
            }

            //Handling pressing down digit operation.
            if (upRec.Contains(e.X, e.Y))
            {
                // A release inside the pressed half adds one more step on top of any timer ticks,
                // so a click released before the first 200 ms tick changes the value by exactly
                // one place value, e.g. +0.1 on the 0.1 cell. The rectangle is then cleared so
                // that a later release there does not step again.
                Value += (float)GetDigitDelta(selectDigit);
                upRec = new Rectangle();
            }

            if (downRec.Contains(e.X, e.Y))
            {
                // This is the same single step for the lower half, followed by clearing downRec.
                Value -= (float)GetDigitDelta(selectDigit);
                downRec = new Rectangle();
            }

            // All press state ends here, wherever the pointer was released.
            this.upTimer.Enabled = false;
            this.downTimer.Enabled = false;
            this.upperMouseDown = false;
            this.lowerMouseDown = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// OnMouseMove
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Every pointer move repaints the whole control.
            Invalidate();
            base.OnMouseMove(e);
        }

        /// <summary>
        /// OnPaint
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn into an off-screen bitmap and copied in one call at the end, so
            // the cells never appear one by one.
            using (Bitmap bmp = new Bitmap(Width, Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(backColor);
                    // Both lists are rebuilt from the current Value on each paint, which keeps the
                    // hit-test rectangles in step with what is shown.
                    labelContainer.Clear();
                    InitialTargetLables();

                    // isDecimal and isMinus are not reset inside the loop. Once the point slot has
                    // been laid out, every later slot to its left is shifted by decimalWidth + 10
                    // = 22 px, the width of the point slot.
                    double deltaMax = GetMaxDelta(); bool isDecimal = false, isMinus = false;
                    bool isCurSelect = false;

                    // i runs over the Digits digit cells plus the point and sign slots, from the
                    // right (0) to the left.
                    for (int i = 0; i < Digits+2/*include minus and decimal*/; i++)
                    {
                        if (selectDigit == i) isCurSelect = true;
                        else isCurSelect = false;

                        Rectangle r = new Rectangle(); int width, height;

                        //measure label width and height: if decimal, width = 22, if minus, width = 42 or 45
                        if (i == 0 && Decimals == 0) //Error guard: when Decimal equal to 0, give up the first digit painting, cause it's mistaken.
                        {
                            // With no decimals, slot 0 becomes a 22 px placeholder that is never
                            // drawn. Setting isDecimal here shifts every later digit by the same
                            // 22 px.
                            width = 22; height = lblHeight; isDecimal = true;
                        }
                        else
                        {
                            if (IsNumberDigit(i) == DigitType.Decimal)
                            {
                                width = 22; height = lblHeight; isDecimal = true;
                            }
                            else if (IsNumberDigit(i) == DigitType.Minus)
                            {
                                // The sign slot is narrower than a digit cell: 42 px when Digits
                                // is 7, and 45 px otherwise.
                                if (Digits > 6) width = 42; else width = 45; 
                                height = lblHeight; isMinus = true;
                            }
                            else
                            {
                                width = lblWidth; height = lblHeight;
                            }
                        }

                        if (!isDecimal && !isMinus)
                        {
                            // Digits right of the point are placed one lblWidth per index from the
                            // right edge. With Width 470, lblWidth 66 and rightMargin 7, slot 0
                            // starts at 470 - 66 - 7 = 397 and slot 1 at 331.
                            r = new Rectangle(Width - (i + 1) * lblWidth - rightMargin, topMargin, width, height);
                        }

                        if (isDecimal && !isMinus)
                        {
                            // The point slot and all digits left of it use this formula. With
                            // Decimals 2 and the same sizes, the point (i = 2) starts at 470 - 132
                            // - 7 - 12 - 10 = 309, right where slot 1 begins, and slot 3 starts at
                            // 470 - 198 - 29 = 243.
                            r = new Rectangle(Width - (i) * lblWidth - rightMargin - decimalWidth - 10, topMargin, width, height);
                        }

                        if (isDecimal && isMinus)
                        {
                            // The sign slot ends flush at the left edge of the cell at index i -
                            // 1. With Digits 6, Decimals 2 and width 45, the sign at i = 7 starts
                            // at 470 - 396 - 29 - 45 = 0.
                            r = new Rectangle(Width - (i - 1) * lblWidth - rightMargin - decimalWidth - 10 - width, topMargin, width, height);
                        }

                        labelContainer.Add(r);

                        //Error guard: when Decimal equal to zero, "$" mark is missed, we need to add it.
                        if (Decimals == 0 && i == 0)
                        {
                            // With no decimals the text has no point character, so an entry is
                            // inserted at index 0 to keep labels aligned with the slot indices.
                            // The insert happens after InitialTargetLables, so labels then holds
                            // Digits + 3 entries.
                            labels.Insert(0, "$");
                        }

                        // Empty entries, i.e. positions beyond the text, leave the slot blank,
                        // though its rectangle is still recorded for hit-testing.
                        if (!string.IsNullOrEmpty(labels[i]))
                        {
                            if (labels[i] == "$")
                            {
                                continue;
                            }
                            else if (labels[i] == ".") //decimal label
                            {
                                // The point is a decimalWidth square placed three fifths of the
                                // cell height below topMargin.
                                using (SolidBrush pointBrush = new SolidBrush(textColor)) g.FillRectangle(pointBrush, r.Left + 5, r.Height * 3 / 5 + topMargin, decimalWidth, decimalWidth);
                            }
                            else if (labels[i] == "-") //minus sign label
                            {
                                // The minus is a bar minusWidth wide and 10 px high, centred in
                                // its slot. When the value overflows the cells, every label is
                                // "-", so every slot shows this bar.
                                using (SolidBrush minusBrush = new SolidBrush(textColor)) g.FillRectangle(minusBrush, r.Left + (r.Width - minusWidth) / 2, (r.Height - 10) / 2 + topMargin, minusWidth, 10);
                            }
                            else //numeric label
                            {
                                Font font = Font;

                                // The text is centred in the cell using the size from
                                // Native.MeasureString, with fixed nudges of 1 px across and 2 px
                                // down.
                                Size textSize = Native.MeasureString(this.Handle, labels[i], r, font);
                                int stringX = (r.Width - textSize.Width) / 2 + 1;
                                int strintY = (r.Height - textSize.Height) / 2 + 2;

                                SolidBrush backBrush;
                                SolidBrush blackBrush;

                                if (isCurSelect)
                                {
                                    backBrush = new SolidBrush(textColor);
                                    blackBrush = new SolidBrush(Color.Black);
                                    SolidBrush whiteBrush = new SolidBrush(Color.White);
                                    SolidBrush activeTxtBrush = new SolidBrush(activeTextColor);

                                    // The selected cell uses the active background image and text
                                    // colour, whether or not a half is held.
                                    g.DrawImage(activeBackImage, r, new Rectangle(0, 0, activeBackImage.Width, activeBackImage.Height), GraphicsUnit.Pixel);

                                    g.DrawString(labels[i], font, activeTxtBrush, r.Left + stringX, r.Top + strintY);

                                    // For a held upper half, the digit's top part is redrawn in
                                    // black. DrawString into blackUpRec clips the text to that
                                    // rectangle, which ends just above the mid-line.
                                    if (upperMouseDown)
                                    {
                                        // (r.Width - 18) / 2 centres an 18 px arrow. The up arrow
                                        // sits 8 px below the cell top and the down arrow 18 px
                                        // above its bottom.
                                        GraphicsHelper.DrawImageWithDefaultColorKey(g, blackUp, r.Left + (r.Width - 18) / 2, r.Top + 8);
                                        Rectangle blackUpRec = new Rectangle(r.X + stringX, r.Y + strintY, r.Width - stringX, r.Height / 2 - 1 - strintY);
                                        g.DrawString(labels[i], font, blackBrush, blackUpRec);
                                    }
                                    else
                                        GraphicsHelper.DrawImageWithDefaultColorKey(g, grayUp, r.Left + (r.Width - 18) / 2, r.Top + 8);

                                    // For a held lower half, the whole digit is drawn in black and
                                    // then its upper part is redrawn in the active colour, so only
                                    // the lower part stays black.
                                    if (lowerMouseDown)
                                    {
                                        GraphicsHelper.DrawImageWithDefaultColorKey(g, blackDown, r.Left + (r.Width - 18) / 2, r.Bottom - 18);
                                        g.DrawString(labels[i], font, blackBrush, r.Left + stringX, r.Top + strintY);
                                        Rectangle blackDownRec = new Rectangle(r.X + stringX, r.Y + strintY, r.Width - stringX, r.Height / 2 - 1 - strintY);
                                        g.DrawString(labels[i], font, activeTxtBrush, blackDownRec);
                                    }
                                    else
                                        GraphicsHelper.DrawImageWithDefaultColorKey(g, grayDown, r.Left + (r.Width - 18) / 2, r.Bottom - 18);

                                    // A 2 px mid-line splits the cell into its up and down halves;
                                    // it is white on the selected cell and black on the others.
                                    g.FillRectangle(whiteBrush, r.Left, (r.Height - 2) / 2 + topMargin, r.Width, 2);

                                    // These brushes are created on every paint, so they are
                                    // disposed here.
                                    backBrush.Dispose();
                                    blackBrush.Dispose();
                                    whiteBrush.Dispose();
                                    activeTxtBrush.Dispose();
                                }
                                else
                                {
                                    backBrush = new SolidBrush(textColor);
                                    blackBrush = new SolidBrush(Color.Black);
                                    g.DrawImage(backImage, r, new Rectangle(0, 0, backImage.Width, backImage.Height), GraphicsUnit.Pixel);
                                    g.DrawString(labels[i], font, backBrush, r.Left + stringX, r.Top + strintY);
                                    g.FillRectangle(blackBrush, r.Left, (r.Height - 2) / 2 + topMargin, r.Width, 2);

                                    backBrush.Dispose();
                                    blackBrush.Dispose();

                                    #region Vertical dash line
                                    // Half-dash lines are drawn only on unselected cells. Slot 0
                                    // gets a left half-dash unless it is the 0.1 digit, i.e. when
                                    // Decimals is 1; with Decimals 2 it is the 0.01 digit and gets
                                    // one.
                                    if (i == 0)
                                    {
                                        //Do not need to take whether Decimal is 0 into consideraton.
                                        if (Math.Abs(GetDigitDelta(i) - 0.1) >= 0.00001) //When cur digit is not the 0.1 digit, paint left half-dash
                                            GraphicsHelper.DrawImageWithDefaultColorKey(g,
                                                        halfDashLine,
                                                        new Rectangle(r.Left, r.Top + 15, halfDashLine.Width, r.Height - 30),
                                                        new Rectangle(0, 0, halfDashLine.Width, halfDashLine.Height));
                                    }
                                    else
                                    {
                                        // Among the other digits, the 0.1 digit gets only a right
                                        // half-dash and the units digit only a left one, or none
                                        // if units is the highest place. The highest place from
                                        // GetMaxDelta gets only a right half-dash, and every
                                        // remaining digit gets both.
                                        if (Math.Abs(GetDigitDelta(i) - 0.1) < 0.00001) //When cur digit is the 0.1 digit, paint right half-dash
                                            GraphicsHelper.DrawImageWithDefaultColorKey(g,
                                                                halfDashLine,
                                                                new Rectangle(r.Right - 1, r.Top + 15, halfDashLine.Width, r.Height - 30),
                                                                new Rectangle(0, 0, halfDashLine.Width, halfDashLine.Height));
                                        else if (Math.Abs(GetDigitDelta(i) - 1) < 0.00001) //When cur digit is 1
                                        {
                                            if (Math.Abs(deltaMax - 1) >= 0.00001) //Max is not 1, paint left half-dash 
                                                GraphicsHelper.DrawImageWithDefaultColorKey(g,
                                                                halfDashLine,
                                                                new Rectangle(r.Left, r.Top + 15, halfDashLine.Width, r.Height - 30),
                                                                new Rectangle(0, 0, halfDashLine.Width, halfDashLine.Height));
                                        }
                                        else if (Math.Abs(deltaMax - GetDigitDelta(i)) < 0.00001) //current is max, paint right half-dash.
                                            GraphicsHelper.DrawImageWithDefaultColorKey(g,
                                                                halfDashLine,
                                                                new Rectangle(r.Right - 1, r.Top + 15, halfDashLine.Width, r.Height - 30),
                                                                new Rectangle(0, 0, halfDashLine.Width, halfDashLine.Height));
                                        else
                                        {
                                            GraphicsHelper.DrawImageWithDefaultColorKey(g,
                                                                halfDashLine,
                                                                new Rectangle(r.Left, r.Top + 15, halfDashLine.Width, r.Height - 30),
                                                                new Rectangle(0, 0, halfDashLine.Width, halfDashLine.Height));

                                            GraphicsHelper.DrawImageWithDefaultColorKey(g,
                                                                halfDashLine,
                                                                new Rectangle(r.Right - 1, r.Top + 15, halfDashLine.Width, r.Height - 30),
                                                                new Rectangle(0, 0, halfDashLine.Width, halfDashLine.Height));
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }

                // The finished bitmap is drawn through a Graphics from CreateGraphics rather than
                // e.Graphics. Both the bitmap and that Graphics are disposed when their using
                // blocks end.
                using (Graphics g2 = CreateGraphics())
                {
                    g2.DrawImage(bmp, 0, 0);
                }
            }
        }

        /// <summary>
        /// This is left empty because OnPaint clears the whole bitmap with backColor, so a separate
        /// background pass would only paint the area twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //We don't need background painting, cause all lables will be painted.
        }

        /// <summary>
        /// Initial Labels
        /// </summary>
        private void InitialTargetLables()
        {
            // labels is rebuilt from ValueText with one character per cell, the rightmost
            // character first.
            labels.Clear();

            int max;

            // max is the longest text that fits: the Digits digits and the point, plus one more
            // for a leading minus when Value is negative.
            if (Value >= 0) max = Digits + 1; else max = Digits + 2;

            string valueString = ValueText;

            //Format string value return '-0000000'.
            if (valueString.Length <= max)
            {
                for (int i = 0; i < Digits+2; i++)
                {
                    if (i < valueString.Length)
                    {
                        // Reading from the end puts the last character at index 0. A text of
                        // "12.50" with Digits 6 gives "0", "5", ".", "2", "1" followed by three
                        // empty entries.
                        labels.Add(valueString[valueString.Length - i - 1].ToString());
                    }
                    else
                    {
                        labels.Add("");
                    }
                }
            }
            else
            {
                // A text that is too long fills every cell with "-", which OnPaint draws as bars.
                for (int i = 0; i < Digits + 2; i++)
                {
                    labels.Add("-");
                }
            }
        }

        /// <summary>
        /// Find delta value by current index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private double GetDigitDelta(int index)
        {
            // Point, sign and out-of-range slots have no place value and yield NaN. With Decimals
            // 2, index 0 gives 10^-2 = 0.01, 1 gives 0.1, 3 gives 10^(3-2-1) = 1 and 4 gives 10,
            // because the extra -1 above the point skips its slot. With Decimals 0, index 1 gives
            // 10^0 = 1, the units digit behind the placeholder.
            if (IsNumberDigit(index) != DigitType.Numeric)
                return double.NaN;

            //The reason index-1 to ensure 100 will be painted a half line, and 10 a full line
            //But index is a right-to-left order, so +Decimals.
            return Math.Pow(10, index - Decimals > 0 ? index - Decimals - 1 : index - Decimals);
        }

        private double GetMaxDelta()
        {
            // The scan runs from the leftmost text position toward the right and takes the first
            // numeric slot, which is the highest place in the current text. It returns 0 when the
            // text is empty or has no numeric slot.
            string valueString = ValueText;
            double delta = 0;

            //Find max delta by iterate to the left, if the first digit equal to the length of ValueTest, delta = 0.1
            for (int i = valueString.Length - 1; i >= 0; i--)
            {
                if (IsNumberDigit(i) == DigitType.Numeric)
                {
                    //If Decimals == 0, ValueText.Length is less 1 than Digits, 
                    //So if ValueText[index] is first non-empty digit, min delta is 1.
                    if (Decimals == 0 && Value >= 0) 
                        i++;

                    // With Decimals 2 and text "12.50", i = 4 is numeric and gives 10^(4-2-1) =
                    // 10. With Decimals 0 and text "12", i = 1 becomes 2 and gives 10^1 = 10.
                    // Negative values get no shift.
                    delta = Math.Pow(10, i - Decimals > 0 ? i - Decimals - 1 : i - Decimals);
                    break;
                }
            }

            return delta;
        }

        /// <summary>
        /// Get if current point is a number digit
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private DigitType IsNumberDigit(int index)
        {
            // With no decimals, the limit is the text length, which is the sign's slot index after
            // the placeholder shift. Otherwise the limit is Digits + 1, the last slot.
            string valueString = ValueText;
            int max = 0;
            if (Decimals == 0)
                max = valueString.Length;
            else
                max = Digits + 2 - 1;

            // Any index outside 0 to max is None.
            if (index < 0 || index > max) return DigitType.None;

            else if (index == Decimals && index > 0/*Decimals != 0, now index equal to 0*/)
            { 
                return DigitType.Decimal;
            }

            else if (Value < 0 && index == max)
            {
                // The limit slot counts as the sign only while Value is negative; for other values
                // it counts as numeric.
                return DigitType.Minus;
            }

            else
                return DigitType.Numeric;
        }

        #region DigitType
        /// <summary>
        /// These are the slot kinds IsNumberDigit returns, and GetDigitDelta and OnPaint give a
        /// place value only to Numeric slots.
        /// </summary>
        private enum DigitType
        {
            None = 0,
            Numeric = 1,
            Decimal = 2,
            Minus = 3
        }

        #endregion

    }
}
