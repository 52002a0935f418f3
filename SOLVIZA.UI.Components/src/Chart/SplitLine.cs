namespace SOLVIZA.UI.Components.Chart
{
    /// <summary>
    /// 缩放轴的说明
    /// </summary>
    public class SplitLine
    {
        /// <summary>
        /// 缩放轴说明的构造函数
        /// </summary>
        /// <param name="name">标签左对齐的文字名称</param>
        /// <param name="x">轴的X坐标</param>
        public SplitLine(string name, double x)
        {
            // Name and x are stored as given, with no null or range check.
            this._name = name;
            this._location = x;
        }

        private string _name;
        /// <summary>
        /// 标签左对齐的文字名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private double _location;
        /// <summary>
        /// 轴的X坐标
        /// </summary>
        public double Location
        {
            get { return _location; }
            set { _location = value; }
        }
    }
}
