/*
 * Pairs a sheet position with a distance; None uses SheetPosition.None and a NaN distance.
 */
using Microsoft.Xna.Framework;

namespace Curling09.Data
{
	public struct SheetPositionInfo
	{
		public SheetPosition Value;
		public float Distance;

		public static SheetPositionInfo None
		{
			get { return new SheetPositionInfo { Value = SheetPosition.None, Distance = float.NaN }; }
		}
	}
}
