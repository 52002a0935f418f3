/*
 * Lists every loadable language from the host's configured list as radio buttons on flip pages of
 * eight, and checks the active language. Tapping a different language asks for confirmation,
 * stores the new language name and reboots the device. Tapping the active language just closes the
 * form with OK. The constructor builds the whole list once. The tap handler relies on
 * btnCurrentlanguage to restore the check mark when a change is cancelled.
 */
namespace SOLVIZA.UI.Setup.Personalization
{
    using SOLVIZA.Core;
    using SOLVIZA.Core.Platform;
    using SOLVIZA.Core.Settings;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.SDC.UI;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using XmasCE.IO.Log;
    using XmasCE.Resources.Strings;

    public class LanguageForm : ucForm
    {
        private IContainer components = null;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private ucPanel pnl;
        /// <summary>
        /// Radio button whose tag matched the active language when the form was built. It stays
        /// null if no listed language matches, and then a cancelled change leaves no button
        /// checked.
        /// </summary>
        private ucRadioButton btnCurrentlanguage = null;

        public LanguageForm()
        {
            this.InitializeComponent();
            this.titleBar.Title = StringsManager.GetString("Language");
            // Layout values in pixels: each row is the 70-pixel button height plus rowGap, and
            // topMargin shifts the rows down on each page. x is the left edge of every button.
            int topMargin = 10;
            int rowGap = 5;
            int x = 0;
            base.SuspendLayout();
            // The flip tab control covers the same rectangle as the designer panel, which is
            // hidden so only the paged list shows.
            ucFlipTabControl control = new ucFlipTabControl();
            control.Location = new Point(0, 120);
            control.Size = new Size(480, 680);
            control.Parent = this;
            this.pnl.Visible = false;
            ucFlipTabPage page = null;
            int pageCount = 0;
            // SOLVIZAHost.Language is a comma-separated list of language names. Entries that fail
            // to load or load empty are skipped and not counted, so they leave no gap in the
            // layout.
            string[] languageNames = SOLVIZAHost.Language.Split(new char[] { ',' });
            // Counts only languages that loaded successfully; it decides both where a page break
            // falls and the row within the page.
            int languageCount = 0;
            for (int i = 0; i < languageNames.Length; i++)
            {
                StringResource input = StringResource.Empty;
                try
                {
                    input = StringsManager.LoadStringResourceInfo(languageNames[i]);
                    if (StringResource.IsNullOrEmpty(input))
                    {
                        continue;
                    }
                    languageCount++;
                }
                catch
                {
                    continue;
                }
                // A new page starts at the 1st, 9th, 17th and later counted languages, so each
                // page holds eight buttons. pageCount tracks how many pages exist so far.
                if ((languageCount - 1) % 8 == 0)
                {
                    page = new ucFlipTabPage();
                    page.Parent = control;
                    pageCount++;
                }
                ucRadioButton button = new ucRadioButton
                {
                    TextAlignment = Windows.Forms.Alignment.MiddleLeft,
                    BackColor = ThemesManager.Theme.RadioItemBackColor,
                    Size = new Size(480, 70),
                    PaddingLeft = 30,
                    TextImageRelationStyle = Windows.Forms.TextImageRelationStyle.ImageBeforeText,
                    ImageAlignment = Windows.Forms.Alignment.MiddleLeft
                };
                if (!input.IsSystematic)
                {
                    button.Image = ImagesManager.Setup.CustomLanguage;
                }
                // Row within the current page times the row height, plus topMargin. For the 10th
                // loaded language pageCount is 2 and the row is 9 - 8 = 1, so y = 1 * (70 + 5) +
                // 10 = 85.
                button.Location = new Point(x, ((languageCount - 1 - ((pageCount - 1) * 8)) * (button.Height + rowGap)) + topMargin);
                // The tag keeps the raw name from the host list; the tap handler compares and
                // stores this name, not the displayed text.
                button.Tag = languageNames[i];
                button.Text = input.NativeName + " ( " + input.EnglishName + " )";
                // A case-insensitive match against the stored current language decides the initial
                // check.
                if (button.Tag.ToString().Equals(Helper.GetCurrentLanguageName(), StringComparison.OrdinalIgnoreCase))
                {
                    button.Checked = true;
                    btnCurrentlanguage = button;
                }
                else
                    button.Checked = false;

                button.Tapped += new EventHandler(this.languageItem_OnClick);
                button.Parent = page;
            }
            base.ResumeLayout(false);
        }

        private void languageItem_OnClick(object sender, EventArgs e)
        {
            ucRadioButton button = sender as ucRadioButton;
            if (button != null)
            {
                string tag = button.Tag.ToString();
                // Only a different language leads to the confirm, store and reboot sequence.
                // Tapping the already active language goes straight to closing with OK.
                if (!string.Equals(Helper.GetCurrentLanguageName(), tag, StringComparison.OrdinalIgnoreCase))
                {
                    if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Language_ChangeMsg"), StringsManager.GetString("Language"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        LogHelper.WriteInfo(GetType(), String.Format("Local: Set Language:{0}", tag));
                        Helper.SetCurrentLanguageName(tag);
                        Thread.Sleep(500);
                        PlatformHelper.ReBoot();
                    }
                    else
                    {
                        // On cancel, the tapped button is unchecked and the previously active one
                        // is re-checked. The early return keeps the form open.
                        button.Checked = false;
                        if (btnCurrentlanguage != null)
                            btnCurrentlanguage.Checked = true;
                        return;
                    }
                }
            }
            // Reached when the active language was tapped, or if the reboot call returns.
            base.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Opens HartLanguageForm modally and closes this form with OK only if that form returned
        /// OK.
        /// </summary>
        private void HartLanguageButton_Tapped(object sender, EventArgs e)
        {
            using (HartLanguageForm form = new HartLanguageForm())
            {
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    base.DialogResult = DialogResult.OK;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a borderless 480x800 form with the title bar at y 50 and a scroll panel
        /// that the constructor hides behind the flip tab control.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.pnl = new SOLVIZA.Windows.Forms.ucPanel();
            base.SuspendLayout();
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.TabIndex = 0;
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TitleBar;
            this.pnl.AutoScroll = true;
            this.pnl.Location = new Point(0, 120);
            this.pnl.Name = "pnl";
            this.pnl.Size = new Size(480, 680);
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.ClientSize = new Size(480, 800);
            base.Controls.Add(this.pnl);
            base.Controls.Add(this.titleBar);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "LanguageForm";
            this.Text = "LanguageForm";
            base.ResumeLayout(false);
        }
    }
}
