/*
 * Settings screen with one combo row per external port, each offering the same three protocol
 * choices. The constructor loads ExtSelmetraConfig into both rows and replaces the title bar's
 * home handler with its own. Each row's selection handler writes the selected index straight back
 * to ExtSelmetraConfig. For index 0 or 2 it then shows a warning popup naming the port.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.UI.Base.SettingForms
{
    /// <summary>
    /// Lets the user pick the protocol of external ports A and B. Each pick is written to
    /// ExtSelmetraConfig as soon as it changes, with no confirm step.
    /// </summary>
    public class ExternSelmetraConfigForm : ucThreadForm
    {
        #region Controls

        /// <summary>
        /// InitializeComponent never assigns this, so Dispose sees it null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        /// <summary>
        /// SelectedIndex is both what each row shows and the value that gets stored.
        /// </summary>
        ucListComboItem liExtPA;
        ucListComboItem liExtPB;
        #endregion
        ucTitleBar titleBar;

        public ExternSelmetraConfigForm()
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString("Ext_Protocol_Config");
            // The stored picks are shown before the handlers can save them back.
            liExtPA.SelectedIndex = ExtSelmetraConfig.ExtPA;
            liExtPB.SelectedIndex = ExtSelmetraConfig.ExtPB;
            // Removing the title bar's default handler before adding this form's handler means a
            // home tap runs only ToMainHome, not both.
            titleBar.HomeButton.Tapped -= titleBar.btnHome_Tapped;
            titleBar.HomeButton.Tapped += HomeButton_Tapped;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Option texts are looked up when the form is built, so they follow the language active at
        /// construction.
        /// </summary>
        private void InitializeComponent()
        {
            this.liExtPA = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.liExtPB = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // liExtPA
            // 
            this.liExtPA.Alignment = SOLVIZA.Windows.Forms.Alignment.BottomLeft;
            this.liExtPA.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.liExtPA.LocalizableHeadTextKeyword = "Ext_PA";
            this.liExtPA.Location = new System.Drawing.Point(0, 120);
            this.liExtPA.Name = "liExtPA";
            this.liExtPA.OptionsTexts = new string[] {
        StringsManager.GetString("Ext_Selmetra"),
        StringsManager.GetString("Ext_Adaptive"),
        StringsManager.GetString("Ext_Ametek_APM")};
            this.liExtPA.Size = new System.Drawing.Size(480, 70);
            this.liExtPA.TabIndex = 1;
            this.liExtPA.TailImageVisible = true;
            this.liExtPA.TouchEnabled = false;
            this.liExtPA.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.liExtPA_OnOptionsSelectedChanged);
            // 
            // liExtPB
            // 
            this.liExtPB.Alignment = SOLVIZA.Windows.Forms.Alignment.BottomLeft;
            this.liExtPB.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.liExtPB.LocalizableHeadTextKeyword = "Ext_PB";
            this.liExtPB.Location = new System.Drawing.Point(0, 190);
            this.liExtPB.Name = "liExtPB";
            this.liExtPB.OptionsTexts = new string[] {
        StringsManager.GetString("Ext_Selmetra"),
        StringsManager.GetString("Ext_Adaptive"),
        StringsManager.GetString("Ext_Ametek_APM")};
            this.liExtPB.Size = new System.Drawing.Size(480, 70);
            this.liExtPB.TabIndex = 1;
            this.liExtPB.TailImageVisible = true;
            this.liExtPB.TouchEnabled = false;
            this.liExtPB.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.liExtPB_OnOptionsSelectedChanged);
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.SubForm;
            this.titleBar.TabIndex = 0;
            // 
            // ExternSelmetraConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liExtPA);
            this.Controls.Add(this.liExtPB);
            this.Name = "ExternSelmetraConfigForm";
            this.Text = "ExternSelmetraConfigForm";
            this.ResumeLayout(false);
        }

        #endregion
        /// <summary>
        /// Nothing has to be saved on leaving, because each pick is already stored by its handler.
        /// </summary>
        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            this.ToMainHome();
        }
        #region Event Response
        private void liExtPA_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // The stored value is the raw list index, so the order of OptionsTexts sets its
            // meaning: 0 Selmetra, 1 Adaptive, 2 Ametek APM. Reordering the options changes what gets
            // saved. Index 1 shows no warning.
            ExtSelmetraConfig.ExtPA = this.liExtPA.SelectedIndex;
            // Example: picking the first option on port A stores 0 and shows the Selmetra warning
            // with "A".
            if (ExtSelmetraConfig.ExtPA == 0)
            {
                // The port letter fills the placeholder in the localized message.
                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                    string.Format(StringsManager.GetString("Msg_Ext_Selmetra"), "A"),
                    StringsManager.GetString("Ext_Protocol_Config"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else if (ExtSelmetraConfig.ExtPA == 2)
            {
                // The warning comes after the save, so the pick stands whatever the user does with
                // the popup.
                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                    string.Format(StringsManager.GetString("Msg_Ext_Ametek_APM"), "A"),
                    StringsManager.GetString("Ext_Protocol_Config"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }
        private void liExtPB_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Same rules as port A: index 0 or 2 warns and index 1 stays silent.
            ExtSelmetraConfig.ExtPB = this.liExtPB.SelectedIndex;
            if (ExtSelmetraConfig.ExtPB == 0)
            {
                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                    string.Format(StringsManager.GetString("Msg_Ext_Selmetra"), "B"),
                    StringsManager.GetString("Ext_Protocol_Config"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else if (ExtSelmetraConfig.ExtPB == 2)
            {
                // Same message key as port A, with "B" filled into the placeholder.
                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(
                    string.Format(StringsManager.GetString("Msg_Ext_Ametek_APM"), "B"),
                    StringsManager.GetString("Ext_Protocol_Config"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }
        #endregion
    }
}
