namespace SOLVIZA.Core
{
    /// <summary>The member of Helper that SOLVIZA.Windows.Forms calls.</summary>
    public static partial class Helper
    {
        /// <summary>Seconds as "mm:ss", or "h:mm:ss" from an hour on.</summary>
        public static string GetTimeStr(int seconds)
        {
            if (seconds < 0)
                seconds = 0;
            int hours = seconds / 3600, minutes = seconds / 60 % 60, rest = seconds % 60;
            return hours > 0 ? string.Format("{0}:{1:00}:{2:00}", hours, minutes, rest) : string.Format("{0:00}:{1:00}", minutes, rest);
        }
    }
}
