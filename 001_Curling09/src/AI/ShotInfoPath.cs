using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Curling09.Data;

namespace Curling09.AI
{
	public class ShotInfoPath
	{
        private const int POOL_SIZE = 10;

        static int poolIndex;
        static ShotInfoPath[] pool;

		public ShotInfo ShotInfo
		{
			get;
			set;
		}

		public PathType PathType
		{
			get;
			set;
		}		

		public List<Vector2> Path
		{
			get;
			private set;
		}

        /// <summary>
        /// The internal constructor keeps instances limited to the static pool.
        /// </summary>
        internal ShotInfoPath()
        {
            Path = new List<Vector2>();
        }

        /// <summary>
        /// Hands out the pool entries round-robin, so an eleventh request returns the same object
        /// as the first.
        /// </summary>
        public static ShotInfoPath ExistingInstance
        {
            get
            {
                int currentIndex = poolIndex;
                poolIndex = (poolIndex + 1) % pool.Length;

                return pool[currentIndex];   
            }
        }

        static ShotInfoPath()
        {
            pool = new ShotInfoPath[POOL_SIZE];
            for (int i = 0; i < pool.Length; i++)
            {
                pool[i] = new ShotInfoPath();
            }
        }		
	}

	public enum PathType
	{
		None,
		Backwards,
		Forwards,
		All,
		/// <summary>
		/// The path the stone swung along to reach the matched point: the same walk as
		/// Backwards, the order the cover test reads.
		/// </summary>
		Swung = Backwards
	}    
}
