/*
 * Base for tutorial steps that finish on player input. Each Update polls the subclass's
 * HandleInput and marks the step complete on success, and Reset clears both flags so the step can
 * run again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public abstract class InputTutorialStep : ITutorialStep
    {
        protected abstract bool HandleInput(out PlayerIndex playerIndex);

        public PlayerIndex? ControllingPlayer { get; set; }

        public bool IsComplete { get; protected set; }

        public bool Repeat { get; protected set; }

        public InputManager InputManager { get; set; }

        public virtual void Activate()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
            PlayerIndex playerIndex;
            if (HandleInput(out playerIndex))
            {
                // Once set, IsComplete stays true until Reset, and later failed polls do not clear
                // it.
                IsComplete = true;
            }
        }

        public virtual void Reset()
        {
            IsComplete = false;
            Repeat = false;
        }        
    }
}
