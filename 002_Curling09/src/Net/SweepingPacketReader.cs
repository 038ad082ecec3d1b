/*
 * Decodes a sweeping packet from the network into Data, reading a sequence number and then a
 * sweeping speed.
 */
using CurlingGameCommon;
using Curling09.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;


namespace Curling09.Net
{
	public class SweepingPacketReader : PacketTypeReaderBase
	{
		public Packet Data
		{
			get;
			private set;
		}

		public override bool AllowOverwrite
		{
			get
			{
				return true;
			}
		}

		protected override void ReadInternal(PacketReader input)
		{
			Packet data;

			data.Sequence = input.ReadInt32();
			// Clamped to 0..1 whatever the sender wrote, e.g. 1.7 becomes 1 and -0.2 becomes 0.
			data.SweepingSpeed = MathHelper.Clamp(input.ReadSingle(), 0, 1);

			this.Data = data;
		}

		public struct Packet
		{
			public int Sequence;
			public float SweepingSpeed;
		}
	}
}
