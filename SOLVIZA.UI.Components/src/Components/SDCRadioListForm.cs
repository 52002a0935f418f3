/*
 * Shows a title bar and a list of options as tappable radio buttons, and closes with
 * DialogResult.OK once an option is tapped, leaving that button's bound value in SelectedIndex;
 * for Custom this happens only after a number is confirmed. Short lists are stacked in one
 * scrolling panel. Paged lists are cut to 96 options and spread eight per page over a flip tab
 * control on the same area, and arrow keys turn pages at a page's first and last rows. Paging
 * applies to more than eight items unless a constructor's caller chooses. Every button keeps its
 * bound value in Tag, which btnItem_Click reads back. An optional Custom button bound to
 * int.MinValue asks for a number instead and keeps it in CustomValue.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Components.Components
{
    public class SDCRadioListForm : ucThreadForm
    {
        /// <summary>
        /// Layout constants in pixels: row n of the panel or of a page sits at y = mTop + n *
        /// (button height + mSpace). With the 70-pixel buttons, row 2 starts at 5 + 2 * 75 = 155.
        /// </summary>
        private const int mLeft = 5;
        private const int mTop = 5;
        private const int mSpace = 5;
        /// <summary>
        /// A page holds eight rows and at most twelve pages are built from the options, so paged
        /// lists keep at most 8 * 12 = 96 options. Eight is also the threshold at which the
        /// constructors without a paging flag switch to pages.
        /// </summary>
        private const int itemPerTabPage = 8;
        private const int maxTabPages = 12;
        /// <summary>
        /// Holds the Tag of the last tapped button: a list position for string options,
        /// RadioListItem.Value for item lists, or int.MinValue for Custom. Only the string-array
        /// constructor seeds it from selIdx.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Written only when the Custom number dialog ends with OK.
        /// </summary>
        private float customValue;
        private bool multiplePageDisplay = false;
        /// <summary>
        /// Created only by CreateTabControls, which runs exactly when multiplePageDisplay is true,
        /// so ProcessKeyUp can use it under that flag.
        /// </summary>
        private ucFlipTabControl _tabControl = null;
        private ucPanel itemPnl;
        private ucTitleBar ucTitleBar1;
        private IContainer components = null;

        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public bool IsCustomOption 
        { 
            // True after Custom was tapped even if its number dialog was cancelled, because
            // btnItem_Click stores the Tag before opening the dialog.
            get { return selectedIndex == int.MinValue; } 
        }

        public float CustomValue 
        { 
            get { return customValue; } 
        }

        /// <summary>
        /// Pages automatically when there are more than eight options; a selIdx of -1 leaves every
        /// button unchecked.
        /// </summary>
        public SDCRadioListForm(string title,string[] options)
            : this(title, options, -1, false, options.Length > itemPerTabPage)
        {

        }

        public SDCRadioListForm(string title, string[] options, int selIdx)
            : this(title, options, selIdx, false, options.Length > itemPerTabPage)
        {

        }

        /// <summary>
        /// Here the caller decides paging, so a short list can still be paged, and a long one can
        /// be shown in the single scrolling panel with no 96-item cap.
        /// </summary>
        public SDCRadioListForm(string title, string[] options, bool isSupportCustom, bool multiplePageDisplay)
            : this(title, options, -1, isSupportCustom, multiplePageDisplay)
        {

        }

        public void DisplayHomeButton(bool enable)
        {
            this.ucTitleBar1.IsShowHome=enable;
        }
        /// <summary>
        /// Pairs display text and an optional localization keyword with the value that becomes the
        /// button's Tag, and so SelectedIndex, when tapped.
        /// </summary>
        public struct RadioListItem
        {
            public string OptionText;
            public string OptionTextLocalizableTextKeyWord;
            public int Value;

            public RadioListItem(string text,string textLocalizeableKeyWord, int value)
            {
                OptionText = text;
                OptionTextLocalizableTextKeyWord = textLocalizeableKeyWord;
                Value = value;
            }
            public RadioListItem(string text,int value)
            {
                OptionText = text;
                // Items built this way pass an empty keyword to their button.
                OptionTextLocalizableTextKeyWord = string.Empty;
                Value = value;
            }
        }

        /// <summary>
        /// Main string-array constructor. selIdx is compared with each option's position, and that
        /// position is also the bound value, so SelectedIndex reports the position of the tapped
        /// option.
        /// </summary>
        public SDCRadioListForm(string title, string[] options, int selIdx, bool isSupportCustom, bool multiplePageDisplay)
        {
            InitializeComponent();
            // Layout is suspended while buttons are added and resumed with false, so adding each
            // control does not trigger its own layout pass.
            this.SuspendLayout();
            this.selectedIndex = selIdx;
            this.multiplePageDisplay = multiplePageDisplay;
            this.ucTitleBar1.Title = title;
            this.ucTitleBar1.HomeButton.Image = ImagesManager.General.HartHome;
            // The title bar's own home handler is detached before HomeButton_Tapped is attached,
            // so a tap runs only ToMainHome.
            this.ucTitleBar1.HomeButton.Tapped -= this.ucTitleBar1.btnHome_Tapped;
            this.ucTitleBar1.HomeButton.Tapped += HomeButton_Tapped;
            if (multiplePageDisplay)
            {
                int maxviewoptionscount = itemPerTabPage * maxTabPages;
                if (options.Length > maxviewoptionscount)
                {
                    // Array.Resize replaces only this local parameter with a shorter copy; the
                    // caller's array keeps its length. With 100 options, the options at positions
                    // 96 to 99 are dropped.
                    Array.Resize(ref options, maxviewoptionscount); 
                }
            }

            if (multiplePageDisplay)
            {
                CreateTabControls(options, selIdx, isSupportCustom);
            }
            else
            {
                int idx = 0;
                foreach (string option in options)
                {
                    ucRadioButton rbtn = CreateRadioButtons(option, string.Empty, idx);
                    // Location is set after creation because it needs the button's height; idx 3
                    // lands at y = 5 + 3 * 75 = 230 inside the scrolling itemPnl.
                    rbtn.Location = new Point(mLeft, mTop + (idx * (rbtn.Height + mSpace)));
                    if (idx == selIdx) rbtn.Checked = true;
                    rbtn.SetSelectedFeatures(idx);
                    idx++;
                }
                // The Custom row goes right after the last option and uses the next position, such
                // as 4 after four options, for layout and SetSelectedFeatures. Its bound value
                // stays int.MinValue.
                if (isSupportCustom)
                {
                    ucRadioButton rbtn = CreateRadioButtons("Custom", "", int.MinValue);
                    rbtn.Location = new Point(mLeft, mTop + (idx * (rbtn.Height + mSpace)));
                    rbtn.SetSelectedFeatures(idx);
                }
            }
            this.InterceptHomeKey = false;
            this.ResumeLayout(false);
        }

        public SDCRadioListForm(string title, RadioListItem[] items)
            : this(title, items, -1, false)
        {

        }

        /// <summary>
        /// Item-list constructor. Paging is chosen only by count, so it starts above eight items.
        /// selIdx is compared with each item's position, while the bound value is item.Value.
        /// selectedIndex is not seeded from selIdx.
        /// </summary>
        public SDCRadioListForm(string title, RadioListItem[] items, int selIdx, bool isSupportCustom)
        {
            InitializeComponent();
            this.SuspendLayout();
            this.ucTitleBar1.Title = title;
            this.ucTitleBar1.HomeButton.Image = ImagesManager.General.HartHome;
            this.ucTitleBar1.HomeButton.Tapped -= this.ucTitleBar1.btnHome_Tapped;
            this.ucTitleBar1.HomeButton.Tapped += this.HomeButton_Tapped;
            int idx = 0;
            if (items.Length > itemPerTabPage)
            {
                // Custom is not counted here, so eight items plus Custom still fit the single
                // panel as nine rows.
                multiplePageDisplay = true;
                int maxviewoptionscount = itemPerTabPage * maxTabPages;
                if (items.Length > maxviewoptionscount)
                {
                    Array.Resize(ref items, maxviewoptionscount);
                }
            }

            if (multiplePageDisplay)
            {
                CreateTabControls(items, selIdx, isSupportCustom);
            }
            else
            {
                foreach (RadioListItem option in items)
                {
                    ucRadioButton rbtn = CreateRadioButtons(option.OptionText, option.OptionTextLocalizableTextKeyWord, option.Value);
                    rbtn.Location = new Point(mLeft, mTop + (idx * (rbtn.Height + mSpace)));
                    if (idx == selIdx) rbtn.Checked = true;
                    rbtn.SetSelectedFeatures(idx);
                    idx++;
                }
                if (isSupportCustom)
                {
                    // In this single-panel item path the Custom label is looked up by key; the
                    // other three paths use the literal text Custom.
                    ucRadioButton rbtn = CreateRadioButtons(StringsManager.GetString("StepMode_Custom"), "", int.MinValue);
                    rbtn.Location = new Point(mLeft, mTop + (idx * (rbtn.Height + mSpace)));
                    rbtn.SetSelectedFeatures(idx);
                }
            }
            this.InterceptHomeKey = false;
            this.ResumeLayout(false);
        }


        /// <summary>
        /// Builds one single-panel button, bound to bindValue through Tag and Name and wired to
        /// btnItem_Click. Setting Parent places it in itemPnl, and the caller then positions it.
        /// </summary>
        private ucRadioButton CreateRadioButtons(string text, string localizableTextKeyword, int bindValue)
        {
            ucRadioButton rbtn = new ucRadioButton();
            rbtn.Image = null;
            rbtn.BackColor = ThemesManager.Theme.RadioItemBackColor;
            rbtn.Size = new Size(470, 70);
            rbtn.LocalizableTextKeyword = localizableTextKeyword;
            rbtn.Name = string.Format("rbtn{0}", bindValue);
            rbtn.Tag = bindValue;
            rbtn.Text = text;
            rbtn.Tapped += new EventHandler(btnItem_Click);
            rbtn.Parent = itemPnl;
            return rbtn;
        }

        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            ToMainHome();                 
        }

       

      

        /// <summary>
        /// Hides itemPnl and puts a flip tab control on the same bounds. A new page starts whenever
        /// the running count is a multiple of eight, so option 10 lands in row 2 of the second
        /// page. The bound value is again the position.
        /// </summary>
        private void CreateTabControls(string[] options, int selIdx, bool isSupportCustom)
        {
            itemPnl.Visible = false;
            int idx = 0;
            int indexInPages = 0;
            ucFlipTabPage page = null;
            _tabControl = new ucFlipTabControl();
            _tabControl.Location = new System.Drawing.Point(0, 120);
            _tabControl.Size = new System.Drawing.Size(480, 680);
            _tabControl.Parent = this;
            _tabControl.FooterHeight = 50;
            foreach (string option in options)
            {
                if (idx % itemPerTabPage == 0)
                {
                    page = new ucFlipTabPage();
                    _tabControl.Controls.Add(page);
                    indexInPages = 0;
                 }                    
                ucRadioButton rbtn = CreatePageButtons(option, string.Empty, idx, page, indexInPages++);
                if (idx == selIdx) rbtn.Checked = true;
            
                idx++;
            }

            if (isSupportCustom)
            {
                // Custom opens a fresh page only when the last one is full. After 8 options it
                // becomes row 0 of page two; after 96 options it starts a thirteenth page.
                if (idx % itemPerTabPage == 0)
                {
                    page = new ucFlipTabPage();
                    _tabControl.Controls.Add(page);
                    indexInPages = 0;
                }
                ucRadioButton rbtn = CreatePageButtons("Custom", "", int.MinValue, page, indexInPages);
            }                       
        }
        /// <summary>
        /// Same paging as the string overload, but each button is bound to the item's Value, while
        /// the checked button is still picked by position.
        /// </summary>
        private void CreateTabControls(RadioListItem[] options, int selIdx, bool isSupportCustom)
        {         
            itemPnl.Visible = false;
            int idx = 0;
            int indexInPages = 0;
            ucFlipTabPage page = null;
            _tabControl = new ucFlipTabControl();
            _tabControl.Location = new System.Drawing.Point(0, 120);
            _tabControl.Size = new System.Drawing.Size(480, 680);
            _tabControl.Parent = this;
            _tabControl.FooterHeight = 50;
            foreach (RadioListItem option in options)
            {
                if (idx % itemPerTabPage == 0)
                {
                    page = new ucFlipTabPage();
                    _tabControl.Controls.Add(page);
                    indexInPages = 0;
                }
                ucRadioButton rbtn = CreatePageButtons(option.OptionText, option.OptionTextLocalizableTextKeyWord, option.Value, page, indexInPages++);
                if (idx == selIdx) rbtn.Checked = true;
                idx++;
            }
            if (isSupportCustom)
            {
                if (idx % itemPerTabPage == 0)
                {
                    page = new ucFlipTabPage();
                    _tabControl.Controls.Add(page);
                    indexInPages = 0;
                }
                ucRadioButton rbtn = CreatePageButtons("Custom", "", int.MinValue, page, indexInPages);
            }
        }

        /// <summary>
        /// Places the button at row indexInPages of the given page, using the single panel's
        /// spacing. It passes the bound value, not the row, to SetSelectedFeatures.
        /// </summary>
        private ucRadioButton CreatePageButtons(string text, string localizableTextKeyword, int bindValue, ucFlipTabPage page, int indexInPages)
        {
            ucRadioButton rbtn = new ucRadioButton();
            rbtn.Image = null;
            rbtn.Size = new Size(470, 70);
            rbtn.BackColor = ThemesManager.Theme.RadioItemBackColor;
            rbtn.LocalizableTextKeyword = localizableTextKeyword;
            rbtn.Name = string.Format("rbtn{0}", bindValue);
            rbtn.Tag = bindValue;
            rbtn.Text = text;
            rbtn.Tapped += new EventHandler(btnItem_Click);
            rbtn.Location = new Point(mLeft, mTop + indexInPages * (rbtn.Height + mSpace));
            rbtn.Parent = page;
            rbtn.SetSelectedFeatures(bindValue);
            return rbtn;
        }

        /// <summary>
        /// In paged mode, arrowing off the first or last row of a page flips to the neighbouring
        /// page. The row is taken from the button's position on its page, so it holds for any
        /// Tag. The key is always passed on to the base handler afterwards.
        /// </summary>
        protected override bool ProcessKeyUp(XKeyEventArgs e)
        {
            if (multiplePageDisplay)
            {
                switch (e.KeyCode)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                        ucRadioButton ctrl = Selection as ucRadioButton;

                        if (ctrl != null)
                        {
                            // Inverts the placement formula to recover the row: a button at Top
                            // 530 gives (530 - 5) / 75 = 7, the last row. Rounding absorbs small
                            // offsets.
                            int row = (int)Math.Round((ctrl.Top - mTop) / (double)(ctrl.Height + mSpace));
                            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
                            {
                                // Row 0 is the first on a page, so Up or Left flips back, unless
                                // already on page 0.
                                if (row == 0 && _tabControl.SelectedIndex > 0)
                                {
                                    _tabControl.SetSelectedPage(_tabControl.SelectedIndex - 1);
                                }
                            }
                            else
                            {
                                // Down or Right on row 7 flips forward unless the control is
                                // already on its last page.
                                if (row == (itemPerTabPage - 1) && _tabControl.SelectedIndex < _tabControl.TabpageCount - 1)
                                {
                                    _tabControl.SetSelectedPage(_tabControl.SelectedIndex + 1);
                                }
                            }
                        }
                        break;
                }
            }
            return base.ProcessKeyUp(e);
        }

        private void btnItem_Click(object sender, EventArgs e)
        {
            // Tag holds the int bound value set when the button was created. Setting DialogResult
            // on the modally shown form closes it and returns OK to the caller.
            ucRadioButton rbtn = sender as ucRadioButton;
            if (rbtn != null)
            {
                this.selectedIndex = (int)rbtn.Tag;               
                if (this.selectedIndex == int.MinValue)
                {
                    // The form closes here only if the number dialog is confirmed. On cancel it
                    // stays open, with selectedIndex already int.MinValue.
                    NewNumericBox dlg = new NewNumericBox();
                    dlg.Title = StringsManager.GetString("StepMode_Custom");
                    dlg.Value = 0;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // The entered number is rounded to the dialog's Decimals before being
                        // stored as float; for example, 2.346 with two decimals becomes 2.35.
                        this.customValue = (float)Math.Round(dlg.Value, dlg.Decimals);
                        this.DialogResult = DialogResult.OK;
                    }
                    dlg.Dispose();
                }
                else
                    this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            this.itemPnl = new ucPanel();
            this.ucTitleBar1 = new ucTitleBar();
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
            this.Controls.Add(itemPnl);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "RadioListForm";

            this.ResumeLayout(false);
        }
        #endregion


    }
}
