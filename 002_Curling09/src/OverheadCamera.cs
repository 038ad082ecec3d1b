/*
 * A camera that looks straight down at the ground plane from above the point it hovers over,
 * driven each frame by gamepad input. The Position setter stores a preferred position and, on the
 * first set only, a preferred depth; Reset later restores both. Update pans with a thumb stick,
 * raises or lowers the camera with stick clicks, clamps the result to the match's play area, then
 * rebuilds the view matrix. The projection is fixed at construction, with a near plane of 1 and a
 * far plane of 5000.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
    class OverheadCamera : dadooGames.ICameraService
    {
        private const float depthSpeed = 1;
        private const float speed = 1.5f;
        
        Matrix view;
        Matrix projection;
        Vector3 position;
        Vector3 preferredPosition;
        float depth;
        /// <summary>
        /// Null until Position is first set. After that it keeps the first Y ever assigned, and
        /// DefaultDepth reads 0 before then.
        /// </summary>
        float? preferredDepth;

        public Matrix View
        {
            get { return view; }
        }

        public Matrix Projection
        {
            get { return projection; }
        }

        /// <summary>
        /// Since the camera looks down the Y axis, Forward as the up vector puts the top of the
        /// screen toward negative Z.
        /// </summary>
        public Vector3 Up
        {
            get { return Vector3.Forward; }
        }

        public Vector3 Target
        {
            get
            {
                return new Vector3(position.X, 0, position.Z);
            }
        }

        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                preferredPosition = value;

                if (!preferredDepth.HasValue)
                {
                    preferredDepth = value.Y;
                }

                // depth holds Y without DepthOffset; Update rebuilds Y as depth plus DepthOffset.
                depth = value.Y;
                position = value;
                UpdateView();
            }
        }

        public float DefaultDepth
        {
            get 
            {
                return preferredDepth.GetValueOrDefault();
            }
        }

        public float DepthOffset { get; set; }

        public float FarPlaneDistance
        {
            get { return 5000; }
        }

        public OverheadCamera(float fieldOfView, float aspectRatio)
        {
            float nearDistance = 1;
            float farDistance = this.FarPlaneDistance;

            this.projection = Matrix.CreatePerspectiveFieldOfView(
                fieldOfView, aspectRatio, nearDistance, farDistance);            
        }

        public void Reset()
        {
            this.position = preferredPosition;
            this.depth = preferredDepth.GetValueOrDefault();
            UpdateView();
        }

        public void Update(GamePadState gamePadState, ControllerOptions options)
        {
            // When MoveWithRightThumbStick is true the left stick pans; when it is false or unset
            // the right stick does.
            Vector2 input = options.MoveWithRightThumbStick.GetValueOrDefault()
                ? gamePadState.ThumbSticks.Left
                : gamePadState.ThumbSticks.Right;

            position.X += input.X * speed;
            // Pushing the stick up gives a positive Y, which moves the camera toward negative Z.
            position.Z -= input.Y * speed;

            if (gamePadState.IsButtonDown(Buttons.LeftStick))
            {
                depth += depthSpeed;
            }
            
            if (gamePadState.IsButtonDown(Buttons.RightStick))
            {
                depth -= depthSpeed;
            }

            // Each held click changes depth by 1 per call, clamped to 20..200. DepthOffset is
            // added after the clamp, so the final Y can leave that range.
            depth = MathHelper.Clamp(depth, 20, 200);

            position.Y = depth + DepthOffset;

            var playArea = ScreenManager.Current.MatchManager.PlayArea;
            position.X = MathHelper.Clamp(position.X, playArea.X, playArea.X + playArea.Width);
            // The rectangle's Y axis maps to negative Z: with Y 10 and Height 100, Z is held
            // within -110..-10.
            position.Z = MathHelper.Clamp(position.Z, -(playArea.Y + playArea.Height), -playArea.Y);

            this.UpdateView();
        }

        private void UpdateView()
        {
            this.view = Matrix.CreateLookAt(position, this.Target, this.Up);
        }        
    }
}
