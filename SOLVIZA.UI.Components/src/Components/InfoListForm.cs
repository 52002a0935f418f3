/*
 * Lays out a list of sequences as a grid of bordered labels on a borderless, auto-scrolling 480 by
 * 800 form. Each inner sequence becomes one row, and each of its items becomes one cell showing
 * the item's ToString text. The constructor does all layout once, after InitializeComponent has
 * sized the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Windows;
using System.Drawing;

namespace SOLVIZA.UI.Components.Components
{
    public class InfoListForm<T,B> : ucForm where T:IEnumerable<B>
    {
        /// <summary>
        /// 高度
        /// </summary>
        public int _itemHeight;
        private System.ComponentModel.IContainer components = null;
        private ucTitleBar ucTitleBar1;

        public int ItemHeight
        {
            get { return _itemHeight; }
            // Only repaints; labels the constructor already created keep their size and position.
            set { _itemHeight = value; this.Refresh(); }
        }

        public InfoListForm(List<T> Infos)
        {
            _itemHeight = 70;

            int row = 0;
            int col = 0;

            InitializeComponent();
            foreach (T info in Infos)
            {
                // Each row splits the form width evenly by integer division. With Width 480, 4
                // items give 120 px cells, while 7 items give 68 px cells with 4 px left over.
                int i = (Width/info.Count());
                col = 0;
                foreach (B s in info)
                {
                    ucLabel lbl = new ucLabel();
   
                    lbl.Text = s.ToString();
                    lbl.BorderColor = Color.Gray;
                    lbl.Border = true;

                    // Row 0 starts at y 120, so with the default height of 70, row 2 starts at y
                    // 260.
                    lbl.Location = new Point(col * i, row * ItemHeight + 120);
                    lbl.Size = new Size(i, ItemHeight);
                    lbl.Parent = this;
                    lbl.Name = s.ToString();
                    lbl.Alignment = Alignment.MiddleCenter;


                    col++;
                }
                row++;
                // Rows past y = 800 go on below the screen, where the form scrolls to them.

            }
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.ucTitleBar1 = new ucTitleBar();
            this.SuspendLayout();
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = TitleBarStyle.BackOK;
            this.ucTitleBar1.TabIndex = 0;
            // 
            // InfoListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "InfoListForm";
            this.Text = "InfoListForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
