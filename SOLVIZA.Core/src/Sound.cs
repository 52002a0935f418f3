/*
 * Plays the device's feedback sounds and an over-range alarm. Initialize must run first: it loads
 * each wave file from FilePath.Waves and then clamps the output volume through
 * Multimedia.InitializeVolume. Every play method skips a sound that is still null and stays silent
 * while AgingExecuting is set. Prompt, Touch and Camera also check their SystemSettings flag.
 * StartOverRangeAlarm and StopOverRangeAlarm share one call count under a lock, so nested callers
 * keep a single timer ticking until the last Stop.
 */
using XmasCE.Media.Audios;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Core
{
    public class Sound
    {
        private const int OverRangeAlarmInterval = 1300;

        /// <summary>
        /// Created stopped (an infinite due time); it only runs after StartOverRangeAlarm.
        /// </summary>
        private static System.Threading.Timer _OverRangeAlarmTimer = new System.Threading.Timer(OverRangeAlarmTick, null, System.Threading.Timeout.Infinite, OverRangeAlarmInterval);
        private static int _OverRangeAlarmCalledCount = 0;
        private static object syncObject = new object();

        /// <summary>
        /// A public flag that silences every sound and each alarm tick while it is true.
        /// </summary>
        public static bool AgingExecuting = false;

        private static IAudio touchSound = null;
        private static IAudio alarmSound = null;
        private static IAudio promptSound = null;
        private static IAudio errorSound = null;
        private static IAudio cameraSound = null;
        private static IAudio notifySound = null;
        private static IAudio loginSound = null;

        public static void Initialize()
        {
            // If one wave fails to load, the assignments after it are skipped and those sounds
            // stay as they were; the play methods then skip the null ones.
            try
            {
                TouchSound = new XmasCE.Media.Audios.Wave(string.Format(@"{0}/menusel.wav", FilePath.Waves));
                AlarmSound = new XmasCE.Media.Audios.Wave(string.Format(@"{0}/infbeg.wav", FilePath.Waves));
                PromptSound = new XmasCE.Media.Audios.Wave(string.Format(@"{0}/question.wav", FilePath.Waves));
                ErrorSound = new XmasCE.Media.Audios.Wave(string.Format(@"{0}/exclam.wav", FilePath.Waves));
                CameraSound = new XmasCE.Media.Audios.Wave(string.Format(@"{0}/camera.wav", FilePath.Waves));
                // Login reuses the same question.wav file as Prompt.
                LoginSound = new XmasCE.Media.Audios.Wave(string.Format(@"{0}/question.wav", FilePath.Waves));
                NotifySound = new Wave(string.Format(@"{0}/notify.wav", FilePath.Waves));
            }
            catch
            {
            }
            // Runs even when loading the sounds failed.
            SOLVIZA.Core.Platform.Multimedia.InitializeVolume();
        }

        public static void Error()
        {
            if (ErrorSound != null && !AgingExecuting) ErrorSound.PlaySound();
        }

        public static void Alarm()
        {
            if (AlarmSound != null && !AgingExecuting) AlarmSound.PlaySound();
        }

        public static void Prompt()
        {
            if (SystemSettings.PromptBeepEnable && PromptSound != null && !AgingExecuting) PromptSound.PlaySound();
        }

        public static void Touch()
        {
            if (SystemSettings.TouchBeepEnable && TouchSound != null && !AgingExecuting)
            {
                // A touch plays the notify sound before the touch sound.
                if (NotifySound != null) NotifySound.PlaySound();
                TouchSound.PlaySound();
            }
        }

        public static void Camera()
        {
            if (SystemSettings.CameraBeepEnable && CameraSound != null && !AgingExecuting) CameraSound.PlaySound();
        }

        public static void Login()
        {
            if (LoginSound != null && !AgingExecuting)
            {
                LoginSound.PlaySound();
            }
        }

        public static void StartOverRangeAlarm()
        {
            lock (syncObject)
            {
                // The first call starts the alarm at once; later calls only count. Start, Start,
                // Stop leaves the count at 1 and the alarm still sounding; a second Stop ends it.
                if (_OverRangeAlarmCalledCount <= 0)
                {
                    _OverRangeAlarmCalledCount = 1;
                    _OverRangeAlarmTimer.Change(0, OverRangeAlarmInterval);
                }
                else
                    _OverRangeAlarmCalledCount++;
            }
        }

        public static void StopOverRangeAlarm()
        {
            lock (syncObject)
            {
                // An extra Stop when the count is already 0 keeps it at 0 instead of going
                // negative.
                if (_OverRangeAlarmCalledCount <= 1)
                {
                    _OverRangeAlarmCalledCount = 0;
                    _OverRangeAlarmTimer.Change(System.Threading.Timeout.Infinite, 0);
                }
                else
                {
                    _OverRangeAlarmCalledCount--;
                }
            }
        }

        private static void OverRangeAlarmTick(object state)
        {
            // Runs on a timer thread every 1300 ms. The setting is read on each tick, so turning
            // it off mutes the alarm without stopping the timer.
            if (SystemSettings.OverRangeBeepEnable && !AgingExecuting) Alarm();
        }

        public static IAudio TouchSound
        {
            get { return Sound.touchSound; }
            set { Sound.touchSound = value; }
        }

        public static IAudio AlarmSound
        {
            get { return Sound.alarmSound; }
            set { Sound.alarmSound = value; }
        }

        public static IAudio PromptSound
        {
            get { return Sound.promptSound; }
            set { Sound.promptSound = value; }
        }

        public static IAudio ErrorSound
        {
            get { return Sound.errorSound; }
            set { Sound.errorSound = value; }
        }

        public static IAudio CameraSound
        {
            get { return cameraSound; }
            set { cameraSound = value; }
        }

        public static IAudio NotifySound
        {
            get { return Sound.notifySound; }
            set { Sound.notifySound = value; }
        }

        public static IAudio LoginSound
        {
            get { return Sound.loginSound; }
            set { Sound.loginSound = value; }
        }
    }
}
