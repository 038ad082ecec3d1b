/*
 * Reads angle, handedness, linear force and rotational force, in that order. Values pass through
 * the setters, so the angle is clamped and the linear force made non-negative.
 */
using Microsoft.Xna.Framework.Content;


namespace Curling09.Data
{
	public class ShotInfoReader : ContentTypeReader<ShotInfo>
	{
		protected override ShotInfo Read(ContentReader input, ShotInfo existingInstance)
		{
			//ignore existing instance!

			ShotInfo shotInfo = new ShotInfo();

			shotInfo.Angle = input.ReadSingle();
			shotInfo.Lefthanded = input.ReadBoolean();
			shotInfo.LinearForce = input.ReadSingle();
			shotInfo.RotationalForce = input.ReadSingle();

			return shotInfo;
		}
	}
}
