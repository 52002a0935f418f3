// Stand-in for the outside framework's XmasCE.Application.Core.SystemClock (the members 021's date
// and time editors call): setting the clock and telling who listens. A program may not set this
// machine's clock: the clock set here is its difference from the machine's (Offset), kept in the
// file that SOLVIZA_CLOCK names, which the device's clock (stubs/DeviceHost/clock.c, preloaded by
// DeviceHost.exe) adds to every time the process reads. Mono's Windows Forms timers run by that
// clock, so those running are moved with it, as Windows CE's timers run by its tick count.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace XmasCE.Application.Core
{
    public delegate void OnDateTimeChangedHandler(object sender, DateTimeEx dt);

    public static partial class SystemClock
    {
        private static readonly string ClockFile = Environment.GetEnvironmentVariable("SOLVIZA_CLOCK");

        public static event OnDateTimeChangedHandler OnDateTimeChanged;

        /// <summary>How far the clock set by SetSystemTime is ahead of the machine's.</summary>
        public static TimeSpan Offset
        {
            get
            {
                double seconds;
                return !string.IsNullOrEmpty(ClockFile) && File.Exists(ClockFile)
                    && double.TryParse(File.ReadAllText(ClockFile).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)
                    ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
            }
        }

        /// <summary>Sets the clock; false where the process does not run on the device's clock.</summary>
        public static bool SetSystemTime(DateTimeEx time)
        {
            if (string.IsNullOrEmpty(ClockFile))
                return false;
            TimeSpan change = (DateTime)time - DateTimeEx.Now;
            // Written whole, then put in the old file's place: the clock reads it at any time.
            File.WriteAllText(ClockFile + ".new", (Offset + change).TotalSeconds.ToString("+0.000;-0.000", CultureInfo.InvariantCulture) + "\n");
            if (File.Exists(ClockFile))
                File.Replace(ClockFile + ".new", ClockFile, null);
            else
                File.Move(ClockFile + ".new", ClockFile);
            MoveTimers(change);
            OnDateTimeChangedHandler handler = OnDateTimeChanged;
            if (handler != null)
                handler(null, time);
            return true;
        }

        /// <summary>Moves the expiry of each running Windows Forms timer (Mono's X11 driver) by the change.</summary>
        private static void MoveTimers(TimeSpan change)
        {
            const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            Assembly forms = typeof(System.Windows.Forms.Timer).Assembly;
            Type driver = forms.GetType("System.Windows.Forms.XplatUIX11");
            Type queue = forms.GetType("System.Windows.Forms.XEventQueue");
            FieldInfo expires = typeof(System.Windows.Forms.Timer).GetField("expires", Any);
            Hashtable queues = driver == null ? null : driver.GetField("MessageQueues", Any).GetValue(null) as Hashtable;
            if (queues == null || queue == null || expires == null)
                return;
            ArrayList lists = new ArrayList(queues.Values);
            for (int i = 0; i < lists.Count; i++)
                lists[i] = queue.GetField("timer_list", Any).GetValue(lists[i]);
            lists.Add(driver.GetField("unattached_timer_list", Any).GetValue(null));
            foreach (ArrayList timers in lists)
                foreach (System.Windows.Forms.Timer timer in timers.ToArray())
                    expires.SetValue(timer, (DateTime)expires.GetValue(timer) + change);
        }
    }
}
