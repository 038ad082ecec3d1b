namespace Curling09 {
    using System;
    using dadooGames.UI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A screen that contains a message that countdowns before you can exit it.
    /// </summary>
    public class TimedTextScreen : TextScreen {
        /// <summary>
        /// Game time added up since the screen was created; it stops growing once the timer
        /// completes.
        /// </summary>
        private TimeSpan elapsed;

        /// <summary>
        /// Zero until Milliseconds is set, in which case the timer completes on the first update.
        /// </summary>
        private TimeSpan duration;

        private bool timerComplete;

        private ImageLabel labelNext;

        /// <summary>
        /// Gets or sets the time to wait in milliseconds.
        /// </summary>
        /// <value>The time to wait in milliseconds.</value>
        public float Milliseconds {
            get {
                return (float)this.duration.TotalMilliseconds;
            }
            set {
                this.duration = TimeSpan.FromMilliseconds(value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Curling09.TimedTextScreen"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        public TimedTextScreen(string message) : base(message) {
        }

        /// <summary>
        /// Update the screen.
        /// </summary>
        /// <param name="gameTime">State snapshot of the game's timing values.</param>
        /// <param name="otherScreenHasFocus"><c>true</c> if another screen has focus</param>
        /// <param name="coveredByOtherScreen"><c>true</c> if this screen is covered
        ///                 by another screen.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                bool coveredByOtherScreen) {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Counts only while incomplete; after that the Next label stays fully visible.
            if (!this.timerComplete) {
                this.elapsed += gameTime.ElapsedGameTime;
                if (this.elapsed >= this.duration) {
                    this.timerComplete = true;
                    // The Next label is dimmed to 0.5 until the wait ends and full brightness
                    // shows the player can go on.
                    this.labelNext.Style.Visibility = 1;
                }
            }
            PlayerIndex controller;
            // Back is ignored while the wait runs or another screen has focus. Only the
            // controlling player's back press exits.
            if (!otherScreenHasFocus && this.timerComplete && this.ScreenManager.InputManager.IsBack(
                    this.ControllingPlayer, out controller)) {
                this.Exit();
            }
        }

        /// <summary>
        /// Adds the labels.
        /// </summary>
        /// <param name="dialog">Dialog.</param>
        protected override void AddLabels(ContentDialogBase dialog) {
            // Must run before the first Update, which sets labelNext's visibility.
            this.labelNext = new ImageLabel();
            this.labelNext.SpriteBatch = this.SpriteBatch;
            this.labelNext.Image = this.Game.Content.Load<Texture2D>("button-back");
            this.labelNext.Text = "Next";
            this.labelNext.Spacing = 5;
            this.labelNext.Style.ForeColor = Color.White;
            this.labelNext.Style.Font = this.ScreenManager.DefaultFont;
            this.labelNext.Style.Visibility = 0.5f;
            dialog.AddLabel(this.labelNext);
        }
    }
}
