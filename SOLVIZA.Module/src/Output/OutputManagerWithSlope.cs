/*
 * Adds a slope mode on top of the auto-step handling. Every auto-step call is refused while a
 * slope is running or paused, and slope start, pause, continue and stop are passed to the output
 * and tracked in Type. Each slope command resets the output's BoardSlopeStateFresh_ResetEvent,
 * issues the command and then waits a bounded time for the event, all while holding OutputLocker,
 * so other callers of that lock block meanwhile. Board slope reports arrive through
 * OnModuleSlopeStatusChanged. A Normal report settles Type there; other reports are forwarded to
 * the output.
 */
namespace SOLVIZA.Module.Output
{
    using SOLVIZA.Core;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.Common;
    using SOLVIZA.Module.Functions;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 带斜坡功能的Output管理
    /// </summary>
    public class OutputManagerWithSlope : OutputManager
    {
        /// <summary>
        /// Upper bound in milliseconds for the wait after pause, continue and stop; start waits 500
        /// ms instead.
        /// </summary>
        private const int pauseWaitTimeMs = 800;

        public OutputManagerWithSlope(IOutputable output)
            : base(output)
        {

        }

        #region 补充

        /// <summary>
        /// Gate for every auto-step override. It passes unless the mode is SlopePause or
        /// SlopeRunning, in which case it sounds an error and returns false.
        /// </summary>
        protected virtual bool AutoStepPreProcess()
        {
            bool result;

            lock (Output.OutputLocker)
            {
                result = true;
                if (IsSlopeOutput)
                {
                    Sound.Error();
                    result = false;
                }
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Each override takes OutputLocker, applies the gate and then calls the base method, which
        /// takes the same lock again; C# locks are re-entrant. StopAutoStep is refused during a
        /// slope as well.
        /// </summary>
        public override bool SetAutoStepManager(StepConfig config, List<double> stepPoints, IChannel channel)
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoStepPreProcess())
                {
                    result = base.SetAutoStepManager(config, stepPoints, channel);
                }
                return result;
            }
        }

        public override bool StartAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoStepPreProcess())
                {
                    result = base.StartAutoStep();
                }
                return result;
            }
        }

        public override bool PauseAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoStepPreProcess())
                {
                    result = base.PauseAutoStep();
                }
                return result;
            }
        }

        public override bool ContinueAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoStepPreProcess())
                {
                    result = base.ContinueAutoStep();
                }
                return result;
            }
        }

        public override bool StopAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoStepPreProcess())
                {
                    result = base.StopAutoStep();
                }
                return result;
            }
        }

        public override bool AutoStepMoveToPrevious()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoStepPreProcess())
                {
                    result = base.AutoStepMoveToPrevious();
                }
                return result;
            }
        }

        public override bool AutoStepMoveToNext()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoStepPreProcess())
                {
                    result = base.AutoStepMoveToNext();
                }
                return result;
            }
        }

        /// <summary>
        /// 模块板载斜坡状态发生变化时
        /// </summary>
        /// <param name="outputType"></param>
        /// <param name="slopeStage"></param>
        /// <param name="slopeState"></param>
        /// <param name="cycleCount"></param>
        public void OnModuleSlopeStatusChanged(SourceType outputType, byte slopeStage, byte slopeState, uint cycleCount)
        {
            if (Output != null)
            {
                // A Normal report sets the mode to Normal if StopSlope has set IsExitSlope, and to
                // SlopePause otherwise. So a Normal report without a stop request is shown as a
                // pause. Other reports go to TriggerOnSlopeStatusChanged without taking the lock.
                if (outputType == SourceType.Normal)
                {
                    lock (Output.OutputLocker)
                    {
                        if (Output.IsExitSlope)
                        {
                            Type = OutputType.Normal;
                        }
                        else
                        {
                            Type = OutputType.SlopePause;
                        }
                    }
                }
                else
                {
                    Output.TriggerOnSlopeStatusChanged(outputType, slopeStage, slopeState, cycleCount);
                }
            }
        }

        public bool SlopePreProcess()
        {
            bool result;

            lock (Output.OutputLocker)
            {
                result = true;
                // Slope commands are allowed only from Normal, SlopePause or SlopeRunning.
                // Process-output and auto-step modes are refused with an error sound.
                if (Type != OutputType.Normal && Type != OutputType.SlopePause && Type != OutputType.SlopeRunning)
                {
                    Sound.Error();
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// 设置斜坡配置
        /// </summary>
        /// <param name="config">配置</param>
        /// <returns>是否成功</returns>
        public bool SetSlopeParams(SlopeConfig config)
        {
            bool result;

            lock (Output.OutputLocker)
            {
                result = false;
                // An active slope must be stopped before new parameters are set, and this refusal
                // sounds an error. A null config returns false silently.
                if (Type == OutputType.SlopePause || Type == OutputType.SlopeRunning)
                {
                    Sound.Error();
                    return result;
                }

                if (config == null) return false;

                if (SlopePreProcess())
                {
                    // The event is reset before the command, so only a signal raised after it ends
                    // the wait. The wait lasts up to 500 ms and its outcome is not checked, so the
                    // mode becomes SlopeRunning even on timeout.
                    Output.BoardSlopeStateFresh_ResetEvent.Reset();
                    if (Output.StartSlope(config))
                    {
                        Output.BoardSlopeStateFresh_ResetEvent.WaitOne(500, false);
                        // IsExitSlope is cleared so that later Normal reports map to SlopePause
                        // instead of Normal.
                        Output.IsExitSlope = false;
                        Type = OutputType.SlopeRunning;
                        result = true;
                    }
                    else
                    {
                        Type = OutputType.Normal;
                    }
                }
                return result;
            }
        }

        public bool PauseSlope()
        {
            bool result;

            lock (Output.OutputLocker)
            {
                result = false;
                if (SlopePreProcess())
                {
                    // Same reset, command and wait pattern, with the 800 ms bound. The mode
                    // changes only if the output accepts the command.
                    Output.BoardSlopeStateFresh_ResetEvent.Reset();
                    if (Output.PauseSlope())
                    {
                        Output.BoardSlopeStateFresh_ResetEvent.WaitOne(pauseWaitTimeMs, false);
                        Type = OutputType.SlopePause;
                        result = true;
                    }
                }
                return result;
            }
        }

        public bool ContinueSlope()
        {
            bool result;

            lock (Output.OutputLocker)
            {
                result = false;
                if (SlopePreProcess())
                {
                    // Mirror of PauseSlope that ends in SlopeRunning.
                    Output.BoardSlopeStateFresh_ResetEvent.Reset();
                    if (Output.ContinueSlope())
                    {
                        Output.BoardSlopeStateFresh_ResetEvent.WaitOne(pauseWaitTimeMs, false);
                        Type = OutputType.SlopeRunning;
                        result = true;
                    }
                }
                return result;
            }
        }

        public bool StopSlope()
        {
            bool result;

            lock (Output.OutputLocker)
            {
                result = false;
                // IsExitSlope is set before anything else, even outside a slope, so the next
                // Normal report yields Normal. Type is not changed here; within this class it
                // returns to Normal through OnModuleSlopeStatusChanged. The wait runs even when
                // StopSlope fails, and outside the slope modes the call returns true.
                Output.IsExitSlope = true;
                if (Type == OutputType.SlopePause || Type == OutputType.SlopeRunning)
                {
                    Output.BoardSlopeStateFresh_ResetEvent.Reset();
                    result = Output.StopSlope();
                    Output.BoardSlopeStateFresh_ResetEvent.WaitOne(pauseWaitTimeMs, false);
                }
                else
                    result = true;
                return result;
            }
        }
    }
}
