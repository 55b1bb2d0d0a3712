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
public sealed partial class StoreEvent : SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<StoreEvent>
{
    [DataMember(Name = "notification_id")]
    public string NotificationId;
    [DataMember(Name = "source")]
    public string Source;
    [DataMember(Name = "environment")]
    public string Environment;
    [DataMember(Name = "type")]
    public string Type;
    [DataMember(Name = "subtype")]
    public string Subtype;
    [DataMember(Name = "account_id")]
    public ulong AccountId;
    [DataMember(Name = "product_id")]
    public string ProductId;
    [DataMember(Name = "transaction_id")]
    public string TransactionId;
    [DataMember(Name = "original_transaction_id")]
    public string OriginalTransactionId;
    [DataMember(Name = "expires_ms")]
    public long ExpiresMs;
    [DataMember(Name = "revoked_ms")]
    public long RevokedMs;
    [DataMember(Name = "signed_ms")]
    public long SignedMs;
    [DataMember(Name = "received_at")]
    public SpacetimeDB.Timestamp ReceivedAt;

    public StoreEvent(
        string NotificationId,
        string Source,
        string Environment,
        string Type,
        string Subtype,
        ulong AccountId,
        string ProductId,
        string TransactionId,
        string OriginalTransactionId,
        long ExpiresMs,
        long RevokedMs,
        long SignedMs,
        SpacetimeDB.Timestamp ReceivedAt
    )
    {
        this.NotificationId = NotificationId;
        this.Source = Source;
        this.Environment = Environment;
        this.Type = Type;
        this.Subtype = Subtype;
        this.AccountId = AccountId;
        this.ProductId = ProductId;
        this.TransactionId = TransactionId;
        this.OriginalTransactionId = OriginalTransactionId;
        this.ExpiresMs = ExpiresMs;
        this.RevokedMs = RevokedMs;
        this.SignedMs = SignedMs;
        this.ReceivedAt = ReceivedAt;
    }

    public StoreEvent()
    {
        NotificationId = "";
        Source = "";
        Environment = "";
        Type = "";
        Subtype = "";
        ProductId = "";
        TransactionId = "";
        OriginalTransactionId = "";
    }

    object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
    public override string ToString() => $"StoreEvent {{ NotificationId = {SpacetimeDB.BSATN.StringUtil.GenericToString(NotificationId)}, Source = {SpacetimeDB.BSATN.StringUtil.GenericToString(Source)}, Environment = {SpacetimeDB.BSATN.StringUtil.GenericToString(Environment)}, Type = {SpacetimeDB.BSATN.StringUtil.GenericToString(Type)}, Subtype = {SpacetimeDB.BSATN.StringUtil.GenericToString(Subtype)}, AccountId = {SpacetimeDB.BSATN.StringUtil.GenericToString(AccountId)}, ProductId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ProductId)}, TransactionId = {SpacetimeDB.BSATN.StringUtil.GenericToString(TransactionId)}, OriginalTransactionId = {SpacetimeDB.BSATN.StringUtil.GenericToString(OriginalTransactionId)}, ExpiresMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(ExpiresMs)}, RevokedMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(RevokedMs)}, SignedMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(SignedMs)}, ReceivedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(ReceivedAt)} }}";

    public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.StoreEvent>
    {
        internal static readonly SpacetimeDB.BSATN.String NotificationIdRW = new();
        internal static readonly SpacetimeDB.BSATN.String SourceRW = new();
        internal static readonly SpacetimeDB.BSATN.String EnvironmentRW = new();
        internal static readonly SpacetimeDB.BSATN.String TypeRW = new();
        internal static readonly SpacetimeDB.BSATN.String SubtypeRW = new();
        internal static readonly SpacetimeDB.BSATN.U64 AccountIdRW = new();
        internal static readonly SpacetimeDB.BSATN.String ProductIdRW = new();
        internal static readonly SpacetimeDB.BSATN.String TransactionIdRW = new();
        internal static readonly SpacetimeDB.BSATN.String OriginalTransactionIdRW = new();
        internal static readonly SpacetimeDB.BSATN.I64 ExpiresMsRW = new();
        internal static readonly SpacetimeDB.BSATN.I64 RevokedMsRW = new();
        internal static readonly SpacetimeDB.BSATN.I64 SignedMsRW = new();
        internal static readonly SpacetimeDB.Timestamp.BSATN ReceivedAtRW = new();

        public StoreEvent Read(System.IO.BinaryReader reader)
        {
            var result = new SpacetimeDB.Types.StoreEvent();
            result.ReadFields(reader);
            return result;
        }

        public void Write(System.IO.BinaryWriter writer, SpacetimeDB.Types.StoreEvent value)
        {
            value.WriteFields(writer);
        }

        public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<SpacetimeDB.Types.StoreEvent>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
        {
            new(nameof(NotificationId), NotificationIdRW.GetAlgebraicType(registrar)),
            new(nameof(Source), SourceRW.GetAlgebraicType(registrar)),
            new(nameof(Environment), EnvironmentRW.GetAlgebraicType(registrar)),
            new(nameof(Type), TypeRW.GetAlgebraicType(registrar)),
            new(nameof(Subtype), SubtypeRW.GetAlgebraicType(registrar)),
            new(nameof(AccountId), AccountIdRW.GetAlgebraicType(registrar)),
            new(nameof(ProductId), ProductIdRW.GetAlgebraicType(registrar)),
            new(nameof(TransactionId), TransactionIdRW.GetAlgebraicType(registrar)),
            new(nameof(OriginalTransactionId), OriginalTransactionIdRW.GetAlgebraicType(registrar)),
            new(nameof(ExpiresMs), ExpiresMsRW.GetAlgebraicType(registrar)),
            new(nameof(RevokedMs), RevokedMsRW.GetAlgebraicType(registrar)),
            new(nameof(SignedMs), SignedMsRW.GetAlgebraicType(registrar)),
            new(nameof(ReceivedAt), ReceivedAtRW.GetAlgebraicType(registrar)),
        }
        ));

        SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.StoreEvent>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
    }

    public bool Equals(StoreEvent that)
    {
        if (((object)that) == null)
        {
            return false;
        }
        var NotificationIdEquals = NotificationId == null ? that.NotificationId == null : NotificationId.Equals(that.NotificationId);
        var SourceEquals = Source == null ? that.Source == null : Source.Equals(that.Source);
        var EnvironmentEquals = Environment == null ? that.Environment == null : Environment.Equals(that.Environment);
        var TypeEquals = Type == null ? that.Type == null : Type.Equals(that.Type);
        var SubtypeEquals = Subtype == null ? that.Subtype == null : Subtype.Equals(that.Subtype);
        var AccountIdEquals = this.AccountId.Equals(that.AccountId);
        var ProductIdEquals = ProductId == null ? that.ProductId == null : ProductId.Equals(that.ProductId);
        var TransactionIdEquals = TransactionId == null ? that.TransactionId == null : TransactionId.Equals(that.TransactionId);
        var OriginalTransactionIdEquals = OriginalTransactionId == null ? that.OriginalTransactionId == null : OriginalTransactionId.Equals(that.OriginalTransactionId);
        var ExpiresMsEquals = this.ExpiresMs.Equals(that.ExpiresMs);
        var RevokedMsEquals = this.RevokedMs.Equals(that.RevokedMs);
        var SignedMsEquals = this.SignedMs.Equals(that.SignedMs);
        var ReceivedAtEquals = this.ReceivedAt.Equals(that.ReceivedAt);
        return NotificationIdEquals && SourceEquals && EnvironmentEquals && TypeEquals && SubtypeEquals && AccountIdEquals && ProductIdEquals && TransactionIdEquals && OriginalTransactionIdEquals && ExpiresMsEquals && RevokedMsEquals && SignedMsEquals && ReceivedAtEquals;
    }

    public override bool Equals(object that)
    {
        if (that == null)
        {
            return false;
        }
        var that_ = that as SpacetimeDB.Types.StoreEvent;
        if (((object)that_) == null)
        {
            return false;
        }
        return Equals(that_);
    }

    public override int GetHashCode()
    {
        var hashCode = NotificationId == null ? 0 : NotificationId.GetHashCode();
        var hashCode_Source = Source == null ? 0 : Source.GetHashCode();
        var hashCode_Environment = Environment == null ? 0 : Environment.GetHashCode();
        var hashCode_Type = Type == null ? 0 : Type.GetHashCode();
        var hashCode_Subtype = Subtype == null ? 0 : Subtype.GetHashCode();
        var hashCode_AccountId = AccountId.GetHashCode();
        var hashCode_ProductId = ProductId == null ? 0 : ProductId.GetHashCode();
        var hashCode_TransactionId = TransactionId == null ? 0 : TransactionId.GetHashCode();
        var hashCode_OriginalTransactionId = OriginalTransactionId == null ? 0 : OriginalTransactionId.GetHashCode();
        var hashCode_ExpiresMs = ExpiresMs.GetHashCode();
        var hashCode_RevokedMs = RevokedMs.GetHashCode();
        var hashCode_SignedMs = SignedMs.GetHashCode();
        var hashCode_ReceivedAt = ReceivedAt.GetHashCode();
        return hashCode ^ hashCode_Source ^ hashCode_Environment ^ hashCode_Type ^ hashCode_Subtype ^ hashCode_AccountId ^ hashCode_ProductId ^ hashCode_TransactionId ^ hashCode_OriginalTransactionId ^ hashCode_ExpiresMs ^ hashCode_RevokedMs ^ hashCode_SignedMs ^ hashCode_ReceivedAt;
    }

    public static bool operator ==(StoreEvent this_, SpacetimeDB.Types.StoreEvent that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return object.Equals(this_, that);
        }
        return this_.Equals(that);
    }

    public static bool operator !=(StoreEvent this_, SpacetimeDB.Types.StoreEvent that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return !object.Equals(this_, that);
        }
        return !this_.Equals(that);
    }
}
}
