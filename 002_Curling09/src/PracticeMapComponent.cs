using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Curling09.Net;
using Curling09.AI;

namespace Curling09
{
    /// <summary>
    /// Represents a map component that works with the PracticeMatchManager to reveal
    /// stone locations.
    /// </summary>
    public class PracticeMapComponent : MapComponentBase
    {
        private PracticeMatchManager matchManager;
        protected Texture2D cursor;        
        private Texture2D stone;
        private Point stoneOffset;


        /// <summary>
        /// Gets/sets the provider that will be used to show the cursor.  This is used as a method
        /// to display the skip or other team member's target location, not simply the edit cursor.
        /// </summary>
        public PracticeStoneTargetProvider EditCursor { get; set; }


        /// <summary>
        /// Initializes a new instance of the PracticeMapComponent class.
        /// </summary>
        /// <param name="game">The Game object for the component to run in.</param>
        /// <param name="manager">The PracticeMatchManager object that identifies the physics for the match.</param>
        public PracticeMapComponent(Game game, PracticeMatchManager manager)
            : base(game)
        {
            matchManager = manager;
        }


        /// <summary>
        /// Loads content.
         /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            cursor = Game.Content.Load<Texture2D>("HUD/map-editcursor");            
            stone = Game.Content.Load<Texture2D>("HUD/map-stone");            
            
            //  Need to fit the stones into the playing area of the map.  So shift the map down by the
            //  size of a stone.
            backgroundArea.Y += stone.Height;

            // 2.4 is the stone radius in simulation units, scaled to map pixels.
            stoneOffset.X = (int)(scale.X * StonePhysics.RADIUS);
            stoneOffset.Y = (int)(scale.Y * StonePhysics.RADIUS);
        }


        /// <summary>
        /// Draws the stones on the map.
        /// </summary>
        protected override void DrawManagerSpecificInformation()
        {
            if (matchManager.Physics != null)
            {
                Vector2 pos;
                Rectangle dest = new Rectangle();

                foreach (StonePhysics sp in matchManager.Physics)
                {
                    if (sp.Active == true)
                    {
                        SimulationToScreen(sp.Position, out pos);

                        //  If above the hog line, keep the stone visible on the mao.                        
                        if (sp.Position.Y <= hogLine)
                        {
                            if (IsForwardView == true)
                            {
                                pos.Y = backgroundArea.Bottom + stone.Height;
                            }
                            else
                            {
                                pos.Y = backgroundArea.Y - stone.Height;
                            }
                        }

                        dest.X = (int)pos.X - stoneOffset.X;
                        dest.Y = (int)pos.Y - stoneOffset.Y;
                        dest.Width = (stoneOffset.X * 2);
                        dest.Height = (stoneOffset.Y * 2);
                        SpriteBatch.Draw(stone, dest, sp.Color);
                    }
                }
            }

            // EditCursor is read without a null check and must be set before drawing.
            Vector2? target = EditCursor.TargetPosition;
            if (target.HasValue == true)
            {
                Vector2 pos;
                SimulationToScreen(target.Value, out pos);

                pos.X -= cursor.Width / 2;
                // The cursor is anchored at its bottom centre, so the tip points at the target.
                pos.Y -= cursor.Height;
                SpriteBatch.Draw(cursor, pos, EditCursor.Color);
            }
        }
    }
}
