using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceHost;
using SOLVIZA.App.Base;
using SOLVIZA.UI;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Setup;
using SOLVIZA.UI.Setup.Personalization;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// Back and Home through the program's screens (019, 020, 022), started as the start command
    /// starts it (the device stand-ins and the window manager): the status bar on each screen as it
    /// opens, and where it goes when screens close, one or several at once.
    /// </summary>
    [Collection("GUI")]
    public class NavigationTests
    {
        private static readonly Devices Devices;
        private static readonly MainForm Home;

        static NavigationTests()
        {
            WindowManager.Start();
            Devices = new Devices(Path.GetFullPath("navigation-readings.ini"), Path.GetFullPath("navigation-usb"), Path.GetFullPath("navigation-ble"));
            MethodInfo main = typeof(MainForm).Assembly.EntryPoint;
            new Thread(delegate() { main.Invoke(null, null); }) { IsBackground = true }.Start();
            FieldInfo mainform = main.DeclaringType.GetField("Mainform");
            SourceBoardTests.WaitFor(() => mainform.GetValue(null) != null && ((Form)mainform.GetValue(null)).Visible, 90000);
            Home = (MainForm)mainform.GetValue(null);
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>The screen of the type once it is shown with the status bar on it.</summary>
        private static T Shown<T>() where T : Form
        {
            T form = null;
            Assert.True(SourceBoardTests.WaitFor(() => (form = (T)Home.Invoke(new Func<T>(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)))) != null
                && ucStatusBar.Entity.Parent == form, 20000), typeof(T).Name);
            Thread.Sleep(500);
            return form;
        }

        /// <summary>Only the home screen is left, with the status bar on it.</summary>
        private static void AtHome()
        {
            Assert.True(SourceBoardTests.WaitFor(() => ucForm.ucFormList.Count == 2 && ucStatusBar.Entity.Parent == Home, 20000),
                string.Join(",", ucForm.ucFormList.Select(f => f.Name)) + "; status bar disposed: " + ucStatusBar.Entity.IsDisposed);
        }

        private static SetupForm OpenSetup()
        {
            IApplication setup = Applications.Apps.First(a => a.GetType().Name == "SetupApp");
            Home.BeginInvoke(new Action(setup.Open));
            return Shown<SetupForm>();
        }

        [Fact]
        public void HomeOnScreensStackedInAnAppClosesThemAllAndTheStatusBarComesHome()
        {
            AtHome();
            UILibsTests.Tap(Field<Control>(OpenSetup(), "liPersonal"), false);
            UILibsTests.Tap(Field<Control>(Shown<PersonalizationForm>(), "liSound"), false);
            UILibsTests.Tap(Field<ucTitleBar>(Shown<SoundSettingForm>(), "titleBar").HomeButton, false);
            AtHome();
            // The screen opened next has the bar, and its Back takes it home again.
            UILibsTests.Tap(Field<ucTitleBar>(OpenSetup(), "titleBar").LeftButton, false);
            AtHome();
        }

        [Fact]
        public void HomeOnAScreenThatTakesTheHomeKeyOverLeavesIt()
        {
            UILibsTests.Tap(Field<Control>(OpenSetup(), "liPersonal"), false);
            UILibsTests.Tap(Field<Control>(Shown<PersonalizationForm>(), "liDate"), false);
            UILibsTests.Tap(Field<ucTitleBar>(Shown<DateTimeForm>(), "titleBar").HomeButton, false);
            AtHome();
        }

        [Fact]
        public void TheDateEditorClosingHandsTheStatusBarBackToTheDateTimeScreen()
        {
            UILibsTests.Tap(Field<Control>(OpenSetup(), "liPersonal"), false);
            UILibsTests.Tap(Field<Control>(Shown<PersonalizationForm>(), "liDate"), false);
            DateTimeForm dateTime = Shown<DateTimeForm>();
            UILibsTests.Tap(Field<Control>(dateTime, "lbDate"), false);
            UILibsTests.Tap(Field<ucTitleBar>(Shown<DateEditForm>(), "titleBar").LeftButton, false);
            Assert.Same(dateTime, Shown<DateTimeForm>());
            UILibsTests.Tap(Field<ucTitleBar>(dateTime, "titleBar").HomeButton, false);
            AtHome();
        }
    }
}
