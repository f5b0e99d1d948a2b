/*
 * Keeps the game's audio context and two AudioManagers, one for music and one for effects, behind
 * static members. Init must run before MasterVolume or either manager is used, since all of them
 * go through Context. PlayMusic and PlaySound look up assets by AssetType, and a lookup that
 * throws is treated as a missing asset and skipped.
 */
using Franca;
using Franca.Audio;

namespace SuperBernieWorld
{
    public static class Audio
    {
        public static IAudioContext Context { get; set; }
        public static AudioManager Music { get; set; }
        public static AudioManager Effects { get; set; }
        /// <summary>
        /// Updated only when the requested music was found, so a failed PlayMusic leaves the
        /// previous track's type here.
        /// </summary>
        public static AssetType LastMusic;

        public static double MasterVolume
        {
            get
            {
                return Context.MasterVolume;
            }

            set
            {
                Context.MasterVolume = value;
            }
        }

        public static void PlayMusic(AssetType type, bool loop)
        {
            Music music;
            try
            {
                music = Assets.Get<Music>(type);
            }
            catch
            {
                music = null;
            }

            if (music != null)
            {
                LastMusic = type;
                music.Play(1f, loop);
            }
        }

        /// <summary>
        /// Returns null when the sound asset cannot be loaded, so callers must check the instance
        /// before using it.
        /// </summary>
        public static ISoundInstance PlaySound(AssetType type, double volume = 1.0, double pitch = 1.0)
        {
            Sound sound;
            try
            {
                sound = Assets.Get<Sound>(type);
            }
            catch
            {
                sound = null;
            }

            ISoundInstance instance = null;
            if (sound != null)
            {
                instance = sound.Play(volume, pitch);
            }
            return instance;
        }

        public static void Init(IAudioContext audioContext)
        {
            Context = audioContext;
            Music = new AudioManager(audioContext, 32);
            Effects = new AudioManager(audioContext, 32);
        }
    }
}
