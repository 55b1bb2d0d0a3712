/*
 * Byte-backed enums for the fishing flow: phases listed from Soaking through Hooked to the end
 * states Landed and Lost, plus fight events, fight styles and cast styles.
 */
using FishOrDie.Rules;

namespace FishOrDie.Core.Sim
{
    public enum FightPhase : byte { Soaking, Approaching, Nibbling, WaitingForHook, Hooked, Landed, Lost }
    public enum FightEvent : byte { Nibble, Bite, RunStart, Spent, Snap, HookPulled, GotAway, Landed, Hooked }
    public enum FightStyle : byte { Runner, Bulldog, Jumper, DeadWeight }
    public enum CastStyle : byte
    {
        Drop,
        Underhand,
        Sidearm,
        Overhead
    }
}
