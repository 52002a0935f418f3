/*
 * Drives timed recording across several channels. SetChannels sorts the given channels into a
 * clock channel, measuring channels and source channels. SaveTimeData takes one snapshot of the
 * clock time plus every channel's text value. Start launches RecordThread in auto mode, which
 * polls the clock and takes a snapshot each time it reaches the next sorted setpoint. Stop, IsAuto
 * and the thread itself report through the stop, type-change and value-change events. A run id
 * lets a newer Start retire older threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLVIZA.Module.Base;
using XmasCE.IO.Log;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Core.Settings;
using System.Threading;
using System.Runtime.CompilerServices;
using SOLVIZA.Core;

namespace SOLVIZA.UI.Base.MutilChannel
{
    public class MultiChannelManager
    {
        private List<BaseChannel> measureChannels = new List<BaseChannel>();

        public List<BaseChannel> MeasureChannels
        {
            get { return measureChannels; }
        }

        private List<BaseChannel> sourceChannels = new List<BaseChannel>();

        public List<BaseChannel> SourceChannels
        {
            get { return sourceChannels; }
        }
        private List<ClockTimeData> ClockData = new List<ClockTimeData>();

        public List<ClockTimeData> GetClockData()
        {
            return ClockData;
        }
        /// <summary>
        /// Setpoints are clock values in seconds and default to 5 and 10. The list is kept sorted
        /// so the thread can step through it in order.
        /// </summary>
        private List<double> setPoints = new List<double>() { 5, 10 };

        private ESClockChannel clockChannel = null;

        private bool isAuto = false;
        /// <summary>
        /// Holds the backlight setting saved by initAutoBacklightOffOption. Stop writes it back.
        /// </summary>
        private int AutoBacklightOffOption = 0;
        private bool isRunning = false;
        private OnStopRecordEventHandler stopRecordHandler;
        private OnRecordTypeChangeEventHandler recordTypeChangeHandler;
        private OnRecordValueChangeEventHandler recordValueChangeHandler;

        public List<double> Setpoints
        {
            get
            {
                return setPoints;
            }
            // A null value is ignored. Otherwise the contents are replaced, not the list object,
            // so callers that hold the list from the getter see the change.
            set
            {
                if (value != null)
                {
                    setPoints.Clear();
                    setPoints.AddRange(value);
                    setPoints.Sort();

                    if (recordValueChangeHandler != null)
                    {
                        recordValueChangeHandler();
                    }
                }
            }
        }

        public void AddPoints(List<double> points)
        {
            if (points != null)
            {
                // Like the Setpoints setter, the list is kept sorted after appending.
                setPoints.AddRange(points);
                setPoints.Sort();

                if (recordValueChangeHandler != null)
                {
                    recordValueChangeHandler();
                }
            }
        }

        public void ClearPoints()
        {
            setPoints.Clear();

            if (recordValueChangeHandler != null)
            {
                recordValueChangeHandler();
            }
        }

        /// <summary>
        /// Switching mode always ends the current recording: listeners get the new mode, then a
        /// stop notice with true, and the index goes back to 0.
        /// </summary>
        public bool IsAuto
        {
            get
            {
                return isAuto;
            }
            set
            {
                isAuto = value;

                if (recordTypeChangeHandler != null)
                {
                    recordTypeChangeHandler(isAuto);
                }

                // Clearing isRunning makes the loop of any running RecordThread end at its next
                // check.
                isRunning = false;

                if (stopRecordHandler != null)
                {
                    stopRecordHandler(true);
                }
                recordIndex = 0;
            }
        }

        /// <summary>
        /// Call this before Start. Start sets the backlight option to 0, and Stop restores whatever
        /// this field holds, which is 0 until this method has run.
        /// </summary>
        public void initAutoBacklightOffOption()
        {
            AutoBacklightOffOption = SystemSettings.AutoBacklightOffOption;
        }

        public int RecordCount
        {
            get
            {
                return setPoints.Count;
            }
        }

        /// <summary>
        /// The add and remove accessors are Synchronized, so they lock on this instance. The code
        /// that raises the event reads the field without a lock.
        /// </summary>
        public event OnStopRecordEventHandler onStopRecord
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                stopRecordHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                stopRecordHandler -= value;
            }
        }

        public event OnRecordTypeChangeEventHandler onRecordTypeChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                recordTypeChangeHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                recordTypeChangeHandler -= value;
            }
        }

        public event OnRecordValueChangeEventHandler onRecordValueChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                recordValueChangeHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                recordValueChangeHandler -= value;
            }
        }

        public int RecordIndex
        {
            get
            {
                return recordIndex;
            }
        }

        /// <summary>
        /// The getter adds a seconds unit, so a stored "12.5" reads back as "12.5 s". The setter
        /// stores the text as given.
        /// </summary>
        public string ValueText
        {
            get
            {
                return pointValue + " s";
            }
            set
            {
                pointValue = value;
            }
        }
        
        //singleton
        private static object syncObject = new object();
        /// <summary>
        /// volatile, so the unlocked first check in Entity sees a fully published instance. The
        /// constructor is public as well, so other instances can still be created.
        /// </summary>
        private static volatile MultiChannelManager entity = null;

        public static MultiChannelManager Entity
        {
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                        {
                            entity = new MultiChannelManager();
                        }
                    }
                }
                return entity;
            }
        }

        public MultiChannelManager()
        {
        }

        // 表示正在执行事件的delegate
        public event OnRunningEventHandler OnRunning;

        /// <summary>
        /// SetChannels runs only when OnRunning has a subscriber, so with none the channel lists
        /// stay unchanged.
        /// </summary>
        public void TiggerRunning(List<BaseChannel> channels)
        {
            if (OnRunning != null)
            {
                OnRunning("", true, channels);
                SetChannels(channels);
            }
        }

        public void TiggerRunning(string name, bool isRun, List<BaseChannel> channels)
        {
            if (OnRunning != null)
            {
                OnRunning(name, isRun, channels);
                SetChannels(channels);
            }
        }

        /// <summary>
        /// The lists and the clock channel are reset first, so null or an empty list leaves no
        /// channels at all.
        /// </summary>
        public void SetChannels(List<BaseChannel> channels)
        {
            clockChannel = null;
            MeasureChannels.Clear();
            SourceChannels.Clear();

            if (channels != null && channels.Count > 0)
            {
                foreach (BaseChannel channel in channels)
                {
                    // If several clock channels are given, the last one wins.
                    if (channel.FunctionType == FunctionType.Clock)
                    {
                        clockChannel = channel as ESClockChannel;
                    }
                    else if (channel.IsCanMeasure)
                    {
                        MeasureChannels.Add(channel);
                    }
                    else
                    {
                        SourceChannels.Add(channel);
                    }
                }
            }

            // Snapshots belong to the old channel set, so they are discarded.
            ClockData.Clear();
        }

        public void SaveTimeData()
        {
            if (null != clockChannel)
            {
                try
                {
                    // Stored before parsing, so ValueText shows the clock text even if parsing
                    // then fails and no snapshot is saved.
                    pointValue = clockChannel.PVText.Trim();

                    //save time
                    double time = double.Parse(clockChannel.PVText.Trim());

                    // Measuring channels come first and source channels after them, each in list
                    // order.
                    List<ClockData> cds = new List<ClockData>();

                    //save measure
                    foreach (BaseChannel channel in MeasureChannels)
                    {
                        cds.Add(new ClockData(channel.FunctionType, channel.PVText));
                    }

                    //save source
                    foreach (BaseChannel channel in SourceChannels)
                    {
                        cds.Add(new ClockData(channel.FunctionType, channel.PVText));
                    }

                    Sound.Prompt();

                    // The value-change event fires after the snapshot is appended, so listeners
                    // already see the new entry.
                    ClockData.Add(new ClockTimeData(time, cds));

                    if (recordValueChangeHandler != null)
                    {
                        recordValueChangeHandler();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteDebug(typeof(MultiChannelManager), e.StackTrace);
                }
            }
        }

        public void ClearTimeData()
        {
            ClockData.Clear();
        }

        /// <summary>
        /// The stop event is raised with false to mean that recording has started. It is raised in
        /// both modes, while the thread is queued only in auto mode.
        /// </summary>
        public void Start()
        {
            if (stopRecordHandler != null)
            {
                stopRecordHandler(false);
            }

            if (isAuto)
            {
                isRunning = true;
                recordIndex = 0;
                // The new run id goes to the thread. A thread from an earlier Start sees a
                // different id and exits without raising the stop event.
                ++runId;
                ThreadPool.QueueUserWorkItem(new WaitCallback(RecordThread), runId);
            }

            // Sets the backlight option to 0 for the recording. Stop restores the saved value.
            SystemSettings.AutoBacklightOffOption = 0;
        }

        public void Stop()
        {
            isRunning = false;

            if (stopRecordHandler != null)
                stopRecordHandler(true);

            SystemSettings.AutoBacklightOffOption = AutoBacklightOffOption;
        }
        private int recordIndex = 0;
        /// <summary>
        /// volatile, so pool threads see a new run id at once.
        /// </summary>
        private volatile int runId = 0;
        private string pointValue = "0";

        /// <summary>
        /// Runs on a pool thread. Without a clock channel it sends a stop notice at once.
        /// </summary>
        public void RecordThread(object status)
        {
            int run = (int)status;
            // Empty setpoints also end the run at once, the same as a missing clock channel.
            if (setPoints.Count > 0 && clockChannel != null)
            {

                recordIndex = 0;
                // The pause gives Stop or a new Start time to take over. The check after it drops
                // this thread if another Start has happened meanwhile.
                Thread.Sleep(500);
                if (run != runId)
                {
                    return;
                }

                double point = setPoints[recordIndex];
                double value = clockChannel.PV.Value;

                // As every check, this uses <=, so a clock already past the first point records it
                // at once. Fractions are floored: a point of 5.7 fires once the clock reads 5.
                if (Math.Floor(point) <= Math.Floor(value))
                {
                    SaveTimeData();
                    ++recordIndex;
                    if (recordIndex < setPoints.Count)
                    {
                        point = setPoints[recordIndex];
                    }
                }

                // Runs until Stop or a mode change clears isRunning, a newer run takes over, or
                // every setpoint has been recorded.
                while (isRunning && run == runId)
                {
                    if (recordIndex >= setPoints.Count)
                    {
                        break;
                    }

                    try
                    {
                        value = clockChannel.PV.Value;

                        // Later points fire once the clock reaches their whole second, e.g. point
                        // 10 matches clock values from 10.0 on. Polling every 30 ms gives about 33
                        // checks within each second.
                        if (Math.Floor(point) <= Math.Floor(value))
                        {
                            SaveTimeData();
                            ++recordIndex;
                            point = setPoints[recordIndex];
                        }

                        Thread.Sleep(30);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteDebug(typeof(MultiChannelManager), e.StackTrace);
                    }
                }

                // Only the current run reports its end. A superseded thread leaves the state to
                // the newer run.
                if (run == runId)
                {
                    if (stopRecordHandler != null)
                        stopRecordHandler(true);

                    isRunning = false;
                }
            }
            else
            {
                // Sending a stop notice right away keeps listeners from waiting on a run that
                // never started.
                isRunning = false;

                if (stopRecordHandler != null)
                    stopRecordHandler(true);
            }
        }
    }

    /// <summary>
    /// A single channel reading in a snapshot: the channel's function type and its value text as
    /// shown at that moment.
    /// </summary>
    public class ClockData
    {
        private FunctionType channelType = FunctionType.None;

        public FunctionType ChannelType
        {
            get { return channelType; }
        }

        private string value;

        public string Value
        {
            get { return value; }
        }

        public ClockData(FunctionType type, string value)
        {
            this.channelType = type;
            this.value = value;
        }
    }

    /// <summary>
    /// One snapshot: the clock time in seconds plus the readings taken at that time.
    /// </summary>
    public class ClockTimeData
    {
        private List<ClockData> data = new List<ClockData>();

        public List<ClockData> Data
        {
            get { return data; }
        }

        private double time;

        public double Time
        {
            get { return time; }
            private set { time = value; }
        }

        public ClockTimeData(double time, List<ClockData> data)
        {
            this.Time = time;
            // The readings are copied into this object's own list, so later changes to the
            // caller's list do not affect the snapshot.
            this.data.AddRange(data);
        }
    }
}
