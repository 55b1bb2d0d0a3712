#nullable enable

using System;
using SpacetimeDB;
using SpacetimeDB.BSATN;
using System.Runtime.Serialization;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class Entitlement : IEquatable<Entitlement>, IStructuralReadWrite
    {
        [DataMember(Name = "original_transaction_id")]
        public string OriginalTransactionId;
        [DataMember(Name = "account_id")]
        public ulong AccountId;
        [DataMember(Name = "source")]
        public string Source;
        [DataMember(Name = "product_id")]
        public string ProductId;
        [DataMember(Name = "active_until_ms")]
        public long ActiveUntilMs;
        [DataMember(Name = "revoked")]
        public bool Revoked;
        [DataMember(Name = "signed_ms")]
        public long SignedMs;

        public Entitlement(
            string OriginalTransactionId,
            ulong AccountId,
            string Source,
            string ProductId,
            long ActiveUntilMs,
            bool Revoked,
            long SignedMs
        )
        {
            this.OriginalTransactionId = OriginalTransactionId;
            this.AccountId = AccountId;
            this.Source = Source;
            this.ProductId = ProductId;
            this.ActiveUntilMs = ActiveUntilMs;
            this.Revoked = Revoked;
            this.SignedMs = SignedMs;
        }

        public Entitlement()
        {
            this.OriginalTransactionId = "";
            this.Source = "";
            this.ProductId = "";
        }

        object IStructuralReadWrite.GetSerializer() => new BSATN();
        public readonly partial struct BSATN : IReadWrite<Entitlement>
        {
            internal static readonly SpacetimeDB.BSATN.String OriginalTransactionIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 AccountIdRW = new();
            internal static readonly SpacetimeDB.BSATN.String SourceRW = new();
            internal static readonly SpacetimeDB.BSATN.String ProductIdRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 ActiveUntilMsRW = new();
            internal static readonly SpacetimeDB.BSATN.Bool RevokedRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 SignedMsRW = new();
            public Entitlement Read(System.IO.BinaryReader reader)
            {
                var ret = new Entitlement();
                ret.ReadFields(reader);
                return ret;
            }

            public void Write(System.IO.BinaryWriter writer, Entitlement value)
            {
                value.WriteFields(writer);
            }

            public AlgebraicType.Ref GetAlgebraicType(ITypeRegistrar registrar) => registrar.RegisterType<Entitlement>(_ => new AlgebraicType.Product(new AggregateElement[]
            {
                new("original_transaction_id", OriginalTransactionIdRW.GetAlgebraicType(registrar)),
                new("account_id", AccountIdRW.GetAlgebraicType(registrar)),
                new("source", SourceRW.GetAlgebraicType(registrar)),
                new("product_id", ProductIdRW.GetAlgebraicType(registrar)),
                new("active_until_ms", ActiveUntilMsRW.GetAlgebraicType(registrar)),
                new("revoked", RevokedRW.GetAlgebraicType(registrar)),
                new("signed_ms", SignedMsRW.GetAlgebraicType(registrar)),
            }));

            AlgebraicType IReadWrite<Entitlement>.GetAlgebraicType(ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override string ToString() => $"Entitlement {{ OriginalTransactionId = {SpacetimeDB.BSATN.StringUtil.GenericToString(OriginalTransactionId)}, AccountId = {SpacetimeDB.BSATN.StringUtil.GenericToString(AccountId)}, Source = {SpacetimeDB.BSATN.StringUtil.GenericToString(Source)}, ProductId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ProductId)}, ActiveUntilMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(ActiveUntilMs)}, Revoked = {SpacetimeDB.BSATN.StringUtil.GenericToString(Revoked)}, SignedMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(SignedMs)} }}";

        public override int GetHashCode()
        {
            int hashCode = (OriginalTransactionId == null ? 0 : OriginalTransactionId.GetHashCode())
                ^ AccountId.GetHashCode()
                ^ (Source == null ? 0 : Source.GetHashCode())
                ^ (ProductId == null ? 0 : ProductId.GetHashCode())
                ^ ActiveUntilMs.GetHashCode()
                ^ Revoked.GetHashCode()
                ^ SignedMs.GetHashCode();
            return hashCode;
        }

        public bool Equals(Entitlement that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            var OriginalTransactionIdEquals = OriginalTransactionId == null ? that.OriginalTransactionId == null : OriginalTransactionId.Equals(that.OriginalTransactionId);
            var AccountIdEquals = AccountId.Equals(that.AccountId);
            var SourceEquals = Source == null ? that.Source == null : Source.Equals(that.Source);
            var ProductIdEquals = ProductId == null ? that.ProductId == null : ProductId.Equals(that.ProductId);
            var ActiveUntilMsEquals = ActiveUntilMs.Equals(that.ActiveUntilMs);
            var RevokedEquals = Revoked.Equals(that.Revoked);
            var SignedMsEquals = SignedMs.Equals(that.SignedMs);
            return OriginalTransactionIdEquals && AccountIdEquals && SourceEquals && ProductIdEquals && ActiveUntilMsEquals && RevokedEquals && SignedMsEquals;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as Entitlement;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(Entitlement this_, Entitlement that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Entitlement this_, Entitlement that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
