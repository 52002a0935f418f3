/*
 * A panel with a text box above an on-screen keypad. Each key pressed is passed, with the current
 * text and selection, to SDCTextEditBoxIsInputValidEvent and is inserted only when the handler
 * returns true. The keypad's Enter key raises SDCTextEditBoxOnPadEnter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.Resources.Themes;
using SOLVIZA.Windows.Forms;
using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCTextEditBox : ucPanel
    {
        private ucKeypad keyPad = null;
        public ucKeypad ucKeyPadNew1
        {
            get
            {
                return keyPad;
            }
            set
            {
                keyPad = value;
            }
        }
        private SDCTextBox textBox = null;
        public SDCTextBox editBox
        {
            get
            {
                return textBox;
            }
            set
            {
                textBox = value;
            }
        }
        #region Event Handler Collection
        public event SDCTextEditBoxIsInputValidEventHandler SDCTextEditBoxIsInputValidEvent = null;
        #endregion
        #region 事件声明
        public EventHandler SDCTextEditBoxOnPadEnter = null;
        #endregion

        public SDCTextEditBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.ucKeyPadNew1 = new SOLVIZA.Windows.Forms.ucKeypad();
            this.editBox = new SDCTextBox();
            this.SuspendLayout();
            // 
            // ucKeyPadNew1
            // 
            this.ucKeyPadNew1.IsChinese = false;
            this.ucKeyPadNew1.IsSupportLanguageChange = false;
            this.ucKeyPadNew1.Location = new System.Drawing.Point(0, 270);
            this.ucKeyPadNew1.Size = new System.Drawing.Size(480, 350);
            this.ucKeyPadNew1.TabIndex = 0;
            this.ucKeyPadNew1.OnFullKeyboardClick += new SOLVIZA.Windows.Forms.OnFullKeyboardClickEventHander(this.KeyPad_Click);
            this.ucKeyPadNew1.OnKeyboardEnter += new SOLVIZA.Windows.Forms.OnKeyboardEnterEventHander(this.KeyPad_Enter);
            // 
            // editBox
            // 
            this.editBox.InputIndex = -1;
            this.editBox.Location = new System.Drawing.Point(10, 30);
            this.editBox.MaxLength = 20;
            this.editBox.Size = new System.Drawing.Size(460, 80);
            this.editBox.TabIndex = 0;
            this.editBox.TabStop = true;
            this.editBox.BoxStyle = SOLVIZA.Windows.Forms.BoxStyle.Square;
            
            // 
            // SDCTextEditBox
            // 
            this.AutoScroll = false;
            this.Size = new System.Drawing.Size(480, 620);
            this.Controls.Add(this.ucKeyPadNew1);
            this.Controls.Add(this.editBox);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raised with this panel as sender and null event args; nothing happens if no handler is
        /// set.
        /// </summary>
        protected virtual void KeyPad_Enter()
        {
            if (SDCTextEditBoxOnPadEnter != null)
            {
                SDCTextEditBoxOnPadEnter(this, null);
            }
        }

        /// <summary>
        /// With no validation handler attached, no key is ever inserted into the text box.
        /// </summary>
        protected virtual void KeyPad_Click(char key)
        {
            if (this.SDCTextEditBoxIsInputValidEvent != null)
            {
                if (this.SDCTextEditBoxIsInputValidEvent(key, this.editBox.Text, this.editBox.TextSelected))
                {
                    this.editBox.InputChar(key.ToString());
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removing a newly created delegate detaches the original one, because delegates
            // compare equal by target and method.
            this.ucKeyPadNew1.OnFullKeyboardClick -= new SOLVIZA.Windows.Forms.OnFullKeyboardClickEventHander(this.KeyPad_Click);
            this.ucKeyPadNew1.OnKeyboardEnter -= new SOLVIZA.Windows.Forms.OnKeyboardEnterEventHander(this.KeyPad_Enter);

            // Drops every validation subscriber so the handlers are no longer referenced.
            SDCTextEditBoxIsInputValidEvent = null;

            base.Dispose(disposing);
        }
    }
}
