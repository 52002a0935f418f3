// Stand-in for the outside framework's XmasCE.Application.ExceptionV2.TException: one diagnosed fault.
namespace XmasCE.Application.ExceptionV2
{
    public class TException
    {
        public int ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
