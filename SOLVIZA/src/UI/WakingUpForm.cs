using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI
{
    /// <summary>
    /// Covers the screen while the boards wake up after sleep: MainForm shows it when the power
    /// resumes and hides it once ElectricityM and ElectricityS report their start again.
    /// </summary>
    public class WakingUpForm : ucForm
    {
        private static WakingUpForm _Entity = null;
        public static WakingUpForm Entity
        {
            get
            {
                if (_Entity == null)
                    _Entity = new WakingUpForm();
                return _Entity;
            }
        }

        private ucAnimation iAnimation;

        public WakingUpForm()
        {
            this.iAnimation = new ucAnimation();
            this.iAnimation.Location = new Point(205, 365);
            this.iAnimation.Size = new Size(70, 70);
            this.Controls.Add(this.iAnimation);
            this.ClientSize = new Size(480, 800);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "WakingUpForm";
            this.StatusBarVisible = false;
            this.TopMost = true;
        }
    }
}
