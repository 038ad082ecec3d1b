/*
 * Base player record; each instance gets its own MatchEventCount at construction, and subtypes
 * state their player type.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09
{
    public abstract class PlayerInfo
    {
        public abstract PlayerType Type { get; }
        public MatchEventCount MatchEvents { get; private set; }

        public PlayerInfo()
        {
            MatchEvents = new MatchEventCount();
        }
    }
}
