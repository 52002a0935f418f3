using System.Windows.Forms;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>The mouse pointer over the program: hidden on the touch screen, shown with a mouse.</summary>
    public static class CursorEx
    {
        private static bool hidden;

        public static void Hide()
        {
            if (!hidden)
                Cursor.Hide();
            hidden = true;
        }

        public static void Show()
        {
            if (hidden)
                Cursor.Show();
            hidden = false;
        }
    }
}
