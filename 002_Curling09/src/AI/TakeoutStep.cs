/*
 * Base for takeout steps. It fixes the shot lookup to takeout shots with the HouseTop range
 * preference and no sequence preference, and it moves each target position along Y.
 */
namespace Curling09.AI
{
    public abstract class TakeoutStep : ShotLookupStep
    {
        protected override ShotType ShotType
        {
            get { return Curling09.AI.ShotType.Takeout; }
        }

        protected override RangePreference RangePreference
        {
            get { return RangePreference.HouseTop; }
        }

        protected override SequencePreference SequencePreference
        {
            get { return SequencePreference.None; }
        }

        protected override float CoverIgnoreStones
        {
            get { return 1.0f; }
        }

        protected override void TransformTarget(ref Microsoft.Xna.Framework.Vector2 position)
        {
            // The target's Y drops by 2.4, so a target at Y 10.0 becomes 7.6.
            position.Y -= 2.4f;
        }

        protected TakeoutStep() : base()
        {            
        }
    }
}
