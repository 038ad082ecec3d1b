/*
 * Base for components that supply ShotInfo to the game; it starts disabled, and callers poll
 * InputAvailable, then call GetInputAndReset to take the shot.
 */
using dadooGames;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Curling09.Data;

namespace Curling09
{
    public abstract class ShotInfoProviderBase : DrawableGameComponent
    {
        public abstract ShotInfo GetInputAndReset();
        public virtual bool IsForwardView { get; set; }
        public virtual bool InputAvailable { get; protected set; }
        public bool Lefthanded { get; set; }
        public ICameraService Camera { get; set; }

        public ShotInfoProviderBase(Game game)
            : base(game)
        {
            Enabled = false;
        }

        public virtual void Reset()
        {
        }
    }
}
