/*
 * Tests the offline server directly, with no engine: its clock is advanced by hand, and Pump
 * delivers the queued events. Joined returns a server already connected and in the world for seed
 * 7. Land hooks and lands a fish at a spot, and ShootDead hits a fish until it dies, so tests can
 * chain them to earn coins and put fish in the water. Each test then checks the wallet, gear, fish
 * and player state that follow.
 */
using System;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using Xunit;

namespace FishOrDie.Tests.Net
{
    public class OfflineGameServerTests
    {
        const int Seed = 7;

        static OfflineGameServer Joined()
        {
            var s = new OfflineGameServer(Seed);
            s.Connect("Ann");
            s.JoinWorld(Seed);
            s.Pump();
            return s;
        }

        /// <summary>Hooks a fish at the spot and lands it after a long fight; returns its id.</summary>
        static ulong Land(OfflineGameServer s, ushort spot)
        {
            ulong id = 0;
            Action<HookedFish> hooked = h => id = h.FishId;
            s.FishHooked += hooked;
            // Advancing by the hook cooldown first lets a second Land on the same server hook
            // again instead of being refused as too soon.
            s.Clock += Limits.HookCooldownMs / 1000.0;
            s.HookFish(spot, 1);
            // The hook event fires only on Pump, so id is still 0 before this call; the handler is
            // removed afterwards so later hooks do not overwrite id.
            s.Pump();
            s.FishHooked -= hooked;
            // A fight of 600 000 ms, long enough that the minimum fight check passes for the fish
            // these tests land.
            s.LandFish(id, 600_000);
            s.Pump();
            return id;
        }

        static long ShootDead(OfflineGameServer s, ulong fishId)
        {
            long value = 0;
            Action<ulong, ulong, long> died = (id, by, v) => value = v;
            s.FishDied += died;
            // Hits with item 600, spaced by the minimum hit interval, and stops as soon as
            // FishDied reports a value; after 1000 hits without a death it returns 0.
            for (int i = 0; i < 1000 && value == 0; i++)
            {
                s.Clock += Limits.HitMinIntervalMs / 1000.0;
                s.HitFish(fishId, 600, 1);
                s.Pump();
            }
            s.FishDied -= died;
            return value;
        }

        [Fact]
        public void Connect_join_hook_land_kill_and_grab_puts_the_fish_in_the_wallet()
        {
            var s = new OfflineGameServer(Seed);
            IslandInfo joined = default;
            long grabbed = 0, balance = 0;
            s.WorldJoined += i => joined = i;
            // grabbed and balance become -1 if the grab goes to another player or the wallet
            // changes for another reason, so the equality checks below would fail.
            s.FishGrabbed += (id, by, coins) => grabbed = by == s.LocalPlayerId ? coins : -1;
            s.WalletChanged += (b, delta, why) => balance = why == WalletReason.Grab ? b : -1;
            s.Connect("Ann");
            s.JoinWorld(Seed);
            Assert.Equal(default, joined);   // events wait for Pump
            s.Pump();
            Assert.Equal(ConnState.Connected, s.State);
            Assert.Equal((uint)Seed, joined.Seed);
            Assert.Equal(IslandNames.For(Seed), joined.Name);
            Assert.Equal(joined.Id, s.Players.Single(p => p.PlayerId == s.LocalPlayerId).IslandId);

            ulong fish = Land(s, 0);
            var landed = s.Fish.Single();
            Assert.Equal(fish, landed.FishId);
            Assert.Equal(s.LocalPlayerId, landed.OwnerId);
            Assert.Equal(FishState.Attacking, landed.State);

            long value = ShootDead(s, fish);
            // The death value equals the fish's price from its species, weight and variant.
            Assert.Equal(Economy.Value(landed.SpeciesId, landed.WeightG, landed.Variant), value);
            s.GrabFish(fish);
            s.Pump();
            Assert.True(value > 0);
            Assert.Equal(value, grabbed);
            Assert.Equal(value, balance);
            Assert.Equal(value, s.Coins);
        }

        [Theory]
        [InlineData("stake under the table minimum", "bet too small")]
        [InlineData("buy without the coins", "not enough fish")]
        [InlineData("hook again too soon", "too soon")]
        [InlineData("land before the fish could tire", "that fight was too quick")]
        [InlineData("grab a live fish", "nothing to grab")]
        public void Refused_calls_change_nothing_and_say_why(string call, string reason)
        {
            var s = Joined();
            string said = null;
            s.EconomyError += r => said = r;
            // Only a rejection of cast 2 counts; a rejection of any other cast writes a text that
            // no expected reason starts with.
            s.HookRejected += (seq, r) => said = seq == 2 ? r : "wrong cast";
            s.ReducerFailed += (c, r) => said = r;
            ulong id = 0;
            s.FishHooked += h => id = h.FishId;
            switch (call)
            {
                case "stake under the table minimum": s.SpinRoulette((byte)BetKind.Red, 0, Limits.RouletteMinBet - 1); break;
                case "buy without the coins": s.Buy(601); break;
                case "hook again too soon":
                    s.HookFish(0, 1);
                    // 10 ms short of the cooldown, so the second cast is refused.
                    s.Clock += (Limits.HookCooldownMs - 10) / 1000.0;
                    s.HookFish(0, 2);
                    break;
                case "land before the fish could tire":
                    s.HookFish(0, 1);
                    s.Pump();
                    // One millisecond under the minimum fight time for this fish's weight.
                    s.LandFish(id, Economy.MinFightMs(s.Fish.Single().WeightG) - 1);
                    break;
                // Land returns a fish that is landed but still alive, so there is nothing to grab.
                case "grab a live fish": s.GrabFish(Land(s, 0)); break;
            }
            s.Pump();
            Assert.StartsWith(reason, said);
            // Every refusal leaves no coins, only the starter gear and at most the one hooked or
            // landed fish.
            Assert.Equal(0, s.Coins);
            Assert.Equal(Shop.Starters, s.Gear.Select(g => g.ItemId));
            Assert.True(s.Fish.Count() <= 1);
        }

        [Fact]
        public void A_shotgun_blast_counts_each_pellet_once_within_the_hit_interval()
        {
            var s = Joined();
            Assert.True(Weapons.TryGet(603, out var gun));
            Assert.True(Shop.TryGet(603, out var item));
            int blast = gun.Damage * gun.Pellets;
            ulong fish;
            int hp;
            // Lands fish one at a time, ten seconds apart, killing and grabbing each one for
            // coins, until the wallet covers item 603 and the current fish has more hp than a full
            // blast.
            while (true)
            {
                s.Clock += 10;
                fish = Land(s, 5);
                hp = s.Fish.Single(f => f.FishId == fish).Hp;
                if (s.Coins >= item.Price && hp > blast) break;
                ShootDead(s, fish);
                s.GrabFish(fish);
                s.Pump();
            }
            s.Buy(603);
            // Pellets + 1 hits land at the same clock time; with Damage 10 and 8 pellets, for
            // instance, 9 hits would take hp down by 80 only, because the extra hit is not
            // counted.
            for (int i = 0; i <= gun.Pellets; i++) s.HitFish(fish, 603, 1);
            Assert.Equal(hp - blast, s.Fish.Single(f => f.FishId == fish).Hp);
        }

        [Fact]
        public void Bitten_to_death_loses_the_pocket_share_and_respawns_only_after_the_delay()
        {
            var s = Joined();
            // The first fish's value becomes the pocket once it is grabbed on the next line.
            long pocket = ShootDead(s, Land(s, 5));
            s.GrabFish(s.Fish.Single().FishId);
            ulong biter = Land(s, 5);
            var def = s.Fish.Single(f => f.FishId == biter);
            Assert.True(FishCombat.ContactDamage(def.SpeciesId, def.WeightG) > 0, "seed must land a fish that bites");
            long lost = -1;
            bool back = false;
            s.PlayerDied += (id, coins) => lost = coins;
            s.PlayerRespawned += id => back = true;
            while (s.Hp > 0)
            {
                s.Clock += FishCombat.ContactCooldownMs / 1000.0;
                // Contact hits are spaced by the contact cooldown, and the loop ends when hp
                // reaches 0.
                s.TakeDamage(biter, 1000);
                s.Pump();
            }
            // PlayerDied reports DeathLoss of the pocket under the player's protection, and the
            // wallet keeps the rest.
            Assert.Equal(Store.DeathLoss(pocket, s.Protection), lost);
            Assert.Equal(pocket - lost, s.Coins);

            // 10 ms before the respawn delay ends, the respawn is refused; 20 ms later, past the
            // delay, it goes through and restores full hp.
            s.Clock += (FishCombat.RespawnDelayMs - 10) / 1000.0;
            s.Respawn();
            s.Pump();
            Assert.False(back);
            s.Clock += 0.02;
            s.Respawn();
            s.Pump();
            Assert.True(back);
            Assert.Equal(FishCombat.PlayerMaxHp, s.Hp);
        }
    }
}
