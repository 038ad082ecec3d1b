using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;

namespace Curling09
{
    /// <summary>
    /// The stone model, drawn once per stone with that stone's transform and colour.
    /// </summary>
    public class InstancedStoneModel
    {
        Model model;
        Matrix[] boneTransforms;
        Material material = new Material();

        /// <summary>
        /// Reads the stone's model; the transforms and colours come with each draw.
        /// </summary>
        internal InstancedStoneModel(ContentReader input)
        {
            model = input.ReadObject<Model>();

            boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
        }

        /// <summary>
        /// Draws one stone per transform, each in the diffuse colour at the same index.
        /// </summary>
        public void DrawInstances(Matrix[] transforms, Vector3[] colors, ICameraService camera, LightingModel lighting)
        {
            for (int i = 0; i < transforms.Length; i++)
            {
                material.DiffuseColor = new Color(colors[i]);

                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index] * transforms[i]);
                        effect.Parameters["View"].SetValue(camera.View);
                        effect.Parameters["Projection"].SetValue(camera.Projection);
                        lighting.Apply(effect);
                        material.Apply(effect);
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
