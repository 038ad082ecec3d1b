using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09.Data
{
    /// <summary>
    /// Defines a curling team
    /// </summary>
    public class Team
    {
        #region Members

        /// <summary>
        /// Both lists are created in the constructor and are never reassigned, so callers can hold
        /// on to the returned references.
        /// </summary>
        private List<Player> players = null;
        private List<Stone> stones = null;
        private Color color;

        #endregion

        /// <summary>
        /// Gets or sets the team ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets a list of the players on the team
        /// </summary>
        public List<Player> Players { get { return players; } }

        /// <summary>
        /// Gets a list of the stones assigned to the team
        /// </summary>
        public List<Stone> Stones { get { return stones; } }

        /// <summary>
        /// Gets or sets the team color
        /// </summary>
        public Color Color { get { return color; } set { color = value; } }

        /// <summary>
        /// Gets or sets whether the team is active
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="teamColor">The color of the team</param>
        public Team(Color teamColor)
        {
            color = teamColor;
            players = new List<Player>();
            stones = new List<Stone>();
            Active = true;
        }

        /// <summary>
        /// Adds a player to the team
        /// </summary>
        /// <param name="player">The player to add</param>
        public void AddPlayer(Player player)
        {
            // Null and duplicate players are ignored, so a player is on the team at most once.
            if (player != null && !players.Contains(player))
                players.Add(player);
        }

        /// <summary>
        /// Null players and players not on the team are ignored.
        /// </summary>
        public void RemovePlayer(Player player)
        {
            if (player != null && players.Contains(player))
                players.Remove(player);
        }

        /// <summary>
        /// Gets the requested stone for the team. Stone numbers start at 1, in the order the stones were added.
        /// </summary>
        /// <param name="player">The player receiving the stone</param>
        public Stone GetStone(int stoneNumber, out Player player)
        {
            // The player check comes before the stone check, so a team with no players fails this
            // way even when the stone number is also invalid.
            if (players.Count == 0)
                throw new InvalidOperationException("Team contains no players");
            if (stoneNumber < 1 || stoneNumber > stones.Count)
                throw new InvalidOperationException("Team does not contain the stone requested");

            // The stone number has no effect on which player is returned: the first player is
            // always the one given.
            player = players[0];

            return stones[stoneNumber - 1];
        }

        /// <summary>
        /// Stone numbers are assigned 1, 2, 3 in the order stones are added, which matches the
        /// 1-based lookup in GetStone.
        /// </summary>
        internal void AddStone(int sequence)
        {
            Stone stone = new Stone(this, stones.Count + 1);
            stone.Sequence = sequence;
            stones.Add(stone);
        }

    }
}
