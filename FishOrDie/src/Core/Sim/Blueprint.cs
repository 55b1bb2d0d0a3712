/*
 * Placement records: landmarks are referenced by index and props by kind, each with a ground X/Z
 * position and a yaw in degrees; props add a scale.
 */
using System;

namespace FishOrDie.Core.Sim
{
    public enum PropKind : byte { Pine, Palm, Bush, Rock, Cover, Fringe, Shore, Reef }

    public struct LandmarkPlacement
    {
        public int Index;
        public float X, Z;
        public float YawDeg;
    }

    public struct PropPlacement
    {
        public PropKind Kind;
        public float X, Z;
        public float YawDeg;
        public float Scale;
    }
}
