/*
 * Popup menu that defines four 140x70 items (copy, delete, rename, compare) at y 0, 70, 140 and
 * 210, with captions read from StringsManager. All of them send taps to btn_Tapped, which raises
 * MenuItemClickedEvent with the item's Tag.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using SOLVIZA.UI.Components;
using SDCModule;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
namespace SOLVIZA.SDCControls.Forms
{
    public class ucUploadVarDataInfoMenu : ucMenu
    {
        private System.ComponentModel.IContainer components = null;

        private ucMenuItem btnCopy;
        private ucMenuItem btnDelete;
        private ucMenuItem btnRename;
        private ucMenuItem btnCompare;

        public ucUploadVarDataInfoMenu()
        {
            InitializeComponent();
            this.btnCopy.Text = SOLVIZA.Resources.StringsManager.GetString("Copy");
            this.btnDelete.Text = SOLVIZA.Resources.StringsManager.GetString("Delete");
            this.btnRename.Text = SOLVIZA.Resources.StringsManager.GetString("SDC_Rename");
            this.btnCompare.Text = SOLVIZA.Resources.StringsManager.GetString("SDC_Compare");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnCopy = new ucMenuItem();
            this.btnDelete = new ucMenuItem();
            this.btnRename = new ucMenuItem();
            this.btnCompare = new ucMenuItem();

            this.SuspendLayout();

            // 
            // btnCopy          
            // 
            this.btnCopy.Size = new Size(140, 70);
            this.btnCopy.Location = new Point(0, 0);
            this.btnCopy.Tag = 0;
            this.btnCopy.ClickedHandler = new EventHandler(this.btn_Tapped);
            this.btnCopy.DownBorder = true;
            this.btnCopy.Border = true;
            this.btnCopy.Round = true;
            this.btnCopy.TopLeftRound = true;
            this.btnCopy.TopRightRound = true;
            this.btnCopy.BottomLeftRound = false;
            this.btnCopy.BottomRightRound = false;

            // 
            // btnDelete          
            // 
            this.btnDelete.Size = new Size(140, 70);
            this.btnDelete.Location = new Point(0, 70);
            this.btnDelete.Tag = 1;
            this.btnDelete.ClickedHandler = new EventHandler(this.btn_Tapped);
            this.btnDelete.Border = true;
            this.btnDelete.DownBorder = true;

            // 
            // btnRename          
            // 
            this.btnRename.Size = new Size(140, 70);
            this.btnRename.Location = new Point(0, 140);
            this.btnRename.Tag = 2;
            this.btnRename.ClickedHandler = new EventHandler(this.btn_Tapped);
            this.btnRename.Border = true;
            this.btnRename.DownBorder = true;

            // 
            // btnCompare          
            // 
            this.btnCompare.Size = new Size(140, 70);
            this.btnCompare.Location = new Point(0, 210);
            this.btnCompare.Tag = 3;
            this.btnCompare.ClickedHandler = new EventHandler(this.btn_Tapped);
            this.btnCompare.Border = true;
            this.btnCompare.DownBorder = false;
            this.btnCompare.Round = true;
            this.btnCompare.TopLeftRound = false;
            this.btnCompare.TopRightRound = false;
            this.btnCompare.BottomLeftRound = true;
            this.btnCompare.BottomRightRound = true;

            // 
            // ucUploadVarDataInfoMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(140, 280);
            this.Name = "ucUploadVarDataInfoMenu";
            this.Text = "ucUploadVarDataInfoMenu";
            this.Controls.Add(btnCopy);
            this.Controls.Add(btnDelete);
            this.Controls.Add(btnRename);
            this.ResumeLayout(false);
        }

        #region Events

        public delegate void MenuItemClickedHandler(int index);        
        /// <summary>
        /// Subscribers receive the tapped item's Tag, 0 to 3 in the order copy, delete, rename,
        /// compare.
        /// </summary>
        public event MenuItemClickedHandler MenuItemClickedEvent = null;

        #endregion Events

        private void btn_Tapped(object sender, EventArgs e)
        {
            if (MenuItemClickedEvent != null)
            {
                // Tag holds a boxed int set in InitializeComponent; with no subscriber a tap does
                // nothing.
                MenuItemClickedEvent((int)(sender as ucMenuItem).Tag);
            }
        }
    }

}
