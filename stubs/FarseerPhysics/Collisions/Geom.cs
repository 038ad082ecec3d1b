// Stand-in for the Geom of the Farseer 2.x-era physics API (FarseerGames.FarseerPhysics.Collisions), which no package
// serves: the circular shape of a body that collides with the others. Own code, written from the game's calls.
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// A circle fixed to a body's centre.
    /// </summary>
    public class Geom
    {
        /// <summary>
        /// Told of a new contact before it is resolved; geometry1 is the geometry that raises it.
        /// Returning false lets the two pass through each other for as long as they touch.
        /// </summary>
        public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

        public event CollisionEventHandler Collision;

        internal Geom(Body body, float radius)
        {
            Body = body;
            Radius = radius;
        }

        public Body Body { get; private set; }

        internal float Radius { get; private set; }

        /// <summary>
        /// Share of the approach speed that a contact gives back as separation speed; a pair of
        /// geometries uses the mean of theirs.
        /// </summary>
        public float RestitutionCoefficient { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Raises Collision; false when the handler vetoes the contact.
        /// </summary>
        internal bool OnCollision(Geom other, ContactList contactList)
        {
            CollisionEventHandler handler = Collision;
            return handler == null || handler(this, other, contactList);
        }
    }
}
