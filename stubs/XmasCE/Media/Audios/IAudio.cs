// Stand-in for the outside framework's XmasCE.Media.Audios.IAudio: a sound that can be played.
namespace XmasCE.Media.Audios
{
    public interface IAudio
    {
        void PlaySound();
    }
}
