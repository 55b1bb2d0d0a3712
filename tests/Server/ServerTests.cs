using System;
using System.Linq;
using System.Threading;
using FishOrDie.Server;
using SpacetimeDB;
using SpacetimeDB.Types;
using Xunit;

namespace FishOrDie.Tests.Server
{
    /// <summary>The server stand-in's reducers, driven over a real connection.</summary>
    public class ServerTests : IDisposable
    {
        readonly SpacetimeServer server = SpacetimeServer.Start(0);

        public void Dispose() => server.Dispose();

        /// <summary>Connects (with a token, to come back as its identity), subscribes to the given
        /// queries, or every table, and waits for the rows.</summary>
        DbConnection Connect(string token = null, params string[] queries)
        {
            bool applied = false;
            var conn = DbConnection.Builder().WithUri(server.Uri).WithDatabaseName("fishordie-dev").WithToken(token).Build();
            var subscription = conn.SubscriptionBuilder().OnApplied(_ => applied = true);
            if (queries.Length == 0) subscription.SubscribeToAllTables();
            else subscription.Subscribe(queries);
            Pump(conn, () => applied);
            return conn;
        }

        static void Pump(DbConnection conn, Func<bool> until, int seconds = 5)
        {
            for (var start = DateTime.UtcNow; !until(); Thread.Sleep(5))
            {
                if (DateTime.UtcNow - start > TimeSpan.FromSeconds(seconds)) throw new TimeoutException();
                conn.FrameTick();
            }
        }

        /// <summary>Makes a call and waits for its result: "" when committed, else the reason.</summary>
        static string Call<TArgs>(DbConnection conn, Action<Action<ReducerEventContext, TArgs>> on, Action call)
        {
            string result = null;
            on((ctx, _) => result ??= ctx.Event.Status is Status.Failed failed ? failed.Reason : "");
            call();
            Pump(conn, () => result != null);
            return result;
        }

        static Player Register(DbConnection conn, string name)
        {
            Assert.Equal("", Call<Reducer.RegisterPlayer>(conn, h => conn.Reducers.OnRegisterPlayer += h, () => conn.Reducers.RegisterPlayer(name)));
            return conn.Db.Player.Identity.Find(conn.Identity.Value);
        }

        static string Join(DbConnection conn) =>
            Call<Reducer.JoinWorld>(conn, h => conn.Reducers.OnJoinWorld += h, () => conn.Reducers.JoinWorld());

        string Grant(ulong playerId, long coins)
        {
            var admin = Connect(server.AdminToken);
            return Call<Reducer.AdminGrantCoins>(admin, h => admin.Reducers.OnAdminGrantCoins += h, () => admin.Reducers.AdminGrantCoins(playerId, coins));
        }

        [Fact]
        public void A_returning_token_is_the_same_player()
        {
            string token = null;
            var first = DbConnection.Builder().WithUri(server.Uri).WithDatabaseName("fishordie-dev")
                .OnConnect((_, _, t) => token = t).Build();
            Pump(first, () => token != null);
            first.SubscriptionBuilder().SubscribeToAllTables();
            var ann = Register(first, "Ann");

            var again = Connect(token);
            var back = Register(again, "Ann B");
            Assert.Equal(first.Identity, again.Identity);
            Assert.Equal(ann.Id, back.Id);
            Assert.Equal(1, again.Db.Player.Count);
            Assert.NotEqual(first.Identity, Connect().Identity);
        }

        [Fact]
        public void Buying_takes_the_price_and_refuses_without_coins()
        {
            var conn = Connect();
            var me = Register(conn, "Ann");
            Assert.Equal(3, conn.Db.Gear.PlayerId.Filter(me.Id).Count());

            Assert.Equal("not enough fish — Uzi costs 1,500", Call<Reducer.Buy>(conn, h => conn.Reducers.OnBuy += h, () => conn.Reducers.Buy(601)));
            Assert.Equal("that's not for sale", Call<Reducer.Buy>(conn, h => conn.Reducers.OnBuy += h, () => conn.Reducers.Buy(600)));
            Assert.Equal("only the admin may do that",
                Call<Reducer.AdminGrantCoins>(conn, h => conn.Reducers.OnAdminGrantCoins += h, () => conn.Reducers.AdminGrantCoins(me.Id, 2000)));
            Assert.Equal(3, conn.Db.Gear.PlayerId.Filter(me.Id).Count());

            Assert.Equal("", Grant(me.Id, 2000));
            Pump(conn, () => conn.Db.Wallet.PlayerId.Find(me.Id).Coins == 2000);
            Assert.Equal("", Call<Reducer.Buy>(conn, h => conn.Reducers.OnBuy += h, () => conn.Reducers.Buy(601)));
            Assert.Equal(500, conn.Db.Wallet.PlayerId.Find(me.Id).Coins);
            Assert.Contains(conn.Db.Gear.PlayerId.Filter(me.Id), g => g.ItemId == 601 && !g.Equipped);
            Assert.Equal("you already have the Uzi", Call<Reducer.Buy>(conn, h => conn.Reducers.OnBuy += h, () => conn.Reducers.Buy(601)));
        }

        [Theory]
        [InlineData(1, 0, 5001, "bet too large")]
        [InlineData(1, 0, 10, "not enough fish")]
        public void A_bad_bet_is_refused_and_changes_nothing(byte kind, byte value, long coins, string reason)
        {
            var conn = Connect();
            Register(conn, "Ann");
            Assert.Equal("", Join(conn));
            Assert.Equal(reason, Call<Reducer.SpinRoulette>(conn, h => conn.Reducers.OnSpinRoulette += h, () => conn.Reducers.SpinRoulette(kind, value, coins)));
            Assert.Equal(0, conn.Db.RouletteSpin.Count);
        }

        [Fact]
        public void A_spin_is_settled_and_shown_to_the_island()
        {
            var ann = Connect();
            var me = Register(ann, "Ann");
            Assert.Equal("", Join(ann));
            ulong isle = ann.Db.IslandMember.PlayerId.Find(me.Id).IslandId;
            var watcher = Connect(null, $"SELECT * FROM roulette_spin WHERE island_id = {isle}");
            Assert.Equal("", Grant(me.Id, 100));

            Assert.Equal("", Call<Reducer.SpinRoulette>(ann, h => ann.Reducers.OnSpinRoulette += h, () => ann.Reducers.SpinRoulette(1, 0, 10)));
            var spin = ann.Db.RouletteSpin.Iter().Single();
            Assert.Equal(FishOrDie.Rules.Roulette.Payout(FishOrDie.Rules.BetKind.Red, 0, 10, spin.Result), spin.Payout);
            Assert.Equal(90 + spin.Payout, ann.Db.Wallet.PlayerId.Find(me.Id).Coins);
            Pump(watcher, () => watcher.Db.RouletteSpin.Count == 1);
            Assert.Equal(0, watcher.Db.Wallet.Count);
            Assert.Equal("the wheel is still spinning",
                Call<Reducer.SpinRoulette>(ann, h => ann.Reducers.OnSpinRoulette += h, () => ann.Reducers.SpinRoulette(1, 0, 10)));
        }

        [Fact]
        public void A_hook_is_the_callers_fish_and_another_within_the_cooldown_is_refused()
        {
            var conn = Connect();
            var me = Register(conn, "Ann");
            Assert.Equal("not in the world", Call<Reducer.HookFish>(conn, h => conn.Reducers.OnHookFish += h, () => conn.Reducers.HookFish(0)));
            Assert.Equal("", Join(conn));
            Assert.Equal("no fish at that spot", Call<Reducer.HookFish>(conn, h => conn.Reducers.OnHookFish += h, () => conn.Reducers.HookFish(6)));

            Assert.Equal("", Call<Reducer.HookFish>(conn, h => conn.Reducers.OnHookFish += h, () => conn.Reducers.HookFish(0)));
            var fish = conn.Db.Fish.Iter().Single();
            Assert.Equal(me.Id, fish.OwnerId);
            Assert.Equal((byte)FishOrDie.Core.Net.FishState.Hooked, fish.State);
            Assert.Equal("too soon — let the water settle", Call<Reducer.HookFish>(conn, h => conn.Reducers.OnHookFish += h, () => conn.Reducers.HookFish(0)));
            Assert.Equal("that fight was too quick",
                Call<Reducer.LandFish>(conn, h => conn.Reducers.OnLandFish += h, () => conn.Reducers.LandFish(fish.Id, 0)));
        }

        [Fact]
        public void A_landed_fish_is_killed_grabbed_for_its_value_and_swept_away()
        {
            var conn = Connect();
            var me = Register(conn, "Ann");
            Assert.Equal("", Join(conn));
            Assert.Equal("", Call<Reducer.UpdatePresence>(conn, h => conn.Reducers.OnUpdatePresence += h,
                () => conn.Reducers.UpdatePresence(0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0)));
            Assert.Equal("", Call<Reducer.HookFish>(conn, h => conn.Reducers.OnHookFish += h, () => conn.Reducers.HookFish(0)));
            var fish = conn.Db.Fish.Iter().Single();
            Assert.Equal("nothing to grab", Call<Reducer.GrabFish>(conn, h => conn.Reducers.OnGrabFish += h, () => conn.Reducers.GrabFish(fish.Id)));

            Assert.Equal("", Call<Reducer.LandFish>(conn, h => conn.Reducers.OnLandFish += h, () => conn.Reducers.LandFish(fish.Id, 600_000)));
            Assert.Equal("", Call<Reducer.HitFish>(conn, h => conn.Reducers.OnHitFish += h, () => conn.Reducers.HitFish(fish.Id, 600, 255)));
            fish = conn.Db.Fish.Id.Find(fish.Id);
            Assert.Equal((byte)FishOrDie.Core.Net.FishState.Dead, fish.State);
            Assert.Equal(me.Id, fish.KilledBy);
            Assert.Equal(FishOrDie.Rules.Economy.Value(fish.SpeciesId, (int)fish.WeightG, fish.Variant), fish.ValueCoins);

            Assert.Equal("", Call<Reducer.GrabFish>(conn, h => conn.Reducers.OnGrabFish += h, () => conn.Reducers.GrabFish(fish.Id)));
            Assert.Equal(fish.ValueCoins, conn.Db.Wallet.PlayerId.Find(me.Id).Coins);
            Assert.Equal(me.Id, conn.Db.CatchLog.FishId.Filter(fish.Id).Single().BankedBy);
            Pump(conn, () => conn.Db.Fish.Count == 0, 12);
        }

        [Fact]
        public void A_link_code_shares_one_haul_and_a_wrong_one_is_counted()
        {
            var ann = Connect();
            var a = Register(ann, "Ann");
            var bob = Connect();
            var b = Register(bob, "Bob");
            Assert.Equal("", Grant(b.Id, 300));
            Assert.Equal("", Call<Reducer.CreateLinkCode>(ann, h => ann.Reducers.OnCreateLinkCode += h, () => ann.Reducers.CreateLinkCode("123456")));

            Assert.Equal("", Call<Reducer.RedeemLinkCode>(bob, h => bob.Reducers.OnRedeemLinkCode += h, () => bob.Reducers.RedeemLinkCode("654321")));
            Assert.Equal(1, bob.Db.LinkAttempt.PlayerId.Find(b.Id).Failures);
            Assert.NotEqual("", bob.Db.LinkAttempt.PlayerId.Find(b.Id).Message);

            Assert.Equal("", Call<Reducer.RedeemLinkCode>(bob, h => bob.Reducers.OnRedeemLinkCode += h, () => bob.Reducers.RedeemLinkCode("123456")));
            Assert.Equal("", bob.Db.LinkAttempt.PlayerId.Find(b.Id).Message);
            Assert.Equal(a.Id, bob.Db.AccountLink.PlayerId.Find(b.Id).AccountId);
            Assert.Equal(a.Id, bob.Db.AccountLink.PlayerId.Find(a.Id).AccountId);
            Assert.Equal(300, bob.Db.Wallet.PlayerId.Find(a.Id).Coins);
            Assert.Equal(0, bob.Db.Wallet.PlayerId.Find(b.Id).Coins);
        }
    }
}
