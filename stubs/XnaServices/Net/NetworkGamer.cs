// Stand-in for Microsoft.Xna.Framework.Net's gamers (XNA 3.1): NetworkGamer, LocalNetworkGamer and
// NetworkMachine, which MonoGame doesn't ship. Packets for a gamer of another machine go over the connection
// to that machine (see NetworkSession), so they are always delivered, in the order sent, whatever the options;
// they reach the receiving session at its Update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    [Flags]
    public enum SendDataOptions
    {
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder
    }

    /// <summary>
    /// A gamer as one machine's session sees it.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, string gamertag, byte id, bool isHost, NetworkMachine machine)
            : base(gamertag)
        {
            Session = session;
            Id = id;
            IsHost = isHost;
            Machine = machine;
        }

        /// <summary>
        /// The session that holds this gamer object.
        /// </summary>
        internal NetworkSession Session { get; private set; }

        public byte Id { get; private set; }

        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }

        /// <summary>
        /// True when the gamer plays on the host.
        /// </summary>
        public bool IsHost { get; private set; }

        public NetworkMachine Machine { get; private set; }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<(byte[] Data, NetworkGamer Sender)> inbox = new Queue<(byte[] Data, NetworkGamer Sender)>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer, byte id)
            : base(session, signedInGamer.Gamertag, id, session.IsHost, session.Machine)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable
        {
            get
            {
                lock (inbox)
                {
                    return inbox.Count > 0;
                }
            }
        }

        /// <summary>
        /// Puts the next packet into data, rewound, and returns its length.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            (byte[] Data, NetworkGamer Sender) packet;
            lock (inbox)
            {
                packet = inbox.Dequeue();
            }
            data.Load(packet.Data);
            sender = packet.Sender;
            return packet.Data.Length;
        }

        /// <summary>
        /// Sends the writer's packet to every gamer in the session, this one too, and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] packet = data.Take();
            foreach (NetworkGamer gamer in Session.LocalGamers)
            {
                Send(packet, gamer);
            }
            foreach (NetworkGamer gamer in Session.RemoteGamers)
            {
                Send(packet, gamer);
            }
        }

        /// <summary>
        /// Sends the writer's packet to one gamer and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            Send(data.Take(), recipient);
        }

        public void SendData(byte[] data, int offset, int count, SendDataOptions options, NetworkGamer recipient)
        {
            byte[] packet = new byte[count];
            Array.Copy(data, offset, packet, 0, count);
            Send(packet, recipient);
        }

        private void Send(byte[] packet, NetworkGamer recipient)
        {
            if (recipient.IsLocal)
            {
                Session.Deliver(recipient.Id, Id, packet);
            }
            else
            {
                recipient.Machine.SendData(Id, recipient.Id, packet);
            }
        }

        internal void Receive(byte[] packet, NetworkGamer sender)
        {
            lock (inbox)
            {
                inbox.Enqueue((packet, sender));
            }
        }
    }

    /// <summary>
    /// The machine a gamer plays on: this one, or one that a connection reaches. A joined machine reaches
    /// every other machine's gamers through its connection to the host.
    /// </summary>
    public sealed class NetworkMachine
    {
        private readonly NetworkSession session;
        private readonly TcpClient connection;

        internal NetworkMachine(NetworkSession session, TcpClient connection)
        {
            this.session = session;
            this.connection = connection;
            Gamers = new List<NetworkGamer>();
            if (connection != null)
            {
                connection.NoDelay = true;
                Input = new BinaryReader(connection.GetStream());
            }
        }

        /// <summary>
        /// The gamers a host let in from this machine.
        /// </summary>
        internal List<NetworkGamer> Gamers { get; private set; }

        /// <summary>
        /// What the machine sends.
        /// </summary>
        internal BinaryReader Input { get; private set; }

        /// <summary>
        /// Puts this machine's gamers out of the session: GamerLeft for the others, SessionEnded for it, at
        /// their next Update. The host puts out another machine by closing the connection to it.
        /// </summary>
        public void RemoveFromSession()
        {
            if (connection == null)
            {
                session.Leave(true);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Writes a message to the machine at once; a connection that has closed takes nothing.
        /// </summary>
        internal void Send(Action<BinaryWriter> write)
        {
            MemoryStream message = new MemoryStream();
            BinaryWriter output = new BinaryWriter(message);
            write(output);
            output.Flush();
            lock (this)
            {
                try
                {
                    connection.GetStream().Write(message.GetBuffer(), 0, (int)message.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // The reading thread sees the connection close.
                }
            }
        }

        internal void SendData(byte sender, byte recipient, byte[] packet)
        {
            Send(output =>
            {
                output.Write(NetworkSession.Data);
                output.Write(sender);
                output.Write(recipient);
                output.Write(packet.Length);
                output.Write(packet);
            });
        }

        internal void Close()
        {
            connection.Close();
        }
    }
}
