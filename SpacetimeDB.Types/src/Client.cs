/*
 * Builds sets of typed column handles for several row types, with one sealed class per table and
 * handle kind. Each constructor takes a table name and passes that same string, along with a fixed
 * snake_case column name, into a new Col or IxCol for every get-only property. A handle set is
 * therefore complete once constructed and never changes afterwards. The Cols classes cover every
 * column of their row type, while the paired IxCols classes hold only a few of those same columns
 * as IxCol. Instances share no state, and two objects built with different table names each keep
 * their own name.
 */
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;

namespace SpacetimeDB.Types
{
    /// <summary>
    /// A single IxCol over account_id, typed ulong like the id columns of the other tables in this
    /// file.
    /// </summary>
    public sealed class PerksIxCols
    {
        public IxCol<Perks, ulong> AccountId { get; }
        public PerksIxCols(string tableName)
        {
            AccountId = new IxCol<Perks, ulong>(tableName, "account_id");
        }
    }
    /// <summary>
    /// Each property's second type argument is the C# type of that column's value, so Name is typed
    /// string and CreatedAt is typed SpacetimeDB.Timestamp.
    /// </summary>
    public sealed class PlayerCols
    {
        public Col<Player, ulong> Id { get; }
        public Col<Player, SpacetimeDB.Identity> Identity { get; }
        public Col<Player, string> Name { get; }
        public Col<Player, ulong> LastIslandId { get; }
        public Col<Player, SpacetimeDB.Timestamp> CreatedAt { get; }
        public Col<Player, SpacetimeDB.Timestamp> LastSeen { get; }
        /// <summary>
        /// Column names are written in snake_case, such as "last_island_id" for LastIslandId, the
        /// same form as the DataMember names on the row classes here. Renaming a property leaves
        /// the string unchanged, so the string must be edited on its own.
        /// </summary>
        public PlayerCols(string tableName)
        {
            Id = new Col<Player, ulong>(tableName, "id");
            Identity = new Col<Player, SpacetimeDB.Identity>(tableName, "identity");
            Name = new Col<Player, string>(tableName, "name");
            LastIslandId = new Col<Player, ulong>(tableName, "last_island_id");
            CreatedAt = new Col<Player, SpacetimeDB.Timestamp>(tableName, "created_at");
            LastSeen = new Col<Player, SpacetimeDB.Timestamp>(tableName, "last_seen");
        }
    }
    /// <summary>
    /// Of the six PlayerCols columns, only id and identity appear here, each as an IxCol with the
    /// same value type it has in PlayerCols.
    /// </summary>
    public sealed class PlayerIxCols
    {
        public IxCol<Player, ulong> Id { get; }
        public IxCol<Player, SpacetimeDB.Identity> Identity { get; }
        public PlayerIxCols(string tableName)
        {
            Id = new IxCol<Player, ulong>(tableName, "id");
            Identity = new IxCol<Player, SpacetimeDB.Identity>(tableName, "identity");
        }
    }
    /// <summary>
    /// Hp is a signed int while Deaths is an unsigned uint, and three separate timestamps are kept
    /// per row.
    /// </summary>
    public sealed class PlayerStateCols
    {
        public Col<PlayerState, ulong> PlayerId { get; }
        public Col<PlayerState, int> Hp { get; }
        public Col<PlayerState, bool> Alive { get; }
        public Col<PlayerState, uint> Deaths { get; }
        public Col<PlayerState, SpacetimeDB.Timestamp> RespawnAt { get; }
        public Col<PlayerState, SpacetimeDB.Timestamp> LastDamageAt { get; }
        public Col<PlayerState, SpacetimeDB.Timestamp> UpdatedAt { get; }
        /// <summary>
        /// Every assignment reuses the one tableName argument, so all seven handles carry the same
        /// table name.
        /// </summary>
        public PlayerStateCols(string tableName)
        {
            PlayerId = new Col<PlayerState, ulong>(tableName, "player_id");
            Hp = new Col<PlayerState, int>(tableName, "hp");
            Alive = new Col<PlayerState, bool>(tableName, "alive");
            Deaths = new Col<PlayerState, uint>(tableName, "deaths");
            RespawnAt = new Col<PlayerState, SpacetimeDB.Timestamp>(tableName, "respawn_at");
            LastDamageAt = new Col<PlayerState, SpacetimeDB.Timestamp>(tableName, "last_damage_at");
            UpdatedAt = new Col<PlayerState, SpacetimeDB.Timestamp>(tableName, "updated_at");
        }
    }
    /// <summary>
    /// The only IxCol here is player_id, with the same ulong type as PlayerId in PlayerStateCols.
    /// </summary>
    public sealed class PlayerStateIxCols
    {
        public IxCol<PlayerState, ulong> PlayerId { get; }
        public PlayerStateIxCols(string tableName)
        {
            PlayerId = new IxCol<PlayerState, ulong>(tableName, "player_id");
        }
    }
    /// <summary>
    /// This is the largest set here, with nineteen columns. Position, rotation, velocity and lure
    /// coordinates are float, Anim and Tension are byte, and HeldItemId and ShotSeq are ushort.
    /// </summary>
    public sealed class PresenceCols
    {
        public Col<Presence, ulong> PlayerId { get; }
        public Col<Presence, ulong> IslandId { get; }
        public Col<Presence, ulong> CellKey { get; }
        public Col<Presence, float> X { get; }
        public Col<Presence, float> Y { get; }
        public Col<Presence, float> Z { get; }
        public Col<Presence, float> Yaw { get; }
        public Col<Presence, float> Pitch { get; }
        public Col<Presence, float> Vx { get; }
        public Col<Presence, float> Vy { get; }
        public Col<Presence, float> Vz { get; }
        public Col<Presence, byte> Anim { get; }
        public Col<Presence, ushort> HeldItemId { get; }
        public Col<Presence, float> LureX { get; }
        public Col<Presence, float> LureY { get; }
        public Col<Presence, float> LureZ { get; }
        public Col<Presence, byte> Tension { get; }
        public Col<Presence, ushort> ShotSeq { get; }
        public Col<Presence, SpacetimeDB.Timestamp> UpdatedAt { get; }
        /// <summary>
        /// Properties and column-name strings pair up one to one. A new column needs both a
        /// property and an assignment here; a property with no assignment stays null.
        /// </summary>
        public PresenceCols(string tableName)
        {
            PlayerId = new Col<Presence, ulong>(tableName, "player_id");
            IslandId = new Col<Presence, ulong>(tableName, "island_id");
            CellKey = new Col<Presence, ulong>(tableName, "cell_key");
            X = new Col<Presence, float>(tableName, "x");
            Y = new Col<Presence, float>(tableName, "y");
            Z = new Col<Presence, float>(tableName, "z");
            Yaw = new Col<Presence, float>(tableName, "yaw");
            Pitch = new Col<Presence, float>(tableName, "pitch");
            Vx = new Col<Presence, float>(tableName, "vx");
            Vy = new Col<Presence, float>(tableName, "vy");
            Vz = new Col<Presence, float>(tableName, "vz");
            Anim = new Col<Presence, byte>(tableName, "anim");
            HeldItemId = new Col<Presence, ushort>(tableName, "held_item_id");
            LureX = new Col<Presence, float>(tableName, "lure_x");
            LureY = new Col<Presence, float>(tableName, "lure_y");
            LureZ = new Col<Presence, float>(tableName, "lure_z");
            Tension = new Col<Presence, byte>(tableName, "tension");
            ShotSeq = new Col<Presence, ushort>(tableName, "shot_seq");
            UpdatedAt = new Col<Presence, SpacetimeDB.Timestamp>(tableName, "updated_at");
        }
    }
    /// <summary>
    /// Two ulong IxCols, player_id and cell_key; island_id from PresenceCols has no IxCol in this
    /// set.
    /// </summary>
    public sealed class PresenceIxCols
    {
        public IxCol<Presence, ulong> PlayerId { get; }
        public IxCol<Presence, ulong> CellKey { get; }
        public PresenceIxCols(string tableName)
        {
            PlayerId = new IxCol<Presence, ulong>(tableName, "player_id");
            CellKey = new IxCol<Presence, ulong>(tableName, "cell_key");
        }
    }
    /// <summary>
    /// Bet fields are split by type: BetKind, BetValue and Result are byte, while BetCoins and
    /// Payout are signed long.
    /// </summary>
    public sealed class RouletteSpinCols
    {
        public Col<RouletteSpin, ulong> Id { get; }
        public Col<RouletteSpin, ulong> IslandId { get; }
        public Col<RouletteSpin, ulong> PlayerId { get; }
        public Col<RouletteSpin, byte> BetKind { get; }
        public Col<RouletteSpin, byte> BetValue { get; }
        public Col<RouletteSpin, long> BetCoins { get; }
        public Col<RouletteSpin, byte> Result { get; }
        public Col<RouletteSpin, long> Payout { get; }
        public Col<RouletteSpin, SpacetimeDB.Timestamp> SpunAt { get; }
        /// <summary>
        /// As in the other constructors, each column name string is the snake_case form of its
        /// property, for example "spun_at" for SpunAt.
        /// </summary>
        public RouletteSpinCols(string tableName)
        {
            Id = new Col<RouletteSpin, ulong>(tableName, "id");
            IslandId = new Col<RouletteSpin, ulong>(tableName, "island_id");
            PlayerId = new Col<RouletteSpin, ulong>(tableName, "player_id");
            BetKind = new Col<RouletteSpin, byte>(tableName, "bet_kind");
            BetValue = new Col<RouletteSpin, byte>(tableName, "bet_value");
            BetCoins = new Col<RouletteSpin, long>(tableName, "bet_coins");
            Result = new Col<RouletteSpin, byte>(tableName, "result");
            Payout = new Col<RouletteSpin, long>(tableName, "payout");
            SpunAt = new Col<RouletteSpin, SpacetimeDB.Timestamp>(tableName, "spun_at");
        }
    }
    /// <summary>
    /// Keyed on two ulong columns, id and island_id, while player_id from RouletteSpinCols has no
    /// IxCol here.
    /// </summary>
    public sealed class RouletteSpinIxCols
    {
        public IxCol<RouletteSpin, ulong> Id { get; }
        public IxCol<RouletteSpin, ulong> IslandId { get; }
        public RouletteSpinIxCols(string tableName)
        {
            Id = new IxCol<RouletteSpin, ulong>(tableName, "id");
            IslandId = new IxCol<RouletteSpin, ulong>(tableName, "island_id");
        }
    }
    /// <summary>
    /// ByPlayerId and PlayerId share the ulong type, and At is the only timestamp, stored under the
    /// short column name "at".
    /// </summary>
    public sealed class TakeoverCols
    {
        public Col<Takeover, ulong> PlayerId { get; }
        public Col<Takeover, ulong> ByPlayerId { get; }
        public Col<Takeover, SpacetimeDB.Timestamp> At { get; }
        public TakeoverCols(string tableName)
        {
            PlayerId = new Col<Takeover, ulong>(tableName, "player_id");
            ByPlayerId = new Col<Takeover, ulong>(tableName, "by_player_id");
            At = new Col<Takeover, SpacetimeDB.Timestamp>(tableName, "at");
        }
    }
    /// <summary>
    /// Only player_id has an IxCol; by_player_id has none in this set.
    /// </summary>
    public sealed class TakeoverIxCols
    {
        public IxCol<Takeover, ulong> PlayerId { get; }
        public TakeoverIxCols(string tableName)
        {
            PlayerId = new IxCol<Takeover, ulong>(tableName, "player_id");
        }
    }
    /// <summary>
    /// Coins and Lifetime are both signed long and are kept as separate columns, "coins" and
    /// "lifetime".
    /// </summary>
    public sealed class WalletCols
    {
        public Col<Wallet, ulong> PlayerId { get; }
        public Col<Wallet, long> Coins { get; }
        public Col<Wallet, long> Lifetime { get; }
        public Col<Wallet, SpacetimeDB.Timestamp> UpdatedAt { get; }
        public WalletCols(string tableName)
        {
            PlayerId = new Col<Wallet, ulong>(tableName, "player_id");
            Coins = new Col<Wallet, long>(tableName, "coins");
            Lifetime = new Col<Wallet, long>(tableName, "lifetime");
            UpdatedAt = new Col<Wallet, SpacetimeDB.Timestamp>(tableName, "updated_at");
        }
    }
    /// <summary>
    /// A single IxCol on player_id, built the same way as the other one-column IxCols sets in this
    /// file.
    /// </summary>
    public sealed class WalletIxCols
    {
        public IxCol<Wallet, ulong> PlayerId { get; }
        public WalletIxCols(string tableName)
        {
            PlayerId = new IxCol<Wallet, ulong>(tableName, "player_id");
        }
    }
}
