/*
 * Data handed to a CollisionHandler for one stone collision: the stone, an angle, an energy and a
 * duplicate flag.
 */
namespace Curling09.Data
{
    public struct CollisionEventArgs
    {
        public StonePhysics Stone;
        public float Angle;
        public float Energy;
        public bool Duplicate;
    }

    public delegate void CollisionHandler(CollisionEventArgs e);
}
