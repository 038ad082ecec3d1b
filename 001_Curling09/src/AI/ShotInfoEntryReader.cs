/*
 * Rebuilds a ShotInfoEntry from compiled content. Y is left at zero until the table sets it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Curling09.Data;

namespace Curling09.AI
{
	public class ShotInfoEntryReader : ContentTypeReader<ShotInfoEntry>
	{
		protected override ShotInfoEntry Read(ContentReader input, ShotInfoEntry existingInstance)
		{
			ShotInfoEntry entry = new ShotInfoEntry();

			// The fields are read in a fixed order: ID, velocity, next ID, previous ID, shot ID,
			// X. That order must match how they were written.
			entry.ID = input.ReadInt32();
			entry.LinearVelocity = input.ReadSingle();
			entry.NextID = input.ReadInt32();
			entry.PreviousID = input.ReadInt32();
			entry.ShotInfoID = input.ReadInt32();
			entry.X = input.ReadSingle();

			return entry;
		}
	}
}
