/*
 * Shows a settings menu whose date/time, sound and language entries each open their own modal
 * dialog when tapped. A fourth entry, for the CSV decimal symbol, is built but kept invisible.
 * InitializeComponent creates and positions the list items, and the constructor then fills in
 * their titles and images. The CSV handler saves a format profile and refreshes that entry's label
 * from the stored symbol.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Setup.Personalization;
using XmasCE.Application.Core;

namespace SOLVIZA.UI.Setup
{
    public class PersonalizationForm : ucForm
    {
        #region [ Fields ]

        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        private ucListItem liDate;
        private ucListItem liSound;
        private ucListItem liLanguage;
        ucListItem liCSVDelimiter;


        #endregion

        #region [ Constructor(s)/destructor ]

        public PersonalizationForm()
        {
            this.InitializeComponent();

            this.SuspendLayout();

            // Replaces the BothButtons style that InitializeComponent assigned.
            this.titleBar.Style = TitleBarStyle.RightButtonClose;
            this.titleBar.Title = StringsManager.GetString("Setup_Personalization");

            this.liDate.HeadImage = ImagesManager.Setup.DateTime;
            this.liDate.HeadText = StringsManager.GetString("DateTime_Title");

            this.liSound.HeadImage = ImagesManager.Setup.Sound;
            this.liSound.HeadText = StringsManager.GetString("Sound");

            this.liLanguage.HeadImage = ImagesManager.Setup.Language;
            this.liLanguage.HeadText = StringsManager.GetString("Language");

            this.liCSVDelimiter.HeadImage = null;
            this.liCSVDelimiter.HeadText = StringsManager.GetString("CSVDecimalPoint");
            // Only a stored dot decimal symbol shows the decimal-point label. Any other symbol
            // falls through to the comma label.
            this.liCSVDelimiter.TailText = CsvFormatEx.DecimalSymbol.AsciiIndex == iSymbolInfo.SIDot.AsciiIndex ? string.Format(".{0}", StringsManager.GetString("DecimalPoint")) : string.Format(",{0}", StringsManager.GetString("Comma"));
            // The Tapped handler stays wired, but the entry cannot be reached while it is
            // invisible.
            this.liCSVDelimiter.Visible = false;

            this.ResumeLayout(false);
        }

        #endregion

        #region [ Event handlers ]

        private void liDate_Tapped(object sender, EventArgs e)
        {
            // ShowDialog does not dispose the form when it closes, so the using block releases it
            // once the dialog returns.
            using (var f = new DateTimeForm())
            {
                f.ShowDialog();
            }
        }

        private void liSound_Tapped(object sender, EventArgs e)
        {
            using (var f = new SoundSettingForm())
            {
                f.ShowDialog();
            }
        }

        private void liLanguage_Tapped(object sender, EventArgs e)
        {
            using (var f = new LanguageForm())
            {
                f.ShowDialog();
            }
        }

        private void liCSVFormat_Tapped(object sender, EventArgs e)
        {
            var items = new[] { string.Format(".{0}", StringsManager.GetString("DecimalPoint")), string.Format(",{0}", StringsManager.GetString("Comma")) };
            // Preselects index 0 when the stored symbol is a dot and 1 otherwise, matching the
            // order of items.
            using (var f = new RadioListForm(StringsManager.GetString("CSVDecimalPoint"), items, CsvFormatEx.DecimalSymbol.AsciiIndex == iSymbolInfo.SIDot.AsciiIndex ? 0 : 1))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // Index 0 pairs a dot decimal symbol with a comma separator, and index 1 pairs
                    // a comma decimal symbol with a tab. This keeps the decimal symbol and field
                    // separator different in both choices.
                    if (f.SelectedIndex == 0)
                        CsvFormatEx.SaveProfile(iSymbolInfo.SIDot, iSymbolInfo.SIComma, iSymbolInfo.SILineBreakWin);
                    else
                        CsvFormatEx.SaveProfile(iSymbolInfo.SIComma, iSymbolInfo.SITab, iSymbolInfo.SILineBreakWin);
                    // The label is re-read from the saved profile rather than from SelectedIndex.
                    this.liCSVDelimiter.TailText = CsvFormatEx.DecimalSymbol.AsciiIndex == iSymbolInfo.SIDot.AsciiIndex ? string.Format(".{0}", StringsManager.GetString("DecimalPoint")) : string.Format(",{0}", StringsManager.GetString("Comma"));
                }
            }
        }
        #endregion

        #region [ Protected method(s) ]

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region [ Component designer generated var and method ]

        /// <summary>
        /// Items are 80 high and stack from y=120: sound at 120, language at 200, date at 280 and
        /// CSV at 360, leaving no gaps.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.liDate = new ucListItem();
            this.liSound = new ucListItem();
            this.liLanguage = new ucListItem();
            this.liCSVDelimiter = new ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.BothButtons;
            this.titleBar.TabIndex = 0;

            this.liCSVDelimiter.Size = new Size(480, 80);
            this.liCSVDelimiter.Location = new Point(0, 360);
            this.liCSVDelimiter.LocalizableHeadTextKeyword = "";
            this.liCSVDelimiter.Tapped += new EventHandler(this.liCSVFormat_Tapped);

            this.liDate.LocalizableHeadTextKeyword = "";
            this.liDate.Location = new System.Drawing.Point(0, 280);
            this.liDate.Name = "liDate";
            this.liDate.Size = new System.Drawing.Size(480, 80);
            this.liDate.TabIndex = 1;
            this.liDate.Text = "ucListItem1";
            this.liDate.Tapped += new System.EventHandler(this.liDate_Tapped);
            // 
            // liSound
            // 
            this.liSound.LocalizableHeadTextKeyword = "";
            this.liSound.Location = new System.Drawing.Point(0, 120);
            this.liSound.Name = "liSound";
            this.liSound.Size = new System.Drawing.Size(480, 80);
            this.liSound.TabIndex = 2;
            this.liSound.Text = "ucListItem1";
            this.liSound.Tapped += new System.EventHandler(this.liSound_Tapped);
            // 
            // liLanguage
            // 
            this.liLanguage.LocalizableHeadTextKeyword = "";
            this.liLanguage.Location = new System.Drawing.Point(0, 200);
            this.liLanguage.Name = "liLanguage";
            this.liLanguage.Size = new System.Drawing.Size(480, 80);
            this.liLanguage.TabIndex = 6;
            this.liLanguage.Tapped += new System.EventHandler(this.liLanguage_Tapped);

            // 
            // PersonalizationForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.liLanguage);
            this.Controls.Add(this.liSound);
            this.Controls.Add(this.liDate);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liCSVDelimiter);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "PersonalizationForm";
            this.Text = "PersonalizationForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
