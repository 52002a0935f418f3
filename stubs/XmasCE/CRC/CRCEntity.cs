// Stand-in for the outside framework XmasCE (see stubs/XmasCE): the CRC over a byte block.
namespace XmasCE.CRC
{
    public class CRCEntity
    {
        private readonly CRCCoding _Coding;

        public CRCEntity() : this(CRCCoding.CRC16) { }

        public CRCEntity(CRCCoding coding)
        {
            _Coding = coding;
        }

        public ulong Sum(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
    }
}
