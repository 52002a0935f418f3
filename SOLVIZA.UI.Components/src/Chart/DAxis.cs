/*
 * Describes one chart axis (title, pixel length, number of grid divisions, value range and decimal
 * places) and turns axis values into label text. GridPixels and Scale are recomputed from the
 * stored fields on every read, so a change to Pixels, GridCount, Lower or Upper takes effect at
 * once. Format either rounds a plain number or renders a count of seconds as a clock string.
 */
using System;

using SOLVIZA.Windows.Drawing;
using SOLVIZA.Resources;
using XmasCE.OS;
using SOLVIZA.Core;
namespace SOLVIZA.UI.Components.Chart
{
    /// <summary>
    /// 概括:
    ///     图的坐标轴，包括刻度，格式化数字
    /// 
    /// 功能：
    ///     1.格式化轴上的数字
    /// </summary>
    public class DAxis
    {
        private string _title;

        public string Title 
        {
            get { return this._title; }
            set 
            { 
                _title = value;
            }
        }

        public int Pixels 
        {
            get { return _pixels; }
            set
            { 
                _pixels = value;
            }
        }

        public int GridCount 
        {
            get { return _gridCount;}
            set
            {
                _gridCount = value;
            }
        }

        /// <summary>
        /// 每格对应多少个像素
        /// </summary>
        public int GridPixels 
        {
            // Integer division: the default 400 pixels over 5 grids gives 80, while 410 over 4
            // would give 102 and drop the remainder. A GridCount of 0 throws
            // DivideByZeroException.
            get 
            {
                return Pixels / GridCount; 
            }
        }

        /// <summary>
        /// 下限
        /// </summary>
        public double Lower 
        {
            get 
            {
                return this._lower;
            }
            set
            {
                this._lower = value;
            }
        }

        /// <summary>
        /// 上限
        /// </summary>
        public double Upper 
        {
            get 
            {
                return this._upper; 
            }
            set 
            { 
                _upper = value;
            }
        }

        /// <summary>
        /// 每个像素对应的数值
        /// </summary>
        public double Scale 
        {
            get 
            {
                // Value span per grid divided by pixels per grid. With the defaults, (100 − 0) / 5
                // = 20 per grid, and 20 / 80 = 0.25 per pixel. Because GridPixels is truncated,
                // the result can differ slightly from (Upper − Lower) / Pixels.
                return (Upper - Lower) / GridCount / GridPixels;
            }
        }

        public int Decimals 
        {
            get 
            { 
                return _decimals;
            }
            set
            {
                _decimals = value;
            }
        }

        private int _pixels = 400;

        private int _gridCount = 5;

        private double _lower = 0;

        private double _upper = 100;

        // 保留两位小数
        private int _decimals = 2;

        public DAxis() { }

        public DAxis(string title, int pixels, int gridCount, double low, double up, int decimals)
        {
            this.Title = title;
            this.Pixels = pixels;
            this.GridCount = gridCount;
            this.Lower = low;
            this.Upper = up;
            this.Decimals = decimals;
        }

        /// <summary>
        /// 格式化数字
        /// </summary>
        public string Format(double value, bool isTime)
        {
            string strValue;
            if (!isTime)
            {
                // A negative Decimals skips rounding and prints the raw value, which also keeps
                // Math.Round from throwing on a negative digit count.
                if (Decimals < 0)
                 return value.ToString();
               value = Math.Round(value, Decimals);
               // NaN and infinities pass through Math.Round unchanged, so they are caught here and
               // shown as a dash placeholder.
               if (Double.IsNaN(value) || Double.IsInfinity(value))
               {
                   return "------";
               }
               else
               {
                   strValue = Math.Round(value, Decimals).ToString();
                   return strValue;
               }
            }
            else
            {
                // value is read as seconds: 125 gives 02:05 and 3725 gives 01:02:05. Days are not
                // printed, so 90000 seconds (1 day 1 hour) shows as 01:00:00.
                TimeSpan ts = TimeSpan.FromSeconds(value);
                if (ts.Hours == 0)
                    return String.Format("{0}:{1}", ts.Minutes.ToString("D2"), ts.Seconds.ToString("D2"));
                else
                    return String.Format("{0}:{1}:{2}", ts.Hours.ToString("D2"), ts.Minutes.ToString("D2"), ts.Seconds.ToString("D2"));
            }
        }
    }
}
