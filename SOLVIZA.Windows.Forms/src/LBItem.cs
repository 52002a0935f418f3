/*
 * Holds the layout and drawing data for one list box row: its row index, rectangle, bound object,
 * fonts, brush and an optional tail image. An internal Invalidate flag is raised on creation and
 * whenever the tail image actually changes. A second constructor copies an item into a new
 * rectangle. Dispose only drops the references the item holds.
 */
using System.Drawing;
using System.Drawing.Printing;

using System.Windows.Forms;
using System.Timers;
using SOLVIZA.Windows.Forms.ListBox;
namespace SOLVIZA.Windows.Forms
{
    public class LBItem : System.IDisposable
    {
        public int TotalRowIndex { get; private set; }
        public Rectangle Rect { get; private set; }
        public object BindingContext { get; private set; }
        public Font TextFont { get; private set; }
        public Font SecondTextFont { get; private set; }
        public Brush TextBrush { get; private set; }

        public Image TailImage
        {
            get { return _TailImage; }
            set
            {
                if (_TailImage != value)
                {
                    _TailImage = value;
                    Invalidate = true;
                }
            }
        }

        internal Frame Frame { get; private set; }
        internal bool Invalidate { get; set; }

        private Image _TailImage = null;
        private bool disposed = false;

        internal LBItem(Frame frame, int rowIndex, Rectangle itemRect, object context, Font textFont, Font secondTextFont, Brush textBrush)
        {
            Frame = frame;
            TotalRowIndex = rowIndex;
            Rect = itemRect;
            BindingContext = context;
            TextFont = textFont;
            SecondTextFont = secondTextFont;
            TextBrush = textBrush;
            Invalidate = true;
        }

        /// <summary>
        /// Copies every value except the rectangle. The tail image is set through the property
        /// after the main constructor has run, so Invalidate stays true.
        /// </summary>
        internal LBItem(LBItem item, Rectangle rect) : this(item.Frame, item.TotalRowIndex, rect, item.BindingContext, item.TextFont, item.SecondTextFont, item.TextBrush) { TailImage = item.TailImage; }

		~LBItem()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The disposed flag makes later calls, including the finalizer's, do nothing. The
			// referenced fonts, brush and image are set to null here, not disposed.
			if (disposed) return;
			if (disposing)
			{
                BindingContext = null;
				Frame = null;

				TailImage = null;
				TextBrush = null;
                TextFont = null;
                SecondTextFont = null;
            }
			disposed = true;
        }
    }
}
