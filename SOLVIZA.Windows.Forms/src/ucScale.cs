/*
 * Horizontal scale picker with 41 selectable slots drawn on a 1600-pixel-wide offscreen frame, of
 * which the 796-pixel control shows a window that can be dragged or scrolled by keys. Every tenth
 * slot has a long tick labelled Setpoint plus a multiple of ScaleValue, and each slot is worth
 * ScaleValue divided by 10, so SelectedValue is Setpoint when slot 20, the centre, is chosen. A
 * tap selects a slot when press and release land on the same slot, while moving the pointer in
 * between drags the frame within bounds. Left and Right key releases move a keyboard cursor
 * (_preSelect), scroll the frame to keep it visible and select it, returning to the centre slot
 * when stepping past either end. Each paint redraws the whole frame and copies the visible part
 * through a bitmap buffer.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.OS;

#endregion

namespace SOLVIZA.Windows.Forms
{
	public class ucScale : ucBaseControl
	{
        #region Delegates

        /// <summary>
		/// Occurs when the SelectedIndex is changed
		/// </summary>
        public delegate void OnSelectedIndexChangedHandler();

        #endregion Delegates

        #region Fields

        /// <summary>
        /// Select item change event
        /// </summary>
        public OnSelectedIndexChangedHandler OnSelectedIndexChanged = null;

        /// <summary>
        /// Layout in pixels: slots start 21 pixels into the frame and are 38 wide, so the 41 slots
        /// cover frame x 21 to 1579 of its 1600 pixels.
        /// </summary>
        private int SCALE_WIDTH = 796;
        private int SCALE_HEIGHT = 148;
        private int SCALE_ITEM_WIDTH = 38;
        private int SCALE_ITEM_COUNT = 41;
        private int SCALE_LINE_WIDTH = 4;

        private int FRAME_WIDTH = 1600;
        private int FRAME_HEIGHT = 150;

        /// <summary>
        /// Slots per labelled step; slot i is a long labelled tick when i is a multiple of 10,
        /// giving labelled ticks at slots 0, 10, 20, 30 and 40.
        /// </summary>
        private int SCALE_NUM = 10;
        private int LEFT_PADDING = 21;

        private Color _lineClr = ThemesManager.Theme.LabelBoxActivedBackColor;
        private Color _activeClr = ThemesManager.Theme.LabelBoxBackColor;
        private Color _selectClr = Color.Orange;

        private Font _labelFont = new Font("Bitstream Vera Sans Mono", 16, FontStyle.Regular); 

        private Bitmap _frame = null;

        int _decimals = 2;
        double _setpoint = 0;
        double _scaleValue = 0.1;
        int _selectedIndex = 20;

        /// <summary>
        /// Frame offset from the control's left edge, kept between SCALE_WIDTH - FRAME_WIDTH (-804)
        /// and 0; -402 is half of 804, which puts slot 20's centre (frame x 800) at control x 398,
        /// the middle of the control.
        /// </summary>
        Point _frameLocation = new Point(-402, 0);
        bool _isMouseDown = false;
        /// <summary>
        /// Slot hit by the last press, -1 if none; the release must land on the same slot to select
        /// it, and DrawFrame highlights it while pressed.
        /// </summary>
        int _mouseDownIndex = -1;

        /// <summary>
        /// Keyboard cursor moved by Left and Right; it is resynchronised with SelectedIndex
        /// whenever the selection is made by tap, reset or a change of Selected.
        /// </summary>
        int _preSelect = 0;
        #endregion Fields

        #region Constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="ucScale"/> class.
        /// </summary>
        public ucScale()
        {
            this.BackColor = ThemesManager.Theme.BackColor;
            Frame = new Bitmap(FRAME_WIDTH,FRAME_HEIGHT);
            _frameLocation = new Point(-402, 0);
        }

		#endregion Constructors
		/// <summary>
		/// The setter ignores the given value and always applies the fixed 796×148 scale size.
		/// </summary>
		public new System.Drawing.Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = new System.Drawing.Size(SCALE_WIDTH, SCALE_HEIGHT);
            }
        }

        private bool ShouldSerializeWidth()
        {
            return true;
        }
         public Bitmap Frame
         {
             get { return _frame; }
             // Disposes the previous bitmap before storing the new one, so assigning null, as
             // Dispose does, also releases the current frame.
             protected set 
             {
                 if (_frame != null)
                 {
                     try
                     {
                         _frame.Dispose();
                         _frame = null;
                     }
                     catch
                     { }
                 }
                 _frame = value; 
             }
         }

         public int Decimals
         {
             get { return _decimals; }
             set { _decimals = value; }
             
         }
         private bool ShouldSerializeDecimals()
         {
             return false;
         }
         public double Setpoint
         {
             get { return _setpoint; }
             set { _setpoint = value; }
             
         }
         private bool ShouldSerializeSetpoint()
         {
             return false;
         }
         public double ScaleValue
         {
             get { return _scaleValue; }
             set { _scaleValue = value; }
             
         }
         private bool ShouldSerializeScaleValue()
         {
             return false;
         }
         /// <summary>
         /// Private setter raises OnSelectedIndexChanged on every assignment, even when the index
         /// is unchanged.
         /// </summary>
         public int SelectedIndex
         {
             get { return _selectedIndex; }
             private set 
             {
                 _selectedIndex = value;
                 if (OnSelectedIndexChanged != null) OnSelectedIndexChanged();
             }
         }
         private bool ShouldSerializeSelectedIndex()
         {
             return false;
         }
         public double SelectedValue
         {
             get 
             {
                 // Each slot is ScaleValue/10 away from the centre slot 20; with Setpoint 5,
                 // ScaleValue 0.1 and slot 23 the result is 5 + 0.01 × 3 = 5.03.
                 return Setpoint+ScaleValue/SCALE_NUM * (SelectedIndex - SCALE_NUM * 2); 
             }
         }
         /// <summary>
         /// Returns selection, keyboard cursor and scroll position to the centred default and
         /// repaints.
         /// </summary>
         public void Reset()
         {
             SelectedIndex = SCALE_NUM * 2;
             _preSelect = SelectedIndex;
             _frameLocation = new Point(-402, 0);
             Refresh();
         }
      
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The press point is where drags start measuring; a press between slots leaves
            // _isMouseDown false, so it neither drags nor selects.
            _startPoint = new Point(e.X, e.Y);
            Point frmPoint = PointToFrame(e.X, e.Y);
            for (int i = 0; i < SCALE_ITEM_COUNT; i++)
            {
                int x = LEFT_PADDING + i * SCALE_ITEM_WIDTH;
                if (frmPoint.X >= x && frmPoint.X <= x + SCALE_ITEM_WIDTH)
                {
                    _isMouseDown = true;
                    _mouseDownIndex = i;
                    break;
                }
            }
            this.Refresh();
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_isMouseDown)
            {
                // Moves made of more than a full control width in one step are ignored; otherwise
                // the frame follows the pointer and is held at -804 on the left and 0 on the
                // right.
                int dx = e.X - _startPoint.X;
                if (Math.Abs(dx) > SCALE_WIDTH) return;
                
                if (_frameLocation.X + dx <= SCALE_WIDTH - FRAME_WIDTH)
                {
                    _frameLocation.X = SCALE_WIDTH - FRAME_WIDTH;
                    // The start point is moved to the current pointer in every branch, so each
                    // move applies only the distance since the previous move.
                    _startPoint = new Point(e.X, e.Y);
                }
                else if (_frameLocation.X + dx >= 0)
                {
                    _frameLocation.X = 0;
                    _startPoint = new Point(e.X, e.Y );
                }
                else
                {
                    _frameLocation.X += dx;
                    _startPoint = new Point(e.X, e.Y);
                }
                this.Refresh();
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Utils.TouchingSound();
            
            if (_isMouseDown)
            {
                int index=-1;
                Point frmPoint = PointToFrame(e.X, e.Y);
                for (int i = 0; i < SCALE_ITEM_COUNT; i++)
                {
                    int x = LEFT_PADDING + i * SCALE_ITEM_WIDTH;
                    if (frmPoint.X >= x && frmPoint.X <= x + SCALE_ITEM_WIDTH)
                    {
                        index = i;
                        break;
                    }
                }
                // Selection changes only when the release slot equals the pressed slot; a drag
                // that ends over a different slot keeps the old selection but still syncs the
                // keyboard cursor.
                if(index>=0 && index==_mouseDownIndex)
                SelectedIndex = index;
                _preSelect = SelectedIndex;

                _isMouseDown = false;
                this.Refresh();
            }
        }
        #region Privates
        Point _startPoint;
        /// <summary>
        /// Converts a control x to frame x by removing the scroll offset; y is unchanged because
        /// the frame is never scrolled vertically.
        /// </summary>
        Point PointToFrame(int x,int y)
        { return new Point(x- _frameLocation.X,y); }

        void DrawFrame()
        {
          
            if (Frame == null) Frame = new Bitmap(FRAME_WIDTH, FRAME_HEIGHT);
            Graphics g = Graphics.FromImage(Frame);
            g.Clear(BackColor);

            SolidBrush lineBrush = new SolidBrush(_lineClr);
            SolidBrush selectBrush = new SolidBrush(_selectClr);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // Baseline across the whole frame at y 140; every tick and slot outline reaches down
            // to it.
            g.FillRectangle(lineBrush, new Rectangle(0, 140, FRAME_WIDTH, SCALE_LINE_WIDTH));

            int num = -2;
            int x = 0;
            int startY = 0;
            int itemHeight = 0;
            for (int i = 0; i < SCALE_ITEM_COUNT; i++)
            {
                // Long ticks start at y 65 and are 75 high, short ones start at y 95 and are 45
                // high, so both end at the baseline at 140.
                startY = i % SCALE_NUM == 0 ? 65 : 95;
                itemHeight = i % SCALE_NUM == 0 ? 75 : 45;

                // Centres the 4-pixel tick in its 38-pixel slot: slot 0 gives x = 21 + 17 = 38.
                x = LEFT_PADDING + i * SCALE_ITEM_WIDTH + (SCALE_ITEM_WIDTH - SCALE_LINE_WIDTH) / 2;

                if (i % SCALE_NUM == 0)
                {
                    g.FillRectangle(lineBrush, new Rectangle(x, startY, SCALE_LINE_WIDTH, itemHeight));

                    // Label value counts up from -2 at slot 0, so slots 0, 10, 20, 30 and 40 show
                    // Setpoint - 2, -1, 0, +1 and +2 times ScaleValue, centred in an 80-pixel box
                    // over the tick.
                    string txt = XmasCE.Conversion.TextConverter.Format((Setpoint + num * ScaleValue), Decimals, false);
                    g.DrawString(txt, _labelFont, lineBrush, new Rectangle(x + 1 - 40, 25, 80, 30), sf);
                    num++;

                }
                // The pressed slot is shaded before the dashed outline is drawn, so the outline
                // stays visible over it.
                if (_isMouseDown && i == _mouseDownIndex)
                {
                    x = LEFT_PADDING + i * SCALE_ITEM_WIDTH;
                    SolidBrush activeBrush = new SolidBrush(_activeClr);
                    g.FillRectangle(activeBrush, new Rectangle(x, startY, SCALE_ITEM_WIDTH, itemHeight));
                    activeBrush.Dispose();
                }

                // Dashed outline of the slot: top edge at the tick's start height and both sides
                // down to the baseline.
                Pen p = new Pen(_lineClr);
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                g.DrawLine(p, LEFT_PADDING + i * SCALE_ITEM_WIDTH, startY, LEFT_PADDING + i * SCALE_ITEM_WIDTH + SCALE_ITEM_WIDTH, startY);

                g.DrawLine(p, LEFT_PADDING + i * SCALE_ITEM_WIDTH, startY, LEFT_PADDING + i * SCALE_ITEM_WIDTH, 140);

                g.DrawLine(p, LEFT_PADDING + i * SCALE_ITEM_WIDTH + SCALE_ITEM_WIDTH, startY, LEFT_PADDING + i * SCALE_ITEM_WIDTH + SCALE_ITEM_WIDTH, 140);
                p.Dispose();

                // The selected slot is filled last, covering its tick and outline.
                if (i == SelectedIndex)
                    g.FillRectangle(selectBrush, new Rectangle(LEFT_PADDING + i * SCALE_ITEM_WIDTH, startY, SCALE_ITEM_WIDTH, itemHeight));

            }
            selectBrush.Dispose();
            lineBrush.Dispose();
            sf.Dispose();
            g.Dispose();
        }
        #endregion Privates
        #region Overrides

        /// <summary>
        /// Rebuilds the full frame on every paint, then copies it into the control-sized buffer at
        /// the scroll offset so only the visible window appears.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gr = e.Graphics;
            Bitmap img = new Bitmap(this.Width, Height);
            Graphics graphics = Graphics.FromImage(img);
            graphics.Clear(BackColor);

            DrawFrame();

            graphics.DrawImage(Frame, _frameLocation.X, _frameLocation.Y,
                     new Rectangle(0, 0, Frame.Width, Frame.Height), GraphicsUnit.Pixel);

            Pen linePen = new Pen(_lineClr, 1f);
            linePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            graphics.DrawLine(linePen, 0, 1, this.Width, 1);
            linePen.Dispose();
            // While the control is selected, a rounded border inset by one pixel marks it.
            if (Selected)
            {
                GraphicsHelper.DrawHollowRoundRectangle(graphics, DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr,
                    new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2), 24, 24);
            }

            gr.DrawImage(img, 0, 0);

            graphics.Dispose();
            img.Dispose();
            
        }

        /// <summary>
        /// Left empty because OnPaint clears its own buffer with BackColor and covers the whole
        /// control.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

         protected override void Dispose(bool disposing)
        {
            if (_labelFont != null)
            {
                _labelFont.Dispose();
                _labelFont = null;
            }
            Frame = null;
            base.Dispose(disposing);
        }

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                // When Selected actually changes, the keyboard cursor restarts from the current
                // selection.
                if (base.Selected == value) return;
                _preSelect = SelectedIndex;
                base.Selected = value;
            }
        }
        #endregion Overrides

        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                    // The cursor moves one slot left; if it is still on the scale, the frame
                    // scrolls right just far enough to bring the slot's left edge to x 0, then
                    // that slot is selected.
                    _preSelect--;
                    if (_preSelect >= 0 && _preSelect < SCALE_ITEM_COUNT)
                    {
                        e.Handled = true;

                        if (LEFT_PADDING + _preSelect * SCALE_ITEM_WIDTH + _frameLocation.X < 0)
                            _frameLocation.X -= LEFT_PADDING + _preSelect * SCALE_ITEM_WIDTH + _frameLocation.X;
                        SelectedIndex = _preSelect;
                        this.Refresh();
                    }
                    else
                    {
                        // Stepping past either end returns selection, cursor and scroll to the
                        // centre slot 20.
                        e.Handled = true;
                        SelectedIndex = SCALE_NUM * 2;
                        _frameLocation = new Point(-402, 0);
                        _preSelect = SelectedIndex;
                        this.Refresh();
                    }
                    break;
                case Keys.Right:
                    // Moving right scrolls the frame left by the amount the slot's right edge
                    // passes the 796-pixel control width; slot 21 at offset -402 has its right
                    // edge at 21 + 798 - 402 = 417, so no scroll is needed.
                    _preSelect++;
                    if (_preSelect >= 0 && _preSelect < SCALE_ITEM_COUNT)
                    {
                        e.Handled = true;
                        if (LEFT_PADDING + _preSelect * SCALE_ITEM_WIDTH + SCALE_ITEM_WIDTH + _frameLocation.X > SCALE_WIDTH)
                            _frameLocation.X -= LEFT_PADDING + _preSelect * SCALE_ITEM_WIDTH + SCALE_ITEM_WIDTH + _frameLocation.X - SCALE_WIDTH;
                        
                        SelectedIndex = _preSelect;
                        this.Refresh();
                    }
                    else
                    {
                        e.Handled = true;
                        SelectedIndex = SCALE_NUM * 2;
                        _frameLocation = new Point(-402, 0);
                        _preSelect = SelectedIndex;
                        this.Refresh();
                    }
                    break;
                case Keys.Enter:
                    // Enter only clears Selected; it does not set Handled, so the return value
                    // depends on what Handled held before.
                    if (Selected)
                    {
                        Selected = false;
                    }
                    break;
                case Keys.Up:
                    break;
            }
           
           return e.Handled;

           
        }

        
	}
}
