using System;
using System.Numerics;

namespace FishOrDie.Rules
{
    /// <summary>
    /// One weapon: the Shop item it is, its art key, and how it fires. Damage is in fish hit
    /// points (<see cref="FishCombat.MaxHp"/>) per pellet or swing.
    /// </summary>
    public readonly struct WeaponDef
    {
        public readonly ushort ItemId;
        /// <summary>Art prefab key; without art the view model falls back to shapes.</summary>
        public readonly string Key;
        /// <summary>The Shop item's name.</summary>
        public readonly string Name;
        public readonly bool Melee;
        public readonly bool Auto;              // fires while the trigger is held
        public readonly int Mag;                // rounds per magazine
        public readonly float ReloadS;
        public readonly int Rpm;                // shots or swings per minute
        public readonly int Damage;
        public readonly int Pellets;            // projectiles per shot
        public readonly float SpreadDeg;        // ± per axis
        public readonly float RecoilDeg;

        public WeaponDef(ushort itemId, string key, bool melee, bool auto, int mag, float reloadS,
            int rpm, int damage, int pellets, float spreadDeg, float recoilDeg)
        {
            ItemId = itemId; Key = key;
            Name = Shop.TryGet(itemId, out var item) ? item.Name : null;
            Melee = melee; Auto = auto; Mag = mag; ReloadS = reloadS; Rpm = rpm;
            Damage = damage; Pellets = pellets; SpreadDeg = spreadDeg; RecoilDeg = recoilDeg;
        }
    }

    /// <summary>The weapons: Shop items 600–604.</summary>
    public static class Weapons
    {
        // Fields: item, key, melee, auto, mag, reloadS, rpm, damage, pellets, spreadDeg, recoilDeg.
        public static readonly WeaponDef[] All =
        {
            new WeaponDef(600, "pistol",       false, false, 12, 1.4f, 300, 12, 1, 1.2f, 2.5f),
            new WeaponDef(601, "uzi",          false, true,  32, 1.8f, 900,  7, 1, 3f,   1.2f),
            new WeaponDef(602, "ak_47",        false, true,  30, 2.4f, 600, 16, 1, 1.5f, 2f),
            new WeaponDef(603, "pump_shotgun", false, false,  6, 2.8f,  70,  8, 8, 5f,   6f),
            new WeaponDef(604, "baseball_bat", true,  false,  0, 0f,    90, 30, 0, 0f,   0f),
        };

        /// <summary>On a miss def is the default struct, with a null Name and Key.</summary>
        public static bool TryGet(ushort itemId, out WeaponDef def)
        {
            foreach (var d in All) if (d.ItemId == itemId) { def = d; return true; }
            def = default; return false;
        }

        public static bool IsWeapon(ushort itemId) => TryGet(itemId, out _);
    }

    /// <summary>A round: its name, muzzle speed, drag and how long its tracer streak is (0..1).</summary>
    public readonly struct AmmoDef
    {
        public readonly string Name;
        public readonly float MuzzleMps;
        /// <summary>Share of its speed a round loses per metre flown.</summary>
        public readonly float DragPerM;
        public readonly float TracerScale;

        public AmmoDef(string name, float muzzleMps, float dragPerM, float tracerScale)
        { Name = name; MuzzleMps = muzzleMps; DragPerM = dragPerM; TracerScale = tracerScale; }
    }

    /// <summary>Rounds in flight: gravity and drag, stepped the same way everywhere.</summary>
    public static class Ballistics
    {
        private const float G = 9.81f;           // gravity, m/s²
        private const float StepS = 1f / 120f;   // the projectile sub-step

        private static readonly AmmoDef Pistol = new AmmoDef("9 mm", 360f, 0.0025f, 0.6f);
        private static readonly AmmoDef Smg = new AmmoDef("9 mm", 400f, 0.0025f, 0.5f);
        private static readonly AmmoDef Rifle = new AmmoDef("7.62 mm", 715f, 0.0012f, 1f);
        private static readonly AmmoDef Buckshot = new AmmoDef("buckshot", 400f, 0.008f, 0.3f);

        /// <summary>The round an item fires; anything without its own fires the pistol's.</summary>
        public static AmmoDef For(ushort itemId) => itemId switch
        {
            601 => Smg,
            602 => Rifle,
            603 => Buckshot,
            _ => Pistol,
        };

        /// <summary>One step: drag takes dragPerM of the speed per metre, gravity pulls down.</summary>
        public static void Step(ref Vector3 p, ref Vector3 v, float dt, float dragPerM)
        {
            var v0 = v;
            v -= v * Math.Min(1f, v.Length() * dragPerM * dt);
            v.Y -= G * dt;
            p += (v0 + v) * (0.5f * dt);
        }

        /// <summary>
        /// A round fired level: how far it has dropped (m), its speed and its flight time when it
        /// is z metres downrange.
        /// </summary>
        public static void Downrange(ref AmmoDef ammo, float z, out float drop, out float mps, out float sec)
        {
            var p = Vector3.Zero;
            var v = new Vector3(0f, 0f, ammo.MuzzleMps);
            sec = 0f;
            while (p.Z + v.Z * StepS < z && sec < 10f) { Step(ref p, ref v, StepS, ammo.DragPerM); sec += StepS; }
            float last = Math.Max(0f, (z - p.Z) / v.Z);
            Step(ref p, ref v, last, ammo.DragPerM);
            sec += last;
            drop = -p.Y;
            mps = v.Length();
        }
    }
}
