/*
 * Contract that computes the curl force on a stone for a sweeping amount and returns it through
 * force.
 */
using Microsoft.Xna.Framework;

namespace Curling09
{
    public interface IStoneCurlProvider
    {
        void GetStoneCurl(StonePhysics stone, float sweeping, out Vector2 force);
    }
}
