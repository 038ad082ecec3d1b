/*
 * One recorded point of a shot. It is filed in a table bucket by X and linked to its neighbouring
 * points by ID. Y is not serialized; the table sets it from the bucket row during navigation, or
 * from the query position in Query.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Curling09.Data;

namespace Curling09.AI
{
	public class ShotInfoEntry
	{
		public float X
		{
			get;
			set;
		}

		[ContentSerializerIgnore]
		public float Y
		{
			get;
			set;
		}

		[ContentSerializer(ElementName = "V")]
		public float LinearVelocity
		{
			get;
			set;
		}

		[ContentSerializer(ElementName = "S")]
		public int ShotInfoID
		{
			get;
			set;
		}

		[ContentSerializer(ElementName = "I")]
		public int ID
		{
			get;
			set;
		}

		[ContentSerializer(ElementName = "P")]
		public int PreviousID
		{
			get;
			set;
		}

		[ContentSerializer(ElementName = "N")]
		public int NextID
		{
			get;
			set;
		}
	}
}
