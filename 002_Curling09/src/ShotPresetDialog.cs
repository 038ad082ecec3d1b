using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    /// <summary>
    /// Provides an implementation of a <see cref="ContentDialogBase"/> to display a list
    /// of <see cref="ShotPreset"/> instances.
    /// </summary>
    public class ShotPresetDialog : ContentDialogBase
    {
        private const int PADDING = 15;

        private ShotPresetMenu menu;
        private ShotPresetPreview preview;

        /// <summary>
        /// Gets the selected shot to preview.
        /// </summary>
        public ShotPreset ShotPreset
        {
            get { return this.menu.SelectedShot; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ImageLabel"/> to display in the bottom left
        /// corner that represents the Select button.
        /// </summary>
        public ImageLabel SelectLabel { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ImageLabel"/> to display in the bottom left
        /// corner that represents the Cancel button.
        /// </summary>
        public ImageLabel CancelLabel { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="SoundEffect"/> to play when navigating the menu.
        /// </summary>
        public SoundEffect NavigateSoundEffect { get; set; }

        /// <summary>
        /// Constructs an instance of <see cref="ShotPresetDialog"/>.
        /// </summary>
        public ShotPresetDialog()
        {
            this.menu = new ShotPresetMenu();
        }

        /// <inheritdoc />
        public override void LoadContent()
        {
            this.menu.Enabled = true;
            this.menu.InputManager = ScreenManager.Current.InputManager;
            this.menu.Content = this.Content;
            this.menu.SpriteBatch = this.SpriteBatch;
            this.menu.Style.Visibility = 1f;
            // The preview must exist before this handler runs; it is only created later in this
            // method, so the menu must not change its selection before that.
            this.menu.SelectionChanged += (sender, item) =>
                {
                    this.preview.CurrentShot = this.menu.SelectedShot;
                };
            this.menu.ItemStyle.Visibility = 1f;
            this.menu.ItemStyle.Font = this.Content.Load<SpriteFont>(
                @"Fonts/information");
            this.menu.ItemStyle.ForeColor = Color.White;
            this.menu.ItemStyle.Padding = new Vector4(15, 5, 15, 5);
            this.menu.SelectedItemStyle.Visibility = 1f;
            this.menu.SelectedItemStyle.Font = this.Content.Load<SpriteFont>(
                @"Fonts/information");
            this.menu.SelectedItemStyle.ForeColor = DrawingHelper.Blue;
            this.menu.SelectedItemStyle.Padding = new Vector4(15, 5, 15, 5);
            this.menu.SelectionChanged += this.OnNavigate;
            this.menu.LoadContent();

            this.preview = new ShotPresetPreview();
            this.preview.Content = this.Content;
            this.preview.SpriteBatch = this.SpriteBatch;
            this.preview.GraphicsDevice = this.GraphicsDevice;
            this.preview.Style.Visibility = 1f;
            this.preview.Background = this.Content.Load<Texture2D>("HUD/preview-background");
            this.preview.Stone = this.Content.Load<Texture2D>("HUD/preview-stone");
            this.preview.Style.Width = 176;
            // Same 176 by 300 size as the HUD map, so the preview matches the map view.
            this.preview.Style.Height = 300;
            this.preview.LoadContent();
        }

        /// <summary>
        /// Adds a shot that can be previewed.
        /// </summary>
        /// <param name="text">The text to display for the menu item.</param>
        /// <param name="shot">The shot to preview.</param>
        public void AddShot(string text, ShotPreset shot)
        {
            this.menu.AddItem(text, shot);
        }

        /// <summary>
        /// Resets the menu by clearing the menu item selection.
        /// </summary>
        public void ClearSelection()
        {
            this.menu.ClearSelection();
        }

        /// <inheritdoc />
        protected override void SetContentPosition(Vector2 contentPosition)
        {
            this.preview.Position = contentPosition;

            // The menu sits to the right of the preview, separated by PADDING.
            this.menu.Position = new Vector2(
                contentPosition.X + this.preview.Style.Width.GetValueOrDefault() + PADDING,
                contentPosition.Y);
        }

        /// <inheritdoc />
        protected override float SetMaximumContentWidth(float width)
        {
            Vector2 minimumSize = new Vector2(
                this.preview.Style.Width.GetValueOrDefault() + PADDING,
                this.preview.Style.Height.GetValueOrDefault());

            this.menu.ClearLayout();
            // The menu takes whatever width is left after the preview and the gap, rounded up to
            // whole pixels.
            this.menu.Style.Width = (int)System.Math.Ceiling(width - minimumSize.X);

            this.menu.PerformLayout();
            this.preview.PerformLayout();

            // The height returned is the preview height plus the menu's top and bottom margins and
            // one PADDING.
            return minimumSize.Y + this.menu.Style.Margin.Y + this.menu.Style.Margin.W + PADDING;
        }

        /// <inheritdoc />
        protected override void DrawContent(GameTime gameTime)
        {
            this.menu.Draw(gameTime);
            this.preview.Draw(gameTime);
        }

        /// <summary>
        /// Performs the layout.
        /// </summary>
        public override void PerformLayout()
        {
            // Rebuilt on every layout so labels set or cleared since the last layout are shown as
            // they are now.
            this.Labels.Clear();

            if (this.SelectLabel != null)
            {
                this.Labels.Add(SelectLabel);
            }

            if (this.CancelLabel != null)
            {
                this.Labels.Add(CancelLabel);
            }

            base.PerformLayout();
        }

        /// <inheritdoc />
        public override void Update(GameTime gameTime)
        {
            // Only the menu takes input; the preview changes through SelectionChanged.
            this.menu.Update(gameTime);
        }

        private void OnNavigate(MenuBase<string> src, MenuItem<string> item)
        {
            if (this.NavigateSoundEffect != null)
            {
                this.NavigateSoundEffect.Play();
            }
        }
    }
}
