namespace Curling09
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Curling09.Data;
    using dadooGames;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class TutorialMatchManager : PracticeMatchManager
    {
        private int stepIndex;
        private List<ITutorialStep> steps;
        private bool tutorialStarted;
        private bool tutorialComplete; // Signifies that all of the tutorial steps have been completed.
        private bool requiresActivation; // Signifies that the next tutorial step must be activated.

        /// <inheritdoc />
        public override MatchType MatchType
        {
            get { return MatchType.Tutorial; }
        }

        /// <summary>
        /// Occurs when all of the <see cref="ITutorialStep"/> instances are complete.
        /// </summary>
        public event EventHandler TutorialComplete;

        /// <summary>
        /// Constructs an instance of <see cref="TutorialMatchManager"/> with the
        /// specified parameters.
        /// </summary>
        /// <param name="game">The <see cref="Game"/> instance.</param>
        public TutorialMatchManager(Game game) : base(game)
        {
            this.steps = new List<ITutorialStep>();
            // -1 means no step has been started yet; Update moves to step 0 once the tutorial has
            // started and steps exist.
            this.stepIndex = -1;

            // Shooting stays blocked until the tutorial steps allow it.
            this.PreventShooting = true;
        }

        public void AddStep(ITutorialStep step)
        {
            this.steps.Add(step);
        }

        /// <summary>
        /// Starts the tutorial process, allowing the <see cref="TutorialMatchManager"/>
        /// to begin updating the <see cref="ITutorialStep"/> instances.
        /// </summary>
        public void StartTutorial()
        {
            this.tutorialStarted = true;
        }

        /// <inheritdoc />
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (this.tutorialStarted && !this.tutorialComplete)
            {
                // An empty step list keeps the index at -1, and the index < Count check then marks
                // the tutorial complete at once.
                if (this.stepIndex < 0 && this.steps.Count > 0)
                {
                    this.stepIndex = 0;
                    this.requiresActivation = true;
                }

                if (this.stepIndex < this.steps.Count)
                {
                    ITutorialStep currentStep = this.steps[this.stepIndex];

                    // Activation and the first Update of a step never happen in the same frame; a
                    // step is activated one frame and updated from the next.
                    if (this.requiresActivation)
                    {
                        this.requiresActivation = false;

                        if (currentStep.Repeat)
                        {
                            // A repeating step is reset before every activation so its completion
                            // flag from the last run does not end it at once.
                            currentStep.Reset();
                        }

                        currentStep.Activate();
                    }
                    else
                    {
                        currentStep.Update(gameTime);

                        if (currentStep.IsComplete)
                        {
                            // A repeating step does not advance the index, so it runs again until
                            // something clears its Repeat flag.
                            if (!currentStep.Repeat)
                            {
                                this.stepIndex++;
                            }

                            this.requiresActivation = true;
                        }
                    }
                }
                else
                {
                    // The complete flag is set before the event is raised so the event fires only
                    // once.
                    this.tutorialComplete = true;
                    this.OnTutorialComplete();
                }
            }
        }

        /// <summary>
        /// Called when the <see cref="TutorialMatchManager.TutorialComplete"/> event
        /// needs to raised.
        /// </summary>
        protected virtual void OnTutorialComplete()
        {
            if (this.TutorialComplete != null)
            {
                this.TutorialComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Left empty so tutorial shots do not remove stones from play or progress the award as
        /// practice shots do.
        /// </summary>
        protected override void OnShotCompleting(EventArgs<Shot> e)
        {
        }
    }
}
