/*
 * A dialog for picking a time of day as hours, minutes and seconds. On OK it stores the picked
 * time in CurrentTime. When setTime is true, it also writes that time to the system clock with
 * today's date. While the form is open it listens to SystemClock.OnDateTimeChanged and shows the
 * live time in the picker's title text; OnClosing removes that handler. The Home button is rewired
 * so it goes to the main screen instead of running the title bar's own handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.OS;

namespace SOLVIZA.UI.Components
{
    /// <summary>
    /// 时间修改窗体
    /// </summary>
    public partial class TimeEditForm : ucThreadForm
    {
        /// <summary>
        /// 获取或设置 标题栏的标题
        /// </summary>
        public string Title
        {
            get { return titleBar.Title; }
            set { titleBar.Title = value; }
        }
        /// <summary>
        /// The constructor always overwrites this with its dt argument.
        /// </summary>
        private DateTimeEx currentTime = DateTimeEx.Now;

        /// <summary>
        /// Read it after the dialog returns OK; it then holds the value picked in ucDateTime1.
        /// </summary>
        public DateTimeEx CurrentTime
        {
            get { return currentTime; }
        }

        private bool Is24HourTime
        {
            get { return ucDateTime1.Is24Hour; }
            // The setter writes to the picker only when the value really changes, so assigning the
            // same mode does nothing.
            set
            {
                if (value != ucDateTime1.Is24Hour)
                {
                    ucDateTime1.Is24Hour = value;
                }
            }
        }

        /// <summary>
        /// When true, OK also sets the system clock and closes the form only if that succeeds.
        /// </summary>
        private bool isSetSystemTime = false;

        /// <summary>
        /// 初始化 <c>TimeEditForm</c> 类的新实例
        /// </summary>
        public TimeEditForm(bool setTime, DateTimeEx dt)
        {
            InitializeComponent();

            this.currentTime = dt;
            this.isSetSystemTime = setTime;
            // Follows the system's 12/24-hour setting rather than the designer's Is24Hour default.
            this.Is24HourTime = DateTimeEx.Is24HourFormat;

            this.SuspendLayout();

            titleBar.Style = TitleBarStyle.CancelOK;
            // With DialogResult.None, tapping OK does not close the form by itself; Ok_Click
            // decides whether it closes.
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Tapped += new EventHandler(this.Ok_Click);

            titleBar.IsShowHome = true;
            ucDateTime1.CurrentTime = (DateTime)dt;

            ucDateTime1.DateType = DateType.HourMinuteSecond;
            // The handler is also called once right away, so the title shows a time before the
            // first clock event arrives.
            SystemClock.OnDateTimeChanged += new OnDateTimeChangedHandler(this.SystemClock_OnDateTimeChanged);
            this.SystemClock_OnDateTimeChanged(this, this.currentTime);

            // The title bar's built-in home handler is detached and HomeButton_Tapped takes its
            // place.
            this.InterceptHomeKey = false;
            titleBar.HomeButton.Tapped -= new EventHandler(titleBar.btnHome_Tapped);
            titleBar.HomeButton.Tapped += new EventHandler(HomeButton_Tapped);

            this.ResumeLayout(false);
        }

        void HomeButton_Tapped(object sender, EventArgs e)
        {
            // The form is disabled first so no further taps are handled while it navigates away.
            this.Enabled = false;
            ToMainHome();
        }

        /// <summary>
        /// 初始化 <c>TimeEditForm</c> 类的新实例
        /// </summary>
        public TimeEditForm(bool setTime)
            : this(setTime, DateTimeEx.Now)
        {

        }

        /// <summary>
        /// 初始化 <c>TimeEditForm</c> 类的新实例
        /// </summary>
        public TimeEditForm(DateTimeEx dt)
            : this(true, dt)
        {

        }

        /// <summary>
        /// 初始化 <c>TimeEditForm</c> 类的新实例
        /// </summary>
        public TimeEditForm()
            : this(true, DateTimeEx.Now)
        {

        }

        /// <summary>
        /// 引发 Closing 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // A new delegate with the same target and method still removes the earlier
            // subscription. Removing it keeps the clock from calling into a closed form.
            SystemClock.OnDateTimeChanged -= new OnDateTimeChangedHandler(SystemClock_OnDateTimeChanged);
            base.OnClosing(e);
        }

        private void SystemClock_OnDateTimeChanged(object sender, DateTimeEx dt)
        {
            // UIThreadSafe runs the label update through the form's UI-thread helper, because the
            // clock event's thread is not controlled here.
            XmasCE.OS.UIHelper.UIThreadSafe(this, () =>
            {
                ucDateTime1.TitleText =dt.ToTimeString();
            });
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // CurrentTime is updated before any attempt to set the clock, so it holds the picked
            // value even if that attempt fails.
            this.currentTime = (DateTimeEx)this.ucDateTime1.CurrentTime;
            if (this.isSetSystemTime)
            {
                // The date comes from now and the time from the picker. For example, picking
                // 08:30:00 at any point today sets the clock to today at 08:30:00.
                DateTimeEx time = DateTimeEx.Now;
                bool ret = SystemClock.SetSystemTime(new DateTimeEx(time.Year,time.Month,time.Day,
                                                                   this.ucDateTime1.CurrentTime.Hour,
                                                                   this.ucDateTime1.CurrentTime.Minute,
                                                                   this.ucDateTime1.CurrentTime.Second));
                // If SetSystemTime returns false, DialogResult stays None and the form stays open.
                if (ret)
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
