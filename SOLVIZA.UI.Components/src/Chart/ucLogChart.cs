/*
 * Draws a time-series chart with a shared X axis, a left and an optional right Y axis, named data
 * lines and dashed vertical split markers. Callers register lines and split markers by name, and
 * each name-keyed dictionary entry is created once and updated afterwards. OnPaint rebuilds the
 * whole picture each time. It draws grid, border, lines and markers into a grid-sized bitmap, and
 * axis titles and tick labels straight onto a full-size bitmap. It then places the grid bitmap
 * inside the margins and copies the result to the screen and to the Image property. DPoint holds
 * one sample, and its comparison operators look only at Y.
 */
namespace SOLVIZA.UI.Components.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using XmasCE.OS;
    using System.Linq;

    /// <summary>
    /// Chart control whose only stored state is the axes, the colour and pen settings, the margins
    /// and the two name-keyed dictionaries that OnPaint reads.
    /// </summary>
    public class ucLogChart : SOLVIZA.Windows.Forms.ucUserControl
    {
        private DAxis _yAxisLeft;
        private DAxis _yAxisRight;
        private bool _yAxisRightVisiable = true;
        private Color? leftAxisYForeColor = null;
        private Color? rightAxisYForeColor = null;
        private Color? spliteLineColor = null;
        private DAxis _xAxis;
        private Color gridPenClr = Color.FromArgb(35, 35, 35);
        private float gridPenWidth = 1f;
        private Color borderPenClr = Color.Black;
        private float borderPenWidth = 2f;
        private Margin _margins = new Margin(5, 5, 5, 5);
        private Dictionary<string, DLine> lines = new Dictionary<string, DLine>();
        private Dictionary<string, SplitLine> splitLines = new Dictionary<string, SplitLine>();
        private bool _splitEnable = false;
        private Image _image;
        private bool _isTimeXAxis = true;

        /// <summary>
        /// The axes are sized from GridArea at construction time, so they get the control's size
        /// and the default 5-pixel margins at that moment.
        /// </summary>
        public ucLogChart()
        {
            this.XAxis = new DAxis("Time", this.GridArea.Width, 5, 0, 600, 1);
            this.YAxisLeft = new DAxis("°C", this.GridArea.Height, 4, -30, 150, 2);
            this.YAxisRight = new DAxis("%", this.GridArea.Height, 5, 0, 100, 0);
        }

        public bool IsTimeXAxis
        {
            get { return _isTimeXAxis; }
            set { _isTimeXAxis = value; }
        }

        /// <summary>
        /// Removes every data line and repaints, and split markers are left in place; the other
        /// mutators below do not call Invalidate, so their changes appear on the next paint.
        /// </summary>
        public void Clear()
        {
            lines.Clear();
            this.Invalidate();
        }

        /// <summary>
        /// An existing name keeps its original colour, width and axis choice, and only its points
        /// are replaced through DLine.Update.
        /// </summary>
        public void AddOrUpdateLine(string lineName, Color color, int width, bool isLeftAxis, List<DPoint> points)
        {
            if (lines.ContainsKey(lineName))
                lines[lineName].Update(points);
            else
            {
                lines.Add(lineName, new DLine(lineName, color, width, isLeftAxis));
                lines[lineName].Update(points);
            }
        }

        /// <summary>
        /// Sets the visible X range; a point at X is later placed at (X - Lower) / Scale pixels
        /// from the left edge of the grid.
        /// </summary>
        public void UpdateAxis(int start, int end)
        {
            XAxis.Lower = (double)start;
            XAxis.Upper = (double)end;
        }

        /// <summary>
        /// A repeated name moves the existing marker instead of adding a second one.
        /// </summary>
        public void AddOrUpdateSplitLine(string splitLineName, double x)
        {
            if (!splitLines.ContainsKey(splitLineName))
                splitLines.Add(splitLineName, new SplitLine(splitLineName, x));
            else
                splitLines[splitLineName].Location = x;
        }

        /// <summary>
        /// Unknown names are ignored, and a hidden line keeps its data but is skipped by OnPaint.
        /// </summary>
        public void SetLineVisible(string lineName, bool visible)
        {
            if (lines.ContainsKey(lineName))
                lines[lineName].Visible = visible;
        }

        public bool IsContainLine( string lineName )
        {
            return lines.ContainsKey(lineName);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is composed off screen and copied to e.Graphics in a single DrawImage, so
            // the control never shows a half-drawn frame.
            var bitmap = new Bitmap(this.Width, this.Height);
            var bitmapGraphics = Graphics.FromImage(bitmap);
            bitmapGraphics.Clear(this.BackColor);
            var font = new Font("Lucida Sans Unicode", 14, FontStyle.Bold);
            var font2 = new Font("Lucida Sans Unicode", 11, FontStyle.Regular);
            // Height of the title font, used to size the title boxes and to shift tick labels up
            // so their text sits across their grid line.
            int titleHeight = (int)bitmapGraphics.MeasureString("10", font).Height;
            Rectangle chartRect = new Rectangle(Margins.Left, Margins.Top, this.Width - Margins.Left - Margins.Right, this.Height - Margins.Top - Margins.Bottom);
            // Two pixels larger than the grid, so the border lines drawn at x = GridArea.Width and
            // y = GridArea.Height still fall inside the bitmap.
            Bitmap image = new Bitmap(this.GridArea.Width + 2, this.GridArea.Height + 2);
            Pen pen = new Pen(this.GridPenClr, this.GridPenWidth);
            Pen pen2 = new Pen(this.BorderPenClr, this.BorderPenWidth);
            var graphics = Graphics.FromImage(image);
            try
            {
                graphics.Clear(this.BackColor);
                Brush brush = new SolidBrush(this.ForeColor);
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                // The loop runs GridCount + 1 times because both edges get a grid line and a
                // label.
                for (int i = 0; i <= this.XAxis.GridCount; i++)
                {
                    // Coordinates here are relative to the grid bitmap; the vertical line runs
                    // from chartRect.Bottom up to 0, and anything past the bitmap's edge is cut
                    // off.
                    graphics.DrawLine(pen, i * XAxis.GridPixels, chartRect.Bottom, i * XAxis.GridPixels, 0);
                    if (i == XAxis.GridCount) bitmapGraphics.DrawString(XAxis.Format(XAxis.Lower + i * XAxis.GridPixels * XAxis.Scale, _isTimeXAxis), font2, brush, new RectangleF((float)(i * XAxis.GridPixels + this.Margins.Left - XAxis.GridPixels / 2), (float)(this.Height - this.Margins.Bottom + 10), (float)(this.XAxis.GridPixels), (float)(this.Margins.Bottom)), format);
                    else
                    {
                        bitmapGraphics.DrawString(XAxis.Format(XAxis.Lower + i * XAxis.GridPixels * XAxis.Scale, _isTimeXAxis), font2, brush, new RectangleF((float)(i * XAxis.GridPixels + this.Margins.Left - XAxis.GridPixels / 2), 
                            (float)(this.Height - this.Margins.Bottom + 10), (float)(this.XAxis.GridPixels), (float)(this.Margins.Bottom)), format);
                    }
                }

                //left yaxis
                format.Alignment = StringAlignment.Near;
                // Falls back to ForeColor when no left-axis colour was set.
                Brush leftAxisYForeBrush = new SolidBrush(LeftAxisYForeColor);
                bitmapGraphics.DrawString(this.YAxisLeft.Title, font, leftAxisYForeBrush, new RectangleF((float)this.Margins.Left, 0, (float)(this.Margins.Left * 3), (float)titleHeight), format);

                leftAxisYForeBrush.Dispose();
                // Rows are counted from the top, so each label is Upper - i * GridPixels * Scale
                // and row 0 shows Upper.
                for (int i = 0; i <= this.YAxisLeft.GridCount; i++)
                {
                    leftAxisYForeBrush = new SolidBrush(LeftAxisYForeColor);
                    format.Alignment = StringAlignment.Far;
                    graphics.DrawLine(pen, 0, i * this.YAxisLeft.GridPixels, GridArea.Width, i * this.YAxisLeft.GridPixels);
                    // The top label is aligned with the grid's top edge; lower labels are raised
                    // by half the title height to centre them on their line.
                    if (i == 0)
                        bitmapGraphics.DrawString(this.YAxisLeft.Format((this.YAxisLeft.Upper - i * YAxisLeft.GridPixels * YAxisLeft.Scale), false), font2, leftAxisYForeBrush, new RectangleF(0, (float)(this.Margins.Top), (float)(this.Margins.Left - 5), (float)(this.YAxisLeft.GridPixels)), format);
                    else if (i == this.YAxisLeft.GridCount)
                        bitmapGraphics.DrawString(this.YAxisLeft.Format((this.YAxisLeft.Upper - i * YAxisLeft.GridPixels * YAxisLeft.Scale), false), font2, leftAxisYForeBrush, new RectangleF(0, (float)(i * this.YAxisLeft.GridPixels + this.Margins.Top - titleHeight / 2), (float)(this.Margins.Left - 5), (float)(this.YAxisLeft.GridPixels)), format);
                    else
                        bitmapGraphics.DrawString(this.YAxisLeft.Format((this.YAxisLeft.Upper - i * YAxisLeft.GridPixels * YAxisLeft.Scale), false), font2, leftAxisYForeBrush, new RectangleF(0, (float)(i * this.YAxisLeft.GridPixels + this.Margins.Top - titleHeight / 2), (float)(this.Margins.Left - 5), (float)(this.YAxisLeft.GridPixels)), format);
                    leftAxisYForeBrush.Dispose();
                }

                //right yaxis
                 if ( this.YAxisRightVisiable )
                 {
                     Brush rightAxisYForeBrush = new SolidBrush(RightAxisYForeColor);
                     format.Alignment = StringAlignment.Center;
                     bitmapGraphics.DrawString(this.YAxisRight.Title, font, rightAxisYForeBrush, new RectangleF((float)(this.Width - this.Margins.Right * 2), 0, (float)(this.Margins.Right * 2), (float)titleHeight), format);

                     for (int i = 0; i <= this.YAxisRight.GridCount; i++)
                     {
                         format.Alignment = StringAlignment.Near;
                         // Same top-down values as the left axis, with the text left-aligned in
                         // the right margin; the bottom label is raised by a full title height
                         // instead of half.
                         if (i == 0)
                             bitmapGraphics.DrawString(this.YAxisRight.Format((this.YAxisRight.Upper - i * YAxisRight.GridPixels * YAxisRight.Scale), false), font2, rightAxisYForeBrush, new RectangleF((float)(this.Width - this.Margins.Right + 2), (float)(this.Margins.Top), (float)(this.Margins.Right - 5), (float)(this.YAxisRight.GridPixels)), format);
                         else if (i == this.YAxisRight.GridCount)
                             bitmapGraphics.DrawString(this.YAxisRight.Format((this.YAxisRight.Upper - i * YAxisRight.GridPixels * YAxisRight.Scale), false), font2, rightAxisYForeBrush, new RectangleF((float)(this.Width - this.Margins.Right + 2), (float)(i * this.YAxisRight.GridPixels + this.Margins.Top - titleHeight), (float)(this.Margins.Right - 5), (float)(this.YAxisRight.GridPixels)), format);
                         else
                             bitmapGraphics.DrawString(this.YAxisRight.Format((this.YAxisRight.Upper - i * YAxisRight.GridPixels * YAxisRight.Scale), false), font2, rightAxisYForeBrush, new RectangleF((float)(this.Width - this.Margins.Right + 2), (float)(i * this.YAxisRight.GridPixels + this.Margins.Top - titleHeight / 2), (float)(this.Margins.Right - 5), (float)(this.YAxisRight.GridPixels)), format);
                     }
                     rightAxisYForeBrush.Dispose();
                 }
                format.Alignment = StringAlignment.Center;
                //border
                graphics.DrawLine(pen2, 0, GridArea.Height, GridArea.Width, GridArea.Height);
                graphics.DrawLine(pen2, 0, 0, GridArea.Width, 0);
                graphics.DrawLine(pen2, GridArea.Width, GridArea.Height, GridArea.Width, 0);
                graphics.DrawLine(pen2, 0, GridArea.Height, 0, 0);

                // Lines are drawn in dictionary enumeration order, so a later line paints over an
                // earlier one where they cross.
                foreach (DLine line in lines.Values)
                {
                    int n = 0;
                    var line2 = line;
                    if (line2.Visible)
                    {
                        List<Point> points = new List<Point>(line2.Data.Count);
                        // The search runs only when some sample lies right of Lower, and it relies
                        // on Data being sorted by ascending X.
                        if (line2.Data.Count > 0 && line2.Data.Last().X > this.XAxis.Lower)
                        {
                            // Jumps forward by half the remaining span while the middle sample is
                            // still left of Lower. With 100 samples and Lower between indices 80
                            // and 81, n goes 0, 50, 75 and stops because index 87 is past Lower.
                            while (line2.Data[n+(line2.Data.Count-n) / 2].X < this.XAxis.Lower)
                            {
                                n+=(line2.Data.Count-n) / 2;
                            }
                        }
                        for (; n < line2.Data.Count; n++)
                        {
                            // A sample left of Lower is kept only when the next sample reaches
                            // Lower, so the line enters from the left edge instead of starting at
                            // the first visible point.
                            if (line2.Data[n].X < this.XAxis.Lower && ((n < line2.Data.Count - 1 && line2.Data[n + 1].X >= this.XAxis.Lower) == false))
                                continue;
                            // Likewise, one sample past Upper is kept so the line runs off the
                            // right edge.
                            if (line2.Data[n].X > this.XAxis.Upper && ((n > 0 && line2.Data[n - 1].X <= this.XAxis.Upper) == false))
                                continue;
                            int xp = (int)((line2.Data[n].X - this.XAxis.Lower) / this.XAxis.Scale);
                            int yp = 0;
                            // Y is flipped because bitmap rows grow downward. With height 400,
                            // Lower -30 and Scale 0.45, Y = 60 gives 400 - 200 = 200.
                            if (line2.IsYAxisLeft) yp = GridArea.Height - (int)((line2.Data[n].Y - YAxisLeft.Lower) / YAxisLeft.Scale);
                            else yp = GridArea.Height - (int)((line2.Data[n].Y - YAxisRight.Lower) / YAxisRight.Scale);                        
                            points.Add(new Point(xp, yp));
                        }
                        // DrawLines needs at least two points, so a line with a single visible
                        // sample is not drawn.
                        if (points.Count > 1)
                        {
                            Pen linePen = new Pen(line2.LineClr, line2.LineWidth);
                            graphics.DrawLines(linePen, points.ToArray());
                            linePen.Dispose();
                        }
                    }
                }
                // Markers are stored even while SplitEnable is false and appear as soon as it is
                // set.
                if (_splitEnable)
                {
                    foreach (SplitLine line in splitLines.Values)
                    {
                        Font font3 = new Font("Lucida Sans Unicode", 10, FontStyle.Regular);
                        Pen linePen = new Pen(SpliteLineColor);
                        linePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        // The marker's pixel position is Location divided by XAxis.Scale.
                        int xp = (int)(line.Location / XAxis.Scale);
                        string name = string.Format("{0} {1}",line.Name,"");
                        format.Alignment = StringAlignment.Far;
                        // The name is drawn right-aligned in a box starting at the marker's grid
                        // x, 20 px above the grid top, on the full-size bitmap.
                        bitmapGraphics.DrawString(name, font3, brush, new RectangleF((float)(xp), (float)(this.Margins.Top - 20), (float)(this.Margins.Left * 2), (float)titleHeight), format);
                        graphics.DrawLine(linePen, xp, GridArea.Height, xp, 0);
                        font3.Dispose();
                        linePen.Dispose();
                    }
                }
                brush.Dispose();
                format.Dispose();
            }
            finally
            {
                if (graphics != null) graphics.Dispose();
            }
            // The grid bitmap is placed at the margins, so grid point (0,0) lands at
            // (Margins.Left, Margins.Top).
            bitmapGraphics.DrawImage(image, this.Margins.Left, this.Margins.Top);
            image.Dispose();
            pen.Dispose();
            pen2.Dispose();
            font2.Dispose();
            font.Dispose();
            e.Graphics.DrawImage(bitmap, 0,0);
            if ( _image != null )
                _image.Dispose();
            // Keep a copy of the finished frame for the Image property; a copy is needed because
            // bitmap is disposed next. The field belongs to this instance, so each chart keeps its
            // own most recent paint.
            _image = new Bitmap(bitmap);
            bitmap.Dispose();
            bitmapGraphics.Dispose();
            font.Dispose();
            font2.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole control with a bitmap already cleared to
        /// BackColor.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        public DAxis YAxisLeft
        {
            get { return _yAxisLeft; }
            set { _yAxisLeft = value; }
        }

        /// <summary>
        /// Returning false tells the WinForms designer not to write this axis into generated code,
        /// so the constructor's axis is always used.
        /// </summary>
        private bool ShouldSerializeYAxisLeft()
        {
            return false;
        }

        public DAxis YAxisRight
        {
            get { return _yAxisRight; }
            set { _yAxisRight = value; }
        }

        private bool ShouldSerializeYAxisRight()
        {
            return false;
        }

        /// <summary>
        /// Hides only the right axis's title and labels.
        /// </summary>
        public bool YAxisRightVisiable
        {
            get { return _yAxisRightVisiable; }
            set { _yAxisRightVisiable = value; }
        }

        /// <summary>
        /// Unset means follow ForeColor, so changing ForeColor also changes this colour until one
        /// is assigned.
        /// </summary>
        public Color LeftAxisYForeColor
        {
            get
            {
                if (!leftAxisYForeColor.HasValue) return this.ForeColor;
                return leftAxisYForeColor.Value;
            }
            set { leftAxisYForeColor = value; }
        }

        public Color RightAxisYForeColor
        {
            get
            {
                if (!rightAxisYForeColor.HasValue) return this.ForeColor;
                return rightAxisYForeColor.Value;
            }
            set { rightAxisYForeColor = value; }
        }

        /// <summary>
        /// Dash colour for split markers, falling back to ForeColor when unset.
        /// </summary>
        public Color SpliteLineColor
        {
            get
            {
                if (!spliteLineColor.HasValue) return this.ForeColor;
                return spliteLineColor.Value;
            }
            set { spliteLineColor = value; }
        }

        public DAxis XAxis
        {
            get { return _xAxis; }
            set { _xAxis = value; }
        }

        private bool ShouldSerializeXAxis()
        {
            return false;
        }

        /// <summary>
        /// Recomputed from the current size and margins on each read; a 480-wide control with
        /// 5-pixel margins gives a width of 470.
        /// </summary>
        public Size GridArea
        {
            get
            {
                return new Size(this.Width - Margins.Left - Margins.Right, this.Height - Margins.Top - Margins.Bottom);
            }
        }

        public Color GridPenClr
        {
            get { return gridPenClr; }
            set { gridPenClr = value; }
        }

        public float GridPenWidth
        {
            get { return gridPenWidth; }
            set { gridPenWidth = value; }
        }

        public Color BorderPenClr
        {
            get { return borderPenClr; }
            set { borderPenClr = value; }
        }

        public float BorderPenWidth
        {
            get { return borderPenWidth; }
            set { borderPenWidth = value; }
        }

        /// <summary>
        /// Holds a copy of the last painted frame, and stays null until the first paint.
        /// </summary>
        public Image Image
        {
            get { return _image; }
        }

        public Margin Margins
        {
            get { return _margins; }
            set { _margins = value; }
        }

        public bool SplitEnable
        {
            get { return _splitEnable; }
            set { _splitEnable = value; }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Plot sample; its ordering and equality operators compare only Y.
    /// </summary>
    public struct DPoint : IComparable
    {

        private double x;
        private double y;

        public double X { get { return this.x; } set { this.x = value; } }
        public double Y { get { return this.y; } set { this.y = value; } }

        public DPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Two points are equal when their Y values differ by less than 0.000001; X is ignored.
        /// </summary>
        public static bool operator ==(DPoint d1, DPoint d2)
        {
            if ((Math.Abs(d1.Y - d2.Y)) < 0.000001) return true;
            else return false;
        }

        public static bool operator !=(DPoint d1, DPoint d2)
        {
            return !(d1 == d2);
        }

        public static bool operator >(DPoint d1, DPoint d2)
        {
            if (d1.Y > d2.Y) return true;
            return false;
        }

        public static bool operator <(DPoint d1, DPoint d2)
        {
            if (d1.Y < d2.Y) return true;
            return false;
        }

        public static bool operator >=(DPoint d1, DPoint d2)
        {
            if (d1.Y >= d2.Y) return true;
            return false;
        }

        public static bool operator <=(DPoint d1, DPoint d2)
        {
            if (d1.Y <= d2.Y) return true;
            return false;
        }

        /// <summary>
        /// Uses ValueType's field-by-field comparison, which includes X, unlike the == operator.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Sorts by Y through the operators above, and any object that is not a DPoint compares as
        /// smaller (-1).
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is DPoint)
            {
                DPoint d1 = (DPoint)obj;
                if (this < d1) return -1;
                else if (this > d1) return 1;
                else return 0;
            }
            else
            {
                return -1;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
