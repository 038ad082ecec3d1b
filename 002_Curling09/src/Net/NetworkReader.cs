using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Net;

namespace Curling09.Net
{
    /// <summary>
    /// Represents an object for reading packets and executing actions
    /// based on those packets.
    /// </summary>
    public class NetworkReader
    {
        private NetworkSession session;
        private PacketReader packetReader;
        private Dictionary<byte, PacketTypeReader> readerMap;


        /// <summary>
        /// Gets/sets whether to ignore the local gamer while reading.
        /// </summary>
        public bool IgnoreLocal { get; set; }


        /// <summary>
        /// Initializes a new instance of the NetworkReader class.
        /// </summary>
        /// <param name="networkSession">The session to read from.</param>
        public NetworkReader(NetworkSession networkSession)
        {
            session = networkSession;
            packetReader = new PacketReader();
            readerMap = new Dictionary<byte, PacketTypeReader>();
        }


        /// <summary>
        /// Adds a reader method for the specified type.
        /// </summary>
        /// <param name="type">The type that the reader handles.</param>
        /// <param name="reader">The method to execute when packets of the specified type are read.</param>
        public void Add(PacketType type, PacketTypeReader reader)
        {
            // Adding a type again replaces its earlier reader.
            readerMap[(byte)type] = reader;
        }


        /// <summary>
        /// Reads packets from all local gamers and executes the appropriate actions.
        /// </summary>
        public void Read()
        {
            NetworkGamer sender;
            byte type;
            
            foreach (LocalNetworkGamer gamer in session.LocalGamers)
            {
                // The whole queue is drained for each local gamer on every call.
                while (gamer.IsDataAvailable)
                {
                    gamer.ReceiveData(packetReader, out sender);
                    // Packets a gamer sent to itself are skipped, and so are packets whose
                    // sender has left the session (it comes back null).
                    if (sender != null && gamer.Id != sender.Id)
                    {
                        // The packet is skipped without reading its type byte. The next
                        // ReceiveData refills the reader, so the remaining bytes are not read.
                        if ((IgnoreLocal) && (sender.IsLocal)) continue;

                        type = packetReader.ReadByte();
                        // Packets of an unregistered type are dropped. Any bytes after the type
                        // byte are left unread.
                        if (readerMap.ContainsKey(type))
                        {
                            readerMap[type](packetReader, sender, gamer);
                        }
                    }
                }
            }
        }
    }
}
