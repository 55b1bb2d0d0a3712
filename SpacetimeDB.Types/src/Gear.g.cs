#nullable enable

using System;
using SpacetimeDB;
using SpacetimeDB.BSATN;
using System.Runtime.Serialization;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class Gear : IEquatable<Gear>, IStructuralReadWrite
    {
        [DataMember(Name = "id")]
        public ulong Id;
        [DataMember(Name = "player_id")]
        public ulong PlayerId;
        [DataMember(Name = "item_id")]
        public ushort ItemId;
        [DataMember(Name = "equipped")]
        public bool Equipped;

        public Gear(
            ulong Id,
            ulong PlayerId,
            ushort ItemId,
            bool Equipped
        )
        {
            this.Id = Id;
            this.PlayerId = PlayerId;
            this.ItemId = ItemId;
            this.Equipped = Equipped;
        }

        public Gear()
        {
        }

        object IStructuralReadWrite.GetSerializer() => new BSATN();
        public readonly partial struct BSATN : IReadWrite<Gear>
        {
            internal static readonly SpacetimeDB.BSATN.U64 IdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U16 ItemIdRW = new();
            internal static readonly SpacetimeDB.BSATN.Bool EquippedRW = new();
            public Gear Read(System.IO.BinaryReader reader)
            {
                var ret = new Gear();
                ret.ReadFields(reader);
                return ret;
            }

            public void Write(System.IO.BinaryWriter writer, Gear value)
            {
                value.WriteFields(writer);
            }

            public AlgebraicType.Ref GetAlgebraicType(ITypeRegistrar registrar) => registrar.RegisterType<Gear>(_ => new AlgebraicType.Product(new AggregateElement[]
            {
                new("id", IdRW.GetAlgebraicType(registrar)),
                new("player_id", PlayerIdRW.GetAlgebraicType(registrar)),
                new("item_id", ItemIdRW.GetAlgebraicType(registrar)),
                new("equipped", EquippedRW.GetAlgebraicType(registrar)),
            }));

            AlgebraicType IReadWrite<Gear>.GetAlgebraicType(ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override string ToString() => $"Gear {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, ItemId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ItemId)}, Equipped = {SpacetimeDB.BSATN.StringUtil.GenericToString(Equipped)} }}";

        public override int GetHashCode()
        {
            int hashCode = Id.GetHashCode()
                ^ PlayerId.GetHashCode()
                ^ ItemId.GetHashCode()
                ^ Equipped.GetHashCode();
            return hashCode;
        }

        public bool Equals(Gear that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            var IdEquals = Id.Equals(that.Id);
            var PlayerIdEquals = PlayerId.Equals(that.PlayerId);
            var ItemIdEquals = ItemId.Equals(that.ItemId);
            var EquippedEquals = Equipped.Equals(that.Equipped);
            return IdEquals && PlayerIdEquals && ItemIdEquals && EquippedEquals;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as Gear;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(Gear this_, Gear that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Gear this_, Gear that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
