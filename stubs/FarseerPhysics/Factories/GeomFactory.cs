// Stand-in for the GeomFactory of the Farseer 2.x-era physics API (FarseerGames.FarseerPhysics.Factories), which no
// package serves. Own code, written from the game's calls.
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    public class GeomFactory
    {
        private static readonly GeomFactory instance = new GeomFactory();

        private GeomFactory()
        {
        }

        public static GeomFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Adds a circle on the body to the simulator. The circle is exact: numberOfEdges, the
        /// polygon the caller asks for, does not change it.
        /// </summary>
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int numberOfEdges)
        {
            Geom geometry = new Geom(body, radius);
            physicsSimulator.Add(geometry);
            return geometry;
        }
    }
}
