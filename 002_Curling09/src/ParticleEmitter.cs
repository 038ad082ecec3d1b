using System;
using Microsoft.Xna.Framework;

namespace Curling09
{
    /// <summary>
    /// Emits particles along the path of a moving point at a fixed rate, whatever the frame rate.
    /// </summary>
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;

        /// <summary>
        /// Since we want to emit a continous stream of particles, and the elapsed time will
        /// typically not come out to be an exact whole number of frames, we need to keep
        /// track of the leftover fraction of a particle from the previous frame.
        /// </summary>
        float timeBetweenParticles;
        Vector3 previousPosition;
        float timeLeftOver;

        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond,
                               Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            // particlesPerSecond must be positive; for example 50 gives one particle every 0.02 s.
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        /// <summary>
        /// Updates the emitter, creating the appropriate number of particles in the appropriate locations.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            // Work out how much time has passed since the previous update.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame would divide by zero, so it emits nothing, but it still records
            // the position.
            if (elapsedTime > 0)
            {
                // Work out the velocity of the projectile particle.
                Vector3 velocity = (newPosition - previousPosition) / elapsedTime;

                // Use interpolation to emit as many particles as might have been
                // created in between the previous and latest frame positions.
                float timeToSpend = timeLeftOver + elapsedTime;
                // Starting at minus the leftover time puts the first particle where it would have
                // fallen in the previous frame's time. With 0.012 s left over, a 0.016 s frame and
                // a 0.02 s gap, one particle is emitted at mu 0.5 and 0.008 s carries over.
                float currentTime = -timeLeftOver;

                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    // Compute the interpolation value of this particular particle.
                    float mu = currentTime / elapsedTime;

                    // Work out where this particle should go.
                    Vector3 pos = Vector3.Lerp(previousPosition, newPosition, mu);

                    // Create the particle.
                    particleSystem.AddParticle(pos, velocity);
                }

                // Store any time we didn't use, so it can be part of the next frame.
                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }   
}
