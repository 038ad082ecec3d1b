/*
 * Shows and moves a spinning practice target on the ice. LoadContent sets the base point at the
 * tee line's distance down the sheet, as a negative Z. Offset holds the target's displacement from
 * that point, and it is reset to zero whenever Enabled changes. Update moves offset with the
 * chosen thumbstick or, if no pad is connected, the arrow keys. It flips the signs for the current
 * view and clamps the result to the play area. TargetPosition turns offset into sheet coordinates,
 * and Draw places a textured quad there that turns at SpinSpeed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Curling09.Data;

namespace Curling09
{
    public class PracticeStoneTargetProvider : DrawableGameComponent, ISkipTargetProvider
    {
        #region Fields

        /// <summary>
        /// Offset change per update at full stick deflection or per held arrow key.
        /// </summary>
        private static float MOVE_SPEED = 0.7f;

        private Vector2 offset;
        private Vector3 button;
        private Quad display;

        #endregion

        #region Properties

        /// <summary>
        /// Null while disabled. Otherwise Y is the absolute value of the target's world Z, which is
        /// negative down the sheet, so it comes out as a positive distance.
        /// </summary>
        public Vector2? TargetPosition
        {
            get
            {
                Vector2? ctr = null;
                if (Enabled)
                    ctr = new Vector2(button.X + offset.X, Math.Abs(button.Z + offset.Y));
                return ctr;
            }
            set
            {
                // Inverse of the getter: with button.Z = -100, setting (2, 90) gives offset (2,
                // 10), and reading back gives (2, |-100 + 10|) = (2, 90). A null value is treated
                // as (0, 0).
                Vector2 val = value.GetValueOrDefault();
                offset.X = val.X - button.X;
                offset.Y = -(button.Z + val.Y);
            }
        }

        public float SpinSpeed { get; set; }

        public PlayerIndex PlayerIndex { get; set; }
        public InputManager InputManager { get; set; }

        public virtual bool IsForwardView { get; set; }
        public dadooGames.ICameraService Camera { get; set; }

        public Color Color
        {
            get
            {
                return new Color(display.DiffuseColor);
            }
            set
            {
                display.DiffuseColor = value.ToVector3();
            }
        }

        #endregion

        #region Constructors

        public PracticeStoneTargetProvider(Game game)
            : base(game)
        {
            SpinSpeed = 2.0f;
        }

        #endregion

        #region GameComponent Members

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
            offset = Vector2.Zero;
        }

        protected override void LoadContent()
        {
            Sheet sheet = ScreenManager.Current.MatchManager.Sheet;
            // Sheet length minus the two distances behind the tee gives the tee line's distance
            // from the start of the sheet.
            float targetDistance = sheet.Dimensions.Length - sheet.Dimensions.FootLineToBackLine - sheet.Dimensions.BackLineToTeeLine;
            button = new Vector3(0, 0, -Conversions.MetersToUnits(targetDistance));

            display = new Quad(GraphicsDevice);
            // The 4.8 scale is also the margin used when clamping offset.Y in Update.
            display.Scale = new Vector3(4.8f, 0, 4.8f);
            // Turning a quarter turn about X lays the quad flat on the ice.
            display.Rotation = new Vector3(-MathHelper.PiOver2, 0, 0);
            display.DiffuseTexture = Game.Content.Load<Texture2D>(@"HUD/practice-target");
            display.MaxAnisotropy = 4;
        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                GamePadState gamepad = InputManager.CurrentGamePadStates[(int)PlayerIndex];
                // The gamepad takes priority, and the keyboard is read only when the pad is not
                // connected.
                if (gamepad.IsConnected)
                {
                    ControllerOptions options = ScreenManager.Current.GetControllerOptions(PlayerIndex);
                    Vector2 offs = (options.MoveWithRightThumbStick.GetValueOrDefault() ?
                        gamepad.ThumbSticks.Right : gamepad.ThumbSticks.Left);

                    // The signs flip with IsForwardView so the controls follow the direction the
                    // camera faces.
                    offset.X += offs.X * MOVE_SPEED * (IsForwardView ? 1 : -1);
                    offset.Y += offs.Y * MOVE_SPEED * (IsForwardView ? -1 : 1);
                }
                else
                {
                    KeyboardState keyboard = InputManager.CurrentKeyboardStates[(int)PlayerIndex];

                    if (keyboard.IsKeyDown(Keys.Left))
                        offset.X += MOVE_SPEED * (IsForwardView ? -1 : 1);
                    if (keyboard.IsKeyDown(Keys.Right))
                        offset.X += MOVE_SPEED * (IsForwardView ? 1 : -1);

                    if (keyboard.IsKeyDown(Keys.Up))
                        offset.Y += MOVE_SPEED * (IsForwardView ? -1 : 1);
                    if (keyboard.IsKeyDown(Keys.Down))
                        offset.Y += MOVE_SPEED * (IsForwardView ? 1 : -1);
                }

                RectangularArea pa = ScreenManager.Current.MatchManager.PlayArea;
                offset.X = MathHelper.Clamp(offset.X, pa.X, pa.X + pa.Width);

                // With pa.Y = 0, pa.Height = 50 and button.Z = -100, min is -100 and max is -54.8.
                // Offset.Y is then kept between 54.8 and 100, so the world Z stays between -45.2
                // and 0.
                float min = pa.Y + button.Z;
                float max = pa.Y + pa.Height - 4.8f + button.Z;
                offset.Y = MathHelper.Clamp(offset.Y, -max, -min);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (Enabled && Camera != null)
            {
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

                // Raised 0.05 above the base point so the marker sits just over the ice.
                display.Position = new Vector3(button.X + offset.X, button.Y + 0.05f, button.Z + offset.Y);

                Vector3 rotate = display.Rotation;
                // The spin angle comes from total game time, so at SpinSpeed 2 the marker turns 2
                // radians per second.
                rotate.Y = (float)gameTime.TotalGameTime.TotalSeconds * SpinSpeed;
                display.Rotation = rotate;

                display.Draw(Camera);
            }
        }

        #endregion
    }
}
