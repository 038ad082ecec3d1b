/*
 * Flies a camera freely from a position plus two angles, yaw about Y (leftrightRot) and pitch
 * about X (updownRot). It rebuilds the look-at view matrix from them whenever Update,
 * AddToCameraPosition or the Position setter changes them. Update turns the camera with the right
 * stick or arrow keys and moves it with the left stick, triggers or keys. AddToCameraPosition
 * rotates each move into camera space before adding it. The projection is built once in the
 * constructor from the viewport's aspect ratio, and every direction property applies the same
 * pitch-then-yaw rotation to the default forward (0,0,-1), up (0,1,0) or side (1,0,0) axis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using dadooGames;

namespace Curling09
{
    class FreeCamera : ICameraService
    {
        /// <summary>
        /// Stick scale in radians: with the factor of 5 applied in Update, full stick deflection
        /// turns 0.005 * 5 = 0.025 radians per Update, the same step the arrow keys use.
        /// </summary>
        const float rotationSpeed = 0.005f;

        Matrix viewMatrix;
        Matrix projectionMatrix;
        Viewport viewPort;

        /// <summary>
        /// Angles in radians with no range limit applied, so pitch can pass straight up or down and
        /// yaw grows without wrapping.
        /// </summary>
        float leftrightRot;
        float updownRot;

        Vector3 cameraPosition;

        #region ICameraService Members

        public Matrix View
        {
            get { return ViewMatrix; }
        }

        public Matrix Projection
        {
            get { return ProjectionMatrix; }
        }

        public Vector3 Up
        {
            get { return UpVector; }
        }

        public Vector3 Target
        {
            get { return TargetPosition; }
        }

        public float FarPlaneDistance
        {
            // Fixed at 5000 and also used as the projection's far clip plane, so the two always
            // agree.
            get { return 5000f; }
        }

        #endregion

        /// <summary>
        /// Default start is (0, 1, 15) with both angles 0, looking down -Z.
        /// </summary>
        public FreeCamera(Viewport viewPort)
            : this(viewPort, new Vector3(0f, 1f, 15f), 0, 0)
        {
        }

        public FreeCamera(Viewport viewPort,
                               Vector3 startingPos,
                               float lrRot,
                               float udRot)
        {

            leftrightRot = lrRot;
            updownRot = udRot;
            cameraPosition = startingPos;

            this.viewPort = viewPort;

            // 45-degree vertical field of view; the viewport is only read here, so a later
            // viewport change does not reach the projection.
            float fieldOfView = MathHelper.PiOver4;
            float nearClipPlane = 0.5f;
            float farClipPlane = FarPlaneDistance;

            projectionMatrix =
                Matrix.CreatePerspectiveFieldOfView(fieldOfView,
                                                    viewPort.AspectRatio,
                                                    nearClipPlane, farClipPlane);

            UpdateViewMatrix();
        }


        public void Update(GamePadState gamePadState)
        {
            float height;

            if (gamePadState.IsConnected)
            {
                // Pushing the right stick right lowers yaw and turns the view right; pushing it up
                // lowers pitch and tilts the view down, the same direction as the Up arrow below.
                leftrightRot -= rotationSpeed * gamePadState.ThumbSticks.Right.X * 5f;
                updownRot += rotationSpeed * -gamePadState.ThumbSticks.Right.Y * 5f;
                UpdateViewMatrix();
                
                // camera height triggers
                height = gamePadState.Triggers.Left - gamePadState.Triggers.Right;

                // Left stick X moves along the camera's side axis and stick Y moves forward (-Z).
                // The trigger difference also goes into local Z, so the left trigger backs the
                // camera along its view axis and the right trigger pushes it forward rather than
                // changing its height.
                AddToCameraPosition(new Vector3(gamePadState.ThumbSticks.Left.X,
                                                                0,
                                                                -gamePadState.ThumbSticks.Left.Y + height));
            }
            else
            {                
                // keyboard controls
                KeyboardState aKeyboardState = Keyboard.GetState(PlayerIndex.One);

                // Left and Right change yaw by 0.025 per Update, and if both are held only Left
                // counts; Up and Down work the same way on pitch.
                if (aKeyboardState.IsKeyDown(Keys.Left))
                    leftrightRot += 0.025f;
                else if (aKeyboardState.IsKeyDown(Keys.Right))
                    leftrightRot -= 0.025f;

                if (aKeyboardState.IsKeyDown(Keys.Down))
                    updownRot += 0.025f;
                else if (aKeyboardState.IsKeyDown(Keys.Up))
                    updownRot -= 0.025f;

                UpdateViewMatrix();

                float forwardBackward = 0f;

                // D moves forward and G backward along the view axis.
                if (aKeyboardState.IsKeyDown(Keys.D))
                    forwardBackward = -5.0f;
                else if (aKeyboardState.IsKeyDown(Keys.G))
                    forwardBackward = 5.0f;

                float upDown = 0f;
                if (aKeyboardState.IsKeyDown(Keys.R))
                    upDown = -5.0f;
                else if (aKeyboardState.IsKeyDown(Keys.F))
                    upDown = 5.0f;
                
                // camera height triggers
                height = gamePadState.Triggers.Left - gamePadState.Triggers.Right;
                
                // R and F feed the same local Z as D and G, so holding D and R together gives (-5
                // + -5) * 0.5 = -5, five units forward per Update.
                AddToCameraPosition(new Vector3(0, 0, forwardBackward + upDown + height));
            }
        }

        private void AddToCameraPosition(Vector3 vectorToAdd)
        {
            float moveSpeed = 0.5f;
            // Pitch is applied before yaw, so moves follow the full view direction and moving
            // forward while looking down lowers the camera. A full left-stick push forward moves
            // 0.5 units per Update.
            Matrix cameraRotation = Matrix.CreateRotationX(updownRot) *
                             Matrix.CreateRotationY(leftrightRot);

            Vector3 rotatedVector = Vector3.Transform(vectorToAdd, cameraRotation);
            cameraPosition += moveSpeed * rotatedVector;
            UpdateViewMatrix();
        }


        /// <summary>
        /// Target is one unit ahead along the rotated forward axis, and the up vector is rotated
        /// with it. Up therefore stays perpendicular to the view direction, so CreateLookAt never
        /// gets an up vector parallel to it.
        /// </summary>
        private void UpdateViewMatrix()
        {
            Matrix cameraRotation = Matrix.CreateRotationX(updownRot) *
                                          Matrix.CreateRotationY(leftrightRot);

            Vector3 cameraOriginalTarget = new Vector3(0, 0, -1);
            Vector3 cameraOriginalUpVector = new Vector3(0, 1, 0);

            Vector3 cameraRotatedTarget = Vector3.Transform(cameraOriginalTarget, cameraRotation);
            Vector3 cameraFinalTarget = cameraPosition + cameraRotatedTarget;

            Vector3 cameraRotatedUpVector = Vector3.Transform(cameraOriginalUpVector, cameraRotation);

            viewMatrix = Matrix.CreateLookAt(cameraPosition, 
                                                        cameraFinalTarget, 
                                                        cameraRotatedUpVector);
        }

        /// <summary>
        /// Assigning either angle does not rebuild viewMatrix. View reflects it after the next
        /// Update or Position assignment, while TargetPosition, Forward, SideVector and UpVector
        /// use it at once.
        /// </summary>
        public float UpDownRot
        {
            get { return updownRot; }
            set { updownRot = value; }
        }

        public float LeftRightRot
        {
            get { return leftrightRot; }
            set { leftrightRot = value; }
        }

        public Matrix ProjectionMatrix
        {
            get { return projectionMatrix; }
        }

        public Matrix ViewMatrix
        {
            get { return viewMatrix; }
        }

        public Vector3 Position
        {
            get { return cameraPosition; }
            set { cameraPosition = value; UpdateViewMatrix(); }
        }

        /// <summary>
        /// Same point UpdateViewMatrix looks at: one unit from the position along Forward.
        /// </summary>
        public Vector3 TargetPosition
        {
            get
            {
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) *
                                          Matrix.CreateRotationY(leftrightRot);

                Vector3 cameraOriginalTarget = new Vector3(0, 0, -1);
                Vector3 cameraRotatedTarget = Vector3.Transform(cameraOriginalTarget, cameraRotation);
                Vector3 cameraFinalTarget = cameraPosition + cameraRotatedTarget;

                return cameraFinalTarget;
            }
        }

        public Vector3 Forward
        {
            get
            {
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) *
                                                Matrix.CreateRotationY(leftrightRot);

                Vector3 cameraOriginalTarget = new Vector3(0, 0, -1);
                Vector3 cameraRotatedTarget = Vector3.Transform(cameraOriginalTarget, cameraRotation);

                return cameraRotatedTarget;
            }
        }

        /// <summary>
        /// The camera's local +X after rotation, i.e. the direction to the right of Forward.
        /// </summary>
        public Vector3 SideVector
        {
            get
            {
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) *
                                 Matrix.CreateRotationY(leftrightRot);

                Vector3 cameraOriginalSideVector = new Vector3(1, 0, 0);
                Vector3 cameraRotatedSideVector = Vector3.Transform(cameraOriginalSideVector, cameraRotation);

                return cameraRotatedSideVector;
            }
        }

        public Vector3 UpVector
        {
            get
            {
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) *
                                                          Matrix.CreateRotationY(leftrightRot);

                Vector3 cameraOriginalUpVector = new Vector3(0, 1, 0);
                Vector3 cameraRotatedUpVector = Vector3.Transform(cameraOriginalUpVector, cameraRotation);

                return cameraRotatedUpVector;
            }
        }
    }
}
