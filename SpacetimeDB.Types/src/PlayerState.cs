/*
 * Holds one row of seven fields keyed by a player id: a signed Hp, an Alive flag, an unsigned
 * Deaths count and three timestamps. It gives that row value equality, XOR hashing, a readable
 * ToString and a BSATN serializer. The nested BSATN struct reads by filling an empty PlayerState
 * through ReadFields, writes through WriteFields, and registers the seven fields with a type
 * registrar as a product type. Equality, hashing, ToString and the registration each walk the same
 * seven fields, so a new field has to be added to all of them.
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
    public sealed partial class PlayerState : IEquatable<PlayerState>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "player_id")]
        public ulong PlayerId;
        /// <summary>
        /// A signed int written as I32, so negative values can be represented; nothing here clamps
        /// it.
        /// </summary>
        [DataMember(Name = "hp")]
        public int Hp;
        /// <summary>
        /// Stored on its own with no link to Hp here, so Alive true with Hp 0 is a valid value of
        /// this type.
        /// </summary>
        [DataMember(Name = "alive")]
        public bool Alive;
        /// <summary>
        /// Unsigned and written as U32, so its range is 0 to 4294967295.
        /// </summary>
        [DataMember(Name = "deaths")]
        public uint Deaths;
        [DataMember(Name = "respawn_at")]
        public SpacetimeDB.Timestamp RespawnAt;
        [DataMember(Name = "last_damage_at")]
        public SpacetimeDB.Timestamp LastDamageAt;
        [DataMember(Name = "updated_at")]
        public SpacetimeDB.Timestamp UpdatedAt;

        /// <summary>
        /// Copies the seven arguments as given; Alive is not derived from Hp.
        /// </summary>
        public PlayerState(
            ulong PlayerId,
            int Hp,
            bool Alive,
            uint Deaths,
            SpacetimeDB.Timestamp RespawnAt,
            SpacetimeDB.Timestamp LastDamageAt,
            SpacetimeDB.Timestamp UpdatedAt
        )
        {
            this.PlayerId = PlayerId;
            this.Hp = Hp;
            this.Alive = Alive;
            this.Deaths = Deaths;
            this.RespawnAt = RespawnAt;
            this.LastDamageAt = LastDamageAt;
            this.UpdatedAt = UpdatedAt;
        }

        /// <summary>
        /// Fields start at zero, false and default Timestamps until ReadFields or the caller sets
        /// them.
        /// </summary>
        public PlayerState()
        {
        }

        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

        public override string ToString() =>
            $"PlayerState {{ PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, Hp = {SpacetimeDB.BSATN.StringUtil.GenericToString(Hp)}, Alive = {SpacetimeDB.BSATN.StringUtil.GenericToString(Alive)}, Deaths = {SpacetimeDB.BSATN.StringUtil.GenericToString(Deaths)}, RespawnAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(RespawnAt)}, LastDamageAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(LastDamageAt)}, UpdatedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(UpdatedAt)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<PlayerState>
        {
            /// <summary>
            /// The static readers match each field's width and sign: U64, I32, Bool, U32, and
            /// Timestamp.BSATN for all three timestamps.
            /// </summary>
            internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
            internal static readonly SpacetimeDB.BSATN.I32 HpRW = new();
            internal static readonly SpacetimeDB.BSATN.Bool AliveRW = new();
            internal static readonly SpacetimeDB.BSATN.U32 DeathsRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN RespawnAtRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN LastDamageAtRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN UpdatedAtRW = new();

            public PlayerState Read(System.IO.BinaryReader reader)
            {
                // Read creates the instance with the parameterless constructor and fills it
                // through ReadFields. Any field that call does not set keeps the default shown
                // above.
                var value = new PlayerState();
                value.ReadFields(reader);
                return value;
            }

            public void Write(System.IO.BinaryWriter writer, PlayerState value)
            {
                value.WriteFields(writer);
            }

            /// <summary>
            /// Names come from nameof, so the registry sees RespawnAt rather than the DataMember
            /// key respawn_at. Element order follows the declaration.
            /// </summary>
            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<PlayerState>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Hp), HpRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Alive), AliveRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Deaths), DeathsRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(RespawnAt), RespawnAtRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LastDamageAt), LastDamageAtRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(UpdatedAt), UpdatedAtRW.GetAlgebraicType(registrar))
            }));

            /// <summary>
            /// This explicit interface form forwards to the public method and returns its Ref as
            /// the plain AlgebraicType the interface expects.
            /// </summary>
            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<PlayerState>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            // XOR of seven hashes. int and uint both hash to their own value, so Hp 3 with Deaths
            // 3 cancels out and gives the same hash as Hp 0 with Deaths 0 when the other fields
            // match.
            int hashCode = PlayerId.GetHashCode();
            hashCode ^= Hp.GetHashCode();
            hashCode ^= Alive.GetHashCode();
            hashCode ^= Deaths.GetHashCode();
            hashCode ^= RespawnAt.GetHashCode();
            hashCode ^= LastDamageAt.GetHashCode();
            hashCode ^= UpdatedAt.GetHashCode();
            return hashCode;
        }

	    public bool Equals(PlayerState that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            bool PlayerIdEquals = PlayerId.Equals(that.PlayerId);
            bool HpEquals = Hp.Equals(that.Hp);
            bool AliveEquals = Alive.Equals(that.Alive);
            bool DeathsEquals = Deaths.Equals(that.Deaths);
            bool RespawnAtEquals = RespawnAt.Equals(that.RespawnAt);
            bool LastDamageAtEquals = LastDamageAt.Equals(that.LastDamageAt);
            bool UpdatedAtEquals = UpdatedAt.Equals(that.UpdatedAt);
            // UpdatedAt takes part, so a refreshed UpdatedAt on its own makes two otherwise
            // identical states unequal.
            return PlayerIdEquals && HpEquals && AliveEquals && DeathsEquals && RespawnAtEquals && LastDamageAtEquals && UpdatedAtEquals;
        }

		public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            // as gives null for an object of any other type, so the result is false rather than a
            // cast exception.
            var that_ = that as PlayerState;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(PlayerState this_, PlayerState that)
        {
            // The object casts keep the null tests from re-entering this operator. With a null on
            // either side, object.Equals is true only when both are null.
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(PlayerState this_, PlayerState that)
        {
            // Mirrors ==, negated in both branches, so != is always the opposite of ==.
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
} // namespace SpacetimeDB.Types
