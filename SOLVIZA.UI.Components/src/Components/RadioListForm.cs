/*
 * Shows a list of options as radio buttons on a full-screen form, and closes it with
 * DialogResult.OK once an option is tapped. Options are plain strings, tagged with their array
 * position, or RadioListItem values, tagged with their Value. An optional Custom entry is tagged
 * int.MinValue and first asks for a number. Buttons are either stacked in the scrolling item panel
 * or, with paging on, spread over flip-tab pages of eight, where arrow keys at a page's first or
 * last slot flip the page. After the dialog closes, callers read SelectedIndex, IsCustomOption and
 * CustomValue.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using SOLVIZA.Core;

namespace SOLVIZA.UI.Components.Components
{
    public class RadioListForm : ucThreadForm
    {
        /// <summary>
        /// Pixel offsets for button layout: the left margin, the top margin and the vertical gap
        /// between 70-pixel-tall buttons, so slot n sits at Top 5 + n * 75.
        /// </summary>
        private const int mLeft = 5;
        private const int mTop = 5;
        private const int mSpace = 5;
        /// <summary>
        /// Eight buttons fill one page, as slots 0..7, with the last at Top 530 inside the
        /// 680-pixel tab control. Twelve pages cap the options at 96, and longer arrays are
        /// truncated before layout.
        /// </summary>
        private const int itemPerTabPage = 8;
        private const int maxTabPages = 12;

        /// <summary>
        /// The two shorter string overloads turn paging on only when there are more than eight
        /// options. With -1 as the selection, no button starts checked.
        /// </summary>
        public RadioListForm(string title, string[] options) : this(title, options, -1, false, (options.Length > itemPerTabPage)) { }
        public RadioListForm(string title, string[] options, int selIdx) : this(title, options, selIdx, false, (options.Length > itemPerTabPage)) { }
        /// <summary>
        /// Here the caller chooses paging, so false keeps even a long list in the single
        /// auto-scrolling panel.
        /// </summary>
        public RadioListForm(string title, string[] options, bool isSupportCustom, bool multiplePageDisplay) : this(title, options, -1, isSupportCustom, multiplePageDisplay) { }
        /// <summary>
        /// Shows or hides the title bar's Home button. Taps on it reach HomeButton_Tapped only on
        /// forms built from a string array, because only that constructor rewires the handler.
        /// </summary>
        public void DisplayHomeButton(bool enable)
        {
            ucTitleBar1.IsShowHome = enable;
        }
        /// <summary>
        /// Set by a constructor and read by ProcessKeyUp. Arrow keys flip pages only while it is
        /// true.
        /// </summary>
        private bool multiplePageDisplay = false;
        /// <summary>
        /// Created only in paged mode and null otherwise. ProcessKeyUp touches it only when
        /// multiplePageDisplay is true.
        /// </summary>
        private ucFlipTabControl _tabControl = null;

        public RadioListForm(string title, string[] options, int selIdx, bool isSupportCustom, bool multiplePageDisplay)
        {
            InitializeComponent();
            // Layout is suspended while buttons are added and resumed with false at the end. No
            // layout pass is forced, since every button is placed by an explicit Location.
            this.SuspendLayout();
            selectedIndex = selIdx;
            this.multiplePageDisplay = multiplePageDisplay;

            ucTitleBar1.Title = title;
            if (multiplePageDisplay)
            {
                int maxItems = maxTabPages * itemPerTabPage;
                // Truncates to 96 entries. With paging off, the array is kept whole.
                if (options.Length > maxItems) System.Array.Resize<string>(ref options, maxItems);
            }

            if (multiplePageDisplay)
            {
                CreateTabControls(options, selIdx, isSupportCustom);
            }
            else //1 page
            {
                int i = 0;
                foreach (string option in options)
                {
                    ucRadioButton rdbtn = CreateRadioButtons(option, string.Empty, i);
                    // Buttons are stacked by position, so option 3 lands at Top 5 + 3 * 75 = 230
                    // in itemPnl. The panel's AutoScroll lets a list taller than 680 pixels
                    // scroll.
                    rdbtn.Location = new Point(mLeft, mTop + i * (rdbtn.Height + mSpace));
                    // selIdx is compared with the array position, so -1 or an out-of-range value
                    // leaves every button unchecked.
                    if (i == selIdx) rdbtn.Checked = true;
                    rdbtn.SetSelectedFeatures(i);
                    i++;
                }
                if (isSupportCustom)
                {
                    // The Custom entry takes the next free slot after the options. Its
                    // int.MinValue tag is what btnItem_Click and IsCustomOption treat as the
                    // custom choice.
                    ucRadioButton btn = CreateRadioButtons("Custom", "", int.MinValue);
                    btn.Location = new Point(mLeft, mTop + i * (btn.Height + mSpace));
                    btn.SetSelectedFeatures(i);
                }
            }
            this.InterceptHomeKey = false;
            // Detaches the title bar's own btnHome_Tapped before attaching HomeButton_Tapped, so a
            // tap no longer runs the title bar's handler.
            ucTitleBar1.HomeButton.Tapped -= new EventHandler(ucTitleBar1.btnHome_Tapped);
            ucTitleBar1.HomeButton.Tapped += new EventHandler(this.HomeButton_Tapped);

            this.ResumeLayout(false);
        }
        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            // The form is disabled before ToMainHome runs, so it stops taking input while leaving
            // for the home screen.
            this.Enabled = false;
            this.ToMainHome();
        }



        /// <summary>
        /// Pairs display text and an optional localization keyword with the integer that becomes
        /// SelectedIndex when the item is tapped. The two-argument constructor leaves the keyword
        /// empty.
        /// </summary>
        public struct RadioListItem
        {
            public string OptionText;
            public string OptionTextLocalizableTextKeyWord;
            public int Value;
            public RadioListItem(string text, string textLocalizeableKeyWord, int value)
            {
                this.OptionText = text;
                this.OptionTextLocalizableTextKeyWord = textLocalizeableKeyWord;
                this.Value = value;
            }
            public RadioListItem(string text, int value)
            {
                this.OptionText = text;
                this.OptionTextLocalizableTextKeyWord = string.Empty;
                this.Value = value;
            }
        }
        public RadioListForm(string title, RadioListItem[] items) : this(title, items, -1, false) { }
        public RadioListForm(string title, RadioListItem[] items, int selIdx, bool isSupportCustom)
        {
            InitializeComponent();
            this.SuspendLayout();

            ucTitleBar1.Title = title;
            int i = 0;
            // Unlike the string overloads, paging here depends only on the count: more than eight
            // items switches to pages and truncates the list to 96.
            if (items.Length > itemPerTabPage) //multi-page
            {
                multiplePageDisplay = true;
                int maxItems = maxTabPages * itemPerTabPage;
                if (items.Length > maxItems) System.Array.Resize<RadioListItem>(ref items, maxItems);
            }

            if (multiplePageDisplay)
            {
                CreateTabControls(items, selIdx, isSupportCustom);
            }
            else ////1 page
            {
                // The checked button is matched on the item's position i. The button's tag, and so
                // SelectedIndex after a tap, is the item's Value.
                foreach (RadioListItem item in items)
                {
                    ucRadioButton rdbtn = CreateRadioButtons(item.OptionText, item.OptionTextLocalizableTextKeyWord, item.Value);
                    rdbtn.Location = new Point(mLeft, mTop + i * (rdbtn.Height + mSpace));
                    if (i == selIdx) rdbtn.Checked = true;
                    rdbtn.SetSelectedFeatures(i);
                    i++;
                }
                if (isSupportCustom) //show Custom button
                {
                    // Here the Custom label comes from the localized strings, while the paged path
                    // and the string overloads use the literal "Custom".
                    ucRadioButton btn = CreateRadioButtons(StringsManager.GetString("StepMode_Custom"), "", int.MinValue);
                    btn.Location = new Point(mLeft, mTop + i * (btn.Height + mSpace));
                    btn.SetSelectedFeatures(i);
                }
            }
            this.InterceptHomeKey = false;
            this.ResumeLayout(false);
        }

        #region create ucRadioButtons at ucPanel - for 1 page
        /// <summary>
        /// Builds one 470x70 radio button, named and tagged after bindValue, wires its tap to
        /// btnItem_Click and parents it to itemPnl. The caller sets the Location.
        /// </summary>
        private ucRadioButton CreateRadioButtons(string text, string localizableTextKeyword
                                                , int bindValue)
        {
            ucRadioButton rdbtn = new ucRadioButton
            {
                Image = null,
                BackColor = ThemesManager.Theme.RadioItemBackColor,
                Size = new Size(470, 70),
                LocalizableTextKeyword = localizableTextKeyword,
                Name = string.Format("rbtn{0}", bindValue),
                Tag = bindValue,
                Text = text
            };
            rdbtn.Tapped += btnItem_Click;
            rdbtn.Parent = this.itemPnl;

            return rdbtn;
        }
        #endregion

        #region create ucRadioButtons with tab controls on one of the pages
        /// <summary>
        /// Hides itemPnl and puts a 480x680 flip-tab control in the same place, then fills pages of
        /// eight. i counts options overall and j counts slots in the current page. For example,
        /// option 10 opens no page (10 % 8 != 0) and lands on the second page in slot 2, at Top
        /// 155.
        /// </summary>
        private void CreateTabControls(string[] options, int selIdx, bool isSupportCustom)
        {
            this.itemPnl.Visible = false;
            int i = 0, j = 0;
            ucFlipTabPage tabpage = null;

            _tabControl = new ucFlipTabControl();
            _tabControl.Location = new Point(0, 120);
            _tabControl.Size = new Size(480, 680);
            _tabControl.Parent = this;
            _tabControl.FooterHeight = 50;

            foreach (string option in options)
            {
                if (i % itemPerTabPage == 0) //0,8,16,24
                {
                    tabpage = new ucFlipTabPage();
                    _tabControl.Controls.Add(tabpage);
                    j = 0;
                }
                ucRadioButton rdbtn = CreatePageButtons(option, string.Empty, i, tabpage, j++);
                if (i == selIdx) rdbtn.Checked = true;
                i++;
            }
            if (isSupportCustom)
            {
                // The Custom button needs a new page only when the options exactly fill the last
                // one. 16 options put it in slot 0 of a third page, while 13 put it in slot 5 of
                // the second. With no options and no Custom entry, no page is created.
                if (i % itemPerTabPage == 0) //0,8,16,24
                {
                    tabpage = new ucFlipTabPage();
                    _tabControl.Controls.Add(tabpage);
                    j = 0;
                }
                ucRadioButton btn = CreatePageButtons("Custom", "", int.MinValue, tabpage, j);
            }
        }
        /// <summary>
        /// Pages are filled the same way as in the string overload, but each button carries the
        /// item's text, keyword and Value.
        /// </summary>
        private void CreateTabControls(RadioListItem[] options, int selIdx, bool isSupportCustom)
        {
            this.itemPnl.Visible = false;
            int i = 0, j = 0;
            ucFlipTabPage tabpage = null;

            this._tabControl = new ucFlipTabControl();
            this._tabControl.Location = new Point(0, 120);
            this._tabControl.Size = new Size(480, 680);
            this._tabControl.Parent = this;
            this._tabControl.FooterHeight = 50;

            foreach (RadioListItem option in options)
            {
                if (i % itemPerTabPage == 0) //0,8,16,24
                {
                    tabpage = new ucFlipTabPage();
                    this._tabControl.Controls.Add(tabpage);
                    j = 0;
                }
                ucRadioButton rdbtn = CreatePageButtons(option.OptionText, option.OptionTextLocalizableTextKeyWord, option.Value, tabpage, j++);
                if (i == selIdx) rdbtn.Checked = true;
                i++;
            }
            if (isSupportCustom)
            {
                if (i % itemPerTabPage == 0) //0,8,16,24
                {
                    tabpage = new ucFlipTabPage();
                    this._tabControl.Controls.Add(tabpage);
                    j = 0;
                }
                ucRadioButton btn = CreatePageButtons("Custom", "", int.MinValue, tabpage, j);
            }
        }
        /// <summary>
        /// Works like CreateRadioButtons, but places the button itself from its slot within the
        /// page and parents it to that page.
        /// </summary>
        private ucRadioButton CreatePageButtons(string text, string localizableTextKeyword, int bindValue, ucFlipTabPage page, int indexInPages)
        {
            ucRadioButton rdbtn = new ucRadioButton
            {
                Image = null,
                Size = new Size(470, 70),
                BackColor = ThemesManager.Theme.RadioItemBackColor,
                LocalizableTextKeyword = localizableTextKeyword,
                Name = string.Format("rbtn{0}", bindValue),
                Tag = bindValue,
                Text = text
            };
            rdbtn.Tapped += btnItem_Click;
            rdbtn.Location = new Point(mLeft, mTop + indexInPages * (rdbtn.Height + mSpace)); //in page
            rdbtn.Parent = page;
            rdbtn.SetSelectedFeatures(bindValue);

            return rdbtn;
        } //multi page
        #endregion

        /// <summary>
        /// Page flipping runs first, and the base handler still receives every key afterwards. In
        /// single-page mode, keys go straight to the base.
        /// </summary>
        protected override bool ProcessKeyUp(XKeyEventArgs e)
        {
            if (multiplePageDisplay)
            {
                switch (e.KeyCode)
                {
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Right:
                    case Keys.Down:
                        // Only a selected radio button can flip a page. Any other selection, or
                        // none, falls through to the base.
                        ucRadioButton cur = Selection as ucRadioButton;
                        if (cur != null)
                        {
                            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
                            {
                                // The button's slot in its page is counted from the buttons above
                                // it on that page. Up/Left on slot 0 flips back a page, and
                                // Down/Right on slot 7 flips forward. The key is still passed to
                                // the base class afterwards.
                                if (SlotInPage(cur) == 0 && this._tabControl.SelectedIndex > 0)
                                {
                                    this._tabControl.SetSelectedPage(this._tabControl.SelectedIndex - 1);
                                }
                            }
                            else //Down, Right
                            {
                                // Flips forward only from slot 7 and only when a later page
                                // exists, so Down on the last page never flips.
                                if (SlotInPage(cur) == itemPerTabPage - 1 && this._tabControl.SelectedIndex < this._tabControl.TabpageCount - 1)
                                {
                                    this._tabControl.SetSelectedPage(this._tabControl.SelectedIndex + 1);
                                }
                            }
                        }
                        break;
                }
            }
            return base.ProcessKeyUp(e);
        }

        /// <summary>
        /// Finds a button's slot by counting the radio buttons above it on the same parent. A
        /// button at Top 155 has buttons at 5 and 80 above it, so it gets slot 2. This relies on
        /// each button of a page having a distinct Top.
        /// </summary>
        private int SlotInPage(Control btn)
        {
            int slot = 0;
            foreach (Control c in btn.Parent.Controls)
            {
                if (c is ucRadioButton && c.Top < btn.Top) slot++;
            }
            return slot;
        }

        /// <summary>
        /// The number entered for the Custom option, rounded to the entry box's Decimals. It stays
        /// 0 unless a custom entry was confirmed.
        /// </summary>
        private float customValue;
        public float CustomValue { get { return customValue; } }

        /// <summary>
        /// Handles a tap on any option: the button's tag becomes selectedIndex and the form closes
        /// with OK. The Custom tag first asks for a number.
        /// </summary>
        private void btnItem_Click(object sender, EventArgs e)
        {
            ucRadioButton rdbtn = sender as ucRadioButton;
            if (rdbtn != null)
            {
                // selectedIndex is set before the custom dialog, so after a cancelled entry the
                // form stays open with IsCustomOption already true.
                this.selectedIndex = (int)rdbtn.Tag;
                if (this.selectedIndex == int.MinValue) // Custom
                {
                    NewNumericBox n = new NewNumericBox();
                    n.Title = StringsManager.GetString("StepMode_Custom");
                    n.Value = 0.00f;
                    if (n.ShowDialog() == DialogResult.OK)
                    {
                        // With Decimals 2, 1.2345 rounds to 1.23. The form's result is set only
                        // after OK, so Cancel leaves this form open.
                        this.customValue = (float)Math.Round(n.Value, n.Decimals);
                        this.DialogResult = DialogResult.OK;
                    }
                    // The entry box is disposed whether it was confirmed or cancelled.
                    n.Dispose();
                }
                else this.DialogResult = DialogResult.OK;
            }
        }

        private int selectedIndex;
        /// <summary>
        /// After a tap, this is the tapped button's tag: the array position for string options, the
        /// item's Value for RadioListItem options, or int.MinValue for Custom. Before any tap, it
        /// is selIdx for string forms and 0 for item forms.
        /// </summary>
        public int SelectedIndex { get { return this.selectedIndex; } }
        public bool IsCustomOption { get { return this.selectedIndex == int.MinValue; } }


        #region Windows Form Designer generated code

        private SOLVIZA.Windows.Forms.ucPanel itemPnl;
        private ucTitleBar ucTitleBar1;
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.itemPnl = new SOLVIZA.Windows.Forms.ucPanel();
            this.ucTitleBar1 = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // itemPnl
            // 
            this.itemPnl.AutoScroll = true;
            this.itemPnl.Location = new System.Drawing.Point(0, 120);
            this.itemPnl.Name = "itemPnl";
            this.itemPnl.Size = new System.Drawing.Size(480, 680);
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
            this.ucTitleBar1.TabIndex = 1;
            // 
            // RadioListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.Controls.Add(this.itemPnl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "RadioListForm";
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
