using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// A control that takes input from one player while it is enabled.
    /// </summary>
    public interface IPlayerController
    {
        bool Enabled { get; set; }

        /// <summary>
        /// The player whose input the control reads; null reads every player.
        /// </summary>
        PlayerIndex? Controller { get; set; }
    }
}
