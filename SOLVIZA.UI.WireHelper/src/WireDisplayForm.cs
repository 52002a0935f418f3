/*
 * Shows a list of wiring diagrams one at a time. The title bar names the current entry, and the
 * previous and next buttons step through the list. The constructor copies the list and stores the
 * start position, then calls Relaout to draw the title, image and button layout for the current
 * index. Each tap handler moves the index by one and calls Relaout again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.WireHelper
{
    public partial class WireDisplayForm : ucForm
    {
        private int index = 0;
        private List<Pair> showList = null;

        public WireDisplayForm(List<Pair> imageList, int startIndex)
        {
            InitializeComponent();
            // Copies the list, so later changes to the caller's list do not affect paging.
            showList = new List<Pair>(imageList);
            // Must be a valid position in the list: Relaout indexes showList directly and throws
            // if it is not, which includes an empty list.
            index = startIndex;
            Relaout();
            this.btnNext.Image = SOLVIZA.Resources.ImagesManager.General.NextPage;
            this.btnPre.Image = SOLVIZA.Resources.ImagesManager.General.PrevPage;
            this.pictureBox.BackColor = SOLVIZA.Resources.ThemesManager.Theme.FormBackColor;
        }
        private void Relaout()
        {
            this.UIThread(() =>
            {
                this.SuspendLayout();
                this.titleBar.Title = showList[index].Name;
                pictureBox.Image = showList[index].GetImage();
                if (showList.Count > 1)
                {
                    // On the first page only Next is shown, stretched across the full 480-pixel
                    // width. The last page does the same for Prev, and middle pages split the
                    // width 240/240.
                    if (index == 0)
                    {
                        this.btnNext.Size = new Size(480, 60);
                        this.btnNext.Location = new Point(0, 740);
                        this.btnPre.Visible = false;
                        this.btnNext.Visible = true;
                    }
                    else if (index == showList.Count - 1)
                    {
                        this.btnPre.Size = new Size(480, 60);
                        this.btnPre.Location = new Point(0, 740);
                        this.btnNext.Visible = false;
                        this.btnPre.Refresh();
                        this.btnPre.Visible = true;
                    }
                    else
                    {
                        this.btnPre.Visible = true;
                        this.btnNext.Visible = true;
                        this.btnPre.Size = new Size(240, 60);
                        this.btnNext.Size = new Size(240, 60);
                        this.btnPre.Location = new Point(0, 740);
                        this.btnNext.Location = new Point(240, 740);
                    }
                }
                else
                {
                    // A single diagram needs no paging, so both buttons are hidden.
                    this.btnPre.Visible = false;
                    this.btnNext.Visible = false;
                }
                this.ResumeLayout();
            }
            );
        }

        private void BtnPreTapped(object sender, EventArgs e)
        {
            // These guards keep index within 0 to Count - 1.
            if (index > 0)
            {
                index--;
                Relaout();
            }
        }

        private void BtnNextTapped(object sender, EventArgs e)
        {
            if (index < showList.Count - 1)
            {
                index++;
                Relaout();
            }
        }
    }
}
