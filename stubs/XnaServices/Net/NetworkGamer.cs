// Stand-in for Microsoft.Xna.Framework.Net's gamers (XNA 3.1): NetworkGamer, LocalNetworkGamer and
// NetworkMachine, which MonoGame doesn't ship. Packets go between the views of an in-process session
// (see NetworkSession): always delivered, in the order sent, at the receiving view's Update.
using System;
using System.Collections.Generic;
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
    /// A gamer as one view of the session sees it.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, string gamertag, byte id, LocalNetworkGamer origin)
            : base(gamertag)
        {
            Session = session;
            Id = id;
            Origin = origin ?? (LocalNetworkGamer)this;
        }

        /// <summary>
        /// The view that holds this gamer object.
        /// </summary>
        internal NetworkSession Session { get; private set; }

        /// <summary>
        /// The same gamer as the view it plays on holds it.
        /// </summary>
        internal LocalNetworkGamer Origin { get; private set; }

        public byte Id { get; private set; }

        public bool IsLocal
        {
            get { return Origin == this; }
        }

        public bool IsHost
        {
            get { return Origin.Session.IsHost; }
        }

        public NetworkMachine Machine
        {
            get { return Origin.Session.Machine; }
        }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<(byte[] Data, NetworkGamer Sender)> inbox = new Queue<(byte[] Data, NetworkGamer Sender)>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer, byte id)
            : base(session, signedInGamer.Gamertag, id, null)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable
        {
            get
            {
                lock (NetworkSession.Sync)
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
            lock (NetworkSession.Sync)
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
            lock (NetworkSession.Sync)
            {
                foreach (NetworkGamer gamer in Session.LocalGamers)
                {
                    Send(packet, gamer);
                }
                foreach (NetworkGamer gamer in Session.RemoteGamers)
                {
                    Send(packet, gamer);
                }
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
            lock (NetworkSession.Sync)
            {
                recipient.Origin.Session.Deliver(recipient.Origin, Id, packet);
            }
        }

        internal void Receive(byte[] packet, NetworkGamer sender)
        {
            lock (NetworkSession.Sync)
            {
                inbox.Enqueue((packet, sender));
            }
        }
    }

    /// <summary>
    /// The machine, here one view of the session, that a gamer plays on.
    /// </summary>
    public sealed class NetworkMachine
    {
        private readonly NetworkSession session;

        internal NetworkMachine(NetworkSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Puts this machine's gamers out of the session: GamerLeft for the others, SessionEnded
        /// for it, at their next Update.
        /// </summary>
        public void RemoveFromSession()
        {
            session.Leave(true);
        }
    }
}
