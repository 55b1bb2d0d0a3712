using System;
using System.Runtime.Serialization;
using System.IO;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class Config : IEquatable<Config>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "id")]
        public uint Id;
        [DataMember(Name = "roulette_min")]
        public long RouletteMin;
        [DataMember(Name = "roulette_max")]
        public long RouletteMax;
        [DataMember(Name = "admin")]
        public SpacetimeDB.Identity Admin;

        public Config(
            uint Id,
            long RouletteMin,
            long RouletteMax,
            SpacetimeDB.Identity Admin
        )
        {
            this.Id = Id;
            this.RouletteMin = RouletteMin;
            this.RouletteMax = RouletteMax;
            this.Admin = Admin;
        }

        public Config()
        {
        }

        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
        public override string ToString() => $"Config {{ Id = {SpacetimeDB.BSATN.StringUtil.GenericToString(Id)}, RouletteMin = {SpacetimeDB.BSATN.StringUtil.GenericToString(RouletteMin)}, RouletteMax = {SpacetimeDB.BSATN.StringUtil.GenericToString(RouletteMax)}, Admin = {SpacetimeDB.BSATN.StringUtil.GenericToString(Admin)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Config>
        {
            internal static readonly SpacetimeDB.BSATN.U32 IdRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 RouletteMinRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 RouletteMaxRW = new();
            internal static readonly Identity.BSATN AdminRW = new();

            public Config Read(BinaryReader reader) => new Config
            {
                Id = IdRW.Read(reader),
                RouletteMin = RouletteMinRW.Read(reader),
                RouletteMax = RouletteMaxRW.Read(reader),
                Admin = AdminRW.Read(reader),
            };

            public void Write(BinaryWriter writer, Config value)
            {
                IdRW.Write(writer, value.Id);
                RouletteMinRW.Write(writer, value.RouletteMin);
                RouletteMaxRW.Write(writer, value.RouletteMax);
                AdminRW.Write(writer, value.Admin);
            }

            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Config>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(Id), IdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(RouletteMin), RouletteMinRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(RouletteMax), RouletteMaxRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Admin), AdminRW.GetAlgebraicType(registrar))
            }));

            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Config>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            hashCode ^= Id.GetHashCode();
            hashCode ^= RouletteMin.GetHashCode();
            hashCode ^= RouletteMax.GetHashCode();
            hashCode ^= Admin.GetHashCode();
            return hashCode;
        }

        public bool Equals(Config that)
        {
            if (that is null)
            {
                return false;
            }
            var IdEqual = Id.Equals(that.Id);
            var RouletteMinEqual = RouletteMin.Equals(that.RouletteMin);
            var RouletteMaxEqual = RouletteMax.Equals(that.RouletteMax);
            var AdminEqual = Admin.Equals(that.Admin);
            return IdEqual && RouletteMinEqual && RouletteMaxEqual && AdminEqual;
        }

        public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            var that_ = that as Config;
            if (that_ == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(Config this_, Config that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Config this_, Config that)
        {
            if ((object)this_ == null || (object)that == null)
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
}
