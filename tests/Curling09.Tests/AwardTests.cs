/*
 * Checks the award manager's bookkeeping against a PlayerAwards record. Progress reported while
 * the manager is disabled is dropped, and enabled progress raises an event at each step below the
 * goal and unlocks the award once at the goal. A record saved and loaded through XmlSerializer
 * keeps its progress and unlock times, and the loaded copy can still be carried on to the goal.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using dadooGames.Awards;
using Xunit;

namespace Curling09.Tests
{
    public class AwardTests
    {
        // Ids as the match managers pass them: 0 Draw Button, 3 Takeout 100 (goal 100, step 10),
        // 5 Practice 50 (goal 50, step 10).
        const int DRAW_BUTTON = 0;
        const int TAKEOUT_100 = 3;
        const int PRACTICE_50 = 5;

        [Fact]
        public void Progress_reaching_the_goal_unlocks_the_award_once()
        {
            CurlingAwardManager manager = new CurlingAwardManager();
            PlayerAwards awards = new PlayerAwards();
            List<int> steps = new List<int>();
            int unlocks = 0;
            // Collects the progress value of each step event, so the test can check which
            // multiples of the step were announced.
            manager.ProgressIncrement += (award, progress) => steps.Add(progress);
            manager.Unlocked += award => unlocks++;

            // Off, as in trial mode: nothing is recorded.
            manager.Progress(PRACTICE_50, awards, 50);
            Assert.Equal(0, awards.GetProgress(manager.ByID(PRACTICE_50)).Progress);

            manager.Enabled = true;
            // Sixty single shots overshoot the goal of 50. The expected steps stop at 40: the step
            // at the goal itself is not announced, and progress stays at 50 rather than reaching
            // 60.
            for (int shot = 0; shot < 60; shot++)
                manager.Progress(PRACTICE_50, awards, 1);
            // The award is already unlocked by reaching the goal, so this explicit call must not
            // raise Unlocked a second time; unlocks stays 1.
            manager.Unlock(PRACTICE_50, awards);

            AwardProgress practice = awards.GetProgress(manager.ByID(PRACTICE_50));
            Assert.Equal(new[] { 10, 20, 30, 40 }, steps);
            Assert.Equal(1, unlocks);
            Assert.Equal(50, practice.Progress);
            Assert.True(practice.Unlocked.HasValue);
        }

        [Fact]
        public void Player_awards_round_trip_through_the_saved_xml()
        {
            CurlingAwardManager manager = new CurlingAwardManager();
            manager.Enabled = true;
            PlayerAwards awards = new PlayerAwards();
            manager.Progress(TAKEOUT_100, awards, 37);
            manager.Unlock(DRAW_BUTTON, awards);

            XmlSerializer serializer = new XmlSerializer(typeof(PlayerAwards));
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(stream, awards);
            stream.Position = 0;
            PlayerAwards loaded = (PlayerAwards)serializer.Deserialize(stream);

            AwardProgress takeouts = loaded.GetProgress(manager.ByID(TAKEOUT_100));
            Assert.Equal(37, takeouts.Progress);
            Assert.False(takeouts.Unlocked.HasValue);
            // The unlock time itself, not just its presence, has to come back unchanged from the
            // XML.
            Assert.Equal(awards.GetProgress(manager.ByID(DRAW_BUTTON)).Unlocked, loaded.GetProgress(manager.ByID(DRAW_BUTTON)).Unlocked);

            // The loaded progress goes on towards the goal.
            manager.Progress(TAKEOUT_100, loaded, 63);
            // takeouts was fetched from loaded before this call, so the check also proves Progress
            // updates the same AwardProgress object that GetProgress returned. The 37 saved plus
            // these 63 reach the goal of 100.
            Assert.True(takeouts.Unlocked.HasValue);
        }
    }
}
