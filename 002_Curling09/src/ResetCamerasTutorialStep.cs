/*
 * Completes in a single call: Activate tells Screen to reset its cameras and marks the step
 * complete at once, so Update has nothing to do. Screen must be set before activation, and Reset
 * clears completion so the step can run again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Curling09
{
    public class ResetCamerasTutorialStep : ITutorialStep
    {
        public PlayerIndex? ControllingPlayer { get; set; }
        internal TutorialMatchScreen Screen { get; set; }        

        public bool IsComplete { get; protected set; }

        public bool Repeat { get; protected set; }

        public void Activate()
        {
            // switch cameras
            Screen.ResetCameras();
            IsComplete = true;
        }

        public virtual void Update(GameTime gameTime)
        {
        }


        public virtual void Reset()
        {
            IsComplete = false;
            Repeat = false;
        }
    }
}
