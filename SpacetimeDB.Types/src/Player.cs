/*
 * Holds one player row (a numeric id, an Identity, a name, an island id and two timestamps) with
 * value equality, XOR hashing, a readable ToString and a BSATN serializer. The nested BSATN struct
 * decodes by creating an empty Player and letting ReadFields fill it, and Write passes the
 * instance to WriteFields. Name is the only reference-type field, so it is the one field that the
 * default constructor, GetHashCode and Equals handle specially for null.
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
    public sealed partial class Player : IEquatable<Player>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "id")]
        public ulong Id;
        [DataMember(Name = "identity")]
        public SpacetimeDB.Identity Identity;
        /// <summary>
        /// Name can be null if it is set that way through the public field or the constructor. The
        /// default constructor starts it at an empty string instead.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name;
        [DataMember(Name = "last_island_id")]
        public ulong LastIslandId;
        [DataMember(Name = "created_at")]
        public SpacetimeDB.Timestamp CreatedAt;
        [DataMember(Name = "last_seen")]
        public SpacetimeDB.Timestamp LastSeen;

        /// <summary>
        /// Stores Name exactly as passed, null included; nothing trims or checks it.
        /// </summary>
        public Player(
            ulong Id,
            SpacetimeDB.Identity Identity,
            string Name,
            ulong LastIslandId,
            SpacetimeDB.Timestamp CreatedAt,
            SpacetimeDB.Timestamp LastSeen
        )
        {
            this.Id = Id;
            this.Identity = Identity;
            this.Name = Name;
            this.LastIslandId = LastIslandId;
            this.CreatedAt = CreatedAt;
            this.LastSeen = LastSeen;
        }

        public Player()
        {
            // Gives every new instance a non-null Name, so the instance Read creates holds an
            // empty string until ReadFields sets the real value.
            Name = "";
        }

        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

        public override string ToString() =>
            $"Player {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, Identity = {SpacetimeDB.BSATN.StringUtil.GenericToString(Identity)}, Name = {SpacetimeDB.BSATN.StringUtil.GenericToString(Name)}, LastIslandId = {SpacetimeDB.BSATN.StringUtil.GenericToString(LastIslandId)}, CreatedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(CreatedAt)}, LastSeen = {SpacetimeDB.BSATN.StringUtil.GenericToString(LastSeen)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Player>
        {
            internal static readonly SpacetimeDB.BSATN.U64 IdRW = new();
            internal static readonly SpacetimeDB.Identity.BSATN IdentityRW = new();
            /// <summary>
            /// Readers are typed per field: U64 for both ids, Identity.BSATN, String for Name and
            /// Timestamp.BSATN for both timestamps.
            /// </summary>
            internal static readonly SpacetimeDB.BSATN.String NameRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 LastIslandIdRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN CreatedAtRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN LastSeenRW = new();

            public Player Read(System.IO.BinaryReader reader)
            {
                var value = new Player();
                value.ReadFields(reader);
                return value;
            }

            public void Write(System.IO.BinaryWriter writer, Player value)
            {
                value.WriteFields(writer);
            }

            /// <summary>
            /// Registers the six fields in declaration order as a product type, named by nameof
            /// (for example LastIslandId, not last_island_id).
            /// </summary>
            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Player>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(Id), IdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Identity), IdentityRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Name), NameRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LastIslandId), LastIslandIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(CreatedAt), CreatedAtRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LastSeen), LastSeenRW.GetAlgebraicType(registrar))
            }));

            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Player>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            int hashCode = Id.GetHashCode();
            hashCode ^= Identity.GetHashCode();
            // A null Name adds 0 to the XOR instead of throwing, while an empty Name adds the
            // empty string's hash.
            hashCode ^= (Name == null ? 0 : Name.GetHashCode());
            hashCode ^= LastIslandId.GetHashCode();
            hashCode ^= CreatedAt.GetHashCode();
            hashCode ^= LastSeen.GetHashCode();
            return hashCode;
        }

	    public bool Equals(Player that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            bool IdEquals = Id.Equals(that.Id);
            bool IdentityEquals = Identity.Equals(that.Identity);
            // null equals only null. Otherwise string.Equals compares ordinally and
            // case-sensitively, so "a" and "A" differ, and an empty Name does not equal a null
            // one.
            bool NameEquals = Name == null ? that.Name == null : Name.Equals(that.Name);
            bool LastIslandIdEquals = LastIslandId.Equals(that.LastIslandId);
            bool CreatedAtEquals = CreatedAt.Equals(that.CreatedAt);
            // Every field takes part, so two snapshots of the same player that differ only in
            // LastSeen are unequal.
            bool LastSeenEquals = LastSeen.Equals(that.LastSeen);
            return IdEquals && IdentityEquals && NameEquals && LastIslandIdEquals && CreatedAtEquals && LastSeenEquals;
        }

		public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            // as gives null for any non-Player object, which makes the result false rather than an
            // exception.
            var that_ = that as Player;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(Player this_, Player that)
        {
            // The object casts stop these null checks from calling this operator again. When
            // either side is null, object.Equals is true only if both are null.
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Player this_, Player that)
        {
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
} // namespace SpacetimeDB.Types
