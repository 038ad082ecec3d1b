using System.Collections.Generic;

namespace dadooGames.AI
{
    /// <summary>
    /// A condition that gates a step of a decision tree.
    /// </summary>
    public delegate bool ValidationCondition();

    /// <summary>
    /// A step of a decision tree. A step is taken when its condition (if any) holds, it validates,
    /// and its action succeeds.
    /// </summary>
    public abstract class StepBase
    {
        public ValidationCondition ValidationCondition { get; set; }

        public abstract bool Validate();

        public abstract bool PerformAction();

        /// <summary>
        /// Takes the first step of the list whose condition holds, that validates and whose action
        /// succeeds; false when none does.
        /// </summary>
        internal static bool PerformFirst(List<StepBase> steps)
        {
            foreach (StepBase step in steps)
            {
                if ((step.ValidationCondition == null || step.ValidationCondition()) &&
                    step.Validate() && step.PerformAction())
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A branch of the tree: valid by itself (its condition gates it), it succeeds when one of its
    /// steps, in order, is taken.
    /// </summary>
    public class AnyStep : StepBase
    {
        private readonly List<StepBase> steps = new List<StepBase>();

        public List<StepBase> Steps
        {
            get { return steps; }
        }

        public override bool Validate()
        {
            return true;
        }

        public override bool PerformAction()
        {
            return PerformFirst(steps);
        }
    }

    /// <summary>
    /// The root of a decision tree: acting takes the first of its steps that can be taken.
    /// </summary>
    public abstract class Decision
    {
        private readonly List<StepBase> steps = new List<StepBase>();

        public List<StepBase> Steps
        {
            get { return steps; }
        }

        public virtual bool Act()
        {
            return StepBase.PerformFirst(steps);
        }
    }
}
