#nullable enable

using System;
using SpacetimeDB;
using SpacetimeDB.BSATN;
using System.Runtime.Serialization;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class Fish : IEquatable<Fish>, IStructuralReadWrite
    {
        [DataMember(Name = "id")]
        public ulong Id;
        [DataMember(Name = "island_id")]
        public ulong IslandId;
        [DataMember(Name = "cell_key")]
        public ulong CellKey;
        [DataMember(Name = "owner_id")]
        public ulong OwnerId;
        [DataMember(Name = "species_id")]
        public ushort SpeciesId;
        [DataMember(Name = "weight_g")]
        public uint WeightG;
        [DataMember(Name = "variant")]
        public byte Variant;
        [DataMember(Name = "hp")]
        public int Hp;
        [DataMember(Name = "max_hp")]
        public int MaxHp;
        [DataMember(Name = "state")]
        public byte State;
        [DataMember(Name = "x")]
        public float X;
        [DataMember(Name = "y")]
        public float Y;
        [DataMember(Name = "z")]
        public float Z;
        [DataMember(Name = "yaw")]
        public float Yaw;
        [DataMember(Name = "anim")]
        public byte Anim;
        [DataMember(Name = "value_coins")]
        public long ValueCoins;
        [DataMember(Name = "killed_by")]
        public ulong KilledBy;
        [DataMember(Name = "grabbed_by")]
        public ulong GrabbedBy;
        [DataMember(Name = "hooked_at")]
        public Timestamp HookedAt;
        [DataMember(Name = "updated_at")]
        public Timestamp UpdatedAt;

        public Fish(
            ulong Id,
            ulong IslandId,
            ulong CellKey,
            ulong OwnerId,
            ushort SpeciesId,
            uint WeightG,
            byte Variant,
            int Hp,
            int MaxHp,
            byte State,
            float X,
            float Y,
            float Z,
            float Yaw,
            byte Anim,
            long ValueCoins,
            ulong KilledBy,
            ulong GrabbedBy,
            Timestamp HookedAt,
            Timestamp UpdatedAt
        )
        {
            this.Id = Id;
            this.IslandId = IslandId;
            this.CellKey = CellKey;
            this.OwnerId = OwnerId;
            this.SpeciesId = SpeciesId;
            this.WeightG = WeightG;
            this.Variant = Variant;
            this.Hp = Hp;
            this.MaxHp = MaxHp;
            this.State = State;
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            this.Yaw = Yaw;
            this.Anim = Anim;
            this.ValueCoins = ValueCoins;
            this.KilledBy = KilledBy;
            this.GrabbedBy = GrabbedBy;
            this.HookedAt = HookedAt;
            this.UpdatedAt = UpdatedAt;
        }

        public Fish()
        {
        }

        object IStructuralReadWrite.GetSerializer() => new BSATN();
        public readonly partial struct BSATN : IReadWrite<Fish>
        {
            internal static readonly SpacetimeDB.BSATN.U64 IdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 IslandIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 CellKeyRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 OwnerIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U16 SpeciesIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U32 WeightGRW = new();
            internal static readonly SpacetimeDB.BSATN.U8 VariantRW = new();
            internal static readonly SpacetimeDB.BSATN.I32 HpRW = new();
            internal static readonly SpacetimeDB.BSATN.I32 MaxHpRW = new();
            internal static readonly SpacetimeDB.BSATN.U8 StateRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 XRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 YRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 ZRW = new();
            internal static readonly SpacetimeDB.BSATN.F32 YawRW = new();
            internal static readonly SpacetimeDB.BSATN.U8 AnimRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 ValueCoinsRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 KilledByRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 GrabbedByRW = new();
            internal static readonly Timestamp.BSATN HookedAtRW = new();
            internal static readonly Timestamp.BSATN UpdatedAtRW = new();
            public Fish Read(System.IO.BinaryReader reader)
            {
                var ret = new Fish();
                ret.ReadFields(reader);
                return ret;
            }

            public void Write(System.IO.BinaryWriter writer, Fish value)
            {
                value.WriteFields(writer);
            }

            public AlgebraicType.Ref GetAlgebraicType(ITypeRegistrar registrar) => registrar.RegisterType<Fish>(_ => new AlgebraicType.Product(new AggregateElement[]
            {
                new("id", IdRW.GetAlgebraicType(registrar)),
                new("island_id", IslandIdRW.GetAlgebraicType(registrar)),
                new("cell_key", CellKeyRW.GetAlgebraicType(registrar)),
                new("owner_id", OwnerIdRW.GetAlgebraicType(registrar)),
                new("species_id", SpeciesIdRW.GetAlgebraicType(registrar)),
                new("weight_g", WeightGRW.GetAlgebraicType(registrar)),
                new("variant", VariantRW.GetAlgebraicType(registrar)),
                new("hp", HpRW.GetAlgebraicType(registrar)),
                new("max_hp", MaxHpRW.GetAlgebraicType(registrar)),
                new("state", StateRW.GetAlgebraicType(registrar)),
                new("x", XRW.GetAlgebraicType(registrar)),
                new("y", YRW.GetAlgebraicType(registrar)),
                new("z", ZRW.GetAlgebraicType(registrar)),
                new("yaw", YawRW.GetAlgebraicType(registrar)),
                new("anim", AnimRW.GetAlgebraicType(registrar)),
                new("value_coins", ValueCoinsRW.GetAlgebraicType(registrar)),
                new("killed_by", KilledByRW.GetAlgebraicType(registrar)),
                new("grabbed_by", GrabbedByRW.GetAlgebraicType(registrar)),
                new("hooked_at", HookedAtRW.GetAlgebraicType(registrar)),
                new("updated_at", UpdatedAtRW.GetAlgebraicType(registrar)),
            }));

            AlgebraicType IReadWrite<Fish>.GetAlgebraicType(ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override string ToString() => $"Fish {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, IslandId = {SpacetimeDB.BSATN.StringUtil.GenericToString(IslandId)}, CellKey = {SpacetimeDB.BSATN.StringUtil.GenericToString(CellKey)}, OwnerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(OwnerId)}, SpeciesId = {SpacetimeDB.BSATN.StringUtil.GenericToString(SpeciesId)}, WeightG = {SpacetimeDB.BSATN.StringUtil.GenericToString(WeightG)}, Variant = {SpacetimeDB.BSATN.StringUtil.GenericToString(Variant)}, Hp = {SpacetimeDB.BSATN.StringUtil.GenericToString(Hp)}, MaxHp = {SpacetimeDB.BSATN.StringUtil.GenericToString(MaxHp)}, State = {SpacetimeDB.BSATN.StringUtil.GenericToString(State)}, X = {SpacetimeDB.BSATN.StringUtil.GenericToString(X)}, Y = {SpacetimeDB.BSATN.StringUtil.GenericToString(Y)}, Z = {SpacetimeDB.BSATN.StringUtil.GenericToString(Z)}, Yaw = {SpacetimeDB.BSATN.StringUtil.GenericToString(Yaw)}, Anim = {SpacetimeDB.BSATN.StringUtil.GenericToString(Anim)}, ValueCoins = {SpacetimeDB.BSATN.StringUtil.GenericToString(ValueCoins)}, KilledBy = {SpacetimeDB.BSATN.StringUtil.GenericToString(KilledBy)}, GrabbedBy = {SpacetimeDB.BSATN.StringUtil.GenericToString(GrabbedBy)}, HookedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(HookedAt)}, UpdatedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(UpdatedAt)} }}";

        public override int GetHashCode()
        {
            int hashCode = Id.GetHashCode()
                ^ IslandId.GetHashCode()
                ^ CellKey.GetHashCode()
                ^ OwnerId.GetHashCode()
                ^ SpeciesId.GetHashCode()
                ^ WeightG.GetHashCode()
                ^ Variant.GetHashCode()
                ^ Hp.GetHashCode()
                ^ MaxHp.GetHashCode()
                ^ State.GetHashCode()
                ^ X.GetHashCode()
                ^ Y.GetHashCode()
                ^ Z.GetHashCode()
                ^ Yaw.GetHashCode()
                ^ Anim.GetHashCode()
                ^ ValueCoins.GetHashCode()
                ^ KilledBy.GetHashCode()
                ^ GrabbedBy.GetHashCode()
                ^ HookedAt.GetHashCode()
                ^ UpdatedAt.GetHashCode();
            return hashCode;
        }

        public bool Equals(Fish that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            var IdEquals = Id.Equals(that.Id);
            var IslandIdEquals = IslandId.Equals(that.IslandId);
            var CellKeyEquals = CellKey.Equals(that.CellKey);
            var OwnerIdEquals = OwnerId.Equals(that.OwnerId);
            var SpeciesIdEquals = SpeciesId.Equals(that.SpeciesId);
            var WeightGEquals = WeightG.Equals(that.WeightG);
            var VariantEquals = Variant.Equals(that.Variant);
            var HpEquals = Hp.Equals(that.Hp);
            var MaxHpEquals = MaxHp.Equals(that.MaxHp);
            var StateEquals = State.Equals(that.State);
            var XEquals = X.Equals(that.X);
            var YEquals = Y.Equals(that.Y);
            var ZEquals = Z.Equals(that.Z);
            var YawEquals = Yaw.Equals(that.Yaw);
            var AnimEquals = Anim.Equals(that.Anim);
            var ValueCoinsEquals = ValueCoins.Equals(that.ValueCoins);
            var KilledByEquals = KilledBy.Equals(that.KilledBy);
            var GrabbedByEquals = GrabbedBy.Equals(that.GrabbedBy);
            var HookedAtEquals = HookedAt.Equals(that.HookedAt);
            var UpdatedAtEquals = UpdatedAt.Equals(that.UpdatedAt);
            return IdEquals && IslandIdEquals && CellKeyEquals && OwnerIdEquals && SpeciesIdEquals && WeightGEquals && VariantEquals && HpEquals && MaxHpEquals && StateEquals && XEquals && YEquals && ZEquals && YawEquals && AnimEquals && ValueCoinsEquals && KilledByEquals && GrabbedByEquals && HookedAtEquals && UpdatedAtEquals;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as Fish;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(Fish this_, Fish that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Fish this_, Fish that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
