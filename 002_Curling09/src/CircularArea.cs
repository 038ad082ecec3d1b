using Microsoft.Xna.Framework;
namespace Curling09
{
	/// <summary>
	/// A basic circle
	/// </summary>
	public struct CircularArea : ICircularArea
	{
		/// <summary>
		/// Gets or sets the center
		/// </summary>
		public Vector2 Center { get; set; }

		/// <summary>
		/// Gets or sets the radius of the circle
		/// </summary>
		public float Radius { get; set; }
	}
}
