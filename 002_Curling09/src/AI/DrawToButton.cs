using Microsoft.Xna.Framework;
using Curling09.Data;

namespace Curling09.AI
{
    /// <summary>
    /// Draws toward the center of the house
    /// </summary>
    public class DrawToButton : DrawStep
    {
        protected override void DetermineTarget(out Microsoft.Xna.Framework.Vector2 position)
        {
            // The target is the center of the house taken straight from the manager, with no
            // offset.
            position = this.Manager.Button;
        }
    }
}
