/*
 * Reads an aim vector sent as two half-precision floats packed into one 32-bit value.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using dadooGames;


namespace Curling09.Net
{
	public class AimPacketReader : PacketTypeReaderBase
	{
		public Vector2 Data { get; private set; }

		public override bool AllowOverwrite { get { return true; } }


		protected override void ReadInternal(PacketReader input)
		{
			HalfVector2 compressed = new HalfVector2();
			compressed.PackedValue = input.ReadUInt32();

			// Half precision keeps only about three significant digits, so Data approximates the
			// vector that was sent.
			Data = compressed.ToVector2();
		}
	}
}
