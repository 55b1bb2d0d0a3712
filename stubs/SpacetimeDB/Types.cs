// Stand-in for the database client SDK's value types: identities, connection ids, times, and the
// [SpacetimeDB.Type] marker, each with its BSATN serializer.
using System;
using System.IO;
using SpacetimeDB.BSATN;

namespace SpacetimeDB
{
    /// <summary>Marks a type the database can store or pass.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public sealed class TypeAttribute : Attribute
    {
    }

    public readonly record struct U128(ulong Upper, ulong Lower);

    public readonly record struct U256(U128 Upper, U128 Lower);

    /// <summary>Who a client is: 32 bytes the server issues with the client's token.</summary>
    public readonly record struct Identity(U256 Value)
    {
        /// <summary>From 32 bytes, most significant first.</summary>
        public Identity(byte[] bytes) : this(new U256(
            new U128(Part(bytes, 0), Part(bytes, 8)), new U128(Part(bytes, 16), Part(bytes, 24))))
        {
        }

        static ulong Part(byte[] bytes, int at) => System.Buffers.Binary.BinaryPrimitives.ReadUInt64BigEndian(bytes.AsSpan(at, 8));

        /// <summary>64 hex digits, most significant first.</summary>
        public override string ToString() =>
            $"{Value.Upper.Upper:x16}{Value.Upper.Lower:x16}{Value.Lower.Upper:x16}{Value.Lower.Lower:x16}";

        /// <summary>32 bytes, least significant first.</summary>
        public readonly struct BSATN : IReadWrite<Identity>
        {
            public Identity Read(BinaryReader reader)
            {
                ulong a = reader.ReadUInt64(), b = reader.ReadUInt64(), c = reader.ReadUInt64(), d = reader.ReadUInt64();
                return new Identity(new U256(new U128(d, c), new U128(b, a)));
            }

            public void Write(BinaryWriter writer, Identity value)
            {
                writer.Write(value.Value.Lower.Lower);
                writer.Write(value.Value.Lower.Upper);
                writer.Write(value.Value.Upper.Lower);
                writer.Write(value.Value.Upper.Upper);
            }

            public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("Identity");
        }
    }

    /// <summary>One connection of a client: 16 bytes.</summary>
    public readonly record struct ConnectionId(U128 Value)
    {
        public readonly struct BSATN : IReadWrite<ConnectionId>
        {
            public ConnectionId Read(BinaryReader reader)
            {
                ulong lower = reader.ReadUInt64();
                return new ConnectionId(new U128(reader.ReadUInt64(), lower));
            }

            public void Write(BinaryWriter writer, ConnectionId value)
            {
                writer.Write(value.Value.Lower);
                writer.Write(value.Value.Upper);
            }

            public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("ConnectionId");
        }
    }

    /// <summary>A point in time: microseconds since the Unix epoch, as an i64.</summary>
    public readonly record struct Timestamp(long MicrosecondsSinceUnixEpoch)
    {
        public static Timestamp Now => new Timestamp((DateTime.UtcNow - DateTime.UnixEpoch).Ticks / 10);

        public readonly struct BSATN : IReadWrite<Timestamp>
        {
            public Timestamp Read(BinaryReader reader) => new Timestamp(reader.ReadInt64());
            public void Write(BinaryWriter writer, Timestamp value) => writer.Write(value.MicrosecondsSinceUnixEpoch);
            public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("Timestamp");
        }
    }

    /// <summary>A span of time in microseconds, as an i64.</summary>
    public readonly record struct TimeDuration(long Microseconds);

    /// <summary>When a scheduled row runs: every interval (tag 0) or once at a time (tag 1).</summary>
    public abstract record ScheduleAt
    {
        private ScheduleAt() { }

        public sealed record Interval(TimeDuration Every) : ScheduleAt;
        public sealed record Time(Timestamp At) : ScheduleAt;

        public readonly struct BSATN : IReadWrite<ScheduleAt>
        {
            public ScheduleAt Read(BinaryReader reader) => reader.ReadByte() == 0
                ? new Interval(new TimeDuration(reader.ReadInt64()))
                : new Time(new Timestamp(reader.ReadInt64()));

            public void Write(BinaryWriter writer, ScheduleAt value)
            {
                if (value is Interval interval)
                {
                    writer.Write((byte)0);
                    writer.Write(interval.Every.Microseconds);
                }
                else
                {
                    writer.Write((byte)1);
                    writer.Write(((Time)value).At.MicrosecondsSinceUnixEpoch);
                }
            }

            public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("ScheduleAt");
        }
    }
}
