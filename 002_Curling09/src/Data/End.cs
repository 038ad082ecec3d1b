/*
 * Models one end of a match as an ordered list of shots that run one after another. Prepare zeroes
 * each team's score, asks the match's shot-order provider for the team order and builds the shots
 * by cycling through that order. Start prepares if needed, raises Started and starts the first
 * shot. After that, each shot's Completed handler (a skipped shot also goes through it) moves the
 * index on and starts the next shot. When no shots remain, Complete raises Completed. The index
 * starts at -1, so CurrentShot is null before Start and after Complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Curling09.Data
{
    public class End
    {
        #region Fields

        private Match match;
        private int number;
        private EndDirection direction;
        private Result score;
        /// <summary>
        /// Filled once by Prepare, in throwing order; subclasses read it to step through the shots.
        /// </summary>
        protected List<Shot> shots;

        private CurlingEventHandler<End> prepared;
        private CurlingEventHandler<End> started;
        private CurlingEventHandler<End> completed;
        private CurlingEventHandler<Shot> shotSkipped;
        private CurlingEventHandler<Shot> shotStarted;
        private CurlingEventHandler<Shot> shotCompleted;

        /// <summary>
        /// Index into shots: -1 before the first shot and shots.Count after Complete, and in both
        /// cases CurrentShot is null.
        /// </summary>
        protected int currentShotIndex;
        private bool isPrepared;

        #endregion

        #region Properties

        public int Number
        {
            get { return number; }
        }
        public EndDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        public Result Score
        {
            get { return score; }
        }
        public List<Shot> Shots
        {
            get { return shots; }
        }

        #endregion

        #region Events

        public event CurlingEventHandler<End> Prepared
        {
            add { lock (this) prepared += value; }
            remove { lock (this) prepared -= value; }
        }
        public event CurlingEventHandler<End> Started
        {
            add { lock (this) started += value; }
            remove { lock (this) started -= value; }
        }
        public event CurlingEventHandler<End> Completed
        {
            add { lock (this) completed += value; }
            remove { lock (this) completed -= value; }
        }
        public event CurlingEventHandler<Shot> ShotSkipped
        {
            add { lock (this) shotSkipped += value; }
            remove { lock (this) shotSkipped -= value; }
        }
        public event CurlingEventHandler<Shot> ShotStarted
        {
            add { lock (this) shotStarted += value; }
            remove { lock (this) shotStarted -= value; }
        }
        public event CurlingEventHandler<Shot> ShotCompleted
        {
            add { lock (this) shotCompleted += value; }
            remove { lock (this) shotCompleted -= value; }
        }

        #endregion

        #region Shot Statistics

        public Shot CurrentShot
        {
            get
            {
                Shot curr = null;
                if (currentShotIndex >= 0 && currentShotIndex < shots.Count)
                    curr = shots[currentShotIndex];
                return curr;
            }
        }
        public int ShotsCompleted { get; private set; }
        public Team HammerTeam { get; private set; }

        #endregion

        #region Constructors

        internal End(Match parent, int sequence)
        {
            if (parent == null)
                throw new ArgumentNullException("parent", "Each end requires a parent match");
            if (sequence < 1)
                throw new ArgumentOutOfRangeException("sequence", "Must be a positive number");

            match = parent;
            number = sequence;
            score = new Result();
            // Even-numbered ends run right to left and odd ones left to right, so end 1 is LtoR
            // and end 2 is RtoL.
            direction = sequence % 2 == 0 ? EndDirection.RtoL : EndDirection.LtoR;
            shots = new List<Shot>();
            currentShotIndex = -1;
        }

        #endregion

        #region Methods

        public void Prepare()
        {
            if (isPrepared)
                throw new InvalidOperationException("End has already been prepared");

            List<Team> teams = new List<Team>();
            foreach (Team team in match.Teams)
            {
                score[team] = 0;
                teams.Add(team);
            }

            // The last team in the returned order throws last and is taken as the hammer team, so
            // for order [A, B] the hammer is B.
            List<Team> order = match.ShotOrderProvider.DetermineShootingOrder(this, teams);
            if (order.Count > 0)
                HammerTeam = order[order.Count - 1];

            // With 2 teams and 8 shots per team this builds 16 shots; shot k=5 goes to order[5 %
            // 2] = B with stone 5 / 2 + 1 = 3, so teams alternate and each one's stone number
            // rises every round.
            int shotCount = order.Count * match.NumberOfShotsPerTeam;
            for (int k = 0; k < shotCount; k++)
            {
                Team team = order[k % order.Count];
                Player player;
                Stone stone = team.GetStone(k / order.Count + 1, out player);
                Shot shot = new Shot(player, stone);
                shot.Skipped += shot_Skipped;
                shot.Started += shot_Started;
                shot.Completed += shot_Completed;
                shots.Add(shot);
            }

            isPrepared = true;

            if (prepared != null)
                prepared(new EventArgs<End>(this));
        }

        public void Start()
        {
            if (!isPrepared)
                Prepare();

            if (started != null)
                started(new EventArgs<End>(this));

            // The first shot starts here, and each later one is started from shot_Completed.
            if (NextShot())
            {
                CurrentShot.Start();
            }
        }

        public void Complete()
        {
            // Jumping past the last index makes CurrentShot null and stops NextShot from
            // advancing.
            currentShotIndex = shots.Count;
            if (completed != null)
                completed(new EventArgs<End>(this));
        }

        protected virtual bool NextShot()
        {
            bool next = false;

            // At the last shot this returns false without moving, which tells shot_Completed to
            // end the end.
            if (currentShotIndex < shots.Count - 1)
            {
                currentShotIndex++;
                next = true;
            }

            return next;
        }

        private void shot_Started(EventArgs<Shot> e)
        {
            if (shotStarted != null && e.Target != null)
                shotStarted(e);
        }

        private void shot_Skipped(EventArgs<Shot> e)
        {
            if (shotSkipped != null && e.Target != null)
                shotSkipped(e);
            // A skipped shot is also counted and handled as completed, so the end still moves on
            // to the next shot.
            shot_Completed(e);
        }

        private void shot_Completed(EventArgs<Shot> e)
        {
            ShotsCompleted++;

            if (shotCompleted != null && e.Target != null)
                shotCompleted(e);

            if (NextShot())
            {
                CurrentShot.Start();
            }
            else
                Complete();
        }

        #endregion
    }
}
