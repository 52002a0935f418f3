/*
 * Draws a square-cornered menu button on top of ucButton. It can replace the button's Text with
 * HeadText at the left and TailText at the right, and can add a one-pixel bottom line and a
 * two-pixel left line. A tap goes through the base handling and then ClickedHandler, unless the
 * item is Locked. The Layout property maps its own enum onto the base TextImageRelationStyle and
 * repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 菜单项: a square button of a menu, with a line under it or at its left. A tap raises
    /// Tapped, then ClickedHandler. With HeadText or TailText, those are drawn at its left and
    /// right instead of Text.
    /// </summary>
    public class ucMenuItem : ucButton
    {
        public ucMenuItem()
        {
            Round = false;
            // The theme colour is read once here, so an item already created keeps the colour it
            // got at construction.
            LeftBorderColor = ThemesManager.Theme.ButtonBorderClr;
        }

        /// <summary>
        /// This is a plain delegate property rather than an event, so assigning it replaces any
        /// handler set before.
        /// </summary>
        public EventHandler ClickedHandler { get; set; }

        private TextImageLayout layout = TextImageLayout.ImageLeftTextRight;
        public TextImageLayout Layout
        {
            get { return layout; }
            set
            {
                layout = value;
                // Any value without its own case falls back to Overlay.
                switch (value)
                {
                    case TextImageLayout.ImageLeftTextRight:
                        TextImageRelationStyle = TextImageRelationStyle.ImageBeforeText;
                        break;
                    case TextImageLayout.TextLeftImageRight:
                        TextImageRelationStyle = TextImageRelationStyle.TextBeforeImage;
                        break;
                    case TextImageLayout.ImageAboveText:
                        TextImageRelationStyle = TextImageRelationStyle.ImageAboveText;
                        break;
                    case TextImageLayout.TextOnly:
                        TextImageRelationStyle = TextImageRelationStyle.TextOnly;
                        break;
                    default:
                        TextImageRelationStyle = TextImageRelationStyle.Overlay;
                        break;
                }
                Invalidate();
            }
        }

        public Color ActiveBackColor
        {
            get { return ActivedBackColor; }
            set { ActivedBackColor = value; }
        }

        public bool DownBorder { get; set; }
        public bool LeftBorder { get; set; }
        public Color LeftBorderColor { get; set; }
        public string HeadText { get; set; }
        public string TailText { get; set; }
        public ListItemStyle ItemStyle { get; set; }

        protected override void OnTap(GestureEventArgs e)
        {
            // A locked item swallows the tap entirely, so neither the base handling nor
            // ClickedHandler runs.
            if (Locked)
                return;
            base.OnTap(e);
            if (ClickedHandler != null)
                ClickedHandler(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // When either side text is set, the base paint runs with TextVisible off so that Text
            // is not drawn under them; the flag is then restored, so callers see it unchanged.
            bool parts = !string.IsNullOrEmpty(HeadText) || !string.IsNullOrEmpty(TailText);
            bool textVisible = TextVisible;
            if (parts)
                TextVisible = false;
            base.OnPaint(e);
            TextVisible = textVisible;
            // Both side texts share one box inset by TextMarin + 8 on each side; with TextMarin 4
            // and Width 100, the box starts at x 12 and is 76 pixels wide.
            Rectangle r = new Rectangle(TextMarin + 8, 0, Width - 2 * (TextMarin + 8), Height);
            Color color = Enabled ? ForeColor : ThemesManager.Theme.DisabledTextClr;
            if (!string.IsNullOrEmpty(HeadText))
                GraphicsHelper.DrawString(e.Graphics, HeadText, Font, color, r, Alignment.MiddleLeft, true);
            if (!string.IsNullOrEmpty(TailText))
                GraphicsHelper.DrawString(e.Graphics, TailText, Font, color, r, Alignment.MiddleRight, true);
            // The bottom line sits at Height - 1, the last pixel row inside the control.
            using (Pen pen = new Pen(BorderColor, 1))
                if (DownBorder)
                    e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
            using (Pen pen = new Pen(LeftBorderColor, 2))
                if (LeftBorder)
                    e.Graphics.DrawLine(pen, 0, 0, 0, Height);
        }
    }
}
