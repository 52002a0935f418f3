/*
 * Shows a multi-select list dialog in which each option becomes a toggleable ucListItem. The title
 * bar's right button reports the checked items, and the left button cancels. Options sit in one
 * scrolling panel or, in multi-page mode, in a flip tab control holding 8 per page on up to 12
 * pages, with anything past 96 dropped. Every constructor funnels into one of two builders, one
 * for plain strings and one for CheckListItem entries, and all created items go into one list that
 * the OK handler walks. Initial selection is always matched by an option's position, while the
 * reported result is the item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Windows;

namespace SOLVIZA.UI.Components.FullForms
{
    public class SDCCheckListBox : ucThreadForm
    {
        private const int mLeft = 5;
        private const int mTop = 0;
        /// <summary>
        /// Vertical gap between rows; with 70 px items, each row advances 71 px.
        /// </summary>
        private const int mSpace = 1;

        private const int itemPerTabPage = 8;
        /// <summary>
        /// Together with itemPerTabPage, this caps multi-page mode at 96 items.
        /// </summary>
        private const int maxTabPages = 12;

        private ucTitleBar titleBar;
        private ucPanel itemPnl;
        /// <summary>
        /// The string constructor seeds this with its preselection, while the CheckListItem
        /// constructor leaves it null until a button is tapped. OK then stores the checked Tags,
        /// and Cancel stores an empty array.
        /// </summary>
        private int[] selectedIndexArray;
        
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
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.itemPnl = new SOLVIZA.Windows.Forms.ucPanel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(200,200,200);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackOK;
            this.titleBar.TabIndex = 6;
            // 
            // itemPnl
            // 
            this.itemPnl.AutoScroll = true;
            this.itemPnl.Location = new System.Drawing.Point(0, 120);
            this.itemPnl.Name = "itemPnl";
            this.itemPnl.Size = new System.Drawing.Size(480, 680);
            // 
            // SDCCheckListBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.itemPnl);
            this.Name = "SDCCheckListBox";
            this.Text = "SDCCheckListBox";
            this.ResumeLayout(false);

        }

        #endregion

        public int[] SelectedIndexArray
        {
            get { return selectedIndexArray; }
        }

        /// <summary>
        /// No preselection; more than 8 options turns on multi-page mode.
        /// </summary>
        public SDCCheckListBox(string title, string[] options)
            : this(title, options, new int[0], (options.Length > itemPerTabPage))
        {
            
        }

        public SDCCheckListBox(string title, string[] options, int selIdx)
            : this(title, options, new int[] { selIdx }, (options.Length > itemPerTabPage))
        {
            
        }
        /// <summary>
        /// Passes multiplePageDisplay through as given, with no preselection.
        /// </summary>
        public SDCCheckListBox(string title, string[] options, bool isSupportCustom, bool multiplePageDisplay)
            : this(title, options, new int[0], multiplePageDisplay)
        {
        }

        public void DisplayHomeButton(bool enable)
        {
            this.titleBar.IsShowHome = enable;
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set only by the CheckListItem constructor; the string constructor decides from its
        /// parameter of the same name and leaves this false.
        /// </summary>
        bool multiplePageDisplay = false;
        private List<ucListItem> items = new List<ucListItem>();


        /// <summary>
        /// 根据提供的选项区和标题生产一个list框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="options"></param>
        /// <param name="selIdxs"></param>
        /// <param name="multiplePageDisplay"></param>
        public SDCCheckListBox(string title, string[] options, int[] selIdxs, bool multiplePageDisplay)
        {
            InitializeComponent();
            this.SuspendLayout();

            // The caller's array is kept as is, so reading SelectedIndexArray before either button
            // is tapped returns the preselection.
            selectedIndexArray = selIdxs;

            this.titleBar.Title = title;
            this.titleBar.LeftButton.Tapped += LeftButton_Tapped;
            this.titleBar.RightButton.Tapped += RightButton_Tapped;

            if (multiplePageDisplay)
            {
                int maxItems = itemPerTabPage * maxTabPages;
                if (options.Length > maxItems)
                {
                    // Array.Resize gives the local parameter a new 96-element array and leaves the
                    // caller's array untouched. For example, 100 options keep the first 96, spread
                    // over 12 pages.
                    Array.Resize(ref options, maxItems);
                }
            }
            if (multiplePageDisplay)
            {
                // need to select flip tabControl
                CreateTabControls(options, selIdxs);
            }
            else
            {
                // In single-panel layout, the position i is both the preselection key and the Tag.
                // The option at position 3 sits at y 213 and reports 3.
                int i = 0;
                foreach (string option in options)
                {
                    ucListItem button = CreateCheckButtons(option,string.Empty, i);
                    button.Location = new System.Drawing.Point(mLeft, i * (button.Height + mSpace));
                    
                    if (selIdxs.Contains(i)) button.Checked = true;
                    button.SetSelectedFeatures(i);
                    
                    i++;
                }
            }

            InterceptHomeKey = false;
            this.ResumeLayout(false);
        }

        void RightButton_Tapped(object sender, EventArgs e)
        {
            // Walks items in creation order, so positions come out ascending. Checking the 2nd and
            // 5th string options yields [1, 4].
            List<int> selectedItem = new List<int>();
            foreach (ucListItem item in items)
            {
                if (item.Checked)
                {
                    selectedItem.Add((int)item.Tag);
                }
            }
            selectedIndexArray = selectedItem.ToArray();
            this.DialogResult = DialogResult.OK;
        }

        void LeftButton_Tapped(object sender, EventArgs e)
        {
            // Cancel discards the preselection too, so callers get an empty array.
            selectedIndexArray = new int[0];
            this.DialogResult = DialogResult.Cancel;
        }

        public SDCCheckListBox(string title, CheckListItem[] items)
            : this(title, items, new int[0])
        {
        }

        public SDCCheckListBox(string title, CheckListItem[] items, int[] selIdxs)
        {
            InitializeComponent();
            this.SuspendLayout();

            titleBar.Title = title;
            this.titleBar.LeftButton.Tapped += LeftButton_Tapped;
            this.titleBar.RightButton.Tapped += RightButton_Tapped;
            int i = 0;
            // Here the count alone decides the mode: more than 8 items switch to pages.
            if (items.Length > itemPerTabPage)
            {
                multiplePageDisplay = true;
                int maxItems = itemPerTabPage * maxTabPages;
                if (items.Length > maxItems)
                {
                    Array.Resize(ref items, maxItems);
                }
            }
            if (multiplePageDisplay)
            {
                // need to select flip tabControl
                CreateTabControls(items, selIdxs);
            }
            else
            {
                foreach (CheckListItem item in items)
                {
                    // The item's Value becomes the Tag and so the reported result, but the
                    // preselection check below still tests the position i.
                    ucListItem button = CreateCheckButtons(item.OptionText, item.OptionTextLocalizableTextKeyWord, item.Value);
                    button.Location = new System.Drawing.Point(mLeft, i * (button.Height + mSpace));

                    if (selIdxs.Contains(i)) button.Checked = true;
                    button.SetSelectedFeatures(i);
                    i++;
                }
            }
            InterceptHomeKey = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds a panel row item. The keyword falls back to the raw text when empty, and Name and
        /// Tag come from bindValue. The item joins items so the OK handler sees it, and the caller
        /// sets its location.
        /// </summary>
        private ucListItem CreateCheckButtons(string text, string localizableTextKeyword, int bindValue)
        {
            // for single ui style
            ucListItem button = new ucListItem();
            button.Size = new System.Drawing.Size(470, 70);
            button.LocalizableTextKeyword = string.IsNullOrEmpty(localizableTextKeyword) ? text : localizableTextKeyword;
            button.ItemStyle = ListItemStyle.Single;
            button.Name = string.Format("rbtn{0}", bindValue);
            button.Tag = bindValue;
            button.Tapped += btnItem_Click;
            button.Parent = itemPnl;
            items.Add(button);

            return button;
        }

        private ucFlipTabControl _tabControl = null;
        // 生成多项选择区
        private void CreateTabControls(string[] options, int[] selIdxs)
        {
            // The tab control takes the panel's place over the same 480 by 680 area, so the panel
            // is hidden.
            itemPnl.Visible = false;
            int i = 0;                    // 选项区的index
            int subIndex = 0;             // 选择项的index
            ucFlipTabPage currentTabPage = null;        // 当前tabpage
            // initialize tabControl
            _tabControl = new ucFlipTabControl();
            _tabControl.Location = new System.Drawing.Point(0, 120);
            _tabControl.Size = new System.Drawing.Size(480, 680);
            _tabControl.Parent = this;
            _tabControl.FooterHeight = 50;

            foreach (string option in options)
            {
                // Every 8th option opens a new page and restarts the row index. The option at i 10
                // lands on the second page in row 2, at y 142.
                if (i % itemPerTabPage == 0)
                {
                    // need to cretae new tabpage;
                    currentTabPage = new ucFlipTabPage();
                    _tabControl.Controls.Add(currentTabPage);
                    subIndex = 0;
                }
                ucListItem button = CreatePageButtons(option, string.Empty, i, currentTabPage, subIndex++);
                // Preselection matches the running position i across all pages, not the row on the
                // page.
                if (selIdxs.Contains(i)) button.Checked = true;
                i++;
            }
        }

        private void CreateTabControls(CheckListItem[] options, int[] selIdxs)
        {
            itemPnl.Visible = false;
            int i = 0;                    // 选项区的index
            int subIndex = 0;             // 选择项的index
            ucFlipTabPage currentTabPage = null;        // 当前tabpage
            // initialize tabControl
            _tabControl = new ucFlipTabControl();
            _tabControl.Location = new System.Drawing.Point(0, 120);
            _tabControl.Size = new System.Drawing.Size(480, 680);
            _tabControl.Parent = this;
            _tabControl.FooterHeight = 50;

            foreach (CheckListItem option in options)
            {
                if (i % itemPerTabPage == 0)
                {
                    // need to cretae new tabpage;
                    currentTabPage = new ucFlipTabPage();
                    _tabControl.Controls.Add(currentTabPage);
                    subIndex = 0;
                }
                ucListItem button = CreatePageButtons(option.OptionText, option.OptionTextLocalizableTextKeyWord, option.Value, currentTabPage, subIndex++);       //i不能代替option.Value，确认对象value值
                if (selIdxs.Contains(i)) button.Checked = true;
                i++;
            }
        }

        /// <summary>
        /// Builds one row on a flip page. The text goes to HeadText, the row's place on its page
        /// gives y, and the item joins items just as panel rows do. Eight rows span y 0 to 567.
        /// </summary>
        private ucListItem CreatePageButtons(string text, string localizableTextKeyword, int bindValue, ucFlipTabPage page, int indexInPages)
        {
            ucListItem button = new ucListItem();
            button.Size = new System.Drawing.Size(470, 70);
            button.Name = string.Format("rbtn{0}", bindValue);
            button.Tag = bindValue;
            button.HeadText = text;
            button.ItemStyle = ListItemStyle.Single;
            button.Tapped += btnItem_Click;
            button.Location = new System.Drawing.Point(mLeft, indexInPages * (button.Height + mSpace));
            button.Parent = page;
            button.SetSelectedFeatures(bindValue);
            items.Add(button);
            return button;
        }

        /// <summary>
        /// Each tap flips the check state; nothing else changes until OK collects the states.
        /// </summary>
        void btnItem_Click(object sender, EventArgs e)
        {
            ucListItem btn = sender as ucListItem;
            btn.Checked = !btn.Checked;
        }

        /// <summary>
        /// One option with its own result value. An empty keyword makes a panel row use OptionText
        /// as its localization keyword.
        /// </summary>
        public struct CheckListItem
        {
            public string OptionText;
            public string OptionTextLocalizableTextKeyWord;
            public int Value;

            public CheckListItem(string text, string textLocalizeableKeyWord, int value)
            {
                OptionText = text;
                OptionTextLocalizableTextKeyWord = textLocalizeableKeyWord;
                Value = value;
            }

            public CheckListItem(string text, int value)
            {
                OptionText = text;
                OptionTextLocalizableTextKeyWord = string.Empty;
                Value = value;
            }
        }
    }
}
