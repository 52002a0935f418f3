// Stand-in for the outside framework's XmasCE.Conversion.IBitConverter: numbers to bytes and back
// in the byte order asked for (isLittleEndian false: most significant byte first).
using System;

namespace XmasCE.Conversion
{
    public static class IBitConverter
    {
        private static byte[] Order(byte[] bytes, bool isLittleEndian)
        {
            if (BitConverter.IsLittleEndian != isLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        private static byte[] Take(byte[] value, int startIndex, int count, bool isLittleEndian)
        {
            byte[] bytes = new byte[count];
            Array.Copy(value, startIndex, bytes, 0, count);
            return Order(bytes, isLittleEndian);
        }

        public static byte[] GetBytes(short value, bool isLittleEndian) { return Order(BitConverter.GetBytes(value), isLittleEndian); }
        public static byte[] GetBytes(ushort value, bool isLittleEndian) { return Order(BitConverter.GetBytes(value), isLittleEndian); }
        public static byte[] GetBytes(int value, bool isLittleEndian) { return Order(BitConverter.GetBytes(value), isLittleEndian); }
        public static byte[] GetBytes(uint value, bool isLittleEndian) { return Order(BitConverter.GetBytes(value), isLittleEndian); }
        public static byte[] GetBytes(long value, bool isLittleEndian) { return Order(BitConverter.GetBytes(value), isLittleEndian); }
        public static byte[] GetBytes(float value, bool isLittleEndian) { return Order(BitConverter.GetBytes(value), isLittleEndian); }
        public static byte[] GetBytes(double value, bool isLittleEndian) { return Order(BitConverter.GetBytes(value), isLittleEndian); }

        public static short ToInt16(byte[] value, int startIndex, bool isLittleEndian) { return BitConverter.ToInt16(Take(value, startIndex, 2, isLittleEndian), 0); }
        public static ushort ToUInt16(byte[] value, int startIndex, bool isLittleEndian) { return BitConverter.ToUInt16(Take(value, startIndex, 2, isLittleEndian), 0); }
        public static int ToInt32(byte[] value, int startIndex, bool isLittleEndian) { return BitConverter.ToInt32(Take(value, startIndex, 4, isLittleEndian), 0); }
        public static uint ToUInt32(byte[] value, int startIndex, bool isLittleEndian) { return BitConverter.ToUInt32(Take(value, startIndex, 4, isLittleEndian), 0); }
        public static float ToSingle(this byte[] value, int startIndex, bool isLittleEndian) { return BitConverter.ToSingle(Take(value, startIndex, 4, isLittleEndian), 0); }
        public static double ToDouble(byte[] value, int startIndex, bool isLittleEndian) { return BitConverter.ToDouble(Take(value, startIndex, 8, isLittleEndian), 0); }
    }
}
