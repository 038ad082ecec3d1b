using System;
using Microsoft.Xna.Framework;
using Curling09.Data;

namespace Curling09.AI
{
    /// <summary>
    /// A step that draws toward a target that trumps all other stones
    /// </summary>
    public abstract class DrawBehindStoneStep : DrawStep
    {
        /// <summary>
        /// The spacing between the center of the trumping stone and the center of the stone being protected
        /// </summary>
        protected const float COVER_SPACE = 26.400002f;

        protected override RangePreference RangePreference
        {
            get { return RangePreference.CorrectWeight; }
        }

        protected override SequencePreference SequencePreference
        {
            get { return SequencePreference.BehindTarget; }
        }

        protected override void TransformTarget(ref Vector2 position)
        {
            // The target moves forward by one cover spacing, so the thrown stone stops directly
            // behind the stone it is protecting.
            position.Y = position.Y + COVER_SPACE;
        }



    }

    public abstract class DrawBehindStoneToTeeLineStep : DrawBehindStoneStep
    {
        protected override RangePreference RangePreference
        {
            get { return RangePreference.Short; }
        }

        protected override SequencePreference SequencePreference
        {
            get { return SequencePreference.InFrontOfTarget; }
        }

        protected override void TransformTarget(ref Vector2 position)
        {
            // The tee line is taken as 4.8 units short of the button in Y.
            float teeLineY = (Manager.Button.Y - 4.8f);
            float closenessToTeeLine = teeLineY - position.Y;

            // When the target lies less than one cover spacing short of the tee line, the stone
            // aims behind the target. Otherwise it draws to the tee line.
            if (closenessToTeeLine < COVER_SPACE)
            {
                // We must move the target forward to be in the house so
                // that we can still get behind the stone we are drawing towards
                position.Y = position.Y + COVER_SPACE;
            }
            else
            {
                // Normal Draw
                position.Y = teeLineY;
            }
        }
    }

    public class DrawBehindTargetStoneToTeeLine : DrawBehindStoneToTeeLineStep
    {
        public override bool Validate()
        {
            // This step is valid only when a target position is already set, because
            // DetermineTarget is not meant to supply one.
            return TargetPosition != null && base.Validate();
        }

        protected override void DetermineTarget(out Vector2 position)
        {
            throw new InvalidOperationException();
        }
    }
}
