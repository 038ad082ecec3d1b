/*
 * Draws the stones of a traditional match on the HUD map and keeps per-end state through match
 * manager events. LoadContent loads the stone and halo textures, sizes them from the stone radius
 * and the map scale, and subscribes to ShotCompleted and EndStarted. At the start of each end the
 * map is locked while the free guard rule applies, and it unlocks once that many shots have
 * completed. Each completed shot also refreshes the counting display. The per-frame draw pulses a
 * halo behind counting stones and draws the other stones at half opacity.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using dadooGames;
using Curling09.Data;

namespace Curling09
{
    public class TraditionalMapComponent : MapComponentBase
    {
        private TraditionalMatchManager matchManager;

        private Texture2D stone;
        private Texture2D halo;

        private Point stoneOffset;
        private Point haloOffset;

        private float totalSeconds;

        private int numStonesThrown;

        public TraditionalMapComponent(Game game, TraditionalMatchManager manager)
            : base(game)
        {
            this.matchManager = manager;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            this.stone = Game.Content.Load<Texture2D>("HUD/map-stone");
            this.halo = Game.Content.Load<Texture2D>("HUD/map-stone-shot");

            // draw everything one stone height down
            this.backgroundArea.Y += stone.Height;

            // Half the drawn size: the physics radius scaled into map pixels. Each stone rectangle
            // spans twice this around its centre.
            stoneOffset.X = (int)(scale.X * StonePhysics.RADIUS);
            stoneOffset.Y = (int)(scale.Y * StonePhysics.RADIUS);

            // Scales the halo by its texture size relative to the stone. For example, a 40-pixel
            // halo texture over a 20-pixel stone texture doubles the offset.
            haloOffset.X = (int)((float)stoneOffset.X * (float)halo.Width / stone.Width);
            haloOffset.Y = (int)((float)stoneOffset.Y * (float)halo.Height / stone.Height);

            this.matchManager.ShotCompleted += (e) =>
            {
                var counting = matchManager.Counting;
                if (counting.Count == 0)
                {
                    ClearCountingStones();
                }
                else
                {
                    // Shows the colour of the first counting stone and how many stones are
                    // counting.
                    SetCountingStones(counting[0].Color, counting.Count);
                }
                this.numStonesThrown++;

                // With a FreeGuardRuleCount of 4, the fourth completed shot unlocks the map. A
                // count of 0 means EndStarted never locks it.
                if (this.Locked && this.numStonesThrown >= this.matchManager.FreeGuardRuleCount)
                {
                    this.Locked = false;
                }
            };

            this.matchManager.EndStarted += (e) =>
            {
                this.ClearCountingStones();
                this.numStonesThrown = 0;
                this.Locked = (this.matchManager.FreeGuardRuleCount > 0);
            };
        }

        protected override void DrawManagerSpecificInformation()
        {
            totalSeconds += (float)GameTime.ElapsedGameTime.TotalSeconds;
            // Wrapping keeps the accumulated time small, so the float stays precise over a long
            // match.
            if (totalSeconds > 100.0f)
            {
                totalSeconds -= 100.0f;
            }

            // The sine output maps to 0..1 here and to 0.4..0.6 below. At t = 0, sin is 0, so
            // percent is 0.5 and then 0.4 + 0.1 = 0.5. One full pulse lasts about 1.57 seconds.
            float percent = (float)(Math.Sin(totalSeconds * 4.0f) + 1.0f) / 2.0f;

            // Lerp between 0.4 and 0.6
            percent = 0.40f + (percent * 0.2f);

            Vector2 screenPosition;
            Rectangle r = new Rectangle();

            if (matchManager.Physics != null)
            {
                foreach (var p in matchManager.Physics)
                {
                    if (p.Active)
                    {
                        SimulationToScreen(p.Position, out screenPosition);

                        // A stone with Y at or below hogLine is pinned one stone height beyond the
                        // map. It sits below the bottom edge in forward view and above the top
                        // edge otherwise, instead of at its true position.
                        if (p.Position.Y <= hogLine)
                        {
                            if (this.IsForwardView)
                            {
                                screenPosition.Y = backgroundArea.Bottom + stone.Height;
                            }
                            else
                            {
                                screenPosition.Y = backgroundArea.Y - stone.Height;
                            }
                        }
                        
                        bool isCounting = false;
                        // Only stones that have not collided are checked. A collided stone is
                        // drawn at half opacity even if it is in Counting.
                        if (!p.HasCollided)
                        {
                            isCounting = matchManager.Counting.Contains(p);
                        }
                        if (isCounting)
                        {
                            r.X = (int)screenPosition.X - haloOffset.X;
                            r.Y = (int)screenPosition.Y - haloOffset.Y;
                            r.Width = haloOffset.X * 2;
                            r.Height = haloOffset.Y * 2;

                            // Draws in two passes, a light-grey base and then the team colour,
                            // both at the pulsing alpha.
                            SpriteBatch.Draw(this.halo, r, Color.LightGray.WithAlpha(percent));
                            SpriteBatch.Draw(this.halo, r, p.Color.WithAlpha(percent));
                        }

                        r.X = (int)screenPosition.X - stoneOffset.X;
                        r.Y = (int)screenPosition.Y - stoneOffset.Y;
                        r.Width = stoneOffset.X * 2;
                        r.Height = stoneOffset.Y * 2;

                        // Uses the same two-pass tint as the halo: full opacity for counting
                        // stones and half for the rest.
                        SpriteBatch.Draw(this.stone, r, Color.White.WithAlpha(isCounting ? 1.0f : 0.5f));
                        SpriteBatch.Draw(this.stone, r, p.Color.WithAlpha(isCounting ? 1.0f : 0.5f));
                    }
                }
            }

        }
    }
}
