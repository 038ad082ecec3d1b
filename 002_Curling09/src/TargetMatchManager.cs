using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Curling09.Data;
using Curling09.AI;
using FarseerGames.FarseerPhysics.Dynamics;
using System.Net.NetworkInformation;
using Microsoft.Xna.Framework.GamerServices;
using Curling09.Net;
using Microsoft.Xna.Framework.Net;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace Curling09
{
    /// <summary>
    /// Represents a match where the scoring zone to hit/guard is a target location
    /// at the end of the shot.
    /// </summary>
    public class TargetMatchManager : MatchManagerBase
    {
        private Dictionary<Data.Team, float> teamSums;
        private ShotTarget[] targets;

        /// <summary>
        /// Gets the types of match that this manager supports.
        /// </summary>
        public override MatchType MatchType
        {
            get { return MatchType.Targets; }
        }


        /// <summary>
        /// Gets the active target for the current end.
        /// </summary>
        public ShotTarget CurrentTarget { get; private set; }


        /// <summary>
        /// Gets/sets the scoring type for this match - least distance or average distance.
        /// </summary>
        public TargetMatchScoring Scoring { get; set; }


        protected override bool CoverMapEnabled
        {
            get { return false; }
        }


        /// <summary>
        /// Initializes a new instance of the TargetMatchManager class.
        /// </summary>
        public TargetMatchManager(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }


        /// <summary>
        /// Called after the starting end, teams, etc. have been decided on.
        /// </summary>
        protected override void OnMatchStarted()
        {
            this.teamSums = new Dictionary<Data.Team, float>();

            //  Set up the targets for the match
            targets = new ShotTarget[NumberOfEnds];
            // Targets are kept at least 14.4 from every edge of the play area, so the whole
            // 3.6-extent target stays inside.
            float padding = 14.400001f;
            float validWidth = PlayArea.Width - (2f * padding);
            float validHeight = PlayArea.Height - (2f * padding);
            for (int i = 0; i < targets.Length; i++)
            {
                ShotTarget t = new ShotTarget();
                // RandomValue is taken twice per target, so X and Y are drawn independently.
                t.Position = new Vector2(PlayArea.X + padding + (RandomValue * validWidth), PlayArea.Y + padding + (RandomValue * validHeight));
                t.Extent = 3.6000001f;
                targets[i] = t;
            }
        }


        /// <summary>
        /// Called when a new end has started.
        /// </summary>
        /// <param name="e">Information about the new end.</param>
        protected override void OnEndStarted(EventArgs<End> e)
        {
            // End numbers start at 1, so target indexes start at 0; an end beyond NumberOfEnds
            // would overrun the array.
            CurrentTarget = targets[e.Target.Number - 1];
            base.OnEndStarted(e);
        }


        /// <summary>
        /// Called when a shot is completing to give the manager or screen an opportunity to perform an action
        /// or make changes before the simulation begins.
        /// </summary>
        /// <param name="e">EventArgs containing information about the shot that is completing.</param>
        protected override void OnShotCompleting(EventArgs<Shot> e)
        {
            Data.Team team = currentStone.Stone.Team;
            float distance;
            ContainmentType containment = CurrentTarget.Contains(currentStone, out distance);
            SheetPositionInfo info = currentStone.PositionInfo;
            // A skipped shot is marked InTarget, which Closest scoring treats as excluded, so
            // skipped stones can never win the end.
            info.Value = currentShot.WasSkipped ? SheetPosition.InTarget : SheetPosition.InPlay;
            info.Distance = distance;
            currentStone.PositionInfo = info;
            // Ghosting the stone marks it settled; the screen draws outlines only for ghosts.
            currentStone.IsGhost = true;

            if ((containment == ContainmentType.Contains) && (team.IsPrimaryPlayer()))
            {//awards
                ScreenManager.Current.AwardManager.Progress(CurlingAwardManager.IN_TARGET_10, ScreenManager.Current.PrimaryPlayer.Awards, 1);
            }
        }

        /// <summary>
        /// Called when an end is ending to give the manager or screen a chance to perform an action
        /// or make changes before the results are calculated and the next end is configured.
        /// </summary>
        /// <param name="e">EventArgs containing information about the end that is ending.</param>
        /// <param name="toLeadNextEnd">The team that will lead the next end.</param>
        protected override void OnEndCompleting(EventArgs<End> e, out Data.Team toLeadNextEnd)
        {
            //  The manager needs to figure out who to give 1 to.
            toLeadNextEnd = null;
            Data.Team scoringTeam = null;
            float distance, lowest, lowestSum;

            switch (Scoring)
            {
                case TargetMatchScoring.Closest:
                    // With no eligible stones, no team scores, and toLeadNextEnd stays null.
                    lowest = float.MaxValue;

                    foreach (StonePhysics stone in Physics)
                    {
                        if (stone.PositionInfo.Value == SheetPosition.InTarget) continue;

                        distance = stone.PositionInfo.Distance;
                        
                        // Strict less-than means a tie goes to the stone found first in Physics.
                        if (distance < lowest)
                        {
                            lowest = distance;
                            scoringTeam = stone.Stone.Team;
                        }
                    }

                    break;
                case TargetMatchScoring.AverageDistance:
                    // Despite the name AverageDistance, raw sums are compared, so a team with more
                    // stones is at a disadvantage. Distances are recomputed for all stones,
                    // including skipped ones.
                    teamSums.Clear();

                    foreach (Data.Team team in match.Teams)
                    {
                        teamSums[team] = 0f;
                    }

                    foreach (StonePhysics stone in Physics)
                    {
                        CurrentTarget.Contains(stone, out distance);                        
                        teamSums[stone.Stone.Team] += distance;
                    }

                    //  According to the fewest team sum of the difference...
                    lowestSum = float.MaxValue;

                    foreach (Data.Team t in match.Teams)
                    {
                        // A tie goes to the team listed first in match.Teams.
                        if (teamSums[t] < lowestSum)
                        {
                            lowestSum = teamSums[t];
                            scoringTeam = t;
                        }
                    }
                    break;
            }

            if (scoringTeam != null)
            {
                toLeadNextEnd = scoringTeam;
                // The scoring team gets exactly 1 and also leads the next end.
                e.Target.Score[scoringTeam] = 1;
            }
        }

        protected override void OnMatchCompleted(EventArgs<Data.Result> e)
        {
        }


        /// <summary>
        /// Fills a dictionary of MatchSetting/integer value pairs with local-manager-only settings.  A derived class is
        /// expected to call the base class' FillSettings method first, then add its own, local-manager-only
        /// settings to the dictionary.
        /// </summary>
        /// <param name="settings">The dictionary to fill.</param>
        protected override void FillSettings(Dictionary<MatchSetting, int> settings)
        {
            //  call the base class setting fill first
            base.FillSettings(settings);

            settings[MatchSetting.TargetMatchScoring] = (int)Scoring;
        }


        /// <summary>
        /// Sets the specified setting to the specified value.
        /// </summary>
        /// <param name="setting">The setting to update.</param>
        /// <param name="value">The value to set the setting to.</param>
        /// <returns>True if the setting was updated, otherwise false if the setting
        /// was not recognized by this object or the setting was unchanged.</returns>
        public override bool UpdateSetting(MatchSetting setting, int value)
        {
            bool updated = base.UpdateSetting(setting, value);

            if (updated == false)
            {
                switch (setting)
                {
                    case MatchSetting.TargetMatchScoring:
                        // Returns true only when the value actually changes, so an unchanged
                        // setting is not treated as an update.
                        if (value != (int)Scoring)
                        {
                            Scoring = (TargetMatchScoring)value;
                            updated = true;
                        }
                        break;
                }
            }

            return updated;
        }
    }
}
