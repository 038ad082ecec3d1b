/*
 * Settings a recorded shot was thrown with. The table keeps one per shot and links entries to it
 * by index. Query reads RotationalForce to filter by spin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Curling09.AI;

namespace Curling09.Data
{
	public struct ShotInfo
	{
		//IMPORTANT: update the compiler and reader if these members change.

		bool lefthanded;
		float rotationalForce;
		float angle;
		float linearForce;

		/// <summary>
		/// Left out of intermediate serialization, but ShotInfoReader still reads it.
		/// </summary>
		[ContentSerializerIgnore]
		public bool Lefthanded
		{
			get
			{
				return this.lefthanded;
			}
			set
			{
				this.lefthanded = value;
			}
		}

		[ContentSerializer(ElementName = "R")]
		public float RotationalForce
		{
			get
			{
				return this.rotationalForce;
			}
			set
			{
				this.rotationalForce = value;
			}
		}

		[ContentSerializer(ElementName = "A")]
		public float Angle
		{
			get
			{
				return this.angle;
			}
			set
			{
				// Clamps to the range -π/4 to π/4, so 1.0 is stored as about 0.785.
				this.angle = MathHelper.Clamp(value, -MathHelper.PiOver4, MathHelper.PiOver4);
			}
		}

		[ContentSerializer(ElementName = "L")]
		public float LinearForce
		{
			get
			{
                return this.linearForce;
            }
            set
            {
                // Stores the magnitude only: -3 becomes 3.
                this.linearForce = Math.Abs(value);
            }
		}
	}
}
