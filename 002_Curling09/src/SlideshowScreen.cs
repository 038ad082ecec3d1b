/*
 * Popup screen that pages through slide textures in a dialog over a dimmed background. Callers or
 * subclasses add slides and set the texts before LoadContent. LoadContent builds the dismiss, next
 * and previous labels, wires index changes to label dimming, sound and the page counter, and lays
 * the dialog out. HandleInput maps B to dismissal and d-pad left and right to paging, with a
 * failure sound when a move fails.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using dadooGames.UI;

namespace Curling09
{
    public class SlideshowScreen : GameScreen
    {
        public event EventHandler<EventArgs> Dismissed;
        public string NextText { get; set; }
        public string PreviousText { get; set; }
        public string DismissText { get; set; }
        public Color BackColor { get { return dialog.BackColor; } set { dialog.BackColor = value; } }
        public float OverlayTransparency { get; set; }
        public string Title { get; set; }
        public SoundEffect NavigationSound { get; set; }
        public SoundEffect NavigationFailedSound { get; set; }

        public bool ShrinkToFit { get { return dialog.ShrinkToFit; } set { dialog.ShrinkToFit = value; } }

        public SlideshowScreen()
        {
            IsPopup = true;
            NextText = Resources.Slideshow_Next;
            PreviousText = Resources.Slideshow_Previous;
            DismissText = Resources.Slideshow_Dismiss;
            OverlayTransparency = 0.7f;
            dialog = new SlideshowDialog();
            dialog.BackColor = DrawingHelper.Blue;
        }

        /// <summary>
        /// Slides go straight into the dialog. Adding them before LoadContent lets the initial
        /// title counter and the layout include them.
        /// </summary>
        public void AddSlide(Texture2D texture)
        {
            dialog.AddSlide(texture);
        }

        SlideshowDialog dialog;
        SpriteBatch spriteBatch;
        Rectangle fullScreen;

        ImageLabel dialogPrevious;
        ImageLabel dialogNext;

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            // Both sounds are loaded here, so values set before LoadContent are replaced.
            NavigationSound = Game.Content.Load<SoundEffect>("Sounds/Menu/activate");
            NavigationFailedSound = Game.Content.Load<SoundEffect>("Sounds/Menu/activate-fail");

            fullScreen.X = 0;
            fullScreen.Y = 0;
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

            ImageLabel dismissLabel = new ImageLabel();
            dismissLabel.SpriteBatch = spriteBatch;
            dismissLabel.Image = Game.Content.Load<Texture2D>("button-B");
            dismissLabel.Text = DismissText;
            dismissLabel.Spacing = 5;
            dismissLabel.SpriteBatch = spriteBatch;
            dismissLabel.Style.ForeColor = Color.White;
            dismissLabel.Style.Font = ScreenManager.DefaultFont;
            dismissLabel.Style.Margin = new Vector4(0, 0, 15, 0);

            dialogNext = new ImageLabel();
            dialogNext.SpriteBatch = spriteBatch;
            dialogNext.Image = Game.Content.Load<Texture2D>("button-dpad-right");
            dialogNext.Text = NextText;
            dialogNext.Spacing = 5;
            dialogNext.SpriteBatch = spriteBatch;
            dialogNext.Style.ForeColor = Color.White;
            dialogNext.Style.Font = ScreenManager.DefaultFont;
            dialogNext.Style.Margin = new Vector4(0, 0, 15, 0);

            dialogPrevious = new ImageLabel();
            dialogPrevious.SpriteBatch = spriteBatch;
            dialogPrevious.Image = Game.Content.Load<Texture2D>("button-dpad-left");
            dialogPrevious.Text = PreviousText;
            dialogPrevious.Spacing = 5;
            dialogPrevious.SpriteBatch = spriteBatch;
            dialogPrevious.Style.ForeColor = Color.White;
            dialogPrevious.Style.Font = ScreenManager.DefaultFont;
            dialogPrevious.Style.Margin = new Vector4(0, 0, 15, 0);


            dialog.Title = Title;
            dialog.TitleColor = Color.White;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.SpriteBatch = spriteBatch;
            dialog.Controller = this.ControllingPlayer;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1;
            dialog.Style.Font = ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(20);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;
            dialog.DismissLabel = dismissLabel;
            dialog.NextLabel = dialogNext;
            dialog.PreviousLabel = dialogPrevious;
            var titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // Only the width is set here, at half the title-safe width, for example 600 for a 1200
            // wide area.
            dialog.Style.Width = titleSafeArea.Width / 2;

            // Previous starts at half visibility before any index change, while Next starts fully
            // visible.
            float disabled = 0.5f;
            dialogPrevious.Style.Visibility = disabled;
            // On each index change the labels are dimmed at the ends. With 9 slides, index 0 dims
            // Previous, index 8 dims Next, and any index between shows both fully. The navigation
            // sound then plays and the counter is refreshed.
            dialog.CurrentIndexChanged += (o, e) =>
            {
                int index = dialog.CurrentIndex;
                dialogPrevious.Style.Visibility = (index > 0 ? 1 : disabled);
                dialogNext.Style.Visibility = (index < dialog.SlideCount - 1 ? 1 : disabled);
                if (NavigationSound != null) NavigationSound.Play();
                UpdateTitleForCurrentIndex();
            };
            // Called once here so the first title already carries its counter before any
            // navigation.
            UpdateTitleForCurrentIndex();
            dialog.PerformLayout();
        }

        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            PlayerIndex pi;
            // ControllingPlayer may be null to accept any pad. pi names the pad that pressed B,
            // which is stored as ControllingPlayer before Dismissed is raised and the screen
            // exits.
            if (input.IsB(ControllingPlayer, out pi))
            {
                ControllingPlayer = pi;
                if (Dismissed != null) Dismissed(this, EventArgs.Empty);
                Exit();
            }

            // Left wins over right in the same frame because of the else. PreviousSlide and
            // NextSlide return false when they do not move, which plays the failure sound.
            if (input.IsLeft(ControllingPlayer, out pi))
            {
                if (!dialog.PreviousSlide() && NavigationFailedSound != null)
                {
                    NavigationFailedSound.Play();
                }
            }
            else if (input.IsRight(ControllingPlayer, out pi))
            {
                if (!dialog.NextSlide() && NavigationFailedSound != null)
                {
                    NavigationFailedSound.Play();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Black with OverlayTransparency as its alpha (0.7 by default) covers the full
            // viewport, and the dialog is then drawn over it in the same batch.
            spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));
            dialog.Draw(gameTime);
            spriteBatch.End();
        }

        protected virtual void UpdateTitleForCurrentIndex()
        {
            // The counter is rebuilt from the unchanged Title each time, so suffixes never pile
            // up: Title "Tips" at index 2 of 9 slides becomes "Tips (3/9)". A null or empty Title
            // leaves the dialog title untouched.
            if (!String.IsNullOrEmpty(Title))
            {
                dialog.Title = Title + " (" + (dialog.CurrentIndex + 1) + "/" + dialog.SlideCount + ")";
            }
        }
    }
}
