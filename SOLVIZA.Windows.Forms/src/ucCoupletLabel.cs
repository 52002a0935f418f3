/*
 * Draws a themed label with a main line (Text) and an optional second line (SecondText), plus an
 * optional image, border, selection frame and pressed look. OnPaint renders everything into an
 * offscreen bitmap in a fixed order: background, border, second line, main line, image, selection
 * frame, then darkening. It copies that bitmap to the screen in one step. PaintText picks the text
 * colour from Enabled and Active, can shrink the font to fit, and draws either through native
 * DrawText (ellipsis) or through Graphics.DrawString. Mouse handling only runs while a Click
 * handler is subscribed, and DefWndProc can forward clicks and gestures to the parent instead.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using XmasCE.OS;
using System.Windows.Forms;

using System.ComponentModel;
using static SOLVIZA.Resources.ThemesManager;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 显示两行文本的Label
    /// </summary>
    public class ucCoupletLabel : ucBaseControl
    {
        private const int Italic_RightAligment_Offset = 5;
        /// <summary>
        /// These font and colour values are the defaults that ShouldSerializeFont and
        /// ShouldSerializeForeColor compare against, so changing one here also means changing its
        /// check. In design mode the border colour is also switched to the theme's button border
        /// colour.
        /// </summary>
        public ucCoupletLabel()
        {
            this.Font = new System.Drawing.Font( "Lucida Sans Unicode" , 16 , FontStyle.Regular );
            this.BackColor = Theme.WorkspaceBackClr;
            this.ForeColor = Theme.InfoTextClr;
            if ( IsDesignMode )
            {
                this.BorderColor = Theme.ButtonBorderClr;
            }
        }

        protected override void Dispose( bool disposing )
        {
            try
            {
                if ( disposing )
                {
                }
            }
            catch { }
            finally { base.Dispose( disposing ); }
        }

        #region Designer 组件
        /// <summary>
        /// The override stores the colour in its own field instead of the base control, and setting
        /// it does not repaint. The field's initial theme value is replaced by the constructor, and
        /// OnPaint reads it only when Transparent is false.
        /// </summary>
        public override Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }
        public Color _backColor = Theme.LabelBoderClr;

        /// <summary>
        /// Returns true when the family, size or style differs from the constructor's default, so
        /// the designer persists only a changed font.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return !this.Font.Name.Equals( "Lucida Sans Unicode" ) ||
                this.Font.Size != 16 ||
                !(this.Font.Style == FontStyle.Regular);
        }

        private bool ShouldSerializeForeColor()
        {
            return !(this.ForeColor == Theme.InfoTextClr);
        }

        private bool _FormatTextAsRange = false;
        /// <summary>
        /// FormatTextAsRange and FormatTextAsPUnit exclude each other: turning one on clears the
        /// other's backing field directly. It repaints only when the value actually changes.
        /// </summary>
        public bool FormatTextAsRange
        {
            get { return _FormatTextAsRange; }
            set
            {
                if ( _FormatTextAsRange != value )
                {
                    _FormatTextAsRange = value;
                    if ( _FormatTextAsRange ) _FormatTextAsPUnit = false;
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Returning false means the designer never persists this flag, so it has to be set in code
        /// at run time.
        /// </summary>
        private bool ShouldSerializeFormatTextAsRange()
        {
            return false;
        }

        private bool _FormatTextAsPUnit = false;
        public bool FormatTextAsPUnit
        {
            get { return _FormatTextAsPUnit; }
            set
            {
                if ( _FormatTextAsPUnit != value )
                {
                    _FormatTextAsPUnit = value;
                    if ( _FormatTextAsPUnit ) _FormatTextAsRange = false;
                    Refresh();
                }
            }
        }
        private bool ShouldSerializeFormatTextAsPUnit()
        {
            return false;
        }

        /// <summary>
        /// The backing field starts as null, and the setter repaints on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public string _secondText;
        public string SecondText
        {
            get { return _secondText; }
            set
            {
                _secondText = value;
                Refresh();
            }
        }

        private Image image = null;
        /// <summary>
        /// Repaints only when a different image reference is assigned. OnPaint also uses this
        /// image's size to place ActiveImage.
        /// </summary>
        public Image Image
        {
            get { return this.image; }
            set
            {
                if ( this.image != value )
                {
                    this.image = value;
                    this.Refresh();
                }
            }
        }

        private Image activeImage = null;
        /// <summary>
        /// Drawn instead of Image while Active is true, in the rectangle computed from Image's
        /// size.
        /// </summary>
        public Image ActiveImage
        {
            get { return this.activeImage; }
            set
            {
                if ( this.activeImage != value )
                {
                    this.activeImage = value;
                    this.Refresh();
                }
            }
        }

        private Color borderColor = System.Drawing.Color.FromArgb( 69 , 69 , 69 );
        public Color BorderColor
        {
            get { return this.borderColor; }
            set { this.borderColor = value; }
        }

        private bool ShouldSerializeBorderColor()
        {
            return !(this.BorderColor == Theme.LightLineClr);
        }

        //默认失能状态下的前景色
        private Color disabledForeColor = Theme.DisabledTextClr;
        public Color DisabledForeColor
        {
            get { return this.disabledForeColor; }
            set { this.disabledForeColor = value; }
        }
        private bool ShouldSerializeDisabledForeColor()
        {
            return !(this.DisabledForeColor == Theme.DisabledTextClr);
        }

        /// <summary>
        /// Text colour used by PaintText while the control is Active and enabled. There is no
        /// public setter, so it stays the theme value.
        /// </summary>
        private Color activedForeColor = Theme.ActivedTextClr;
        private TextImageRelationStyle textImageRelationStyle = TextImageRelationStyle.Overlay;
        public TextImageRelationStyle TextImageRelationStyle
        {
            get { return this.textImageRelationStyle; }
            set { this.textImageRelationStyle = value; }
        }
        private bool ShouldSerializeTextImageRelation()
        {
            return !(this.TextImageRelationStyle == TextImageRelationStyle.Overlay);
        }

        private Alignment alignment = Alignment.MiddleCenter;
        /// <summary>
        /// PaintText splits this value into horizontal and vertical parts through GraphicsHelper.
        /// Changing it does not repaint by itself.
        /// </summary>
        public Alignment Alignment
        {
            get { return this.alignment; }
            set { this.alignment = value; }
        }
        private bool ShouldSerializeAlignment()
        {
            return !(this.Alignment == Alignment.MiddleCenter);
        }

        private bool _border = false;
        public bool Border
        {
            get { return this._border; }
            set { _border = value; }
        }
        private bool ShouldSerializeBorder()
        {
            return this.Border ? true : false;
        }

        //指示虚线
        private bool _dashBorder = false;
        public bool DashBorder
        {
            get { return this._dashBorder; }
            set
            {
                this._dashBorder = value;
            }
        }
        private bool ShouldSerializeDashBorder()
        {
            return false;
        }

        private bool _transparent = true;
        /// <summary>
        /// When true, OnPaint copies the parent's background instead of filling with BackColor, and
        /// OpenColorBlock is then ignored. The designer persists it only when false.
        /// </summary>
        public bool Transparent
        {
            get { return this._transparent; }
            set
            {
                this._transparent = value;
            }
        }

        private bool ShouldSerializeTransparent()
        {
            return this.Transparent ? false : true;
        }
        private bool active = false;

        [DefaultValue( false )]
        public bool Active
        {
            get { return this.active; }
            set 
            {
                if ( this.active != value )
                {
                    this.active = value;
                    Refresh();
                }
            }
        }

        private bool ShouldSerializeActive()
        {
            return this.Active;
        }

        private bool autoAdjustmentFont = false;
        /// <summary>
        /// When true, PaintText shrinks the font one point at a time until the text fits 95% of its
        /// rectangle, stopping at 8 points.
        /// </summary>
        public bool AutoAdjustmentFont
        {
            get { return this.autoAdjustmentFont; }
            set { this.autoAdjustmentFont = value; }
        }
        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return this.autoAdjustmentFont;
        }

        //换行显示文字
        private bool wrapped = true;
        public bool Wrapped
        {
            get { return this.wrapped; }
            set { this.wrapped = value; }
        }
        private bool ShouldSerializeWrapped()
        {
            return !this.wrapped;
        }

        private bool isEllipsis = false;
        /// <summary>
        /// When true, text goes through native DrawText with ellipsis formatting instead of the
        /// manual DrawString layout.
        /// </summary>
        public bool IsEllipsis
        {
            get { return this.isEllipsis; }
            set { this.isEllipsis = value; }
        }
        private bool ShouldSerializeIsEllipsis()
        {
            return this.isEllipsis;
        }

        //改变 文字与图标的相对位置
        private int widthInImageText = 4;
        public int WidthInImageText
        {
            get { return this.widthInImageText; }
            set { this.widthInImageText = value; }
        }
        private bool ShouldSerializeWidthInImageText()
        {
            return false;
        }

        //Label Bk color with blue
        private bool openColorBlock = false;
        /// <summary>
        /// Only has an effect when Transparent is false: OnPaint then fills a blue rounded block
        /// inside the border.
        /// </summary>
        public bool OpenColorBlock
        {
            get
            {
                return openColorBlock;
            }
            set
            {
                openColorBlock = value;
            }
        }
        #endregion

        #region Override Events
        /// <summary>
        /// Holds the handlers of the Click event declared below, which this class raises itself
        /// from OnMouseUp. A null value also disables the press, drag and release handling.
        /// </summary>
        private EventHandler _Click = null;
        /// <summary>
        /// The last cursor position, kept so OnMouseMove can tell when the pointer crosses the
        /// control's edge.
        /// </summary>
        private int lastCursorCoordinateX = 0;
        private int lastCursorCoordinateY = 0;
        public event EventHandler Click
        {
            add { this._Click += value; }
            remove { this._Click -= value; }
        }
        /// <summary>
        /// Records where the press started and shows the pressed look. Base handling, and with it
        /// the MouseDown event, runs only under the same condition.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e )
        {
            if ( this.Enabled && !this.Locked && this._Click != null )
            {
                this.lastCursorCoordinateX = e.X;
                this.lastCursorCoordinateY = e.Y;

                this.Active = true;
                base.OnMouseDown( e );
            }
        }

        protected override void OnMouseMove( MouseEventArgs e )
        {
            if ( this.Enabled && !this.Locked && this._Click != null )
            {
                // Active changes only when the pointer crosses the edge. For example, on a 100x40
                // control, moving from (10,10) to (-5,10) clears Active, and moving back inside
                // sets it again.
                if ( this.ClientRectangle.Contains( e.X , e.Y ) != this.ClientRectangle.Contains( this.lastCursorCoordinateX , this.lastCursorCoordinateY ) )
                {
                    if ( this.ClientRectangle.Contains( e.X , e.Y ) ) this.Active = true;
                    else this.Active = false;
                }

                this.lastCursorCoordinateX = e.X;
                this.lastCursorCoordinateY = e.Y;
                base.OnMouseMove( e );
            }
        }

        protected override void OnMouseUp( MouseEventArgs e )
        {
            if ( this.Enabled && !this.Locked && this._Click != null )
            {
                // Active is cleared before Click is raised, so the release repaint happens first.
                // Click fires only when the button is released inside the client area.
                this.Active = false;

                base.OnMouseUp( e );

                if ( this.ClientRectangle.Contains( e.X , e.Y ) )
                    this._Click( this , EventArgs.Empty );
            }
        }
        /// <summary>
        /// Left empty so the base click path raises nothing; Click comes only from OnMouseUp, and
        /// double clicks are ignored.
        /// </summary>
        protected override void OnClick( EventArgs e )
        {
        }

        protected override void OnDoubleClick( EventArgs e ) { }
        /// <summary>
        /// Plays the touch sound and passes the tap on only when the control is unlocked and
        /// TappedEvent has handlers.
        /// </summary>
        protected override void OnTap( GestureEventArgs e )
        {
            if ( !this.Locked )
            {
                if ( this.TappedEvent != null )
                {
                    Utils.TouchingSound();
                    base.OnTap( e );
                }
            }
        }
        protected override void OnDoubleTap( GestureEventArgs e )
        {
            base.OnDoubleTap( e );
        }
        protected override void OnHold( GestureEventArgs e )
        {
            base.OnHold( e );
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            // All drawing targets this bitmap through g, clipped to the client area. The result is
            // copied to the screen once at the end, and OnPaintBackground is empty, so no separate
            // erase happens.
            Bitmap bImg = new Bitmap( this.Width , this.Height );
            Graphics g = Graphics.FromImage( bImg );
            Region r = new Region( this.ClientRectangle );
            g.Clip = r;

            Rectangle int_rImageDest = Rectangle.Empty;
            Rectangle int_rTextDest = this.ClientRectangle;

            if ( this.Transparent )
            {
                // Scales the parent panel's image to the panel's size, then copies the part under
                // this control's Bounds. For example, a control at (20,30) sized 100x40 copies the
                // source rectangle (20,30,100,40) to (0,0).
                if ( this.Parent is ucPanel )
                {
                    ucPanel imgPanel = this.Parent as ucPanel;
                    if ( imgPanel != null && imgPanel.Image != null )
                    {
                        Bitmap backgroundımage = new Bitmap( imgPanel.Width , imgPanel.Height );
                        Graphics backgroundımageGraphics = Graphics.FromImage( backgroundımage );
                        backgroundımageGraphics.DrawImage( imgPanel.Image , new Rectangle( 0 , 0 , imgPanel.Width , imgPanel.Height ) , new Rectangle( 0 , 0 , imgPanel.Image.Width , imgPanel.Image.Height ) , GraphicsUnit.Pixel );
                        g.DrawImage( backgroundımage , 0 , 0 , this.Bounds , GraphicsUnit.Pixel );

                        backgroundımageGraphics.Dispose();
                        backgroundımage.Dispose();
                    }
                    else
                    {
                        // The parent is a ucPanel without an image here, so its back colour stands
                        // in as the background.
                        g.Clear( imgPanel.BackColor );
                    }
                }
                else
                {
                    GraphicsHelper.DrawBackground( g , this );
                }
            }
            else
            {
                ////使用背景色
                g.Clear( this.BackColor );

                if ( OpenColorBlock )
                {
                    // The blue block is inset by 1 px. A 3-px rounded outline in BackColor with
                    // 12x12 corners is then drawn over its outer edge across the full height,
                    // rounding off the block's corners.
                    SolidBrush colorBlue = new SolidBrush( System.Drawing.Color.FromArgb( 20 , 102 , 239 ) );
                    Rectangle colorBlueArea = new Rectangle( this.ClientRectangle.Left + 1 , this.ClientRectangle.Top + 1 , this.ClientRectangle.Width - 2 , this.ClientRectangle.Height - 2 );
                    g.FillRectangle( colorBlue , colorBlueArea );
                    Native.RoundRect( g , DashStyle.Solid , 3 , this.BackColor , new Rectangle( colorBlueArea.Left - 1 , 0 , colorBlueArea.Width + 2 , this.Height ) , 12 , 12 );
                    colorBlue.Dispose();
                }

            }
            if ( this.Image != null )
            {
                // The image sits at the left edge, centred vertically: with Height 60 and a 24-px
                // image, y = 18. Only ImageBeforeText moves the text area right by the image
                // width; any other style lets text and image overlap.
                int_rImageDest = new Rectangle( 0 , ( this.Height - this.Image.Height ) / 2 , this.Image.Width , this.Image.Height );
                if ( this.TextImageRelationStyle == TextImageRelationStyle.ImageBeforeText )
                {
                    int_rTextDest = new Rectangle( int_rTextDest.X + int_rImageDest.Width , 0 , this.Size.Width - int_rImageDest.Width , int_rTextDest.Height );
                }
            }
            else
            {
                int_rImageDest = Rectangle.Empty;
            }

            if ( IsDesignMode )
            {
                // In design mode a white dashed frame replaces the configured border. Width-1 and
                // Height-1 keep the 1-px pen inside the bitmap.
                Rectangle rectDrawArea = new Rectangle( 0 , 0 , this.Width - 1 , this.Height - 1 );
                Pen drawPen = new Pen( Color.White , 1 );
                drawPen.DashStyle = DashStyle.Dash;
                g.DrawRectangle( drawPen , rectDrawArea );
                drawPen.Dispose();
            }
            else if ( this.Border )
            {
                Pen drawPen = new Pen( this.BorderColor , 1 );
                if ( this.DashBorder )
                    drawPen.DashStyle = DashStyle.Dash;
                Rectangle rectDrawArea = new Rectangle( 0 , 0 , this.Width - 1 , this.Height - 1 );
                g.DrawRectangle( drawPen , rectDrawArea );
                drawPen.Dispose();
            }

            // The second line takes the bottom half and the main line is limited to the top half;
            // for example, a 60-px height gives y 30..60 and 0..30. Only an empty string keeps the
            // full height for the main line. The initial null value also splits it, leaving the
            // bottom half blank.
            if ( this.SecondText != string.Empty )
            {
                Rectangle TextRectangle2 = new Rectangle( int_rTextDest.X , int_rTextDest.Height / 2 , int_rTextDest.Width , int_rTextDest.Height / 2 );
                this.PaintText( this.SecondText , TextRectangle2 , g );
                int_rTextDest = new Rectangle( int_rTextDest.X , 0 , int_rTextDest.Width , int_rTextDest.Height / 2 );
            }

            if ( this.Text != null )
            {
                this.PaintText( this.Text , int_rTextDest , g );
            }

            // ActiveImage replaces Image only while Active; otherwise Image is drawn centred in
            // the rectangle computed above.
            if ( this.ActiveImage != null && this.Active )
            {
                GraphicsHelper.DrawImageWithDefaultColorKey( g , this.ActiveImage , int_rImageDest , Alignment.MiddleCenter );
            }
            else if ( this.Image != null )
            {
                GraphicsHelper.DrawImageWithDefaultColorKey( g , this.Image , int_rImageDest , Alignment.MiddleCenter );
            }

            if ( this.Selected )
            {
                // Drawn after the content, so the selection frame sits on top of text and image.
                GraphicsHelper.DrawHollowRoundRectangle( g , DashStyle.Solid , 2 ,Theme.LabelBoxSelectedBorderClr , new Rectangle( this.ClientRectangle.X + 1 , this.ClientRectangle.Y + 1 , this.ClientRectangle.Width - 2 , this.ClientRectangle.Height - 2 ) , 24 , 24 );
            }

            if ( this.Weakened )
            {
                Bitmap bTemp = bImg;
                // MakeDarker returns a new bitmap, so the undarkened one is disposed and bImg is
                // swapped to the new one before the final copy.
                bImg = Windows.Drawing.ImageConverter.MakeDarker( bTemp );
                bTemp.Dispose();
            }

            e.Graphics.DrawImage( bImg , 0 , 0 );
            bImg.Dispose();
            bImg = null;
            g.Dispose();
            g = null;
            r.Dispose();
        }

        /// <summary>
        /// Draws one line of text into the given rectangle on the offscreen graphics. The colour is
        /// the disabled colour when disabled, otherwise the active or normal colour. Null or empty
        /// text draws nothing.
        /// </summary>
        protected void PaintText( string text , Rectangle textDestRect , Graphics gImage )
        {
            Rectangle drawTextRect = textDestRect;
            HorizontalAlignment ha = GraphicsHelper.HorizonAlign( this.Alignment );
            VerticalAlignment va = GraphicsHelper.VerticalAlign( this.Alignment );

            if ( !string.IsNullOrEmpty( text ) )
            {
                Font textFont = this.Font;
                Color textColor = Color.Empty;
                if ( !this.Enabled )
                {
                    textColor = this.DisabledForeColor;
                }
                else
                {
                    if ( this.Active )
                        textColor = this.activedForeColor;
                    else
                        textColor = this.ForeColor;
                }

                Size textSize = Size.Empty;
                textSize = gImage.MeasureString( text , textFont ).ToSize();


                bool isNewFont = false;

                if ( this.AutoAdjustmentFont )
                {//自适应时 若超出控件宽度，则尝试8的大小边界
                    // For example, a 16-pt font in a 200-px rectangle must measure at most 190 px.
                    // The loop tries 15, 14, ... and stops once the text fits, or at 8 pt when the
                    // next check finds the size below 9. Only fonts created here are disposed, so
                    // the control's own Font is never disposed.
                    while ( textSize.Width > textDestRect.Width * 0.95f )
                    {
                        if ( textFont.Size < 9 )
                        {//循环 当小于等于8才退出
                            textSize = gImage.MeasureString( text , textFont ).ToSize();
                            break;
                        }

                        Font oldFont = textFont;

                        textFont = new Font( textFont.Name , textFont.Size - 1 , textFont.Style );
                        if ( isNewFont )
                        {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                        textSize = gImage.MeasureString( text , textFont ).ToSize();

                        isNewFont = true;
                    }
                }

                if ( this.isEllipsis )
                {
                    // This base format value is combined with one horizontal flag and, for middle
                    // or bottom, one vertical flag; top adds none. The text is drawn into the
                    // whole destination rectangle.
                    int format = 0x00048800;
                    if ( ha == HorizontalAlignment.Center )
                    {
                        format = format | (int)DTFlags.DT_CENTER;                        
                    }
                    else if ( ha == HorizontalAlignment.Right )
                    {
                        format = format | (int)DTFlags.DT_RIGHT;
                    }
                    else
                    {
                        format = format | (int)DTFlags.DT_LEFT;
                    }  
                    if ( va == VerticalAlignment.Middle)
                    {
                        format = format | (int)DTFlags.DT_VCENTER;
                    }
                    else if(va==VerticalAlignment.Top)
                    { 
                    }
                    else
                    {
                        format = format | (int)DTFlags.DT_BOTTOM;
                    }

                    XmasCE.OS.Native.DrawText( gImage , text , textFont , textColor , drawTextRect , format );

                    if ( isNewFont ) textFont.Dispose();
                }
                else
                {
                    SolidBrush sbTextBrush = new SolidBrush( textColor );

                    StringFormat sFormat = new StringFormat();
                    sFormat.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;

                    int x = 0, y = 0;

                    if ( ha == HorizontalAlignment.Center )
                    {
                        sFormat.Alignment = StringAlignment.Center;
                        // The position is computed from the measured size, with a 2-px margin for
                        // left, right, top and bottom. For example, centring 120-px text in 200 px
                        // gives x = 40. Negative offsets are clamped to 0 below.
                        x = ( textDestRect.Width - textSize.Width ) / 2;

                    }
                    else if ( ha == HorizontalAlignment.Left )
                    {
                        sFormat.Alignment = StringAlignment.Near;
                        x = 2;
                    }
                    else
                    {
                        sFormat.Alignment = StringAlignment.Far;
                        x = textDestRect.Width - textSize.Width - 2;
                    }

                    if ( x < 0 ) x = 0;

                    sFormat.LineAlignment = StringAlignment.Near;

                    if ( va == VerticalAlignment.Middle )
                    {
                        y = ( textDestRect.Height - textSize.Height ) / 2;
                        // Text wider than the rectangle is not centred vertically and starts at
                        // the top instead.
                        if ( drawTextRect.Width < textSize.Width )
                        {
                            y = 0;
                        }
                    }
                    else if ( va == VerticalAlignment.Top )
                    {
                        y = 2;
                    }
                    else
                    {
                        y = textDestRect.Height - textSize.Height - 2;
                    }
                    if ( y < 0 ) y = 0;
                    // When the text fits, the draw rectangle shrinks to the measured text size at
                    // the computed offset. Otherwise it keeps the full destination width and
                    // height, and NoWrap leaves the overflow clipped.
                    drawTextRect = new Rectangle( textDestRect.Left + x , textDestRect.Top + y , drawTextRect.Width > textSize.Width ? textSize.Width : drawTextRect.Width , drawTextRect.Width > textSize.Width ? textSize.Height : drawTextRect.Height );
                    gImage.DrawString( text , textFont , sbTextBrush , drawTextRect , sFormat );
                    sbTextBrush.Dispose();
                    sFormat.Dispose();

                    if ( isNewFont ) textFont.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// Left empty because OnPaint fills every pixel itself; this avoids an erase before the
        /// bitmap is copied.
        /// </summary>
        protected override void OnPaintBackground( PaintEventArgs e )
        {
        }

        protected override IntPtr DefWndProc( IntPtr hWnd , WM msg , IntPtr wParam , IntPtr lParam )
        {
            bool forwardingClickToParent = false;
            switch ( msg )
            {
                case WM.LBUTTONDOWN:
                case WM.LBUTTONUP:
                    // Left-button messages are dropped while SplashParentUnEnable is set. When
                    // ClickEnabled is false, one message is swallowed and clicks are re-enabled.
                    // If the screen locker and this control are both locked, the lock prompt
                    // callback runs.
                    if ( Utils.SplashParentUnEnable ) return IntPtr.Zero;
                    if ( Utils.ClickEnabled )
                    {
                        if ( ScreenLocker.Entity.Locked && this.Locked && ScreenLocker.Entity.OnScreentLockPrompt != null )
                            ScreenLocker.Entity.OnScreentLockPrompt();
                    }
                    else
                    {
                        Utils.ClickEnabled = true;
                        return IntPtr.Zero;
                    }
                    //Desc : do forward message to parent.
                    if ( this.IsForwardingClickToParent && this.Parent != null )
                    {
                        Native.SendMessage( this.Parent.Handle , msg , wParam , lParam );
                        forwardingClickToParent = true;
                    }
                    break;
                case WM.GESTURE:
                    // Gestures skip the click and lock checks, but they are dropped and forwarded
                    // under the same rules as button messages.
                    if ( Utils.SplashParentUnEnable ) return IntPtr.Zero;
                    if ( this.IsForwardingClickToParent && this.Parent != null )
                    {
                        Native.SendMessage( this.Parent.Handle , msg , wParam , lParam );
                        forwardingClickToParent = true;
                    }
                    break;
                default:
                    break;
            }
            if ( forwardingClickToParent ) return IntPtr.Zero;
            return base.DefWndProc( hWnd , msg , wParam , lParam );
        }

        /// <summary>
        /// A static field shared by all instances, read once from the theme when the type is first
        /// used.
        /// </summary>
        public static Color HighlightColor = Theme.HighlightTextClr;

        /// <summary>
        /// The first line (the item's name above its value in SecondText): 022's panels set it
        /// under this name.
        /// </summary>
        public string ItemText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
    }
}
