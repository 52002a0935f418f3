using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Marketing.Authoriaztion;
using SOLVIZA.UI;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The licence prompt as Program.Main shows it at start, behind the check: only the expiry
    /// date is set. Main runs in an application domain of its own (every static class afresh, as a
    /// start of the program), since it runs once in a domain (ProgramTests starts it here).
    /// </summary>
    [Collection("GUI")]
    public class LicenceTests
    {
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, UIntPtr delay);
        [DllImport("libX11.so.6")] private static extern uint XKeysymToKeycode(IntPtr display, UIntPtr keysym);

        [Fact]
        public void AnExpiredDateKeepsTheProgramAtThePromptWhateverIsTappedOrPressed()
        {
            AppDomain domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(TryToLeaveTheExpiredPrompt);
                Assert.Equal("prompt open, box refused, box typed 4, box closed by Home, prompt open, not authorized", domain.GetData("result"));
            }
            finally
            {
                domain.DoCallBack(End);
                // Not waited for past a minute: a start that didn't end (a screen left open) stays.
                Thread unload = new Thread(() => AppDomain.Unload(domain)) { IsBackground = true };
                unload.Start();
                unload.Join(60000);
            }
        }

        private static Thread main;

        /// <summary>Ends the start at the prompt (its form is disposed), the popup manager, and the date.</summary>
        private static void End()
        {
            main.Abort();
            main.Join(10000);
            SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.Stop();
            AuthorizationExpirationManager.Entity.ResetAllDate();
        }

        private static void TryToLeaveTheExpiredPrompt()
        {
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            manager.ResetAllDate();
            manager.Enable = true;
            manager.SetSingleDate(0, DateTime.Today.AddDays(-1));
            main = new Thread(delegate() { typeof(MainForm).Assembly.EntryPoint.Invoke(null, null); }) { IsBackground = true };
            main.Start();
            Assert.True(SourceBoardTests.WaitFor(() => Shown<AuthorizationExpirationForm>() != null, 60000));
            AuthorizationExpirationForm prompt = Shown<AuthorizationExpirationForm>();
            Thread.Sleep(1000);

            // The title bar's home, left and right places, the ignore button's place.
            foreach (Point p in new[] { new Point(35, 85), new Point(105, 85), new Point(445, 85), new Point(240, 760) })
                UILibsTests.TapAt(p, false);
            // The keys, through the program's keyboard hook: home, Enter, Escape.
            prompt.Invoke((MethodInvoker)delegate { SOLVIZA.Windows.Keyboard.Initialize(IntPtr.Zero); });
            IntPtr display = XOpenDisplay(null);
            foreach (uint keysym in new uint[] { 0xFFC4, 0xFF0D, 0xFF1B })
            {
                uint key = XKeysymToKeycode(display, new UIntPtr(keysym));
                XTestFakeKeyEvent(display, key, true, UIntPtr.Zero);
                XTestFakeKeyEvent(display, key, false, UIntPtr.Zero);
                XFlush(display);
                Thread.Sleep(500);
            }
            string result = Open(prompt) ? "prompt open" : "prompt closed";

            // A wrong code twice; the keypad goes on; the box's Home goes back to the prompt.
            UILibsTests.Tap(UILibsTests.All<ucButton>(prompt).First(b => b.Location == new Point(180, 410)), false);
            Assert.True(SourceBoardTests.WaitFor(() => Shown<NewNumericBox>() != null, 10000));
            NewNumericBox box = Shown<NewNumericBox>();
            Thread.Sleep(500);
            ucTextBox text = UILibsTests.All<ucTextBox>(box).First();
            foreach (string code in new[] { "123", "56" })
            {
                UILibsTests.Type(box, code, false);
                UILibsTests.Tap(UILibsTests.All<ucTitleBar>(box).First().RightButton, false);
            }
            result += Open(box) ? ", box refused" : ", box closed";
            UILibsTests.Type(box, "4", false);
            result += ", box typed " + (string)box.Invoke(new Func<string>(() => text.Text));
            UILibsTests.Tap(UILibsTests.All<ucTitleBar>(box).First().HomeButton, false);
            SourceBoardTests.WaitFor(() => !Open(box), 5000);
            result += Open(box) ? ", box open after Home" : ", box closed by Home";
            Thread.Sleep(1000);
            result += Open(prompt) ? ", prompt open" : ", prompt closed";

            result += manager.GetDateAuthorizedState(0) ? ", authorized" : ", not authorized";
            AppDomain.CurrentDomain.SetData("result", result);
        }

        private static T Shown<T>() where T : ucForm
        {
            return ucForm.ucFormList.OfType<T>().FirstOrDefault(f => f.Visible);
        }

        /// <summary>Whether the form's ShowDialog still runs.</summary>
        private static bool Open(ucForm form)
        {
            return ucForm.ucFormList.Contains(form);
        }
    }
}
