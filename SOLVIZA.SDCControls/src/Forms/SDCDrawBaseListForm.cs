/*
 * Base modal form that lists the child items of one draw node in a page grid, titled with the
 * node's label. The public constructor stores the node, hides the help button and passes the node
 * to the grid. InitialForm must then be called to set the title, show help when the node has help
 * text, and build the list. Subclasses can override the toolbar and help steps.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.UI.Components;
using SDCModule;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCDrawBaseListForm : SDCBaseForm
    {
        protected ucSDCDrawBasePageGrid subItemListBox;
        #region for Windows Form Designer
        private void InitializeComponent()
        {
            this.subItemListBox = new ucSDCDrawBasePageGrid();

            this.SuspendLayout(); 
            // 
            // titleBar
            // 
            this.titleBar.Style = TitleBarStyle.LftLabelRgtNone;
            // 
            // subItemListBox
            // 
            this.subItemListBox.Name = "subItemListBox";
            this.subItemListBox.ParentNodeData = null;

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.subItemListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCBaseListForm";
            this.ResumeLayout(false);
        }
        #endregion
        #region constructor

        protected SDCDrawBase mainDrawData = null;

        /// <summary>
        /// The designer uses this constructor, and the public constructor chains to it so the grid
        /// and title bar exist before the node is assigned.
        /// </summary>
        protected SDCDrawBaseListForm()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }

        public SDCDrawBaseListForm(SDCDrawBase mainDDItem) : this()
        {
            this.mainDrawData = mainDDItem;

            // Help starts hidden; InitialHelpButton shows it only when the node has help text.
            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;

            this.subItemListBox.ParentNodeData = this.mainDrawData;
        }
        #endregion

        #region Method
        public virtual bool InitialForm()
        {
            bool retOK = false;
            
            if ((this.mainDrawData != null) && !this.mainDrawData.IsDisposed)
            {
                this.titleBar.Title = this.mainDrawData.GetLabel();
                
                this.InitialToolBar();

                // In single-edit mode the title and toolbar are still set, but the sub-item list
                // is not built and the caller gets false.
                if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.SINGLE_EDIT_MODE)
                {
                    return false;
                }
                retOK = this.subItemListBox.GenerateSubItemList();
            }
            
            return retOK;
        }

        protected virtual void InitialToolBar()
        {
            this.InitialHelpButton();
        }

        protected virtual void InitialHelpButton()
        {
            // Reads mainDrawData without a null check, so it relies on InitialForm having checked
            // the node first.
            if (!String.IsNullOrEmpty(this.mainDrawData.GetHelp()))
            {
                this.sdcToolBar.ButtonHelp.Enabled = true;
                this.sdcToolBar.ButtonHelp.Visible = true;

                // Removing the handler before adding it keeps exactly one subscription if
                // InitialForm runs more than once.
                this.sdcToolBar.ButtonHelp.Tapped -= new EventHandler(ButtonHelp_Tapped);
                this.sdcToolBar.ButtonHelp.Tapped += new EventHandler(ButtonHelp_Tapped);
            }
        }

        protected virtual void ButtonHelp_Tapped(object sender, EventArgs e)
        {
            if ((this.mainDrawData != null) && !this.mainDrawData.IsDisposed)
            {
                using (SDCHelpForm helpForm = new SDCHelpForm(this.mainDrawData.GetHelp(), this.mainDrawData.GetLabel()))
                {
                    helpForm.ShowDialog();
                }
            }
        }
        #endregion


        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing) { } // Free any other managed objects here.

            this.mainDrawData = null;

            base.Dispose(disposing);
        }

        #endregion

        protected delegate void MethodInvoker();
    }
}
