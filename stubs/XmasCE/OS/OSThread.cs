// Stand-in for the outside framework's XmasCE.OS.OSThread: the calling thread's sleep.
namespace XmasCE.OS
{
    public static class OSThread
    {
        public static void Sleep(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }
    }
}
