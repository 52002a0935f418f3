/*
 * Pairs an AutoResetEvent with an action to run and takes ownership of the event: Dispose closes
 * it and drops both references, while the finalizer path releases nothing.
 */
using System;
using System.Threading;

namespace SOLVIZA.Module.Functions
{
    public class StabilzingTask : IDisposable
    {
        public AutoResetEvent ReadyEvent { get; private set; }
        public Action ExecuteHandle { get; private set; }

        public StabilzingTask(AutoResetEvent readyEvent, Action executeHandle)
        {
            this.ReadyEvent = readyEvent;
            this.ExecuteHandle = executeHandle;
        }

        private bool disposed = false;

        ~StabilzingTask()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose call passes true; the finalizer passes false, which skips the
        /// event and handler cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (this.ReadyEvent != null)
                {
                    // Closing the event that was passed in means any other holder of the same
                    // event can no longer wait on it or set it.
                    this.ReadyEvent.Close();
                    this.ReadyEvent = null;
                }

                if (this.ExecuteHandle != null)
                {
                    this.ExecuteHandle = null;
                }
            }
        }
    }
}
