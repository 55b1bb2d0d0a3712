#nullable enable

using System;
using SpacetimeDB;
using SpacetimeDB.BSATN;
using System.Runtime.Serialization;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class ExternalLogin : IEquatable<ExternalLogin>, IStructuralReadWrite
    {
        [DataMember(Name = "key")]
        public string Key;
        [DataMember(Name = "account_id")]
        public ulong AccountId;
        [DataMember(Name = "provider")]
        public string Provider;
        [DataMember(Name = "subject")]
        public string Subject;
        [DataMember(Name = "linked_at")]
        public Timestamp LinkedAt;

        public ExternalLogin(
            string Key,
            ulong AccountId,
            string Provider,
            string Subject,
            Timestamp LinkedAt
        )
        {
            this.Key = Key;
            this.AccountId = AccountId;
            this.Provider = Provider;
            this.Subject = Subject;
            this.LinkedAt = LinkedAt;
        }

        public ExternalLogin()
        {
            this.Key = "";
            this.Provider = "";
            this.Subject = "";
        }

        object IStructuralReadWrite.GetSerializer() => new BSATN();
        public readonly partial struct BSATN : IReadWrite<ExternalLogin>
        {
            internal static readonly SpacetimeDB.BSATN.String KeyRW = new();
            internal static readonly SpacetimeDB.BSATN.U64 AccountIdRW = new();
            internal static readonly SpacetimeDB.BSATN.String ProviderRW = new();
            internal static readonly SpacetimeDB.BSATN.String SubjectRW = new();
            internal static readonly Timestamp.BSATN LinkedAtRW = new();
            public ExternalLogin Read(System.IO.BinaryReader reader)
            {
                var ret = new ExternalLogin();
                ret.ReadFields(reader);
                return ret;
            }

            public void Write(System.IO.BinaryWriter writer, ExternalLogin value)
            {
                value.WriteFields(writer);
            }

            public AlgebraicType.Ref GetAlgebraicType(ITypeRegistrar registrar) => registrar.RegisterType<ExternalLogin>(_ => new AlgebraicType.Product(new AggregateElement[]
            {
                new("key", KeyRW.GetAlgebraicType(registrar)),
                new("account_id", AccountIdRW.GetAlgebraicType(registrar)),
                new("provider", ProviderRW.GetAlgebraicType(registrar)),
                new("subject", SubjectRW.GetAlgebraicType(registrar)),
                new("linked_at", LinkedAtRW.GetAlgebraicType(registrar)),
            }));

            AlgebraicType IReadWrite<ExternalLogin>.GetAlgebraicType(ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override string ToString() => $"ExternalLogin {{ Key = {SpacetimeDB.BSATN.StringUtil.GenericToString(Key)}, AccountId = {SpacetimeDB.BSATN.StringUtil.GenericToString(AccountId)}, Provider = {SpacetimeDB.BSATN.StringUtil.GenericToString(Provider)}, Subject = {SpacetimeDB.BSATN.StringUtil.GenericToString(Subject)}, LinkedAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(LinkedAt)} }}";

        public override int GetHashCode()
        {
            int hashCode = (Key == null ? 0 : Key.GetHashCode())
                ^ AccountId.GetHashCode()
                ^ (Provider == null ? 0 : Provider.GetHashCode())
                ^ (Subject == null ? 0 : Subject.GetHashCode())
                ^ LinkedAt.GetHashCode();
            return hashCode;
        }

        public bool Equals(ExternalLogin that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            var KeyEquals = Key == null ? that.Key == null : Key.Equals(that.Key);
            var AccountIdEquals = AccountId.Equals(that.AccountId);
            var ProviderEquals = Provider == null ? that.Provider == null : Provider.Equals(that.Provider);
            var SubjectEquals = Subject == null ? that.Subject == null : Subject.Equals(that.Subject);
            var LinkedAtEquals = LinkedAt.Equals(that.LinkedAt);
            return KeyEquals && AccountIdEquals && ProviderEquals && SubjectEquals && LinkedAtEquals;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as ExternalLogin;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(ExternalLogin this_, ExternalLogin that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(ExternalLogin this_, ExternalLogin that)
        {
            if (((object)this_) == null || ((object)that) == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
