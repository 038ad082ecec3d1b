/*
 * Shows a controller layout image in a dialog, choosing the left-handed image when the primary
 * player's options move with the right thumbstick. LoadContent loads the image and sizes the
 * dialog to it, so it must run before SetContentPosition or SetMaximumContentWidth, which read the
 * texture. Layout then places the image PADDING inside the content area and offers only
 * CancelLabel.
 */
using dadooGames.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using dadooGames;
using System;
using Microsoft.Xna.Framework;

namespace Curling09
{
    public class ControlsDialog : ContentDialogBase
    {
        private const int PADDING = 15;
        private Texture2D texture;
        private Rectangle textureDestination;

        public ImageLabel CancelLabel { get; set; }

        public override void LoadContent()
        {
		    // Falls back to the primary player's index when Controller has no value.
		    var playerIndex = Controller.GetValueOrDefault(ScreenManager.Current.PrimaryPlayer.PlayerIndex);
            ControllerOptions controllerOptions = ScreenManager.Current.GetControllerOptions(playerIndex);

            if (controllerOptions.MoveWithRightThumbStick == true)
                texture = Content.Load<Texture2D>(@"controls-left");
            else
                texture = Content.Load<Texture2D>(@"controls");
            
            // Example: a 600-pixel image with style padding of 10 on each side gives 600 + 30 + 20
            // = 650.
            Style.Width = (int)Math.Ceiling(texture.Width + 2 * PADDING + Style.Padding.X + Style.Padding.Z);
            Style.Height = (int)Math.Ceiling(texture.Height + 2 * PADDING + Style.Padding.Y + Style.Padding.W);
        }

        protected override void SetContentPosition(Vector2 contentPosition)
        {
            textureDestination = new Rectangle();
            textureDestination.X = (int)Math.Ceiling(contentPosition.X) + PADDING;
            textureDestination.Y = (int)Math.Ceiling(contentPosition.Y) + PADDING;
            textureDestination.Width = texture.Width;
            textureDestination.Height = texture.Height;
        }

        protected override float SetMaximumContentWidth(float width)
        {
            // Returns the content's height, which the dialog sizes its box by: the image plus
            // PADDING above and below.
            return texture.Height + 2 * PADDING;
        }

        protected override void DrawContent(Microsoft.Xna.Framework.GameTime gameTime)
        {
            SpriteBatch.Draw(texture, textureDestination, Color.White);
        }

        public override void PerformLayout()
        {
            // Cleared first so repeated layouts don't add CancelLabel again.
            Labels.Clear();
            if (CancelLabel != null)
                Labels.Add(CancelLabel);
            base.PerformLayout();
        }
    }
}
