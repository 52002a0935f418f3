/*
 * Modal form for entering a time span as hours, minutes and seconds in a ucDateTime control, with
 * hours allowed past 24. The constructor seeds the control from the initial span and routes the
 * title bar's right button to Ok_Click. Ok_Click reads the control, checks the value against
 * MinTimeSpan and MaxTimeSpan, and closes with OK only when it fits; otherwise it plays an error
 * sound and the form stays open. TimeSpan returns the value last assigned in Ok_Click, or the
 * initial span if it never ran.
 */
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components
{
    /// <summary>
    /// 时间跨度的设定窗口
    /// </summary>
    public class TimeSpanEditForm : ucForm
    {
        /// <summary>获取时间跨度</summary>
        public System.TimeSpan TimeSpan
        {
            get { return timeSpan; }
        }

        System.TimeSpan timeSpan = System.TimeSpan.Zero;

        /// <summary>获取或设置最大时间跨度</summary>
        public System.TimeSpan MaxTimeSpan
        {
            get { return maxTimeSpan; }
            set { maxTimeSpan = value; }
        }
        /// <summary>
        /// Defaults to 9999 hours, matching MaxHours on ucDateTime1.
        /// </summary>
        System.TimeSpan maxTimeSpan = new System.TimeSpan(9999,0,0);

        /// <summary>获取或设置最小时间跨度</summary>
        public System.TimeSpan MinTimeSpan
        {
            get { return minTimeSpan; }
            set { minTimeSpan = value; }
        }
        System.TimeSpan minTimeSpan = new System.TimeSpan(0, 0, 0);

        /// <summary>获取或设置标题</summary>
        public string Title
        {
            get { return titleBar.Title; }
            set { titleBar.Title = value; }
        }

        ucTitleBar titleBar;
        ucDateTime ucDateTime1;
        ucLabel lblRange;

        string _rangeText = string.Empty;
        /// <summary>设置时间的范围提示</summary>
        public string RangeText
        {
            get { return _rangeText; }
            // The label is touched only when the text actually changes.
            set
            {
                if (value != _rangeText)
                {
                    _rangeText = value;
                    lblRange.Text = _rangeText;
                }
            }
        }

        /// <summary>构造函数</summary>
        /// <param name="ts">初始设定时间</param>
        public TimeSpanEditForm(System.TimeSpan ts)
        {
            InitializeComponent();

            timeSpan = ts;

            this.SuspendLayout();
            // Replaces the BackOK style set in InitializeComponent, so that call has to come
            // first.
            titleBar.Style = TitleBarStyle.CancelOK;
            titleBar.RightButton.DialogResult = System.Windows.Forms.DialogResult.None;//需要响应click，故直接置None
            titleBar.RightButton.Tapped += Ok_Click;
            titleBar.IsShowHome = true;

            // Days fold into hours and fractions of a second are dropped: 1 day 2:03:04.5 has
            // TotalHours of about 26.05, cast to 26, giving 26:03:04.
            ucDateTime1.CurrentSpan = new System.TimeSpan(
                (int)TimeSpan.TotalHours,
                 TimeSpan.Minutes,
                 TimeSpan.Seconds);
            ucDateTime1.DateType = DateType.TimeSpan;
            // The parts are not zero-padded, so 26:03:04 shows as 26:3:4.
            ucDateTime1.TitleText = $"{(int)ts.TotalHours}:{ts.Minutes}:{ts.Seconds}";
            this.ResumeLayout(false);
        }

        /// <summary>构造函数</summary>
        public TimeSpanEditForm() : this(System.TimeSpan.Zero) { }

        void Ok_Click(object sender, System.EventArgs e)
        {
            // Rebuilt the same way as in the constructor, so days count as hours and sub-second
            // parts are dropped.
            timeSpan = new System.TimeSpan(
                (int)ucDateTime1.CurrentSpan.TotalHours,
                ucDateTime1.CurrentSpan.Minutes,
                ucDateTime1.CurrentSpan.Seconds);

            // Both bounds are inclusive: a span equal to MinTimeSpan or MaxTimeSpan is accepted.
            if (timeSpan < MinTimeSpan || timeSpan > MaxTimeSpan)
            {
                SOLVIZA.Core.Sound.Error();
                return;
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>释放资源</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.ucDateTime1 = new ucDateTime();
            this.lblRange = new ucLabel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.BackOK;
            this.titleBar.TabIndex = 7;
            // 
            // ucDateTime1
            // 
            this.ucDateTime1.DateType = DateType.TimeSpan;
            this.ucDateTime1.Is24Hour = false;
            this.ucDateTime1.Location = new System.Drawing.Point(23, 270);
            this.ucDateTime1.MaxHour = 23;
            this.ucDateTime1.MaxHours = 9999;
            this.ucDateTime1.MaxYear = 2048;
            this.ucDateTime1.MinHour = 0;
            this.ucDateTime1.MinHours = 0;
            this.ucDateTime1.MinYear = 2021;
            this.ucDateTime1.Name = "ucDateTime1";
            this.ucDateTime1.Size = new System.Drawing.Size(430, 300);
            this.ucDateTime1.TabIndex = 8;
            this.ucDateTime1.TimeDateStr = "";
            // 
            // lblRange
            // 
            this.lblRange.IsDefaultColorKey = false;
            this.lblRange.Location = new System.Drawing.Point(0, 598);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new System.Drawing.Size(480, 54);
            this.lblRange.TabIndex = 9;
            this.lblRange.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            this.lblRange.TouchEnabled = false;
            // 
            // TimeSpanEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucDateTime1);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lblRange);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DateEditForm";
            this.Text = "DateEditForm";
            this.ResumeLayout(false);
        }
    }
}
