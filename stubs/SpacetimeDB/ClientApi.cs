// Stand-in for the database client SDK's wire messages. One WebSocket binary message carries one
// ClientMessage or ServerMessage: a u8 tag, then its fields in BSATN. Client and server share these.
using System.Collections.Generic;
using System.IO;
using SpacetimeDB.BSATN;

namespace SpacetimeDB.ClientApi
{
    /// <summary>One table's row changes, rows as BSATN bytes. An update is a delete plus an insert
    /// with the same primary key.</summary>
    public sealed record TableUpdate(string TableName, List<byte[]> Inserts, List<byte[]> Deletes)
    {
        internal void Write(BinaryWriter writer)
        {
            Str.Write(writer, TableName);
            WriteRows(writer, Inserts);
            WriteRows(writer, Deletes);
        }

        internal static TableUpdate Read(BinaryReader reader) => new(Str.Read(reader), ReadRows(reader), ReadRows(reader));

        static void WriteRows(BinaryWriter writer, List<byte[]> rows)
        {
            writer.Write((uint)rows.Count);
            foreach (var row in rows)
            {
                writer.Write((uint)row.Length);
                writer.Write(row);
            }
        }

        static List<byte[]> ReadRows(BinaryReader reader)
        {
            var rows = new List<byte[]>();
            for (uint n = reader.ReadUInt32(); n > 0; n--) rows.Add(reader.ReadBytes((int)reader.ReadUInt32()));
            return rows;
        }

        internal static readonly SpacetimeDB.BSATN.String Str = new();

        internal static void WriteAll(BinaryWriter writer, List<TableUpdate> tables)
        {
            writer.Write((uint)tables.Count);
            foreach (var table in tables) table.Write(writer);
        }

        internal static List<TableUpdate> ReadAll(BinaryReader reader)
        {
            var tables = new List<TableUpdate>();
            for (uint n = reader.ReadUInt32(); n > 0; n--) tables.Add(Read(reader));
            return tables;
        }
    }

    /// <summary>Client to server. Hello comes first; the rest in any order.</summary>
    public abstract record ClientMessage
    {
        /// <summary>Opens the session on a database; Token is "" for a new identity.</summary>
        public sealed record Hello(string Database, string Token) : ClientMessage;
        public sealed record Subscribe(uint QueryId, string[] Queries) : ClientMessage;
        public sealed record CallReducer(uint RequestId, string Reducer, byte[] Args) : ClientMessage;

        public byte[] Encode()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            switch (this)
            {
                // The real client protocol has no opening message of this kind: the SDK names the
                // database in the WebSocket URL and sends the token as an HTTP Authorization
                // header while the socket opens, so this tag and its layout exist only in this
                // stub.
                case Hello m:
                    w.Write((byte)0);
                    TableUpdate.Str.Write(w, m.Database);
                    TableUpdate.Str.Write(w, m.Token);
                    break;
                case Subscribe m:
                    w.Write((byte)1);
                    w.Write(m.QueryId);
                    w.Write((uint)m.Queries.Length);
                    foreach (var q in m.Queries) TableUpdate.Str.Write(w, q);
                    break;
                case CallReducer m:
                    w.Write((byte)2);
                    w.Write(m.RequestId);
                    TableUpdate.Str.Write(w, m.Reducer);
                    w.Write((uint)m.Args.Length);
                    w.Write(m.Args);
                    break;
            }
            return stream.ToArray();
        }

        public static ClientMessage Decode(byte[] bytes)
        {
            var r = new BinaryReader(new MemoryStream(bytes));
            var str = TableUpdate.Str;
            switch (r.ReadByte())
            {
                case 0:
                    return new Hello(str.Read(r), str.Read(r));
                case 1:
                    var id = r.ReadUInt32();
                    var queries = new string[r.ReadUInt32()];
                    for (int i = 0; i < queries.Length; i++) queries[i] = str.Read(r);
                    return new Subscribe(id, queries);
                case 2:
                    return new CallReducer(r.ReadUInt32(), str.Read(r), r.ReadBytes((int)r.ReadUInt32()));
                default:
                    throw new InvalidDataException("unknown client message");
            }
        }
    }

    /// <summary>Server to client.</summary>
    public abstract record ServerMessage
    {
        /// <summary>The answer to Hello: who the client is, and the token that brings it back.</summary>
        public sealed record IdentityToken(Identity Identity, string Token, ConnectionId ConnectionId) : ServerMessage;
        /// <summary>A subscription's initial rows, as inserts.</summary>
        public sealed record SubscribeApplied(uint QueryId, List<TableUpdate> Tables) : ServerMessage;
        public sealed record SubscriptionError(uint QueryId, string Error) : ServerMessage;
        /// <summary>Row changes made by someone else's call.</summary>
        public sealed record TransactionUpdate(List<TableUpdate> Tables) : ServerMessage;
        /// <summary>The outcome of the client's own call, with the row changes it made.</summary>
        public sealed record ReducerResult(uint RequestId, Status Status, List<TableUpdate> Tables) : ServerMessage;

        static readonly Identity.BSATN IdentityRW = new();
        static readonly ConnectionId.BSATN ConnectionIdRW = new();

        public byte[] Encode()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            var str = TableUpdate.Str;
            switch (this)
            {
                case IdentityToken m:
                    w.Write((byte)0);
                    IdentityRW.Write(w, m.Identity);
                    str.Write(w, m.Token);
                    ConnectionIdRW.Write(w, m.ConnectionId);
                    break;
                case SubscribeApplied m:
                    w.Write((byte)1);
                    w.Write(m.QueryId);
                    TableUpdate.WriteAll(w, m.Tables);
                    break;
                case SubscriptionError m:
                    w.Write((byte)2);
                    w.Write(m.QueryId);
                    str.Write(w, m.Error);
                    break;
                case TransactionUpdate m:
                    w.Write((byte)3);
                    TableUpdate.WriteAll(w, m.Tables);
                    break;
                case ReducerResult m:
                    w.Write((byte)4);
                    w.Write(m.RequestId);
                    if (m.Status is Status.Failed failed)
                    {
                        w.Write((byte)1);
                        str.Write(w, failed.Reason);
                    }
                    else
                    {
                        w.Write((byte)0);
                    }
                    TableUpdate.WriteAll(w, m.Tables);
                    break;
            }
            return stream.ToArray();
        }

        public static ServerMessage Decode(byte[] bytes)
        {
            var r = new BinaryReader(new MemoryStream(bytes));
            var str = TableUpdate.Str;
            switch (r.ReadByte())
            {
                case 0:
                    return new IdentityToken(IdentityRW.Read(r), str.Read(r), ConnectionIdRW.Read(r));
                case 1:
                    return new SubscribeApplied(r.ReadUInt32(), TableUpdate.ReadAll(r));
                case 2:
                    return new SubscriptionError(r.ReadUInt32(), str.Read(r));
                case 3:
                    return new TransactionUpdate(TableUpdate.ReadAll(r));
                case 4:
                    var id = r.ReadUInt32();
                    Status status = r.ReadByte() == 0 ? new Status.Committed() : new Status.Failed(str.Read(r));
                    return new ReducerResult(id, status, TableUpdate.ReadAll(r));
                default:
                    throw new InvalidDataException("unknown server message");
            }
        }
    }
}
