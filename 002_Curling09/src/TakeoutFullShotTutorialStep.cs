namespace Curling09
{
    using System;
    using Curling09.Data;
    using dadooGames;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A tutorial step that provides full control to the player with a yellow stone
    /// placed in the house to take out.
    /// </summary>
    public class TakeoutFullShotTutorialStep : FullShotTutorialStep
    {
        /// <summary>
        /// Occurs when the <see cref="TakeoutFullShotTutorialStep"/> is resetting.
        /// </summary>
        public event EventHandler Resetting;

        /// <inheritdoc /> 
        public override void Activate()
        {
            // Setup the sheet with the yellow stone in the house
            ShotPreset preset = new ShotPreset();
            preset.ShooterColor = Color.Red;

            ShotPreset.Stone stone = new ShotPreset.Stone();
            stone.Color = Color.Yellow;
            // The yellow stone is placed on the center line at Y = 650, inside the house.
            stone.Position = new Microsoft.Xna.Framework.Vector2(0, 650f);
            preset.Stones.Add(stone);

            // ApplyPreset clears the sheet too; it also returns false and leaves the sheet
            // unchanged when there is no current stone.
            this.MatchManager.ClearSheet();
            this.MatchManager.ApplyPreset(preset);

            base.Activate();
        }

        /// <inheritdoc /> 
        protected override bool OnShotCompleted(EventArgs<Shot> args)
        {
            bool returnValue = false;
            float distance;

            // Find the yellow stone and check its containment in the house
            foreach (StonePhysics stone in this.MatchManager.Physics)
            {
                if (stone.Active && stone.Color == Color.Yellow)
                {
                    // The result is true while yellow still touches the house, even partly, so the
                    // takeout counts as done only when no active yellow stone touches it.
                    if (Utilities.Contains(
                        this.MatchManager.HouseArea, stone, out distance) !=
                            ContainmentType.Disjoint)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }

            return returnValue;
        }

        /// <inheritdoc /> 
        public override void Reset()
        {
            if (this.Resetting != null)
            {
                // Subscribers are told before the base reset changes the step state.
                this.Resetting(this, EventArgs.Empty);
            }

            base.Reset();
        }
    }
}
