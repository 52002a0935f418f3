using System.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// An arc of a circle, as AGGManager draws it: angles in degrees, 0 at three o'clock, going
    /// clockwise on the screen from StartAngle to EndAngle (0 to 360 is the whole circle).
    /// </summary>
    public class CircleDescribe
    {
        public CircleDescribe(Point center, int radius, int lineWidth, Color color, float startAngle, float endAngle)
        {
            Center = center;
            Radius = radius;
            LineWidth = lineWidth;
            Color = color;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point Center { get; private set; }
        public int Radius { get; private set; }
        public int LineWidth { get; private set; }
        public Color Color { get; private set; }
        public float StartAngle { get; private set; }
        public float EndAngle { get; private set; }
    }
}
