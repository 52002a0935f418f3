/*
 * Lets the user pick the HART communicator language from a fixed list of cultures, shown as radio
 * buttons on flip-tab pages of eight. The constructor builds the pages only from cultures whose
 * string resource loads, and it checks the one that matches the stored setting. Tapping a
 * different language updates the SDC manager's device language. When a running SDC module uses
 * another language, the form asks before it saves and reboots; otherwise it saves at once. The
 * form closes with OK after any tap except a cancelled reboot prompt.
 */
using System;
using SOLVIZA.Windows.Forms;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using System.Threading;
using SOLVIZA.UI.Components.PopupForms;
using System.Drawing;
using XmasCE.IO.Log;
using XmasCE.Resources.Strings;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using SOLVIZA.Core.Platform;

namespace SOLVIZA.SDC.UI
{
    public class HartLanguageForm : ucForm
    {
        const byte MaxTimeCount = 10;
        private ucTitleBar titleBar;
        ucPanel pnl;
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
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            pnl = new SOLVIZA.Windows.Forms.ucPanel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Titled;
            this.titleBar.TabIndex = 0;
            // 
            //pnl
            // 
            pnl.AutoScroll = true;
            pnl.Location = new System.Drawing.Point(0, 120);
            pnl.Name = "pnl";
            pnl.Size = new System.Drawing.Size(480, 680);
            // 
            // HartLanguageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(pnl);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LanguageForm";
            this.Text = "LanguageForm";
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Button that was checked at load; it is unchecked when another language is chosen and
        /// checked again if the reboot prompt is cancelled.
        /// </summary>
        ucRadioButton btnCurrentlanguage = null;
        /// <summary>
        /// The due time of -1 (Timeout.Infinite) means the callback is not scheduled at creation;
        /// the 1000 ms period applies only once the timer is started.
        /// </summary>
        System.Threading.Timer timer = null;
        byte timeCount = 0;
        Guid _SplashingPopupID = Guid.NewGuid();
        public HartLanguageForm()
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString("HartCommunicatorLanguage");
            titleBar.HomeButton.Image = ImagesManager.General.HartHome;

            const int verticalMargin = 10, verticalInterval = 5, horizontalMargin = 0;

            this.SuspendLayout();

            //remain the space for command title bar height
            ucFlipTabControl _tabCtrl = new ucFlipTabControl();
            // The tab control takes pnl's bounds, which is why pnl is hidden below.
            _tabCtrl.Location = new System.Drawing.Point(0, 120);
            _tabCtrl.Size = new Size(480, 680);
            _tabCtrl.Parent = this;

            pnl.Visible = false;

            ucFlipTabPage _tabPage = null;
            int tabCount = 0;
            // The order here is the display order on the pages.
            string availableLanguages = "en-US,zh-CN,de-DE,it-IT,fr-FR,es-ES";
            string[] languageNames = availableLanguages.Split(new char[] { ',' });
            int languageCount = 0;
            for (int languageIndex = 0; languageIndex < languageNames.Length; languageIndex++)
            {
                StringResource langItem = StringResource.Empty;
                try
                {
                    langItem = StringsManager.LoadStringResourceInfo(languageNames[languageIndex]);
                    // languageCount counts only resources that load, so a skipped culture leaves
                    // no gap in pages or positions.
                    if (StringResource.IsNullOrEmpty(langItem))
                        continue;
                    languageCount++;
                }
                catch
                {
                    continue;
                }

                // A new page starts at counts 1, 9, 17 and so on, giving eight buttons per page.
                if ((languageCount - 1) % 8 == 0)
                {
                    _tabPage = new ucFlipTabPage();
                    _tabPage.Parent = _tabCtrl;
                    tabCount++;
                }
                ucRadioButton item = new ucRadioButton();
                item.TextAlignment = Alignment.CenterMiddle;
                item.BackColor = ThemesManager.Theme.RadioItemBackColor;
                item.Size = new System.Drawing.Size(480, 70);
                item.PaddingLeft = 30;// 左右padding
                item.TextImageRelationStyle = TextImageRelationStyle.ImageBeforeText;
                item.ImageAlignment = Alignment.CenterMiddle;
                if (!langItem.IsSystematic)
                {
                    item.Image = ImagesManager.Setup.CustomLanguage;
                }
                // Row within the page times 75 (70 height plus 5 gap), plus a 10 margin. Example:
                // the tenth language has tabCount 2, so its row is 10-1-8 = 1 and y = 85.
                item.Location = new System.Drawing.Point(horizontalMargin, (languageCount - 1 - (tabCount - 1) * 8) * (item.Height + verticalInterval) + verticalMargin);
                // Tag holds the culture name; it is compared with the stored setting here and read
                // back when the button is tapped.
                item.Tag = languageNames[languageIndex];
                item.Text =langItem.NativeName + " ( " + langItem.EnglishName + " )";

                if (item.Tag.ToString().Equals(Helper.GetHARTCommunicatorLanguageName(), StringComparison.InvariantCultureIgnoreCase))
                {
                    item.Checked = true;
                    btnCurrentlanguage = item;
                }
                else
                    item.Checked = false;
                item.Tapped += new EventHandler(languageItem_OnClick);

                item.Parent = _tabPage;
            }

            this.ResumeLayout(false);
            timer = new System.Threading.Timer(TimeCallBackHandler, null, -1, 1000);
        }

        private void TimeCallBackHandler(object state)
        {
            timeCount++;
        }
        private void languageItem_OnClick(object sender, EventArgs e)
        {
            var languageItem = sender as ucRadioButton;
            if (languageItem != null)
            {
                var hartLanguage = languageItem.Tag.ToString();
                // Tapping the already selected language changes nothing and only closes the form
                // with OK.
                if (string.Equals(Helper.GetHARTCommunicatorLanguageName(), hartLanguage, StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    LogHelper.WriteInfo(GetType(), string.Format("Local: Set HartCommunicatorLanguage:{0}", hartLanguage));
                    languageItem.Checked = true;
                    if (btnCurrentlanguage != null) btnCurrentlanguage.Checked = false;

                    //Need to reset language, if connect variable device, Display a do not change language tip

                    var sdcMamager = SDCManager.Entity;
                    //语言切换 ja-> EN
                    if (hartLanguage.Substring(0, 2).Equals("Ja", StringComparison.OrdinalIgnoreCase))
                    {
                        // A culture whose name starts with "ja" is sent to the device as English.
                        sdcMamager.DeviceLanguage = "|en zz|";
                    }
                    else
                    {
                        // The device language uses the two-letter prefix, e.g. "de-DE" becomes
                        // "|de zz|".
                        sdcMamager.DeviceLanguage = "|" + hartLanguage.Substring(0, 2) + " zz|";
                    }

                    SDCModule.SDCModule sdcInstance = SDCModule.SDCModule.SDCInstance;

                    // The prompt appears only when the module instance exists, the manager has a
                    // module, the module has started, and the new device language differs from the
                    // module's language.
                    if(sdcInstance != null && sdcMamager.GetSDCModule() != null && sdcInstance.SDCModuleState == global::SDCModule.SDCModuleOperatingState.ModuleStarted && sdcMamager.DeviceLanguage != sdcInstance.SDCLanguage)
                    {
                        string str = StringsManager.GetString("Language_ChangeMsg");
                        if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(str, StringsManager.GetString("HartCommunicatorLanguage"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                        {
                            // The choice is saved before the pause and reboot, so the device
                            // starts with the new setting.
                            Helper.SetHARTCommunicatorLanguageName(hartLanguage);
                            Thread.Sleep(500);
                            PlatformHelper.ReBoot();
                            
                        }
                        else
                        {
                            //取消保存
                            languageItem.Checked = false;
                            // Restores the previous check marks and returns before DialogResult is
                            // set, so the form stays open.
                            if (btnCurrentlanguage != null) btnCurrentlanguage.Checked = true;
                            return; ;
                        }
                    }
                    else
                    {
                        //if no reboot is needed, change language directly. we don't known startupDevice in advance
                        Helper.SetHARTCommunicatorLanguageName(hartLanguage);
                    }
                }
            }

            // Reached for an unchanged language, after a direct save, or if the reboot call
            // returns.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

    }
}
