namespace Curling09.AI
{
    /// <summary>
    /// A takeout at controlled weight, so the thrown stone stays near the spot of the stone it
    /// removes. TargetPosition must be set beforehand, as for TakeoutTarget.
    /// </summary>
    public class HitAndStickTarget : TakeoutTarget
    {
        protected override ShotType ShotType
        {
            get { return ShotType.ControlledTakeout; }
        }
    }
}
