/*
 * Exposes a nullable Vector2 target position that can be read or replaced.
 */
using Microsoft.Xna.Framework;

namespace Curling09
{
    public interface ISkipTargetProvider
    {
        Vector2? TargetPosition { get; set; }        
    }
}
