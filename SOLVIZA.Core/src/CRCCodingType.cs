/*
 * Names the CRC variants as enum values numbered from zero in declaration order, so inserting or
 * reordering members changes each name's number.
 */
namespace SOLVIZA.Core
{
    /// <summary>
    /// The CRC variants CRCKit.CRCSum computes.
    /// </summary>
    public enum CRCCodingType
    {
        CRC8CCITT,
        CRC16,
        CRC32,
        CRC16MODBUS,
        CRC_16_IBM,
        CRC_16_MAXIM,
        CRC_16_USB,
        CRC_16_MODBUS,
        CRC_16_CCITT,
        CRC_16_CCITT_FALSE,
        CRC_16_X25,
        CRC_16_XMODEM,
        CRC_16_DNP
    }
}
