/*
 * Draws a HUD bar showing the match manager's sweeping speed while the current stone has not yet
 * collided. LoadContent centers the background horizontally in the title-safe area, 20 pixels
 * above its bottom, and insets the bar by (8, 3). Draw only issues SpriteBatch.Draw calls, so the
 * caller must have begun the shared SpriteBatch. The background is fully opaque while the speed is
 * above 0 and half transparent otherwise. The bar is drawn only above 0.05 and is cropped to that
 * fraction of its width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using dadooGames.UI;

namespace Curling09
{
    public class SweepingComponent : DrawableGameComponent
    {
        #region Fields

        private Texture2D background;
        private Texture2D bar;

        private Vector2 position;
        private Vector2 barPosition;

        /// <summary>
        /// Tint for the filled part of the bar.
        /// </summary>
        private Color uiColor = new Color(65, 170, 189);

        #endregion

        #region Properties

        public MatchManagerBase MatchManager { get; set; }
        public SpriteBatch SpriteBatch { get; set; }

        #endregion

        #region Constructors

        public SweepingComponent(Game game) : base(game) { }

        #endregion

        #region GameComponent Members

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;
            background = content.Load<Texture2D>(@"HUD/input-sweeping");
            bar = content.Load<Texture2D>(@"HUD/input-sweeping-bar");

            Rectangle safeArea = Game.GraphicsDevice.Viewport.TitleSafeArea;
            // Centering uses integer division, so an odd width difference rounds toward zero.
            position.X = safeArea.X + (safeArea.Width - background.Width) / 2;
            position.Y = safeArea.Bottom - 20;
            
            barPosition = position;
            barPosition.X += 8;
            barPosition.Y += 3;
        }

        #endregion

        #region DrawableGameComponent Members

        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                StonePhysics stone = MatchManager.CurrentStone;

                if (stone != null && !stone.HasCollided)
                {
                    float percent = MatchManager.SweepingSpeed;
                    float alpha = percent > 0 ? 1.0f : 0.5f;

                    SpriteBatch.Draw(background, position, Color.White.WithAlpha(alpha));

                    if (percent > 0.05f)
                    {
                        Rectangle source = new Rectangle();
                        // The source rectangle starts at (0, 0), so the bar fills from the left: a
                        // 200-pixel bar at speed 0.4 shows 80 pixels.
                        source.Width = (int)Math.Ceiling(bar.Width * MatchManager.SweepingSpeed);
                        source.Height = bar.Height;
                        SpriteBatch.Draw(bar, barPosition, source, uiColor.WithAlpha(alpha));
                    }
                }
            }
        }

        #endregion
    }
}
