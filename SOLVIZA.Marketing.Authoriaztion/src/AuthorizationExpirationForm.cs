/*
 * Shows a full-screen prompt when the unauthorized period is about to end or has ended. It
 * displays an ID code built from the host serial number and model, and asks for the matching
 * authorization password. The constructor lays out the controls, hides the title-bar buttons and
 * takes over the Home key. InitCodeAndPassword then fills in the texts and computes the code and
 * the expected password once, and the password button reads them later. The form ends with OK
 * after the numeric box accepts a password, or with Cancel from Ignore, which is hidden once
 * expired.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

#endregion

namespace SOLVIZA.Marketing.Authoriaztion
{
    /// <summary>
    ///     the form displays authorization password information and unauthorized password information,
    ///     when there is unauthorized pasword expired.
    /// </summary>
    public class AuthorizationExpirationForm : ucForm
    {
        private ucLabel lblMessage;
        private ucLabel lblCode;
        private ucLabel lblCodeValue;
        private ucLabel lblPassword;

        private ucButton btnPasswordValue;
        private ucButton btnIgnore;
        private ucTitleBar titleBar;

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///     initial, when form was disposed.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     initialize the component of form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblMessage = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblCode = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblCodeValue = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblPassword = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnPasswordValue = new SOLVIZA.Windows.Forms.ucButton();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnIgnore = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = TitleBarStyle.NoButton;
            // 
            // lblMessage
            // 
            this.lblMessage.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblMessage.Location = new System.Drawing.Point(10, 120);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(460, 180);
            this.lblMessage.TabIndex = 15;
            this.lblMessage.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // lblCode
            // 
            this.lblCode.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblCode.Location = new System.Drawing.Point(0, 310);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(150, 60);
            this.lblCode.TabIndex = 15;
            this.lblCode.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // lblCodeValue
            // 
            this.lblCodeValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblCodeValue.Location = new System.Drawing.Point(180, 310);
            this.lblCodeValue.Name = "lblCodeValue";
            this.lblCodeValue.Size = new System.Drawing.Size(250, 60);
            this.lblCodeValue.TabIndex = 15;
            this.lblCodeValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblCodeValue.ForeColor = SOLVIZA.Resources.ThemesManager.Theme.MenuActiveBackClr;
            // 
            // lblPassword
            // 
            this.lblPassword.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblPassword.Location = new System.Drawing.Point(0, 410);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(150, 70);
            this.lblPassword.TabIndex = 15;
            this.lblPassword.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // btnPasswordValue
            // 
            this.btnPasswordValue.Location = new System.Drawing.Point(180, 410);
            this.btnPasswordValue.Name = "btnIPMHFilter";
            this.btnPasswordValue.Size = new System.Drawing.Size(250, 70);
            this.btnPasswordValue.TabIndex = 11;
            this.btnPasswordValue.TextHeight = 60;
            this.btnPasswordValue.Round = true;
            this.btnPasswordValue.Tapped += new System.EventHandler(this.btnPasswordValue_Tapped);
            this.btnPasswordValue.BackColor = SOLVIZA.Resources.ThemesManager.Theme.MenuItemBackClr;
            this.btnPasswordValue.ActivedBackColor = SOLVIZA.Resources.ThemesManager.Theme.MenuActiveBackClr;
            // 
            // btnIgnore
            // 
            this.btnIgnore.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnIgnore.Location = new System.Drawing.Point(0, 720);
            this.btnIgnore.Name = "btnIgnore";
            this.btnIgnore.Round = false;
            this.btnIgnore.Size = new System.Drawing.Size(480, 80);
            this.btnIgnore.TabIndex = 5;
            this.btnIgnore.TextHeight = 55;
            this.btnIgnore.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageAboveText;
            this.btnIgnore.TransParent = false;
            this.btnIgnore.Tapped += new System.EventHandler(this.btnIgnore_Tapped);
            this.btnIgnore.BackColor = SOLVIZA.Resources.ThemesManager.Theme.MenuItemBackClr;
            this.btnIgnore.ActivedBackColor = SOLVIZA.Resources.ThemesManager.Theme.MenuActiveBackClr;
            // 
            // AuthorizationExpirationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblCode);
            this.Controls.Add(this.lblCodeValue);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.btnPasswordValue);
            this.Controls.Add(this.btnIgnore);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MaturePasswordForm";
            this.ResumeLayout(false);

        }


        /// <summary>
        ///     check unauthorized password expire
        /// </summary>
        private bool IsExpire = false;

        /// <summary>
        /// Both stay empty until InitCodeAndPassword sets them and are read later by
        /// btnPasswordValue_Tapped.
        /// </summary>
        private string codeString = string.Empty;
        private string correctPassword = string.Empty;

        /// <summary>
        /// </summary>
        /// <param name="isExpire"></param>
        public AuthorizationExpirationForm(bool isExpire)
        {
            InitializeComponent();
            // With None, tapping a title-bar button cannot close the dialog by itself; the buttons
            // are also hidden below.
            this.titleBar.LeftButton.DialogResult = DialogResult.None;
            this.titleBar.RightButton.DialogResult = DialogResult.None;

            this.titleBar.LeftButton.Visible = false;
            this.titleBar.RightButton.Visible = false;
            // Home (the key, or BackToHome/BackToMain from above) is taken here and does nothing.
            this.InterceptHomeKey = true;

            this.IsExpire = isExpire;

            // Must follow InitializeComponent, because it writes to the controls created there.
            InitCodeAndPassword(this.IsExpire);
            this.StatusBarVisible = false;
        }

        private bool InitCodeAndPassword(bool isExpire)
        {
            // Ignore is only offered in the reminder stage; once expired, a correct password is
            // the way out of the prompt.
            this.btnIgnore.Visible = !isExpire;
            btnIgnore.LocalizableTextKeyword = StringsManager.GetString("Expire_Ignore");
            this.titleBar.Title = StringsManager.GetString("Expire_ExpireReminding");
            this.lblCode.Text = StringsManager.GetString("Expire_code");

            this.lblPassword.Text = StringsManager.GetString("Expire_AuthorizationWithColon");

            // The code depends on the expiry flag, serial number and model, and the expected
            // password is derived from that code, so this order is required.
            this.codeString =
                AuthorizationExpirationManager.Entity.GetIDCode(isExpire, SOLVIZAHost.SerialNumber,
                    SOLVIZAHost.Model);
            this.correctPassword = AuthorizationExpirationManager.Entity.GetAuthorizationCode(this.codeString);

            this.lblCodeValue.Text = this.codeString;

            if (isExpire)
            {
                this.lblMessage.Text = StringsManager.GetString("Expire_MessageExpire");
            }
            else
            {
                string msg = StringsManager.GetString("Expire_MessageReminding");
                // The reminder text is a format string whose placeholder is filled with
                // MinUnauthorizedToPrompt.
                this.lblMessage.Text =
                    string.Format(msg, AuthorizationExpirationManager.Entity.MinUnauthorizedToPrompt);
            }

            return true;
        }

        /// <summary>
        ///     Neither the Enter nor the Escape key closes the prompt (ucForm's would give OK or Cancel).
        /// </summary>
        protected override void FormEnterTapped()
        {
        }

        protected override void FormEscapeTapped()
        {
        }

        /// <summary>
        ///     when ignore button is pressed, close the password form with a cancel result.
        /// </summary>
        private void btnIgnore_Tapped(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown modally closes it, and the caller receives
            // Cancel.
            this.DialogResult = DialogResult.Cancel;
        }


        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPasswordValue_Tapped(object sender, EventArgs e)
        {
            // Two entries are accepted: the derived authorization code, or the boot-up password
            // with the ID code text appended directly after it.
            string[] RightPWDs = { this.correctPassword, AuthorityManager.BootUpPassword + this.codeString};
            // The numeric box checks entries with AuthorityManager.ComparePassword against these
            // values, and the using block disposes the box once its dialog returns.
            using (NewNumericBox numericBox = new NewNumericBox(new PasswordCompareHandle(AuthorityManager.ComparePassword),
                   null, 18, RightPWDs))
            {
                numericBox.Title = StringsManager.GetString("Expire_Authorization");
                numericBox.setTextBoxStyle(SOLVIZA.Windows.Forms.TextStyle.Normal);
                // Only an OK from the box closes this form; any other result leaves the prompt
                // open so the user can try again.
                if (numericBox.ShowDialog() == DialogResult.OK)
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

    }

}
