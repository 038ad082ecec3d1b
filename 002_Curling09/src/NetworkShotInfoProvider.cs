/*
 * Shows and supplies the shots of a player whose aim and throws arrive over the network. Aim
 * packets set a target offset relative to the button, and each Update eases the drawn broom toward
 * that offset and raises it above nearby stones. Shot packets are read through InputAvailable and
 * GetInputAndReset. LoadContent must run before Update or Draw, since it places the button and
 * loads the broom model and shadow used by both.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using Curling09.Data;

namespace Curling09
{
    public class NetworkShotInfoProvider : ShotInfoProviderBase
    {
        /// <summary>
        /// Aim packets are expected roughly fifteen times per second.
        /// </summary>
        public const float AIM_UPDATE_FREQUENCY = 1.0f / 15.0f;

        private Net.ShootPacketReader shootReader;
        private Net.AimPacketReader aimReader;

        private Vector3 button;
        /// <summary>
        /// The button in physics coordinates, where Y is the negated world Z.
        /// </summary>
        private Vector2 buttonSim;

        /// <summary>
        /// offset is the latest received aim, displayOffset is what is drawn, and previousOffset is
        /// where drawing started easing from.
        /// </summary>
        private Vector2 offset, displayOffset, previousOffset;
        /// <summary>
        /// Goes from 1 to 0 as displayOffset eases from previousOffset to offset.
        /// </summary>
        private float currentSmoothing;

        private float height;

        private Model broom;
        private Matrix[] broomBoneTransforms;

        private Quad broomShadow;

        /// <summary>
        /// Reads as the aim point with Y made positive. Writing converts back to an offset from the
        /// button; a null value becomes the zero vector.
        /// </summary>
        public Vector2? TargetPosition
        {
            get
            {
                if (Enabled)
                    return new Vector2(button.X + offset.X, Math.Abs(button.Z + offset.Y));

                return null;
            }
            set
            {
                // The round trip holds while button.Z + offset.Y is not positive: a read Y of 5
                // with button.Z of -40 writes offset.Y = 35.
                var v = value.GetValueOrDefault();
                offset.X = v.X - button.X;
                offset.Y = -(button.Z + v.Y);
            }
        }

        public override bool InputAvailable
        {
            get
            {
                return shootReader.HasData;
            }
            protected set
            {
                shootReader.HasData = value;
            }
        }

        public NetworkShotInfoProvider(Game game, Net.ShootPacketReader shooting, Net.AimPacketReader aiming)
            : base(game)
        {
            if (shooting == null)
                throw new ArgumentNullException("shooting");

            shootReader = shooting;

            if (aiming == null)
                throw new ArgumentNullException("aiming");

            aimReader = aiming;
        }

        public override ShotInfo GetInputAndReset()
        {
            // Data is read before Reset clears HasData.
            var result = shootReader.Data;

            Reset();

            return result;
        }

        public override void Reset()
        {
            base.Reset();

            shootReader.HasData = false;

            offset = displayOffset = previousOffset = Vector2.Zero;
            height = 0.0f;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (aimReader.HasData)
            {
                aimReader.HasData = false;

                // Easing restarts from where the broom is drawn now, so a new packet mid-ease does
                // not make it jump.
                previousOffset = displayOffset;
                currentSmoothing = 1.0f;

                offset = aimReader.Data;
            }
            else
            {
                // Each frame without a packet moves 10% closer, so the broom reaches the received
                // aim in about ten updates.
                currentSmoothing -= 0.1f;

                if (currentSmoothing < 0.0f)
                    currentSmoothing = 0.0f;

                if (currentSmoothing > 0.0f)
                    displayOffset = Vector2.Lerp(offset, previousOffset, currentSmoothing);
                else
                    displayOffset = offset;
            }

            AdjustHeight();
        }

        protected override void LoadContent()
        {
            var sheet = ScreenManager.Current.MatchManager.Sheet;

            // TargetPosition
            var targetDistance = sheet.Dimensions.Length - sheet.Dimensions.FootLineToBackLine - sheet.Dimensions.BackLineToTeeLine;

            button = new Vector3(0.0f, 0.0f, -Conversions.MetersToUnits(targetDistance));
            buttonSim = new Vector2(button.X, -button.Z);

            // Broom
            broom = Game.Content.Load<Model>(@"Models/Broom/broom-skip");

            broomBoneTransforms = new Matrix[broom.Bones.Count];
            // Bone transforms are cached once and combined with the per-frame world matrix in
            // Draw.
            broom.CopyAbsoluteBoneTransformsTo(broomBoneTransforms);

            // Broom shadow
            broomShadow = new Quad(GraphicsDevice);
            broomShadow.MaxAnisotropy = 8;

            broomShadow.Scale = new Vector3(2.5f, 0.0f, 20.0f);
            // The rotation lays the quad flat on the ice, 2.5 wide and 20 long.
            broomShadow.Rotation = new Vector3(-MathHelper.PiOver2, 0.0f, 0.0f);
            broomShadow.DiffuseTexture = Game.Content.Load<Texture2D>(@"Models/Broom/broom-shadow");

            // Misc.
            EnabledChanged += delegate(object sender, EventArgs e)
            {
                if (Enabled)
                    AdjustHeight();
            };
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();

            if (broomShadow != null)
            {
                broomShadow.Dispose();
                broomShadow = null;
            }
        }

        private void AdjustHeight()
        {
            height = 0.0f;

            CircularArea area = new CircularArea();

            // The Y offset is subtracted because physics Y is the negated world Z.
            area.Center = new Vector2(buttonSim.X + displayOffset.X, buttonSim.Y - displayOffset.Y);
            area.Radius = 1.2f;

            ContainmentType containment;
            float distance;
            float intensity = 0.0f;

            foreach (var sp in ScreenManager.Current.MatchManager.Physics)
            {
                if (sp.Active && !sp.Current)
                {
                    containment = Utilities.Contains(area, sp, out distance);

                    // Each active stone other than the current one adds 1 - distance / 3.6 when it
                    // touches the circle. A distance of 1.8 adds 0.5, and several stones can push
                    // the sum past 1.
                    if (containment != ContainmentType.Disjoint)
                        intensity += 1.0f - distance / (1.2f * 3.0f);
                }
            }

            if (intensity > 0.0f)
                height = 2.5f * dadooGames.TransitionManager.EaseOut(intensity, dadooGames.TransitionManager.Cubic);
        }

        public override void Draw(GameTime gameTime)
        {
            Draw(gameTime, false);
        }

        public void Draw(GameTime gameTime, bool only3D)
        {
            if (Enabled && Camera != null)
            {
                var offsetAdjust = new Vector2(0.0f, 0.1f);

                if (!only3D)
                {
                    // The shadow uses displayOffset but not height, so it stays on the ice while
                    // the broom rises. It sits 0.01 above the button's plane and is moved along Z
                    // by half its length less 2.3.
                    broomShadow.Position = new Vector3(button.X + displayOffset.X - 0.25f, button.Y + 0.01f, button.Z + displayOffset.Y - broomShadow.Scale.Z / 2.0f + 2.3f);

                    GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                    broomShadow.Draw(Camera);

                    // Depth, blend and sampler states are reset after the shadow is drawn.
                    GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                    GraphicsDevice.BlendState = BlendState.Opaque;

                    GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                }

                var world = Matrix.CreateTranslation(button.X + displayOffset.X + offsetAdjust.X, button.Y + height, button.Z + displayOffset.Y + offsetAdjust.Y);

                GraphicsDevice.BlendState = BlendState.NonPremultiplied;

                foreach (ModelMesh mesh in broom.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // At 0.6 alpha with non-premultiplied blending, the broom is drawn
                        // translucent.
                        effect.Alpha = 0.6f;
                        effect.DiffuseColor = Color.LightGoldenrodYellow.ToVector3();

                        effect.World = broomBoneTransforms[mesh.ParentBone.Index] * world;
                        effect.View = Camera.View;
                        effect.Projection = Camera.Projection;
                    }

                    mesh.Draw();
                }
            }
        }
    }
}
