using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.IO.Profile;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// 021's GlobalPopupManager asked from a screen (its popup thread and the screen's thread send
    /// work to each other), and the factory reset that Setup > Services > Restore asks for (020's
    /// FactoryResetConfig) carried out at the next start (019's FactoryReset).
    /// </summary>
    [Collection("GUI")]
    public class PopupTests
    {
        [Fact]
        public void AConfirmationAskedFromAScreenIsShownAndItsAnswerReturned()
        {
            AutoResetEvent started = GlobalPopupManager.InitializedEvent;
            GlobalPopupManager.Start();
            Assert.True(started.WaitOne(5000));
            DialogResult answer = DialogResult.None;
            Thread screen = new Thread(() =>
            {
                using (ucForm form = new ucForm())
                {
                    form.Shown += delegate
                    {
                        answer = GlobalPopupManager.ShowMessagePopup("Reset?", "Restore", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        form.Close();
                    };
                    form.ShowDialog();
                }
            }) { IsBackground = true };
            screen.Start();
            try
            {
                for (int i = 0; i < 100 && GlobalPopupManager.NoPopup; i++)
                    Thread.Sleep(100);
                Thread.Sleep(500);
                Form popup = GlobalPopupManager.PopupDic.Values.First();
                ucButton ok = null;
                popup.Invoke((MethodInvoker)delegate { ok = UILibsTests.All<ucButton>(popup).First(b => b.Visible && b.Location == new System.Drawing.Point(240, 240)); });
                UILibsTests.Tap(ok, false);
                Assert.True(screen.Join(10000));
                Assert.Equal(DialogResult.OK, answer);
            }
            finally
            {
                // Only once the screen has its answer (else the two threads still wait on each other).
                if (!screen.IsAlive)
                    GlobalPopupManager.Stop();
            }
        }

        /// <summary>
        /// A splash popup closed just before the next screen opens modally (the HART pre-connection's
        /// "connecting", then the mode choice) is gone, not left hidden behind it.
        /// </summary>
        [Fact]
        public void ASplashClosedBeforeAModalScreenOpensIsGone()
        {
            GlobalPopupManager.Start();
            // The manager (started anew where another test stopped it) is up before the screen
            // opens, as at the program's start: else it, not the screen, becomes the foreground form.
            Assert.True(SourceBoardTests.WaitFor(() => ucForm.ucFormList.LastOrDefault() is GlobalPopupManager && ucForm.ucFormList.Last().IsHandleCreated, 10000));
            Form splash = null;
            Thread screen = new Thread(() =>
            {
                using (ucForm form = new ucForm())
                {
                    form.Shown += delegate
                    {
                        Guid id = Guid.NewGuid();
                        // Shown again until the popup manager, just started, has its window to show it on.
                        while (!GlobalPopupManager.PopupDic.ContainsKey(id))
                        {
                            GlobalPopupManager.ShowSplashingPopup(id, "Connecting", "HART");
                            Thread.Sleep(100);
                        }
                        splash = GlobalPopupManager.PopupDic[id];
                        GlobalPopupManager.CloseSplashingPopup(id);
                        using (ucForm next = new ucForm())
                        {
                            next.Shown += delegate { UILibsTests.Pump(2000); next.Close(); };
                            next.ShowDialog();
                        }
                        form.Close();
                    };
                    form.ShowDialog();
                }
            }) { IsBackground = true };
            screen.Start();
            Assert.True(screen.Join(20000));
            Assert.True(splash.IsDisposed);
        }

        /// <summary>
        /// A Yes/No question (HART DA's "exit failed") and a Retry/Cancel one show their own answers
        /// on the buttons that return them, not OK and Cancel.
        /// </summary>
        [Fact]
        public void AYesNoOrRetryQuestionShowsTheAnswersItsButtonsReturn()
        {
            foreach (Tuple<MessageBoxButtons, string, string> ask in new[] { Tuple.Create(MessageBoxButtons.YesNo, "Yes", "No"), Tuple.Create(MessageBoxButtons.RetryCancel, "Retry", "Cancel") })
                using (IMessagePopup popup = new IMessagePopup("HART DA exit failed", "HART", ask.Item1, MessageBoxIcon.Information, 0, false))
                {
                    ucButton[] buttons = UILibsTests.All<ucButton>(popup).ToArray();
                    Assert.Equal(ask.Item2, buttons.First(b => b.Location == new System.Drawing.Point(240, 240)).LocalizableTextKeyword);
                    Assert.Equal(ask.Item3, buttons.First(b => b.Location == new System.Drawing.Point(0, 240)).LocalizableTextKeyword);
                }
        }

        [Fact]
        public void AFactoryResetPutsAChangedSettingBack()
        {
            // The settings and the task database as they were, put back after the test.
            string keep = Path.Combine(Path.GetTempPath(), "popuptests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(keep);
            Directory.CreateDirectory(FilePath.Profiles_Config);
            string[] files = Directory.GetFiles(FilePath.Profiles_Config).Concat(new[] { FilePath.SDCard + "/TaskData.db", FilePath.Profiles_Task + "/TaskData.db" }.Where(File.Exists)).ToArray();
            for (int i = 0; i < files.Length; i++)
                File.Copy(files[i], Path.Combine(keep, i.ToString()));
            try
            {
                SystemSettings.Brightness = SystemSettings.Brightness == 80 ? 70U : 80U;
                // What Restore does once the user's password and the confirmation are given (then
                // the reboot), and what the program does first at the next start.
                FactoryResetConfig.SetFactoryResetConfig("2468");
                FactoryReset.FactoryReset.Reset();
                Assert.Equal("50", new iProfile(FilePath.Profiles_Config + "/SystemSettings.config").GetValue("General", "Brightness", "50"));
                Assert.False(FactoryResetConfig.FactoryReset);
            }
            finally
            {
                for (int i = 0; i < files.Length; i++)
                    File.Copy(Path.Combine(keep, i.ToString()), files[i], true);
                Directory.Delete(keep, true);
            }
        }
    }
}
