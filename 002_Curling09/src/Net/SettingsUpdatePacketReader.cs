/*
 * Reads a count followed by that many setting/value integer pairs and appends each pair to Data.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;


namespace Curling09.Net
{
	public class SettingsUpdatePacketReader : PacketTypeReaderBase
	{
		#region Properties
		
		public List<Packet> Data { get; private set; }
		
		#endregion

		public SettingsUpdatePacketReader()
			: base()
		{
			Data = new List<Packet>();
		}


		/// <summary>
		/// ReadInternal only appends, so earlier pairs stay in Data until this runs.
		/// </summary>
		protected override void Clear()
		{
			Data.Clear();
		}


		protected override void ReadInternal(PacketReader input)
		{
			int count = input.ReadInt32();
			Packet p;

			// A count of zero or less reads no pairs and leaves Data unchanged.
			for (int i = 0; i < count; i++)
			{
				p = new Packet();
				p.Setting = input.ReadInt32();
				p.Value = input.ReadInt32();
				Data.Add(p);
			}
		}

		public struct Packet
		{
			public int Setting;
			public int Value;
		}
	}
}
