/*
 * Extends the flip tab control with a paging footer that is used only when there are more than
 * five pages. In that case OnPaint clears the control and shows previous and next buttons plus a
 * counter reading selected page over page count, and OnTap ignores taps on the control itself.
 * With five or fewer pages, the three buttons are hidden and painting and tapping fall back to the
 * base. The buttons are created hidden in the constructor, and their visibility is reset on every
 * paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    public class ucFlipTabNewControl : ucFlipTabControl
    {
        public ucFlipTabNewControl()
        {
            lblRight = new ucButton();
            lblRight.CancelSelectedColor = false;
            lblRight.IsDefaultColorKey = true;
            lblRight.Size = new System.Drawing.Size(60, 60);
            lblRight.TransParent = true;
            lblRight.Image = ImagesManager.General.NextPage;
            lblRight.Tapped += new EventHandler(lblRight_Tapped);
            lblRight.Visible = false;
            this.Controls.Add(lblRight);

            lblLeft = new ucButton();
            lblLeft.CancelSelectedColor = false;
            lblLeft.IsDefaultColorKey = true;
            lblLeft.Size = new System.Drawing.Size(60, 60);
            lblLeft.TransParent = true;
            lblLeft.Image = ImagesManager.General.PrevPage;
            lblLeft.Tapped += new EventHandler(lblLeft_Tapped);
            lblLeft.Visible = false;
            this.Controls.Add(lblLeft);

            btnPageNo = new ucButton();
            btnPageNo.CancelSelectedColor = false;
            btnPageNo.BackColor = System.Drawing.Color.FromArgb(20, 102, 239);
            btnPageNo.ActivedBackColor = System.Drawing.Color.FromArgb(20, 102, 239);
            btnPageNo.Round = true;
            btnPageNo.Size = new System.Drawing.Size(210, 50);
            btnPageNo.TextHeight = 35;
            btnPageNo.TransParent = false;
            btnPageNo.AutoAdjustmentFont = true;
            btnPageNo.Visible = false;
            btnPageNo.Tapped += new EventHandler(btnPageNo_Tapped);
            this.Controls.Add(btnPageNo);
        }


        /// <summary>
        /// Forwards the counter button's tap to OnBtnPageTapped subscribers, passing the button,
        /// not this control, as sender.
        /// </summary>
        void btnPageNo_Tapped(object sender, EventArgs e)
        {
            if (OnBtnPageTapped != null)
                OnBtnPageTapped(sender, e);
        }

        public event EventHandler OnBtnPageTapped = null;


        /// <summary>
        /// Wraps around: with 7 pages, Previous on index 0 selects index 6.
        /// </summary>
        void lblLeft_Tapped(object sender, EventArgs e)
        {
            if (SelectedIndex == 0)
                SetSelectedPage(this.TabpageCount - 1);
            else
                SetSelectedPage(this.SelectedIndex - 1);
        }

        /// <summary>
        /// Wraps the other way: on the last page, Next selects index 0.
        /// </summary>
        void lblRight_Tapped(object sender, EventArgs e)
        {
            if (SelectedIndex == this.TabpageCount - 1)
                SetSelectedPage(0);
            else
                SetSelectedPage(this.SelectedIndex + 1);
        }

        protected override void OnTap(EventArgs e)
        {
            // With more than five pages the tap is swallowed; the footer buttons still receive
            // their own Tapped events.
            if (TabpageCount > 5)
            {
            }
            else
                base.OnTap(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (TabpageCount > 5)
            {
                e.Graphics.Clear(this.BackColor);

                // Footer positions are fixed pixel offsets 60 pixels above the bottom and do not
                // scale with Width.
                btnPageNo.Location = new System.Drawing.Point(145, this.Height - 60);
                lblLeft.Location = new System.Drawing.Point(10, this.Height - 60);
                lblRight.Location = new System.Drawing.Point(410, this.Height - 60);

                lblLeft.Visible = lblRight.Visible = btnPageNo.Visible = true;
                // The counter text changes only while painting, so it shows SelectedIndex
                // one-based as of the latest paint: index 2 of 7 reads 3/7.
                btnPageNo.Text = string.Format("{0}/{1}", SelectedIndex + 1, TabpageCount);
            }
            else
            {
                lblLeft.Visible = lblRight.Visible = btnPageNo.Visible = false;
                base.OnPaint(e);
            }
        }

        private ucButton lblRight;
        private ucButton lblLeft;
        private ucButton btnPageNo;
    }
}
