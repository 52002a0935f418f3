/*
 * Tracks switch open/close transitions and, at each one, records the value read from a source
 * provider so the switch point can be shown and kept. SetProcessValues acts only when the status
 * changes. It writes the new status into the channel variables, appends an action to a list capped
 * at ten entries, notifies subscribers with the newest one or two actions and plays a prompt.
 * _ActionLocker guards the list in the display getters, SetProcessValues and Clear. Save writes
 * the list to a text file that LoadData parses back. EMChannelProfile holds static channel
 * settings, read once from a config file and written back on change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using XmasCE.IO.Profile;
using XmasCE.Protocols;
using SOLVIZA.Resources;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Functions;
using SOLVIZA.Core;
using SOLVIZA.Module.ChannelConfigs;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.ElectricM.Channels
{
    public class EMSwitchChannel : ElectricMChannel
    {
        #region Fields

        /// <summary>
        /// File name under FilePath.SwitchData shared by Save and LoadData.
        /// </summary>
        const String SwitchData = "SwitchData.data";
        /// <summary>
        /// Maximum number of actions kept; SetProcessValues drops the oldest entries to make room
        /// before adding.
        /// </summary>
        public const Int32 ACTIONLIST_SIZE = 10;
        /// <summary>
        /// Supplies the value, unit and absolute flag captured at each transition; without it a
        /// transition still changes the status but adds no action.
        /// </summary>
        IGetSourceValue onGetSourceValue;
        OnSwitchStatusChangedEventHandler OnSwitchStatusChangedEvent;
        /// <summary>
        /// Guards _ActionList. It is public and ActionList returns the list itself rather than a
        /// copy, so outside readers need this lock to stay consistent with the writers here.
        /// </summary>
        public Object _ActionLocker = new Object();
        List<SwitchAction> _ActionList = new List<SwitchAction>();
        SwitchStatus _CurrentStatus;
        #endregion

        #region Properties
        public IGetSourceValue OnGetSourceValue
        {
            get { return onGetSourceValue; }
            set { onGetSourceValue = value; }
        }
        public event OnSwitchStatusChangedEventHandler OnSwitchStatusChanged
        {
            add { OnSwitchStatusChangedEvent += value; }
            remove { OnSwitchStatusChangedEvent -= value; }
        }

        public List<SwitchAction> ActionList
        {
            get
            {
                return _ActionList;
            }
        }
        public override string ItemText
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Starts as Open and is changed only in SetProcessValues, through the protected setter.
        /// </summary>
        public SwitchStatus CurrentStatus { get => _CurrentStatus; protected set => _CurrentStatus = value; }

        public override bool SVVisible
        {
            get { return true; }
        }
        public override bool TVVisible
        {
            get { return true; }
        }
        public override string SVText
        {
            get
            {
                lock (_ActionLocker)
                {
                    // SV shows the second-newest action, or the only one when just one exists.
                    // With actions A, B, C it shows B, while TVText shows C.
                    if (_ActionList.Count > 0)
                    {
                        if (_ActionList.Count == 1)
                        {
                            SwitchAction action = _ActionList[0];
                            return TextFormat.Format(action.Value.Value, action.Value.Decimals);
                        }
                        else
                        {
                            SwitchAction action = _ActionList[_ActionList.Count - 2];
                            return TextFormat.Format(action.Value.Value, action.Value.Decimals);
                        }
                    }
                    else
                    {
                        return String.Empty;
                    }
                }

            }
        }

        public override string TVText
        {
            get
            {
                lock (_ActionLocker)
                {
                    // A target value appears only once two actions exist; with a single action
                    // that action is shown as SV instead.
                    if (_ActionList.Count > 1)
                    {
                        SwitchAction action = _ActionList[_ActionList.Count - 1];
                        return TextFormat.Format(action.Value.Value, action.Value.Decimals);
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }
        }
        public override string SVItemText
        {
            get
            {
                // The unit text follows the same choice of action as SVText.
                lock (_ActionLocker)
                {
                    if (_ActionList.Count > 0)
                    {
                        if (_ActionList.Count == 1)
                        {
                            SwitchAction action = _ActionList[0];
                            // The .a suffix marks a value recorded in an absolute pressure unit.
                            return action.Unit.Name + (action.IsAbsolutePressureUnit ? ".a" : String.Empty);
                        }
                        else
                        {
                            SwitchAction action = _ActionList[_ActionList.Count - 2];
                            return action.Unit.Name + (action.IsAbsolutePressureUnit ? ".a" : String.Empty);
                        }
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }
        }

        public override string TVItemText
        {
            get
            {
                lock (_ActionLocker)
                {
                    if (_ActionList.Count > 1)
                    {
                        SwitchAction action = _ActionList[_ActionList.Count - 1];
                        return action.Unit.Name + (action.IsAbsolutePressureUnit ? ".a" : String.Empty);
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }
        }
        #endregion

        public EMSwitchChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 5), "Switch", FunctionType.Switch, 4,
            new TRange("switch", 1, 0, 1, Unit.Empty, String.Empty, 0, 1, 1),
            new TRange("switch", 1, 0, 1, Unit.Empty, String.Empty, 0, 1, 1),
               ImagesManager.Channel.SW, ImagesManager.Channel.SW_Active)
        {
            // The range 0 to 1 matches the two switch states. The channel starts open with step,
            // statistic, stable, tare, slope, scale and filter support turned off.
            InnerRange = new TRange("switch", 1, 0, 1, Unit.Empty, String.Empty, 0, 1, 1);
            _CurrentStatus = SwitchStatus.Open;
            StepSupport = StatisticSupport = StableSupport = TareSupport = SlopeSupport = ScaleSupport = FilterSupport = false;
            TaskName = Name;
        }

        public override Boolean Load(bool noSave, ChannelConfig config)
        {
            bool withloop = false;
            if (OnGetLoopPowerEnabled != null) withloop = OnGetLoopPowerEnabled();
            // As in the other channels, loop power stays off without a provider, and the profile
            // type is written only on success and when noSave is false.
            if (ElectricityM.Commands.SetMeasureItem(ItemCode, false, withloop))
            {
                if (!noSave) EMChannelProfile.ChannelType = FunctionType.Switch;
                return true;
            }
            else return false;
        }
        public override bool SetProcessValues(params Double[] processValues)
        {
            // processValues must hold at least two entries: index 0 is the raw reading and index 1
            // the switch status, truncated when cast to the enum. An unchanged status returns true
            // with nothing updated, so repeated samples of the same state add no action and raise
            // no event.
            if (CurrentStatus != (SwitchStatus)processValues[1])
            {
                double processValue = processValues[1];
                // The raw and trimmed variables may be absent, while the filter, tared and scaled
                // ones are always written. Every variable but the raw one receives the status
                // value.
                if (SensorRawVar != null) TVar.SetValue(SensorRawVar, processValues[0], Unit);
                if (SensorTrimmedVar != null) TVar.SetValue(SensorTrimmedVar, processValue, Unit);
                TVar.SetValue(FilterVar, processValue, Unit);
                TVar.SetValue(TaredVar, processValue, Unit);
                TVar.SetValue(ScaledVar, processValue, Unit);
                // The status is updated before the action is built, so the new action and the
                // event carry the new state.
                CurrentStatus = (SwitchStatus)((int)processValues[1]);
                TValue sv;
                Unit unit;
                bool isAbsolute;
                lock (_ActionLocker)
                {
                    if (onGetSourceValue != null)
                    {
                        // The source value is read at the moment of the change, while the lock is
                        // held.
                        onGetSourceValue.GetSourceValue(out sv, out unit, out isAbsolute);
                        // Trims from the front until there is room: with ten actions the oldest is
                        // removed, and the list is back at ten after the add.
                        while (!(_ActionList.Count < ACTIONLIST_SIZE))
                        {
                            _ActionList.RemoveAt(0);
                        }
                        _ActionList.Add(new SwitchAction(CurrentStatus, sv, unit, isAbsolute));
                    }

                    // Subscribers get null for an empty list, one action for a single entry, or
                    // the newest action followed by the previous one. They run while _ActionLocker
                    // is held.
                    if (OnSwitchStatusChangedEvent != null)
                    {
                        if (!(_ActionList.Count > 0))
                            OnSwitchStatusChangedEvent(CurrentStatus, null);
                        else
                        {
                            if (_ActionList.Count == 1)
                                OnSwitchStatusChangedEvent(CurrentStatus, new SwitchAction[] { _ActionList[0] });
                            else
                            {
                                OnSwitchStatusChangedEvent(CurrentStatus
                                    , new SwitchAction[] 
                                    { 
                                        _ActionList[_ActionList.Count - 1],
                                        _ActionList[_ActionList.Count - 2]
                                    });
                            }
                        }
                    }

                }
                // The prompt sound runs on a pool thread, so this call returns without waiting for
                // it.
                ThreadPool.QueueUserWorkItem(new WaitCallback((obj) => {
                    Sound.Prompt();
                }));
                // Process-value listeners are notified after the lock is released.
                TriggerOnProcessValueChanged();
            }
            // Returns true in every case, including when nothing changed.
            return true;
        }

        /// <summary>
        /// Saves the current actions before emptying the list, so the file keeps the last recorded
        /// history; subscribers then receive null. Any exception is swallowed.
        /// </summary>
        public void Clear()
        {
            try
            {
                lock (_ActionLocker)
                {
                    Save();
                    _ActionList.Clear();
                    if (OnSwitchStatusChangedEvent != null) OnSwitchStatusChangedEvent(CurrentStatus, null);
                }

            }
            catch (Exception ex)
            {

            }
        }

        #region Save/Load Switch Record
        /// <summary>
        /// Save switch record to file.
        /// </summary>
        public void Save()
        {
            try
            {
                // Each action becomes one comma-separated line of status as an integer, value,
                // unit id and long date-time text, ended by a newline.
                StringBuilder str = new StringBuilder();
                foreach (SwitchAction action in _ActionList)
                {
                    str.Append(String.Format("{0},{1},{2},{3}\n", (int)action.Status, action.Value.Value, action.Unit.Id, action.ActionTime.ToLongDateTimeString()));
                }

                if (!Directory.Exists(FilePath.SwitchData))
                {
                    Directory.CreateDirectory(FilePath.SwitchData);
                }
                string data = str.ToString();

                // With no actions nothing is written, and an existing file is left as it was.
                if (string.IsNullOrEmpty(data))
                {
                    return;
                }

                // The old file is deleted and replaced, so the file holds only the current list.
                if (File.Exists(String.Format("{0}/{1}", FilePath.SwitchData, SwitchData)))
                {
                    File.Delete(String.Format("{0}/{1}", FilePath.SwitchData, SwitchData));
                }
                StreamWriter sw = new StreamWriter(String.Format("{0}/{1}", FilePath.SwitchData, SwitchData));
                // Drops the final newline so that LoadData does not meet an empty last row.
                sw.Write(data.Substring(0, data.Length - 1));
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged rather than raised, so callers such as Clear carry on.
                LogHelper.WriteDebug(this.GetType(), ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Load switch record from file.
        /// </summary>
        public void LoadData()
        {
            try
            {
                // A missing or unreadable file throws before the list is cleared, which leaves the
                // current actions in place.
                StreamReader sr = new StreamReader(String.Format("{0}/{1}", FilePath.SwitchData, SwitchData));
                string data = sr.ReadToEnd();
                sr.Close();
                // Once the file has been read, the list is replaced rather than merged.
                _ActionList.Clear();
                if (!string.IsNullOrEmpty(data))
                {
                    string[] rows = data.Split('\n');
                    foreach (string row in rows)
                    {
                        string[] fields = row.Split(',');
                        // Rows with more than four fields are skipped. A row with fewer makes the
                        // indexing below throw, which ends the load and keeps the rows parsed so
                        // far.
                        if (fields == null || fields.Length > 4)
                        {
                            continue;
                        }
                        SwitchAction action = new SwitchAction();
                        // Any status text containing 0 reads as open and everything else as
                        // closed, e.g. "0" gives open and "1" gives closed.
                        action.Status = fields[0].Contains("0") ? SwitchStatus.Open : SwitchStatus.Close;
                        action.Value = new TValue(Double.Parse(fields[1]));
                        // The unit is looked up by the id that Save wrote.
                        action.Unit = Units.GetUnitById(Int32.Parse(fields[2]));
                        action.ActionTime = new DateTimeEx(DateTime.Parse(fields[3]));
                        _ActionList.Add(action);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }

    /// <summary>
    /// Static settings for the electrical module, each held under a key in one config file; every
    /// setter writes to the file only when the value changes.
    /// </summary>
    public class EMChannelProfile
    {
        static iProfile _profile = null;
        private static iProfile Profile
        {
            get
            {
                // The profile object is created on first use, which the static constructor
                // triggers when it reads the stored values.
                if (_profile == null)
                {
                    _profile = new iProfile(String.Format("{0}/EMSettings.Config", FilePath.Profiles_Config));
                }
                return _profile;
            }

        }

        static readonly string EM_Module = "EM";
        static FunctionType _channelType = FunctionType.Current;
        public static FunctionType ChannelType
        {
            get
            {
                return _channelType;
            }
            set
            {
                // Writing only on change means repeated Load calls with the same type leave the
                // file alone.
                if (_channelType != value)
                {
                    _channelType = value;
                    Profile.SetValue(EM_Module, "ChannelType", (int)value);
                }
            }
        }

        static readonly string Current = "CURRENT";
        /// <summary>
        /// Decimals and FilterSignal are per-instance values and are never read from or written to
        /// the profile.
        /// </summary>
        private int decimals;
        private float filterSignal;
        public int Decimals
        {
            get
            {
                return decimals;
            }
            set
            {
                decimals = value;
            }
        }
        public float FilterSignal
        {
            get
            {
                return filterSignal;
            }
            set
            {
                filterSignal = value;
            }
        }
        static readonly string Pulse = "PULSE";

        static bool _isRisingEdge = true;
        public static bool IsRisingEdge
        {
            get
            {
                return _isRisingEdge;
            }
            set
            {
                if (_isRisingEdge != value)
                {
                    _isRisingEdge = value;
                    Profile.SetValue(Pulse, "IsRisingEdge", value);
                }
            }
        }

        static readonly string Frequency = "Frequency";

        /// <summary>
        /// Unit id used until the profile supplies one.
        /// </summary>
        static int _frequencyUnitID = 1077;
        public static int FrequencyUnitID
        {
            get
            {
                return _frequencyUnitID;
            }
            set
            {
                if (_frequencyUnitID != value)
                {
                    _frequencyUnitID = value;
                    Profile.SetValue(Frequency, "FrequencyUnitID", value);
                }
            }
        }

        static readonly string Switch = "Switch";

        static bool _hartLoopPower = false;
        public static bool HARTLoopPower
        {
            get
            {
                return _hartLoopPower;
            }
            set
            {
                if (_hartLoopPower != value)
                {
                    _hartLoopPower = value;
                    // HART loop power settings are stored under the CURRENT section.
                    Profile.SetValue(Current, "HARTLoopPower", value);
                }
            }

        }

        static HartConnectWiringType _hartLoopPowerType = HartConnectWiringType.LowCommunicationResistorLoopPower;
        public static HartConnectWiringType HARTLoopPowerType
        {
            get
            {
                return _hartLoopPowerType;
            }
            set
            {
                if (_hartLoopPowerType != value)
                {
                    _hartLoopPowerType = value;
                    Profile.SetValue(Current, "HARTLoopPowerType", (int)value);
                }
            }
        }


        static EMChannelProfile()
        {
            try
            {
                // Missing keys fall back to the given text, so HART loop power defaults to true
                // although the field starts false. If any parse fails, the catch skips the
                // remaining reads and those fields keep their initial values. For example, a bad
                // ChannelType leaves HARTLoopPower false.
                _channelType = (FunctionType)int.Parse(Profile.GetValue(EM_Module, "ChannelType", "1"));
                _hartLoopPower = bool.Parse(Profile.GetValue(Current, "HARTLoopPower", "true"));
                _hartLoopPowerType = (HartConnectWiringType)int.Parse(Profile.GetValue(Current, "HARTLoopPowerType", "0"));
                _isRisingEdge = bool.Parse(Profile.GetValue(Pulse, "IsRisingEdge", "true"));
                _frequencyUnitID = int.Parse(Profile.GetValue(Frequency, "FrequencyUnitID", "1077"));
            }
            catch
            { }
        }
    }
}
