/*
 * Draws a label with optional image, border and auto-fitted text into an off-screen bitmap, then
 * copies that bitmap to the screen in one step. Painting goes in order: background (a slice of the
 * parent panel's image, a parent or own colour, or a helper), image and text areas, border, text,
 * image, and selection outline. Mouse handling tracks presses itself: Active follows the pointer
 * in and out of the control, and Click fires only on a release inside it, and only while a Click
 * subscriber exists. DefWndProc filters left-button and gesture messages against global splash and
 * click flags and can forward them to the parent instead of handling them.
 */
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    public class ucUnitLabel : ucBaseControl
    {
        /// <summary>
        /// Color is a value type, so this holds the theme colour read once at type initialization
        /// and does not follow later theme changes.
        /// </summary>
        public static Color HighlightColor = ThemesManager.Theme.HighlightTextClr;

        /// <summary>
        /// These theme colours are copied per instance at construction.
        /// </summary>
        private Color borderColor = ThemesManager.Theme.LightLineClr;
        private Color activedForeColor = ThemesManager.Theme.ActivedTextClr;
        private Color disabledForeColor = ThemesManager.Theme.DisabledTextClr;
        private Image image = null;
        private TextImageRelationStyle textImageRelationStyle = TextImageRelationStyle.Overlay;
        private Alignment alignment = Alignment.MiddleCenter;
        private bool _border = false;
        private bool _transparent = true;
        private bool active = false;
        private bool autoAdjustmentFont = true;
        /// <summary>
        /// Paint code offsets by WidthInImageText minus 4, so the default of 4 produces no shift.
        /// </summary>
        private int widthInImageText = 4;

        /// <summary>
        /// Backing delegate of the Click event below. Its being non-null is also what enables press
        /// tracking in the mouse overrides.
        /// </summary>
        private EventHandler _Click = null;
        /// <summary>
        /// Previous pointer position, compared with the current one in OnMouseMove to detect
        /// crossing the control's edge.
        /// </summary>
        private int lastCursorCoordinateX = 0;
        private int lastCursorCoordinateY = 0;
        /// <summary>
        /// Subscribers are stored in _Click, which is raised only from OnMouseUp, since OnClick is
        /// overridden to do nothing.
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
        public ucUnitLabel()
        {
            this.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.BackColor = ThemesManager.Theme.WorkspaceBackClr;
            this.ForeColor = ThemesManager.Theme.InfoTextClr;
            // Design-time instances get the button border colour, used by the dotted outline that
            // OnPaint draws in design mode.
            if (ucBaseControl.IsDesignMode)
            {
                BorderColor = ThemesManager.Theme.ButtonBorderClr;
            }
        }

        /// <summary>
        /// Only the reference to the image is dropped; the image object itself is not disposed
        /// here.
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
        /// Returns true only when the font differs from the constructor's default of 16 pt regular
        /// Lucida Sans Unicode.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return !Font.Name.Equals("Lucida Sans Unicode") || Font.Size != 16 || Font.Style != System.Drawing.FontStyle.Regular;
        }
        private bool ShouldSerializeForeColor()
        {
            return ForeColor != ThemesManager.Theme.InfoTextClr;
        }

        public System.Drawing.Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }
        private bool ShouldSerializeBorderColor()
        {
            return BorderColor != ThemesManager.Theme.LightLineClr;
        }

        public System.Drawing.Color DisabledForeColor
        {
            get { return disabledForeColor; }
            set { disabledForeColor = value; }
        }
        private bool ShouldSerializeDisabledForeColor()
        {
            return DisabledForeColor != ThemesManager.Theme.DisabledTextClr;
        }

        /// <summary>
        /// The reference comparison means assigning the same image again does not repaint.
        /// </summary>
        public Image Image
        {
            get { return image; }
            set
            {
                if (image != value)
                {
                    image = value;
                    this.Refresh();
                }
            }
        }
        private bool ShouldSerializeImage()
        {
            return Image != null;
        }

        public TextImageRelationStyle TextImageRelationStyle
        {
            get { return textImageRelationStyle; }
            set { textImageRelationStyle = value; }
        }
        private bool ShouldSerializeTextImageRelation()
        {
            return this.TextImageRelationStyle != TextImageRelationStyle.Overlay;
        }

        public Alignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }
        private bool ShouldSerializeAlignment()
        {
            return this.Alignment != Alignment.MiddleCenter;
        }

        public bool Border
        {
            get { return _border; }
            set { _border = value; }
        }
        private bool ShouldSerializeBorder()
        {
            return Border;
        }

        public bool Transparent
        {
            get { return _transparent; }
            set { _transparent = value; }
        }
        private bool ShouldSerializeTransparent()
        {
            return !Transparent;
        }

        /// <summary>
        /// Changing Active repaints at once, because it selects the text colour and the inverted
        /// highlight behind the text.
        /// </summary>
        [DefaultValueAttribute(false)]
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
        private bool ShouldSerializeActive()
        {
            return Active;
        }

        public bool AutoAdjustmentFont
        {
            get { return autoAdjustmentFont; }
            set { autoAdjustmentFont = value; }
        }
        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return !autoAdjustmentFont;
        }

        public int WidthInImageText
        {
            get { return widthInImageText; }
            set { widthInImageText = value; }
        }
        private bool ShouldSerializeWidthInImageText()
        {
            return WidthInImageText != 4;
        }

        /// <summary>
        /// When the label is disabled, locked or has no Click subscriber, the base handler is
        /// skipped too, so MouseDown listeners are not notified either.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled && !Locked && _Click != null)
            {
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;
                this.Active = true;
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Enabled && !Locked && _Click != null)
            {
                // Active changes only when the pointer crosses the edge. For example, on a 100 by
                // 40 label, moving from (5,5) to (120,5) leaves the client area and clears Active,
                // while moving from (5,5) to (50,20) changes nothing.
                if (ClientRectangle.Contains(e.X, e.Y) != ClientRectangle.Contains(lastCursorCoordinateX, lastCursorCoordinateY))
                {
                    if (ClientRectangle.Contains(e.X, e.Y))
                        this.Active = true;
                    else
                        this.Active = false;
                }
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked && _Click != null)
            {
                // Active is cleared before the base handler runs and before Click is raised, so
                // any repaint triggered there shows the released state.
                this.Active = false;
                base.OnMouseUp(e);

                // Releasing outside the control cancels the click even though the press started
                // inside it.
                if (ClientRectangle.Contains(e.X, e.Y))
                    _Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Left empty so the base Click and DoubleClick paths raise nothing; clicks come only from
        /// OnMouseUp.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
        }

        protected override void OnDoubleClick(EventArgs e)
        {
        }

        /// <summary>
        /// Unlike the mouse overrides, this does not check Enabled. The touch sound plays only when
        /// a tap handler is attached.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (!Locked)
            {
                if (TappedEvent != null)
                {
                    Utils.TouchingSound();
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
        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn into this bitmap first and copied to the screen at the end.
            Bitmap buffer = new Bitmap(this.Width, this.Height);
            Graphics graphics = Graphics.FromImage(buffer);
            Region region = new Region(ClientRectangle);
            graphics.Clip = region;

            #region prepare draw rectangle
            Rectangle imageDrawRectangle = ClientRectangle;
            Rectangle textDrawRectangle = Rectangle.Empty;
            #endregion

            #region draw background

            if (Transparent)
            {
                // For a ucPanel parent with an image, the image is stretched to the panel's full
                // size, then the part under this label is copied using Bounds as the source
                // rectangle. For example, a label at (20,10,100,40) on a 300 by 200 panel takes
                // that 100 by 40 slice of the stretched image and draws it at (0,0).
                if (Parent is ucPanel)
                {
                    ucPanel ucTempPanel = Parent as ucPanel;
                    if (ucTempPanel != null && ucTempPanel.Image != null)
                    {
                        Bitmap bitmap = new Bitmap(ucTempPanel.Width, ucTempPanel.Height);
                        Graphics gTemp = Graphics.FromImage(bitmap);
                        gTemp.DrawImage(ucTempPanel.Image,
                                           new Rectangle(0, 0, ucTempPanel.Width, ucTempPanel.Height),
                                           new Rectangle(0, 0, ucTempPanel.Image.Width, ucTempPanel.Image.Height),
                                           GraphicsUnit.Pixel);
                        graphics.DrawImage(bitmap, 0, 0, Bounds, GraphicsUnit.Pixel);
                        gTemp.Dispose();
                        bitmap.Dispose();
                    }
                    else
                        graphics.Clear(ucTempPanel.BackColor);
                }
                else
                {
                    // Other parents are painted by GraphicsHelper.DrawBackground.
                    GraphicsHelper.DrawBackground(graphics, this);
                }
                    
            }
            else
            {
               graphics.Clear(BackColor);
            }
            #endregion

            #region draw image and text rectangle
            if (Image != null)
            {
                // From here on, the rectangle returned into textDrawRectangle is where the image
                // is drawn, and imageDrawRectangle is the area the text is laid out in. Without an
                // image, the text uses the whole client rectangle.
                textDrawRectangle = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle, ClientRectangle, Image, out imageDrawRectangle);
                if (this.TextImageRelationStyle == TextImageRelationStyle.ImageBeforeText)
                {
                    // Moves the text area right by WidthInImageText minus 4 and narrows it by the
                    // same amount. With WidthInImageText = 10, X grows by 6 and Width shrinks by
                    // 6.
                    imageDrawRectangle = new Rectangle(imageDrawRectangle.X + WidthInImageText - 4, imageDrawRectangle.Y, imageDrawRectangle.Width - WidthInImageText + 4, imageDrawRectangle.Height);
                }
            }
            else
                textDrawRectangle = Rectangle.Empty;
            #endregion

            #region draw border
            // Design mode always shows a dotted outline, whatever Border is set to. Width - 1 and
            // Height - 1 keep the right and bottom edges inside the bitmap.
            if (IsDesignMode)
            {
                Rectangle rectangle = new Rectangle(0, 0, Width - 1, Height - 1);
                Pen pen = new Pen(BorderColor, 1);
                pen.DashStyle = DashStyle.Dot;
                graphics.DrawRectangle(pen, rectangle);
                pen.Dispose();
            }
            else if (Border)
            {
                Pen pen = new Pen(BorderColor, 1);
                Rectangle rectangle = new Rectangle(0, 0, Width - 1, Height - 1);
                graphics.DrawRectangle(pen, rectangle);
                pen.Dispose();
            }
            #endregion

            #region draw text
            string text = Text;
            // rtext starts as the text area so that its width can cap the text rectangles built
            // below.
            Rectangle rtext = imageDrawRectangle;
            HorizontalAlignment horizontalAlignment = GraphicsHelper.HorizonAlign(this.Alignment);
            VerticalAlignment verticalAlignment = GraphicsHelper.VerticalAlign(this.Alignment);
            if (!string.IsNullOrEmpty(text))
            {
                Font font = Font;
                Color fontColor = Color.Empty;
                // Colour priority is disabled first, then active, then the normal ForeColor.
                if (!Enabled)
                {
                    fontColor = DisabledForeColor;
                }
                else
                {
                    if (Active)
                        fontColor = activedForeColor;
                    else
                        fontColor = ForeColor;
                }

                Size size = Size.Empty;
                size = graphics.MeasureString(text, font).ToSize();

                bool isAdjusted = false;
                Font numerFont = null;

                bool isAdjustVerticalLine = false;

                Size numberSzie = new Size(0, 0);
                List<string> subStrings = null;

                Rectangle denumerationRectangle = Rectangle.Empty;
                if (AutoAdjustmentFont)
                {
                    // AutoAdjustUnit may return a fitted font, the text split into parts, and a
                    // second font and size for a line drawn below the first. If it reports no
                    // adjustment or no parts, everything falls back to the control's own font and
                    // the plain measured size.
                    isAdjusted = GraphicsHelper.AutoAdjustUnit(graphics, text, imageDrawRectangle, Font, out size, out font, out subStrings, out isAdjustVerticalLine, out numerFont, out numberSzie);
                    if (!isAdjusted || subStrings.Count < 1)
                    {
                        size = graphics.MeasureString(text, Font).ToSize();
                        font = Font;
                        isAdjustVerticalLine = false;
                        isAdjusted = false;
                    }
                }

                SolidBrush brush = new SolidBrush(fontColor);
                int x, y;
                int numberX = 0;
                int numberY = 0;

                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoClip;

                // Horizontal offsets are relative to the text area. For example, a 200 px wide
                // area with 120 px wide text gives x = 40 when centred, and 80 when right-aligned.
                if (horizontalAlignment == HorizontalAlignment.Center)
                {
                    format.Alignment = StringAlignment.Center;
                    x = (imageDrawRectangle.Width - size.Width) / 2;
                    if (isAdjustVerticalLine)
                        numberX = (imageDrawRectangle.Width - numberSzie.Width) / 2;
                }
                else if (horizontalAlignment == HorizontalAlignment.Left)
                {
                    format.Alignment = StringAlignment.Near;
                    x = 0;
                    if (isAdjustVerticalLine)
                        numberX = 0;
                }
                else
                {
                    format.Alignment = StringAlignment.Far;
                    x = imageDrawRectangle.Width - size.Width;
                    if (isAdjustVerticalLine)
                        numberX = imageDrawRectangle.Width - numberSzie.Width;
                }

                // Text wider than the area would get a negative offset, so it is pinned to the
                // left edge instead.
                if (x < 0)
                    x = 0;
                if (numberX < 0)
                    numberX = 0;

                // Vertical placement is computed into y by hand, so the string format only anchors
                // at the top.
                format.LineAlignment = StringAlignment.Near;
                if (verticalAlignment == VerticalAlignment.Middle)
                {
                    if (isAdjustVerticalLine)
                    {
                        // With two lines, the combined height is centred and the second line
                        // starts right below the first. With an area 60 px high, a 20 px first
                        // line and a 16 px second line, y = 12 and numberY = 32.
                        y = (imageDrawRectangle.Height - size.Height - numberSzie.Height) / 2;
                        numberY = y + size.Height;
                    }
                    else
                        y = (imageDrawRectangle.Height - size.Height) / 2;
                }
                else if (verticalAlignment == VerticalAlignment.Top)
                {
                    if (isAdjustVerticalLine)
                    {
                        y = 0;
                        numberY = y + size.Height;
                    }
                    else
                        y = 0;
                }
                else
                {
                    if (isAdjustVerticalLine)
                    {
                        y = imageDrawRectangle.Height - size.Height - numberSzie.Height;
                        numberY = y + size.Height;
                    }
                    else
                        y = imageDrawRectangle.Height - size.Height;
                }

                // Both text rectangles take their measured widths, capped at the text area's
                // width.
                if(isAdjustVerticalLine)
                    denumerationRectangle = new Rectangle(imageDrawRectangle.Left + numberX, imageDrawRectangle.Top + numberY, rtext.Width > numberSzie.Width ? numberSzie.Width : rtext.Width, numberSzie.Height);
                rtext = new Rectangle(imageDrawRectangle.Left + x, imageDrawRectangle.Top + y, rtext.Width > size.Width ? size.Width : rtext.Width, size.Height);

                // The highlight fills only the text rectangle, in the inverse of BackColor, and
                // only when no image is shown.
                if (Active && Image == null)
                {
                    SolidBrush highlightBrush = new SolidBrush(ImageHelper.InvertColor(BackColor));
                    graphics.FillRectangle(highlightBrush, rtext);
                    highlightBrush.Dispose();
                }
                if (isAdjusted)
                {
                    if (isAdjustVerticalLine)
                    {
                        // The second part is drawn in the second font below the first part, so
                        // this path needs at least two entries in subStrings.
                        graphics.DrawString(subStrings[1], numerFont, brush, denumerationRectangle, format);
                        graphics.DrawString(subStrings[0], font, brush, rtext, format);
                    }
                    else
                        graphics.DrawString(GraphicsHelper.GetAdjustText(subStrings), font, brush, rtext, format);
                }
                else
                    graphics.DrawString(text, font, brush, rtext, format);
                brush.Dispose();
                format.Dispose();
                // Only a font created by the auto-adjust step is disposed; the control's own Font
                // is left alone.
                if (font != Font)
                    font.Dispose();
                if (numerFont != null)
                    numerFont.Dispose();
                // Sets the image rectangle's X to the text's left edge minus the image width minus
                // WidthInImageText. For rtext.Left = 60, a 24 px image and the default 4, X = 32.
                // This runs only when there is text.
                if(this.TextImageRelationStyle == TextImageRelationStyle.ImageBeforeText)
                    textDrawRectangle.X = (rtext.Left - (Image != null ? Image.Width : 0) - WidthInImageText);
            }
            #endregion

            #region draw image
            if (Image != null)
            {
                // The image is centred in its rectangle and drawn through the helper's default
                // colour key.
                GraphicsHelper.DrawImageWithDefaultColorKey(graphics, Image, textDrawRectangle, Windows.Forms.Alignment.MiddleCenter);
            }
            #endregion

            if (Selected)
            {
                // The selection outline is inset by 1 px, 2 px wide, with 24 px rounded corners.
                GraphicsHelper.DrawHollowRoundRectangle(graphics, DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr, new Rectangle(ClientRectangle.X+1, ClientRectangle.Y+1, ClientRectangle.Width-2, ClientRectangle.Height-2), 24, 24);
            }

            // One copy from the buffer to the screen, then the buffer, graphics and clip region
            // are released.
            e.Graphics.DrawImage(buffer, 0, 0);
            buffer.Dispose();
            buffer = null;
            graphics.Dispose();
            graphics = null;
            region.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint paints the background into the buffer itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected override IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool isForwardingClick = false;
            switch (msg)
            {
                case WM.LBUTTONDOWN:
                case WM.LBUTTONUP:
                    // While the splash flag is set, button messages are swallowed without further
                    // handling.
                    if (Utils.SplashParentUnEnable)
                        return IntPtr.Zero;
                    // A cleared ClickEnabled swallows exactly one button message and re-arms
                    // itself. A locked control on a locked screen shows the lock prompt but still
                    // lets the message continue.
                    if (Utils.ClickEnabled)
                    {
                        if (ScreenLocker.Entity.Locked && Locked)
                        {
                            if (ScreenLocker.Entity.OnScreentLockPrompt != null)
                                ScreenLocker.Entity.OnScreentLockPrompt();
                        }
                    }
                    else
                    {
                        Utils.ClickEnabled = true;
                        return IntPtr.Zero;
                    }
                    // A forwarded message is sent to the parent and not passed to the base
                    // procedure, so this control does not react to it itself.
                    if (IsForwardingClickToParent && Parent != null)
                    {
                        Native.SendMessage(Parent.Handle, msg, wParam, lParam);
                        isForwardingClick = true;
                    }
                    break;
                // Gestures get the same splash check and forwarding, but not the ClickEnabled or
                // screen-lock handling.
                case WM.GESTURE:
                    if (Utils.SplashParentUnEnable)
                        return IntPtr.Zero;
                    if (IsForwardingClickToParent && Parent != null)
                    {
                        Native.SendMessage(Parent.Handle, msg, wParam, lParam);
                        isForwardingClick = true;
                    }
                    break;
            }

            return isForwardingClick ? IntPtr.Zero : base.DefWndProc(hWnd, msg, wParam, lParam);
        }
    }
}
