/*
 * Content reader that builds a new InstancedModel from the stream and ignores any existing
 * instance.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
	public class InstancedModelReader : ContentTypeReader<InstancedModel>
	{
		protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
		{
			return new InstancedModel(input);
		}
	}
}
