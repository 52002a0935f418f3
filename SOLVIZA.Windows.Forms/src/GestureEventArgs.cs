using System;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>A gesture at a point (client coordinates for taps, screen coordinates for pans).</summary>
    public class GestureEventArgs : EventArgs
    {
        public GestureEventArgs(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
    }

    public delegate void GestureEventHandler(object sender, GestureEventArgs e);
}
