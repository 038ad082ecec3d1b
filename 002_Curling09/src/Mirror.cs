#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;
#endregion

namespace Curling09
{
    /// <summary>
    /// Acts as its own camera, mirrored through the plane, and renders the scene into RenderTarget
    /// for use as a texture.
    /// </summary>
    public class Mirror : ICameraService
    {
        #region Fields
        
        private Plane mirrorPlane;
        
        #endregion

        #region Properties
        public GraphicsDevice GraphicsDevice { get; set; }
        public RenderTarget2D RenderTarget { get; set; }

        public Texture2D Texture { get; private set; }
        #endregion

        public Mirror(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            // The point order sets the normal direction, and so which side the clip plane keeps.
            mirrorPlane = new Plane(p0, p1, p2);
        }

        public void Draw(ICameraService camera, Renderer reflectionRenderer)
        {
            // The view must be reflected first, since the clip plane is built from this View and
            // Projection.
            UpdateCameraReflection(camera);

            // Clip: the near plane of the mirror's own projection is laid on the mirror plane.
            Projection = CreateClipProjection();

            // Draw scene reflection
            GraphicsDevice.SetRenderTarget(RenderTarget);
            GraphicsDevice.Clear(new Color(255, 255, 255, 0));
            // The renderer is handed the mirror, so the scene draws from the reflected viewpoint.
            reflectionRenderer(this);
            GraphicsDevice.SetRenderTarget(null);
            // The texture is read only after the target is unbound, and later draws can overwrite
            // it.
            Texture = RenderTarget;
        }

        private void UpdateCameraReflection(ICameraService camera)
        {
            Projection = camera.Projection;
            FarPlaneDistance = camera.FarPlaneDistance;
            Position = Reflect(camera.Position, mirrorPlane);
            Target = Reflect(camera.Target, mirrorPlane);
            // Up is reflected as a point (tip of Position+Up) and then made relative again,
            // because a direction cannot go through the point reflection.
            Up = Reflect(camera.Position + camera.Up, mirrorPlane) - Position;

            View = Matrix.CreateLookAt(Position, Target, Up);
        }

        private Matrix CreateClipProjection()
        {
            // There are no user clip planes, so the clip plane replaces the projection's near
            // plane (an oblique near plane). It is needed in view space, so the world plane goes
            // through the inverse-transpose of View.
            Matrix clipMatrix = Matrix.Transpose(Matrix.Invert(View));
            Vector4 mirrorDirection = new Vector4(mirrorPlane.Normal, mirrorPlane.D);
            // The plane is negated so geometry behind the mirror is the part cut away.
            Vector4 transformedPlane = Vector4.Transform(-mirrorDirection, clipMatrix);
            // The frustum corner opposite the plane stays on the far plane.
            Vector4 corner = Vector4.Transform(new Vector4(System.Math.Sign(transformedPlane.X), System.Math.Sign(transformedPlane.Y), 1, 1), Matrix.Invert(Projection));
            Vector4 near = transformedPlane / Vector4.Dot(transformedPlane, corner);
            Matrix projection = Projection;
            projection.M13 = near.X;
            projection.M23 = near.Y;
            projection.M33 = near.Z;
            projection.M43 = near.W;
            return projection;
        }

        private static Vector3 Reflect(Vector3 initial, Plane plane)
        {
            float distance;
            plane.DotCoordinate(ref initial, out distance);
            // Point minus twice its signed distance along the normal. With normal (0,1,0), D 0 and
            // point (1,3,2), distance 3 gives (1,-3,2). The normal has to be unit length.
            return initial - (2.0f * distance) * plane.Normal;
        }
        #region ICameraService Members


        public Matrix View { get; private set; }

        public Matrix Projection { get; private set; }

        public Vector3 Position { get; private set; }

        public Vector3 Up { get; private set; }

        public Vector3 Target { get; private set; }

        public float FarPlaneDistance { get; private set; }

        
        #endregion

        public delegate void Renderer(ICameraService camera);
    }
}
