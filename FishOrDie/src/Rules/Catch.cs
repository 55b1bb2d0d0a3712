/*
 * Byte-backed catch classes; a default value is Nibbler, the first entry.
 */
namespace FishOrDie.Rules
{
    public enum FishClass : byte { Nibbler, Bruiser, Tank, Junk }
}
