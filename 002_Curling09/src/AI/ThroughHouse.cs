/*
 * Tries a series of target points a fixed 1.8288 meters past the button, passing each in turn to a
 * hit-and-stick shot lookup until one succeeds. Validate builds the target list once and caches
 * it, so the sheet is measured only on the first call. Validate must run before PerformAction,
 * which reads the list without a null check.
 */
using System;
using dadooGames.AI;
using Microsoft.Xna.Framework;
using Curling09.Data;
using System.Collections.Generic;

namespace Curling09.AI
{
    public class ThroughHouse : StepBase
    {
        protected virtual ShotLookupStep Action { get; set; }

        private List<Vector2> positions;

        public ThroughHouse()
        {
            this.Action = new HitAndStickTarget();
        }

        public override bool Validate()
        {
            if (this.positions == null)
            {
                this.positions = new List<Vector2>();

                var position = new Vector2();
                position.Y = AIUtilities.CurrentDecision.Manager.Button.Y + Conversions.MetersToUnits(1.8288f);
                positions.Add(position);

                var halfSheetWidth = Conversions.MetersToUnits(AIUtilities.CurrentDecision.Manager.Sheet.Dimensions.HalfWidth);

                // This is the number of 4.8-unit steps that fit in half the sheet. For example, a
                // half width of 36 units gives max 7, so i runs from 1 to 6 and adds 12 side
                // targets to the centre one, 13 in all.
                var max = (int)Math.Floor(halfSheetWidth / 4.8f);

                for (int i = 1; i < max; ++i)
                {
                    position.X = 4.8f * i;
                    // Vector2 is a struct, so each Add stores a copy, and one variable can be
                    // reused. X is reassigned on every pass, so the sign flip below never carries
                    // over.
                    positions.Add(position);

                    position.X = -position.X;
                    positions.Add(position);
                }
            }
            return true;
        }

        public override bool PerformAction()
        {
            // Targets are tried in list order: the centre first, then each pair at plus and minus
            // X, moving outward.
            for (int i = 0; i < positions.Count; ++i)
            {
                this.Action.TargetPosition = this.positions[i];

                if (this.Action.PerformAction())
                   return true;
            }

            return false;
        }
    }
}
