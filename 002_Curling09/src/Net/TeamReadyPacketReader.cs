/*
 * Reads a team-ready packet made of an Int32 count followed by that many Int32 values, adding them
 * to Data. Clear empties the list between reads.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Net;

namespace Curling09.Net
{
    public class TeamReadyPacketReader : PacketTypeReaderBase
    {
        #region Properties

        public List<int> Data { get; private set; }

        #endregion

        public TeamReadyPacketReader()
        {
            this.Data = new List<int>();
        }

        protected override void Clear()
        {
            this.Data.Clear();
        }

        protected override void ReadInternal(PacketReader input)
        {
            int count = input.ReadInt32();

            int remaining = input.Length - input.Position;
            // Rejects negative counts and counts the unread bytes cannot hold; for example, 12
            // bytes left allow at most 3 values.
            if (count < 0 || count > remaining / sizeof(int))
            {
                throw new EndOfStreamException();
            }

            for (int i = 0; i < count; i++)
            {
                this.Data.Add(input.ReadInt32());
            }
        }
    }
}
