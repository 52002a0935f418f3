/*
 * Shows one SDC draw item, with its label as the title and its display value in a label filling
 * the area between the title bar and the toolbar. The protected constructor only builds the
 * layout. The public constructor stores the item and hides the help button, which InitialForm
 * shows again through InitialToolBar when the item has help text. The title and value stay empty
 * until InitialForm runs.
 */
using System;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using XmasCE.IO.Log;

using SOLVIZA.SDCControls.Forms;
using SOLVIZA.SDCControls.DrawBaseListItem;

using SDCModule;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCDrawBaseDisplayForm : SDCBaseForm
    {
        #region // Field

        protected ucLabel sdcDisplayBox;

        protected SDCDrawBase mainDrawData = null;

        #endregion //Field

        private void InitializeComponent()
        {
            this.sdcDisplayBox = new ucLabel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.WithHelpButton;
            // 
            // sdcDisplayBox
            // 
            this.sdcDisplayBox.Location = new System.Drawing.Point(0, 120);
            this.sdcDisplayBox.Name = "sdcDisplayBox";
            this.sdcDisplayBox.Size = new System.Drawing.Size(480, 620);
            this.sdcDisplayBox.TabIndex = 2;
            this.sdcDisplayBox.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImage;
            // 
            // SDCBaseDisplayForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.sdcDisplayBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCBaseDisplayForm";
            this.ResumeLayout(false);
        }

        protected SDCDrawBaseDisplayForm()
        {
            InitializeComponent();
        }

        #region // Override

        public SDCDrawBaseDisplayForm(SDCDrawBase mainDDItem)
            : this()
        {
            // The help button stays hidden until InitialHelpButton finds help text.
            mainDrawData = mainDDItem;
            sdcToolBar.ButtonHelp.Enabled = false;
            sdcToolBar.ButtonHelp.Visible = false;
        }

        /// <summary>
        /// Initial display data when form launch.
        /// </summary>
        /// <returns></returns>
        public virtual bool InitialForm()
        {
            // Returns false and leaves the form blank when no item was given.
            bool bRet = false;
            if (mainDrawData != null)
            {
                titleBar.Title = mainDrawData.GetLabel();

                InitialToolBar();
                sdcDisplayBox.Text = mainDrawData.GetDisplayValue();
                // An empty value on an item whose status is not GOOD falls back to something else:
                // symbol ID 162 shows SDCDrawVariableListItem.g_DevicePollAddr, and any other item
                // shows the module's default display value for its handle.
                if (string.IsNullOrEmpty(sdcDisplayBox.Text) && mainDrawData.GetVariableStatus() != instanceDataState.GOOD)
                {
                    if (mainDrawData.SymbolID == 162)
                        sdcDisplayBox.Text = SDCDrawVariableListItem.g_DevicePollAddr.ToString();
                    else
                        sdcDisplayBox.Text = SDCModule.SDCModule.SDCInstance.GetDefaultDisplayValue(mainDrawData.GetItem());
                }
                bRet = true;
            }
            return bRet;
        }

        protected virtual void InitialToolBar()
        {
            InitialHelpButton();
        }

        protected virtual void InitialHelpButton()
        {
            // The button is shown and wired only when the item has help text.
            if (!string.IsNullOrEmpty(mainDrawData.GetHelp()))
            {
                sdcToolBar.ButtonHelp.Enabled = true;
                sdcToolBar.ButtonHelp.Visible = true;
                sdcToolBar.ButtonHelp.Tapped += ButtonHelp_Tapped;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ButtonHelp_Tapped(object sender, EventArgs e)
        {
            if (mainDrawData != null)
            {
                // The help form is modal and is disposed after it closes.
                using (SDCHelpForm sdcHelpForm = new SDCHelpForm(mainDrawData.GetHelp(), mainDrawData.GetLabel()))
                {
                    sdcHelpForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Free unused managed and unmanaged resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only drops the reference; the draw item itself is not disposed here.
                mainDrawData = null;
            }
            base.Dispose(disposing);
        }

        #endregion //Override
    }
}
