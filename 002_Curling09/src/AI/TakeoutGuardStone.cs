/*
 * Shot behavior that takes out an opponent's guard stone, using a TakeoutTarget lookup step. It
 * declines while the free guard rule applies and otherwise defers to the base class's validation.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;

namespace Curling09.AI
{
    /// <summary>
    /// Behavior that involves removing an opponent's guard stone.
    /// </summary>
    public class TakeoutGuardStone : OpponentGuardStoneBase
    {
        private ShotLookupStep action;

        protected override ShotLookupStep Action { get { return this.action; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public TakeoutGuardStone()
            : base()
        {
            this.action = new TakeoutTarget();
        }
        public override bool Validate()
        {
            if (AIUtilities.CurrentDecision.FreeGuardRuleApplies)
                return false;
            return base.Validate();

        }
    }
}
