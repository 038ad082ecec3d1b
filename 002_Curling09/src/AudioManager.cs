/*
 * Plays a looping intro track and, between intros, songs fetched asynchronously from a song
 * provider, with optional volume fades driven by a transition manager. Asking for a song only sets
 * a waiting flag; Update polls the provider each frame, raises SongChanged and starts playback on
 * a background thread. Once a requested song reports Playing, the player's later Stopped state
 * asks for the next song, so songs chain until StopSong clears that flag. A fade stores a
 * transition id; while it is set, Update only scales the volume, and the completion handler stops
 * the current track and switches to the other kind of music.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using System.Threading;

using dadooGames;

namespace Curling09
{
    public class AudioManager : GameComponent
    {
        /// <summary>
        /// Base volume in the 0 to 1 range of MediaPlayer.Volume; fades multiply it and the
        /// completion handlers restore it.
        /// </summary>
        public float MusicVolume { get; set; }

        public TransitionManager TransitionManager { get; set; }
        public ISongProvider SongProvider { get; set; }

        private Song intro;
        /// <summary>
        /// Id returned by the transition manager for the running fade, or null when no fade is
        /// running.
        /// </summary>
        private int? fadeOutTransition;
        private EventHandler fadeOutIntroCompleteHandler;
        private EventHandler fadeOutSongCompleteHandler;
        private bool isAwaitingSong;
        private bool isPlayingIntro;
        /// <summary>
        /// Armed once a song reports Playing, so a Stopped state only chains to the next song after
        /// a song has really started.
        /// </summary>
        private bool nextSongOnStop;
        public bool HasPlayedInitialIntro { get; private set; }
        
        private Thread playSongThread;
        private Song toPlay;

        public SongInfo CurrentSong {get;set;}

        public event EventHandler SongChanged;

        public AudioManager(Game game)
            : base(game)
        {
            MusicVolume = 0.5f;
            MediaPlayer.Volume = MusicVolume;

            // Runs when an intro fade ends: clears the fade so Update stops touching the volume,
            // restores full volume, then asks for a song.
            fadeOutIntroCompleteHandler = delegate(object sender, EventArgs args)
            {
                this.StopIntro();
                this.fadeOutTransition = null;
                MediaPlayer.Volume = this.MusicVolume;

                this.PlaySong();
            };

            // Mirror of the intro handler: after a song fade it stops the song and returns to the
            // intro.
            fadeOutSongCompleteHandler = delegate(object sender, EventArgs args)
            {
                this.StopSong();
                this.fadeOutTransition = null;
                MediaPlayer.Volume = this.MusicVolume;

                this.PlayIntro();
            };

            MediaPlayer.MediaStateChanged += delegate(object sender, EventArgs e)
            {
                // Intro state changes are ignored; the intro repeats and is only ended through
                // StopIntro.
                if (!isPlayingIntro)
                {
                    MediaState state = MediaPlayer.State;
                    if (nextSongOnStop && state == MediaState.Stopped)
                    {
                        PlaySong();
                        return;
                    }
                    
                    if(!nextSongOnStop && state == MediaState.Playing)
                    {
                        nextSongOnStop = true;
                    }
                }
            };
        }

        public override void Initialize()
        {
            base.Initialize();

            intro = Game.Content.Load<Song>("Sounds/Music/intro");
        }

        public void PlayIntro()
        {
            // Does nothing unless the game owns the media player and nothing is playing, so it
            // never cuts off a track already running.
            if (MediaPlayer.GameHasControl)
            {
                MediaState state = MediaPlayer.State;

                if (state == MediaState.Stopped)
                {
                    HasPlayedInitialIntro = true;
                    isPlayingIntro = true;
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(intro);
                }
            }
        }

        public void PlaySong()
        {
            // The song arrives later; Update picks it up through the waiting flag.
            if (SongProvider != null && MediaPlayer.GameHasControl)
            {
                isAwaitingSong = true;
                SongProvider.RequestSong();
            }
        }

        public void FadeOutIntro(float milliseconds)
        {
            // With zero volume or no transition manager there is nothing to fade, so it stops at
            // once and the next song is asked for, as after a fade.
            if (MusicVolume == 0 || TransitionManager == null)
            {
                fadeOutTransition = null;
                StopIntro();
                PlaySong();
            }
            else
            {
                fadeOutTransition = TransitionManager.SetTransition(milliseconds, true, fadeOutIntroCompleteHandler);
            }
        }

        public void StopIntro()
        {
            isPlayingIntro = false;
            StopAll();
        }

        public void FadeOutSong(float milliseconds)
        {
            // With nothing to fade the song stops at once and, unlike the fade handler, no intro
            // is started.
            if (MusicVolume == 0 || TransitionManager == null)
            {
                fadeOutTransition = null;
                StopSong();
            }
            else
            {
                fadeOutTransition = TransitionManager.SetTransition(milliseconds, true, fadeOutSongCompleteHandler);
            }
        }

        public void StopSong()
        {
            // Cleared before stopping, as the player raises its Stopped state inside Stop, so neither
            // that state nor a song that ended during the fade-out starts another song.
            nextSongOnStop = false;
            isAwaitingSong = false;
            StopAll();
        }

        /// <summary>
        /// Returns true only when the player was not already Stopped and Stop was called.
        /// </summary>
        public bool StopAll()
        {
            bool hasSwitched = false;
            MediaState state = MediaPlayer.State;
            if (state != MediaState.Stopped)
            {
                MediaPlayer.Stop();
                hasSwitched = true;
            }
            return hasSwitched;
        }

        public override void Update(GameTime gameTime)
        {
            // fade out stuff
            if (fadeOutTransition.HasValue && TransitionManager != null)
            {
                // The transition value scales the base volume and the result is clamped; with a
                // value of 0.4 and MusicVolume 0.5 the player gets 0.2. The early return holds off
                // song polling until the fade finishes.
                MediaPlayer.Volume = Math.Max(0, Math.Min(1, TransitionManager[fadeOutTransition.Value] * MusicVolume));
                return;
            }

            // play song when the song provider is ready
            if (isAwaitingSong && SongProvider != null)
            {
                SongInfo result = SongProvider.Response;
                if (result != null && result.Song != null)
                {
                    // The flag and the provider request are cleared first so the same response is
                    // not played twice.
                    isAwaitingSong = false;
                    SongProvider.ClearRequest();

                    CurrentSong = result;

                    if (SongChanged != null)
                        SongChanged(this, EventArgs.Empty);

                    // playing a song can be slow so play it in a separate thread
                    toPlay = result.Song;
                    // The thread reads the toPlay field, not a local, so it plays whatever the
                    // field holds when it runs.
                    playSongThread = new Thread(delegate()
                    {
                        if (toPlay != null)
                        {
                            MediaPlayer.IsRepeating = false;
                            MediaPlayer.Play(toPlay);
                        }
                    });
                    // Background, so a pending play call does not keep the process alive on exit.
                    playSongThread.IsBackground = true;
                    playSongThread.Start();
                }
            }
        }
    }
}
