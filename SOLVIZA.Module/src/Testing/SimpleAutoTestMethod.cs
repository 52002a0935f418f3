/*
 * Drives an automatic test sequence. The constructor expands a list of target values into running
 * points, adding a mirrored descending leg for the NUpNDown stroke. A cursor made of
 * RunningPointsIndex and RepeatIndex then walks these points for Repeats cycles. Each step builds
 * a TestingPoint, hands it to the IOutputable with up to three attempts, and raises
 * OnTestingPointChanged on success. Points built by GetTestingPoint carry
 * OnTargetDelayArrivedTick, through which the output advances the sequence itself, while points
 * from the parameterless MoveToNext and MoveToPrevious carry no callback. SetVagueValue jumps near
 * an arbitrary target and leaves nextOffset and preoffset so that the next manual step lands on
 * the correct neighbour.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using XmasCE.IO;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.Testing
{
    public class SimpleAutoTestMethod
    {
        public delegate TestingPoint GenerateTestingPointEventHandler(TValue point, int dwellTimeSeconds, int repeats, int repeatIndex, int processCount, int processIndex, bool isUpProcess, Stroke stroke, TValue prevPoint, TValue nextPoint, Action<IOutputable, bool> targetDelayArrivedTick = null);
        public delegate void OnTestingPointChangedEventHandler(SimpleAutoTestMethod testMethod, TestingPoint testingPoint);
        /// <summary>
        /// Raised only after the output accepts a point, with that point already stored as
        /// RunningTestingPoint.
        /// </summary>
        public event OnTestingPointChangedEventHandler OnTestingPointChanged;
        public delegate void OnTestingPointArrivedEventHandler(SimpleAutoTestMethod testMethod);
        /// <summary>
        /// When any handler is attached, OnTargetDelayArrivedTick calls it and returns, so the
        /// class no longer advances the sequence by itself.
        /// </summary>
        public event OnTestingPointArrivedEventHandler OnTestingPointArrived;
        
        /// <summary>
        /// One entry of the expanded sequence: the target value, its position within its leg, the
        /// leg length, and whether it belongs to the rising leg.
        /// </summary>
        private class RunningPoint
        {
            public TValue Value;
            public int ProcessIndex;
            public bool IsUpProcess;
            public int ProcessCount;

            public RunningPoint(int processIndex, int processCount, bool isUpProcess, TValue value)
            {
                Value = value;
                ProcessIndex = processIndex;
                ProcessCount = processCount;
                IsUpProcess = isUpProcess;
            }
        }

        #region 数据属性

        public int RunningPointsCount
        {
            get { return RunningPoints.Count; }
        }

        /// <summary>
        /// A value of -1 means the cursor is before the first point, the state in which Start
        /// issues the initial delay point.
        /// </summary>
        public int RunningPointsIndex { get; private set; }
        public TestingPoint RunningTestingPoint { get; private set; }
        public int DelaySeconds { get; private set; }
        public int DwelltimeSeconds { get; private set; }
        public int CycleDwelltimeSeconds { get; private set; }
        public Stroke Stroke { get; private set; }
        public int Repeats { get; private set; }
        public int RepeatIndex { get; private set; }
        public int ProcessCount { get; private set; }
        public IOutputable Output { get; private set; }

        /// <summary>
        /// For NUpNDown this holds the points in order and then in reverse, so [0, 50, 100] becomes
        /// [0, 50, 100, 100, 50, 0]. For other strokes it holds just the points.
        /// </summary>
        private List<RunningPoint> RunningPoints;
        /// <summary>
        /// Index corrections left by SetVagueValue and added to the neighbour index on the next
        /// move. Every successful move resets both to 0.
        /// </summary>
        private int nextOffset = 0;
        private int preoffset = 0;
        
        /// <summary>
        /// The unit stamped on every TestingPoint. It is taken from the channel's PV when the
        /// output is an IChannel; otherwise it stays unset until a caller assigns it.
        /// </summary>
        public Unit PointsUnit { get; set; }

        #endregion

        #region 构造

        public SimpleAutoTestMethod(List<TValue> points,
                                    int dwelltimeSeconds, Stroke processStroke, int repeats, IOutputable output)
            : this(points, dwelltimeSeconds, 0, processStroke, repeats, output, 0) { }

        public SimpleAutoTestMethod(List<TValue> points,
                                    int dwelltimeSeconds, int cycleDwellTime, Stroke processStroke, int repeats, IOutputable output, int delaySeconds)
        {
            OnTestingPointChanged = null;
            OnTestingPointArrived = null;
            RunningPoints = new List<RunningPoint>();
            Stroke = processStroke;
            RunningPointsIndex = 0;
            DwelltimeSeconds = dwelltimeSeconds;
            CycleDwelltimeSeconds = cycleDwellTime;
            // A repeat count of zero or less means cycling with no practical end, bounded only by
            // int.MaxValue.
            Repeats = repeats <= 0 ? int.MaxValue : repeats;
            RepeatIndex = 0;
            Output = output;
            DelaySeconds = delaySeconds;
            IChannel ichannel = Output as IChannel;
            if (ichannel != null) PointsUnit = ichannel.PV.Unit;

            if (points != null)
            {
                int idx = 0;
                // ProcessCount is the length of one leg, not of RunningPoints. It stays 3 for
                // three points even when the down leg doubles the list.
                ProcessCount = points.Count;
                foreach (TValue point in points)
                {
                    RunningPoints.Add(new RunningPoint(idx++, ProcessCount, true, point));
                }
                if (Stroke == Stroke.NUpNDown)
                {
                    // The down leg reuses every index, including the top one, so the top value
                    // appears twice in a row at the turnaround.
                    idx = ProcessCount - 1;
                    while (idx >= 0)
                    {
                        RunningPoints.Add(new RunningPoint(idx, ProcessCount, false, points[idx]));
                        idx--;
                    }
                }
            }

            // Prepares the first point of the first cycle without outputting it. With a null point
            // list this is null.
            RunningTestingPoint = GetTestingPoint(RepeatIndex, RunningPointsIndex);
        }

        #endregion

        #region 测试点属性

        /// <summary>
        /// Moves the cursor to the requested position as a side effect and then builds the point.
        /// Out-of-range indices return null and leave the cursor unchanged.
        /// </summary>
        private TestingPoint GetTestingPoint(int repeatIndex, int runningIndex)
        {
            if (runningIndex >= 0 && runningIndex < RunningPointsCount && repeatIndex >= 0 && repeatIndex < Repeats)
            {
                RunningPointsIndex = runningIndex;
                RepeatIndex = repeatIndex;
                RunningPoint current = RunningPoints[RunningPointsIndex < 0 ? 0 : RunningPointsIndex];
                RunningPoint previous = null;
                RunningPoint next = null;
                int key = 0;
                int val = 0;
                // The neighbour lookups use the cursor just set; their repeat outputs are not
                // needed here.
                if (GetPreviousRunningIndex(RunningPointsIndex, out key, out val))
                    previous = RunningPoints[key];
                if (GetNextRunningIndex(RunningPointsIndex, out key, out val))
                    next = RunningPoints[key];

                // The last point of every cycle except the final one dwells for DwelltimeSeconds
                // plus CycleDwelltimeSeconds. With 30 and 60 seconds, six points and three
                // repeats, index 5 gets 90 seconds in repeats 0 and 1, and 30 seconds in repeat 2.
                int snd = (runningIndex == RunningPoints.Count - 1 && repeatIndex < Repeats - 1) ? DwelltimeSeconds + CycleDwelltimeSeconds : DwelltimeSeconds;
                

                // Passing OnTargetDelayArrivedTick gives the output a way to call back into this
                // class, which then advances the sequence.
                return new TestingPoint(current.Value, PointsUnit, snd, Repeats, repeatIndex, current.ProcessCount, current.ProcessIndex,
                current.IsUpProcess, Stroke, previous != null ? previous.Value : TValue.Undefined,
                next != null ? next.Value : TValue.Undefined, this.OnTargetDelayArrivedTick);
            }
            else return null;
        }

        /// <summary>
        /// Identical to GetTestingPoint, except that the point carries no callback, so outputting
        /// it does not advance the sequence by itself.
        /// </summary>
        private TestingPoint GetOneTestingPoint(int repeatIndex, int runningIndex)
        {
            if (runningIndex >= 0 && runningIndex < RunningPointsCount && repeatIndex >= 0 && repeatIndex < Repeats)
            {
                RunningPointsIndex = runningIndex;
                RepeatIndex = repeatIndex;
                RunningPoint current = RunningPoints[RunningPointsIndex < 0 ? 0 : RunningPointsIndex];
                RunningPoint previous = null;
                RunningPoint next = null;
                int key = 0;
                int val = 0;
                if (GetPreviousRunningIndex(RunningPointsIndex, out key, out val))
                    previous = RunningPoints[key];
                if (GetNextRunningIndex(RunningPointsIndex, out key, out val))
                    next = RunningPoints[key];

                int snd = (runningIndex == RunningPoints.Count - 1 && repeatIndex < Repeats - 1) ? DwelltimeSeconds + CycleDwelltimeSeconds : DwelltimeSeconds;


                return new TestingPoint(current.Value, PointsUnit, snd, Repeats, repeatIndex, current.ProcessCount, current.ProcessIndex,
                current.IsUpProcess, Stroke, previous != null ? previous.Value : TValue.Undefined,
                next != null ? next.Value : TValue.Undefined, null);
            }
            else return null;
        }

        /// <summary>
        /// Reads the current RepeatIndex rather than a passed one. Every path returns true: inside
        /// a cycle it steps back one index, at the start of a later cycle it wraps to the last
        /// index of the previous cycle, and at the very first point it returns index 0 itself.
        /// </summary>
        private bool GetPreviousRunningIndex(int runningIndex, out int previousRunningIndex, out int repeatIndex)
        {
            int count = RunningPointsCount;
            previousRunningIndex = 0;
            repeatIndex = 0;
            if (runningIndex > 0 && runningIndex < count)
            {
                previousRunningIndex = runningIndex - 1;
                repeatIndex = RepeatIndex;
                return true;
            }
            else
            {
                if (RepeatIndex > 0)
                {
                    previousRunningIndex = count - 1;
                    repeatIndex = RepeatIndex - 1;
                    return true;
                }
                else
                {
                    previousRunningIndex = 0;
                    repeatIndex = RepeatIndex;
                    return true;
                }
            }
        }



        /// <summary>
        /// Returns false only past the end of the final cycle or for an index beyond the list. With
        /// a non-empty list, index -1 yields 0, which is how a move away from the pre-delay
        /// position reaches the first point.
        /// </summary>
        private bool GetNextRunningIndex(int runningIndex, out int nextRunningIndex, out int repeatIndex)
        {
            int count = RunningPointsCount;
            nextRunningIndex = 0;
            repeatIndex = 0;
            if (runningIndex < count - 1)
            {
                nextRunningIndex = runningIndex + 1;
                repeatIndex = RepeatIndex;
                return true;
            }
            else if (runningIndex == count - 1)
                {
                            // With six points and three repeats, index 5 in repeat 0 leads to
                            // index 0 of repeat 1, while index 5 in repeat 2 returns false.
                            if (RepeatIndex < Repeats - 1)
                            {
                                nextRunningIndex = 0;
                                repeatIndex = RepeatIndex + 1;
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                }else return false;
        }
        #endregion

        #region 测试点设置

        private void RaiseTestPointChangedEvent(TestingPoint testingPoint)
        {
            if (OnTestingPointChanged != null)
            {
                OnTestingPointChanged(this, testingPoint);
            }
        }

        private bool SetRunningTestingPoint(TestingPoint testingPoint)
        {
            if (testingPoint != null)
            {
                // StartOutput is tried up to three times. The point is recorded and the event
                // raised only on an accepted attempt, and a null point returns false without
                // touching the output.
                for (int i = 0; i < 3; ++i)
                {
                    if (Output.StartOutput(testingPoint))
                    {
                        RunningTestingPoint = testingPoint;
                        RaiseTestPointChangedEvent(testingPoint);   //放在判断语句中,解决红点测试点输出为第一点时的bug
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        public bool Start()
        {
            // When the previous run reached its final point, this rewinds to before the first
            // point so that a new run begins, starting with the delay point if one is configured.
            if (RepeatIndex == Repeats - 1 && RunningPointsIndex == RunningPointsCount - 1)
            {
                RepeatIndex = 0;
                RunningPointsIndex = -1;
            }

            // The delay branch needs the cursor at -1, which ReStart and the rewind above set. A
            // freshly built instance has its cursor at 0.
            if (DelaySeconds != 0 && RunningPointsIndex == -1 && RepeatIndex == 0)
            {
                // The delay point has a NaN target and process index -1, dwells for DelaySeconds,
                // and names the first running point as its next value. The cursor stays at -1, so
                // the following MoveToNext lands on index 0.
                TestingPoint delayTestingPoint = new TestingPoint(new TValue(double.NaN), PointsUnit, DelaySeconds, Repeats, 0, ProcessCount, -1,
                    true, Stroke, new TValue(double.NaN), new TValue((double)RunningPoints[0].Value), this.OnTargetDelayArrivedTick);
                return SetRunningTestingPoint(delayTestingPoint);
            }
            
             // Without a delay, outputs index 0 of the current RepeatIndex.
             RunningPointsIndex = 0;
             return SetRunningTestingPoint(GetTestingPoint(RepeatIndex, RunningPointsIndex));

        }

        public bool ReStart()
        {
            // Forces the pre-delay position and clears the running point, so Start takes the delay
            // branch whenever DelaySeconds is nonzero.
            RunningPointsIndex = -1;
            RepeatIndex = 0;
            RunningTestingPoint = null;
            return Start();
        }

        public bool Pause()
        {
            return Output.PauseProcessOutput();
        }

        public bool Stop()
        {
            // RunningTestingPoint is cleared whether or not CloseOutput succeeds.
            RunningTestingPoint = null;
            return Output.CloseOutput();
        }

        /// <summary>
        /// 设置下一个测试点为运行测试点
        /// </summary>
        public bool MoveToNext(out bool setOutputFailed)
        {
            // The cursor is saved because GetTestingPoint moves it before the output is tried; if
            // the output fails, the cursor is restored.
            int runningPointsIndex = RunningPointsIndex;
            int repeatIndex = RepeatIndex;
            setOutputFailed = false;
            int runningIndex;
            int runningRepeatIndex;
            if (GetNextRunningIndex(RunningPointsIndex, out runningIndex, out runningRepeatIndex))
            {
                // nextOffset from SetVagueValue shifts the target index. With the cursor at 1 and
                // nextOffset -1, index 2 - 1 = 1 is output.
                TestingPoint testingPoint = GetTestingPoint(runningRepeatIndex, runningIndex + nextOffset);
                if (SetRunningTestingPoint(testingPoint))
                {
                    preoffset = 0;
                    nextOffset = 0;
                    return true;
                }
                else
                {
                    // Also set when the offset pushes the index out of range, because
                    // GetTestingPoint then returns null and SetRunningTestingPoint fails.
                    setOutputFailed = true;
                }

                RepeatIndex = repeatIndex;
                RunningPointsIndex = runningPointsIndex;
                return false;
            }
            // No next point means the run has ended. setOutputFailed stays false, which
            // OnTargetDelayArrivedTick uses to tell the end of a run from an output failure.
            return false;
        }
        /// <summary>
        /// 设置下一个测试点为运行测试点
        /// </summary>
        public bool MoveToNext()
        {
            // Unlike the overload with an out parameter, this manual step wraps from the final
            // point back to the start of the run.
            if (RepeatIndex == Repeats - 1 && RunningPointsIndex == RunningPointsCount - 1)
            {
                RepeatIndex = 0;
                RunningPointsIndex = -1;
            }

            int runningPointsIndex = RunningPointsIndex;
            int repeatIndex = RepeatIndex;
            int runningIndex;
            int runningRepeatIndex;
            if (GetNextRunningIndex(RunningPointsIndex, out runningIndex, out runningRepeatIndex))
            {
                // Uses the callback-free point, so the point output by a manual step carries no
                // advancing callback.
                TestingPoint testingPoint = GetOneTestingPoint(runningRepeatIndex, runningIndex + nextOffset);
                if (SetRunningTestingPoint(testingPoint))
                {
                    preoffset = 0;
                    nextOffset = 0;
                    return true;
                }
                RepeatIndex = repeatIndex;
                RunningPointsIndex = runningPointsIndex;
            }
            return false;
        }
        /// <summary>
        /// 设置上一个测试点为运行测试点
        /// </summary>
        public bool MoveToPrevious(out bool setOutputFailed)
        {
            int runningPointsIndex = RunningPointsIndex;
            int repeatIndex = RepeatIndex;
            setOutputFailed = false;
            int runningIndex;
            int runningRepeatIndex;
            if (GetPreviousRunningIndex(RunningPointsIndex, out runningIndex, out runningRepeatIndex))
            {
                // preoffset shifts the previous index. At the very first point
                // GetPreviousRunningIndex returns 0, so this outputs the first point again.
                TestingPoint testingPoint = GetTestingPoint(runningRepeatIndex, runningIndex + preoffset);

                if (SetRunningTestingPoint(testingPoint))
                {
                    nextOffset = 0;
                    preoffset = 0;
                    return true;
                }
                else
                {
                    setOutputFailed = true;
                }
                RepeatIndex = repeatIndex;
                RunningPointsIndex = runningPointsIndex;
                return false;
            }
            return false;
        }
        /// <summary>
        /// 设置上一个测试点为运行测试点
        /// </summary>
        public bool MoveToPrevious()
        {
            int runningPointsIndex = RunningPointsIndex;
            int repeatIndex = RepeatIndex;
            int runningIndex;
            int runningRepeatIndex;
            if (GetPreviousRunningIndex(RunningPointsIndex, out runningIndex, out runningRepeatIndex))
            {
                TestingPoint testingPoint = GetOneTestingPoint(runningRepeatIndex, runningIndex + preoffset);
                if (SetRunningTestingPoint(testingPoint))
                {
                    nextOffset = 0;
                    preoffset = 0;
                    return true;
                }
                RepeatIndex = repeatIndex;
                RunningPointsIndex = runningPointsIndex;
            }
            return false;
        }

        /// <summary>
        /// Places the cursor at the running point nearest an arbitrary target and outputs the
        /// target itself. Index 0 is the starting candidate, so an empty point list makes the first
        /// indexing throw.
        /// </summary>
        public void SetVagueValue(double target)
        {
            int index = 0;
            double minDifference = Math.Abs((float)(target - RunningPoints[0].Value));
            // While rising or idle, only the up-leg indices are searched (below RunningPointsCount / 2
            // when there is a down leg); while falling, only the upper indices are. Differences are
            // compared as float.
            if (RunningTestingPoint == null || RunningTestingPoint.IsUpProcess)
            {
                for (int i = 1; i < (Stroke == Stroke.NUpNDown ? RunningPointsCount / 2 : RunningPointsCount); i++)
                {
                    if (Math.Abs((float)(target - RunningPoints[i].Value)) < minDifference)
                    {
                        index = i;
                        minDifference = Math.Abs((float)(target - RunningPoints[i].Value));
                        // This case covers a target short of point i, on the same side as i+1 and
                        // closer to i, so the next step must land on i itself. With up values 0,
                        // 50, 100 and target 40, i is 1: MoveToNext outputs index 2 - 1 = 1 (50)
                        // and MoveToPrevious outputs index 0 (0).
                        if (i + 1 < RunningPointsCount && minDifference < Math.Abs((float)(target - RunningPoints[i + 1].Value)) && (float)((target - RunningPoints[i].Value) * (target - RunningPoints[i + 1].Value)) > 0f)
                        {
                            nextOffset = -1;
                            preoffset = 0;
                        }
                        else
                        {
                            // Short of the last point, target lies between it and the one before.
                            if (i + 1 == RunningPointsCount && (float)((target - RunningPoints[i].Value) * (target - RunningPoints[i - 1].Value)) < 0f)
                                index = i - 1;
                            // Here the target lies past point i, so the previous step must land on
                            // i. With target 60, i is 1: MoveToNext outputs index 2 (100) and
                            // MoveToPrevious outputs index 0 + 1 = 1 (50).
                            nextOffset = 0;
                            preoffset = 1;
                        }
                    }
                }
            }
            else
            {
                // When falling, the search starts at the last index and covers the top half of the
                // list. minDifference still holds the distance to index 0, whose value in an
                // NUpNDown list equals that of the last index.
                index = RunningPointsCount - 1;
                for (int i = RunningPointsCount - 1; i > RunningPointsCount / 2 - 1; i--)
                {
                    if (Math.Abs((float)(target - RunningPoints[i].Value)) < minDifference)
                    {
                        index = i;
                        minDifference = Math.Abs((float)(target - RunningPoints[i].Value));
                        // Target still short of point i while falling. With [0, 50, 100, 100, 50,
                        // 0] and target 40, i is 4: MoveToNext outputs index 5 (0) and
                        // MoveToPrevious outputs index 3 - 1 = 2 (100).
                        if (minDifference < Math.Abs((float)(target - RunningPoints[i - 1].Value)) && (float)((target - RunningPoints[i].Value) * (target - RunningPoints[i - 1].Value)) > 0f)
                        {
                            nextOffset = 0;
                            preoffset = -1;
                        }
                        else
                        {
                            // Target already past point i while falling, so the next step lands on
                            // i. With target 60, i is 4: MoveToNext outputs index 5 - 1 = 4 (50)
                            // and MoveToPrevious outputs index 3 (100).
                            nextOffset = -1;
                            preoffset = 0;
                        }
                    }
                }
            }

            // Only the cursor moves; RunningTestingPoint and RepeatIndex keep their values.
            RunningPointsIndex = index;
            for (int i = 0; i < 3; ++i)
            {
                // The raw target is output with up to three attempts. Automatic stepping is paused
                // once it is accepted, so the sequence waits for a manual move.
                if (Output.StartOutput(target))
                {
                    Output.OutputManagerEntity.PauseAutoStep();
                    break;
                }
            }
        }

        /// <summary>
        /// Invoked by the output through points built by GetTestingPoint. isStop is the result
        /// handed back to the output.
        /// </summary>
        private void OnTargetDelayArrivedTick(IOutputable output, bool isArrived, ref bool isStop)
        {
            // 给自动测试多通道扩展增加点到位事件
            if (OnTestingPointArrived != null)
            {
                OnTestingPointArrived(this);
                return;
            }

            // Without an arrival handler the sequence advances itself. isStop is reset first, so
            // only the end-of-run case below can set it.
            isStop = false;
            bool setOutputFailed;
            if (!MoveToNext(out setOutputFailed))
            {
                // A false setOutputFailed means the final point of the final cycle has already
                // been passed.
                if (!setOutputFailed)
                {
                    if (output.IsExitAutoStep)
                    {
                        isStop = true;
                    }
                    else
                    {
                        // Otherwise the run is left idle under the output's lock, with no running
                        // point and auto-step paused.
                        lock (output.OutputLocker)
                        {
                            RunningTestingPoint = null;
                            output.OutputManagerEntity.PauseAutoStep();

                        }
                    }
                }
                else
                {
                    // An output failure sounds an error and switches the output manager into the
                    // auto-step pause state instead of stopping.
                    Sound.Error();
                    Output.OutputManagerEntity.Type = SOLVIZA.Module.Output.OutputType.AutoStepPause;
                }
            }
        }
        public void ClearEvent()
        {
            // Only OnTestingPointChanged handlers are removed; OnTestingPointArrived handlers stay
            // attached.
            OnTestingPointChanged = null;
        }
    }
}
