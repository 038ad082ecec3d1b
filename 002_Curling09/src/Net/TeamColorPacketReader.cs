/*
 * Decodes a team color packet: an Int32 team ID followed by three bytes for red, green and blue.
 * The decoded values are stored in Data, replacing the previous ones.
 */
using dadooGames;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09.Net
{
    public class TeamColorPacketReader : PacketTypeReaderBase
    {
        #region Fields

        public struct Packet
        {
            public int TeamID;
            public Color Color;
        }

        #endregion

        #region Properties

        public Packet Data { get; private set; }

        #endregion

        #region PacketTypeReaderBase Members

        protected override void ReadInternal(PacketReader input)
        {
            Packet p = new Packet();
            p.TeamID = input.ReadInt32();
            // C# evaluates arguments left to right, so the three bytes are read in red, green,
            // blue order.
            p.Color = new Color(input.ReadByte(), input.ReadByte(), input.ReadByte());
            Data = p;
        }

        #endregion
    }
}
