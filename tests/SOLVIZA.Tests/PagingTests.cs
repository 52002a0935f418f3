/*
 * Turns paged screens with real pointer events and checks where they land. XTest events go to the
 * X server, not to a window, so they hit whatever is at those screen coordinates. Swipe presses,
 * moves in five horizontal steps with messages pumped between them, and then either releases at
 * once or holds still first. The wire help test runs its swipes inside the form's Shown handler
 * while ShowDialog blocks. The static constructor sets the dark theme before any form is built.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SOLVIZA.App.WireHelp;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// Paged screens turned by a swipe of real X pointer events, and the measure items menu's tiles.
    /// </summary>
    [Collection("GUI")]
    public class PagingTests
    {
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);

        /// <summary>
        /// One display connection, opened from the DISPLAY environment variable and shared by every
        /// fake event below.
        /// </summary>
        private static readonly IntPtr display = XOpenDisplay(null);

        static PagingTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        /// <summary>Presses at from, moves to to in five steps, and releases there at once (a flick) or held still.</summary>
        private static void Swipe(Point from, Point to, bool flick)
        {
            // Screen -1 means the current screen, and button 1 is the left button.
            XTestFakeMotionEvent(display, -1, from.X, from.Y, UIntPtr.Zero);
            XTestFakeButtonEvent(display, 1, true, UIntPtr.Zero);
            XFlush(display);
            UILibsTests.Pump(50);
            for (int i = 1; i <= 5; i++)
            {
                // Integer steps: from.X 500 to 180 gives 436, 372, 308, 244, 180, and Y stays at
                // from.Y.
                XTestFakeMotionEvent(display, -1, from.X + (to.X - from.X) * i / 5, from.Y, UIntPtr.Zero);
                XFlush(display);
                UILibsTests.Pump(30);
            }
            // Holding still 300 ms lets the drag's speed fall off, so the release is not taken as
            // a flick.
            if (!flick)
                UILibsTests.Pump(300);
            XTestFakeButtonEvent(display, 1, false, UIntPtr.Zero);
            XFlush(display);
            UILibsTests.Pump(500);
        }

        [Fact]
        public void ASwipeTurnsTheWireHelpListsPagesAFlickLeftToTheNextOneADragRightBack()
        {
            int afterFlick = -1, afterDrag = -1, pages = 0;
            using (BasicWireForm list = new BasicWireForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty })
            {
                // PointToScreen needs the tab control on screen, hence inside Shown; setting
                // DialogResult at the end ends ShowDialog.
                list.Shown += delegate
                {
                    UILibsTests.Pump(300);
                    ucFlipTabControl tabs = UILibsTests.All<ucFlipTabControl>(list).First();
                    pages = tabs.TabpageCount;
                    Point middle = tabs.PointToScreen(new Point(tabs.Width / 2, tabs.Height / 2));
                    // Right to left across 320 px is a flick forward, to page index 1.
                    Swipe(new Point(middle.X + 160, middle.Y), new Point(middle.X - 160, middle.Y), true);
                    afterFlick = tabs.SelectedIndex;
                    Swipe(new Point(middle.X - 160, middle.Y), new Point(middle.X + 160, middle.Y), false);
                    afterDrag = tabs.SelectedIndex;
                    list.DialogResult = DialogResult.Cancel;
                };
                list.ShowDialog();
            }
            // Fewer than two pages would make index 1 unreachable.
            Assert.True(pages >= 2);
            Assert.Equal(1, afterFlick);
            Assert.Equal(0, afterDrag);
        }

        [Fact]
        public void TheMeasureItemsMenuKeepsItsTilesAtTheSizeItsRowsAreLaidOutBy()
        {
            using (ucMeasureItemsMenu menu = new ucMeasureItemsMenu())
                Assert.All(menu.Controls.Cast<Control>(), tile => Assert.Equal(new Size(196, 96), tile.Size));
        }
    }
}
