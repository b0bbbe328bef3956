// Stand-in for Plugin.SimpleAudioPlayer (Xam.Plugin.SimpleAudioPlayer), not served: Load keeps the
// sound in memory, Play puts it on the device's speaker (recorded in DeviceState.PlayedSounds).
using System;
using System.IO;
using Stubs.Device;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);
        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        static readonly Lazy<ISimpleAudioPlayer> implementation = new Lazy<ISimpleAudioPlayer>(() => new SimpleAudioPlayerImplementation());

        public static ISimpleAudioPlayer Current => implementation.Value;
    }

    class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        byte[] sound;

        public bool Load(Stream audioStream)
        {
            sound = null;
            if (audioStream == null)
                return false;
            using (var copy = new MemoryStream())
            {
                audioStream.CopyTo(copy);
                sound = copy.ToArray();
            }
            return true;
        }

        public void Play()
        {
            if (sound == null)
                return;
            lock (DeviceState.PlayedSounds)
                DeviceState.PlayedSounds.Add(sound.Length);
        }
    }
}
