// The start: does the engine's part, the platform's and the scenes'. It sets the input actions from the
// project's actions file, wires the app store and sign-in stand-ins, declares each scene's root objects,
// loads the menu and runs frames in real time until the game quits or a signal arrives. The command line
// reaches LaunchArgs as it is.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using FishOrDie.Gameplay;
using FishOrDie.Platform;
using FishOrDie.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace FishOrDie.Host
{
    public static class Program
    {
        const double FrameS = 1.0 / 60.0;

        public static void Main()
        {
            Setup();
            SceneManager.LoadScene(GameSession.MenuScene);

            bool stop = false;
            Action<PosixSignalContext> onSignal = c => { c.Cancel = true; stop = true; };
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal);
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal);

            var clock = Stopwatch.StartNew();
            double last = 0.0;
            while (!stop && !EngineHost.QuitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                EngineHost.Frame((float)(now - last));
                last = now;
                double rest = last + FrameS - clock.Elapsed.TotalSeconds;
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            if (!EngineHost.QuitRequested) Application.Quit();
        }

        /// <summary>What the engine and the platform provide before the first scene: the input actions, the
        /// app store and sign-in, and the scenes the game loads, each with the root objects it holds.</summary>
        public static void Setup()
        {
            InputSystem.actions = InputActionAsset.FromJson(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions")));
            PlatformStore.Platform = new AppStore(PlatformStore.Receive).Request;
            PlatformLogin.SteamTicket = SignIn.Ticket;
            SignIn.Persona(PlatformLogin.Named);

            EngineHost.DefineScene(GameSession.MenuScene, () => new GameObject("UI").AddComponent<UIManager>());
            EngineHost.DefineScene(GameSession.WorldScene, () =>
            {
                new GameObject("GameBootstrap").AddComponent<GameBootstrap>();
                new GameObject("UI").AddComponent<UIManager>();
            });
            EngineHost.DefineScene(GameSession.SpectatorScene, () =>
            {
                var camera = new GameObject("FollowCamera", typeof(Camera), typeof(AudioListener)) { tag = "MainCamera" };
                new GameObject("SpectatorDirector").AddComponent<SpectatorDirector>().follow = camera.AddComponent<FollowCamera>();
                new GameObject("SpectatorView").AddComponent<SpectatorView>();
            });
        }
    }
}
