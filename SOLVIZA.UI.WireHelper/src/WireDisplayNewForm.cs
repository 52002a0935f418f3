/*
 * Shows a list of wiring diagrams as pages of a flip-tab control under a fixed title. The
 * constructor builds one page per entry, each holding the stretched diagram image with its name
 * below, then selects the start page. Tapping the control's page button opens a numeric dialog
 * that jumps to a page by its 1-based number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using XmasCE.OS;
using XmasCE.IO.Log;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

namespace SOLVIZA.UI.WireHelper
{
    public partial class WireDisplayNewForm : ucForm
    {
        /// <summary>
        /// Created in code rather than by the designer, and parented to the form in the
        /// constructor.
        /// </summary>
        private ucFlipTabNewControl tabControl;

        public WireDisplayNewForm(List<Pair> imageList, int startIndex)
        {
            InitializeComponent();
            // Any failure while building is logged with its message and stack trace, and the form
            // still opens with the pages added so far.
            try
            {
                titleBar.Title = StringsManager.GetString("WireHelp");
                tabControl = new ucFlipTabNewControl();
                tabControl.Location = new System.Drawing.Point(0, 120);
                tabControl.Size = new System.Drawing.Size(480, 680);
                tabControl.Parent = this;
                tabControl.TransParent = true;
                tabControl.OnBtnPageTapped += new EventHandler(tabControl_OnBtnPageTapped);
                tabControl.OnFlipTabControlSelectIndexChanged += new OnFlipTabControlSelectIndexChangedEventHandler(tabControl_OnFlipTabControlSelectIndexChanged);
                for (int i = 0; i < imageList.Count; i++)
                {
                    ucFlipTabPage tabPage = new ucFlipTabPage();
                    tabPage.Location = new System.Drawing.Point(0, 0);
                    tabPage.Size = new System.Drawing.Size(480, 620);
                    // Pages are attached to the tab control in list order, so page i shows
                    // imageList[i] and startIndex selects the matching entry.
                    tabPage.Parent = tabControl;

                    ucPictureBox picBox = new ucPictureBox();
                    picBox.KeyColor = Color.Empty;

                    // The image fills y 10 to 510 of the 620-pixel page, and the label sits below
                    // it at 540 to 620.
                    picBox.Location = new System.Drawing.Point(0, 10);
                    picBox.Size = new System.Drawing.Size(480, 500);
                    picBox.SizeMode = PictureBoxSizeMode.StretchImage;
                    picBox.BackColor = ThemesManager.Theme.FormBackColor;
                    picBox.Image = imageList[i].GetImage();
                    picBox.Parent = tabPage;

                    ucLabel Lab_Text = new ucLabel();
                    Lab_Text.Location = new Point(10, 540);
                    Lab_Text.Size = new Size(460, 80);
                    Lab_Text.Text = imageList[i].Name;
                    Lab_Text.Font = new Font("Arial", 20, FontStyle.Regular);
                    Lab_Text.ForeColor = Color.White;
                    Lab_Text.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
                    Lab_Text.Parent = tabPage;
                }
                // Set only after every page has been added, so startIndex can refer to any of
                // them.
                tabControl.SelectedIndex = startIndex;
            }
            catch (Exception e)
            {
                LogHelper.WriteDebug(typeof(WireDisplayNewForm), e.ToString());
            }
        }


        void tabControl_OnFlipTabControlSelectIndexChanged(int index)
        {
        }

        /// <summary>
        /// Example: with three pages and the first one showing, the box opens at 1. Entering 3
        /// calls SetSelectedPage(2), because the box counts from 1 and the control counts from 0.
        /// </summary>
        void tabControl_OnBtnPageTapped(object sender, EventArgs e)
        {
            // Given 1 and the current page count, matching the 1-based page numbers the user sees.
            using (NewNumericBox numBox = new NewNumericBox(1, tabControl.TabpageCount, 0, null))
            {
                numBox.Style = TextStyle.Hidden;
                numBox.Value = tabControl.SelectedIndex + 1;
                numBox.Title = StringsManager.GetString("PageNumber");
                if (numBox.ShowDialog() == DialogResult.OK)
                {
                    int index = (int)numBox.Value;
                    tabControl.SetSelectedPage(index - 1);
                }
            }
        }
    }
}
