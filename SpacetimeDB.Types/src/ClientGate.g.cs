using System;
using System.Runtime.Serialization;
using System.IO;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class ClientGate : IEquatable<ClientGate>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "id")]
        public uint Id;
        [DataMember(Name = "min_version")]
        public string MinVersion;

        public ClientGate(
            uint Id,
            string MinVersion
        )
        {
            this.Id = Id;
            this.MinVersion = MinVersion;
        }

        public ClientGate()
        {
            MinVersion = "";
        }

        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
        public override string ToString() => $"ClientGate {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, MinVersion = {SpacetimeDB.BSATN.StringUtil.GenericToString(MinVersion)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<ClientGate>
        {
            internal static readonly SpacetimeDB.BSATN.U32 IdRW = new();
            internal static readonly SpacetimeDB.BSATN.String MinVersionRW = new();

            public ClientGate Read(BinaryReader reader) => new ClientGate
            {
                Id = IdRW.Read(reader),
                MinVersion = MinVersionRW.Read(reader),
            };

            public void Write(BinaryWriter writer, ClientGate value)
            {
                IdRW.Write(writer, value.Id);
                MinVersionRW.Write(writer, value.MinVersion);
            }

            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<ClientGate>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(Id), IdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(MinVersion), MinVersionRW.GetAlgebraicType(registrar))
            }));

            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<ClientGate>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            hashCode ^= Id.GetHashCode();
            hashCode ^= (MinVersion == null ? 0 : MinVersion.GetHashCode());
            return hashCode;
        }

        public bool Equals(ClientGate that)
        {
            if (that is null)
            {
                return false;
            }
            var IdEqual = Id.Equals(that.Id);
            var MinVersionEqual = MinVersion == null ? that.MinVersion == null : MinVersion.Equals(that.MinVersion);
            return IdEqual && MinVersionEqual;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as ClientGate;
            if (that_ == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(ClientGate this_, ClientGate that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(ClientGate this_, ClientGate that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
