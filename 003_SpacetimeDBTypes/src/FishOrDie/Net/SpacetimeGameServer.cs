using System;
using System.Collections.Generic;
using FishOrDie.Core.Net;

namespace FishOrDie.Net
{
    /// <summary>
    /// The shared online server: one player over a DbConnection, its tables and reducers.
    /// </summary>
    public class SpacetimeGameServer : IGameServer
    {
        public ServerConfig Config { get; }
        public string IdentityHex { get; private set; } = "";
        readonly TokenStore _tokens;

        public SpacetimeGameServer(ServerConfig config, TokenStore tokens)
        {
            Config = config;
            _tokens = tokens;
        }

        public ConnState State { get; private set; }
        public ulong LocalPlayerId { get; private set; }
        public string DisplayName { get; private set; } = "";
        public void Connect(string displayName) { DisplayName = displayName ?? ""; }
        public void Disconnect() { }
        public void Dispose() { }
        public void Pump() { }
        public event Action<ConnState, string> ConnectionChanged;
        public event Action LocalPlayerResolved;
        public bool InWorld => Island.HasValue;
        public bool AtSea { get; private set; }
        public IslandInfo? Island { get; private set; }
        public IReadOnlyList<IslandInfo> NearbyIslands => Array.Empty<IslandInfo>();
        public IReadOnlyList<WorldPlayer> Players => Array.Empty<WorldPlayer>();
        public bool TryGetPlayer(ulong playerId, out WorldPlayer p) { p = default; return false; }
        public void JoinWorld() { }
        public void JoinWorld(uint seed) { }
        public void GoToIsland(uint seed) { }
        public void SetSail() { }
        public void Dock(ulong islandId) { }
        public void LeaveWorld() { }
        public event Action<IslandInfo> WorldJoined;
        public event Action<IslandInfo> IslandChanged;
        public event Action<bool> AtSeaChanged;
        public event Action NearbyIslandsChanged;
        public event Action<string> WorldError;
        public event Action WorldLeft;
        public event Action<WorldPlayer> PlayerSeen;
        public event Action<WorldPlayer> PlayerUpdated;
        public event Action<WorldPlayer> PlayerGone;
        public void PublishPresence(in PresenceSnapshot p) { }
        public void PublishFish(in FishSnapshot f) { }
        public event Action<ulong, PresenceSnapshot> RemotePresence;
        public event Action<ulong> RemotePresenceRemoved;
        public event Action<FishSnapshot> RemoteFish;
        public IEnumerable<FishInfo> Fish => Array.Empty<FishInfo>();
        public void HookFish(ushort spotId, uint castSeq) { }
        public void HookFishHere(uint castSeq) { }
        public void LandFish(ulong fishId, int elapsedMs) { }
        public void LoseFish(ulong fishId, LoseReason reason) { }
        public event Action<HookedFish> FishHooked;
        public event Action<uint, string> HookRejected;
        public void HitFish(ulong fishId, ushort weaponItemId, int hits) { }
        public void GrabFish(ulong fishId) { }
        public void TakeDamage(ulong fishId, int amount) { }
        public void Respawn() { }
        public event Action<FishInfo> FishSpawned;
        public event Action<ulong, int, ulong> FishHpChanged;
        public event Action<ulong, ulong, long> FishDied;
        public event Action<ulong, ulong, long> FishGrabbed;
        public event Action<ulong> FishDespawned;
        public event Action<ulong, int> HpChanged;
        public event Action<ulong, long> PlayerDied;
        public event Action<ulong> PlayerRespawned;
        public long Coins { get; private set; }
        public int Hp { get; private set; }
        public IReadOnlyList<GearItem> Gear => Array.Empty<GearItem>();
        public void Buy(ushort itemId) { }
        public void Equip(ushort itemId) { }
        public void SpinRoulette(byte betKind, byte betValue, long coins) { }
        public event Action<long, long, WalletReason> WalletChanged;
        public event Action<IReadOnlyList<GearItem>> GearChanged;
        public event Action<RouletteOutcome> RouletteResolved;
        public event Action<string> EconomyError;
        public event Action<string, string> ReducerFailed;
        public ulong AccountId { get; private set; }
        public string LinkCode { get; private set; } = "";
        public void CreateLinkCode() { }
        public void RedeemLinkCode(string code) { }
        public event Action<string> LinkCodeChanged;
        public event Action<string> LinkResult;
        public long Doubloons { get; private set; }
        public long BasicUntilMs { get; private set; }
        public long PremiumUntilMs { get; private set; }
        public byte Protection { get; private set; }
        public void BuyWithDoubloons(ushort itemId) { }
        public void BeginLogin(string nonce, Action<string> done) { }
        public event Action PerksChanged;
    }
}
