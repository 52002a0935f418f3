/*
 * Opens app plug-ins through their WinForms screens and checks what those screens show. Each test
 * changes an ApplicationsConfig setting, loads the apps, picks one by its type's full name and
 * calls Open, which blocks in a modal form. Before Open, WhenShown arms scripts that a UI timer
 * runs once their form is visible. A script reads controls into captured locals, taps on to
 * further forms and closes its form through DialogResult so that Open returns, and the locals are
 * asserted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// Runs once before any test here, so the theme name is "Dark" before a form is opened.
        /// </summary>
        static AppsTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        /// <summary>Runs the script once a form of type T is shown (inside another form's modal loop too).</summary>
        internal static void WhenShown<T>(string name, Action<T> script) where T : Form
        {
            // A WinForms timer ticks through the message loop, so it also fires while a modal
            // form's loop runs; it polls every 100 ms.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.GetType().Name == name);
                if (form == null)
                    return;
                // Disposed first, so a tick during the pump or during the script, which may wait
                // on inner forms, cannot run the script a second time.
                timer.Dispose();
                UILibsTests.Pump(300);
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
            // The settings' own key for the app, in the case ApplicationsConfig writes it.
            ApplicationsConfig.SetAppVisible("SOLVIZA.App.Wirehelp", false);
            // Hidden, the app must be missing from the list; visible, it must load with its
            // localized name and an image.
            Assert.Null(Load("SOLVIZA.App.WireHelp.WireHelpApp"));

            ApplicationsConfig.SetAppVisible("SOLVIZA.App.Wirehelp", true);
            IApplication app = Load("SOLVIZA.App.WireHelp.WireHelpApp");
            Assert.NotNull(app);
            Assert.Equal(StringsManager.GetString("WireHelp"), app.AppName);
            Assert.NotNull(app.AppImage);
        }

        [Fact]
        public void TheWireHelpAppOpensTheBasicListWhoseItemsShowTheirDiagramsAndItsPageBoxTakesOnlyAPageItHas()
        {
            ApplicationsConfig.SetAppVisible("SOLVIZA.App.WireHelp", true);
            IApplication app = Load("SOLVIZA.App.WireHelp.WireHelpApp");
            // Defaults the asserts reject, so a script that never runs fails the test.
            string title = null, caption = null;
            int pages = 0, page = -1;
            bool refused = false;
            // Scripts nest as the forms open: list, diagram, page box. Each inner one is armed
            // before the tap that opens its form, since that tap returns only once the form has
            // closed.
            WhenShown<Form>("BasicWireForm", list =>
            {
                title = UILibsTests.All<SOLVIZA.UI.Components.ucTitleBar>(list).First().Title;
                pages = UILibsTests.All<ucFlipTabPage>(list).Count();
                WhenShown<WireDisplayNewForm>("WireDisplayNewForm", diagram =>
                {
                    ucFlipTabNewControl tabs = UILibsTests.All<ucFlipTabNewControl>(diagram).First();
                    // The selected page's label, later compared with the first channel wire's
                    // name, the tapped item having Tag 0.
                    caption = UILibsTests.All<ucLabel>(tabs.TabPages[tabs.SelectedIndex]).First().Text;
                    // The page number box (1~19): 25 is refused, 6 goes to the sixth page.
                    WhenShown<Form>("NewNumericBox", box =>
                    {
                        UILibsTests.Type(box, "25");
                        UILibsTests.Tap(UILibsTests.All<SOLVIZA.UI.Components.ucTitleBar>(box).First().RightButton);
                        // Still open with no result after the right title button means 25, outside
                        // 1~19, was refused.
                        refused = box.Visible && box.DialogResult == DialogResult.None;
                        UILibsTests.Type(box, "6");
                        UILibsTests.Tap(UILibsTests.All<SOLVIZA.UI.Components.ucTitleBar>(box).First().RightButton);
                    });
                    // The button opens the page box; once it closes on 6, the selected index is 5,
                    // the sixth page counted from zero.
                    UILibsTests.Tap(UILibsTests.All<ucButton>(tabs).First(b => b.Text == "1/19"));
                    page = tabs.SelectedIndex;
                    diagram.DialogResult = DialogResult.Cancel;
                });
                // The voltage measure (Tag 0), the first item of its page.
                UILibsTests.Tap(UILibsTests.All<ucListItem>(list).First(i => Convert.ToInt32(i.Tag) == 0));
                UILibsTests.Pump(1500);
                list.DialogResult = DialogResult.Cancel;
            });
            app.Open();
            Assert.Equal(StringsManager.GetString("BasicWireHelp"), title);
            Assert.True(pages >= 2);
            Assert.Equal(SOLVIZA.UI.WireHelper.Helper.channelWires[0].Name, caption);
            Assert.True(refused);
            Assert.Equal(5, page);
        }

        [Fact]
        public void TheAgingAppSilencesTheSoundsAndShowsTheBlackScreen()
        {
            ApplicationsConfig.AgingEnabled = true;
            IApplication app = Load("SOLVIZA.App.Aging.Aging");
            bool shown = false;
            WhenShown<Form>("BlackForm", black =>
            {
                shown = true;
                black.DialogResult = DialogResult.Cancel;
            });
            app.Open();
            Assert.True(shown);
            // Checked after the black form has closed and Open has returned, so the flag must
            // outlast the screen.
            Assert.True(Sound.AgingExecuting);
        }
    

        [Fact]
        public void TheDataManagerAppOpensTheDataManagerScreen()
        {
            ApplicationsConfig.SetAppVisible("SOLVIZA.App.DataManager", true);
            IApplication app = Load("SOLVIZA.App.DataManager.DataManagerApp");
            Assert.Equal(StringsManager.GetString("DataManager"), app.AppName);
            bool shown = false;
            WhenShown<Form>("DataManagerForm", form =>
            {
                shown = true;
                form.DialogResult = DialogResult.Cancel;
            });
            app.Open();
            Assert.True(shown);
        }
    }
}
