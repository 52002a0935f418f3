/*
 * Combines a large text box with a scientific numeric keypad below it on a fixed-size panel. Each
 * keypad press is passed to SDCNumericEditBoxIsInputValidEvent together with the current text and
 * selection state. The character is inserted only when a handler is attached and returns true, so
 * with no subscriber the keypad types nothing. A pad Enter is forwarded to
 * SDCNumericEditBoxOnPadEnter when that handler is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.SDCControls.Forms
{
    public delegate bool SDCNumericEditBoxIsInputValidEventHandler(string inputValue, Keys key, string editBoxText, bool isEditBoxTextSelected);

    public class SDCNumericEditBox : ucPanel
    {
        private ucNumericKeyPad numericKeyPad;
        private SDCTextBox editTextBox;

        public ucNumericKeyPad ucNumericKeyPadNew1
        {
            get { return this.numericKeyPad; }
            set { numericKeyPad = value; }
        }

        public SDCTextBox editBox
        {
            get { return this.editTextBox; }
            set { this.editTextBox = value; }
        }

        public event SDCNumericEditBoxIsInputValidEventHandler SDCNumericEditBoxIsInputValidEvent = null;
        public EventHandler SDCNumericEditBoxOnPadEnter = null;

        public SDCNumericEditBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ucNumericKeyPadNew1 = new ucNumericKeyPad();
            editBox = new SDCTextBox();
            SuspendLayout();
            // 
            // ucNumericKeyPadNew1
            // 
            ucNumericKeyPadNew1.IsScientificNum = true;
            ucNumericKeyPadNew1.Location = new System.Drawing.Point(0, 270);
            ucNumericKeyPadNew1.Name = "ucNumericKeyPadNew1";
            ucNumericKeyPadNew1.Size = new System.Drawing.Size(480, 350);
            ucNumericKeyPadNew1.TabIndex = 1;
            ucNumericKeyPadNew1.OnPadKeyPressed += new OnKeyboardClickEventHander(NumericPad_Click);
            ucNumericKeyPadNew1.OnPadEnter += new OnPadEnterEventHandler(NumericPad_Enter);
            // 
            // editBox
            // 
            editBox.InputIndex = -1;
            editBox.Location = new System.Drawing.Point(20, 0);
            editBox.MaxLength = 20;
            editBox.Size = new System.Drawing.Size(442, 160);
            editBox.TabIndex = 0;
            editBox.TabStop = true;
            editBox.Font = new Font("Arial", 60f);
            editBox.BoxStyle = BoxStyle.Line;
            this.Size = new System.Drawing.Size(480, 620);
            this.AutoScroll = false;
            Controls.Add(ucNumericKeyPadNew1);
            Controls.Add(editBox);
            ResumeLayout(false);
        }

        protected virtual void NumericPad_Enter(object sender, EventArgs e)
        {
            if (SDCNumericEditBoxOnPadEnter != null)
            {
                SDCNumericEditBoxOnPadEnter.Invoke(sender, e);
            }
        }

        protected virtual void NumericPad_Click(string value, Keys key)
        {
            if (SDCNumericEditBoxIsInputValidEvent != null)
            {
                // The handler gets the key, the current text and the selection state, so it can
                // check the text that would result before the character is inserted.
                if (SDCNumericEditBoxIsInputValidEvent(value, key, editBox.Text, editBox.TextSelected) == true)
                {
                    editBox.InputChar(value);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing the event before base disposal drops the references this control holds to
            // its subscribers.
            SDCNumericEditBoxIsInputValidEvent = null;
            base.Dispose(disposing);
        }
    }
}
