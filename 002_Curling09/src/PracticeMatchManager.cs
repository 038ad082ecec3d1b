namespace Curling09
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Curling09.Data;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class PracticeMatchManager : MatchManagerBase
    {
        /// <summary>
        /// Snapshot of one stone left on the sheet before a shot, enough to place it again when the
        /// shot is repeated.
        /// </summary>
        private class PracticeStoneHistory
        {
            public Color Color;
            public Vector2 Position;
            public float Rotation;
        }

        /// <summary>
        /// Holds only the stones that were in play just before the last shot; cleared and refilled
        /// on every shot.
        /// </summary>
        private List<PracticeMatchManager.PracticeStoneHistory> history;

        /// <inheritdoc />
        public override MatchType MatchType
        {
            get { return MatchType.Practice; }
        }

        /// <inheritdoc />
        protected override bool CoverMapEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Occurs when the last shot has been set up again on the sheet.
        /// </summary>
        public event EventHandler ShotRepeated;

        /// <summary>
        /// Constructors an instance of <see cref="PracticeMatchManager"/> with the
        /// specified parameters.
        /// </summary>
        /// <param name="game">The <see cref="Microsoft.Xna.Framework.Game"/> instance.</param>
        public PracticeMatchManager(Game game) : base(game)
        {
            this.history = new List<PracticeStoneHistory>();
        }

        /// <inheritdoc />
        protected override Match CreateMatch()
        {
            return new Data.PracticeMatch();
        }

        /// <inheritdoc />
        protected override void ShootCurrentShot(Data.ShotInfo shotInfo)
        {
            // Only the layout before the most recent shot is kept, so repeating always restores
            // the sheet as it was just before that shot.
            this.history.Clear();
            PracticeMatchManager.PracticeStoneHistory item;

            foreach (StonePhysics sp in this.Physics)
            {
                // Only record the inactive stones
                if (sp.Active && !sp.Current)
                {
                    item = new PracticeStoneHistory();
                    item.Color = sp.Color;
                    item.Position = sp.Position;
                    item.Rotation = sp.Rotation;
                    this.history.Add(item);
                }
            }

            // The snapshot has to be taken before the base call, which sets the stone moving and
            // changes positions.
            base.ShootCurrentShot(shotInfo);
        }

        /// <inheritdoc />
        protected override StonePhysics ValidateNextStone(StonePhysics stone)
        {
            StonePhysics nextStone = stone;

            // An active stone is already on the sheet, so the search moves on to the next stone
            // not in play; an inactive stone is returned unchanged.
            if (stone.Active)
            {
                int counter = 0;
                int index = stone.Stone.Sequence;

                // Circle around to look for the next inactive stone
                do
                {
                    // Wraps around the array, so with 8 stones and sequence 7 the search checks 0,
                    // 1, 2 and so on, checking at most every stone once.
                    index = (index + 1) % this.Physics.Length;
                    counter++;

                    if (!this.Physics[index].Active)
                    {
                        nextStone = this.Physics[index];
                        break;
                    }
                }
                while (counter < this.Physics.Length);
            }
            
            // If every stone is active, the original stone is returned.
            return nextStone;
        }

        /// <inheritdoc />
        protected override void OnShotCompleting(EventArgs<Shot> e)
        {
            // Go through each stone and remove it from play if it is no longer in play
            SheetPosition? position;

            foreach (StonePhysics stone in this.Physics)
            {
                if (stone.Active)
                {
                    // Only active stones are checked, so the nullable result is read directly;
                    // stones outside the in-play area are moved off the sheet before the next
                    // shot.
                    position = this.CalculatePosition(stone).Value;
                    if ((position.Value & SheetPosition.InPlay) == 0)
                    {
                        this.RemoveStoneFromPlay(stone);
                    }
                }
            }

            // Progress the award at each shot completion because it cannot be
            // completed by the analysis shot.
            ScreenManager.Current.AwardManager.Progress(
                CurlingAwardManager.PRACTICE_50, ScreenManager.Current.PrimaryPlayer.Awards, 1);
        }

        /// <summary>
        /// Resets the <see cref="StonePhysics"/> list.
        /// </summary>
        /// <remarks>
        /// Only inactive stones should be left on the sheet.
        /// </remarks>
        public void ClearSheet()
        {
            foreach (StonePhysics stone in this.Physics)
            {
                // The current stone is kept so that a preset or repeat can recolor it and shoot it
                // next.
                if (!stone.Current && stone.Active)
                {
                    this.RemoveStoneFromPlay(stone);
                }
            }
        }

        /// <summary>
        /// Applies a shot preset to the sheet.
        /// </summary>
        /// <param name="shot">The preset.</param>
        /// <returns>
        /// <c>true</c> if the preset was applied; otherwise <c>false</c>.
        /// </returns>
        public bool ApplyPreset(ShotPreset shot)
        {
            bool applied = false;

            // One physics slot is always left for the current stone, so a preset may hold at most
            // Length - 1 stones.
            if (this.CurrentStone != null &&
                shot.Stones.Count <= this.Physics.Length - 1)
            {
                this.ClearSheet();

                this.CurrentStone.Color = shot.ShooterColor;

                // Setup the current stone and the preset stones
                ShotPreset.Stone item;
                StonePhysics sp;
                int index = 0;
                int physicsIndex = 0;

                while (index < shot.Stones.Count)
                {
                    // Skips the slot of the current stone; it assumes only one stone is current,
                    // so a single skip is enough.
                    if (this.Physics[physicsIndex].Current)
                    {
                        physicsIndex++;
                    }

                    item = shot.Stones[index];
                    sp = this.Physics[physicsIndex];
                    sp.Stop();
                    sp.Active = true;
                    sp.Color = item.Color;
                    sp.Position = item.Position;
                    // Presets store no rotation, so each stone gets a random angle in [0, 2π).
                    sp.Rotation = Utilities.Random * (float)(Math.PI * 2);

                    index++;
                    physicsIndex++;
                }

                applied = true;
            }

            return applied;
        }

        /// <summary>
        /// Repeats the last shot made by the current player if possible.
        /// </summary>
        public void RepeatLastShot()
        {
            if (this.PreviousStone != null && this.CurrentStone != null)
            {
                this.ClearSheet();
                this.CurrentStone.Color = this.PreviousStone.Color;

                // Setup the stone history and the current stone colors
                PracticeMatchManager.PracticeStoneHistory item;
                StonePhysics sp;
                int index = 0;
                int physicsIndex = 0;

                while (index < this.history.Count)
                {
                    // Uses the same slot skipping as ApplyPreset so history stones never overwrite
                    // the current stone.
                    if (this.Physics[physicsIndex].Current)
                    {
                        physicsIndex++;
                    }

                    item = this.history[index];
                    sp = this.Physics[physicsIndex];

                    sp.Stop();
                    sp.Active = true;
                    sp.Color = item.Color;
                    sp.Position = item.Position;
                    sp.Rotation = item.Rotation;

                    index++;
                    physicsIndex++;
                }

                if (this.ShotRepeated != null)
                {
                    this.ShotRepeated(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Removes a stone from play by placing it at the end of the table as well as
        /// resetting flags such as the info flag and the active flag.
        /// </summary>
        /// <param name="stoneData">The stone to remove from play.</param>
        protected void RemoveStoneFromPlay(StonePhysics stoneData)
        {
            // Parks removed stones off the sheet at X = -500, each at its own Y (sequence 3 goes
            // to Y = 330) so the parked bodies do not overlap.
            stoneData.Position = new Vector2(
                -500f,
                (float)(stoneData.Stone.Sequence * 10 + 300));

            // Clears the position info so an off-sheet stone is not counted or shown on the map.
            stoneData.PositionInfo = SheetPositionInfo.None;
            stoneData.Active = false;
        }
    }
}
