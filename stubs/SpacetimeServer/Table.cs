// Stand-in for the game database server's storage: one table of rows in memory, by primary key.
// A transaction's changes are kept until Commit hands them out as row pairs, or Rollback undoes them.
using System;
using System.Collections.Generic;
using System.Linq;
using SpacetimeDB.BSATN;

namespace FishOrDie.Server
{
    /// <summary>One row change of a transaction: Old is null for an insert, New null for a delete.</summary>
    sealed record RowChange(object Old, byte[] OldBytes, object New, byte[] NewBytes);

    interface ITable
    {
        string Name { get; }
        Type RowType { get; }
        /// <summary>Every row with its bytes, as the last commit left them.</summary>
        IEnumerable<(object Row, byte[] Bytes)> Snapshot();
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

        public Type RowType => typeof(TRow);
        public IEnumerable<(object Row, byte[] Bytes)> Snapshot() => rows.Select(kv => ((object)kv.Value, committed[kv.Key]));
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
                changes.Add(new RowChange(oldBytes == null ? null : IStructuralReadWrite.FromBytes<TRow>(oldBytes), oldBytes, row, newBytes));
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
