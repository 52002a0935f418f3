// Stand-in for the outside framework's XmasCE.OS.OSCaller: the system calls the program makes
// through one object. The memory status is this machine's (Native.GlobalMemoryStatus).
namespace XmasCE.OS
{
    public class OSCaller
    {
        private static readonly OSCaller _Entity = new OSCaller();
        public static OSCaller Entity
        {
            get { return _Entity; }
        }

        public void GetMemoryStatusCE(ref OSMemoryStatus status)
        {
            Native.GlobalMemoryStatus(ref status);
        }
    }
}
