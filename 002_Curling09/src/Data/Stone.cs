/*
 * Represents one stone: its owning team and its number are fixed when it is created, while its
 * sequence can be changed afterwards.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09.Data
{
    public class Stone
    {
        private Team team;
        /// <summary>
        /// The stone owner's team
        /// </summary>
        public Team Team
        {
            get { return this.team; }
        }

        private int number;
        /// <summary>
        /// The stone sequence number on the sheet.
        /// </summary>
        public int Number
        {
            get { return this.number; }
        }

        private int sequence;

        /// <summary>
        /// The sequence starts at zero and is never checked here, so any value may be assigned.
        /// </summary>
        public int Sequence
        {
            get { return this.sequence; }
            set { this.sequence = value; }
        }

        /// <summary>
        /// The constructor is internal, so stones are created only inside this assembly. A null
        /// owner or a number below 1 is rejected.
        /// </summary>
        internal Stone(Team owner, int stoneNumber)
        {
            if (owner == null)
                throw new ArgumentNullException("owner", "Each stone requires an owning team");

            if (stoneNumber < 1)
                throw new ArgumentOutOfRangeException("stoneNumber", "Stone numbers start at 1");

            this.team = owner;
            this.number = stoneNumber;
        }
    }
}
