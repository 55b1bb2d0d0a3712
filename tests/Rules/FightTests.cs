/*
 * Drives FightSim through whole encounters with fixed 0.05 s ticks and a constant reel input. It
 * checks the phase each fight ends in and the events raised along the way. Run gathers events from
 * before the first tick and after each tick. The last test ticks by hand instead, because it must
 * watch the phase pass through WaitingForHook.
 */
using System.Collections.Generic;
using FishOrDie.Core.Sim;
using FishOrDie.Rules;
using Xunit;

namespace FishOrDie.Tests.Rules
{
    public class FightTests
    {
        /// <summary>
        /// Events still queued from Hook are copied before any tick, which is how Hooked becomes
        /// events[0]. Ticks continue only while the phase is Hooked, so the loop stops on the tick
        /// that ends the fight.
        /// </summary>
        static List<FightEvent> Run(FightSim sim, float reel, float seconds)
        {
            var seen = new List<FightEvent>(sim.Events);
            for (float t = 0f; t < seconds && (sim.Phase == FightPhase.Hooked); t += 0.05f)
            {
                sim.Tick(0.05f, reel);
                seen.AddRange(sim.Events);
            }
            return seen;
        }

        [Fact]
        public void ReeledSmallFishIsLanded()
        {
            var sim = new FightSim(7, 20f);
            sim.Hook(1f, FishClass.Nibbler);
            var events = Run(sim, 1f, 120f);
            Assert.Equal(FightPhase.Landed, sim.Phase);
            Assert.Equal(FightEvent.Hooked, events[0]);
            Assert.Contains(FightEvent.Landed, events);
            // Elapsed fight time may fall short of MinFightS by at most one 0.05 s tick. A landing
            // therefore cannot come earlier than the sim's minimum fight length.
            Assert.True(sim.ElapsedFightS >= sim.MinFightS - 0.05f);
        }

        [Fact]
        public void HeavyFishSnapsAFullyReeledLine()
        {
            var sim = new FightSim(7, 30f);
            sim.Hook(80f, FishClass.Tank);
            // Reel is held at 1 against a hook weight of 80, and the fight must end Lost with a
            // Snap before the 60 s runs out.
            var events = Run(sim, 1f, 60f);
            Assert.Equal(FightPhase.Lost, sim.Phase);
            Assert.Contains(FightEvent.Snap, events);
        }

        [Fact]
        public void UnansweredHooksetLosesTheFish()
        {
            var sim = new FightSim(7, 20f);
            sim.Hook(2f, FishClass.Bruiser);
            // With reel at 0 for up to 5 s, the hook must pull free and the sim must fall back to
            // Soaking.
            var events = Run(sim, 0f, 5f);
            Assert.Equal(FightPhase.Soaking, sim.Phase);
            Assert.Contains(FightEvent.HookPulled, events);
        }

        [Fact]
        public void UnansweredBiteGetsAway()
        {
            var sim = new FightSim(3, 20f);
            sim.ForceBite();
            var events = new List<FightEvent>();
            bool bit = false;
            // At most 200 ticks, or 10 s, stopping once GotAway appears. bit records whether any
            // tick was in WaitingForHook, which shows a bite came before the escape.
            for (int i = 0; i < 200 && !events.Contains(FightEvent.GotAway); i++)
            {
                sim.Tick(0.05f, 0f);
                events.AddRange(sim.Events);
                bit |= sim.Phase == FightPhase.WaitingForHook;
            }
            Assert.True(bit);
            Assert.Equal(FightPhase.Soaking, sim.Phase);
            Assert.Contains(FightEvent.GotAway, events);
        }
    }
}
