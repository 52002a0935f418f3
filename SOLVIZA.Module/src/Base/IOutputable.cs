/*
 * Declares what a sourcing channel offers to the code that drives it. That code can start, stop,
 * close and pause a fixed output, run, pause, continue or stop a slope, and raise the
 * process-output, target-arrival and slope events through the Trigger methods. A lock object and
 * an auto-reset event are exposed so that callers can share them with the channel.
 */
using System.Threading;
using XmasCE.Application.Core;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Output;
using SOLVIZA.Module.Testing;

namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// A channel that sources: OutputManager, TargetArrivalTimer and the auto test drive it.
    /// </summary>
    public interface IOutputable
    {
        event OnProcessOutputStatusChangedEventHandler OnProcessOutputStatusChanged;
        event OnTargetArrivalChangedEventHandler OnTargetArrivalChanged;
        object OutputLocker { get; }
        OutputManager OutputManagerEntity { get; }
        /// <summary>
        /// An AutoResetEvent releases one waiting thread per Set and then resets itself, so each
        /// signal is consumed by a single waiter.
        /// </summary>
        AutoResetEvent BoardSlopeStateFresh_ResetEvent { get; }
        bool TargetArrived { get; }
        bool IsExitAutoStep { get; set; }
        bool IsExitSlope { get; set; }
        /// <summary>
        /// The overloads differ only in the optional inputs they take: a raw-value flag, a unit, a
        /// delay with a tick handler, a config with a no-save flag, or a testing point.
        /// </summary>
        bool StartOutput(double tartgetValue);
        bool StartOutput(double tartgetValue, bool isRawValue);
        bool StartOutput(double tartgetValue, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick);
        bool StartOutput(double targetValue, bool isRawValue, ChannelConfig config, bool noSave);
        bool StartOutput(double targetValue, Unit unit, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick, ChannelConfig config, bool noSave);
        bool StartOutput(TestingPoint testPoints);
        bool StopOutput();
        bool CloseOutput();
        bool PauseProcessOutput();
        bool StopAllOutputs();
        bool StartSlope(SlopeConfig slopeConfig);
        bool PauseSlope();
        bool ContinueSlope();
        bool StopSlope();
        void TriggerOnProcessOutputStatusChanged(IOutputable output, OnTargetArrivalChangedEventHandler preAction, OnTargetArrivalChangedEventHandler currentAction);
        /// <summary>
        /// isStop is passed by ref, so a handler can set it and the caller sees the new value after
        /// the trigger returns.
        /// </summary>
        void TriggerOnTargetArrivalChanged(bool isArrived, ref bool isStop);
        void TriggerOnSlopeStatusChanged(SourceType outputType, byte slopeStage, byte slopeState, uint cycleCount);
    }
}
