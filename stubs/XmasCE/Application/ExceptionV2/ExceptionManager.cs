// Stand-in for the outside framework's XmasCE.Application.ExceptionV2.ExceptionManager: the faults
// diagnosed so far, told to the diagnosis screen (OnExceptionDiagnosed) and to the status bar
// (OnExceptionDiagnosingStatusChanged) as they come in.
using System.Collections.Generic;

namespace XmasCE.Application.ExceptionV2
{
    public delegate void ExceptionDiagnosedHandler(List<TException> exceptions);

    public delegate void ExceptionDiagnosingStatusChangedHandler(bool hasException);

    public static class ExceptionManager
    {
        public static readonly List<TException> DiagnosableExceptions = new List<TException>();

        public static ExceptionDiagnosedHandler OnExceptionDiagnosed;

        public static event ExceptionDiagnosingStatusChangedHandler OnExceptionDiagnosingStatusChanged;

        /// <summary>Adds a fault whose code is not yet listed, and tells the listeners.</summary>
        public static void Diagnose(TException exception)
        {
            List<TException> list;
            lock (DiagnosableExceptions)
            {
                if (DiagnosableExceptions.Exists(e => e.ErrorCode == exception.ErrorCode))
                    return;
                DiagnosableExceptions.Add(exception);
                list = new List<TException>(DiagnosableExceptions);
            }
            ExceptionDiagnosedHandler diagnosed = OnExceptionDiagnosed;
            if (diagnosed != null)
                diagnosed(list);
            ExceptionDiagnosingStatusChangedHandler changed = OnExceptionDiagnosingStatusChanged;
            if (changed != null)
                changed(true);
        }
    }
}
