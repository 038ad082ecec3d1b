/*
 * Valid only when TargetPosition is already set, because DetermineTarget throws instead of finding
 * a target.
 */
using System;
using Microsoft.Xna.Framework;


namespace Curling09.AI
{
	public class TakeoutTarget : TakeoutStep
	{
		public override bool Validate() 
		{ 
			return TargetPosition.HasValue && base.Validate(); 
		}

		protected override void DetermineTarget(out Vector2 position) 
		{ 
			throw new InvalidOperationException(); 
		}
	}
}
