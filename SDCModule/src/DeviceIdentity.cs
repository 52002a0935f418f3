using System.Runtime.InteropServices;

namespace SDCModule
{
    /// <summary>
    /// The identity of a HART device as the engine takes it (by value) to choose its DD.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceIdentity
    {
        public ushort wManufacturer;
        public ushort wDeviceType;
        public byte cUniversalRev;
        public byte cDeviceRev;
        public byte cSoftwareRev;
        public byte cHardwareRev;
        public byte cZeroFlags;
        public byte PollAddr;
        public byte cRespPreambles;
        public byte cReqPreambles;
        public byte cMaxDevVars;
        public byte cExtDevStatus;
        public byte cInternalFlags;
        public ushort wCfgChngCnt;
        public uint dwDeviceId;

        public void clear()
        {
            this = new DeviceIdentity();
        }

        /// <summary>
        /// No manufacturer and no device type: nothing to load.
        /// </summary>
        public bool isEmpty()
        {
            return wManufacturer == 0 && wDeviceType == 0;
        }
    }
}
