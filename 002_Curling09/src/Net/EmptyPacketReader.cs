/*
 * Reads a packet type that carries no payload, so nothing is taken from the input.
 */
using Microsoft.Xna.Framework.Net;

namespace Curling09.Net
{
    public class EmptyPacketReader : PacketTypeReaderBase
    {
        #region PacketTypeReaderBase Members

        protected override void ReadInternal(PacketReader input)
        {
        }

        #endregion
    }
}
