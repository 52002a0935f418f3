/*
 * Shows and edits five numbered expiration dates plus an on/off switch for the expiration feature.
 * Each row's label, date button, tag label and reset button share one TabIndex, which serves as
 * the slot number passed to AuthorizationExpirationManager.Entity. Editing or resetting a slot
 * updates the manager, then InitDisplay redraws every row from it. The switch writes to
 * AuthorizationExpirationSettingConfig.Entity, which is saved when the form closes.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.Marketing.Authoriaztion
{
    public partial class AuthorizationExpirationSettingForm : ucForm
    {
        /// <summary>
        /// Parallel arrays: InitDisplay takes the slot from items[i].TabIndex and writes
        /// timeItems[i] and tags[i], so all three must list controls in the same row order.
        /// </summary>
        private ucLabel[] items;
        private ucButton[] timeItems;
        private ucLabel[] tags;

        public AuthorizationExpirationSettingForm()
        {
            InitializeComponent();
            this.SuspendLayout();

            items = new ucLabel[] { lbRemain0, lbRemain1, lbRemain2, lbRemain3, lbRemain4 };
            timeItems = new ucButton[] { btnD0, btnD1, btnD2, btnD3, btnD4 };
            tags = new ucLabel[] { lbtag0, lbtag1, lbtag2, lbtag3, lbtag4 };

            InitDisplay();

            this.titleBar.Title = StringsManager.GetString("Expire_ExpireSetting");

            this.ResumeLayout(false);
        }

        private void InitDisplay()
        {
            this.btnEnable.SwitchOn = AuthorizationExpirationSettingConfig.Entity.Enable;

            for (int i = 0; i < items.Length; i++)
            {
                items[i].LocalizableTextKeyword = GetText(items[i], AuthorizationExpirationManager.Entity.GetDateByNumber(items[i].TabIndex));
                
                timeItems[i].Text = GetValueText(AuthorizationExpirationManager.Entity.GetOldDateByNumber(items[i].TabIndex), AuthorizationExpirationManager.Entity.GetDateByNumber(items[i].TabIndex));

                tags[i].Text = GetTopValueText(items[i], AuthorizationExpirationManager.Entity.GetOldDateByNumber(items[i].TabIndex));

                // The color follows a text comparison with the localized authorized string, so it
                // stays in step with whatever GetTopValueText returns.
                tags[i].ForeColor = tags[i].Text == StringsManager.GetString("Expire_Authorized") ? ThemesManager.Theme.MenuActiveBackClr : ThemesManager.Theme.MainMenuItemTextClr;
            }
        }

        /// <summary>
        /// Slot number plus caption; the day count is appended only for a valid, unauthorized date.
        /// Example: TabIndex 1 and a date ten days after today give "2", the caption, "10" and the
        /// day suffix; a past date gives a negative count.
        /// </summary>
        private string GetText(object btn, DateTime date)
        {
            string text = string.Empty;
            int number = (btn as ucLabel).TabIndex;
            text = (number + 1).ToString() + StringsManager.GetString("Expire_DaysRemaining") + (AuthorizationExpirationManager.Entity.IsInvalidDateTime(date) || AuthorizationExpirationManager.Entity.GetDateAuthorizedState(number) ? string.Empty : (date - DateTime.Today).TotalDays.ToString() + StringsManager.GetString("Expire_Day"));
            return text;
        }
        /// <summary>
        /// Shows "( old ; new )", with "------" in both places when the old date is invalid.
        /// </summary>
        private string GetValueText(DateTime date_Old, DateTime date)
        {
            string text = string.Empty;
            text = string.Format("( {0} ; {1} )", AuthorizationExpirationManager.Entity.IsInvalidDateTime(date_Old) ? "------" : new DateTimeEx(date_Old).ToDateString(), AuthorizationExpirationManager.Entity.IsInvalidDateTime(date_Old) ? "------" : new DateTimeEx(date).ToDateString());
            return text;
        }
        /// <summary>
        /// Empty for an invalid old date, otherwise the authorized or unauthorized word for the
        /// slot's state.
        /// </summary>
        private string GetTopValueText(object btn, DateTime date_Old)
        {
            string text = string.Empty;
            int number = (btn as ucLabel).TabIndex;
            text = AuthorizationExpirationManager.Entity.IsInvalidDateTime(date_Old) ? string.Empty : AuthorizationExpirationManager.Entity.GetDateAuthorizedState(number) ? StringsManager.GetString("Expire_Authorized") : StringsManager.GetString("Expire_Unauthorized");
            return text;
        }

        private void btnEnable_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Only the in-memory setting changes here; OnClosing persists it.
            AuthorizationExpirationSettingConfig.Entity.Enable = this.btnEnable.SwitchOn;
        }

        private void btnT_Tapped(object sender, EventArgs e)
        {
            try
            {
                int number = (sender as ucButton).TabIndex;
                DateTimeEx dateOld = new DateTimeEx(AuthorizationExpirationManager.Entity.GetDateByNumber(number));
                // The picker starts at the slot's current date; on OK only year, month and day are
                // kept, so GetText's day count stays whole.
                using (DateEditForm dateEdit = new DateEditForm(false, dateOld))
                {
                    dateEdit.Title = StringsManager.GetString("Expire_ExpireDateSetting");
                    if (dateEdit.ShowDialog() == DialogResult.OK)
                    {
                        AuthorizationExpirationManager.Entity.SetDateByNumber(number, new System.DateTime(dateEdit.CurrentDate.Year, dateEdit.CurrentDate.Month, dateEdit.CurrentDate.Day));
                    }
                }
                // Redraws whether the dialog returned OK or not.
                InitDisplay();
            }
            catch (Exception ex)
            {
                // Errors from the picker or manager are logged and swallowed, leaving the form
                // open.
                LogHelper.WriteInfo(typeof(int), "btnT_Tapped\n" + ex.Message + ex.StackTrace);
            }
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            int number = (sender as ucButton).TabIndex;
            // Reset buttons share TabIndex 0 to 4 with the rows, so this resets the matching slot.
            AuthorizationExpirationManager.Entity.ResetSingleDate(number);
            InitDisplay();
        }

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
            base.OnClosing(e);
            // Runs after base.OnClosing, even if a Closing handler set e.Cancel.
            AuthorizationExpirationSettingConfig.Entity.SaveProfile();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Lays out five rows 123 to 125 pixels apart, wires date buttons to btnT_Tapped and reset
        /// buttons to btnReset_Click, and sets the TabIndex values the handlers use as slot
        /// numbers.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnEnable = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.lbRemain0 = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnD0 = new SOLVIZA.Windows.Forms.ucButton();
            this.lbRemain1 = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnD1 = new SOLVIZA.Windows.Forms.ucButton();
            this.lbRemain2 = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnD2 = new SOLVIZA.Windows.Forms.ucButton();
            this.lbRemain3 = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnD3 = new SOLVIZA.Windows.Forms.ucButton();
            this.lbRemain4 = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnD4 = new SOLVIZA.Windows.Forms.ucButton();
            this.lbtag0 = new SOLVIZA.Windows.Forms.ucLabel();
            this.lbtag1 = new SOLVIZA.Windows.Forms.ucLabel();
            this.lbtag2 = new SOLVIZA.Windows.Forms.ucLabel();
            this.lbtag3 = new SOLVIZA.Windows.Forms.ucLabel();
            this.lbtag4 = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnResetT0 = new SOLVIZA.Windows.Forms.ucButton();
            this.btnResetT1 = new SOLVIZA.Windows.Forms.ucButton();
            this.btnResetT2 = new SOLVIZA.Windows.Forms.ucButton();
            this.btnResetT3 = new SOLVIZA.Windows.Forms.ucButton();
            this.btnResetT4 = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // lbRemain0
            // 
            this.lbRemain0.Size = new System.Drawing.Size(368, 40);
            this.lbRemain0.Location = new System.Drawing.Point(10, 185);
            this.lbRemain0.Transparent = true;
            this.lbRemain0.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbRemain0.TabIndex = 0;

            // lbRemain1
            // 
            this.lbRemain1.Size = new System.Drawing.Size(368, 40);
            this.lbRemain1.Location = new System.Drawing.Point(10, 308);
            this.lbRemain1.Transparent = true;
            this.lbRemain1.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbRemain1.TabIndex = 1;

            // lbRemain2
            // 
            this.lbRemain2.Size = new System.Drawing.Size(368, 40);
            this.lbRemain2.Location = new System.Drawing.Point(10, 433);
            this.lbRemain2.Transparent = true;
            this.lbRemain2.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbRemain2.TabIndex = 2;

            // lbRemain3
            // 
            this.lbRemain3.Size = new System.Drawing.Size(368, 40);
            this.lbRemain3.Location = new System.Drawing.Point(10, 556);
            this.lbRemain3.Transparent = true;
            this.lbRemain3.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbRemain3.TabIndex = 3;

            // lbRemain4
            // 
            this.lbRemain4.Size = new System.Drawing.Size(368, 40);
            this.lbRemain4.Location = new System.Drawing.Point(10, 679);
            this.lbRemain4.Transparent = true;
            this.lbRemain4.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbRemain4.TabIndex = 4;

            // btnD0
            // 
            this.btnD0.Size = new System.Drawing.Size(368, 70);
            this.btnD0.Location = new System.Drawing.Point(10, 233);
            this.btnD0.Round = true;
            this.btnD0.TopLeftRound = true;
            this.btnD0.BottomLeftRound = true;
            this.btnD0.TopRightRound = false;
            this.btnD0.BottomRightRound = false;
            this.btnD0.TabIndex = 0;
            this.btnD0.Tapped += new System.EventHandler(this.btnT_Tapped);
            this.btnD0.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnD0.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.btnD0.ActivedBackColor = ThemesManager.Theme.MenuActiveBackClr;
            
            // btnD1
            // 
            this.btnD1.Size = new System.Drawing.Size(368, 70);
            this.btnD1.Location = new System.Drawing.Point(10, 356);
            this.btnD1.Round = true;
            this.btnD1.TopLeftRound = true;
            this.btnD1.BottomLeftRound = true;
            this.btnD1.TopRightRound = false;
            this.btnD1.BottomRightRound = false;
            this.btnD1.TabIndex = 1;
            this.btnD1.Tapped += new System.EventHandler(this.btnT_Tapped);
            this.btnD1.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnD1.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.btnD1.ActivedBackColor = ThemesManager.Theme.MenuActiveBackClr;

            // btnD2
            // 
            this.btnD2.Size = new System.Drawing.Size(368, 70);
            this.btnD2.Location = new System.Drawing.Point(10, 479);
            this.btnD2.Round = true;
            this.btnD2.TopLeftRound = true;
            this.btnD2.BottomLeftRound = true;
            this.btnD2.TopRightRound = false;
            this.btnD2.BottomRightRound = false;
            this.btnD2.TabIndex = 2;
            this.btnD2.Tapped += new System.EventHandler(this.btnT_Tapped);
            this.btnD2.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnD2.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.btnD2.ActivedBackColor = ThemesManager.Theme.MenuActiveBackClr;

            // btnD3
            // 
            this.btnD3.Size = new System.Drawing.Size(368, 70);
            this.btnD3.Location = new System.Drawing.Point(10, 602);
            this.btnD3.Round = true;
            this.btnD3.TopLeftRound = true;
            this.btnD3.BottomLeftRound = true;
            this.btnD3.TopRightRound = false;
            this.btnD3.BottomRightRound = false;
            this.btnD3.TabIndex = 3;
            this.btnD3.Tapped += new System.EventHandler(this.btnT_Tapped);
            this.btnD3.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnD3.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.btnD3.ActivedBackColor = ThemesManager.Theme.MenuActiveBackClr;
            
            // btnD4
            // 
            this.btnD4.Size = new System.Drawing.Size(368, 70);
            this.btnD4.Location = new System.Drawing.Point(10, 725);
            this.btnD4.Round = true;
            this.btnD4.TopLeftRound = true;
            this.btnD4.BottomLeftRound = true;
            this.btnD4.TopRightRound = false;
            this.btnD4.BottomRightRound = false;
            this.btnD4.TabIndex = 4;
            this.btnD4.Tapped += new System.EventHandler(this.btnT_Tapped);
            this.btnD4.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnD4.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.btnD4.ActivedBackColor = ThemesManager.Theme.MenuActiveBackClr;


            //tag
            this.lbtag0.Size = new System.Drawing.Size(90, 40);
            this.lbtag0.Location = new System.Drawing.Point(380, 185);

            this.lbtag1.Size = new System.Drawing.Size(90, 40);
            this.lbtag1.Location = new System.Drawing.Point(380, 308);

            this.lbtag2.Size = new System.Drawing.Size(90, 40);
            this.lbtag2.Location = new System.Drawing.Point(380, 433);

            this.lbtag3.Size = new System.Drawing.Size(90, 40);
            this.lbtag3.Location = new System.Drawing.Point(380, 556);

            this.lbtag4.Size = new System.Drawing.Size(90, 40);
            this.lbtag4.Location = new System.Drawing.Point(380, 679);
            

            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Detailed;
            // 
            // btnEnable
            // 
            this.btnEnable.LocalizableHeadTextKeyword = "Expire_Enable";
            this.btnEnable.Location = new System.Drawing.Point(0, 120);
            this.btnEnable.Name = "btnEnable";
            this.btnEnable.Size = new System.Drawing.Size(470, 60);
            this.btnEnable.TabIndex = 17;
            this.btnEnable.Text = "btnEnable";
            this.btnEnable.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.btnEnable.IsShowColon = false;
            this.btnEnable.OptionsPaddingLeft = 240;
            this.btnEnable.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.btnEnable_OnOptionsSelectedChanged);

            //
            // btnResetT0
            //
            this.btnResetT0.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnResetT0.Location = new System.Drawing.Point(380, 233);
            this.btnResetT0.Name = "btnResetT0";
            this.btnResetT0.Size = new System.Drawing.Size(90, 70);
            this.btnResetT0.TabIndex = 0;
            this.btnResetT0.Text = StringsManager.GetString("Expire_ExpireDateSetting_Reset");
            this.btnResetT0.Round = true;
            this.btnResetT0.TopLeftRound = false;
            this.btnResetT0.BottomLeftRound = false;
            this.btnResetT0.TopRightRound = true;
            this.btnResetT0.BottomRightRound = true;
            this.btnResetT0.BackColor = ThemesManager.Theme.MenuActiveBackClr;
            this.btnResetT0.Tapped += new EventHandler(btnReset_Click);
            //
            // btnResetT1
            //
            this.btnResetT1.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnResetT1.Location = new System.Drawing.Point(380, 356);
            this.btnResetT1.Name = "btnResetT1";
            this.btnResetT1.Size = new System.Drawing.Size(90, 70);
            this.btnResetT1.TabIndex = 1;
            this.btnResetT1.Text = StringsManager.GetString("Expire_ExpireDateSetting_Reset");
            this.btnResetT1.Round = true;
            this.btnResetT1.Tapped += new EventHandler(btnReset_Click);
            this.btnResetT1.TopLeftRound = false;
            this.btnResetT1.BackColor = ThemesManager.Theme.MenuActiveBackClr;
            this.btnResetT1.BottomLeftRound = false;
            this.btnResetT1.TopRightRound = true;
            this.btnResetT1.BottomRightRound = true;
            //
            // btnResetT2
            //
            this.btnResetT2.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnResetT2.Location = new System.Drawing.Point(380, 479);
            this.btnResetT2.Name = "btnResetT2";
            this.btnResetT2.Size = new System.Drawing.Size(90, 70);
            this.btnResetT2.TabIndex = 2;
            this.btnResetT2.Text = StringsManager.GetString("Expire_ExpireDateSetting_Reset");
            this.btnResetT2.Round = true;
            this.btnResetT2.Tapped += new EventHandler(btnReset_Click); this.btnResetT2.TopLeftRound = false;
            this.btnResetT2.BackColor = ThemesManager.Theme.MenuActiveBackClr;
            this.btnResetT2.BottomLeftRound = false;
            this.btnResetT2.TopRightRound = true;
            this.btnResetT2.BottomRightRound = true;
            //
            // btnResetT3
            //
            this.btnResetT3.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnResetT3.Location = new System.Drawing.Point(380, 602);
            this.btnResetT3.Name = "btnResetT3";
            this.btnResetT3.Size = new System.Drawing.Size(90, 70);
            this.btnResetT3.TabIndex = 3;
            this.btnResetT3.Text = StringsManager.GetString("Expire_ExpireDateSetting_Reset");
            this.btnResetT3.Round = true;
            this.btnResetT3.Tapped += new EventHandler(btnReset_Click); this.btnResetT3.TopLeftRound = false;
            this.btnResetT3.BackColor = ThemesManager.Theme.MenuActiveBackClr;
            this.btnResetT3.BottomLeftRound = false;
            this.btnResetT3.TopRightRound = true;
            this.btnResetT3.BottomRightRound = true;
            //
            // btnResetT4
            //
            this.btnResetT4.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnResetT4.Location = new System.Drawing.Point(380, 725);
            this.btnResetT4.Name = "btnResetT4";
            this.btnResetT4.Size = new System.Drawing.Size(90, 70);
            this.btnResetT4.TabIndex = 4;
            this.btnResetT4.Text = StringsManager.GetString("Expire_ExpireDateSetting_Reset");
            this.btnResetT4.Round = true;
            this.btnResetT4.Tapped += new EventHandler(btnReset_Click); this.btnResetT4.TopLeftRound = false;
            this.btnResetT4.BackColor = ThemesManager.Theme.MenuActiveBackClr;
            this.btnResetT4.BottomLeftRound = false;
            this.btnResetT4.TopRightRound = true;
            this.btnResetT4.BottomRightRound = true;
            // 
            // 
            // AdvanceSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnEnable);
            this.Controls.Add(this.btnResetT0);
            this.Controls.Add(this.btnResetT1);
            this.Controls.Add(this.btnResetT2);
            this.Controls.Add(this.btnResetT3);
            this.Controls.Add(this.btnResetT4);
            this.Controls.Add(this.lbRemain0);
            this.Controls.Add(this.lbRemain1);
            this.Controls.Add(this.lbRemain2);
            this.Controls.Add(this.lbRemain3);
            this.Controls.Add(this.lbRemain4);
            this.Controls.Add(this.btnD0);
            this.Controls.Add(this.btnD1);
            this.Controls.Add(this.btnD2);
            this.Controls.Add(this.btnD3);
            this.Controls.Add(this.btnD4);
            this.Controls.Add(this.lbtag0);
            this.Controls.Add(this.lbtag1);
            this.Controls.Add(this.lbtag2);
            this.Controls.Add(this.lbtag3);
            this.Controls.Add(this.lbtag4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AdvanceSettingsForm";
            this.ResumeLayout(false);

        }

        private UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucLabelSwitch btnEnable;

        

        private SOLVIZA.Windows.Forms.ucButton btnResetT0;
        private SOLVIZA.Windows.Forms.ucButton btnResetT1;
        private SOLVIZA.Windows.Forms.ucButton btnResetT2;
        private SOLVIZA.Windows.Forms.ucButton btnResetT3;
        private SOLVIZA.Windows.Forms.ucButton btnResetT4;


        private SOLVIZA.Windows.Forms.ucButton btnD0;
        private SOLVIZA.Windows.Forms.ucButton btnD1;
        private SOLVIZA.Windows.Forms.ucButton btnD2;
        private SOLVIZA.Windows.Forms.ucButton btnD3;
        private SOLVIZA.Windows.Forms.ucButton btnD4;

        private SOLVIZA.Windows.Forms.ucLabel lbRemain0;
        private SOLVIZA.Windows.Forms.ucLabel lbRemain1;
        private SOLVIZA.Windows.Forms.ucLabel lbRemain2;
        private SOLVIZA.Windows.Forms.ucLabel lbRemain3;
        private SOLVIZA.Windows.Forms.ucLabel lbRemain4;
        private SOLVIZA.Windows.Forms.ucLabel lbtag0;
        private SOLVIZA.Windows.Forms.ucLabel lbtag1;
        private SOLVIZA.Windows.Forms.ucLabel lbtag2;
        private SOLVIZA.Windows.Forms.ucLabel lbtag3;
        private SOLVIZA.Windows.Forms.ucLabel lbtag4;

    }
}
