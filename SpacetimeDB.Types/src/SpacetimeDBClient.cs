/*
 * Gives client code typed access to each remote table and to the callback contexts that the
 * connection passes out. The RemoteTables constructor builds one handle per table from a shared
 * DbConnection and registers each with AddTable. Each handle's constructor builds its index
 * objects, passing itself in, and each index reads its key from a row through a GetKey override.
 * Every context class keeps only the connection (plus, for some, an event payload) and forwards
 * Db, Reducers, Procedures, identity and disconnect calls to it, so all contexts see the same
 * shared state.
 */
using System;

namespace SpacetimeDB.Types
{
    /// <summary>
    /// Declares no members of its own and only binds the RemoteBase behaviour to a connection; the
    /// internal constructor means only code in this assembly can create one.
    /// </summary>
    public sealed class RemoteProcedures : RemoteBase
    {
        internal RemoteProcedures(DbConnection conn) : base(conn)
        {
        }
    }

    /// <summary>
    /// Holds one readonly handle field per remote table, set once in the constructor and never
    /// reassigned, so callers can keep references to a handle for as long as the connection lives.
    /// </summary>
    public sealed class RemoteTables : RemoteTablesBase
    {
        public readonly AccountLinkHandle AccountLink;
        public readonly CatchLogHandle CatchLog;
        public readonly ClientGateHandle ClientGate;
        public readonly ConfigHandle Config;
        public readonly FishHandle Fish;
        public readonly GearHandle Gear;
        public readonly IslandHandle Island;
        public readonly IslandMemberHandle IslandMember;
        public readonly LinkAttemptHandle LinkAttempt;
        public readonly PerksHandle Perks;
        public readonly PlayerHandle Player;
        public readonly PlayerStateHandle PlayerState;
        public readonly PresenceHandle Presence;
        public readonly RouletteSpinHandle RouletteSpin;
        public readonly TakeoverHandle Takeover;
        public readonly WalletHandle Wallet;

        /// <summary>
        /// Each line assigns the new handle to its field and passes the result of that assignment
        /// to AddTable, so the instance the base class registers and the instance exposed through
        /// the field are the same object. A table added here without a matching AddTable call would
        /// be reachable through its field but unknown to the base class.
        /// </summary>
        public RemoteTables(DbConnection conn)
        {
            AddTable(AccountLink = new AccountLinkHandle(conn));
            AddTable(CatchLog = new CatchLogHandle(conn));
            AddTable(ClientGate = new ClientGateHandle(conn));
            AddTable(Config = new ConfigHandle(conn));
            AddTable(Fish = new FishHandle(conn));
            AddTable(Gear = new GearHandle(conn));
            AddTable(Island = new IslandHandle(conn));
            AddTable(IslandMember = new IslandMemberHandle(conn));
            AddTable(LinkAttempt = new LinkAttemptHandle(conn));
            AddTable(Perks = new PerksHandle(conn));
            AddTable(Player = new PlayerHandle(conn));
            AddTable(PlayerState = new PlayerStateHandle(conn));
            AddTable(Presence = new PresenceHandle(conn));
            AddTable(RouletteSpin = new RouletteSpinHandle(conn));
            AddTable(Takeover = new TakeoverHandle(conn));
            AddTable(Wallet = new WalletHandle(conn));
        }

        // ── account_link ───────────────────────────────────────────────────
        public sealed class AccountLinkHandle : RemoteTableHandle<EventContext, AccountLink>
        {
            public readonly AccountIdIndex AccountId;
            public readonly PlayerIdUniqueIndex PlayerId;

            /// <summary>
            /// This string, not the C# class name, names the server table the handle is bound to;
            /// renaming the class leaves it untouched, but editing the string points the handle at
            /// a different table.
            /// </summary>
            public override string RemoteTableName => "account_link";

            internal AccountLinkHandle(DbConnection conn) : base(conn)
            {
                // Indexes are built after the base constructor has run, so each one receives a
                // fully constructed handle as its table.
                AccountId = new AccountIdIndex(this);
                PlayerId = new PlayerIdUniqueIndex(this);
            }

            /// <summary>
            /// The primary key is the PlayerId column rather than a separate Id, returned as a
            /// boxed object; a row with PlayerId 7 yields a boxed 7UL, the same value the PlayerId
            /// unique index produces for that row.
            /// </summary>
            protected override object GetPrimaryKey(AccountLink row) => row.PlayerId;

            /// <summary>
            /// Built on the B-tree base rather than the unique base, so several link rows may share
            /// one AccountId, while each PlayerId appears at most once through the unique index
            /// below.
            /// </summary>
            public sealed class AccountIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(AccountLink row) => row.AccountId;

                public AccountIdIndex(AccountLinkHandle table) : base(table)
                {
                }
            }

            public sealed class PlayerIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(AccountLink row) => row.PlayerId;

                public PlayerIdUniqueIndex(AccountLinkHandle table) : base(table)
                {
                }
            }
        }

        // ── catch_log ──────────────────────────────────────────────────────
        public sealed class CatchLogHandle : RemoteTableHandle<EventContext, CatchLog>
        {
            public readonly FishIdIndex FishId;
            public readonly IdUniqueIndex Id;
            public readonly PlayerIdIndex PlayerId;

            public override string RemoteTableName => "catch_log";

            internal CatchLogHandle(DbConnection conn) : base(conn)
            {
                FishId = new FishIdIndex(this);
                Id = new IdUniqueIndex(this);
                PlayerId = new PlayerIdIndex(this);
            }

            /// <summary>
            /// Unlike account_link, catch_log uses its own Id column as primary key, and PlayerId
            /// and FishId are non-unique, so one player or one fish can appear in many log rows.
            /// </summary>
            protected override object GetPrimaryKey(CatchLog row) => row.Id;

            public sealed class FishIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(CatchLog row) => row.FishId;

                public FishIdIndex(CatchLogHandle table) : base(table)
                {
                }
            }

            public sealed class IdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(CatchLog row) => row.Id;

                public IdUniqueIndex(CatchLogHandle table) : base(table)
                {
                }
            }

            public sealed class PlayerIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(CatchLog row) => row.PlayerId;

                public PlayerIdIndex(CatchLogHandle table) : base(table)
                {
                }
            }
        }

        // ── client_gate ────────────────────────────────────────────────────
        public sealed class ClientGateHandle : RemoteTableHandle<EventContext, ClientGate>
        {
            public readonly IdUniqueIndex Id;

            public override string RemoteTableName => "client_gate";

            internal ClientGateHandle(DbConnection conn) : base(conn)
            {
                Id = new IdUniqueIndex(this);
            }

            protected override object GetPrimaryKey(ClientGate row) => row.Id;

            /// <summary>
            /// Keys here are uint rather than the ulong used by most other tables, so lookups
            /// through this index take a uint value.
            /// </summary>
            public sealed class IdUniqueIndex : UniqueIndexBase<uint>
            {
                protected override uint GetKey(ClientGate row) => row.Id;

                public IdUniqueIndex(ClientGateHandle table) : base(table)
                {
                }
            }
        }

        // ── config ─────────────────────────────────────────────────────────
        public sealed class ConfigHandle : RemoteTableHandle<EventContext, Config>
        {
            public readonly IdUniqueIndex Id;

            public override string RemoteTableName => "config";

            internal ConfigHandle(DbConnection conn) : base(conn)
            {
                Id = new IdUniqueIndex(this);
            }

            protected override object GetPrimaryKey(Config row) => row.Id;

            /// <summary>
            /// Like client_gate, config is keyed by a uint Id through a unique index, which is also
            /// the value GetPrimaryKey returns.
            /// </summary>
            public sealed class IdUniqueIndex : UniqueIndexBase<uint>
            {
                protected override uint GetKey(Config row) => row.Id;

                public IdUniqueIndex(ConfigHandle table) : base(table)
                {
                }
            }
        }

        // ── fish ───────────────────────────────────────────────────────────
        public sealed class FishHandle : RemoteTableHandle<EventContext, Fish>
        {
            /// <summary>
            /// CellKey, IslandId and OwnerId are B-tree indexes, so many fish can share a cell, an
            /// island or an owner; only Id is unique and it doubles as the primary key.
            /// </summary>
            public readonly CellKeyIndex CellKey;
            public readonly IdUniqueIndex Id;
            public readonly IslandIdIndex IslandId;
            public readonly OwnerIdIndex OwnerId;

            public override string RemoteTableName => "fish";

            internal FishHandle(DbConnection conn) : base(conn)
            {
                CellKey = new CellKeyIndex(this);
                Id = new IdUniqueIndex(this);
                IslandId = new IslandIdIndex(this);
                OwnerId = new OwnerIdIndex(this);
            }

            protected override object GetPrimaryKey(Fish row) => row.Id;

            public sealed class CellKeyIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(Fish row) => row.CellKey;

                public CellKeyIndex(FishHandle table) : base(table)
                {
                }
            }

            public sealed class IdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Fish row) => row.Id;

                public IdUniqueIndex(FishHandle table) : base(table)
                {
                }
            }

            public sealed class IslandIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(Fish row) => row.IslandId;

                public IslandIdIndex(FishHandle table) : base(table)
                {
                }
            }

            public sealed class OwnerIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(Fish row) => row.OwnerId;

                public OwnerIdIndex(FishHandle table) : base(table)
                {
                }
            }
        }

        // ── gear ───────────────────────────────────────────────────────────
        public sealed class GearHandle : RemoteTableHandle<EventContext, Gear>
        {
            public readonly IdUniqueIndex Id;
            /// <summary>
            /// Gear has two player-related indexes: PlayerId finds every gear row for a player,
            /// while ByPlayerItem narrows by both player and item in one key.
            /// </summary>
            public readonly PlayerIdIndex PlayerId;
            public readonly ByPlayerItemIndex ByPlayerItem;

            public override string RemoteTableName => "gear";

            internal GearHandle(DbConnection conn) : base(conn)
            {
                Id = new IdUniqueIndex(this);
                PlayerId = new PlayerIdIndex(this);
                ByPlayerItem = new ByPlayerItemIndex(this);
            }

            protected override object GetPrimaryKey(Gear row) => row.Id;

            public sealed class IdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Gear row) => row.Id;

                public IdUniqueIndex(GearHandle table) : base(table)
                {
                }
            }

            public sealed class PlayerIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(Gear row) => row.PlayerId;

                public PlayerIdIndex(GearHandle table) : base(table)
                {
                }
            }

            /// <summary>
            /// The key is a value tuple, compared element by element with PlayerId first, then
            /// ItemId; a row with PlayerId 5 and ItemId 3 yields (5UL, (ushort)3). Because this is
            /// a B-tree index and not a unique one, more than one gear row may share the same
            /// player and item pair.
            /// </summary>
            public sealed class ByPlayerItemIndex : BTreeIndexBase<(ulong, ushort)>
            {
                protected override (ulong, ushort) GetKey(Gear row) => (row.PlayerId, row.ItemId);

                public ByPlayerItemIndex(GearHandle table) : base(table)
                {
                }
            }
        }

        // ── island ─────────────────────────────────────────────────────────
        public sealed class IslandHandle : RemoteTableHandle<EventContext, Island>
        {
            /// <summary>
            /// CellKey and Seed are both unique here, unlike CellKey on fish, island_member and
            /// presence, so at most one island row exists per cell and per seed; Kind is a byte
            /// B-tree index shared by many islands.
            /// </summary>
            public readonly CellKeyUniqueIndex CellKey;
            public readonly IdUniqueIndex Id;
            public readonly KindIndex Kind;
            public readonly SeedUniqueIndex Seed;

            public override string RemoteTableName => "island";

            internal IslandHandle(DbConnection conn) : base(conn)
            {
                CellKey = new CellKeyUniqueIndex(this);
                Id = new IdUniqueIndex(this);
                Kind = new KindIndex(this);
                Seed = new SeedUniqueIndex(this);
            }

            protected override object GetPrimaryKey(Island row) => row.Id;

            public sealed class CellKeyUniqueIndex : UniqueIndexBase<ulong>
            {
                /// <summary>
                /// Returns the same CellKey value that other tables index non-uniquely, so an
                /// island row found here can be matched to fish, member and presence rows with the
                /// same ulong cell value.
                /// </summary>
                protected override ulong GetKey(Island row) => row.CellKey;

                public CellKeyUniqueIndex(IslandHandle table) : base(table)
                {
                }
            }

            public sealed class IdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Island row) => row.Id;

                public IdUniqueIndex(IslandHandle table) : base(table)
                {
                }
            }

            public sealed class KindIndex : BTreeIndexBase<byte>
            {
                protected override byte GetKey(Island row) => row.Kind;

                public KindIndex(IslandHandle table) : base(table)
                {
                }
            }

            public sealed class SeedUniqueIndex : UniqueIndexBase<uint>
            {
                protected override uint GetKey(Island row) => row.Seed;

                public SeedUniqueIndex(IslandHandle table) : base(table)
                {
                }
            }
        }

        // ── island_member ──────────────────────────────────────────────────
        public sealed class IslandMemberHandle : RemoteTableHandle<EventContext, IslandMember>
        {
            /// <summary>
            /// Only PlayerId is unique in island_member, so a player has at most one membership
            /// row, while a cell or an island can hold many members.
            /// </summary>
            public readonly CellKeyIndex CellKey;
            public readonly IslandIdIndex IslandId;
            public readonly PlayerIdUniqueIndex PlayerId;

            public override string RemoteTableName => "island_member";

            internal IslandMemberHandle(DbConnection conn) : base(conn)
            {
                CellKey = new CellKeyIndex(this);
                IslandId = new IslandIdIndex(this);
                PlayerId = new PlayerIdUniqueIndex(this);
            }

            /// <summary>
            /// The primary key is PlayerId, matching the unique index, so the membership row for a
            /// player is identified by that player's id and not by any island value.
            /// </summary>
            protected override object GetPrimaryKey(IslandMember row) => row.PlayerId;

            public sealed class CellKeyIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(IslandMember row) => row.CellKey;

                public CellKeyIndex(IslandMemberHandle table) : base(table)
                {
                }
            }

            public sealed class IslandIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(IslandMember row) => row.IslandId;

                public IslandIdIndex(IslandMemberHandle table) : base(table)
                {
                }
            }

            public sealed class PlayerIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(IslandMember row) => row.PlayerId;

                public PlayerIdUniqueIndex(IslandMemberHandle table) : base(table)
                {
                }
            }
        }

        // ── link_attempt ───────────────────────────────────────────────────
        public sealed class LinkAttemptHandle : RemoteTableHandle<EventContext, LinkAttempt>
        {
            public readonly PlayerIdUniqueIndex PlayerId;

            public override string RemoteTableName => "link_attempt";

            internal LinkAttemptHandle(DbConnection conn) : base(conn)
            {
                PlayerId = new PlayerIdUniqueIndex(this);
            }

            /// <summary>
            /// link_attempt holds at most one row per PlayerId, and that id is both its only index
            /// and its primary key.
            /// </summary>
            protected override object GetPrimaryKey(LinkAttempt row) => row.PlayerId;

            public sealed class PlayerIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(LinkAttempt row) => row.PlayerId;

                public PlayerIdUniqueIndex(LinkAttemptHandle table) : base(table)
                {
                }
            }
        }

        // ── perks ──────────────────────────────────────────────────────────
        public sealed class PerksHandle : RemoteTableHandle<EventContext, Perks>
        {
            /// <summary>
            /// Perks are keyed by AccountId, not PlayerId; since account_link lets several players
            /// share an AccountId, every player linked to one account resolves to the same single
            /// perks row.
            /// </summary>
            public readonly AccountIdUniqueIndex AccountId;

            public override string RemoteTableName => "perks";

            internal PerksHandle(DbConnection conn) : base(conn)
            {
                AccountId = new AccountIdUniqueIndex(this);
            }

            protected override object GetPrimaryKey(Perks row) => row.AccountId;

            public sealed class AccountIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Perks row) => row.AccountId;

                public AccountIdUniqueIndex(PerksHandle table) : base(table)
                {
                }
            }
        }

        // ── player ─────────────────────────────────────────────────────────
        public sealed class PlayerHandle : RemoteTableHandle<EventContext, Player>
        {
            /// <summary>
            /// Player has two unique keys, the numeric Id used as primary key and the Identity
            /// value, so a row can be found either by id or by connection identity.
            /// </summary>
            public readonly IdUniqueIndex Id;
            public readonly IdentityUniqueIndex Identity;

            public override string RemoteTableName => "player";

            internal PlayerHandle(DbConnection conn) : base(conn)
            {
                Id = new IdUniqueIndex(this);
                // The this. qualifier makes clear that the field is assigned, because the field
                // has the same name as the Identity type used elsewhere in this class.
                this.Identity = new IdentityUniqueIndex(this);
            }

            protected override object GetPrimaryKey(Player row) => row.Id;

            public sealed class IdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Player row) => row.Id;

                public IdUniqueIndex(PlayerHandle table) : base(table)
                {
                }
            }

            /// <summary>
            /// Keyed by the Identity type instead of ulong, so looking up the player for the
            /// current connection uses conn.Identity directly rather than a numeric id.
            /// </summary>
            public sealed class IdentityUniqueIndex : UniqueIndexBase<Identity>
            {
                protected override Identity GetKey(Player row) => row.Identity;

                public IdentityUniqueIndex(PlayerHandle table) : base(table)
                {
                }
            }
        }

        // ── player_state ───────────────────────────────────────────────────
        public sealed class PlayerStateHandle : RemoteTableHandle<EventContext, PlayerState>
        {
            public readonly PlayerIdUniqueIndex PlayerId;

            public override string RemoteTableName => "player_state";

            internal PlayerStateHandle(DbConnection conn) : base(conn)
            {
                PlayerId = new PlayerIdUniqueIndex(this);
            }

            /// <summary>
            /// One player_state row per player, found by the same PlayerId that serves as its
            /// primary key.
            /// </summary>
            protected override object GetPrimaryKey(PlayerState row) => row.PlayerId;

            public sealed class PlayerIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(PlayerState row) => row.PlayerId;

                public PlayerIdUniqueIndex(PlayerStateHandle table) : base(table)
                {
                }
            }
        }

        // ── presence ───────────────────────────────────────────────────────
        public sealed class PresenceHandle : RemoteTableHandle<EventContext, Presence>
        {
            /// <summary>
            /// Presence keeps one row per player through the unique PlayerId, while CellKey is
            /// non-unique so every player present in a cell can be listed by that cell's key.
            /// </summary>
            public readonly CellKeyIndex CellKey;
            public readonly PlayerIdUniqueIndex PlayerId;

            public override string RemoteTableName => "presence";

            internal PresenceHandle(DbConnection conn) : base(conn)
            {
                CellKey = new CellKeyIndex(this);
                PlayerId = new PlayerIdUniqueIndex(this);
            }

            protected override object GetPrimaryKey(Presence row) => row.PlayerId;

            public sealed class CellKeyIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(Presence row) => row.CellKey;

                public CellKeyIndex(PresenceHandle table) : base(table)
                {
                }
            }

            public sealed class PlayerIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Presence row) => row.PlayerId;

                public PlayerIdUniqueIndex(PresenceHandle table) : base(table)
                {
                }
            }
        }

        // ── roulette_spin ──────────────────────────────────────────────────
        public sealed class RouletteSpinHandle : RemoteTableHandle<EventContext, RouletteSpin>
        {
            public readonly IdUniqueIndex Id;
            /// <summary>
            /// IslandId is a B-tree index, so one island can have many spin rows, each told apart
            /// by its unique Id primary key.
            /// </summary>
            public readonly IslandIdIndex IslandId;

            public override string RemoteTableName => "roulette_spin";

            internal RouletteSpinHandle(DbConnection conn) : base(conn)
            {
                Id = new IdUniqueIndex(this);
                IslandId = new IslandIdIndex(this);
            }

            protected override object GetPrimaryKey(RouletteSpin row) => row.Id;

            public sealed class IdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(RouletteSpin row) => row.Id;

                public IdUniqueIndex(RouletteSpinHandle table) : base(table)
                {
                }
            }

            public sealed class IslandIdIndex : BTreeIndexBase<ulong>
            {
                protected override ulong GetKey(RouletteSpin row) => row.IslandId;

                public IslandIdIndex(RouletteSpinHandle table) : base(table)
                {
                }
            }
        }

        // ── takeover ───────────────────────────────────────────────────────
        public sealed class TakeoverHandle : RemoteTableHandle<EventContext, Takeover>
        {
            /// <summary>
            /// takeover holds at most one row per player, with PlayerId as both the unique index
            /// and the primary key.
            /// </summary>
            public readonly PlayerIdUniqueIndex PlayerId;

            public override string RemoteTableName => "takeover";

            internal TakeoverHandle(DbConnection conn) : base(conn)
            {
                PlayerId = new PlayerIdUniqueIndex(this);
            }

            protected override object GetPrimaryKey(Takeover row) => row.PlayerId;

            public sealed class PlayerIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Takeover row) => row.PlayerId;

                public PlayerIdUniqueIndex(TakeoverHandle table) : base(table)
                {
                }
            }
        }

        // ── wallet ─────────────────────────────────────────────────────────
        public sealed class WalletHandle : RemoteTableHandle<EventContext, Wallet>
        {
            /// <summary>
            /// wallet follows the same one-row-per-player pattern, so a player's wallet is read
            /// through the PlayerId unique index.
            /// </summary>
            public readonly PlayerIdUniqueIndex PlayerId;

            public override string RemoteTableName => "wallet";

            internal WalletHandle(DbConnection conn) : base(conn)
            {
                PlayerId = new PlayerIdUniqueIndex(this);
            }

            protected override object GetPrimaryKey(Wallet row) => row.PlayerId;

            public sealed class PlayerIdUniqueIndex : UniqueIndexBase<ulong>
            {
                protected override ulong GetKey(Wallet row) => row.PlayerId;

                public PlayerIdUniqueIndex(WalletHandle table) : base(table)
                {
                }
            }
        }
    }

    /// <summary>
    /// Passed to row callbacks; it stores the connection and the triggering event, and every other
    /// member reads through to the connection when accessed, so a value such as IsActive read later
    /// reflects the connection at that moment, not at construction time.
    /// </summary>
    public sealed class EventContext : IEventContext, IRemoteDbContext, IDbContext<RemoteTables, RemoteReducers, SubscriptionBuilder, RemoteProcedures>
    {
        readonly DbConnection conn;
        /// <summary>
        /// The event that caused this callback, set once in the constructor and readable by
        /// handlers to tell why a row changed.
        /// </summary>
        public readonly Event<Reducer> Event;

        public RemoteTables Db => conn.Db;
        public RemoteReducers Reducers => conn.Reducers;
        public RemoteProcedures Procedures => conn.Procedures;
        public bool IsActive => conn.IsActive;

        public void Disconnect() => conn.Disconnect();

        public SubscriptionBuilder SubscriptionBuilder() => conn.SubscriptionBuilder();

        public Identity? Identity => conn.Identity;
        public ConnectionId ConnectionId => conn.ConnectionId;

        /// <summary>
        /// Adding or removing a handler here changes the connection-wide RemoteReducers event, not
        /// anything owned by this context, so a handler added through one context stays registered
        /// after that context is discarded and fires for reducer errors from any source.
        /// </summary>
        public event Action<ReducerEventContext, Exception> OnUnhandledReducerError
        {
            add => Reducers.InternalOnUnhandledReducerError += value;
            remove => Reducers.InternalOnUnhandledReducerError -= value;
        }

        /// <summary>
        /// The parameter shares the name Event with the field, which is why the assignment below
        /// needs the this. qualifier to reach the field.
        /// </summary>
        internal EventContext(DbConnection conn, Event<Reducer> Event)
        {
            this.conn = conn;
            this.Event = Event;
        }
    }

    /// <summary>
    /// Same forwarding design as EventContext, but the payload is a ReducerEvent, giving handlers
    /// of reducer results the reducer event itself rather than a general event.
    /// </summary>
    public sealed class ReducerEventContext : IReducerEventContext, IRemoteDbContext, IDbContext<RemoteTables, RemoteReducers, SubscriptionBuilder, RemoteProcedures>
    {
        readonly DbConnection conn;
        public readonly ReducerEvent<Reducer> Event;

        public RemoteTables Db => conn.Db;
        public RemoteReducers Reducers => conn.Reducers;
        public RemoteProcedures Procedures => conn.Procedures;
        public bool IsActive => conn.IsActive;

        public void Disconnect() => conn.Disconnect();

        public SubscriptionBuilder SubscriptionBuilder() => conn.SubscriptionBuilder();

        public Identity? Identity => conn.Identity;
        public ConnectionId ConnectionId => conn.ConnectionId;

        /// <summary>
        /// Handlers here take a ReducerEventContext, the same delegate type exposed by every
        /// context class, and land on the shared RemoteReducers event.
        /// </summary>
        public event Action<ReducerEventContext, Exception> OnUnhandledReducerError
        {
            add => Reducers.InternalOnUnhandledReducerError += value;
            remove => Reducers.InternalOnUnhandledReducerError -= value;
        }

        internal ReducerEventContext(DbConnection conn, ReducerEvent<Reducer> reducerEvent)
        {
            this.conn = conn;
            Event = reducerEvent;
        }
    }

    /// <summary>
    /// Passed to error callbacks; the Event field holds the exception that caused the callback, and
    /// every other member forwards to the shared connection.
    /// </summary>
    public sealed class ErrorContext : IErrorContext, IRemoteDbContext, IDbContext<RemoteTables, RemoteReducers, SubscriptionBuilder, RemoteProcedures>
    {
        readonly DbConnection conn;
        public readonly Exception Event;

        /// <summary>
        /// The explicit interface member returns the same field, so code holding only an
        /// IErrorContext sees the exact exception stored by the constructor.
        /// </summary>
        Exception IErrorContext.Event => Event;

        public RemoteTables Db => conn.Db;
        public RemoteReducers Reducers => conn.Reducers;
        public RemoteProcedures Procedures => conn.Procedures;
        public bool IsActive => conn.IsActive;

        public void Disconnect() => conn.Disconnect();

        public SubscriptionBuilder SubscriptionBuilder() => conn.SubscriptionBuilder();

        public Identity? Identity => conn.Identity;
        public ConnectionId ConnectionId => conn.ConnectionId;

        public event Action<ReducerEventContext, Exception> OnUnhandledReducerError
        {
            add => Reducers.InternalOnUnhandledReducerError += value;
            remove => Reducers.InternalOnUnhandledReducerError -= value;
        }

        /// <summary>
        /// Stores the exception as given; the constructor adds no check of its own on error.
        /// </summary>
        internal ErrorContext(DbConnection conn, Exception error)
        {
            this.conn = conn;
            Event = error;
        }
    }

    /// <summary>
    /// Carries no event payload at all, only the connection, so subscription callbacks get table,
    /// reducer and identity access but no information about what triggered them.
    /// </summary>
    public sealed class SubscriptionEventContext : ISubscriptionEventContext, IRemoteDbContext, IDbContext<RemoteTables, RemoteReducers, SubscriptionBuilder, RemoteProcedures>
    {
        readonly DbConnection conn;

        public RemoteTables Db => conn.Db;
        public RemoteReducers Reducers => conn.Reducers;
        public RemoteProcedures Procedures => conn.Procedures;
        public bool IsActive => conn.IsActive;

        public void Disconnect() => conn.Disconnect();

        public SubscriptionBuilder SubscriptionBuilder() => conn.SubscriptionBuilder();

        public Identity? Identity => conn.Identity;
        public ConnectionId ConnectionId => conn.ConnectionId;

        /// <summary>
        /// Like the other contexts, subscribing here registers on the connection-wide reducer error
        /// event shared by all contexts.
        /// </summary>
        public event Action<ReducerEventContext, Exception> OnUnhandledReducerError
        {
            add => Reducers.InternalOnUnhandledReducerError += value;
            remove => Reducers.InternalOnUnhandledReducerError -= value;
        }

        /// <summary>
        /// Internal, so only code in this assembly creates these contexts, each time handing over
        /// the same connection whose state all members read.
        /// </summary>
        internal SubscriptionEventContext(DbConnection conn)
        {
            this.conn = conn;
        }
    }
}
