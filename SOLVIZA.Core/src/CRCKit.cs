/*
 * Computes CRC checksums with one table-driven routine. Each coding type sets the width,
 * polynomial, initial value, final XOR and input/output reflection. CRCSum builds a 256-entry
 * table for those settings and converts the initial value into its augmented form. It then feeds
 * the bytes through the table and flushes the register with width/8 zero steps. Last, it applies
 * output reflection, the final XOR and the width mask. The X25 helpers wrap CRCSum and return the
 * 16-bit result as two bytes in the machine's byte order.
 */
using System;
using System.Text;

namespace SOLVIZA.Core
{
  public class CRCKit
  {
    #region Methods

    public static byte[] GetCRC_16_X25Bytes(byte[] data)
    {
      // The result is already masked to 16 bits, so the cast to short keeps every bit of the
      // value.
      short crc = (short)CRCSum(CRCCodingType.CRC_16_X25, data, 0, data.Length);
      return BitConverter.GetBytes(crc);
    }

    public static byte[] GetCRC_16_X25Bytes(byte[] data, int start, int length)
    {
      short crc = (short)CRCSum(CRCCodingType.CRC_16_X25, data, start, length);
      return BitConverter.GetBytes(crc);
    }

    public static ulong CRCSum(CRCCodingType codingType, byte[] data, int start, int length)
    {
      // These defaults never reach the calculation, because every listed type overwrites all seven
      // values and any other type throws.
      int order = 16;
      ulong polynom = 0x1021;
      int direct = 1;
      ulong crcInit = 0xFFFF;
      ulong crcXor = 0;
      int refIn = 0;
      int refOut = 0;

      switch (codingType)
      {
        case CRCCodingType.CRC8CCITT:
          order = 8;
          direct = 1;
          polynom = 0x07;
          crcInit = 0;
          crcXor = 0;
          refIn = 0;
          refOut = 0;
          break;
        case CRCCodingType.CRC16:
          order = 16;
          direct = 1;
          polynom = 0x8005;
          crcInit = 0;
          crcXor = 0;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC32:
          order = 32;
          direct = 1;
          polynom = 0x04C11DB7;
          crcInit = 0xFFFFFFFF;
          crcXor = 0xFFFFFFFF;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC16MODBUS:
          order = 16;
          direct = 1;
          polynom = 0x8005;
          crcInit = 0xFFFF;
          crcXor = 0;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC_16_IBM:
          order = 16;
          direct = 1;
          polynom = 0x8005;
          crcInit = 0;
          crcXor = 0;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC_16_MAXIM:
          order = 16;
          direct = 1;
          polynom = 0x8005;
          crcInit = 0;
          crcXor = 0xFFFF;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC_16_USB:
          order = 16;
          direct = 1;
          polynom = 0x8005;
          crcInit = 0xFFFF;
          crcXor = 0xFFFF;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC_16_MODBUS:
          order = 16;
          direct = 1;
          polynom = 0x8005;
          crcInit = 0xFFFF;
          crcXor = 0;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC_16_CCITT:
          order = 16;
          direct = 1;
          polynom = 0x1021;
          crcInit = 0;
          crcXor = 0;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC_16_CCITT_FALSE:
          order = 16;
          direct = 1;
          polynom = 0x1021;
          crcInit = 0xFFFF;
          crcXor = 0;
          refIn = 0;
          refOut = 0;
          break;
        case CRCCodingType.CRC_16_X25:
          order = 16;
          direct = 1;
          polynom = 0x1021;
          crcInit = 0xFFFF;
          crcXor = 0xFFFF;
          refIn = 1;
          refOut = 1;
          break;
        case CRCCodingType.CRC_16_XMODEM:
          order = 16;
          direct = 1;
          polynom = 0x1021;
          crcInit = 0;
          crcXor = 0;
          refIn = 0;
          refOut = 0;
          break;
        case CRCCodingType.CRC_16_DNP:
          order = 16;
          direct = 1;
          polynom = 0x3D65;
          crcInit = 0;
          crcXor = 0xFFFF;
          refIn = 1;
          refOut = 1;
          break;
        default:
          throw new NotSupportedException(string.Format("CRCEncode not implement the codingType: {0}", codingType));
      }

      // This builds a mask of width ones without shifting by the full width. For order 16 it gives
      // ((0x8000-1)<<1)|1 = 0xFFFF, and for order 8 it gives 0xFF.
      ulong crcMask = ((((ulong)1 << (order - 1)) - 1) << 1) | 1;
      ulong crcHighBit = (ulong)1 << (order - 1);
      ulong crcInitDirect;
      ulong crcInitNondirect;
      // The table depends on refIn, so it is rebuilt on every call.
      ulong[] crcTable = generate_crc_table(refIn, order, crcHighBit, polynom, crcMask);
      ulong bit;
      ulong crc;
      int i;

      if (direct == 0)
      {
        crcInitNondirect = crcInit;
        crc = crcInit;
        for (i = 0; i < order; i++)
        {
          bit = crc & crcHighBit;
          crc <<= 1;
          if (bit != 0)
          {
            crc ^= polynom;
          }
        }
        crc &= crcMask;
        crcInitDirect = crc;
      }
      else
      {
        crcInitDirect = crcInit;
        crc = crcInit;
        // The register is run backwards order times, so the table loop, which works on an
        // augmented register, starts from the equivalent state. An initial value of 0 stays 0.
        for (i = 0; i < order; i++)
        {
          bit = crc & 1;
          if (bit != 0)
          {
            crc ^= polynom;
          }
          crc >>= 1;
          if (bit != 0)
          {
            crc |= crcHighBit;
          }
        }
        crcInitNondirect = crc;
      }

      // Null data counts as zero bytes. The count is capped at data.Length, and end is the
      // inclusive last index.
      int count = data != null ? data.Length : 0;
      if (count > length)
      {
        count = length;
      }
      int end = start + count - 1;

      crc = crcInitNondirect;
      if (refIn != 0)
      {
        crc = reflect(crc, order);
      }

      if (refIn == 0)
      {
        for (i = start; i <= end; i++)
        {
          // Unreflected step: the byte is shifted in at the low end, and the table entry for the
          // byte leaving the top of the width window is XORed in. Bits above the width are removed
          // by the final mask.
          crc = ((crc << 8) | data[i]) ^ crcTable[(crc >> (order - 8)) & 0xFF];
        }
      }
      else
      {
        for (i = start; i <= end; i++)
        {
          // Reflected step: the register shifts right, the byte enters at the top of the width
          // window, and the table is indexed by the low byte.
          crc = ((crc >> 8) | ((ulong)data[i] << (order - 8))) ^ crcTable[crc & 0xFF];
        }
      }

      // width/8 zero bytes are pushed through to flush the augmented register, so the last message
      // bytes are fully divided.
      if (refIn == 0)
      {
        for (i = 0; i < order / 8; i++)
        {
          crc = (crc << 8) ^ crcTable[(crc >> (order - 8)) & 0xFF];
        }
      }
      else
      {
        for (i = 0; i < order / 8; i++)
        {
          crc = (crc >> 8) ^ crcTable[crc & 0xFF];
        }
      }

      // Reflected processing already leaves the register reflected, so it is reflected again only
      // when refOut differs from refIn.
      if ((refOut ^ refIn) != 0)
      {
        crc = reflect(crc, order);
      }
      crc ^= crcXor;
      crc &= crcMask;
      return crc;
    }

    /// <summary>
    /// For each byte value i, the byte is placed in the top 8 bits of the width and divided for 8
    /// bit steps. In reflected mode the byte is reflected first and the result afterwards, so the
    /// table can be indexed by the register's low byte.
    /// </summary>
    private static ulong[] generate_crc_table(int refin, int order, ulong crchighbit, ulong polynom, ulong crcmask)
    {
      ulong[] table = new ulong[256];
      for (int i = 0; i < 256; i++)
      {
        ulong crc = (ulong)i;
        if (refin != 0)
        {
          crc = reflect(crc, 8);
        }
        crc <<= order - 8;
        for (int j = 0; j < 8; j++)
        {
          ulong bit = crc & crchighbit;
          crc <<= 1;
          if (bit != 0)
          {
            crc ^= polynom;
          }
        }
        if (refin != 0)
        {
          crc = reflect(crc, order);
        }
        crc &= crcmask;
        table[i] = crc;
      }
      return table;
    }

    /// <summary>
    /// Reverses the low bitnum bits of crc and drops any bits above them. For example,
    /// reflect(0x01, 8) = 0x80 and reflect(0x3, 4) = 0xC.
    /// </summary>
    private static ulong reflect(ulong crc, int bitnum)
    {
      ulong j = 1;
      ulong crcout = 0;
      for (ulong i = (ulong)1 << (bitnum - 1); i != 0; i >>= 1)
      {
        if ((crc & i) != 0)
        {
          crcout |= j;
        }
        j <<= 1;
      }
      return crcout;
    }
    #endregion
  }
}
