/*
 * Holds one row of nineteen fields: three ulong keys (PlayerId, IslandId, CellKey), a position,
 * yaw and pitch, a velocity, byte and ushort fields named Anim, HeldItemId, Tension and ShotSeq, a
 * lure position and an UpdatedAt timestamp. It gives that row value equality, XOR hashing, a
 * readable ToString and a BSATN serializer. The nested BSATN struct reads by filling an empty
 * Presence through ReadFields, writes through WriteFields, and registers the nineteen fields as a
 * product type. Equals, GetHashCode, ToString and the registered type all list the same fields in
 * declaration order, so a field change has to be made in each of them.
 */
using System;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;
using System.Runtime.Serialization;
using SpacetimeDB;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class Presence : IEquatable<Presence>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "player_id")]
        public ulong PlayerId;
        [DataMember(Name = "island_id")]
        public ulong IslandId;
        /// <summary>
        /// A plain ulong written as U64. Nothing here computes it from X and Z, so it holds
        /// whatever value the row was given.
        /// </summary>
        [DataMember(Name = "cell_key")]
        public ulong CellKey;
        [DataMember(Name = "x")]
        public float X;
        [DataMember(Name = "y")]
        public float Y;
        [DataMember(Name = "z")]
        public float Z;
        /// <summary>
        /// Yaw and Pitch are floats with no range or wrapping applied by this type.
        /// </summary>
        [DataMember(Name = "yaw")]
        public float Yaw;
        [DataMember(Name = "pitch")]
        public float Pitch;
        [DataMember(Name = "vx")]
        public float Vx;
        [DataMember(Name = "vy")]
        public float Vy;
        [DataMember(Name = "vz")]
        public float Vz;
        /// <summary>
        /// One byte on the wire (U8), so it holds 0 to 255.
        /// </summary>
        [DataMember(Name = "anim")]
        public byte Anim;
        /// <summary>
        /// A ushort written as U16, so its range is 0 to 65535.
        /// </summary>
        [DataMember(Name = "held_item_id")]
        public ushort HeldItemId;
        /// <summary>
        /// The lure position is three more floats stored beside the player position; nothing here
        /// relates the two.
        /// </summary>
        [DataMember(Name = "lure_x")]
        public float LureX;
        [DataMember(Name = "lure_y")]
        public float LureY;
        [DataMember(Name = "lure_z")]
        public float LureZ;
        /// <summary>
        /// Also a single byte, range 0 to 255.
        /// </summary>
        [DataMember(Name = "tension")]
        public byte Tension;
        /// <summary>
        /// A ushort written as U16, range 0 to 65535. Equality compares it exactly, so any change
        /// in it makes two rows unequal.
        /// </summary>
        [DataMember(Name = "shot_seq")]
        public ushort ShotSeq;
        [DataMember(Name = "updated_at")]
        public SpacetimeDB.Timestamp UpdatedAt;

        /// <summary>
        /// Assigns all nineteen arguments in order. Because many parameters share the float type,
        /// passing two of them in swapped positions still compiles, and named arguments avoid that
        /// mix-up.
        /// </summary>
        public Presence(
            ulong PlayerId,
            ulong IslandId,
            ulong CellKey,
            float X,
            float Y,
            float Z,
            float Yaw,
            float Pitch,
            float Vx,
            float Vy,
            float Vz,
            byte Anim,
            ushort HeldItemId,
            float LureX,
            float LureY,
            float LureZ,
            byte Tension,
            ushort ShotSeq,
            SpacetimeDB.Timestamp UpdatedAt
        )
        {
            this.PlayerId = PlayerId;
            this.IslandId = IslandId;
            this.CellKey = CellKey;
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            this.Yaw = Yaw;
            this.Pitch = Pitch;
            this.Vx = Vx;
            this.Vy = Vy;
            this.Vz = Vz;
            this.Anim = Anim;
            this.HeldItemId = HeldItemId;
            this.LureX = LureX;
            this.LureY = LureY;
            this.LureZ = LureZ;
            this.Tension = Tension;
            this.ShotSeq = ShotSeq;
            this.UpdatedAt = UpdatedAt;
        }

        /// <summary>
        /// Every field starts at zero or a default Timestamp; there is no reference-type field to
        /// initialise.
        /// </summary>
        public Presence()
        {
        }

        /// <summary>
        /// Returns a new BSATN struct, which carries no instance state because all its readers are
        /// static.
        /// </summary>
        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

        /// <summary>
        /// Formats each of the nineteen fields with GenericToString in declaration order, one
        /// name-value pair per field.
        /// </summary>
        public override string ToString() =>
            $"Presence {{ PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, IslandId = {SpacetimeDB.BSATN.StringUtil.GenericToString(IslandId)}, CellKey = {SpacetimeDB.BSATN.StringUtil.GenericToString(CellKey)}, X = {SpacetimeDB.BSATN.StringUtil.GenericToString(X)}, Y = {SpacetimeDB.BSATN.StringUtil.GenericToString(Y)}, Z = {SpacetimeDB.BSATN.StringUtil.GenericToString(Z)}, Yaw = {SpacetimeDB.BSATN.StringUtil.GenericToString(Yaw)}, Pitch = {SpacetimeDB.BSATN.StringUtil.GenericToString(Pitch)}, Vx = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vx)}, Vy = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vy)}, Vz = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vz)}, Anim = {SpacetimeDB.BSATN.StringUtil.GenericToString(Anim)}, HeldItemId = {SpacetimeDB.BSATN.StringUtil.GenericToString(HeldItemId)}, LureX = {SpacetimeDB.BSATN.StringUtil.GenericToString(LureX)}, LureY = {SpacetimeDB.BSATN.StringUtil.GenericToString(LureY)}, LureZ = {SpacetimeDB.BSATN.StringUtil.GenericToString(LureZ)}, Tension = {SpacetimeDB.BSATN.StringUtil.GenericToString(Tension)}, ShotSeq = {SpacetimeDB.BSATN.StringUtil.GenericToString(ShotSeq)}, UpdatedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(UpdatedAt)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Presence>
        {
            /// <summary>
            /// There is one static reader per field, matching its width: U64 for the three keys,
            /// F32 for the eleven floats, U8 for Anim and Tension, U16 for HeldItemId and ShotSeq,
            /// and Timestamp.BSATN for UpdatedAt.
            /// </summary>
            internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 IslandIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 CellKeyRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 XRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 YRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 ZRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 YawRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 PitchRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 VxRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 VyRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 VzRW = new();
            internal static readonly SpacetimeDB.BSATN.U8 AnimRW = new();
            internal static readonly SpacetimeDB.BSATN.U16 HeldItemIdRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 LureXRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 LureYRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 LureZRW = new();
            internal static readonly SpacetimeDB.BSATN.U8 TensionRW = new();
            internal static readonly SpacetimeDB.BSATN.U16 ShotSeqRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN UpdatedAtRW = new();

            public Presence Read(System.IO.BinaryReader reader)
            {
                // The empty instance from the parameterless constructor is filled in place by
                // ReadFields and then returned.
                var value = new Presence();
                value.ReadFields(reader);
                return value;
            }

            public void Write(System.IO.BinaryWriter writer, Presence value)
            {
                value.WriteFields(writer);
            }

            /// <summary>
            /// The nineteen elements follow declaration order and take their names from nameof, so
            /// the registry sees HeldItemId and LureX, not held_item_id or lure_x.
            /// </summary>
            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Presence>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(IslandId), IslandIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(CellKey), CellKeyRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(X), XRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Y), YRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Z), ZRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Yaw), YawRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Pitch), PitchRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Vx), VxRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Vy), VyRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Vz), VzRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Anim), AnimRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(HeldItemId), HeldItemIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LureX), LureXRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LureY), LureYRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LureZ), LureZRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Tension), TensionRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(ShotSeq), ShotSeqRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(UpdatedAt), UpdatedAtRW.GetAlgebraicType(registrar))
            }));

            /// <summary>
            /// This explicit interface form forwards to the public method and returns its Ref as
            /// the plain AlgebraicType the interface expects.
            /// </summary>
            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Presence>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            // Folds nineteen hashes with XOR. Same-typed fields can trade values without changing
            // the result: X 1 with Z 2 hashes like X 2 with Z 1. Anim and Tension are bytes that
            // hash to their own value, so Anim 5 with Tension 5 cancels out, the same as both at
            // 0.
            int hashCode = PlayerId.GetHashCode();
            hashCode ^= IslandId.GetHashCode();
            hashCode ^= CellKey.GetHashCode();
            hashCode ^= X.GetHashCode();
            hashCode ^= Y.GetHashCode();
            hashCode ^= Z.GetHashCode();
            hashCode ^= Yaw.GetHashCode();
            hashCode ^= Pitch.GetHashCode();
            hashCode ^= Vx.GetHashCode();
            hashCode ^= Vy.GetHashCode();
            hashCode ^= Vz.GetHashCode();
            hashCode ^= Anim.GetHashCode();
            hashCode ^= HeldItemId.GetHashCode();
            hashCode ^= LureX.GetHashCode();
            hashCode ^= LureY.GetHashCode();
            hashCode ^= LureZ.GetHashCode();
            hashCode ^= Tension.GetHashCode();
            hashCode ^= ShotSeq.GetHashCode();
            hashCode ^= UpdatedAt.GetHashCode();
            return hashCode;
        }

	    public bool Equals(Presence that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            bool PlayerIdEquals = PlayerId.Equals(that.PlayerId);
            bool IslandIdEquals = IslandId.Equals(that.IslandId);
            bool CellKeyEquals = CellKey.Equals(that.CellKey);
            // Unlike ==, float.Equals treats NaN as equal to NaN, so a row with a NaN coordinate
            // still equals its copy.
            bool XEquals = X.Equals(that.X);
            bool YEquals = Y.Equals(that.Y);
            bool ZEquals = Z.Equals(that.Z);
            bool YawEquals = Yaw.Equals(that.Yaw);
            bool PitchEquals = Pitch.Equals(that.Pitch);
            bool VxEquals = Vx.Equals(that.Vx);
            bool VyEquals = Vy.Equals(that.Vy);
            bool VzEquals = Vz.Equals(that.Vz);
            bool AnimEquals = Anim.Equals(that.Anim);
            bool HeldItemIdEquals = HeldItemId.Equals(that.HeldItemId);
            bool LureXEquals = LureX.Equals(that.LureX);
            bool LureYEquals = LureY.Equals(that.LureY);
            bool LureZEquals = LureZ.Equals(that.LureZ);
            bool TensionEquals = Tension.Equals(that.Tension);
            bool ShotSeqEquals = ShotSeq.Equals(that.ShotSeq);
            // UpdatedAt takes part, so two rows at the same position that differ only in update
            // time are unequal.
            bool UpdatedAtEquals = UpdatedAt.Equals(that.UpdatedAt);
            // Every comparison above has already run; the && chain only joins the results, with no
            // early exit.
            return PlayerIdEquals && IslandIdEquals && CellKeyEquals && XEquals && YEquals && ZEquals && YawEquals && PitchEquals && VxEquals && VyEquals && VzEquals && AnimEquals && HeldItemIdEquals && LureXEquals && LureYEquals && LureZEquals && TensionEquals && ShotSeqEquals && UpdatedAtEquals;
        }

		public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            // as gives null for an object of any other type, so comparing with a different row
            // type returns false instead of throwing.
            var that_ = that as Presence;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(Presence this_, Presence that)
        {
            // The object casts make these reference checks instead of calls back into this
            // operator. A null on either side falls to object.Equals, which is true only when both
            // are null.
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Presence this_, Presence that)
        {
            // Same null handling as ==, negated in both branches, so != is always the opposite of
            // ==.
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
} // namespace SpacetimeDB.Types
