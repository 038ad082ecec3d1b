/*
 * Extension helpers over teams, the match manager and vectors. The first entry of a team's Players
 * list is treated as its skip. The primary-player check compares that skip's local controller
 * index with the screen manager's primary player. AI opponents get default names from how many
 * already exist, and vectors convert to integer points.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Curling09.Data;
using dadooGames;

namespace Curling09
{
    public static class Extensions
    {
        public static Player GetSkip(this Team team)
        {
            if (team.Players.Count > 0)
                return team.Players[0];

            return null;
        }

        public static PlayerInfo GetSkipInfo(this Team team)
        {
            if (team.Players.Count > 0)
            {
                return team.Players[0].Tag as PlayerInfo;
            }
            return null;
        }

        public static string GetSkipName(this Team team)
        {
            if (team.Players.Count > 0)
                return team.Players[0].Name;

            return String.Empty;
        }

        public static bool IsPrimaryPlayer(this Team team)
        {
            bool result = false;
            PrimaryPlayer primaryPlayer = ScreenManager.Current.PrimaryPlayer;
            Player player = (team.Players.Count > 0 ? team.Players[0] : null);
            if (primaryPlayer != null && player != null)
            {
                // Skips whose Tag is not a LocalPlayerInfo leave the result false.
                LocalPlayerInfo local = player.Tag as LocalPlayerInfo;
                if (local != null)
                {
                    result = (local.PlayerIndex == primaryPlayer.PlayerIndex);
                }
            }
            return result;
        }

        public static string NextAIPlayerName(this MatchManagerBase manager)
        {
            // Picks the name from the count of existing AI players: 0 gives DefaultComputer1, 1 to
            // 3 give DefaultComputer2 to DefaultComputer4, and 4 or more fall back to
            // DefaultComputer1.
            switch (manager.GetPlayerCount(PlayerType.AI))
            {
                case 1:
                    return Resources.DefaultComputer2;
                case 2:
                    return Resources.DefaultComputer3;
                case 3:
                    return Resources.DefaultComputer4;
                default:
                    return Resources.DefaultComputer1;
            }
        }

        public static Microsoft.Xna.Framework.Point ToPoint(this Microsoft.Xna.Framework.Vector2 vector)
        {
            // The casts truncate toward zero, so (2.7, -1.5) becomes (2, -1).
            return new Microsoft.Xna.Framework.Point((int)vector.X, (int)vector.Y);
        }



    }
}
