using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;

namespace Curling09
{
    /// <summary>
    /// A tree model placed at every transform stored with it in the content.
    /// </summary>
    public class InstancedTreeModel
    {
        Model model;
        Matrix[] instanceTransforms;
        Matrix[] boneTransforms;

        /// <summary>
        /// When set, each effect draws only the first pass of its technique (the reflection pass
        /// uses this).
        /// </summary>
        public bool FirstPassOnly { get; set; }

        /// <summary>
        /// Reads the model, then its instance transforms (a List of Matrix).
        /// </summary>
        internal InstancedTreeModel(ContentReader input)
        {
            model = input.ReadObject<Model>();
            instanceTransforms = input.ReadObject<List<Matrix>>().ToArray();

            boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
        }

        /// <summary>
        /// Draws the model once per instance transform. The mesh effects are looked up here, since
        /// the content reader fills them in only after the constructor.
        /// </summary>
        public void DrawInstances(ICameraService camera, LightingModel lighting)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Effect effect = part.Effect;
                    GraphicsDevice device = effect.GraphicsDevice;
                    effect.Parameters["View"].SetValue(camera.View);
                    effect.Parameters["Projection"].SetValue(camera.Projection);
                    lighting.Apply(effect);

                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;
                    int passCount = FirstPassOnly ? 1 : effect.CurrentTechnique.Passes.Count;

                    foreach (Matrix transform in instanceTransforms)
                    {
                        effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index] * transform);

                        for (int i = 0; i < passCount; i++)
                        {
                            effect.CurrentTechnique.Passes[i].Apply();
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
                        }
                    }
                }
            }
        }
    }
}
