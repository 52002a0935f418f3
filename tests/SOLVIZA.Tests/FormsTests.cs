using System;
using System.Drawing;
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
    /// events (XTest), which Mono turns into the mouse events the gesture stand-in reads.
    /// </summary>
    public class FormsTests
    {
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);

        private static IntPtr display;

        static FormsTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        private static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Presses at from, moves to to in steps, releases there.</summary>
        private static void Drag(Point from, Point to, int steps = 0)
        {
            if (display == IntPtr.Zero)
                display = XOpenDisplay(null);
            XTestFakeMotionEvent(display, -1, from.X, from.Y, UIntPtr.Zero);
            XTestFakeButtonEvent(display, 1, true, UIntPtr.Zero);
            XFlush(display);
            Pump(50);
            for (int i = 1; i <= steps; i++)
            {
                XTestFakeMotionEvent(display, -1, from.X + (to.X - from.X) * i / steps, from.Y + (to.Y - from.Y) * i / steps, UIntPtr.Zero);
                XFlush(display);
                Pump(30);
            }
            XTestFakeButtonEvent(display, 1, false, UIntPtr.Zero);
            XFlush(display);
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
                Click(button.PointToScreen(new Point(60, 30)));
                Assert.Equal(1, taps);

                Click(form.PointToScreen(new Point(300, 250)));
                Assert.Equal(1, taps);
            }
        }
    }
}
