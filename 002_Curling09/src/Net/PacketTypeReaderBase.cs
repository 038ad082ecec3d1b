/*
 * Base for typed network packet readers. Read resets the reader's state and records the sender and
 * the receiving local gamer. It then lets the subclass parse the payload, flags HasData and raises
 * DataAvailable.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace Curling09.Net
{
    public abstract class PacketTypeReaderBase
    {
        public event EventHandler DataAvailable;
        public bool HasData { get; set; }

        public virtual bool AllowOverwrite { get { return false; } }

        public NetworkGamer Sender { get; protected set; }
        public LocalNetworkGamer Reciever { get; protected set; }
        protected virtual void Clear() { }

        public void Read(PacketReader input, NetworkGamer sender, LocalNetworkGamer reciever)
        {
            // generic clear method
            Clear();

            Sender = sender;
            Reciever = reciever;

            ReadInternal(input);

            // Handlers run only after HasData is set and Sender, Reciever and the payload are
            // filled in.
            HasData = true;
            if (DataAvailable != null) DataAvailable(this, EventArgs.Empty);
        }

        protected abstract void ReadInternal(PacketReader input);
    }
}
