/*
 * Tests the touch controls on real windows by synthesizing X pointer and key events through XTest
 * and pumping the WinForms loop until they arrive as mouse and key events. All pointer input goes
 * through Drag, which opens the display on first use, presses, holds, moves in steps and releases,
 * pumping after each stage. Click is a Drag that does not move. ShowForm places controls on a
 * borderless 480x400 form at the screen origin. The table and candidate-strip tests never show a
 * window and call the controls directly.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Resources.Themes;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The touch controls of 034 on a real window under Xvfb: the clicks are real X pointer
    /// events (XTest), which Mono turns into the mouse events the gesture stand-in reads. Tests
    /// that show windows share the "GUI" collection, so that they do not run at the same time.
    /// </summary>
    [Collection("GUI")]
    public class FormsTests
    {
        /// <summary>
        /// These imports need a running X server, because XOpenDisplay with a null name uses the
        /// DISPLAY environment variable.
        /// </summary>
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, UIntPtr delay);
        [DllImport("libX11.so.6")] private static extern uint XKeysymToKeycode(IntPtr display, UIntPtr keysym);

        /// <summary>
        /// The display is opened by the first Drag and then kept for the rest of the class, so the
        /// home-key test runs a Drag before it looks up a keycode.
        /// </summary>
        private static IntPtr display;

        static FormsTests()
        {
            // The static constructor sets the theme before any test builds a control.
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        private static void Pump(int milliseconds)
        {
            // DoEvents runs between short sleeps until the deadline, because Sleep alone would
            // leave the injected events undelivered.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Presses at from, moves to to in steps, releases there (after hold ms where it does not move).</summary>
        private static void Drag(Point from, Point to, int steps = 0, int hold = 50)
        {
            if (display == IntPtr.Zero)
                display = XOpenDisplay(null);
            // Screen -1 tells XTest to use the screen the pointer is on.
            XTestFakeMotionEvent(display, -1, from.X, from.Y, UIntPtr.Zero);
            XTestFakeButtonEvent(display, 1, true, UIntPtr.Zero);
            // XFlush pushes the buffered requests to the server, and without it the events could
            // sit in Xlib's queue.
            XFlush(display);
            // The hold is the time the button stays down before any move, which is how the
            // keyboard test holds a key for a second.
            Pump(hold);
            for (int i = 1; i <= steps; i++)
            {
                // Multiplying before dividing keeps integer steps exact: from y 350 to 150 in 5
                // steps gives 310, 270, 230, 190 and 150. With steps 0 the loop does not run, so
                // nothing is divided by zero.
                XTestFakeMotionEvent(display, -1, from.X + (to.X - from.X) * i / steps, from.Y + (to.Y - from.Y) * i / steps, UIntPtr.Zero);
                XFlush(display);
                Pump(30);
            }
            XTestFakeButtonEvent(display, 1, false, UIntPtr.Zero);
            XFlush(display);
            // The 300 ms after release gives the tap handlers time to run before the caller
            // asserts.
            Pump(300);
        }

        private static void Click(Point screen)
        {
            Drag(screen, screen);
        }

        private static Form ShowForm(params Control[] controls)
        {
            Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(480, 400), FormBorderStyle = FormBorderStyle.None };
            form.Controls.AddRange(controls);
            form.Show();
            // Pumping lets the form map and paint before any event is aimed at it.
            Pump(300);
            return form;
        }

        [Fact]
        public void AButtonIsTappedByAClickOnItAndNotBesideIt()
        {
            ucButton button = new ucButton { Location = new Point(40, 40), Size = new Size(120, 60), Text = "OK" };
            int taps = 0;
            button.Tapped += delegate { taps++; };
            using (Form form = ShowForm(button))
            {
                // The button spans x 40 to 160 and y 40 to 100 on the form, so its point (60,30)
                // lies inside it and the form's point (300,250) lies outside.
                Click(button.PointToScreen(new Point(60, 30)));
                Assert.Equal(1, taps);

                Click(form.PointToScreen(new Point(300, 250)));
                Assert.Equal(1, taps);
            }
        }

        private static Point KeyOf(ucNumericKeyPad pad, char key)
        {
            // The key rectangles of ucNumericKeyPanel: 1 2 3 / 4 5 6 / 7 8 9 / +/- 0 .
            string keys = "123456789-0.";
            int i = keys.IndexOf(key);
            // Keys sit in three columns on a 122 by 83 pitch starting at (12,11), and the offset
            // aims inside each cell. For example, '5' has index 4, so column 1 and row 1, giving
            // (189,131).
            return pad.PointToScreen(new Point(12 + 122 * (i % 3) + 55, 11 + 83 * (i / 3) + 37));
        }

        [Fact]
        public void TheNumericKeyPadTypesANumberAndTheBoxRefusesASecondPoint()
        {
            ucTextBox box = new ucTextBox { Location = new Point(0, 0), Size = new Size(480, 40), MaxLength = 4 };
            ucNumericKeyPad pad = new ucNumericKeyPad { Location = new Point(0, 40), Size = new Size(480, 350) };
            pad.OnPadKeyPressed += (value, key) => box.InputChar(value);
            using (ShowForm(box, pad))
            {
                // The second point is refused, so the box reads 1.5.
                foreach (char key in "1.5.")
                    Click(KeyOf(pad, key));
                Assert.Equal("1.5", box.Text);

                Click(KeyOf(pad, '7'));
                // With MaxLength 4, the 7 fills the box and the 8 is refused.
                Click(KeyOf(pad, '8'));
                Assert.Equal("1.57", box.Text);
            }
        }

        [Fact]
        public void AKeyOfTheKeyboardHeldInTheLowerPartOfItsRowOrOnTheBottomRowRepeats()
        {
            ucKeypad pad = new ucKeypad { Location = new Point(0, 40), Size = new Size(480, 350) };
            System.Text.StringBuilder typed = new System.Text.StringBuilder();
            pad.OnFullKeyboardClick += c => typed.Append(c);
            using (ShowForm(pad))
            {
                // The lower part of q (row 1 spans y 30 to 95) and the space key (row 4, y 267 to
                // 332), each held a second: it repeats from 500 ms every 200 ms, then once more on release.
                Drag(pad.PointToScreen(new Point(32, 85)), pad.PointToScreen(new Point(32, 85)), 0, 1000);
                Assert.Matches("^q{3,}$", typed.ToString());
                // The builder is cleared so the space run is checked on its own.
                typed.Length = 0;
                Drag(pad.PointToScreen(new Point(236, 300)), pad.PointToScreen(new Point(236, 300)), 0, 1000);
                Assert.Matches("^ {3,}$", typed.ToString());
            }
        }

        [Fact]
        public void ARowRemovedFromATableLeavesNoGapAndTheRowsBelowTakeItsPlace()
        {
            // Neither table is shown, so only their row layout is checked.
            ucTable table = new ucTable { Size = new Size(480, 300) };
            ucBriefTable brief = new ucBriefTable { Size = new Size(480, 300) };
            table.AddColumn("Name", 240);
            brief.AddColumn("Name", 240);
            foreach (string text in new[] { "a", "b", "c" })
            {
                table.AddRow(text);
                brief.AddRow(text);
            }
            table.RemoveRow(0);
            brief.RemoveRow(0);
            foreach (System.Collections.Generic.List<TableRow> rows in new[] { table.Rows, brief.Rows })
            {
                // Under the 36 px header, 30 px each, numbered as they now stand.
                Assert.Equal(new[] { "b", "c" }, rows.Select(r => r[0].Text));
                Assert.Equal(new[] { 36, 66 }, rows.Select(r => r.Y));
                Assert.Equal(new[] { 0, 1 }, rows.Select(r => r[0].RowNumber));
            }
            // The tables were never added to a form, so they are disposed here.
            table.Dispose();
            brief.Dispose();
        }

        [Fact]
        public void AFormShownAsADialogClosesWithTheResultOfTheButtonTapped()
        {
            ucForm form = new ucForm { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(480, 400) };
            ucButton ok = new ucButton { Location = new Point(260, 300), Size = new Size(200, 56), Text = "OK", DialogResult = DialogResult.OK };
            ucButton cancel = new ucButton { Location = new Point(20, 300), Size = new Size(200, 56), Text = "Cancel", DialogResult = DialogResult.Cancel };
            form.Controls.Add(ok);
            form.Controls.Add(cancel);
            // Shown fires inside ShowDialog's modal loop, so the click is injected while the
            // dialog is waiting. ShowDialog then returns the OK button's DialogResult.
            form.Shown += delegate { Pump(200); Click(ok.PointToScreen(new Point(100, 28))); };
            Assert.Equal(DialogResult.OK, form.ShowDialog());
            Assert.False(form.Visible);
            form.Dispose();
        }

        [Fact]
        public void APageGridTurnsToTheNextPageOnASwipeAndClicksTheItemTapped()
        {
            System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 10; i++)
                items.Add("Item " + i);
            ucPageGrid<string> grid = new ucPageGrid<string> { Location = new Point(0, 0), Size = new Size(480, 400), RowCount = 4 };
            System.Collections.Generic.List<string> drawn = new System.Collections.Generic.List<string>();
            string clicked = null;
            // Each page is a slice of the list; for page 2, GetRange(8, Math.Min(4, 2)) gives
            // items 8 and 9.
            grid.GetPageData = page => items.GetRange(page * grid.ItemsPerPage, Math.Min(grid.ItemsPerPage, items.Count - page * grid.ItemsPerPage));
            grid.OnDrawItem = (g, item, rect, font, brush) => drawn.Add(item);
            grid.OnItemClicked = item => clicked = item;
            grid.TotalItemCount = items.Count;
            using (ShowForm(grid))
            {
                // Ten items at four per page make three pages.
                Assert.Equal(3, grid.TotalPageCount);
                // An upward swipe of 200 px in five steps turns the grid to the next page.
                Drag(grid.PointToScreen(new Point(240, 350)), grid.PointToScreen(new Point(240, 150)), 5);
                Assert.Equal(1, grid.CurrentPageIndex);
                drawn.Clear();
                // Refresh paints synchronously, so drawn holds exactly the rows of the current
                // page.
                grid.Refresh();
                Assert.Equal(new[] { "Item 4", "Item 5", "Item 6", "Item 7" }, drawn);

                Click(grid.PointToScreen(new Point(240, 150)));
                // On the page showing items 4 to 7, the point at y 150 is expected to hit the
                // second row.
                Assert.Equal("Item 5", clicked);
            }
        }

        [Fact]
        public void RightOnTheLastCandidateOfAShortStripMovesToItsCloseButton()
        {
            ucCondidate strip = new ucCondidate();
            // The input method stand-in offers no candidates: three, as a word library gives them.
            var candidates = (System.Collections.Generic.List<Candidate>)typeof(ucCondidate)
                .GetField("candidates", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(strip);
            for (int i = 0; i < 3; i++)
                candidates.Add(new Candidate(i, 0, "c" + i, new Rectangle(90 * i, 0, 90, 40)));
            // The strip only handles keys while Selected is true, and ProcessKeyUp is called
            // directly without showing it.
            strip.Selected = true;
            for (int i = 0; i < 3; i++)
                Assert.True(strip.ProcessKeyUp(new XKeyEventArgs((int)Keys.Right, 0)));
            // The close button's index.
            Assert.Equal(1001, strip.SelectedIndex);
            strip.Dispose();
        }

        [Fact]
        public void TheHomeKeyReachesTheHomeHandlerThroughTheKeyboardHookAndTheForm()
        {
            int homes = 0;
            // Initialize is given IntPtr.Zero here, and the handler just counts its calls.
            SOLVIZA.Windows.Keyboard.Initialize(IntPtr.Zero);
            SOLVIZA.Windows.Keyboard.OnHomeKeyPressHandler = delegate { homes++; };
            ucForm form = new ucForm { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(480, 400) };
            form.Show();
            form.Activate();
            Pump(300);
            // Without a window manager the keys go to the window under the pointer.
            Drag(form.PointToScreen(new Point(240, 10)), form.PointToScreen(new Point(240, 10)));
            // Keycodes depend on the server's keymap, so the keysym is translated at run time.
            uint f7 = XKeysymToKeycode(display, new UIntPtr(0xFFC4));
            XTestFakeKeyEvent(display, f7, true, UIntPtr.Zero);
            XTestFakeKeyEvent(display, f7, false, UIntPtr.Zero);
            XFlush(display);
            Pump(300);
            // The form is disposed before the assertion, so a failure does not leave it open for
            // later tests.
            form.Dispose();
            Assert.Equal(1, homes);
        }
    }
}
