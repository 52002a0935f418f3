using System;

namespace SOLVIZA.Core.Platform.BMP
{
    /// <summary>
    /// The BMP388's trimming coefficients (registers 0x31 to 0x45, 21 bytes, little-endian) as
    /// floating-point factors, and the chip's compensation of raw readings with them.
    /// </summary>
    public class BMP388_Cali_Coeff
    {
        public double T1, T2, T3;
        public double P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11;

        /// <summary>
        /// Null unless the 21 bytes are there.
        /// </summary>
        public static BMP388_Cali_Coeff Parse(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 21)
                return null;
            BMP388_Cali_Coeff c = new BMP388_Cali_Coeff();
            c.T1 = BitConverter.ToUInt16(bytes, 0) * Math.Pow(2, 8);
            c.T2 = BitConverter.ToUInt16(bytes, 2) / Math.Pow(2, 30);
            c.T3 = (sbyte)bytes[4] / Math.Pow(2, 48);
            c.P1 = (BitConverter.ToInt16(bytes, 5) - Math.Pow(2, 14)) / Math.Pow(2, 20);
            c.P2 = (BitConverter.ToInt16(bytes, 7) - Math.Pow(2, 14)) / Math.Pow(2, 29);
            c.P3 = (sbyte)bytes[9] / Math.Pow(2, 32);
            c.P4 = (sbyte)bytes[10] / Math.Pow(2, 37);
            c.P5 = BitConverter.ToUInt16(bytes, 11) * Math.Pow(2, 3);
            c.P6 = BitConverter.ToUInt16(bytes, 13) / Math.Pow(2, 6);
            c.P7 = (sbyte)bytes[15] / Math.Pow(2, 8);
            c.P8 = (sbyte)bytes[16] / Math.Pow(2, 15);
            c.P9 = BitConverter.ToInt16(bytes, 17) / Math.Pow(2, 48);
            c.P10 = (sbyte)bytes[19] / Math.Pow(2, 48);
            c.P11 = (sbyte)bytes[20] / Math.Pow(2, 65);
            return c;
        }

        /// <summary>
        /// Compensates the 24-bit raw pressure and temperature into kPa and °C.
        /// </summary>
        public void ConvertADToValue(uint digPress, uint digTemp, out float pressure_kPa, out float temperature_C)
        {
            double d1 = digTemp - T1;
            double t = d1 * T2 + d1 * d1 * T3;
            double p = (double)digPress;
            double out1 = P5 + P6 * t + P7 * t * t + P8 * t * t * t;
            double out2 = p * (P1 + P2 * t + P3 * t * t + P4 * t * t * t);
            double out3 = p * p * (P9 + P10 * t) + p * p * p * P11;
            pressure_kPa = (float)((out1 + out2 + out3) / 1000.0);
            temperature_C = (float)t;
        }
    }
}
