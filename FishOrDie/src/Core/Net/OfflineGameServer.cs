/*
 * Runs the game locally with no network: every call checks its limits against Clock, changes the
 * state at once and queues its events; Pump later retires fish whose lifetime has run out and
 * raises everything queued, in order. A fish goes from Hook (Hooked) through LandFish (Attacking,
 * or Dead if killed on the line) or HitFish (Dead) to GrabFish (Banked) and then Despawn, each
 * step resetting the time its lifetime counts from. The random generator, the island list and the
 * cooldown timestamps are shared across these paths.
 */
using System;
using System.Collections.Generic;
using FishOrDie.Rules;

namespace FishOrDie.Core.Net
{
    /// <summary>
    /// The whole game on this machine: one local player on a world of islands made from seeds, under
    /// the same Rules and Limits as the shared server. Calls change the state at once; their events
    /// are queued and raised from Pump, on the caller's thread.
    /// </summary>
    public class OfflineGameServer : IGameServer
    {
        /// <summary>Seconds; the owner sets it from its own clock before every Pump. Every cooldown,
        /// delay and lifetime is measured on it.</summary>
        public double Clock { get; set; }

        /// <summary>The one player; spawn point id % 4 is 1.</summary>
        const ulong PlayerId = 1;

        /// <summary>
        /// Reply sent by every account call in the Account region, which this server can only
        /// refuse.
        /// </summary>
        const string OnlineOnly = "can't do that offline — it needs the online server";

        /// <summary>A fish and what the server keeps beside it.</summary>
        sealed class ServerFish
        {
            public FishInfo Info;
            public bool Landed;
            /// <summary>Clock ms of the last change its lifetime counts from.</summary>
            public double Since;
        }

        /// <summary>
        /// Kept for the parameterless JoinWorld, so the first island always comes from the seed the
        /// server was made with.
        /// </summary>
        readonly uint _seed;
        /// <summary>
        /// One generator shared by spot rolls, catch rolls, weights, variants and the roulette
        /// wheel, so the order of calls decides every outcome.
        /// </summary>
        readonly Random _rng;
        /// <summary>
        /// Raise appends here and Pump drains it, so an event raised by a handler during Pump still
        /// runs in that same Pump.
        /// </summary>
        readonly Queue<Action> _events = new Queue<Action>();
        readonly List<IslandInfo> _islands = new List<IslandInfo>();
        readonly Dictionary<ulong, ServerFish> _fish = new Dictionary<ulong, ServerFish>();
        readonly List<GearItem> _gear = new List<GearItem>();
        /// <summary>
        /// Clock-ms times of recent landings; LandFish keeps only the last 60 seconds of them for
        /// its per-minute cap.
        /// </summary>
        readonly List<double> _landings = new List<double>();
        PresenceSnapshot _presence;
        ulong _lastFishId, _lastSpinId;
        /// <summary>
        /// Reset to zero whenever a hit comes Limits.HitMinIntervalMs or more after _hitAt.
        /// </summary>
        int _shotHits;   // hits counted since _hitAt
        /// <summary>
        /// Negative infinity makes every cooldown check pass on first use, since Now minus it is
        /// always at least the cooldown.
        /// </summary>
        double _joinAt = double.NegativeInfinity, _sailAt = double.NegativeInfinity, _hookAt = double.NegativeInfinity,
               _hitAt = double.NegativeInfinity, _bittenAt = double.NegativeInfinity, _spinAt = double.NegativeInfinity,
               _diedAt = double.NegativeInfinity;

        public OfflineGameServer(int seed)
        {
            _seed = (uint)seed;
            _rng = new Random(seed);
            // The starter items arrive owned and equipped, so a new server already has a rod to
            // cast.
            foreach (var id in Shop.Starters) _gear.Add(new GearItem { ItemId = id, Equipped = true });
        }

        /// <summary>
        /// Clock is in seconds and every limit and Since is in milliseconds; Clock 2.5 gives Now
        /// 2500.
        /// </summary>
        double Now => Clock * 1000.0;
        /// <summary>
        /// Events are only queued here; nothing reaches a subscriber until the owner calls Pump.
        /// </summary>
        void Raise(Action e) => _events.Enqueue(e);

        public ConnState State { get; private set; } = ConnState.Disconnected;
        public ulong LocalPlayerId { get; private set; }
        public string DisplayName { get; private set; } = "";

        public void Connect(string displayName)
        {
            DisplayName = displayName ?? "";
            // A name longer than Limits.MaxNameLength is cut to that length rather than refused.
            if (DisplayName.Length > Limits.MaxNameLength) DisplayName = DisplayName.Substring(0, Limits.MaxNameLength);
            State = ConnState.Connected;
            LocalPlayerId = PlayerId;
            Raise(() => ConnectionChanged?.Invoke(ConnState.Connected, ""));
            Raise(() => LocalPlayerResolved?.Invoke());
        }

        public void Disconnect()
        {
            if (State == ConnState.Disconnected) return;
            // Leaving the connection also leaves the world and drops every fish.
            Island = null;
            AtSea = false;
            _fish.Clear();
            State = ConnState.Disconnected;
            Raise(() => ConnectionChanged?.Invoke(ConnState.Disconnected, ""));
        }

        public void Dispose()
        {
            Disconnect();
            _events.Clear();
        }

        /// <summary>Retires fish whose time is up, then raises every queued event in order.</summary>
        public void Pump()
        {
            // Expired ids are collected first and removed afterwards, because Despawn removes from
            // _fish and the dictionary can't change while it is being enumerated.
            var gone = new List<ulong>();
            foreach (var kv in _fish)
            {
                var f = kv.Value;
                // The lifetime depends on the fish's stage: Dead and Banked take their own limits
                // before Landed is looked at, so a landed fish that died uses DeadFishTtlMs, not
                // StaleFishTtlMs.
                int ttl = f.Info.State == FishState.Dead ? Limits.DeadFishTtlMs
                        : f.Info.State == FishState.Banked ? Limits.BankedFishTtlMs
                        : f.Landed ? Limits.StaleFishTtlMs : Limits.HookedFishTtlMs;
                // A fish with Since 1000 and a 5000 ms limit goes on the first Pump at Now 6000 or
                // later.
                if (Now - f.Since >= ttl) gone.Add(kv.Key);
            }
            // FishDespawned for these is queued before the loop below, so it is raised in this
            // same Pump.
            foreach (var id in gone) Despawn(id);
            while (_events.Count > 0) _events.Dequeue()();
        }

        public event Action<ConnState, string> ConnectionChanged;
        public event Action LocalPlayerResolved;

        #region World

        public bool InWorld => Island.HasValue;
        public bool AtSea { get; private set; }
        public IslandInfo? Island { get; private set; }
        public IReadOnlyList<IslandInfo> NearbyIslands => _islands;
        /// <summary>
        /// A fresh array each call, holding only the local player while in the world.
        /// </summary>
        public IReadOnlyList<WorldPlayer> Players => InWorld ? new[] { Me() } : Array.Empty<WorldPlayer>();

        WorldPlayer Me()
        {
            ushort skin = Skins.DefaultId;
            // The last equipped skin in gear order wins; with none, the default skin is shown.
            foreach (var g in _gear) if (g.Equipped && Skins.IsSkin(g.ItemId)) skin = g.ItemId;
            return new WorldPlayer
            {
                PlayerId = LocalPlayerId, Name = DisplayName, SkinItemId = skin, Connected = true,
                IslandId = Island.HasValue ? Island.Value.Id : 0, AtSea = AtSea,
            };
        }

        public bool TryGetPlayer(ulong playerId, out WorldPlayer p)
        {
            p = InWorld && playerId == LocalPlayerId ? Me() : default;
            return InWorld && playerId == LocalPlayerId;
        }

        /// <summary>The world's seed: the one this server was made with.</summary>
        public void JoinWorld() => JoinWorld(_seed);

        public void JoinWorld(uint seed)
        {
            // CanTravel reports its own failure and starts the travel cooldown when it passes.
            if (!CanTravel()) return;
            var isle = IslandFor(seed);
            Island = isle;
            AtSea = false;
            Raise(() => WorldJoined?.Invoke(isle));
        }

        public void GoToIsland(uint seed)
        {
            // Checked before CanTravel, so a call made outside the world doesn't use up the travel
            // cooldown.
            if (!InWorld) { WorldFailed("not in the world"); return; }
            if (CanTravel()) MoveTo(IslandFor(seed));
        }

        public void SetSail()
        {
            // A refused sail raises nothing, unlike the travel calls that raise WorldError.
            if (!InWorld || AtSea || Now - _sailAt < Limits.SailCooldownMs) return;
            _sailAt = Now;
            AtSea = true;
            Raise(() => AtSeaChanged?.Invoke(true));
        }

        public void Dock(ulong islandId)
        {
            if (!InWorld) { WorldFailed("not in the world"); return; }
            // Only islands already made by a join or a hop can be docked at.
            int i = _islands.FindIndex(x => x.Id == islandId);
            if (i < 0) { WorldFailed("no such island"); return; }
            MoveTo(_islands[i]);
        }

        public void LeaveWorld()
        {
            if (!InWorld) return;
            Island = null;
            AtSea = false;
            _fish.Clear();
            Raise(() => WorldLeft?.Invoke());
        }

        /// <summary>Joins and island hops share Limits.JoinCooldownMs.</summary>
        bool CanTravel()
        {
            if (State != ConnState.Connected) { WorldFailed("not connected"); return false; }
            // Joins and hops share one timestamp, so a hop right after a join waits out the same
            // Limits.JoinCooldownMs.
            if (Now - _joinAt < Limits.JoinCooldownMs) { WorldFailed("wait a moment before travelling again"); return false; }
            _joinAt = Now;
            return true;
        }

        void MoveTo(IslandInfo isle)
        {
            Island = isle;
            // Arriving from sea first raises AtSeaChanged(false), then IslandChanged, in that
            // order in Pump.
            if (AtSea) { AtSea = false; Raise(() => AtSeaChanged?.Invoke(false)); }
            Raise(() => IslandChanged?.Invoke(isle));
        }

        /// <summary>The island with this seed; a new seed gets the next grid cell east of the first.</summary>
        IslandInfo IslandFor(uint seed)
        {
            // A known seed returns the same island again, keeping its cell and Id.
            foreach (var known in _islands) if (known.Seed == seed) return known;
            // New islands sit in a row along CellZ 0: with two islands known, a third seed gets
            // cell (2, 0) and Id 3.
            int cx = _islands.Count;
            WorldGrid.Origin(cx, 0, out float ox, out float oz);
            var isle = new IslandInfo
            {
                Id = (ulong)_islands.Count + 1, Seed = seed, CellX = cx, CellZ = 0, OriginX = ox, OriginZ = oz,
                Name = IslandNames.For(seed), PlayerCount = 0, Capacity = Limits.MaxIslandPlayers,
            };
            _islands.Add(isle);
            // Queued before the caller's own event, so listeners see the new list before
            // WorldJoined or IslandChanged.
            Raise(() => NearbyIslandsChanged?.Invoke());
            return isle;
        }

        void WorldFailed(string reason) => Raise(() => WorldError?.Invoke(reason));

        public event Action<IslandInfo> WorldJoined;
        public event Action<IslandInfo> IslandChanged;
        public event Action<bool> AtSeaChanged;
        public event Action NearbyIslandsChanged;
        public event Action<string> WorldError;
        public event Action WorldLeft;
        public event Action<WorldPlayer> PlayerSeen;
        public event Action<WorldPlayer> PlayerUpdated;
        public event Action<WorldPlayer> PlayerGone;

        #endregion

        #region Presence

        /// <summary>Kept for HookFishHere and the place a fish is landed; there is nobody to show it to.</summary>
        public void PublishPresence(in PresenceSnapshot p) => _presence = p;

        public void PublishFish(in FishSnapshot f)
        {
            // Snapshots for an unknown or already despawned fish are ignored.
            if (!_fish.TryGetValue(f.FishId, out var fish)) return;
            // Position is stored even for a fish that is not landed; LandFish later replaces it
            // with the player's own position.
            fish.Info.X = f.X; fish.Info.Y = f.Y; fish.Info.Z = f.Z;
            // A landed fish goes stale only when its owner stops posing it.
            if (fish.Landed && Alive(fish)) fish.Since = Now;
        }

        public event Action<ulong, PresenceSnapshot> RemotePresence;
        public event Action<ulong> RemotePresenceRemoved;
        public event Action<FishSnapshot> RemoteFish;

        #endregion

        #region Fish

        public IEnumerable<FishInfo> Fish
        {
            get { foreach (var f in _fish.Values) yield return f.Info; }
        }

        public void HookFish(ushort spotId, uint castSeq)
        {
            // An unknown spot is refused without touching the hook cooldown, since only Hook sets
            // _hookAt.
            if (!Spots.Exists(spotId)) { HookFailed(castSeq, "no fish at that spot"); return; }
            if (CanHook(castSeq)) Hook(castSeq, Spots.Roll(spotId, _rng.NextDouble()));
        }

        /// <summary>No spot: Angling decides from the last presence (aboard, boat speed, the depth
        /// band under the lure) and Catch rolls from that method's pool.</summary>
        public void HookFishHere(uint castSeq)
        {
            if (!CanHook(castSeq)) return;
            // Everything below is judged from the last published presence, however old it is.
            var p = _presence;
            bool aboard = p.Anim == PlayerAnim.Boating;
            float speed = Angling.Speed(p.Vx, p.Vz);
            bool troll = Owns(Shop.TrollingRigId);
            // SeedAt lets the depth lookup find which island, if any, owns a cell.
            var band = WaterDepth.Band(WaterDepth.At(p.LureX, p.LureZ, SeedAt));
            if (!Angling.Classify(aboard, speed, troll, band, out var method))
                HookFailed(castSeq, Angling.Refusal(aboard, speed, troll, band));
            else Hook(castSeq, Catch.Roll(method, band, _rng.NextDouble()));
        }

        /// <summary>
        /// Null for a cell with no island built on it yet.
        /// </summary>
        uint? SeedAt(int cx, int cz)
        {
            foreach (var isle in _islands) if (isle.CellX == cx && isle.CellZ == cz) return isle.Seed;
            return null;
        }

        bool CanHook(uint castSeq)
        {
            // Only Hooked and Attacking fish count toward Limits.MaxLiveFishPerPlayer; dead and
            // banked ones don't.
            int live = 0;
            foreach (var f in _fish.Values) if (Alive(f)) live++;
            // Checked in this order, so a dead player outside the world is told "not in the world"
            // first.
            string why = !InWorld ? "not in the world"
                : Hp <= 0 ? "you're dead"
                : Now - _hookAt < Limits.HookCooldownMs ? "too soon — let the water settle"
                : live >= Limits.MaxLiveFishPerPlayer ? "deal with the fish you have first"
                : null;
            if (why != null) HookFailed(castSeq, why);
            return why == null;
        }

        /// <summary>The bite: weight and variant by Economy, hit points by FishCombat; the fish stays
        /// on the line (Hooked) until LandFish or LoseFish.</summary>
        void Hook(uint castSeq, ushort speciesId)
        {
            _hookAt = Now;
            // Weight is rolled in kilograms and stored in whole grams, the unit every limit and
            // value here takes.
            int weightG = Economy.KgToGrams(Economy.RollWeightKg(Species.Get(speciesId), _rng.NextDouble()));
            byte variant = Economy.RollVariant(_rng.NextDouble());
            int hp = FishCombat.MaxHp(speciesId, weightG);
            var f = new ServerFish
            {
                Since = Now,
                Info = new FishInfo
                {
                    FishId = ++_lastFishId, OwnerId = LocalPlayerId, SpeciesId = speciesId, Variant = variant,
                    WeightG = weightG, Hp = hp, MaxHp = hp, State = FishState.Hooked,
                    X = _presence.LureX, Y = _presence.LureY, Z = _presence.LureZ,
                },
            };
            // The fish starts at the lure of the last presence, and its lifetime counts from this
            // hook.
            _fish[f.Info.FishId] = f;
            var h = new HookedFish
            {
                FishId = f.Info.FishId, CastSeq = castSeq, SpeciesId = speciesId, Variant = variant,
                WeightG = weightG, Hp = hp, MaxHp = hp,
            };
            // h is a copy made now, so the queued FishHooked carries the roll even if the fish
            // changes before Pump.
            Raise(() => FishHooked?.Invoke(h));
        }

        void HookFailed(uint castSeq, string reason) => Raise(() => HookRejected?.Invoke(castSeq, reason));

        /// <summary>A live fish must have fought at least Economy.MinFightMs; a fish killed on the line
        /// comes in as it is. At most Limits.MaxLandingsPerMinute land in any minute.</summary>
        public void LandFish(ulong fishId, int elapsedMs)
        {
            // A fish that is missing, already landed or banked all get the same refusal.
            if (!_fish.TryGetValue(fishId, out var f) || f.Landed || f.Info.State == FishState.Banked)
            { Failed("land_fish", "no fish on the line"); return; }
            // The minimum fight time applies only to a fish still Hooked; a Dead fish skips it.
            if (f.Info.State == FishState.Hooked && elapsedMs < Economy.MinFightMs(f.Info.WeightG))
            { Failed("land_fish", "that fight was too quick"); return; }
            // A sliding 60-second window: a landing at Now 10000 stops counting at Now 70000.
            _landings.RemoveAll(t => Now - t >= 60_000);
            if (_landings.Count >= Limits.MaxLandingsPerMinute) { Failed("land_fish", "too many catches — slow down"); return; }
            _landings.Add(Now);
            f.Landed = true;
            f.Since = Now;
            // A live fish comes ashore Attacking; a fish killed on the line stays Dead and can be
            // grabbed.
            if (f.Info.State == FishState.Hooked) f.Info.State = FishState.Attacking;
            // The landed fish is placed at the player's position, not at the lure.
            f.Info.X = _presence.X; f.Info.Y = _presence.Y; f.Info.Z = _presence.Z;
            var info = f.Info;
            Raise(() => FishSpawned?.Invoke(info));
        }

        public void LoseFish(ulong fishId, LoseReason reason)
        {
            // Every stage but Banked is removed for any reason; reason itself isn't used.
            if (_fish.TryGetValue(fishId, out var f) && f.Info.State != FishState.Banked) Despawn(fishId);
        }

        /// <summary>Damage is the weapon's per hit. Hits within Limits.HitMinIntervalMs count as one shot:
        /// up to the weapon's pellets (a shotgun's land together), the rest are dropped.</summary>
        public void HitFish(ulong fishId, ushort weaponItemId, int hits)
        {
            if (!_fish.TryGetValue(fishId, out var f) || !Alive(f) || hits <= 0) return;
            if (!Owns(weaponItemId) || !Weapons.TryGet(weaponItemId, out var w)) return;
            // A hit more than HitMinIntervalMs after the last counted one starts a new shot.
            if (Now - _hitAt >= Limits.HitMinIntervalMs) { _hitAt = Now; _shotHits = 0; }
            // With 8 pellets, a first call of 5 hits counts 5 and a second call of 6 within the
            // interval counts 3; a weapon with 0 pellets still counts 1 hit per shot.
            hits = Math.Min(hits, Math.Max(1, w.Pellets) - _shotHits);
            if (hits <= 0) return;
            _shotHits += hits;
            // Hp floors at 0, so an overkill reads as exactly 0.
            f.Info.Hp = Math.Max(0, f.Info.Hp - w.Damage * hits);
            int hp = f.Info.Hp;
            Raise(() => FishHpChanged?.Invoke(fishId, hp, LocalPlayerId));
            if (hp > 0) return;
            f.Info.State = FishState.Dead;
            // Value is fixed at death, and GrabFish later pays this stored amount.
            f.Info.ValueCoins = Economy.Value(f.Info.SpeciesId, f.Info.WeightG, f.Info.Variant);
            f.Since = Now;
            long value = f.Info.ValueCoins;
            Raise(() => FishDied?.Invoke(fishId, LocalPlayerId, value));
        }

        /// <summary>A dead, landed fish is banked for its value; its body goes after
        /// Limits.BankedFishTtlMs.</summary>
        public void GrabFish(ulong fishId)
        {
            // Only a fish that is both dead and landed can be grabbed, which makes a second grab
            // fail.
            if (!_fish.TryGetValue(fishId, out var f) || f.Info.State != FishState.Dead || !f.Landed)
            { Failed("grab_fish", "nothing to grab"); return; }
            f.Info.State = FishState.Banked;
            f.Since = Now;
            long coins = f.Info.ValueCoins;
            Raise(() => FishGrabbed?.Invoke(fishId, LocalPlayerId, coins));
            // FishGrabbed is queued before WalletChanged, so listeners see the grab first.
            Pay(coins, WalletReason.Grab);
        }

        /// <summary>A bite, capped at the fish's FishCombat.ContactDamage, one per
        /// FishCombat.ContactCooldownMs. At 0 HP the player dies and loses Store.DeathLoss of the pocket.</summary>
        public void TakeDamage(ulong fishId, int amount)
        {
            // A bite while on cooldown is dropped entirely, without clipping it to what remains.
            if (Hp <= 0 || !_fish.TryGetValue(fishId, out var f) || !Alive(f) || Now - _bittenAt < FishCombat.ContactCooldownMs) return;
            // A request above the species' contact damage is cut down to it; a zero result below
            // does not start the cooldown.
            int dmg = Math.Min(amount, FishCombat.ContactDamage(f.Info.SpeciesId, f.Info.WeightG));
            if (dmg <= 0) return;
            _bittenAt = Now;
            Hp = Math.Max(0, Hp - dmg);
            int hp = Hp;
            Raise(() => HpChanged?.Invoke(LocalPlayerId, hp));
            if (hp > 0) return;
            _diedAt = Now;
            // The loss is worked out from the pocket and protection at the moment of death, then
            // paid as a negative amount.
            long lost = Store.DeathLoss(Coins, Protection);
            Raise(() => PlayerDied?.Invoke(LocalPlayerId, lost));
            Pay(-lost, WalletReason.Death);
        }

        /// <summary>Refused until FishCombat.RespawnDelayMs after death; the client asks again.</summary>
        public void Respawn()
        {
            // Ignored while alive or too soon after death, so the same call has to be repeated
            // until it succeeds.
            if (Hp > 0 || Now - _diedAt < FishCombat.RespawnDelayMs) return;
            Hp = FishCombat.PlayerMaxHp;
            Raise(() => PlayerRespawned?.Invoke(LocalPlayerId));
            Raise(() => HpChanged?.Invoke(LocalPlayerId, FishCombat.PlayerMaxHp));
        }

        /// <summary>
        /// The two stages in which a fish can still be hit, bite, count toward the live cap or be
        /// kept fresh by PublishFish.
        /// </summary>
        static bool Alive(ServerFish f) => f.Info.State == FishState.Hooked || f.Info.State == FishState.Attacking;

        void Despawn(ulong fishId)
        {
            _fish.Remove(fishId);
            Raise(() => FishDespawned?.Invoke(fishId));
        }

        void Failed(string call, string reason) => Raise(() => ReducerFailed?.Invoke(call, reason));

        public event Action<HookedFish> FishHooked;
        public event Action<uint, string> HookRejected;
        public event Action<FishInfo> FishSpawned;
        public event Action<ulong, int, ulong> FishHpChanged;
        public event Action<ulong, ulong, long> FishDied;
        public event Action<ulong, ulong, long> FishGrabbed;
        public event Action<ulong> FishDespawned;
        public event Action<ulong, int> HpChanged;
        public event Action<ulong, long> PlayerDied;
        public event Action<ulong> PlayerRespawned;

        #endregion

        #region Economy

        public long Coins { get; private set; }
        public int Hp { get; private set; } = FishCombat.PlayerMaxHp;
        public IReadOnlyList<GearItem> Gear => _gear;

        /// <summary>
        /// Owning is enough for HitFish and the trolling check; being equipped isn't required.
        /// </summary>
        bool Owns(ushort itemId) => _gear.Exists(g => g.ItemId == itemId);

        void Pay(long delta, WalletReason reason)
        {
            Coins += delta;
            long balance = Coins;
            Raise(() => WalletChanged?.Invoke(balance, delta, reason));
        }

        void GearUpdated()
        {
            // A copy, so the queued GearChanged doesn't see edits made before Pump runs.
            var gear = _gear.ToArray();
            Raise(() => GearChanged?.Invoke(gear));
        }

        public void Buy(ushort itemId)
        {
            // Checks go in this order, so an item that isn't for sale is refused before ownership
            // or price are looked at.
            if (!Shop.TryGet(itemId, out var it) || !it.ForSale) { EconomyFailed("that's not for sale"); return; }
            if (Owns(itemId)) { EconomyFailed("you already have the " + it.Name); return; }
            if (Coins < it.Price) { EconomyFailed($"not enough fish — {it.Name} costs {it.Price:N0}"); return; }
            _gear.Add(new GearItem { ItemId = itemId });
            GearUpdated();
            Pay(-it.Price, WalletReason.Purchase);
        }

        /// <summary>One item worn per slot: equipping takes the slot's other item off.</summary>
        public void Equip(ushort itemId)
        {
            if (!Owns(itemId) || !Shop.TryGet(itemId, out var it)) { EconomyFailed("you don't have that"); return; }
            // Every item in the same slot is rewritten, equipped only if it is the chosen one;
            // items the Shop doesn't know are left as they are.
            for (int i = 0; i < _gear.Count; i++)
                if (Shop.TryGet(_gear[i].ItemId, out var other) && other.Slot == it.Slot)
                    _gear[i] = new GearItem { ItemId = _gear[i].ItemId, Equipped = _gear[i].ItemId == itemId };
            GearUpdated();
        }

        /// <summary>Roulette.ValidateBet within Limits' stakes, one spin per Limits.SpinCooldownMs; the
        /// wheel is rolled here and settled by Roulette.Payout.</summary>
        public void SpinRoulette(byte betKind, byte betValue, long coins)
        {
            if (!Roulette.ValidateBet(betKind, betValue, coins, Limits.RouletteMinBet, Limits.RouletteMaxBet, out var error))
            { EconomyFailed(error); return; }
            if (Coins < coins) { EconomyFailed("not enough fish"); return; }
            if (Now - _spinAt < Limits.SpinCooldownMs) { EconomyFailed("the wheel is still spinning"); return; }
            _spinAt = Now;
            // The pocket is a number from 0 up to Roulette.Pockets minus one.
            int n = _rng.Next(Roulette.Pockets);
            long payout = Roulette.Payout((BetKind)betKind, betValue, coins, n);
            var o = new RouletteOutcome
            {
                SpinId = ++_lastSpinId, PlayerId = LocalPlayerId, Number = (byte)n,
                BetKind = betKind, BetValue = betValue, BetCoins = coins, Payout = payout,
            };
            Raise(() => RouletteResolved?.Invoke(o));
            // Only the net change is paid: a 100 stake with a Payout of 0 moves the wallet by
            // -100, and with a Payout of 300 by +200.
            Pay(payout - coins, WalletReason.Roulette);
        }

        void EconomyFailed(string reason) => Raise(() => EconomyError?.Invoke(reason));

        public event Action<long, long, WalletReason> WalletChanged;
        public event Action<IReadOnlyList<GearItem>> GearChanged;
        public event Action<RouletteOutcome> RouletteResolved;
        public event Action<string> EconomyError;
        public event Action<string, string> ReducerFailed;

        #endregion

        #region Account

        // Accounts, links, doubloons and sign-in live on the online server only.
        public ulong AccountId => 0;
        public string LinkCode => "";
        public void CreateLinkCode() => Raise(() => LinkResult?.Invoke(OnlineOnly));
        public void RedeemLinkCode(string code) => Raise(() => LinkResult?.Invoke(OnlineOnly));
        public event Action<string> LinkCodeChanged;
        public event Action<string> LinkResult;
        public long Doubloons => 0;
        public long BasicUntilMs => 0;
        public long PremiumUntilMs => 0;
        public byte Protection => ServerPerks.None;
        public void BuyWithDoubloons(ushort itemId) => EconomyFailed(OnlineOnly);
        public void BeginLogin(string nonce, Action<string> done) => Raise(() => done?.Invoke(OnlineOnly));
        public event Action PerksChanged;

        #endregion
    }
}
