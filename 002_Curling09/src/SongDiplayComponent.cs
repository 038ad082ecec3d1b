/*
 * Shows a small now-playing panel each time the audio manager reports a song change. The panel
 * holds three lines (name, formatted artist, website), each measured once so it can be
 * right-aligned beside the icon. The panel fades in over 750 ms. Each line then shows for 5000 ms,
 * fades out over 500 ms, and the next line fades in over 750 ms. After two passes through the
 * lines, the panel fades out over 250 ms. The event and transition handlers are chained only
 * through TransitionManager callbacks; Update does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using dadooGames;
using dadooGames.UI;

namespace Curling09
{
  /// <summary>
  /// This component renders a short message displaying the current song (basically a
  /// mini now playing area).
  /// </summary>
  public class SongDiplayComponent : DrawableGameComponent
  {
    SpriteFont font;
    Texture2D icon;
    Vector2 iconPosition;
    Vector2 textPosition;
    int[] lineWidths;
    string[] lines;
    int currentLine;

    /// <summary>
    /// Handlers are created once in the constructor and reused, so Dispose can remove the exact
    /// delegate instance it added.
    /// </summary>
    EventHandler songChangedDelegate;
    ScreenState componentState;
    int? componentTransition;
    EventHandler componentShowingHandler;
    EventHandler componentHidingHandler;
    ScreenState lineState;
    int? lineTransition;
    EventHandler lineShowingHandler;
    EventHandler lineExpiredHandler;
    EventHandler lineHidingHandler;

    public SpriteBatch SpriteBatch { get; set; }
    public TransitionManager TransitionManager { get; set; }
    public Vector2 Position { get; set; }

    public SongDiplayComponent(Game game)
      : base(game)
    {
      componentState = ScreenState.Hidden;
      lineState = ScreenState.Hidden;
      lineWidths = new int[3];
      lines = new string[3];

      songChangedDelegate = AudioManager_SongChanged;
      componentShowingHandler = ComponentShowing;
      componentHidingHandler = ComponentHiding;
      lineShowingHandler = LineShowing;
      lineExpiredHandler = LineExpired;
      lineHidingHandler = LineHiding;
    }

    protected override void LoadContent()
    {
      ContentManager content = Game.Content;
      font = content.Load<SpriteFont>("HUD/song-font");
      icon = content.Load<Texture2D>("HUD/song-icon");
      // The icon's right edge sits 40 pixels left of Position. The text's right edge sits 10
      // pixels left of the icon's left edge and 5 pixels higher.
      iconPosition = new Vector2(Position.X - 40f - icon.Width, Position.Y);
      textPosition = iconPosition;
      textPosition.X -= 10;
      textPosition.Y -= 5f;
      // The subscription only happens if an audio manager exists at load time; Dispose checks the
      // same condition before removing it.
      if (ScreenManager.Current != null && ScreenManager.Current.AudioManager != null)
      {
        ScreenManager.Current.AudioManager.SongChanged += songChangedDelegate;
      }
    }

    void AudioManager_SongChanged(object sender, EventArgs e)
    {
      AudioManager audio = sender as AudioManager;
      if (audio != null)
      {
        SongInfo info = audio.CurrentSong;
        // If no current song is reported, the lines keep their previous text, but the display
        // still restarts below.
        if (info != null)
        {
          lines[0] = info.Name;
          lines[1] = string.Format(Resources.SongDisplay_ArtistFormat, info.Artist);
          lines[2] = info.Website;

          for (int i = 0; i < lines.Length; i++)
          {
            lineWidths[i] = (int)font.MeasureString(lines[i]).X;
          }
        }

        componentState = ScreenState.Showing;
        componentTransition = TransitionManager.SetTransition(750f, componentShowingHandler);
        currentLine = 0;
        // Called directly rather than through a transition, so the first line is fully visible at
        // once, while the panel itself fades in.
        LineShowing(this, EventArgs.Empty);
      }
    }

    void ComponentShowing(object sender, EventArgs e)
    {
      componentTransition = null;
      componentState = ScreenState.Visible;
    }

    void ComponentHiding(object sender, EventArgs e)
    {
      componentTransition = null;
      componentState = ScreenState.Hidden;
    }

    void LineShowing(object sender, EventArgs e)
    {
      lineState = ScreenState.Visible;
      lineTransition = TransitionManager.SetTransition(5000f, lineExpiredHandler);
    }

    void LineExpired(object sender, EventArgs e)
    {
      lineState = ScreenState.Hiding;
      lineTransition = TransitionManager.SetTransition(500f, true, lineHidingHandler);
    }

    /// <summary>
    /// Trace with an empty website: currentLine goes 0, 1, then 2 is skipped to 3, then 4, then 5
    /// is skipped to 6. At 6 the panel starts hiding.
    /// </summary>
    void LineHiding(object sender, EventArgs e)
    {
      currentLine++;

      //skip the current line if it is empty
      if (string.IsNullOrEmpty(lines[currentLine % lines.Length]))
      {
        //just roll to the next line
        currentLine++;
      }

      //if we're past the end of the message, end this
      if (currentLine >= lines.Length * 2)
      {
        //looper cycles, so hide then end
        currentLine = -1; //-1 indicates no lines showing
        // The panel's fade-out callback sets the state to Hidden, which stops Draw entirely.
        componentState = ScreenState.Hiding;
        componentTransition = TransitionManager.SetTransition(250f, true, componentHidingHandler);
        return;
      }

      //start the next line
      lineState = ScreenState.Showing;
      // After this fade-in completes, LineShowing marks the line visible and starts its 5000 ms
      // display time.
      lineTransition = TransitionManager.SetTransition(750f, lineShowingHandler);
    }

    public override void Update(GameTime gameTime)
    {
    }

    public override void Draw(GameTime gameTime)
    {
      if (componentState != ScreenState.Hidden)
      {
        float alpha = 1f;
        // Transition values are only read while fading; a visible panel always draws at full
        // alpha.
        if (componentState != ScreenState.Visible && componentTransition.HasValue)
        {
          alpha = TransitionManager[componentTransition.Value];
        }
        Color color = Color.White.WithAlpha(alpha);
        SpriteBatch.Draw(icon, iconPosition, color);

        //draw the current line
        if (currentLine != -1)
        {
          // The modulo maps the second pass, indices 3 to 5, back onto the same three lines.
          int index = currentLine % lines.Length;
          if (lines[index] != null)
          {
            float lineAlpha = 1f;
            if (lineState != ScreenState.Visible && lineTransition.HasValue)
            {
              lineAlpha = TransitionManager[lineTransition.Value];
            }
            // The line's alpha is multiplied by the panel's alpha, so text also fades while the
            // whole panel fades.
            color = Color.White.WithAlpha(alpha * lineAlpha);
            Vector2 linePosition = textPosition;
            // Subtracting the measured width makes every line end at the same x, just left of the
            // icon.
            linePosition.X -= lineWidths[index];
            SpriteBatch.DrawString(font, lines[index], linePosition, color);
          }
        }
      }
    }

    /// <summary>
    /// The delegate is cleared after removal, so a second Dispose does not try to unsubscribe
    /// again.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (songChangedDelegate != null)
      {
        if (ScreenManager.Current != null && ScreenManager.Current.AudioManager != null)
        {
          ScreenManager.Current.AudioManager.SongChanged -= songChangedDelegate;
        }
        songChangedDelegate = null;
      }
    }
  }
}
