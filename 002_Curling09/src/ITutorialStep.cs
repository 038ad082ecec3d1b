/*
 * One tutorial step: Activate and Update drive it, IsComplete and Repeat report its state, and
 * Reset restarts it, optionally for one controlling player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public interface ITutorialStep
    {
        PlayerIndex? ControllingPlayer { get; set; }
        bool IsComplete { get; }
        bool Repeat { get; }

        void Activate();
        void Update(GameTime gameTime);
        void Reset();
    }
}
