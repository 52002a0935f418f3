/*
 * Keeps over-range alarm limits for fieldbus and pressure readings as static values backed by the
 * OverRange.Config profile. The static constructor reads every key once, keeping each field's
 * default when a key is missing or does not parse. The private setters write the profile first and
 * update the cached field only when that write reports success. All reads and writes share one
 * profile object, which is created on first use.
 */
using SOLVIZA.Core.Settings;
using XmasCE.Conversion;
using XmasCE.IO.Profile;
using XmasCE.OS;

namespace SOLVIZA.Core.Settings
{
    /// <summary>
    /// Over-range alarm limits for fieldbus and pressure, loaded once on first use and changed only
    /// by this class.
    /// </summary>
    public class OverRangeProfile
    {
        #region Profile

        /// <summary>
        /// Shared by the static constructor and every setter. It stays null until the Profile
        /// getter is first read.
        /// </summary>
        private static iProfile _profile = null;

        private static iProfile Profile
        {
            get
            {
                // The profile file is opened on first access and then reused.
                if (_profile == null)
                    _profile = new iProfile(string.Format("{0}/OverRange.Config", FilePath.Profiles_Config));
                return _profile;
            }
        }

        #endregion

        #region Limits

        #region Fieldbus

        /// <summary>
        /// Section under which the alarm switch and the four fieldbus limits are stored.
        /// </summary>
        private static readonly string FieldbusGeneralSection = "" +
"FieldbusGeneral";

        private static bool _ApplyFielbusOverrangeAlarm = false;

        public static bool ApplyFielbusOverrangeAlarm
        {
            get { return _ApplyFielbusOverrangeAlarm; }
            // The setter is private, so only this class can change the switch. If SetValue returns
            // false, the field keeps its old value and the change is lost without any error.
            private set
            {
                if (Profile.SetValue(FieldbusGeneralSection, "ApplyFielbusOverrangeAlarm", value))
                {
                    _ApplyFielbusOverrangeAlarm = value;
                }
            }
        }

        /// <summary>
        /// Float literals widen to double, so 0.02f is stored as about 0.0199999996, not exactly
        /// 0.02.
        /// </summary>
        private static double _FieldbusLowLimit = 0.02f;

        public static double FieldbusLowLimit
        {
            get { return _FieldbusLowLimit; }
            private set
            {
                // NaN and both infinities fail this range check and are rejected, as are exactly
                // MinValue and MaxValue. The in-memory value changes only after the profile write
                // reports success.
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(FieldbusGeneralSection, "FieldbusLowLimit", value)) { _FieldbusLowLimit = value; }
            }
        }

        /// <summary>
        /// As with the other float literals here, 0.1f widens to about 0.100000001 rather than
        /// exactly 0.1.
        /// </summary>
        private static double _FieldbusLowLowLimit = 0.1f;

        public static double FieldbusLowLowLimit
        {
            get { return _FieldbusLowLowLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(FieldbusGeneralSection, "FieldbusLowLowLimit", value)) { _FieldbusLowLowLimit = value; }
            }
        }

        /// <summary>
        /// 0.05f widens to about 0.0500000007.
        /// </summary>
        private static double _FieldbusHighLimit = 0.05f;

        public static double FieldbusHighLimit
        {
            get { return _FieldbusHighLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(FieldbusGeneralSection, "FieldbusHighLimit", value)) { _FieldbusHighLimit = value; }
            }
        }

        private static double _FieldbusHighHighLimit = 0.1f;

        public static double FieldbusHighHighLimit
        {
            get { return _FieldbusHighHighLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(FieldbusGeneralSection, "FieldbusHighHighLimit", value)) { _FieldbusHighHighLimit = value; }
            }
        }

        #endregion

        #region Pressure

        /// <summary>
        /// Section for the four pressure limits and the module zero limit.
        /// </summary>
        private static readonly string PGeneralSection = "PressureGeneral";

        /// <summary>
        /// All four pressure limits start from the same 0.1f default until the profile supplies a
        /// value.
        /// </summary>
        private static double _PLowLimit = 0.1f;

        public static double PLowLimit
        {
            get { return _PLowLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(PGeneralSection, "PLowLimit", value))
                { _PLowLimit = value; }
            }
        }

        private static double _PLowLowLimit = 0.1f;

        public static double PLowLowLimit
        {
            get { return _PLowLowLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(PGeneralSection, "PLowLowLimit", value))
                { _PLowLowLimit = value; }
            }
        }

        private static double _PHighLimit = 0.1f;

        public static double PHighLimit
        {
            get { return _PHighLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(PGeneralSection, "PHighLimit", value))
                { _PHighLimit = value; }
            }
        }

        private static double _PHighHighLimit = 0.1f;

        public static double PHighHighLimit
        {
            get { return _PHighHighLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(PGeneralSection, "PHighHighLimit", value))
                { _PHighHighLimit = value; }
            }
        }

        /// <summary>
        /// 0.01f widens to about 0.00999999978.
        /// </summary>
        private static double _ModuleZeroLimit = 0.01f;

        public static double ModuleZeroLimit
        {
            get { return _ModuleZeroLimit; }
            private set
            {
                if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(PGeneralSection, "ModuleZeroLimit", value))
                { _ModuleZeroLimit = value; }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Field initializers run first, so a key that is missing or unparseable keeps its default
        /// value.
        /// </summary>
        static OverRangeProfile()
        {
            #region Profile

            // At design time no file is read and every limit keeps its default.
            if (!Utility.IsDesignTime)
            {

                #region Fieldbus

                // The value is parsed into a local first, so a failed parse leaves the field at
                // its false default instead of overwriting it.
                bool bv;
                if (TextConverter.TryParse(Profile.GetValue(FieldbusGeneralSection, "ApplyFielbusOverrangeAlarm"), out bv))
                    _ApplyFielbusOverrangeAlarm = bv;

                // d is reused for every double key. Each field is assigned only when its own parse
                // succeeds, so one bad entry does not disturb the others.
                double d;
                // Values loaded here bypass the setters, so neither the MinValue/MaxValue range
                // check nor a profile write is applied to them. Whatever text parses is taken as
                // it is.
                if (TextConverter.TryParse(Profile.GetValue(FieldbusGeneralSection, "FieldbusLowLimit"), out d))
                    _FieldbusLowLimit = d;

                if (TextConverter.TryParse(Profile.GetValue(FieldbusGeneralSection, "FieldbusLowLowLimit"), out d))
                    _FieldbusLowLowLimit = d;

                if (TextConverter.TryParse(Profile.GetValue(FieldbusGeneralSection, "FieldbusHighLimit"), out d))
                    _FieldbusHighLimit = d;

                if (TextConverter.TryParse(Profile.GetValue(FieldbusGeneralSection, "FieldbusHighHighLimit"), out d))
                    _FieldbusHighHighLimit = d;

                #endregion

                #region Pressure

                // The pressure keys follow the same pattern in their own section. Each one is
                // tried on its own and keeps its default on failure.
                if (TextConverter.TryParse(Profile.GetValue(PGeneralSection, "PLowLimit"), out d)) _PLowLimit = d;

                if (TextConverter.TryParse(Profile.GetValue(PGeneralSection, "PLowLowLimit"), out d)) _PLowLowLimit = d;

                if (TextConverter.TryParse(Profile.GetValue(PGeneralSection, "PHighLimit"), out d)) _PHighLimit = d;

                if (TextConverter.TryParse(Profile.GetValue(PGeneralSection, "PHighHighLimit"), out d)) _PHighHighLimit = d;

                if (TextConverter.TryParse(Profile.GetValue(PGeneralSection, "AbsExtModuleZeroLimit"), out d)) _ModuleZeroLimit = d;

                #endregion
            }

            #endregion

        }
    }
}
