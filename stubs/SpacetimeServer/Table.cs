// Stand-in for the game database server's storage: one table of rows in memory, by primary key.
// A transaction's changes are kept until Commit hands them out as row bytes, or Rollback undoes them.
using System;
using System.Collections.Generic;
using System.Linq;
using SpacetimeDB.BSATN;

namespace FishOrDie.Server
{
    /// <summary>One row change of a transaction: Old is null for an insert, New null for a delete.</summary>
    sealed record RowChange(byte[] Old, byte[] New);

    interface ITable
    {
        string Name { get; }
        /// <summary>Every row's bytes, as the last commit left them.</summary>
        IEnumerable<byte[]> Snapshot();
        List<RowChange> Commit();
        void Rollback();
    }

    sealed class Table<TRow> : ITable where TRow : class, IStructuralReadWrite, new()
    {
        readonly Func<TRow, object> key;
        readonly Dictionary<object, TRow> rows = new();
        // Each row as the last commit left it, and the keys touched since.
        readonly Dictionary<object, byte[]> committed = new();
        readonly HashSet<object> touched = new();
        ulong lastId;

        public string Name { get; }

        public Table(string name, Func<TRow, object> key)
        {
            Name = name;
            this.key = key;
        }

        public IEnumerable<byte[]> Snapshot() => committed.Values;
        public IEnumerable<TRow> Iter() => rows.Values.ToArray();
        public IEnumerable<TRow> Filter(Func<TRow, bool> where) => rows.Values.Where(where).ToArray();
        public TRow Find(object id) => rows.TryGetValue(id, out var row) ? row : null;
        public int Count(Func<TRow, bool> where) => rows.Values.Count(where);

        /// <summary>The next auto-increment id, from 1.</summary>
        public ulong NextId() => ++lastId;

        public TRow Insert(TRow row)
        {
            if (!rows.TryAdd(key(row), row)) throw new InvalidOperationException($"{Name}: duplicate key {key(row)}");
            touched.Add(key(row));
            return row;
        }

        /// <summary>Stores a row changed in place, or replaces the row with its key.</summary>
        public TRow Update(TRow row)
        {
            rows[key(row)] = row;
            touched.Add(key(row));
            return row;
        }

        public void Delete(TRow row)
        {
            if (row != null && rows.Remove(key(row))) touched.Add(key(row));
        }

        public List<RowChange> Commit()
        {
            var changes = new List<RowChange>();
            foreach (var id in touched)
            {
                committed.TryGetValue(id, out var oldBytes);
                var row = Find(id);
                var newBytes = row == null ? null : IStructuralReadWrite.ToBytes(row);
                if (oldBytes != null && newBytes != null && oldBytes.AsSpan().SequenceEqual(newBytes)) continue;
                changes.Add(new RowChange(oldBytes, newBytes));
                if (newBytes == null) committed.Remove(id);
                else committed[id] = newBytes;
            }
            touched.Clear();
            return changes;
        }

        public void Rollback()
        {
            foreach (var id in touched)
            {
                if (committed.TryGetValue(id, out var bytes)) rows[id] = IStructuralReadWrite.FromBytes<TRow>(bytes);
                else rows.Remove(id);
            }
            touched.Clear();
        }
    }
}
