/*
 * Base for full-screen method edit dialogs built from a title and a help text. Unlike SDCBaseForm,
 * it derives straight from ucHFCSDCBaseForm, so it takes no part in the SDC dialog stack or in
 * variable registration. The constructor sets up the title bar with an OK image on its right
 * button and hides the home button. InitialForm then shows or hides the help button. Subclasses
 * such as SDCMethodMultiSelectionForm wire the OK button themselves.
 */
using System;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

using SDCModule;
using SOLVIZA.SDCControls.BaseComponent;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCMethodEditBaseForm : ucHFCSDCBaseForm
    {
        #region // Field

        protected string help;

        #endregion // Field

        #region // Constructor

        protected SDCMethodEditBaseForm(string title, string methodHelp)
        {
            InitializeComponent();
            help = methodHelp;
            titleBar.Title = title;
            titleBar.IsShowHome = false;
        }

        #endregion // Constructor

        #region // Event Handlers

        ///  Button Events

        void HomeButton_Tapped(object sender, EventArgs e)
        {

        }

        #endregion // Event Handler.

        #region // Methods

        /// <summary>
        /// Always returns true here; SDCMethodMultiSelectionForm calls it first and then adds its
        /// own checks.
        /// </summary>
        public virtual bool InitialForm()
        {
            bool bRet = false;

            InitialToolBar();
            bRet = true;

            return bRet;
        }

        #endregion // Methods

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnlyMethodEdit;
            this.titleBar.RightButton.Image = SOLVIZA.Resources.ImagesManager.General.Ok;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ResumeLayout(false);
        }

        protected virtual void InitialToolBar()
        {
            InitialHelpButton();
        }

        /// <summary>
        /// Unlike the draw display forms, this also hides the button explicitly when there is no
        /// help text.
        /// </summary>
        protected virtual void InitialHelpButton()
        {
            if (!string.IsNullOrEmpty(help))
            {
                sdcToolBar.ButtonHelp.Enabled = true;
                sdcToolBar.ButtonHelp.Visible = true;
                sdcToolBar.ButtonHelp.Tapped += ButtonHelp_Tapped;
            }
            else
            {
                sdcToolBar.ButtonHelp.Enabled = false;
                sdcToolBar.ButtonHelp.Visible = false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ButtonHelp_Tapped(object sender, EventArgs e)
        {
            if (help != null)
            {
                // The form's Title becomes the help form's title.
                using (SDCHelpForm sdcHelpForm = new SDCHelpForm(help, Title))
                {
                    sdcHelpForm.ShowDialog();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }
    }
}
