/*
 * Tracks which mode an output is in (normal, process output, auto-step running or paused, slope)
 * and drives an auto-step test through a SimpleAutoTestMethod. Every mode change in this class
 * goes through the Type setter, which records the previous mode and raises OnOutputTypeChanged.
 * Process-output reports from the output switch the mode, and all auto-step calls run under the
 * output's OutputLocker, so they are serialized with that handler. SetAutoStepManager must come
 * first to create the test method. Until then, every auto-step call except Stop returns false.
 */
namespace SOLVIZA.Module.Output
{
    using SOLVIZA.Core;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.Functions;
    using SOLVIZA.Module.Testing;

    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using XmasCE.Application.Core;

    public class OutputManager
    {
        /// <summary>
        /// _type is the current mode and _PreType the mode before the last change; both start as
        /// Normal.
        /// </summary>
        protected IOutputable _output = null;
        protected OutputType _type = OutputType.Normal;
        protected OutputType _PreType = OutputType.Normal;
        protected SimpleAutoTestMethod _AutoTestMethod = null;

        public event OnOutputTypeChangedEventHandler OnOutputTypeChanged;

        #region Properties
        public IOutputable Output
        {
            get { return _output; }
        }

        /// <summary>
        /// ProcessOutput and both auto-step modes count as process output; slope modes do not.
        /// </summary>
        public bool IsProcessOutput
        {
            get { return IsAutoStepOutput || Type == OutputType.ProcessOutput; }
        }

        public bool IsAutoStepOutput
        {
            get { return (Type == OutputType.AutoStepPause || Type == OutputType.AutoStepRunning); }
        }

        public bool IsSlopeOutput
        {
            get { return (Type == OutputType.SlopePause || Type == OutputType.SlopeRunning); }
        }

        public OutputType Type
        {
            get { return _type; }
            set
            {
                // Only an actual change has any effect, and setting the same mode again raises
                // nothing. PreType is updated before _type, so handlers receive the new mode and
                // the previous one. Example: going from Normal to AutoStepRunning gives PreType
                // Normal, and a later pause gives PreType AutoStepRunning.
                if (value != Type)
                {
                    PreType = _type;
                    _type = value;
                    if (OnOutputTypeChanged != null)
                    {
                        OnOutputTypeChanged(_output, _type, PreType);
                    }
                }
            }
        }

        public OutputType PreType
        {
            get { return _PreType; }
            set { _PreType = value; }
        }

        public SimpleAutoTestMethod AutoTestMethod
        {
            get { return _AutoTestMethod; }
            internal set { _AutoTestMethod = value; }
        }
        #endregion

        public OutputManager(IOutputable output)
        {
            // The constructor calls the virtual RegisterEvents. An override therefore runs before
            // the derived constructor body and cannot rely on fields set there.
            _output = output;
            RegisterEvents(true);
        }

        /// <summary>
        /// 注册事件。有的Output有多个激励信号，则需要重写接管。
        /// </summary>
        /// <param name="isRegister"></param>
        protected virtual void RegisterEvents(bool isRegister)
        {
            if (_output != null)
            {
                // Removing the handler first keeps it from being attached twice on repeated calls.
                // Passing false only detaches it, and nothing is done while _output is null.
                _output.OnProcessOutputStatusChanged -= new OnProcessOutputStatusChangedEventHandler(this._output_OnProcessOutputStatusChanged);
                if (isRegister)
                {
                    _output.OnProcessOutputStatusChanged += new OnProcessOutputStatusChangedEventHandler(this._output_OnProcessOutputStatusChanged);
                }
            }
        }

        protected virtual void _output_OnProcessOutputStatusChanged(IOutputable output, bool isProcessOutput)
        {
            lock (output.OutputLocker)
            {
                // When the output reports process output as active, the mode becomes
                // ProcessOutput, except during an auto-step, whose mode is kept. When inactive,
                // the mode falls back to Normal whatever it was, auto-step or slope included.
                if (isProcessOutput)
                {
                    if (IsAutoStepOutput)
                    {
                    }
                    else
                    {
                        Type = OutputType.ProcessOutput;
                    }
                }
                else
                {
                    Type = OutputType.Normal;
                }
            }
        }


        /// <summary>
        /// 必须在调用SetAutoStepManager前获取Output放识别信号。
        /// </summary>
        /// <param name="config"></param>
        /// <param name="stepPoints"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public virtual bool SetAutoStepManager(StepConfig config, List<double> stepPoints, IChannel channel)
        {
            bool result = false;
            lock (this.Output.OutputLocker)
            {
                // Needs a config and at least two step points, and starts only from Normal.
                // Otherwise it returns false, with an error sound in the mode case.
                if (config != null && stepPoints != null && stepPoints.Count > 1)
                {
                    if (Type != OutputType.Normal)
                    {
                        Sound.Error();
                        result = false;
                    }
                    else
                    {
                        // Each point becomes a TValue through its string form, and PointsUnit is
                        // set before StartAutoStep runs. StartAutoStep's result is returned
                        // directly, and its lock on the same object is allowed because C# locks
                        // are re-entrant.
                        AutoTestMethod = new SimpleAutoTestMethod(stepPoints.ConvertAll<TValue>(x => new TValue(x.ToString())), config.DwellTimeSeconds,
                            config.CycleInterval, config.Stroke, config.CycleTime, _output, config.DelaySeconds);
                        AutoTestMethod.PointsUnit = Units.GetUnitById(config.UnitID);
                        return StartAutoStep();
                    }

                }
            }
            return result;
        }

        public virtual bool StartAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                // IsExitAutoStep is cleared before the test method is checked, so it ends up false
                // even when the start fails.
                Output.IsExitAutoStep = false;
                if (AutoTestMethod != null)
                {
                    if (AutoTestMethod.ReStart())
                    {
                        Type = OutputType.AutoStepRunning;
                        result = true;
                    }
                }
                return result;
            }
        }

        public virtual bool PauseAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoTestMethod != null)
                {
                    if (AutoTestMethod.Pause())
                    {
                        Type = OutputType.AutoStepPause;
                        result = true;
                    }
                }
                return result;
            }
        }

        public virtual bool ContinueAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoTestMethod != null)
                {
                    // Continue calls Start, while StartAutoStep calls ReStart.
                    if (AutoTestMethod.Start())
                    {
                        Type = OutputType.AutoStepRunning;
                        result = true;
                    }
                }
                return result;
            }
        }

        public virtual bool StopAutoStep()
        {
            bool result;
            lock (Output.OutputLocker)
            {
                result = false;
                // IsExitAutoStep is set first. With no test method there is nothing to stop, so
                // true is returned. A failed Stop leaves the mode unchanged and returns false.
                Output.IsExitAutoStep = true;
                if (AutoTestMethod != null)
                {
                    if (AutoTestMethod.Stop())
                    {
                        Type = OutputType.Normal;
                        result = true;
                    }
                }
                else
                    result = true;
                return result;

            }
        }

        public virtual bool AutoStepMoveToPrevious()
        {
            bool result, changed;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoTestMethod != null)
                {

                    // In the paused mode the plain MoveToPrevious is called. Otherwise the
                    // overload with an out flag is used and the flag is ignored, so the result
                    // reflects only the call's return value.
                    if (_type == OutputType.AutoStepPause)
                    {
                        // 在暂停状态可以切换，不需要判断切换后是否成功。
                        if (AutoTestMethod.MoveToPrevious())
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        if (AutoTestMethod.MoveToPrevious(out changed))
                        {
                            result = true;
                        }

                    }
                }
                return result;

            }
        }

        public virtual bool AutoStepMoveToNext()
        {
            bool result, changed;
            lock (Output.OutputLocker)
            {
                result = false;
                if (AutoTestMethod != null)
                {
                    // Same split as AutoStepMoveToPrevious, using MoveToNext.
                    if (_type == OutputType.AutoStepPause)
                    {
                        // 在暂停状态可以切换，不需要判断切换后是否成功。
                        if (AutoTestMethod.MoveToNext())
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        if (AutoTestMethod.MoveToNext(out changed))
                        {
                            result = true;
                        }
                    }
                }
                return result;

            }
        }
    }
}
