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
public sealed partial class Takeover : SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<Takeover>
{
    [DataMember(Name = "player_id")]
    public ulong PlayerId;
    [DataMember(Name = "by_player_id")]
    public ulong ByPlayerId;
    [DataMember(Name = "at")]
    public SpacetimeDB.Timestamp At;

    public Takeover(
        ulong PlayerId,
        ulong ByPlayerId,
        SpacetimeDB.Timestamp At
    )
    {
        this.PlayerId = PlayerId;
        this.ByPlayerId = ByPlayerId;
        this.At = At;
    }

    public Takeover()
    {
    }

    object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
    public override string ToString() => $"Takeover {{ PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, ByPlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ByPlayerId)}, At = {SpacetimeDB.BSATN.StringUtil.GenericToString(At)} }}";

    public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.Takeover>
    {
        internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
        internal static readonly SpacetimeDB.BSATN.U64 ByPlayerIdRW = new();
        internal static readonly SpacetimeDB.Timestamp.BSATN AtRW = new();

        public Takeover Read(System.IO.BinaryReader reader)
        {
            var result = new SpacetimeDB.Types.Takeover();
            result.ReadFields(reader);
            return result;
        }

        public void Write(System.IO.BinaryWriter writer, SpacetimeDB.Types.Takeover value)
        {
            value.WriteFields(writer);
        }

        public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<SpacetimeDB.Types.Takeover>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
        {
            new(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
            new(nameof(ByPlayerId), ByPlayerIdRW.GetAlgebraicType(registrar)),
            new(nameof(At), AtRW.GetAlgebraicType(registrar)),
        }
        ));

        SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.Takeover>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
    }

    public bool Equals(Takeover that)
    {
        if (((object)that) == null)
        {
            return false;
        }
        var PlayerIdEquals = this.PlayerId.Equals(that.PlayerId);
        var ByPlayerIdEquals = this.ByPlayerId.Equals(that.ByPlayerId);
        var AtEquals = this.At.Equals(that.At);
        return PlayerIdEquals && ByPlayerIdEquals && AtEquals;
    }

    public override bool Equals(object that)
    {
        if (that == null)
        {
            return false;
        }
        var that_ = that as SpacetimeDB.Types.Takeover;
        if (((object)that_) == null)
        {
            return false;
        }
        return Equals(that_);
    }

    public override int GetHashCode()
    {
        var hashCode = PlayerId.GetHashCode();
        var hashCode_ByPlayerId = ByPlayerId.GetHashCode();
        var hashCode_At = At.GetHashCode();
        return hashCode ^ hashCode_ByPlayerId ^ hashCode_At;
    }

    public static bool operator ==(Takeover this_, SpacetimeDB.Types.Takeover that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return object.Equals(this_, that);
        }
        return this_.Equals(that);
    }

    public static bool operator !=(Takeover this_, SpacetimeDB.Types.Takeover that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return !object.Equals(this_, that);
        }
        return !this_.Equals(that);
    }
}
}
