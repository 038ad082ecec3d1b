/*
 * Draws particle trails behind stones during a shot. One longer-lived trail follows the thrown
 * stone, and a fixed pool of shorter trails is handed out in order to stones that get hit. A list
 * of stone sequence numbers gives each stone at most one trail per shot. Update, Draw and
 * Deactivate visit only the pool entries below nextTrailIndex. Reset frees the used trails and the
 * list between shots. LoadContent creates every emitter, so it must run before Camera is used or
 * any trail is activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Curling09
{
    public class ShotTrailComponent : DrawableGameComponent
    {
        private StonePhysicsTrailParticleEmitter currentTrail;
        private StonePhysicsTrailParticleEmitter[] trails;
        /// <summary>
        /// Number of pool trails handed out this shot. It is also the bound for every loop over
        /// trails.
        /// </summary>
        private int nextTrailIndex;

        private List<int> stoneIDs;

        public int MaxTrails { get; set; }

        public dadooGames.ICameraService Camera
        {
            get
            {
                return currentTrail.Camera;
            }
            set
            {
                currentTrail.Camera = value;
                for (int i = 0; i < nextTrailIndex; i++)
                {
                    trails[i].Camera = value;
                }
            }
        }

        public ShotTrailComponent(Game game)
            : base(game)
        {
            stoneIDs = new List<int>();
            MaxTrails = 10;
        }

        protected override void LoadContent()
        {
            currentTrail = new StonePhysicsTrailParticleEmitter(Game, Game.Content, 1000, 1);
            currentTrail.TTL = 1.5f;

            // Clamping keeps the pool at one trail or more. Changing MaxTrails after LoadContent
            // does not resize the pool.
            MaxTrails = Math.Max(MaxTrails, 1);

            trails = new StonePhysicsTrailParticleEmitter[MaxTrails];
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i] = new StonePhysicsTrailParticleEmitter(Game, Game.Content, 300, 1);
                trails[i].TTL = 1.0f;
            }
        }

        public void ActivateCurrent(GameTime gameTime, StonePhysics stoneData)
        {
            // A stone that already has a trail this shot, as the current or a hit stone, is
            // ignored.
            if (!stoneIDs.Contains(stoneData.Stone.Sequence))
            {
                currentTrail.Activate(gameTime, stoneData);
                stoneIDs.Add(stoneData.Stone.Sequence);
            }
        }

        public void ActivateCollision(GameTime gameTime, StonePhysics stoneData)
        {
            if (!stoneIDs.Contains(stoneData.Stone.Sequence))
            {
                // When the pool is full, the extra hit stone gets no trail and is not recorded.
                // Later calls for it fail the same way until Reset.
                if (nextTrailIndex < trails.Length)
                {
                    stoneIDs.Add(stoneData.Stone.Sequence);
                    trails[nextTrailIndex].Activate(gameTime, stoneData);
                    nextTrailIndex++;
                }
            }
        }

        public void Deactivate()
        {
            currentTrail.Deactivate();
            for (int i = 0; i < nextTrailIndex; i++)
            {
                trails[i].Deactivate();
            }
        }

        public void Reset()
        {            
            currentTrail.Reset();
            for (int i = 0; i < nextTrailIndex; i++)
            {
                trails[i].Reset();
            }
            // Rewinding the index returns every pool trail for reuse on the next shot.
            nextTrailIndex = 0;
            stoneIDs.Clear();
        }

        public override void Update(GameTime gameTime)
        {
            currentTrail.Update(gameTime);
            for (int i = 0; i < nextTrailIndex; i++)
            {
                trails[i].Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            currentTrail.Draw(gameTime);
            for (int i = 0; i < nextTrailIndex; i++)
            {           
                trails[i].Draw(gameTime);
            }
        }

        private class StonePhysicsTrailParticleEmitter : TrailParticleEmitter
        {
            private StonePhysics stone;

            public StonePhysicsTrailParticleEmitter(Game game, Microsoft.Xna.Framework.Content.ContentManager contentManager, int maxParticles, float distance)
                : base(game, contentManager, maxParticles, distance)
            {
            }

            public override void Deactivate()
            {
                base.Deactivate();
                this.stone = null;
            }

            public void Activate(GameTime gameTime, StonePhysics stoneData)
            {
                this.stone = stoneData;

                var innerColor = stoneData.Color;
                // Team colours at index 1 or 3 in TEAM_COLORS get stronger alphas (112 inner, 48
                // outer) than the rest (48, 16). A colour missing from the list gets -1 from
                // IndexOf and so the weaker pair.
                innerColor.A = (byte)(CurlingGame.TEAM_COLORS.IndexOf(innerColor) == 1 || CurlingGame.TEAM_COLORS.IndexOf(innerColor) == 3 ? 112 : 48);

                var outerColor = stoneData.Color;
                outerColor.A = (byte)(CurlingGame.TEAM_COLORS.IndexOf(outerColor) == 1 || CurlingGame.TEAM_COLORS.IndexOf(outerColor) == 3 ? 48 : 16);

                Activate(gameTime, stoneData.Position3D, innerColor, outerColor);
            }

            public void Update(GameTime gameTime)
            {
                // Feeds the emitter the stone's 3D position each frame while active. After
                // Deactivate, stone is null and the trail stops following.
                if (this.stone != null && this.Active)
                {
                    Update(gameTime, this.stone.Position3D);
                }
            }
        }
    }
}
