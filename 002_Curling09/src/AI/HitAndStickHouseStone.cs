/*
 * An opponent-house-stone step whose shot is one reused HitAndStickTarget lookup.
 */
using System;

namespace Curling09.AI
{
    public class HitAndStickHouseStone : OpponentHouseStoneBase
    {
        private HitAndStickTarget action = new HitAndStickTarget();
        protected override ShotLookupStep Action
        {
            get { return action; }
        }
    }
}
