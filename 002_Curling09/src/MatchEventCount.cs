/*
 * Counts match events by type in a serializable dictionary that uses this class as its key
 * comparer. Reading an unseen type gives 0, so += through the indexer works for new types. Add
 * merges another count into this one, and Clear zeroes every type while keeping it in the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dadooGames;
using System.Collections;

namespace Curling09
{
    [Serializable]
    public class MatchEventCount : IEqualityComparer<MatchEventType>
    {
        #region Fields

        public SerializableDictionary<MatchEventType, int> data;

        #endregion

        #region Properties

        /// <summary>
        /// Missing types read as 0, while setting stores the value and adds the key.
        /// </summary>
        public int this[MatchEventType type]
        {
            get
            {
                if (!data.ContainsKey(type))
                    return 0;
                else
                    return data[type];
            }
            set { data[type] = value; }
        }

        #endregion

        #region Constructors

        public MatchEventCount()
        {
            data = new SerializableDictionary<MatchEventType, int>(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds each of the other count's values to this one; for example {Hit:2} added to {Hit:1,
        /// Miss:3} gives {Hit:3, Miss:3}. A null argument changes nothing.
        /// </summary>
        public void Add(MatchEventCount count)
        {
            if (count != null)
            {
                foreach (MatchEventType type in count.data.Keys)
                    this[type] += count.data[type];
            }
        }

        public void Clear()
        {
            // The keys are copied to a list first, because writing to the dictionary while
            // enumerating its live Keys collection throws.
            foreach (MatchEventType type in data.Keys.ToList())
                data[type] = 0;
        }

        #endregion

        #region IEqualityComparer<MatchEventType> Members

        /// <summary>
        /// Plain value equality on the enum, used by the dictionary to compare keys.
        /// </summary>
        bool IEqualityComparer<MatchEventType>.Equals(MatchEventType x, MatchEventType y)
        {
            return x == y;
        }

        int IEqualityComparer<MatchEventType>.GetHashCode(MatchEventType obj)
        {
            return obj.GetHashCode();
        }

        #endregion
    }
}
