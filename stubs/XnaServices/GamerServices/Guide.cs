// Stand-in for Microsoft.Xna.Framework.GamerServices.Guide (XNA 3.1), the Xbox guide: sign-in, marketplace,
// messages and the storage device selector. MonoGame doesn't ship it. There is no guide overlay here.
// The game always runs as an unpaid trial: nothing here buys it.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum NotificationPosition
    {
        BottomCenter,
        TopLeft
    }

    public static class Guide
    {
        /// <summary>
        /// The environment variable that names the folder saves go to.
        /// </summary>
        private const string StorageRootVariable = "XNA_STORAGE_ROOT";

        /// <summary>
        /// The environment variable that names the profile sign-in gives; by default the operating
        /// system's user. Its value <see cref="DeclineSignIn"/> signs in nobody.
        /// </summary>
        private const string ProfileNameVariable = "XNA_PROFILE_NAME";

        /// <summary>
        /// The profile name with which sign-in is declined, as when a player backs out of the guide.
        /// </summary>
        private const string DeclineSignIn = "none";

        private static bool isTrialMode = true;

        /// <summary>
        /// True: the game is not bought.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
        }

        /// <summary>
        /// For tests only: sets what <see cref="IsTrialMode"/> answers.
        /// </summary>
        public static bool SimulateTrialMode
        {
            set { isTrialMode = value; }
        }

        /// <summary>
        /// False: no guide overlay is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        public static NotificationPosition NotificationPosition { get; set; }

        /// <summary>
        /// For tests only: signs the profile on that controller out, as a player does in the guide.
        /// SignedInGamer.SignedOut is raised on the game thread.
        /// </summary>
        public static void SimulateSignOut(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer != null)
            {
                Gamer.SignOut(gamer);
                GamerServicesComponent.GameThread.Add(() => SignedInGamer.RaiseSignedOut(gamer));
            }
        }

        /// <summary>
        /// Signs in one local offline profile at PlayerIndex.One, named by the XNA_PROFILE_NAME
        /// environment variable (by default the operating system's user), unless it is signed in
        /// already. SignedInGamer.SignedIn is raised on the game thread. With the name "none" nobody
        /// is signed in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            string name = Environment.GetEnvironmentVariable(ProfileNameVariable);
            if (string.IsNullOrEmpty(name))
            {
                name = Environment.UserName;
            }
            if (Gamer.SignedInGamers[PlayerIndex.One] == null && name != DeclineSignIn)
            {
                SignedInGamer gamer = new SignedInGamer(name, PlayerIndex.One);
                Gamer.SignIn(gamer);
                GamerServicesComponent.GameThread.Add(() => SignedInGamer.RaiseSignedIn(gamer));
            }
        }

        /// <summary>
        /// There is no marketplace: nothing is bought and the trial stays.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// There is no messaging service: no message is sent.
        /// </summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, int sizeInBytes, int directoryCount,
                                                                  AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(sizeInBytes, directoryCount, callback, state);
        }

        /// <summary>
        /// Selects the folder named by the XNA_STORAGE_ROOT environment variable, by default SavedGames
        /// in the user's local application data, creating it. The callback runs on the game thread.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(int sizeInBytes, int directoryCount,
                                                                  AsyncCallback callback, object state)
        {
            return GamerServicesComponent.Begin(() =>
            {
                string root = Environment.GetEnvironmentVariable(StorageRootVariable);
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SavedGames");
                }
                return new StorageDevice(Directory.CreateDirectory(root).FullName);
            }, callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return GamerServicesComponent.End<StorageDevice>(result);
        }
    }
}
