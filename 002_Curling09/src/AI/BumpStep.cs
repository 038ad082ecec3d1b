namespace Curling09.AI
{
    /// <summary>
    /// Base class for bumps and raises: a hit at raise weight that moves the target stone on
    /// instead of out, looked up from the middle of the raise range.
    /// </summary>
    public abstract class BumpStep : TakeoutStep
    {
        protected override ShotType ShotType
        {
            get { return ShotType.Raise; }
        }

        protected override RangePreference RangePreference
        {
            get { return RangePreference.CorrectWeight; }
        }
    }
}
