/*
 * Holds one row of six fields (a player id, two anchor coordinates, an anchor timestamp and two
 * velocity components) and gives it value equality, XOR hashing, a readable ToString and a BSATN
 * serializer. The nested BSATN struct decodes by building an empty Motion with the parameterless
 * constructor and letting ReadFields fill it, and encodes by handing the instance to WriteFields.
 * Equals, GetHashCode and both operators compare every field, so two instances match only when all
 * six agree.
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
    public sealed partial class Motion : IEquatable<Motion>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        /// <summary>
        /// The DataMember names are the snake_case keys used by DataContract serialization. The
        /// BSATN type registration does not use them; it takes the C# names through nameof instead.
        /// </summary>
        [DataMember(Name = "player_id")]
        public ulong PlayerId;
        [DataMember(Name = "anchor_x")]
        public float AnchorX;
        [DataMember(Name = "anchor_z")]
        public float AnchorZ;
        [DataMember(Name = "anchor_at")]
        public SpacetimeDB.Timestamp AnchorAt;
        [DataMember(Name = "vx")]
        public float Vx;
        [DataMember(Name = "vz")]
        public float Vz;

        /// <summary>
        /// Sets every field straight from its argument, with no range or NaN checks.
        /// </summary>
        public Motion(
            ulong PlayerId,
            float AnchorX,
            float AnchorZ,
            SpacetimeDB.Timestamp AnchorAt,
            float Vx,
            float Vz
        )
        {
            this.PlayerId = PlayerId;
            this.AnchorX = AnchorX;
            this.AnchorZ = AnchorZ;
            this.AnchorAt = AnchorAt;
            this.Vx = Vx;
            this.Vz = Vz;
        }

        /// <summary>
        /// Leaves every field at its default (zero, and a default Timestamp). Read relies on this
        /// constructor before ReadFields overwrites the fields.
        /// </summary>
        public Motion()
        {
        }

        /// <summary>
        /// Returns a fresh BSATN struct. The struct has only static readers and no instance fields,
        /// so each new one behaves the same.
        /// </summary>
        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

        public override string ToString() =>
            $"Motion {{ PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, AnchorX = {SpacetimeDB.BSATN.StringUtil.GenericToString(AnchorX)}, AnchorZ = {SpacetimeDB.BSATN.StringUtil.GenericToString(AnchorZ)}, AnchorAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(AnchorAt)}, Vx = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vx)}, Vz = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vz)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Motion>
        {
            /// <summary>
            /// There is one shared reader per field, typed to match its wire form: U64 for the id,
            /// F32 for each float and Timestamp.BSATN for the timestamp.
            /// </summary>
            internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 AnchorXRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 AnchorZRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN AnchorAtRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 VxRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 VzRW = new();

            public Motion Read(System.IO.BinaryReader reader)
            {
                var value = new Motion();
                value.ReadFields(reader);
                return value;
            }

            public void Write(System.IO.BinaryWriter writer, Motion value)
            {
                value.WriteFields(writer);
            }

            /// <summary>
            /// Element order and names here define the product type. Names come from nameof, so
            /// renaming a C# field changes the registered name even though its DataMember key stays
            /// the same.
            /// </summary>
            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Motion>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(AnchorX), AnchorXRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(AnchorZ), AnchorZRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(AnchorAt), AnchorAtRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Vx), VxRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Vz), VzRW.GetAlgebraicType(registrar))
            }));

            /// <summary>
            /// This explicit interface form forwards to the public method and returns the
            /// registered Ref as the plain AlgebraicType that the interface asks for.
            /// </summary>
            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Motion>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            // XOR makes the hash order-blind. AnchorX 1 with AnchorZ 2 hashes the same as AnchorX
            // 2 with AnchorZ 1, and two fields with equal hashes cancel each other out.
            int hashCode = PlayerId.GetHashCode();
            hashCode ^= AnchorX.GetHashCode();
            hashCode ^= AnchorZ.GetHashCode();
            hashCode ^= AnchorAt.GetHashCode();
            hashCode ^= Vx.GetHashCode();
            hashCode ^= Vz.GetHashCode();
            return hashCode;
        }

	    public bool Equals(Motion that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            // Unlike ==, float.Equals treats NaN as equal to NaN, so a row holding a NaN velocity
            // still equals its own copy.
            bool PlayerIdEquals = PlayerId.Equals(that.PlayerId);
            bool AnchorXEquals = AnchorX.Equals(that.AnchorX);
            bool AnchorZEquals = AnchorZ.Equals(that.AnchorZ);
            bool AnchorAtEquals = AnchorAt.Equals(that.AnchorAt);
            bool VxEquals = Vx.Equals(that.Vx);
            bool VzEquals = Vz.Equals(that.Vz);
            return PlayerIdEquals && AnchorXEquals && AnchorZEquals && AnchorAtEquals && VxEquals && VzEquals;
        }

		public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as Motion;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        /// <summary>
        /// Casting to object turns the null tests into reference comparisons. Writing == on Motion
        /// here would call this operator again.
        /// </summary>
        public static bool operator ==(Motion this_, Motion that)
        {
            if ((((object)this_) == null) || (((object)that) == null))
            {
                // object.Equals gives true when both sides are null and false when only one is.
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Motion this_, Motion that)
        {
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
} // namespace SpacetimeDB.Types
