/*
 * Plugs a GuardTargetStone12Foot step into GuardCountingStoneBase, created once per instance and
 * returned by Action.
 */
using System;
using Microsoft.Xna.Framework;
using Curling09.Data;


namespace Curling09.AI
{
	public class GuardCountingStone12Foot : GuardCountingStoneBase
	{
		GuardStep action;

		protected override GuardStep Action
		{
			get { return action; }
		}


		public GuardCountingStone12Foot()
		{
			action = new GuardTargetStone12Foot();
		}
	}
}
