/*
 * Draws the target-practice overlay on the map: a spinning marker at the current target and a
 * marker for each stone in play or ghost stone. Draw updates the spin angle and then hands off to
 * the base Draw. Simulation positions are mapped to the screen with the base class's
 * SimulationToScreen, and the base class's scale, hog line and background area set where the
 * markers go.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using dadooGames.UI;


namespace Curling09
{
    public class TargetsMapComponent : MapComponentBase
    {
        private TargetMatchManager matchManager;
        public float SpinSpeed { get; set; }

        private Texture2D stone;
        private Texture2D target;
        private Point stoneOffset;

        private float rotation = 0f;

        public TargetsMapComponent(Game game, TargetMatchManager manager)
            : base(game)
        {
            matchManager = manager;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            target = Game.Content.Load<Texture2D>("HUD/map-target");
            stone = Game.Content.Load<Texture2D>("HUD/map-stone");

            // Shift the background down a bit to make room for the stones
            backgroundArea.Y += stone.Height;

            // Stone radius in pixels on each axis, truncated toward zero; the stone rectangle is
            // twice this on each side.
            stoneOffset.X = (int)(scale.X * StonePhysics.RADIUS);
            stoneOffset.Y = (int)(scale.Y * StonePhysics.RADIUS);
        }

        public override void Draw(GameTime gameTime)
        {
            // The angle grows with total game seconds, SpinSpeed and the horizontal map scale, so
            // a SpinSpeed of 0 keeps the target still. It is drawn negated below.
            rotation = (float)gameTime.TotalGameTime.TotalSeconds * this.SpinSpeed * scale.X;
            base.Draw(gameTime);
        }

        protected override void DrawManagerSpecificInformation()
        {
            // Draw the target
            Vector2 position;
            SimulationToScreen(matchManager.CurrentTarget.Position, out position);

            // Divisor for the sprite scale: an Extent of 2.4 gives 3.92, so the texture is drawn
            // at scale / 3.92, and a larger Extent draws it smaller.
            float size = matchManager.CurrentTarget.Extent / 2.4f * 1.96f * 2.0f;
            SpriteBatch.Draw(target, position, null, Color.HotPink, -rotation,
               new Vector2(target.Width / 2, target.Height / 2), (1 / size) * scale, SpriteEffects.None, 0);

            // Draw stone positions
            if (matchManager.Physics != null)
            {
                Vector2 stonePos;
                Rectangle rect = new Rectangle();

                foreach (StonePhysics stone in matchManager.Physics)
                {
                    // Only the stone in play and ghost stones are marked; ghosts use alpha 0.5
                    // instead of 1.
                    if (stone.Current || stone.IsGhost)
                    {
                        SimulationToScreen(stone.Position, out stonePos);

                        // Stones that have not passed the hog line are pinned to a strip outside
                        // the background: below it in forward view and above it otherwise.
                        // LoadContent moved the background down by one stone height to make that
                        // room.
                        if (stone.Position.Y <= hogLine)
                        {
                            if (IsForwardView)
                                stonePos.Y = backgroundArea.Bottom + this.stone.Height;
                            else
                                stonePos.Y = backgroundArea.Y - this.stone.Height;
                        }

                        rect.X = (int)stonePos.X - stoneOffset.X;
                        rect.Y = (int)stonePos.Y - stoneOffset.Y;
                        rect.Width = stoneOffset.X * 2;
                        rect.Height = stoneOffset.Y * 2;

                        // The same texture is drawn twice in the same rectangle, once in white and
                        // once tinted with the stone's color.
                        SpriteBatch.Draw(this.stone, rect, Color.White.WithAlpha(stone.Current ? 1.0f : 0.5f));
                        SpriteBatch.Draw(this.stone, rect, stone.Color.WithAlpha(stone.Current ? 1.0f : 0.5f));
                    }
                }
            }
        }
    }
}
