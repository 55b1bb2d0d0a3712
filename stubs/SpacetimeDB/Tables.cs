// Stand-in for the database client SDK's client cache: rows kept by primary key per table, the
// generated unique and BTree indexes over them, and the row insert/update/delete callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;

namespace SpacetimeDB
{
    /// <summary>The connection's tables, found by their server name.</summary>
    public abstract class RemoteTablesBase
    {
        readonly Dictionary<string, IRemoteTable> tables = new();

        protected void AddTable<TEventContext, TRow>(RemoteTableHandle<TEventContext, TRow> table)
            where TRow : class, IStructuralReadWrite, new()
        {
            tables.Add(table.RemoteTableName, table);
        }

        /// <summary>Applies one transaction to every table, then raises the row callbacks.</summary>
        internal void Apply(List<TableUpdate> updates, object eventContext)
        {
            var callbacks = new List<Action>();
            foreach (var update in updates)
            {
                if (tables.TryGetValue(update.TableName, out var table)) table.Apply(update, eventContext, callbacks);
            }
            foreach (var callback in callbacks) callback();
        }
    }

    interface IRemoteTable
    {
        void Apply(TableUpdate update, object eventContext, List<Action> callbacks);
    }

    /// <summary>The rows of one table this client sees, by primary key.</summary>
    public abstract class RemoteTableHandle<TEventContext, TRow> : IRemoteTable
        where TRow : class, IStructuralReadWrite, new()
    {
        readonly Dictionary<object, TRow> rows = new();
        readonly List<Action<TRow, bool>> indexes = new();
        readonly IReadWrite<TRow> serializer = (IReadWrite<TRow>)new TRow().GetSerializer();

        public event Action<TEventContext, TRow> OnInsert;
        public event Action<TEventContext, TRow> OnDelete;
        /// <summary>Old row, then new row, when a row is replaced under the same primary key.</summary>
        public event Action<TEventContext, TRow, TRow> OnUpdate;

        protected RemoteTableHandle(IDbConnection conn)
        {
        }

        public abstract string RemoteTableName { get; }

        protected abstract object GetPrimaryKey(TRow row);

        public IEnumerable<TRow> Iter() => rows.Values;

        void IRemoteTable.Apply(TableUpdate update, object eventContext, List<Action> callbacks)
        {
            var ctx = (TEventContext)eventContext;
            var deleted = new Dictionary<object, TRow>();
            foreach (var bytes in update.Deletes)
            {
                var key = GetPrimaryKey(Decode(bytes));
                if (rows.Remove(key, out var old))
                {
                    Index(old, false);
                    deleted[key] = old;
                }
            }
            foreach (var bytes in update.Inserts)
            {
                var row = Decode(bytes);
                var key = GetPrimaryKey(row);
                if (rows.Remove(key, out var old))
                {
                    Index(old, false);
                    deleted[key] = old;
                }
                rows[key] = row;
                Index(row, true);
                if (deleted.Remove(key, out old)) callbacks.Add(() => OnUpdate?.Invoke(ctx, old, row));
                else callbacks.Add(() => OnInsert?.Invoke(ctx, row));
            }
            foreach (var old in deleted.Values) callbacks.Add(() => OnDelete?.Invoke(ctx, old));
        }

        TRow Decode(byte[] bytes) => serializer.Read(new BinaryReader(new MemoryStream(bytes)));

        void Index(TRow row, bool add)
        {
            foreach (var index in indexes) index(row, add);
        }

        /// <summary>At most one row per key.</summary>
        public abstract class UniqueIndexBase<TKey>
        {
            readonly Dictionary<TKey, TRow> byKey = new();

            protected UniqueIndexBase(RemoteTableHandle<TEventContext, TRow> table)
            {
                table.indexes.Add((row, add) =>
                {
                    if (add) byKey[GetKey(row)] = row;
                    else byKey.Remove(GetKey(row));
                });
            }

            protected abstract TKey GetKey(TRow row);

            /// <summary>The row with this key, or null.</summary>
            public TRow Find(TKey key) => byKey.TryGetValue(key, out var row) ? row : null;
        }

        /// <summary>Any number of rows per key.</summary>
        public abstract class BTreeIndexBase<TKey>
        {
            readonly Dictionary<TKey, List<TRow>> byKey = new();

            protected BTreeIndexBase(RemoteTableHandle<TEventContext, TRow> table)
            {
                table.indexes.Add((row, add) =>
                {
                    var key = GetKey(row);
                    if (!byKey.TryGetValue(key, out var list)) byKey[key] = list = new List<TRow>();
                    if (add) list.Add(row);
                    else list.Remove(row);
                });
            }

            protected abstract TKey GetKey(TRow row);

            /// <summary>The rows with this key.</summary>
            public IEnumerable<TRow> Filter(TKey key) =>
                byKey.TryGetValue(key, out var list) ? list.ToArray() : Array.Empty<TRow>();
        }
    }
}
