// Part of the headless stand-in for the Franca engine: audio. There is no sound device: nothing plays
// and nothing is printed; a sound instance reports Playing until it is stopped.

namespace Franca.Audio
{
    public enum AudioState
    {
        Playing,
        Stopped
    }

    public interface IAudioContext
    {
        /// <summary>0..1.</summary>
        double MasterVolume { get; set; }
    }

    public class AudioContext : IAudioContext
    {
        public double MasterVolume { get; set; } = 1.0;
    }

    public class AudioManager
    {
        public AudioManager(IAudioContext context, int maxInstances)
        {
        }

        public double Volume { get; set; } = 1.0;

        public void StopAllInstances()
        {
        }
    }

    public interface ISoundInstance
    {
        AudioState State { get; }
        void Stop();
    }

    public class Music
    {
        internal Music(AudioManager manager)
        {
        }

        public void Play(double volume, bool loop)
        {
        }
    }

    public class Sound
    {
        internal Sound(AudioManager manager)
        {
        }

        public ISoundInstance Play(double volume, double pitch, double pan = 0, bool loop = false)
        {
            return new SoundInstance();
        }

        class SoundInstance : ISoundInstance
        {
            public AudioState State { get; private set; } = AudioState.Playing;

            public void Stop()
            {
                State = AudioState.Stopped;
            }
        }
    }
}
