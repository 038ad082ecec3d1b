// Stand-in for the BodyFactory of the Farseer 2.x-era physics API (FarseerGames.FarseerPhysics.Factories), which no
// package serves. Own code, written from the game's calls.
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        private static readonly BodyFactory instance = new BodyFactory();

        private BodyFactory()
        {
        }

        public static BodyFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Adds a solid disc to the simulator; its moment of inertia is mass * radius^2 / 2.
        /// </summary>
        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            Body body = new Body(mass, mass * radius * radius / 2f);
            physicsSimulator.Add(body);
            return body;
        }
    }
}
