using System;
using Curling09;
using Curling09.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;


namespace Curling09
{
    /// <summary>
    /// Helper screen used by both HostMenuScreen and FindSessionScreen for handling
    /// all the different cases related to starting, ending, or searching for
    /// a network session.
    /// </summary>
    public class CreateOrFindSessionScreen : Curling09.GameScreen
    {
        #region Fields

        /// <summary>
        /// Flags; Find takes priority over Create, and Find|Create falls back to creating when
        /// nothing is found.
        /// </summary>
        NetworkAction action;

        /// <summary>
        /// Recorded by any failed step and shown as an error screen once this screen is removed.
        /// </summary>
        Exception exitException;

        #endregion

        public NetworkSessionType SessionType { get; set; }

        public NetworkSessionProperties CreateSessionProperties { get; set; }

        public NetworkSessionProperties FindSessionProperties { get; set; }

        /// <summary>
        /// Constructs the screesn and specifies the work to be done.
        /// </summary>
        public CreateOrFindSessionScreen(NetworkAction networkAction)
        {
            // Popup so the screen beneath stays visible while waiting.
            this.IsPopup = true;

            this.action = networkAction;
        }

        public override void LoadContent()
        {
            // Work starts at load time, so SessionType and the property sets must be assigned
            // before the screen is added.
            if ((action & NetworkAction.Find) != 0)
                BeginFindNetworkSession();
            else if ((action & NetworkAction.Create) != 0)
                BeginCreateNetworkSession();
        }

        #region Methods

        /// <summary>
        /// Starts the asynchronous process of creating a new network session.
        /// </summary>
        void BeginCreateNetworkSession()
        {
            try
            {
                // Start creating the session.

                var networkSessionResult =
                    NetworkSession.BeginCreate(SessionType,
                                               new SignedInGamer[] { SignedInGamer.SignedInGamers[ControllingPlayer.Value] },
                                               NetworkUtilities.MaxGamers, 0, CreateSessionProperties,
                                               null, null);

                // Display a message while we wait.
                var wait = new AsynchronousWaitScreen(networkSessionResult);
                // The wait screen raises Completed when the async result finishes; the callback
                // does the EndCreate.
                wait.Completed += EndCreateNetworkSession;

                this.ScreenManager.AddScreen(wait, ControllingPlayer);
            }
            catch (Exception ex)
            {
                exitException = ex;
                Exit();
            }
        }

        /// <summary>
        /// Called when the new network session has finished being created.
        /// </summary>
        void EndCreateNetworkSession(object src, EventArgs e)
        {
            try
            {
                // Only an AsynchronousWaitScreen raises this event; any other sender would fail
                // the cast and go to the error path.
                var wait = src as AsynchronousWaitScreen;
                var networkSessionResult = wait.CompletedResult;

                // Just in case, as I haven't seen this happen yet.
                var networkSession = NetworkSession.EndCreate(networkSessionResult);

                if (networkSession == null)
                {
                    // Show a message saying the session could not be created
                    var alert = new AlertScreen(Resources.Create_NoSessionAvailable);
                    this.ScreenManager.AddScreen(alert, ControllingPlayer);
                    this.Exit();
                    return;
                }

                // The session is handed to the screen manager before loading the lobby, so the
                // lobby finds it in place.
                this.ScreenManager.ApplyNetworkSession(networkSession);

                // Go to the lobby screen
                var lobby = new LobbyScreen();

                LoadingScreen.Load(true, ControllingPlayer, lobby);

                Exit();
            }
            catch (Exception ex)
            {
                exitException = ex;
                Exit();
            }
        }


        /// <summary>
        /// Starts the asynchronous process of finding some existing network sessions.
        /// </summary>
        void BeginFindNetworkSession()
        {
            try
            {
                // Start looking for a session.
                var networkSessionResult =
                    NetworkSession.BeginFind(SessionType,
                                             new SignedInGamer[] { SignedInGamer.SignedInGamers[ControllingPlayer.Value] },
                                             FindSessionProperties, null, null);

                // Display a message while we wait.
                var wait = new AsynchronousWaitScreen(networkSessionResult);
                wait.Completed += EndFindNetworkSession;

                this.ScreenManager.AddScreen(wait, ControllingPlayer);
            }
            catch (Exception ex) 
            {
                exitException = ex;
                Exit();
            }
        }

        /// <summary>
        /// Called when the search for network sessions has finished.
        /// </summary>
        void EndFindNetworkSession(object src, EventArgs e)
        {
            try
            {
                var wait = src as AsynchronousWaitScreen;
                var networkSessionResult = wait.CompletedResult;

                var availableSessions = NetworkSession.EndFind(networkSessionResult);

                if (availableSessions.Count == 0)
                {
                    // The empty collection is disposed here; a non-empty one is handed to
                    // JoinSessionScreen, which then holds it.
                    availableSessions.Dispose();

                    if ((action & NetworkAction.Create) != 0)
                        BeginCreateNetworkSession();
                    else
                    {
                        var message = new Curling09.ConfirmScreen(Resources.Find_NoSessionsAvailable);
                        message.AcceptText = Resources.Yes;
                        message.CancelText = Resources.No;
                        // The new screen copies this screen's create settings because this screen
                        // exits before the user answers.
                        message.Accepted += (sender, args) =>
                        {
                            var createSession = new CreateOrFindSessionScreen(NetworkAction.Create);
                            createSession.SessionType = this.SessionType;
                            createSession.CreateSessionProperties = this.CreateSessionProperties;
                            this.ScreenManager.AddScreen(createSession, ControllingPlayer);
                        };
                        this.ScreenManager.AddScreen(message, ControllingPlayer);

                        Exit();
                    }
                }
                else
                {
                    // Show the list of available sessions
                    var results = new JoinSessionScreen(availableSessions);
                    results.SessionType = SessionType;
                    results.CreateSessionProperties = CreateSessionProperties;
                    this.ScreenManager.AddScreen(results, ControllingPlayer);
                
                    Exit();
                }
            }
            catch (Exception ex)
            {
                exitException = ex;
                Exit();
            }
        }

        internal override void OnRemoving()
        {
            // Base removal runs first so the error screen is added after this popup has gone.
            base.OnRemoving();

            // If there was an error, show it.
            if (exitException != null)
                this.ScreenManager.AddScreen(new Curling09.NetworkErrorScreen(exitException), ControllingPlayer);
        }

        #endregion
    }
}
