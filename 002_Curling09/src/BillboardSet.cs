/*
 * Builds one static vertex buffer and one index buffer with a billboard for each input point, then
 * draws them all with a single indexed call through a caller-supplied effect. The constructor
 * stores the device and effect, binds the texture to the effect and fills the buffers once. Draw
 * then rebinds those buffers and sets the world, camera and rotation-axis parameters on every
 * frame. The point list is read only during construction, so changing it afterwards does not
 * change what is drawn.
 */
using System;
using System.Collections.Generic;
using dadooGames;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class BillboardSet
    {
        /// <summary>
        /// Normalized in Draw before it reaches the effect, so any non-zero length works; a zero
        /// vector would normalize to NaN components.
        /// </summary>
        Vector3 rotationAxis = Vector3.Up;

        public Vector3 RotationAxis
        {
            get { return rotationAxis; }
            set { rotationAxis = value; }
        }

        /// <summary>
        /// Applied as a translation to the whole set, so every point in the list is an offset from
        /// this position.
        /// </summary>
        Vector3 position = Vector3.Zero;

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        VertexDeclaration vertexDeclaration;

        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        Effect effect;
        GraphicsDevice graphicsDevice;

        /// <summary>
        /// Taken from the list count so that Draw knows how many vertices and triangles the buffers
        /// hold.
        /// </summary>
        int numBillboards;

        public BillboardSet(GraphicsDevice device, Effect billboardEffect,
            Texture2D billboardTexture, List<Vector3> list)
        {
            graphicsDevice = device;
            effect = billboardEffect;
            effect.Parameters["DiffuseTexture"].SetValue(billboardTexture);
            InitializeVertices(list);
        }

        /// <summary>
        /// Each point yields four vertices and six indices, so 3 points give 12 vertices and 18
        /// indices.
        /// </summary>
        void InitializeVertices(List<Vector3> list)
        {
            Random rand = new Random();

            numBillboards = list.Count;

            VertexPositionNormalTexture[] vertices =
                new VertexPositionNormalTexture[list.Count * 4];

            int[] indices = new int[list.Count * 6];

            // The corner templates are structs, so each store into the array below copies their
            // current values, and reusing them for every point is fine.
            VertexPositionNormalTexture topLeftVertex =
                new VertexPositionNormalTexture(Vector3.Zero, Vector3.One, Vector2.Zero);
            VertexPositionNormalTexture topRightVertex =
                new VertexPositionNormalTexture(Vector3.Zero, Vector3.One, new Vector2(1, 0));
            VertexPositionNormalTexture bottomRightVertex =
                new VertexPositionNormalTexture(Vector3.Zero, Vector3.One, Vector2.One);
            VertexPositionNormalTexture bottomLeftVertex =
                new VertexPositionNormalTexture(Vector3.Zero, Vector3.One, new Vector2(0, 1)); 

            int currentVertex = 0;
            int currentIndex = 0;
            foreach (Vector3 pos in list)
            {
                // All four corners share the point's position and differ only in texture
                // coordinate, (0,0), (1,0), (1,1) and (0,1), so the geometry alone has no area.
                topLeftVertex.Position = topRightVertex.Position = bottomRightVertex.Position = bottomLeftVertex.Position = pos;
                // One normal per billboard, shared by its four corners: X and Y are fixed at 70,
                // and Z is drawn from [0, 1) by a Random seeded from the clock on each
                // construction.
                Vector3 randomNormal = new Vector3(70, 70, (float)rand.NextDouble());
                topLeftVertex.Normal = topRightVertex.Normal = bottomRightVertex.Normal = bottomLeftVertex.Normal = randomNormal;
                vertices[currentVertex++] = topLeftVertex;
                vertices[currentVertex++] = topRightVertex;
                vertices[currentVertex++] = bottomRightVertex;
                vertices[currentVertex++] = bottomLeftVertex;

                // Two triangles cover the four corners just written. For the second point,
                // currentVertex is 8 here, which gives indices 4, 5, 6 and 4, 6, 7.
                indices[currentIndex++] = currentVertex - 4;
                indices[currentIndex++] = currentVertex - 3;
                indices[currentIndex++] = currentVertex - 2;

                indices[currentIndex++] = currentVertex - 4;
                indices[currentIndex++] = currentVertex - 2;
                indices[currentIndex++] = currentVertex - 1;

            }

            vertexBuffer = new VertexBuffer(graphicsDevice,
                typeof(VertexPositionNormalTexture), vertices.Length,
                BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices);

            // 32-bit indices, so vertex numbers are not capped at the 65,536 that a 16-bit index
            // can address.
            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits,
                indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);

            vertexDeclaration = VertexPositionNormalTexture.VertexDeclaration;

        }

        public void Draw(GameTime gameTime, ICameraService camera)
        {

            graphicsDevice.Indices = indexBuffer;
            graphicsDevice.SetVertexBuffer(vertexBuffer);

            effect.Parameters["World"].SetValue(Matrix.CreateTranslation(Position));
            effect.Parameters["Projection"].SetValue(camera.Projection);
            effect.Parameters["View"].SetValue(camera.View);
            effect.Parameters["EyePosition"].SetValue(camera.Position);
            effect.Parameters["RotationAxis"].SetValue(Vector3.Normalize(RotationAxis));

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Uses base vertex 0 and minimum index 0, numBillboards * 4 vertices and
                // numBillboards * 2 triangles from index 0, which matches the layout built in
                // InitializeVertices.
                graphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList, 0, 0, numBillboards * 4, 0, numBillboards * 2);
            }
            // Resets depth-stencil and blend state afterwards, so whatever the effect's passes set
            // does not carry into later draws.
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.BlendState = BlendState.Opaque;
        }
    }
}
