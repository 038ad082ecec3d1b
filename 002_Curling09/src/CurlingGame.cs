using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace Curling09
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class CurlingGame : Game
    {
        /// <summary>
        /// Match limits: ends per game, stones per team, teams per match. VERSION is kept as a
        /// plain constant for compatibility checks.
        /// </summary>
        public const int MAX_ENDS = 10;
        public const int MAX_STONES = 8;
        public const int MAX_TEAMS = 4;
        public const int VERSION = 2;
        public const float DEFAULT_VOLUME = 0.5f;

        public const float Scale = 1.0f;

        Curling09.ScreenManager screenManager;

        GraphicsDeviceManager graphics;

        FramerateComponent framerate;

        /// <summary>
        /// A list of the team colors
        /// </summary>
        public static readonly List<Color> TEAM_COLORS = new List<Color>
        {
          Color.Red,
          Color.Yellow,
          Color.Blue,
          Color.YellowGreen
        };

        /// <summary>
        /// Whether to prevent the user from manually changing the camera constantly. This is
        /// for online matches when the turn arrow changes.
        /// </summary>
        public static bool PreventCameraChange { get; set; }

        public CurlingGame()
        {
            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);
            // 1280x720 back buffer with multisampling requested; the device may fall back if
            // unsupported.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            // MonoGame asks the GL driver for 32 samples, which fails where it has fewer; 4 is
            // what every GL device offers.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            // HiDef, as XNA 3.1 had no Reach limits: 32-bit index buffers and float render targets.
            graphics.GraphicsProfile = GraphicsProfile.HiDef;

            // Add the GamerServicesComponent
            Components.Add(new GamerServicesComponent(this));

            // The framerate counter is configured but not added to Components here, so it neither
            // updates nor draws unless added elsewhere. DrawOrder 999 would place it above other
            // components.
            framerate = new FramerateComponent(this);
            framerate.Margin = new Vector2(-10);
            framerate.Color = Color.White;
            framerate.DrawOrder = 999;

            screenManager = new Curling09.ScreenManager(this);
            Components.Add(screenManager);
        }

        protected override void LoadContent()
        {
            // The font is loaded here because content cannot be loaded before the graphics device
            // exists.
            framerate.Font = Content.Load<SpriteFont>("Fonts/framerate");
        }
    }
}
