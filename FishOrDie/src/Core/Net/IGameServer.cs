/*
 * Contract for the game's network client, plus the value types it exchanges. It covers the
 * connection lifecycle, joining and moving through the world, streaming player and fish presence,
 * hooking, fighting and killing fish, the coin economy and account linking. Every request method
 * returns void, so a caller can only see outcomes through the properties and the events of the
 * matching region. The interface extends IDisposable, so its owner must dispose it when finished.
 */
using System;
using System.Collections.Generic;

namespace FishOrDie.Core.Net
{
    /// <summary>
    /// All enums here are byte-backed, which keeps each enum field in the info and snapshot structs
    /// to one byte; ConnState begins with Disconnected, so a default value reads as not connected.
    /// </summary>
    public enum ConnState : byte { Disconnected, Connecting, Connected, Error, Subscribed, Reconnecting }
    public enum FishAnim : byte { Swim, Run, Thrash, Spent, Flop, Lunge, Dead }
    public enum FishState : byte { Hooked, Attacking, Dead, Banked }
    public enum LoseReason : byte { LineSnapped, HookPulled, Escaped, Timeout, Cancelled }
    public enum PlayerAnim : byte { Idle, Walk, Sprint, Charging, Casting, Soaking, Fighting, Landing, Shooting, Dead, Boating, Reeling }
    public enum WalletReason : byte { Grab, Roulette, Purchase, Death, Admin, Sync }

    public interface IGameServer : IDisposable
    {
        ConnState State { get; }
        ulong LocalPlayerId { get; }
        string DisplayName { get; }
        void Connect(string displayName);
        void Disconnect();
        void Pump();
        event Action<ConnState, string> ConnectionChanged;
        event Action LocalPlayerResolved;

        #region World

        bool InWorld { get; }
        bool AtSea { get; }
        /// <summary>
        /// Island is a nullable struct, so callers must check HasValue before reading it.
        /// </summary>
        IslandInfo? Island { get; }
        IReadOnlyList<IslandInfo> NearbyIslands { get; }
        IReadOnlyList<WorldPlayer> Players { get; }
        bool TryGetPlayer(ulong playerId, out WorldPlayer p);
        void JoinWorld();
        /// <summary>
        /// JoinWorld and GoToIsland take a seed of the same type as IslandInfo.Seed, whereas Dock
        /// takes an id of the same type as IslandInfo.Id.
        /// </summary>
        void JoinWorld(uint seed);
        void GoToIsland(uint seed);
        void SetSail();
        void Dock(ulong islandId);
        void LeaveWorld();
        event Action<IslandInfo> WorldJoined;
        event Action<IslandInfo> IslandChanged;
        event Action<bool> AtSeaChanged;
        event Action NearbyIslandsChanged;
        event Action<string> WorldError;
        event Action WorldLeft;
        event Action<WorldPlayer> PlayerSeen;
        event Action<WorldPlayer> PlayerUpdated;
        event Action<WorldPlayer> PlayerGone;

        #endregion

        #region Presence

        /// <summary>
        /// The in modifier passes these snapshot structs by read-only reference, so a publish call
        /// does not copy them.
        /// </summary>
        void PublishPresence(in PresenceSnapshot p);
        void PublishFish(in FishSnapshot f);
        event Action<ulong, PresenceSnapshot> RemotePresence;
        event Action<ulong> RemotePresenceRemoved;
        event Action<FishSnapshot> RemoteFish;

        #endregion

        #region Fish

        IEnumerable<FishInfo> Fish { get; }
        /// <summary>
        /// HookFish names a fishing spot and HookFishHere does not; both carry a cast sequence
        /// number of the same uint type as HookedFish.CastSeq and the first value of HookRejected.
        /// </summary>
        void HookFish(ushort spotId, uint castSeq);
        void HookFishHere(uint castSeq);
        void LandFish(ulong fishId, int elapsedMs);
        void LoseFish(ulong fishId, LoseReason reason);
        event Action<HookedFish> FishHooked;
        event Action<uint, string> HookRejected;
        void HitFish(ulong fishId, ushort weaponItemId, int hits);
        void GrabFish(ulong fishId);
        void TakeDamage(ulong fishId, int amount);
        void Respawn();
        event Action<FishInfo> FishSpawned;
        event Action<ulong, int, ulong> FishHpChanged;
        event Action<ulong, ulong, long> FishDied;
        event Action<ulong, ulong, long> FishGrabbed;
        event Action<ulong> FishDespawned;
        event Action<ulong, int> HpChanged;
        event Action<ulong, long> PlayerDied;
        event Action<ulong> PlayerRespawned;

        #endregion

        #region Economy

        long Coins { get; }
        int Hp { get; }
        IReadOnlyList<GearItem> Gear { get; }
        void Buy(ushort itemId);
        void Equip(ushort itemId);
        /// <summary>
        /// betKind is a plain byte, so a BetKind value must be cast to pass it; coins is a long
        /// like RouletteOutcome.BetCoins and the roulette bet limits in Limits.
        /// </summary>
        void SpinRoulette(byte betKind, byte betValue, long coins);
        event Action<long, long, WalletReason> WalletChanged;
        event Action<IReadOnlyList<GearItem>> GearChanged;
        event Action<RouletteOutcome> RouletteResolved;
        event Action<string> EconomyError;
        event Action<string, string> ReducerFailed;

        #endregion

        #region Account

        ulong AccountId { get; }
        string LinkCode { get; }
        void CreateLinkCode();
        void RedeemLinkCode(string code);
        event Action<string> LinkCodeChanged;
        event Action<string> LinkResult;
        long Doubloons { get; }
        long BasicUntilMs { get; }
        long PremiumUntilMs { get; }
        byte Protection { get; }
        void BuyWithDoubloons(ushort itemId);
        /// <summary>
        /// BeginLogin reports through the done callback instead of an event, so each call supplies
        /// its own continuation.
        /// </summary>
        void BeginLogin(string nonce, Action<string> done);
        event Action PerksChanged;

        #endregion
    }

    /// <summary>
    /// Holds the full state of a fish, including owner, health, coin value and position, whereas
    /// FishSnapshot holds only pose, velocity and animation.
    /// </summary>
    public struct FishInfo
    {
        public ulong FishId;
        public ulong OwnerId;
        public ushort SpeciesId;
        public byte Variant;
        public int WeightG;
        public int Hp, MaxHp;
        public long ValueCoins;
        public FishState State;
        public float X, Y, Z;
    }

    public struct FishSnapshot
    {
        public ulong FishId;
        public float X, Y, Z;
        public float Yaw;
        public float Vx, Vy, Vz;
        public FishAnim Anim;
    }

    public struct HookedFish
    {
        public ulong FishId;
        public uint CastSeq;
        public ushort SpeciesId;
        public byte Variant;
        public int WeightG;
        public int Hp, MaxHp;
    }

    public struct GearItem
    {
        public ushort ItemId;
        public bool Equipped;
    }

    /// <summary>
    /// Each island has both a ulong Id and a uint Seed, integer grid cell coordinates and a float
    /// world origin.
    /// </summary>
    public struct IslandInfo
    {
        public ulong Id;
        public uint Seed;
        public int CellX, CellZ;
        public float OriginX, OriginZ;
        public string Name;
        public int PlayerCount;
        public int Capacity;
    }

    /// <summary>
    /// Besides the player's pose and velocity, a presence snapshot carries the held item, the lure
    /// position, a byte tension value and a shot sequence number.
    /// </summary>
    public struct PresenceSnapshot
    {
        public float X, Y, Z;
        public float Yaw, Pitch;
        public float Vx, Vy, Vz;
        public PlayerAnim Anim;
        public ushort HeldItemId;
        public float LureX, LureY, LureZ;
        public byte Tension;
        public ushort ShotSeq;
    }

    public struct RouletteOutcome
    {
        public ulong SpinId;
        public ulong PlayerId;
        public byte Number;
        public byte BetKind;
        public byte BetValue;
        public long BetCoins;
        public long Payout;
    }

    /// <summary>
    /// SpectatorPolicy reads Connected to decide whether a player is live, and uses AtSea and
    /// IslandId to weight its choice of whom to watch.
    /// </summary>
    public struct WorldPlayer
    {
        public ulong PlayerId;
        public string Name;
        public ushort SkinItemId;
        public bool Connected;
        public ulong IslandId;
        public bool AtSea;
    }
}
