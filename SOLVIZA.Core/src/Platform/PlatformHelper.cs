using System;
using System.IO;
using Microsoft.Win32;

namespace SOLVIZA.Core.Platform
{
    /// <summary>
    /// Device-wide actions: the registry, the restart, the boot logo, the shell at startup and
    /// the main board's ADC readings.
    /// </summary>
    public static class PlatformHelper
    {
        private const string KeyPath = @"Software\SOLVIZA";
        private static bool adcInitialized;

        /// <summary>
        /// Whether the system shell (explorer) shows at startup, kept in the registry.
        /// </summary>
        public static bool ExplorerShowable
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath))
                {
                    return key != null && Convert.ToInt32(key.GetValue("ExplorerShowable", 0)) != 0;
                }
            }
            set
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath))
                {
                    key.SetValue("ExplorerShowable", value ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Writes the registry out, so its changes outlive a power cut.
        /// </summary>
        public static void SaveRegistry()
        {
            Registry.LocalMachine.Flush();
            Registry.CurrentUser.Flush();
        }

        /// <summary>
        /// 重启: the device starts its program, SOLVIZA.exe beside the running one, anew; whatever
        /// runs now (the program or the updater) ends.
        /// </summary>
        public static void ReBoot()
        {
            SaveRegistry();
            string program = Path.Combine(XmasCE.OS.Utility.StartupPath, "SOLVIZA.exe");
            if (File.Exists(program))
            {
                if (Type.GetType("Mono.Runtime") != null)
                    System.Diagnostics.Process.Start("mono", "\"" + program + "\"");
                else
                    System.Diagnostics.Process.Start(program);
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// Takes the image as the logo shown at start; false where it can't be copied.
        /// </summary>
        public static bool SetBootLogo(string filePath)
        {
            try
            {
                Directory.CreateDirectory(FilePath.System);
                File.Copy(filePath, Path.Combine(FilePath.System, "bootlogo" + Path.GetExtension(filePath)), true);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The four ADC channels in volts (NaN for a channel that can't be read).
        /// </summary>
        public static void GetADCVoltage(out float adc1Volt, out float adc2Volt, out float adc3Volt, out float adc4Volt)
        {
            if (!adcInitialized)
                adcInitialized = ADCDriver.Initialize() == 0;
            ADCDriver.GetADCVoltage(out adc1Volt, out adc2Volt, out adc3Volt, out adc4Volt);
        }
    }
}
