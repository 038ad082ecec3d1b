/*
 * Two concrete counting-stone guards, each keeping a single GuardStep, tight or normal, that the
 * base reuses for every stone it tests.
 */
using System;

namespace Curling09.AI
{
    public class GuardCountingStoneTight : GuardCountingStoneBase
    {
        private GuardStep action = new GuardTargetStoneTight();
        protected override GuardStep Action
        {
            get { return action; }
        }
    }

    public class GuardCountingStoneNormal : GuardCountingStoneBase
    {
        private GuardStep action = new GuardTargetStoneNormal();
        protected override GuardStep Action
        {
            get { return action; }
        }
    }
}
