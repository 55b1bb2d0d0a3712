using System;
using System.Runtime.Serialization;
using System.IO;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;
using U128 = SpacetimeDB.U128;
using U256 = SpacetimeDB.U256;

namespace SpacetimeDB.Types
{
[SpacetimeDB.Type]
[DataContract]
public sealed partial class SeaFish : SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<SeaFish>
{
    [DataMember(Name = "fish_id")]
    public ulong FishId;

    public SeaFish(
        ulong FishId
    )
    {
        this.FishId = FishId;
    }

    public SeaFish()
    {
    }

    object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
    public override string ToString() => $"SeaFish {{ FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)} }}";

    public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.SeaFish>
    {
        internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();

        public SeaFish Read(System.IO.BinaryReader reader)
        {
            var result = new SpacetimeDB.Types.SeaFish();
            result.ReadFields(reader);
            return result;
        }

        public void Write(System.IO.BinaryWriter writer, SpacetimeDB.Types.SeaFish value)
        {
            value.WriteFields(writer);
        }

        public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<SpacetimeDB.Types.SeaFish>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
        {
            new(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
        }
        ));

        SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.SeaFish>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
    }

    public bool Equals(SeaFish that)
    {
        if (((object)that) == null)
        {
            return false;
        }
        var FishIdEquals = this.FishId.Equals(that.FishId);
        return FishIdEquals;
    }

    public override bool Equals(object that)
    {
        if (that == null)
        {
            return false;
        }
        var that_ = that as SpacetimeDB.Types.SeaFish;
        if (((object)that_) == null)
        {
            return false;
        }
        return Equals(that_);
    }

    public override int GetHashCode()
    {
        var hashCode = FishId.GetHashCode();
        return hashCode;
    }

    public static bool operator ==(SeaFish this_, SpacetimeDB.Types.SeaFish that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return object.Equals(this_, that);
        }
        return this_.Equals(that);
    }

    public static bool operator !=(SeaFish this_, SpacetimeDB.Types.SeaFish that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return !object.Equals(this_, that);
        }
        return !this_.Equals(that);
    }
}
}
