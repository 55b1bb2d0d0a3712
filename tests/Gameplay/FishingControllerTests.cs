/*
 * Tests the fishing loop through its phases; each test gets its own session, pier, spot and player
 * from the constructor, and Dispose destroys them. Hook casts by hand and forces a bite so that a
 * test starts in Fighting. The tests then check the cast phase against what the server reports
 * about its fish and the player's coins, including a run where AutoAngler plays the whole cast.
 */
using System;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace FishOrDie.Tests.Gameplay
{
    /// <summary>A player built by PlayerFactory on an offline session, on a pier with a fishing spot
    /// at its end, run frame by frame through the engine stand-in.</summary>
    [Collection("Engine")]
    public class FishingControllerTests : IDisposable
    {
        /// <summary>
        /// One 60 Hz frame; every wait in these tests is counted in steps of this size.
        /// </summary>
        const float Dt = 1f / 60f;
        readonly GameSession _session;
        readonly GameObject _pier, _spot, _player;
        readonly FishingController _fc;

        IGameServer Server => _session.Server;

        public FishingControllerTests()
        {
            _session = GameSession.Ensure();
            _session.AutoSceneFlow = false;
            _session.ConnectFor(ServerMode.Offline);
            _session.JoinWorld();
            FishSpawner.Ensure();
            // The pier reaches out to z = 0 over open water; the angler stands 3 m back on it, facing out.
            _pier = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The cube is 0.3 m thick, so its top is at 1.05 + 0.15 = 1.2, the spot's height, and
            // at 10 m long it spans z = -10 to 0.
            _pier.transform.position = new Vector3(0f, 1.05f, -5f);
            _pier.transform.localScale = new Vector3(3f, 0.3f, 10f);
            _spot = new GameObject("Spot");
            _spot.transform.position = new Vector3(0f, 1.2f, 0f);
            _spot.AddComponent<FishingSpot>();
            _player = PlayerFactory.Build();
            // A height of 1.25 puts the player 0.05 m above the 1.2 m deck top.
            _player.transform.position = new Vector3(0f, 1.25f, -3f);
            _fc = _player.GetComponent<FishingController>();
        }

        public void Dispose()
        {
            // AutoAngler.Enabled is static, so it is switched off here or a later test would start
            // with autofish on.
            AutoAngler.Enabled = false;
            Object.Destroy(_player);
            Object.Destroy(_pier);
            Object.Destroy(_spot);
            Object.Destroy(FishSpawner.I.gameObject);
            Object.Destroy(_session.gameObject);
            // Runs one frame so the destroys above are processed before the next test's
            // constructor runs.
            EngineHost.Frame(Dt);
        }

        static void RunUntil(Func<bool> done, float seconds)
        {
            // The condition is tested before each frame, so a condition that already holds costs
            // no frames; with done always false the loop runs about seconds / Dt frames, 42 for
            // 0.7 s. RunUntil never asserts, so callers check the state they waited for.
            for (float t = 0f; t < seconds && !done(); t += Dt) EngineHost.Frame(Dt);
        }

        /// <summary>Casts by hand from the spot and takes the forced bite.</summary>
        void Hook()
        {
            _fc.BeginCharge();
            RunUntil(() => false, 0.7f);
            _fc.ReleaseCast();
            // Waits up to 10 s for the lure to reach Soaking; the bite is forced only after that,
            // and then the fight must start within 5 s or the assertion below fails.
            RunUntil(() => _fc.Phase == CastPhase.Soaking, 10f);
            _fc.DebugForceBite();
            RunUntil(() => _fc.Phase == CastPhase.Fighting, 5f);
            Assert.Equal(CastPhase.Fighting, _fc.Phase);
        }

        [Fact]
        public void Autofish_casts_at_the_spot_fights_and_lands_its_own_fish()
        {
            AutoAngler.Enabled = true;
            bool fought = false;
            // 60 * 240 = 14400 frames, at most 240 s of game time, ending early once the
            // controller reaches Landing.
            for (int i = 0; i < 60 * 240 && _fc.Phase != CastPhase.Landing; i++)
            {
                EngineHost.Frame(Dt);
                // Latched with |=, because by the time Landing ends the loop the phase has moved
                // on from Fighting; the first assert thus proves a fight took place.
                fought |= _fc.Phase == CastPhase.Fighting;
            }
            Assert.True(fought);
            Assert.Equal(CastPhase.Landing, _fc.Phase);
            // Single over the non-null agents fails unless exactly one fish agent remains, and
            // that one must be owned by this player both locally and on the server.
            var fish = FishSpawner.I.Agents.Values.Single(a => a != null);
            Assert.True(fish.IsLocal);
            Assert.Equal(Server.LocalPlayerId, fish.Info.OwnerId);
            Assert.Contains(Server.Fish, f => f.FishId == fish.FishId && f.State == FishState.Attacking);
        }

        [Theory]
        [InlineData(false, CastPhase.Soaking)]  // no reel in the hookset window: the hook pulls, the lure soaks on
        [InlineData(true, CastPhase.Idle)]      // the cast given up mid-fight
        public void A_fish_off_the_line_is_let_go_on_the_server(bool abort, CastPhase after)
        {
            Hook();
            // Reeling stays off in both rows, so the fight ends without the fish being reeled in.
            _fc.SetReeling(false);
            if (abort) _fc.Abort(LoseReason.Cancelled);
            RunUntil(() => _fc.Phase != CastPhase.Fighting, 3f);
            // One more frame after the phase changes, and then both the phase and the server's
            // empty fish list are checked.
            EngineHost.Frame(Dt);
            Assert.Equal(after, _fc.Phase);
            Assert.Empty(Server.Fish);
        }

        [Fact]
        public void A_bought_trolling_rig_takes_the_fight_at_its_rating()
        {
            Shop.TryGet(Shop.TrollingRigId, out var rig);
            // The rig's price is earned first through the UI test helper, so Buy has the coins to
            // spend.
            Tests.UI.UiTests.Earn(rig.Price);
            Server.Buy(Shop.TrollingRigId);
            Hook();
            _fc.SetReeling(true);
            RunUntil(() => false, 0.1f);
            // After 0.1 s of reeling (about six frames) the line load must equal the trolling
            // rig's rod load exactly; the next assert checks that the starter rod's load differs,
            // so this one cannot pass with the starter rod still in use.
            Assert.Equal(_fc.Fight.RodLoad01(FightProfile.TrollingRigN), _fc.LineLoad01);
            Assert.NotEqual(_fc.Fight.RodLoad01(FightProfile.StarterRodN), _fc.LineLoad01);
        }

        [Fact]
        public void A_fish_shot_dead_on_the_line_is_towed_in_and_grabbed_for_coins()
        {
            Hook();
            _fc.SetReeling(true);
            ulong id = Server.Fish.Single().FishId;
            // HitFish is sent with the same arguments each frame until the fight reports the fish
            // dead, for at most 5 s; the id is that of the server's only fish.
            RunUntil(() => { Server.HitFish(id, 600, 1); return _fc.Fight.Dead; }, 5f);
            // Allows up to 30 s for the dead fish to be towed in and for the phase to leave
            // Fighting.
            RunUntil(() => _fc.Phase != CastPhase.Fighting, 30f);
            Assert.Equal(CastPhase.Landing, _fc.Phase);
            var corpse = FishSpawner.I.Get(id);
            // At Landing the corpse can be grabbed and is no longer towed; GrabFish and one frame
            // must then leave the player with coins.
            Assert.True(corpse.CanGrab);
            Assert.False(corpse.Towed);
            Server.GrabFish(id);
            EngineHost.Frame(Dt);
            Assert.True(Server.Coins > 0);
        }
    }
}
