namespace Curling09
{
    using System;
    using dadooGames;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// A tutorial step to activate a <see cref="GameScreen"/>. Subclasses can decide
    /// whether the step is complete once the screen is removed.
    /// </summary>
    public class GameScreenTutorialStep : ITutorialStep
    {
        private EventHandler removingHandler;

        /// <inheritdoc />
        public PlayerIndex? ControllingPlayer { get; set; }

        /// <inheritdoc />
        public bool IsComplete { get; protected set; }

        /// <inheritdoc />
        public bool Repeat { get; protected set; }

        /// <summary>
        /// Gets or sets the <see cref="GameScreen"/> to activate.
        /// </summary>
        public virtual GameScreen GameScreen { get; set; }

        /// <inheritdoc />
        public event EventHandler Activated;

        /// <inheritdoc />
        public void Activate()
        {
            // Raised before the screen is read, so handlers can still set GameScreen for this
            // activation.
            if (this.Activated != null)
            {
                this.Activated(this, EventArgs.Empty);
            }

            // The screen is copied into a local so the handler unhooks the screen it was attached
            // to, even if the property changes later.
            GameScreen screen = this.GameScreen;

            // Hook the removing event to know when the step is complete
            EventHandler handler = null;
            handler = (sender, e) =>
                {
                    // The handler unhooks itself so later removals of the same screen do not
                    // change this step.
                    screen.Removing -= handler;
                    // A subclass can return false to keep the step unfinished after the screen
                    // closes.
                    this.IsComplete = this.IsCompleteOnRemoving();
                };
            this.removingHandler = handler;
            screen.Removing += this.removingHandler;

            // Add the screen now
            ScreenManager.Current.AddScreen(screen, this.ControllingPlayer);
        }

        /// <inheritdoc />
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Gets whether the step is complete after the
        /// <see cref="GameScreenTutorialStep.GameScreen"/> is removed from play.
        /// </summary>
        protected virtual bool IsCompleteOnRemoving()
        {
            return true;
        }

        /// <inheritdoc />
        public void Reset()
        {
            this.IsComplete = false;
            // Reset does not unhook an earlier handler; completion comes only from removal of the
            // screen.
            this.Repeat = false;
        }
    }
}
