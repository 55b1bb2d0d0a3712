/*
 * Roulette bet kinds, byte-backed so a value casts straight to the byte bet kind that SpinRoulette
 * and RouletteOutcome use.
 */
namespace FishOrDie.Rules
{
    public enum BetKind : byte
    {
        Straight,
        Red,
        Black,
        Odd,
        Even,
        Low,
        High,
        Dozen,
        Column,
        SplitUp,
        SplitAcross,
        Street,
        Corner,
        SixLine
    }
}
