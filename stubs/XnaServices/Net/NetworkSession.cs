// Stand-in for Microsoft.Xna.Framework.Net.NetworkSession (XNA 3.1), which MonoGame doesn't ship.
// Sessions live in this process: each NetworkSession is one machine's view of a session that a host
// view shares with the views that joined it. SystemLink and Local sessions are created, found and joined
// here; LIVE session types fail with NetworkNotAvailableException, as XNA does offline. Events and sent
// packets reach a view at its Update, on the thread that calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        /// <summary>
        /// Guards every session's shared state.
        /// </summary>
        internal static readonly object Sync = new object();

        /// <summary>
        /// The host views of the sessions that are open.
        /// </summary>
        private static readonly List<NetworkSession> open = new List<NetworkSession>();

        private readonly NetworkSession host;
        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        private readonly ActionQueue arrivals = new ActionQueue();
        private bool ended;

        // Kept by the host view for the whole session.
        private readonly List<NetworkSession> members = new List<NetworkSession>();
        private NetworkSessionProperties properties;
        private int maxGamers;
        private byte nextId;
        private NetworkSessionState state;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        private NetworkSession(NetworkSessionType type, NetworkSession host)
        {
            SessionType = type;
            this.host = host ?? this;
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            RemoteGamers = new GamerCollection<NetworkGamer>(remoteGamers);
            Machine = new NetworkMachine(this);
        }

        public NetworkSessionType SessionType { get; private set; }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }

        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }

        public bool IsHost
        {
            get { return host == this; }
        }

        public bool IsDisposed { get; private set; }

        public NetworkSessionState SessionState
        {
            get
            {
                lock (Sync)
                {
                    return ended ? NetworkSessionState.Ended : host.state;
                }
            }
        }

        internal NetworkMachine Machine { get; private set; }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                               int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties,
                                               AsyncCallback callback, object asyncState)
        {
            return GamerServicesComponent.Begin(() =>
            {
                CheckAvailable(sessionType);
                NetworkSession session = new NetworkSession(sessionType, null);
                session.properties = sessionProperties ?? new NetworkSessionProperties();
                session.maxGamers = maxGamers;
                session.state = NetworkSessionState.Lobby;
                lock (Sync)
                {
                    open.Add(session);
                    session.Enter(localGamers);
                }
                return session;
            }, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return GamerServicesComponent.End<NetworkSession>(result);
        }

        /// <summary>
        /// Lists the open sessions of that type, in the lobby with a free place, whose properties
        /// match every property set in searchProperties.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                             NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return GamerServicesComponent.Begin(() =>
            {
                CheckAvailable(sessionType);
                lock (Sync)
                {
                    return new AvailableNetworkSessionCollection(open
                        .Where(h => h.SessionType == sessionType && h.state == NetworkSessionState.Lobby
                                    && h.GamerCount < h.maxGamers && h.properties.Matches(searchProperties))
                        .Select(h => new AvailableNetworkSession(h, h.localGamers[0].Gamertag, h.GamerCount,
                                                                 h.properties, localGamers.ToList()))
                        .ToList());
                }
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
                NetworkSession host = availableSession.Host;
                lock (Sync)
                {
                    if (!open.Contains(host))
                    {
                        throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
                    }
                    if (host.state != NetworkSessionState.Lobby)
                    {
                        throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotJoinable);
                    }
                    if (host.GamerCount + availableSession.LocalGamers.Count > host.maxGamers)
                    {
                        throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionFull);
                    }
                    NetworkSession session = new NetworkSession(host.SessionType, host);
                    session.Enter(availableSession.LocalGamers);
                    return session;
                }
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
        /// Moves the session from the lobby into play; only the host calls it.
        /// </summary>
        public void StartGame()
        {
            lock (Sync)
            {
                host.state = NetworkSessionState.Playing;
            }
        }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            lock (Sync)
            {
                return localGamers.Concat(remoteGamers).FirstOrDefault(g => g.Id == gamerId);
            }
        }

        /// <summary>
        /// Leaves the session. The others see this view's gamers leave; when the host leaves, the
        /// session ends for everyone.
        /// </summary>
        public void Dispose()
        {
            Leave(false);
            IsDisposed = true;
        }

        private int GamerCount
        {
            get { return members.Sum(m => m.localGamers.Count); }
        }

        private static void CheckAvailable(NetworkSessionType sessionType)
        {
            if (sessionType != NetworkSessionType.SystemLink && sessionType != NetworkSessionType.Local)
            {
                throw new NetworkNotAvailableException();
            }
        }

        /// <summary>
        /// Adds this view and its local gamers to the session: each view sees the other views'
        /// gamers as remote gamers and raises GamerJoined for every gamer it sees join.
        /// </summary>
        private void Enter(IEnumerable<SignedInGamer> gamers)
        {
            host.members.Add(this);
            foreach (NetworkSession member in host.members.Where(m => m != this))
            {
                foreach (LocalNetworkGamer gamer in member.localGamers)
                {
                    See(gamer);
                }
            }
            foreach (SignedInGamer signedInGamer in gamers)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, signedInGamer, host.nextId++);
                foreach (NetworkSession member in host.members)
                {
                    member.See(gamer);
                }
            }
        }

        private void See(LocalNetworkGamer gamer)
        {
            NetworkGamer seen = gamer;
            if (gamer.Session == this)
            {
                localGamers.Add(gamer);
            }
            else
            {
                seen = new NetworkGamer(this, gamer.Gamertag, gamer.Id, gamer);
                remoteGamers.Add(seen);
            }
            arrivals.Add(() =>
            {
                if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(seen));
            });
        }

        /// <summary>
        /// Queues a packet for a local gamer of this view, from the gamer with that id.
        /// </summary>
        internal void Deliver(LocalNetworkGamer recipient, byte senderId, byte[] packet)
        {
            if (ended)
            {
                return;
            }
            NetworkGamer sender = FindGamerById(senderId);
            arrivals.Add(() => recipient.Receive(packet, sender));
        }

        /// <summary>
        /// Takes this view out of the session; removed says the host put it out, which ends the
        /// session for this view too.
        /// </summary>
        internal void Leave(bool removed)
        {
            lock (Sync)
            {
                if (ended)
                {
                    return;
                }
                ended = true;
                host.members.Remove(this);
                foreach (LocalNetworkGamer gamer in localGamers)
                {
                    gamer.IsDisposed = true;
                }
                if (IsHost)
                {
                    open.Remove(this);
                    foreach (NetworkSession member in members)
                    {
                        member.ended = true;
                        member.RaiseEnded();
                    }
                    members.Clear();
                }
                else
                {
                    foreach (NetworkSession member in host.members)
                    {
                        member.Forget(this);
                    }
                }
                if (removed)
                {
                    RaiseEnded();
                }
            }
        }

        private void Forget(NetworkSession leaving)
        {
            foreach (NetworkGamer gamer in remoteGamers.Where(g => g.Origin.Session == leaving).ToList())
            {
                remoteGamers.Remove(gamer);
                gamer.IsDisposed = true;
                arrivals.Add(() =>
                {
                    if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer));
                });
            }
        }

        private void RaiseEnded()
        {
            arrivals.Add(() =>
            {
                if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs());
            });
        }
    }
}
