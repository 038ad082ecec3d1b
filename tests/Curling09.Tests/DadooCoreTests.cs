/*
 * Exercises the shared timing helpers and one serializable counter. These are TransitionManager
 * values over wall-clock time, a pooled transition entry moving through its phases and back to its
 * Pool, and TimerManager timeouts and intervals, all driven by Thread.Sleep, so their asserted
 * ranges allow for timing slack. UpdateTimer is driven by fixed GameTime frames instead, and
 * MatchEventCount is round-tripped through XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using dadooGames;
using Microsoft.Xna.Framework;
using Xunit;

namespace Curling09.Tests
{
    public class DadooCoreTests
    {
        /// <summary>
        /// Adds nothing, so the test sees only the base class's behaviour.
        /// </summary>
        class Entry : TransitionEntryBase
        {
        }

        [Fact]
        public void Transitions_run_over_their_time_then_complete_once()
        {
            TransitionManager manager = new TransitionManager();
            int forwardDone = 0, reverseDone = 0;
            int forward = manager.SetTransition(300f, (s, e) => forwardDone++);
            int reverse = manager.SetTransition(300f, true, (s, e) => reverseDone++);

            Thread.Sleep(120);
            manager.Update();
            // About 120 of 300 ms have passed, roughly 0.4; the wide range absorbs sleep jitter.
            // The reversed value must mirror it, so the two sum to 1 to three places.
            Assert.InRange(manager[forward], 0.2f, 0.9f);
            Assert.Equal(1f, manager[forward] + manager[reverse], 3);
            Assert.Equal(0, forwardDone + reverseDone);

            // About 370 ms in all, past the 300 ms duration. The second Update would catch a
            // completion callback that fired again, since each count must stay at 1.
            Thread.Sleep(250);
            manager.Update();
            manager.Update();
            Assert.Equal(1, forwardDone);
            Assert.Equal(1, reverseDone);
        }

        [Fact]
        public void Pooled_entry_runs_its_phases_and_is_handed_back_when_complete()
        {
            TransitionManager manager = new TransitionManager();
            Pool<Entry> pool = new Pool<Entry>(1);
            Entry entry = pool.Instance;
            entry.TransitionManager = manager;
            entry.Start(40f, 40f, 40f);
            // The pool's capacity is 1 and its only entry is out, so asking again throws.
            Assert.Throws<InvalidOperationException>(() => pool.Instance);

            List<TransitionState> states = new List<TransitionState> { entry.TransitionState };
            // Capped at 400 passes of at least 5 ms each, so an entry that never completes fails
            // the test instead of hanging it.
            for (int i = 0; i < 400 && entry.TransitionState != TransitionState.Complete; i++)
            {
                Thread.Sleep(5);
                manager.Update();
                entry.Update();
                if (states[states.Count - 1] != entry.TransitionState)
                    states.Add(entry.TransitionState);
            }

            Assert.Equal(new[] { TransitionState.Starting, TransitionState.Showing, TransitionState.Ending, TransitionState.Complete }, states);
            // Once complete, the entry is back in the pool and handed out again. Allowing new
            // instances at capacity then yields a fresh object instead of throwing.
            Assert.Same(entry, pool.Instance);
            pool.AllowNewInstancesAtCapacity = true;
            Assert.NotSame(entry, pool.Instance);
        }

        [Fact]
        public void Timeout_fires_once_at_its_time_and_interval_until_cleared()
        {
            TimerManager timers = new TimerManager();
            int timeouts = 0, ticks = 0, rearmed = 0;
            // The timeout re-arms another from its own callback, as MedalManager does.
            timers.SetTimeout(300f, (s, e) => { timeouts++; timers.SetTimeout(0f, (s2, e2) => rearmed++); });
            int interval = timers.SetInterval(100f, (s, e) => ticks++);

            timers.Update();
            Assert.Equal(0, timeouts + ticks);
            Thread.Sleep(150);
            // At about 150 ms the 100 ms interval has ticked once and the 300 ms timeout has not
            // fired.
            timers.Update();
            Assert.Equal(0, timeouts);
            Assert.Equal(1, ticks);

            Thread.Sleep(200);
            timers.Update();
            // The Update at about 350 ms added only one tick, although two 100 ms periods had
            // passed since 150 ms; the total of 2 shows that.
            timers.ClearInterval(interval);
            Thread.Sleep(150);
            timers.Update();
            timers.Update();
            Assert.Equal(1, timeouts);
            Assert.Equal(1, rearmed);
            Assert.Equal(2, ticks);
        }

        [Fact]
        public void Update_timer_repeats_or_stays_expired_until_reset()
        {
            // Each frame adds 0.1 s against 0.25 s. The repeating timer expires at 0.3 s and again
            // two frames later, which happens only if the 0.05 s past its first expiry counts
            // toward the next. The one-shot timer stays expired from the third frame on until
            // Reset.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
            UpdateTimer repeating = new UpdateTimer(0.25f, true);
            UpdateTimer once = new UpdateTimer(0.25f, false);
            List<bool> repeats = new List<bool>();
            for (int i = 0; i < 5; i++)
            {
                repeating.Update(frame);
                once.Update(frame);
                repeats.Add(repeating.HasExpired);
            }

            Assert.Equal(new[] { false, false, true, false, true }, repeats);
            Assert.True(once.HasExpired);
            once.Reset();
            Assert.False(once.HasExpired);
        }

        [Fact]
        public void Match_event_counts_survive_the_xml_round_trip()
        {
            MatchEventCount counts = new MatchEventCount();
            counts[MatchEventType.DrawToButton] = 3;
            counts[MatchEventType.Takeout2] = 1;

            XmlSerializer serializer = new XmlSerializer(typeof(MatchEventCount));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, counts);
            MatchEventCount loaded = (MatchEventCount)serializer.Deserialize(new StringReader(writer.ToString()));

            // Only the two event types that were set are stored, so unset types are not written
            // out as zeros.
            Assert.Equal(2, loaded.data.Count);
            Assert.Equal(3, loaded[MatchEventType.DrawToButton]);
            Assert.Equal(1, loaded[MatchEventType.Takeout2]);
        }
    }
}
