/*
 * Plays a named sound file, alert.wav by default, through the platform IAudio service.
 */
namespace Crowd.Alerting.Interface
{
    public static class AudioPlayer
    {
        public static void Play(string name = "alert.wav")
        {
            Xamarin.Forms.DependencyService.Get<IAudio>().PlayAudioFile(name);
        }
    }
}
