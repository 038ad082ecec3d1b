namespace Curling09 {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using dadooGames.UI;

    /// <summary>
    /// A dialog that displays match types.
    /// </summary>
    public class MatchTypeDialog : ContentDialogBase {
        /// <summary>
        /// Holds the current match type; the dialog's MatchType property simply reads and writes
        /// it.
        /// </summary>
        private MatchTypeMenu menu;

        /// <summary>
        /// Gets or sets the match type.
        /// </summary>
        /// <value>The match type.</value>
        public MatchType MatchType {
            get {
                return this.menu.MatchType;
            }
            set {
                this.menu.MatchType = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial match type to select.
        /// </summary>
        /// <value>The initial match type.</value>
        public MatchType? InitialMatchType {
            get; set;
        }

        /// <summary>
        /// Gets or sets the label to display that says the player
        /// can accept any selections.
        /// </summary>
        /// <value>The accept label.</value>
        public ImageLabel SelectLabel {
            get; set;
        }

        /// <summary>
        /// Gets or sets the label to display that says the player wants to cancel.
        /// </summary>
        /// <value>The cancel label.</value>
        public ImageLabel CancelLabel {
            get; set;
        }

        /// <summary>
        /// Gets or sets the sound effect to play when the player navigates.
        /// </summary>
        /// <value>The navigate sound effect.</value>
        public SoundEffect NavigateSoundEffect {
            get; set;
        }

        /// <summary>
        /// Occurs when a match type has been selected.
        /// </summary>
        public event EventHandler MatchTypeSelected;

        /// <summary>
        /// Initializes a new instance of the <see cref="MatchTypeDialog"/> class.
        /// </summary>
        public MatchTypeDialog()
            : base() {
            this.menu = new MatchTypeMenu();
        }

        /// <summary>
        /// Loads the graphics content.
        /// </summary>
        public override void LoadContent() {
            this.menu.Enabled = true;
            this.menu.InputManager = ScreenManager.Current.InputManager;
            this.menu.Content = this.Content;
            // The menu takes the dialog's controller so that only the controlling player's input
            // drives it.
            this.menu.Controller = this.Controller;
            this.menu.SpriteBatch = base.SpriteBatch;
            this.menu.Style.Visibility = 1;
            this.menu.ItemStyle.Visibility = 1;
            this.menu.ItemStyle.Font = this.Content.Load<SpriteFont>("Fonts/information");
            this.menu.ItemStyle.ForeColor = Color.White;
            this.menu.ItemStyle.Padding = new Vector4(15, 5, 15, 5);
            this.menu.SelectedItemStyle.Visibility = 1;
            this.menu.SelectedItemStyle.Font = this.Content.Load<SpriteFont>("Fonts/information");
            this.menu.SelectedItemStyle.ForeColor = DrawingHelper.Blue;
            this.menu.SelectedItemStyle.Padding = new Vector4(15, 5, 15, 5);
            // Activated is wired before LoadContent, and SelectionChanged only after it, so
            // selection changes made while loading play no navigation sound.
            this.menu.Activated += new MenuItemEventHandler<string>(
                    this.menu_Activated);
            this.menu.LoadContent();
            this.menu.SelectionChanged += new MenuItemEventHandler<string>(
                    this.OnNavigate);

            // The initial type is applied last, after the menu has loaded its items. That change
            // also runs after OnNavigate is attached, so it may play the navigate sound.
            if (this.InitialMatchType != null) {
                this.MatchType = this.InitialMatchType.Value;
            }
        }

        private void menu_Activated(MenuBase<String> src, MenuItem<String> item) {
            // Raised whenever a menu item is activated; listeners read MatchType to learn which
            // one.
            if (this.MatchTypeSelected != null) {
                this.MatchTypeSelected(this, EventArgs.Empty);
            }
        }

        private void OnNavigate(MenuBase<String> src, MenuItem<String> item) {
            if (this.NavigateSoundEffect != null) {
                this.NavigateSoundEffect.Play();
            }
        }

        /// <summary>
        /// Sets the content position.
        /// </summary>
        /// <param name="contentPosition">Content position.</param>
        protected override void SetContentPosition(Vector2 contentPosition) {
            this.menu.Position = contentPosition;
        }

        /// <summary>
        /// Sets the width available for the content.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <returns>Height of the content after using the width.</returns>
        protected override float SetMaximumContentWidth(float width) {
            this.menu.ClearLayout();
            this.menu.Style.Width = (int)Math.Ceiling(width);
            // Height is the laid-out height plus the top margin minus the bottom margin.
            return this.menu.PerformLayout().Y + this.menu.Style.Margin.Y
                    - this.menu.Style.Margin.W;
        }

        /// <summary>
        /// Draws the content.
        /// </summary>
        /// <param name="gameTime">State snapshot of the game's timing values.</param>
        protected override void DrawContent(GameTime gameTime) {
            this.menu.Draw(gameTime);
        }

        /// <summary>
        /// Performs the layout.
        /// </summary>
        public override void PerformLayout() {
            // Labels are rebuilt on each layout in select, cancel order; null labels are skipped.
            base.Labels.Clear();
            if (this.SelectLabel != null) {
                base.Labels.Add(this.SelectLabel);
            }
            if (this.CancelLabel != null) {
                base.Labels.Add(this.CancelLabel);
            }
            base.PerformLayout();
        }

        /// <summary>
        /// Updates the dialog.
        /// </summary>
        /// <param name="gameTime">State snapshot of the game's timing values.</param>
        public override void Update(GameTime gameTime) {
            this.menu.Update(gameTime);
        }
    }
}
