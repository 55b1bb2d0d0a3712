/*
 * Runs the menu start in cloud mode against a local SpacetimeServer, then drives the store and
 * sign-in through the UI. The fields remember the configured cloud URI, so the constructor can
 * point it at the local server and Dispose can restore it. Dispose also switches back to offline
 * mode, destroys the session, reloads the menu and steps one frame before shutting the server
 * down. Click finds a card by name on the canvas and clicks the Face child of its button.
 */
using System;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Host;
using FishOrDie.Net;
using FishOrDie.Platform;
using FishOrDie.Rules;
using FishOrDie.Server;
using FishOrDie.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace FishOrDie.Tests.Host
{
    /// <summary>The store and sign-in as the start wires them, for a player in a world on the server stand-in.</summary>
    [Collection("Engine")]
    public class StoreTests : IDisposable
    {
        readonly SpacetimeServer _server = SpacetimeServer.Start(0);
        readonly string _cloud = ServerConfig.Cloud.Uri;

        public StoreTests()
        {
            ServerConfig.Cloud.Uri = _server.Uri;
            Program.Setup();
            LaunchArgs.Parse();
            if (GameSession.I != null) Object.DestroyImmediate(GameSession.I.gameObject);
        }

        public void Dispose()
        {
            LaunchArgs.AutoWorld = false;
            LaunchArgs.Mode = ServerMode.Offline;
            Object.DestroyImmediate(GameSession.I.gameObject);
            SceneManager.LoadScene(GameSession.MenuScene);
            EngineHost.Frame(0.02f);
            ServerConfig.Cloud.Uri = _cloud;
            _server.Dispose();
        }

        /// <summary>
        /// Only active transforms are searched, and the first one with the card's name wins; the
        /// assertion fails if the input module does not accept the click.
        /// </summary>
        static void Click(string card) => Assert.True(InputSystemUIInputModule.Click(UIManager.I.Canvas.GetComponentsInChildren<Transform>()
            .First(t => t.name == card).GetComponentInChildren<Button>().transform.Find("Face").gameObject));

        [Fact]
        public void The_store_lists_prices_and_a_purchase_leaves_the_player_unpaid()
        {
            LaunchArgs.Mode = ServerMode.Cloud;
            LaunchArgs.AutoWorld = true;
            SceneManager.LoadScene(GameSession.MenuScene);
            StartTests.Frames(() => PlayerAvatar.Local != null);
            IGameServer server = GameSession.I.Server;
            Assert.IsType<SpacetimeGameServer>(server);

            UIManager.I.Store.Open(StoreView.Tab.Protection, UIState.Gameplay);
            // The store opens before its product list arrives, so frames run until all five
            // products are listed; the prices are then read in canvas order.
            StartTests.Frames(() => PlatformStore.Products.Count == 5);
            Assert.Equal(new[] { "$1.99 / month", "$4.99 / month", "$0.99", "$1.99", "$3.99" },
                UIManager.I.Canvas.GetComponentsInChildren<TMP_Text>(true).Where(t => t.name == "Price").Select(t => t.text));

            Click("Basic");
            // Busy turns true at the click itself, before any frame runs.
            Assert.True(PlatformStore.Busy);
            StartTests.Frames(() => !PlatformStore.Busy);
            Assert.Equal("", PlatformStore.Status);
            UIManager.I.Store.Show(StoreView.Tab.Doubloons);
            Click("Pack_2800");
            StartTests.Frames(() => !PlatformStore.Busy);
            Assert.Equal("", PlatformStore.Status);
            Click("Restore");
            StartTests.Frames(() => PlatformStore.Status == "Nothing to restore.");

            // After two purchases that report no error and a restore that finds nothing, the
            // server still shows no protection and no doubloons, and the player is still signed
            // out.
            Assert.Equal(ServerPerks.None, server.Protection);
            Assert.Equal(0, server.Doubloons);
            Assert.False(PlatformLogin.SignedIn);
            Assert.Contains(SignIn.NoUser, PlatformLogin.Status);
        }
    }
}
