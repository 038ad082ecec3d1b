/*
 * Renders models into a single-channel floating-point render target the size of the back buffer,
 * using the effect's LinearDepth technique. Begin binds and clears the target and loads the
 * camera's view, projection and far plane distance. Callers then set World for each model they
 * draw, and End unbinds the target and returns it as a texture. Begin throws if called again
 * before End. Each Begin clears and redraws the same target, so the texture from End holds only
 * the latest pass.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using dadooGames;

namespace Curling09
{
    public class DepthEffect : IDisposable
    {
        #region Fields

        private Matrix world;
        private Effect depthEffect;
        private RenderTarget2D depthTarget;
        private bool isRendering;
        private GraphicsDevice graphicsDevice;
        
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the world space of the model we are drawing
        /// </summary>
        public Matrix World
        {
            get { return world; }
            set
            {
                world = value;
                // Outside Begin and End the value is only stored.
                if (isRendering)
                {
                    depthEffect.Parameters["World"].SetValue(value);
                    // Inside an active pass, parameter changes reach the device only when the
                    // pass is applied again.
                    depthEffect.CurrentTechnique.Passes[0].Apply();
                }
            }
        }
        #endregion

        #region Constructor
        public DepthEffect(ContentManager content, GraphicsDevice graphics)
        {
            depthEffect = content.Load<Effect>(@"Effects/Depth/Depth");

            graphicsDevice = graphics;
            
            var pp = graphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            // SurfaceFormat.Single keeps one 32-bit float per pixel; Depth24 gives the pass its
            // own depth buffer for hidden-surface removal.
            depthTarget = new RenderTarget2D(graphicsDevice, width, height, false, SurfaceFormat.Single, DepthFormat.Depth24, 0, RenderTargetUsage.DiscardContents);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Begins rendering of a model
        /// </summary>
        /// <param name="camera">A camera from which to render from</param>
        public void Begin(ICameraService camera)
        {
            if (isRendering)
                throw new InvalidOperationException("Must end before beginning");

            graphicsDevice.SetRenderTarget(depthTarget);
            // Pixels that no model covers keep the value 1; the depth buffer is cleared to 1 so
            // any drawn geometry passes the depth test at first.
            graphicsDevice.Clear(ClearOptions.Target, new Vector4(1, 1, 1, 1), 1, 0);
            graphicsDevice.Clear(ClearOptions.DepthBuffer, new Vector4(1, 1, 1, 1), 1, 0);
            depthEffect.CurrentTechnique = depthEffect.Techniques["LinearDepth"];
            depthEffect.Parameters["View"].SetValue(camera.View);
            depthEffect.Parameters["Projection"].SetValue(camera.Projection);
            depthEffect.Parameters["FarPlaneDistance"].SetValue(camera.FarPlaneDistance);
            depthEffect.CurrentTechnique.Passes[0].Apply();

            isRendering = true;
        }

        public Texture2D End()
        {
            // The returned object is the same target instance on every call.
            isRendering = false;

            graphicsDevice.SetRenderTarget(null);
            return (depthTarget);
        }
        #endregion

        public void Dispose()
        {
            if (!depthTarget.IsDisposed) depthTarget.Dispose();
        }
    }
}
