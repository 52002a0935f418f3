// Stand-in for the outside framework XmasCE (see stubs/XmasCE): the CRC kinds the program asks for.
namespace XmasCE.CRC
{
    /// <summary>
    /// All names select the CRC-16 (polynomial 0x8005 reflected, initial value 0), summed byte by
    /// byte in the order given.
    /// </summary>
    public enum CRCCoding
    {
        CRC16 = 0,
        Method_CRC_16 = CRC16,
        LittleEndian = CRC16
    }
}
