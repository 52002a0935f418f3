/*
 * Shows a borderless, localized help screen as a title bar above a flip tab control with two
 * pages: the first holds a block of text, and the second holds shorter text, a wiring image and a
 * caption. The constructor must call InitializeComponent before anything else, because the title
 * bar and the tab control exist only after it runs. InitView then fills the pages and opens the
 * control on the first one.
 */
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Base.Help
{
    public class DifferentialZeroHelpForm : ucForm
    {
        #region 构造函数

        public DifferentialZeroHelpForm()
        {
            // Creates ucTitle and _flipTabControl, so the two lines after it would otherwise
            // dereference null fields.
            InitializeComponent();

            // The title text comes from the "ZeroHelp" resource key, so it follows the current
            // language.
            ucTitle.Title = StringsManager.GetString("ZeroHelp");
            InitView();
        }
        #endregion 构造函数

        #region 字段

        private ucTitleBar ucTitle;
        private ucFlipTabControl _flipTabControl;
        private System.ComponentModel.IContainer components = null;
        #endregion 字段

        #region 方法

        //初始化界面
        private void InitView()
        {
            //设置其首选项卡的高度
            _flipTabControl.FooterHeight = 35;

            //添加首选卡页
            ucFlipTabPage page1 = new ucFlipTabPage();
            page1 = new ucFlipTabPage();
            // Setting Parent is what attaches the page to the flip control; the page is never
            // added any other way.
            page1.Parent = _flipTabControl;
            page1.Location = new System.Drawing.Point(0, 0);

            ucLabel luOne = new ucLabel();
            luOne.Location = new System.Drawing.Point(10, 20);
            // This 600-pixel-tall label takes up most of the 680-pixel tab area, leaving the first
            // page for text only.
            luOne.Size = new System.Drawing.Size(460, 600);
            luOne.Font = new System.Drawing.Font("Arial", 20F);
            luOne.ForeColor = System.Drawing.Color.White;
            luOne.Alignment = SOLVIZA.Windows.Forms.Alignment.TopLeft;
            luOne.Text = StringsManager.GetString("ZeroHelpOne");
            luOne.Parent = page1;

            //添加首选卡页
            ucFlipTabPage page2 = new ucFlipTabPage();
            page2 = new ucFlipTabPage();
            page2.Parent = _flipTabControl;
            page2.Location = new System.Drawing.Point(0, 0);

            ucLabel luTow = new ucLabel();
            luTow.Location = new System.Drawing.Point(10, 20);
            luTow.Size = new System.Drawing.Size(460, 300);
            luTow.Font = new System.Drawing.Font("Arial", 20F);
            luTow.ForeColor = System.Drawing.Color.White;
            luTow.Alignment = SOLVIZA.Windows.Forms.Alignment.TopLeft;
            luTow.Text = StringsManager.GetString("ZeroHelpTwo");
            luTow.Parent = page2;

            ucPictureBox ucpictureBox1 = new ucPictureBox();
            ucpictureBox1.Image = ImagesManager.Wiring.DifferetailZero;
            ucpictureBox1.KeyColor = System.Drawing.Color.Empty;
            // The image starts at y 300, under the text label, and the caption sits at y 600 under
            // the image.
            ucpictureBox1.Location = new System.Drawing.Point(10, 300);
            ucpictureBox1.Name = "pictureBox";
            ucpictureBox1.Size = new System.Drawing.Size(460, 300);
            ucpictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            ucpictureBox1.BackColor = ThemesManager.Theme.FormBackColor;
            ucpictureBox1.Parent = page2;

            ucLabel luThree = new ucLabel();
            // The caption spans y 600 to 640, which still fits inside the 680-pixel-tall tab
            // control.
            luThree.Location = new System.Drawing.Point(10, 600);
            luThree.Size = new System.Drawing.Size(460, 40);
            luThree.Font = new System.Drawing.Font("Arial", 30F);
            luThree.ForeColor = System.Drawing.Color.White;
            luThree.Alignment = SOLVIZA.Windows.Forms.Alignment.Middle;
            luThree.Text = StringsManager.GetString("MiddleValve");
            luThree.Parent = page2;

            // Makes the form open on the text page rather than the image page.
            _flipTabControl.SelectedIndex = 0;
        }
        #region Dispose：释放资源

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose：释放资源

        #region InitializeComponent：设计器支持

        /// <summary>
        /// Lays out a 480×800 client area: the title bar sits at y 50, and the tab control spans y
        /// 120 to 800 (120 + 680).
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitle = new SOLVIZA.UI.Components.ucTitleBar();
            this._flipTabControl = new SOLVIZA.Windows.Forms.ucFlipTabControl();
            this.SuspendLayout();
            // 
            // ucTitle
            // 
            this.ucTitle.Location = new System.Drawing.Point(0, 50);
            this.ucTitle.Name = "ucTitle";
            this.ucTitle.Style = SOLVIZA.UI.Components.TitleBarStyle.Title;
            this.ucTitle.TabIndex = 0;
            // 
            // _flipTabControl
            // 
            this._flipTabControl.AutoScroll = true;
            this._flipTabControl.FooterHeight = 0;
            this._flipTabControl.Location = new System.Drawing.Point(0, 120);
            this._flipTabControl.Name = "_flipTabControl";
            this._flipTabControl.SelectedIndex = 0;
            this._flipTabControl.Size = new System.Drawing.Size(480, 680);
            this._flipTabControl.TransitionAreaWidth = 150;
            // 
            // DifferentialZeroHelpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.Controls.Add(this.ucTitle);
            this.Controls.Add(this._flipTabControl);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DifferentialZeroHelpForm";
            this.Text = "DifferentialZeroHelpForm";
            this.ResumeLayout(false);

        }

        #endregion InitializeComponent：设计器支持
        #endregion 方法
    }
}
