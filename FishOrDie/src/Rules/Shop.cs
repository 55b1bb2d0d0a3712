namespace FishOrDie.Rules
{
    /// <summary>The vendors' roster. Ids are the wire/save key (append only,
    /// never reuse) — an id this table doesn't know resolves to nothing.</summary>
    public static class Shop
    {
        /// <summary>
        /// Ids are grouped by slot (1xx rods, 6xx weapons, 7xx skins); Skins.All uses the 7xx ids
        /// as its key.
        /// </summary>
        public static readonly ItemDef[] All = {
            // Id 100 is the starter rod: owned from the start, not for sale.
            new ItemDef(100, "Starter Rod", Slot.Rod, 0, Vendor.None),
            new ItemDef(110, "Trolling Rig", Slot.Rod, 2500, Vendor.Machine),
            // Weapons by the machine, skins by the old man.
            new ItemDef(600, "Pistol", Slot.Weapon, 0, Vendor.Machine),
            new ItemDef(601, "Uzi", Slot.Weapon, 1500, Vendor.Machine),
            new ItemDef(602, "AK-47", Slot.Weapon, 6000, Vendor.Machine),
            new ItemDef(603, "Pump Shotgun", Slot.Weapon, 3500, Vendor.Machine),
            new ItemDef(604, "Baseball Bat", Slot.Weapon, 300, Vendor.Machine),
            new ItemDef(700, "Default Angler", Slot.Skin, 0, Vendor.OldMan),
            new ItemDef(701, "Old Salt", Slot.Skin, 400, Vendor.OldMan),
            new ItemDef(702, "Tourist", Slot.Skin, 650, Vendor.OldMan),
            new ItemDef(703, "Lifeguard", Slot.Skin, 900, Vendor.OldMan),
            new ItemDef(704, "Hazmat", Slot.Skin, 2500, Vendor.OldMan),
            new ItemDef(705, "Gold Fisher", Slot.Skin, 15000, Vendor.OldMan),
            // Not sold: no vendor, no price — the ids stay valid for saves.
            new ItemDef(706, "Buccaneer", Slot.Skin, 0, Vendor.None),
            new ItemDef(707, "Kraken", Slot.Skin, 0, Vendor.None),
            new ItemDef(708, "Ghost Ship", Slot.Skin, 0, Vendor.None),
        };

        /// <summary>
        /// Granted from the start; the rod and pistol are not for sale and 700 is priced at 0.
        /// </summary>
        public static readonly ushort[] Starters = { 100, 600, 700 };
        public const ushort StarterRodId = 100;
        public const ushort TrollingRigId = 110;

        /// <summary>
        /// On a miss def is a default ItemDef with id 0, a null name and Vendor None.
        /// </summary>
        public static bool TryGet(ushort id, out ItemDef def)
        {
            foreach (var d in All) if (d.Id == id) { def = d; return true; }
            def = default; return false;
        }

        public static bool Exists(ushort id) => TryGet(id, out _);

        public static bool IsStarter(ushort id)
        {
            foreach (var s in Starters) if (s == id) return true;
            return false;
        }
    }
}
