/*
 * Runs a one-shot timer for an output channel and, when it fires, calls a caller-supplied tick
 * handler under the channel's output lock, passing whether the channel's target has arrived.
 * Callers set the delay and handler with Reset, then arm the timer with Start. Stop disarms it
 * without destroying it, so a later Start re-arms the same instance. A handler can ask to halt
 * automatic stepping through its ref flag, and a handler that throws is dropped, so later firings
 * do nothing.
 */
using System;
using System.Threading;
using SOLVIZA.Module.BaseChannels;
namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// 通道目标到达计时器(模块类)
    /// </summary>
    public class TargetArrivalTimer : IDisposable
    {
        /// <summary>
        /// Raised from the TargetArrivalTick setter only when the handler changes, including when
        /// it is cleared to null after throwing.
        /// </summary>
        public event OnTargetArrivalTickChangedEventHandler OnTargetArrivalTickChanged = null;

        private object _SyncLocker = new object();
        public OnTargetArrivalChangedEventHandler TargetArrivalTick
        {
            get { return _targeArrivalTick; }
            private set
            {
                if (_targeArrivalTick != value)
                {
                    _targeArrivalTick = value;
                    if (this.OnTargetArrivalTickChanged != null)
                        this.OnTargetArrivalTickChanged(this, _targeArrivalTick);
                }
            }
        }

        /// <summary>
        /// 延迟时间
        /// </summary>
        public int TargetDelaySeconds
        {
            get { return _targetDelaySeconds; }
            private set { _targetDelaySeconds = value; }
        }

        public IOutputable OutputChannel { get; private set; }

        #region 内部成员
        private System.Threading.Timer targetDealyArrivedTimer = null;
        private OnTargetArrivalChangedEventHandler _targeArrivalTick = null;
        /// <summary>
        /// -1 means no delay has been set: Start maps it to an infinite due time, so the timer
        /// never fires until Reset supplies 0 or a positive value.
        /// </summary>
        private int _targetDelaySeconds = -1;
        #endregion

        public TargetArrivalTimer(IOutputable ch)
        {
            this.OutputChannel = ch;
        }

        /// <summary>
        /// Only stores the values; an armed timer keeps its old due time until Start is called
        /// again.
        /// </summary>
        public void Reset(int targetDelaySeconds, OnTargetArrivalChangedEventHandler targetArrivalTick)
        {
            this.TargetDelaySeconds = targetDelaySeconds;
            this.TargetArrivalTick = targetArrivalTick;
        }

        public void Start()
        {
            // Seconds become milliseconds, e.g. 5 gives 5000. 0 becomes 300 ms rather than an
            // immediate fire, and -1 stays -1, which the timer treats as infinite. Any other
            // negative value gives a negative due time, which System.Threading.Timer rejects.
            int delayMs = (TargetDelaySeconds == -1) ? -1 : ((TargetDelaySeconds == 0) ? 300 : TargetDelaySeconds * 1000);
            if (targetDealyArrivedTimer == null)
                targetDealyArrivedTimer = new System.Threading.Timer(new TimerCallback(OnTargetDelayArrivedTimerCallback), null, delayMs, 0);
            else
                targetDealyArrivedTimer.Change(delayMs, 0);
        }

        public void Stop()
        {
            if (targetDealyArrivedTimer != null)
                targetDealyArrivedTimer.Change(-1, 0);
        }
        private void OnTargetDelayArrivedTimerCallback(object state)
        {
            // Without a channel or its lock the tick is skipped silently, and the one-shot timer
            // stays idle until the next Start.
            if (this.OutputChannel == null || this.OutputChannel.OutputLocker == null)
            {
                return;
            }
            // Locking the channel's OutputLocker serialises the handler with any other code that
            // locks the same object.
            lock (OutputChannel.OutputLocker)
            {
                try
                {
                    bool needStop = false;
                    if (this.TargetArrivalTick != null)
                        this.TargetArrivalTick(this.OutputChannel, this.OutputChannel.TargetArrived, ref needStop);

                    // The handler sets needStop to true to end automatic stepping; the stop runs
                    // while the lock is still held.
                    if (needStop)
                    {
                        this.OutputChannel.OutputManagerEntity.StopAutoStep();
                    }
                }
                catch
                {
                    // An exception from the handler or from StopAutoStep clears the handler, which
                    // also raises OnTargetArrivalTickChanged with null.
                    this.TargetArrivalTick = null;
                }
            }
        }

        private bool _IsDisposed = false;
        public bool IsDisposed
        {
            get { return _IsDisposed; }
            set { _IsDisposed = value; }
        }
        public void Dispose()
        {
            // After disposal Stop does nothing, while Start would build a new timer because the
            // field is null.
            IsDisposed = true;
            if (targetDealyArrivedTimer != null)
            {
                targetDealyArrivedTimer.Dispose();
                targetDealyArrivedTimer = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
