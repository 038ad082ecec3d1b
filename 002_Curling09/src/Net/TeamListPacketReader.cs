/*
 * Parses a team list from a network packet into plain records, one per team. Data is only appended
 * to here, so it keeps entries from earlier reads until Clear empties it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09.Net
{
    public class TeamListPacketReader : PacketTypeReaderBase
    {
        public struct Packet
        {
            public int TeamID;
            public Color Color;
            public bool Active;
            public byte NetworkGamerID;
        }

        public List<Packet> Data { get; private set; }

        public TeamListPacketReader()
        {
            this.Data = new List<Packet>();
        }

        protected override void Clear()
        {
            this.Data.Clear();
        }

        protected override void ReadInternal(PacketReader input)
        {
            // Layout: an Int32 count, then for each team an Int32 id, three colour bytes, a
            // Boolean active flag and one gamer id byte. A count of zero or less reads nothing
            // more.
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Packet p = new Packet();
                p.TeamID = input.ReadInt32();
                // C# evaluates arguments left to right, so the bytes are taken as red, green and
                // blue in stream order.
                p.Color = new Color(input.ReadByte(), input.ReadByte(), input.ReadByte());
                p.Active = input.ReadBoolean();
                p.NetworkGamerID = input.ReadByte();

                this.Data.Add(p);
            }
        }
    }
}
