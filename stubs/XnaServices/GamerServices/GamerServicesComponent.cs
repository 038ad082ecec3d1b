// Stand-in for Microsoft.Xna.Framework.GamerServices.GamerServicesComponent (XNA 3.1), which MonoGame doesn't ship.
// Its Update is the game thread's turn for what gamer services hand back: the sign-in event and the
// callbacks of the Begin/End calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Runs the callbacks and events that gamer services raise on the game thread.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        internal static readonly ActionQueue GameThread = new ActionQueue();

        /// <summary>
        /// The game whose graphics device makes the profile pictures.
        /// </summary>
        internal static Game Current { get; private set; }

        public GamerServicesComponent(Game game)
            : base(game)
        {
            Current = game;
        }

        public override void Update(GameTime gameTime)
        {
            GameThread.RunAll();
            base.Update(gameTime);
        }

        /// <summary>
        /// Does the work of a Begin call at once and hands its callback to the game thread.
        /// The work's exception, if any, is thrown again by <see cref="End{T}"/>.
        /// </summary>
        internal static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            try
            {
                source.SetResult(work());
            }
            catch (Exception e)
            {
                source.SetException(e);
            }
            if (callback != null)
            {
                GameThread.Add(() => callback(source.Task));
            }
            return source.Task;
        }

        internal static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Actions kept in order until the thread that owns them runs them.
    /// </summary>
    internal sealed class ActionQueue
    {
        private readonly List<Action> actions = new List<Action>();

        public void Add(Action action)
        {
            lock (actions)
            {
                actions.Add(action);
            }
        }

        public void RunAll()
        {
            Action[] due;
            lock (actions)
            {
                due = actions.ToArray();
                actions.Clear();
            }
            foreach (Action action in due)
            {
                action();
            }
        }
    }
}
