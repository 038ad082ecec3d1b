// Stand-in for the PhysicsSimulator of the Farseer 2.x-era physics API (FarseerGames.FarseerPhysics), which no
// package serves: a small 2D simulator of circles with drag and impulse contacts. Own code, written from the game's calls.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// Moves the bodies and resolves the contacts between their circles. Each step integrates
    /// velocity (gravity, force, drag) before position, then finds overlapping pairs, asks a new
    /// pair's geometries through their Collision event, and settles the pairs that are not vetoed
    /// with sequential impulses and a push apart.
    /// </summary>
    public class PhysicsSimulator
    {
        private readonly Vector2 gravity;
        private readonly List<Body> bodies = new List<Body>();
        private readonly List<Geom> geometries = new List<Geom>();
        private readonly Dictionary<long, ContactList> contacts = new Dictionary<long, ContactList>();
        private readonly List<ContactList> touching = new List<ContactList>();

        public PhysicsSimulator(Vector2 gravity)
        {
            this.gravity = gravity;
            Iterations = 5;
            AllowedPenetration = 0.01f;
        }

        /// <summary>
        /// Passes of the contact solver in each step.
        /// </summary>
        public int Iterations { get; set; }

        /// <summary>
        /// Overlap that contacts leave; geometries pushed deeper are moved apart to it.
        /// </summary>
        public float AllowedPenetration { get; set; }

        internal void Add(Body body)
        {
            bodies.Add(body);
        }

        internal void Add(Geom geometry)
        {
            geometries.Add(geometry);
        }

        /// <summary>
        /// Advances the world by dt seconds, in as many equal steps as keep every body from moving
        /// more than half the smallest radius in one, so fast stones cannot pass through others.
        /// </summary>
        public void Update(float dt)
        {
            float stepLength = float.MaxValue;
            foreach (Geom geometry in geometries)
            {
                stepLength = Math.Min(stepLength, geometry.Radius / 2f);
            }

            int steps = 1;
            foreach (Body body in bodies)
            {
                steps = Math.Max(steps, (int)Math.Ceiling(body.LinearVelocity.Length() * dt * body.TimeWarp / stepLength));
            }

            for (int i = 0; i < steps; i++)
            {
                foreach (Body body in bodies)
                {
                    body.IntegrateVelocity(gravity, dt / steps);
                    body.IntegratePosition(dt / steps);
                }
                FindContacts();
                SolveContacts();
            }

            foreach (Body body in bodies)
            {
                body.ClearForce();
            }
        }

        private void FindContacts()
        {
            touching.Clear();
            for (int i = 0; i < geometries.Count; i++)
            {
                for (int j = i + 1; j < geometries.Count; j++)
                {
                    Geom a = geometries[i];
                    Geom b = geometries[j];
                    long key = ((long)i << 32) | (uint)j;
                    Vector2 delta = b.Body.Position - a.Body.Position;
                    float distance = delta.Length();
                    if (distance >= a.Radius + b.Radius)
                    {
                        contacts.Remove(key);
                        continue;
                    }

                    ContactList contact;
                    if (!contacts.TryGetValue(key, out contact))
                    {
                        // A new contact is reported before it is resolved; the first veto ends it
                        // and the other geometry is not asked.
                        contact = new ContactList(a, b);
                        contact.Vetoed = !a.OnCollision(b, contact) || !b.OnCollision(a, contact);
                        contacts.Add(key, contact);
                    }
                    if (contact.Vetoed)
                    {
                        continue;
                    }

                    contact.Normal = distance > 0 ? delta / distance : Vector2.UnitY;
                    float approach = Math.Min(0, Vector2.Dot(b.Body.LinearVelocity - a.Body.LinearVelocity, contact.Normal));
                    contact.Bounce = -approach * (a.RestitutionCoefficient + b.RestitutionCoefficient) / 2f;
                    contact.Impulse = 0;
                    touching.Add(contact);
                }
            }
        }

        private void SolveContacts()
        {
            for (int n = 0; n < Iterations; n++)
            {
                foreach (ContactList contact in touching)
                {
                    Body a = contact.GeometryA.Body;
                    Body b = contact.GeometryB.Body;
                    float inverseMasses = 1f / a.Mass + 1f / b.Mass;

                    // The total impulse of the step only pushes: it brings the separation speed to
                    // Bounce, but never pulls the two together.
                    float speed = Vector2.Dot(b.LinearVelocity - a.LinearVelocity, contact.Normal);
                    float impulse = Math.Max(0, contact.Impulse + (contact.Bounce - speed) / inverseMasses);
                    Vector2 change = contact.Normal * (impulse - contact.Impulse);
                    contact.Impulse = impulse;
                    a.LinearVelocity -= change / a.Mass;
                    b.LinearVelocity += change / b.Mass;

                    float depth = contact.GeometryA.Radius + contact.GeometryB.Radius
                        - (b.Position - a.Position).Length() - AllowedPenetration;
                    if (depth > 0)
                    {
                        Vector2 push = contact.Normal * (depth / inverseMasses);
                        a.Position -= push / a.Mass;
                        b.Position += push / b.Mass;
                    }
                }
            }
        }
    }
}
