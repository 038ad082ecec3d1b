/*
 * Reads a team ID and its ranked wins, losses and ties as four consecutive 32-bit integers, in
 * that order.
 */
using Microsoft.Xna.Framework.Net;


namespace Curling09.Net
{
	public class TeamStatsPacketReader : PacketTypeReaderBase
	{
		/// <summary>
		/// Gets the data.
		/// </summary>
		public Packet Data { get; private set; }


		protected override void ReadInternal(PacketReader input)
		{
			Packet data = new Packet();
			data.TeamID = input.ReadInt32();
			data.RankedWins = input.ReadInt32();
			data.RankedLosses = input.ReadInt32();
			data.RankedTies = input.ReadInt32();
			// Each read replaces Data with a new value rather than merging it with the previous
			// packet.
			Data = data;
		}
		
		
		public struct Packet
		{
			public int TeamID;
			public int RankedWins;
			public int RankedLosses;
			public int RankedTies;
		}
	}
}
