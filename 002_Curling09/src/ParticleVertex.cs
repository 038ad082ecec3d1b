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

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3,
                              VertexElementMethod.Default,
                              VertexElementUsage.Position, 0),

            new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector3,
                              VertexElementMethod.Default,
                              VertexElementUsage.Normal, 0),

            new VertexElement(0, sizeof(float) * 6, VertexElementFormat.Color,
                              VertexElementMethod.Default,
                              VertexElementUsage.Color, 0),

            new VertexElement(0, sizeof(float) * 7, VertexElementFormat.Single,
                              VertexElementMethod.Default,
                              VertexElementUsage.TextureCoordinate, 0),
        };

        public const int SizeInBytes = sizeof(float) * 8;
    }
}
