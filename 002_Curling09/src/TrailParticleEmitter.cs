/*
 * Places trail particles at even spacing along the path of a moving point. Activate resets the
 * wrapped particle system, sets its colors and emits one particle at the start point. Each later
 * Update measures how far the point moved since the previous call, emits one particle per spacing
 * step at positions interpolated along that segment, and carries any unused distance into the next
 * call. Deactivate only stops new emission.
 */
namespace Curling09
{
    using dadooGames;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Emits particles using <see cref="TrailParticleSystem"/> at specified intervals.
    /// </summary>
    public class TrailParticleEmitter
    {
        TrailParticleSystem particleSystem;
        float distanceBetweenParticles;
        /// <summary>
        /// Distance travelled since the last emitted particle that was too short to earn another
        /// one.
        /// </summary>
        float distanceLeftOver;

        Vector3 previousPosition;
        private bool active;

        public ICameraService Camera
        {
            get { return this.particleSystem.Camera; }
            set { this.particleSystem.Camera = value; }
        }

        public float TTL
        {
            get { return this.particleSystem.TTL; }
            set { this.particleSystem.TTL = value; }
        }

        public bool Active
        {
            get { return this.active; }
        }

        public TrailParticleEmitter(Game game, ContentManager contentManager, int maxParticles, float distance)
        {
            this.distanceBetweenParticles = distance;
            this.particleSystem = new TrailParticleSystem(game, contentManager, maxParticles);
            this.particleSystem.Load();
        }

        public void Activate(GameTime gameTime, Vector3 initialPosition, Color startColor, Color endColor)
        {
            this.particleSystem.Reset();
            this.active = true;
            this.distanceLeftOver = 0.0f;

            this.previousPosition = initialPosition;

            this.particleSystem.StartColor = startColor;
            this.particleSystem.EndColor = endColor;

            this.particleSystem.Emit(gameTime, initialPosition);
        }

        public virtual void Deactivate()
        {
            this.active = false;
        }

        public virtual void Reset()
        {
            this.particleSystem.Reset();
        }

        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (!this.active)
            {
                return;
            }

            float distance = (this.previousPosition - newPosition).Length();

            // Skipping a zero move avoids dividing by zero in the lerp amount below.
            if (distance > 0.0f)
            {
                float distanceLeft = this.distanceLeftOver + distance;
                // Starting below zero by the leftover puts the first particle one spacing after
                // the last one, not after this segment's start. With spacing 10, leftover 4 and a
                // move of 25, particles land at 6 and 16 along the segment and 9 is carried over.
                float currentDistance = -this.distanceLeftOver;

                while (distanceLeft > this.distanceBetweenParticles)
                {
                    currentDistance += this.distanceBetweenParticles;
                    distanceLeft -= this.distanceBetweenParticles;
                    float lerpAmount = currentDistance / distance;
                    Vector3 position = Vector3.Lerp(this.previousPosition, newPosition, lerpAmount);
                    this.particleSystem.Emit(gameTime, position);
                }

                this.distanceLeftOver = distanceLeft;
            }

            this.previousPosition = newPosition;
        }

        public void Draw(GameTime gameTime)
        {
            this.particleSystem.Draw(gameTime);
        }
    }
}
