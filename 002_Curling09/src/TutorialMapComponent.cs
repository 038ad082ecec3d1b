/*
 * Draws each active stone from the tutorial match physics onto the rink map, tinted with its team
 * colour. Stones that have not yet passed the hog line are moved to a strip one stone height
 * beyond the map edge, below it in forward view and above it otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using dadooGames;
using dadooGames.UI;
using CurlingGameCommon;

namespace Curling09
{
    public class TutorialMapComponent : MapComponentBase
    {

        TutorialMatchManager matchManager;
        Texture2D stone;
        Microsoft.Xna.Framework.Point stoneOffset;

        public TutorialMapComponent(Game game, TutorialMatchManager manager)
            : base(game)
        {
            matchManager = manager;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            stone = Game.Content.Load<Texture2D>("HUD/map-stone");

            // Moves the map area down by one stone texture height, leaving space at the top for
            // stones parked above the map.
            backgroundArea.Y += stone.Height;

            // Half of the on-screen stone box, the physics radius converted to pixels per axis;
            // with scale.X of 40 and a radius of 0.15 it is 6, giving a 12-pixel-wide box.
            stoneOffset.X = (int)(scale.X * StonePhysics.RADIUS);
            stoneOffset.Y = (int)(scale.Y * StonePhysics.RADIUS);
        }

        protected override void DrawManagerSpecificInformation()
        {
            if (matchManager.Physics != null)
            {
                Vector2 drawPosition;
                Microsoft.Xna.Framework.Rectangle drawBounds = new Microsoft.Xna.Framework.Rectangle();
                // The loop variable hides the texture field, so the texture is reached as
                // this.stone.
                foreach (StonePhysics stone in matchManager.Physics)
                {
                    if (stone.Active)
                    {
                        SimulationToScreen(stone.Position, out drawPosition);

                        // if stone hasn't crossed hogline
                        if (stone.Position.Y <= hogLine)
                        {
                            // place it just below or above the main map
                            if (IsForwardView)
                            {
                                // Only the vertical position is replaced; the stone keeps its
                                // mapped X across the rink.
                                drawPosition.Y = backgroundArea.Bottom + this.stone.Height;
                            }
                            else
                            {
                                drawPosition.Y = backgroundArea.Y - this.stone.Height;
                            }
                        }

                        // Subtracting the half-size centres the box on the stone's point.
                        drawBounds.X = (int)drawPosition.X - stoneOffset.X;
                        drawBounds.Y = (int)drawPosition.Y - stoneOffset.Y;
                        drawBounds.Width = stoneOffset.X * 2;
                        drawBounds.Height = stoneOffset.Y * 2;
                        SpriteBatch.Draw(this.stone, drawBounds, stone.Color);
                    }
                }
            }
        }
    }
}
