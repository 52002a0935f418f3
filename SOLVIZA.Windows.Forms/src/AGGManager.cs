/*
 * Fills every pixel of the arc's band by scanning the arc's bounding box, testing each pixel's
 * distance from the centre and, unless the arc is whole, its angle from StartAngle.
 */
using System;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>Draws arcs straight into the pixels of a 32-bit ARGB bitmap.</summary>
    public static class AGGManager
    {
        /// <summary>Draws the arc into the width x height ARGB pixels at buffer.</summary>
        public static unsafe void DrawArcLine(IntPtr buffer, int width, int height, CircleDescribe arc)
        {
            // A null arc, or a zero or negative radius or line width, draws nothing.
            if (arc == null || arc.Radius <= 0 || arc.LineWidth <= 0)
                return;
            int color = arc.Color.ToArgb();
            // The band is centred on the radius: radius 10 and width 4 give 8 to 12.
            double half = arc.LineWidth / 2.0, outer = arc.Radius + half, inner = Math.Max(0, arc.Radius - half);
            double sweep = arc.EndAngle - arc.StartAngle;
            // A sweep that crosses 0 wraps: start 300 and end 30 give 90.
            if (sweep < 0) sweep += 360;
            bool whole = arc.EndAngle - arc.StartAngle >= 360;
            int top = Math.Max(0, (int)(arc.Center.Y - outer)), bottom = Math.Min(height - 1, (int)(arc.Center.Y + outer));
            int left = Math.Max(0, (int)(arc.Center.X - outer)), right = Math.Min(width - 1, (int)(arc.Center.X + outer));
            for (int y = top; y <= bottom; y++)
            {
                // Rows are width pixels apart, with no padding at their ends.
                int* row = (int*)buffer + y * width;
                for (int x = left; x <= right; x++)
                {
                    double dx = x - arc.Center.X, dy = y - arc.Center.Y;
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    if (distance < inner || distance > outer)
                        continue;
                    if (!whole)
                    {
                        double angle = Math.Atan2(dy, dx) * 180 / Math.PI - arc.StartAngle;
                        // Angles are put into 0..360, measured from StartAngle, before the sweep
                        // test.
                        angle = ((angle % 360) + 360) % 360;
                        if (angle > sweep)
                            continue;
                    }
                    row[x] = color;
                }
            }
        }
    }
}
