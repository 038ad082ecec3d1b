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

            // Clip
            GraphicsDevice.ClipPlanes[0].Plane = CreateClipPlane();
            GraphicsDevice.ClipPlanes[0].IsEnabled = true;

            // Draw scene reflection
            GraphicsDevice.SetRenderTarget(0, RenderTarget);
            GraphicsDevice.Clear(Color.TransparentWhite);
            // The renderer is handed the mirror, so the scene draws from the reflected viewpoint.
            reflectionRenderer(this);
            GraphicsDevice.SetRenderTarget(0, null);
            // The texture is read only after the target is unbound, and later draws can overwrite
            // it.
            Texture = RenderTarget.GetTexture();

            // Unclip
            GraphicsDevice.ClipPlanes[0].IsEnabled = false;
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

        private Plane CreateClipPlane()
        {
            // The clip plane is expected in clip space, so the world plane goes through the
            // inverse-transpose of View*Projection.
            Matrix clipMatrix = Matrix.Transpose(Matrix.Invert(View * Projection));
            Vector4 mirrorDirection = new Vector4(mirrorPlane.Normal, mirrorPlane.D);
            // The plane is negated so geometry behind the mirror is the part cut away.
            Vector4 transformedPlane = Vector4.Transform(-mirrorDirection, clipMatrix);
            return new Plane(transformedPlane);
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
