/*
 * Vertex layout for particles, where VertexElements gives byte offsets that must track the field
 * order and sizes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Curling09
{
    struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        /// <summary>
        /// The offsets are: position at 0, velocity at 12 as Normal, the packed four-byte color at
        /// 24, and time at 28 as TextureCoordinate.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, VertexElementFormat.Vector3,
                              VertexElementUsage.Position, 0),

            new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3,
                              VertexElementUsage.Normal, 0),

            new VertexElement(sizeof(float) * 6, VertexElementFormat.Color,
                              VertexElementUsage.Color, 0),

            new VertexElement(sizeof(float) * 7, VertexElementFormat.Single,
                              VertexElementUsage.TextureCoordinate, 0),
        };

        /// <summary>
        /// Eight four-byte slots: two Vector3s take six, the Color takes one and the float takes
        /// one, for 32 bytes.
        /// </summary>
        public const int SizeInBytes = sizeof(float) * 8;
    }
}
