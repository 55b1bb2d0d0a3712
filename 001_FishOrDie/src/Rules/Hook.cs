namespace FishOrDie.Rules
{
    /// <summary>
    /// None marks an item that no vendor sells.
    /// </summary>
    public enum Vendor : byte { None, Machine, OldMan }
    public enum Slot : byte { Rod, Weapon, Skin }
    public enum Biome : byte { Tropical, Mangrove, Highland }
}
