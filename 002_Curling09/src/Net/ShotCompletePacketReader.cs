/*
 * Two packet readers: one takes a single Int32, the other a counted list of sequence numbers,
 * positions and rotations.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;

namespace Curling09.Net
{
    public class SyncPacketReader : PacketTypeReaderBase
    {
        public int Data { get; private set; }

        protected override void ReadInternal(PacketReader input)
        {
            Data = input.ReadInt32();
        }
    }

    public class ShotCompletePacketReader : PacketTypeReaderBase
    {
        public struct Packet
        {
            public int Sequence;
            public Vector2 Position;
            public float Rotation;
        }

        public ShotCompletePacketReader()
        {
            Data = new List<Packet>();
        }

        public List<Packet> Data { get; private set; }

        /// <summary>
        /// Emptied on every Read, so each packet's list replaces the previous one instead of being
        /// appended to it.
        /// </summary>
        protected override void Clear()
        {
            Data.Clear();
        }

        protected override void ReadInternal(PacketReader input)
        {
            Packet packet;
            // The payload is an Int32 count, then for each entry an Int32 sequence, a Vector2
            // position and a Single rotation. A count of zero or less yields an empty list.
            for (int i = 0, count = input.ReadInt32(); i < count; i++)
            {
                packet = new Packet();
                packet.Sequence = input.ReadInt32();
                packet.Position = input.ReadVector2();
                packet.Rotation = input.ReadSingle();
                Data.Add(packet);
            }
        }
    }
}
