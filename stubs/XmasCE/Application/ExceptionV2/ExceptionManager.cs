// Stand-in for the outside framework's XmasCE.Application.ExceptionV2.ExceptionManager: the faults
// that the framework's diagnosis has found. The status bar and the control centre show a notice while
// the list holds any, the diagnosis centre lists them, SCPI :EXCeption? reports their codes.
using System.Collections.Generic;

namespace XmasCE.Application.ExceptionV2
{
    public delegate void ExceptionDiagnosingStatusChangedHandler(bool diagnosed);

    public delegate void ExceptionDiagnosedHandler(List<TException> exceptions);

    public static class ExceptionManager
    {
        public static readonly List<TException> DiagnosableExceptions = new List<TException>();

        public static event ExceptionDiagnosingStatusChangedHandler OnExceptionDiagnosingStatusChanged;

        public static ExceptionDiagnosedHandler OnExceptionDiagnosed;
    }
}
