/*
 * Holds four integer insets for a chart, with plain get and set access and no range checks, so
 * negative or oversized values are kept as given.
 */
namespace SOLVIZA.UI.Components.Chart
{
    public class Margin
    {
        private int bottom;

        public int Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
        private int top;

        public int Top
        {
            get { return top; }
            set { top = value; }
        }
        private int left;

        public int Left
        {
            get { return left; }
            set { left = value; }
        }
        private int right;

        public int Right
        {
            get { return right; }
            set { right = value; }
        }

        /// <summary>
        /// Arguments run left, top, right, bottom, which is not the order the fields are declared
        /// in, so positional calls must follow this signature.
        /// </summary>
        public Margin(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

    }
}
