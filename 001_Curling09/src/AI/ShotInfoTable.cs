/*
 * Records shots as chains of points filed into a grid of buckets over the sheet, then answers
 * lookups for the points that fall in one bucket. A shot is recorded with BeginRecording, one
 * AddRecord per point, then EndRecording. Each point's ID indexes bucketIDs, which holds the row
 * and column of its bucket, so GetNext and GetPrevious can find linked points. AddRecord keeps
 * each bucket sorted by X. Query filters one bucket by velocity and spin into a pooled
 * ShotInfoResults and prepares it. The table is built either from dimensions and resolution
 * followed by Initialize, or read whole from content.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Curling09.Data;

namespace Curling09.AI
{
	//ShotInfoTable is serializable
	public class ShotInfoTable : IComparer<ShotInfoEntry>
	{
        /// <summary>
        /// Query hands out results from a ring of this many objects, so the sixth query clears and
        /// reuses the first query's results.
        /// </summary>
        const int RESULTS_POOL_SIZE = 5;

		#region Members, Fields, Properties

		/// <summary>
		/// Grid indexed [row][column]: row is floor(y / bucketHeight), column is floor(x /
		/// bucketWidth).
		/// </summary>
		[ContentSerializer(CollectionItemName = "I")]
		protected List<ShotInfoEntry>[][] table;
		/// <summary>
		/// One ShotInfo per recorded shot; an entry's ShotInfoID indexes this list.
		/// </summary>
		[ContentSerializer(CollectionItemName = "I")]
		protected List<ShotInfo> infoList;
		/// <summary>
		/// Index of the shot being recorded. It starts at -1, so the first BeginRecording gives
		/// shot 0.
		/// </summary>
		[ContentSerializer]
		protected int currentInfoIndex;
		/// <summary>
		/// Row and column of every entry, indexed by entry ID. IDs are handed out in add order, so
		/// an ID equals its position in this list.
		/// </summary>
		[ContentSerializer(CollectionItemName = "I")]
		protected List<Pair<int, int>> bucketIDs;

		/// <summary>
		/// Enforces the Begin, Add, End order; it is not serialized.
		/// </summary>
		bool isRecording;

		/// <summary>
		/// ID of the last point added to the current shot. It is -1 at the start of a shot, so the
		/// shot's first point has no previous link.
		/// </summary>
		[ContentSerializer]
		protected int previousEntryID;

		[ContentSerializer]
		protected internal int resolutionWidth;
		[ContentSerializer]
		protected int resolutionHeight;
		/// <summary>
		/// Size of one bucket. For example, a width of 4 over 8 columns gives 0.5.
		/// </summary>
		[ContentSerializer]
		protected float bucketWidth;
		[ContentSerializer]
		protected float bucketHeight;

		/// <summary>
		/// Set by Initialize or by the content constructor, so a later Initialize does not wipe
		/// existing data.
		/// </summary>
		bool hasInitialized;

		[ContentSerializerIgnore]
		public float HeightInterval
		{
			get
			{
				return bucketHeight;
			}
		}

		/// <summary>
		/// Built on first use by ResultsInstance.
		/// </summary>
		ShotInfoResults[] resultsPool;
		int resultsPoolIndex;

		#endregion


		#region I/O
		/// <summary>
		/// Leaves the resolution and bucket sizes at zero.
		/// </summary>
		public ShotInfoTable()
		{

		}

		/// <summary>
		/// Only sets the grid sizes; Initialize must run before recording. Example: dimensions (4,
		/// 40) at resolution (8, 80) give buckets 0.5 wide and 0.5 high.
		/// </summary>
		public ShotInfoTable(Vector2 dimensions, Point resolution)
		{
			this.resolutionWidth = resolution.X;
			this.resolutionHeight = resolution.Y;
			this.bucketWidth = dimensions.X / resolutionWidth;
			this.bucketHeight = dimensions.Y / resolutionHeight;
		}

		/// <summary>
		/// Each row of buckets is read as one object. The table is then marked initialized so
		/// Initialize leaves the loaded data alone.
		/// </summary>
		internal ShotInfoTable(ContentReader input)
		{
			resolutionWidth = input.ReadInt32();
			resolutionHeight = input.ReadInt32();
			bucketWidth = input.ReadSingle();
			bucketHeight = input.ReadSingle();
			currentInfoIndex = input.ReadInt32();
			previousEntryID = input.ReadInt32();
			infoList = input.ReadObject<List<ShotInfo>>();
			bucketIDs = input.ReadObject<List<Pair<int, int>>>();

			table = new List<ShotInfoEntry>[resolutionHeight][];
			for(int y = 0; y < resolutionHeight; y++)
			{
				table[y] = input.ReadObject<List<ShotInfoEntry>[]>();
			}

			hasInitialized = true;
		}

		/// <summary>
		/// Creates empty buckets, an empty shot list and an empty ID list. It does nothing on a
		/// second call or after loading.
		/// </summary>
		public void Initialize()
		{
			if(!hasInitialized)
			{
				table = new List<ShotInfoEntry>[resolutionHeight][];
				for(int y = 0; y < resolutionHeight; y++)
				{
					table[y] = new List<ShotInfoEntry>[resolutionWidth];
					for(int x = 0; x < resolutionWidth; x++)
					{
						table[y][x] = new List<ShotInfoEntry>();
					}
				}

				infoList = new List<ShotInfo>();
				currentInfoIndex = -1;

				bucketIDs = new List<Pair<int, int>>();

				hasInitialized = true;
			}
		}

		#endregion


		#region Recording

		/// <summary>
		/// Throws if a recording is already open. Resetting previousEntryID starts a new chain for
		/// this shot.
		/// </summary>
		public void BeginRecording(ShotInfo newShot)
		{
			if(isRecording)
			{
				throw new InvalidOperationException("Already recording");
			}
			isRecording = true;

			currentInfoIndex++;
			infoList.Add(newShot);

			previousEntryID = -1;
		}

		/// <summary>
		/// No bounds check is done here, so a point outside the sheet makes the bucket lookup
		/// throw. Each point is linked to the shot's previous point both ways, so the shot's last
		/// point is the one whose NextID stays -1.
		/// </summary>
		public void AddRecord(float x, float y, float linearVelocity)
		{
			if(!isRecording)
			{
				throw new InvalidOperationException("Not recording");
			}

			ShotInfoEntry entry = new ShotInfoEntry();
			// The ID equals the list count before the add at the end of this method, so
			// bucketIDs[ID] will describe this entry.
			entry.ID = bucketIDs.Count;
			entry.X = x;
			entry.LinearVelocity = linearVelocity;
			entry.PreviousID = previousEntryID;
			entry.NextID = -1;
			entry.ShotInfoID = currentInfoIndex;

			// GetPrevious reads only PreviousID, the shot's last point so far, so this links that
			// point forward to the new one.
			ShotInfoEntry previous = GetPrevious(entry);
			if(previous != null)
			{
				previous.NextID = entry.ID;
			}

			previousEntryID = entry.ID;

			// Example: x = 1.2 with bucketWidth 0.5 gives column 2.
			int indexX = (int)Math.Floor(x / bucketWidth);
			int indexY = (int)Math.Floor(y / bucketHeight);
			
			List<ShotInfoEntry> bucket = table[indexY][indexX];
			bucket.Add(entry);

			// Sorting by X after every add keeps the bucket ordered for the Second sequence walk.
			if(bucket.Count > 1)
			{
                bucket.Sort(this);
			}

			// Added last so that it lands at index entry.ID.
			bucketIDs.Add(new Pair<int, int>(indexY, indexX));
		}

		public void EndRecording()
		{
			if(!isRecording)
			{
				throw new InvalidOperationException("Not recording");
			}
			isRecording = false;
		}

		#endregion

		#region Shot Info Entry Navigation

		/// <summary>
		/// Throws if ShotInfoID is outside infoList.
		/// </summary>
		internal ShotInfo GetShotInfo(ShotInfoEntry entry)
		{
			return infoList[entry.ShotInfoID];
		}

		/// <summary>
		/// Follows NextID to the shot's last point, or returns the entry itself if it has no next
		/// point. Each step rewrites Y on the entries it visits.
		/// </summary>
		internal ShotInfoEntry GetLast(ShotInfoEntry entry)
		{
			ShotInfoEntry current = entry;

			if(current.NextID >= 0)
			{
				ShotInfoEntry next;
				while((next = GetNext(current)) != null)
				{
					current = next;
				}
			}

			return current;
		}

		/// <summary>
		/// Mirror of GetLast: follows PreviousID back to the shot's first point.
		/// </summary>
		internal ShotInfoEntry GetFirst(ShotInfoEntry entry)
		{
			ShotInfoEntry current = entry;

			if(current.PreviousID >= 0)
			{
				ShotInfoEntry previous;
				while((previous = GetPrevious(current)) != null)
				{
					current = previous;
				}
			}

			return current;
		}

		/// <summary>
		/// Looks up the next point's bucket through bucketIDs and scans it for the ID. Returns null
		/// when NextID is negative or no entry in the bucket has that ID.
		/// </summary>
		internal ShotInfoEntry GetNext(ShotInfoEntry entry)
		{
			ShotInfoEntry next = null;

			if(entry.NextID >= 0)
			{
				Pair<int, int> ids = bucketIDs[entry.NextID];
				List<ShotInfoEntry> bucket = table[ids.First][ids.Second];

				for(int i = 0; i < bucket.Count; i++)
				{
					if(bucket[i].ID == entry.NextID)
					{
						next = bucket[i];
						// Y is not stored, so it is rebuilt from the row's lower edge. Example:
						// row 3 with bucketHeight 0.5 gives 1.5.
						next.Y = ids.First * bucketHeight;
						break;
					}
				}
			}

			return next;
		}

		/// <summary>
		/// Same lookup as GetNext, but along PreviousID, with the same Y rewrite.
		/// </summary>
		internal ShotInfoEntry GetPrevious(ShotInfoEntry entry)
		{
			ShotInfoEntry previous = null;

			if(entry.PreviousID >= 0)
			{
				Pair<int, int> ids = bucketIDs[entry.PreviousID];
				List<ShotInfoEntry> bucket = table[ids.First][ids.Second];

				for(int i = 0; i < bucket.Count; i++)
				{
					if(bucket[i].ID == entry.PreviousID)
					{
						previous = bucket[i];
						previous.Y = ids.First * bucketHeight;
						break;
					}
				}
			}

			return previous;
		}

		#endregion

		#region Queries

		/// <summary>
		/// Returns null if the position lies off the grid or its bucket is empty. Otherwise it
		/// returns pooled results holding the matching entries, already prepared. The entries are
		/// the table's own objects, so their Y is overwritten here.
		/// </summary>
		public ShotInfoResults Query(Vector2 position, Range<float> velocityRange, RangePreference rangePreference, PathType pathType, RotationDirection rotation, SequencePreference sequencePreference )
		{
			int x = (int)Math.Floor(position.X / bucketWidth);
			int y = (int)Math.Floor(position.Y / bucketHeight);

			if(x < 0 || x >= this.resolutionWidth || y < 0 || y >= this.resolutionHeight)
			{
				return null; //out of range
			}

            List<ShotInfoEntry> bucket = this.table[y][x];

            if(bucket.Count == 0)
            {
                return null; //no matches
            }

			// Taking the next pool slot clears results that were handed out five queries earlier.
			ShotInfoResults results = ResultsInstance;
            results.Clear();
			results.Range = velocityRange;
			results.PathType = pathType;
			results.RangePreference = rangePreference;
			results.SequencePreference = sequencePreference;
			results.TargetPosition = position;

			for(int i = 0; i < bucket.Count; i++)
			{
				ShotInfoEntry entry = bucket[i];

				// The lower bound is inclusive and the upper bound exclusive, so a velocity equal
				// to Max does not match; Strong has no upper bound.
				if(entry.LinearVelocity >= velocityRange.Min &&
					(entry.LinearVelocity < velocityRange.Max || rangePreference == RangePreference.Strong))
				{
					//correct y value
					entry.Y = position.Y;

					// Clockwise needs negative rotational force and CounterClockwise needs
					// positive force; a shot with zero spin matches neither.
					if(rotation == RotationDirection.Either)
					{						
						results.Matches.Add(entry);
					}
					else
					{
						float rotationalForce = GetShotInfo(entry).RotationalForce;

						if(	( rotation == RotationDirection.Clockwise && rotationalForce < 0.0f ) ||
							( rotation == RotationDirection.CounterClockwise && rotationalForce > 0.0f))
						{						
							results.Matches.Add(entry);
						}
					}
				}
			}

			// Orders the matches and lets Next run.
			results.Prepare();

			return results;
		}
		#endregion

		#region IComparer<ShotInfoEntry> Members

		/// <summary>
		/// Orders entries by X, for the bucket sort in AddRecord.
		/// </summary>
		int IComparer<ShotInfoEntry>.Compare(ShotInfoEntry x, ShotInfoEntry y)
		{
			return x.X.CompareTo(y.X);
		}

		#endregion

        #region Results Pool

        /// <summary>
        /// Each get returns the next slot and wraps after the last one, so results objects are
        /// reused instead of allocated.
        /// </summary>
        ShotInfoResults ResultsInstance
        {
            get
            {
                if(this.resultsPool == null)
                {
                    this.InitializeResultsPool();
                }
                int currentIndex = this.resultsPoolIndex;
                this.resultsPoolIndex = (this.resultsPoolIndex + 1) % this.resultsPool.Length;

                return resultsPool[currentIndex];   
            }
        }

        /// <summary>
        /// Every results object keeps this table for path navigation.
        /// </summary>
        private void InitializeResultsPool()
        {
            this.resultsPool = new ShotInfoResults[RESULTS_POOL_SIZE];
            for(int i = 0; i < resultsPool.Length; i++)
            {
                this.resultsPool[i] = new ShotInfoResults(this);
            }
        }

        #endregion


    }

}
