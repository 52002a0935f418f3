namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>The process value that the service reads from the connected device.</summary>
    public class ProcessVariable
    {
        public string Name = string.Empty;
        public string Label = string.Empty;
        public string Value = string.Empty;
        public string Unit = string.Empty;
        /// <summary>The device's description (PHYS_TAG_DESC), or its type name.</summary>
        public string DeviceType = string.Empty;

        public void SetDeviceType(string deviceType)
        {
            DeviceType = FieldbusService.StringTrimNul(deviceType);
        }
    }

    /// <summary>One process value of the connected device, with its last reading.</summary>
    public class ProcessDisplayItem
    {
        public string Name;
        public string Value;
        public string Unit;
    }

    /// <summary>The settings of the module's FF H1 stack (link master).</summary>
    public class FFStackConfig
    {
        public byte slotTime = 8;
        public byte maxReplyDelay = 10;
        public byte minInterPduDelay = 16;
        /// <summary>The first of the addresses that the stack does not poll, and how many there are.</summary>
        public byte firstUnpolledNode = 0x25;
        public byte numUnpolledNode = 0xBA;
    }

    /// <summary>The settings of the module's PROFIBUS PA stack (master).</summary>
    public class PAStackConfig
    {
        public byte loc_add = 1;
        public byte hsa = 126;
        public ushort tsl = 100;
        public uint ttr = 20000;
    }
}
