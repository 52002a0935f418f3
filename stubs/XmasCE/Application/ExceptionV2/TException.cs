// Stand-in for the outside framework's XmasCE.Application.ExceptionV2.TException: a fault that
// the program diagnosed, with its error code and message.
namespace XmasCE.Application.ExceptionV2
{
    public class TException
    {
        public TException(int errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        public int ErrorCode { get; private set; }
        public string Message { get; private set; }
    }
}
