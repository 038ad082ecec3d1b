/*
 * Draws a textured quad in 3D: a unit square centred on the origin in the XY plane, placed by
 * Position, Rotation and Scale and viewed through a camera service. Setting TextureScale or
 * DiffuseTexture rewrites the four texture coordinates, and a scale other than one switches the
 * sampler to wrapping so the texture repeats. Draw builds the world matrix, applies the
 * BasicEffect pass, then binds a sampler state that it builds lazily and discards whenever
 * TextureScale changes. Dispose frees the effect and vertex declaration, after which Draw and
 * DiffuseColor cannot be used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    /// <summary>
    /// Class representing a quad object
    /// </summary>
    public class Quad : IDisposable
    {
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public Vector3 Scale { get; set; }
        public int MaxAnisotropy { get; set; }

        public Vector3 DiffuseColor
        {
            get { return basicEffect.DiffuseColor; }
            set { basicEffect.DiffuseColor = value; }
        }
        public Texture2D DiffuseTexture
        {
            get { return diffuseTexture; }
            set
            {
                diffuseTexture = value;
                basicEffect.TextureEnabled = true;
                basicEffect.Texture = diffuseTexture;

                // Vertex 0 is the bottom-left corner, so it gets V = textureScale.Y: V grows
                // downward in the texture, which keeps the image upright. With a scale of (2, 3)
                // the coordinates span 0..2 across and 0..3 down.
                vertices[0].TextureCoordinate = new Vector2(0, textureScale.Y);
                vertices[1].TextureCoordinate = new Vector2(0, 0);
                vertices[2].TextureCoordinate = new Vector2(textureScale.X, textureScale.Y);
                vertices[3].TextureCoordinate = new Vector2(textureScale.X, 0);
            }
        }

        public Vector2 TextureScale
        {
            get { return textureScale; }
            set
            {
                textureScale = value;
                vertices[0].TextureCoordinate = new Vector2(0, textureScale.Y);
                vertices[1].TextureCoordinate = new Vector2(0, 0);
                vertices[2].TextureCoordinate = new Vector2(textureScale.X, textureScale.Y);
                vertices[3].TextureCoordinate = new Vector2(textureScale.X, 0);

                // Any scale other than (1, 1) needs wrap addressing to repeat the texture; a scale
                // of one clamps instead.
                wrapTexture = value != Vector2.One;
                // Clearing the sampler makes the next Draw rebuild it with the new address mode,
                // because a bound state object can't be edited.
                samplerState = null;
            }
        }

        protected bool wrapTexture;
        protected Vector2 textureScale;
        protected Texture2D diffuseTexture;

        protected GraphicsDevice graphicsDevice;
        protected VertexDeclaration vertexDeclaration;
        protected VertexPositionTexture[] vertices;
        protected int[] indexes;
        protected BasicEffect basicEffect;
        protected SamplerState samplerState;

        /// <summary>
        /// Creates a new quad helper instance
        /// </summary>
        /// <param name="device">Device to draw too</param>
        public Quad(GraphicsDevice device)
        {
            graphicsDevice = device;
            vertexDeclaration = new VertexDeclaration(VertexPositionTexture.VertexDeclaration.GetVertexElements());
            basicEffect = new BasicEffect(device);

            vertices = new VertexPositionTexture[4];
            // Unit square centred on the origin, facing along Z; Scale sets its real size in world
            // units.
            vertices[0].Position = new Vector3(-0.5f, -0.5f, 0.0f);
            vertices[1].Position = new Vector3(-0.5f, 0.5f, 0.0f);
            vertices[2].Position = new Vector3(0.5f, -0.5f, 0.0f);
            vertices[3].Position = new Vector3(0.5f, 0.5f, 0.0f);

            indexes = new int[6];
            // Two triangles, (0,1,2) and (2,1,3), share the edge from vertex 1 to vertex 2 and
            // together cover the square.
            indexes[0] = 0;
            indexes[1] = 1;
            indexes[2] = 2;
            indexes[3] = 2;
            indexes[4] = 1;
            indexes[5] = 3;

            textureScale = Vector2.One;
        }

        /// <summary>
        /// Main draw method for quad
        /// </summary>
        /// <param name="camera">Camera providing the view and projection matrices</param>
        public virtual void Draw(dadooGames.ICameraService camera)
        {
            // Yaw comes from Rotation.Y, pitch from Rotation.X and roll from Rotation.Z, all in
            // radians.
            Matrix rotation = Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z);
            Matrix scale = Matrix.CreateScale(Scale);
            Matrix translation = Matrix.CreateTranslation(Position);
            // XNA multiplies row vectors, so each vertex is rotated first, then scaled, then moved
            // to Position.
            Matrix worldMatrix = rotation * scale * translation;

            basicEffect.World = worldMatrix;
            basicEffect.View = camera.View;
            basicEffect.Projection = camera.Projection;

            basicEffect.CurrentTechnique.Passes[0].Apply();

            // Sampler state is set after the pass is applied, so it is not overridden by the
            // effect. It is built on the first draw (a bound state can't be changed) and is left
            // in place on the device for later draws.
            if (samplerState == null)
            {
                samplerState = new SamplerState();
                // A MaxAnisotropy of zero or less leaves the sampler's default filter in place.
                if (MaxAnisotropy > 0)
                {
                    samplerState.Filter = TextureFilter.Anisotropic;
                    samplerState.MaxAnisotropy = MaxAnisotropy;
                }

                if (wrapTexture)
                {
                    samplerState.AddressU = TextureAddressMode.Wrap;
                    samplerState.AddressV = TextureAddressMode.Wrap;
                }
                else
                {
                    samplerState.AddressU = TextureAddressMode.Clamp;
                    samplerState.AddressV = TextureAddressMode.Clamp;
                }
            }
            // Bound on every draw, not only when built, so any sampler another draw put on slot 0
            // is replaced before this quad is drawn.
            graphicsDevice.SamplerStates[0] = samplerState;

            // Draws straight from the in-memory arrays, with no vertex or index buffers: four
            // vertices and two triangles.
            graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, indexes, 0, 2, vertexDeclaration);
        }

        public void Dispose()
        {
            // The null and IsDisposed checks make repeated Dispose calls harmless; the sampler
            // state is not released here.
            if (vertexDeclaration != null && !vertexDeclaration.IsDisposed)
            {
                vertexDeclaration.Dispose();
                vertexDeclaration = null;
            }

            if (basicEffect != null && !basicEffect.IsDisposed)
            {
                basicEffect.Dispose();
                basicEffect = null;
            }
        }
    }
}
