// Stand-in for the outside framework's XmasCE.Application.Core.DateTimeEx (a point in time in a
// given format, as the task search writes its date limits, beside DateTimeEx.cs).
namespace XmasCE.Application.Core
{
    public partial class DateTimeEx
    {
        public string ToString(string format)
        {
            return time.ToString(format);
        }
    }
}
