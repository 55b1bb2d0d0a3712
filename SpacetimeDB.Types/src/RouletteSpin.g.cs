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
public sealed partial class RouletteSpin : SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<RouletteSpin>
{
    [DataMember(Name = "id")]
    public ulong Id;
    [DataMember(Name = "island_id")]
    public ulong IslandId;
    [DataMember(Name = "player_id")]
    public ulong PlayerId;
    [DataMember(Name = "bet_kind")]
    public byte BetKind;
    [DataMember(Name = "bet_value")]
    public byte BetValue;
    [DataMember(Name = "bet_coins")]
    public long BetCoins;
    [DataMember(Name = "result")]
    public byte Result;
    [DataMember(Name = "payout")]
    public long Payout;
    [DataMember(Name = "spun_at")]
    public SpacetimeDB.Timestamp SpunAt;

    public RouletteSpin(
        ulong Id,
        ulong IslandId,
        ulong PlayerId,
        byte BetKind,
        byte BetValue,
        long BetCoins,
        byte Result,
        long Payout,
        SpacetimeDB.Timestamp SpunAt
    )
    {
        this.Id = Id;
        this.IslandId = IslandId;
        this.PlayerId = PlayerId;
        this.BetKind = BetKind;
        this.BetValue = BetValue;
        this.BetCoins = BetCoins;
        this.Result = Result;
        this.Payout = Payout;
        this.SpunAt = SpunAt;
    }

    public RouletteSpin()
    {
    }

    object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
    public override string ToString() => $"RouletteSpin {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, IslandId = {SpacetimeDB.BSATN.StringUtil.GenericToString(IslandId)}, PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, BetKind = {SpacetimeDB.BSATN.StringUtil.GenericToString(BetKind)}, BetValue = {SpacetimeDB.BSATN.StringUtil.GenericToString(BetValue)}, BetCoins = {SpacetimeDB.BSATN.StringUtil.GenericToString(BetCoins)}, Result = {SpacetimeDB.BSATN.StringUtil.GenericToString(Result)}, Payout = {SpacetimeDB.BSATN.StringUtil.GenericToString(Payout)}, SpunAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(SpunAt)} }}";

    public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.RouletteSpin>
    {
        internal static readonly SpacetimeDB.BSATN.U64 IdRW = new();
        internal static readonly SpacetimeDB.BSATN.U64 IslandIdRW = new();
        internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
        internal static readonly SpacetimeDB.BSATN.U8 BetKindRW = new();
        internal static readonly SpacetimeDB.BSATN.U8 BetValueRW = new();
        internal static readonly SpacetimeDB.BSATN.I64 BetCoinsRW = new();
        internal static readonly SpacetimeDB.BSATN.U8 ResultRW = new();
        internal static readonly SpacetimeDB.BSATN.I64 PayoutRW = new();
        internal static readonly SpacetimeDB.Timestamp.BSATN SpunAtRW = new();

        public RouletteSpin Read(System.IO.BinaryReader reader)
        {
            var result = new SpacetimeDB.Types.RouletteSpin();
            result.ReadFields(reader);
            return result;
        }

        public void Write(System.IO.BinaryWriter writer, SpacetimeDB.Types.RouletteSpin value)
        {
            value.WriteFields(writer);
        }

        public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<SpacetimeDB.Types.RouletteSpin>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
        {
            new(nameof(Id), IdRW.GetAlgebraicType(registrar)),
            new(nameof(IslandId), IslandIdRW.GetAlgebraicType(registrar)),
            new(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
            new(nameof(BetKind), BetKindRW.GetAlgebraicType(registrar)),
            new(nameof(BetValue), BetValueRW.GetAlgebraicType(registrar)),
            new(nameof(BetCoins), BetCoinsRW.GetAlgebraicType(registrar)),
            new(nameof(Result), ResultRW.GetAlgebraicType(registrar)),
            new(nameof(Payout), PayoutRW.GetAlgebraicType(registrar)),
            new(nameof(SpunAt), SpunAtRW.GetAlgebraicType(registrar)),
        }
        ));

        SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.RouletteSpin>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
    }

    public bool Equals(RouletteSpin that)
    {
        if (((object)that) == null)
        {
            return false;
        }
        var IdEquals = this.Id.Equals(that.Id);
        var IslandIdEquals = this.IslandId.Equals(that.IslandId);
        var PlayerIdEquals = this.PlayerId.Equals(that.PlayerId);
        var BetKindEquals = this.BetKind.Equals(that.BetKind);
        var BetValueEquals = this.BetValue.Equals(that.BetValue);
        var BetCoinsEquals = this.BetCoins.Equals(that.BetCoins);
        var ResultEquals = this.Result.Equals(that.Result);
        var PayoutEquals = this.Payout.Equals(that.Payout);
        var SpunAtEquals = this.SpunAt.Equals(that.SpunAt);
        return IdEquals && IslandIdEquals && PlayerIdEquals && BetKindEquals && BetValueEquals && BetCoinsEquals && ResultEquals && PayoutEquals && SpunAtEquals;
    }

    public override bool Equals(object that)
    {
        if (that == null)
        {
            return false;
        }
        var that_ = that as SpacetimeDB.Types.RouletteSpin;
        if (((object)that_) == null)
        {
            return false;
        }
        return Equals(that_);
    }

    public override int GetHashCode()
    {
        var hashCode = Id.GetHashCode();
        var hashCode_IslandId = IslandId.GetHashCode();
        var hashCode_PlayerId = PlayerId.GetHashCode();
        var hashCode_BetKind = BetKind.GetHashCode();
        var hashCode_BetValue = BetValue.GetHashCode();
        var hashCode_BetCoins = BetCoins.GetHashCode();
        var hashCode_Result = Result.GetHashCode();
        var hashCode_Payout = Payout.GetHashCode();
        var hashCode_SpunAt = SpunAt.GetHashCode();
        return hashCode ^ hashCode_IslandId ^ hashCode_PlayerId ^ hashCode_BetKind ^ hashCode_BetValue ^ hashCode_BetCoins ^ hashCode_Result ^ hashCode_Payout ^ hashCode_SpunAt;
    }

    public static bool operator ==(RouletteSpin this_, SpacetimeDB.Types.RouletteSpin that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return object.Equals(this_, that);
        }
        return this_.Equals(that);
    }

    public static bool operator !=(RouletteSpin this_, SpacetimeDB.Types.RouletteSpin that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return !object.Equals(this_, that);
        }
        return !this_.Equals(that);
    }
}
}
