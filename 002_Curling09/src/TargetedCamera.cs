/*
 * Orbit camera that follows a target point from an offset 10 up and 30 back, with yaw and pitch
 * driven by a thumbstick. Update picks the stick from ControllerOptions, accumulates yaw and
 * clamped pitch, stores the target, and rebuilds the view. UpdateView rotates the offset about the
 * target to place the eye, looks at the target, and then shifts the view by positionTweak. The
 * projection is built once in the constructor, with a near plane of 1 and a far plane of 5000.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using dadooGames;
#endregion

namespace Curling09
{
	class TargetedCamera : ICameraService
	{
        private Vector3 desiredOffset = new Vector3(0, 10, 30);
        private const float yawSpeed = .025f;
        private const float pitchSpeed = .025f;
        private Vector3 targetPosition;
        private Vector3 positionTweak = new Vector3(0, -5, 0);

		Matrix view;
		public Matrix View
		{
			get { return view; }
		}
		Matrix projection;
		public Matrix Projection
		{
			get { return projection; }
		}


		private Vector3 position;
		private float desiredOffsetAngle;
		private Matrix rotation;
		private Matrix offsetTranslation;
		private Matrix targetTranslation;
		private float yaw;
		private float pitch;

		public Vector3 Up
		{
			get { return Vector3.Transform(Vector3.Up, rotation); }
		}

		public Vector3 Target
		{
			get { return targetPosition; }
		}

		public Vector3 Position
		{
			// The view is shifted by positionTweak, so the effective eye is 5 units above the
			// computed position. This getter reports that effective eye.
			get { return position - positionTweak; }
			set
			{
				position = value;
				UpdateView();
			}
		}

		public float FarPlaneDistance
		{
			get { return 5000; }
		}

		#region Public methods

		/// <param name="fieldOfView">Camera field of view in radians.</param>
		/// <param name="aspectRatio">Camera AR.</param>
		public TargetedCamera(float fieldOfView, float aspectRatio)
		{
			float nearPlane = 1;
			float farPlane = FarPlaneDistance;

			projection = Matrix.CreatePerspectiveFieldOfView(
				fieldOfView,  aspectRatio, nearPlane, farPlane);

            // atan2(10, 30) is about 0.32 rad. Used as the lowest pitch, it brings the eye level
            // with the target.
            desiredOffsetAngle = (float)System.Math.Atan2(desiredOffset.Y, desiredOffset.Z);
			UpdateView();
		}

		/// <summary>
		/// Used to reset the camera's heading.
		/// </summary>
		public void Reset()
		{
			// Pitch is kept, and the view is only rebuilt on the next Update or on a Position set.
			yaw = 0f;
		}

		/// <param name="gamePadState"></param>
		/// <param name="target"></param>
		/// <param name="options"></param>
		public void Update(GamePadState gamePadState, Vector3 target, ControllerOptions options)
		{
			// The camera takes whichever stick is not chosen for movement.
			var thumbStick = options.MoveWithRightThumbStick == true ? gamePadState.ThumbSticks.Left : gamePadState.ThumbSticks.Right;
			var invert = options.InvertYAxis == true ? 1 : -1;
            yaw -= thumbStick.X * yawSpeed;
            pitch += thumbStick.Y * pitchSpeed * invert;
			// Pitch stays between about -0.32 rad and 45°.
			pitch = MathHelper.Clamp(pitch, -desiredOffsetAngle, MathHelper.ToRadians(45));

            targetPosition = target;
            UpdateView();
        }

		#endregion

		#region Private methods

		private void UpdateView()
		{
			Matrix.CreateFromYawPitchRoll(yaw, -pitch, 0, out rotation);
			Matrix.CreateTranslation(ref desiredOffset, out offsetTranslation);
			Matrix.CreateTranslation(ref targetPosition, out targetTranslation);

			Vector3 targetTemp = targetPosition;

			// Applying offset, then rotation, then target translation places the eye at the target
			// plus the rotated offset.
			position = Vector3.Transform(
				Vector3.Zero, offsetTranslation * rotation * targetTranslation);

			Vector3 up = Up;
			Matrix.CreateLookAt(ref position, ref targetTemp, ref up, out view);
            view = Matrix.CreateTranslation(positionTweak) * view;
		}

		#endregion
	}
}
