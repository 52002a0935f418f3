/*
 * A two-button jog control that reports presses through OnButtonTapped. Pressing the upper or
 * lower button raises Up or Down on mouse-down. Releasing either button raises Soar, so a
 * subscriber sees a direction when the press starts and Soar when it ends.
 */
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.UI.Components.Components
{
    public partial class ucJog : ucUserControl
    {
        public ucButton btnTrimUp;
        public ucButton btnTrimDown;

        /// <summary>
        /// Raised with a DirectionEventArgs value; nothing happens when no handler is attached.
        /// </summary>
        public event OnButtonTappedEventHandler OnButtonTapped;

        public ucJog()
        {
            // The buttons exist only after InitializeComponent, so the images below must be
            // assigned after it.
            InitializeComponent();
            this.BottomBorder = false;
            this.Border = false;
            this.btnTrimDown.Image = ImagesManager.General.TrimDown;
            this.btnTrimUp.Image = ImagesManager.General.TrimUp;

            // ActiveImage is what ucButton shows while a button is held down; Image is the resting
            // picture.
            this.btnTrimDown.ActiveImage = ImagesManager.General.TrimDown_Active;
            this.btnTrimUp.ActiveImage = ImagesManager.General.TrimUp_Active;
        }

        private void btnTrimLeft_MouseDown(object sender, MouseEventArgs e)
        {
            // The null check skips raising the event when no handler is subscribed.
            if (OnButtonTapped != null)
            {
                OnButtonTapped(DirectionEventArgs.Left);
            }
        }

        private void btnTrimUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (OnButtonTapped != null)
            {
                OnButtonTapped(DirectionEventArgs.Up);
            }
        }

        private void btnTrimDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (OnButtonTapped != null)
            {
                OnButtonTapped(DirectionEventArgs.Down);
            }
        }

        private void btnTrimRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (OnButtonTapped != null)
            {
                OnButtonTapped(DirectionEventArgs.Right);
            }
        }

        /// <summary>
        /// Shared by both buttons' MouseUp, so releasing either one always reports Soar, whichever
        /// direction was pressed.
        /// </summary>
        private void btnTrim_MouseUp(object sender, MouseEventArgs e)
        {
            if (OnButtonTapped != null)
            {
                OnButtonTapped(DirectionEventArgs.Soar);
            }
        }
    }
}
