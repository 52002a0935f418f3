/*
 * Turns numbers into display text for measurement readouts. TextFormat writes a value as a sign
 * column (a space or '-') followed by digits. It trades decimal places against the count that
 * TextConverter.Integerbits gives for the integer part, so the text fits a digit budget. When the
 * integer part alone is too wide it returns " OL" or "-OL", and for NaN or infinity it returns a
 * run of filler characters. Every Format overload ends in one of the two FormatEx methods. The
 * range helpers format or round both ends of a range with a shared decimal count, and widen the
 * precision for tiny values so they do not show as zero. DoubleNumConverter writes doubles either
 * in expanded plain decimal form or in mantissa-and-exponent form, and hands ordinary cases to
 * TextConverter.Format.
 */
using System;
using System.Text;
using XmasCE.Conversion;
using System.Linq;

namespace SOLVIZA.Core
{
    /// <summary>
    /// 格式化字符
    /// </summary>
    public class TextFormat
    {
        #region Constants
        /// <summary>
        /// The default digit budget for Format, and the basis of the NaN filler, which is
        /// MAX_DATABITS - 1 = 6 characters.
        /// </summary>
        public const int MAX_DATABITS = 7; // 数值区 7 码
        /// <summary>
        /// Caps the requested decimals in the float range helpers; the widening loop there can
        /// still go past it for small values.
        /// </summary>
        public const int MAX_Range_Float_Decimals = 5; // 范围区小数区最大 5 码
        /// <summary>
        /// The ceiling for decimals in FormatEx and in the double RoundRangeValue, matching the 15
        /// digits that Math.Round accepts.
        /// </summary>
        public const int MAX_Range_Double_Decimals = 15;
        #endregion

        #region Helper Methods for Formatting
        /// <summary> 格式化数据，左侧不足 7 码填空格，右侧不足 7 码以0填满。</summary>
        public static string Format(double value, int decimals, bool trimEndZeros)
        {
            // Trimming runs on the finished text, so " 1.500" becomes " 1.5" and " 2.00" becomes "
            // 2". The " OL" text and the filler pass through unchanged because they contain no
            // '.'.
            if (trimEndZeros)
                return TrimEndZeros(Format(value, decimals));
            else
                return Format(value, decimals);
        }

        /// <summary> 格式化数据，左侧不足 7 码填空格，右侧不足 7 码以0填满。</summary>
        public static string Format(double value, int decimals)
        {
            // Uses the FormatEx variant that gives the decimals whatever the integer part leaves
            // of a 7-digit budget, with '-' as the NaN filler.
            return FormatEx(value, MAX_DATABITS, decimals, '-');
        }

        /// <summary>
        /// 格式化数据，左侧不足 7 码填空格，右侧不足 7 码以0填满。
        /// </summary>
        public static string Format(double value, int databits, int decimals)
        {
            // Routes to the fixed-decimal FormatEx: databits bounds the decimals, while the
            // 7-digit limit only decides when to show OL.
            return FormatEx(value, databits, MAX_DATABITS, decimals, '-');
        }

        /// <summary>
        /// 格式化数据，左侧不足 7 码填空格，右侧不足 7 码以0填满。
        /// </summary>
        public static string Format(double value, int databits, int maxDatabits, int decimals)
        {
            return FormatEx(value, databits, maxDatabits, decimals, '-');
        }

        /// <summary>
        /// 格式化数据，左侧不足 7 码填空格，右侧不足 7 码以0填满。
        /// <br>固定小数位</br>
        /// </summary>
        public static string FormatEx(double value, int databits, int maxDatabits, int decimals, char replaceChar)
        {
            // bits is the Integerbits result for the value truncated toward zero; every later
            // decision compares it with the digit limits.
            int bits = TextConverter.Integerbits((long)value);
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                // NaN and both infinities give six copies of replaceChar, with no sign column.
                return new string(replaceChar, MAX_DATABITS - 1);
            }
            else if (bits > maxDatabits)
            {
                // Reached when the integer part alone exceeds maxDatabits; the sign column is kept
                // so the text lines up with normal readings.
                return String.Format("{0}{1}", value > 0 ? " " : "-", "OL");
            }
            else
            {
                // Decimals outside 0..15 fall back to 0 rather than failing.
                if (decimals < 0 || decimals > MAX_Range_Double_Decimals)
                {
                    decimals = 0;
                }
                // After the reset, decimals lies in 0..15, but this test excludes 15, so a request
                // for exactly 15 decimals yields the filler.
                if ((decimals >= 0) && (decimals < MAX_Range_Double_Decimals))
                {
                    // Pushes the value away from zero by one hundredth of the last shown unit
                    // before rounding. With 2 decimals, 2.345 becomes 2.3451 and rounds to 2.35,
                    // so midpoints round outward instead of to even. A zero input becomes -0.0001
                    // and rounds to -0, which still passes the dv >= 0 test and gets a space sign.
                    double dv = value > 0 ? value + Math.Pow(10, -(2 + decimals)) : value - Math.Pow(10, -(2 + decimals));
                    dv = Math.Round(dv, decimals);
                    // The rounding above used the requested decimals; the count actually shown is
                    // then limited to databits - bits and floored at 0. Example: databits 7, and
                    // 123.456 with 5 decimals; if bits is 3, 4 decimals are shown, giving "
                    // 123.4560".
                    decimals = Math.Min(decimals, databits - bits);
                    decimals = decimals >= 0 ? decimals : 0;

                    // Only the magnitude is formatted, so the sign can go in its own column next.
                    // F formatting rounds again to the possibly reduced count and uses the current
                    // culture's decimal separator.
                    string valueSection = String.Format(@"{0:F" + decimals + @"}", Math.Abs(dv));
                    valueSection = String.Format("{0}{1}", dv >= 0 ? " " : "-", valueSection); // 加上符号
                    return valueSection;
                }
                else
                    return new String(replaceChar, MAX_DATABITS - 1);
            }
        }

        /// <summary>
        /// 格式化数据，左侧不足 7 码填空格，右侧不足 7 码以0填满。
        /// <br>自动扣掉整数位，剩下给小数位</br>
        /// </summary>
        public static string FormatEx(double value, int maxDatabits, int decimals, char replaceChar)
        {
            int bits = TextConverter.Integerbits((long)value);
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return new string(replaceChar, MAX_DATABITS - 1);
            }
            else if (bits > maxDatabits)
            {
                return String.Format("{0}{1}", value > 0 ? " " : "-", "OL");
            }
            else
            {
                if (decimals < 0 || decimals > MAX_Range_Double_Decimals)
                {
                    decimals = 0;
                }
                if ((decimals >= 0) && (decimals < MAX_Range_Double_Decimals))
                {
                    double dv = value > 0 ? value + Math.Pow(10, -(2 + decimals)) : value - Math.Pow(10, -(2 + decimals));
                    dv = Math.Round(dv, decimals);
                    // No floor at 0 is needed here: the OL branch has already returned whenever
                    // bits > maxDatabits, so maxDatabits - bits is never negative. Example:
                    // 12345.678 with 3 decimals and a 7-digit budget; if bits is 5, 2 decimals are
                    // shown, giving " 12345.68".
                    decimals = decimals + bits > maxDatabits ? maxDatabits - bits : decimals;

                    string valueSection = String.Format(@"{0:F" + decimals + @"}", Math.Abs(dv));
                    valueSection = String.Format("{0}{1}", dv >= 0 ? " " : "-", valueSection); // 加上符号
                    return valueSection;
                }
                else
                    return new String(replaceChar, MAX_DATABITS - 1);
            }
        }

        /// <summary>
        /// 格式化数据，左侧不足 7 码填空格，右侧不足 7 码以0填满。
        /// </summary>
        public static string FormatByDigits(double value, int digits, bool isDecimalsTextFixed)
        {
            return FormatByDigitsEx(value, digits, isDecimalsTextFixed, '-');
        }

        /// <summary>
        /// 格式化數據，使用指定的小數位數顯示。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits">顯示小數的位數。</param>
        /// <param name="isDecimalsTextFixed">表示小數是否以指定位數顯示（true：將會補零到指定位數、false：可能會因為小數右側的 '0' 會被截掉而達不到指定位數）。</param>
        /// <param name="replaceChar"></param>
        /// <returns></returns>
        private static String FormatByDigitsEx(double value, int digits, bool isDecimalsTextFixed, char replaceChar)
        {
            int bits = TextConverter.Integerbits((long)value);
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return new string(replaceChar, MAX_DATABITS - 1);
            }
            else
            {
                // digits is a total digit count: the integer part's share comes out of the
                // decimals, floored at 0. Unlike FormatEx, there is no OL branch and no leading
                // space for positive values.
                int decimals = digits - bits;
                if (decimals < 0)
                    decimals = 0;
                string valueText;
                if (isDecimalsTextFixed)
                    valueText = value.ToString(string.Format("F{0}", decimals));
                else
                {
                    valueText = value.ToString(string.Format("F{0}", decimals));
                    // Trailing zeros are removed first and then a bare '.', so 12.500 becomes 12.5
                    // and 3.000 becomes 3.
                    if (valueText.Contains("."))
                    {
                        valueText = value.ToString(string.Format("F{0}", decimals)).TrimEnd('0').TrimEnd('.');
                    }
                }
                return valueText;
            }
        }

        /// <summary>
        /// 將浮點數完整顯示數且不補0。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static float RoundByDigits(float value, int digits)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                return value;
            }
            else
            {
                // Splits the digits the same way as FormatByDigitsEx: with 5 digits, 12.34567
                // keeps 3 decimals and rounds to 12.346. The rounding is done in double and the
                // result cast back to float.
                int bits = TextConverter.Integerbits((long)value);
                int decimals = digits - bits;
                if (decimals < 0)
                    decimals = 0;
                return (float)Math.Round(value, decimals);
            }
        }

        /// <summary>
        /// 將雙浮點數完整顯示數且不補0。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static double RoundByDigits(double value, int digits)
        {
            // NaN and infinities come back unchanged instead of being rounded.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            else
            {
                int bits = TextConverter.Integerbits((long)value);
                int decimals = digits - bits;
                if (decimals < 0)
                    decimals = 0;
                return Math.Round(value, decimals);
            }
        }

        /// <summary>
        /// 修整末端.0000等數
        /// </summary>
        /// <param name="valueText"></param>
        public static string TrimEndZeros(string valueText)
        {
            // Null or empty input is returned as is, and text without a '.' such as "100" is never
            // trimmed, so its integer zeros survive.
            if (!string.IsNullOrEmpty(valueText))
            {
                //修整末端.0000等數
                if (valueText.Contains('.'))
                {
                    valueText = valueText.TrimEnd('0').TrimEnd('.');
                }
            }
            return valueText;
        }

        /// <summary>
        /// 將單浮點數轉換為雙浮點數，將影響精度。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double ConvertToDouble(float value)
        {
            double result = Double.NaN;
            if ((!Single.IsNaN(value)) && (!Single.IsInfinity(value)))
            {
                try
                {
                    // Goes through the float's text form so the double gets the short decimal
                    // value: 0.1f becomes 0.1 rather than the float's binary value near
                    // 0.100000001. A parse failure leaves NaN, as do NaN and infinite inputs.
                    result = double.Parse(value.ToString());
                }
                catch { }
            }
            return result;
        }

        /// <summary>範圍區格式化</summary>
        public static string FormatRange(int databits, float lrv, float urv)
        {
            //找出沒有範圍區小數點上限與使用主幹級數小顯示小數點差異
            int integerBits = Math.Max(TextConverter.Integerbits((long)lrv), TextConverter.Integerbits((long)urv));
            // Both ends share one decimal count, taken from whichever end has more integer digits.
            // Example: databits 7, range 0 to 100; if Integerbits gives 3 for 100, decimals is 4.
            // The text is "(0 ~ 100)", because zero prints as "0" and 100.0000 is trimmed.
            int decimals = integerBits < databits ? databits - integerBits : 0;
            return string.Format("({0} ~ {1})", FormatRangeValue(lrv, decimals), FormatRangeValue(urv, decimals));
        }

        /// <summary>
        /// 範圍值格式限輸出。
        /// </summary>
        public static string FormatRangeValue(float value, int decimals)
        {
            // Ends that are not finite print as six dashes; anything that rounds to zero at 7
            // decimals prints as "0".
            if (float.IsNaN(value) || float.IsInfinity(value))
                return "------";
            else if (Math.Round(value, MAX_DATABITS) == 0)
                return "0";
            else
            {
                string valueText = value.ToString();
                //以指定decimals 來判斷
                int dec = decimals;

                //大於 5 碼的小數區使用 5 碼
                if (decimals > MAX_Range_Float_Decimals)
                {
                    // decimals must not be negative here, because Math.Round rejects a negative
                    // digit count.
                    dec = MAX_Range_Float_Decimals;
                }

                // Adds one decimal at a time until the value no longer rounds to zero: 0.00012
                // with 2 decimals stops at 4 and prints 0.0001. The zero check above guarantees
                // that the loop ends by 7 decimals.
                while ((Math.Round(value, dec) == 0) && (dec < MAX_DATABITS + 1))
                {
                    dec++; // 筆數不足顯示數值，固增加二筆
                }
                // The value is rounded to dec in double and cast back to float before formatting.
                // Trailing zeros and a bare '.' are then trimmed, so 1.5 with 6 requested decimals
                // prints 1.5.
                value = (float)Math.Round(value, dec);

                valueText = value.ToString(string.Format("F{0}", dec));
                if (valueText.Contains("."))
                {
                    valueText = value.ToString(string.Format("F{0}", dec)).TrimEnd('0').TrimEnd('.');
                }

                return valueText;
            }
        }

        /// <summary>
        /// The numeric twin of FormatRangeValue: the same zero cutoff, 5-decimal cap and widening
        /// loop, but it returns the rounded float instead of text.
        /// </summary>
        public static float RoundRangeValue(float value, int decimals)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
                return value;
            else if (Math.Round(value, MAX_DATABITS) == 0)
                return 0f;
            else
            {
                //以指定decimals 來判斷
                int dec = decimals;

                //大於 5 碼的小數區使用 5 碼
                if (decimals > MAX_Range_Float_Decimals)
                {
                    dec = MAX_Range_Float_Decimals;
                }

                while ((Math.Round(value, dec) == 0) && (dec < MAX_DATABITS + 1))
                {
                    dec++; // 筆數不足顯示數值，固增加二筆
                }
                return (float)Math.Round(value, dec);
            }
        }

        /// <summary>
        /// Double version with a 15-decimal cap; values that round to zero at 15 decimals return
        /// exactly 0. decimals must be non-negative, as Math.Round requires.
        /// </summary>
        public static double RoundRangeValue(double value, int decimals)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value;
            else
            {
                double value_aux = Math.Round(value, MAX_Range_Double_Decimals);
                if (value_aux == 0)
                    return 0d;
                else
                {
                    //以指定decimals 來判斷
                    int dec;
                    //大於 15 碼的小數區使用 15 碼
                    if (decimals > MAX_Range_Double_Decimals)
                        dec = MAX_Range_Double_Decimals;
                    else
                        dec = decimals;
                    // Values that are zero at 15 decimals have already returned, so the loop stops
                    // by dec 15 and never asks Math.Round for 16 digits.
                    while ((Math.Round(value, dec) == 0) && (dec <= MAX_Range_Double_Decimals))
                    {
                        dec++; // 筆數不足顯示數值，固增加二筆
                    }

                    return Math.Round(value, dec);
                }
            }
        }
        #endregion
    }
    //End class TextFormat

    /// <summary>
    /// 使用科學記號表示法格式化double數值成字符串
    /// </summary>
    public static class DoubleNumConverter
    {
        /// <summary>
        /// NaN, infinities and zero return the default ToString text. ScientificNotation also
        /// returns that text unchanged; only Decimal rewrites it.
        /// </summary>
        public static string Format(double x, DoubleDisplayStyle DoubleStyle)
        {
            string num = x.ToString();
            if ((double.IsNaN(x) == true) || (double.IsInfinity(x) == true) || (x == (double)0))
            {
                return num;
            }

            switch (DoubleStyle)
            {
                case DoubleDisplayStyle.ScientificNotation:
                    {
                        break;
                    }
                case DoubleDisplayStyle.Decimal:
                    {
                        double log = Math.Log10(Math.Abs(x));
                        // Only magnitudes below 1e-4 or at least 1e15 are rewritten; all others
                        // keep their ToString form. The rewrite copies digits from the ToString
                        // text, dropping '.' and stopping at any 'E'.
                        if (log < -4 || Math.Abs(x) >= 1000000000000000)
                        {
                            String t = x.ToString();
                            if (log < 0)
                            {
                                //在小數點之前指數log加上'0'字符 ex. 0.00000012345678912345 纯小数 大约等于0.000001234567891 指数log为-6 小数点前有5个'0'
                                num = string.Empty;
                                num += "0.";
                                // Writes one zero for each whole step of |log| beyond the first.
                                // For 1.2345E-07, log is about -6.9, so i runs from 1 to 6 and the
                                // text becomes 0.000000 before the digits 12345 are added, giving
                                // 0.00000012345.
                                for (int i = 1; i < Math.Abs(log); i++)
                                {
                                    num += '0';
                                    if (num.Length > 21)
                                    {
                                        break;
                                    }
                                }
                                // Scans at most 17 characters of the ToString text; a '-' is moved
                                // to the front of the built string, so -1.2345E-07 gives
                                // -0.00000012345.
                                for (int i = 0; i < Math.Min(17, t.Length); i++)
                                {
                                    if (t[i] == '.')
                                        continue; //去掉'.'
                                    else if (t[i] == 'E' || t[i] == 'e')
                                        break;
                                    else if (t[i] == '-')
                                        num = num.Insert(0, "-");//-123.45  小数 大约为-123 指数为'2',补'0' 16长度
                                    else
                                        num += t[i];
                                }
                                // Drops any zeros left at the end of the mantissa digits.
                                num = num.TrimEnd(new char[] { '0' });
                            }
                            else
                            {
                                num = string.Empty;
                                for (int i = 0; i < Math.Min(16, t.Length); i++)
                                {
                                    if (t[i] == '.')
                                        continue;
                                    else if (t[i] == 'E' || t[i] == 'e')
                                        break;
                                    else if (t[i] == '-')
                                        num = num.Insert(0, "-");//-1.23E-23 指数为负,应将小数点和指数去掉 负号放在最前面
                                    else
                                        num += t[i];
                                }
                                // Counts the digits without the sign, then pads with zeros to the
                                // integer width. For 1.5E+15 the digits are 15 and log is about
                                // 15.18, so 15 - 2 + 1 = 14 zeros are added, making
                                // 1500000000000000.
                                int length = num.TrimStart('-').Length;
                                for (int i = 0; i < (int)log - length + 1; i++)
                                {
                                    num += '0';
                                }
                            }
                            // Results longer than 21 characters fall back to the original ToString
                            // text.
                            if (num.Length > 21)
                            {
                                num = x.ToString();
                            }
                        }
                        break;
                    }
            }
            return num;
        }

        /// <summary>
        /// 小數顯示格式。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="decimals"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static string Format(double x, int decimals, DoubleDisplayStyle style)
        {
            return Format(x, decimals, style, false);
        }

        /// <summary>
        /// 小數顯示格式。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="decimals"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static string Format(double x, int decimals, DoubleDisplayStyle style, bool isDecimalsTextFixed)
        {
            // Non-finite and zero inputs skip the style logic: eight dashes for NaN, "-OL" or
            // "+OL" for the infinities, and zero's own ToString text.
            if (double.IsNaN(x))
            {
                return @"--------";
            }
            else if (double.IsNegativeInfinity(x))
            {
                return @"-OL";
            }
            else if (double.IsPositiveInfinity(x))
            {
                return @"+OL";
            }
            else if (x == 0)
            {
                return x.ToString();
            }
            else
            {
                switch (style)
                {
                    case DoubleDisplayStyle.ScientificNotation:
                        {
                            double log = Math.Log10(Math.Abs(x));
                            // Exponent form is used only for magnitudes below 1 or above 10; from
                            // 1 to 10 inclusive, the plain TextConverter.Format output is used.
                            if (log > 1 || log < 0)
                            {
                                StringBuilder retVal = new StringBuilder();
                                StringBuilder result = new StringBuilder();
                                // t is the exponent; the mantissa |x| / 10^t is rounded to
                                // decimals places.
                                int t = Convert.ToInt32(Math.Floor(log));
                                double dNum = Math.Round(Math.Abs(x) / Math.Pow(10, t), decimals);
                                double dB = dNum;
                                // Rounding can carry the mantissa up to 10, as with 99.96 at 2
                                // decimals (9.996 rounds to 10.00). The exponent is then raised
                                // and the mantissa recomputed, giving 1.00 with exponent 2.
                                if (dNum >= 10)
                                {
                                    t++;
                                    dB = Math.Round(Math.Abs(x) / Math.Pow(10, t), decimals);
                                }
                                sbyte s = Convert.ToSByte(Math.Floor(dB));
                                result.Append(x > 0 ? "" : "-");
                                result.Append(s.ToString());
                                result.Append('.');
                                // Recomputed so that dNum matches the final exponent, whether or
                                // not the carry happened.
                                dNum = Math.Round(Math.Abs(x) / Math.Pow(10, t), decimals);

                                int i = 1;
                                double dA;
                                while (i - 1 < decimals - 1)
                                {
                                    // Each decimal digit is the mantissa times 10^i, modulo 10,
                                    // floored. The tiny 10^(i-14) term keeps a product that lands
                                    // just under a whole number from losing a digit. The last
                                    // digit uses Math.Round instead of Floor.
                                    dA = (dNum / Math.Pow(10, -i) + Math.Pow(10, i - 14)) % 10;
                                    s = Convert.ToSByte(Math.Floor(dA));
                                    result.Append(s.ToString());
                                    i++;
                                }
                                if (decimals > 0)
                                {
                                    dA = (dNum / Math.Pow(10, -i) + Math.Pow(10, i - 14)) % 10;
                                    s = Convert.ToSByte(Math.Round(dA));
                                    result.Append(s.ToString());
                                }
                                // Unless isDecimalsTextFixed is set, trailing zeros of the
                                // mantissa are dropped. Example: 0.00123 with 3 decimals gives
                                // mantissa 1.230, trimmed to 1.23, with t = -3, so the result is
                                // 1.23E-3.
                                retVal.Append(isDecimalsTextFixed ? result.ToString() : result.ToString().TrimEnd('0'));
                                retVal.Append("E");
                                // The sign comes from log and the digits from |t|; the exponent is
                                // not zero-padded.
                                retVal.Append(log > 0 ? '+' : '-');
                                retVal.Append(Math.Abs(t).ToString());
                                return retVal.ToString();
                            }
                            return TextConverter.Format(x, decimals, isDecimalsTextFixed);//沒有指數形式
                        }
                    case DoubleDisplayStyle.Decimal:
                        {
                            return TextConverter.Format(x, decimals, isDecimalsTextFixed);
                        }
                }
                // Reached only for style values other than the two cases handled above.
                return TextConverter.Format(x, decimals, isDecimalsTextFixed);
            }
        }
    }
}
