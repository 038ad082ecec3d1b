/*
 * Circular target whose Position and Extent serve as the center and the radius when it is seen as
 * an ICircularArea.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Curling09
{
	public class ShotTarget : ICircularArea
	{
		private float extent;

		Vector2 ICircularArea.Center
		{
			get { return this.Position; }
		}

		float ICircularArea.Radius
		{
			get { return this.extent; }
		}

		public Vector2 Position { get; set; }

		public float Extent
		{
			get { return extent; }
			// Negative values become 0, so -3 is stored as 0.
			set { extent = Math.Max(0, value); }
		}

		public ContainmentType Contains(ICircularArea target, out float distance)
		{
			return Utilities.Contains(this, target, out distance);
		}
	}
}
