/*
 * Lets the user pick the HART communicator language from a fixed list of culture names, and
 * applies a change by storing it and rebooting. The constructor hides the designer panel and
 * instead fills a flip-tab control with one radio button per culture whose string resources load,
 * eight per page. It checks the button matching the stored language and remembers it. Tapping a
 * different language asks for confirmation: confirming writes the setting, waits, and reboots,
 * while cancelling restores the previous check and keeps the form open. Tapping the already active
 * language just closes the form with OK.
 */
using SOLVIZA.Module;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Personalization
{
    public partial class HartLanguageForm : ucForm
    {
        public HartLanguageForm()
        {
            this.InitializeComponent();
            this.titleBar.Title = StringsManager.GetString("HartCommunicatorLanguage");

            int radioItemTop = 10;
            int radioItemMargin = 5;
            int radioItemLeft = 0;
            this.SuspendLayout();
            ucFlipTabControl ftc = new ucFlipTabControl();
            ftc.Location = new Point(0, 120);
            ftc.Size = new Size(480, 680);
            ftc.Parent = this;
            // The designer panel is hidden; the flip-tab control occupies the same area.
            pnl.Visible = false;

            ucFlipTabPage page = null;
            int pageIndex = 0;
            
            // Candidate cultures, tried in this order; any whose resources are missing are
            // skipped.
            string[] languageNames = "en-US,zh-CN,de-DE,it-IT,fr-FR,es-ES".Split(',');
            // Counts only cultures that loaded, so skipped ones leave no gap in pages or row
            // positions.
            int trueCount = 0;
            for (int i = 0; i < languageNames.Length; i++)
            {
                XmasCE.Resources.Strings.StringResource info = XmasCE.Resources.Strings.StringResource.Empty;
                try
                {
                    info = StringsManager.LoadStringResourceInfo(languageNames[i]);
                    // A culture whose resources come back empty, or whose load throws, is skipped
                    // before being counted.
                    if (XmasCE.Resources.Strings.StringResource.IsNullOrEmpty(info))
                    {
                        continue;
                    }
                    trueCount++;
                }
                catch
                {
                    continue;
                }
                // Starts a new page before the 1st, 9th, 17th and later loaded languages, giving
                // eight buttons per page.
                if ((trueCount - 1) % 8 == 0)
                {
                    page = new ucFlipTabPage();
                    page.Parent = ftc;
                    pageIndex++;
                }
                ucRadioButton languageItem = new ucRadioButton();
                languageItem.TextAlignment = Alignment.VCenter;
                languageItem.BackColor = ThemesManager.Theme.RadioItemBackColor;
                languageItem.Size = new Size(480, 70);
                languageItem.PaddingLeft = 30;
                languageItem.TextImageRelationStyle = TextImageRelationStyle.ImageLeftOfText;
                languageItem.ImageAlignment = Alignment.VCenter;
                // Non-systematic resources get a custom-language icon; systematic ones show no
                // image.
                if (!info.IsSystematic)
                    languageItem.Image = SOLVIZA.Resources.ImagesManager.Setup.CustomLanguage;
                // Row within the page times the row pitch (70 + 5) plus the top offset; e.g. the
                // 3rd language is row 2 on page 1, at 2*75+10 = 160, and the 9th is row 0 on page
                // 2, at 10.
                languageItem.Location = new Point(radioItemLeft, ((trueCount - 1) - ((pageIndex - 1) * 8)) * (languageItem.Height + radioItemMargin) + radioItemTop);
                // The culture name is kept in Tag for the click handler to read back.
                languageItem.Tag = languageNames[i];
                languageItem.Text = info.NativeName + " ( " + info.EnglishName + " )";
                // A case-insensitive match against the stored language decides the initial check
                // and which button is restored on cancel.
                if (languageItem.Tag.ToString().Equals(SOLVIZA.Core.Helper.GetHARTCommunicatorLanguageName(), StringComparison.InvariantCultureIgnoreCase))
                {
                    languageItem.Checked = true;
                    this.btnCurrentlanguage = languageItem;
                }
                else
                    languageItem.Checked = false;
                languageItem.Tapped += new EventHandler(languageItem_OnClick);
                languageItem.Parent = page;
            }
            this.ResumeLayout(false);
        }
        private void languageItem_OnClick(object sender, EventArgs e)
        {
            ucRadioButton ct = sender as ucRadioButton;
            if (ct != null)
            {
                string name = ct.Tag.ToString();
                // Only a change of language leads to the confirmation and reboot.
                if (!string.Equals(SOLVIZA.Core.Helper.GetHARTCommunicatorLanguageName(), name, StringComparison.InvariantCultureIgnoreCase))
                {
                    string msg = StringsManager.GetString("Language_ChangeMsg");
                    if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(msg, StringsManager.GetString("HartCommunicatorLanguage"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        LogHelper.WriteInfo(this.GetType(), string.Format("Local: Set HartCommunicatorLanguage:{0}", name));
                        SOLVIZA.Core.Helper.SetHARTCommunicatorLanguageName(name);
                        // Short pause after writing the setting, before the reboot.
                        Thread.Sleep(500);
                        SOLVIZA.Core.Platform.PlatformHelper.ReBoot();
                    }
                    else
                    {
                        // Undo the tap by unchecking it and re-checking the current language, then
                        // return so the form stays open.
                        ct.Checked = false;
                        if (btnCurrentlanguage != null)
                            btnCurrentlanguage.Checked = true;
                        return;
                    }
                }
            }
            // Reached when the active language was tapped again, or after the reboot call returns.
            base.DialogResult = DialogResult.OK;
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
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.pnl = new SOLVIZA.Windows.Forms.ucPanel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackNullBoard;
            this.titleBar.TabIndex = 0;
            // 
            // pnl
            // 
            this.pnl.AutoScroll = true;
            this.pnl.Location = new System.Drawing.Point(0, 120);
            this.pnl.Name = "pnl";
            this.pnl.Size = new System.Drawing.Size(480, 680);
            // 
            // FormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.pnl);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LanguageForm";
            this.Text = "LanguageForm";
            this.ResumeLayout(false);
        }

        #region ControlsDefination

        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        private ucPanel pnl;
        /// <summary>
        /// Radio button of the language active when the form opened; stays null if no culture
        /// matched.
        /// </summary>
        private ucRadioButton btnCurrentlanguage = null;
        #endregion ControlsDefination
    }
}
