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
public sealed partial class StoreService : SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<StoreService>
{
    [DataMember(Name = "id")]
    public uint Id;
    [DataMember(Name = "identity")]
    public SpacetimeDB.Identity Identity;

    public StoreService(
        uint Id,
        SpacetimeDB.Identity Identity
    )
    {
        this.Id = Id;
        this.Identity = Identity;
    }

    public StoreService()
    {
    }

    object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
    public override string ToString() => $"StoreService {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, Identity = {SpacetimeDB.BSATN.StringUtil.GenericToString(Identity)} }}";

    public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.StoreService>
    {
        internal static readonly SpacetimeDB.BSATN.U32 IdRW = new();
        internal static readonly SpacetimeDB.Identity.BSATN IdentityRW = new();

        public StoreService Read(System.IO.BinaryReader reader)
        {
            var result = new SpacetimeDB.Types.StoreService();
            result.ReadFields(reader);
            return result;
        }

        public void Write(System.IO.BinaryWriter writer, SpacetimeDB.Types.StoreService value)
        {
            value.WriteFields(writer);
        }

        public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<SpacetimeDB.Types.StoreService>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
        {
            new(nameof(Id), IdRW.GetAlgebraicType(registrar)),
            new(nameof(Identity), IdentityRW.GetAlgebraicType(registrar)),
        }
        ));

        SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.StoreService>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
    }

    public bool Equals(StoreService that)
    {
        if (((object)that) == null)
        {
            return false;
        }
        var IdEquals = this.Id.Equals(that.Id);
        var IdentityEquals = this.Identity.Equals(that.Identity);
        return IdEquals && IdentityEquals;
    }

    public override bool Equals(object that)
    {
        if (that == null)
        {
            return false;
        }
        var that_ = that as SpacetimeDB.Types.StoreService;
        if (((object)that_) == null)
        {
            return false;
        }
        return Equals(that_);
    }

    public override int GetHashCode()
    {
        var hashCode = Id.GetHashCode();
        var hashCode_Identity = Identity.GetHashCode();
        return hashCode ^ hashCode_Identity;
    }

    public static bool operator ==(StoreService this_, SpacetimeDB.Types.StoreService that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return object.Equals(this_, that);
        }
        return this_.Equals(that);
    }

    public static bool operator !=(StoreService this_, SpacetimeDB.Types.StoreService that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return !object.Equals(this_, that);
        }
        return !this_.Equals(that);
    }
}
}
