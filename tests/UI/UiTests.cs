/*
 * Plays the real game screens through an engine host. The static constructor defines the MainMenu
 * and World scenes, and each test steps frames of 0.05 s until a condition holds. Widgets are
 * found by name anywhere under the UIManager canvas and clicked through their "Face" child. Most
 * tests begin with Solo, which returns to the menu and joins a world on the offline server. Earn
 * then raises coins by calling the server's catch methods directly, in the order the rod and gun
 * use. The assertions read state from UIManager.I, GameSession.I, the server, PlayerPrefs and the
 * clipboard.
 */
using System;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Net;
using FishOrDie.Rules;
using FishOrDie.Server;
using FishOrDie.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace FishOrDie.Tests.UI
{
    /// <summary>
    /// DisableParallelization stops tests in this collection from running alongside other
    /// collections. They all share the engine's active scene and the GameSession.I and UIManager.I
    /// instances.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }

    /// <summary>The screens as the host builds them: "MainMenu" holds a UIManager, "World" a
    /// GameBootstrap and a UIManager; the menu's Solo plays on the offline server.</summary>
    [Collection("Engine")]
    public class UiTests
    {
        static UiTests()
        {
            // The static constructor registers these factories once, before the first test runs,
            // so every test loads scenes built the same way.
            EngineHost.DefineScene("MainMenu", () => new GameObject("UI").AddComponent<UIManager>());
            EngineHost.DefineScene("World", () =>
            {
                new GameObject("GameBootstrap").AddComponent<GameBootstrap>();
                new GameObject("UI").AddComponent<UIManager>();
            });
        }

        /// <summary>Runs frames until <paramref name="done"/>, at least one.</summary>
        static void Until(Func<bool> done, float seconds = 30f)
        {
            // A frame is stepped before done is checked, so at least one frame always runs. If
            // done still fails after `seconds` of stepped time, the test fails with "timed out".
            for (float t = 0; t < seconds; t += 0.05f)
            {
                EngineHost.Frame(0.05f);
                if (done()) return;
            }
            Assert.Fail("timed out");
        }

        /// <summary>A shown object by its name, or by a path below that name.</summary>
        static GameObject Find(string path)
        {
            // The path is split at its first '/' only. The first part is matched by name against
            // every transform under the canvas, taking the first in GetComponentsInChildren order.
            // The rest is resolved below it with Transform.Find. Null is returned if either step
            // finds nothing.
            string[] p = path.Split('/', 2);
            var t = UIManager.I.Canvas.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == p[0]);
            if (t != null && p.Length > 1) t = t.Find(p[1]);
            return t != null ? t.gameObject : null;
        }

        /// <summary>
        /// If the object is missing, Find returns null and this line throws instead of failing the
        /// assert. The name doubles as the assert message.
        /// </summary>
        static void Click(string name) =>
            Assert.True(InputSystemUIInputModule.Click(Find(name).transform.Find("Face").gameObject), name);

        static void ToMenu()
        {
            // Inside a world, the session leaves it. Otherwise the menu scene is loaded directly.
            // Either way the method waits until MainMenu is active and its UIManager exists.
            if (GameSession.I != null && GameSession.I.InWorld) GameSession.I.LeaveWorld();
            else SceneManager.LoadScene("MainMenu");
            Until(() => SceneManager.GetActiveScene().name == "MainMenu" && UIManager.I != null);
        }

        static void Solo()
        {
            ToMenu();
            // Waits Limits.JoinCooldownMs, converted from milliseconds to seconds, before clicking
            // OfflineButton.
            Wait(Limits.JoinCooldownMs / 1000f);
            Click("OfflineButton");
            // Solo completes only once World is active, its UIManager exists and the local avatar
            // has spawned.
            Until(() => SceneManager.GetActiveScene().name == "World" && UIManager.I != null && PlayerAvatar.Local != null);
        }

        const ushort Pistol = 600;

        static void Press(ButtonControl key)
        {
            // The key is held for one frame, then released for one frame, so anything reading it
            // sees a full press and release.
            key.WriteValue(1f);
            EngineHost.Frame(0.05f);
            key.WriteValue(0f);
            EngineHost.Frame(0.05f);
        }

        /// <summary>
        /// The lambda counts down the captured seconds by 0.05 each frame. Since Until steps before
        /// checking, Wait(0.1f) runs two frames, after which the count reaches 0.
        /// </summary>
        static void Wait(float seconds) => Until(() => (seconds -= 0.05f) <= 0f);

        /// <summary>Fishes for coins on the server as the rod and gun do: hook, land, shoot, grab.</summary>
        internal static void Earn(long coins)
        {
            var s = GameSession.I.Server;
            // Repeats whole catches until the balance reaches at least the target. A balance
            // already there returns without any frames.
            while (s.Coins < coins)
            {
                ulong fish = 0;
                long value = 0;
                // Both handlers write into locals of this iteration. They are subscribed before
                // HookFish so the hooked event cannot fire unseen.
                Action<HookedFish> hooked = h => fish = h.FishId;
                Action<ulong, ulong, long> died = (id, by, v) => value = v;
                s.FishHooked += hooked;
                s.FishDied += died;
                Wait(Limits.HookCooldownMs / 1000f);
                s.HookFish(0, 1);
                Until(() => fish != 0);
                s.LandFish(fish, 600_000);
                // The fish is hit with the pistol once per frame until FishDied reports a positive
                // value, and only then is it grabbed.
                Until(() => { s.HitFish(fish, Pistol, 1); return value > 0; });
                s.GrabFish(fish);
                // Unsubscribing here means later catches never write into an earlier iteration's
                // locals.
                s.FishHooked -= hooked;
                s.FishDied -= died;
            }
        }

        [Fact]
        public void Solo_joins_a_world_on_the_offline_server()
        {
            Solo();
            Assert.IsType<OfflineGameServer>(GameSession.I.Server);
            Assert.True(GameSession.I.InWorld);
            Assert.Equal(UIState.Gameplay, UIManager.I.State);
        }

        [Fact]
        public void Join_the_world_shows_the_connection_error_then_joins_on_the_server()
        {
            ToMenu();
            // Mode is set to Offline, yet a SpacetimeGameServer is expected later. The join must
            // therefore take the server from the FOD_SERVER_OVERRIDE variable.
            GameSession.I.Mode = ServerMode.Offline;
            // The server is started and disposed straight away, so its Uri reaches nothing. The
            // first join must show an "error" status and stay on the menu scene.
            var server = SpacetimeServer.Start(0);
            server.Dispose();
            Environment.SetEnvironmentVariable("FOD_SERVER_OVERRIDE", server.Uri);
            try
            {
                Click("JoinWorldButton");
                Host.StartTests.Frames(() => Find("Status").GetComponent<TMPro.TMP_Text>().text.StartsWith("error  —  "));
                Assert.Equal(GameSession.MenuScene, SceneManager.GetActiveScene().name);

                // The second server lives through the join and ToMenu and is disposed after. The
                // finally block clears the variable so later tests do not see it.
                using (server = SpacetimeServer.Start(0))
                {
                    Environment.SetEnvironmentVariable("FOD_SERVER_OVERRIDE", server.Uri);
                    Click("JoinWorldButton");
                    Host.StartTests.Frames(() => PlayerAvatar.Local != null);
                    Assert.IsType<SpacetimeGameServer>(GameSession.I.Server);
                    ToMenu();
                }
            }
            finally { Environment.SetEnvironmentVariable("FOD_SERVER_OVERRIDE", null); }
        }

        [Fact]
        public void Shop_buys_an_outfit_and_wears_it()
        {
            Solo();
            var s = GameSession.I.Server;
            // The test item is the first OldMan skin with a price above 0. Earn provides at least
            // that price in coins.
            var outfit = Shop.All.First(i => i.Slot == Slot.Skin && i.Vendor == Vendor.OldMan && i.Price > 0);
            Earn(outfit.Price);
            long before = s.Coins;
            Hud.OpenShop(Vendor.OldMan);
            Assert.Equal(UIState.Shop, UIManager.I.State);

            // Row_<id> is found anywhere under the canvas, then Action/Button and Action/Status
            // are looked up below it.
            string row = "Row_" + outfit.Id + "/Action/";
            Click(row + "Button");
            // After the purchase, the same button's label turns to "Wear" and the balance must
            // drop by exactly the price. A second click equips the item, and the test waits for
            // Action/Status to appear.
            Until(() => UIFactory.LabelOf(Find(row + "Button").GetComponent<UnityEngine.UI.Button>()).text == "Wear");
            Assert.Equal(before - outfit.Price, s.Coins);
            Click(row + "Button");
            Until(() => Find(row + "Status") != null);
            Assert.True(s.Gear.Single(g => g.ItemId == outfit.Id).Equipped);
            Assert.Equal(outfit.Id, s.Players.Single().SkinItemId);
        }

        [Fact]
        public void Roulette_places_a_bet_spins_and_shows_the_payout()
        {
            Solo();
            var s = GameSession.I.Server;
            Earn(10);
            long before = s.Coins;
            Hud.OpenRoulette();
            Assert.Equal(UIState.Roulette, UIManager.I.State);

            Click("Chip10");
            // Chip10 selects a 10-coin chip and Bet_Red_0 places it on red. Once the spin is done
            // and the reveal ends, LastOutcome holds the result.
            Click("Bet_Red_0");
            Click("Spin");
            var view = UIManager.I.GetComponent<RouletteView>();
            Until(() => view.LastOutcome.HasValue && !view.Revealing);
            var o = view.LastOutcome.Value;
            Assert.Equal((byte)BetKind.Red, o.BetKind);
            Assert.Equal(10, o.BetCoins);
            // The payout is added after the stake is taken, so a win paying 20 leaves the balance
            // 10 higher.
            Assert.Equal(before - 10 + o.Payout, s.Coins);
            string banner = Find("Banner").GetComponent<TMPro.TMP_Text>().text;
            Assert.StartsWith(o.Number + " ", banner);
            // Worked example: a payout of 20 must show "You take 10", and a payout of 0 must show
            // "The table keeps 10".
            Assert.Contains(o.Payout > 0 ? "You take " + (o.Payout - 10) : "The table keeps 10", banner);
        }

        [Fact]
        public void Pause_shares_the_island_then_back_to_the_menu_leaves_the_world()
        {
            Solo();
            Press(Keyboard.current.escapeKey);
            Assert.Equal(UIState.Pause, UIManager.I.State);
            Click("Share");
            // Share must copy the watch link for the current island's seed into the system
            // clipboard.
            Assert.Equal(WatchLink.ForIsland(GameSession.I.Server.Island.Value.Seed), GUIUtility.systemCopyBuffer);

            Click("Leave");
            Until(() => SceneManager.GetActiveScene().name == "MainMenu" && UIManager.I != null);
            Assert.False(GameSession.I.InWorld);
            Assert.Equal(UIState.Menu, UIManager.I.State);
        }

        [Fact]
        public void Backquote_opens_the_dev_console_that_runs_commands()
        {
            Solo();
            Press(Keyboard.current.backquoteKey);
            Assert.Equal(UIState.Console, UIManager.I.State);
            // The leading backquote must not reach the command, since the log is expected to read
            // "> info" followed by the server line.
            Find("Command").GetComponent<TMPro.TMP_InputField>().Type("`info\n");
            string log = Find("Log").GetComponent<TMPro.TMP_Text>().text;
            Assert.Contains("> info\n" + DevCommands.ServerLine(), log);
            Press(Keyboard.current.escapeKey);
            Assert.Equal(UIState.Gameplay, UIManager.I.State);
        }

        [Fact]
        public void Settings_volume_is_kept_in_player_prefs()
        {
            ToMenu();
            Click("SettingsButton");
            Assert.Equal(UIState.Settings, UIManager.I.State);
            // The new value lies on the other side of 0.5 from the current master volume, so the
            // slider always changes. The change must be stored under "fod.vol.master" immediately.
            float v = Mix.Master > 0.5f ? 0.25f : 0.75f;
            Find("Master volume slider").GetComponent<UnityEngine.UI.Slider>().value = v;
            Assert.Equal(v, PlayerPrefs.GetFloat("fod.vol.master"));
            Click("Back");
            Assert.Equal(UIState.Menu, UIManager.I.State);
        }

        [Fact]
        public void The_touch_look_stick_held_presses_attack_turns_the_view_and_rests_back_at_its_centre()
        {
            FishOrDie.Host.Program.Setup();
            // Touch is turned on after Program.Setup and reset in finally, so later tests in the
            // collection run without touch controls.
            LaunchArgs.Touch = true;
            try
            {
                Solo();
                var knob = Find("LookKnob");
                var stick = knob.GetComponent<OnScreenLookStick>();
                Vector2 centre = InputSystemUIInputModule.ScreenPoint(knob);
                var e = InputSystemUIInputModule.Press(knob, centre, 0);
                // Holding one frame longer than stick.holdAfter must turn the hold on and press
                // attack on the local avatar.
                Wait(stick.holdAfter + 0.05f);
                Assert.True(stick.Holding);
                Assert.True(PlayerAvatar.Local.Input.AttackHeld);
                // A 30-pixel drag to the right must deflect the stick and, after 0.1 s, turn the
                // avatar's view. Moving back to 2 pixels from the centre must give zero
                // deflection.
                InputSystemUIInputModule.Move(e, centre + new Vector2(30f, 0f));
                Assert.NotEqual(Vector2.zero, stick.Deflection);
                Wait(0.1f);
                Assert.NotEqual(Vector2.zero, PlayerAvatar.Local.Input.Look);
                InputSystemUIInputModule.Move(e, centre + new Vector2(2f, 0f));
                Assert.Equal(Vector2.zero, stick.Deflection);
                InputSystemUIInputModule.Release(e);
            }
            finally { LaunchArgs.Touch = false; }
        }
    }
}
