/*
 * Shows a number in a large tappable label next to a Fetch button and lets the user edit it.
 * Tapping the label opens a NewNumericBox dialog seeded with the current Value and Title. An
 * accepted, non-NaN entry is written back as fixed-point text and announced through
 * OnNumericBoxPadEnterEvent. The Fetch button only forwards its tap to OnBtnFetchTapped, so the
 * caller does the fetching and assigns Value. The label text is the only place the number is kept,
 * so Value is formatted on write and parsed on read, and Mode picks one of four fixed layouts.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components.Components
{
    public class ucFetchNumericSmallBox : ucUserControl
    {
        #region Windows Form Designer generated code
        //Overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components = null;
        private ucButton btnFetch;
        /// <summary>
        /// Public, so callers can style or read the display directly; it holds the number only as
        /// formatted text.
        /// </summary>
        public ucLabel ucTextBox;
        /// <summary>
        /// Backing store for Title; this control only passes it to the edit dialog and never draws
        /// it.
        /// </summary>
        private string fm;

        private void InitializeComponent()
        {
            this.btnFetch = new SOLVIZA.Windows.Forms.ucButton();
            this.ucTextBox = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // btnFetch
            // 
            this.btnFetch.LocalizableTextKeyword = "HART_Fetch";
            this.btnFetch.Location = new System.Drawing.Point(350, 10);
            this.btnFetch.Name = "btnFetch";
            this.btnFetch.Size = new System.Drawing.Size(120, 90);
            this.btnFetch.TabIndex = 1;
            this.btnFetch.Text = "HART_Fetch";
            this.btnFetch.Tapped += new System.EventHandler(this.btnFetch_Tapped);
            // 
            // ucTextBox
            // 
            this.ucTextBox.DashBorder = false;
            this.ucTextBox.Location = new System.Drawing.Point(10, 10);
            this.ucTextBox.Name = "ucTextBox";
            this.ucTextBox.Size = new System.Drawing.Size(330, 90);
            this.ucTextBox.TabIndex = 2;
            this.ucTextBox.Border = true;
            this.ucTextBox.Font = new System.Drawing.Font("Arial", 32, FontStyle.Bold);
            this.ucTextBox.ForeColor = Color.White;
            // 
            // ucFetchNumericSmallBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.btnFetch);
            this.Controls.Add(this.ucTextBox);
            this.Name = "ucFetchNumericSmallBox";
            this.Size = new System.Drawing.Size(480, 110);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Raised after an accepted edit with the value read back from the label, so it is already
        /// rounded to the displayed decimals.
        /// </summary>
        public delegate void OnNumericBoxPadEnterEventHandler(double value);
        public event OnNumericBoxPadEnterEventHandler OnNumericBoxPadEnterEvent = null;

        /// <summary>
        /// Raised when the Fetch button is tapped; the sender passed on is the button, not this
        /// control.
        /// </summary>
        public event EventHandler OnBtnFetchTapped = null;

        public string Title
        {
            get { return this.fm; }
            set { this.fm = value; }
        }

        /// <summary>
        /// Only 5 selects five decimals; any other value, such as 2 or 6, formats with four.
        /// </summary>
        public int Decimals = 4;

        public double Value
        {
            get
            {
                double output = double.NaN;
                // The out argument is always assigned by TryParse, so its result replaces the NaN
                // start value; the success flag it returns is not checked.
                TextConverter.TryParse(this.ucTextBox.Text, out output);
                return output;
            }
            set
            {
                // Example: 2.718281 becomes "2.71828" with Decimals 5 and "2.7183" otherwise; NaN
                // and infinities clear the label instead.
                if (Decimals == 5)
                    this.ucTextBox.Text = double.IsNaN(value) == true || double.IsInfinity(value) == true ? string.Empty : value.ToString("F5");
                else
                    this.ucTextBox.Text = double.IsNaN(value) == true || double.IsInfinity(value) == true ? string.Empty : value.ToString("F4");
            }
        }

        /// <summary>
        /// Starts at 0, which matches the layout built by InitializeComponent, so assigning 0 to a
        /// new control changes nothing.
        /// </summary>
        private int _mode = 0;

        public int Mode
        {
            get { return this._mode; }
            set
            {
                // Setting the same value skips the relayout; values outside 0 to 3 are stored but
                // leave the current layout as it is.
                if (value != this._mode)
                {
                    this.SuspendLayout();

                    this._mode = value;
                    switch (this._mode)
                    {
                        // Mode 0: a 330-wide label beside the 120-wide button, in a control 110
                        // high.
                        case 0:  //Normal Mode  Size is setted according to PM
                            this.ucTextBox.Size = new Size(330, 90);
                            this.ucTextBox.Location = new Point(10, 10);
                            this.btnFetch.Size = new Size(120, 90);
                            this.btnFetch.Location = new Point(350, 10);
                            this.btnFetch.Visible = true;

                            this.Size = new System.Drawing.Size(480, 110);
                            break;
                        // Mode 1: the button is hidden and the label widened to 460 so that it
                        // fills the row.
                        case 1:  //Single Row Mode
                            this.ucTextBox.Size = new Size(460, 90);
                            this.ucTextBox.Location = new Point(10, 10);
                            this.btnFetch.Size = new Size(120, 90);
                            this.btnFetch.Location = new Point(350, 10);
                            this.btnFetch.Visible = false;

                            this.Size = new System.Drawing.Size(480, 110);
                            break;
                        // Mode 2: both children shrink to 50 high at y 5, giving a control 60
                        // high.
                        case 2:  //Single Row Small Mode
                            this.ucTextBox.Size = new Size(330, 50);
                            this.ucTextBox.Location = new Point(10, 5);
                            this.btnFetch.Size = new Size(120, 50);
                            this.btnFetch.Location = new Point(350, 5);
                            this.btnFetch.Visible = true;

                            this.Size = new System.Drawing.Size(480, 60);
                            break;
                        // Mode 3: like mode 1 but 70 high, giving a control 90 high.
                        case 3:  //Single Row Small
                            this.ucTextBox.Size = new Size(460, 70);
                            this.ucTextBox.Location = new Point(10, 10);
                            this.btnFetch.Size = new Size(120, 70);
                            this.btnFetch.Location = new Point(350, 10);
                            this.btnFetch.Visible = false;

                            this.Size = new System.Drawing.Size(480, 90);
                            break;
                        default:
                            break;
                    }
                    this.ResumeLayout();
                }
            }
        }

        public string ValueText
        {
            get
            {
                return this.ucTextBox.Text;
            }
        }

        public ucFetchNumericSmallBox()
        {
            //This call is required by the Windows Form Designer.
            this.InitializeComponent();

            //Add any constructor code after InitializeComponent call
            this.SuspendLayout();
            // The theme colour applies to this control; the label keeps the white foreground set
            // in InitializeComponent.
            this.ForeColor = ThemesManager.Theme.MsgBoxForeClr;
            this.btnFetch.Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
            this.btnFetch.Round = true;
            // Tapping the label, not the button, is what opens the numeric editor.
            this.ucTextBox.Tapped += ucTextBox_Tapped;
            this.ResumeLayout();
        }

        public void SetbtnFetchBackColor(Color color)
        {
            this.btnFetch.BackColor = color;
        }

        /// <summary>
        /// Only the children's heights are meant to change, but locations and the control's own
        /// size stay as they are, and the label width is reset to 330, which undoes the 460 width
        /// of modes 1 and 3.
        /// </summary>
        public void SetFetchNumericSmallBoxHeight(int height)
        {
            this.btnFetch.Size = new Size(120, height);
            this.ucTextBox.Size = new Size(330, height);
        }

        public void SetTextBoxBackColor(Color color)
        {
            this.ucTextBox.BackColor = color;
        }

        private void ucTextBox_Tapped(object sender, EventArgs e)
        {
            // The dialog is modal and is disposed when the using block ends, whatever result it
            // returns.
            using (NewNumericBox numBox = new NewNumericBox())
            {
                numBox.Value = this.Value;
                numBox.Title = this.Title;
                if (numBox.ShowDialog() == DialogResult.OK)
                {
                    // A NaN result is rejected with an error sound and leaves the current value
                    // untouched.
                    if (double.IsNaN(numBox.Value))
                    {
                        Sound.Error();
                        return;
                    }

                    // Assigning first and then reading this.Value back makes the event carry the
                    // formatted value: an entry of 1.234567 is shown as "1.2346" and the event
                    // gets that text parsed.
                    this.Value = numBox.Value;
                    if (this.OnNumericBoxPadEnterEvent != null)
                    {
                        this.OnNumericBoxPadEnterEvent(this.Value);
                    }
                }
            }
        }

        private void btnFetch_Tapped(object sender, EventArgs e)
        {
            if (this.OnBtnFetchTapped != null)
            {
                this.OnBtnFetchTapped(sender, e);
            }
        }

        public override void SetSelectedFeatures(int row, int column)
        {
            // Post-increment hands the base control the row it was given and the Fetch button the
            // next row, in the same column.
            base.SetSelectedFeatures(row++, column);
            this.btnFetch.SetSelectedFeatures(row++, column);
        }

        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            // Key-up handling is left wholly to the label.
            return this.ucTextBox.ProcessKeyUp(e);
        }
    }
}
