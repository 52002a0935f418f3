/*
 * Stores the three column values in one array, which the date, time and span properties all read
 * and write; DateType decides what each entry means. Range gives each column's bounds, and the
 * day's bounds depend on the current year and month. OnTap steps and wraps values using those
 * bounds, and OnPaint draws from the array. Set DateType before any Current property, since Set
 * clamps the first column by the active type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components
{
    /// <summary>
    /// 日期/时间/时间跨度的设定控件: three columns (year month day, hour minute second, or hours
    /// minutes seconds by DateType); a tap on the upper half of a column counts it up, on the
    /// lower half down, wrapping within its range. TitleText is drawn above the columns.
    /// </summary>
    public class ucDateTime : ucBaseControl
    {
        private const int TitleHeight = 60;
        private readonly int[] values = { 2021, 1, 1 };

        public ucDateTime()
        {
            MinYear = 2021;
            MaxYear = 2048;
            MaxHour = 23;
            MaxHours = 9999;
            Is24Hour = true;
            TimeDateStr = string.Empty;
            ForeColor = ThemesManager.Theme.ForeColor;
            Size = new Size(430, 300);
        }

        private DateType dateType = DateType.YearMonthDay;
        public DateType DateType
        {
            get { return dateType; }
            // Changing the type only redraws. The array keeps its numbers, so a year stored in the
            // first column would then be read as an hour.
            set { dateType = value; Invalidate(); }
        }

        public bool Is24Hour { get; set; }
        public int MinYear { get; set; }
        public int MaxYear { get; set; }
        public int MinHour { get; set; }
        public int MaxHour { get; set; }
        public int MinHours { get; set; }
        public int MaxHours { get; set; }
        public string TimeDateStr { get; set; }

        private string titleText = string.Empty;
        public string TitleText
        {
            get { return titleText; }
            set { titleText = value ?? string.Empty; Invalidate(); }
        }

        public DateTime CurrentDate
        {
            // The day is cut to the month's length, so values 2023, 2, 30 give day 28.
            get { return new DateTime(values[0], values[1], Math.Min(values[2], DateTime.DaysInMonth(values[0], values[1]))); }
            set { Set(value.Year, value.Month, value.Day); }
        }

        public DateTime CurrentTime
        {
            // Offsets are added to today's midnight, so values 14, 5, 9 give 14:05:09 today. An
            // hour past 23 carries into a later day.
            get { return DateTime.Today.AddHours(values[0]).AddMinutes(values[1]).AddSeconds(values[2]); }
            set { Set(value.Hour, value.Minute, value.Second); }
        }

        public TimeSpan CurrentSpan
        {
            get { return new TimeSpan(values[0], values[1], values[2]); }
            // TotalHours is truncated, so a span of 1 day 12 hours 30 minutes stores 36, 30, 0.
            // Set then limits the hours to MinHours..MaxHours while the span type is active.
            set { Set((int)value.TotalHours, value.Minutes, value.Seconds); }
        }

        /// <summary>The first column is kept within its range, so a date of year 1 starts at MinYear.</summary>
        private void Set(int first, int second, int third)
        {
            int min, max;
            Range(0, out min, out max);
            values[0] = Math.Max(min, Math.Min(max, first));
            values[1] = second;
            values[2] = third;
            Invalidate();
        }

        /// <summary>The smallest and largest value of a column.</summary>
        private void Range(int column, out int min, out int max)
        {
            if (column == 0)
            {
                if (dateType == DateType.YearMonthDay) { min = MinYear; max = MaxYear; }
                else if (dateType == DateType.HourMinuteSecond) { min = MinHour; max = MaxHour; }
                else { min = MinHours; max = MaxHours; }
            }
            else if (dateType == DateType.YearMonthDay)
            {
                min = 1;
                // The day limit follows the current year and month, e.g. 28 for month 2 of 2023
                // and 29 for month 2 of 2024.
                max = column == 1 ? 12 : DateTime.DaysInMonth(values[0], values[1]);
            }
            else
            {
                min = 0;
                max = 59;
            }
        }

        protected override void OnTap(GestureEventArgs e)
        {
            base.OnTap(e);
            if (e.Y < TitleHeight)
                return;
            // X is scaled to a column: with a width of 430, X = 300 gives 900 / 430 = 2. Min keeps
            // an X equal to the width in column 2.
            int column = Math.Min(2, e.X * 3 / Width);
            int min, max;
            Range(column, out min, out max);
            // With a height of 300, the split is at 60 + 120 = 180, so Y = 100 counts up and Y =
            // 200 counts down.
            int v = values[column] + (e.Y < TitleHeight + (Height - TitleHeight) / 2 ? 1 : -1);
            // Stepping past either end wraps to the other end, e.g. month 12 up gives 1, and year
            // MinYear down gives MaxYear.
            values[column] = v > max ? min : v < min ? max : v;
            // After the year or month changes, the day is cut to the new month's length. For
            // example, day 31 stays 31 while the month steps from 1 to 2 of 2023, and is then cut
            // to 28.
            if (dateType == DateType.YearMonthDay)
                values[2] = Math.Min(values[2], DateTime.DaysInMonth(values[0], values[1]));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (Brush brush = new SolidBrush(ForeColor))
            using (Pen pen = new Pen(ForeColor))
            {
                g.DrawString(titleText, Font, brush, new RectangleF(0, 0, Width, TitleHeight), sf);
                int w = Width / 3, h = Height - TitleHeight, mid = TitleHeight + h / 2;
                for (int i = 0; i < 3; i++)
                {
                    int v = values[i];
                    // The 12-hour form changes only the drawn number, e.g. 0 shows as 12 and 13 as
                    // 1; the stored hour stays in 0..23.
                    if (i == 0 && dateType == DateType.HourMinuteSecond && !Is24Hour)
                        v = v % 12 == 0 ? 12 : v % 12;
                    Rectangle r = new Rectangle(i * w + 4, TitleHeight, w - 8, h - 1);
                    g.DrawRectangle(pen, r);
                    g.DrawString("+", Font, brush, new RectangleF(r.X, r.Y, r.Width, h / 3), sf);
                    g.DrawString(v.ToString(i == 0 ? "0" : "00"), Font, brush, new RectangleF(r.X, mid - h / 6, r.Width, h / 3), sf);
                    g.DrawString("-", Font, brush, new RectangleF(r.X, r.Bottom - h / 3, r.Width, h / 3), sf);
                }
            }
        }
    }
}
