/*
 * Shows the current page of a paged view in one of two ways: through an embedded ucPageIndicator,
 * or, when there are more than five pages, through previous and next buttons around a button
 * reading "page/total". TotalPageNo and SelectedPageIndex share the two backing fields, and each
 * setter keeps the child indicator, the button text and the visibility in step before repainting.
 * The arrow buttons move the index through the SelectedPageIndex setter and then call the delegate
 * stored on the child indicator, which IndicatorPageChangeHander assigns, so one handler hears
 * changes from both modes. Taps on the centre button are passed on through OnBtnPageTapped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Media;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    ///  支援自動分頁的PageIndicator控制項。
    /// </summary>
    public class ucAutoPageNewIndicator : ucUserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// 設計工具支援所需的方法 - 不要使用程式碼編輯器修改這個
        /// 方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblRight = new SOLVIZA.Windows.Forms.ucButton();
            this.lblLeft = new SOLVIZA.Windows.Forms.ucButton();
            this.btnPageNo = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();

            // 
            // lblRight
            // 
            this.lblRight.IsDefaultColorKey = false;
            this.lblRight.Location = new System.Drawing.Point(410, 0);
            this.lblRight.Name = "lblRight";
            this.lblRight.Size = new System.Drawing.Size(60, 60);
            this.lblRight.TabIndex = 0;
            this.lblRight.IsDefaultColorKey = true;
            this.lblRight.TransParent = true;
            this.lblRight.Image = ImagesManager.General.NextPage;
            this.lblRight.Tapped += new System.EventHandler(this.lblRight_Tapped);
            this.lblRight.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            
            // 
            // lblLeft
            // 
            this.lblLeft.IsDefaultColorKey = false;
            this.lblLeft.Location = new System.Drawing.Point(10, 0);
            this.lblLeft.Name = "lblLeft";
            this.lblLeft.Size = new System.Drawing.Size(60, 60);
            this.lblLeft.IsDefaultColorKey = true;
            this.lblLeft.TabIndex = 1;
            this.lblLeft.TransParent = true;
            this.lblLeft.Image = ImagesManager.General.PrevPage;
            this.lblLeft.Tapped += new System.EventHandler(this.lblLeft_Tapped);
            this.lblLeft.TextImageRelationStyle = TextImageRelationStyle.Overlay;

            // 
            // btnPageNo
            // 
            this.btnPageNo.CancelSelectedColor = false;
            this.btnPageNo.Location = new System.Drawing.Point(145, 0);
            this.btnPageNo.Name = "btnPageNo";
            this.btnPageNo.Size = new System.Drawing.Size(210, 50);
            this.btnPageNo.TabIndex = 2;
            this.btnPageNo.TextHeight = 35;
            this.btnPageNo.Round = true;
            this.btnPageNo.BackColor = Color.FromArgb(20, 102, 239);
            this.btnPageNo.ActivedBackColor = Color.FromArgb(20, 102, 239);
            this.btnPageNo.TransParent = false;
            this.btnPageNo.AutoAdjustmentFont = true;
            this.btnPageNo.Tapped += new System.EventHandler(this.btnPageNo_Tapped);

            // 
            // ucAutoPageIndicator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnPageNo);
            this.Controls.Add(this.lblRight);
            this.Controls.Add(this.lblLeft);
            this.Name = "ucAutoPageIndicator";
            this.Size = new System.Drawing.Size(480, 60);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Created in InitializeComponent: lblRight is the next-page button at the right edge,
        /// lblLeft is the previous-page button at the left, and btnPageNo is the centred page/total
        /// button.
        /// </summary>
        private ucButton lblRight;
        private ucButton lblLeft;
        private ucButton btnPageNo;

        #endregion



        #region Properties

        /// <summary>
        /// 設定分頁顯示頁面總數
        /// </summary>
        public int TotalPageNo
        {
            // More than five pages switches to the page/total button with arrows, and five or
            // fewer show the dot indicator. Zero, negative and unchanged values are ignored.
            get { return this._TotalPageNo; }
            set
            {
                if ((_TotalPageNo != value) && (value > 0))
                {
                    _TotalPageNo = value;
                    if (IsPageNoMode)
                    {
                        _pageIndicator.Visible = false;
                        lblLeft.Visible = lblRight.Visible = btnPageNo.Visible = true;
                        if (_SelectedPageIndex >= _TotalPageNo)
                        {
                            // The clamp goes through the property, which in this mode leaves the
                            // hidden child alone, so index 7 with the total cut to 6 becomes 5.
                            SelectedPageIndex = _TotalPageNo - 1;
                        }
                    }
                    else
                    {
                        _pageIndicator.Visible = true;
                        // The new count reaches the child before any index does, whether through
                        // the clamp below or the direct copy.
                        _pageIndicator.TotalPageNo = _TotalPageNo;
                        if (_SelectedPageIndex >= _TotalPageNo)
                        {
                            SelectedPageIndex = _TotalPageNo - 1;
                        }
                        else
                            _pageIndicator.SelectedPageIndex = _SelectedPageIndex;

                        lblLeft.Visible = lblRight.Visible = btnPageNo.Visible = false;
                    }

                    // The text is rewritten here because the index setter only updates it when the
                    // index changes. For example, index 2 of 7 pages shows "3/7".
                    btnPageNo.Text = string.Format("{0}/{1}", _SelectedPageIndex + 1, _TotalPageNo);
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// 目前使用PageNo模式顯示
        /// </summary>
        public bool IsPageNoMode
        {
            // Five pages or fewer use the child indicator, and six or more switch to the buttons.
            get { return this._TotalPageNo > 5; }
        }

        /// <summary>
        /// 目前選取的頁面Index
        /// </summary>
        public int SelectedPageIndex
        {
            get { return this._SelectedPageIndex; }
            set
            {
                // Only negative and unchanged values are rejected, and the value is not compared
                // with TotalPageNo here, so the arrow handlers do their own wrapping.
                if ((_SelectedPageIndex != value) && (value >= 0))
                {
                    _SelectedPageIndex = value;
                    // In button mode the hidden child is not updated, and the TotalPageNo setter
                    // copies the index into it when the control returns to the child's mode.
                    if (!IsPageNoMode)
                        _pageIndicator.SelectedPageIndex = _SelectedPageIndex;
                    btnPageNo.Text = string.Format("{0}/{1}", _SelectedPageIndex + 1, _TotalPageNo);
                    this.Refresh();
                }
            }
        }


        /// <summary>
        /// 指定 OnPageIndexChanged 委派指定 IndicatorPageChangeHander 事件處理常式。
        /// </summary>
        public ucPageIndicator.OnPageIndexChangedHandler IndicatorPageChangeHander
        {
            set
            {
                // This replaces rather than adds, so only the last handler assigned is kept, and
                // null removes it.
                _pageIndicator.OnPageIndexChanged = null;
                _pageIndicator.OnPageIndexChanged += value;
            }
        }

        /// <summary>
        /// Page 頁碼
        /// </summary>
        public event EventHandler OnBtnPageTapped;

        #endregion

        #region Member variables

        /// <summary>
        /// Created in the constructor, not in InitializeComponent, so it is added to Controls after
        /// the three buttons.
        /// </summary>
        private ucPageIndicator _pageIndicator = null;
        private int _TotalPageNo = 1;
        private int _SelectedPageIndex = 0;

        #endregion

        #region Constructor（建構）

        /// <summary>
        /// 初始化 ucAutoPageNewIndicator 類別的新執行個體。
        /// </summary>
        public ucAutoPageNewIndicator()
        {
            // This must run first because the statements below use the buttons it creates and the
            // size it sets for centring.
            InitializeComponent();  // 初始化介面

            _pageIndicator = new ucPageIndicator();
            _pageIndicator.Visible = true;
            _pageIndicator.Enabled = true;
            // The dot indicator is centred once, from the sizes at construction time.
            _pageIndicator.Location = new Point((base.Width - _pageIndicator.Width) / 2, (base.Height - _pageIndicator.Height) / 2);
            _pageIndicator.TotalPageNo = _TotalPageNo;

            this.Controls.Add(_pageIndicator);
            // The total starts at 1, so the control opens in dot mode.
            lblLeft.Visible = lblRight.Visible = btnPageNo.Visible = false;
            btnPageNo.BackColor = Color.FromArgb(20, 102, 239);
            btnPageNo.ActivedBackColor = Color.FromArgb(20, 102, 239);

            btnPageNo.Round = true;
        }

        #endregion

        #region Method

        void btnPageNo_Tapped(object sender, EventArgs e)
        {
            // The tapped button, not this control, is passed as the sender.
            if (OnBtnPageTapped != null) OnBtnPageTapped(sender, e);
        }   
        #endregion

        private void lblLeft_Tapped(object sender, EventArgs e)
        {
            // Previous wraps from the first page to the last, so index 0 of 8 pages becomes 7. The
            // handler is raised here because the index setter does not raise it.
            if (SelectedPageIndex == 0)
            {
                SelectedPageIndex = TotalPageNo - 1;
            }
            else
            {
                SelectedPageIndex -= 1;
            }

            if (_pageIndicator.OnPageIndexChanged != null)
            {
                // The handler gets the index after the move and the total, so previous on index 3
                // of 8 sends (2, 8).
                _pageIndicator.OnPageIndexChanged(SelectedPageIndex, TotalPageNo);
            }
        }

        private void lblRight_Tapped(object sender, EventArgs e)
        {
            // Next wraps from the last page to index 0.
            if (SelectedPageIndex == (TotalPageNo - 1))
            {
                SelectedPageIndex = 0;
            }
            else
            {
                SelectedPageIndex += 1;
            }

            if (_pageIndicator.OnPageIndexChanged != null)
            {
                _pageIndicator.OnPageIndexChanged(SelectedPageIndex, TotalPageNo);
            }
        }

    }
}
