namespace Curling09
{
    using dadooGames;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// A tutorial step that clears the sheet of all stones except the current one and
    /// completes as soon as it is activated.
    /// </summary>
    public class ClearSheetTutorialStep : ITutorialStep
    {
        /// <inheritdoc />
        public PlayerIndex? ControllingPlayer { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TutorialMatchManager"/> instance.
        /// </summary>
        public TutorialMatchManager MatchManager { get; set; }

        /// <inheritdoc />
        public bool IsComplete { get; protected set; }

        /// <inheritdoc />
        public bool Repeat { get; protected set; }

        /// <inheritdoc />
        public void Activate()
        {
            this.MatchManager.ClearSheet();
            // Completes in the same call, so the manager moves past this step on its next update.
            this.IsComplete = true;
        }

        /// <inheritdoc />
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <inheritdoc />
        public virtual void Reset()
        {
            this.IsComplete = false;
            // Repeat is also cleared, so a reset step never repeats.
            this.Repeat = false;
        }
    }
}
