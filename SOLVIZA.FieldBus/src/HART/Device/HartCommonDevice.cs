using SOLVIZA.FieldBus.HART.Common;

namespace SOLVIZA.FieldBus.HART.Device
{
    /// <summary>
    /// A device found by polling (command 0), before its description is loaded.
    /// </summary>
    public class HartCommonDevice : HartUniversalDevice
    {
        public HartCommonDevice(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
        }

        public byte BurstModeCode
        {
            get { return iBurst_Mode_Code.Value; }
        }

        public bool IsTemperatureHart
        {
            get { return DeviceCategory == HDeviceCategory.Temperature; }
        }
    }
}
