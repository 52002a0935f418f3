/*
 * A borderless popup showing a title, a message, an animation box and a progress bar, placed
 * horizontally centred at the bottom of the primary screen. The constructor measures the message
 * and grows the form when the text is taller than its drawing rectangle. If the text is taller
 * than the screen height minus 200, it first shrinks the message font in half-point steps. OnPaint
 * composes the whole background and text on each paint, and CloseTimer, once enabled, closes the
 * form on its first tick.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.OS;

namespace SOLVIZA.UI.Components.PopupForms
{
    /// <summary>
    /// 表示与系统ucSplashing控件相似的系统弹出信息框
    /// </summary>
    public class ISplashingProgressPopup : ucForm
    {
        private System.ComponentModel.IContainer components = null;
        private ucAnimation animationBox;
        private ucProgressBar progressBar;
        private string _title = String.Empty;
        private string _message = String.Empty;
        /// <summary>
        /// The area the message is drawn in; its height is replaced by the measured text height
        /// when the message does not fit.
        /// </summary>
        private Rectangle _messageRectangle = new Rectangle(100, 120, 350, 280);
        /// <summary>
        /// Created in the constructor, replaced by each shrink step and disposed in Dispose.
        /// </summary>
        private Font _messageFont = null;
        private Color TitleBackColor;
        private System.Windows.Forms.Timer closeTimer = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The timer and message font belong to this form and are released here when it is
            // disposed.
            if (disposing)
            {
                if (closeTimer != null)
                {
                    closeTimer.Enabled = false;
                    closeTimer.Dispose();
                    closeTimer = null;
                }
                if (_messageFont != null)
                {
                    _messageFont.Dispose();
                    _messageFont = null;
                }
            }
            base.Dispose(disposing);
        }
        #region Designer generated code
        private void InitializeComponent()
        {
            this.animationBox = new SOLVIZA.Windows.Forms.ucAnimation();
            this.progressBar = new SOLVIZA.Windows.Forms.ucProgressBar();
            this.SuspendLayout();

            this.animationBox.Location = new System.Drawing.Point(30, 120);
            this.animationBox.Name = "animationBox";
            this.animationBox.Size = new System.Drawing.Size(60, 60);
            this.animationBox.TabIndex = 1;

            this.progressBar.Location = new System.Drawing.Point(30, 280);
            this.progressBar.Size = new System.Drawing.Size(420, 30);
            this.progressBar.Name = "progressBar";
            this.progressBar.TransParent = true;
            this.progressBar.TransParentColor = ThemesManager.Theme.MenuItemBackClr;
            this.progressBar.BackColor = ThemesManager.Theme.MsgBoxWorkspaceBackClr;
 
            this.progressBar.ProgressBar = ImagesManager.Setup.ProgressBarGreenBack;
            this.progressBar.ProgressBarSolid = ImagesManager.Setup.ProgressBarGreen;
            this.progressBar.DisplayFormat = DisplayFormat.Transverse;
            // 
            // ISplashingProgressPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 360);
            this.Controls.Add(this.animationBox);
            this.Controls.Add(this.progressBar);
            this.Font = new System.Drawing.Font("Lucida Sans Unicode", 12F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ISplashingPopup";
            this.Text = "ISplashingPopup";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// 表示提示窗程序的关闭计时器
        /// </summary>
        /// <remarks>
        /// 通过操作窗体的CloseButton.Timer实例，可以将提示窗设置为可自动关闭的窗体
        /// 通过判别CloseTimer实例的Enabled属性值，可以判别提示窗是否为即时关闭信息窗
        /// </remarks>
        public System.Windows.Forms.Timer CloseTimer
        {
            // CloseTimer is null after it has fired, because closeTimer_Tick disposes it and
            // clears the field.
            get { return closeTimer; }
        }
        /// <summary>
        /// 表示提示信息
        /// </summary>

        public string Message
        {
            get { return _message; }
            set
            {
                // Only a changed message triggers a repaint; the text is not measured again, so
                // the form keeps the size set in the constructor.
                if (!String.Equals(Message, value))
                {
                    _message = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// 表示窗口是否被弱化
        /// </summary>

        public override bool WeakenControls
        {
            get
            {
                // Always reports false, although the setter still stores the value.
                return false;
            }
            set
            {
                _WeakenControls = value;
            }
        }

        /// <summary>
        /// 初始化ISplashingProgressPopup类的新实例，指定显示信息和标题信息
        /// </summary>
        /// <param name="message">提示窗的信息内容</param>
        /// <param name="title"></param>
        public ISplashingProgressPopup(string message, string title)
        {

            InitializeComponent();
            GraphicsHelper.NotifyActivedFormWeakened();
            StatusBarVisible = false;//每個都要加
            this.SuspendLayout();
            TitleBackColor = ThemesManager.Theme.SplashingBoxBackClr;
            this.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.ForeColor = Color.White;
            _title = title;
            _message = message;
            _messageFont = new Font(Font.Name, 14.0f, FontStyle.Bold);

            if (!String.IsNullOrEmpty(_message))
            {
                // E.g. on an 800-pixel-high screen, a message measured at 400 pixels exceeds the
                // 280-pixel rectangle but not 600, so no shrinking happens and the rectangle
                // height becomes 400.
                System.Drawing.Size size = Native.MeasureString(Handle, _message, _messageRectangle, _messageFont);
                if (size.Height > _messageRectangle.Height)
                {
                    if (size.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 200)
                    {
                        //文本内容高度超过屏幕高度
                        float size2 = _messageFont.Size;
                        // Starts at the current 14 pt, so the first pass only re-measures, then
                        // drops 0.5 pt per pass and stops at the first size that fits or after
                        // trying 0.5 pt; each pass disposes the previous font.
                        while (size2 > 0.0f)
                        {
                            Font font2 = new Font(_messageFont.Name, size2, _messageFont.Style);
                            _messageFont.Dispose();
                            _messageFont = font2;
                            size = Native.MeasureString(Handle, _message, _messageRectangle, _messageFont);
                            if ((size.Height <= (Screen.PrimaryScreen.Bounds.Height - 200)))
                            {
                                break;
                            }
                            size2 -= 0.5f;
                        }
                    }
                    //文本内容高度超过提示窗高度,需要重新计算提示窗的高度
                    _messageRectangle.Height = size.Height;
                    // 30 pixels of margin are kept below the message, e.g. 120 + 400 + 30 = 550
                    // for the 400-pixel example.
                    Height = _messageRectangle.Top + _messageRectangle.Height + 20 + 10;
                }

            }
            else
            {
                //消息为NULL或者“”时候显示在屏幕中间
                animationBox.Left = (Width - animationBox.Width) / 2;
                // With no message, the animation box is centred in the form.
                animationBox.Top = (Height - animationBox.Height) / 2;
            }

            // Positioned after any height change, so the bottom edge of the form lies on the
            // bottom of the screen.
            Left = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - Width) / 2;
            Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - Height;

            this.ResumeLayout(false);
            // The timer is created disabled with a 500 ms interval, and the popup stays open until
            // a caller enables it.
            closeTimer = new System.Windows.Forms.Timer();
            closeTimer.Enabled = false;
            this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
            closeTimer.Interval = 500;
            this.InterceptHomeKey = true;
        }
        /// <summary>
        /// 手动触发OnActivated事件处理过程，处理弱化等特征
        /// 实现模式对话框的效果功能
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
        }

        /// <summary>
        /// 设置进度条的值
        /// </summary>
        /// <param name="progress">进度条的值</param>
        public void setProgress(int progress)
        {
            // The value is passed straight to the progress bar.
            progressBar.Value = progress;
            
        }

        /// <summary>
        /// 执行显示处理过程重新渲染提示窗的内容
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn on an off-screen bitmap and copied to the screen with one
            // DrawImage, and the bitmap, graphics and format objects are created and disposed on
            // every paint.
            Bitmap bmpBack = new Bitmap(Width, Height);
            Graphics backGraphics = Graphics.FromImage(bmpBack);
            backGraphics.Clear(ThemesManager.Theme.FormBackColor);
            // The title band is 55 pixels high and starts 20 pixels from the left.
            Rectangle _titleRectangle = new Rectangle(20, 0, Width - 20, 55);
            GraphicsHelper.DrawImageWithDefaultColorKey(backGraphics,ImagesManager.Message.ISplashBackground, ClientRectangle);
            StringFormat stringFormat = new StringFormat();
            if (!String.IsNullOrEmpty(_title))
            {
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                System.Drawing.Font _titleFont = new Font("Lucida Sans Unicode", 18.0f, FontStyle.Bold);
                System.Drawing.Brush _titleBrush = new SolidBrush(ForeColor);
                backGraphics.DrawString(_title, _titleFont, _titleBrush, _titleRectangle, stringFormat);
                _titleFont.Dispose();
                _titleBrush.Dispose();
            }
            if (!String.IsNullOrEmpty(_message))
            {
                // The StringFormat is shared with the title, so the alignment is reset to Near
                // here, and NoClip lets the text spill past the rectangle.
                stringFormat.Alignment = StringAlignment.Near;
                stringFormat.LineAlignment = StringAlignment.Near;
                stringFormat.FormatFlags |= StringFormatFlags.NoClip;
                System.Drawing.Brush _messageBrush = new SolidBrush(ThemesManager.Theme.SplashingBoxMsgClr);
                backGraphics.DrawString(_message, _messageFont, _messageBrush, _messageRectangle, stringFormat);
                _messageBrush.Dispose();
            }
            e.Graphics.DrawImage(bmpBack, 0, 0);
            stringFormat.Dispose();
            backGraphics.Dispose();
            bmpBack.Dispose();
        }

        /// <summary>
        /// 关闭窗体处理过程，响应计时器到期事件
        /// </summary>
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires only once: it is disabled, disposed and cleared before the form
            // closes.
            closeTimer.Enabled = false;
            closeTimer.Dispose();
            closeTimer = null;
            Close();
        }

        /// <summary>
        /// This empty override drops the base form's Escape handling for this popup.
        /// </summary>
        protected override void FormEscapeTapped()
        {
            //忽略此消息 
        }


        /// <summary>
        /// This empty override drops the base form's Enter handling for this popup.
        /// </summary>
        protected override void FormEnterTapped()
        {
            //忽略此消息 
        }



    }
}
