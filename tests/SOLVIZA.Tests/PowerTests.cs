using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The program as the README's start command runs it (out/DeviceHost.exe, in a process of its
    /// own, in a copy of out/): the power key and the battery of readings.ini, and the kill pin that
    /// ends the program; the clock set over USB, which its process reads as its time.
    /// </summary>
    [Collection("GUI")]
    public class PowerTests
    {
        private static readonly string Out = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../out"));

        /// <summary>Starts the start command in a copy of out/, switched on, on the adapter, the battery charged, but for the [Power] lines given.</summary>
        private static Process Start(string folder, string power)
        {
            foreach (string dir in Directory.GetDirectories(Out, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(Out, folder));
            foreach (string file in Directory.GetFiles(Out, "*", SearchOption.AllDirectories))
                if (!file.EndsWith("/usb") && !file.EndsWith("/ble") && !file.EndsWith("/rtc"))
                    File.Copy(file, file.Replace(Out, folder));
            File.AppendAllText(Path.Combine(folder, "readings.ini"), "\n[Power]\nAdapter = 1\nPowerKey = 1\nPowerKeyHeld = 0\nCharge = 3000\n" + power + "\n");
            return Process.Start(new ProcessStartInfo("mono", "DeviceHost.exe") { WorkingDirectory = folder, UseShellExecute = false });
        }

        private static void Run(string power, Action<Process, string> test)
        {
            string folder = Path.Combine(Path.GetTempPath(), "solviza-power-" + Guid.NewGuid().ToString("N"));
            Process program = Start(folder, power);
            try
            {
                test(program, folder);
            }
            finally
            {
                if (!program.HasExited)
                    program.Kill();
                program.WaitForExit(10000);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ALowBatteryAtTheStartEndsTheProgramAfterItsCountdown()
        {
            Run("Adapter = 0\nCharge = 500", (program, folder) =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                Assert.True(program.WaitForExit(90000));
                // The warning counts down 20 s before it powers off.
                Assert.InRange(watch.ElapsedMilliseconds, 20000, 90000);
            });
        }

        [Fact]
        public void ThePowerKeyHeldDownSwitchesTheDeviceOff()
        {
            Run("PowerKeyHeld = 1", (program, folder) => Assert.True(program.WaitForExit(60000)));
        }

        [Fact]
        public void ADateSetOverUsbIsTheProgramsDate()
        {
            Run(string.Empty, (program, folder) =>
            {
                string link = Path.Combine(folder, "usb");
                Assert.True(SourceBoardTests.WaitFor(() => File.Exists(link), 20000));
                BlockingCollection<string> answers = new BlockingCollection<string>();
                new Thread(delegate()
                {
                    using (StreamReader reader = new StreamReader(new FileStream(link, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1)))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                            answers.Add(line.Trim());
                    }
                }) { IsBackground = true }.Start();
                using (FileStream usb = new FileStream(link, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
                {
                    Action<string> send = line =>
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
                        usb.Write(bytes, 0, bytes.Length);
                        usb.Flush();
                    };
                    string answer = null;
                    // The USB port serves SCPI once the start is far enough on.
                    Assert.True(SourceBoardTests.WaitFor(() => { send("*IDN?"); return answers.TryTake(out answer, 2000); }, 150000));
                    Thread.Sleep(2000);
                    while (answers.TryTake(out answer)) { }
                    send("SYSTem:DATE 2031,5,6");
                    send("SYSTem:DATE?");
                    Assert.True(answers.TryTake(out answer, 10000));
                    Assert.Equal("2031,05,06", answer);
                }
            });
        }
    }
}
