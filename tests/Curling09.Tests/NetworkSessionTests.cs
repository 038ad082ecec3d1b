using System;
using Curling09.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Curling09.Tests
{
    public class NetworkSessionTests
    {
        // A System Link session hosted here, and a second session that found and joined it, each with
        // the packet writer and reader that MatchManagerBase.InitializeNetworking sets up.
        sealed class JoinedSessions : IDisposable
        {
            public readonly NetworkSession Host, Client;
            public readonly NetworkWriter HostWriter;
            public readonly NetworkReader HostReader, ClientReader;

            public JoinedSessions()
            {
                Guide.ShowSignIn(1, false);
                SignedInGamer[] gamers = { Gamer.SignedInGamers[PlayerIndex.One] };
                NetworkSessionProperties properties = new NetworkSessionProperties();
                properties[0] = 2;

                Host = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink, gamers, 4, 0, properties, null, null));
                AvailableNetworkSessionCollection found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, gamers, properties, null, null));
                Client = NetworkSession.EndJoin(NetworkSession.BeginJoin(found[0], null, null));
                found.Dispose();

                HostWriter = new NetworkWriter(Host) { IgnoreLocal = true };
                HostReader = new NetworkReader(Host) { IgnoreLocal = true };
                ClientReader = new NetworkReader(Client) { IgnoreLocal = true };
                Host.Update();
                Client.Update();
            }

            public void Dispose()
            {
                Client.Dispose();
                Host.Dispose();
            }
        }

        [Fact]
        public void ShotCompleteFromHostIsReadByJoinedSessionOnly()
        {
            using (JoinedSessions sessions = new JoinedSessions())
            {
                ShotCompletePacketReader clientShots = new ShotCompletePacketReader();
                ShotCompletePacketReader hostShots = new ShotCompletePacketReader();
                sessions.ClientReader.Add(PacketType.ShotComplete, clientShots.Read);
                sessions.HostReader.Add(PacketType.ShotComplete, hostShots.Read);

                // The layout MatchManagerBase sends when a shot comes to rest.
                PacketWriter output = sessions.HostWriter.Output;
                output.Write((byte)PacketType.ShotComplete);
                output.Write(1);
                output.Write(7);
                output.Write(new Vector2(1.5f, -20.25f));
                output.Write(0.75f);
                sessions.HostWriter.Write(SendDataOptions.Reliable);
                Assert.Equal(0, output.Length);

                sessions.Host.Update();
                sessions.Client.Update();
                sessions.HostReader.Read();
                sessions.ClientReader.Read();

                Assert.False(hostShots.HasData);
                Assert.True(clientShots.HasData);
                ShotCompletePacketReader.Packet stone = Assert.Single(clientShots.Data);
                Assert.Equal(7, stone.Sequence);
                Assert.Equal(new Vector2(1.5f, -20.25f), stone.Position);
                Assert.Equal(0.75f, stone.Rotation);
                Assert.Equal(sessions.Host.LocalGamers[0].Id, clientShots.Sender.Id);
            }
        }

        [Fact]
        public void PacketsToTheJoiningGamerArriveInOrder()
        {
            using (JoinedSessions sessions = new JoinedSessions())
            {
                SyncPacketReader sync = new SyncPacketReader();
                TeamStatsPacketReader stats = new TeamStatsPacketReader();
                int syncWhenStatsRead = 0;
                stats.DataAvailable += (s, e) => syncWhenStatsRead = sync.Data;
                sessions.ClientReader.Add(PacketType.Sync, sync.Read);
                sessions.ClientReader.Add(PacketType.TeamStats, stats.Read);

                // As the host greets a gamer that joined: the sync id first, to that gamer alone.
                NetworkGamer joined = sessions.Host.RemoteGamers[0];
                PacketWriter output = sessions.HostWriter.Output;
                output.Write((byte)PacketType.Sync);
                output.Write(4242);
                sessions.HostWriter.Write(joined, SendDataOptions.ReliableInOrder);
                output.Write((byte)PacketType.TeamStats);
                output.Write((int)joined.Id);
                output.Write(3);
                output.Write(1);
                output.Write(0);
                sessions.HostWriter.Write(joined, SendDataOptions.ReliableInOrder);

                sessions.Client.Update();
                sessions.ClientReader.Read();

                Assert.Equal(4242, syncWhenStatsRead);
                Assert.Equal(sessions.Client.LocalGamers[0].Id, stats.Data.TeamID);
                Assert.Equal(3, stats.Data.RankedWins);
                Assert.Equal(1, stats.Data.RankedLosses);
            }
        }
    }
}
