/*
 * Reads one shot's angle, hand and forces from a packet and keeps it as Data.
 */
using Microsoft.Xna.Framework.Net;
using Curling09.Data;

namespace Curling09.Net
{
	public class ShootPacketReader : PacketTypeReaderBase
	{
		public ShotInfo Data { get; private set; }

		protected override void ReadInternal(PacketReader input)
		{
			ShotInfo shotInfo = new ShotInfo();
			// The read order must match the order in which the sender wrote the fields.
			shotInfo.Angle = input.ReadSingle();
			shotInfo.Lefthanded = input.ReadBoolean();
			shotInfo.LinearForce = input.ReadSingle();
			shotInfo.RotationalForce = input.ReadSingle();

			Data = shotInfo;
		}
	}
}
