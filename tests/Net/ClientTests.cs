/*
 * Tests the generated SpacetimeDB client bindings without a real database. Row types are encoded
 * and decoded with BSATN, and a DbConnection is driven against a LoopbackServer where the test
 * writes each server message by hand. Connect performs the handshake every connection test needs:
 * it expects the client's Hello first and answers with a fixed identity and token. Rows encodes
 * typed rows into a TableUpdate for the subscription and transaction messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpacetimeDB;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;
using SpacetimeDB.Types;
using Xunit;

namespace FishOrDie.Tests.Net
{
    public class ClientTests
    {
        /// <summary>
        /// A fixed identity made of the bytes 1 to 32, so the OnConnect check in Connect can
        /// compare against it.
        /// </summary>
        static readonly Identity Me = new Identity(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());

        static void AssertRoundTrip<T>(T row) where T : IStructuralReadWrite, new() =>
            Assert.Equal(row, IStructuralReadWrite.FromBytes<T>(IStructuralReadWrite.ToBytes(row)));

        static TableUpdate Rows<T>(string table, T[] inserts, T[] deletes) where T : IStructuralReadWrite =>
            new(table, inserts.Select(r => IStructuralReadWrite.ToBytes(r)).ToList(), deletes.Select(r => IStructuralReadWrite.ToBytes(r)).ToList());

        static DbConnection Connect(LoopbackServer server)
        {
            var connected = false;
            var conn = DbConnection.Builder().WithUri(server.Uri).WithDatabaseName("fishordie-dev")
                .OnConnect((c, identity, token) => connected = identity == Me && token == "t0k").Build();
            Assert.Equal(new ClientMessage.Hello("fishordie-dev", ""), server.Receive());
            server.Send(new ServerMessage.IdentityToken(Me, "t0k", default));
            LoopbackServer.Pump(conn, () => connected);
            return conn;
        }

        [Fact]
        public void Serializers_round_trip_every_column_type()
        {
            var at = new Timestamp(1_700_000_000_123_456);
            // Values at the edges of their column types, such as non-ASCII text with an emoji, a
            // negative timestamp, 255, 65535, 4_000_000_000 and long.MinValue, catch width or sign
            // mistakes in either direction.
            AssertRoundTrip(new Player(42, Me, "Ånn 🐟", 7, at, new Timestamp(-1)));
            AssertRoundTrip(new Presence(1, 2, 3, 1.5f, -2.25f, 3e7f, 90f, -0.5f, 1f, 2f, 3f, 4, 600, 7f, 8f, 9f, 255, 65535, at));
            AssertRoundTrip(new Fish(1, 2, 3, 4, 5, 4_000_000_000, 6, -7, 100, 2, 1f, 2f, 3f, 4f, 1, long.MinValue, 8, 9, at, at));
            AssertRoundTrip(new IslandMember(1, 2, true, 3, "Bo", 100, false, at, at));
            AssertRoundTrip(new SweepTimer(3, new ScheduleAt.Interval(new TimeDuration(5_000_000))));
        }

        [Fact]
        public void Table_update_reaches_indexes_then_row_callbacks()
        {
            using var server = new LoopbackServer();
            var conn = Connect(server);
            var seen = new List<string>();
            conn.Db.Island.OnInsert += (ctx, row) => seen.Add($"insert {row.Id}");
            conn.Db.Island.OnUpdate += (ctx, old, row) => seen.Add($"update {old.PlayerCount}->{row.PlayerCount} of {conn.Db.Island.Iter().Count()}");
            conn.Db.Island.OnDelete += (ctx, row) => seen.Add($"delete {row.Id}");
            var applied = false;
            conn.SubscriptionBuilder().OnApplied(ctx => applied = true).AddQuery(q => q.From.Island()).Subscribe();

            var subscribe = (ClientMessage.Subscribe)server.Receive();
            Assert.Equal(new[] { "SELECT * FROM island" }, subscribe.Queries);
            // Isle builds rows in which only the id, seed and player count vary; every row has 1
            // in the column that Kind filters on, as the count of 2 below shows.
            Island Isle(ulong id, uint seed, ushort players) => new Island(id, seed, 100 + id, 0, 0, 1, players, default);
            server.Send(new ServerMessage.SubscribeApplied(subscribe.QueryId, new() { Rows("island", new[] { Isle(1, 7, 2), Isle(2, 9, 0) }, new Island[0]) }));
            LoopbackServer.Pump(conn, () => applied);
            Assert.Equal(Isle(2, 9, 0), conn.Db.Island.Seed.Find(9));
            Assert.Equal(2, conn.Db.Island.Kind.Filter(1).Count());

            // Island 1 appears in both the deletes and the inserts, so the client reports it as
            // one update from 2 to 3 players; island 2 is only deleted and island 3 only inserted.
            server.Send(new ServerMessage.TransactionUpdate(new() { Rows("island", new[] { Isle(1, 7, 3), Isle(3, 11, 0) }, new[] { Isle(1, 7, 2), Isle(2, 9, 0) }) }));
            LoopbackServer.Pump(conn, () => seen.Count == 5);
            // The first two inserts come from the initial subscription, and the 2 in the update
            // line is the table's row count as read inside the update callback.
            Assert.Equal(new[] { "insert 1", "insert 2", "update 2->3 of 2", "insert 3", "delete 2" }, seen);
            Assert.Null(conn.Db.Island.Seed.Find(9));
            Assert.Equal(3, conn.Db.Island.Id.Find(1).PlayerCount);
            Assert.Equal(new ulong[] { 1, 3 }, conn.Db.Island.Kind.Filter(1).Select(i => i.Id).OrderBy(id => id));
        }
    }
}
