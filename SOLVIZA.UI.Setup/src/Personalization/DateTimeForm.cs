/*
 * Shows the time, date, date format, date separator and time zone as rows, plus a 24-hour switch,
 * and keeps the first three rows current from SystemClock events. Tapping a row opens an edit
 * dialog or a radio list, and the choice is written back to DateTimeEx or TimeZoneEx. The
 * constructor subscribes to SystemClock.OnDateTimeChanged and turns off the status bar's date tap;
 * OnClosing undoes both, so the two must stay paired.
 */
using System;
using SOLVIZA.UI.Base;
using SOLVIZA.Windows.Forms;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using SOLVIZA.Resources;
using XmasCE.Application.Core;

namespace SOLVIZA.UI.Setup.Personalization
{
    public class DateTimeForm : SOLVIZA.UI.Components.ucThreadForm
    {
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here unless set
            // elsewhere.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Shows the date, the time and their formats as they are set, and follows the clock
        /// until the form closes. The status bar's date button is off while the form is open.
        /// </summary>
        public DateTimeForm()
        {
            InitializeComponent();
            SuspendLayout();
            titleBar.Title = StringsManager.GetString("DateTime_Title");
            // The title bar's own home handler is removed so that only HomeButton_Tapped runs on a
            // home tap.
            titleBar.HomeButton.Tapped -= titleBar.btnHome_Tapped;
            titleBar.HomeButton.Tapped += HomeButton_Tapped;
            lbDateSeparator.TailText = DateTimeEx.DateSeparator.ToString();
            lbTimeZone.TailText = TimeZoneEx.SystemTimeZone == null ? string.Empty : TimeZoneEx.SystemTimeZone.DisplayName;
            lb24Hours.SwitchOn = DateTimeEx.Is24HourFormat;
            // Calling the handler directly fills the time, date and format rows before the first
            // clock event arrives.
            SystemClock_OnDateTimeChanged(this, DateTimeEx.Now);
            SystemClock.OnDateTimeChanged += new OnDateTimeChangedHandler(SystemClock_OnDateTimeChanged);
            // The same _InSOLVIZAThread test in OnClosing picks the status bar instance to
            // re-enable, so the two branches must match.
            if (_InSOLVIZAThread)
                SOLVIZA.UI.Base.ucStatusBar.Entity.SetTappedDateTimeEventEnable(false);
            else
                SOLVIZA.UI.Base.ucStatusBar.SDCEntity.SetTappedDateTimeEventEnable(false);
            ResumeLayout(false);
        }

        #region Windows Form Design
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.lbTime = new ucListItem();
            this.lbDate = new ucListItem();
            this.lbDateFormat = new ucListItem();
            this.lbDateSeparator = new ucListItem();
            this.lbTimeZone = new ucListItem();
            this.lb24Hours = new ucLabelSwitch();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnlyTitle;
            this.titleBar.TabIndex = 0;
            // 
            // lbTime
            // 
            this.lbTime.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbTime.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbTime.HeadText = "DateTime_Time";
            this.lbTime.LocalizableHeadTextKeyword = "DateTime_Time";
            this.lbTime.Location = new System.Drawing.Point(0, 195);
            this.lbTime.Name = "lbTime";
            this.lbTime.Size = new System.Drawing.Size(480, 75);
            this.lbTime.TabIndex = 1;
            this.lbTime.Text = "DateTime_Time";

            this.lbTime.Tapped += new System.EventHandler(this.lbTime_Tapped);
            // 
            // lbDate
            // 
            this.lbDate.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbDate.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbDate.HeadText = "DateTime_Date";
            this.lbDate.LocalizableHeadTextKeyword = "DateTime_Date";
            this.lbDate.Location = new System.Drawing.Point(0, 120);
            this.lbDate.Name = "lbDate";
            this.lbDate.Size = new System.Drawing.Size(480, 75);
            this.lbDate.TabIndex = 1;
            this.lbDate.Text = "DateTime_Date";

            this.lbDate.Tapped += new System.EventHandler(this.lbDate_Tapped);
            // 
            // lbDateFormat
            // 
            this.lbDateFormat.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbDateFormat.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbDateFormat.HeadText = "DateTime_DateFormat";
            this.lbDateFormat.LocalizableHeadTextKeyword = "DateTime_DateFormat";
            this.lbDateFormat.Location = new System.Drawing.Point(0, 270);
            this.lbDateFormat.Name = "lbDateFormat";
            this.lbDateFormat.Size = new System.Drawing.Size(480, 75);
            this.lbDateFormat.TabIndex = 1;
            this.lbDateFormat.Text = "DateTime_DateFormat";

            this.lbDateFormat.Tapped += new System.EventHandler(this.lbDateFormat_Tapped);
            // 
            // lbDateSeparator
            // 
            this.lbDateSeparator.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbDateSeparator.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbDateSeparator.HeadText = "DateTime_Separator";
            this.lbDateSeparator.LocalizableHeadTextKeyword = "DateTime_Separator";
            this.lbDateSeparator.Location = new System.Drawing.Point(0, 345);
            this.lbDateSeparator.Name = "lbDateSeparator";
            this.lbDateSeparator.Size = new System.Drawing.Size(480, 75);
            this.lbDateSeparator.TabIndex = 1;
            this.lbDateSeparator.Text = "DateTime_Separator";
            
            this.lbDateSeparator.Tapped += new System.EventHandler(this.lbDateSeparator_Tapped);
            // 
            // lbTimeZone
            // 
            this.lbTimeZone.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbTimeZone.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbTimeZone.HeadText = "TimeZone";
            this.lbTimeZone.LocalizableHeadTextKeyword="TimeZone";
            this.lbTimeZone.Location = new System.Drawing.Point(0, 420);
            this.lbTimeZone.Name = "lbTimeZone";
            this.lbTimeZone.Size = new System.Drawing.Size(480, 75);
            this.lbTimeZone.TabIndex = 1;
            this.lbTimeZone.Text = "TimeZone";
           
            this.lbTimeZone.Tapped += new System.EventHandler(this.lbTimeZone_Tapped);

            //
            // lb24Hours
            // 
            this.lb24Hours.Alignment = SOLVIZA.Windows.Forms.Alignment.VCenter;
            this.lb24Hours.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lb24Hours.BottomBorder = false;
            this.lb24Hours.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lb24Hours.HeadText = "24HourTime";
            this.lb24Hours.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.Left;
            this.lb24Hours.HeadTextWidth = 400;
            this.lb24Hours.IsShowColon = false;
            this.lb24Hours.LocalizableHeadTextKeyword = "24HourTime";
            this.lb24Hours.Location = new System.Drawing.Point(0, 495);
            this.lb24Hours.Name = "lb24Hours";
            this.lb24Hours.Size = new System.Drawing.Size(480, 75);
            this.lb24Hours.SwitchOn = false;
            this.lb24Hours.TabIndex = 3;
            this.lb24Hours.Text = "ucLabelSwitch1";
            this.lb24Hours.TopBorder = false;
            this.lb24Hours.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.lb24Hours_OnOptionsSelectedChanged);
            // 
            // DateTimeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);

            this.Controls.Add(this.lb24Hours);
            this.Controls.Add(this.lbTimeZone);
            this.Controls.Add(this.lbDateSeparator);
            this.Controls.Add(this.lbDateFormat);
            this.Controls.Add(this.lbDate);
            this.Controls.Add(this.lbTime);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DateTimeForm";
            this.Text = "DateTimeEditForm";
            this.ResumeLayout(false);

        }
        #endregion
        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            // Disabling the form stops it from taking further taps while ToMainHome runs.
            this.Enabled = false;
            this.ToMainHome();
        }

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private ucListItem lbTime;
        private ucListItem lbDate;
        private ucListItem lbDateFormat;
        private ucListItem lbDateSeparator;
        private ucListItem lbTimeZone;
        private ucLabelSwitch lb24Hours;
        private System.ComponentModel.IContainer components;

        private void SystemClock_OnDateTimeChanged(object sender, DateTimeEx dt)
        {
            // The first delegate updates the rows, and the second removes this handler from
            // SystemClock.
            XmasCE.OS.UIHelper.UIThread(this, delegate()
            {
                this.lbTime.TailText = dt.ToTimeString();
                this.lbDate.TailText = dt.ToDateString();
                // The format row reads DateTimeEx.FinalDateFormat, not dt, so a new format or
                // separator shows on the next clock event.
                this.lbDateFormat.TailText = DateTimeEx.FinalDateFormat;

            }, delegate()
            {
                SystemClock.OnDateTimeChanged -= new OnDateTimeChangedHandler(SystemClock_OnDateTimeChanged);
            });

        }       

        private void lb24Hours_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // The switch state is written straight to the setting with no confirmation step.
            DateTimeEx.Is24HourFormat = lb24Hours.SwitchOn;
        }

        private void lbTime_Tapped(object sender, EventArgs e)
        {
            SOLVIZA.UI.Components.TimeEditForm sub = new SOLVIZA.UI.Components.TimeEditForm();
            sub.Title = StringsManager.GetString("DateTime_Time");
            // ShowDialog blocks until the editor closes; the time row changes only when the clock
            // raises its event.
            sub.ShowDialog();
            sub.Dispose();
        }

        private void lbDate_Tapped(object sender, EventArgs e)
        {
            SOLVIZA.UI.Components.DateEditForm sub = new SOLVIZA.UI.Components.DateEditForm(true);
            sub.Title = StringsManager.GetString("DateTime_Date");
           
            sub.ShowDialog();
            sub.Dispose();
        }

        private void lbDateFormat_Tapped(object sender, EventArgs e)
        {
            string[] options = new string[DateTimeEx.DateFormats.Length];
            int selectedIndex = -1;
            for (int i = 0; i < DateTimeEx.DateFormats.Length; i++)
            {
                // Spaces in each format are replaced by the current separator for display, so
                // "yyyy MM dd" with '/' shows as "yyyy/MM/dd". selectedIndex stays -1 if no format
                // matches.
                options[i] = DateTimeEx.DateFormats[i].Replace(' ', DateTimeEx.DateSeparator);
                if (DateTimeEx.DateFormats[i] == DateTimeEx.DateFormat)
                {
                    selectedIndex = i;
                }
            }
            using (SOLVIZA.UI.Components.Components.RadioListForm form = new SOLVIZA.UI.Components.Components.RadioListForm(StringsManager.GetString("DateTime_DateFormat"), options, selectedIndex))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // The options keep the order of DateFormats, so the selected index maps
                    // straight back.
                    DateTimeEx.DateFormat = DateTimeEx.DateFormats[form.SelectedIndex];
                }
            }
        }

        private void lbDateSeparator_Tapped(object sender, EventArgs e)
        {
            string[] options = new string[DateTimeEx.DateSeparators.Length];
            int selectedIndex = -1;
            for (int i = 0; i < DateTimeEx.DateSeparators.Length; i++)
            {
                options[i] = DateTimeEx.DateSeparators[i].ToString();
                if (DateTimeEx.DateSeparators[i] == DateTimeEx.DateSeparator)
                {
                    selectedIndex = i;
                }
            }

            // The first two entries are swapped, so the list shows DateSeparators[1], then [0],
            // then [2] onward. This needs at least two separators.
            string t = string.Empty;
            t = options[1];
            options[1] = options[0];
            options[0] = t;

            // Maps a separator index to its displayed position: 0 becomes 1, 1 becomes 0, and
            // anything above 1 becomes 2. A -1 (no match) also becomes 1.
            selectedIndex = selectedIndex > 1 ? 2 : (selectedIndex > 0 ? 0 : 1);

            using (SOLVIZA.UI.Components.Components.RadioListForm form = new SOLVIZA.UI.Components.Components.RadioListForm(StringsManager.GetString("DateTime_Separator"), options, selectedIndex))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Reverses the display mapping: position 0 gives DateSeparators[1], 1 gives
                    // [0], and any position from 2 up gives [2].
                    DateTimeEx.DateSeparator = DateTimeEx.DateSeparators[form.SelectedIndex > 1 ? 2 : (form.SelectedIndex > 0 ? 0 : 1)];
                    // Only the separator row is refreshed here; the date and format rows pick up
                    // the change from the next clock event.
                    lbDateSeparator.TailText = DateTimeEx.DateSeparator.ToString();
                }
            }
        }

        private void lbTimeZone_Tapped(object sender, EventArgs e)
        {
            List<string> options = new List<string>();
            int selIndex = -1;
            int index = 0;
            // ForEach supplies no index, so index counts positions by hand. selIndex stays -1 if
            // the system zone matches no list entry.
            iTimeZoneInfo.TimeZoneInfoList.ForEach(x =>
                {
                    options.Add(x.ToString());
                    if (x == TimeZoneEx.SystemTimeZone)
                        selIndex = index;
                    index++;
                }
            );

            using (SOLVIZA.UI.Components.Components.RadioListForm form = new SOLVIZA.UI.Components.Components.RadioListForm(StringsManager.GetString("TimeZone"), options.ToArray(), selIndex))
            {
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // A selection of -1 or one past the list end sets nothing and plays the error
                    // sound instead.
                    if (form.SelectedIndex >= 0 && form.SelectedIndex < iTimeZoneInfo.TimeZoneInfoList.Count)
                    {
                        TimeZoneEx.SystemTimeZone = iTimeZoneInfo.TimeZoneInfoList[form.SelectedIndex];
                        lbTimeZone.TailText = TimeZoneEx.SystemTimeZone.DisplayName;
                        // The new zone is saved to the profile only after both SystemTimeZone and
                        // the row are updated.
                        TimeZoneEx.SaveProfile();
                    }
                    else
                        SOLVIZA.Core.Sound.Error();
                }
            }
        }
        #region Events
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // constructor's subscription.
            SystemClock.OnDateTimeChanged -= new OnDateTimeChangedHandler(SystemClock_OnDateTimeChanged);
            if (_InSOLVIZAThread)
                SOLVIZA.UI.Base.ucStatusBar.Entity.SetTappedDateTimeEventEnable(true);
            else
                SOLVIZA.UI.Base.ucStatusBar.SDCEntity.SetTappedDateTimeEventEnable(true);
            base.OnClosing(e);
        }
        #endregion

    }

}
