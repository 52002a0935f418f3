// Stand-in for the outside framework's XmasCE.OS.Async.XAsyncCallResult and XAsyncCallBack.
namespace XmasCE.OS.Async
{
    /// <summary>What a queued call reports after a run; XAsyncWorker decides from it whether to run it again.</summary>
    public enum XAsyncCallResult
    {
        None, Null, OK, Ok, Success, Successed, Completed, NormalExecuted, UI,
        Error, Failed, Failure, Faliure, FAULT, NG, IncorrectFormat,
        Execute, Processing, NotExecuted,
        Stop, Abort, RemoveFromList,
    }

    public delegate void XAsyncCallBack(XAsyncCall call, out XAsyncCallResult result);
}
