// Stand-in for Microsoft.Xna.Framework.Net's session types (XNA 3.1): session type, state and properties,
// the found sessions, the session events' arguments and the network exceptions. MonoGame doesn't ship them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch
    }

    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended
    }

    /// <summary>
    /// Eight optional values that describe a session and that a search matches.
    /// </summary>
    public class NetworkSessionProperties
    {
        private readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        /// <summary>
        /// True when every value set in search has the same value here.
        /// </summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (search != null && search.values[i].HasValue && search.values[i] != values[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal void Write(BinaryWriter output)
        {
            foreach (int? value in values)
            {
                output.Write(value.HasValue);
                output.Write(value.GetValueOrDefault());
            }
        }

        internal static NetworkSessionProperties Read(BinaryReader input)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            for (int i = 0; i < properties.values.Length; i++)
            {
                bool hasValue = input.ReadBoolean();
                int value = input.ReadInt32();
                properties.values[i] = hasValue ? value : (int?)null;
            }
            return properties;
        }
    }

    /// <summary>
    /// A session that a search found, as it stood then.
    /// </summary>
    public sealed class AvailableNetworkSession
    {
        internal AvailableNetworkSession(IPEndPoint address, string hostGamertag, int currentGamerCount,
                                         NetworkSessionProperties sessionProperties, IList<SignedInGamer> localGamers,
                                         TimeSpan roundtripTime)
        {
            Address = address;
            HostGamertag = hostGamertag;
            CurrentGamerCount = currentGamerCount;
            SessionProperties = sessionProperties;
            LocalGamers = localGamers;
            QualityOfService = new QualityOfService(roundtripTime);
        }

        /// <summary>
        /// Where the host listens.
        /// </summary>
        internal IPEndPoint Address { get; private set; }

        /// <summary>
        /// The gamers that searched, who join with it.
        /// </summary>
        internal IList<SignedInGamer> LocalGamers { get; private set; }

        public string HostGamertag { get; private set; }

        public int CurrentGamerCount { get; private set; }

        public NetworkSessionProperties SessionProperties { get; private set; }

        public QualityOfService QualityOfService { get; private set; }
    }

    /// <summary>
    /// The connection to a found session, as the search measured it: the time its question took to answer.
    /// </summary>
    public sealed class QualityOfService
    {
        internal QualityOfService(TimeSpan roundtripTime)
        {
            AverageRoundtripTime = roundtripTime;
        }

        public bool IsAvailable
        {
            get { return true; }
        }

        public TimeSpan AverageRoundtripTime { get; private set; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown for the LIVE session types: there is no LIVE service here.
    /// </summary>
    public class NetworkNotAvailableException : NetworkException
    {
        public NetworkNotAvailableException()
            : base("The network is not available.")
        {
        }
    }

    public enum NetworkSessionJoinError
    {
        SessionFull,
        SessionNotFound,
        SessionNotJoinable
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : base("The session could not be joined: " + joinError + ".")
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; private set; }
    }
}
