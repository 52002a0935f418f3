// Stand-in for the outside framework's XmasCE.Media.Audios.Wave: a .wav file, read when it is
// made (a missing file throws), played without waiting where the machine has a sound device.
using System;
using System.IO;
using System.Media;

namespace XmasCE.Media.Audios
{
    public class Wave : IAudio
    {
        private readonly byte[] data;

        public Wave(string path)
        {
            data = File.ReadAllBytes(path);
        }

        public void PlaySound()
        {
            try
            {
                new SoundPlayer(new MemoryStream(data)).Play();
            }
            catch (Exception e) when (e is InvalidOperationException || e is IOException || e is PlatformNotSupportedException)
            {
                // No sound device: the sound is not heard.
            }
        }
    }
}
