using System;
using System.Collections.Generic;
using System.IO;
using Curling09.AI;
using Curling09.Data;
using Microsoft.Xna.Framework;

namespace Curling09.Tools
{
    /// <summary>
    /// A shot table over the play area, in buckets of about the given size, that writes itself as
    /// the XNB file ShotInfoTableReader reads.
    /// </summary>
    class RecordedShotInfoTable : ShotInfoTable
    {
        /// <summary>
        /// The readers the file names, in the order of their indices (1-based in the file): the
        /// table, its list of shots, the list of bucket ids (pairs of Int32), the rows of buckets
        /// and their entries.
        /// </summary>
        static readonly string[] READERS =
        {
            "Curling09.AI.ShotInfoTableReader, Curling09",
            "Microsoft.Xna.Framework.Content.ListReader`1[[Curling09.Data.ShotInfo, Curling09]]",
            "Curling09.Data.ShotInfoReader, Curling09",
            "Microsoft.Xna.Framework.Content.ListReader`1[[Curling09.Pair`2[[System.Int32, mscorlib],[System.Int32, mscorlib]], Curling09]]",
            "Curling09.PairReader`2[[System.Int32, mscorlib],[System.Int32, mscorlib]], Curling09",
            "Microsoft.Xna.Framework.Content.Int32Reader",
            "Microsoft.Xna.Framework.Content.ArrayReader`1[[System.Collections.Generic.List`1[[Curling09.AI.ShotInfoEntry, Curling09]], mscorlib]]",
            "Microsoft.Xna.Framework.Content.ListReader`1[[Curling09.AI.ShotInfoEntry, Curling09]]",
            "Curling09.AI.ShotInfoEntryReader, Curling09"
        };

        public RecordedShotInfoTable(RectangularArea playArea, float bucketSize)
            : base(new Vector2(playArea.Width, playArea.Height),
                new Point((int)(playArea.Width / bucketSize), (int)(playArea.Height / bucketSize)))
        {
            Initialize();
        }

        /// <summary>
        /// The bucket that AddRecord puts a point of the table's coordinates in; false when the
        /// point lies outside the table.
        /// </summary>
        public bool TryGetBucket(Vector2 position, out Point bucket)
        {
            bucket = new Point((int)Math.Floor(position.X / bucketWidth), (int)Math.Floor(position.Y / bucketHeight));
            return bucket.X >= 0 && bucket.X < resolutionWidth && bucket.Y >= 0 && bucket.Y < resolutionHeight;
        }

        /// <summary>
        /// Writes the table uncompressed for DesktopGL, its fields in the order the reading
        /// constructor of ShotInfoTable takes them.
        /// </summary>
        public void Write(string path)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
                // The file's size, known once it is written.
                writer.Write(0);
                writer.Write7BitEncodedInt(READERS.Length);
                foreach (string reader in READERS)
                {
                    writer.Write(reader);
                    writer.Write(0);
                }
                // No shared resources, then the table itself.
                writer.Write7BitEncodedInt(0);
                writer.Write7BitEncodedInt(1);

                writer.Write(resolutionWidth);
                writer.Write(resolutionHeight);
                writer.Write(bucketWidth);
                writer.Write(bucketHeight);
                writer.Write(currentInfoIndex);
                writer.Write(previousEntryID);

                // Shots and bucket ids are structs, written in place; each Int32 of a pair is an
                // object of its own.
                writer.Write7BitEncodedInt(2);
                writer.Write(infoList.Count);
                foreach (ShotInfo info in infoList)
                {
                    writer.Write(info.Angle);
                    writer.Write(info.Lefthanded);
                    writer.Write(info.LinearForce);
                    writer.Write(info.RotationalForce);
                }
                writer.Write7BitEncodedInt(4);
                writer.Write(bucketIDs.Count);
                foreach (Pair<int, int> ids in bucketIDs)
                {
                    writer.Write7BitEncodedInt(6);
                    writer.Write(ids.First);
                    writer.Write7BitEncodedInt(6);
                    writer.Write(ids.Second);
                }

                foreach (List<ShotInfoEntry>[] row in table)
                {
                    writer.Write7BitEncodedInt(7);
                    writer.Write((uint)row.Length);
                    foreach (List<ShotInfoEntry> bucket in row)
                    {
                        writer.Write7BitEncodedInt(8);
                        writer.Write(bucket.Count);
                        foreach (ShotInfoEntry entry in bucket)
                        {
                            writer.Write7BitEncodedInt(9);
                            writer.Write(entry.ID);
                            writer.Write(entry.LinearVelocity);
                            writer.Write(entry.NextID);
                            writer.Write(entry.PreviousID);
                            writer.Write(entry.ShotInfoID);
                            writer.Write(entry.X);
                        }
                    }
                }

                writer.Seek(6, SeekOrigin.Begin);
                writer.Write((int)writer.BaseStream.Length);
            }
        }
    }
}
