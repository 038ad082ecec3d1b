/*
 * Decodes a packet whose payload is a single Int32, kept in Data until the next read.
 */
using Microsoft.Xna.Framework.Net;

namespace Curling09.Net
{
    public class TeamInactivePacketReader : PacketTypeReaderBase
    {
        #region Properties

        public int Data { get; private set; }

        #endregion

        #region PacketTypeReaderBase Members

        protected override void ReadInternal(PacketReader input)
        {
            Data = input.ReadInt32();
        }

        #endregion
    }
}
