/*
 * Decodes a new team's payload from a network packet into a Packet struct exposed as Data, reading
 * a 32-bit team ID, three colour bytes, an active flag and a gamer byte ID in that fixed order,
 * which the sender must match; each read replaces Data whole.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace Curling09.Net
{
    public class TeamNewPacketReader : PacketTypeReaderBase
    {
        public struct Packet
        {
            public int TeamID;
            public Color Color;
            public bool Active;
            public byte NetworkGamerID;
        }

        public TeamNewPacketReader.Packet Data { get; private set; }

        protected override void ReadInternal(PacketReader input)
        {
            TeamNewPacketReader.Packet p = new TeamNewPacketReader.Packet();
            p.TeamID = input.ReadInt32();
            // C# evaluates arguments left to right, so the three bytes are taken as red, green,
            // blue; this constructor makes the colour fully opaque.
            p.Color = new Color(input.ReadByte(), input.ReadByte(), input.ReadByte());
            p.Active = input.ReadBoolean();
            p.NetworkGamerID = input.ReadByte();
            Data = p;
        }
    }
}
