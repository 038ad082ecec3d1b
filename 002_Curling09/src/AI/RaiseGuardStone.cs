/*
 * Narrows GuardStoneBase to own guards only, and RaiseGuardStone pairs that with a BumpTarget shot
 * step.
 */
using System;
using dadooGames;
using Microsoft.Xna.Framework;


namespace Curling09.AI
{
	public abstract class OwnGuardStoneBase : GuardStoneBase
	{
		public OwnGuardStoneBase()
			: base()
		{
			// These flags are set after base() runs, so they override whatever the base
			// constructor chose.
			OpponentGuardsOnly = false;
			OwnGuardsOnly = true;
		}
	}


	public class RaiseGuardStone : OwnGuardStoneBase
	{
		ShotLookupStep action;

		protected override ShotLookupStep Action
		{
			get { return action; }
		}


		public RaiseGuardStone()
			: base()
		{
			action = new BumpTarget();
		}
	}
}
