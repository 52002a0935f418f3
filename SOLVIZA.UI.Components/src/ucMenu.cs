using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components
{
    /// <summary>
    /// 弹出菜单: a borderless window of ucMenuItems shown beside a control, in the direction asked.
    /// A tapped item, or a tap elsewhere, hides it.
    /// </summary>
    public class ucMenu : Form
    {
        /// <summary>The derived menus start their stack of items 8 pixels down while this is false.</summary>
        protected bool _isFirstShow = false;

        /// <summary>Set by the derived menus while they rearrange their items.</summary>
        public bool IsMenuItemsFixed { get; set; }

        /// <summary>Moves the menu by this much from where the direction places it.</summary>
        public Point RelativeLocation { get; set; }

        public ucMenu()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            BackColor = Color.Black;
        }

        /// <summary>
        /// Windows CE scales a form by the screen's DPI alone: the items of a menu whose designer
        /// code names AutoScaleMode.Font keep their sizes (Mono would scale them by the font's
        /// size against the designer's 96x96, to a few pixels).
        /// </summary>
        protected override bool ScaleChildren
        {
            get { return AutoScaleMode != AutoScaleMode.Font; }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is ucMenuItem)
                ((ucMenuItem)e.Control).Tapped += delegate { Hide(); };
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Hide();
        }

        /// <summary>Shows the menu beside the context control, kept inside the screen.</summary>
        public virtual void Show(Control context, MenuPopupDirection popupDirection)
        {
            Rectangle c = context.RectangleToScreen(context.ClientRectangle);
            Point p;
            // The first word names the side of the control, the second the way the menu grows.
            switch (popupDirection)
            {
                case MenuPopupDirection.BottomRight: p = new Point(c.Left, c.Bottom); break;
                case MenuPopupDirection.TopLeft: p = new Point(c.Right - Width, c.Top - Height); break;
                case MenuPopupDirection.TopRight: p = new Point(c.Left, c.Top - Height); break;
                case MenuPopupDirection.LeftMiddle: p = new Point(c.Left - Width, c.Top + (c.Height - Height) / 2); break;
                case MenuPopupDirection.LeftBottom: p = new Point(c.Left - Width, c.Top); break;
                case MenuPopupDirection.LeftTop: p = new Point(c.Left - Width, c.Bottom - Height); break;
                case MenuPopupDirection.RightMiddle: p = new Point(c.Right, c.Top + (c.Height - Height) / 2); break;
                case MenuPopupDirection.RightBottom: p = new Point(c.Right, c.Top); break;
                case MenuPopupDirection.RightTop: p = new Point(c.Right, c.Bottom - Height); break;
                default: p = new Point(c.Right - Width, c.Bottom); break;
            }
            p.Offset(RelativeLocation);
            Rectangle screen = Screen.FromControl(context).Bounds;
            p.X = Math.Max(screen.Left, Math.Min(p.X, screen.Right - Width));
            p.Y = Math.Max(screen.Top, Math.Min(p.Y, screen.Bottom - Height));
            Location = p;
            Form owner = context.FindForm();
            if (owner != null && owner != this && Owner == null)
                Owner = owner;
            TopMost = true;
            Show();
            BringToFront();
        }
    }
}
