/*
 * Sky dome loaded from a content stream: the constructor reads a model and its texture. Draw sets
 * View, Projection and Texture on every effect of every mesh, then draws each mesh in turn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace Curling09
{
    public class Sky
    {
        Model skyModel;
        Texture skyTexture;

        internal Sky(ContentReader input)
        {
            // These reads must follow the order in which the content was written: the model first,
            // then the texture.
            skyModel = input.ReadObject<Model>();
            skyTexture = input.ReadObject<Texture>();
        }        

        public void Draw(Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in skyModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Each effect needs parameters named View, Projection and Texture. A missing
                    // name makes the indexer return null, so SetValue then fails.
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);
                    effect.Parameters["Texture"].SetValue(skyTexture);
                }
                // The device render state is put back after drawing, so the scene drawn next is
                // unaffected.
                GraphicsDevice device = skyTexture.GraphicsDevice;
                // Only sampler slot 0 is saved and put back, so other slots that the mesh changes
                // stay changed.
                BlendState blendState = device.BlendState;
                DepthStencilState depthStencilState = device.DepthStencilState;
                RasterizerState rasterizerState = device.RasterizerState;
                SamplerState samplerState = device.SamplerStates[0];
                mesh.Draw();
                device.BlendState = blendState;
                device.DepthStencilState = depthStencilState;
                device.RasterizerState = rasterizerState;
                device.SamplerStates[0] = samplerState;
            }
        }       
    }
}
