/*
 * A pop-up menu of three stacked items, of which ChangeMode shows either one or two. After each
 * switch it restacks the visible items from the top and sets the menu height to fit them. The
 * items are created and added in InitializeComponent, each 75 pixels tall, and get their images in
 * the constructor afterwards.
 */
namespace SOLVIZA.UI.Components.Components
{
    using SOLVIZA.Core;
    using SOLVIZA.Resources;
    using SOLVIZA.Windows.Forms;
    using System.Windows.Forms;
    using System.Drawing;
    using XmasCE.OS;

    /// <summary>
    /// Pop-up menu that shows either the delete-mode entry alone or the select-all and delete
    /// entries, depending on the last ChangeMode call.
    /// </summary>
    public class DeleteSettingMenu : ucMenu
    {
        public ucMenuItem MenuDeleteMode;
        public ucMenuItem MenuSelectAll;
        public ucMenuItem MenuDelete;
        private int _MenuItemCount;

        /// <summary>
        /// The setter is public. Any positive value lets Show open, but it is overwritten by the
        /// next recount in InitializeMenuItems.
        /// </summary>
        public int MenuItemCount
        {
            get
            {
                return _MenuItemCount;
            }
            set
            {
                _MenuItemCount = value;
            }
        }

        private System.ComponentModel.IContainer components = null;

        public DeleteSettingMenu()
        {
            // This must come first, because the three item fields are null until
            // InitializeComponent creates them.
            this.InitializeComponent();
            MenuDelete.Image = ImagesManager.File.File_Delete;
            MenuDeleteMode.Image = ImagesManager.BottomWhiteButton.Delete;
            MenuSelectAll.Image = ImagesManager.BottomWhiteButton.UnSelect;
        }

        public override void Show(System.Windows.Forms.Control context, MenuPopupDirection popupDirection)
        {
            // MenuItemCount is computed only by InitializeMenuItems, so nothing pops up until
            // ChangeMode has run at least once.
            if (MenuItemCount > 0)
            {
                base.Show(context, popupDirection);
            }
        }

        private void InitializeMenuItems()
        {
            int top = 0;
            // When _isFirstShow is false, the stack starts 8 pixels down and the menu is 8 pixels
            // taller.
            if (!this._isFirstShow)
                top = 8;
            // The count is reset so that it covers only the items visible in this pass.
            MenuItemCount = 0;
            // Walking Controls in reverse puts the delete-mode entry first, then select-all, then
            // delete. Hidden items take no space. Every child must be a ucBaseControl.
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                if ((this.Controls[i] as ucBaseControl).VisibleReal)
                {
                    MenuItemCount++;
                    this.Controls[i].Top = top;
                    // Each visible item starts where the previous visible one ended, so hidden
                    // items leave no gap.
                    top = this.Controls[i].Bottom;
                }
            }
            // With select-all and delete visible at 75 pixels each, the height is 150, or 158 when
            // the stack starts at 8.
            this.Height = top;
        }

        public void ChangeMode(bool mode)
        {
            // The work is handed to UIHelper.UIThread with this control, and the second delegate
            // does nothing.
            UIHelper.UIThread(this, delegate()
            {
                // Layout is suspended so that the visibility changes and the new positions take
                // effect together at ResumeLayout.
                this.SuspendLayout();
                // true shows select-all and delete, false shows only the delete-mode entry.
                MenuDelete.Visible = mode;
                MenuSelectAll.Visible = mode;
                MenuDeleteMode.Visible = !mode;
                // This must run after the Visible assignments, because it counts and positions
                // items by their visibility.
                InitializeMenuItems();
                this.ResumeLayout();
            }, delegate()
            {
            });
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.MenuDelete = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.MenuSelectAll = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.MenuDeleteMode = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.SuspendLayout();
            //
            // MenuDelete
            //
            MenuDelete.AutoAdjustmentFont = true;
            MenuDelete.ClickedHandler = null;
            MenuDelete.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageTop;
            MenuDelete.LocalizableTextKeyword = "Delete";
            MenuDelete.Location = new System.Drawing.Point(0, 150);
            MenuDelete.Name = "MenuDelete";
            MenuDelete.Size = new System.Drawing.Size(200, 75);
            MenuDelete.TabIndex = 0;
            MenuDelete.IsDefaultColorKey = true;
            MenuDelete.Text = "Delete";
            //
            // MenuSelectAll
            //
            this.MenuSelectAll.AutoAdjustmentFont = true;
            this.MenuSelectAll.ClickedHandler = null;
            this.MenuSelectAll.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageTop;
            this.MenuSelectAll.LocalizableTextKeyword = "SelectAll";
            this.MenuSelectAll.Location = new System.Drawing.Point(0, 75);
            this.MenuSelectAll.Name = "MenuSelectAll";
            this.MenuSelectAll.Size = new System.Drawing.Size(200, 75);
            this.MenuSelectAll.TabIndex = 0;
            MenuSelectAll.IsDefaultColorKey = true;
            this.MenuSelectAll.Text = "SelectAll";
            //
            // MenuDeleteMode
            //
            this.MenuDeleteMode.AutoAdjustmentFont = true;
            this.MenuDeleteMode.ClickedHandler = null;
            this.MenuDeleteMode.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageTop;
            this.MenuDeleteMode.LocalizableTextKeyword = "Delete";
            this.MenuDeleteMode.Location = new System.Drawing.Point(0, 0);
            this.MenuDeleteMode.Name = "MenuDeleteMode";
            this.MenuDeleteMode.Size = new System.Drawing.Size(200, 75);
            this.MenuDeleteMode.TabIndex = 0;
            MenuDeleteMode.IsDefaultColorKey = true;
            this.MenuDeleteMode.Text = "Delete";
            //
            // DeleteSettingMenu
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(200, 225);
            this.Controls.Add(this.MenuDelete);
            this.Controls.Add(this.MenuSelectAll);
            this.Controls.Add(this.MenuDeleteMode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SnapShotMenu";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
