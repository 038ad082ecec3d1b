/*
 * Runs a list of tutorial steps one after another as a single step. Activate points at the first
 * step. From then on each Update either activates the current step, passing it ControllingPlayer,
 * or updates it. A finished step gives way to the next one, or is activated again if it repeats.
 * The composite marks itself complete once the index passes the last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Curling09
{
    public class CompositeTutorialStep : ITutorialStep
    {
        private List<ITutorialStep> steps;
        private int stepIndex;
        /// <summary>
        /// Set when the current step still has to be activated; that Update only activates it, so a
        /// step's first Update comes one call after its Activate.
        /// </summary>
        private bool requiresActivation;

        public PlayerIndex? ControllingPlayer { get; set; }

        public bool IsComplete { get; protected set; }

        public bool Repeat { get; protected set; }

        public CompositeTutorialStep()
        {
            steps = new List<ITutorialStep>();
            stepIndex = -1;
        }

        public void AddStep(ITutorialStep step)
        {
            steps.Add(step);
        }

        public void Activate()
        {
            if (steps.Count > 0)
            {
                stepIndex = 0;
                requiresActivation = true;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (!IsComplete)
            {
                if (stepIndex < steps.Count)
                {
                    ITutorialStep currentStep = steps[stepIndex];
                    
                    // activates the current step
                    if (requiresActivation)
                    {
                        requiresActivation = false;

                        // A repeating step is reset before every activation, including the first,
                        // so each run starts from a fresh state.
                        if (currentStep.Repeat)
                        {
                            currentStep.Reset();
                        }

                        currentStep.ControllingPlayer = ControllingPlayer;
                        currentStep.Activate();
                    }
                    // update the current step
                    else 
                    {
                        currentStep.Update(gameTime);

                        if (currentStep.IsComplete)
                        {
                            // A repeating step keeps the index, so while its Repeat stays true the
                            // next Update resets and activates it again and the composite does not
                            // move past it.
                            if (!currentStep.Repeat)
                            {
                                stepIndex++;
                            }

                            requiresActivation = true;
                        }
                    }
                }
                // all steps complete
                else
                {
                    // Reached on the Update after the last non-repeating step completes, since the
                    // index then equals steps.Count.
                    IsComplete = true;                    
                }
            }
        }

        public void Reset()
        {
            foreach (ITutorialStep step in steps)
            {
                step.Reset();
            }
            // Returns to the state before Activate, so Activate has to be called again to point at
            // the first step.
            stepIndex = -1;
            requiresActivation = false;
            IsComplete = false;
            Repeat = false;
        }
    }
}
