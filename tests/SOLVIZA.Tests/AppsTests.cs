using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.App.Base;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.WireHelper;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The app plug-ins, loaded from Apps/ beside the program by 013's loader, and opened as the home
    /// screen opens them.
    /// </summary>
    [Collection("GUI")]
    public class AppsTests
    {
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);

        private static readonly IntPtr display = XOpenDisplay(null);

        static AppsTests()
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

        private static void Tap(Control control)
        {
            Point p = control.PointToScreen(new Point(control.Width / 2, control.Height / 2));
            XTestFakeMotionEvent(display, -1, p.X, p.Y, UIntPtr.Zero);
            XTestFakeButtonEvent(display, 1, true, UIntPtr.Zero);
            XTestFakeButtonEvent(display, 1, false, UIntPtr.Zero);
            XFlush(display);
        }

        /// <summary>Runs the script once a form of type T is shown (inside another form's modal loop too).</summary>
        private static void WhenShown<T>(string name, Action<T> script) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.GetType().Name == name);
                if (form == null)
                    return;
                timer.Dispose();
                Pump(300);
                script(form);
            };
            timer.Start();
        }

        /// <summary>The apps that the settings make visible, loaded as Program.Main loads them.</summary>
        private static IApplication Load(string typeName)
        {
            List<IApplication> apps = Applications.LoadApps();
            return apps.FirstOrDefault(a => a.GetType().FullName == typeName);
        }

        [Fact]
        public void TheLoaderFindsAPlugInWithItsNameAndIconOnceItsSettingHasAVisibleEntry()
        {
            File.Delete(FilePath.Profiles + "/Applications.setting");
            Assert.Null(Load("SOLVIZA.App.WireHelp.WireHelpApp"));

            // The settings' own key for the app, in the case ApplicationsConfig writes it.
            ApplicationsConfig.SetAppVisible("SOLVIZA.App.Wirehelp", true);
            IApplication app = Load("SOLVIZA.App.WireHelp.WireHelpApp");
            Assert.NotNull(app);
            Assert.Equal(StringsManager.GetString("WireHelp"), app.AppName);
            Assert.NotNull(app.AppImage);
        }

        [Fact]
        public void TheWireHelpAppOpensTheBasicListWhoseItemsShowTheirDiagrams()
        {
            ApplicationsConfig.SetAppVisible("SOLVIZA.App.WireHelp", true);
            IApplication app = Load("SOLVIZA.App.WireHelp.WireHelpApp");
            string title = null, caption = null;
            int pages = 0;
            WhenShown<Form>("BasicWireForm", list =>
            {
                title = All<SOLVIZA.UI.Components.ucTitleBar>(list).First().Title;
                pages = All<ucFlipTabPage>(list).Count();
                WhenShown<WireDisplayNewForm>("WireDisplayNewForm", diagram =>
                {
                    ucFlipTabNewControl tabs = All<ucFlipTabNewControl>(diagram).First();
                    caption = All<ucLabel>(tabs.TabPages[tabs.SelectedIndex]).First().Text;
                    diagram.DialogResult = DialogResult.Cancel;
                });
                // The voltage measure (Tag 0), the first item of its page.
                Tap(All<ucListItem>(list).First(i => Convert.ToInt32(i.Tag) == 0));
                Pump(1500);
                list.DialogResult = DialogResult.Cancel;
            });
            app.Open();
            Assert.Equal(StringsManager.GetString("BasicWireHelp"), title);
            Assert.True(pages >= 2);
            Assert.Equal(SOLVIZA.UI.WireHelper.Helper.channelWires[0].Name, caption);
        }

        private static IEnumerable<T> All<T>(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)(object)c;
                foreach (T t in All<T>(c))
                    yield return t;
            }
        }
    }
}
