using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// The four-way input that lists and tables navigate with. A null controller accepts any player.
    /// </summary>
    public interface IDirectionInputManager
    {
        bool IsUp(PlayerIndex? controller);

        bool IsDown(PlayerIndex? controller);

        bool IsLeft(PlayerIndex? controller);

        bool IsRight(PlayerIndex? controller);
    }
}
