/*
 * Links one Stone to a Farseer circle body and geometry and drives its motion on the sheet. Shots
 * apply a rotated impulse and spin, sweeping lowers linear drag, curl adds a force, and Slow or
 * Stop cut velocity, with 2D sheet coordinates mapped to 3D as (X, 0, -Y). The collision handler
 * updates both stones of a contact at once: it marks them as collided, records each non-current
 * stone's first partner and notifies each stone's CollisionHandler. On a near head-on hit it can
 * also brake the current stone through SlowByFactor, which the next Update applies once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dadooGames;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using Curling09.Data;

namespace Curling09
{
    public class StonePhysics : ICircularArea, IRectangularArea
    {
        private Stone stone;

        //Physics stuff
        private Body body;
        private Geom geometry;
        /// <summary>
        /// Called after both stones' state is updated; the stone whose geometry raised the contact
        /// gets Duplicate false, the other true.
        /// </summary>
        public CollisionHandler CollisionHandler;

        /// <summary>
        /// Lowest takeout shot velocity, used to scale collision energy into 0 to 1.
        /// </summary>
        float takeoutWeight;

        public int Number { get { return (stone.Number); } }

        public Vector2 Position
        {
            get { return (body.Position); }
            set { body.Position = value; }
        }

        public Vector3 Position3D
        {
            // Ghost stones are placed 10 units below the sheet plane.
            get { return (new Vector3(body.Position.X, IsGhost ? -10 : 0, -body.Position.Y)); }
        }

        public float Rotation
        {
            get { return (body.Rotation); }
            set { body.Rotation = value; }
        }

        public float Velocity { get { return (body.LinearVelocity.Length()); } }

        public Vector3 Velocity3D
        {
            get { return (new Vector3(body.LinearVelocity.X, 0, -body.LinearVelocity.Y)); }
        }

        public float AngularVelocity
        {
            set { body.AngularVelocity = value; }
            get { return (body.AngularVelocity); }
        }

        public Vector2 LinearVelocity
        {
            set { body.LinearVelocity = value; }
            get { return (body.LinearVelocity); }
        }

        public Team Team { get { return (stone.Team); } }

        private Color? colorOverride = null;
        public Color Color
        {
            // Uses the team's color unless a color has been set.
            get { return (colorOverride.GetValueOrDefault(stone.Team.Color)); }
            set { colorOverride = value; }
        }

        public Stone Stone { get { return (stone); } }

        public bool Active { get; set; }
        public bool IsGhost { get; set; }
        public bool Current { get; set; }

        private const int COLLISION_HISTORY_SIZE = 5;

        public bool HasCollided { get; set; }
        public StonePhysics InitialCollision { get; private set; }

        public bool HasLeftSheet { get; set; }

        private const float LINEAR_DRAG_COEFFICIENT = 0.5f;
        private const float ROTATIONAL_DRAG_COEFFICIENT = 0.005f;

        public const float RADIUS = 2.4f;
        public const float DIAMETER = 4.8f;

        Vector2 ICircularArea.Center { get { return (body.Position); } }
        float ICircularArea.Radius { get { return (RADIUS); } }

        /// <summary>
        /// Bounding square of side DIAMETER around the center.
        /// </summary>
        float IRectangularArea.X { get { return (body.Position.X - RADIUS); } }
        float IRectangularArea.Y { get { return (body.Position.Y - RADIUS); } }
        float IRectangularArea.Width { get { return (DIAMETER); } }
        float IRectangularArea.Height { get { return (DIAMETER); } }

        /// <summary>
        /// Stone's current location in the arena
        /// </summary>
        public SheetPositionInfo PositionInfo { get; set; }

        #region Construction

        public StonePhysics(Stone curlingStone, PhysicsSimulator simulator)
        {
            this.stone = curlingStone;

            body = BodyFactory.Instance.CreateCircleBody(simulator, RADIUS, 1.0f);
            body.LinearDragCoefficient = LINEAR_DRAG_COEFFICIENT;
            body.RotationalDragCoefficient = ROTATIONAL_DRAG_COEFFICIENT;


            geometry = GeomFactory.Instance.CreateCircleGeom(
                simulator, body, RADIUS, 8);

            geometry.RestitutionCoefficient = 0.5f;
            geometry.Collision +=
                new Geom.CollisionEventHandler(HandleCollision);
            // Tag lets HandleCollision get the other StonePhysics back from its geometry.
            geometry.Tag = this;

            takeoutWeight = ScreenManager.Current.MatchManager.GetShotTypeVelocityRange(AI.ShotType.Takeout).Min;
        }

        #endregion

        #region Shot Actions

        public void Shoot(ShotInfo info)
        {
            InitialCollision = null;
            HasCollided = false;
            HasLeftSheet = false;

            // Restores the drag that sweeping may have lowered, after clearing collision state
            // from the previous shot.
            body.LinearDragCoefficient = LINEAR_DRAG_COEFFICIENT;

            // Rotating (0, LinearForce) about Z by Angle: Angle 0 pushes along +Y, and a positive
            // Angle turns the push toward -X.
            Vector2 force = Vector2.Transform(
                new Vector2(0f, info.LinearForce),
                Matrix.CreateRotationZ(info.Angle));

            body.ApplyImpulse(force);
            body.ApplyAngularImpulse(info.RotationalForce);
        }

        public void Stop()
        {
            body.LinearDragCoefficient = LINEAR_DRAG_COEFFICIENT;
            InitialCollision = null;
            HasCollided = false;
            HasLeftSheet = false;
            body.LinearVelocity = Vector2.Zero;
            body.AngularVelocity = 0;
        }

        public void Slow(float percent)
        {
            if (percent >= 1.0f)
            {
                Stop();
                return;
            }

            // Y velocity is cut twice as fast as X and spin: percent 0.3 keeps 70% of X speed and
            // spin but 40% of Y speed; from 0.5 up Y speed drops to 0.
            float velMod = MathHelper.Max(0, 1 - MathHelper.Min(1, percent));
            float yVelMod = MathHelper.Max(0, 1 - MathHelper.Min(1, percent * 2));

            Vector2 newVel = body.LinearVelocity;
            newVel.X *= velMod;
            newVel.Y *= yVelMod;
            body.LinearVelocity = newVel;

            body.AngularVelocity *= velMod;
        }

        #endregion


        public void ApplyMatchSpeed(float factor)
        {
            //Shouldn't affect mass, etc
            body.TimeWarp = factor;
        }

        /// <summary>
        /// Slows down stone through sweeping.
        /// </summary>
        /// <param name="power">Power from sweeping.</param>
        public void ApplySweeping(float power)
        {
            // Faster stones get less drag reduction: with power 1, speed 20 gives 0.5 - 0.15 =
            // 0.35, speed 45 gives 0.4, and from 60 up the factor is 0.005, giving 0.4975.
            float dragCoef = Velocity < 60 ? (Velocity < 30 ? 0.3f : 0.2f) : ROTATIONAL_DRAG_COEFFICIENT;
            body.LinearDragCoefficient = LINEAR_DRAG_COEFFICIENT - 0.5f * power * dragCoef;
        }

        public void ApplyCurl(ref Vector2 force)
        {
            if (force != Vector2.Zero)
            {
                body.ApplyForce(ref force);
            }
        }

        /// <summary>
        /// Set by OnCurrentInitialContact and consumed by the next Update, which removes that
        /// fraction of linear velocity once.
        /// </summary>
        float? SlowByFactor;
        internal void Update()
        {
            if (SlowByFactor != null)
            {
                body.LinearVelocity -= body.LinearVelocity * SlowByFactor.Value;
                SlowByFactor = null;
            }
        }

        private void OnCurrentInitialContact(float angle, float energy)
        {
            // Only near head-on contacts brake the current stone: angle 0.95 sets drag to 5 and
            // SlowByFactor to 0.5³ × 0.7 = 0.0875; angle 1 gives drag 10 and 0.7.
            if (angle > 0.9f)
            {
                body.LinearDragCoefficient = 100 * (angle - 0.9f);
                SlowByFactor = (float)Math.Pow((angle - 0.9f) * 10, 3) * 0.7f;
            }
        }

        /// <summary>
        /// Static, so all stones share the last five contact IDs; a contact whose ID is already
        /// there is not processed again, while the method still returns true so Farseer resolves
        /// it.
        /// </summary>
        static int[] recentCollisions = new int[COLLISION_HISTORY_SIZE];
        static int collisionIndex = 0;
        private bool HandleCollision(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            // Returning false makes Farseer ignore the contact for an inactive or ghost stone.
            if (!Active || IsGhost)
                return false;

            if (geometry1 != null && geometry2 != null)
            {
                StonePhysics colliding = geometry2.Tag as StonePhysics;

                // Returning false stops Farseer from resolving contact with inactive or ghost
                // stones; it is decided before either stone's state changes.
                if (colliding != null && (!colliding.Active || colliding.IsGhost))
                    return false;

                if (Array.IndexOf(recentCollisions, contactList.CollisionID) == -1)
                {
                    recentCollisions[collisionIndex] = contactList.CollisionID;
                    collisionIndex = (collisionIndex + 1) % COLLISION_HISTORY_SIZE;

                    // Dot product of the line between centers and the combined velocity direction,
                    // then cubed and clamped: 1 means a head-on hit, near 0 a glancing one, and
                    // 0.95 becomes about 0.857.
                    float angle = Vector2.Dot(
                        Vector2.Normalize(geometry1.Body.Position - geometry2.Body.Position),
                        Vector2.Normalize(geometry1.Body.LinearVelocity + geometry2.Body.LinearVelocity));

                    angle = MathHelper.Clamp((float)Math.Pow(Math.Abs(angle), 3), 0, 1);

                    float energy = (geometry1.Body.LinearVelocity + geometry2.Body.LinearVelocity).Length();
                    // Example: a combined speed of 150 with a takeout minimum of 300 gives 0.5;
                    // anything at or above the minimum gives 1.
                    energy = MathHelper.Clamp(energy / takeoutWeight, 0, 1);

                    // Checked before HasCollided is set, so only the first contact after a shot
                    // can brake the current stone.
                    if (Current && !HasCollided)
                        OnCurrentInitialContact(angle, energy);

                    HasCollided = true;

                    CollisionEventArgs? eventArgsA = null;
                    CollisionEventArgs? eventArgsB = null;
                    if(CollisionHandler != null)
                        eventArgsA = new CollisionEventArgs{ Stone = this, Angle = angle, Energy = energy, Duplicate = false };

                    if (colliding != null)
                    {
                        if (colliding.Current && !colliding.HasCollided)
                            colliding.OnCurrentInitialContact(angle, energy);

                        // Only non-current stones record the first stone that hit them; later
                        // contacts leave it unchanged.
                        if (!Current && InitialCollision == null)
                        {
                            InitialCollision = colliding;
                        }
                        if (!colliding.Current && colliding.InitialCollision == null)
                        {
                            colliding.InitialCollision = this;
                        }
                        colliding.HasCollided = true;

                        if(colliding.CollisionHandler != null)
                            eventArgsB = new CollisionEventArgs{ Stone = colliding, Angle = angle, Energy = energy, Duplicate = true };
                    }

                    // Handlers run only after both stones are updated, so they see the final
                    // flags.
                    if(eventArgsA != null)
                        CollisionHandler(eventArgsA.Value);
                    if(eventArgsB != null)
                        colliding.CollisionHandler(eventArgsB.Value);
                }
            }

            return true;
        }
    }
}
