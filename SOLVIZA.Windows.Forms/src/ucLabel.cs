/*
 * Draws a themed label control whose text and optional image are painted into an off-screen bitmap
 * and then copied to the screen in one step. OnPaint lays out the background, image, border and
 * text, and picks one of three text layouts: range formatting, unit formatting, or plain text with
 * optional font shrinking and ellipsis. The two formatting flags exclude each other, so at most
 * one of them is true at a time. Mouse down, move and up set the Active state, which switches the
 * text color, and raise the control's own Click only when the press ends inside the control.
 * DefWndProc filters left-button and gesture messages using shared flags in Utils and
 * ScreenLocker, and can pass them on to the parent window.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


using SOLVIZA.Windows;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// Label derived from ucBaseControl that paints every pixel itself in OnPaint. Most property
    /// setters only store the value, so their change shows at the next repaint; only
    /// FormatTextAsRange, FormatTextAsPUnit, Image and Active call Refresh themselves.
    /// </summary>
    public class ucLabel : ucBaseControl
    {
        /// <summary>
        /// Pixels taken off the right-aligned x position in the unit layout when the font is
        /// italic. It is applied to both the main line and the separate second line.
        /// </summary>
        private const int Italic_RightAligment_Offset = 5;

        /// <summary>
        /// Backing flag for range formatting. OnPaint tests it before FormatTextAsPUnit, so it
        /// decides the layout whenever it is set.
        /// </summary>
        private bool _FormatTextAsRange = false;
        public bool FormatTextAsRange
        {
            get
            {
                return _FormatTextAsRange;
            }
            set
            {
                // Refresh runs only on a real change, so setting the same value again causes no
                // repaint.
                bool _changed = _FormatTextAsRange != value;

                if (_changed)
                {
                    _FormatTextAsRange = value;

                    // Turning range formatting on clears the unit flag, so the two layouts can
                    // never both be requested.
                    if (_FormatTextAsRange)
                        _FormatTextAsPUnit = false;
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Returning false keeps the WinForms designer from writing this property into generated
        /// code, so it keeps its default false unless it is set at run time.
        /// </summary>
        private bool ShouldSerializeFormatTextAsRange()
        {
            return false;
        }
        private bool isDefaultColorKey = false;
        /// <summary>
        /// Makes OnPaint draw the image with GraphicsHelper.DrawImageWithDefaultColorKey instead of
        /// GraphicsHelper.DrawImage, for both the normal and the grayed image. The setter does not
        /// repaint.
        /// </summary>
        public bool IsDefaultColorKey
        {
            get
            {
                return isDefaultColorKey;
            }
            set
            {
                isDefaultColorKey = value;
            }
        }
        /// <summary>
        /// Backing flag for unit formatting. It is only used when FormatTextAsRange is false.
        /// </summary>
        private bool _FormatTextAsPUnit = false;
        public bool FormatTextAsPUnit
        {
            get
            {
                return _FormatTextAsPUnit;
            }
            set
            {
                bool _changed = _FormatTextAsPUnit != value;

                if (_changed)
                {
                    _FormatTextAsPUnit = value;

                    // Mirrors the range setter: turning unit formatting on clears the range flag.
                    if (_FormatTextAsPUnit)
                        _FormatTextAsRange = false;
                    Refresh();
                }
            }
        }
        private bool ShouldSerializeFormatTextAsPUnit()
        {
            return false;
        }

        /// <summary>
        /// Read once from the current theme when the type is initialized. Color is a value type, so
        /// a later theme switch does not change this field.
        /// </summary>
        public static Color HighlightColor = SOLVIZA.Resources.ThemesManager.Theme.HighlightTextClr;

        /// <summary>
        /// Initial border color. The constructor replaces it with the theme's button border color
        /// only in design mode.
        /// </summary>
        private Color borderColor = Color.FromArgb(69, 69, 69);
        /// <summary>
        /// Text color used while Active is true and the control is enabled.
        /// </summary>
        private Color activedForeColor = SOLVIZA.Resources.ThemesManager.Theme.ActivedTextClr;
        /// <summary>
        /// Text color used whenever the control is disabled; it takes priority over the Active
        /// color.
        /// </summary>
        private Color disabledForeColor = SOLVIZA.Resources.ThemesManager.Theme.DisabledTextClr;
        private Image image = null;
        private TextImageRelationStyle textImageRelationStyle = TextImageRelationStyle.Overlay;
        private Alignment alignment = Alignment.MiddleCenter;
        protected bool isGrayed = false;
        private bool _border = false;
        private bool _dashBorder = false;
        private bool _transparent = true;
        private bool active = false;
        private bool autoAdjustmentFont = false;
        private bool wrapped = true;
        private bool isEllipsis = false;
        /// <summary>
        /// Gap used in ImageBeforeText layouts. The text rectangle is shifted by WidthInImageText -
        /// 4, so the default of 4 moves nothing.
        /// </summary>
        private int widthInImageText = 4;
        /// <summary>
        /// When true, a filled block in textRectBackgroundBlockColor is painted behind the text. It
        /// is protected so derived controls can read and set it directly.
        /// </summary>
        protected bool openTextRectBackgroundBlock = false;
        private Color textRectBackgroundBlockColor = SOLVIZA.Resources.ThemesManager.Theme.MainMenuActiveBackClr;
        /// <summary>
        /// Private delegate behind the custom Click event. The mouse handlers do nothing at all
        /// while it has no subscribers.
        /// </summary>
        private EventHandler _Click = null;
        /// <summary>
        /// Last pointer position seen by OnMouseDown or OnMouseMove. OnMouseMove compares it with
        /// the new position to detect the pointer crossing the control's edge.
        /// </summary>
        private int lastCursorCoordinateX = 0;
        private int lastCursorCoordinateY = 0;

        /// <summary>
        /// Sets the default font, back color and fore color from the theme. The ShouldSerializeFont
        /// and ShouldSerializeForeColor checks compare against these values.
        /// </summary>
        public ucLabel()
        {
            Font = new Font("Lucida Sans Unicode", 18, FontStyle.Bold);
            BackColor = SOLVIZA.Resources.ThemesManager.Theme.WorkspaceBackClr;

            ForeColor = SOLVIZA.Resources.ThemesManager.Theme.InfoTextClr;
            if (IsDesignMode)
            {
                BorderColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBorderClr;
            }
        }

        /// <summary>
        /// Only clears the reference to the image and never calls Dispose on it, so the caller that
        /// assigned the image keeps responsibility for it. The empty catch swallows any error, and
        /// the finally makes sure base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    image = null;
                }
            }
            catch { }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Returns true only when the name is not "Lucida Sans Unicode", the size is not 12 and the
        /// style is not Regular; matching any one of them suppresses serialization. For example,
        /// Arial 18 Bold gives true and Arial 12 Bold gives false.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return Font.Name.Equals("Lucida Sans Unicode") || Font.Size == 12F || Font.Style == FontStyle.Regular ? false : true;
        }
        /// <summary>
        /// ForeColor is written only when it differs from the theme's InfoTextClr, which is the
        /// value the constructor assigns.
        /// </summary>
        private bool ShouldSerializeForeColor()
        {
            return ForeColor == SOLVIZA.Resources.ThemesManager.Theme.InfoTextClr ? false : true;
        }

        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
            }
        }
        /// <summary>
        /// Compares against the theme's LightLineClr. Any other color, including the field's
        /// initial (69, 69, 69), is serialized.
        /// </summary>
        private bool ShouldSerializeBorderColor()
        {
            return BorderColor == SOLVIZA.Resources.ThemesManager.Theme.LightLineClr ? false : true;
        }

        public Color DisabledForeColor
        {
            get
            {
                return disabledForeColor;
            }
            set
            {
                disabledForeColor = value;
            }
        }
        private bool ShouldSerializeDisabledForeColor()
        {
            return DisabledForeColor == SOLVIZA.Resources.ThemesManager.Theme.DisabledTextClr ? false : true;
        }

        /// <summary>
        /// Refresh runs only when a different Image reference is assigned.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                if (image != value)
                {
                    image = value;

                    Refresh();
                }
            }
        }
        private bool ShouldSerializeImage()
        {
            return Image == null ? false : true;
        }

        public TextImageRelationStyle TextImageRelationStyle
        {
            get
            {
                return textImageRelationStyle;
            }
            set
            {
                textImageRelationStyle = value;
            }
        }
        private bool ShouldSerializeTextImageRelation()
        {
            return TextImageRelationStyle == TextImageRelationStyle.Overlay ? false : true;
        }

        /// <summary>
        /// OnPaint splits this value into horizontal and vertical parts with
        /// GraphicsHelper.HorizonAlign and GraphicsHelper.VerticalAlign. The image itself is always
        /// centered in its rectangle regardless of this setting.
        /// </summary>
        public Alignment Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
            }
        }
        private bool ShouldSerializeAlignment()
        {
            return Alignment == Alignment.MiddleCenter ? false : true;
        }

        /// <summary>
        /// When true, OnPaint draws a gray copy of Image made by
        /// ImageConverter.ConvertToGrayWithoutDefaultKeyColor instead of the image itself.
        /// </summary>
        public bool IsGrayed
        {
            get
            {
                return isGrayed;
            }
            set
            {
                isGrayed = value;
            }
        }
        /// <summary>
        /// Locking also grays the image, and unlocking ungrays it, because IsGrayed is set before
        /// base.Locked. A locked control ignores mouse presses and taps in the handlers below.
        /// </summary>
        public override bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                IsGrayed = value;

                base.Locked = value;
            }
        }

        /// <summary>
        /// Draws a one-pixel outline in BorderColor, but only outside design mode. In design mode a
        /// white dashed frame is always drawn instead.
        /// </summary>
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
        private bool ShouldSerializeBorder()
        {
            return Border;
        }

        /// <summary>
        /// Only has an effect while Border is true; it switches the outline to a dashed pen.
        /// </summary>
        public bool DashBorder
        {
            get
            {
                return _dashBorder;
            }
            set
            {
                _dashBorder = value;
            }
        }
        private bool ShouldSerializeDashBorder()
        {
            return false;
        }

        /// <summary>
        /// When true, the background is taken from the parent: the parent ucPanel's image or back
        /// color, or GraphicsHelper.DrawBackground for any other parent. When false, the canvas is
        /// cleared with BackColor.
        /// </summary>
        public bool Transparent
        {
            get
            {
                return _transparent;
            }
            set
            {
                _transparent = value;
            }
        }
        private bool ShouldSerializeTransparent()
        {
            return !Transparent;
        }

        /// <summary>
        /// Pressed or hovered state, set by the mouse handlers. It selects activedForeColor for the
        /// text and repaints only when the value changes.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                if (active != value)
                {
                    active = value;

                    Refresh();
                }
            }
        }
        private bool ShouldSerializeActive()
        {
            return Active;
        }

        /// <summary>
        /// Only used by the plain text layout, when neither formatting flag is set. It shrinks the
        /// font one point at a time until the text fits in 90% of the control width or the size
        /// drops below 9.
        /// </summary>
        public bool AutoAdjustmentFont
        {
            get
            {
                return autoAdjustmentFont;
            }
            set
            {
                autoAdjustmentFont = value;
            }
        }
        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return autoAdjustmentFont;
        }

        /// <summary>
        /// When true, text is measured with Native.MeasureString inside the text rectangle; when
        /// false, Graphics.MeasureString measures it as a single unconstrained string.
        /// </summary>
        public bool Wrapped
        {
            get
            {
                return wrapped;
            }
            set
            {
                wrapped = value;
            }
        }
        private bool ShouldSerializeWrapped()
        {
            return !wrapped;
        }

        /// <summary>
        /// In the plain layout, draws the text through Native.DrawText with alignment flags instead
        /// of Graphics.DrawString.
        /// </summary>
        public bool IsEllipsis
        {
            get
            {
                return isEllipsis;
            }
            set
            {
                isEllipsis = value;
            }
        }
        private bool ShouldSerializeIsEllipsis()
        {
            return isEllipsis;
        }

        public int WidthInImageText
        {
            get
            {
                return widthInImageText;
            }
            set
            {
                widthInImageText = value;
            }
        }
        private bool ShouldSerializeWidthInImageText()
        {
            return false;
        }

        public bool OpenTextRectBackgroundBlock
        {
            get
            {
                return openTextRectBackgroundBlock;
            }
            set
            {
                openTextRectBackgroundBlock = value;
            }
        }
        private bool ShouldSerializeOpenTextRectBackgroundBlock()
        {
            return false;
        }
        public Color TextRectBackgroundBlockColor
        {
            get
            {
                return textRectBackgroundBlockColor;
            }
            set
            {
                textRectBackgroundBlockColor = value;
            }
        }
        private bool ShouldSerializeTextRectBackgroundBlockColor()
        {
            return false;
        }
        /// <summary>
        /// Custom accessors store handlers in _Click, so subscribers are called only from OnMouseUp
        /// and never by the base click mechanism, which is emptied below.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                _Click += value;
            }
            remove
            {
                _Click -= value;
            }
        }

        /// <summary>
        /// Starts a press only when the control is enabled, unlocked and has a Click subscriber. It
        /// records the position, highlights the text and only then calls the base, so base
        /// MouseDown listeners get nothing otherwise.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this.Enabled && !Locked && _Click != null)
            {
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;

                Active = true;

                base.OnMouseDown(e);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.Enabled && !Locked && _Click != null)
            {
                // Active changes only when the pointer crosses the client edge between two
                // samples. For example, with a 100x40 control, moving from (5,5) to (120,5) clears
                // Active, and a further move to (130,5) changes nothing.
                if (this.ClientRectangle.Contains(e.X, e.Y) != this.ClientRectangle.Contains(lastCursorCoordinateX, lastCursorCoordinateY))
                {
                    if (this.ClientRectangle.Contains(e.X, e.Y))
                        Active = true;
                    else
                        Active = false;
                }

                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;

                base.OnMouseMove(e);
            }
        }
        /// <summary>
        /// Clears the highlight, calls the base, and then raises Click only if the release point is
        /// inside the client area. A press released at (-3, 10) therefore raises no click.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked && _Click != null)
            {
                Active = false;

                base.OnMouseUp(e);

                if (ClientRectangle.Contains(e.X, e.Y))
                    _Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Base click and double-click handling is emptied, so Click fires only through the
        /// mouse-up path above.
        /// </summary>
        protected override void OnClick(System.EventArgs e) { }
        protected override void OnDoubleClick(System.EventArgs e) { }

        /// <summary>
        /// Plays the touch sound and forwards the tap only when the control is unlocked and
        /// TappedEvent has subscribers; otherwise the tap is dropped.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (!this.Locked)
            {
                if (TappedEvent != null)
                {
                    SOLVIZA.Windows.Utils.TouchingSound();

                    base.OnTap(e);
                }
            }
        }
        protected override void OnDoubleTap(GestureEventArgs e)
        {
            base.OnDoubleTap(e);
        }
        protected override void OnHold(GestureEventArgs e)
        {
            base.OnHold(e);
        }

        /// <summary>
        /// Builds the whole frame on a bitmap the size of the control in this order: background,
        /// image and text rectangles, frame or border, image, text, selection outline, and optional
        /// darkening. The bitmap is then drawn at (0,0), and the canvas, graphics and clip region
        /// are disposed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap primaryCanvas = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(primaryCanvas);
            Region clipRegion = new Region(ClientRectangle);
            g.Clip = clipRegion;

            Rectangle rectangle = ClientRectangle;
            Rectangle imageRectangle = Rectangle.Empty;

            #region 背景處理
            // Fills the canvas before anything else, so every later step draws over an opaque
            // background.
            if (Transparent)
            {
                if (Parent is ucPanel)
                {
                    ucPanel parentPanel = Parent as ucPanel;

                    // If the parent panel has no image, its BackColor is used instead.
                    if (parentPanel != null && parentPanel.Image != null)
                    {
                        // Stretches the parent's image to the parent's size in a temporary bitmap.
                        // The part under this control's Bounds, which are in parent coordinates,
                        // is then copied to (0,0), so the label shows the panel picture behind it.
                        Bitmap parentImage = new Bitmap(parentPanel.Width, parentPanel.Height);
                        Graphics surface = Graphics.FromImage(parentImage);

                        surface.DrawImage(
                            parentPanel.Image,
                            new Rectangle(0, 0, parentPanel.Width, parentPanel.Height), new Rectangle(
                            0, 0, parentPanel.Image.Width, parentPanel.Image.Height),
                            GraphicsUnit.Pixel
                            );
                        g.DrawImage(parentImage, 0, 0, base.Bounds, GraphicsUnit.Pixel);

                        surface.Dispose();
                        parentImage.Dispose();
                    }
                    else
                        g.Clear(parentPanel.BackColor);
                }
                else
                {
                    // Any parent that is not a ucPanel is handled by
                    // GraphicsHelper.DrawBackground.
                    GraphicsHelper.DrawBackground(g, this);
                }
            }
            else
            {
                g.Clear(BackColor);
            }
            #endregion

            if (Image != null)
            {
                // Returns the image rectangle and, through the out parameter, replaces rectangle
                // with the area left for the text.
                imageRectangle = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, ClientRectangle, Image, out rectangle);

                if (TextImageRelationStyle == TextImageRelationStyle.ImageBeforeText)
                {
                    // Example: with WidthInImageText 10, the text area moves 6 pixels right and
                    // becomes 6 pixels narrower; with the default 4 it stays the same.
                    rectangle = new Rectangle(rectangle.X + WidthInImageText - 4, rectangle.Y, rectangle.Width - WidthInImageText + 4, rectangle.Height);
                }
            }
            else
                imageRectangle = Rectangle.Empty;

            // The design-mode frame takes the place of the Border outline, so Border is not drawn
            // while designing.
            if (ucBaseControl.IsDesignMode)
            {
                Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
                Pen p = new Pen(Color.White, 1);
                p.DashStyle = DashStyle.Dash;
                g.DrawRectangle(p, rect);
                p.Dispose();
            }
            else if (Border)
            {
                Pen p = new Pen(BorderColor, 1);

                if (DashBorder)
                    p.DashStyle = DashStyle.Dash;

                Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
                g.DrawRectangle(p, rect);
                p.Dispose();
            }

            if (Image != null)
            {
                // The gray copy is created on every paint and disposed right after it is drawn;
                // Image itself is never changed.
                if (isGrayed)
                {
                    Bitmap grayImage = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(Image);

                    if (IsDefaultColorKey)
                    {
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, grayImage, imageRectangle, Alignment.MiddleCenter);
                    }
                    else
                    {
                        GraphicsHelper.DrawImage(g, grayImage, imageRectangle, Alignment.MiddleCenter);
                    }

                    grayImage.Dispose();
                }
                else
                {
                    if (IsDefaultColorKey)
                    {
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, imageRectangle, Alignment.MiddleCenter);
                    }
                    else
                    {
                        GraphicsHelper.DrawImage(g, Image, imageRectangle, Alignment.MiddleCenter);
                    }
                }
            }

            string text = Text;
            // Copy of the text rectangle taken before the background-block inset below. The
            // layouts replace it with the measured text box, but the ellipsis layout draws into
            // this copy directly.
            Rectangle retrunRect = rectangle;
            HorizontalAlignment ha = GraphicsHelper.HorizonAlign(Alignment);
            VerticalAlignment va = GraphicsHelper.VerticalAlign(Alignment);

            // With a background block and no image, the text area is inset 6 pixels on each side
            // and uses the full height. For example, a control 100 wide gives x 6 and width 88.
            if (openTextRectBackgroundBlock && Image == null)
            {
                rectangle = new Rectangle(6, 0, ClientRectangle.Width - 12, ClientRectangle.Height);
            }

            if (!string.IsNullOrEmpty(text))
            {
                Font f = Font;
                Color c = Color.Empty;

                // A disabled control always uses DisabledForeColor, even while Active is true.
                if (!Enabled)
                {
                    c = DisabledForeColor;
                }
                else
                {
                    if (Active)
                        c = activedForeColor;
                    else
                        c = ForeColor;
                }

                Size textSize = Size.Empty;

                // This first measurement is used as-is by the plain layout. The two formatting
                // layouts measure again with their helpers.
                if (Wrapped)
                    textSize = Native.MeasureString(this.Handle, text, rectangle, f);
                else
                    textSize = g.MeasureString(text, f).ToSize();

                bool isCreateNewFont = false;
                if (FormatTextAsRange)
                {
                    bool isResult = false;
                    List<string> resultTextArray = null;
                    // Asks the helper to fit the text into rectangle. It returns the fitted size,
                    // possibly a new font, and the resulting lines.
                    isResult = GraphicsHelper.AutoAdjustRangeText(g, text, rectangle, Font, 2, out textSize, out f, out resultTextArray);// if 3 line,width is small then occur wrong

                    // If fitting fails or gives no lines, the layout falls back to the unwrapped
                    // size with the control's own Font.
                    if (!isResult || resultTextArray == null || resultTextArray.Count < 1)
                    {
                        textSize = g.MeasureString(text, Font).ToSize();
                        f = Font;
                    }


                    System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                    sf.FormatFlags = StringFormatFlags.NoClip;

                    // Offsets are computed with integer division before being stored as float.
                    // Example: rectangle width 100 and text 61 give center (100-61)/2 = 19 and
                    // right 100-61-2 = 37; left is always 2.
                    float resultHorizontalAlign;
                    if (ha == HorizontalAlignment.Center)
                    {
                        sf.Alignment = StringAlignment.Center; // Horizontal Align Operation
                        resultHorizontalAlign = (rectangle.Width - textSize.Width) / 2;
                    }
                    else
                        if (ha == HorizontalAlignment.Left)
                    {
                        sf.Alignment = StringAlignment.Near;
                        resultHorizontalAlign = 2;
                    }
                    else
                    {
                        sf.Alignment = StringAlignment.Far;
                        resultHorizontalAlign = rectangle.Width - textSize.Width - 2;
                    }

                    // A horizontal offset below 2, for example when the text is wider than the
                    // area, is clamped to 2, so the text never starts left of the margin.
                    if (resultHorizontalAlign < 2)
                        resultHorizontalAlign = 2;

                    sf.LineAlignment = StringAlignment.Near; // Vertical Align Operation
                    float resultVecticalAlign;
                    // The vertical offset is not clamped, so text taller than the rectangle gets a
                    // negative offset and starts above it.
                    if (va == VerticalAlignment.Middle)
                    {
                        resultVecticalAlign = (rectangle.Height - textSize.Height) / 2;
                    }
                    else
                        if (va == VerticalAlignment.Top)
                    {
                        resultVecticalAlign = 2;
                    }
                    else
                    {
                        resultVecticalAlign = rectangle.Height - textSize.Height - 2;
                    }

                    SolidBrush brush2 = new SolidBrush(c);

                    // The width is capped at rectangle.Width - 4. For example, a 100-wide area
                    // with 120-wide text gives a 96-wide box; NoClip still lets the glyphs draw
                    // past it.
                    retrunRect = new Rectangle(
                        rectangle.Left + (int)resultHorizontalAlign,
                        rectangle.Top + (int)resultVecticalAlign,
                        rectangle.Width - 4 > textSize.Width ? textSize.Width : rectangle.Width - 4,
                        textSize.Height
                        );


                    #region background block
                    // The block starts 8 pixels left of the text at y = 1, is at least 48 wide and
                    // Height - 2 tall. Narrow text under 32 pixels is moved to the block's center:
                    // text 20 wide at left 30 gives a block at x 22 and a new text left of
                    // 30-8+(48-20)/2 = 36.
                    if (openTextRectBackgroundBlock && Image == null)
                    {
                        Rectangle blockRectangle = new Rectangle(retrunRect.Left - 8, 1,
                             retrunRect.Width + 16 < 48 ? 48 : retrunRect.Width + 16, Height - 2);

                        if (retrunRect.Width < 32)
                        {
                            retrunRect.Location = new Point(retrunRect.Left - 8 + (blockRectangle.Width - retrunRect.Width) / 2, retrunRect.Top);
                        }

                        SolidBrush grayBrush = new SolidBrush(textRectBackgroundBlockColor);
                        g.FillRectangle(grayBrush, blockRectangle);


                        // Draws a 3-pixel rounded outline in BackColor with corner size 12 over
                        // the block widened by one pixel on each side and at full control height.
                        Native.RoundRect(g, DashStyle.Solid, 3, BackColor, new Rectangle(blockRectangle.Left - 1, 0, blockRectangle.Width + 2, Height), 12, 12);
                        grayBrush.Dispose();
                    }
                    #endregion


                    // isResult chooses between the helper's lines, joined by GetAdjustText, and
                    // the original text.
                    if (isResult)
                        g.DrawString(GraphicsHelper.GetAdjustText(resultTextArray), f, brush2, retrunRect, sf);
                    else
                        g.DrawString(text, f, brush2, retrunRect, sf);

                    brush2.Dispose();

                    // Only a font created by the helper is disposed; the control's own Font is
                    // recognized by reference and kept.
                    if (f != Font)
                        f.Dispose();
                }
                else if (FormatTextAsPUnit)
                {
                    Font font2 = null;
                    bool isPrimaryInvisible = false;
                    Size primarySize = new Size(0, 0);

                    Rectangle pRectangle = Rectangle.Empty;

                    List<string> resultTextArray = null;
                    // Returns whether a new font was created, the lines, and whether a second line
                    // is drawn separately, together with its font (font2) and size (primarySize).
                    isCreateNewFont = GraphicsHelper.AutoAdjustUnit(g, text, rectangle, Font, out textSize, out f, out resultTextArray, out isPrimaryInvisible, out font2, out primarySize);// if 3 line,width is small then occur wrong

                    // On failure or empty lines, any font the helper created is disposed and the
                    // layout falls back to the control's Font on a single line. The || stops the
                    // Count check from running when no font was created.
                    if (!isCreateNewFont || resultTextArray.Count < 1)
                    {
                        if (isCreateNewFont && f != null && f != Font)
                            f.Dispose();
                        isCreateNewFont = false;
                        textSize = g.MeasureString(text, Font).ToSize();
                        f = Font;
                        isPrimaryInvisible = false;
                    }


                    SolidBrush brush2 = new SolidBrush(c);

                    bool isItalic = (f.Style & FontStyle.Italic) == FontStyle.Italic;

                    System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                    sf.FormatFlags = StringFormatFlags.NoClip;

                    float resultHorizontalAlign;
                    int resultHorizontalAlign2 = 0;

                    // Unlike the other layouts, left alignment uses offset 0 with no 2-pixel
                    // margin. Right alignment uses width minus text width, less the italic offset:
                    // rectangle 100, text 70, italic gives 25.
                    if (ha == HorizontalAlignment.Center)
                    {
                        sf.Alignment = StringAlignment.Center; // Horizontal Align Operation
                        resultHorizontalAlign = (rectangle.Width - textSize.Width) / 2;
                        if (isPrimaryInvisible)
                            resultHorizontalAlign2 = (rectangle.Width - primarySize.Width) / 2;
                    }
                    else
                        if (ha == HorizontalAlignment.Left)
                    {
                        sf.Alignment = StringAlignment.Near;
                        resultHorizontalAlign = 0;
                    }
                    else
                    {
                        sf.Alignment = StringAlignment.Far;
                        resultHorizontalAlign = rectangle.Width - textSize.Width;
                        if (isItalic)
                        {
                            resultHorizontalAlign -= Italic_RightAligment_Offset;
                        }
                        if (isPrimaryInvisible)
                        {
                            resultHorizontalAlign2 = rectangle.Width - primarySize.Width;
                            if (isItalic)
                            {
                                resultHorizontalAlign2 -= Italic_RightAligment_Offset;
                            }
                        }
                    }


                    // Both horizontal offsets are clamped at 0; the second line's offset stays 0
                    // for left alignment or when there is no second line.
                    if (resultHorizontalAlign < 0)
                        resultHorizontalAlign = 0;

                    if (resultHorizontalAlign2 < 0)
                        resultHorizontalAlign2 = 0;

                    sf.LineAlignment = StringAlignment.Near; // Vertical Align Operation
                    float resultVecticalAlign;
                    int resultVecticalAlign2 = 0;
                    if (va == VerticalAlignment.Middle)
                    {
                        if (isPrimaryInvisible)
                        {
                            resultVecticalAlign = (rectangle.Height - textSize.Height - primarySize.Height) / 2;
                            resultVecticalAlign2 = (int)resultVecticalAlign + textSize.Height;
                        }
                        else
                            resultVecticalAlign = (rectangle.Height - textSize.Height) / 2;
                    }
                    else
                        if (va == VerticalAlignment.Top)
                    {
                        if (isPrimaryInvisible)
                        {
                            resultVecticalAlign = 0;
                            resultVecticalAlign2 = (int)resultVecticalAlign + textSize.Height;
                        }
                        else
                            resultVecticalAlign = 0;
                    }
                    else
                    {
                        if (isPrimaryInvisible)
                        {
                            resultVecticalAlign = rectangle.Height - textSize.Height - primarySize.Height;
                            resultVecticalAlign2 = (int)resultVecticalAlign + textSize.Height;
                        }
                        else
                            resultVecticalAlign = rectangle.Height - textSize.Height;
                    }



                    // pRectangle is built before retrunRect is replaced, so its width is capped by
                    // the unmeasured text rectangle rather than by the main line's box.
                    if (isPrimaryInvisible)
                        pRectangle = new Rectangle(
                            rectangle.Left + resultHorizontalAlign2,
                            rectangle.Top + resultVecticalAlign2,
                            retrunRect.Width > primarySize.Width ? primarySize.Width : retrunRect.Width,
                            primarySize.Height
                            );

                    // The width cap uses the previous retrunRect, which is still the text
                    // rectangle copied before the inset.
                    retrunRect = new Rectangle(
                        rectangle.Left + (int)resultHorizontalAlign,
                        rectangle.Top + (int)resultVecticalAlign,
                        retrunRect.Width > textSize.Width ? textSize.Width : retrunRect.Width,
                        textSize.Height
                        );

                    #region background block
                    if (openTextRectBackgroundBlock && Image == null)
                    {
                        Rectangle blockRectangle = new Rectangle(retrunRect.Left - 8, 1,
                             retrunRect.Width + 16 < 48 ? 48 : retrunRect.Width + 16, Height - 2);


                        if (retrunRect.Width < 32)
                        {
                            retrunRect.Location = new Point(retrunRect.Left - 8 + (blockRectangle.Width - retrunRect.Width) / 2, retrunRect.Top); ;
                        }

                        SolidBrush grayBrush = new SolidBrush(textRectBackgroundBlockColor);
                        g.FillRectangle(grayBrush, blockRectangle);


                        Native.RoundRect(g, DashStyle.Solid, 3, BackColor, new Rectangle(blockRectangle.Left - 1, 0, blockRectangle.Width + 2, Height), 12, 12);
                        grayBrush.Dispose();
                    }
                    #endregion

                    // With a separate second line, resultTextArray[1] is drawn with font2 in
                    // pRectangle and resultTextArray[0] with f in retrunRect, so the helper must
                    // supply at least two lines in that case.
                    if (isCreateNewFont)
                    {
                        if (isPrimaryInvisible)
                        {
                            g.DrawString(resultTextArray[1], font2, brush2, pRectangle, sf);
                            g.DrawString(resultTextArray[0], f, brush2, retrunRect, sf);
                        }
                        else
                            g.DrawString(GraphicsHelper.GetAdjustText(resultTextArray), f, brush2, retrunRect, sf);
                    }
                    else
                        g.DrawString(text, f, brush2, retrunRect, sf);

                    brush2.Dispose();

                    // The helper's fonts are disposed after drawing; the control's Font is
                    // excluded by reference.
                    if (f != Font)
                        f.Dispose();

                    if (font2 != null)
                        font2.Dispose();
                }
                else
                {
                    // Example: a 200-wide control allows 180 pixels. An 18 pt text 210 wide is
                    // remeasured at 17, 16 and so on until it fits, or until the size is below 9,
                    // when it is measured once more and the loop stops.
                    if (AutoAdjustmentFont)
                    {
                        while (textSize.Width > Width * 0.9f)
                        {
                            if (f.Size < 9)
                            {
                                if (Wrapped)
                                    textSize = Native.MeasureString(this.Handle, text, rectangle, f);
                                else
                                    textSize = g.MeasureString(text, f).ToSize();

                                break;
                            }

                            // The font being replaced is disposed only when this loop created it.
                            // isCreateNewFont is still false on the first pass, so the control's
                            // own Font is never disposed.
                            Font f2 = f;

                            f = new Font(f.Name, f.Size - 1, f.Style);
                            if (isCreateNewFont)
                            {
                                f2.Dispose(); f2 = null;
                            }


                            if (Wrapped)
                                textSize = Native.MeasureString(this.Handle, text, rectangle, f);
                            else
                                textSize = g.MeasureString(text, f).ToSize();

                            isCreateNewFont = true;
                        }
                    }

                    if (isEllipsis)
                    {
                        #region DrawText Flag
                        // Starts from a fixed base set of DrawText flags and adds exactly one
                        // horizontal and one vertical alignment flag from ha and va.
                        int textFalgs = 0x48800;

                        if (ha == HorizontalAlignment.Right)
                            textFalgs |= (int)DTFlags.DT_RIGHT;
                        else if (ha == HorizontalAlignment.Center)
                            textFalgs |= (int)DTFlags.DT_CENTER;
                        else if (ha == HorizontalAlignment.Left)
                            textFalgs |= (int)DTFlags.DT_LEFT;

                        if (va == VerticalAlignment.Middle)
                            textFalgs |= (int)DTFlags.DT_VCENTER;
                        else if (va == VerticalAlignment.Top)
                            textFalgs |= (int)DTFlags.DT_TOP;
                        else
                            textFalgs |= (int)DTFlags.DT_BOTTOM;
                        #endregion


                        #region background block
                        if (openTextRectBackgroundBlock && Image == null)
                        {
                            Rectangle blockRectangle = new Rectangle(retrunRect.Left - 8, 1,
                                retrunRect.Width + 16 < 48 ? 48 : retrunRect.Width + 16, Height - 2);

                            if (retrunRect.Width < 32)
                            {
                                retrunRect.Location = new Point(retrunRect.Left - 8 + (blockRectangle.Width - retrunRect.Width) / 2, retrunRect.Top); ;
                            }

                            SolidBrush grayBrush = new SolidBrush(textRectBackgroundBlockColor);
                            g.FillRectangle(grayBrush, blockRectangle);

                            Native.RoundRect(g, DashStyle.Solid, 3, BackColor, new Rectangle(blockRectangle.Left - 1, 0, blockRectangle.Width + 2, Height), 12, 12);

                            grayBrush.Dispose();
                        }
                        #endregion

                        // Draws into retrunRect, which in this layout is still the copy taken
                        // before the 6-pixel inset, with the ellipsis handled by the native call.
                        Native.DrawText(g, text, f, c,
                            retrunRect,
                        textFalgs);

                        // Fonts made by the auto-adjust loop are disposed here; otherwise f is the
                        // control's Font and is left alone.
                        if (isCreateNewFont)
                            f.Dispose();

                    }
                    else
                    {
                        SolidBrush brush2 = new SolidBrush(c);
                        System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                        sf.FormatFlags = StringFormatFlags.NoClip;

                        // Same offsets as the range layout, but a negative result is clamped to 0
                        // instead of 2.
                        float resultHorizontalAlign;

                        if (ha == HorizontalAlignment.Center)
                        {
                            sf.Alignment = StringAlignment.Center; // Horizontal Align Operation
                            resultHorizontalAlign = (rectangle.Width - textSize.Width) / 2;
                        }
                        else
                            if (ha == HorizontalAlignment.Left)
                        {
                            sf.Alignment = StringAlignment.Near;
                            resultHorizontalAlign = 2;
                        }
                        else
                        {
                            sf.Alignment = StringAlignment.Far;
                            resultHorizontalAlign = rectangle.Width - textSize.Width - 2;

                        }

                        if (resultHorizontalAlign < 0)
                            resultHorizontalAlign = 0;

                        sf.LineAlignment = StringAlignment.Near; // Vertical Align Operation
                        float resultVecticalAlign;
                        if (va == VerticalAlignment.Middle)
                        {
                            resultVecticalAlign = (rectangle.Height - textSize.Height) / 2;
                        }
                        else
                            if (va == VerticalAlignment.Top)
                        {
                            resultVecticalAlign = 2;
                        }
                        else
                        {
                            resultVecticalAlign = rectangle.Height - textSize.Height - 2;
                        }

                        retrunRect = new Rectangle(
                            rectangle.Left + (int)resultHorizontalAlign,
                            rectangle.Top + (int)resultVecticalAlign,
                            retrunRect.Width > textSize.Width ? textSize.Width : retrunRect.Width,
                            textSize.Height
                            );

                        // Unlike the other block checks, this one does not test Image, so the
                        // block is drawn in this layout even when an image is shown.
                        if (openTextRectBackgroundBlock)
                        {
                            Rectangle blockRectangle = new Rectangle(retrunRect.Left - 8, 1,
                                retrunRect.Width + 16 < 48 ? 48 : retrunRect.Width + 16, Height - 2);

                            if (retrunRect.Width < 32)
                            {
                                retrunRect.Location = new Point(retrunRect.Left - 8 + (blockRectangle.Width - retrunRect.Width) / 2, retrunRect.Top); ;
                            }

                            SolidBrush grayBrush = new SolidBrush(textRectBackgroundBlockColor);
                            g.FillRectangle(grayBrush, blockRectangle);


                            Native.RoundRect(g, DashStyle.Solid, 3, BackColor, new Rectangle(blockRectangle.Left - 1, 0, blockRectangle.Width + 2, Height), 12, 12);
                            grayBrush.Dispose();
                        }

                        g.DrawString(text, f, brush2, retrunRect, sf);

                        brush2.Dispose();

                        if (isCreateNewFont)
                            f.Dispose();
                    }
                }



                // For ImageBeforeText, imageRectangle.X is recomputed to sit one image width plus
                // WidthInImageText left of the text's final position.
                if (this.TextImageRelationStyle == TextImageRelationStyle.ImageBeforeText)
                    imageRectangle.X = retrunRect.Left - (Image != null ? Image.Width : 0) - WidthInImageText;
            }


            // A selected control gets a rounded 2-pixel outline in the theme's selection color,
            // inset by one pixel, with corner size 24.
            if (this.Selected)
            {
                GraphicsHelper.DrawHollowRoundRectangle(
                    g,
                    DashStyle.Solid, 2,
                    SOLVIZA.Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr,
                    new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2)
                    , 24, 24);
            }


            // Swaps the canvas for a darker copy made by ImageConverter.MakeDarker, then disposes
            // the original, so only one canvas is left to dispose at the end.
            if (this.Weakened)
            {
                Bitmap recoverImage = primaryCanvas;
                primaryCanvas = Windows.Drawing.ImageConverter.MakeDarker(recoverImage);
                recoverImage.Dispose();
            }


            e.Graphics.DrawImage(primaryCanvas, 0, 0);


            primaryCanvas.Dispose();
            primaryCanvas = null;

            g.Dispose();
            g = null;

            clipRegion.Dispose();
        }
        /// <summary>
        /// Left empty because OnPaint already paints the whole client area with the canvas bitmap,
        /// background included.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Screens left-button and gesture messages before default processing. Returning
        /// IntPtr.Zero consumes a message without calling base.DefWndProc.
        /// </summary>
        protected override IntPtr DefWndProc(IntPtr hWnd, XmasCE.OS.WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool isDisabledProc = false;

            switch (msg)
            {
                case XmasCE.OS.WM.WM_LBUTTONUP:
                case XmasCE.OS.WM.WM_LBUTTONDOWN:
                    // While Utils.SplashParentUnEnable is set, every button message is dropped.
                    if (Utils.SplashParentUnEnable)
                        return IntPtr.Zero;
                    // When Utils.ClickEnabled is false, this message is swallowed and the flag is
                    // set again, so exactly one button message is consumed for each time the flag
                    // is cleared.
                    if (Utils.ClickEnabled)
                    {
                        // Parental Controll
                        if (ScreenLocker.Entity.Locked &&
                            Locked &&
                            ScreenLocker.Entity.OnScreentLockPrompt != null)
                            ScreenLocker.Entity.OnScreentLockPrompt();
                    }
                    else
                    {
                        Utils.ClickEnabled = true;
                        return IntPtr.Zero;
                    }

                    // With forwarding on, the message is sent to the parent window and this
                    // control's default processing is skipped.
                    if (IsForwardingClickToParent && Parent != null)
                    {
                        XmasCE.OS.Native.SendMessage(Parent.Handle, msg, wParam, lParam);

                        isDisabledProc = true;
                    }
                    break;
                // Gestures follow the same splash check and parent forwarding, but skip the
                // ClickEnabled and screen-lock steps.
                case XmasCE.OS.WM.WM_GESTURE:
                    if (Utils.SplashParentUnEnable)
                        return IntPtr.Zero;
                    if (IsForwardingClickToParent && Parent != null)
                    {
                        XmasCE.OS.Native.SendMessage(Parent.Handle, msg, wParam, lParam);

                        isDisabledProc = true;
                    }
                    break;
                default:
                    break;
            }

            if (isDisabledProc)
                return IntPtr.Zero;
            else
                return base.DefWndProc(hWnd, msg, wParam, lParam);
        }
    }
}
