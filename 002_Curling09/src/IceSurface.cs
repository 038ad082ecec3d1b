/*
 * Draws the ice as a single quad with a reflection effect. The quad is a unit square that
 * Rotation, Scale and Position place in the world. Position, Rotation, Scale, GraphicsDevice and
 * Content must be set before LoadContent. LoadContent loads the effect, caches its parameters and
 * builds a Mirror from the placed quad's corners, with a render target sized by ReflectionQuality.
 * Each frame, DrawReflection should come before Draw, because Draw hands the effect the reflection
 * view and texture saved by the latest DrawReflection. Dispose frees only the mirror's render
 * target.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;

namespace Curling09
{
    public class IceSurface : IDisposable
    {
        #region Fields

        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;
        /// <summary>
        /// Passed to the effect as NormalTexture in Draw.
        /// </summary>
        private Texture2D normalTexture;

        private VertexDeclaration vertexDeclaration;
        private VertexPositionTexture[] vertices;
        private int[] indices;

        private Effect effect;

        private Mirror mirror;
        private Texture2D reflectionTexture;
        private Matrix reflectionView;

        private EffectParameter paramWorld;
        private EffectParameter paramView;
        private EffectParameter paramProjection;
        private EffectParameter paramNormalTexture;
        private EffectParameter paramReflectionView;
        private EffectParameter paramReflectionTexture;
        private EffectParameter paramReflectionStrength;

        #endregion

        #region Properties

        public GraphicsDevice GraphicsDevice { get; set; }
        public ContentManager Content { get; set; }

        public Texture2D NormalTexture
        {
            get
            {
                return normalTexture;
            }
            set
            {
                normalTexture = value;
            }
        }
        public float ReflectionQuality { get; set; }
        public float ReflectionStrength { get; set; }

        #endregion

        #region Constructors

        public IceSurface()
        {
            ReflectionQuality = 0.5f;
            ReflectionStrength = 0.5f;

            // Unit square in the XY plane from -0.5 to 0.5; the texture's v runs from 1 at the
            // bottom edge to 0 at the top.
            vertices = new VertexPositionTexture[]
            {
                new VertexPositionTexture(new Vector3(-0.5f, -0.5f, 0), new Vector2(0, 1)),
                new VertexPositionTexture(new Vector3(-0.5f,  0.5f, 0), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3( 0.5f, -0.5f, 0), new Vector2(1, 1)),
                new VertexPositionTexture(new Vector3( 0.5f,  0.5f, 0), new Vector2(1, 0)),
            };

            // Two triangles, (0,1,2) and (2,1,3), that share the edge between vertices 1 and 2.
            indices = new int[] { 0, 1, 2, 2, 1, 3 };
        }

        #endregion

        #region Methods

        public void LoadContent()
        {
            effect = Content.Load<Effect>(@"Models/Ice/IceSurface");

            paramWorld = effect.Parameters["World"];
            paramView = effect.Parameters["View"];
            paramProjection = effect.Parameters["Projection"];
            paramNormalTexture = effect.Parameters["NormalTexture"];
            paramReflectionView = effect.Parameters["ReflectionView"];
            paramReflectionTexture = effect.Parameters["ReflectionTexture"];
            paramReflectionStrength = effect.Parameters["ReflectionStrength"];

            vertexDeclaration = VertexPositionTexture.VertexDeclaration;

            // The mirror plane is fixed here, so Position, Rotation or Scale changes made after
            // LoadContent move the drawn quad (Draw recomputes this matrix) but not the reflection
            // plane.
            Matrix world = Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z) *
                Matrix.CreateScale(Scale) * Matrix.CreateTranslation(Position);
            // Three transformed corners are enough to define the plane to reflect about.
            mirror = new Mirror(
                Vector3.Transform(vertices[0].Position, world),
                Vector3.Transform(vertices[1].Position, world),
                Vector3.Transform(vertices[2].Position, world));
            mirror.GraphicsDevice = GraphicsDevice;
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            // The reflection is rendered at a fraction of the back buffer; at quality 0.5, a
            // 1280x720 back buffer gives a 640x360 target.
            mirror.RenderTarget = new RenderTarget2D(GraphicsDevice,
                (int)(pp.BackBufferWidth * ReflectionQuality),
                (int)(pp.BackBufferHeight * ReflectionQuality),
                false,
                GraphicsDevice.DisplayMode.Format,
                GraphicsDevice.PresentationParameters.DepthStencilFormat,
                GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
        }

        public void DrawReflection(ICameraService camera, Mirror.Renderer reflectionRenderer)
        {
            mirror.Draw(camera, reflectionRenderer);
            // Saves the mirror's view and texture so the next Draw can pass them to the effect.
            reflectionView = mirror.View;
            reflectionTexture = mirror.Texture;
        }

        public void Draw(ICameraService camera)
        {
            Matrix world = Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z) *
                Matrix.CreateScale(Scale) * Matrix.CreateTranslation(Position);
            paramWorld.SetValue(world);
            paramView.SetValue(camera.View);
            paramProjection.SetValue(camera.Projection);
            paramNormalTexture.SetValue(normalTexture);
            paramReflectionView.SetValue(reflectionView);
            paramReflectionTexture.SetValue(reflectionTexture);
            paramReflectionStrength.SetValue(ReflectionStrength);

            // The vertex declaration is handed to the draw call with the user primitives.
            effect.CurrentTechnique.Passes[0].Apply();
            // Four vertices and six indices make the two triangles of the quad.
            GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
                PrimitiveType.TriangleList, vertices, 0, 4, indices, 0, 2, vertexDeclaration);
        }

        public void Dispose()
        {
            if (mirror != null && mirror.RenderTarget != null && !mirror.RenderTarget.IsDisposed)
                mirror.RenderTarget.Dispose();
        }

        #endregion
    }
}
