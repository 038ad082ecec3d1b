/*
 * Tutorial shot step that shows a description at the bottom center while the player lines up the
 * shot and removes it when the shot starts. Activate adds the screen before the base hooks the
 * match events. OnShooting, which the base shooting handler calls, closes the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class DescribedFullShotTutorialStep : FullShotTutorialStep
    {
        GameScreen screen;

        public string DescriptionText { get; set; }
        public Texture2D DescriptionImage { get; set; }

        public override void Activate()
        {
            // An image takes precedence over text. With neither set, no screen is added and
            // OnShooting does nothing.
            if (DescriptionImage != null)
            {
                screen = new ImageScreen(DescriptionImage)
                {
                    OverlayTransparency = 0,
                    HorizontalAligment = dadooGames.UI.AlignmentX.Center,
                    VerticalAligment = dadooGames.UI.AlignmentY.Bottom
                };
                ScreenManager.Current.AddScreen(screen, ControllingPlayer);
            }
            else if(!string.IsNullOrEmpty(DescriptionText))
            {
                screen = new TextScreen(DescriptionText)
                {
                    OverlayTransparency = 0,
                    HorizontalAligment = dadooGames.UI.AlignmentX.Center,
                    VerticalAligment = dadooGames.UI.AlignmentY.Bottom
                };
                ScreenManager.Current.AddScreen(screen, ControllingPlayer);
            }
            base.Activate();
        }

        protected override void OnShooting()
        {
            if (screen != null)
            {
                screen.Exit();
                // Clearing the field stops a second call from exiting the same screen again.
                screen = null;
            }
        }
    }
}
