/*
 * Holds one chart line: its DPoint series plus how it is drawn, which is its name, visibility,
 * color, stroke width and whether it uses the left Y axis. The color is stored only as an ARGB
 * integer, and LineClr converts to and from it, so both properties always agree. Update replaces
 * the series in place, Add appends, and RemoveAt drops a range.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.UI.Components.Chart
{
    public class DLine
    {
        public string Name {
            get { return this._name; }
            set { this._name = value; }
        }

        public bool Visible
        {
            get { return this._visible; }
            set { this._visible = value; }
        }

        public int LineClrInt
        {
            get { return this._lineClrInt; }
            set { this._lineClrInt = value; }
        }

        /// <summary>
        /// Converted on every read; Color.FromArgb(int) keeps the alpha byte, so a value stored
        /// through ToArgb round-trips, transparency included.
        /// </summary>
        public Color LineClr {
            get { return Color.FromArgb(this.LineClrInt); }
            set { this.LineClrInt = value.ToArgb(); }
        }
        public float LineWidth {
            get { return this._lineWidth; }
            set { this._lineWidth = value; }
        }
        public bool IsYAxisLeft {
            get { return this._isYAxisLeft; }
            set { this._isYAxisLeft = value; }
        }

        //contained datas of DPoint
        public List<DPoint> Data {
            get { return this._data; }
            set { this._data = value; }
        }

        private string _name;
        private bool _visible = true;
        private int _lineClrInt;
        private float _lineWidth = 2;
        private bool _isYAxisLeft = true;
        private List<DPoint> _data = new List<DPoint>();

        public DLine()
        { }
        public DLine(string name, Color color, float width, bool isYAxisLeft)
        {
            this.Name = name;
            this.LineClr = color;
            this.LineWidth = width;
            this.IsYAxisLeft = isYAxisLeft;
        }

        /// <summary>
        /// Refills the existing list instead of swapping it, so a list assigned through Data is the
        /// one changed; if points is that same list, Clear empties it first and nothing is added
        /// back.
        /// </summary>
        public void Update(List<DPoint> points) {
            this.Data.Clear();
            this.Data.AddRange(points);
        }
        public void Add(DPoint point) {
            this.Data.Add(point);
        }
        /// <summary>
        /// List.RemoveRange throws ArgumentOutOfRangeException when index plus count runs past the
        /// end, e.g. index 8 and count 5 on 10 points.
        /// </summary>
        public void RemoveAt(int index, int count) {
            this.Data.RemoveRange(index, count);
        }
    }
}
