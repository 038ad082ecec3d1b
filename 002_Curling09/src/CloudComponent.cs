/*
 * Draws an animated cloud layer as one textured quad that follows the camera, shaded by a noise
 * effect that is fed a permutation texture. LoadContent builds the quad in memory and loads both
 * assets through the Content manager, which must be assigned before the component loads. Draw
 * needs Camera and does nothing while it is null. The tuning properties are read on every draw, so
 * a change shows on the next frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using dadooGames;

namespace Curling09
{
    public class CloudComponent : DrawableGameComponent
    {
        /// <summary>
        /// Kept as a Vector4 and passed straight to the effect; the SunColor property converts to
        /// and from Color, so a value set through it is rounded to 8 bits per channel.
        /// </summary>
        private Vector4 sunColor;
        private Texture2D permutationTexture;
        private Effect noiseEffect;
        private VertexDeclaration vertexDeclaration;
        private VertexPositionTexture[] vertices;
        private short[] indices;

        public Color SunColor
        {
            get { return new Color(sunColor); }
            set { sunColor = value.ToVector4(); }
        }
        public float InverseCloudVelocity { get; set; }
        public float CloudCover { get; set; }
        public float CloudSharpness { get; set; }
        public float NumTiles { get; set; }

        public ICameraService Camera { get; set; }
        public ContentManager Content { get; set; }

        public CloudComponent(Game game)
            : base(game)
        {
            sunColor = new Vector4(1);
            InverseCloudVelocity = 24;
            CloudCover = -0.1f;
            CloudSharpness = 0.6f;
            NumTiles = 12;
        }

        #region DrawableGameComponent Members

        protected override void LoadContent()
        {
            vertexDeclaration = VertexPositionTexture.VertexDeclaration;
            // Two triangles, 0-1-2 and 2-3-0, over the four corners below.
            indices = new short[]{0, 1, 2, 2, 3, 0};

            // A 2 by 2 square in the XY plane at z = 0; the world matrix in Draw gives it its size
            // and place.
            vertices = new VertexPositionTexture[]    {
                new VertexPositionTexture(new Vector3( 1f, -1f, 0), new Vector2(1,1)),
                new VertexPositionTexture(new Vector3(-1f, -1f, 0), new Vector2(0,1)),
                new VertexPositionTexture(new Vector3(-1f,  1f, 0), new Vector2(0,0)),
                new VertexPositionTexture(new Vector3( 1f,  1f, 0), new Vector2(1,0))
            };

            noiseEffect = Content.Load<Effect>("Effects/Clouds/noise");
            permutationTexture = Content.Load<Texture2D>("Effects/Clouds/permutations");
        }

        public override void Draw(GameTime gameTime)
        {
            // Without a camera there is no view or projection to use, so the component draws
            // nothing.
            if (Camera == null) return;

            Matrix view = Camera.View;
            Matrix projection = Camera.Projection;
            
            // Create the world
            Matrix world = 
                Matrix.CreateScale(200, 400, 400) *
                Matrix.CreateTranslation(new Vector3(0, 0, -10)) *
                Matrix.CreateRotationX(MathHelper.PiOver2) *
                Matrix.CreateTranslation(Camera.Position);

            // The technique is picked first, and all parameters are set before any pass is
            // applied, so the first pass sees the current values.
            noiseEffect.CurrentTechnique = noiseEffect.Techniques["Noise"];

            // Set the uniform variables
            noiseEffect.Parameters["World"].SetValue(world);
            // The world matrix above scales the quad, pushes it 10 along -Z, then turns it a
            // quarter turn about X. Corner (1, 1, 0) becomes (200, 400, -10) and then (200, 10,
            // 400), so the layer lies flat 10 units above the camera and moves with it.
            noiseEffect.Parameters["View"].SetValue(view);
            noiseEffect.Parameters["Projection"].SetValue(projection);
            noiseEffect.Parameters["permTexture"].SetValue(permutationTexture);
            // Scaled game time: with the default of 24, the effect gets 2 after 48 seconds, so a
            // larger value slows the clouds.
            noiseEffect.Parameters["time"].SetValue((float)(gameTime.TotalGameTime.TotalSeconds) / InverseCloudVelocity);
            noiseEffect.Parameters["SunColor"].SetValue(sunColor);
            noiseEffect.Parameters["numTiles"].SetValue(NumTiles);
            noiseEffect.Parameters["CloudCover"].SetValue(CloudCover);
            noiseEffect.Parameters["CloudSharpness"].SetValue(CloudSharpness);

            foreach (EffectPass pass in noiseEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                
                // Draws straight from the in-memory arrays, 4 vertices and 2 triangles, so no GPU
                // buffers are needed.
                Game.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, indices, 0, 2, vertexDeclaration);
            }
         }

        #endregion
    }
}
