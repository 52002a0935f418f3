// Stand-in for the outside framework's XmasCE.OS.Platform.USBFn: the USB function controller's
// vendor and product IDs. Here the controller is a plain stand-in that keeps the IDs while the
// program runs; it starts with the calibrator's own IDs (VID 0x2E19, PID 0xDD, the virtual COM
// port).
namespace XmasCE.OS.Platform
{
    public static class USBFn
    {
        private static ushort _Vid = 0x2E19, _Pid = 0xDD;
        private static ushort _NewVid = _Vid, _NewPid = _Pid;

        public static void GetVIDPID(out ushort vid, out ushort pid)
        {
            vid = _Vid;
            pid = _Pid;
        }

        /// <summary>Takes effect at the next UpdateUFNController.</summary>
        public static void SetVIDPID(ushort vid, ushort pid)
        {
            _NewVid = vid;
            _NewPid = pid;
        }

        public static void UpdateUFNController()
        {
            _Vid = _NewVid;
            _Pid = _NewPid;
        }
    }
}
