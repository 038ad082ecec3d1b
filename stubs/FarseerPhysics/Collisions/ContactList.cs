// Stand-in for the ContactList of the Farseer 2.x-era physics API (FarseerGames.FarseerPhysics.Collisions), which no
// package serves: here one contact between two geometries, from the step they meet until they part. Own code.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// The contact between two overlapping geometries, kept while they overlap.
    /// </summary>
    public class ContactList
    {
        // Shared by every simulator, so an id is never reused while the game runs.
        private static int lastCollisionID;

        internal ContactList(Geom geometryA, Geom geometryB)
        {
            CollisionID = ++lastCollisionID;
            GeometryA = geometryA;
            GeometryB = geometryB;
        }

        /// <summary>
        /// Identifies this contact; both geometries report it with the same id. Ids start at 1.
        /// </summary>
        public int CollisionID { get; private set; }

        internal Geom GeometryA { get; private set; }
        internal Geom GeometryB { get; private set; }
        internal bool Vetoed { get; set; }

        /// <summary>Unit vector from A's centre to B's.</summary>
        internal Vector2 Normal { get; set; }

        /// <summary>Separation speed along Normal that the contact gives back this step.</summary>
        internal float Bounce { get; set; }

        /// <summary>Impulse along Normal applied so far this step.</summary>
        internal float Impulse { get; set; }
    }
}
