/*
 * Plays background music from a fixed rotation of songs. Initialize starts a background thread
 * that loads each song in turn. RequestSong advances to the next entry and marks a request
 * pending. Response returns that entry only while the request is pending and its song has finished
 * loading, and null otherwise.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

namespace Curling09
{
    public class SongProvider : ISongProvider
    {
        int currentSong = 0;


        SongInfo[] songs = new SongInfo[]
        {
            new SongInfo() { Artist = "Sample Composer", Name = "Promise", Website = "", AssetPath = "Sounds/Music/song1" },
            new SongInfo() { Artist = "Sample Composer", Name = "Innovation", Website = "", AssetPath = "Sounds/Music/song2" },
            new SongInfo() { Artist = "Sample Composer", Name = "Melancholy", Website = "", AssetPath = "Sounds/Music/song3" },
            new SongInfo() { Artist = "Sample Composer", Name = "Celebration", Website = "", AssetPath = "Sounds/Music/song4" }            
        };

        private bool isPending = false;

        public SongInfo Response
        {
            get
            {
                if (this.isPending && currentSong >= 0 && currentSong < songs.Length)
                {
                    SongInfo song = songs[currentSong];

                    if (song.Song != null)
                        return song;
                }

                return null;
            }
        }

        public ContentManager Content { get; set; }

        public SongProvider()
        {
            // Starts one before a random index so that the first RequestSong lands on it. For
            // example, Next returning 0 gives -1, which RequestSong turns into (-1+1) % 4 = 0.
            currentSong = new Random().Next(0, songs.Length) - 1;
        }

        public void RequestSong()
        {
            //get the next song
            currentSong = (currentSong + 1) % songs.Length;    
            this.isPending = true;
        }

        public void ClearRequest()
        {
            this.isPending = false;
        }

        public void Initialize()
        {
            new Thread(LoadSongs) { IsBackground = true }.Start();
        }

        private void LoadSongs() 
        {
            try
            {
                foreach (SongInfo info in songs)
                {
                    // If Content is not set, the entry is skipped and its Song stays null, so
                    // Response keeps returning null for it.
                    if (info.Song == null && Content != null)
                        info.Song = Content.Load<Song>(info.AssetPath);

                    // Waits half a second after each entry, so loading the four songs takes at
                    // least two seconds.
                    Thread.Sleep(500);
                }
            }
            catch 
            {
            }
        }
    }

    public class SongInfo
    {
        public string Artist;
        public string Name;
        public string AssetPath;
        public string Website;

        /// <summary>
        /// Set by the loader thread and read by Response on the caller's thread. It stays null
        /// until loaded.
        /// </summary>
        public Song Song;
    }
}
