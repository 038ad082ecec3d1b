/*
 * Popup screen that waits for the controlling player's profile to be signed in, optionally to Xbox
 * LIVE with online session privileges, and reports the outcome through the SignedIn or Cancelled
 * event. Each Update checks the profile; on success it stores it in Profile, raises SignedIn and
 * exits. Otherwise it opens the sign-in Guide once, and when a later Update finds the Guide closed
 * with still no valid profile, it raises Cancelled and exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Curling09
{
    public class ProfileSignInScreen : GameScreen
    {
        public SignedInGamer Profile { get; private set; }

        public bool RequireOnline { get; set; }

        public event EventHandler<EventArgs> SignedIn;
        public event EventHandler<EventArgs> Cancelled;

        /// <summary>
        /// Set once the Guide has been opened, so the next time the Guide is seen closed counts as
        /// the player backing out rather than a first visit.
        /// </summary>
        private bool haveShownGuide;

        public ProfileSignInScreen(bool requireOnline) : base()
        {
            IsPopup = true;
            RequireOnline = requireOnline;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime,otherScreenHasFocus,coveredByOtherScreen);

            bool isSignedIn = false;

            // ControllingPlayer must be set before this screen updates, since .Value on an empty
            // nullable throws.
            SignedInGamer gamer = Gamer.SignedInGamers[ControllingPlayer.Value];
            if (gamer != null)
            {
                if (RequireOnline)
                {
                    // With RequireOnline, a local-only profile or one without session privileges
                    // is treated the same as no profile.
                    isSignedIn = gamer.IsSignedInToLive && gamer.Privileges.AllowOnlineSessions;
                }
                else
                {
                    isSignedIn = true;
                }
            }

            if (isSignedIn)
            {
                Profile = gamer;
                if (SignedIn != null) SignedIn(this, EventArgs.Empty);
                Exit();
            }
            else if (IsActive && !Guide.IsVisible)
            {
                if (!haveShownGuide)
                {
                    // Opens one sign-in pane, limited to online profiles when RequireOnline is
                    // set.
                    Guide.ShowSignIn(1, RequireOnline);
                    haveShownGuide = true;
                }
                else
                {
                    if (Cancelled != null) Cancelled(this, EventArgs.Empty);
                    Exit();
                }
            }
        }
    }
}
