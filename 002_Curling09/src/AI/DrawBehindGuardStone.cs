/*
 * Supplies DrawBehindTargetStone as the shot step for GuardStoneBase and accepts a stone as target
 * only when its X lies within X_CUTOFF either side of zero.
 */
using System;
using Microsoft.Xna.Framework;


namespace Curling09.AI
{
	public class DrawBehindGuardStone : GuardStoneBase
	{
		internal static float X_CUTOFF = Conversions.MetersToUnits(1.8288f) - 4.8f;


		ShotLookupStep action;
		protected override ShotLookupStep Action
		{
			get { return action; }
		}


		public DrawBehindGuardStone()
			: base()
		{
			action = new DrawBehindTargetStone();
		}


		protected override bool ValidateStoneAsTarget(StonePhysics stone)
		{
			// Strict test, so a stone exactly at X_CUTOFF is rejected.
			return Math.Abs(stone.Position.X) < X_CUTOFF;
		}
	}
}
