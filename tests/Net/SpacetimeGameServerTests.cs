/*
 * Runs the player and viewer game servers against a local SpacetimeServer over loopback. The field
 * starts a fresh server for each test, and the constructor builds the connection config from its
 * Uri. Pump steps every given game server until a condition holds, Player makes a player that has
 * joined a world, and Admin makes an admin reducer call over its own connection with the server's
 * admin token. The tests cover joining and reconnecting with a kept token, how each refusal
 * reaches its event, the client version gate, and a viewer following a player and recovering after
 * the server restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FishOrDie.Core.Net;
using FishOrDie.Net;
using FishOrDie.Rules;
using FishOrDie.Server;
using SpacetimeDB;
using SpacetimeDB.Types;
using Xunit;

namespace FishOrDie.Tests.Net
{
    /// <summary>The player's and the viewer's servers against the server stand-in on loopback.</summary>
    public class SpacetimeGameServerTests : IDisposable
    {
        /// <summary>
        /// Not readonly: the reconnect test disposes it and starts a new one on the same port, and
        /// Dispose then shuts down that replacement.
        /// </summary>
        SpacetimeServer server = SpacetimeServer.Start(0);
        readonly ServerConfig config;

        public SpacetimeGameServerTests()
        {
            config = new ServerConfig { Label = "test", Uri = server.Uri, Database = "fishordie-dev" };
        }

        public void Dispose() => server.Dispose();

        static void Pump(Func<bool> until, params IGameServer[] servers)
        {
            for (var start = DateTime.UtcNow; !until(); Thread.Sleep(5))
            {
                // Polls every 5 ms and times out after 8 s; each pass pumps every server given, so
                // two clients make progress together.
                if (DateTime.UtcNow - start > TimeSpan.FromSeconds(8)) throw new TimeoutException();
                foreach (var s in servers) s.Pump();
            }
        }

        SpacetimeGameServer Player(string profile, string name, uint seed)
        {
            // A token store made with the same profile and label comes back as the same identity,
            // as the first test checks.
            var s = new SpacetimeGameServer(config, new TokenStore(profile, config.Label));
            s.Connect(name);
            s.JoinWorld(seed);
            Pump(() => s.InWorld, s);
            return s;
        }

        /// <summary>An admin call made over a connection of its own.</summary>
        void Admin(Action<RemoteReducers> call)
        {
            string result = null;
            var admin = DbConnection.Builder().WithUri(server.Uri).WithDatabaseName(config.Database).WithToken(server.AdminToken)
                .OnConnect((c, _, _) => call(c.Reducers)).Build();
            // result is the failure reason, or an empty string on success; whichever admin reducer
            // was called sets it, and the assertion below requires success.
            admin.Reducers.OnAdminGrantCoins += (ctx, _) => result = (ctx.Event.Status as Status.Failed)?.Reason ?? "";
            admin.Reducers.OnAdminSetMinClientVersion += (ctx, _) => result = (ctx.Event.Status as Status.Failed)?.Reason ?? "";
            for (var start = DateTime.UtcNow; result == null; Thread.Sleep(5))
            {
                if (DateTime.UtcNow - start > TimeSpan.FromSeconds(8)) throw new TimeoutException();
                admin.FrameTick();
            }
            admin.Disconnect();
            Assert.Equal("", result);
        }

        [Fact]
        public void A_player_joins_a_seeded_world_buys_spins_and_comes_back_as_itself()
        {
            // No token yet: one kept by an earlier run would bring back its identity by itself.
            new TokenStore("netclient-ann", config.Label).Token = "";
            var s = new SpacetimeGameServer(config, new TokenStore("netclient-ann", config.Label));
            var states = new List<ConnState>();
            var wallet = new List<(long, long, WalletReason)>();
            var spins = new List<RouletteOutcome>();
            var gear = new List<IReadOnlyList<GearItem>>();
            IslandInfo? joined = null;
            bool resolved = false;
            s.ConnectionChanged += (state, _) => states.Add(state);
            s.LocalPlayerResolved += () => resolved = true;
            s.WorldJoined += isle => joined = isle;
            s.WalletChanged += (balance, delta, why) => wallet.Add((balance, delta, why));
            s.GearChanged += g => gear.Add(g);
            s.RouletteResolved += o => spins.Add(o);
            s.Connect("Ann");
            s.JoinWorld(4242);
            Pump(() => joined.HasValue, s);
            // The first connection events are Connecting and then Connected, in that order.
            Assert.Equal(new[] { ConnState.Connecting, ConnState.Connected }, states);
            Assert.True(resolved);
            Assert.Equal((4242u, IslandNames.For(4242)), (joined.Value.Seed, joined.Value.Name));
            Assert.Equal(joined, s.Island);
            Assert.Contains(s.Players, p => p.PlayerId == s.LocalPlayerId && p.Name == "Ann" && p.IslandId == joined.Value.Id);
            Assert.Equal(Shop.Starters.OrderBy(i => i), s.Gear.Select(g => g.ItemId).OrderBy(i => i));
            // The identity is shown as 64 hex characters, two per byte of a 32-byte identity.
            Assert.Equal(64, s.IdentityHex.Length);

            ulong me = s.LocalPlayerId;
            Admin(r => r.AdminGrantCoins(me, 1000));
            Pump(() => s.Coins == 1000, s);
            s.Buy(604);
            Pump(() => s.Gear.Any(g => g.ItemId == 604), s);
            Assert.Contains(gear, g => g.Any(i => i.ItemId == 604));
            // From 1000 coins, the purchase of item 604 leaves 700, a delta of -300.
            Assert.Equal((700L, -300L, WalletReason.Purchase), wallet.Last());

            s.SpinRoulette((byte)BetKind.Red, 0, 10);
            Pump(() => spins.Count == 1, s);
            var o = spins[0];
            Assert.Equal((me, (byte)BetKind.Red, 10L), (o.PlayerId, o.BetKind, o.BetCoins));
            Assert.Equal(Roulette.Payout(BetKind.Red, 0, 10, o.Number), o.Payout);
            // After the 10-coin stake the balance is 690 plus the payout: a payout of 20 would
            // give 710 and a delta of +10, and a losing spin would give 690 and -10.
            Pump(() => s.Coins == 690 + o.Payout, s);
            Assert.Equal((690 + o.Payout, o.Payout - 10, WalletReason.Roulette), wallet.Last());
            s.Dispose();

            // A new server with the same profile's token comes back as the same player with the
            // same coins, without joining a world.
            var again = new SpacetimeGameServer(config, new TokenStore("netclient-ann", config.Label));
            again.Connect("Ann");
            Pump(() => again.LocalPlayerId != 0, again);
            Assert.Equal((me, 690 + o.Payout), (again.LocalPlayerId, again.Coins));
            var other = Player("netclient-bob", "Bob", 4242);
            Assert.NotEqual(me, other.LocalPlayerId);
            // Bob, on the same seed, sees two players.
            Assert.Equal(2, other.Players.Count);
        }

        [Fact]
        public void Each_refusal_reaches_the_event_its_caller_listens_on()
        {
            var s = new SpacetimeGameServer(config, new TokenStore("netclient-refused", config.Label));
            var seen = new List<string>();
            s.LinkResult += why => seen.Add("link: " + why);
            s.Connect("Ann");
            s.RedeemLinkCode("000000");
            s.JoinWorld(7);
            // The bad link code fails first and is routed to LinkResult; the other handlers are
            // attached only after joining, so join-time events are not recorded.
            Pump(() => s.InWorld && seen.Count == 1, s);
            s.WorldError += why => seen.Add("world: " + why);
            s.EconomyError += why => seen.Add("economy: " + why);
            s.HookRejected += (cast, why) => seen.Add($"hook {cast}: {why}");
            s.FishHooked += h => seen.Add($"hooked {h.CastSeq}");
            s.LinkCodeChanged += code => seen.Add("code: " + code.Length);
            s.ReducerFailed += (call, why) => seen.Add(call + ": " + why);

            // seen records each outcome in the order the calls are made: island 999 999 does not
            // exist, item 600 is not for sale, cast 7 hooks and cast 8 comes too soon, the new
            // link code has six characters, and grabbing fish 99 fails through ReducerFailed under
            // the reducer's name.
            s.Dock(999_999);
            s.Buy(600);
            s.HookFish(0, 7);
            s.HookFish(0, 8);
            s.CreateLinkCode();
            s.GrabFish(99);
            string login = null;
            s.BeginLogin("n0nce", why => login = why);
            Pump(() => seen.Count == 7 && login != null, s);
            Assert.Equal(new[]
            {
                "link: that code didn't work — check it on your other device", "world: no such island",
                "economy: that's not for sale", "hooked 7", "hook 8: too soon — let the water settle", "code: 6",
                "grab_fish: nothing to grab",
            }, seen);
            // BeginLogin's callback receives an empty string.
            Assert.Equal("", login);
            Assert.Equal(6, s.LinkCode.Length);
        }

        [Fact]
        public void A_client_older_than_the_gate_is_told_to_update()
        {
            // Raises the minimum client version to 9999.0 before this client connects, so the
            // connection ends in Error with the update message and no world is joined.
            Admin(r => r.AdminSetMinClientVersion("9999.0"));
            var s = new SpacetimeGameServer(config, new TokenStore("netclient-old", config.Label));
            string error = null;
            bool joined = false;
            s.ConnectionChanged += (state, why) => { if (state == ConnState.Error) error = why; };
            s.WorldJoined += _ => joined = true;
            s.Connect("Ann");
            s.JoinWorld();
            Pump(() => error != null, s);
            Assert.Equal(VersionGate.UpdateMessage, error);
            Assert.Equal(ConnState.Error, s.State);
            Assert.False(joined);
        }

        [Fact]
        public void A_viewer_with_a_watch_link_follows_that_player()
        {
            var ann = Player("netclient-watched", "Ann", 99);
            ann.PublishPresence(new PresenceSnapshot { X = 3, Y = 1, Z = -4, Anim = PlayerAnim.Soaking });
            // The watch link made for Ann's id parses back to a link that names her.
            Assert.True(WatchLink.TryParse(WatchLink.ForPlayer(ann.LocalPlayerId), out var link));

            var viewer = new SpectatorGameServer(config);
            var states = new List<ConnState>();
            var presence = new List<(ulong, PresenceSnapshot)>();
            var seen = new List<ulong>();
            viewer.ConnectionChanged += (state, _) => states.Add(state);
            viewer.RemotePresence += (id, p) => presence.Add((id, p));
            viewer.TargetPresence += id => seen.Add(id);
            viewer.Connect("viewer");
            viewer.JoinWorld();
            Pump(() => viewer.HasRoster, viewer, ann);
            Assert.Equal(new[] { ConnState.Connecting, ConnState.Connected, ConnState.Subscribed }, states);
            // The viewer has no player of its own, and Ann is the only player online.
            Assert.Equal(0ul, viewer.LocalPlayerId);
            Assert.Equal(1, viewer.OnlineCount);
            // With the link's player id as the wanted player, Choose picks Ann; the empty list and
            // the seeded Random keep the choice repeatable.
            ulong pick = SpectatorPolicy.Choose(viewer.Players, link.PlayerId, viewer.WantedIslandId, new List<ulong>(), new Random(1));
            Assert.Equal(ann.LocalPlayerId, pick);
            // SetTarget refuses an id that is not Ann's, and Ann is the only player online.
            Assert.False(viewer.SetTarget(pick + 1));

            Assert.True(viewer.SetTarget(pick));
            Pump(() => seen.Count == 1, viewer, ann);
            // Once it has a target, the viewer shows Ann's island, is not at sea, and has received
            // the presence she published.
            Assert.Equal((pick, ann.Island, false), (viewer.TargetId, viewer.Island, viewer.AtSea));
            Assert.Contains(presence, p => p.Item1 == pick && p.Item2.X == 3 && p.Item2.Anim == PlayerAnim.Soaking);
        }

        [Fact]
        public void A_viewer_reconnects_by_itself_after_a_drop()
        {
            var viewer = new SpectatorGameServer(config);
            viewer.Connect("viewer");
            viewer.JoinWorld(5);
            Pump(() => viewer.State == ConnState.Subscribed, viewer);

            // The port is kept so the new server listens where the viewer already points.
            int port = new Uri(server.Uri).Port;
            server.Dispose();
            // Dropping the server moves the viewer to Reconnecting and clears its roster.
            Pump(() => viewer.State == ConnState.Reconnecting, viewer);
            Assert.False(viewer.HasRoster);
            server = SpacetimeServer.Start(port);
            var ann = Player("netclient-back", "Ann", 5);
            // The viewer resubscribes by itself, and once Ann joins seed 5, its wanted island is
            // hers.
            Pump(() => viewer.State == ConnState.Subscribed && viewer.WantedIslandId != 0, viewer, ann);
            Assert.Equal(ann.Island.Value.Id, viewer.WantedIslandId);
        }
    }
}
