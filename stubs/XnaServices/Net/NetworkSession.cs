// Stand-in for Microsoft.Xna.Framework.Net.NetworkSession (XNA 3.1), which MonoGame doesn't ship.
// SystemLink sessions go between game processes over TCP, to the one address XNA_SYSTEM_LINK_ADDRESS names
// (an IP address, with or without a port; by default the loopback address, port 3074): a host listens there
// while its session takes joins, a search asks it what it holds, and each machine that joins keeps one
// connection to it, through which the host passes on what the machines send each other. Local sessions stay
// in this process and can't be found. LIVE session types fail with NetworkNotAvailableException, as XNA does
// offline. Events and arrived packets reach a session at its Update, on the thread that calls it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        /// <summary>
        /// The environment variable that names the address of System Link sessions.
        /// </summary>
        private const string AddressVariable = "XNA_SYSTEM_LINK_ADDRESS";

        private const int DefaultPort = 3074;

        // What a machine sends: one of these bytes, then its fields.
        internal const byte Find = 1, Join = 2, Joined = 3, Left = 4, Started = 5, Data = 6;

        private readonly object sync = new object();
        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        private readonly ActionQueue arrivals = new ActionQueue();
        private bool ended;
        private NetworkSessionState state = NetworkSessionState.Lobby;

        /// <summary>
        /// The host: the machines that joined it. A joined machine: the host.
        /// </summary>
        private readonly List<NetworkMachine> machines = new List<NetworkMachine>();

        // Kept by the host for the whole session.
        private TcpListener listener;
        private NetworkSessionProperties properties;
        private int maxGamers;
        private byte nextId;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        private NetworkSession(NetworkSessionType type, bool isHost)
        {
            SessionType = type;
            IsHost = isHost;
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            RemoteGamers = new GamerCollection<NetworkGamer>(remoteGamers);
            Machine = new NetworkMachine(this, null);
        }

        public NetworkSessionType SessionType { get; private set; }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }

        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }

        public bool IsHost { get; private set; }

        public bool IsDisposed { get; private set; }

        public NetworkSessionState SessionState
        {
            get { return ended ? NetworkSessionState.Ended : state; }
        }

        /// <summary>
        /// This machine.
        /// </summary>
        internal NetworkMachine Machine { get; private set; }

        /// <summary>
        /// Creates a session that this machine hosts; a SystemLink host listens at the System Link address.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                               int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties,
                                               AsyncCallback callback, object asyncState)
        {
            return GamerServicesComponent.Begin(() =>
            {
                CheckAvailable(sessionType);
                NetworkSession session = new NetworkSession(sessionType, true);
                session.properties = sessionProperties ?? new NetworkSessionProperties();
                session.maxGamers = maxGamers;
                foreach (SignedInGamer gamer in localGamers)
                {
                    session.arrivals.Add(session.Enter(new LocalNetworkGamer(session, gamer, session.nextId++)));
                }
                if (sessionType == NetworkSessionType.SystemLink)
                {
                    try
                    {
                        session.listener = new TcpListener(Address());
                        session.listener.Start();
                    }
                    catch (SocketException e)
                    {
                        throw new NetworkException(e.Message);
                    }
                    new Thread(session.Accept) { IsBackground = true }.Start();
                }
                return session;
            }, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return GamerServicesComponent.End<NetworkSession>(result);
        }

        /// <summary>
        /// Asks the System Link address for its session: listed when it is of that type, in the lobby with a
        /// free place, and its properties match every property set in searchProperties.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                             NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return GamerServicesComponent.Begin(() =>
            {
                CheckAvailable(sessionType);
                List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
                IPEndPoint address = Address();
                TcpClient connection = sessionType == NetworkSessionType.SystemLink ? Connect(address) : null;
                if (connection != null)
                {
                    using (connection)
                    {
                        Stopwatch roundtrip = Stopwatch.StartNew();
                        connection.GetStream().WriteByte(Find);
                        BinaryReader input = new BinaryReader(connection.GetStream());
                        NetworkSessionType type = (NetworkSessionType)input.ReadInt32();
                        NetworkSessionState state = (NetworkSessionState)input.ReadInt32();
                        string hostGamertag = input.ReadString();
                        int gamerCount = input.ReadInt32();
                        int maxGamers = input.ReadInt32();
                        NetworkSessionProperties properties = NetworkSessionProperties.Read(input);
                        if (type == sessionType && state == NetworkSessionState.Lobby && gamerCount < maxGamers
                            && properties.Matches(searchProperties))
                        {
                            found.Add(new AvailableNetworkSession(address, hostGamertag, gamerCount, properties,
                                                                  localGamers.ToList(), roundtrip.Elapsed));
                        }
                    }
                }
                return new AvailableNetworkSessionCollection(found);
            }, callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return GamerServicesComponent.End<AvailableNetworkSessionCollection>(result);
        }

        /// <summary>
        /// Joins the session with the local gamers that found it.
        /// </summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return GamerServicesComponent.Begin(() =>
            {
                TcpClient connection = Connect(availableSession.Address);
                if (connection == null)
                {
                    throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
                }
                NetworkSession session = new NetworkSession(NetworkSessionType.SystemLink, false);
                NetworkMachine host = new NetworkMachine(session, connection);
                host.Send(output =>
                {
                    output.Write(Join);
                    output.Write(availableSession.LocalGamers.Count);
                    foreach (SignedInGamer gamer in availableSession.LocalGamers)
                    {
                        output.Write(gamer.Gamertag);
                    }
                });
                int error = host.Input.ReadInt32();
                if (error >= 0)
                {
                    host.Close();
                    throw new NetworkSessionJoinException((NetworkSessionJoinError)error);
                }
                for (int count = host.Input.ReadInt32(); count > 0; count--)
                {
                    byte id = host.Input.ReadByte();
                    string gamertag = host.Input.ReadString();
                    session.arrivals.Add(session.Enter(new NetworkGamer(session, gamertag, id, host.Input.ReadBoolean(), host)));
                }
                foreach (SignedInGamer gamer in availableSession.LocalGamers)
                {
                    session.arrivals.Add(session.Enter(new LocalNetworkGamer(session, gamer, host.Input.ReadByte())));
                }
                session.machines.Add(host);
                new Thread(() => session.Read(host)) { IsBackground = true }.Start();
                return session;
            }, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return GamerServicesComponent.End<NetworkSession>(result);
        }

        /// <summary>
        /// Raises the events and hands out the packets that arrived since the last call.
        /// </summary>
        public void Update()
        {
            arrivals.RunAll();
        }

        /// <summary>
        /// Moves the session from the lobby into play, for every machine; only the host calls it. The
        /// session takes no more joins, so the host stops listening.
        /// </summary>
        public void StartGame()
        {
            lock (sync)
            {
                state = NetworkSessionState.Playing;
                if (listener != null)
                {
                    listener.Stop();
                }
                foreach (NetworkMachine machine in machines)
                {
                    machine.Send(output => output.Write(Started));
                }
            }
        }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            return localGamers.Concat(remoteGamers).FirstOrDefault(g => g.Id == gamerId);
        }

        /// <summary>
        /// Leaves the session and closes its connections. The others see this machine's gamers leave;
        /// when the host leaves, the session ends for everyone.
        /// </summary>
        public void Dispose()
        {
            Leave(false);
            IsDisposed = true;
        }

        /// <summary>
        /// The address of System Link sessions, from XNA_SYSTEM_LINK_ADDRESS.
        /// </summary>
        private static IPEndPoint Address()
        {
            string setting = Environment.GetEnvironmentVariable(AddressVariable);
            IPEndPoint address = string.IsNullOrEmpty(setting) ? new IPEndPoint(IPAddress.Loopback, 0) : IPEndPoint.Parse(setting);
            if (address.Port == 0)
            {
                address.Port = DefaultPort;
            }
            return address;
        }

        /// <summary>
        /// A connection to the address, or null when nothing listens there.
        /// </summary>
        private static TcpClient Connect(IPEndPoint address)
        {
            TcpClient connection = new TcpClient(address.AddressFamily);
            try
            {
                connection.Connect(address);
                return connection;
            }
            catch (SocketException)
            {
                connection.Dispose();
                return null;
            }
        }

        private int GamerCount
        {
            get { return localGamers.Count + machines.Sum(m => m.Gamers.Count); }
        }

        private static void CheckAvailable(NetworkSessionType sessionType)
        {
            if (sessionType != NetworkSessionType.SystemLink && sessionType != NetworkSessionType.Local)
            {
                throw new NetworkNotAvailableException();
            }
        }

        /// <summary>
        /// The host's listener: answers a search with the session, and a join with the gamers in the session
        /// and the ids of the joining ones, whom the others then see join.
        /// </summary>
        private void Accept()
        {
            try
            {
                while (true)
                {
                    NetworkMachine machine = new NetworkMachine(this, listener.AcceptTcpClient());
                    try
                    {
                        if (Answer(machine))
                        {
                            new Thread(() => Read(machine)) { IsBackground = true }.Start();
                        }
                    }
                    catch (IOException)
                    {
                        machine.Close();
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // The listener stopped.
            }
        }

        /// <summary>
        /// Answers what a machine asks; true when it joined.
        /// </summary>
        private bool Answer(NetworkMachine machine)
        {
            byte request = machine.Input.ReadByte();
            string[] gamertags = new string[request == Join ? machine.Input.ReadInt32() : 0];
            for (int i = 0; i < gamertags.Length; i++)
            {
                gamertags[i] = machine.Input.ReadString();
            }
            lock (sync)
            {
                if (request == Find)
                {
                    machine.Send(output =>
                    {
                        output.Write((int)SessionType);
                        output.Write((int)state);
                        output.Write(localGamers[0].Gamertag);
                        output.Write(GamerCount);
                        output.Write(maxGamers);
                        properties.Write(output);
                    });
                    machine.Close();
                    return false;
                }
                int error = state != NetworkSessionState.Lobby ? (int)NetworkSessionJoinError.SessionNotJoinable
                          : GamerCount + gamertags.Length > maxGamers ? (int)NetworkSessionJoinError.SessionFull : -1;
                if (error >= 0)
                {
                    machine.Send(output => output.Write(error));
                    machine.Close();
                    return false;
                }
                NetworkGamer[] joining = gamertags.Select(g => new NetworkGamer(this, g, nextId++, false, machine)).ToArray();
                machine.Send(output =>
                {
                    output.Write(error);
                    output.Write(GamerCount);
                    foreach (NetworkGamer gamer in localGamers.Concat(machines.SelectMany(m => m.Gamers)))
                    {
                        output.Write(gamer.Id);
                        output.Write(gamer.Gamertag);
                        output.Write(gamer.IsHost);
                    }
                    foreach (NetworkGamer gamer in joining)
                    {
                        output.Write(gamer.Id);
                    }
                });
                foreach (NetworkGamer gamer in joining)
                {
                    foreach (NetworkMachine other in machines)
                    {
                        other.Send(output =>
                        {
                            output.Write(Joined);
                            output.Write(gamer.Id);
                            output.Write(gamer.Gamertag);
                        });
                    }
                    arrivals.Add(() => Enter(gamer)());
                }
                machine.Gamers.AddRange(joining);
                machines.Add(machine);
                return true;
            }
        }

        /// <summary>
        /// Reads what a connected machine sends until the connection closes. The host passes on the
        /// packets for another machine's gamers.
        /// </summary>
        private void Read(NetworkMachine machine)
        {
            BinaryReader input = machine.Input;
            try
            {
                while (true)
                {
                    byte message = input.ReadByte();
                    if (message == Joined)
                    {
                        byte id = input.ReadByte();
                        NetworkGamer gamer = new NetworkGamer(this, input.ReadString(), id, false, machine);
                        arrivals.Add(() => Enter(gamer)());
                    }
                    else if (message == Left)
                    {
                        byte id = input.ReadByte();
                        arrivals.Add(() => Forget(id));
                    }
                    else if (message == Started)
                    {
                        arrivals.Add(() => state = NetworkSessionState.Playing);
                    }
                    else if (message == Data)
                    {
                        byte sender = input.ReadByte();
                        byte recipient = input.ReadByte();
                        byte[] packet = input.ReadBytes(input.ReadInt32());
                        lock (sync)
                        {
                            NetworkMachine owner = machines.FirstOrDefault(m => m.Gamers.Any(g => g.Id == recipient));
                            if (owner != null)
                            {
                                owner.SendData(sender, recipient, packet);
                            }
                            else
                            {
                                Deliver(recipient, sender, packet);
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Lost(machine);
            }
        }

        /// <summary>
        /// A connection closed. For the host, that machine's gamers leave; for a joined machine, the session
        /// ended.
        /// </summary>
        private void Lost(NetworkMachine machine)
        {
            lock (sync)
            {
                if (ended || !machines.Remove(machine))
                {
                    return;
                }
                machine.Close();
                if (!IsHost)
                {
                    arrivals.Add(() =>
                    {
                        ended = true;
                        RaiseEnded();
                    });
                    return;
                }
                foreach (NetworkGamer gamer in machine.Gamers)
                {
                    foreach (NetworkMachine other in machines)
                    {
                        other.Send(output =>
                        {
                            output.Write(Left);
                            output.Write(gamer.Id);
                        });
                    }
                    arrivals.Add(() => Forget(gamer.Id));
                }
            }
        }

        /// <summary>
        /// Adds the gamer to the session's gamers and returns what raises GamerJoined for it.
        /// </summary>
        private Action Enter(NetworkGamer gamer)
        {
            if (gamer.IsLocal)
            {
                localGamers.Add((LocalNetworkGamer)gamer);
            }
            else
            {
                remoteGamers.Add(gamer);
            }
            return () =>
            {
                if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer));
            };
        }

        private void Forget(byte id)
        {
            NetworkGamer gamer = remoteGamers.FirstOrDefault(g => g.Id == id);
            if (gamer != null)
            {
                remoteGamers.Remove(gamer);
                gamer.IsDisposed = true;
                if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer));
            }
        }

        /// <summary>
        /// Hands a packet to a local gamer of this session at the next Update, from the gamer with that id.
        /// </summary>
        internal void Deliver(byte recipientId, byte senderId, byte[] packet)
        {
            arrivals.Add(() =>
            {
                LocalNetworkGamer recipient = localGamers.FirstOrDefault(g => g.Id == recipientId);
                NetworkGamer sender = FindGamerById(senderId);
                if (!ended && recipient != null && sender != null)
                {
                    recipient.Receive(packet, sender);
                }
            });
        }

        /// <summary>
        /// Takes this machine out of the session and closes its connections; removed says it was put out,
        /// which raises SessionEnded for it.
        /// </summary>
        internal void Leave(bool removed)
        {
            lock (sync)
            {
                ended = true;
                if (listener != null)
                {
                    listener.Stop();
                }
                foreach (NetworkMachine machine in machines)
                {
                    machine.Close();
                }
                machines.Clear();
                foreach (LocalNetworkGamer gamer in localGamers)
                {
                    gamer.IsDisposed = true;
                }
            }
            if (removed)
            {
                arrivals.Add(RaiseEnded);
            }
        }

        private void RaiseEnded()
        {
            if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs());
        }
    }
}
