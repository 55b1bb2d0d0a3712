using FishOrDie.Core.Net;
using FishOrDie.Rules;
using SpacetimeDB.Types;

namespace FishOrDie.Net
{
    /// <summary>
    /// Converts server table rows into the client's game view types, one fresh object per call.
    /// </summary>
    internal static class RowMap
    {
        public static IslandInfo IslandOf(Island r)
        {
            float ox, oz;
            // The world origin comes from the grid cell, not the row, so it always matches the
            // client's own WorldGrid layout.
            WorldGrid.Origin(r.CellX, r.CellZ, out ox, out oz);
            // Capacity is set here as Limits.MaxIslandPlayers for every island, whatever the row says.
            return new IslandInfo
            {
                Id = r.Id,
                Seed = r.Seed,
                CellX = r.CellX,
                CellZ = r.CellZ,
                OriginX = ox,
                OriginZ = oz,
                // The client may relabel; the server's opinion is recomputed
                // here rather than trusted, because the name set is authored
                // on the client and would otherwise have to cross the wire.
                Name = IslandNames.For(r.Seed),
                PlayerCount = r.PlayerCount,
                Capacity = Limits.MaxIslandPlayers,
            };
        }

        /// <summary>
        /// Copies member fields one for one; the player's name is taken from the server row as is.
        /// </summary>
        public static WorldPlayer PlayerOf(IslandMember m)
        {
            return new WorldPlayer
            {
                PlayerId = m.PlayerId,
                Name = m.Name,
                SkinItemId = m.SkinItemId,
                Connected = m.Connected,
                IslandId = m.IslandId,
                AtSea = m.AtSea,
            };
        }

        /// <summary>
        /// Anim is cast straight from the row value, so a value outside PlayerAnim passes through
        /// unchecked.
        /// </summary>
        public static PresenceSnapshot SnapOf(Presence r)
        {
            return new PresenceSnapshot
            {
                X = r.X, Y = r.Y, Z = r.Z,
                Yaw = r.Yaw, Pitch = r.Pitch,
                Vx = r.Vx, Vy = r.Vy, Vz = r.Vz,
                Anim = (PlayerAnim)r.Anim,
                HeldItemId = r.HeldItemId,
                LureX = r.LureX, LureY = r.LureY, LureZ = r.LureZ,
                Tension = r.Tension,
                ShotSeq = r.ShotSeq,
            };
        }

        /// <summary>
        /// First sighting of a fish: the spawn snapshot carries its whole
        /// identity once so the pose stream does not.
        /// </summary>
        public static FishInfo InfoOf(Fish f)
        {
            // WeightG is narrowed to int by cast; a server value beyond int range would wrap.
            return new FishInfo
            {
                FishId = f.Id,
                OwnerId = f.OwnerId,
                SpeciesId = f.SpeciesId,
                Variant = f.Variant,
                WeightG = (int)f.WeightG,
                Hp = f.Hp,
                MaxHp = f.MaxHp,
                ValueCoins = f.ValueCoins,
                State = (FishState)f.State,
                X = f.X, Y = f.Y, Z = f.Z,
            };
        }

        /// <summary>
        /// Per-update pose only: identity fields stay in FishInfo, sent once at spawn.
        /// </summary>
        public static FishSnapshot FishSnapOf(Fish f)
        {
            return new FishSnapshot
            {
                FishId = f.Id,
                X = f.X, Y = f.Y, Z = f.Z,
                Yaw = f.Yaw,
                Anim = (FishAnim)f.Anim,
            };
        }
    }
}
