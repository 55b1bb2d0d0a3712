/*
 * Mirrors a shared game server reached through one SpacetimeDB DbConnection and turns its table
 * changes and reducer results into the IGameServer events. Open builds the connection and
 * registers one callback per table and reducer, each guarded so that only the current Conn's
 * callbacks act. Once connected, Opened subscribes to every table; when those rows arrive,
 * Subscribed checks the client version, resolves the local player, runs any deferred join or code
 * redemption and tracks the subject's island. Pump drives the callbacks, then raises the deaths it
 * collected with their coin losses. Drop forgets the connection and reports what it showed as
 * gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using SpacetimeDB;
using SpacetimeDB.Internal;
using SpacetimeDB.Types;
using UnityEngine;
using FishRow = SpacetimeDB.Types.Fish;

namespace FishOrDie.Net
{
    /// <summary>
    /// A client of the shared server over one DbConnection: calls go out as reducers, and the rows
    /// it sees come back as the game's events, raised from Pump on the caller's thread. The player's
    /// and the viewer's servers differ in how they connect and whose island they describe.
    /// </summary>
    public abstract class RemoteGameServer : IGameServer
    {
        public ServerConfig Config { get; }
        /// <summary>This client's identity in hex; "" until the server has issued one.</summary>
        public string IdentityHex { get; private set; } = "";

        /// <summary>
        /// Null when there is no connection. Every callback compares its own connection with this
        /// one, so callbacks from a dropped connection do nothing.
        /// </summary>
        protected DbConnection Conn { get; private set; }
        /// <summary>True once the subscribed rows are in the cache.</summary>
        protected bool Applied { get; private set; }

        /// <summary>
        /// The subject's current island, or null when it is not in the world; InWorld, AtSea and
        /// Island all read it.
        /// </summary>
        IslandInfo? _island;
        /// <summary>
        /// _atSea is the subject's at-sea flag as last reported. _wantWorld lets Track report a
        /// join; a successful join or WatchWorld sets it, and leaving clears it.
        /// </summary>
        bool _atSea, _wantWorld;
        /// <summary>
        /// Holds only the latest travel request made before the player was known. Resolve runs it
        /// once; LeaveWorld and Drop discard it.
        /// </summary>
        Action<RemoteReducers> _pendingJoin;
        /// <summary>
        /// _refused holds a failed RegisterPlayer reason for Resolve. _attempt holds the latest
        /// link_attempt message until the redeem result reads it. _redeem is a code held until the
        /// rows have arrived.
        /// </summary>
        string _refused, _attempt, _redeem;
        /// <summary>
        /// The player's own fish that was inserted already hooked, held for the next hook result to
        /// report.
        /// </summary>
        FishRow _hooked;
        IslandInfo[] _islands = Array.Empty<IslandInfo>();
        WorldPlayer[] _players = Array.Empty<WorldPlayer>();
        GearItem[] _gear = Array.Empty<GearItem>();
        /// <summary>
        /// Cast sequence numbers of hook calls still waiting for a result, oldest first.
        /// </summary>
        readonly Queue<uint> _casts = new Queue<uint>();
        /// <summary>
        /// BeginLogin callbacks by nonce; each is removed when the result for its nonce comes.
        /// </summary>
        readonly Dictionary<string, Action<string>> _logins = new Dictionary<string, Action<string>>();
        /// <summary>
        /// Deaths seen during this FrameTick, each with the wallet owner whose loss to look up and
        /// the event the death came in.
        /// </summary>
        readonly List<(ulong, ulong, EventContext)> _deaths = new List<(ulong, ulong, EventContext)>();
        /// <summary>
        /// Coins lost per wallet owner per event during this FrameTick; Pump pairs them with
        /// _deaths and then clears both.
        /// </summary>
        readonly Dictionary<(ulong, EventContext), long> _drops = new Dictionary<(ulong, EventContext), long>();

        protected RemoteGameServer(ServerConfig config)
        {
            Config = config;
        }

        /// <summary>Whose membership Island, AtSea and the world events follow.</summary>
        protected virtual ulong Subject => LocalPlayerId;

        /// <summary>
        /// Changed only through SetState, which also raises ConnectionChanged.
        /// </summary>
        public ConnState State { get; private set; } = ConnState.Disconnected;
        public ulong LocalPlayerId { get; private set; }
        public string DisplayName { get; protected set; } = "";

        public abstract void Connect(string displayName);

        public void Disconnect()
        {
            if (State == ConnState.Disconnected) return;
            // The world is kept here and _island is then cleared directly, so Disconnect raises no
            // WorldLeft.
            Drop(true);
            _island = null;
            SetState(ConnState.Disconnected, "");
        }

        public void Dispose() => Disconnect();

        /// <summary>Handles what the connection received, then raises the deaths it saw.</summary>
        public void Pump()
        {
            // FrameTick runs the table and reducer callbacks registered in Open, and that is where
            // _deaths and _drops fill.
            Conn?.FrameTick();
            foreach (var (id, haul, ctx) in _deaths)
                PlayerDied?.Invoke(id, _drops.TryGetValue((haul, ctx), out long lost) ? lost : 0);
            // Both lists are cleared every Pump, so a death never picks up a loss from a later
            // tick.
            _deaths.Clear();
            _drops.Clear();
            Tick();
        }

        /// <summary>Runs once per Pump, after the connection's events.</summary>
        protected virtual void Tick() { }

        /// <summary>Called with each token the server issues.</summary>
        protected virtual void Keep(string token) { }

        /// <summary>The connection ended or could not open.</summary>
        protected virtual void Dropped(string reason) => Fail(reason);

        /// <summary>The subscribed rows have arrived (again).</summary>
        protected virtual void Synced() { }

        /// <summary>A roster row changed.</summary>
        protected virtual void MemberChanged(ulong playerId) { }

        /// <summary>A player's presence row went.</summary>
        protected virtual void PresenceGone(ulong playerId) { }

        protected void SetState(ConnState state, string message)
        {
            State = state;
            // A null message is passed on as "".
            ConnectionChanged?.Invoke(state, message ?? "");
        }

        /// <summary>Ends the connection with an error; the caller makes a new one.</summary>
        protected void Fail(string reason)
        {
            SetState(ConnState.Error, reason);
            // The Error state is set before Drop. Passing false makes Drop raise WorldLeft if the
            // subject was in the world.
            Drop(false);
        }

        /// <summary>Opens a connection with this token (null for a new identity) and subscribes to
        /// every table once the server has said who this client is.</summary>
        protected void Open(string token)
        {
            // A reconnect keeps the Reconnecting state rather than showing Connecting; Opened does
            // the same for Connected.
            if (State != ConnState.Reconnecting) SetState(ConnState.Connecting, "");
            // Declared before Build so the connect-error lambda, which is given no connection, can
            // still compare it with Conn.
            DbConnection conn = null;
            conn = DbConnection.Builder().WithUri(Config.Uri).WithDatabaseName(Config.Database).WithToken(token)
                .OnConnect((c, identity, issued) => { if (c == Conn) Opened(c, identity, issued); })
                .OnConnectError(e => { if (conn == Conn) Dropped(e.Message); })
                .OnDisconnect((c, e) => { if (c == Conn) Dropped(e?.Message ?? "disconnected"); })
                .Build();
            // Assigned right after Build; every guard below compares against this value.
            Conn = conn;
            var db = conn.Db;
            // Gate rows that change after the first sync can fail a running client. Before Applied
            // is set, Subscribed makes the same check itself.
            Watch(conn, db.ClientGate, (ctx, old, g) => { if (Applied && TooOld()) Fail(VersionGate.UpdateMessage); });
            Watch(conn, db.Island, (ctx, old, r) =>
            {
                // The whole list is rebuilt from the cache on every insert, update or delete.
                _islands = db.Island.Iter().Select(RowMap.IslandOf).ToArray();
                NearbyIslandsChanged?.Invoke();
                // On a delete r is null, so the island id is read from the old row.
                if (_island.HasValue && (r ?? old).Id == _island.Value.Id) Track();
            });
            Watch(conn, db.IslandMember, (ctx, old, m) =>
            {
                _players = db.IslandMember.Iter().Select(RowMap.PlayerOf).ToArray();
                var p = RowMap.PlayerOf(m ?? old);
                // Per Watch, a null old row means an insert and a null new row means a delete.
                if (old == null) PlayerSeen?.Invoke(p);
                else if (m == null) PlayerGone?.Invoke(p);
                else PlayerUpdated?.Invoke(p);
                // Only the subject's own roster row can move Island, AtSea or the world state.
                if (p.PlayerId == Subject) Track();
                MemberChanged(p.PlayerId);
            });
            Watch(conn, db.Presence, (ctx, old, p) =>
            {
                // Deletes raise RemotePresenceRemoved for any player, the local one included;
                // updates are raised only for other players.
                if (p == null) { RemotePresenceRemoved?.Invoke(old.PlayerId); PresenceGone(old.PlayerId); }
                else if (p.PlayerId != LocalPlayerId) RemotePresence?.Invoke(p.PlayerId, RowMap.SnapOf(p));
            });
            Watch(conn, db.Fish, FishChanged);
            Watch(conn, db.PlayerState, (ctx, old, s) =>
            {
                // Inserts and deletes carry no before-and-after pair, so they raise nothing here.
                if (old == null || s == null) return;
                if (s.Hp != old.Hp) HpChanged?.Invoke(s.PlayerId, s.Hp);
                // The loss is looked up under HaulOf, the same wallet owner that the Wallet
                // callback keys _drops by.
                if (old.Alive && !s.Alive) _deaths.Add((s.PlayerId, HaulOf(s.PlayerId), ctx));
                else if (!old.Alive && s.Alive) PlayerRespawned?.Invoke(s.PlayerId);
            });
            Watch(conn, db.Wallet, (ctx, old, w) =>
            {
                if (w == null) return;
                // An insert counts from 0. For example, 500 to 200 gives -300, and an inserted
                // wallet holding 120 gives +120.
                long delta = w.Coins - (old?.Coins ?? 0);
                // Losses are recorded for every wallet, not only the local one, so any player's
                // death can report its loss.
                if (delta < 0) _drops[(w.PlayerId, ctx)] = -delta;
                if (w.PlayerId == Haul && delta != 0) WalletChanged?.Invoke(w.Coins, delta, ReasonOf(ctx));
            });
            Watch(conn, db.Gear, (ctx, old, g) =>
            {
                // On a delete g is null, so the old row decides whether the change belongs to the
                // local haul.
                if (g?.PlayerId != Haul && old?.PlayerId != Haul) return;
                ReadGear();
                GearChanged?.Invoke(_gear);
            });
            Watch(conn, db.RouletteSpin, (ctx, old, s) =>
            {
                // Only fresh inserts from live events count; rows delivered by the initial
                // subscription are not replayed as spins.
                if (old != null || s == null || ctx.Event is Event<Reducer>.SubscribeApplied) return;
                if (!_island.HasValue || s.IslandId != _island.Value.Id) return;
                RouletteResolved?.Invoke(new RouletteOutcome
                {
                    SpinId = s.Id, PlayerId = s.PlayerId, Number = s.Result, BetKind = s.BetKind,
                    BetValue = s.BetValue, BetCoins = s.BetCoins, Payout = s.Payout,
                });
            });
            Watch(conn, db.Perks, (ctx, old, p) => { if ((p ?? old).AccountId == Haul) PerksChanged?.Invoke(); });
            Watch(conn, db.AccountLink, (ctx, old, a) =>
            {
                // A link change can move the haul to another owner, so gear and perks are re-read
                // for the new one.
                if ((a ?? old).PlayerId != LocalPlayerId) return;
                ReadGear();
                GearChanged?.Invoke(_gear);
                PerksChanged?.Invoke();
            });
            Watch(conn, db.LinkAttempt, (ctx, old, a) =>
            {
                // Kept only when a reducer event wrote it, for the redeem result below to report.
                if (a != null && a.PlayerId == LocalPlayerId && ctx.Event is Event<Reducer>.Reducer) _attempt = a.Message;
            });

            var r = conn.Reducers;
            // The failure reason is saved; Resolve fails the connection with it if no player row
            // exists.
            r.OnRegisterPlayer += Live<Reducer.RegisterPlayer>(conn, (ctx, a) => _refused = Failure(ctx));
            // Every travel reducer goes through Travelled; only LeaveWorld passes leaving as true.
            r.OnJoinWorld += Live<Reducer.JoinWorld>(conn, (ctx, a) => Travelled(ctx, false));
            r.OnGoToIsland += Live<Reducer.GoToIsland>(conn, (ctx, a) => Travelled(ctx, false));
            r.OnSetSail += Live<Reducer.SetSail>(conn, (ctx, a) => Travelled(ctx, false));
            r.OnDock += Live<Reducer.Dock>(conn, (ctx, a) => Travelled(ctx, false));
            r.OnLeaveWorld += Live<Reducer.LeaveWorld>(conn, (ctx, a) => Travelled(ctx, true));
            // Economy reducers report only failures; their successes show up through the Wallet
            // and Gear rows.
            r.OnBuy += Live<Reducer.Buy>(conn, (ctx, a) => Spent(ctx));
            r.OnBuyWithDoubloons += Live<Reducer.BuyWithDoubloons>(conn, (ctx, a) => Spent(ctx));
            r.OnEquip += Live<Reducer.Equip>(conn, (ctx, a) => Spent(ctx));
            r.OnSpinRoulette += Live<Reducer.SpinRoulette>(conn, (ctx, a) => Spent(ctx));
            // Each hook result consumes one queued cast and any stashed hooked fish.
            r.OnHookFish += Live<Reducer.HookFish>(conn, (ctx, a) => Hooked(ctx));
            r.OnHookFishHere += Live<Reducer.HookFishHere>(conn, (ctx, a) => Hooked(ctx));
            r.OnCreateLinkCode += Live<Reducer.CreateLinkCode>(conn, (ctx, a) =>
            {
                string why = Failure(ctx);
                // On a failure the reason goes out as a link result, and LinkCode stays unchanged.
                if (why != null) { LinkResult?.Invoke(why); return; }
                LinkCode = a.Code;
                LinkCodeChanged?.Invoke(a.Code);
            });
            // A refused code still commits (the failure is counted), so its reason comes in link_attempt.
            r.OnRedeemLinkCode += Live<Reducer.RedeemLinkCode>(conn, (ctx, a) =>
            {
                // The reducer's own failure comes first, then the link_attempt message, then ""
                // for success.
                LinkResult?.Invoke(Failure(ctx) ?? _attempt ?? "");
                _attempt = null;
            });
            r.OnBeginLogin += Live<Reducer.BeginLogin>(conn, (ctx, a) =>
            {
                // Only nonces registered by BeginLogin are answered, each one once.
                if (_logins.Remove(a.Nonce, out var done)) done?.Invoke(Failure(ctx) ?? "");
            });
            conn.OnUnhandledReducerError += (ctx, e) =>
            {
                // Reports reducer failures that reach this handler by reducer name and message,
                // but only from the current connection.
                if (conn == Conn) ReducerFailed?.Invoke(((IReducerArgs)ctx.Event.Reducer).ReducerName, e.Message);
            };
        }

        /// <summary>One callback for a table's inserts (old null), updates and deletes (row null),
        /// while the connection is the live one.</summary>
        void Watch<TRow>(DbConnection conn, RemoteTableHandle<EventContext, TRow> table, Action<EventContext, TRow, TRow> changed)
            where TRow : class, SpacetimeDB.BSATN.IStructuralReadWrite, new()
        {
            // Watch applies the same conn == Conn guard to all three callbacks.
            table.OnInsert += (ctx, row) => { if (conn == Conn) changed(ctx, null, row); };
            table.OnUpdate += (ctx, old, row) => { if (conn == Conn) changed(ctx, old, row); };
            table.OnDelete += (ctx, row) => { if (conn == Conn) changed(ctx, row, null); };
        }

        /// <summary>
        /// Live applies the same guard to reducer handlers.
        /// </summary>
        Action<ReducerEventContext, T> Live<T>(DbConnection conn, Action<ReducerEventContext, T> handler) =>
            (ctx, args) => { if (conn == Conn) handler(ctx, args); };

        /// <summary>
        /// Null whenever the reducer did not fail.
        /// </summary>
        static string Failure(ReducerEventContext ctx) => ctx.Event.Status is Status.Failed f ? f.Reason : null;

        /// <summary>
        /// Any event that is not a reducer, such as a subscription being applied, counts as Sync.
        /// For example, a wallet change made by SpinRoulette is reported as Roulette.
        /// </summary>
        static WalletReason ReasonOf(EventContext ctx) => !(ctx.Event is Event<Reducer>.Reducer r) ? WalletReason.Sync
            : r.ReducerEvent.Reducer switch
            {
                Reducer.GrabFish => WalletReason.Grab,
                Reducer.SpinRoulette => WalletReason.Roulette,
                Reducer.Buy or Reducer.BuyWithDoubloons => WalletReason.Purchase,
                Reducer.ReportDamage => WalletReason.Death,
                Reducer.AdminGrantCoins => WalletReason.Admin,
                _ => WalletReason.Sync,
            };

        void Opened(DbConnection conn, Identity identity, string token)
        {
            // Set before Keep and the state change, so handlers already see the identity.
            IdentityHex = identity.ToString();
            Keep(token);
            if (State != ConnState.Reconnecting) SetState(ConnState.Connected, "");
            conn.SubscriptionBuilder()
                .OnApplied(ctx => { if (conn == Conn) Subscribed(); })
                .OnError((ctx, e) => { if (conn == Conn) Dropped(e.Message); })
                .SubscribeToAllTables();
        }

        /// <summary>
        /// True if any gate row makes VersionGate.IsTooOld report the running Application.version
        /// as too old.
        /// </summary>
        bool TooOld() => Conn.Db.ClientGate.Iter().Any(g => VersionGate.IsTooOld(Application.version, g.MinVersion));

        void Subscribed()
        {
            // Set before the check so that later ClientGate changes are also checked by the gate
            // watcher.
            Applied = true;
            if (TooOld()) { Fail(VersionGate.UpdateMessage); return; }
            // Resolve comes before Synced and Track because Track's default Subject is
            // LocalPlayerId.
            Resolve();
            Synced();
            Track();
        }

        /// <summary>Finds this identity's player; a connection that registered and has none fails.</summary>
        void Resolve()
        {
            // Looks up the player row keyed by this connection's identity.
            var me = Conn.Db.Player.Identity.Find(Conn.Identity.Value);
            if (me == null)
            {
                // With no refusal on record, LocalPlayerId is left as it was and nothing is
                // raised.
                if (_refused != null) Fail(_refused);
                return;
            }
            LocalPlayerId = me.Id;
            ReadGear();
            LocalPlayerResolved?.Invoke();
            GearChanged?.Invoke(_gear);
            // The current balance goes out with a delta of 0 as a Sync.
            WalletChanged?.Invoke(Coins, 0, WalletReason.Sync);
            PerksChanged?.Invoke();
            var join = _pendingJoin;
            // Cleared before invoking, so the request cannot run twice.
            _pendingJoin = null;
            // The events raised just above may have dropped the connection, so Conn is checked
            // again.
            if (Conn != null) join?.Invoke(Conn.Reducers);
            string code = _redeem;
            _redeem = null;
            if (Conn != null && code != null) Conn.Reducers.RedeemLinkCode(code);
        }

        /// <summary>Forgets the connection and what it showed: its fish and presences go; the
        /// world too unless kept.</summary>
        protected void Drop(bool keepWorld)
        {
            var conn = Conn;
            // Cleared before Disconnect so that callbacks fired by that call fail their conn ==
            // Conn guard.
            Conn = null;
            Applied = false;
            _pendingJoin = null;
            _casts.Clear();
            if (conn == null) return;
            conn.Disconnect();
            // Reads the old connection's cache so that listeners drop every fish and remote
            // presence it showed.
            foreach (var f in conn.Db.Fish.Iter()) FishDespawned?.Invoke(f.Id);
            foreach (var p in conn.Db.Presence.Iter()) if (p.PlayerId != LocalPlayerId) RemotePresenceRemoved?.Invoke(p.PlayerId);
            // With keepWorld set, or when not in the world, _island and WorldLeft are left alone.
            if (keepWorld || !_island.HasValue) return;
            _island = null;
            _atSea = false;
            WorldLeft?.Invoke();
        }

        public event Action<ConnState, string> ConnectionChanged;
        public event Action LocalPlayerResolved;

        #region World

        public bool InWorld => _island.HasValue;
        public bool AtSea => _island.HasValue && _atSea;
        public IslandInfo? Island => _island;
        public IReadOnlyList<IslandInfo> NearbyIslands => _islands;
        public IReadOnlyList<WorldPlayer> Players => _players;

        public bool TryGetPlayer(ulong playerId, out WorldPlayer p)
        {
            // Reads the cache directly; returns false when there is no connection or no roster
            // row.
            var m = Conn?.Db.IslandMember.PlayerId.Find(playerId);
            p = m == null ? default : RowMap.PlayerOf(m);
            return m != null;
        }

        /// <summary>Sent once the player is known; a join asked for while connecting waits for that.</summary>
        public virtual void JoinWorld() => Travel(r => r.JoinWorld());

        public virtual void JoinWorld(uint seed) => Travel(r => r.GoToIsland(seed));

        void Travel(Action<RemoteReducers> call)
        {
            // Sent now only when there is a connection, the player is known and the rows are
            // applied; otherwise this call replaces any earlier pending one.
            if (Conn != null && LocalPlayerId != 0 && Applied) call(Conn.Reducers);
            else _pendingJoin = call;
        }

        /// <summary>
        /// These send straight away and are dropped silently when there is no connection.
        /// </summary>
        public void GoToIsland(uint seed) => Conn?.Reducers.GoToIsland(seed);
        public void SetSail() => Conn?.Reducers.SetSail();
        public void Dock(ulong islandId) => Conn?.Reducers.Dock(islandId);

        public void LeaveWorld()
        {
            _pendingJoin = null;
            // Sent only while in the world; any pending join is discarded either way.
            if (InWorld) Conn?.Reducers.LeaveWorld();
        }

        void Travelled(ReducerEventContext ctx, bool leaving)
        {
            string why = Failure(ctx);
            // A failed travel leaves _wantWorld and the island unchanged.
            if (why != null) { WorldError?.Invoke(why); return; }
            _wantWorld = !leaving;
            if (!leaving) { Track(); return; }
            // When Track has already cleared the island after the roster row went, this returns,
            // so WorldLeft is not raised twice.
            if (!_island.HasValue) return;
            _island = null;
            WorldLeft?.Invoke();
        }

        /// <summary>The viewer wants the world as soon as it has someone to watch.</summary>
        protected void WatchWorld()
        {
            _wantWorld = true;
            Track();
        }

        /// <summary>Raises WorldJoined, IslandChanged, AtSeaChanged and WorldLeft as the subject's
        /// roster row moves.</summary>
        protected void Track()
        {
            // Nothing is tracked until a live connection has applied its rows.
            if (Conn == null || !Applied) return;
            // A Subject of 0 means no player yet, which counts as not in the world.
            var m = Subject == 0 ? null : Conn.Db.IslandMember.PlayerId.Find(Subject);
            if (m == null)
            {
                if (!_island.HasValue) return;
                _island = null;
                WorldLeft?.Invoke();
                return;
            }
            var row = Conn.Db.Island.Id.Find(m.IslandId);
            // If the island row is not in the cache, this returns and nothing changes.
            if (row == null) return;
            var info = RowMap.IslandOf(row);
            bool joined = _island.HasValue, moved = joined && _island.Value.Id != info.Id;
            // A roster row on its own does not join the world; a successful join or WatchWorld has
            // to ask for it first.
            if (!joined && !_wantWorld) return;
            _island = info;
            if (!joined)
            {
                // On joining, the at-sea flag is set without raising AtSeaChanged.
                _atSea = m.AtSea;
                WorldJoined?.Invoke(info);
                return;
            }
            // For example, moving from island 7 to island 9 while setting sail raises
            // IslandChanged(9) and then AtSeaChanged(true).
            if (moved) IslandChanged?.Invoke(info);
            if (m.AtSea == _atSea) return;
            _atSea = m.AtSea;
            AtSeaChanged?.Invoke(_atSea);
        }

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

        public void PublishPresence(in PresenceSnapshot p) =>
            Conn?.Reducers.UpdatePresence(p.X, p.Y, p.Z, p.Yaw, p.Pitch, p.Vx, p.Vy, p.Vz, (byte)p.Anim, p.HeldItemId,
                p.LureX, p.LureY, p.LureZ, p.Tension, p.ShotSeq);

        /// <summary>The wire carries no velocity.</summary>
        public void PublishFish(in FishSnapshot f) => Conn?.Reducers.UpdateFishPose(f.FishId, f.X, f.Y, f.Z, f.Yaw, (byte)f.Anim);

        public event Action<ulong, PresenceSnapshot> RemotePresence;
        public event Action<ulong> RemotePresenceRemoved;
        public event Action<FishSnapshot> RemoteFish;

        #endregion

        #region Fish

        /// <summary>
        /// A snapshot array from the cache; empty when there is no connection.
        /// </summary>
        public IEnumerable<FishInfo> Fish =>
            Conn == null ? Array.Empty<FishInfo>() : Conn.Db.Fish.Iter().Select(RowMap.InfoOf).ToArray();

        /// <summary>Spawns, hit points, deaths, banking and poses from the fish rows. The player's own
        /// fish on the line comes as FishHooked instead.</summary>
        void FishChanged(EventContext ctx, FishRow old, FishRow f)
        {
            if (f == null) { FishDespawned?.Invoke(old.Id); return; }
            var info = RowMap.InfoOf(f);
            if (old == null)
            {
                // Stashed for Hooked, which expects this row insert to have been seen before the
                // hook reducer's result arrives.
                if (LocalPlayerId != 0 && f.OwnerId == LocalPlayerId && info.State == FishState.Hooked) _hooked = f;
                else FishSpawned?.Invoke(info);
                return;
            }
            // HP changes are raised for every fish, whoever owns it.
            if (f.Hp != old.Hp) FishHpChanged?.Invoke(f.Id, f.Hp, f.KilledBy);
            // A change into Dead or Banked raises only that event; any other state or owner change
            // re-announces the fish as spawned.
            if (f.State != old.State && info.State == FishState.Dead) FishDied?.Invoke(f.Id, f.KilledBy, f.ValueCoins);
            else if (f.State != old.State && info.State == FishState.Banked) FishGrabbed?.Invoke(f.Id, f.GrabbedBy, f.ValueCoins);
            else if (f.State != old.State || f.OwnerId != old.OwnerId) FishSpawned?.Invoke(info);
            bool moved = f.X != old.X || f.Y != old.Y || f.Z != old.Z || f.Yaw != old.Yaw || f.Anim != old.Anim;
            // Pose changes of fish owned by the local player are not echoed back; PublishFish
            // sends those.
            if (moved && f.OwnerId != LocalPlayerId) RemoteFish?.Invoke(RowMap.FishSnapOf(f));
        }

        public void HookFish(ushort spotId, uint castSeq)
        {
            if (Conn == null) return;
            // Queued before the call so that the queue order matches the order of the results.
            _casts.Enqueue(castSeq);
            Conn.Reducers.HookFish(spotId);
        }

        public void HookFishHere(uint castSeq)
        {
            if (Conn == null) return;
            _casts.Enqueue(castSeq);
            Conn.Reducers.HookFishHere();
        }

        /// <summary>Results come back in call order, so each takes the oldest cast.</summary>
        void Hooked(ReducerEventContext ctx)
        {
            // 0 stands in for the cast when the queue is empty. For example, casts 4 then 5 give 4
            // to the first result and 5 to the second.
            uint cast = _casts.Count > 0 ? _casts.Dequeue() : 0;
            var f = _hooked;
            // Cleared for every result, so a stashed fish is never attached to a later cast.
            _hooked = null;
            string why = Failure(ctx);
            if (why != null) { HookRejected?.Invoke(cast, why); return; }
            // A success that inserted no own hooked fish raises nothing.
            if (f == null) return;
            FishHooked?.Invoke(new HookedFish
            {
                FishId = f.Id, CastSeq = cast, SpeciesId = f.SpeciesId, Variant = f.Variant,
                WeightG = (int)f.WeightG, Hp = f.Hp, MaxHp = f.MaxHp,
            });
        }

        /// <summary>
        /// A negative elapsed time is sent as 0.
        /// </summary>
        public void LandFish(ulong fishId, int elapsedMs) => Conn?.Reducers.LandFish(fishId, (uint)Math.Max(0, elapsedMs));

        /// <summary>The reason stays on this side.</summary>
        public void LoseFish(ulong fishId, LoseReason reason) => Conn?.Reducers.LoseFish(fishId);

        /// <summary>
        /// Hits are clamped to 0 through 255 so the byte cast cannot wrap; 300 is sent as 255.
        /// </summary>
        public void HitFish(ulong fishId, ushort weaponItemId, int hits) =>
            Conn?.Reducers.HitFish(fishId, weaponItemId, (byte)Math.Clamp(hits, 0, byte.MaxValue));

        public void GrabFish(ulong fishId) => Conn?.Reducers.GrabFish(fishId);
        public void TakeDamage(ulong fishId, int amount) => Conn?.Reducers.ReportDamage(fishId, amount);
        public void Respawn() => Conn?.Reducers.Respawn();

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

        /// <summary>Whose wallet, gear and perks the player uses: its account's once linked, else its own.</summary>
        ulong HaulOf(ulong playerId) => Conn?.Db.AccountLink.PlayerId.Find(playerId)?.AccountId ?? playerId;
        /// <summary>
        /// For example, player 12 linked to account 3 gives Haul 3, so wallet, gear and perks are
        /// read under 3; an unlinked player uses its own id.
        /// </summary>
        ulong Haul => HaulOf(LocalPlayerId);

        public long Coins => Conn?.Db.Wallet.PlayerId.Find(Haul)?.Coins ?? 0;
        /// <summary>
        /// Falls back to FishCombat.PlayerMaxHp when there is no row or no connection.
        /// </summary>
        public int Hp => Conn?.Db.PlayerState.PlayerId.Find(LocalPlayerId)?.Hp ?? FishCombat.PlayerMaxHp;
        public IReadOnlyList<GearItem> Gear => _gear;

        /// <summary>
        /// Dereferences Conn, so it is called only where a connection exists.
        /// </summary>
        void ReadGear() => _gear = Conn.Db.Gear.PlayerId.Filter(Haul)
            .Select(g => new GearItem { ItemId = g.ItemId, Equipped = g.Equipped }).ToArray();

        public void Buy(ushort itemId) => Conn?.Reducers.Buy(itemId);
        public void Equip(ushort itemId) => Conn?.Reducers.Equip(itemId);
        public void SpinRoulette(byte betKind, byte betValue, long coins) => Conn?.Reducers.SpinRoulette(betKind, betValue, coins);

        void Spent(ReducerEventContext ctx)
        {
            string why = Failure(ctx);
            if (why != null) EconomyError?.Invoke(why);
        }

        public event Action<long, long, WalletReason> WalletChanged;
        public event Action<IReadOnlyList<GearItem>> GearChanged;
        public event Action<RouletteOutcome> RouletteResolved;
        public event Action<string> EconomyError;
        public event Action<string, string> ReducerFailed;

        #endregion

        #region Account

        /// <summary>
        /// 0 when the player is unlinked or there is no connection.
        /// </summary>
        public ulong AccountId => Conn?.Db.AccountLink.PlayerId.Find(LocalPlayerId)?.AccountId ?? 0;
        /// <summary>
        /// Set from the code the server accepted; CreateLinkCode pads it to six digits, so 42 is
        /// sent as "000042".
        /// </summary>
        public string LinkCode { get; private set; } = "";

        /// <summary>Six digits, made here; the server keeps it for Limits.LinkCodeTtlMs.</summary>
        public void CreateLinkCode() => Conn?.Reducers.CreateLinkCode(RandomNumberGenerator.GetInt32(1_000_000).ToString("D6"));

        /// <summary>Its outcome comes in link_attempt, so a code given while connecting waits for the rows.</summary>
        public void RedeemLinkCode(string code)
        {
            // Needs Applied as well, so that the redeem result can find its link_attempt row;
            // otherwise Resolve sends the code later.
            if (Conn != null && Applied) Conn.Reducers.RedeemLinkCode(code);
            else _redeem = code;
        }

        public event Action<string> LinkCodeChanged;
        public event Action<string> LinkResult;

        /// <summary>
        /// Perks are read under the haul, so a linked player sees its account's perks.
        /// </summary>
        Perks MyPerks => Conn?.Db.Perks.AccountId.Find(Haul);

        public long Doubloons => MyPerks?.Doubloons ?? 0;
        public long BasicUntilMs => MyPerks?.BasicUntilMs ?? 0;
        public long PremiumUntilMs => MyPerks?.PremiumUntilMs ?? 0;

        /// <summary>The best tier whose time has not run out.</summary>
        public byte Protection
        {
            get
            {
                // Unix milliseconds, the same unit the Until fields are compared in.
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // Premium is checked first. For example, an expired premium with basic still
                // running gives BasicProtection, and both expired gives None.
                return PremiumUntilMs > now ? ServerPerks.PremiumProtection
                    : BasicUntilMs > now ? ServerPerks.BasicProtection : ServerPerks.None;
            }
        }

        public void BuyWithDoubloons(ushort itemId) => Conn?.Reducers.BuyWithDoubloons(itemId);

        /// <summary>done gets "" once the server holds the nonce, else the reason.</summary>
        public void BeginLogin(string nonce, Action<string> done)
        {
            // Without a connection the callback is answered at once and nothing is registered.
            if (Conn == null) { done?.Invoke("not connected"); return; }
            // A second call with the same nonce replaces the earlier callback, which is then never
            // invoked.
            _logins[nonce] = done;
            Conn.Reducers.BeginLogin(nonce);
        }

        public event Action PerksChanged;

        #endregion
    }
}
