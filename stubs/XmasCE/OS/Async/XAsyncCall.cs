// Stand-in for the outside framework's XmasCE.OS.Async.XAsyncCall: a call that an XAsyncWorker runs
// a number of times (-1: until it is removed; none given: until its result ends it), retried on failure.
namespace XmasCE.OS.Async
{
    public class XAsyncCall
    {
        public XAsyncCall(object param, XAsyncCallBack callBack) : this(param, callBack, UntilDone, 1, null) { }
        public XAsyncCall(object param, XAsyncCallBack callBack, int times) : this(param, callBack, times, 1, null) { }
        public XAsyncCall(object param, XAsyncCallBack callBack, int times, object userData) : this(param, callBack, times, 1, userData) { }
        public XAsyncCall(object param, XAsyncCallBack callBack, int times, int retries) : this(param, callBack, times, retries, null) { }

        public XAsyncCall(object param, XAsyncCallBack callBack, int times, int retries, object userData)
        {
            Param = param;
            CallBack = callBack;
            Times = times;
            Retries = retries;
            UserData = userData;
        }

        /// <summary>
        /// The count of a call given none: it runs again until a result ends it (Completed, or None/Null:
        /// nothing done), as the screens' reads that repeat (OK, UI, Error...) and the SDC command
        /// that its sender waits for (Completed or Null) rely on.
        /// </summary>
        internal const int UntilDone = 0;

        public object Param { get; private set; }
        public object UserData { get; private set; }
        public XAsyncCallBack CallBack { get; private set; }
        /// <summary>Runs still to make; -1 runs until the call is removed, UntilDone until its result ends it.</summary>
        public int Times { get; internal set; }
        public int Retries { get; private set; }
        internal int Failures;
        /// <summary>Held by XAsyncWorker.PauseThread (queued or running then) until RestartThread.</summary>
        internal bool Held;

        /// <summary>True until the worker is done with the call (run out, stopped or dropped).</summary>
        public bool RequiredToCall { get; internal set; } = true;
    }
}
