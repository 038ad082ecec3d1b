/*
 * Parses a match-start message into a list of team IDs, laid out as one 32-bit count followed by
 * that many 32-bit IDs. Clear empties the list, and ReadInternal appends to it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;

namespace Curling09.Net
{
    public class MatchStartPacketReader : PacketTypeReaderBase
    {
        #region Properties

        public struct Packet
        {
            public int TeamID;
        }

        public List<Packet> Data { get; private set; }

        #endregion

        public MatchStartPacketReader()
            : base()
        {
            this.Data = new List<Packet>();
        }

        protected override void Clear()
        {
            this.Data.Clear();
        }

        protected override void ReadInternal(PacketReader input)
        {
            int count = input.ReadInt32();
            Packet packet;

            long remaining = (long)input.Length - input.Position;
            // A negative count, or one larger than the number of whole 4-byte values left, stops
            // reading with nothing added; for example, 10 remaining bytes allow at most 2 IDs.
            if (count < 0 || count > remaining / sizeof(int))
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                packet = new Packet();
                packet.TeamID = input.ReadInt32();

                this.Data.Add(packet);
            }
        }
    }
}
