/*
 * Byte-backed equipment slots and island biomes; each defaults to its first entry.
 */
namespace FishOrDie.Rules
{
    public enum Slot : byte { Rod, Weapon, Skin }
    public enum Biome : byte { Tropical, Mangrove, Highland }
}
