/*
 * Draws the current skip of a team in the bottom-right corner of the title-safe area: a
 * team-colored icon with the skip's name to its left, plus a spinner turning over the icon when no
 * shot is in progress and that player isn't local. LoadContent must run before Team is set,
 * because the setter measures text and places both items from values loaded there. Draw makes no
 * Begin or End calls, so it relies on the SpriteBatch property being set and already begun by the
 * caller.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Curling09.Data;
using dadooGames.UI;

namespace Curling09
{
    public class ProfileComponent : DrawableGameComponent
    {
        /// <summary>
        /// Size of one icon cell in the sheet; it is also used to offset the name and the icon from
        /// the corner.
        /// </summary>
        private const int ICON_WIDTH = 43;
        private const int ICON_HEIGHT = 43;

        /// <summary>
        /// Position of the team's color in CurlingGame.TEAM_COLORS; it picks both the icon cell and
        /// the spinner color.
        /// </summary>
        private int teamColorIndex;

        /// <summary>
        /// Skip of the current team; while it is null, Draw shows nothing.
        /// </summary>
        private Player player;

        private SpriteFont font;
        private Vector2 bottomRight;
        private Vector2 namePosition;
        private Vector2 texturePosition;
        private Color textColor;
        

        private Texture2D icons;
        private Texture2D iconsAssisted;
        private SpriteSheetData iconData;
        Rectangle iconBounds;

        private Texture2D spinner;
        private Vector2 spinnerOffset;

        #region Public Properties

        public Team Team
        {
            set
            {
                // Uses font, iconData and bottomRight, so the team must be set after LoadContent.
                // A null team clears the player, so nothing is drawn.
                player = value != null ? value.GetSkip() : null;

                //Update position
                if (value != null)
                {
                    // The icon is chosen by the color's position in TEAM_COLORS, so reordering
                    // that list changes which icon a team gets.
                    teamColorIndex = CurlingGame.TEAM_COLORS.IndexOf(value.Color);
                    iconBounds = this.iconData[teamColorIndex];

                    // The name sits to the left of the icon: for a corner at (1200, 680) and a
                    // name measuring 100 by 20, it lands at (1200 - 100 - 43, 680 - 20 - 2) =
                    // (1057, 658).
                    Vector2 size = font.MeasureString(player.Name);
                    namePosition = bottomRight - size;
                    namePosition.X -= ICON_WIDTH;
                    namePosition.Y -= 2;

                    // The icon is pulled in 36 by 37 pixels from the corner; for (1200, 680) it is
                    // drawn at (1164, 643).
                    texturePosition = bottomRight;
                    texturePosition.X -= ICON_WIDTH - 7;
                    texturePosition.Y -= ICON_HEIGHT - 6;
                }
            }
        }

        public Color ForeColor
        {
            get; set;
        }

        public SpriteBatch SpriteBatch
        {
            get; set;
        }

        /// <summary>
        /// Spinner rotation rate in radians per second; at the default of 8, one turn takes about
        /// 0.79 seconds.
        /// </summary>
        public float SpinSpeed
        {
            get;
            set;
        }
        #endregion

        public ProfileComponent(Game game)
            : base(game)
        {
            // Fixed dark gray used for the name text.
            textColor = new Color(.1f, .1f, .1f);
            SpinSpeed = 8f;
        }

        protected override void LoadContent()
        {
            font = Game.Content.Load<SpriteFont>("HUD/profile-font");
            ForeColor = Color.Gray;

            // Layout is anchored to the title-safe corner so that the text and the icon stay
            // inside the safe area.
            Rectangle bounds = Game.GraphicsDevice.Viewport.TitleSafeArea;
            bottomRight = new Vector2(bounds.X + bounds.Width, bounds.Y + bounds.Height);

            icons = Game.Content.Load<Texture2D>("HUD/score-icons");
            iconsAssisted = Game.Content.Load<Texture2D>("HUD/score-icons-assisted");
            // iconData is built from the plain sheet only, but Draw uses its rectangles for the
            // assisted sheet too, so both sheets must share one layout.
            iconData = new SpriteSheetData(icons, ICON_WIDTH, ICON_HEIGHT);

            spinner = Game.Content.Load<Texture2D>("HUD/profile-spinner");

            // Half the spinner's size, used both as its rotation origin and to center it over the
            // icon.
            spinnerOffset = new Vector2();
            spinnerOffset.X = spinner.Width/2;
            spinnerOffset.Y = spinner.Height/2;
        }

        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            // player stays null until a non-null Team is set, so nothing is drawn before that.
            if (Enabled && Visible && player != null)
            {
                SpriteBatch.Draw(
                    ScreenManager.Current.VisualAssistance ? this.iconsAssisted : this.icons,
                    texturePosition, iconBounds, Color.White);

                SpriteBatch.DrawString(font, player.Name, namePosition, textColor);

                PlayerInfo info = player.Tag as PlayerInfo;
                // The spinner shows only between shots, and only for players that aren't local.
                if (!ScreenManager.Current.MatchManager.ShotInprogress &&
                    info.Type != PlayerType.Local)
                {
                    // Team index 1 gets a black spinner at 40% alpha; every other team gets white.
                    Color spinColor = teamColorIndex == 1 ? 
                        Color.Black.WithAlpha(.4f) : Color.White;

                    // With visual assistance on, the spinner is left out entirely.
                    if (ScreenManager.Current.VisualAssistance)
                        return;

                    // The angle grows with total game time, so the spin is continuous and doesn't
                    // depend on the frame rate.
                    float rotation = (float)gameTime.TotalGameTime.TotalSeconds * SpinSpeed;
                    // Because the origin is spinnerOffset, adding it here puts the spinner's
                    // top-left on texturePosition while it turns about its own center.
                    Vector2 screenCenter = texturePosition + spinnerOffset;

                    SpriteBatch.Draw(spinner, screenCenter, null, spinColor,
                        rotation, spinnerOffset, 1f, SpriteEffects.None, 0f);
                }
            }
        }
    }
}
