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
public sealed partial class SweepTimer : SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<SweepTimer>
{
    [DataMember(Name = "scheduled_id")]
    public ulong ScheduledId;
    [DataMember(Name = "scheduled_at")]
    public SpacetimeDB.ScheduleAt ScheduledAt;

    public SweepTimer(
        ulong ScheduledId,
        SpacetimeDB.ScheduleAt ScheduledAt
    )
    {
        this.ScheduledId = ScheduledId;
        this.ScheduledAt = ScheduledAt;
    }

    public SweepTimer()
    {
        ScheduledAt = null!;
    }

    object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();
    public override string ToString() => $"SweepTimer {{ ScheduledId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ScheduledId)}, ScheduledAt = {SpacetimeDB.BSATN.StringUtil.GenericToString(ScheduledAt)} }}";

    public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.SweepTimer>
    {
        internal static readonly SpacetimeDB.BSATN.U64 ScheduledIdRW = new();
        internal static readonly SpacetimeDB.ScheduleAt.BSATN ScheduledAtRW = new();

        public SweepTimer Read(System.IO.BinaryReader reader)
        {
            var result = new SpacetimeDB.Types.SweepTimer();
            result.ReadFields(reader);
            return result;
        }

        public void Write(System.IO.BinaryWriter writer, SpacetimeDB.Types.SweepTimer value)
        {
            value.WriteFields(writer);
        }

        public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<SpacetimeDB.Types.SweepTimer>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
        {
            new(nameof(ScheduledId), ScheduledIdRW.GetAlgebraicType(registrar)),
            new(nameof(ScheduledAt), ScheduledAtRW.GetAlgebraicType(registrar)),
        }
        ));

        SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<SpacetimeDB.Types.SweepTimer>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
    }

    public bool Equals(SweepTimer that)
    {
        if (((object)that) == null)
        {
            return false;
        }
        var ScheduledIdEquals = this.ScheduledId.Equals(that.ScheduledId);
        var ScheduledAtEquals = ScheduledAt == null ? that.ScheduledAt == null : ScheduledAt.Equals(that.ScheduledAt);
        return ScheduledIdEquals && ScheduledAtEquals;
    }

    public override bool Equals(object that)
    {
        if (that == null)
        {
            return false;
        }
        var that_ = that as SpacetimeDB.Types.SweepTimer;
        if (((object)that_) == null)
        {
            return false;
        }
        return Equals(that_);
    }

    public override int GetHashCode()
    {
        var hashCode = ScheduledId.GetHashCode();
        var hashCode_ScheduledAt = ScheduledAt == null ? 0 : ScheduledAt.GetHashCode();
        return hashCode ^ hashCode_ScheduledAt;
    }

    public static bool operator ==(SweepTimer this_, SpacetimeDB.Types.SweepTimer that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return object.Equals(this_, that);
        }
        return this_.Equals(that);
    }

    public static bool operator !=(SweepTimer this_, SpacetimeDB.Types.SweepTimer that)
    {
        if (((object)this_) == null || ((object)that) == null)
        {
            return !object.Equals(this_, that);
        }
        return !this_.Equals(that);
    }
}
}
