/*
 * Tutorial step that finishes when the controlling player newly presses the gamepad button given
 * to the constructor, as reported by the shared InputManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
    public class ButtonPressTutorialStep : InputTutorialStep
    {
        private Buttons button;

        public ButtonPressTutorialStep(Buttons target)
        {            
            button = target;
        }

        protected override bool HandleInput(out PlayerIndex playerIndex)
        {
            return InputManager.IsNewButtonPress(button, ControllingPlayer, out playerIndex);
        }        
    }
}
