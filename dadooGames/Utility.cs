using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace dadooGames
{
    public static class Utility
    {
        /// <summary>
        /// True when the full game can be bought for this player: the game runs as a trial and the
        /// player's signed-in gamer is on LIVE with the privilege to purchase content.
        /// </summary>
        public static bool CanPurchaseContent(PlayerIndex player)
        {
            if (!Guide.IsTrialMode)
                return false;
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            return gamer != null && gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent;
        }
    }
}
