/*
 * Posts a lobby message when a remote gamer joins or leaves the network session and ignores local
 * gamers. The join sound plays only on a networked host.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    internal partial class LobbyScreen
    {
        private void NetworkSession_GamerJoined(object sender, Microsoft.Xna.Framework.Net.GamerJoinedEventArgs e)
        {
            if (!e.Gamer.IsLocal)
            {
                AddMessage(string.Format(Resources.Lobby_NetworkPlayerJoinedFormat, e.Gamer.Gamertag));
                if (!isLocal && isHost)
                {
                    joinSoundEffect.Play();
                }
            }
        }

        private void NetworkSession_GamerLeft(object sender, Microsoft.Xna.Framework.Net.GamerLeftEventArgs e)
        {
            if (!e.Gamer.IsLocal)
            {
                AddMessage(string.Format(Resources.Lobby_NetworkPlayerLeftFormat, e.Gamer.Gamertag));
            }
        }
    }
}
