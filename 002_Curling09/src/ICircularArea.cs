/*
 * Read-only contract for a circle, given by its center point and its radius.
 */
using Microsoft.Xna.Framework;

namespace Curling09
{
    public interface ICircularArea
    {
        Vector2 Center
        {            
            get;
        }

        float Radius
        {
            get;
        }
    }
}
