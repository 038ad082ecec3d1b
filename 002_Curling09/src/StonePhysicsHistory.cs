/*
 * Records a stone's position, rotation and sheet position info for one moment. It exposes that
 * record as a circle centred on Position with the fixed StonePhysics.RADIUS, so it can take part
 * in circular-area checks.
 */
using CurlingGameCommon;
using Curling09.Data;
using Microsoft.Xna.Framework;


namespace Curling09
{
	public class StonePhysicsHistory : ICircularArea
	{
		public Vector2 Position
		{
			get;
			set;
		}

		public float Rotation
		{
			get;
			set;
		}

		public Stone Stone
		{
			get;
			private set;
		}

		public SheetPositionInfo PositionInfo
		{
			get;
			set;
		}

		public StonePhysicsHistory(Stone stone)
		{
			Stone = stone;
		}

		#region ICircularArea

		// stone always has same radius
		Vector2 ICircularArea.Center
		{
			get
			{
				return Position;
			}
		}

		float ICircularArea.Radius
		{
			get
			{
				return StonePhysics.RADIUS;
			}
		}
		#endregion
	}
}
