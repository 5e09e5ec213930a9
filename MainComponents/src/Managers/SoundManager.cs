using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Managers
{
    /// <summary>
    /// Loads the music tracks and sound effects and plays the music. The callers check MusicOn
    /// before playing a track and SoundOn before playing an effect.
    /// </summary>
    public static class SoundManager
    {
        public static SoundEffect ButtonSelectSound { get; private set; }
        public static SoundEffect ButtonChangeSound { get; private set; }
        public static SoundEffect CheckpointSound { get; private set; }
        public static SoundEffect DeathSound { get; private set; }
        public static SoundEffect WinSound { get; private set; }

        /// <summary>
        /// The game tracks that PlayNextTrack plays in turn, once each.
        /// </summary>
        private static readonly string[] Playlist = { "track1" };
        private static int PlaylistIndex = -1;

        private static ContentManager Content;
        private static string CurrentTrack;

        public static void LoadContent(ContentManager content)
        {
            Content = content;
            ButtonSelectSound = content.Load<SoundEffect>("Sound/ButtonSelect");
            ButtonChangeSound = content.Load<SoundEffect>("Sound/ButtonChange");
            CheckpointSound = content.Load<SoundEffect>("Sound/Checkpoint");
            DeathSound = content.Load<SoundEffect>("Sound/Death");
            WinSound = content.Load<SoundEffect>("Sound/Win");
        }

        /// <summary>
        /// Plays the track "menu", "track1" or "final" from its start, unless it is already
        /// playing.
        /// </summary>
        public static void PlayTrack(string name, bool loop)
        {
            MediaPlayer.IsRepeating = loop;
            if (name == CurrentTrack && IsPlaying())
                return;
            CurrentTrack = name;
            MediaPlayer.Play(Content.Load<Song>("Music/" + name));
        }

        /// <summary>
        /// Plays the next track of the game playlist once.
        /// </summary>
        public static void PlayNextTrack()
        {
            PlaylistIndex = (PlaylistIndex + 1) % Playlist.Length;
            CurrentTrack = null;
            PlayTrack(Playlist[PlaylistIndex], false);
        }

        public static void StopTrack()
        {
            MediaPlayer.Stop();
            CurrentTrack = null;
        }

        /// <summary>
        /// Sets the music volume, from 0 to 1; the callers' fade-in ramps it over one second.
        /// </summary>
        public static void SetVolume(float volume)
        {
            MediaPlayer.Volume = volume;
        }

        public static bool IsPlaying()
        {
            return MediaPlayer.State == MediaState.Playing;
        }
    }
}
