using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Curling09
{
    /// <summary>
    /// Holds the particles that emitters add, as ParticleVertex entries in a ring: once it is full,
    /// a new particle replaces the oldest.
    /// </summary>
    public class ParticleSystem
    {
        const int MAX_PARTICLES = 1000;

        ParticleVertex[] particles = new ParticleVertex[MAX_PARTICLES];
        int firstFreeParticle;
        Random random = new Random();
        Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Adds a particle at the position, moving with the velocity, stamped with the time it was
        /// added and a random value for per-particle variation.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            particles[firstFreeParticle].Random = new Color((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
            particles[firstFreeParticle].Time = (float)clock.Elapsed.TotalSeconds;

            firstFreeParticle = (firstFreeParticle + 1) % MAX_PARTICLES;
        }
    }
}
