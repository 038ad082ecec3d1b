/*
 * Camera that slides over the ground plane under thumbstick control while keeping a fixed look
 * direction, optionally clamped to X and Z ranges. The Position setter records a preferred
 * position, and Target keeps the target's height and Z offset from that preferred point, so the
 * view moves along with the camera. The Target setter does not rebuild the view, so set Target
 * before Position, or call Update or Reset afterwards, for the change to show. Reset returns the
 * camera to the preferred position.
 */
using dadooGames;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Curling09.Data;

namespace Curling09
{
    class XCamera : ICameraService
    {
        private const float speed = 1.5f;

        private Matrix view;
        private Matrix projection;
        private Vector3 position;
        private Vector3 preferredPosition;
        private Vector3 targetPosition;
        private float depth;

        private bool backwards = false;

        private bool constrained;
        private Vector2 xRange;
        private Vector2 zRange;

        public Matrix View
        {
            get { return view; }
        }

        public Matrix Projection
        {
            get { return projection; }
        }

        public Vector3 Up
        {
            get { return Vector3.Up; }
        }

        public Vector3 Target
        {
            // X follows the camera, so it always looks straight along Z. Example: preferred Z 100
            // and target Z 0 with the camera at Z 80 give a target Z of -20.
            get { return new Vector3(position.X, targetPosition.Y, position.Z + (targetPosition.Z - preferredPosition.Z)); }
            set
            {
                targetPosition = value;
                DetermineDirection();
            }
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                preferredPosition = value;
                depth = value.Z;
                position = value;
                DetermineDirection();
                UpdateView();
            }
        }

        public float FarPlaneDistance
        {
            get { return 5000; }
        }

        public XCamera(float fieldOfView, float aspectRatio)
        {
            float nearPlaneDistance = 1;
            float farPlaneDistance = FarPlaneDistance;
            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance);
        }

        public void Constrain(Vector2 x, Vector2 z)
        {
            constrained = true;
            xRange = x;
            zRange = z;
        }

        public void Reset()
        {
            position = preferredPosition;
            depth = preferredPosition.Z;
            UpdateView();
        }

        private void DetermineDirection()
        {
            // Backwards means the camera looks toward +Z; stick input is then inverted so pushing
            // up still moves toward the view.
            backwards = targetPosition.Z >= preferredPosition.Z;
        }

        public void Update(GamePadState gamePadState, ControllerOptions options)
        {
            // use the thumbstick that is not used for moving
            Vector2 pos = options.MoveWithRightThumbStick.GetValueOrDefault() ? gamePadState.ThumbSticks.Left : gamePadState.ThumbSticks.Right;

            // Moves 1.5 units per call at full deflection; the step does not scale with elapsed
            // time.
            position.X += pos.X * speed * (backwards ? -1 : 1);

            // Pushing the stick up lowers Z when facing forward; depth carries Z between calls.
            depth -= pos.Y * speed * (backwards ? -1 : 1);
            position.Z = depth;

            ValidatePosition();

            UpdateView();
        }

        private void ValidatePosition()
        {
            // validate position
            if (constrained)
            {
                position.X = MathHelper.Clamp(position.X, xRange.X, xRange.Y);
                // Ranges are (min, max); writing the clamped Z back into depth keeps later stick
                // input starting from the edge. The Position setter itself is not clamped.
                position.Z = depth = MathHelper.Clamp(position.Z, zRange.X, zRange.Y);
            }
        }

        private void UpdateView()
        {
            view = Matrix.CreateLookAt(position, Target, Up);
        }
    }
}
