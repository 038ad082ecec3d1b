using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;
using Curling09.Data;
using Curling09.AI;
using System.Xml.Serialization;

namespace Curling09
{
    #region Implemented Steps

    /// <summary>
    /// A step in a tutorial that waits for a thrown shot to complete
    /// </summary>
    public class CompleteShotTutorialStep : ITutorialStep
    {
        /// <summary>
        /// The even used to register and unregister from the matchmanager
        /// </summary>
        private CurlingEventHandler<Shot> completedHandler;

        /// <summary>
        /// Gets or sets a value indicating which player controls the tutorial and can move to the next step even before the shot is thrown.
        /// </summary>
        /// <value>The controlling player.</value>
        public PlayerIndex? ControllingPlayer { get; set; }

        /// <summary>
        /// Gets a value indicating whether the step is complete.
        /// </summary>
        /// <value><c>true</c> if the step is complete; otherwise, <c>false</c>.</value>
        public bool IsComplete { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether the tutorial step should be repeated after it completes.
        /// </summary>
        public bool Repeat { get; protected set; }

        /// <summary>
        /// Gets or sets the match manager the current tutorial will monitor.
        /// </summary>
        /// <value>The match manager.</value>
        public TutorialMatchManager MatchManager { get; set; }

        /// <summary>
        /// Hooks to the match manager to listen for a thrown shot to be completed.
        /// </summary>
        public virtual void Activate()
        {
            // The handler removes itself on the first completed shot, so each Activate call sees
            // exactly one shot. The handler is kept in a field because only the same delegate
            // instance can be removed.
            this.completedHandler = args=>
            {
                this.MatchManager.ShotCompleted -= this.completedHandler;
                this.IsComplete = true;
                // Repeat is set after IsComplete, from what OnShotCompleted returns.
                this.Repeat = OnShotCompleted();
            };

            this.MatchManager.ShotCompleted += this.completedHandler;
        }

        /// <summary>
        /// Called when [shot completed] and a shot is allowed to be repeated if needed or have additional actions performed.
        /// </summary>
        /// <returns><c>true</c> if the current shot should be repeated; otherwise, <c>false</c>.</returns>
        protected virtual bool OnShotCompleted()
        {
            return false;
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Resets this step.
        /// </summary>
        public virtual void Reset()
        {
            this.IsComplete = false;
            this.Repeat = false;
            // Resetting asks the match manager to replay the last shot, so MatchManager must
            // already be set.
            this.MatchManager.RepeatLastShot();
        }
    }

    /// <summary>
    /// A step in a tutorial that waits for the result of a shot with some descriptive text
    /// </summary>
    public class DescribedCompleteShotTutorialStep : CompleteShotTutorialStep
    {
        /// <summary>
        /// The screen that containing the description and image
        /// </summary>
        GameScreen screen;

        /// <summary>
        /// Gets or sets the description text.
        /// </summary>
        /// <value>The description text.</value>
        public string DescriptionText { get; set; }

        /// <summary>
        /// Gets or sets the description image.
        /// </summary>
        /// <value>The description image.</value>
        public Texture2D DescriptionImage { get; set; }

        /// <summary>
        /// Displayes the description and hooks to the match manager.
        /// </summary>
        public override void Activate()
        {
            // The text screen is shown only when there is description text and no image. With an
            // image, no screen is shown at all.
            if (this.DescriptionImage == null && !string.IsNullOrEmpty(this.DescriptionText))
            {
                this.screen = new TextScreen(this.DescriptionText) { OverlayTransparency = 0f, HorizontalAligment = AlignmentX.Center, VerticalAligment = AlignmentY.Top };
                ScreenManager.Current.AddScreen(screen, this.ControllingPlayer);
            }

            // The base call runs after the description is shown, so the text is already up before
            // the shot handler is attached.
            base.Activate();
        }

        /// <summary>
        /// Called when [shot completed].
        /// </summary>
        protected override bool OnShotCompleted()
        {
            // Dismiss description if it exists
            if (screen != null)
            {
                // The description is closed before the base result is returned, and the field is
                // cleared so a later shot does not close it a second time.
                this.screen.Exit();
                this.screen = null;
            }

            return base.OnShotCompleted();
        }
    }
    #endregion
}
