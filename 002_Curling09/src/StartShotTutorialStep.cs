/*
 * A tutorial step that lets the player shoot once. Activate allows shooting and waits for the
 * match manager's Shooting event; the first shot runs OnShooting, blocks shooting again and marks
 * the step complete.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;
using dadooGames.UI;

namespace Curling09
{
	public class StartShotTutorialStep : ITutorialStep
	{
		private EventHandler shootingHandler;

		public PlayerIndex? ControllingPlayer
		{
			get;
			set;
		}

		public bool IsComplete
		{
			get;
			protected set;
		}

		public bool Repeat
		{
			get;
			protected set;
		}

		public TutorialMatchManager MatchManager
		{
			get;
			set;
		}

		public virtual void Activate()
		{
			shootingHandler = (sender, e) =>
				{
					// Unsubscribes itself first, so later shots never run it again; MatchManager
					// must be set before Activate.
					MatchManager.Shooting -= shootingHandler;
					OnShooting();
					MatchManager.PreventShooting = true;
					IsComplete = true;
				};
			MatchManager.Shooting += shootingHandler;
			MatchManager.PreventShooting = false;
		}

		protected virtual void OnShooting()
		{
		}

		public virtual void Update(GameTime gameTime)
		{
		}

		public virtual void Reset()
		{
		}
	}
}
