using Microsoft.Xna.Framework.Net;
using System.IO;

namespace Curling09.Net
{
    /// <summary>
    /// Represents an object for handling outgoing network packets.
    /// </summary>
    public class NetworkWriter
    {
        private NetworkSession session;
        private byte[] buffer;


        /// <summary>
        /// Gets the packet writer that can be used to send information.
        /// </summary>
        public PacketWriter Output { get; protected set; }


        /// <summary>
        /// Gets/sets whether to ignore sending information to the local gamer.
        /// </summary>
        public bool IgnoreLocal { get; set; }


        /// <summary>
        /// Gets the local gamer that will send packets.
        /// </summary>
        protected LocalNetworkGamer Sender
        {
            get { return session.LocalGamers[0]; }
        }


        /// <summary>
        /// Initializes a new instance of the NetworkWriter class.
        /// </summary>
        /// <param name="networkSession">The session to send packets to.</param>
        public NetworkWriter(NetworkSession networkSession)
        {
            session = networkSession;
            // Largest packet the remote-only path can send; a bigger Output throws.
            buffer = new byte[1024];
            Output = new PacketWriter();
        }


        /// <summary>
        /// Sends the current packet using the specified options.
        /// </summary>
        /// <param name="options">The options to use when sending the packet.</param>
        public void Write(SendDataOptions options)
        {
            // Nothing is sent when Output is empty.
            if (Output.Length > 0)
            {
                LocalNetworkGamer sender = Sender;
                if (IgnoreLocal == true)
                {                    
                    //  There is a shorter way to do this, but it seems that sending network data
                    //  to a LocalNetworkGamer is treated very inefficiently and sometimes causes a performance
                    //  drop in other parts of the game.
                    int size = Output.Length;

                    if (buffer.Length < size) throw new InvalidDataException("Too much outgoing network data");
                    // Output's bytes are copied out by hand and sent to each remote gamer, so
                    // local gamers never receive them.
                    MemoryStream stream = Output.BaseStream as MemoryStream;
                    stream.Position = 0;
                    stream.Read(buffer, 0, size);                    
                    
                    for (int i = 0; i < session.RemoteGamers.Count; i++)
                    {
                        sender.SendData(buffer, 0, size, options, session.RemoteGamers[i]);
                    }

                    // Output is cleared by hand here, because this path never passes the writer to
                    // SendData.
                    stream.Position = 0;
                    stream.SetLength(0);
                }
                else
                {
                    sender.SendData(Output, options);
                }                
            }
        }


        /// <summary>
        /// Sends the current packet to the specified network gamer using the specified options.
        /// </summary>
        /// <param name="recipient">The gamer to send the packet to.</param>
        /// <param name="options">The options to use when sending the packet.</param>
        public void Write(NetworkGamer recipient, SendDataOptions options)
        {
            if (Output.Length > 0)
            {
                // With IgnoreLocal set, packets addressed to a local gamer are silently dropped,
                // and Output is cleared by hand, as SendData would have cleared it.
                if ((IgnoreLocal == false) || (recipient.IsLocal == false))
                {
                    Sender.SendData(Output, options, recipient);
                }
                else
                {
                    Output.BaseStream.SetLength(0);
                }
            }
        }        
    }
}
