using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
    /// <summary>
    /// The intro screen is shown when the game is first starting.
    /// It displays the logo for a fixed amount of time
    /// before transitioning to the rest of the game.
    /// </summary>
    class IntroScreen : GameScreen
    {
        // The logo sits as an image on disk,
        // with a sound to play over it when it is shown.
        #region Fields

        Texture2D logo;
        /// <summary>
        /// Played at most once per screen instance, guarded by hasPlayedSound.
        /// </summary>
        SoundEffect dadooSound;
        bool hasPlayedSound;

        Vector2 logoPosition;

        /// <summary>
        /// Both times count only fully visible time, so the 500 ms transitions are excluded.
        /// </summary>
        TimeSpan desiredDuration = TimeSpan.FromSeconds(3);
        TimeSpan soundDelay = TimeSpan.FromSeconds(1);
        TimeSpan visibleDuration;

        string legalText;
        Vector2 legalPosition;
        SpriteFont font;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new IntroScreen
        /// </summary>
        public IntroScreen()
        {
            TransitionOnTime = TimeSpan.FromMilliseconds(500);
            TransitionOffTime = TimeSpan.FromMilliseconds(500);
        }


        /// <summary>
        /// Loads the logo texture and sound effect.
        /// </summary>
        public override void LoadContent()
        {
            // Logo and legal text are placed inside the title-safe area, not the full viewport.
            Rectangle screen = Game.GraphicsDevice.Viewport.TitleSafeArea;
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            // A private ContentManager lets UnloadContent release only the intro assets, leaving
            // Game.Content alone.
            content = new ContentManager(Game.Services, Game.Content.RootDirectory);
            logo = content.Load<Texture2D>(@"Intro/logo");
            // Integer division centres the logo. An odd leftover pixel falls to the right and
            // bottom.
            logoPosition = new Vector2(
                screen.X + ((screen.Width - logo.Width) / 2),
                screen.Y + ((screen.Height - logo.Height) / 2));
            dadooSound = content.Load<SoundEffect>(@"Intro/dadoo");
            font = content.Load<SpriteFont>(@"Fonts/legal");
            legalText = Resources.Intro_Legal;
            Vector2 size = font.MeasureString(legalText);
            // The text is centred horizontally, with its bottom 10 pixels above the bottom of the
            // safe area.
            legalPosition = new Vector2(
                screen.X + (screen.Width - size.X) / 2,
                screen.Y + screen.Height - size.Y - 10);
        }


        /// <summary>
        /// Unloads the logo texture and sound effect.
        /// </summary>
        public override void UnloadContent()
        {
            // Content is null if LoadContent never ran, and so is the sprite batch.
            if (content != null)
                content.Unload();
            if (spriteBatch != null)
                spriteBatch.Dispose();
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Allows the player to skip the intro with the Start or A button.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            PlayerIndex player;
            if (input.IsStart(null, out player) || input.IsA(null, out player))
                Exit();
        }


        /// <summary>
        /// Updates the intro screen by checking how much time has passed.
        /// When a sufficient time has passed, it exits itself.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (State == ScreenState.Visible)
            {
                // Time during the fade-in is not counted, so the 1 s sound delay and the 3 s
                // duration both start once the screen is fully shown.
                visibleDuration += gameTime.ElapsedGameTime;
            }

            if (!hasPlayedSound && visibleDuration > soundDelay)
            {
                // The flag is set before playing, so later updates never play the sound again.
                hasPlayedSound = true;
                dadooSound.Play();
            }

            if (visibleDuration > desiredDuration)
            {
                // after the intro has been displayed for long enough, exit.
                Exit();
            }
        }

        SpriteBatch spriteBatch;
        ContentManager content;

        /// <summary>
        /// Draws the intro screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(logo, logoPosition, Color.White);
            spriteBatch.DrawString(font, legalText, legalPosition, new Color(0.8f, 0.8f, 0.8f));
            spriteBatch.End();

            // Draws the fade overlay while transitioning on or off.
            if (TransitionPosition > 0)
                ScreenManager.DrawTransition(TransitionPosition);
        }

        #endregion
    }
}
