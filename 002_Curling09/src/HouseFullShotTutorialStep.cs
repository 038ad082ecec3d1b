/*
 * A tutorial step that reports whether the shot's stone ended outside the house, and notifies
 * listeners before it resets.
 */
using System;
using Microsoft.Xna.Framework;
using dadooGames;

using Curling09;
using Curling09.AI;
using Curling09.Data;


namespace Curling09
{
	public class HouseFullShotTutorialStep : FullShotTutorialStep
	{
		public event EventHandler Resetting;


		protected override bool OnShotCompleted(EventArgs<Shot> args)
		{
			// If the shot did not finish in the house.
			StonePhysics stone = MatchManager.Physics[args.Target.Stone.Sequence];
			float distance;
			ContainmentType containment = Utilities.Contains(MatchManager.HouseArea, stone, out distance);
			// True only when the stone lies wholly outside HouseArea; a stone touching the house
			// counts as in it.
			return containment == ContainmentType.Disjoint;
		}


		public override void Reset()
		{
			// Resetting fires before base.Reset, so handlers see the step's state before it is
			// reset.
			if (Resetting != null)
			{
				Resetting(this, EventArgs.Empty);
			}

			base.Reset();
		}
	}
}
