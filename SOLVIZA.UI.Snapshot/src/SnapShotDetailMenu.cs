/*
 * Pop-up menu with Skip and Delete items, built at fixed 75-pixel heights; the constructor sets
 * the Delete icon after the designer code runs. InitializeMenuItems restacks only the items that
 * are really visible and resizes the menu to fit them.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Snapshot
{
    public class SnapShotDetailMenu : ucMenu
    {
        public ucMenuItem MenuSkip;
        public ucMenuItem MenuDelete;
        private int menuItemCount;
        public int MenuItemCount
        {
            get { return menuItemCount; }
            set { menuItemCount = value; }
        }
        private System.ComponentModel.IContainer components = null;

        public SnapShotDetailMenu()
        {
            InitializeComponent();
            MenuDelete.Image = ImagesManager.File.Delete;
        }
        public override void Show(Control context, MenuPopupDirection popupDirection)
        {
            base.Show(context, popupDirection);
        }
        /// <summary>
        /// Controls are walked from last to first, so Skip (added last) is placed on top; with both
        /// visible and not the first show, Skip spans 8–83, Delete 83–158 and Height becomes 158.
        /// </summary>
        void InitializeMenuItems()
        {
            int j = 0;
            // Later shows start stacking 8 pixels down; the first show starts at 0.
            if (!_isFirstShow) j = 8;
            MenuItemCount = 0;
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if ((Controls[i] as ucBaseControl).VisibleReal)
                {
                    MenuItemCount++;
                    Controls[i].Top = j;
                    j = Controls[i].Bottom;
                }
            }
            Height = j;
        }
        #region --- Disposes: 释放指定占用的资源  ---
        /// <summary>
        ///     清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.MenuDelete = new ucMenuItem();
            this.MenuSkip        = new ucMenuItem();
            this.SuspendLayout();

            //--- MenuDelete --- 
            this.MenuDelete.AutoAdjustmentFont = true;
            this.MenuDelete.ClickedHandler = null;
            this.MenuDelete.Layout = TextImageLayout.ImageLeftTextRight;
            this.MenuDelete.LocalizableTextKeyword = "Delete";
            this.MenuDelete.Location = new System.Drawing.Point(0, 75);
            this.MenuDelete.Name = "MenuDelete";
            this.MenuDelete.Size = new System.Drawing.Size(200, 75);
            this.MenuDelete.TabIndex = 0;
            this.MenuDelete.Text = "Delete";

            //---MenuSkip --- 
            this.MenuSkip.AutoAdjustmentFont = true;
            this.MenuSkip.ClickedHandler = null;
            this.MenuSkip.Layout = TextImageLayout.ImageLeftTextRight;
            this.MenuSkip.LocalizableTextKeyword = "Skip";
            this.MenuSkip.Location = new System.Drawing.Point(0, 0);
            this.MenuSkip.Name = "MenuSkip";
            this.MenuSkip.Size = new System.Drawing.Size(200, 75);
            this.MenuSkip.TabIndex = 0;
            this.MenuSkip.Text = "Skip";
            
            //--- SnapShotMenu ---
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(200, 225);
            this.Controls.Add(this.MenuDelete);
            this.Controls.Add(this.MenuSkip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SnapShotMenu";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
