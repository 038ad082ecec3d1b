/*
 * Shows awarded medals as sprites cut from one sheet. Each medal is a pooled entry animated
 * through starting, on and ending transitions. Add shows a medal at once when none are on screen.
 * Otherwise it queues the medal, and a timer chain releases one queued medal every 500 ms. Update
 * drops entries whose transition has completed. Draw lays the remaining entries out in a row,
 * newest first, scaling and fading them by transition state.
 */
using System;
using System.Collections.Generic;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
  class MedalManager : DrawableGameComponent, IPositional
	{
    const int CAPACITY = 10;
    const float MS_DELAY = 500f;

    Texture2D texture;
    SpriteSheetData spriteData;
    Pool<MedalTransitionEntry> entryPool;
    List<MedalTransitionEntry> entries;
    Vector2 center;
    Queue<MatchEventType> pendingMedals;
    EventHandler addQueuedMedal;

		public float StartingDuration { get; set; }
		public float OnDuration { get; set; }
		public float EndingDuration { get; set; }
		public TransitionManager TransitionManager { get; set; }
		public SpriteBatch SpriteBatch { get; set; }
    public Vector2 Position { get; set; }
    public SoundEffect MedalAwardedSound { get; set; }

    public MedalManager(Game game, Texture2D spriteSheet, int width, int height)
      : base(game)
    {
      texture = spriteSheet;
      spriteData = new SpriteSheetData(texture, width, height);
      entryPool = new Pool<MedalTransitionEntry>(CAPACITY);
      entries = new List<MedalTransitionEntry>(CAPACITY);
      center = new Vector2();
      // Integer division gives the cell's centre, for example 65 / 2 = 32, which Draw uses as the
      // sprite origin.
      center.X = width / 2;
      center.Y = height / 2;
      pendingMedals = new Queue<MatchEventType>();
      // Each firing shows one queued medal and re-arms the timer. A firing that finds the queue
      // empty ends the chain.
      addQueuedMedal = (e, ev) =>
        {
          if (pendingMedals.Count > 0)
          {
            AddInternal(pendingMedals.Dequeue());
            ScreenManager.Current.TimerManager.SetTimeout(MS_DELAY, addQueuedMedal);
          }
        };
    }

    public void Add(MatchEventType medal)
    {
      // With nothing on screen, there is no need to wait, so the medal skips the queue.
      if (entries.Count == 0)
      {
        AddInternal(medal);
        return;
      }

      pendingMedals.Enqueue(medal);
      // The timer is armed only when this medal made the queue non-empty; after that, the handler
      // keeps re-arming itself while medals remain.
      if (pendingMedals.Count == 1)
      {
        ScreenManager.Current.TimerManager.SetTimeout(MS_DELAY, addQueuedMedal);
      }
    }

    void AddInternal(MatchEventType medal)
    {
      // Entries come from a fixed-capacity pool and are reconfigured here rather than newly
      // constructed.
      MedalTransitionEntry entry = entryPool.Instance;
      entry.Event = medal;
      entry.TransitionManager = TransitionManager;
      entry.Start(StartingDuration, OnDuration, EndingDuration);
      entries.Add(entry);

      if (MedalAwardedSound != null && !MedalAwardedSound.IsDisposed)
      {
        MedalAwardedSound.Play();
      }
    }

    public override void Update(GameTime gameTime)
    {
      // After a RemoveAt, i is stepped back so the entry that shifted into slot i is still updated
      // this frame.
      for (int i = 0; i < entries.Count; i++)
      {
        MedalTransitionEntry entry = entries[i];
        entry.Update();
        if (entry.TransitionState == TransitionState.Complete)
        {
          entries.RemoveAt(i);
          i--;
        }
      }
    }

    public override void Draw(GameTime gameTime)
    {
      float x = Position.X + center.X;
      float alpha, width, ratio;
      Rectangle destination = new Rectangle();
      destination.Y = (int)Position.Y;

      for (int i = entries.Count - 1; i >= 0; i--)
      {
        MedalTransitionEntry entry = entries[i];
        // The medal's event value is used directly as the sprite sheet cell index.
        Rectangle sourceRect = spriteData[(int)entry.Event];
        alpha = 1f;
        destination.X = (int)x;
        destination.Width = sourceRect.Width;
        destination.Height = sourceRect.Height;
        // While starting, the medal grows with a Back2 ease-out and fades in from half alpha; for
        // example, a transition value of 0.2 gives alpha 0.7.
        if (entry.TransitionState == TransitionState.Starting)
        {
          ratio = TransitionManager.EaseOut(entry.TransitionValue, TransitionManager.Back2);
          width = sourceRect.Width * ratio;
          alpha = 0.5f + entry.TransitionValue;
          destination.Width = (int)width;
          destination.Height = (int)(sourceRect.Height * ratio);
        }
        else if (entry.TransitionState == TransitionState.Ending)
        {
          width = sourceRect.Width * TransitionManager.Cubic(entry.TransitionValue);
          alpha = TransitionManager.Quadratic(entry.TransitionValue);
        }
        else
        {
          width = sourceRect.Width;
        }

        SpriteBatch.Draw(texture, destination, sourceRect, Color.White.WithAlpha(alpha), 0f, center, SpriteEffects.None, 0f);
        // The next medal is placed after this one's effective width plus a 5-pixel gap.
        x += width + 5f;
      }
    }

		class MedalTransitionEntry : TransitionEntryBase, IPositional
		{
			public Vector2 Position { get; set; }
			public MatchEventType Event { get; set; }
		}
	}
}
