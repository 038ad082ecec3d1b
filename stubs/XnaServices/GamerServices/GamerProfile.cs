// Stand-in for Microsoft.Xna.Framework.GamerServices' profile types (XNA 3.1): GamerProfile, GamerPresence,
// GamerPrivileges, GameDefaults and GamerPrivilegeException, which MonoGame doesn't ship. The local offline
// profile has a blank picture, no online privileges and plain game defaults.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerProfile
    {
        private const int PictureSize = 64;
        private static Texture2D picture;

        /// <summary>
        /// A blank 64x64 picture, made on first use with the game's graphics device.
        /// </summary>
        public Texture2D GamerPicture
        {
            get
            {
                if (picture == null)
                {
                    Color[] pixels = new Color[PictureSize * PictureSize];
                    Array.Fill(pixels, Color.White);
                    picture = new Texture2D(GamerServicesComponent.Current.GraphicsDevice, PictureSize, PictureSize);
                    picture.SetData(pixels);
                }
                return picture;
            }
        }
    }

    public enum GamerPresenceMode
    {
        AtMenu,
        Losing,
        OnlineVersus,
        PracticeMode,
        ScoreIsTied,
        SinglePlayer,
        TutorialMode,
        WaitingInLobby,
        Winning
    }

    /// <summary>
    /// What the gamer is doing, as friends would see it; nobody sees it here.
    /// </summary>
    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }

        public int PresenceValue { get; set; }
    }

    public enum GamerPrivilegeSetting
    {
        Blocked
    }

    public class GamerPrivileges
    {
        /// <summary>
        /// False: the profile is offline.
        /// </summary>
        public bool AllowOnlineSessions
        {
            get { return false; }
        }

        public GamerPrivilegeSetting AllowCommunication
        {
            get { return GamerPrivilegeSetting.Blocked; }
        }

        /// <summary>
        /// False: the offline profile can buy nothing.
        /// </summary>
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    public enum GameDifficulty
    {
        Easy,
        Normal,
        Hard
    }

    /// <summary>
    /// The profile's game settings: no inverted axis, left stick moves, normal difficulty.
    /// </summary>
    public class GameDefaults
    {
        public bool InvertYAxis
        {
            get { return false; }
        }

        public bool MoveWithRightThumbStick
        {
            get { return false; }
        }

        public GameDifficulty GameDifficulty
        {
            get { return GameDifficulty.Normal; }
        }
    }

    public class GamerPrivilegeException : Exception
    {
    }
}
