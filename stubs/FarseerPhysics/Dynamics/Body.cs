// Stand-in for the Body of the Farseer 2.x-era physics API (FarseerGames.FarseerPhysics.Dynamics), which no package
// serves: a rigid body in the plane that PhysicsSimulator moves. Own code, written from the game's calls.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body in the plane. Impulses change its velocity at once; forces are gathered until the
    /// next PhysicsSimulator.Update, which applies them over its whole step and then clears them.
    /// </summary>
    public class Body
    {
        private Vector2 force;

        internal Body(float mass, float momentOfInertia)
        {
            Mass = mass;
            MomentOfInertia = momentOfInertia;
            TimeWarp = 1f;
        }

        internal float Mass { get; private set; }
        internal float MomentOfInertia { get; private set; }

        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }

        /// <summary>
        /// Drag force per unit of velocity, against the motion: the body slows by this much over
        /// mass each second, so from speed v it slides v * mass / coefficient before it stops.
        /// </summary>
        public float LinearDragCoefficient { get; set; }

        /// <summary>
        /// Drag torque per unit of angular velocity, against the spin.
        /// </summary>
        public float RotationalDragCoefficient { get; set; }

        /// <summary>
        /// Scales the simulator's time step for this body: 3 runs it three times as fast.
        /// </summary>
        public float TimeWarp { get; set; }

        public void ApplyImpulse(Vector2 impulse)
        {
            LinearVelocity += impulse / Mass;
        }

        public void ApplyAngularImpulse(float impulse)
        {
            AngularVelocity += impulse / MomentOfInertia;
        }

        public void ApplyForce(ref Vector2 force)
        {
            this.force += force;
        }

        /// <summary>
        /// Applies gravity, the gathered force and the drag over a step of dt, scaled by TimeWarp.
        /// Drag takes at most the whole velocity in one step; it never reverses it.
        /// </summary>
        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            float step = dt * TimeWarp;
            LinearVelocity += (gravity + force / Mass) * step
                - LinearVelocity * Math.Min(1f, LinearDragCoefficient * step / Mass);
            AngularVelocity -= AngularVelocity * Math.Min(1f, RotationalDragCoefficient * step / MomentOfInertia);
        }

        internal void IntegratePosition(float dt)
        {
            float step = dt * TimeWarp;
            Position += LinearVelocity * step;
            Rotation += AngularVelocity * step;
        }

        internal void ClearForce()
        {
            force = Vector2.Zero;
        }
    }
}
