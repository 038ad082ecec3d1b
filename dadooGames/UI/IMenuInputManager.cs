using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// The input a menu reads: moving the selection up or down and activating the selected item.
    /// A null controller accepts any player.
    /// </summary>
    public interface IMenuInputManager
    {
        bool IsUp(PlayerIndex? controller);

        bool IsDown(PlayerIndex? controller);

        /// <summary>
        /// Whether the activate button was pressed; selector names the player who pressed it.
        /// </summary>
        bool IsActivate(PlayerIndex? controller, out PlayerIndex selector);
    }
}
