/*
 * Declares one call that plays an audio file given by its name.
 */
namespace Crowd.Alerting.Interface
{
    public interface IAudio
    {
        void PlayAudioFile(string fileName);
    }
}
