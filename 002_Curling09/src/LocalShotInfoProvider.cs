/*
 * Turns one local player's gamepad or keyboard input into a curling shot. The aim is kept as an
 * offset from the button point, which LoadContent computes from the sheet dimensions, and it is
 * combined with a power level and a spin direction. Update changes the offset, power and spin each
 * frame and raises InputAvailable when A is pressed. The caller then reads everything through
 * GetInputAndReset, which also clears it for the next shot. The same offset places the broom model
 * drawn at the target, and the ISkipTargetProvider service registered in the constructor lets
 * other code read or set the target.
 */
namespace Curling09 {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using Microsoft.Xna.Framework.Input;
    using dadooGames;
    using Curling09.Data;

    public class LocalShotInfoProvider : ShotInfoProviderBase, ISkipTargetProvider {
        /// <summary>
        /// Added to power once per update at full trigger difference or while a power key is held,
        /// so the meter goes from 0 to 1 in about 67 updates.
        /// </summary>
        const float POWER_SPEED = 0.015F;
        /// <summary>
        /// Distance the aim offset moves per update at full stick deflection or per held arrow key.
        /// </summary>
        const float MOVE_SPEED = 0.7F;

        /// <summary>
        /// Aim point relative to button: X is lateral and Y is added to the world Z coordinate.
        /// Zero means aiming at the button.
        /// </summary>
        Vector2 offset;
        /// <summary>
        /// Lift of the broom above the ice, set by AdjustHeight and used only when drawing the
        /// model.
        /// </summary>
        float height;
        /// <summary>
        /// Shot power from 0 to 1; GetInputAndReset maps it onto the linear force.
        /// </summary>
        float power;
        Vector2 position;
        /// <summary>
        /// Source rectangles in the HUD texture: the power meter frame and four spin indicators,
        /// one left/right pair for each view direction.
        /// </summary>
        Rectangle meter;
        Rectangle meterInner;
        Rectangle forwardLeft;
        Rectangle backwardLeft;
        Rectangle forwardRight;
        Rectangle backwardRight;
        Color uiColor = new Color(65, 170, 189);
        /// <summary>
        /// World position of the button, with Z negative; buttonSim is the same point with Y = -Z,
        /// for physics-space tests.
        /// </summary>
        Vector3 button;
        Vector2 buttonSim;

        /// <summary>
        /// Spin magnitudes. Only index 0 exists and currentRotation is only ever set to 0, so
        /// RotationalForce is always 5 or -5.
        /// </summary>
        float[] rotations;
        int currentRotation;
        /// <summary>
        /// Spin direction sign. Reset sets -1, so a direction is always chosen even if B or X is
        /// never pressed.
        /// </summary>
        float rotation = -1;

        #region Rendering
        Model broom;
        Matrix[] broomBoneTransforms;
        Quad broomShadow;
        SpriteFont spriteFont;
        Texture2D texture;
        Texture2D overlayTexture;
        Texture2D meterTexture;
        #endregion

        public PlayerIndex PlayerIndex { get; set; }
        public bool ValidateTargetMovement { get; set; }

        #region ISkipTargetProvider Members
        /// <summary>
        /// Reports the target with X as world X and Y as the absolute world Z of the aim point, or
        /// null while disabled.
        /// </summary>
        public Vector2? TargetPosition {
            get {
                Vector2? ret = null;

                if (Enabled) {
                    ret = new Vector2(button.X + offset.X, Math.Abs(button.Z + offset.Y));
                }

                return ret;
            }
            // Inverts the getter: button.Z + offset.Y becomes -Y, so for any value with Y ≥ 0 the
            // getter returns the same point. Setting (button.X, -button.Z) gives a zero offset. A
            // null value is read as (0, 0).
            set {
                Vector2 mv = value.GetValueOrDefault();
                offset.X = mv.X - button.X;
                offset.Y = -(button.Z + mv.Y);
            }
        }
        #endregion

        internal Vector2 AimInformation {
            get { return offset; }
        }
        /// <summary>
        /// Rewritten on every enabled update, so it is true only for an update in which the player
        /// moved the aim.
        /// </summary>
        internal bool AimChanged {
            get; private set;
        }

        public SpriteBatch SpriteBatch { get; set; }
        public InputManager InputManager { get; set; }

        public LocalShotInfoProvider(Game game)
            : base(game) {
            rotations = new[] { 5F };

            Reset();

            // Removing first avoids the exception AddService throws for a type that is already
            // registered, so the newest instance is the one served.
            game.Services.RemoveService(typeof(ISkipTargetProvider));
            game.Services.AddService(typeof(ISkipTargetProvider), this);
        }

        protected override void LoadContent() {
            spriteFont = Game.Content.Load<SpriteFont>("Fonts/font2");
            texture = Game.Content.Load<Texture2D>("HUD/local-input");
            overlayTexture = Game.Content.Load<Texture2D>("HUD/local-input-overlay");
            meterTexture = Game.Content.Load<Texture2D>("blank");

            Rectangle safeBounds = GraphicsDevice.Viewport.TitleSafeArea;
            // Centres a 200-pixel strip horizontally in the title-safe area and rests it on the
            // bottom edge. 200 is the width of one side panel plus the meter plus the other side
            // panel (67 + 65 + 68).
            position = new Vector2(safeBounds.X + (safeBounds.Width - 200) / 2, safeBounds.Y + (safeBounds.Height - texture.Height));

            // Cells of the HUD texture laid side by side. meterInner is the fillable area inside
            // the meter frame, 53 by 100 pixels and inset 6 pixels.
            meter = new Rectangle(0, 0, 65, texture.Height);
            meterInner = new Rectangle(6, 6, 53, 100);
            forwardLeft = new Rectangle(66, 0, 67, texture.Height);
            backwardLeft = new Rectangle(134, 0, 67, texture.Height);
            forwardRight = new Rectangle(202, 0, 68, texture.Height);
            backwardRight = new Rectangle(271, 0, 68, texture.Height);

            broom = Game.Content.Load<Model>("Models/Broom/broom-skip");
            broomBoneTransforms = new Matrix[broom.Bones.Count];
            // Bone transforms are captured once; Draw multiplies each mesh's transform by the
            // broom's translation.
            broom.CopyAbsoluteBoneTransformsTo(broomBoneTransforms);

            Curling09.Data.Sheet sheet = ScreenManager.Current.MatchManager.Sheet;
            // Total sheet length minus the foot-line-to-back-line and back-line-to-tee-line spans.
            float dist = (sheet.Dimensions.Length - sheet.Dimensions.FootLineToBackLine - sheet.Dimensions.BackLineToTeeLine);
            // The button lies along negative Z, which is why GetInputAndReset and TargetPosition
            // take absolute values of button.Z + offset.Y.
            button = new Vector3(0, 0, -Conversions.MetersToUnits(dist));
            buttonSim = new Vector2(button.X, -button.Z);

            broomShadow = new Quad(GraphicsDevice);
            broomShadow.MaxAnisotropy = 8;
            // Shadow quad, 2.5 by 20, turned a quarter turn about X. Draw places it under the
            // broom every frame.
            broomShadow.Scale = new Vector3(2.5f, 0, 20);
            broomShadow.Rotation = new Vector3(-MathHelper.PiOver2, 0, 0);
            broomShadow.DiffuseTexture = Game.Content.Load<Texture2D>("Models/Broom/broom-shadow");

            // Recomputes the broom lift when the provider becomes enabled or a practice shot is
            // repeated, since stones can change while the aim stays still. Disabling does nothing
            // because Enabled is checked first.
            var handler = new EventHandler((sender, args) => { if (this.Enabled) { AdjustHeight(); } });

            this.EnabledChanged += new EventHandler<EventArgs>(handler);

            // The subscription is made only when the match manager is a PracticeMatchManager.
            var practice = ScreenManager.Current.MatchManager as PracticeMatchManager;
            if (practice != null) {
                practice.ShotRepeated += handler;
            }
        }

        /// <summary>
        /// Clears the pending shot: aim back on the button, zero power, spin -1 and no lift. With
        /// InputAvailable false, nothing is ready until A is pressed again.
        /// </summary>
        public override void Reset() {
            base.Reset();

            this.InputAvailable = false;

            this.power = 0;
            this.offset = Vector2.Zero;
            rotation = -1;
            height = 0;
            currentRotation = 0;
        }

        public override ShotInfo GetInputAndReset() {
            ShotInfo ret = new ShotInfo();

            ret.Lefthanded = Lefthanded;

            // The angle off the straight line is atan(|x| / d), written as π/2 - atan(d / |x|),
            // where d is the aim point's absolute world Z. Aiming left, with negative X, gives a
            // positive angle. For example, x = -1 and d = 1 give π/4. With x = 0 the division
            // yields infinity, atan returns π/2, and the angle is 0.
            ret.Angle = (offset.X < 0 ? 1 : -1) * (MathHelper.PiOver2 - (float)Math.Atan(Math.Abs(button.Z + offset.Y) / Math.Abs(offset.X)));
            // Eases power onto a 270 to 400 range as 130 × (1 - cos(pπ)) / 2 + 270. p = 0 gives
            // 270, p = 0.5 gives 335 and p = 1 gives 400, with slow change near both ends.
            ret.LinearForce = 130F * (float)(Math.Cos(MathHelper.Clamp(power, 0, 1) * MathHelper.Pi + MathHelper.Pi) / 2 + 0.5) + 270;
            ret.RotationalForce = rotations[currentRotation] * rotation;

            // Resetting here means each shot can be read only once.
            Reset();

            return ret;
        }

        public override void Update(GameTime gameTime) {
            if (Enabled) {
                PlayerIndex controller;
                Vector2 move = Vector2.Zero;

                bool moved = false;
                // A connected gamepad takes priority; the keyboard is read only when no pad is
                // connected for this player index.
                GamePadState gamePad = InputManager.CurrentGamePadStates[(int)PlayerIndex];
                if (gamePad.IsConnected) {
                    ControllerOptions config = ScreenManager.Current.GetControllerOptions(PlayerIndex);

                    // The player's controller option picks the stick; a null setting counts as the
                    // left stick.
                    move = (config.MoveWithRightThumbStick.GetValueOrDefault() == true ? gamePad.ThumbSticks.Right : gamePad.ThumbSticks.Left);

                    if (move.X != 0 || move.Y != 0) {
                        // The signs flip with IsForwardView in the same way as the arrow-key signs
                        // below.
                        offset.X += move.X * MOVE_SPEED * (IsForwardView ? 1 : -1);
                        offset.Y += move.Y * MOVE_SPEED * (IsForwardView ? -1 : 1);
                        moved = true;
                    }

                    // The right trigger raises power and the left lowers it, so pressing both
                    // equally leaves it unchanged.
                    power = MathHelper.Clamp(power + (gamePad.Triggers.Right - gamePad.Triggers.Left) * POWER_SPEED, 0, 1);
                } else if (!InputManager.CurrentKeyboardStates[(int)PlayerIndex].IsKeyDown(Keys.LeftShift)) {
                    // Left Shift with an arrow changes the camera (MatchScreenBase), not the aim.
                    var keyboard = InputManager.CurrentKeyboardStates[(int)PlayerIndex];
                    if (keyboard.IsKeyDown(Keys.Left)) {
                        offset.X += MOVE_SPEED * (IsForwardView ? -1 : 1);
                        moved = true;
                    }
                    if (keyboard.IsKeyDown(Keys.Right)) {
                        offset.X += MOVE_SPEED * (IsForwardView ? 1 : -1);
                        moved = true;
                    }
                    if (keyboard.IsKeyDown(Keys.Up)) {
                        offset.Y += MOVE_SPEED * (IsForwardView ? -1 : 1);
                        moved = true;
                    }
                    if (keyboard.IsKeyDown(Keys.Down)) {
                        offset.Y += MOVE_SPEED * (IsForwardView ? 1 : -1);
                        moved = true;
                    }
                    if (keyboard.IsKeyDown(Keys.OemPlus)) {
                        power = MathHelper.Clamp(power + POWER_SPEED, 0, 1);
                    }
                    if (keyboard.IsKeyDown(Keys.OemMinus)) {
                        power = MathHelper.Clamp(power - POWER_SPEED, 0, 1);
                    }
                }

                // Ajust the height of the broom when it is close to a stone.
                // Only if the player is actually moving the broom.
                if (moved) {
                    AdjustHeight();

                    // Clamping happens only after movement. X stays within the play area's
                    // horizontal span.
                    RectangularArea playableArea = ScreenManager.Current.MatchManager.PlayArea;
                    offset.X = MathHelper.Clamp(offset.X, playableArea.X, playableArea.X + playableArea.Width);

                    // Keeps the aim's physics-space Y (buttonSim.Y - offset.Y) between playArea.Y
                    // and playArea.Y + Height - 4.8. The bounds are negated because offset.Y runs
                    // opposite to physics Y.
                    float min = playableArea.Y + button.Z;
                    float max = playableArea.Y + playableArea.Height - 4.8F + button.Z;
                    offset.Y = MathHelper.Clamp(offset.Y, -max, -min);
                }

                AimChanged = moved;

                // B and X pick the spin direction, mirrored by view. The last press wins and lasts
                // until Reset.
                if (InputManager.IsB(PlayerIndex, out controller))
                    rotation = IsForwardView ? 1 : -1;

                if (InputManager.IsX(PlayerIndex, out controller))
                    rotation = IsForwardView ? -1 : 1;

                // A only flags the shot as ready, and PreventShooting can block it. The shot
                // itself is read later by GetInputAndReset.
                if (InputManager.IsA(PlayerIndex, out controller) && !ScreenManager.Current.MatchManager.PreventShooting)
                    this.InputAvailable = true;
            }
        }

        protected override void UnloadContent() {
            base.UnloadContent();

            // The null check and clearing let UnloadContent run more than once.
            if (broomShadow != null) {
                broomShadow.Dispose();
                broomShadow = null;
            }
        }

        void AdjustHeight() {
            // When validation is off, the previous lift is left unchanged.
            if (ValidateTargetMovement) {
                // The broom lifts when its 1.2-radius circle overlaps stones. Each overlapping
                // stone adds 1 - distance/3.6, and the eased sum times 2.5 becomes the lift. The
                // moving stone and inactive stones are skipped.
                height = 0;
                // Physics-space aim point, using buttonSim.Y - offset.Y because offset.Y runs
                // opposite to physics Y.
                CircularArea target = new CircularArea {
                    Center = new Vector2(buttonSim.X + offset.X, buttonSim.Y - offset.Y),
                    Radius = 1.2F,
                };
                ContainmentType type;
                float distance;
                float intensity = 0;

                foreach (StonePhysics stone in ScreenManager.Current.MatchManager.Physics) {
                    if (stone.Active && !stone.Current) {
                        type = Utilities.Contains(target, stone, out distance);

                        if (type != ContainmentType.Disjoint) {
                            // Closer stones add more: distance 0 adds 1, and a distance equal to
                            // the summed radii adds 0. Several stones add up, so intensity can
                            // exceed 1.
                            intensity += 1F - distance / (1.2F + StonePhysics.RADIUS);
                        }
                    }
                }

                if (intensity > 0) {
                    height = 2.5F * TransitionManager.EaseOut(intensity, t => TransitionManager.Cubic(t));
                }
            }
        }

        public override void Draw(GameTime gameTime) {
            Draw(gameTime, false);
        }
        /// <summary>
        /// With only3D set, only the broom model is drawn and the shadow and HUD are skipped.
        /// Otherwise SpriteBatch must already be between Begin and End, since neither is called
        /// here.
        /// </summary>
        public void Draw(GameTime gameTime, bool only3D) {
            if (Enabled) {
                if (Camera != null) {
                    Vector2 broomOffset = new Vector2(0, 0.1F);

                    if (only3D == false) {
                        // The shadow is placed at the aim point, 0.01 above button height and
                        // offset along Z by half its length less 2.3. It is drawn with
                        // non-premultiplied blending, and then depth, opaque blending and clamped
                        // sampling are set for the model.
                        broomShadow.Position = new Vector3(button.X + offset.X - 0.25F, button.Y + 0.01F, button.Z + offset.Y - broomShadow.Scale.Z / 2 + 2.3F);
                        GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                        broomShadow.Draw(Camera);

                        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                        GraphicsDevice.BlendState = BlendState.Opaque;
                        GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
                    }

                    // The broom is translated to the aim point, raised by the AdjustHeight lift
                    // and shifted 0.1 along Z.
                    var transform = Matrix.CreateTranslation(button.X + offset.X + broomOffset.X, button.Y + height, button.Z + offset.Y + broomOffset.Y);
                    foreach (ModelMesh mesh in broom.Meshes) {
                        foreach (BasicEffect effect in mesh.Effects) {
                            effect.DiffuseColor = Color.LightGoldenrodYellow.ToVector3();
                            effect.World = broomBoneTransforms[mesh.ParentBone.Index] * transform;
                            effect.View = Camera.View;
                            effect.Projection = Camera.Projection;
                        }

                        mesh.Draw();
                    }
                }

                if (only3D)
                    return;

                // forward is true when IsForwardView is false. With rotation -1, the forward HUD
                // highlights the right panel and the other view highlights the left, so the
                // highlighted side swaps with the view.
                bool forward = IsForwardView == false;
                bool left = rotation < 0;
                Color leftColor = Color.White, rightColor = Color.White;

                if (forward) {
                    if (left == true) {
                        rightColor = uiColor;
                    } else {
                        leftColor = uiColor;
                    }
                } else {
                    if (left == true) {
                        leftColor = uiColor;
                    } else {
                        rightColor = uiColor;
                    }
                }

                // Panels are drawn left to right, each advancing drawPosition by its width; the
                // overlay tint marks the chosen spin.
                Vector2 drawPosition = position;

                if (forward) {
                    SpriteBatch.Draw(texture, drawPosition, backwardLeft, Color.White);
                    SpriteBatch.Draw(overlayTexture, drawPosition, backwardLeft, leftColor);
                    drawPosition.X += backwardLeft.Width;
                } else {
                    SpriteBatch.Draw(texture, drawPosition, forwardLeft, Color.White);
                    SpriteBatch.Draw(overlayTexture, drawPosition, forwardLeft, leftColor);
                    drawPosition.X += forwardLeft.Width;
                }

                SpriteBatch.Draw(texture, drawPosition, meter, Color.White);

                // The fill is anchored to the bottom: its height is power × 100, and Y is pushed
                // down by the unfilled part. For example, power 0.3 gives a height of 30 drawn at
                // Y + 6 + 70.
                int meterHeight = (int)(MathHelper.Clamp(power, 0, 1) * meterInner.Height);
                Rectangle localMeter = meterInner;
                localMeter.X += (int)drawPosition.X;
                localMeter.Height = meterHeight;
                localMeter.Y += (int)drawPosition.Y + (meterInner.Height - meterHeight);

                SpriteBatch.Draw(meterTexture, localMeter, meter, uiColor);

                drawPosition.X += meter.Width;

                if (forward) {
                    SpriteBatch.Draw(texture, drawPosition, backwardRight, Color.White);
                    SpriteBatch.Draw(overlayTexture, drawPosition, backwardRight, rightColor);
                } else {
                    SpriteBatch.Draw(texture, drawPosition, forwardRight, Color.White);
                    SpriteBatch.Draw(overlayTexture, drawPosition, forwardRight, rightColor);
                }
            }
        }
    }
}
