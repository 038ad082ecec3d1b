using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Curling09
{


    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// For instance the main menu, the options menu, the "are you sure you
    /// want to quit" message box, and the main game itself are all implemented
    /// as screens.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        /// <summary>
        /// Set at the start of every Update. IsActive needs it together with a Showing or Visible
        /// state.
        /// </summary>
        bool hasFocus;

        #endregion

        #region Properties

        /// <summary>
        /// Normally when one screen is brought up over the top of another,
        /// the first screen will transition off to make room for the new
        /// one. This property indicates whether the screen is only a small
        /// popup, in which case screens underneath it do not need to bother
        /// transitioning off.
        /// </summary>
        public virtual bool IsPopup { get; set; }


        /// <summary>
        /// Indicates how long the screen takes to
        /// transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime { get; set; }


        /// <summary>
        /// Indicates how long the screen takes to
        /// transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime { get; set; }


        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPosition { get; protected set; }


        /// <summary>
        /// Gets the current screen transition state.
        /// </summary>
        public ScreenState State { get; protected set; }


        /// <summary>
        /// There are two possible reasons why a screen might be transitioning
        /// off. It could be temporarily going away to make room for another
        /// screen that is on top of it, or it could be going away for good.
        /// This property indicates whether the screen is exiting for real:
        /// if set, the screen will automatically remove itself as soon as the
        /// transition finishes.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// Gets a value that determines if the game is able to accept
        /// input from the screen or should ignore it
        /// </summary>
        public bool AcceptsInput { get; set; }

        /// <summary>
        /// Checks whether this screen is active and can respond to user input.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // A focused screen is still inactive while Hiding or Hidden.
                return hasFocus &&
                       (State == ScreenState.Showing ||
                        State == ScreenState.Visible);
            }
        }


        /// <summary>
        /// Gets the manager that this screen belongs to.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get;
            internal set;
        }

        public Game Game { get; private set; }


        /// <summary>
        /// Gets the index of the player who is currently controlling this screen,
        /// or null if it is accepting input from any player. This is used to lock
        /// the game to a specific player profile. The main menu responds to input
        /// from any connected gamepad, but whichever player makes a selection from
        /// this menu is given control over all subsequent screens, so other gamepads
        /// are inactive until the controlling player returns to the main menu.
        /// </summary>
        public virtual PlayerIndex? ControllingPlayer
        {
            get;
            internal set;
        }

        public GameComponentCollection Components { get; private set; }

        public NotificationPosition GuideNotificationPosition { get; protected set; }

        public event EventHandler Removing;

        #endregion

        #region Initialization

        /// <summary>
        /// Reads ScreenManager.Current, so the manager must exist before any screen is constructed.
        /// </summary>
        public GameScreen()
        {
            ScreenManager = ScreenManager.Current;
            Game = ScreenManager.Game;
            Components = new GameComponentCollection();
            GuideNotificationPosition = NotificationPosition.BottomCenter;
            State = ScreenState.Showing;
            AcceptsInput = true;
            TransitionOnTime = TimeSpan.Zero;
            TransitionOffTime = TimeSpan.Zero;
            // Starting at 1 (fully off) makes the first Update transition on. With a zero on-time
            // it reaches 0 in that single step.
            TransitionPosition = 1;
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public virtual void LoadContent()
        {
        }


        /// <summary>
        /// Unload content for the screen.
        /// </summary>
        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Called when the screen has finished transitioning on.
        /// </summary>
        protected virtual void OnVisible()
        {
        }

        /// <summary>
        /// Called when the screen has finished transitioning off because it is covered.
        /// </summary>
        protected virtual void OnHidden()
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is called regardless of whether the screen
        /// is active, hidden, or in the middle of a transition.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Stored before the transition work so IsActive reflects this frame.
            this.hasFocus = !otherScreenHasFocus;

            if (IsExiting)
            {
                // If the screen is going away for good, it should transition off.
                State = ScreenState.Hiding;

                // Returns false once TransitionPosition reaches 1. With a zero off-time that
                // happens on the first exiting Update.
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                }
            }
            // Gradually fade in or out depending on whether we are covered by the following screen.
            else if (coveredByOtherScreen)
            {
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    // Still busy transitioning.
                    State = ScreenState.Hiding;
                }
                else
                {
                    // Transition finished!
                    State = ScreenState.Hidden;
                    OnHidden();
                }
            }
            else
            {
                // Otherwise this screen should transition back on.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                {
                    // Still busy transitioning.
                    State = ScreenState.Showing;
                }
                else if (State != ScreenState.Visible)
                {
                    // Transition finished!
                    State = ScreenState.Visible;
                    // The state check fires OnVisible once when the transition on finishes, not on
                    // every later frame.
                    OnVisible();
                }
            }

            // Hidden screens skip component updates. The transition above still runs, so the
            // screen can come back on.
            if (State == ScreenState.Hidden)
                return;

            // Every component added must derive from GameComponent. Any other IGameComponent makes
            // the as-cast null and the call throw.
            for (int i = 0; i < Components.Count; i++)
            {
                (Components[i] as GameComponent).Update(gameTime);
            }
        }


        /// <summary>
        /// Helper for updating the screen transition position, defining how
        /// long it takes for the screen to transition on and off.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration covers the whole 0..1 range in one step and avoids dividing by zero.
            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                // For example, 16.7 ms elapsed with a 500 ms transition gives a delta of about
                // 0.033, so roughly 30 frames.
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            // Update the transition position.
            TransitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (TransitionPosition <= 0)) ||
                ((direction > 0) && (TransitionPosition >= 1)))
            {
                // Removes overshoot: 0.98 + 0.05 = 1.03 is clamped to 1. False means the
                // transition is finished.
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        /// <summary>
        /// Allows the screen to handle user input.
        /// </summary>
        public virtual void HandleInput(GameTime gameTime, InputManager input)
        {
        }

        /// <summary>
        /// Draws the screen. This method is not called when the screen is fully hidden.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            DrawComponents(gameTime);
        }

        /// <summary>
        /// Only DrawableGameComponent items are drawn, in collection order. Plain components are
        /// updated but never drawn.
        /// </summary>
        protected void DrawComponents(GameTime gameTime)
        {
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i] is DrawableGameComponent)
                {
                    (Components[i] as DrawableGameComponent).Draw(gameTime);
                }
            }
        }

        internal virtual void OnRemoving()
        {
            if (Removing != null)
            {
                Removing(this, EventArgs.Empty);
            }
        }

        public virtual void Exit()
        {
            // A zero off-time removes the screen at once with no Hiding pass. Otherwise Update
            // removes it once TransitionPosition reaches 1.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                this.IsExiting = true;
            }
        }


        #endregion
    }
}
