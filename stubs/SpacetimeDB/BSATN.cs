// Stand-in for the database client SDK's binary format (BSATN): little-endian values, strings as a
// u32 byte length and UTF-8, bool as one byte, a product as its fields in order.
using System;
using System.IO;
using System.Text;

namespace SpacetimeDB.BSATN
{
    /// <summary>A type that gives out its own serializer, an <see cref="IReadWrite{T}"/> of itself.</summary>
    public interface IStructuralReadWrite
    {
        object GetSerializer();

        /// <summary>The value's BSATN bytes.</summary>
        public static byte[] ToBytes<T>(T value) where T : IStructuralReadWrite
        {
            var stream = new MemoryStream();
            ((IReadWrite<T>)value.GetSerializer()).Write(new BinaryWriter(stream), value);
            return stream.ToArray();
        }

        /// <summary>Reads one value of T from BSATN bytes.</summary>
        public static T FromBytes<T>(byte[] bytes) where T : IStructuralReadWrite, new()
        {
            return ((IReadWrite<T>)new T().GetSerializer()).Read(new BinaryReader(new MemoryStream(bytes)));
        }
    }

    public interface IReadWrite<T>
    {
        T Read(BinaryReader reader);
        void Write(BinaryWriter writer, T value);
        AlgebraicType GetAlgebraicType(ITypeRegistrar registrar);
    }

    /// <summary>Describes a type's shape; only carried, never checked here.</summary>
    public abstract record AlgebraicType
    {
        public sealed record Ref(int Index) : AlgebraicType;
        public sealed record Product(AggregateElement[] Elements) : AlgebraicType;
        /// <summary>
        /// The SDK's AlgebraicType has a separate case for each primitive, such as U8, String and
        /// Bool. This stub folds them all into one Primitive record that carries the name as a
        /// string, so code that matches on the SDK's cases finds none of them here.
        /// </summary>
        public sealed record Primitive(string Name) : AlgebraicType;
    }

    public sealed record AggregateElement(string Name, AlgebraicType AlgebraicType);

    public interface ITypeRegistrar
    {
        AlgebraicType.Ref RegisterType<T>(Func<AlgebraicType.Ref, AlgebraicType> make);
    }

    public static class StringUtil
    {
        public static string GenericToString<T>(T value) => value == null ? "null" : value.ToString();
    }

    public readonly struct U8 : IReadWrite<byte>
    {
        public byte Read(BinaryReader reader) => reader.ReadByte();
        public void Write(BinaryWriter writer, byte value) => writer.Write(value);
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("U8");
    }

    public readonly struct U16 : IReadWrite<ushort>
    {
        public ushort Read(BinaryReader reader) => reader.ReadUInt16();
        public void Write(BinaryWriter writer, ushort value) => writer.Write(value);
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("U16");
    }

    public readonly struct U32 : IReadWrite<uint>
    {
        public uint Read(BinaryReader reader) => reader.ReadUInt32();
        public void Write(BinaryWriter writer, uint value) => writer.Write(value);
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("U32");
    }

    public readonly struct U64 : IReadWrite<ulong>
    {
        public ulong Read(BinaryReader reader) => reader.ReadUInt64();
        public void Write(BinaryWriter writer, ulong value) => writer.Write(value);
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("U64");
    }

    public readonly struct I32 : IReadWrite<int>
    {
        public int Read(BinaryReader reader) => reader.ReadInt32();
        public void Write(BinaryWriter writer, int value) => writer.Write(value);
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("I32");
    }

    public readonly struct I64 : IReadWrite<long>
    {
        public long Read(BinaryReader reader) => reader.ReadInt64();
        public void Write(BinaryWriter writer, long value) => writer.Write(value);
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("I64");
    }

    public readonly struct F32 : IReadWrite<float>
    {
        public float Read(BinaryReader reader) => reader.ReadSingle();
        public void Write(BinaryWriter writer, float value) => writer.Write(value);
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("F32");
    }

    public readonly struct Bool : IReadWrite<bool>
    {
        public bool Read(BinaryReader reader) => reader.ReadByte() != 0;
        public void Write(BinaryWriter writer, bool value) => writer.Write((byte)(value ? 1 : 0));
        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("Bool");
    }

    public readonly struct String : IReadWrite<string>
    {
        public string Read(BinaryReader reader) => Encoding.UTF8.GetString(reader.ReadBytes((int)reader.ReadUInt32()));

        public void Write(BinaryWriter writer, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            writer.Write((uint)bytes.Length);
            writer.Write(bytes);
        }

        public AlgebraicType GetAlgebraicType(ITypeRegistrar registrar) => new AlgebraicType.Primitive("String");
    }
}

namespace SpacetimeDB.Internal
{
    /// <summary>A reducer's arguments; the server dispatches on the name.</summary>
    public interface IReducerArgs
    {
        string ReducerName { get; }
    }
}
