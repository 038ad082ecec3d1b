using System;
using System.Linq;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace Curling09
{
    /// <summary>
    /// Shows network related error information to the users.
    /// </summary>
    public class NetworkErrorScreen : AlertScreen
    {
        /// <summary>
        /// Creates a new NetworkErrorScreen
        /// </summary>
        /// <param name="exception">The exception.</param>
        public NetworkErrorScreen(Exception exception)
            : base(GetErrorMessage(exception))
        {
        }

        /// <summary>
        /// Gets the error message from the exceptin.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>The network error message.</returns>
        private static string GetErrorMessage(Exception exception)
        {
            // A privilege failure shows the trial-mode message when the game is running as a
            // trial.
            if (exception is GamerPrivilegeException)
            {
                // Gamer cannot join a session due to privilege restrictions.
                return Guide.IsTrialMode ? Resources.Network_ErrorTrialMode : Resources.Network_ErrorGamerPrivilege; 
            }

            // Join errors that are not listed fall through to the general network checks below.
            if (exception is NetworkSessionJoinException)
            {
                NetworkSessionJoinException joinException = exception as NetworkSessionJoinException;
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.Network_ErrorSessionFull;
                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.Network_ErrorSessionNotFound;
                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.Network_ErrorSessionNotJoinable;
                }
            }

            // This check must stay ahead of the NetworkException test below, because otherwise the
            // more specific message would never be shown.
            if (exception is NetworkNotAvailableException)
            {
                return Resources.Network_ErrorNetworkNotAvailable;
            }

            if (exception is NetworkException)
            {
                return Resources.Network_ErrorNetwork;
            }

            // Any exception that matches none of the tests above gets the unknown-error message.
            return Resources.Network_ErrorUnknown;
        }

    }
}
