using System;
using dadooGames;

namespace Curling09.Data
{
    /// <summary>
    /// Represents information about a shot, including which player is responsible and which stone is being targeted.
    /// </summary>
    public sealed class Shot
    {
        #region Fields

        private Player player;
        private Stone stone;
        /// <summary>
        /// Null until settings are set; a replay shot gets them at construction.
        /// </summary>
        private ShotInfo? info;

        public event CurlingEventHandler<Shot> Skipped;
        public event CurlingEventHandler<Shot> Started;
        public event CurlingEventHandler<Shot> Completed;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the player responsible for executing this shot.
        /// </summary>
        public Player Player 
        {
            get { return (player); }
        }

        /// <summary>
        /// Gets the stone being targeted by this shot. Only applicable for targeted shots.
        /// </summary>
        public Stone Stone 
        {
            get { return (stone); }
        }

        /// <summary>
        /// Gets or sets shooting settings associated with this shot. This can only be set once.
        /// </summary>
        public ShotInfo? Info 
        {
            get { return (info); } 
            set 
            {
                // Write-once, so replay data and recorded shots cannot be replaced after the fact.
                if (info.HasValue)
                    throw new InvalidOperationException("Shot information has already been established and cannot be overwritten");
                info = value; 
            }
        }

        public bool WasSkipped { get; private set; }

        #endregion Properties

        #region Construction

        /// <summary>
        /// Constructs a Shot instance with the specifed player and target.
        /// </summary>
        /// <param name="responsible">The player responsible for the specified shot.</param>
        /// <param name="target">The stone being targeted by the specified player.</param>
        /// <exception cref="System.ArgumentNullException">The specified player or target is null.</exception>
        public Shot(Player responsible, Stone target)
        {
            if (responsible == null)
                throw new ArgumentNullException("responsible", "Every shot requires a player responsible");
            if (target == null)
                throw new ArgumentNullException("target", "Every shot requires a target stone");

            player = responsible;
            stone = target;
        }

        /// <summary>
        /// Constructs a Shot instance with the specifed information.
        /// </summary>
        /// <param name="replayInfo">The shot information.</param>
        public Shot(Player responsible, Stone target, ShotInfo replayInfo)
            : this(responsible, target)
        {
            // Sets the field directly, so a replayed shot starts locked against later writes to
            // Info.
            info = replayInfo;
        }

        #endregion Construction

        /// <summary>
        /// These raise events only; order and state are left to the callers.
        /// </summary>
        public void Start()
        {
            if(Started != null)
                Started(new EventArgs<Shot>(this));
        }

        public void Skip()
        {
            // Set before the event, so Skipped handlers already see WasSkipped as true.
            WasSkipped = true;
            if (Skipped != null)
                Skipped(new EventArgs<Shot>(this));
        }

        public void Complete()
        {
            if(Completed != null)
                Completed(new EventArgs<Shot>(this));
        }
    }
}
