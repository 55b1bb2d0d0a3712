/*
 * Drives the spectator scene: it connects as a spectator, chooses an angler to watch, points the
 * follow camera at them, and falls back to an offline demo angler when nothing can be watched.
 * Start joins the world and hooks the spectator server's presence events. Update then advances a
 * state machine from Connecting through WaitingRoster and Probing on unscaled-time timeouts.
 * Presence events move Probing to Following, and losing the target skips it and picks again. A
 * timeout, a long reconnect outage or having no candidate switches to the Demo coroutine, which
 * reuses the session in offline mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FishOrDie.Core.Net;
using FishOrDie.Net;

namespace FishOrDie.Gameplay {
    public enum SpectatorState { Connecting, WaitingRoster, Probing, Following, Demo }

    public class SpectatorDirector : MonoBehaviour {
        public static SpectatorDirector I { get; private set; }
        public SpectatorState State { get; private set; }
        public event Action<SpectatorState> StateChanged;

        public FollowCamera follow;
        public bool forceDemo;

        GameSession _session;
        SpectatorGameServer _spectator;
        WorldStreamer _streamer;
        WatchLink.Target _wanted;
        /// <summary>
        /// Maps an angler's id to the unscaled time until which picking passes over it.
        /// </summary>
        readonly Dictionary<ulong, float> _skip = new Dictionary<ulong, float>();
        readonly System.Random _rng = new System.Random();
        /// <summary>
        /// _since is the unscaled time spent in the current state and is reset by Enter.
        /// _outageSince is -1 while no reconnect is in progress.
        /// </summary>
        float _since, _outageSince = -1f;

        GameObject _demoRig;
        RemotePlayerView _view;
        bool _demoStarting;
        /// <summary>
        /// The session mode saved when the demo switched to offline. It is restored when a watch
        /// link arrives.
        /// </summary>
        ServerMode _liveMode;
        public string Status { get; private set; } = "";
        public string TargetName { get; private set; } = "";

        public ulong TargetId => _spectator != null ? _spectator.TargetId : 0;
        public string IslandName => _session && _session.Server != null && _session.Server.Island.HasValue ? _session.Server.Island.Value.Name : "";
        public bool TargetAtSea => _session && _session.Server != null && _session.Server.AtSea;
        public int OnlineCount => _spectator != null ? _spectator.OnlineCount : 0;
        public bool IsDemo => State == SpectatorState.Demo;
        public GameObject DemoRig => _demoRig;

        public const float ConnectTimeoutS = 8f, RosterTimeoutS = 8f, PresenceTimeoutS = 4f;
        public const float OutageToDemoS = 20f, SkipForS = 30f;

        void Awake() { I = this; }

        IEnumerator Start() {
            _session = GameSession.Ensure();
            _session.AutoSceneFlow = false;
            _session.Spectator = true;
            // A watch link stored before this scene started supplies the seed and the preferred
            // angler.
            if (_session.PendingWatch.HasValue) _wanted = _session.PendingWatch.Value;
            _session.WatchRequested += OnWatchRequested;
            _session.ServerChanged  += OnServerChanged;

            if (!follow) follow = FollowCamera.I;
            RemotePlayerManager.Ensure();
            FishSpawner.Ensure();
            _streamer = WorldStreamer.Ensure();
            if (follow) _streamer.Viewer = follow.transform;

            // Offline sessions and a forced demo go straight to the demo without connecting.
            if (forceDemo || _session.Mode == ServerMode.Offline) {
                yield return Demo();
                yield break;
            }

            Enter(SpectatorState.Connecting, "connecting…");
            _session.JoinWorld(_wanted.Seed);
            _spectator = _session.Server as SpectatorGameServer;
            // JoinWorld may leave a server that is not a spectator server, in which case the demo
            // runs instead.
            if (_spectator == null) { yield return Demo(); yield break; }
            Hook(_spectator);
            _streamer.Bind(_spectator);
        }

        void OnDestroy() {
            if (I == this) I = null;
            Unhook();
            if (_session) {
                _session.WatchRequested -= OnWatchRequested;
                _session.ServerChanged  -= OnServerChanged;
                // Restores the session flags that Start changed, so the session behaves normally
                // in other scenes.
                _session.AutoSceneFlow = true;
                _session.Spectator = false;
            }
            AutoAngler.Enabled = false;
        }

        void OnServerChanged(IGameServer s) { if (_streamer) _streamer.Bind(s); }

        void Hook(SpectatorGameServer s) {
            s.TargetPresence += OnTargetPresence;
            s.TargetPresenceLost += OnTargetLost;
            s.TargetGone += OnTargetLost;
        }

        void Unhook() {
            if (_spectator == null) return;
            _spectator.TargetPresence -= OnTargetPresence;
            _spectator.TargetPresenceLost -= OnTargetLost;
            _spectator.TargetGone -= OnTargetLost;
            _spectator = null;
        }

        void Enter(SpectatorState s, string status) {
            State = s; Status = status; _since = 0f;
            Debug.Log($"[FOD] spectator: {s} {(s == SpectatorState.Following ? TargetName : status)}");
            StateChanged?.Invoke(s);
        }

        void Update() {
            _since += Time.unscaledDeltaTime;
            switch (State) {
                case SpectatorState.Connecting:
                    // Each waiting state gives up and starts the demo after 8 seconds of unscaled
                    // time.
                    if (_spectator != null && _spectator.State == ConnState.Subscribed)
                        Enter(SpectatorState.WaitingRoster, "finding an angler…");
                    else if (_since > ConnectTimeoutS) StartDemo();
                    break;
                case SpectatorState.WaitingRoster:
                    if (_spectator != null && _spectator.HasRoster) Pick();
                    else if (_since > RosterTimeoutS) StartDemo();
                    break;
                case SpectatorState.Probing:
                    // A target that shows no presence within 4 seconds is skipped for 30 seconds,
                    // and another is picked.
                    if (_since > PresenceTimeoutS) { Skip(TargetId); Pick(); }
                    break;
                case SpectatorState.Following:
                    FollowTarget();
                    break;
            }

            if (_spectator != null && State != SpectatorState.Demo) {
                bool reconnecting = _spectator.State == ConnState.Reconnecting;
                // The outage clock starts at the first reconnecting frame and resets on any other
                // state. Only 20 seconds of continuous reconnecting starts the demo.
                if (reconnecting && _outageSince < 0) _outageSince = Time.unscaledTime;
                if (!reconnecting) _outageSince = -1f;
                if (reconnecting && Time.unscaledTime - _outageSince > OutageToDemoS) StartDemo();
            }

            var kb = UnityEngine.InputSystem.Keyboard.current;
            if (kb != null) {
                if (kb.rightArrowKey.wasPressedThisFrame) Step(1);
                if (kb.leftArrowKey.wasPressedThisFrame) Step(-1);
                if (kb.cKey.wasPressedThisFrame) CycleCamera();
                // Escape leaves the scene, except when AppClip.IsClip is set.
                if (kb.escapeKey.wasPressedThisFrame && !AppClip.IsClip) Exit();
            }
        }

        void Pick() {
            if (_spectator == null) return;
            PruneSkips();
            ulong id = SpectatorPolicy.Choose(_spectator.Players, _wanted.PlayerId, _spectator.WantedIslandId, _skip.Keys, _rng);
            // When every candidate is on the skip list, the list is cleared and the choice is made
            // once more. A second empty result starts the demo.
            if (id == 0 && _skip.Count > 0) { _skip.Clear(); id = SpectatorPolicy.Choose(_spectator.Players, _wanted.PlayerId, _spectator.WantedIslandId, _skip.Keys, _rng); }
            if (id == 0) { StartDemo(); return; }
            Watch(id);
        }

        void Watch(ulong id) {
            if (_spectator == null) return;
            // The previous angler loses its highlight before the target changes. FollowTarget
            // attaches the camera again once a view appears.
            SetView(null);
            // A rejected target is skipped and the state is left in Probing, whose timeout then
            // picks another.
            if (!_spectator.SetTarget(id)) { Skip(id); Enter(SpectatorState.Probing, "finding an angler…"); return; }
            if (_spectator.TryGetPlayer(id, out var p) && !string.IsNullOrEmpty(p.Name)) TargetName = p.Name; else TargetName = "angler";
            Enter(SpectatorState.Probing, "waiting for " + TargetName + "…");
        }

        /// <summary>
        /// An id skipped at unscaled time 100 is passed over until 130.
        /// </summary>
        void Skip(ulong id) { if (id != 0) _skip[id] = Time.unscaledTime + SkipForS; }

        void PruneSkips() {
            if (_skip.Count == 0) return;
            var drop = new List<ulong>();
            // Expired ids are gathered first because a dictionary cannot be changed while it is
            // being enumerated.
            foreach (var kv in _skip) if (kv.Value <= Time.unscaledTime) drop.Add(kv.Key);
            foreach (var id in drop) _skip.Remove(id);
        }

        void OnTargetPresence(ulong id) {
            // Events for other anglers, or events arriving after the switch to the demo, are
            // ignored.
            if (id != TargetId || State == SpectatorState.Demo) return;
            Enter(SpectatorState.Following, "");
        }

        void OnTargetLost(ulong id) {
            if (id != TargetId || State == SpectatorState.Demo) return;
            Skip(id); Pick();
        }

        void FollowTarget() {
            var rpm = RemotePlayerManager.I;
            // The presence event can arrive before the remote player's view exists. This therefore
            // runs every frame and attaches only when the view is found or replaced.
            if (rpm == null || !rpm.Views.TryGetValue(TargetId, out var view) || view == null) return;
            if (view != _view) SetView(view);
        }

        void SetView(RemotePlayerView view) {
            if (_view) _view.SetHighlight(false);
            _view = view;
            if (view == null) return;
            view.SetHighlight(true);
            if (follow) follow.Follow(view.transform, view);
        }

        public void Step(int dir) {
            if (_spectator == null || State == SpectatorState.Demo || !_spectator.HasRoster) return;
            PruneSkips();
            ulong id = SpectatorPolicy.Step(_spectator.Players, TargetId, dir, _skip.Keys);
            if (id == 0 || id == TargetId) return;
            // Clearing the link's preferred angler means later picks no longer hand it to
            // SpectatorPolicy.Choose, so the manual choice stands.
            _wanted.PlayerId = 0;
            Watch(id);
        }

        public void CycleCamera() { if (follow) follow.Cycle(); }

        public void Exit() {
            if (_session == null) return;
            // Clears the pending watch link and restores the session flags before disconnecting
            // and loading the main menu.
            _session.ClearWatch();
            _session.Spectator = false;
            _session.AutoSceneFlow = true;
            Unhook();
            _session.Server?.Disconnect();
            SceneManager.LoadScene("MainMenu");
        }

        void OnWatchRequested(WatchLink.Target t) {
            _wanted = t;
            // During the demo the session is offline, so a new watch link restores the saved mode
            // and reloads the scene to connect again.
            if (State == SpectatorState.Demo) { _session.Mode = _liveMode; SceneManager.LoadScene("Spectator"); return; }
            if (_spectator != null && _spectator.HasRoster) Pick();
        }

        // ------------------------------------------------------------- Demo ---

        void StartDemo() {
            // Checked here as well as in Demo so that repeated triggers do not start extra
            // coroutines.
            if (_demoStarting || State == SpectatorState.Demo) return;
            StartCoroutine(Demo());
        }

        IEnumerator Demo() {
            if (_demoStarting || State == SpectatorState.Demo) yield break; // re-entry guard
            _demoStarting = true;
            Enter(SpectatorState.Demo, "nobody's fishing right now — here's a demo");
            SetView(null);
            Unhook();
            // The spectator server is disconnected and pumped once before the session switches to
            // offline and rejoins with the same seed.
            if (_session.Server is SpectatorGameServer s) { s.Disconnect(); s.Pump(); }
            _liveMode = _session.Mode;
            _session.Mode = ServerMode.Offline;
            _session.JoinWorld(_wanted.Seed);

            float t = 0f;
            // Waits up to 5 seconds for the world, then up to the bootstrap's home timeout for the
            // home area, and carries on even if either wait runs out.
            while (!_session.InWorld && t < 5f) { t += Time.unscaledDeltaTime; yield return null; }
            _streamer.Bind(_session.Server);
            t = 0f;
            while (!_streamer.HomeReady && t < GameBootstrap.HomeReadyTimeoutS) { t += Time.unscaledDeltaTime; yield return null; }
            // If the demo is left or this component is destroyed during the waits, the setup is
            // abandoned and the guard is cleared.
            if (this == null || State != SpectatorState.Demo) { _demoStarting = false; yield break; }

            AutoAngler.Enabled = true;
            _demoRig = PlayerFactory.Build(null);
            _demoRig.name = "DemoAngler";
            var spot = SpawnPoint.Get(World.Home, 0);
            if (spot != null) _demoRig.transform.SetPositionAndRotation(spot.transform.position, spot.transform.rotation);
            var avatar = _demoRig.GetComponent<Gameplay.PlayerAvatar>();
            if (avatar != null) {
                // The rig's own camera and audio listener are switched off so the follow camera
                // provides the view and sound, and the rig's gameplay input is disabled.
                if (avatar.cam) { avatar.cam.enabled = false; var al = avatar.cam.GetComponent<AudioListener>(); if (al) al.enabled = false; }
                if (avatar.Input != null) avatar.Input.SetGameplayEnabled(false);
            }
            TargetName = "the demo angler";
            // Passing no view leaves the follow camera's framing without the casting and lure
            // adjustments.
            if (follow) follow.Follow(_demoRig.transform, null);
            _demoStarting = false;
        }
    }
}
