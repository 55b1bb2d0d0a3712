// Stand-in for the game's database module: its 28 reducers, each applied to the tables under the
// Rules and Limits. A reducer returns null when done, else the reason it refused (nothing changes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using SpacetimeDB;
using SpacetimeDB.BSATN;
using SpacetimeDB.Internal;
using SpacetimeDB.Types;

namespace FishOrDie.Server
{
    sealed partial class Module
    {
        /// <summary>Island.Kind: starter islands come from join_world, seeded ones from go_to_island.</summary>
        const byte StarterKind = 0, SeededKind = 1;
        const string NotRegistered = "register first";
        const string NotInWorld = "not in the world";

        void On<T>(Func<Identity, T, string> apply) where T : Reducer, IReducerArgs, IStructuralReadWrite, new() =>
            reducers[new T().ReducerName] = (caller, args) => apply(caller, IStructuralReadWrite.FromBytes<T>(args));

        void RegisterReducers()
        {
            On<Reducer.AdminGrantCoins>(AdminGrantCoins);
            On<Reducer.AdminSetMinClientVersion>(AdminSetMinClientVersion);
            On<Reducer.AdminSetStoreService>(AdminSetStoreService);
            On<Reducer.BeginLogin>(BeginLogin);
            On<Reducer.Buy>(Buy);
            On<Reducer.BuyWithDoubloons>(BuyWithDoubloons);
            On<Reducer.CreateLinkCode>(CreateLinkCode);
            On<Reducer.Dock>(Dock);
            On<Reducer.Equip>(Equip);
            On<Reducer.GoToIsland>(GoToIsland);
            On<Reducer.GrabFish>(GrabFish);
            On<Reducer.HitFish>(HitFish);
            On<Reducer.HookFish>(HookFish);
            On<Reducer.HookFishHere>(HookFishHere);
            On<Reducer.JoinWorld>(JoinWorld);
            On<Reducer.LandFish>(LandFish);
            On<Reducer.LeaveWorld>(LeaveWorld);
            On<Reducer.LinkLogin>(LinkLogin);
            On<Reducer.LoseFish>(LoseFish);
            On<Reducer.RecordStoreEvent>(RecordStoreEvent);
            On<Reducer.RedeemLinkCode>(RedeemLinkCode);
            On<Reducer.RegisterPlayer>(RegisterPlayer);
            On<Reducer.ReportDamage>(ReportDamage);
            On<Reducer.Respawn>(Respawn);
            On<Reducer.SetSail>(SetSail);
            On<Reducer.SpinRoulette>(SpinRoulette);
            On<Reducer.UpdateFishPose>(UpdateFishPose);
            On<Reducer.UpdatePresence>(UpdatePresence);
        }

        #region Players

        Player PlayerOf(Identity who) => players.Filter(p => p.Identity == who).FirstOrDefault();

        /// <summary>One player per identity: a returning identity renames its player, a new one gets a
        /// wallet, full health and the starter gear.</summary>
        string RegisterPlayer(Identity caller, Reducer.RegisterPlayer a)
        {
            string name = (a.Name ?? "").Trim();
            if (name.Length > Limits.MaxNameLength) name = name.Substring(0, Limits.MaxNameLength);
            var me = PlayerOf(caller);
            if (me != null)
            {
                me.Name = name;
                me.LastSeen = Now;
                players.Update(me);
                var m = members.Find(me.Id);
                if (m != null) { m.Name = name; members.Update(m); }
                return null;
            }
            me = players.Insert(new Player(players.NextId(), caller, name, 0, Now, Now));
            wallets.Insert(new Wallet(me.Id, 0, 0, Now));
            states.Insert(new PlayerState(me.Id, FishCombat.PlayerMaxHp, true, 0, default, default, Now));
            foreach (var id in Shop.Starters) gear.Insert(new Gear(gear.NextId(), me.Id, id, true));
            return null;
        }

        /// <summary>The rate-limit row of a player, made on first use.</summary>
        Throttle ThrottleOf(ulong playerId) => throttles.Find(playerId) ?? throttles.Insert(new Throttle { PlayerId = playerId });

        #endregion

        #region World

        static ulong CellAt(float x, float z) =>
            WorldGrid.PackCell((int)Math.Round(x / WorldGrid.CellM), (int)Math.Round(z / WorldGrid.CellM));

        /// <summary>The island with this seed, or a new one on the next free cell east of the first.</summary>
        Island IslandFor(uint seed, byte kind)
        {
            var isle = islands.Filter(i => i.Seed == seed).FirstOrDefault();
            if (isle != null) return isle;
            int cx = 0;
            while (islands.Count(i => i.CellKey == WorldGrid.PackCell(cx, 0)) > 0) cx++;
            isle = islands.Insert(new Island(islands.NextId(), seed, WorldGrid.PackCell(cx, 0), cx, 0, kind, 0, Now));
            activity.Insert(new IslandActivity(isle.Id, Now));
            return isle;
        }

        void Touch(ulong islandId) => activity.Update(new IslandActivity(islandId, Now));

        /// <summary>Joins and island hops share Limits.JoinCooldownMs.</summary>
        string CanTravel(Player me)
        {
            if (me == null) return NotRegistered;
            var t = ThrottleOf(me.Id);
            if (Within(t.LastJoinAt, Limits.JoinCooldownMs)) return "wait a moment before travelling again";
            t.LastJoinAt = Now;
            throttles.Update(t);
            return null;
        }

        /// <summary>Puts the player ashore on the island, leaving the one it was on; a full island
        /// (Limits.MaxIslandPlayers) refuses.</summary>
        string Enter(Player me, Island isle)
        {
            var m = members.Find(me.Id);
            if ((m == null || m.IslandId != isle.Id) && isle.PlayerCount >= Limits.MaxIslandPlayers) return "that island is full";
            if (m != null && m.IslandId != isle.Id) Leave(m);
            if (m == null || m.IslandId != isle.Id)
            {
                m = new IslandMember(me.Id, isle.Id, false, isle.CellKey, me.Name, SkinOf(HaulOf(me.Id)), true, Now, Now);
                isle.PlayerCount++;
                islands.Update(isle);
            }
            m.AtSea = false;
            m.CellKey = isle.CellKey;
            m.Connected = true;
            m.LastSeen = Now;
            members.Update(m);
            me.LastIslandId = isle.Id;
            players.Update(me);
            Touch(isle.Id);
            return null;
        }

        /// <summary>Takes the member off its island, with its presence.</summary>
        void Leave(IslandMember m)
        {
            members.Delete(m);
            presence.Delete(presence.Find(m.PlayerId));
            var isle = islands.Find(m.IslandId);
            if (isle == null) return;
            isle.PlayerCount = (ushort)Math.Max(0, isle.PlayerCount - 1);
            islands.Update(isle);
            Touch(isle.Id);
        }

        /// <summary>Back to the player's island, or its last one, or the fullest starter island with
        /// room, or a new starter island.</summary>
        string JoinWorld(Identity caller, Reducer.JoinWorld a)
        {
            var me = PlayerOf(caller);
            var error = CanTravel(me);
            if (error != null) return error;
            var isle = islands.Find(members.Find(me.Id)?.IslandId ?? me.LastIslandId);
            if (isle == null || (isle.PlayerCount >= Limits.MaxIslandPlayers && members.Find(me.Id)?.IslandId != isle.Id))
                isle = islands.Filter(i => i.Kind == StarterKind && i.PlayerCount < Limits.MaxIslandPlayers)
                    .OrderByDescending(i => i.PlayerCount).FirstOrDefault();
            if (isle == null)
            {
                uint seed;
                do seed = (uint)rng.NextInt64(uint.MaxValue + 1L); while (islands.Count(i => i.Seed == seed) > 0);
                isle = IslandFor(seed, StarterKind);
            }
            return Enter(me, isle);
        }

        /// <summary>The island with that seed, made if nobody has been there yet.</summary>
        string GoToIsland(Identity caller, Reducer.GoToIsland a)
        {
            var me = PlayerOf(caller);
            return CanTravel(me) ?? Enter(me, IslandFor(a.Seed, SeededKind));
        }

        string Dock(Identity caller, Reducer.Dock a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            if (members.Find(me.Id) == null) return NotInWorld;
            var isle = islands.Find(a.IslandId);
            return isle == null ? "no such island" : Enter(me, isle);
        }

        string SetSail(Identity caller, Reducer.SetSail a)
        {
            var me = PlayerOf(caller);
            var m = me == null ? null : members.Find(me.Id);
            if (m == null) return NotInWorld;
            if (m.AtSea) return "already at sea";
            var t = ThrottleOf(me.Id);
            if (Within(t.LastSailAt, Limits.SailCooldownMs)) return "wait a moment before setting sail again";
            t.LastSailAt = Now;
            throttles.Update(t);
            m.AtSea = true;
            members.Update(m);
            return null;
        }

        string LeaveWorld(Identity caller, Reducer.LeaveWorld a)
        {
            var me = PlayerOf(caller);
            var m = me == null ? null : members.Find(me.Id);
            if (m != null) Leave(m);
            return null;
        }

        #endregion

        #region Presence

        /// <summary>Kept at most every Limits.PresenceMinIntervalMs; the server's own velocity comes from
        /// the motion anchor, moved every Limits.MotionWindowMs.</summary>
        string UpdatePresence(Identity caller, Reducer.UpdatePresence a)
        {
            var me = PlayerOf(caller);
            var m = me == null ? null : members.Find(me.Id);
            if (m == null) return null;
            var t = ThrottleOf(me.Id);
            if (Within(t.LastPresenceAt, Limits.PresenceMinIntervalMs)) return null;
            t.LastPresenceAt = Now;
            if (m.AtSea && m.CellKey != CellAt(a.X, a.Z))
            {
                m.CellKey = CellAt(a.X, a.Z);
                members.Update(m);
            }
            presence.Update(new Presence(me.Id, m.IslandId, m.CellKey, a.X, a.Y, a.Z, a.Yaw, a.Pitch, a.Vx, a.Vy, a.Vz, a.Anim,
                a.HeldItemId, a.LureX, a.LureY, a.LureZ, a.Tension, a.ShotSeq, Now));
            var motion = motions.Find(me.Id);
            if (motion == null) motions.Insert(new Motion(me.Id, a.X, a.Z, Now, 0, 0));
            else if (!Within(motion.AnchorAt, Limits.MotionWindowMs))
            {
                float dt = (NowMs - Ms(motion.AnchorAt)) / 1000f;
                motions.Update(new Motion(me.Id, a.X, a.Z, Now, (a.X - motion.AnchorX) / dt, (a.Z - motion.AnchorZ) / dt));
            }
            if (!Within(t.LastSeenAccruedAt, Limits.LastSeenAccrueMs))
            {
                t.LastSeenAccruedAt = Now;
                me.LastSeen = m.LastSeen = Now;
                players.Update(me);
                members.Update(m);
            }
            throttles.Update(t);
            return null;
        }

        /// <summary>Only the fish's owner poses it, at most every Limits.FishPoseMinIntervalMs; a live
        /// fish's clock restarts with each pose.</summary>
        string UpdateFishPose(Identity caller, Reducer.UpdateFishPose a)
        {
            var me = PlayerOf(caller);
            var f = fish.Find(a.FishId);
            if (me == null || f == null || f.OwnerId != me.Id || f.State == (byte)FishState.Banked) return null;
            var t = ThrottleOf(me.Id);
            if (Within(t.LastFishPoseAt, Limits.FishPoseMinIntervalMs)) return null;
            t.LastFishPoseAt = Now;
            throttles.Update(t);
            f.X = a.X; f.Y = a.Y; f.Z = a.Z; f.Yaw = a.Yaw; f.Anim = a.Anim;
            if (Alive(f)) f.UpdatedAt = Now;
            fish.Update(f);
            return null;
        }

        #endregion

        #region Fish

        static bool Alive(Fish f) => f.State == (byte)FishState.Hooked || f.State == (byte)FishState.Attacking;

        static float Distance(Presence p, Fish f)
        {
            float dx = p.X - f.X, dy = p.Y - f.Y, dz = p.Z - f.Z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        void DeleteFish(Fish f)
        {
            fish.Delete(f);
            seaFish.Delete(seaFish.Find(f.Id));
        }

        /// <summary>Why the player may not hook now, or null. Live fish are capped per player, per
        /// island and per sea cell.</summary>
        string CanHook(Player me, out IslandMember m)
        {
            m = me == null ? null : members.Find(me.Id);
            if (m == null) return NotInWorld;
            if (states.Find(me.Id)?.Alive != true) return "you're dead";
            if (Within(ThrottleOf(me.Id).LastHookAt, Limits.HookCooldownMs)) return "too soon — let the water settle";
            if (fish.Count(f => f.OwnerId == me.Id && Alive(f)) >= Limits.MaxLiveFishPerPlayer) return "deal with the fish you have first";
            var here = m;
            bool crowded = here.AtSea
                ? fish.Count(f => Alive(f) && f.CellKey == here.CellKey && seaFish.Find(f.Id) != null) >= Limits.MaxLiveFishPerSeaCell
                : fish.Count(f => Alive(f) && f.IslandId == here.IslandId) >= Limits.MaxLiveFishPerIsland;
            return crowded ? "too many fish in the water here — try again soon" : null;
        }

        /// <summary>The bite: weight and variant by Economy, hit points by FishCombat; the fish stays on
        /// the line (Hooked) at the lure until land_fish or lose_fish.</summary>
        void Hook(Player me, IslandMember m, ushort speciesId)
        {
            var t = ThrottleOf(me.Id);
            t.LastHookAt = Now;
            throttles.Update(t);
            int weightG = Economy.KgToGrams(Economy.RollWeightKg(Species.Get(speciesId), rng.NextDouble()));
            byte variant = Economy.RollVariant(rng.NextDouble());
            int hp = FishCombat.MaxHp(speciesId, weightG);
            var p = presence.Find(me.Id);
            var f = fish.Insert(new Fish(fish.NextId(), m.AtSea ? 0 : m.IslandId, m.CellKey, me.Id, speciesId, (uint)weightG, variant,
                hp, hp, (byte)FishState.Hooked, p?.LureX ?? 0, p?.LureY ?? 0, p?.LureZ ?? 0, 0, 0, 0, 0, 0, Now, Now));
            if (m.AtSea) seaFish.Insert(new SeaFish(f.Id));
        }

        string HookFish(Identity caller, Reducer.HookFish a)
        {
            if (!Spots.Exists(a.Spot)) return "no fish at that spot";
            var me = PlayerOf(caller);
            var error = CanHook(me, out var m);
            if (error == null) Hook(me, m, Spots.Roll(a.Spot, rng.NextDouble()));
            return error;
        }

        /// <summary>No spot: Angling decides from the server's state (at sea, the motion anchor's speed,
        /// the trolling rig, the depth band under the lure) and Catch rolls from that method's pool.</summary>
        string HookFishHere(Identity caller, Reducer.HookFishHere a)
        {
            var me = PlayerOf(caller);
            var error = CanHook(me, out var m);
            if (error != null) return error;
            var p = presence.Find(me.Id);
            if (p == null) return "cast into the water first";
            var motion = motions.Find(me.Id);
            float speed = motion == null || !Within(motion.AnchorAt, Limits.MotionStaleMs) ? 0f : Angling.Speed(motion.Vx, motion.Vz);
            bool troll = Owns(HaulOf(me.Id), Shop.TrollingRigId);
            var band = WaterDepth.Band(WaterDepth.At(p.LureX, p.LureZ,
                (cx, cz) => islands.Filter(i => i.CellX == cx && i.CellZ == cz).FirstOrDefault()?.Seed));
            if (!Angling.Classify(m.AtSea, speed, troll, band, out var method)) return Angling.Refusal(m.AtSea, speed, troll, band);
            Hook(me, m, Catch.Roll(method, band, rng.NextDouble()));
            return null;
        }

        /// <summary>A live fish must have fought at least Economy.MinFightMs; a fish killed on the line
        /// comes in as it is. At most Limits.MaxLandingsPerMinute land in any minute.</summary>
        string LandFish(Identity caller, Reducer.LandFish a)
        {
            var me = PlayerOf(caller);
            var f = fish.Find(a.FishId);
            if (me == null || f == null || f.OwnerId != me.Id || (f.State != (byte)FishState.Hooked && f.State != (byte)FishState.Dead))
                return "no fish on the line";
            if (f.State == (byte)FishState.Hooked && a.ElapsedMs < Economy.MinFightMs((int)f.WeightG)) return "that fight was too quick";
            var t = ThrottleOf(me.Id);
            if (!Within(t.LandingWindowStart, 60_000))
            {
                t.LandingWindowStart = Now;
                t.LandingsInWindow = 0;
            }
            if (t.LandingsInWindow >= Limits.MaxLandingsPerMinute) return "too many catches — slow down";
            t.LandingsInWindow++;
            throttles.Update(t);
            if (f.State == (byte)FishState.Hooked) f.State = (byte)FishState.Attacking;
            var p = presence.Find(me.Id);
            if (p != null) { f.X = p.X; f.Y = p.Y; f.Z = p.Z; }
            f.UpdatedAt = Now;
            fish.Update(f);
            return null;
        }

        string LoseFish(Identity caller, Reducer.LoseFish a)
        {
            var me = PlayerOf(caller);
            var f = fish.Find(a.FishId);
            if (me != null && f != null && f.OwnerId == me.Id && f.State != (byte)FishState.Banked) DeleteFish(f);
            return null;
        }

        /// <summary>Hits each player landed in the current Limits.HitMinIntervalMs (one shot).</summary>
        readonly Dictionary<ulong, int> shotHits = new();

        /// <summary>Anyone may hit a live fish with a weapon of theirs; hits within
        /// Limits.HitMinIntervalMs count as one shot, up to the weapon's pellets (a shotgun's land together);
        /// a sea fish from within Limits.SeaHitRangeM; the last hit kills it and prices it by Economy.Value.</summary>
        string HitFish(Identity caller, Reducer.HitFish a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            var f = fish.Find(a.FishId);
            if (f == null || !Alive(f)) return "that fish is gone";
            if (a.Hits == 0) return null;
            if (!Owns(HaulOf(me.Id), a.WeaponItemId) || !Weapons.TryGet(a.WeaponItemId, out var w)) return "you don't have that";
            var p = presence.Find(me.Id);
            if (seaFish.Find(f.Id) != null && (p == null || Distance(p, f) > Limits.SeaHitRangeM)) return "too far away";
            var t = ThrottleOf(me.Id);
            if (!Within(t.LastHitAt, Limits.HitMinIntervalMs)) { t.LastHitAt = Now; throttles.Update(t); shotHits[me.Id] = 0; }
            shotHits.TryGetValue(me.Id, out int shot);
            int hits = Math.Min(a.Hits, Math.Max(1, w.Pellets) - shot);
            if (hits <= 0) return null;
            shotHits[me.Id] = shot + hits;
            f.Hp = Math.Max(0, f.Hp - w.Damage * hits);
            if (f.Hp == 0)
            {
                f.State = (byte)FishState.Dead;
                f.KilledBy = me.Id;
                f.ValueCoins = Economy.Value(f.SpeciesId, (int)f.WeightG, f.Variant);
            }
            f.UpdatedAt = Now;
            fish.Update(f);
            return null;
        }

        /// <summary>A dead fish within Limits.GrabRadiusM is banked for its value by whoever grabs it;
        /// its body goes after Limits.BankedFishTtlMs.</summary>
        string GrabFish(Identity caller, Reducer.GrabFish a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            var f = fish.Find(a.FishId);
            if (f == null || f.State != (byte)FishState.Dead) return "nothing to grab";
            var p = presence.Find(me.Id);
            if (p == null || Distance(p, f) > Limits.GrabRadiusM) return "too far away";
            f.State = (byte)FishState.Banked;
            f.GrabbedBy = me.Id;
            f.UpdatedAt = Now;
            fish.Update(f);
            Pay(HaulOf(me.Id), f.ValueCoins);
            catchLog.Insert(new CatchLog(catchLog.NextId(), f.OwnerId, f.Id, f.SpeciesId, f.WeightG, f.Variant, f.ValueCoins, me.Id, Now));
            return null;
        }

        /// <summary>A bite, capped at the fish's FishCombat.ContactDamage, one per
        /// FishCombat.ContactCooldownMs. At 0 HP the player dies, loses Store.DeathLoss of the pocket
        /// and may respawn after FishCombat.RespawnDelayMs.</summary>
        string ReportDamage(Identity caller, Reducer.ReportDamage a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            var s = states.Find(me.Id);
            var f = fish.Find(a.FishId);
            if (f == null || !Alive(f)) return "that fish is gone";
            if (!s.Alive || Within(s.LastDamageAt, FishCombat.ContactCooldownMs)) return null;
            var p = presence.Find(me.Id);
            if (seaFish.Find(f.Id) != null && (p == null || Distance(p, f) > Limits.SeaContactRangeM)) return null;
            int dmg = Math.Min(a.Amount, FishCombat.ContactDamage(f.SpeciesId, (int)f.WeightG));
            if (dmg <= 0) return null;
            s.LastDamageAt = s.UpdatedAt = Now;
            s.Hp = Math.Max(0, s.Hp - dmg);
            if (s.Hp == 0)
            {
                s.Alive = false;
                s.Deaths++;
                s.RespawnAt = After(FishCombat.RespawnDelayMs);
                ulong haul = HaulOf(me.Id);
                Pay(haul, -Store.DeathLoss(wallets.Find(haul)?.Coins ?? 0, ProtectionOf(haul)));
            }
            states.Update(s);
            return null;
        }

        string Respawn(Identity caller, Reducer.Respawn a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            var s = states.Find(me.Id);
            if (s.Alive) return "you're alive";
            if (NowMs < Ms(s.RespawnAt)) return "not yet";
            s.Hp = FishCombat.PlayerMaxHp;
            s.Alive = true;
            s.UpdatedAt = Now;
            states.Update(s);
            return null;
        }

        #endregion

        #region Economy

        /// <summary>Whose wallet, gear and perks a player uses: its account's (the id of the player the
        /// account was made for) once linked, else its own.</summary>
        ulong HaulOf(ulong playerId) => accountLinks.Find(playerId)?.AccountId ?? playerId;

        bool Owns(ulong haul, ushort itemId) => gear.Count(g => g.PlayerId == haul && g.ItemId == itemId) > 0;

        ushort SkinOf(ulong haul) =>
            gear.Filter(g => g.PlayerId == haul && g.Equipped && Skins.IsSkin(g.ItemId)).FirstOrDefault()?.ItemId ?? Skins.DefaultId;

        /// <summary>Adds to (or takes from) a wallet; earnings also count toward Lifetime.</summary>
        void Pay(ulong haul, long delta)
        {
            var w = wallets.Find(haul) ?? new Wallet(haul, 0, 0, Now);
            w.Coins += delta;
            if (delta > 0) w.Lifetime += delta;
            w.UpdatedAt = Now;
            wallets.Update(w);
        }

        Perks PerksOf(ulong account) => perks.Find(account) ?? perks.Insert(new Perks(account, 0, 0, 0, false));

        byte ProtectionOf(ulong account)
        {
            var p = perks.Find(account);
            return p == null ? ServerPerks.None
                : p.PremiumUntilMs > NowMs ? ServerPerks.PremiumProtection
                : p.BasicUntilMs > NowMs ? ServerPerks.BasicProtection
                : ServerPerks.None;
        }

        string Buy(Identity caller, Reducer.Buy a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            ulong haul = HaulOf(me.Id);
            if (!Shop.TryGet(a.ItemId, out var it) || !it.ForSale) return "that's not for sale";
            if (Owns(haul, a.ItemId)) return "you already have the " + it.Name;
            if ((wallets.Find(haul)?.Coins ?? 0) < it.Price) return $"not enough fish — {it.Name} costs {it.Price:N0}";
            gear.Insert(new Gear(gear.NextId(), haul, a.ItemId, false));
            Pay(haul, -it.Price);
            return null;
        }

        /// <summary>Outfits priced by Store.DoubloonPrice, paid from the account's doubloons.</summary>
        string BuyWithDoubloons(Identity caller, Reducer.BuyWithDoubloons a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            ulong haul = HaulOf(me.Id);
            long price = Store.DoubloonPrice(a.ItemId);
            if (price <= 0 || !Shop.TryGet(a.ItemId, out var it)) return "that's not sold for doubloons";
            if (Owns(haul, a.ItemId)) return "you already have the " + it.Name;
            var p = perks.Find(haul);
            if ((p?.Doubloons ?? 0) < price) return $"not enough doubloons — {it.Name} costs {price:N0}";
            p.Doubloons -= price;
            perks.Update(p);
            gear.Insert(new Gear(gear.NextId(), haul, a.ItemId, false));
            return null;
        }

        /// <summary>One item worn per slot: equipping takes the slot's other item off; a skin shows on
        /// the player's island membership.</summary>
        string Equip(Identity caller, Reducer.Equip a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            ulong haul = HaulOf(me.Id);
            if (!Owns(haul, a.ItemId) || !Shop.TryGet(a.ItemId, out var it)) return "you don't have that";
            foreach (var g in gear.Filter(g => g.PlayerId == haul))
            {
                if (!Shop.TryGet(g.ItemId, out var other) || other.Slot != it.Slot) continue;
                g.Equipped = g.ItemId == a.ItemId;
                gear.Update(g);
            }
            var m = members.Find(me.Id);
            if (m != null && Skins.IsSkin(a.ItemId)) { m.SkinItemId = a.ItemId; members.Update(m); }
            return null;
        }

        /// <summary>Roulette.ValidateBet within config's stakes, one spin per Limits.SpinCooldownMs; the
        /// wheel is rolled here, settled by Roulette.Payout and shown to the island as a roulette_spin.</summary>
        string SpinRoulette(Identity caller, Reducer.SpinRoulette a)
        {
            var me = PlayerOf(caller);
            var m = me == null ? null : members.Find(me.Id);
            if (m == null) return NotInWorld;
            var c = config.Find(0u);
            if (!Roulette.ValidateBet(a.BetKind, a.BetValue, a.Coins, c.RouletteMin, c.RouletteMax, out var error)) return error;
            ulong haul = HaulOf(me.Id);
            if ((wallets.Find(haul)?.Coins ?? 0) < a.Coins) return "not enough fish";
            var t = ThrottleOf(me.Id);
            if (Within(t.LastSpinAt, Limits.SpinCooldownMs)) return "the wheel is still spinning";
            t.LastSpinAt = Now;
            throttles.Update(t);
            int n = rng.Next(Roulette.Pockets);
            long payout = Roulette.Payout((BetKind)a.BetKind, a.BetValue, a.Coins, n);
            spins.Insert(new RouletteSpin(spins.NextId(), m.IslandId, me.Id, a.BetKind, a.BetValue, a.Coins, (byte)n, payout, Now));
            Pay(haul, payout - a.Coins);
            return null;
        }

        #endregion

        #region Account

        /// <summary>Makes the player part of the account, bringing its coins, gear and perks along.</summary>
        void Link(ulong playerId, ulong account)
        {
            ulong from = HaulOf(playerId);
            if (from != account)
            {
                var w = wallets.Find(from);
                if (w != null)
                {
                    Pay(account, w.Coins);
                    w.Coins = 0;
                    wallets.Update(w);
                }
                foreach (var g in gear.Filter(g => g.PlayerId == from))
                {
                    if (Owns(account, g.ItemId)) { gear.Delete(g); continue; }
                    g.PlayerId = account;
                    g.Equipped = false;
                    gear.Update(g);
                }
                var p = perks.Find(from);
                if (p != null)
                {
                    var into = PerksOf(account);
                    into.Doubloons += p.Doubloons;
                    into.BasicUntilMs = Math.Max(into.BasicUntilMs, p.BasicUntilMs);
                    into.PremiumUntilMs = Math.Max(into.PremiumUntilMs, p.PremiumUntilMs);
                    into.BonusPaid |= p.BonusPaid;
                    perks.Update(into);
                    perks.Delete(p);
                }
                foreach (var e in entitlements.Filter(e => e.AccountId == from)) { e.AccountId = account; entitlements.Update(e); }
                foreach (var l in accountLinks.Filter(l => l.AccountId == from)) { l.AccountId = account; accountLinks.Update(l); }
            }
            if (accountLinks.Find(account) == null && players.Find(account) != null) accountLinks.Insert(new AccountLink(account, account, Now));
            var link = accountLinks.Find(playerId);
            if (link == null) accountLinks.Insert(new AccountLink(playerId, account, Now));
            else if (link.AccountId != account) { link.AccountId = account; accountLinks.Update(link); }
        }

        /// <summary>A six-digit code made by the client, good for Limits.LinkCodeTtlMs.</summary>
        string CreateLinkCode(Identity caller, Reducer.CreateLinkCode a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            string code = a.Code ?? "";
            if (code.Length != 6 || !code.All(char.IsAsciiDigit)) return "A code is 6 digits.";
            var taken = linkCodes.Find(code);
            if (taken != null && taken.PlayerId != me.Id && NowMs < Ms(taken.ExpiresAt)) return "that code is in use — try again";
            foreach (var old in linkCodes.Filter(l => l.PlayerId == me.Id || l.Code == code)) linkCodes.Delete(old);
            linkCodes.Insert(new LinkCode(code, caller, me.Id, After(Limits.LinkCodeTtlMs)));
            return null;
        }

        /// <summary>Joins the code's account. The outcome is written to the caller's link_attempt
        /// ("" on success); Limits.LinkMaxFailures failures within Limits.LinkFailureWindowMs lock it.</summary>
        string RedeemLinkCode(Identity caller, Reducer.RedeemLinkCode a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            var at = linkAttempts.Find(me.Id) ?? new LinkAttempt(me.Id, 0, Now, "", Now);
            if (!Within(at.WindowStart, Limits.LinkFailureWindowMs))
            {
                at.Failures = 0;
                at.WindowStart = Now;
            }
            var code = linkCodes.Find(a.Code ?? "");
            if (at.Failures >= Limits.LinkMaxFailures) at.Message = "too many tries — wait 10 minutes and try again";
            else if (code == null || NowMs >= Ms(code.ExpiresAt) || code.PlayerId == me.Id)
            {
                at.Failures++;
                at.Message = "that code didn't work — check it on your other device";
            }
            else
            {
                Link(me.Id, HaulOf(code.PlayerId));
                linkCodes.Delete(code);
                at.Message = "";
            }
            at.At = Now;
            linkAttempts.Update(at);
            return null;
        }

        /// <summary>A nonce for the store Worker's sign-in, good for Limits.LoginNonceTtlMs.</summary>
        string BeginLogin(Identity caller, Reducer.BeginLogin a)
        {
            var me = PlayerOf(caller);
            if (me == null) return NotRegistered;
            if (string.IsNullOrEmpty(a.Nonce)) return "no nonce";
            if (loginNonces.Find(a.Nonce) != null) return "that nonce is taken";
            loginNonces.Insert(new LoginNonce(a.Nonce, me.Id, After(Limits.LoginNonceTtlMs)));
            return null;
        }

        string WorkerOnly(Identity caller) => storeService.Find(0u)?.Identity == caller ? null : "only the store service may do that";
        string AdminOnly(Identity caller) => config.Find(0u).Admin == caller ? null : "only the admin may do that";

        /// <summary>The Worker vouches for a platform sign-in: the nonce's player joins that login's
        /// account, or the login gets the player's.</summary>
        string LinkLogin(Identity caller, Reducer.LinkLogin a)
        {
            var error = WorkerOnly(caller);
            if (error != null) return error;
            var nonce = loginNonces.Find(a.Nonce ?? "");
            if (nonce == null || NowMs >= Ms(nonce.ExpiresAt)) return "that sign-in has expired";
            loginNonces.Delete(nonce);
            string key = a.Provider + ":" + a.Subject;
            var login = externalLogins.Find(key)
                ?? externalLogins.Insert(new ExternalLogin(key, HaulOf(nonce.PlayerId), a.Provider, a.Subject, Now));
            Link(nonce.PlayerId, login.AccountId);
            return null;
        }

        /// <summary>The Worker passes on a store notification: the entitlement it names is kept (the
        /// latest signed wins) and the account's perks follow from Store's products.</summary>
        string RecordStoreEvent(Identity caller, Reducer.RecordStoreEvent a)
        {
            var error = WorkerOnly(caller);
            if (error != null) return error;
            if (storeEvents.Find(a.NotificationId ?? "") != null) return null;
            if (players.Find(a.PlayerId) == null) return "no such player";
            ulong account = HaulOf(a.PlayerId);
            Link(a.PlayerId, account);
            storeEvents.Insert(new StoreEvent(a.NotificationId, a.Source, a.Environment, a.Type, a.Subtype, account, a.ProductId,
                a.TransactionId, a.OriginalTransactionId, a.ExpiresMs, a.RevokedMs, a.SignedMs, Now));
            string key = string.IsNullOrEmpty(a.OriginalTransactionId) ? a.TransactionId : a.OriginalTransactionId;
            var e = entitlements.Find(key);
            if (e != null && e.SignedMs > a.SignedMs) return null;
            bool wasActive = e != null && !e.Revoked, revoked = a.RevokedMs > 0;
            entitlements.Update(new Entitlement(key, account, a.Source, a.ProductId, a.ExpiresMs, revoked, a.SignedMs));
            var p = PerksOf(account);
            long pack = Store.DoubloonsIn(a.ProductId);
            if (e == null && !revoked) p.Doubloons += pack;
            else if (wasActive && revoked) p.Doubloons -= pack;
            byte tier = Store.TierOf(a.ProductId);
            long until = entitlements.Filter(x => x.AccountId == account && !x.Revoked && x.ProductId == a.ProductId)
                .Select(x => x.ActiveUntilMs).DefaultIfEmpty(0).Max();
            if (tier == ServerPerks.BasicProtection) p.BasicUntilMs = until;
            if (tier == ServerPerks.PremiumProtection)
            {
                p.PremiumUntilMs = until;
                if (!revoked && !p.BonusPaid)
                {
                    p.Doubloons += Store.PremiumSignupDoubloons;
                    p.BonusPaid = true;
                }
            }
            perks.Update(p);
            return null;
        }

        string AdminGrantCoins(Identity caller, Reducer.AdminGrantCoins a)
        {
            var error = AdminOnly(caller);
            if (error != null) return error;
            if (players.Find(a.PlayerId) == null) return "no such player";
            Pay(HaulOf(a.PlayerId), a.Coins);
            return null;
        }

        /// <summary>Clients older than this are told to update (VersionGate).</summary>
        string AdminSetMinClientVersion(Identity caller, Reducer.AdminSetMinClientVersion a)
        {
            var error = AdminOnly(caller);
            if (error != null) return error;
            clientGate.Update(new ClientGate(0, a.MinVersion ?? ""));
            return null;
        }

        string AdminSetStoreService(Identity caller, Reducer.AdminSetStoreService a)
        {
            var error = AdminOnly(caller);
            if (error != null) return error;
            string hex = (a.IdentityHex ?? "").Trim();
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) hex = hex[2..];
            if (hex.Length != 64 || !hex.All(char.IsAsciiHexDigit)) return "not an identity: " + a.IdentityHex;
            storeService.Update(new StoreService(0, new Identity(Convert.FromHexString(hex))));
            return null;
        }

        #endregion
    }
}
