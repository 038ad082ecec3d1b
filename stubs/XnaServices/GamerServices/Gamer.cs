// Stand-in for Microsoft.Xna.Framework.GamerServices' gamers (XNA 3.1): Gamer, SignedInGamer and their
// collections, which MonoGame doesn't ship. A signed-in gamer is a local offline profile: not signed in
// to LIVE, without online privileges.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        private static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(signedIn);

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        /// <summary>
        /// The gamers signed in on this machine; nobody at start.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; private set; }

        public bool IsDisposed { get; internal set; }

        /// <summary>
        /// Gets the profile at once; the callback runs on the game thread.
        /// </summary>
        public IAsyncResult BeginGetProfile(AsyncCallback callback, object state)
        {
            return GamerServicesComponent.Begin(() => new GamerProfile(), callback, state);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return GamerServicesComponent.End<GamerProfile>(result);
        }

        internal static void SignIn(SignedInGamer gamer)
        {
            signedIn.Add(gamer);
        }

        internal static void SignOut(SignedInGamer gamer)
        {
            signedIn.Remove(gamer);
            gamer.IsDisposed = true;
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedOutEventArgs> SignedOut;
        public static event EventHandler<SignedInEventArgs> SignedIn;

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Presence = new GamerPresence();
            Privileges = new GamerPrivileges();
            GameDefaults = new GameDefaults();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>
        /// False: the profile is offline.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPresence Presence { get; private set; }

        public GamerPrivileges Privileges { get; private set; }

        public GameDefaults GameDefaults { get; private set; }

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs(gamer));
            }
        }

        internal static void RaiseSignedOut(SignedInGamer gamer)
        {
            if (SignedOut != null)
            {
                SignedOut(null, new SignedOutEventArgs(gamer));
            }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>
    /// A read-only view of a list of gamers that its owner keeps up to date.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>
        /// The gamer signed in on that controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }
    }
}
