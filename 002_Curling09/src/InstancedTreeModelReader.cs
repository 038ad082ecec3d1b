/*
 * Content reader that builds a new InstancedTreeModel from the stream and ignores any existing
 * instance.
 */
using Microsoft.Xna.Framework.Content;

namespace Curling09
{
	public class InstancedTreeModelReader : ContentTypeReader<InstancedTreeModel>
	{
		protected override InstancedTreeModel Read(ContentReader input, InstancedTreeModel existingInstance)
		{
			return new InstancedTreeModel(input);
		}
	}
}
