/*
 * Drives the product's touch dialogs as a user would, on real windows under an X server, by
 * sending fake pointer motion and button events through XTest and then reading the dialog state.
 * Each test builds a form, hooks its Shown event or a polling timer, and runs a script there,
 * inside the form's own message loop. The script taps controls found by type, location or text.
 * Pump keeps that loop dispatching while the script waits. Some tests change process-wide state,
 * such as the expiry manager, the popup manager or the diagnosable exception list, and put it back
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Diagnosis;
using SOLVIZA.Marketing.Authoriaztion;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Diagnosis;
using SOLVIZA.UI.WireHelper;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.ExceptionV2;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The dialogs of 021, 005 and 012 on real windows under Xvfb, tapped by real X pointer events.
    /// </summary>
    public class UILibsTests
    {
        /// <summary>
        /// Xlib and XTest entry points; one display connection serves every tap in the process.
        /// </summary>
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);

        /// <summary>
        /// Opened once when the type is first used; a null name makes Xlib take the display from
        /// the DISPLAY environment variable.
        /// </summary>
        private static readonly IntPtr display = XOpenDisplay(null);

        static UILibsTests()
        {
            // Set before any form is built, so every control created in these tests draws with the
            // same theme.
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        /// <summary>
        /// Keeps the calling thread's message queue moving for the given span by running DoEvents
        /// every 10 ms. The scripts run inside Shown handlers and timer ticks on the UI thread, so
        /// without this the fake X events would not be dispatched until the script returned.
        /// </summary>
        internal static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Taps the middle of the control (pumping this thread, or waiting when pump is false).</summary>
        internal static void Tap(Control control, bool pump = true)
        {
            Point p = Point.Empty;
            // PointToScreen runs on the control's own thread through Invoke, because Tap is also
            // called from a worker thread. For example, a 100 by 60 control at screen (300, 100)
            // is tapped at (350, 130).
            control.Invoke((MethodInvoker)delegate { p = control.PointToScreen(new Point(control.Width / 2, control.Height / 2)); });
            TapAt(p, pump);
        }

        /// <summary>Taps a point of the screen.</summary>
        internal static void TapAt(Point p, bool pump = true)
        {
            // The screen argument of -1 moves the pointer on the current screen. The press and
            // release of button 1 are flushed one at a time, with a 60 ms hold between them, so
            // the control sees a separate down and up. The 300 ms after the release gives its
            // click handler time to run.
            XTestFakeMotionEvent(display, -1, p.X, p.Y, UIntPtr.Zero);
            XTestFakeButtonEvent(display, 1, true, UIntPtr.Zero);
            XFlush(display);
            Wait(pump, 60);
            XTestFakeButtonEvent(display, 1, false, UIntPtr.Zero);
            XFlush(display);
            Wait(pump, 300);
        }

        /// <summary>
        /// Only the thread that owns the forms may pump. A worker thread sleeps instead, since
        /// DoEvents there would not serve the dialog's queue.
        /// </summary>
        private static void Wait(bool pump, int milliseconds)
        {
            if (pump)
                Pump(milliseconds);
            else
                Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Walks depth first, yielding each match before its own children; the parent itself is
        /// never yielded. The cast through object is needed because T has no constraint.
        /// </summary>
        internal static IEnumerable<T> All<T>(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)(object)c;
                foreach (T t in All<T>(c))
                    yield return t;
            }
        }

        /// <summary>Types on the numeric box's own keypad (keys 1 2 3 / 4 5 6 / 7 8 9 / +/- 0 .).</summary>
        internal static void Type(Form box, string text, bool pump = true)
        {
            ucNumericKeyPad pad = All<ucNumericKeyPad>(box).First();
            foreach (char key in text)
            {
                // The index picks a cell of a three-column grid: column i % 3 and row i / 3, 122
                // px and 83 px apart. Key '5' has index 4, column 1 and row 1, giving pad point
                // (189, 131). Text may hold only these twelve characters, and '-' stands for the
                // sign key.
                int i = "123456789-0.".IndexOf(key);
                Point p = pad.PointToScreen(new Point(12 + 122 * (i % 3) + 55, 11 + 83 * (i / 3) + 37));
                XTestFakeMotionEvent(display, -1, p.X, p.Y, UIntPtr.Zero);
                XTestFakeButtonEvent(display, 1, true, UIntPtr.Zero);
                XFlush(display);
                Wait(pump, 60);
                XTestFakeButtonEvent(display, 1, false, UIntPtr.Zero);
                XFlush(display);
                Wait(pump, 200);
            }
        }

        /// <summary>Runs the script once a form of type T is shown (also inside another form's modal loop).</summary>
        private static void WhenShown<T>(Action<T> script) where T : Form
        {
            // A Forms timer ticks through the creating thread's message loop, so it keeps ticking
            // inside a ShowDialog started later on that thread. It must be created on the UI
            // thread before the modal call.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // Disposed before the script runs, because the script's own pumping would
                // otherwise let further ticks start it again on the same form.
                timer.Dispose();
                Pump(300);
                script(form);
            };
            timer.Start();
        }

        [Fact]
        public void ANumericBoxRefusesAValueOutOfItsRangeAndTakesOneInside()
        {
            using (NewNumericBox box = new NewNumericBox(0, 10, 1, "V"))
            {
                box.StartPosition = FormStartPosition.Manual;
                box.Location = Point.Empty;
                bool openAfterRefusal = false;
                box.Shown += delegate
                {
                    // The initial pump lets the box finish drawing before keys are tapped. The
                    // refusal is read while ShowDialog has not yet returned: the box must still be
                    // visible and carry no result.
                    Pump(300);
                    Type(box, "12");
                    Tap(All<ucTitleBar>(box).First().RightButton);
                    openAfterRefusal = box.Visible && box.DialogResult == DialogResult.None;
                    Type(box, "7.5");
                    Tap(All<ucTitleBar>(box).First().RightButton);
                };
                Assert.Equal(DialogResult.OK, box.ShowDialog());
                Assert.True(openAfterRefusal);
                // The box was built with range 0 to 10, so 12 is over the top and 7.5 lies inside.
                Assert.Equal(7.5, box.Value);
            }
        }

        [Fact]
        public void AnIntegerNumericBoxTakesNoDecimalPoint()
        {
            using (NewNumericBox box = new NewNumericBox(0, 255) { Style = TextStyle.Integer })
            {
                box.StartPosition = FormStartPosition.Manual;
                box.Location = Point.Empty;
                box.Shown += delegate
                {
                    Pump(300);
                    // On an integer box the point key is dropped, so typing 1, point and 5 gives
                    // 15.
                    Type(box, "1.5");
                    Tap(All<ucTitleBar>(box).First().RightButton);
                    // The left title button is tapped only if the right one left the box open; the
                    // test still needs OK and 15 in the end.
                    if (box.DialogResult == DialogResult.None)
                        Tap(All<ucTitleBar>(box).First().LeftButton);
                };
                Assert.Equal(DialogResult.OK, box.ShowDialog());
                Assert.Equal(15, box.Value);
            }
        }

        [Fact]
        public void AMessagePopupOfTheGlobalPopupManagerClosesWithTheAnswerTapped()
        {
            // Started as Program.Main does. Its start signal is gone once a Stop has run in this
            // process (the updater's test), and the manager then gets a moment to start.
            AutoResetEvent started = GlobalPopupManager.InitializedEvent;
            GlobalPopupManager.Start();
            if (started != null)
                Assert.True(started.WaitOne(5000));
            else
                Thread.Sleep(1000);
            try
            {
                Thread tapper = new Thread(() =>
                {
                    // The worker waits until the manager has registered a popup, then gives it 500
                    // ms to finish showing. It looks up the visible button at (0, 240) on the
                    // popup's own thread, the button expected to answer Cancel.
                    while (GlobalPopupManager.PopupDic.Count == 0)
                        Thread.Sleep(50);
                    Thread.Sleep(500);
                    Form popup = GlobalPopupManager.PopupDic.Values.First();
                    ucButton cancel = null;
                    popup.Invoke((MethodInvoker)delegate { cancel = All<ucButton>(popup).First(b => b.Visible && b.Location == new Point(0, 240)); });
                    // pump is false because this worker has no forms of its own to serve.
                    Tap(cancel, false);
                });
                tapper.Start();
                // Blocks the test thread until the popup is answered; Join then makes sure the
                // worker has ended before the asserts.
                DialogResult result = GlobalPopupManager.ShowMessagePopup("Delete all?", "Log", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                tapper.Join();
                Assert.Equal(DialogResult.Cancel, result);
                Assert.True(GlobalPopupManager.NoPopup);
            }
            finally
            {
                // Stops the manager even when an assert fails, so later tests in the process start
                // with no manager running.
                GlobalPopupManager.Stop();
            }
        }

        [Fact]
        public void AnExpiryDateReachedPromptsWithoutIgnoreAndAWrongCodeIsRefused()
        {
            // Entity is a single shared instance, so every date set here lasts past this test
            // until the reset in finally.
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            manager.Enable = true;
            // A date three days ahead only asks for a prompt. A date already passed, as set next
            // for entry 1, also demands a password.
            manager.SetSingleDate(0, DateTime.Today.AddDays(3));
            Assert.True(manager.isNeedPrompt);
            Assert.False(manager.IsNeedPassword);
            manager.SetSingleDate(1, DateTime.Today.AddDays(-1));
            try
            {
                Assert.True(manager.IsNeedPassword);
                using (AuthorizationExpirationForm form = new AuthorizationExpirationForm(manager.IsNeedPassword))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = Point.Empty;
                    // ignoreShown starts true so that the assert fails if the Shown handler never
                    // ran.
                    bool ignoreShown = true, boxRefused = false, stillOpen = false;
                    // The numeric box opens inside the expiry form's modal loop when the button at
                    // (180, 410) is tapped; the timer set up here catches it there. A wrong code
                    // must keep the box open, and the left title button then closes it.
                    WhenShown<NewNumericBox>(box =>
                    {
                        Type(box, "123456");
                        Tap(All<ucTitleBar>(box).First().RightButton);
                        boxRefused = box.Visible && box.DialogResult == DialogResult.None;
                        Tap(All<ucTitleBar>(box).First().LeftButton);
                    });
                    form.Shown += delegate
                    {
                        Pump(300);
                        List<ucButton> buttons = All<ucButton>(form).ToList();
                        // VisibleReal is checked rather than Visible for the button at (0, 720).
                        ignoreShown = buttons.Any(b => b.VisibleReal && b.Location == new Point(0, 720));
                        Tap(buttons.First(b => b.Location == new Point(180, 410)));
                        stillOpen = form.Visible && form.DialogResult == DialogResult.None;
                        // The form is closed by hand, so its result is anything but OK.
                        form.Close();
                    };
                    Assert.NotEqual(DialogResult.OK, form.ShowDialog());
                    Assert.False(ignoreShown);
                    Assert.True(boxRefused);
                    Assert.True(stillOpen);
                }
                // The failed code leaves entry 1 unauthorized, and the prompt is still due.
                Assert.False(manager.GetDateAuthorizedState(1));
                Assert.True(manager.isNeedPrompt);
            }
            finally
            {
                manager.ResetAllDate();
            }
        }

        [Fact]
        public void TheLogViewPagesTheNotificationLogNewestFirst()
        {
            Directory.CreateDirectory(RunningDiagnosisManager.LogDirectoryPath);
            string log = Path.Combine(RunningDiagnosisManager.LogDirectoryPath, "log.txt");
            // Eight lines with fields split by a no-break space, the third being "Fault n"; the
            // file is deleted again in finally.
            File.WriteAllLines(log, Enumerable.Range(1, 8).Select(i => string.Format("2026-12-18 10:0{0}\u00A0{0}\u00A0Fault {0}", i)));
            try
            {
                using (ViewLogForm form = new ViewLogForm())
                {
                    form.Show();
                    Pump(300);
                    ucPageGrid<string> grid = All<ucPageGrid<string>>(form).First();
                    // With eight lines on two pages, and only two lines on the second, the first
                    // page holds six. Newest first puts Fault 8 at the top of page 0 and leaves
                    // Faults 2 and 1 for page 1.
                    Assert.Equal(2, grid.TotalPageCount);
                    Assert.Equal(2, All<ucAutoPageIndicator>(form).First().TotalPageNo);
                    Assert.EndsWith("Fault 8", grid.GetPageData(0)[0]);
                    Assert.Equal(new[] { "Fault 2", "Fault 1" }, grid.GetPageData(1).Select(l => l.Split('\u00A0')[2]));
                }
            }
            finally
            {
                File.Delete(log);
            }
        }

        [Fact]
        public void AnInfoListOfMoreRowsThanTheScreenHoldsPutsEachRowUnderTheLastOne()
        {
            List<List<string>> infos = Enumerable.Range(0, 12).Select(i => new List<string> { "Row " + i }).ToList();
            // The form is never shown, so the positions checked are the ones set while it is
            // constructed. Each row control is found by the name taken from the row's first
            // string; row 11 sits at 120 + 70 × 11 = 890.
            using (InfoListForm<List<string>, string> form = new InfoListForm<List<string>, string>(infos))
            {
                // 70 px rows from y 120: the eleventh goes on at 820, where the form scrolls to.
                Assert.Equal(Enumerable.Range(0, 12).Select(i => 120 + 70 * i), infos.Select(r => form.Controls[r[0]].Top));
            }
        }

        [Fact]
        public void ARadioListClosesWithTheOptionTapped()
        {
            using (RadioListForm form = new RadioListForm("Filter", new[] { "Off", "Low", "High" }, 0))
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = Point.Empty;
                form.Shown += delegate
                {
                    Pump(300);
                    // Tapping an option closes the list by itself; index 2 is "High" in the order
                    // given.
                    Tap(All<ucRadioButton>(form).First(b => b.Text == "High"));
                };
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(2, form.SelectedIndex);
            }
        }

        [Fact]
        public void APopupMenuShowsBesideItsControlAndHidesWhenAnItemIsTapped()
        {
            ucButton anchor = new ucButton { Location = new Point(300, 100), Size = new Size(100, 60) };
            using (Form owner = new Form { StartPosition = FormStartPosition.Manual, Location = Point.Empty, Size = new Size(480, 800), FormBorderStyle = FormBorderStyle.None })
            using (ucMenu menu = new ucMenu { Size = new Size(200, 150) })
            {
                owner.Controls.Add(anchor);
                int clicks = 0;
                ucMenuItem item = new ucMenuItem { Location = new Point(0, 0), Size = new Size(200, 75), Text = "Zero" };
                item.ClickedHandler += delegate { clicks++; };
                menu.Controls.Add(item);
                owner.Show();
                Pump(300);
                // BottomLeft lines the menu's right edge up with the anchor's right edge and puts
                // its top at the anchor's bottom. With the borderless owner at the screen origin
                // the anchor covers (300, 100, 100, 60), so the 200 px wide menu opens at (200,
                // 160).
                menu.Show(anchor, MenuPopupDirection.BottomLeft);
                Pump(300);
                Rectangle a = anchor.RectangleToScreen(anchor.ClientRectangle);
                Assert.Equal(new Point(a.Right - 200, a.Bottom), menu.Location);
                // One tap must fire the item's handler exactly once and hide the menu.
                Tap(item);
                Assert.Equal(1, clicks);
                Assert.False(menu.Visible);
            }
        }

        [Fact]
        public void TheDiagnosisCenterListsAFaultDiagnosedWhileItIsOpen()
        {
            // The exception list is static, so it is cleared first; the grid must then start with
            // no rows.
            ExceptionManager.DiagnosableExceptions.Clear();
            using (DiagnosisCenterForm form = new DiagnosisCenterForm())
            {
                form.Show();
                Pump(300);
                ucPageGrid<TException> grid = All<ucPageGrid<TException>>(form).First();
                Assert.Equal(0, grid.TotalItemCount);
                ExceptionManager.Diagnose(new TException(4021, "Source board does not answer"));
                // The pump gives the open form's loop time to take in the fault before the count
                // is read.
                Pump(300);
                Assert.Equal(1, grid.TotalItemCount);
                Assert.Equal(4021, grid.GetPageData(0)[0].ErrorCode);
                form.Close();
            }
        }
        [Fact]
        public void ADialogOfAnotherThreadIsTheForegroundFormUntilItCloses()
        {
            using (ucForm screen = new ucForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty, Size = new Size(480, 800) })
            {
                DialogResult result = DialogResult.None;
                bool listed = false;
                screen.Shown += delegate
                {
                    ucThreadForm dialog = null;
                    // The dialog is built and shown modally on its own STA thread, while the
                    // screen's Shown handler pumps for up to 5 seconds until the dialog appears in
                    // SDCFormList.
                    Thread sdc = new Thread(() =>
                    {
                        dialog = new ucThreadForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty, Size = new Size(480, 400) };
                        result = dialog.ShowDialog();
                    });
                    sdc.SetApartmentState(ApartmentState.STA);
                    sdc.Start();
                    DateTime end = DateTime.Now.AddSeconds(5);
                    while (DateTime.Now < end && ucThreadForm.SDCFormList.Count == 0)
                        Pump(50);
                    listed = ucThreadForm.SDCFormList.Contains(dialog) && ucForm.ForegroundForm == dialog;
                    // The result is set through Invoke on the dialog's own thread; that ends its
                    // ShowDialog and lets the worker finish, and Join waits up to 5 seconds for
                    // it.
                    dialog.Invoke((MethodInvoker)delegate { dialog.DialogResult = DialogResult.OK; });
                    sdc.Join(5000);
                    // Closes the outer screen so that its ShowDialog returns. The list must be
                    // empty again once the dialog has closed.
                    screen.DialogResult = DialogResult.Cancel;
                };
                screen.ShowDialog();
                Assert.True(listed);
                Assert.Equal(DialogResult.OK, result);
                Assert.Empty(ucThreadForm.SDCFormList);
            }
        }
        [Fact]
        public void TheWiringHelpOfAScreenOpensOnItsDiagramsAtThePageAsked()
        {
            int pages = 0, selected = -1;
            string caption = null;
            // show opens the wiring form modally, so the values are captured inside the script
            // while the form is open, and read only after show returns. The script sets Cancel to
            // end that modal loop.
            WhenShown<WireDisplayNewForm>(form =>
            {
                ucFlipTabNewControl tabs = All<ucFlipTabNewControl>(form).First();
                pages = tabs.TabpageCount;
                selected = tabs.SelectedIndex;
                caption = All<ucLabel>(tabs.TabPages[selected]).First().Text;
                form.DialogResult = DialogResult.Cancel;
            });
            // Asks for screen "ESMA" at page 1; the tab control must then hold four pages with
            // page 1 selected, captioned by channelWires[6].
            SOLVIZA.UI.WireHelper.Helper.show("ESMA", 1);
            Assert.Equal(4, pages);
            Assert.Equal(1, selected);
            Assert.Equal(SOLVIZA.UI.WireHelper.Helper.channelWires[6].Name, caption);
        }
        [Fact]
        public void AnExpiryDateSetOnTheSettingScreenIsKeptInTheSettings()
        {
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            // Reset first, so entry 1 starts from its default date and not from a value left by
            // another test.
            manager.ResetAllDate();
            try
            {
                using (AuthorizationExpirationSettingForm form = new AuthorizationExpirationSettingForm())
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = Point.Empty;
                    // The button at (10, 356) opens the date editor inside the settings form's
                    // loop, and the script accepts it unchanged with the right title button.
                    WhenShown<DateEditForm>(dates => Tap(All<ucTitleBar>(dates).First().RightButton));
                    form.Shown += delegate
                    {
                        Pump(300);
                        Tap(All<ucButton>(form).First(b => b.Location == new Point(10, 356)));
                        form.Close();
                    };
                    form.ShowDialog();
                }
                Assert.Equal(new DateTime(2021, 1, 1), manager.GetDateByNumber(1));
                Assert.False(manager.GetDateAuthorizedState(1));
                string file = string.Format("{0}/AuthorizationExpiration.config", FilePath.Profiles_Config);
                // The config file is read again through a new profile, so the date must have been
                // written to disk as well as held by the manager.
                Assert.Equal(new DateTime(2021, 1, 1), new AuthorizationExpirationSettingConfig(new XmasCE.IO.Profile.iProfile(file)).Dates[1]);
            }
            finally
            {
                manager.ResetAllDate();
            }
        }
    }
}
