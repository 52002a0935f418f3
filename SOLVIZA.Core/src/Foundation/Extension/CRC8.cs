namespace SOLVIZA.Core.Foundation.Extension
{
    /// <summary>
    /// CRC8 with the polynomial x8+x2+x+1 (CRCKit's CRC8CCITT).
    /// </summary>
    public static class CRC8
    {
        /// <summary>
        /// The CRC of the first length bytes.
        /// </summary>
        public static byte Calculate(byte[] data, int length)
        {
            return (byte)CRCKit.CRCSum(CRCCodingType.CRC8CCITT, data, 0, length);
        }
    }
}
