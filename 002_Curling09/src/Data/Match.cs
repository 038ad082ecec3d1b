using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Curling09.Data
{
    /// <summary>
    /// Represents a match.
    /// </summary>
    public class Match : IShotOrderProvider
    {
        /// <summary>
        /// The number of shots per team per end
        /// </summary>
        private int numberOfShotsPerTeam;
        public int numberOfEnds;

        /// <summary>
        /// The index of the current end that is being played
        /// </summary>
        protected int currentEndIndex;

        /// <summary>
        /// The teams that are playing in the match
        /// </summary>
        private List<Team> teams;

        /// <summary>
        /// The collection of ends that are part of the match
        /// </summary>
        private List<End> ends;

        /// <summary>
        /// The sheet in which the match is played 
        /// </summary>
        private Sheet sheet;

        /// <summary>
        /// The score for each player
        /// </summary>
        private Result score;

        /// <summary>
        /// The status of the match
        /// </summary>
        private MatchStatus status;

        /// <summary>
        /// The number of shots remaining for all of the players
        /// </summary>
        private int shotsRemaining;

        /// <summary>
        /// The number of shots remaining for each team
        /// </summary>
        private Dictionary<Team, int> shotsRemainingPerTeam;

        
        public int NumberOfExtraEnds { get; private set;}

        /// <summary>
        /// Gets or sets the number of shots per team per end.
        /// </summary>
        /// <value>The number of shots per team per end.</value>
        public int NumberOfShotsPerTeam
        {
            get { return numberOfShotsPerTeam; }
            set
            {
                this.EnsureMatchIsEditable();

                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("NumberOfShotsPerTeam", "You must have at least one shot per team each end");
                }

                this.numberOfShotsPerTeam = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of ends.
        /// </summary>
        /// <value>The number of ends.</value>
        public int NumberOfEnds
        {
            get { return numberOfEnds; }
            set
            {
                this.EnsureMatchIsEditable();

                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("NumberOfEnds", "You must have at least one end per match");
                }

                this.numberOfEnds = value;
            }
        }

        /// <summary>
        /// Gets the teams that are playing in the match.
        /// </summary>
        /// <value>The teams.</value>
        public List<Team> Teams
        {
            get { return teams; }
        }

        /// <summary>
        /// Gets the collection of ends that comprise the match.
        /// </summary>
        /// <value>The ends.</value>
        public List<End> Ends
        {
            get { return ends; }
        }

        /// <summary>
        /// Gets the current end that is played.  If the match is over or not started, null will be returned.
        /// </summary>
        /// <value>The current end.</value>
        public End CurrentEnd
        {
            get
            {
                End result = null;

                if (this.currentEndIndex >= 0 && this.currentEndIndex < this.ends.Count)
                {
                    result = this.ends[this.currentEndIndex];
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the sheet in which the match will be played out on.
        /// </summary>
        /// <value>The sheet.</value>
        public Sheet Sheet
        {
            get { return this.sheet; }
            set
            {
                this.EnsureMatchIsEditable();
                this.sheet = value;
            }
        }

        /// <summary>
        /// Gets the score for the match.
        /// </summary>
        /// <value>The score.</value>
        public Result Score
        {
            get { return this.score; }
        }

        /// <summary>
        /// Gets the state of the match.
        /// </summary>
        /// <value>The state.</value>
        public MatchStatus Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// Gets the number of shots remaining for both players.
        /// </summary>
        /// <value>The shots remaining.</value>
        public int ShotsRemaining
        {
            get { return this.shotsRemaining; }
        }

        /// <summary>
        /// Gets or sets the shot order provider.
        /// </summary>
        /// <value>The shot order provider.</value>
        public IShotOrderProvider ShotOrderProvider { get; set; }

        /// <summary>
        /// Occurs when the match begins.
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Occurs when an end is prepared.
        /// </summary>
        public event CurlingEventHandler<End> EndPrepared;

        /// <summary>
        /// Occurs when an end begins.
        /// </summary>
        public event CurlingEventHandler<End> EndStarted;

        /// <summary>
        /// Occurs when an end is completing but before any thrown rocks are cleaned up
        /// </summary>
        public event CurlingEventHandler<End> EndCompleting;

        /// <summary>
        /// Occurs when an end completes.
        /// </summary>
        public event CurlingEventHandler<End> EndCompleted;

        /// <summary>
        /// Occurs when the match completes.
        /// </summary>
        public event CurlingEventHandler<Result> Completed;
        private List<Team> shootingOrder = new List<Team>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Match"/> class.
        /// </summary>
        public Match()
        {
            this.teams = new List<Team>();
            this.ends = new List<End>();
            this.shotsRemainingPerTeam = new Dictionary<Team, int>();
            this.status = MatchStatus.New;
            // An index of -1 means no end is current yet, so CurrentEnd returns null until NextEnd
            // moves it to 0.
            this.currentEndIndex = -1;
            this.score = new Result();
            // By default the match provides its own shot order, which keeps the team list order.
            this.ShotOrderProvider = this;
        }

        /// <summary>
        /// Starts the match.
        /// </summary>
        public void Start()
        {
            // This will throw relevant mismatch errors for validation
            this.EnsureMatchCanStart();

            // Sort the teams
            this.teams.Sort(CompareTeams);

            // Setup each teams stone for the wait of the game
            int stoneID = 0;
            // Stone IDs run on across teams. With 2 teams and 8 shots each, the first team gets
            // IDs 0 to 7 and the second gets 8 to 15.
            for (int team = 0; team < this.teams.Count; team++)
            {
                var currentTeam = this.teams[team];

                // Teams start scoreless
                score[currentTeam] = 0;

                for (int shot = 0; shot < this.numberOfShotsPerTeam; shot++)
                {
                    currentTeam.AddStone(stoneID);
                    stoneID++;
                }
            }

            // Create each end of the match
            for (int sequence = 0; sequence < this.numberOfEnds; sequence++)
            {
                var end = this.CreateEnd(sequence + 1);
                end.Prepared += this.end_Prepared;
                end.Started += this.end_Started;
                end.Completed += this.end_Completed;
                // Ends created here do not get the ShotSkipped handler, which AppendEnd attaches;
                // a skipped shot still raises ShotCompleted, which lowers the remaining counts.
                end.ShotCompleted += this.end_ShotCompleted;

                this.ends.Add(end);
            }

            // Set the match status
            this.status = MatchStatus.InProgress;

            // Notify listeners the match started
            if (this.Started != null)
            {
                this.Started(this, EventArgs.Empty);
            }

            // Ready the first end
            if (this.NextEnd())
            {
                this.CurrentEnd.Prepare();
            }
        }

        /// <summary>
        /// Creates an end.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        protected virtual End CreateEnd(int sequence)
        {
            return new End(this, sequence);
        }

        /// <summary>
        /// Completes the match.
        /// </summary>
        public void Complete()
        {
            if (this.status != MatchStatus.InProgress)
            {
                throw new InvalidOperationException("Match cannot be stopped if not in progress");
            }

            this.status = MatchStatus.Complete;

            if (this.Completed != null)
            {
                this.Completed(new Curling09.Data.EventArgs<Result>(this.Score));
            }
        }

        /// <summary>
        /// Moves the match into the state where the next end can be played.
        /// </summary>
        /// <returns><c>true</c> if there is a new end; otherwise, <c>false</c>.</returns>
        protected bool NextEnd()
        {
            if (this.status != MatchStatus.InProgress)
            {
                throw new InvalidOperationException("Match is not in progress");
            }

            bool hasNextEnd = false;

            // The index advances only while another end exists, so when it returns false the last
            // end stays current.
            if (this.currentEndIndex < this.ends.Count - 1)
            {
                this.currentEndIndex++;
                hasNextEnd = true;
            }

            return hasNextEnd;
        }

        /// <summary>
        /// Appends the end.
        /// </summary>
        public bool AppendEnd()
        {
            bool extraEndAdded = false;

            // Extra ends can be added while the match is new or in progress. The new end is
            // numbered after the existing ones, so 8 ends become end 9.
            if (this.Status != MatchStatus.Complete)
            {
                var end = CreateEnd(this.ends.Count + 1);
                end.Prepared += this.end_Prepared;
                end.Started += this.end_Started;
                end.Completed += this.end_Completed;
                end.ShotCompleted += this.end_ShotCompleted;
                end.ShotSkipped += this.end_ShotSkipped;

                this.ends.Add(end);

                this.NumberOfExtraEnds++;
                extraEndAdded = true;
            }

            return extraEndAdded;
        }
        
        /// <summary>
        /// Adds a team the the match.
        /// </summary>
        /// <param name="team">The team.</param>
        public void AddTeam(Team team)
        {
            EnsureMatchIsEditable();

            // Null and duplicate teams are ignored without any error.
            if (team != null && !this.teams.Contains(team))
            {
                this.teams.Add(team);
            }
        }

        /// <summary>
        /// Removes the team from the match.
        /// </summary>
        /// <param name="team">The team.</param>
        public void RemoveTeam(Team team)
        {
            EnsureMatchIsEditable();

            if (team != null && this.teams.Contains(team))
            {
                this.teams.Remove(team);
            }
        }

        /// <summary>
        /// Ensures the match is editable.
        /// </summary>
        protected void EnsureMatchIsEditable()
        {
            if (this.status != MatchStatus.New)
            {
                throw new InvalidOperationException("No changes are allowed after the match is in progress");
            }
        }

        /// <summary>
        /// Ensures the match is setup for start.
        /// </summary>
        protected void EnsureMatchCanStart()
        {
            if (this.status != MatchStatus.New)
            {
                throw new InvalidOperationException("Match is already in progress");
            }

            if (this.teams.Count < 2)
            {
                throw new InvalidOperationException("You must have at least 2 match teams");
            }

            for (int team = 0; team < this.teams.Count; team++)
            {
                if (this.teams[team].Players.Count < 1)
                {
                    throw new InvalidOperationException("You must have at least one player per team");
                }
            }

            if (this.numberOfShotsPerTeam < 1)
            {
                throw new InvalidOperationException("You must have at least one stone per team");
            }

            if (this.numberOfEnds < 1)
            {
                throw new InvalidOperationException("You must have at least one end per match");
            }    
        }

        /// <summary>
        /// Handles the Prepared event of the end control.
        /// </summary>
        /// <param name="e">The <see cref="Curling09.Data.EventArgs&lt;End&gt;"/> instance containing the event data.</param>
        private void end_Prepared(EventArgs<End> e)
        {
            if (this.EndPrepared != null && e.Target != null)
            {
                this.EndPrepared(e);
            }
        }

        /// <summary>
        /// Handles the Started event of the end control.
        /// </summary>
        /// <param name="e">The <see cref="Curling09.Data.EventArgs&lt;End&gt;"/> instance containing the event data.</param>
        private void end_Started(EventArgs<End> e)
        {
            // The counts are reset when an end starts. With 2 teams of 8 shots, 16 shots remain.
            this.shotsRemaining = this.numberOfShotsPerTeam * this.teams.Count;

            for (int team = 0; team < this.teams.Count; team++)
            {
                this.shotsRemainingPerTeam[this.teams[team]] = this.numberOfShotsPerTeam;
            }

            if (this.EndStarted != null && e.Target != null)
            {
                this.EndStarted(e);
            }
        }

        /// <summary>
        /// Handles the ShotCompleted event of the end control.
        /// </summary>
        /// <param name="args">The <see cref="Curling09.Data.EventArgs&lt;Shot&gt;"/> instance containing the event data.</param>
        private void end_ShotCompleted(EventArgs<Shot> args)
        {
            this.shotsRemaining--;
            // The per-team count only has entries after an end has started, so a shot from a team
            // with no entry throws.
            this.shotsRemainingPerTeam[args.Target.Stone.Team]--;
        }

        /// <summary>
        /// Handles the ShotSkipped event of the end control.
        /// </summary>
        /// <param name="args">The <see cref="Curling09.Data.EventArgs&lt;Shot&gt;"/> instance containing the event data.</param>
        private void end_ShotSkipped(EventArgs<Shot> args)
        {
            this.shotsRemaining--;
            this.shotsRemainingPerTeam[args.Target.Stone.Team]--;
        }

        /// <summary>
        /// Handles the Completed event of the end control.
        /// </summary>
        /// <param name="e">The <see cref="Curling09.Data.EventArgs&lt;End&gt;"/> instance containing the event data.</param>
        private void end_Completed(EventArgs<End> e)
        {
            // EndCompleting runs before the end's score is added to the match total; EndCompleted
            // runs after it has been added.
            if (this.EndCompleting != null && e.Target != null)
            {
                this.EndCompleting(e);
            }


            for (int team = 0; team < this.teams.Count; team++)
            {
                // Match totals are the sum of the scores from each end. For example, 3 plus an end
                // score of 2 gives 5.
                this.score[this.teams[team]] = this.score.GetScore(this.teams[team]) + e.Target.Score.GetScore(this.teams[team]);
            }

            if (this.EndCompleted != null && e.Target != null)
            {
                this.EndCompleted(e);
            }

            // The next end is prepared, or the match is completed when no ends are left.
            if (this.NextEnd())
            {
                this.CurrentEnd.Prepare();
            }
            else
            {
                // No more ends
                this.Complete();
            }
        }
        #region IShotOrderProvider Members

        public int GetShotsRemaining(Team team)
        {
            // A team with no entry reports zero shots remaining, for example before any end has
            // started.
            if (!this.shotsRemainingPerTeam.ContainsKey(team))
                return 0;

            return this.shotsRemainingPerTeam[team];
        }

        List<Team> IShotOrderProvider.DetermineShootingOrder(End end, List<Team> matchTeams)
        {
            // The same list instance is cleared and returned on every call, so callers that keep
            // it will see it change on the next call.
            shootingOrder.Clear();
            foreach (var t in matchTeams)
                shootingOrder.Add(t);

            return shootingOrder;
        }
        #endregion

        /// <summary>
        /// Compares the teams.
        /// </summary>
        /// <param name="x">The first team.</param>
        /// <param name="y">The second team.</param>
        private static int CompareTeams(Team x, Team y)
        {
            return x.ID.CompareTo(y.ID);
        }
    }

    /// <summary>
    /// Represents a practice match that alternates after each shot instead of each end
    /// </summary>
    public class PracticeMatch : Match
    {
        /// <summary>
        /// Creates an end.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns></returns>
        protected override End CreateEnd(int sequence)
        {
            return new PracticeEnd(this, sequence);
        }
    }
}
