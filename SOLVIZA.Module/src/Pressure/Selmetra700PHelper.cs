/*
 * Turns raw pressure and temperature counts into a pressure value by evaluating a two-variable
 * polynomial. The caller sets matrixRows, matrixColumns and the scaling properties, then calls
 * SetCoeffMatric before any call to GetPressureValue, which reads that grid.
 */
using System;

namespace SOLVIZA.Module.Pressure
{
    public class Selmetra700PHelper
    {
        //matric value
        public int matrixRows, matrixColumns;
        private double[,] coeffMatric;

        public double Pknull { get; set; }
        public double Pkrough { get; set; }
        public double Tknull { get; set; }
        public double Tkrough { get; set; }
        public float ADC_P { get; set; }
        public float ADC_T { get; set; }
        public double K { get; set; }
        public double B { get; set; }
        public double Psubstract { get; set; }
        public double PDivide { get; set; }
        public double TSubstract { get; set; }
        public double TDivide { get; set; }

        /// <summary>
        /// Control is read row by row: each '1' takes the next coefficient in order, and every
        /// other character leaves 0. Example: a 2×2 grid with "1011" and {a,b,c} gives [0,0]=a,
        /// [0,1]=0, [1,0]=b and [1,1]=c.
        /// </summary>
        public bool SetCoeffMatric(string control, params double[] coeff)
        {
            coeffMatric = new double[matrixRows, matrixColumns];
            int tmpCol = 0, tmpCoeff = 0;

            for (int i = 0; i < matrixRows; i++)
            {
                for (int j = 0; j < matrixColumns; j++)
                {
                    if (control[tmpCol] == '1')
                    {
                        coeffMatric[i, j] = coeff[tmpCoeff];
                        tmpCoeff++;
                    }
                    tmpCol++;
                }
            }

            return true;
        }

        public double GetPressureValue(UInt16 V39, UInt16 PRaw, UInt16 TRaw, UInt16 PRawOffset, UInt16 V36, UInt16 TRawOffset, UInt16 V33)
        {
            double p = 0;
            // The low nibble of V39 picks the pressure source. 0 or 1 uses PRaw minus PRawOffset ×
            // Pknull, with the product taken first; 2 uses V36 × Pkrough; anything else gives 0.
            // The high nibble picks temperature the same way with 0x10, 0x20 and V33.
            if ((V39 & 0x0F) != 0)
            {
                if ((V39 & 0x0F) == 0x01)//user define p value
                {
                    p = PRaw - PRawOffset * Pknull;
                }
                else if ((V39 & 0x0F) == 0x02)//fixed p value
                {
                    p = V36 * Pkrough;
                }
                else
                {
                    p = 0;
                }
            }
            else
            {
                p = PRaw - PRawOffset * Pknull;
            }

            double t = 0;
            if ((V39 & 0xF0) != 0x00)
            {
                if ((V39 & 0xF0) == 0x10)
                {
                    t = TRaw + TRawOffset * Tknull;
                }
                else if ((V39 & 0xF0) == 0x20)
                {
                    t = V33 * Tkrough;
                }
                else
                {
                    t = 0;
                }
            }
            else
            {
                t = TRaw + TRawOffset * Tknull;
            }

            double tmpP = (p - Psubstract) / PDivide;
            double tmpT = (t - TSubstract) / TDivide;

            double v = 0;
            int matrothCol = matrixRows;
            int matrothRow = matrixColumns;
            for (int i = 0; i < matrothCol; i++)
            {
                for (int j = 0; j < matrothRow; j++)
                {
                    // Example: only [0,0]=1 and [1,0]=2 with tmpP 0.5 give v=2, so B=0 and K=10
                    // return 20.
                    v += coeffMatric[i, j] * Math.Pow(tmpP, i) * Math.Pow(tmpT , j);
                }

            }
            return (v + B) * K;
        }
    }
}
