/*
 * Content reader that passes the stream to the table's reading constructor, which reads every
 * field itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Curling09.Data;

namespace Curling09.AI
{
	public class ShotInfoTableReader : ContentTypeReader<ShotInfoTable>
	{
		protected override ShotInfoTable Read(ContentReader input, ShotInfoTable existingInstance)
		{
			return new ShotInfoTable(input);
		}
	}
}
