/*
 * Shared static table mapping each remote player's ulong id to a position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    public static class RemotePlayers
    {
        public static readonly Dictionary<ulong, Vector3> Positions = new Dictionary<ulong, Vector3>();
    }
}
