using System;
using System.Globalization;
using FishOrDie.Core.Net;
using FishOrDie.Net;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FishOrDie.Gameplay
{
    /// <summary>The thing that survives scene loads: it owns "who am I, which
    /// server am I on, am I in a world". Connects at startup, joins a world on
    /// request, and moves between the menu / world scenes as that state changes.</summary>
    public class GameSession : MonoBehaviour
    {
        /// <summary>
        /// Set once by the first instance to wake; a later copy destroys itself in Awake, so this
        /// always points at the surviving object.
        /// </summary>
        public static GameSession I { get; private set; }

        public const string MenuScene      = "MainMenu";
        public const string WorldScene     = "World";
        public const string SpectatorScene = "Spectator";
        public ServerMode Mode;
        public string DisplayName;

        /// <summary>When true we connect as a Viewer through the spectator server.</summary>
        public bool Spectator = false;

        /// <summary>When true the session loads the menu / world / spectator scenes itself.</summary>
        public bool AutoSceneFlow = true;

        /// <summary>
        /// Compared against Mode in EnsureConnected so a mode change forces a fresh server instead
        /// of reusing one built for another mode.
        /// </summary>
        ServerMode _serverMode;   // the mode the live server was built for
        bool _serverSpectator;    // same, for the spectator flag
        /// <summary>
        /// Set only by OnDeepLink while in a world; OnWorldLeft consumes it and loads the spectator
        /// scene instead of the menu.
        /// </summary>
        bool _watchAfterLeave;    // a watch() link arrived while we were in a world

        /// <summary>Hook for a platform sign-in. When set, it is called at startup
        /// with a callback that receives the profile key and the gamertag.</summary>
        public static System.Action<System.Action<string, string>> XboxSignIn;

        /// <summary>
        /// Volatile because the sign-in callback may run off the main thread; Update reads it once
        /// into a local and then clears it.
        /// </summary>
        volatile string _profileName;   // written by the login thread, read on main
        volatile string _realName;      // gamertag as the platform reports it
        volatile string _profileKey;
        public bool NameFromXbox { get; private set; }
        /// <summary>
        /// Set when the Xbox profile key changes; EnsureConnected then builds a new server so
        /// tokens from the old profile are not reused.
        /// </summary>
        bool _profileSwitched;          // next Connect() must be a new session

        /// <summary>True when the display name came from a platform account.</summary>
        public bool NameFromPlatform => NameFromXbox || PlatformLogin.Alias != null;

        public string LastError { get; private set; } = "";

        /// <summary>True when the server refused us for being an old build. Drives
        /// the "go to the store" screen instead of leaving the player on an error.</summary>
        public bool UpdateRequired => LastError == "update required — get the latest Fish or Die";

        /// <summary>The store for this platform.</summary>
        public static string UpdateUrl =>
            VersionGate.UpdateUrl(Application.platform == RuntimePlatform.IPhonePlayer  ? "ios"
                                : Application.platform == RuntimePlatform.WindowsPlayer ? "windows"
                                : "mac");

        public IGameServer Server { get; private set; }

        /// <summary>A watch link that arrived at launch or by deep link during
        /// this run, waiting to be consumed.</summary>
        public WatchLink.Target? PendingWatch { get; private set; }

        /// <summary>Any reason to run the spectator client instead of the angler
        /// root: the App Clip, or a pending watch link.</summary>
        public bool WantsSpectator =>
            AppClip.IsClip || PendingWatch != null;

        /// <summary>Fires when the active server instance changes (Connect).</summary>
        public event Action<IGameServer> ServerChanged;

        /// <summary>Fires after a new watch deep link is consumed.</summary>
        public event Action<WatchLink.Target> WatchRequested;

        public static GameSession Ensure()
        {
            if (I != null) return I;
            return new GameObject("GameSession").AddComponent<GameSession>();
        }

        void Awake()
        {
            // A second GameSession, for example from a scene that also contains one, removes
            // itself so only one server and one set of event hooks exist.
            if (I != null && I != this) { Destroy(gameObject); return; }
            I = this;
            DontDestroyOnLoad(gameObject);

            // Migration runs before anything reads prefs, so the name and server mode below come
            // from the copied "fod." keys.
            PrefsMigration.Run();
            LaunchArgs.Parse();
            Mode = LaunchArgs.Mode;
            DisplayName = !string.IsNullOrEmpty(LaunchArgs.Name)
                        ? LaunchArgs.Name
                        : PlayerPrefs.GetString("fod.name", "Angler");

            // -watch argument, or the URL the app was launched with
            WatchLink.Target watchTarget = default;
            // The -watch argument wins over the launch URL; if neither parses, PendingWatch stays
            // null.
            if (WatchLink.TryParse(LaunchArgs.Watch, out watchTarget) ||
                WatchLink.TryParse(Application.absoluteURL, out watchTarget))
                PendingWatch = watchTarget;

            Application.deepLinkActivated += OnDeepLink;

            if (!AppClip.IsClip)
            {
                if (GetComponent<ScreenshotService>() == null)
                    gameObject.AddComponent<ScreenshotService>();
                if (GetComponent<WindowPlacer>() == null)
                    gameObject.AddComponent<WindowPlacer>();
            }
            PerfOverlay.Ensure();

            if (Application.isMobilePlatform) Application.targetFrameRate = 60;
            Mix.Apply();
            Ambience.Ensure();

            // The callback may fire later and on another thread, so it only stores values; Update
            // applies them on the main thread.
            XboxSignIn?.Invoke((key, gamertag) =>
            {
                _profileKey  = key;
                _profileName = gamertag;
            });

            if (!AppClip.IsClip) PlatformLogin.Start();
        }

        public void PickXboxProfile() { }

        /// <summary>The key of the signed-in Xbox profile, or null when there is none.</summary>
        public static string XboxProfileKey { get; private set; }

        void Start()
        {
            // Only the menu scene is swapped for the spectator scene; if startup lands in another
            // scene, it stays there.
            if (WantsSpectator && AutoSceneFlow)
            {
                if (SceneManager.GetActiveScene().name == MenuScene)
                    SceneManager.LoadScene(SpectatorScene);
            }
            // An angler connects now, so the menu shows the server's state and its update gate
            // before a join; the spectator connects its own way.
            else if (!Spectator) EnsureConnected();
        }

        void Update()
        {
            // A profile can arrive from the login thread at any time.
            var pending = _profileName;
            // Null means nothing new has arrived, and an empty string means sign-in found no
            // gamertag; clearing the field first makes each arrival apply once.
            if (pending != null)
            {
                _profileName = null;
                if (pending.Length > 0)
                {
                    _realName = pending;
                    SetDisplayName(pending);
                    NameFromXbox = true;
                    string key = _profileKey;
                    // A new key marks the next connect as a new session; the same key again keeps
                    // the current server.
                    if (key != XboxProfileKey)
                    {
                        XboxProfileKey = key;
                        _profileSwitched = true;
                    }
                }
                // The sign-in found no gamertag: drop a name that came from the platform.
                else if (_realName != null && DisplayName == _realName)
                    SetDisplayName("Angler");
            }

            // The offline server keeps its own clock; give it real time.
            if (Server is OfflineGameServer og) og.Clock = Time.timeAsDouble;
            // Pumps the server every frame, so its events, and the scene loads they trigger, run
            // on the main thread.
            Server?.Pump();
            PlatformStore.Pump();
            PlatformLogin.Pump();

            // Follow the platform alias once it is published.
            if (PlatformLogin.Alias != null && DisplayName != PlatformLogin.Alias)
                SetDisplayName(PlatformLogin.Alias);
            // Signed in without a platform name: give the default name a number.
            if (PlatformLogin.Provider != null && !PlatformLogin.Pending &&
                !NameFromPlatform && DisplayName == "Angler")
                SetDisplayName("Angler " + UnityEngine.Random.Range(1000, 10000));

            if (LaunchArgs.FpsLog)
            {
                _fpsAcc += Time.unscaledDeltaTime;
                _fpsFrames++;
                _fpsWorst = Mathf.Max(_fpsWorst, Time.unscaledDeltaTime);
                FrameTimingManager.CaptureFrameTimings();
                if (FrameTimingManager.GetLatestTimings(1, _timing) > 0 && _timing[0].gpuFrameTime > 0)
                {
                    _gpuAcc += _timing[0].gpuFrameTime;
                    _gpuN++;
                }
                // Reports roughly every 5 s of unscaled time. Example: 300 frames in 5.0 s logs
                // "avg 60 fps". All accumulators then reset.
                if (_fpsAcc >= 5f)
                {
                    Debug.Log($"[FOD.fps] avg {_fpsFrames / _fpsAcc:0} fps, worst frame {_fpsWorst * 1000f:0} ms, gpu {(_gpuN > 0 ? _gpuAcc/_gpuN : 0):0.0} ms, t {Time.realtimeSinceStartup / 60f:0.0} min, scene {SceneManager.GetActiveScene().name}");
                    _fpsAcc = 0f; _fpsFrames = 0; _fpsWorst = 0f;
                    _gpuAcc = 0; _gpuN = 0;
                }
            }
        }
        readonly FrameTiming[] _timing = new FrameTiming[1];
        float _fpsAcc; int _fpsFrames; float _fpsWorst;
        double _gpuAcc; int _gpuN;

        void OnDestroy()
        {
            Application.deepLinkActivated -= OnDeepLink;
            // Only the surviving instance tears down the server; a duplicate destroyed in Awake
            // leaves the live session alone.
            if (I == this) { (Server as IDisposable)?.Dispose(); Server = null; I = null; }
        }

        public void SetDisplayName(string name)
        {
            // Blank or whitespace-only names fall back to "Angler"; the stored name is trimmed and
            // saved on every call.
            DisplayName = string.IsNullOrWhiteSpace(name) ? "Angler" : name.Trim();
            PlayerPrefs.SetString("fod.name", DisplayName);
        }

        /// <summary>Clears the pending watch.</summary>
        public void ClearWatch()
        {
            PendingWatch = null;
        }

        public void Connect()
        {
            // Unhooks before disposing so the old server cannot raise join or leave events into
            // this session afterwards.
            if (Server != null) { Unhook(Server); (Server as IDisposable)?.Dispose(); }
            _profileSwitched = false;
            // Environment.TickCount seeds the offline world, so each offline connect gets a
            // different seed.
            Server = ServerFactory.Create(Mode, Environment.TickCount, Spectator);
            _serverMode = Mode;
            _serverSpectator = Spectator;
            Hook(Server);
            PlatformLogin.Attach(Server);
            Server.Connect(DisplayName);
            ServerChanged?.Invoke(Server);
        }

        /// <summary>Switch to the given mode and make sure a matching server is
        /// connected.</summary>
        public IGameServer ConnectFor(ServerMode mode)
        {
            Mode = mode;
            EnsureConnected();
            return Server;
        }

        /// <summary>(Re)use the server for the current Mode, connecting a new one
        /// when there is none, it no longer matches, or its connection is gone.</summary>
        void EnsureConnected()
        {
            // Reconnects when there is no server, the profile changed, mode or spectator no longer
            // match, or the connection has failed or dropped; otherwise the existing server is
            // reused.
            if (Server == null || _profileSwitched ||
                _serverMode != Mode || _serverSpectator != Spectator ||
                Server.State == ConnState.Error || Server.State == ConnState.Disconnected)
                Connect();
        }

        /// <summary>Connect and enter a world, with <paramref name="seed"/> when
        /// one is given.</summary>
        public void JoinWorld(uint? seed = null)
        {
            // Cleared before joining so UpdateRequired and error screens reflect only this
            // attempt.
            LastError = "";
            EnsureConnected();
            if (seed.HasValue) Server.JoinWorld(seed.Value);
            else Server.JoinWorld();
        }

        public void LeaveWorld() => Server?.LeaveWorld();

        public bool InWorld => Server != null && Server.InWorld;

        // ---- session lifecycle ----

        void Hook(IGameServer s)
        {
            s.WorldJoined      += OnWorldJoined;
            s.WorldLeft        += OnWorldLeft;
            s.WorldError       += OnWorldError;
            s.ConnectionChanged += OnConnectionChanged;
        }

        void Unhook(IGameServer s)
        {
            s.WorldJoined      -= OnWorldJoined;
            s.WorldLeft        -= OnWorldLeft;
            s.WorldError       -= OnWorldError;
            s.ConnectionChanged -= OnConnectionChanged;
        }

        void OnWorldJoined(IslandInfo island)
        {
            Debug.Log($"[FOD] joined {island.Name} — island #{island.Id}, seed {island.Seed}, cell ({island.CellX}, {island.CellZ})");
            // When -islandfile or -roomfile is given, the seed is written as invariant digits for
            // launching scripts to read; a write failure only logs a warning.
            if (!string.IsNullOrEmpty(LaunchArgs.IslandFile))
                try
                {
                    System.IO.File.WriteAllText(LaunchArgs.IslandFile,
                        island.Seed.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                catch (System.Exception e) { Debug.LogWarning("[FOD] could not write the island file: " + e.Message); }
            // A spectator never loads the world scene.
            if (AutoSceneFlow && !Spectator &&
                SceneManager.GetActiveScene().name != WorldScene)
                SceneManager.LoadScene(WorldScene);
        }

        void OnWorldLeft()
        {
            // With AutoSceneFlow off, scene changes are left to the caller, and a pending watch
            // flag is not consumed.
            if (!AutoSceneFlow) return;
            // watch() received while in a world: the left-world event arrives and
            // we go straight to the spectator scene.
            if (_watchAfterLeave)
            {
                _watchAfterLeave = false;
                SceneManager.LoadScene(SpectatorScene);
                return;
            }
            // A spectator client never leaves its scene when it is kicked from a
            // world — there is no menu to return to.
            if (Spectator) return;
            if (SceneManager.GetActiveScene().name != MenuScene)
                SceneManager.LoadScene(MenuScene);
        }

        void OnWorldError(string reason)
        {
            LastError = reason;
            Debug.LogWarning("[FOD] world error: " + reason);
        }

        void OnConnectionChanged(ConnState state, string msg)
        {
            if (state == ConnState.Error) LastError = msg;
        }

        // ---- deep links ----

        void OnDeepLink(string url)
        {
            if (!WatchLink.TryParse(url, out var target)) return;
            Debug.Log("[FOD] watch link: " + url);
            PendingWatch = target;
            WatchRequested?.Invoke(target);
            // Already spectating — nothing to load. Inside a world — leave it and
            // load the spectator scene once left. Otherwise load it now.
            bool inSpecScene = SceneManager.GetActiveScene().name == SpectatorScene;
            // A link that arrives while a world is being joined counts as not InWorld and loads
            // the spectator scene at once.
            if (inSpecScene || !AutoSceneFlow) return;
            if (InWorld) { _watchAfterLeave = true; LeaveWorld(); }
            else         SceneManager.LoadScene(SpectatorScene);
        }
    }
}
