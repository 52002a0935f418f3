/*
 * Dialog for picking a date, shown with Cancel and OK buttons and a title that tracks the system
 * clock's current date. OK either just records the picked date or also sets the system clock to
 * that date while keeping the current time of day. It leaves the form open if setting the clock
 * fails. The parameterless and single-argument constructors default to setting the system date and
 * to starting from now.
 */
namespace SOLVIZA.UI.Components
{
    using SOLVIZA.Windows.Forms;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using XmasCE.Application.Core;
    using XmasCE.OS;

    public class DateEditForm : ucThreadForm
    {
        private DateTimeEx currentDate = DateTimeEx.Now;
        private bool isSetSystemDate = false;
        private ucTitleBar titleBar;
        private ucDateTime ucDateTime1;
        private System.ComponentModel.IContainer components = null;

        public DateEditForm(bool isSetDate, DateTimeEx dt)
        {
            this.InitializeComponent();
            isSetSystemDate = isSetDate;
            currentDate = dt;
            this.SuspendLayout();
            titleBar.Style = TitleBarStyle.CancelOK;
            // With no automatic DialogResult, OK does not close the form by itself; Ok_Click
            // decides.
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Tapped += Ok_Click;
            titleBar.IsShowHome = true;
            // The picker receives only the date part.
            ucDateTime1.CurrentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
            ucDateTime1.DateType = DateType.YearMonthDay;
            SystemClock.OnDateTimeChanged += SystemClock_OnDateTimeChanged;
            // Shows the starting date right away instead of waiting for the first clock event.
            SystemClock_OnDateTimeChanged(this, currentDate);
            this.InterceptHomeKey = false;
            // Swaps the title bar's default home handler for one that disables this form before
            // going home.
            titleBar.HomeButton.Tapped -= titleBar.btnHome_Tapped;
            titleBar.HomeButton.Tapped += HomeButton_Tapped;
            this.ResumeLayout(false);
        }
 
        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            this.Enabled = false;
            this.ToMainHome();
        }
 
        public DateEditForm(bool isSetSystemDate)
            : this(isSetSystemDate, DateTimeEx.Now)
        {
        }

        public DateEditForm(DateTimeEx dt)
            : this(true, dt)
        {
        }

        public DateEditForm() : this(true, DateTimeEx.Now)
        {
        }

        public string Title
        {
            set 
            {
                this.titleBar.Title = value;
            }
            get
            {
                return this.titleBar.Title;
            }
        }

        private void SystemClock_OnDateTimeChanged(object sender, DateTimeEx dt)
        {
            // The label update is handed to UIHelper.UIThreadSafe with this form, not applied
            // directly in the event handler.
            UIHelper.UIThreadSafe(this,
                delegate
                {
                    this.ucDateTime1.TitleText = dt.ToDateString();
                });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The subscription is made on the SystemClock type itself, so it is removed here to
            // stop calls into a closing form.
            SystemClock.OnDateTimeChanged -= SystemClock_OnDateTimeChanged;
            base.OnClosing(e);
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // Stored before any clock change, so CurrentDateEx holds the picked date even when
            // SetSystemTime fails.
            currentDate = (DateTimeEx)this.ucDateTime1.CurrentDate;
            if (isSetSystemDate)
            {
                DateTimeEx now = DateTimeEx.Now;
                // Combines the picked year, month and day with the current hour, minute and
                // second, and the form stays open if this returns false.
                if (SystemClock.SetSystemTime(new DateTimeEx(this.ucDateTime1.CurrentDate.Year, this.ucDateTime1.CurrentDate.Month, this.ucDateTime1.CurrentDate.Day, now.Hour, now.Minute, now.Second)))
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            else
                this.DialogResult = DialogResult.OK;
        }

        public DateTimeEx CurrentDateEx
        {
            get 
            {
                return currentDate;
            }
        }

        public DateTime CurrentDate
        {
            get
            {
                // Drops the time of day.
                return new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The BackOK style set here is replaced with CancelOK by the constructor, and the picker's
        /// years are limited to MinYear through MaxYear.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.ucDateTime1 = new ucDateTime();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackOK;
            this.titleBar.TabIndex = 7;
            // 
            // ucDateTime1
            // 
            this.ucDateTime1.DateType = SOLVIZA.UI.Components.DateType.YearMonthDay;
            this.ucDateTime1.Is24Hour = false;
            this.ucDateTime1.Location = new System.Drawing.Point(23, 270);
            this.ucDateTime1.MaxHour = 23;
            this.ucDateTime1.MaxHours = 9999;
            this.ucDateTime1.MaxYear = 2048;
            this.ucDateTime1.MinHour = 0;
            this.ucDateTime1.MinHours = 0;
            this.ucDateTime1.MinYear = 2021;
            this.ucDateTime1.Name = "ucDateTime1";
            this.ucDateTime1.TabIndex = 8;
            this.ucDateTime1.TimeDateStr = "";
            this.ucDateTime1.TitleText = "";
            // 
            // DateEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucDateTime1);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DateEditForm";
            this.Text = "DateEditForm";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Shows or hides the title bar's home button.
        /// </summary>
        public void DisplayHomeButton(bool enable)
        {
            this.titleBar.IsShowHome = enable;
        }
    }
}
