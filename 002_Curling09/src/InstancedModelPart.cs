using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;

namespace Curling09
{
    /// <summary>
    /// One part of an InstancedModel: an indexed triangle list with its own effect, drawn once per
    /// instance transform.
    /// </summary>
    public class InstancedModelPart
    {
        GraphicsDevice graphicsDevice;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        Effect effect;

        /// <summary>
        /// Reads the part as the content stores it: a vertex buffer, an index buffer (a triangle
        /// list) and the effect, each through ReadObject.
        /// </summary>
        internal InstancedModelPart(ContentReader input, GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;

            vertexBuffer = input.ReadObject<VertexBuffer>();
            indexBuffer = input.ReadObject<IndexBuffer>();
            effect = input.ReadObject<Effect>();
        }

        /// <summary>
        /// Selects the effect technique named after the instancing technique.
        /// </summary>
        public void Initialize(InstancingTechnique technique)
        {
            effect.CurrentTechnique = effect.Techniques[technique.ToString()];
        }

        /// <summary>
        /// Draws the part once per transform, with the camera's view and projection and the
        /// lighting model's lights.
        /// </summary>
        public void Draw(InstancingTechnique technique, Matrix[] transforms, ICameraService camera, LightingModel lighting)
        {
            effect.Parameters["View"].SetValue(camera.View);
            effect.Parameters["Projection"].SetValue(camera.Projection);
            lighting.Apply(effect);

            graphicsDevice.SetVertexBuffer(vertexBuffer);
            graphicsDevice.Indices = indexBuffer;

            foreach (Matrix transform in transforms)
            {
                effect.Parameters["World"].SetValue(transform);

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indexBuffer.IndexCount / 3);
                }
            }
        }
    }
}
