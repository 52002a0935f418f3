/*
 * Keeps the electric-source settings in static properties and persists them to an
 * ESSettings.Config profile file. The static constructor loads every value once, on first use of
 * the class. Each setter updates the in-memory field and writes the value back right away.
 * Settings are grouped into sections: "ES" for the channel type, "Frequency" and "PULSE" for
 * waveform parameters, and "ESV", "ES15V" and "ES150mV" for per-channel unit ids. The voltage
 * channels read their saved unit from these properties when they are built and write it back when
 * the unit changes.
 */
using XmasCE.Application.Core;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using XmasCE.IO.Profile;
namespace SOLVIZA.Module.ElectricS.Channels
{
    public class ESChannelProfile
    {
        /// <summary>
        /// Cached profile handle, filled on the first read of Profile and shared by every getter,
        /// setter and the static constructor.
        /// </summary>
        static iProfile _profile = null;

        /// <summary>
        /// Lazily opens the profile the first time it is read. The path is FilePath.Profiles_Config
        /// followed by "/ESSettings.Config". The static constructor reads through this property, so
        /// loading the settings is what first creates the profile.
        /// </summary>
        static iProfile Profile
        {
            get 
            {
                if (_profile == null)
                {
                    _profile = new iProfile(string.Format("{0}/ESSettings.Config", SOLVIZA.Core.FilePath.Profiles_Config));
                }
                return ESChannelProfile._profile;
            }
        }

        /// <summary>
        /// Section names such as this one are static readonly fields. Their initializers run before
        /// the static constructor body, so they already hold their text when the settings are read.
        /// </summary>
        private static readonly string ES_Module = "ES";

        /// <summary>
        /// This initializer stays in effect only when loading stops before the ChannelType read
        /// succeeds. Otherwise the static constructor overwrites it with the stored value or the
        /// "21" default.
        /// </summary>
        private static FunctionType _channelType = FunctionType.VOutput;
        public static FunctionType ChannelType
        {
            get { return _channelType; }
            set
            {
                // Every setter follows the same pattern. An equal value writes nothing. A
                // different value updates the field first and then saves it to the profile.
                // Enum-typed settings are saved as their int value and cast back after int.Parse
                // on load.
                if (_channelType != value)
                {
                    _channelType = value;
                    Profile.SetValue(ES_Module, "ChannelType", (int)value);
                }
            }
        }

        private static readonly string Frequency = "Frequency";

        private static double _frequencyAmplitude;
        public static double FrequencyAmplitude
        {
            get { return _frequencyAmplitude; }
            set
            {
                if (_frequencyAmplitude != value)
                {
                    _frequencyAmplitude = value;
                    Profile.SetValue(Frequency, "FrequencyAmplitude", value);
                }
            }
        }

        private static int _frequencyUnitID;
        public static int FrequencyUnitID
        {
            get { return _frequencyUnitID; }
            set
            {
                if (_frequencyUnitID != value)
                {
                    _frequencyUnitID = value;
                    Profile.SetValue(Frequency, "FrequencyUnitID", value);
                }
            }
        }

        /// <summary>
        /// Shares the key "WaveShape" with the pulse wave shape but lives in the "Frequency"
        /// section, so the two values are stored separately.
        /// </summary>
        private static ESWaveShape _frequencyWaveShape;
        public static ESWaveShape FrequencyWaveShape
        {
            get { return _frequencyWaveShape; }
            set
            {
                if (_frequencyWaveShape != value)
                {
                    _frequencyWaveShape = value;
                    Profile.SetValue(Frequency, "WaveShape", (int)value);
                }
            }
        }

        private static ESWaveShapeAmplitudeType _ampType;
        public static ESWaveShapeAmplitudeType AmpType
        {
            get { return _ampType; }
            set
            {
                if (_ampType != value)
                {
                    _ampType = value;
                    Profile.SetValue(Frequency, "AmpType", (int)value);
                }
            }
        }

        /// <summary>
        /// The default of 50 matches the load default, so the value is the same whether or not the
        /// profile has a DutyCycle entry.
        /// </summary>
        private static double _dutyCycle = 50;
        public static double DutyCycle
        {
            get { return _dutyCycle; }
            set
            {
                if (_dutyCycle != value)
                {
                    _dutyCycle = value;
                    Profile.SetValue(Frequency, "DutyCycle", value);
                }
            }
        }

        private static readonly string Pulse = "PULSE";

        private static double _pulseAmplitude;
        public static double PulseAmplitude
        {
            get { return _pulseAmplitude; }
            set
            {
                if (_pulseAmplitude != value)
                {
                    _pulseAmplitude = value;
                    Profile.SetValue(Pulse, "PulseAmplitude", value);
                }
            }
        }

        private static double _pulseFrequency;
        public static double PulseFrequency
        {
            get { return _pulseFrequency; }
            set
            {
                if (_pulseFrequency != value)
                {
                    _pulseFrequency = value;
                    Profile.SetValue(Pulse, "PulseFrequency", value);
                }
            }
        }

        private static ESWaveShape _pulseWareShape;
        public static ESWaveShape PulseWareShape
        {
            get { return _pulseWareShape; }
            set
            {
                if (_pulseWareShape != value)
                {
                    _pulseWareShape = value;
                    Profile.SetValue(Pulse, "WaveShape", (int)value);
                }
            }
        }

        /// <summary>
        /// Saved through SetValue with a bool and read back with bool.Parse. When nothing is
        /// stored, it falls back to "true".
        /// </summary>
        private static bool _isRisingEdge = true;
        public static bool IsRisingEdge
        {
            get { return _isRisingEdge; }
            set
            {
                if (_isRisingEdge != value)
                {
                    _isRisingEdge = value;
                    Profile.SetValue(Pulse, "IsRisingEdge", value);
                }
            }
        }

        private static readonly string ESV = "ESV";

        /// <summary>
        /// Unit id for the ESV section. It is read and written by ESSmallSpanVoltageChannel through
        /// ESVUnitID.
        /// </summary>
        static int unitID;

        public static int ESVUnitID
        {
            get { return ESChannelProfile.unitID; }
            set 
            {
                if (ESChannelProfile.unitID != value)
                {
                    ESChannelProfile.unitID = value;
                    Profile.SetValue(ESV, "unit", value);
                }
            }
        }

        private static readonly string ES15V = "ES15V";
        /// <summary>
        /// Unit id for the ES15V section. It is read and written by ESHugeSpanVoltageChannel
        /// through ES15VUnitID.
        /// </summary>
        static int unitID15V;

        public static int ES15VUnitID
        {
            get { return ESChannelProfile.unitID15V; }
            set 
            { 
                if( ESChannelProfile.unitID15V != value)
                {
                    ESChannelProfile.unitID15V = value;
                    Profile.SetValue(ES15V, "unit", value);
                }
            }
        }

        private static readonly string ES150mV = "ES150mV";
        static int unitID150mV;

        public static int ES150mVUnitID
        {
            get { return ESChannelProfile.unitID150mV; }
            set 
            {
                if (ESChannelProfile.unitID150mV != value)
                {
                    ESChannelProfile.unitID150mV = value;
                    Profile.SetValue(ES150mV, "unit", value);
                }
            }
        }


        /// <summary>
        /// Runs once, before the first use of any static member. It replaces each field with the
        /// stored string, parsed to the field's type, or with the default given to GetValue when
        /// the key is absent.
        /// </summary>
        static ESChannelProfile()
        {
            // Reads happen in order inside one try. A parse failure stops the rest: fields read
            // before it keep their loaded values, and later ones keep their field initializers, or
            // zero when they have none.
            try
            {
                _channelType = (FunctionType)int.Parse(Profile.GetValue(ES_Module, "ChannelType", "21"));

                _frequencyAmplitude = double.Parse(Profile.GetValue(Frequency, "FrequencyAmplitude", "1"));

                _frequencyUnitID = int.Parse(Profile.GetValue(Frequency, "FrequencyUnitID", "1077"));

                _pulseAmplitude = double.Parse(Profile.GetValue(Pulse, "PulseAmplitude", "1"));

                _pulseFrequency = double.Parse(Profile.GetValue(Pulse, "PulseFrequency", "1"));

                _isRisingEdge = bool.Parse(Profile.GetValue(Pulse, "IsRisingEdge", "true"));

                _frequencyWaveShape = (ESWaveShape)int.Parse(Profile.GetValue(Frequency, "WaveShape", "0"));

                _pulseWareShape = (ESWaveShape)int.Parse(Profile.GetValue(Pulse, "WaveShape", "0"));

                _ampType = (ESWaveShapeAmplitudeType)int.Parse(Profile.GetValue(Frequency, "AmpType", "0"));

                _dutyCycle = double.Parse(Profile.GetValue(Frequency, "DutyCycle", "50"));
                // Unit defaults come from the Id of ElectricUnit.V, or ElectricUnit.mV for the
                // 150mV section, turned into a string so they can be parsed like stored values.
                ESChannelProfile.unitID = int.Parse(Profile.GetValue(ESV, "unit", ElectricUnit.V.Id.ToString()));
                ESChannelProfile.unitID15V = int.Parse(Profile.GetValue(ES15V, "unit", ElectricUnit.V.Id.ToString()));
                ESChannelProfile.unitID150mV = int.Parse(Profile.GetValue(ES150mV, "unit", ElectricUnit.mV.Id.ToString()));
            }
            catch
            {
            }
        }
    }
}
