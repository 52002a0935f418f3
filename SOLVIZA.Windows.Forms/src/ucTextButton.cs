/*
 * A text push button for touch and mouse input whose state properties (Active, Focused, IsGrayed,
 * Locked) drive a self-painted look. Pressing sets Active, releasing clears it, and each change
 * repaints through Refresh. A click or tap copies the button's DialogResult to the owning form
 * before the base handler runs. Painting fills an off-screen bitmap with a themed background,
 * optional border and aligned text that can auto-shrink, darkens it when Weakened, and copies it
 * to the screen. The ShouldSerialize methods limit which properties the designer writes to code.
 */
namespace SOLVIZA.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using XmasCE.Conversion;
    using XmasCE.OS;
    using SOLVIZA.Resources;

    /// <summary>
    /// 文本类型按钮.
    /// </summary>
    public class ucTextButton : ucBaseButton
    {
        /// <summary>
        /// 绑定对象.
        /// </summary>
        private object bindingObject = null;

        /// <summary>
        /// 获取或设置绑定对象.
        /// </summary>
        public object BindingObject
        {
            get { return bindingObject; }
            set { bindingObject = value; }
        }

        /// <summary>
        /// The designer never writes BindingObject into code, so it can only be set at runtime.
        /// </summary>
        private bool ShouldSerializeBindingObject()
        {
            return false;
        }

        /// <summary>
        /// Font is persisted only when it differs from Lucida Sans Unicode 15pt bold, which is the
        /// font the constructor sets.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return !(Font.Name.Equals("Lucida Sans Unicode") && (Font.Size == 15f) && Font.Style == FontStyle.Bold);
        }

        private bool focused = false;

        /// <summary>
        /// 录取或设置是否获得焦点.
        /// </summary>
        public bool Focused
        {
            get { return focused; }
            set
            {
                // Setting the same value again is ignored, so a repaint happens only on a real
                // change.
                if (focused == value) return;
                focused = value;
                Refresh();
            }
        }

        /// <summary>
        /// The designer persists Focused only when it is true, so false acts as the default.
        /// </summary>
        private bool ShouldSerializeFocused()
        {
            return focused;
        }

        private bool autoAdjustmentFont = false;

        [DefaultValue(false)]
        public bool AutoAdjustmentFont
        {
            get { return autoAdjustmentFont; }
            set { autoAdjustmentFont = value; }
        }

        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return autoAdjustmentFont;
        }

        private Alignment alignment = Alignment.MiddleCenter;

        /// <summary>
        /// 获取或设置放置控件内部的文本或图形位置.
        /// </summary>
        public Alignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }

        /// <summary>
        /// MiddleCenter is the field's initial value, so only other alignments are written by the
        /// designer.
        /// </summary>
        private bool ShouldSerializeAlignment()
        {
            return alignment != Alignment.MiddleCenter;
        }

        private bool active = false;

        /// <summary>
        /// 获取或设置是否处于激活状态.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                // The early return avoids a Refresh when the state is unchanged. This matters
                // because mouse and tap handlers set Active repeatedly.
                if (active == value) return;
                active = value;
                Refresh();
            }
        }

        private bool ShouldSerializeActive()
        {
            return active;
        }

        /// <summary>
        /// 在该状态下默认文本为灰色.
        /// </summary>
        protected bool isGrayed = false;

        /// <summary>
        /// 获取或设置该控件是否是不可使用状态.
        /// </summary>
        public bool IsGrayed
        {
            get { return isGrayed; }
            set { isGrayed = value; }
        }

        private bool ShouldSerializeIsGrayed()
        {
            return isGrayed;
        }

        private bool transparent = false;

        public bool TransParent
        {
            get { return transparent; }
            set { transparent = value; }
        }

        private bool ShouldSerializeTransparent()
        {
            return transparent;
        }

        private bool border = false;

        /// <summary>
        /// 获取或设置是否显示边线.
        /// </summary>
        public bool Border
        {
            get { return border; }
            set { border = value; }
        }

        private bool ShouldSerializeBorder()
        {
            return border;
        }

        protected Color borderColor = Color.Empty;

        /// <summary>
        /// 获取或设置边线颜色.
        /// </summary>
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        /// <summary>
        /// The border colour is persisted only while Border is on, regardless of whether the colour
        /// itself was changed.
        /// </summary>
        private bool ShouldSerializeBorderColor()
        {
            return border;
        }

        private DialogResult dialogResult = DialogResult.None;

        /// <summary>
        /// 位父窗体设置返回值用.
        /// </summary>
        [DefaultValue(DialogResult.None)]
        public virtual DialogResult DialogResult
        {
            get { return dialogResult; }
            set { dialogResult = value; }
        }

        private bool ShouldSerializeDialogResult()
        {
            // A button left at None is not written by the designer, matching the DefaultValue
            // attribute.
            return dialogResult != DialogResult.None;
        }

        public override bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                // Locking also sets IsGrayed, so a locked button paints in the disabled colours,
                // and unlocking clears that again.
                IsGrayed = value;
                base.Locked = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The bound object reference is dropped on explicit disposal. Base disposal
                    // runs in the finally block even if this step throws.
                    bindingObject = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// These theme colours are captured once, when the type is initialized, and every instance
        /// shares them.
        /// </summary>
        private static readonly Color activedBackClr = ThemesManager.Theme.TextButtonActivedBackClr;

        private static readonly Color activedForeClr = ThemesManager.Theme.TextButtonActivedForeClr;

        private static readonly Color disabledForeClr = ThemesManager.Theme.DisabledTextClr;

        private int lastCursorCoordinateX = 0;
        private int lastCursorCoordinateY = 0;

        /// <summary>
        /// The constructor's font matches the default checked in ShouldSerializeFont.
        /// </summary>
        public ucTextButton()
		{
			BackColor = ThemesManager.Theme.TextButtonBackClr;

            ForeColor = ThemesManager.Theme.TextButtonForeClr;

            BorderColor = ThemesManager.Theme.TextButtonBorderClr;

            Font = new System.Drawing.Font("Lucida Sans Unicode", 15F, System.Drawing.FontStyle.Bold);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Disabled or locked buttons ignore the press entirely, including the base handler.
            if (Enabled && !Locked)
            {
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;
                // Setting Active repaints the button in its pressed colours until the matching
                // mouse up.
                Active = true;
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                // The release clears the pressed look before the base handler runs.
                Active = false;
                base.OnMouseUp(e);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // A locked button swallows the click, so neither the form's DialogResult nor Click
            // handlers are touched.
            if (Locked) return;

            Form mForm = FindFormInternal();

            // The button's value is pushed to the owning form before base.OnClick, so Click
            // handlers already see it. A button left at None also resets a form's earlier result
            // to None.
            if (mForm != null && mForm.DialogResult != dialogResult)
            {
                mForm.DialogResult = dialogResult;
            }

            base.OnClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            // A double click is handled exactly like another single click.
            OnClick(e);
        }

        /// <summary>
        /// The tap path mirrors OnClick and adds a touch sound.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (Locked) return;

            Utils.TouchingSound();

            Form mForm = FindFormInternal();

            if (mForm != null && mForm.DialogResult != dialogResult)
            {
                mForm.DialogResult = dialogResult;
            }

            base.OnTap(e);

            // Active is cleared after the base tap handling, so the pressed look lasts until the
            // handlers have run.
            Active = false;
        }

        protected override void OnDoubleTap(GestureEventArgs e)
        {
            if (Locked) return;

            Utils.TouchingSound();

            // Double taps and holds play the sound and forward the event, but they leave the
            // form's DialogResult unchanged.
            base.OnDoubleTap(e);
        }

        protected override void OnHold(GestureEventArgs e)
        {
            if (Locked) return;

            Utils.TouchingSound();

            base.OnHold(e);
        }

        //receive the background image and use gray foreground.	
        protected override void OnPaint(PaintEventArgs e)
        {
            //cached bitmap
            Bitmap cachedBitmap = new Bitmap(Width, Height);
            //cached graphics
            Graphics cachedGraphics = Graphics.FromImage(cachedBitmap);
            //the clip region
            Region region = new Region(ClientRectangle);
            cachedGraphics.Clip = region;

            // Starts as ForeColor and is overridden for the active/focused and disabled states.
            Color color = ForeColor;
            Rectangle rectangle = ClientRectangle;

            // Active or Focused on an enabled, ungrayed button fills the bitmap with the themed
            // active colour. Otherwise TransParent decides between the inherited background and a
            // solid BackColor.
            if (Enabled && !isGrayed)
            {
                if (Active || Focused)
                {
                    cachedGraphics.Clear(activedBackClr);
                    color = activedForeClr;
                }
                else
                {
                    if (TransParent)
                    {
                        GraphicsHelper.DrawBackground(cachedGraphics, this);
                    }
                    else
                    {
                        cachedGraphics.Clear(BackColor);
                    }
                }
            }
            else
            {
                // The disabled or grayed look keeps the same background choice and changes only
                // the text colour.
                if (TransParent)
                    GraphicsHelper.DrawBackground(cachedGraphics, this);
                else
                    cachedGraphics.Clear(BackColor);
                color = disabledForeClr;
            }

            Pen pen;

            // In the designer a dashed outline is drawn at Width - 1 by Height - 1 so that it lies
            // fully inside the bitmap, even when Border is off.
            if (IsDesignMode)
            {
                pen = new Pen(BorderColor);
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                cachedGraphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                pen.Dispose();
            }
            else if (Border)
            {
                // At runtime the 2-pixel border is drawn only when Border is set.
                pen = new Pen(BorderColor, 2f);
                GraphicsHelper.DrawRectangle(cachedGraphics, pen, ClientRectangle);
                pen.Dispose();
            }

            //drawing the string
            string drawedString = Text;

            if (!string.IsNullOrEmpty(drawedString))
            {
                bool fontDisposeFlag = false;
                Font font = Font;
                SizeF stringSize = e.Graphics.MeasureString(drawedString, font);

                if (AutoAdjustmentFont)
                {
                    // Shrinks one point at a time until the text fits 95% of the width. A 200-wide
                    // button allows 190, so text measuring 230 at 15pt is re-measured at 14pt,
                    // then 13pt, and so on.
                    while (stringSize.Width > rectangle.Width * 0.95F)
                    {
                        if (font.Size < 10f)
                        {
                            // Below 10pt, a native measure inside the 95% box replaces further
                            // shrinking, and the loop stops.
                            Size sz = XmasCE.OS.Native.MeasureString(Handle, drawedString, new Rectangle(rectangle.Left, rectangle.Top, (int)(rectangle.Width * 0.95F), rectangle.Height), font);
                            stringSize = new SizeF(sz.Width, sz.Height);
                            break;
                        }

                        Font tempFont = font;
                        font = new Font(font.Name, font.Size - 1f, font.Style);

                        // Only temporary fonts made by this loop are disposed, never the control's
                        // Font.
                        if (fontDisposeFlag)
                        {
                            tempFont.Dispose();
                            tempFont = null;
                        }

                        stringSize = e.Graphics.MeasureString(drawedString, font);
                        fontDisposeFlag = true;
                    }
                }

                float drawedRectLeft, drawedRectTop;
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoWrap;

                switch (GraphicsHelper.HorizonAlign(this.Alignment))
                {
                    case HorizontalAlignment.Center:
                        format.Alignment = StringAlignment.Center;
                        // A width of 200 and text 150 wide give a left offset of 25. A negative
                        // result is clamped to 2 below.
                        drawedRectLeft = (rectangle.Width - stringSize.Width) / 2;
                        break;
                    case HorizontalAlignment.Left:
                        format.Alignment = StringAlignment.Near;
                        drawedRectLeft = 2;
                        break;
                    default:
                        format.Alignment = StringAlignment.Far;
                        drawedRectLeft = rectangle.Width - stringSize.Width - 2;
                        break;
                }

                if (drawedRectLeft < 2) drawedRectLeft = 2;

                format.LineAlignment = StringAlignment.Near;
                switch (GraphicsHelper.VerticalAlign(this.Alignment))
                {
                    case VerticalAlignment.Middle:
                        // A height of 50 and text 24 high give a top offset of 13. There is no
                        // vertical clamp.
                        drawedRectTop = (rectangle.Height - stringSize.Height) / 2;
                        break;
                    case VerticalAlignment.Top:
                        drawedRectTop = 2;
                        break;
                    default:
                        drawedRectTop = rectangle.Height - stringSize.Height - 2;
                        break;
                }

                SolidBrush brush = new SolidBrush(color);
                // The width is capped at the area width minus 4. With a width of 200, text 230
                // wide is drawn into 196 and cut off, since NoWrap is set.
                RectangleF drawedRect = new RectangleF(rectangle.Left + drawedRectLeft,
                    rectangle.Top + drawedRectTop,
                    rectangle.Width - 4 > stringSize.Width ? stringSize.Width : rectangle.Width - 4, stringSize.Height);

                cachedGraphics.DrawString(drawedString, font, brush, drawedRect, format);
                brush.Dispose();
                format.Dispose();

                if (fontDisposeFlag) font.Dispose();
            }

            // A darker copy replaces the bitmap, and the original is disposed at once. The copy is
            // disposed at the end along with the rest.
            if (Weakened)
            {
                Bitmap tempBitmap = cachedBitmap;
                cachedBitmap = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(tempBitmap);
                tempBitmap.Dispose();
            }

            e.Graphics.DrawImage(cachedBitmap, 0, 0);

            cachedGraphics.Dispose();
            cachedBitmap.Dispose();
            region.Dispose();
        }

        /// <summary>
        /// OnPaint paints the full background into the cached bitmap itself, so the default
        /// background erase is skipped here.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
