using System;
using System.Linq;
using FishOrDie.Core.Net;

namespace FishOrDie.Net
{
    /// <summary>
    /// A viewer on the shared server: a fresh identity with no player of its own that sees every
    /// row and follows one target. Island and AtSea are the target's. After a drop it reconnects
    /// by itself, Reconnecting until the rows are back.
    /// </summary>
    public sealed class SpectatorGameServer : RemoteGameServer
    {
        const int RetryMs = 2_000;
        uint? _wantedSeed;
        bool _seen;
        long _retryAt;

        public SpectatorGameServer(ServerConfig config) : base(config)
        {
        }

        public bool HasRoster => Applied;
        public int OnlineCount => Players.Count(p => p.Connected);
        /// <summary>The island of the link's seed, 0 when the link has none or it isn't known.</summary>
        public ulong WantedIslandId =>
            _wantedSeed.HasValue && Conn != null ? Conn.Db.Island.Seed.Find(_wantedSeed.Value)?.Id ?? 0 : 0;
        public ulong TargetId { get; private set; }
        protected override ulong Subject => TargetId;

        public event Action<ulong> TargetPresence;
        public event Action<ulong> TargetPresenceLost;
        public event Action<ulong> TargetGone;

        public override void Connect(string displayName)
        {
            DisplayName = displayName ?? "";
            Open(null);
        }

        public override void JoinWorld()
        {
            _wantedSeed = null;
            WatchWorld();
        }

        public override void JoinWorld(uint seed)
        {
            _wantedSeed = seed;
            WatchWorld();
        }

        /// <summary>Only a connected player on the roster can be watched.</summary>
        public bool SetTarget(ulong playerId)
        {
            if (!TryGetPlayer(playerId, out var p) || !SpectatorPolicy.IsLive(in p)) return false;
            TargetId = playerId;
            _seen = false;
            Track();
            return true;
        }

        protected override void Synced()
        {
            SetState(ConnState.Subscribed, "");
            if (TargetId != 0) MemberChanged(TargetId);
        }

        protected override void MemberChanged(ulong playerId)
        {
            if (playerId == TargetId && !(TryGetPlayer(playerId, out var p) && p.Connected)) TargetGone?.Invoke(playerId);
        }

        protected override void PresenceGone(ulong playerId)
        {
            if (playerId != TargetId || !_seen) return;
            _seen = false;
            TargetPresenceLost?.Invoke(playerId);
        }

        protected override void Dropped(string reason)
        {
            SetState(ConnState.Reconnecting, reason);
            Drop(true);
            _seen = false;
            _retryAt = Environment.TickCount64 + RetryMs;
        }

        /// <summary>Retries a dropped connection; tells of the target's presence once it is seen.</summary>
        protected override void Tick()
        {
            if (State == ConnState.Reconnecting && Conn == null && Environment.TickCount64 >= _retryAt) Open(null);
            if (TargetId == 0 || _seen || Conn == null || Conn.Db.Presence.PlayerId.Find(TargetId) == null) return;
            _seen = true;
            TargetPresence?.Invoke(TargetId);
        }
    }
}
