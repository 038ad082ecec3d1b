/*
 * Packs one trail particle vertex into 20 bytes: a position, a start time and a left-side flag,
 * stored as a float so the GPU can read it.
 */
namespace Curling09 {
    using dadooGames;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Custom vertex structure for drawing point sprite particles.
    /// </summary>
    public struct TrailParticleVertex {
        /// <summary>
        /// 12 bytes for the Vector3 plus 4 for StartTime plus 4 for left; it must match the offsets
        /// in VertexElements.
        /// </summary>
        public const int SizeInBytes = 20;

        public Vector3 Position;

        public float StartTime;

        /// <summary>
        /// 1 or 0 rather than a bool so it fits a Single vertex element; Left reads any nonzero
        /// value as true.
        /// </summary>
        private float left;

        public bool Left {
            get {
                return !(this.left == 0f);
            }
            set {
                this.left = value ? 1f : 0f;
            }
        }

        public TrailParticleVertex(Vector3 position, bool isLeft) {
            this.Position = position;
            this.left = isLeft ? 1f : 0f;
            // Every vertex starts with StartTime 0.
            this.StartTime = 0f;
        }

        /// <summary>
        /// Offsets 0, 12 and 16 follow the field order Position, StartTime, left, with StartTime
        /// and left as texture coordinates 0 and 1. Reordering the fields breaks this mapping.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[] {
            new VertexElement(0, VertexElementFormat.Vector3,
                VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Single,
                VertexElementUsage.TextureCoordinate,
                0),
            new VertexElement(16, VertexElementFormat.Single,
                VertexElementUsage.TextureCoordinate,
                1)
        };
    }
}
