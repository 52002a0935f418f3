/*
 * Settings page for the HART communicator. It has a title bar, a language row that opens the
 * language picker, and an address row that offers preset ranges plus a custom value. Rows are 70
 * pixels tall and stack from y = 50, which puts the title bar at 50, language at 120 and address
 * at 190.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.Core;

namespace SOLVIZA.SDC.UI
{
    public class HartCommunicationSettingForm : ucForm
    {
        ucListComboItem liAddress;
        ucListItem liLanguage;
        private ucTitleBar titleBar;

        /// <summary>
        /// Releases the resources used by the Form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.liAddress = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.liLanguage = new SOLVIZA.Windows.Forms.ucListItem();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Titled;
            // 
            // liAddress
            // 
            this.liAddress.Size = new System.Drawing.Size(480, 70);
            this.liAddress.Location = new System.Drawing.Point(0, 50+ 2*70);
            this.liAddress.LocalizableHeadTextKeyword = "Address";
            this.liAddress.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.liAddress_Tapped);
            this.liAddress.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.liAddress.HeadTextWidth = 240;
            this.liAddress.TailTextColor = Color.White;
            this.liAddress.TailImageVisible = true;
            this.liAddress.Alignment = Alignment.BottomRight;
            this.liAddress.LocalizeableOptionsTextKeywords = new string[] { "0", "0 ~ 15", "0 ~ 63", "63", "Custom" };

            //
            // liLanguage
            // 
            this.liLanguage.Size = new System.Drawing.Size(480, 70);
            this.liLanguage.Location = new System.Drawing.Point(0, 50 + 70);
            this.liLanguage.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.ArrowDetails;
            this.liLanguage.LocalizableHeadTextKeyword = "HartCommunicatorLanguage";
            this.liLanguage.Tapped += new EventHandler(this.liLanguage_Tapped);
            // 
            // HartCommunicationSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "HartCommunicationSettingForm";
            this.Text = "HartCommunicationSettingForm";

            this.Controls.Add(titleBar);
            this.Controls.Add(this.liLanguage);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private Dictionary<string, string> NametoCodeDic = new Dictionary<string, string>();
        public HartCommunicationSettingForm()
        {
            InitializeComponent();
            // Title and image are set after InitializeComponent, because titleBar only exists once
            // it has run.
            titleBar.HomeButton.Image = ImagesManager.General.HartHome;
            titleBar.Title = StringsManager.GetString("SDC_HART_Config");//HART Config
        }

        private void liLanguage_Tapped(object sender, EventArgs e)
        {
            // Shown modally; the using disposes the picker when it closes, whatever it returns.
            using (var hartLanguageForm = new HartLanguageForm())
            {
                hartLanguageForm.ShowDialog();
            }
        }

        private void liAddress_Tapped(object sender, EventArgs e)
        {
            // Index 4 is "Custom", the last entry of the options array.
            if (this.liAddress.SelectedIndex == 4)
            {
                using (var customDialog = new NumericBox())
                {
                    customDialog.Style = TextStyle.Integer;
                    customDialog.LowLimit = 0;
                    // The custom value is limited to 0..63, the widest preset range.
                    customDialog.HighLimit = 63;
                    if (customDialog.ShowDialog() == DialogResult.OK)
                    {

                    }
                    else
                    {
                        // Cancelling the custom entry falls back to index 2, the "0 ~ 63" preset.
                        this.liAddress.SelectedIndex = 2;
                    }

                }
            }
        }
    }
}
