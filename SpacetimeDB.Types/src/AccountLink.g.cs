using System;
using System.Runtime.Serialization;
using System.IO;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class AccountLink : IEquatable<AccountLink>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "player_id")]
        public ulong PlayerId;
        [DataMember(Name = "account_id")]
        public ulong AccountId;
        [DataMember(Name = "linked_at")]
        public SpacetimeDB.Timestamp LinkedAt;

        public AccountLink(
            ulong PlayerId,
            ulong AccountId,
            SpacetimeDB.Timestamp LinkedAt
        )
        {
            this.PlayerId = PlayerId;
            this.AccountId = AccountId;
            this.LinkedAt = LinkedAt;
        }

        public AccountLink()
        {
        }

        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
        public override string ToString() => $"AccountLink {{ PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, AccountId = {SpacetimeDB.BSATN.StringUtil.GenericToString(AccountId)}, LinkedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(LinkedAt)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<AccountLink>
        {
            internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 AccountIdRW = new();
            internal static readonly SpacetimeDB.Timestamp.BSATN LinkedAtRW = new();

            public AccountLink Read(BinaryReader reader) => new AccountLink
            {
                PlayerId = PlayerIdRW.Read(reader),
                AccountId = AccountIdRW.Read(reader),
                LinkedAt = LinkedAtRW.Read(reader),
            };

            public void Write(BinaryWriter writer, AccountLink value)
            {
                PlayerIdRW.Write(writer, value.PlayerId);
                AccountIdRW.Write(writer, value.AccountId);
                LinkedAtRW.Write(writer, value.LinkedAt);
            }

            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<AccountLink>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(AccountId), AccountIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(LinkedAt), LinkedAtRW.GetAlgebraicType(registrar))
            }));

            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<AccountLink>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            hashCode ^= PlayerId.GetHashCode();
            hashCode ^= AccountId.GetHashCode();
            hashCode ^= LinkedAt.GetHashCode();
            return hashCode;
        }

        public bool Equals(AccountLink that)
        {
            if (that is null)
            {
                return false;
            }
            var PlayerIdEqual = PlayerId.Equals(that.PlayerId);
            var AccountIdEqual = AccountId.Equals(that.AccountId);
            var LinkedAtEqual = LinkedAt.Equals(that.LinkedAt);
            return PlayerIdEqual && AccountIdEqual && LinkedAtEqual;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as AccountLink;
            if (that_ == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(AccountLink this_, AccountLink that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(AccountLink this_, AccountLink that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
