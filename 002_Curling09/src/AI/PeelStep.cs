namespace Curling09.AI
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Provide methods for a "takeout", where the target is right in front of the house
    /// but close enough to the center line such that it will be difficult to complete.
    /// Since it is close to the center line, a takeout will "peel" the stone by
    /// splitting it in half, aimed towards the outside of the house.
    /// </summary>
    public abstract class PeelStep : ShotLookupStep
    {
        /// <summary>
        /// Sideways target offset in simulation units, applied away from the stone's side of the
        /// center line.
        /// </summary>
        private const float PEEL_OFFSET = 1.92f;

        RotationDirection rotationDirection;
        bool isSecondTry;

        /// <inheritdoc />
        protected override ShotType ShotType
        {
            get { return ShotType.Takeout; }
        }

        /// <inheritdoc />
        protected override RangePreference RangePreference
        {
            get { return RangePreference.Strong; }
        }

        /// <inheritdoc />
        protected override SequencePreference SequencePreference
        {
            get { return SequencePreference.Second; }
        }

        /// <inheritdoc />
        protected override float CoverIgnoreStones
        {
            get { return 1; }
        }

        /// <inheritdoc />
        protected override RotationDirection RotationDirection
        {
            get { return this.rotationDirection; }
        }

        /// <inheritdoc />
        protected override void TransformTarget(ref Vector2 position)
        {
            // Offset the target X so at the end the center of the stone will be on the
            // side of the house.
            if (position.X <= 0)
            {
                // The second try aims at the other side of the stone with the opposite turn.
                if (this.isSecondTry)
                {
                    this.rotationDirection = RotationDirection.Clockwise;
                    position.X -= PEEL_OFFSET;
                }
                else
                {
                    // A stone on the left or on the center line (X <= 0) is first aimed on its
                    // right side so it is pushed out to the left.
                    this.rotationDirection = RotationDirection.CounterClockwise;
                    position.X += PEEL_OFFSET;
                }
            }
            else
            {
                if (this.isSecondTry)
                {
                    this.rotationDirection = RotationDirection.CounterClockwise;
                    position.X += PEEL_OFFSET;
                }
                else
                {
                    this.rotationDirection = RotationDirection.Clockwise;
                    position.X -= PEEL_OFFSET;
                }
            }
        }

        /// <inheritdoc />
        public override bool PerformAction()
        {
            bool result = false;
            // Reset on every call so each action begins with the first-try aim.
            this.isSecondTry = false;

            if (base.PerformAction())
            {
                result = true;
            }
            else
            {
                // The second try runs only when the first lookup fails; its result is returned as
                // it is.
                this.isSecondTry = true;
                result = base.PerformAction();
            }

            return result;
        }
    }
}
