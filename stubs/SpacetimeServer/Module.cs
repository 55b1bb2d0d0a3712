// Stand-in for the game's database module on the server: its tables in memory, one transaction at
// a time (a reducer call, a client coming or going, the scheduled sweep), and each subscriber's
// share of the row changes after every transaction.
using System;
using System.Collections.Generic;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using SpacetimeDB;
using SpacetimeDB.ClientApi;
using SpacetimeDB.Types;

namespace FishOrDie.Server
{
    sealed partial class Module
    {
        // The tables clients may subscribe to.
        readonly Table<AccountLink> accountLinks = new("account_link", r => r.PlayerId);
        readonly Table<CatchLog> catchLog = new("catch_log", r => r.Id);
        readonly Table<ClientGate> clientGate = new("client_gate", r => r.Id);
        readonly Table<Config> config = new("config", r => r.Id);
        readonly Table<Fish> fish = new("fish", r => r.Id);
        readonly Table<Gear> gear = new("gear", r => r.Id);
        readonly Table<Island> islands = new("island", r => r.Id);
        readonly Table<IslandMember> members = new("island_member", r => r.PlayerId);
        readonly Table<LinkAttempt> linkAttempts = new("link_attempt", r => r.PlayerId);
        readonly Table<Perks> perks = new("perks", r => r.AccountId);
        readonly Table<Player> players = new("player", r => r.Id);
        readonly Table<PlayerState> states = new("player_state", r => r.PlayerId);
        readonly Table<Presence> presence = new("presence", r => r.PlayerId);
        readonly Table<RouletteSpin> spins = new("roulette_spin", r => r.Id);
        readonly Table<Takeover> takeovers = new("takeover", r => r.PlayerId);
        readonly Table<Wallet> wallets = new("wallet", r => r.PlayerId);
        // The module's own tables.
        readonly Table<Entitlement> entitlements = new("entitlement", r => r.OriginalTransactionId);
        readonly Table<ExternalLogin> externalLogins = new("external_login", r => r.Key);
        readonly Table<SeaFish> seaFish = new("sea_fish", r => r.FishId);
        readonly Table<StoreEvent> storeEvents = new("store_event", r => r.NotificationId);
        readonly Table<StoreService> storeService = new("store_service", r => r.Id);
        readonly Table<SweepTimer> sweepTimer = new("sweep_timer", r => r.ScheduledId);
        readonly Table<Throttle> throttles = new("throttle", r => r.PlayerId);
        readonly Table<Motion> motions = new("motion", r => r.PlayerId);
        readonly Table<IslandActivity> activity = new("island_activity", r => r.IslandId);
        readonly Table<LoginNonce> loginNonces = new("login_nonce", r => r.Nonce);
        readonly Table<LinkCode> linkCodes = new("link_code", r => r.Code);

        readonly ITable[] tables;
        readonly HashSet<string> subscribable = new();
        readonly Dictionary<string, Func<Identity, byte[], string>> reducers = new();
        readonly List<Client> clients = new();
        /// <summary>
        /// One unseeded System.Random is shared by every transaction in this stub, whereas a
        /// SpacetimeDB reducer draws its random numbers from its own context's Rng.
        /// </summary>
        readonly Random rng = new();
        readonly object gate = new();

        /// <summary>The time of the running transaction.</summary>
        Timestamp Now;

        public Module(Identity admin)
        {
            tables = new ITable[] { accountLinks, catchLog, clientGate, config, fish, gear, islands, members, linkAttempts, perks,
                players, states, presence, spins, takeovers, wallets, entitlements, externalLogins, seaFish, storeEvents,
                storeService, sweepTimer, throttles, motions, activity, loginNonces, linkCodes };
            // The first 16 are the client tables.
            foreach (var t in tables.Take(16)) subscribable.Add(t.Name);
            RegisterReducers();
            Transact(null, 0, () =>
            {
                config.Insert(new Config(0, Limits.RouletteMinBet, Limits.RouletteMaxBet, admin));
                clientGate.Insert(new ClientGate(0, ""));
                // This stub only records the interval in this row and nothing here reads it back.
                // Sweep runs only when something outside calls it, whereas SpacetimeDB itself
                // calls a scheduled table's reducer at each interval.
                sweepTimer.Insert(new SweepTimer(1, new ScheduleAt.Interval(new TimeDuration(Limits.SweepIntervalMs * 1000L))));
                return null;
            });
        }

        long NowMs => Ms(Now);
        static long Ms(Timestamp t) => t.MicrosecondsSinceUnixEpoch / 1000;
        Timestamp After(long ms) => new Timestamp(Now.MicrosecondsSinceUnixEpoch + ms * 1000);
        /// <summary>Less than ms has passed since t.</summary>
        bool Within(Timestamp t, long ms) => NowMs - Ms(t) < ms;

        /// <summary>Runs one transaction: on a reason every change is undone, else each client is sent
        /// the changes its subscriptions see; the caller always gets its reducer's result.</summary>
        string Transact(Client caller, uint requestId, Func<string> body)
        {
            Now = Timestamp.Now;
            string error;
            try { error = body(); }
            catch (Exception e) { error = e.Message; }
            if (error != null) foreach (var t in tables) t.Rollback();
            var changes = tables.Select(t => (t.Name, Changes: t.Commit())).Where(t => t.Changes.Count > 0).ToList();
            foreach (var c in clients)
            {
                var seen = changes.Where(t => c.Tables.Contains(t.Name)).Select(t => new TableUpdate(t.Name,
                    t.Changes.Where(r => r.New != null).Select(r => r.New).ToList(),
                    t.Changes.Where(r => r.Old != null).Select(r => r.Old).ToList())).ToList();
                if (c == caller)
                    c.Send(new ServerMessage.ReducerResult(requestId, error == null ? new Status.Committed() : new Status.Failed(error), seen));
                else if (seen.Count > 0) c.Send(new ServerMessage.TransactionUpdate(seen));
            }
            return error;
        }

        /// <summary>Sends the rows of the tables the client had not subscribed to yet, as inserts.</summary>
        public void Subscribe(Client c, ClientMessage.Subscribe m)
        {
            lock (gate)
            {
                var fresh = new List<string>();
                foreach (var sql in m.Queries)
                {
                    // Only the plain "SELECT * FROM table" form is understood, so a query with a
                    // WHERE clause, which SpacetimeDB accepts, fails here. The first failing query
                    // sends a SubscriptionError, and none of that message's tables are added.
                    var table = Query.TableOf(sql, subscribable, out var error);
                    if (table == null) { c.Send(new ServerMessage.SubscriptionError(m.QueryId, error)); return; }
                    if (!c.Tables.Contains(table)) fresh.Add(table);
                }
                c.Tables.UnionWith(fresh);
                c.Send(new ServerMessage.SubscribeApplied(m.QueryId, tables.Where(t => fresh.Contains(t.Name))
                    .Select(t => new TableUpdate(t.Name, t.Snapshot().ToList(), new())).Where(u => u.Inserts.Count > 0).ToList()));
            }
        }

        public void Call(Client c, ClientMessage.CallReducer m)
        {
            lock (gate)
            {
                Transact(c, m.RequestId, () => reducers.TryGetValue(m.Reducer, out var reducer)
                    ? reducer(c.Identity, m.Args) : "no such reducer: " + m.Reducer);
            }
        }

        /// <summary>A client has said hello: its player, if it has one, is connected again.</summary>
        public void Connected(Client c)
        {
            lock (gate)
            {
                clients.Add(c);
                Transact(null, 0, () => SetConnected(c.Identity, true));
            }
        }

        /// <summary>A client has gone: its player stays on the island, disconnected, until the sweep.</summary>
        public void Disconnected(Client c)
        {
            lock (gate)
            {
                if (!clients.Remove(c) || clients.Any(o => o.Identity == c.Identity)) return;
                Transact(null, 0, () => SetConnected(c.Identity, false));
            }
        }

        string SetConnected(Identity who, bool connected)
        {
            var me = PlayerOf(who);
            var m = me == null ? null : members.Find(me.Id);
            if (m == null) return null;
            m.Connected = connected;
            m.LastSeen = Now;
            members.Update(m);
            return null;
        }

        /// <summary>The scheduled sweep (Limits.SweepIntervalMs): fish, spins, players, islands, codes
        /// and nonces whose time is up go.</summary>
        public void Sweep()
        {
            lock (gate)
            {
                Transact(null, 0, () =>
                {
                    foreach (var f in fish.Iter())
                    {
                        bool gone = (FishState)f.State switch
                        {
                            FishState.Dead => !Within(f.UpdatedAt, Limits.DeadFishTtlMs),
                            FishState.Banked => !Within(f.UpdatedAt, Limits.BankedFishTtlMs),
                            FishState.Attacking => !Within(f.UpdatedAt, Limits.StaleFishTtlMs),
                            _ => !Within(f.HookedAt, Limits.HookedFishTtlMs),
                        };
                        if (gone) DeleteFish(f);
                    }
                    foreach (var s in spins.Filter(s => !Within(s.SpunAt, Limits.SpinTtlMs))) spins.Delete(s);
                    foreach (var m in members.Filter(m => !m.Connected && !Within(m.LastSeen, Limits.DisconnectGraceMs))) Leave(m);
                    foreach (var p in presence.Iter())
                    {
                        var m = members.Find(p.PlayerId);
                        if ((m == null || !m.Connected) && !Within(p.UpdatedAt, Limits.PresenceGraceMs)) presence.Delete(p);
                    }
                    foreach (var isle in islands.Filter(i => i.PlayerCount == 0))
                    {
                        var a = activity.Find(isle.Id);
                        if (a != null && Within(a.LastActiveAt, isle.Kind == StarterKind ? Limits.StarterIslandIdleMs : Limits.SeededIslandIdleMs)) continue;
                        islands.Delete(isle);
                        activity.Delete(a);
                    }
                    foreach (var l in linkCodes.Filter(l => NowMs >= Ms(l.ExpiresAt))) linkCodes.Delete(l);
                    foreach (var n in loginNonces.Filter(n => NowMs >= Ms(n.ExpiresAt))) loginNonces.Delete(n);
                    return null;
                });
            }
        }
    }
}
