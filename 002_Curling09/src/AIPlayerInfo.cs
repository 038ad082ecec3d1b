/*
 * Describes a computer-controlled player: it holds a required, non-null agent and always reports
 * its player type as AI.
 */
using System;
using Curling09.AI;

namespace Curling09
{
    public class AIPlayerInfo : PlayerInfo
    {
        public CurlingAgentBase Agent { get; private set; }

        public AIPlayerInfo(CurlingAgentBase agent)
        {
            if (agent == null)
                throw new ArgumentNullException("agent");

            this.Agent = agent;
        }

        public override PlayerType Type
        {
            get { return PlayerType.AI; }
        }
    }
}
