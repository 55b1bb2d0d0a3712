using System;
using System.Runtime.Serialization;
using System.IO;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class CatchLog : IEquatable<CatchLog>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "id")]
        public ulong Id;
        [DataMember(Name = "player_id")]
        public ulong PlayerId;
        [DataMember(Name = "fish_id")]
        public ulong FishId;
        [DataMember(Name = "species_id")]
        public ushort SpeciesId;
        [DataMember(Name = "weight_g")]
        public uint WeightG;
        [DataMember(Name = "variant")]
        public byte Variant;
        [DataMember(Name = "value_coins")]
        public long ValueCoins;
        [DataMember(Name = "banked_by")]
        public ulong BankedBy;
        [DataMember(Name = "landed_at")]
        public SpacetimeDB.Timestamp LandedAt;

        public CatchLog(
            ulong Id,
            ulong PlayerId,
            ulong FishId,
            ushort SpeciesId,
            uint WeightG,
            byte Variant,
            long ValueCoins,
            ulong BankedBy,
            SpacetimeDB.Timestamp LandedAt
        )
        {
            this.Id = Id;
            this.PlayerId = PlayerId;
            this.FishId = FishId;
            this.SpeciesId = SpeciesId;
            this.WeightG = WeightG;
            this.Variant = Variant;
            this.ValueCoins = ValueCoins;
            this.BankedBy = BankedBy;
            this.LandedAt = LandedAt;
        }

        public CatchLog()
        {
        }

        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
        public override string ToString() => $"CatchLog {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)}, SpeciesId = {SpacetimeDB.BSATN.StringUtil.GenericToString(SpeciesId)}, WeightG = {SpacetimeDB.BSATN.StringUtil.GenericToString(WeightG)}, Variant = {SpacetimeDB.BSATN.StringUtil.GenericToString(Variant)}, ValueCoins = {SpacetimeDB.BSATN.StringUtil.GenericToString(ValueCoins)}, BankedBy = {SpacetimeDB.BSATN.StringUtil.GenericToString(BankedBy)}, LandedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(LandedAt)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<CatchLog>
        {
            internal static readonly SpacetimeDB.BSATN.U64 IdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U16 SpeciesIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U32 WeightGRW = new();
            internal static readonly SpacetimeDB.BSATN.U8 VariantRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 ValueCoinsRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 BankedByRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN LandedAtRW = new();

            public CatchLog Read(BinaryReader reader) => new CatchLog
            {
                Id = IdRW.Read(reader),
                PlayerId = PlayerIdRW.Read(reader),
                FishId = FishIdRW.Read(reader),
                SpeciesId = SpeciesIdRW.Read(reader),
                WeightG = WeightGRW.Read(reader),
                Variant = VariantRW.Read(reader),
                ValueCoins = ValueCoinsRW.Read(reader),
                BankedBy = BankedByRW.Read(reader),
                LandedAt = LandedAtRW.Read(reader),
            };

            public void Write(BinaryWriter writer, CatchLog value)
            {
                IdRW.Write(writer, value.Id);
                PlayerIdRW.Write(writer, value.PlayerId);
                FishIdRW.Write(writer, value.FishId);
                SpeciesIdRW.Write(writer, value.SpeciesId);
                WeightGRW.Write(writer, value.WeightG);
                VariantRW.Write(writer, value.Variant);
                ValueCoinsRW.Write(writer, value.ValueCoins);
                BankedByRW.Write(writer, value.BankedBy);
                LandedAtRW.Write(writer, value.LandedAt);
            }

            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<CatchLog>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(Id), IdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(SpeciesId), SpeciesIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(WeightG), WeightGRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Variant), VariantRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(ValueCoins), ValueCoinsRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(BankedBy), BankedByRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LandedAt), LandedAtRW.GetAlgebraicType(registrar))
            }));

            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<CatchLog>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            hashCode ^= Id.GetHashCode();
            hashCode ^= PlayerId.GetHashCode();
            hashCode ^= FishId.GetHashCode();
            hashCode ^= SpeciesId.GetHashCode();
            hashCode ^= WeightG.GetHashCode();
            hashCode ^= Variant.GetHashCode();
            hashCode ^= ValueCoins.GetHashCode();
            hashCode ^= BankedBy.GetHashCode();
            hashCode ^= LandedAt.GetHashCode();
            return hashCode;
        }

        public bool Equals(CatchLog that)
        {
            if (that is null)
            {
                return false;
            }
            var IdEqual = Id.Equals(that.Id);
            var PlayerIdEqual = PlayerId.Equals(that.PlayerId);
            var FishIdEqual = FishId.Equals(that.FishId);
            var SpeciesIdEqual = SpeciesId.Equals(that.SpeciesId);
            var WeightGEqual = WeightG.Equals(that.WeightG);
            var VariantEqual = Variant.Equals(that.Variant);
            var ValueCoinsEqual = ValueCoins.Equals(that.ValueCoins);
            var BankedByEqual = BankedBy.Equals(that.BankedBy);
            var LandedAtEqual = LandedAt.Equals(that.LandedAt);
            return IdEqual && PlayerIdEqual && FishIdEqual && SpeciesIdEqual && WeightGEqual && VariantEqual && ValueCoinsEqual && BankedByEqual && LandedAtEqual;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as CatchLog;
            if (that_ == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(CatchLog this_, CatchLog that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(CatchLog this_, CatchLog that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
