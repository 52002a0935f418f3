/*
 * Keeps the wave-out volume under a configured ceiling and converts between percent and raw 16-bit
 * levels. The percent scale maps 0 to WAV_VOLUME_MIN and 100 to SOLVIZAConfiguration.VolumeMax, so
 * 0% is a quiet level rather than silence. The wave-out calls set the live level. The
 * Refresh/SetAudioRegister path writes the same level into the ControlPanel\Volume registry value,
 * then asks PlatformHelper to save the registry. InitializeVolume uses both at startup to lower an
 * over-loud level.
 */
using System;
using System.IO.Ports;
using XmasCE.OS;
using Microsoft.Win32;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Core.Platform
{
    public static class Multimedia
    {
        public const uint WAV_VOLUME_MIN = 0x6666;

        /// <summary>
        /// 必須在程式初始時呼叫，由於喇叭聲音於關機時被記憶下來導致，下次開機時即便檢查顯示正常，聲音卻嚴重損壞。
        /// 這段是處理若聲音大於目前設定的最大聲音時，自動予以調降成設定的最大聲音，以免造成損壞喇叭。
        /// </summary>
        public static void InitializeVolume()
        {
            // 以下解決於開機時聲音模組跟 SOLVIZA 設定不一致導致聲音破掉的問題。
            ushort currentVolume = SOLVIZA.Core.Platform.Multimedia.GetWaveOutVolume();
            if (currentVolume > SOLVIZAConfiguration.VolumeMax)
            {
                currentVolume = SOLVIZAConfiguration.VolumeMax;
                SOLVIZA.Core.Platform.Multimedia.SetWaveOutVolume(currentVolume);
                // The ushort overload is chosen here, so currentVolume is written as a raw level,
                // not read as a percent.
                SOLVIZA.Core.Platform.Multimedia.RefreshAudioRegister(currentVolume);
            }
        }

        public static ushort GetWaveOutVolume()
        {
            uint vol = 0;
            int result = Native.WaveOutGetVolume(IntPtr.Zero, ref vol);
            return (ushort)(vol & 0x0000FFFF); // 0~65535
        }

        /// <summary>
        /// win32 API waveOutSetVolume，windows 是一個系統級的全局變量，volume：0000-FFFF。
        /// </summary>
        /// <param name="volume">0000-FFFF。</param>
        /// <returns></returns>
        private static bool SetWaveOutVolume(ushort volume)
        {
            // The given level goes in the low word and 0xFFFF in the high word; only a zero return
            // counts as success.
            if (Native.WaveOutSetVolume(IntPtr.Zero, (uint)volume | 0xFFFF0000) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static uint GetWaveOutVolumePercent()
        {
            ushort x = GetWaveOutVolume();
            double rawPercent = Math.Round((((double)x - Multimedia.WAV_VOLUME_MIN) * 100.0) / (SOLVIZAConfiguration.VolumeMax - Multimedia.WAV_VOLUME_MIN), 0);
            uint percent = rawPercent < 0 ? 0 : (uint)rawPercent;
            // Clamped to 0..100. If VolumeMax were 65535, a raw 45875 would give (45875 - 26214) ×
            // 100 / 39321 ≈ 50.
            return percent > 100 ? 100 : percent;
        }

        public static bool SetWaveOutVolumePercent(float percentValue)
        {
            //原為 65535 / 100；現為（65535 - 26214） / 100。
            ushort wavVol = (ushort)(percentValue * (SOLVIZAConfiguration.VolumeMax - WAV_VOLUME_MIN) / 100f + WAV_VOLUME_MIN);
            // With VolumeMax at 65535, 50% maps to 26214 + 0.5 × 39321 = 45874.5, which truncates
            // to 45874.
            return SetWaveOutVolume(wavVol);
        }

        public static void RefreshAudioRegister(float percentValue)
        {
            //原為 65535 / 100；現為（65535 - 26214） / 100。
            ushort wavVol = (ushort)(percentValue * (SOLVIZAConfiguration.VolumeMax - WAV_VOLUME_MIN) / 100f + WAV_VOLUME_MIN);
            RefreshAudioRegister(wavVol);
        }

        public static void RefreshAudioRegister(ushort volume)
        {
            SetAudioRegister(volume | 0xFFFF0000);
        }

        /// <summary>
        /// 所以當只調整時，不改Register，只改成 waveOutSetVolume，但作為供燒機程式做靜音會有異常。
        /// 會抓到的參數為 ControlPanel\Volume\Volume 的 DWORD 值。
        /// </summary>
        public static void SetAudioRegister(uint vol)
        {
            RegistryKey SubKey = Registry.CurrentUser.OpenSubKey(@"ControlPanel\Volume", true);
            if (SubKey != null)
            {
                // Stored as an int; levels with the high word set become negative ints but keep
                // their bit pattern.
                SubKey.SetValue("Volume", (int)vol);
                SubKey.Close();
            }
            PlatformHelper.SaveRegistry();
        }

        /// <summary>
        /// 1.value(雙字)，0~65535(0000FFFF)，代表一個聲音的大小。
        /// 2.Volume 是一個系統級的全局變量.
        /// </summary>
        public static uint GetAudioRegister()
        {
            // uint.MaxValue is returned when the registry key cannot be opened.
            uint ret = uint.MaxValue;
            RegistryKey SubKey = Registry.CurrentUser.OpenSubKey(@"ControlPanel\Volume", true);
            if (SubKey != null)
            {
                object defval = SubKey.GetValue("Volume");
                SubKey.Close();
                int vol = (int)defval;
                ret = (uint)vol;
            }
            return ret;
        }
    }
}
