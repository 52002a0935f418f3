/*
 * Edits an IPv4 address as four separately selectable groups, drawn in equal quarters of the
 * control. ipAddressList holds each group's digits, ipSelectedIndex the active group and
 * currentSelectChar the active digit within it. The CurrentSelectedAs mode decides what a digit
 * key does: All replaces the whole group, Single appends to it, and SingleEdit overwrites the
 * digit picked by a tap. ProcessKeyUp translates keys and routes digits to the SelectedAddressText
 * setter or SelectedCurrentCharChange. These and the group-moving methods update state and call
 * Refresh, and DrawIPAddress paints the result off-screen. OnMouseDown finds the tapped group and
 * digit with the same column geometry DrawIPAddress uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Resources;
using System.Net;

namespace SOLVIZA.Windows.Forms
{
    public class ucIPAddressTextBox : ucTextBox
    {
        /// <summary>
        /// Theme colours are read once, when the control is constructed.
        /// </summary>
        private Color borderColor = ThemesManager.Theme.InfoTextClr;

        private Color selectedBackColor = ThemesManager.Theme.IPTextBoxSelectedBackColor;

        private Color selectedForeColor = ThemesManager.Theme.IPTextBoxSelectedForeColor;

        private Color unSelectedForeColor = ThemesManager.Theme.IPTextBoxUnSelectedForeColor;

        /// <summary>
        /// Index of the active group, kept within 0 to 3 by the methods that change it.
        /// </summary>
        int ipSelectedIndex = 0;
        /// <summary>
        /// Index of the active digit within the group, normally 0 to 2.
        /// </summary>
        int currentSelectChar = 0;
     
        CurrentSelectedAs _currentSelectedIsAllOrEdit = CurrentSelectedAs.All;

        /// <summary>
        /// One builder per group, each starting as "0"; the code below caps values above 255 at
        /// "255".
        /// </summary>
        StringBuilder[] ipAddressList = 
        { 
            new StringBuilder("0"), 
            new StringBuilder("0"),
            new StringBuilder("0"),
            new StringBuilder("0") 
        };

        public ucIPAddressTextBox()
        {
            this.BackColor = ThemesManager.Theme.IPTextBoxBackClr;
            this.ForeColor = ThemesManager.Theme.IPTextBoxForeClr;
            this.ForeColor = ThemesManager.Theme.BackColor;

            this.Font = new Font("Lucida Sans Unicode", 24, FontStyle.Regular);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.ipAddressList != null)
                {
                    Array.Clear(ipAddressList, 0, ipAddressList.Length);
                    ipAddressList = null;
                }
            }
            base.Dispose(disposing);
        }

        public int CurrentSelectChar
        {
            get { return currentSelectChar; }
            // Clamps to 0 to 2, the digit positions of a three-digit group; a negative result from
            // the length arithmetic in the SelectedAddressText setter becomes 0.
            private set
            {
                if (value < 0)
                    value = 0;
                else if (value > 2)
                    value = 2;

                currentSelectChar = value;
            }
        }

        public CurrentSelectedAs CurrentSelectedIsAllOrEdit
        {
            get { return _currentSelectedIsAllOrEdit; }
            private set { _currentSelectedIsAllOrEdit = value; }
        }

        public string IPAddressText
        {
            // Groups above 255 are rewritten to "255" in the stored value while reading, so this
            // getter also changes state. Each group is written without leading zeros, as "092"
            // reads 92. int.Parse throws if a group holds non-digits.
            get
            {
                StringBuilder ip = new StringBuilder();
                for (int i = 0; i < ipAddressList.Length; i++)
                {
                    if (int.Parse((ipAddressList[i]).ToString()) > 255)
                    {
                        ipAddressList[i].Length = 0;
                        ipAddressList[i].Append("255");
                    }
                    ip.Append(int.Parse((ipAddressList[i]).ToString()));
                    if (i < ipAddressList.Length - 1)
                        ip.Append(".");
                }
                return ip.ToString();
            }
            set
            {
                // Accepts only a string of exactly four dot-separated parts; anything else,
                // including null or empty, leaves the address unchanged. Each part is stored as
                // written, leading zeros included, unless it parses above 255, in which case it
                // becomes "255". int.Parse throws on a non-numeric part after earlier groups have
                // already been overwritten.
                if (!string.IsNullOrEmpty(value))
                {
                    string[] texts = value.Split('.');
                    if (texts != null && texts.Length == 4)
                    {
                        for (int i = 0; i < ipAddressList.Length && i < texts.Length; i++)
                        {
                            ipAddressList[i].Length = 0;

                            if (int.Parse(texts[i]) > 255)
                            {
                                texts[i] = "255";
                            }

                            ipAddressList[i].Append(texts[i]);
                        }
                    }
                }
            }
        }

        public string SelectedAddressText
        {
            get
            {
                // Falls back to "0" if the index is out of range.
                if (ipSelectedIndex >= 0 && ipSelectedIndex < ipAddressList.Length)
                    return (ipAddressList[ipSelectedIndex]).ToString();
                return "0";
            }
            set
            {
                // Coming from All mode, the group is reset to "0" and editing starts at its first
                // digit, so the typed digit replaces the old value instead of extending it.
                if (_currentSelectedIsAllOrEdit == CurrentSelectedAs.All)
                {
                    _currentSelectedIsAllOrEdit = CurrentSelectedAs.Single;
                    currentSelectChar = 0;
                    ipAddressList[ipSelectedIndex] = new StringBuilder("0");

                }
                if (ipSelectedIndex >= 0 && ipSelectedIndex < ipAddressList.Length)
                {
                    int length = ipAddressList[ipSelectedIndex].Length;
                    ipAddressList[ipSelectedIndex].Length = 0;
                    int num = 0;
                    // A value that cannot be parsed counts as 0.
                    try
                    {
                        num = int.Parse(value);
                    }
                    catch
                    { 

                    }
                    if (num < 0)
                        num = 0;
                    else if (num > 255)
                    {
                        // Above 255 the group becomes "255" and returns to All mode, so the next
                        // digit starts the group afresh.
                        num = 255;
                        ipAddressList[ipSelectedIndex].Append(num);

                        CurrentSelectedIsAllOrEdit = CurrentSelectedAs.All;
                    }
                    else
                    {
                        // Appending the parsed number drops leading zeros: typing 0 into a group
                        // holding "0" gives "00", which is stored as "0".
                        ipAddressList[ipSelectedIndex].Append(num);

                        // The digit index moves by the change in length: typing 1, 9, 2 into a
                        // freshly selected group gives "1" at index 0, "19" at index 1, then "192"
                        // at index 2.
                        CurrentSelectChar = CurrentSelectChar + ipAddressList[ipSelectedIndex].Length - length;
                    }
                    this.Refresh();
                }
            }
        }

        public System.Net.IPAddress IPAddress
        {
            get
            {
                // IPAddress.Parse reads the text from IPAddressText, so groups over 255 are capped
                // first.
                return System.Net.IPAddress.Parse(IPAddressText);
            }
            set
            {
                // An address whose text is not four dot-separated parts, such as a typical IPv6
                // one, is ignored by the IPAddressText setter; a null value throws at ToString.
                IPAddressText = value.ToString();
                this.Refresh();                
            }
        }

        /// <summary>
        /// Tells the Windows Forms designer not to write IPAddress into generated code.
        /// </summary>
        private Boolean ShouldSerializeIPAddress()
        {
            return false;
        }
        /// <summary>
        /// Moves to the next group and selects it whole, wrapping from group 3 back to group 0.
        /// </summary>
        public void SetAutoNextIPAddressSelected()
        {
            ipSelectedIndex++;
            CurrentSelectChar = 0;
            _currentSelectedIsAllOrEdit = CurrentSelectedAs.All;
            if (ipSelectedIndex > 3 || ipSelectedIndex <= 0)
                ipSelectedIndex = 0;
            this.Refresh();
        }
        /// <summary>
        /// Moves back one group and selects it whole; from group 1 or group 0 it lands on group 0
        /// and does not wrap to group 3.
        /// </summary>
        public void SetAutoPrevIPAddressSelected()
        {
            ipSelectedIndex--;
            CurrentSelectChar = 0;
            _currentSelectedIsAllOrEdit = CurrentSelectedAs.All;
            if (ipSelectedIndex > 3 || ipSelectedIndex <= 0)
                ipSelectedIndex = 0;
            this.Refresh();
        }
        /// <summary>
        /// Overwrites the digit at currentSelectChar with num; the index must point at an existing
        /// digit for Remove to succeed, and Remove and Insert change the group's builder in place.
        /// A result above 255 sets "255" in All mode, so "192" edited at index 0 with 3 gives "392"
        /// and becomes "255". Otherwise an edit at index 2 moves to the next group. At index 0 or
        /// 1, the index advances if another digit follows; if none does, the mode becomes Single so
        /// the next key appends, as when "25" edited at index 1 with 9 gives "29".
        /// </summary>
        public void SelectedCurrentCharChange(string num)
        {
            StringBuilder ipCharList = ipAddressList[ipSelectedIndex].Remove(currentSelectChar,1);
            ipCharList = ipCharList.Insert(currentSelectChar, num);
            int temp = int.Parse(ipCharList.ToString());
            if (temp > 255)
            {
                ipAddressList[ipSelectedIndex] = new StringBuilder("255");
                CurrentSelectedIsAllOrEdit = CurrentSelectedAs.All;
            }
            else
            {
                ipAddressList[ipSelectedIndex] = ipCharList;
                if (currentSelectChar + 1 > 2)
                {
                    SetAutoNextIPAddressSelected();
                }
                else
                {
                    if (ipAddressList[ipSelectedIndex].Length < currentSelectChar + 2)
                    {
                        CurrentSelectedIsAllOrEdit = CurrentSelectedAs.Single;
                    }
                    else
                    {
                        currentSelectChar++;
                    }
                }
            }
            this.Refresh();
        }
        private void DrawIPAddress(Graphics g)
        {
            // Paints off-screen and copies the bitmap with one DrawImage; text is measured with
            // the target Graphics g but drawn into the bitmap.
            Bitmap bitmap = new Bitmap(Width, Height);
            Graphics gImg = Graphics.FromImage(bitmap);

            gImg.Clear(this.BackColor);

            Pen pen = new Pen(borderColor, 1.0f);
            gImg.DrawRectangle(pen, 0, 0, bitmap.Width - 1, bitmap.Height - 1);

            Brush dotBrush = new SolidBrush(ForeColor);
            for (int i = 0; i < 3; i++)
            {
                // Dots sit at the three column boundaries, 2 by 2 pixels at mid-height: a
                // 400-pixel-wide control puts them around x = 100, 200 and 300.
                gImg.FillRectangle(dotBrush, (int)((i + 1) * (Width / 4.0f) - 1), Height / 2 - 1, 2, 2);
            }

            Brush selBackBrush = new SolidBrush(selectedBackColor);
            Brush textBrush = new SolidBrush(unSelectedForeColor);

            for (int i = 0; i < 4; i++)
            {
                string value = (ipAddressList[i]).ToString();

                SizeF sizeValue = g.MeasureString(value, Font);
                // All groups share one baseline, centred from the height of the whole address
                // text; reading IPAddressText here also caps stored groups above 255.
                float positionY = ((Height - g.MeasureString(this.IPAddressText, Font).Height) / 2);
                // Each group is centred in its quarter: with Width 400, a group 60 pixels wide in
                // column 1 starts at 100 + (100 - 60) / 2 = 120.
                float positionX = i * (Width / 4.0f) + ((Width / 4.0f - sizeValue.Width) / 2);

                if (i == ipSelectedIndex)
                {
                    if (_currentSelectedIsAllOrEdit != CurrentSelectedAs.All)
                    {
                        if (currentSelectChar < ipAddressList[i].Length)
                        {
                            // Digits are treated as equal width: in the example above, digit 1 of
                            // "192" highlights a 20-pixel cell starting at x = 140.
                            int selX = (int)(positionX + sizeValue.Width * currentSelectChar / value.Length);

                            gImg.FillRectangle(selBackBrush, new Rectangle(selX, (int)positionY,
                                (int)sizeValue.Width / value.Length, (int)sizeValue.Height));
                            gImg.DrawString(value, Font, textBrush, positionX, positionY);
                            Brush selTextBrush = new SolidBrush(selectedForeColor);
                            gImg.DrawString((new StringBuilder().Append(value[currentSelectChar])).ToString(),
                                Font,
                                selTextBrush,
                                selX, positionY);
                            selTextBrush.Dispose();
                        }
                        else
                        {
                            // When the index is past the last digit, a block one digit wide is
                            // drawn just after the text to mark where the next digit goes.
                            int selX = (int)(positionX + sizeValue.Width);

                            gImg.FillRectangle(selBackBrush, new Rectangle(selX, (int)positionY,
                                (int)sizeValue.Width / value.Length, (int)sizeValue.Height));
                            gImg.DrawString(value, Font, textBrush, positionX, positionY);
                        }
                    }
                    else
                    {
                        // In All mode the whole group is highlighted and drawn in the selected
                        // colour.
                        int selX = (int)positionX;
                        Brush selTextBrush = new SolidBrush(selectedForeColor);
                        gImg.FillRectangle(selBackBrush, new Rectangle(selX, (int)positionY,
                                (int)(sizeValue.Width),
                                (int)sizeValue.Height));
                        gImg.DrawString(value, Font, selTextBrush, positionX, positionY);

                        selTextBrush.Dispose();
                    }
                }
                else
                {
                    gImg.DrawString(value, Font, textBrush, positionX, positionY);
                }
            }

            g.DrawImage(bitmap, 0, 0);

            gImg.Dispose();
            bitmap.Dispose();

            pen.Dispose();
            dotBrush.Dispose();

            selBackBrush.Dispose();
            textBrush.Dispose();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                // Any tap on an enabled, unlocked control enters SingleEdit; group and digit
                // change only when a digit cell is hit, and otherwise the previous selection
                // stays.
                _currentSelectedIsAllOrEdit = CurrentSelectedAs.SingleEdit;
                Graphics g = this.CreateGraphics();
                for (int i = 0; i < 4; i++)
                {
                    // The comparisons are strict, so a tap exactly on a column or digit boundary
                    // selects nothing.
                    if (e.X > i * (Width / 4.0f) && e.X < (i + 1) * (Width / 4.0f))
                    {
                        SizeF sizeValue = g.MeasureString((ipAddressList[i]).ToString(), Font);
                        float positionX = i * (Width / 4.0f) + ((Width / 4.0f - sizeValue.Width) / 2);

                        for (int j = 0; j < ipAddressList[i].Length; j++)
                        {
                            if (e.X > positionX + j * sizeValue.Width / ipAddressList[i].Length
                                && e.X < positionX + (j + 1) * sizeValue.Width / ipAddressList[i].Length)
                            {
                                currentSelectChar = j;
                                ipSelectedIndex = i;
                                break;
                            }
                        }
                        break;
                    }
                }
                // Repaints at once through CreateGraphics instead of waiting for a paint message.
                DrawIPAddress(g);
                g.Dispose();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                Graphics g = this.CreateGraphics();
                for (int i = 0; i < 4; i++)
                {
                    if (e.X > i * (Width / 4.0f) && e.X < (i + 1) * (Width / 4.0f))
                    {
                        SizeF sizeValue = g.MeasureString((ipAddressList[i]).ToString(), Font);
                        float positionX = i * (Width / 4.0f) + ((Width / 4.0f - sizeValue.Width) / 2);

                        for (int j = 0; j < ipAddressList[i].Length; j++)
                        {
                            if (e.X > positionX + j * sizeValue.Width / ipAddressList[i].Length
                                && e.X < positionX + (j + 1) * sizeValue.Width / ipAddressList[i].Length)
                            {
                                // The touch sound plays only when the release lands on a digit
                                // cell; nothing else changes here.
                                Utils.TouchingSound();
                                break;
                            }
                        }
                        break;
                    }
                }
                g.Dispose();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawIPAddress(e.Graphics);
        }

        /// <summary>
        /// Overridden without calling the base, so clicks raise no Click event.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Maps digit keys to "0" to "9" using the contiguous Keys.D0 to Keys.D9 values, Decimal to
        /// "." and Add to "+/-"; any other key returns false with an empty string.
        /// </summary>
        bool TranslateKeyCode(Keys keyCode, out string str)
        {
            bool bResult = true;
            str = String.Empty;

            switch (keyCode)
            {
                case Keys.D0:
                case Keys.D1:
                case Keys.D2:
                case Keys.D3:
                case Keys.D4:
                case Keys.D5:
                case Keys.D6:
                case Keys.D7:
                case Keys.D8:
                case Keys.D9:
                    str = (char)((int)'0' + (int)keyCode - (int)Keys.D0) + "";
                    break;

                case Keys.Decimal: str = "."; break; // decimal
                case Keys.Add: str = "+/-"; break;

                default:
                    bResult = false;
                    break;
            }

            return bResult;
        }

        /// <summary>
        /// Returns whether the key was recognised, and Subtract is rejected at once. Only digit
        /// keys change the address; Decimal and Add are recognised but leave it unchanged.
        /// </summary>
        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            if (e.KeyCode == Keys.Subtract)
            {
                return false;
            }
            else
            {
                string keyText = String.Empty;
                bool bResult = TranslateKeyCode(e.KeyCode, out keyText);

                if (bResult)
                {
                    if (!String.IsNullOrEmpty(keyText))
                    {
                        Keys nextKey = e.KeyCode;

                        switch (nextKey)
                        {
                            case Keys.D0:
                            case Keys.D1:
                            case Keys.D2:
                            case Keys.D3:
                            case Keys.D4:
                            case Keys.D5:
                            case Keys.D6:
                            case Keys.D7:
                            case Keys.D8:
                            case Keys.D9:
                                int num = nextKey - Keys.D0;
                                // In All mode this digit starts the group over. In Single mode it
                                // is appended while the group has fewer than 3 digits and
                                // otherwise starts the group over. In SingleEdit mode it
                                // overwrites the selected digit.
                                if (_currentSelectedIsAllOrEdit != CurrentSelectedAs.All)
                                {
                                    if (_currentSelectedIsAllOrEdit != CurrentSelectedAs.SingleEdit)
                                    {
                                        if (SelectedAddressText.Length < 3)
                                        {
                                            SelectedAddressText += num;
                                            // The append may have capped the group at 255 and
                                            // returned to All mode, which skips the automatic
                                            // move; otherwise a third digit at index 2 moves to
                                            // the next group.
                                            if (_currentSelectedIsAllOrEdit != CurrentSelectedAs.All)
                                            {
                                                if (SelectedAddressText.Length == 3
                                                    && CurrentSelectChar == 2)
                                                    SetAutoNextIPAddressSelected();
                                            }
                                        }
                                        else
                                            SelectedAddressText = num.ToString();
                                    }
                                    else
                                    {
                                        SelectedCurrentCharChange(num.ToString());
                                    }
                                }
                                else
                                {
                                    SelectedAddressText = num.ToString();
                                }
                                break;
                        }
                    }

                    if (e.KeyCode == Keys.Right)
                        TextSelected = !TextSelected;
                }
                return bResult;
            }
        }

        public enum CurrentSelectedAs
        {
            Single,
            All,
            SingleEdit
        }
    }

    /// <summary>
    /// Key data carrying a raw virtual-key code and a modifier value; KeyCode casts VK to Keys.
    /// </summary>
    public class XKeyEventArgs : EventArgs
    {
        public static readonly XKeyEventArgs Empty = new XKeyEventArgs(0, 0);

        public static Boolean IsNullOrEmpty(XKeyEventArgs e)
        {
            // Compares by reference, so only the shared Empty instance counts as empty, not
            // another instance built with 0 and 0.
            return e == null || e == Empty;
        }

        public Keys KeyCode { get { return (Keys)VK; } }
        public int VK { get; private set; }
        public Boolean Handled { get; set; }
        public int Modifier { get; private set; }

        public XKeyEventArgs(int vk, int modifier)
        {
            this.VK = vk;
            this.Modifier = modifier;
        }
    }
}
