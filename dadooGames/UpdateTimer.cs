using Microsoft.Xna.Framework;

namespace dadooGames
{
    /// <summary>
    /// Counts game time, in seconds, up to its interval. A repeating timer has expired only in the
    /// update in which its interval passed and then counts again; any other timer stays expired
    /// until <see cref="Reset"/>.
    /// </summary>
    public class UpdateTimer
    {
        private readonly float interval;
        private readonly bool repeat;
        private float elapsed;

        public UpdateTimer(float seconds, bool repeat)
        {
            this.interval = seconds;
            this.repeat = repeat;
        }

        public bool HasExpired { get; private set; }

        public void Reset()
        {
            elapsed = 0f;
            HasExpired = false;
        }

        public void Update(GameTime gameTime)
        {
            elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
            HasExpired = elapsed >= interval;
            if (HasExpired && repeat)
                elapsed = interval > 0 ? elapsed % interval : 0f;
        }
    }
}
