/*
 * Describes one calibration point within repeated up and down passes: its target value, unit,
 * dwell time, neighbouring points and position. All values are set once in the constructor. The
 * Is... properties derive from them where the point sits within its pass and within the whole run.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using XmasCE.Comm;

namespace SOLVIZA.Module.Testing
{
    public class TestingPoint
    {
        public OnTargetArrivalChangedEventHandler TargetDelayArrivedTick { get; private set; }

        public Unit PointUnit { get; private set; }

        public int Repeats { get; private set; }

        public int RepeatIndex { get; private set; }

        public int ProcessCount { get; private set; }

        public int ProcessIndex { get; private set; }

        public bool IsUpProcess { get; private set; }

        /// <summary>
        /// The first point of a pass is index 0 of an up pass, whatever the stroke.
        /// </summary>
        public bool IsFirstInProcess { get { return IsUpProcess && ProcessIndex == 0; } }

        /// <summary>
        /// For Stroke.NUp the last point is the highest index; for Stroke.Dn it is index 0 of the
        /// down pass. With any other stroke value, no point is ever last.
        /// </summary>
        public bool IsLastInProcess { get { return (Stroke == Stroke.NUp && ProcessIndex == ProcessCount - 1) || (Stroke == Stroke.Dn && !IsUpProcess && ProcessIndex == 0); } }

        /// <summary>
        /// Mirrors IsLastInProcess one point earlier: index ProcessCount-2 for NUp, and index 1 of
        /// the down pass for Dn.
        /// </summary>
        public bool IsLastbutOneInProcess { get { return (Stroke == Stroke.NUp && ProcessIndex == ProcessCount - 2) || (Stroke == Stroke.Dn && !IsUpProcess && ProcessIndex == 1); } }

        public bool IsFirst { get { return RepeatIndex == 0 && IsFirstInProcess; } }

        /// <summary>
        /// Example: Repeats 3, RepeatIndex 2, Stroke.NUp, ProcessCount 4 and ProcessIndex 3 give
        /// true.
        /// </summary>
        public bool IsLast { get { return RepeatIndex == Repeats - 1 && IsLastInProcess; } }

        public bool IsLastbutOne { get { return RepeatIndex == Repeats - 1 && IsLastbutOneInProcess; } }

        public Stroke Stroke { get; private set; }

        /// <summary>
        /// 校准值
        /// </summary>
        public TValue Point { get; private set; }


        /// <summary>
        /// 前一个校准值
        /// </summary>
        public TValue PreviousPoint { get; private set; }

        /// <summary>
        /// 后一个校准值
        /// </summary>
        public TValue NextPoint { get; private set; }

        /// <summary>
        /// 达到此稳定点的秒数，例如多少秒以内保持稳定，则送往下一步校准操作
        /// </summary>
        public int DwellTimeSeconds { get; private set; }

        /// <summary>
        /// Stores the arguments unchanged; nothing is checked, so null points or an index outside
        /// ProcessCount are kept as given.
        /// </summary>
        public TestingPoint(
            TValue point,
            Unit unit,
            int dwellTimeSeconds,
            int repeats,
            int repeatIndex,
            int processCount,
            int processIndex,
            bool isUpProcess,
            Stroke stroke,
            TValue prevPoint,
            TValue nextPoint,
            OnTargetArrivalChangedEventHandler targetDelayArrivedTick)
        {
            Point = point;
            PointUnit = unit;
            DwellTimeSeconds = dwellTimeSeconds;
            Repeats = repeats;
            RepeatIndex = repeatIndex;
            ProcessCount = processCount;
            ProcessIndex = processIndex;
            IsUpProcess = isUpProcess;
            Stroke = stroke;
            PreviousPoint = prevPoint;
            NextPoint = nextPoint;
            TargetDelayArrivedTick = targetDelayArrivedTick;

        }

    }

}
