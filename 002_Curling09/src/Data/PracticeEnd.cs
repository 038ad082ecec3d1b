/*
 * In a practice end, the shot after the last one wraps back to the first, so the shots repeat and
 * the end never completes on its own.
 */
namespace Curling09.Data
{
    public class PracticeEnd : End
    {
        #region Constructors

        internal PracticeEnd(Match parent, int sequence) : base(parent, sequence) { }

        #endregion

        #region Methods

        protected override bool NextShot()
        {
            // With 16 shots, index 15 becomes 0, and returning true means shot_Completed never
            // calls Complete.
            currentShotIndex = (currentShotIndex + 1) % shots.Count;
            return true;
        }

        #endregion
    }
}
