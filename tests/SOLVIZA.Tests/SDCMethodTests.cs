/*
 * Drives a DD method through the online session's modal forms. The constructor starts a HART
 * master over the field device's port and connects to address 0. RunSession starts SDCManager with
 * that device's SendCommandForSDC and runs the main form, while a background thread performs the
 * user's taps. Helpers marshal reads onto the UI thread with Invoke, find visible forms and list
 * rows, and wait up to twenty seconds for each screen state. After the session, the tests check
 * the field device's range values and the commands it received.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HartModem;
using SDCModule;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.DataLink;
using SOLVIZA.Resources.Themes;
using SOLVIZA.SDC;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// A DD method that asks the user (the stand-in engine's Range setup) in the online session,
    /// over the HART master and the modem and field device stand-in (stubs/HartModem). The user
    /// taps on real windows from a thread of its own while the session's forms run modal.
    /// </summary>
    public class SDCMethodTests : IDisposable
    {
        /// <summary>
        /// Each test gets a new field device, so range values start from the device's own values.
        /// </summary>
        private readonly HartFieldDevice field = new HartFieldDevice();
        private readonly Hart hart;
        /// <summary>
        /// Set by the timer once the main form runs. The helpers invoke on it from the user thread.
        /// </summary>
        private SDCMainForm mainForm;

        static SDCMethodTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        public SDCMethodTests()
        {
            // Initialize, polling address 0 and connecting must each succeed before a session can
            // send commands.
            hart = new Hart(new ADDriverPDUDataLink(field.PortName));
            Assert.True(hart.Initialize());
            Assert.NotNull(hart.StartPolling((byte)0));
            Assert.True(hart.ConnectToDevice(0));
        }

        public void Dispose()
        {
            SDCModule.SDCModule module = SDCManager.Entity.GetSDCModule();
            if (module != null && module.SDCModuleState != SDCModuleOperatingState.Closed)
                module.CloseSDCModule();
            SDCManager.Entity.CloseSDCModule();
            hart.Dispose();
            field.Dispose();
        }

        /// <summary>Runs the online session; the user's steps run once the main form is up, then it closes.</summary>
        private void RunSession(Action user)
        {
            SDCManager manager = SDCManager.Entity;
            // Engine commands go through the connected device's SendCommandForSDC.
            manager.CommModule.SendCommandSyncEvent = hart.OnlineHartDDDevice.SendCommandForSDC;
            manager.DeviceID = new DeviceIdentity() { wManufacturer = 0x60, wDeviceType = 0x6001 };
            manager.SetDeviceEditModeOnline();
            Assert.True(manager.StartUpSDCModule());

            Exception error = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            // The timer ticks on the UI thread inside RunSDCMainForm's loop. Once the main form is
            // running, it stops itself and starts the user thread, so the taps never block the
            // loop that shows the modal forms.
            timer.Tick += delegate
            {
                mainForm = SDCMainForm.SDCMainFormInstanceRunTime;
                if (mainForm == null || !mainForm.IsRunning)
                    return;
                timer.Stop();
                new Thread(() =>
                {
                    // An exception from a step is kept and rethrown on the test thread after
                    // RunSDCMainForm returns.
                    try { user(); }
                    catch (Exception e) { error = e; }
                    // Closes what a failed step left open, the top form first.
                    mainForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        // OpenForms is copied to a list first, because closing a form changes the
                        // collection while it is being enumerated.
                        foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
                            form.Close();
                    }));
                }) { IsBackground = true }.Start();
            };
            timer.Start();
            manager.RunSDCMainForm();
            if (error != null)
                throw new Exception("user steps failed", error);
        }

        private T OnUI<T>(Func<T> get)
        {
            // Invoke runs the function on the main form's thread and returns its result as object,
            // which the cast turns back into T.
            return (T)mainForm.Invoke(get);
        }

        private void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // Polls every 100 ms, and the assert fails with the awaited text after twenty seconds.
            // The 300 ms pause after success lets the screen settle before the next tap.
            while (!OnUI(condition))
            {
                Assert.True(DateTime.Now < end, "waited for " + what);
                Thread.Sleep(100);
            }
            Thread.Sleep(300);
        }

        private static T Open<T>() where T : Form
        {
            // LastOrDefault picks the most recently opened visible form of that type, or null when
            // there is none.
            return Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
        }

        private ucListItem Row(Control parent, string head)
        {
            // Returns the first visible list item with a matching head text, or null.
            return OnUI(() => UILibsTests.All<ucListItem>(parent).FirstOrDefault(i => i.Visible && i.HeadText == head));
        }

        /// <summary>The screen point of the row that shows head in a page grid of the parent.</summary>
        private Point? GridRow(Control parent, string head)
        {
            return OnUI<Point?>(delegate
            {
                foreach (Control grid in UILibsTests.All<Control>(parent).Where(c => c.Visible))
                {
                    Type type = grid.GetType();
                    // Walks up the base types to find ucGenericPageGrid<,>. Controls with no such
                    // base are skipped.
                    while (type != null && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ucGenericPageGrid<,>)))
                        type = type.BaseType;
                    if (type == null)
                        continue;
                    BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                    // Only the rows of the current page are searched, so a row on another page
                    // gives null.
                    object pageIndex = type.GetProperty("CurrentPageIndex").GetValue(grid, null);
                    IList page = (IList)type.GetMethod("PageData", flags).Invoke(grid, new[] { pageIndex });
                    for (int i = 0; i < page.Count; i++)
                    {
                        if (((SDCListItemData)page[i]).HeadText != head)
                            continue;
                        Rectangle r = (Rectangle)type.GetMethod("GetItemRectangle", flags).Invoke(grid, new object[] { i });
                        // The item rectangle is in grid coordinates. Its centre is converted to
                        // screen coordinates for TapAt.
                        return grid.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
                    }
                }
                return null;
            });
        }

        private void TapRow(Control parent, string head)
        {
            // Waits for the row, then recomputes its point for the tap in case the layout changed
            // during the wait.
            WaitFor(() => GridRow(parent, head) != null, head);
            UILibsTests.TapAt(GridRow(parent, head).Value, false);
        }

        private void Tap(Control control)
        {
            UILibsTests.Tap(control, false);
        }

        private ucTitleBar TitleBar(Form form)
        {
            return OnUI(() => UILibsTests.All<ucTitleBar>(form).First());
        }

        /// <summary>The dialog's message once its step shows the given text.</summary>
        private SDCMethodDialog DialogShowing(string text)
        {
            // Requires a label containing the text, so the wait runs past earlier steps shown in
            // the same dialog.
            WaitFor(() => Open<SDCMethodDialog>() != null && UILibsTests.All<ucLabel>(Open<SDCMethodDialog>()).Any(l => l.Text.Contains(text)), text);
            return OnUI(() => Open<SDCMethodDialog>());
        }

        private void StartTheMethod()
        {
            TapRow(mainForm, "Range setup");
        }

        [Fact]
        public void TheMethodAsksForTheUnitAndUpperRangeAndWritesThemToTheDevice()
        {
            // The lower range is set before the session and checked after it, to show that the
            // method leaves it alone.
            field.LRV = 2f;
            RunSession(delegate
            {
                StartTheMethod();
                SDCMethodDialog dialog = DialogShowing("manual");
                Assert.Equal("Range setup", OnUI(() => dialog.Title));
                // The right title-bar button moves the method on from the manual step.
                Tap(TitleBar(dialog).RightButton);

                DialogShowing("Select the range unit");
                WaitFor(() => Row(dialog, "bar") != null, "the unit");
                Tap(Row(dialog, "bar"));
                WaitFor(() => Open<SDCMethodSingleSelectionForm>() != null, "the list");
                SDCMethodSingleSelectionForm list = OnUI(() => Open<SDCMethodSingleSelectionForm>());
                // psi must be offered in the list, even though kPa is the one picked.
                Assert.NotNull(GridRow(list, "psi"));
                TapRow(list, "kPa");
                Tap(TitleBar(list).RightButton);
                WaitFor(() => Open<SDCMethodSingleSelectionForm>() == null && Row(dialog, "kPa") != null, "the chosen unit");
                Tap(TitleBar(dialog).RightButton);

                DialogShowing("upper range value in kPa");
                Tap(Row(dialog, "10.00"));
                WaitFor(() => Open<SDCMethodTextEditForm>() != null, "the edit box");
                SDCMethodTextEditForm edit = OnUI(() => Open<SDCMethodTextEditForm>());
                // The value is put into the edit box directly on the UI thread instead of being
                // typed.
                mainForm.Invoke(new System.Windows.Forms.MethodInvoker(() => edit.numericEditPad.editBox.Text = "25.5"));
                Tap(TitleBar(edit).RightButton);
                WaitFor(() => Open<SDCMethodTextEditForm>() == null && Row(dialog, "25.5") != null, "the value");
                Tap(TitleBar(dialog).RightButton);

                WaitFor(() => Open<SDCMethodDialog>() == null, "the dialog to close");
            });

            // Unit code 12 is the code this device shows as kPa, as PVUnit 12 does in
            // SDCModuleTests.
            Assert.Equal(12, field.RangeUnit);
            Assert.Equal(25.5f, field.URV);
            Assert.Equal(2f, field.LRV);
        }

        [Fact]
        public void AbortStopsTheMethodAndNothingIsWritten()
        {
            RunSession(delegate
            {
                StartTheMethod();
                SDCMethodDialog dialog = DialogShowing("manual");
                Tap(TitleBar(dialog).RightButton);
                DialogShowing("Select the range unit");
                // The left title-bar button aborts the method at the unit step.
                Tap(TitleBar(dialog).LeftButton);

                WaitFor(() => Open<SDCMethodDialog>() == null, "the dialog to close");
            });

            // The device must receive no command 35, and the unit and upper range keep their
            // starting values of 7 and 10.
            Assert.DoesNotContain(field.Received, r => r.Key == 35);
            Assert.Equal(7, field.RangeUnit);
            Assert.Equal(10f, field.URV);
        }
    }
}
