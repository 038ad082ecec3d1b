using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Curling09;

namespace CurlingGameCommon.Common
{
    /// <summary>
    /// Content reader for loading an InstancedStoneModel in the XNA Framework Content Pipeline.
    /// </summary>
    public class InstancedStoneModelReader : ContentTypeReader<InstancedStoneModel>
    {
        /// <summary>
        /// Builds a new model from the stream each time, ignoring any existing instance.
        /// </summary>
        protected override InstancedStoneModel Read(ContentReader input, InstancedStoneModel existingInstance)
        {
            return new InstancedStoneModel(input);
        }
    }
}
